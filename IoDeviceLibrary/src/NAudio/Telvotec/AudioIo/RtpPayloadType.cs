using System.Runtime.InteropServices;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// Audio encodings sent in the RTP payload type field (RFC 3551 static numbers, dynamic
    /// numbers from 96 up). unknown marks a source whose encoding has not been found yet.
    /// </summary>
    [ComVisible(false)]
    public enum RtpPayloadType
    {
        unknown = -1,
        μ_law = 0,
        G726_32 = 2,
        a_law = 8,
        PCM16bitBigEndianStereo44kHz = 10,
        PCM = 11,
        MPEG = 14,
        dynamicNAudio1 = 96,
        a_law8bitMono24kHz = 97,
        μ_law8bitMono24kHz = 98,
        PCM16bitBigEndianMono8kHz = 99,
        PCM16bitBigEndianMono24kHz = 100,
        PCM16bitBigEndianStereo48kHz = 101,
        Alert = 102
    }
}
