using System.IO;
using System.Threading;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary.BaseTypes;
using GalteRex.Tests.IoDeviceLibrary;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class MulticastAudioStreamDeviceTests
    {
        /// <summary>
        /// Job: play an audio file to a group of speakers over RTP: the multicaster sends the
        /// stream to every enabled end point of its list and counts the playback.
        /// </summary>
        [Fact]
        public void PlayFile_ReachesEveryEnabledSpeaker()
        {
            string path = TestAudio.WriteTone(0.2);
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
                    Assert.True(TestWait.Until(() => multicaster.AudioStreamState == AudioStateType.Stopped && speaker1.RtpPacketCount == 10 && speaker2.RtpPacketCount == 10));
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

        /// <summary>
        /// Job: save the speaker list: an end point listed three times, the last copy at the end,
        /// is saved once.
        /// </summary>
        [Fact]
        public void SaveMulticastList_KeepsOneOfThreeCopies()
        {
            MulticastAudioStreamDevice multicaster = new MulticastAudioStreamDevice();
            try
            {
                multicaster.RemoteIpAddress = "127.0.0.1";
                multicaster.RemotePort = 41000;
                multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", 41001));
                multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", 41002));
                multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", 41001));
                multicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", 41001));

                multicaster.SaveMulticastList();

                Assert.Equal(2, multicaster.EndPointCount);
            }
            finally
            {
                multicaster.ClearMulticastList();
                multicaster.SaveMulticastList();
                multicaster.Dispose();
            }
        }

        /// <summary>
        /// Job: stream to groups of unicast speakers: removing a group end point takes its speaker
        /// list along, and the next group keeps its own speakers.
        /// </summary>
        [Fact]
        public void UnicastGroups_RemoveEndPointKeepsNextGroupsSpeakers()
        {
            UnicastGroupStreamDevice unicaster = new UnicastGroupStreamDevice();
            try
            {
                unicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", 41001));
                unicaster.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", 41002));
                unicaster.AddDeviceToUnicastGroup(0, new NetworkDeviceEndPoint("127.0.0.1", 41011));
                unicaster.AddDeviceToUnicastGroup(1, new NetworkDeviceEndPoint("127.0.0.1", 41012));

                unicaster.RemoveEndPoint(0);

                Assert.Equal(1, unicaster.EndPointCount);
                Assert.Equal(41012, Assert.Single(unicaster.UnicastGroups[1]).Port);
            }
            finally
            {
                unicaster.Dispose();
            }
        }
    }
}
