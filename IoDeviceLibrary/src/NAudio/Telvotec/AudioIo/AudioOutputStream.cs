using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The audio a file holds, as the RTP payload type it is sent with.
    /// </summary>
    [ComVisible(false)]
    public static class AudioOutputStream
    {
        /// <summary>
        /// The payload type of the audio file at filePath: an MP3 file is MPEG; a WAV file is
        /// read by its format (16-bit PCM, A-law or μ-law, at 8 kHz or the higher rates); any other
        /// file, or one that can't be read, is unknown.
        /// </summary>
        public static RtpPayloadType GetRtpPayload(string filePath)
        {
            try
            {
                if (string.Equals(Path.GetExtension(filePath), ".mp3", StringComparison.OrdinalIgnoreCase))
                {
                    return RtpPayloadType.MPEG;
                }
                using (WaveFileReader reader = new WaveFileReader(filePath))
                {
                    WaveFormat format = reader.WaveFormat;
                    switch (format.Encoding)
                    {
                        case WaveFormatEncoding.ALaw:
                            return format.SampleRate == 8000 ? RtpPayloadType.a_law : RtpPayloadType.a_law8bitMono24kHz;
                        case WaveFormatEncoding.MuLaw:
                            return format.SampleRate == 8000 ? RtpPayloadType.μ_law : RtpPayloadType.μ_law8bitMono24kHz;
                        case WaveFormatEncoding.Pcm:
                            if (format.BitsPerSample != 16) break;
                            if (format.Channels == 1 && format.SampleRate == 8000) return RtpPayloadType.PCM16bitBigEndianMono8kHz;
                            if (format.Channels == 1 && format.SampleRate == 24000) return RtpPayloadType.PCM16bitBigEndianMono24kHz;
                            if (format.Channels == 2 && format.SampleRate == 44100) return RtpPayloadType.PCM16bitBigEndianStereo44kHz;
                            if (format.Channels == 2 && format.SampleRate == 48000) return RtpPayloadType.PCM16bitBigEndianStereo48kHz;
                            return RtpPayloadType.PCM;
                    }
                }
            }
            catch (Exception)
            {
                // not a readable audio file
            }
            return RtpPayloadType.unknown;
        }
    }
}
