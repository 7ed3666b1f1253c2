using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary.IO;
using NAudio.Wave;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixStreamingDeviceTests
    {
        private static bool waitFor(Func<bool> condition, int milliseconds = 8000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < milliseconds)
            {
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Job: play an audio file to one speaker: the streamer device connects its controller,
        /// which finds the custom firmware and is replaced by that firmware's controller, and the
        /// file goes out over RTP to the speaker.
        /// </summary>
        [Fact]
        public void Connect_FindsFirmwareAndPlaysFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
            {
                for (int index = 0; index < 1600; index++)
                {
                    writer.WriteSample(0.2f * (float)Math.Sin(2 * Math.PI * 440 * index / 8000));
                }
            }
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                try
                {
                    streamer.SocketTimeOut = 300;
                    streamer.Connect("127.0.0.1", speaker.RtpPort, NetworkProtocolType.RTP, speaker.ControlPort, NetworkProtocolType.TCP);
                    Assert.True(waitFor(() => streamer.StartupComplete));
                    Assert.Equal(ExstreamerFirmwareType.TELVOTEC_Custom_Firmware, streamer.ExstreamerFirmware);
                    Assert.True(streamer.AudioController is IBarixControllerCustomTelvotecFirmware);

                    streamer.Play(path);
                    Assert.True(waitFor(() => streamer.AudioStreamState == AudioStateType.Stopped && speaker.RtpPacketCount == 10));
                }
                finally
                {
                    streamer.Dispose();
                    File.Delete(path);
                }
            }
        }
    }
}
