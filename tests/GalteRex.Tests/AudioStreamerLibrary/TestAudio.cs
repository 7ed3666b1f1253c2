using System;
using System.IO;
using AudioStreamerLibrary.Devices;
using CommonLibrary.IO;
using GalteRex.Tests.IoDeviceLibrary;
using NAudio.Wave;
using Stubs.AudioStreamerLibrary;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    /// <summary>
    /// What the audio streaming tests share: a WAV file of a tone to play, and a streamer device
    /// connected to the Barix stand-in as the program connects it.
    /// </summary>
    internal static class TestAudio
    {
        /// <summary>A temporary 16-bit WAV file of a 440 Hz tone at a fifth of full scale.</summary>
        public static string WriteTone(double seconds, int sampleRate = 8000, int channels = 1)
        {
            string path = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(sampleRate, 16, channels)))
            {
                int frames = (int)(sampleRate * seconds);
                for (int index = 0; index < frames; index++)
                {
                    float value = 0.2f * (float)Math.Sin(2 * Math.PI * 440 * index / sampleRate);
                    for (int channel = 0; channel < channels; channel++)
                    {
                        writer.WriteSample(value);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Connects streamer to the speaker stand-in (RTP audio, TCP control) and waits up to 8 s
        /// for its startup; the caller asserts what it needs of it.
        /// </summary>
        public static void Connect(BarixStreamingDevice streamer, BarixStreamerSimulator speaker)
        {
            // Each UDP socket's connect waits out the socket time-out under mono; keep it short.
            streamer.SocketTimeOut = 300;
            streamer.Connect("127.0.0.1", speaker.RtpPort, NetworkProtocolType.RTP, speaker.ControlPort, NetworkProtocolType.TCP);
            TestWait.Until(() => streamer.StartupComplete, 8000);
        }
    }
}
