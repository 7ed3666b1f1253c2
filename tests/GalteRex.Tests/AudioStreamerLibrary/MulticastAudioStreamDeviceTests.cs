using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary.BaseTypes;
using NAudio.Wave;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class MulticastAudioStreamDeviceTests
    {
        private static string writeWave(double seconds)
        {
            string path = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
            {
                for (int index = 0; index < (int)(8000 * seconds); index++)
                {
                    writer.WriteSample(0.2f * (float)Math.Sin(2 * Math.PI * 440 * index / 8000));
                }
            }
            return path;
        }

        private static bool waitFor(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < milliseconds)
            {
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Job: play an audio file to a group of speakers over RTP: the multicaster sends the
        /// stream to every enabled end point of its list and counts the playback.
        /// </summary>
        [Fact]
        public void PlayFile_ReachesEveryEnabledSpeaker()
        {
            string path = writeWave(0.2);
            using (BarixStreamerSimulator speaker1 = new BarixStreamerSimulator())
            using (BarixStreamerSimulator speaker2 = new BarixStreamerSimulator())
            using (BarixStreamerSimulator disabled = new BarixStreamerSimulator())
            {
                MulticastAudioStreamDevice multicaster = new MulticastAudioStreamDevice();
                try
                {
                    // Each UDP socket's connect waits out the socket time-out under mono; keep it short.
                    multicaster.SocketTimeOut = 300;
                    multicaster.RemoteIpAddress = "127.0.0.1";
                    multicaster.RemotePort = speaker1.RtpPort;
                    multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", speaker1.RtpPort));
                    multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", speaker2.RtpPort));
                    int index = multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", disabled.RtpPort));
                    multicaster.SetEndPointEnableState(index, false);
                    multicaster.Connect();

                    multicaster.Play(path);
                    Assert.True(waitFor(() => multicaster.AudioStreamState == AudioStateType.Stopped && speaker1.RtpPacketCount == 10 && speaker2.RtpPacketCount == 10));
                    Thread.Sleep(100);
                    Assert.Equal(0, disabled.RtpPacketCount);
                    Assert.Equal(10, speaker1.RtpPacketCount);
                    Assert.Equal(1, multicaster.AudioPlaybackStatistics.Count);
                }
                finally
                {
                    multicaster.Dispose();
                    File.Delete(path);
                }
            }
        }
    }
}
