using System;
using System.Collections.Generic;
using System.IO;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using ObneVex.Devices;
using Stubs.AudioStreamerLibrary;
using Xunit;
using static GalteRex.Tests.IoDeviceLibrary.TestWait;

namespace GalteRex.Tests.ObneVexRouting
{
    /// <summary>
    /// The group's audio state following its units, as the main window's group manager joins
    /// them: Edge units (TelvotecMnsDeviceGen2) whose notifiers talk over 127.0.0.1 to the
    /// library's mass-notification simulator.
    /// </summary>
    public class TelvotecGroupAudioTests
    {
        private static TelvotecMassNotificationSimulatorNetwork startSimulator(string fileName, out int port, string description = "")
        {
            port = FreePort();
            TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork();
            simulator.AddAudioFile(new AudioFileInfoType("1", fileName, description));
            simulator.Connect("127.0.0.1", port);
            return simulator;
        }

        /// <summary>
        /// Job: the group's audio state follows its units. A unit that connects after the group
        /// has started adds its stored files to the group's list; a unit playing one of them
        /// makes the group's audio active, and the group goes quiet when the playback ends.
        /// </summary>
        [Fact]
        public void GroupAudioStateFollowsItsUnits()
        {
            int firstPort, secondPort;
            using (TelvotecMassNotificationSimulatorNetwork first = startSimulator("alert.wav", out firstPort))
            using (TelvotecMassNotificationSimulatorNetwork second = startSimulator("siren.wav", out secondPort))
            {
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecMnsDeviceGen2 mast = TelvotecGroupTests.edgeUnit(firstPort, "mast");
                TelvotecMnsDeviceGen2 tower = TelvotecGroupTests.edgeUnit(secondPort, "tower");
                group.AddDevice(mast);
                group.RoutingScheme = RoutingSchemeType.Broadcast;
                // The group's streamer, set up as in the multicast dialog: here to 127.0.0.1.
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = FreePort();
                group.AudioUnicaster.SocketTimeOut = 500;
                try
                {
                    group.Connect();
                    Assert.True(Until(() => group.Connected && group.StartupComplete && group.RemoteAudioFiles.Count == 1, 15000));

                    group.AddDevice(tower);
                    tower.Connect();
                    Assert.True(Until(() => group.RemoteAudioFiles.Count == 2, 15000), "the unit's files are not in the group's list");

                    group.PlayRemoteFile(new List<int> { 1 }, "siren.wav", false, 0, false, false);
                    Assert.True(Until(() => tower.AudioActive, 15000));
                    Assert.True(Until(() => group.AudioActive, 15000), "the group's audio is not active");

                    group.Stop(new List<int> { 1 });
                    Assert.True(Until(() => !tower.AudioActive, 15000));
                    Assert.True(Until(() => !group.AudioActive, 15000), "the group's audio stays active");
                }
                finally
                {
                    group.Close();
                    group.Dispose();
                    first.Close("test done");
                    second.Close("test done");
                }
            }
        }

        /// <summary>
        /// Job: the group streamer's end points, as the main window's group manager joins them:
        /// its settings bring the saved group streamer, a speaker on the custom firmware (the
        /// stand-in's) hands the group its stream source as an end point, and the group streamer
        /// plays to it, again at once after a Stop.
        /// </summary>
        [Fact]
        public void GroupStreamerPlaysToTheSpeakersStreamSourceAgainAfterStop()
        {
            string path = global::GalteRex.Tests.AudioStreamerLibrary.TestAudio.WriteTone(0.2);
            System.Collections.Specialized.StringCollection savedList = global::AudioStreamerLibrary.DataManager.Instance.SettingMulticastList;
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                TelvotecMnsDevice mns = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mns" };
                mns.AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                BarixStreamingDevice streamer = (BarixStreamingDevice)mns.AudioStreamer;
                // The group address the speaker listens to: here its own RTP port on 127.0.0.1.
                speaker.Url1 = "rtp://127.0.0.1:" + speaker.RtpPort;
                int groupPort = FreePort();
                using (UnicastGroupStreamDevice edited = new UnicastGroupStreamDevice())
                {
                    // As the group editor saves it.
                    edited.RemoteIpAddress = "127.0.0.1";
                    edited.RemotePort = groupPort;
                    edited.SaveMulticastList();
                }
                TelvotecGroupManager group = new TelvotecGroupManager();
                try
                {
                    group.LoadOptionSettings();
                    Assert.Equal(groupPort, group.AudioUnicaster.RemotePort);

                    global::GalteRex.Tests.AudioStreamerLibrary.TestAudio.Connect(streamer, speaker);
                    Assert.True(Until(() => streamer.StreamSources != null && streamer.StreamSources.Contains("127.0.0.1:" + speaker.RtpPort), 5000), "no stream source");
                    group.AddDevice(mns);
                    group.UpdateMulticastList();
                    global::CommonLibrary.BaseTypes.MulticastEndPoint endPoint = Assert.Single(group.MulticastEndPoints);
                    Assert.Equal(speaker.RtpPort, endPoint.Port);

                    group.AudioUnicaster.Connect();
                    group.AudioUnicaster.Play(path);
                    Assert.True(Until(() => group.AudioUnicaster.AudioStreamState == AudioStateType.Stopped && speaker.RtpPacketCount >= 10, 15000), "the speaker got no group stream");
                    group.AudioUnicaster.Stop();
                    int before = speaker.RtpPacketCount;
                    System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                    group.AudioUnicaster.Play(path);
                    Assert.True(Until(() => speaker.RtpPacketCount > before, 15000));
                    Assert.True(watch.ElapsedMilliseconds < 1500, "the stream after Stop came " + watch.ElapsedMilliseconds + " ms late");
                    Assert.True(Until(() => speaker.RtpPacketCount - before >= 10, 5000), "the stream after Stop was cut short");
                }
                finally
                {
                    mns.Close("test done");
                    group.Close();
                    group.Dispose();
                    global::AudioStreamerLibrary.DataManager.Instance.SettingMulticastList = savedList;
                    global::AudioStreamerLibrary.DataManager.Instance.Save();
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Job: play on the group streamer of a new profile, which has no address of its own: it
        /// cannot open, so it sends the speaker nothing (no late burst), and Stop ends its stream
        /// at once, as a second press of the preset's hotkey does.
        /// </summary>
        [Fact]
        public void GroupStreamerThatCannotOpenSendsNothingAndStops()
        {
            string path = global::GalteRex.Tests.AudioStreamerLibrary.TestAudio.WriteTone(3.0);
            System.Collections.Specialized.StringCollection savedList = global::AudioStreamerLibrary.DataManager.Instance.SettingMulticastList;
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                TelvotecMnsDevice mns = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mns" };
                mns.AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                BarixStreamingDevice streamer = (BarixStreamingDevice)mns.AudioStreamer;
                speaker.Url1 = "rtp://127.0.0.1:" + speaker.RtpPort;
                using (UnicastGroupStreamDevice edited = new UnicastGroupStreamDevice())
                {
                    // A new profile: no group streamer address saved.
                    edited.SaveMulticastList();
                }
                TelvotecGroupManager group = new TelvotecGroupManager();
                try
                {
                    group.LoadOptionSettings();
                    global::GalteRex.Tests.AudioStreamerLibrary.TestAudio.Connect(streamer, speaker);
                    Assert.True(Until(() => streamer.StreamSources != null && streamer.StreamSources.Contains("127.0.0.1:" + speaker.RtpPort), 5000), "no stream source");
                    group.AddDevice(mns);
                    group.UpdateMulticastList();
                    Assert.Single(group.MulticastEndPoints);
                    group.Connect();
                    Assert.True(Until(() => group.StartupComplete, 15000), "startup");
                    Assert.NotEqual(ConnectionStateType.Connected, group.AudioUnicaster.ConnectionState);

                    group.RoutingScheme = RoutingSchemeType.Multicast;
                    group.Play(path);
                    Assert.True(Until(() => group.AudioUnicaster.AudioStreamState != AudioStateType.Stopped, 5000));
                    System.Threading.Thread.Sleep(2000);
                    group.Stop();
                    Assert.True(Until(() => group.AudioUnicaster.AudioStreamState == AudioStateType.Stopped, 1000), "Stop does not end the stream");
                    // An end point socket opened on the packet path waits out the socket time-out.
                    System.Threading.Thread.Sleep(group.AudioUnicaster.SocketTimeOut);
                    Assert.Equal(0, speaker.RtpPacketCount);
                }
                finally
                {
                    mns.Close("test done");
                    group.Close();
                    group.Dispose();
                    global::AudioStreamerLibrary.DataManager.Instance.SettingMulticastList = savedList;
                    global::AudioStreamerLibrary.DataManager.Instance.Save();
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Job: a speaker's unit drops and comes back while the group streamer plays to the group
        /// list (as the units do while they connect, when the first group play comes): the group
        /// closes the speaker's end point and opens it again, which waits out the socket time-out
        /// under Mono. The other speaker's stream goes on at the playback rate meanwhile (it
        /// stalled that long and then came in a burst), and the speaker that came back gets the
        /// stream again.
        /// </summary>
        [Fact]
        public void GroupStreamerKeepsItsRateWhileASpeakersEndPointOpens()
        {
            string path = global::GalteRex.Tests.AudioStreamerLibrary.TestAudio.WriteTone(10.0);
            System.Collections.Specialized.StringCollection savedList = global::AudioStreamerLibrary.DataManager.Instance.SettingMulticastList;
            using (BarixStreamerSimulator first = new BarixStreamerSimulator())
            using (BarixStreamerSimulator second = new BarixStreamerSimulator())
            {
                BarixStreamerSimulator[] speakers = { first, second };
                TelvotecMnsDevice[] units = new TelvotecMnsDevice[2];
                using (UnicastGroupStreamDevice edited = new UnicastGroupStreamDevice())
                {
                    edited.RemoteIpAddress = "127.0.0.1";
                    edited.RemotePort = FreePort();
                    edited.SaveMulticastList();
                }
                TelvotecGroupManager group = new TelvotecGroupManager();
                List<int> counts = new List<int>();
                bool sampling = true;
                System.Threading.Thread sampler = new System.Threading.Thread(() =>
                {
                    while (sampling)
                    {
                        lock (counts)
                        {
                            counts.Add(first.RtpPacketCount);
                        }
                        System.Threading.Thread.Sleep(20);
                    }
                });
                try
                {
                    group.LoadOptionSettings();
                    // Each end point socket's open waits this long under Mono.
                    group.AudioUnicaster.SocketTimeOut = 2000;
                    for (int i = 0; i < 2; i++)
                    {
                        units[i] = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mns" + i };
                        units[i].AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        speakers[i].Url1 = "rtp://127.0.0.1:" + speakers[i].RtpPort;
                        global::GalteRex.Tests.AudioStreamerLibrary.TestAudio.Connect((BarixStreamingDevice)units[i].AudioStreamer, speakers[i]);
                        group.AddDevice(units[i]);
                    }
                    Assert.True(Until(() => units[0].StreamSources != null && units[0].StreamSources.Count > 0 && units[1].StreamSources != null && units[1].StreamSources.Count > 0, 5000), "no stream sources");
                    group.UpdateMulticastList();
                    Assert.Equal(2, group.MulticastEndPoints.Count);
                    group.AudioUnicaster.Connect();
                    group.AudioUnicaster.Play(path);
                    Assert.True(Until(() => first.RtpPacketCount >= 10 && second.RtpPacketCount >= 10, 5000), "the speakers got no group stream");

                    sampler.Start();
                    // As the group does when the unit drops and comes back.
                    global::CommonLibrary.BaseTypes.NetworkDeviceEndPoint endPoint = new global::CommonLibrary.BaseTypes.NetworkDeviceEndPoint(units[1].AudioStreamer.RemoteIpAddress, units[1].AudioStreamer.StreamPort);
                    group.AudioUnicaster.CloseEndPointConnection(endPoint, "unicast device disconnected");
                    group.AudioUnicaster.OpenEndPointConnection(endPoint);
                    int before = second.RtpPacketCount;
                    Assert.True(Until(() => second.RtpPacketCount > before + 10, 8000), "the speaker that came back got no stream");
                    sampling = false;
                    sampler.Join();
                    int most = 0;
                    lock (counts)
                    {
                        // 200 ms of the stream are 10 packets.
                        for (int i = 10; i < counts.Count; i++)
                        {
                            most = Math.Max(most, counts[i] - counts[i - 10]);
                        }
                    }
                    Assert.True(most <= 20, most + " packets in 200 ms: the stream stalled and came in a burst");
                }
                finally
                {
                    sampling = false;
                    foreach (TelvotecMnsDevice unit in units)
                    {
                        unit?.Close("test done");
                    }
                    group.Close();
                    group.Dispose();
                    global::AudioStreamerLibrary.DataManager.Instance.SettingMulticastList = savedList;
                    global::AudioStreamerLibrary.DataManager.Instance.Save();
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// The group's file list is merged by name, the first unit's entry kept: when that unit
        /// leaves the group, the entry of the unit that stays takes its place.
        /// </summary>
        [Fact]
        public void GroupFileListFollowsAUnitLeavingTheGroup()
        {
            int firstPort, secondPort;
            using (TelvotecMassNotificationSimulatorNetwork first = startSimulator("alert.wav", out firstPort, "Alert"))
            using (TelvotecMassNotificationSimulatorNetwork second = startSimulator("alert.wav", out secondPort, "Evacuate"))
            {
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecMnsDeviceGen2 mast = TelvotecGroupTests.edgeUnit(firstPort, "mast");
                TelvotecMnsDeviceGen2 tower = TelvotecGroupTests.edgeUnit(secondPort, "tower");
                group.AddDevice(mast);
                group.AddDevice(tower);
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = FreePort();
                group.AudioUnicaster.SocketTimeOut = 300;
                try
                {
                    group.Connect();
                    Assert.True(Until(() => group.StartupComplete && mast.RemoteAudioFiles.Count == 1 && tower.RemoteAudioFiles.Count == 1, 15000));
                    Assert.True(Until(() => group.RemoteAudioFiles.Count == 1 && group.RemoteAudioFiles[0].Description == "Alert", 15000));

                    if (group.DeviceCount > 0) group.RemoveDevice(0);
                    Assert.Equal("Evacuate", Assert.Single(group.RemoteAudioFiles).Description);
                }
                finally
                {
                    mast.Close("test done");
                    group.Close();
                    group.Dispose();
                    first.Close("test done");
                    second.Close("test done");
                }
            }
        }

        /// <summary>
        /// The group ends a unit's playback when the unit's audio thread stops: an MNS unit with
        /// a Barix streamer (the stand-in), powered up by the group for a stream, is powered down
        /// again once the stream is stopped. The stop state lasts only until the thread idles.
        /// </summary>
        [Fact]
        public void GroupPowersDownTheUnitWhenItsStreamStops()
        {
            string path = Path.Combine(Path.GetTempPath(), "obn-audio-" + Guid.NewGuid().ToString("N") + ".wav");
            using (global::NAudio.Wave.WaveFileWriter writer = new global::NAudio.Wave.WaveFileWriter(path, new global::NAudio.Wave.WaveFormat(8000, 16, 1)))
            {
                writer.Write(new byte[80000], 0, 80000);
            }
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecMnsDevice mns = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mns" };
                mns.AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                BarixStreamingDevice streamer = (BarixStreamingDevice)mns.AudioStreamer;
                streamer.SocketTimeOut = 300;
                streamer.RemoteIpAddress = "127.0.0.1";
                streamer.RemotePort = speaker.RtpPort;
                streamer.NetworkProtocol = NetworkProtocolType.RTP;
                streamer.ControlPort = speaker.ControlPort;
                streamer.ControlNetworkProtocol = NetworkProtocolType.TCP;
                group.AddDevice(mns);
                group.SelectedDeviceIndex = 0;
                group.RoutingScheme = RoutingSchemeType.Unicast;
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = FreePort();
                group.AudioUnicaster.SocketTimeOut = 300;
                try
                {
                    group.Connect();
                    Assert.True(Until(() => group.Connected && mns.AudioStreamerConnected && streamer.StartupComplete, 15000));

                    group.Play(path);
                    Assert.True(Until(() => streamer.ThreadState == AudioStreamThreadStateType.S_STREAMING && mns.PowerState, 15000));

                    group.Stop();
                    Assert.True(Until(() => !mns.PowerState, 15000), "the unit stays powered");
                }
                finally
                {
                    group.Close();
                    group.Dispose();
                    File.Delete(path);
                }
            }
        }
    }
}
