using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CommonLibrary.Devices;
using IoDeviceLibrary.Devices;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using ObneVex.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.ObneVexDevices
{
    /// <summary>
    /// The TELVOTEC units as the program joins them: each unit opens its parts, which talk over
    /// 127.0.0.1 to the mass-notification simulator or to the Barionet stand-in.
    /// </summary>
    public class TelvotecUnitTests
    {
        /// <summary>
        /// Polls the condition every 20 ms until it holds or the deadline passes. The default
        /// deadline is 5000 ms. The deadline is read from DateTime.Now, so a jump in the wall clock
        /// shortens or lengthens the wait.
        /// </summary>
        private static bool waitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                // Past the deadline the condition is read once more, so a state that arrives
                // during the last sleep still counts as success.
                if (DateTime.Now > end) return condition();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Returns a connected simulator that the caller must dispose. The port comes back through
        /// the out parameter so the unit's notifier can be pointed at it.
        /// </summary>
        private static TelvotecMassNotificationSimulatorNetwork startSimulator(out int port)
        {
            port = IoDeviceLibrary.TestWait.FreePort();
            TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork();
            // The simulator holds exactly one file, so the tests below wait for a remote file
            // count of 1.
            simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
            simulator.Connect("127.0.0.1", port);
            return simulator;
        }

        [Fact]
        public void EdgeUnitConnectsThroughItsNotifierAndReportsStatus()
        {
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            using (TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2())
            {
                Assert.Equal(TelvotecDeviceTypes.Ixvilix_Edge, unit.TelvotecType);
                // For an Edge unit the notifier itself is the part at index 0.
                Assert.Same(unit.MassNotifier, unit.GetDevice(0));
                unit.MassNotifier.RemoteIpAddress = "127.0.0.1";
                unit.MassNotifier.RemotePort = port;

                int progress = -1;
                bool completed = false;
                // The handlers keep the last progress value and whether completion came without an
                // error. The asserts read them right after Connect with no wait, so both events
                // must have been raised before Connect returns.
                unit.ConnectProgressChanged += (s, e) => progress = e.ProgressPercentage;
                unit.ConnectionComplete += (s, e) => completed = e.Error == null;
                unit.Connect();

                Assert.True(completed);
                Assert.Equal(100, progress);
                // The unit follows its lead part, the notifier.
                Assert.True(waitFor(() => unit.ConnectionState == ConnectionStateType.Connected && unit.RemoteAudioFiles.Count == 1));
                Assert.NotEqual("Disconnected", unit.Status);
                Assert.NotEqual(TelvotecStatusType.Critical, unit.ErrorState);
                // The notifier is also the unit's I/O device, and its link is the I/O link.
                Assert.True(unit.IoDeviceConnected);

                // After Close the asserts expect both the unit and its notifier to be
                // disconnected, and the unit's status and error state to show Disconnected and
                // Critical.
                unit.Close("test done");
                Assert.True(unit.NotConnected);
                Assert.True(unit.MassNotifier.NotConnected);
                Assert.False(unit.IoDeviceConnected);
                Assert.Equal("Disconnected", unit.Status);
                Assert.Equal(TelvotecStatusType.Critical, unit.ErrorState);
                simulator.Close("test done");
            }
        }

        [Fact]
        public void EdgeUnitPlaysByKeySetsVolumeMuteAndPower()
        {
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            using (TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2())
            {
                unit.MassNotifier.RemoteIpAddress = "127.0.0.1";
                unit.MassNotifier.RemotePort = port;
                unit.Connect();
                // The wait covers both the link and the file list, because PlayRemoteFile looks up
                // the file by name.
                Assert.True(waitFor(() => !unit.NotConnected && unit.RemoteAudioFiles.Count == 1));

                unit.PlayRemoteFile("alert.wav");
                Assert.True(waitFor(() => unit.AudioActive));
                unit.Stop();
                Assert.True(waitFor(() => !unit.AudioActive));

                unit.VolumePercentage = 50;
                // The volume is read back from the device rather than from the value just set, so
                // the check allows a 5-point difference.
                Assert.True(waitFor(() => Math.Abs(unit.VolumePercentage - 50) < 5));
                unit.Mute = true;
                Assert.True(waitFor(() => unit.Mute));

                // Power goes to the part that controls it; an Edge unit has none, so the unit only
                // records the state.
                Assert.False(unit.HasPowerControl);
                // With no part to forward to, the setter only stores the value, and the getter
                // returns it as set.
                unit.PowerState = false;
                Assert.False(unit.PowerState);
                unit.PowerState = true;
                Assert.True(unit.PowerState);

                unit.Close("test done");
                simulator.Close("test done");
            }
        }

        /// <summary>
        /// The sound level at one metre (drawn on the map) takes the level table's 5% step at or
        /// below the volume: 47% gives the 45% step, not 0. The notifier keeps whole dB, so a 50%
        /// volume reads back as 49.5% and still gives the 50% step.
        /// </summary>
        [Fact]
        public void MnsUnitsReportTheSoundLevelOfTheVolumeStepAtOrBelowTheVolume()
        {
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            using (TelvotecMnsDevice mns = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom))
            using (TelvotecMnsDeviceGen2 edge = new TelvotecMnsDeviceGen2())
            {
                // Adding the TELVOTEC_MNS part gives the custom unit a notifier. Both units can
                // then be cast to ITelvotecMnsDevice in the loop.
                mns.AddDevice(DeviceTypes.TELVOTEC_MNS);
                foreach (TelvotecNetworkDevice unit in new TelvotecNetworkDevice[] { mns, edge })
                {
                    ITelvotecMassNotificationNetworkDevice notifier = ((ITelvotecMnsDevice)unit).MassNotifier;
                    notifier.RemoteIpAddress = "127.0.0.1";
                    notifier.RemotePort = port;
                    unit.Connect();
                    Assert.True(waitFor(() => unit.ConnectionState == ConnectionStateType.Connected));
                    // The expected levels are fractions of this table maximum, chosen by the
                    // unit's speaker type. Example: a volume of 47 falls to the 45% step, which
                    // gives maximum × 0.875.
                    double maximum = TelvotecNetworkDevice.SpeakerMaxSpl[unit.SpeakerType];

                    unit.VolumePercentage = 47;
                    // Each volume is awaited before SplAtOneMeter is read, so the level is
                    // computed from the volume read back from the notifier. That is why the 50
                    // case expects the 49.5 reading to land on the 50% step.
                    Assert.True(waitFor(() => Math.Abs(unit.VolumePercentage - 47) < 1));
                    Assert.Equal(maximum * 0.875, unit.SplAtOneMeter, 6);
                    unit.VolumePercentage = 50;
                    Assert.True(waitFor(() => Math.Abs(unit.VolumePercentage - 50) < 1));
                    Assert.Equal(maximum * 0.8883136094674556, unit.SplAtOneMeter, 6);
                    unit.Close("test done");
                }
                simulator.Close("test done");
            }
        }

        [Fact]
        public void IoUnitReadsInputsAndSwitchesAnOutputThroughItsBarionet()
        {
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            using (TelvotecIoDevice unit = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
            {
                // Set before Connect so the first read after startup already sees it. The check
                // after connect expects it as DigitalInputs[1].
                standIn[202] = 1;
                unit.AddDevice(DeviceTypes.Barix_Barionet);
                Assert.True(unit.HasIoDevice);
                // The I/O part must be both the unit's IoDevice and one of its listed parts.
                Assert.True(unit.Contains(unit.IoDevice));
                BarionetIoNetworkDevice barionet = (BarionetIoNetworkDevice)unit.IoDevice;
                barionet.RemoteIpAddress = "127.0.0.1";
                barionet.RemotePort = standIn.Port;

                unit.Connect();
                Assert.True(waitFor(() => barionet.StartupComplete));
                Assert.True(waitFor(() => unit.ConnectionState == ConnectionStateType.Connected));
                Assert.True(barionet.DigitalInputs[1]);

                barionet.SetRelay(2, true);
                Assert.True(waitFor(() => standIn[2] == 1 && barionet.Relays[1]));

                unit.Close("test done");
                Assert.True(barionet.NotConnected);
            }
        }

        [Fact]
        public void IoUnitFollowsItsBarionetWhenItsRouterDoesNotAnswer()
        {
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            using (TelvotecIoDevice unit = new TelvotecIoDevice())
            {
                unit.AddDevice(DeviceTypes.Barix_Barionet);
                // Both parts are added, but only the Barionet has a peer.
                unit.AddDevice(DeviceTypes.MikroTik_Router);
                BarionetIoNetworkDevice barionet = (BarionetIoNetworkDevice)unit.IoDevice;
                barionet.RemoteIpAddress = "127.0.0.1";
                barionet.RemotePort = standIn.Port;
                unit.Router.RemoteIpAddress = "127.0.0.1";
                // The router gets a free port with no listener, so it never answers. The unit
                // still reaches Connected once the Barionet's startup is complete, while the
                // router stays NotConnected.
                unit.Router.RemotePort = IoDeviceLibrary.TestWait.FreePort();

                unit.Connect();
                Assert.True(waitFor(() => barionet.StartupComplete && unit.StartupComplete));
                Assert.Equal(ConnectionStateType.Connected, unit.ConnectionState);
                Assert.True(unit.Router.NotConnected);

                unit.Close("test done");
            }
        }

        [Fact]
        public void UnitWithoutPartsCannotConnectAndUnitsSaveAndLoadTheirParts()
        {
            using (TelvotecIoDevice empty = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
            {
                // The holder keeps the completion event arguments, so the test can check that
                // Result carries Cannot_Connect as well as the unit's state.
                RunWorkerCompletedEventArgsHolder holder = new RunWorkerCompletedEventArgsHolder();
                empty.ConnectionComplete += (s, e) => holder.Args = e;
                empty.Connect();
                Assert.Equal(ConnectionStateType.Cannot_Connect, empty.ConnectionState);
                Assert.Equal(ConnectionStateType.Cannot_Connect, holder.Args.Result);
            }

            using (TelvotecIoDevice unit = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
            {
                unit.AddDevice(DeviceTypes.Barix_Barionet);
                unit.AddDevice(DeviceTypes.MikroTik_Router);
                unit.IoDevice.DeviceName = "io-part";
                unit.Router.RemoteIpAddress = "127.0.0.1";
                unit.DeviceName = "unit";
                unit.SetDeviceIndex(DeviceTypes.MikroTik_Router, 0);
                // The Guid is kept to prove that both the XML load and the JSON load restore it
                // instead of creating a new one.
                Guid guid = unit.Guid;

                StringWriter text = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    // WriteXml writes only the unit's content, so the test adds the enclosing
                    // element that ReadXml will find on the reader.
                    writer.WriteStartElement("TelvotecIoDevice");
                    unit.WriteXml(writer);
                    writer.WriteEndElement();
                }

                using (TelvotecIoDevice copy = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
                using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
                {
                    copy.ReadXml(reader);
                    Assert.Equal(guid, copy.Guid);
                    Assert.Equal("unit", copy.DeviceName);
                    Assert.True(copy.HasIoDevice);
                    Assert.True(copy.HasRouter);
                    Assert.Equal("io-part", copy.IoDevice.DeviceName);
                    // The count of 2 shows that the Barionet and the router were both rebuilt from
                    // the XML.
                    Assert.Equal(2, copy.DeviceList.Count);
                }

                using (TelvotecIoDevice fromJson = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
                {
                    // The JSON path works on a fresh unit. It must bring back the same Guid, the
                    // same parts and the part's name.
                    fromJson.ParseJson(unit.Stringify());
                    Assert.Equal(guid, fromJson.Guid);
                    Assert.True(fromJson.HasIoDevice && fromJson.HasRouter);
                    Assert.Equal("io-part", fromJson.IoDevice.DeviceName);
                }
            }
        }

        [Fact]
        public void PartAddedAgainReplacesTheOldOneInTheDeviceList()
        {
            using (TelvotecIoDevice unit = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
            {
                unit.AddDevice(DeviceTypes.Barix_Barionet);
                // A second part of the same type replaces the first. The list keeps one entry, and
                // IoDevice refers to that entry.
                unit.AddDevice(DeviceTypes.Barix_Barionet);
                Assert.Single(unit.DeviceList);
                Assert.Same(unit.IoDevice, unit.DeviceList[0]);
            }
        }

        [Fact]
        public void Nxt360XUnitLoadedFromItsSettingsListsItsProperties()
        {
            using (TelvotecNxtDevice unit = new TelvotecNxtDevice())
            using (TelvotecNxtDevice copy = new TelvotecNxtDevice())
            {
                // The type is set before Stringify, so the copy is loaded as a 360X.
                unit.TelvotecType = TelvotecDeviceTypes.TELVOTEC_360X;
                unit.DeviceName = "mast";
                // A 360X has no pan-tilt, so loading it releases its tour controller.
                copy.ParseJson(unit.Stringify());
                Assert.Equal(TelvotecDeviceTypes.TELVOTEC_360X, copy.TelvotecType);
#pragma warning disable 618
                string[] properties = copy.ToStringArray();
#pragma warning restore 618
                // Index 1 of the property array holds the device name.
                Assert.Equal("mast", properties[1]);
            }
        }

        /// <summary>
        /// A 360X unit has an audio streamer and no router: while it is not connected it reports
        /// power control, as its streamer firmware cannot be read yet.
        /// </summary>
        [Fact]
        public void Nxt360XUnitWithItsStreamerReportsPowerControlWhileNotConnected()
        {
            using (TelvotecNxtDevice unit = new TelvotecNxtDevice())
            {
                // Setting the type to 360X gives the unit a streamer and no router.
                unit.TelvotecType = TelvotecDeviceTypes.TELVOTEC_360X;
                Assert.True(unit.HasAudioStreamer);
                Assert.False(unit.HasRouter);
                Assert.True(unit.HasPowerControl);
            }
        }

        [Fact]
        public void StatusFlagsWithTheSameFlagsFindEachOtherInAHashSet()
        {
            global::ObneVex.Protocol.Telvotec.StatusFlags first = new global::ObneVex.Protocol.Telvotec.StatusFlags();
            global::ObneVex.Protocol.Telvotec.StatusFlags second = new global::ObneVex.Protocol.Telvotec.StatusFlags();
            // Two separate instances are filled from equal tables. Contains can only find the
            // second if Equals and GetHashCode compare flag content, not references.
            first.FromHashtable(new System.Collections.Hashtable { { "AmpsOn", true } });
            second.FromHashtable(new System.Collections.Hashtable { { "AmpsOn", true } });
            System.Collections.Generic.HashSet<global::ObneVex.Protocol.Telvotec.StatusFlags> seen =
                new System.Collections.Generic.HashSet<global::ObneVex.Protocol.Telvotec.StatusFlags>();
            seen.Add(first);
            Assert.Contains(second, seen);
        }

        /// <summary>
        /// A class holder lets the lambda store the event arguments, and the test reads them after
        /// Connect returns.
        /// </summary>
        private class RunWorkerCompletedEventArgsHolder
        {
            public System.ComponentModel.RunWorkerCompletedEventArgs Args;
        }
    }
}
