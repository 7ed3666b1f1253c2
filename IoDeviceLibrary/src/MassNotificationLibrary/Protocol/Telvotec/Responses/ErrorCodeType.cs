/*
 * Byte error codes from a protocol response that fill 0xE0 to 0xEF with no gaps, so a code outside
 * that span has no named member; UNKNOWN_ERROR takes the last slot.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public enum ErrorCodeType : byte
    {
        INV_PACKET = 0xE0,
        INV_CHECKSUM = 0xE1,
        CONN_DENIED = 0xE2,
        INV_CONNECTION = 0xE3,
        ACCESS_DENIED = 0xE4,
        INV_DATETIME = 0xE5,
        INV_VOLUME = 0xE6,
        HW_FAULT = 0xE7,
        INV_FILE_KEY = 0xE8,
        INV_FILE = 0xE9,
        AUDIO_BUSY = 0xEA,
        FILE_IO_ERROR = 0xEB,
        MEMORY_ERROR = 0xEC,
        DEVICE_HW_ERROR = 0xED,
        DIAGNOSTIC_ACTIVE = 0xEE,
        UNKNOWN_ERROR = 0xEF
    }
}
