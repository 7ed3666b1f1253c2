/*
 * Lists the Axis media control error codes as a uint-backed enum. uint is needed because every
 * code other than none exceeds int.MaxValue, e.g. 0x80040200 = 2147746304. All codes except none
 * and unknown share the upper word 0x8004 and differ only in the low word.
 */
using System.Runtime.InteropServices;

namespace VideoStreamerLibrary.Protocol.Axis
{
    /// <summary>
    /// Axis Media Control Error Codes
    /// </summary>
    [ComVisible(false)]
    public enum ErrorFlagsType : uint
    {
        /// <summary>
        /// Zero, which is also the default of an unset ErrorFlagsType field.
        /// </summary>
        none = 0x00000000,
        /// <summary>
        /// Codes are whole values, not single bits: this one and AMC_E_HTTP_NOT_FOUND (0x80040203)
        /// share the bits 0x80040200, so ANDing them gives a nonzero result, while equality tells
        /// the two codes apart.
        /// </summary>
        AMC_E_NET_PROBLEMS = 0x80040200,
        AMC_E_NO_MORE_STREAM = 0x80040201,
        AMC_E_NO_UDP_VIDEO_STREAM_STARTED = 0x80040202,
        AMC_E_HTTP_NOT_FOUND = 0x80040203,
        AMC_E_CONNECT_SOURCE = 0x80040204,
        AMC_E_CONNECT_SOURCE_ALL = 0x80040205,
        AMC_E_DECODER_MISSING = 0x80040208,
        AXIS_E_MEDIA_FAIL = 0x80040210,
        AXIS_E_NO_AUDIO_HW = 0x80040211,
        AXIS_E_MEDIA_ABORT = 0x80040212,
        AMC_E_NO_PTZ_CONTROL_URL = 0x80040230,
        AMC_E_PTZ_FAIL = 0x80040231,
        AMC_E_AACDMO_NOT_FOUND = 0x80040232,
        AXIS_E_UNTRUSTED_CA = 0x80040241,
        AMC_E_INIT_UNEXPECTED = 0x80040300,
        AMC_E_INIT_ACCESSDENIED = 0x80040301,
        AMC_E_INIT_COMPONENT_MISSING = 0x80040302,
        AMC_E_INIT_COMPONENT_OLD = 0x80040303,
        AMC_E_MISSING_SNAPSHOT_FOLDER = 0x80040305,
        AMC_E_MISSING_RECORDING_FOLDER = 0x80040308,
        AMC_E_WRONG_MEDIA_TYPE = 0x80040309,
        AMC_E_NO_PROTOCOL = 0x80040310,
        AMC_E_DIRECTX_VERSION = 0x80040311,
        AXIS_E_SNAPSHOT = 0x80040312,
        AMC_E_AUDIO_NET_PROBLEMS = 0x80040400,
        AMC_E_AUDIO_MAX_CLIENTS = 0x80040401,
        AMC_E_AUDIO_CLOSE_RECEIVE = 0x80040402,
        AMC_E_AUDIO_CLOSE_TRANSMIT = 0x80040403,
        AMC_E_AUDIO_CLIENT = 0x80040404,
        AMC_E_AUDIO_PROXY = 0x80040405,
        AMC_E_AUDIO_MAX_REC_CLIENTS = 0x80040406,
        AMC_E_AUDIO_TRANSMIT = 0x80040407,
        AMC_E_AUDIO_FILE = 0x80040408,
        AMC_E_AUDIO_NO_MORE_STREAM = 0x80040450,
        AMC_E_RECORDING_COMPONENT_MISSING = 0x80040460,
        AMC_E_RECORDING_NO_STREAM = 0x80040461,
        AFW_E_WMF_MISSING = 0x80040501,
        AFW_E_ACCESS_DENIED = 0x80040506,
        AFW_E_WRITER_FAILED = 0x80040502,
        AFW_E_OLD_VERSION = 0x80040507,
        AXIS_N_VIDEO_RENDER_CHANGED = 0x80040602,
        /// <summary>
        /// All 32 bits set, equal to uint.MaxValue.
        /// </summary>
        unknown = 0xFFFFFFFF
    }
}
