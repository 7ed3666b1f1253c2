using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using IoDeviceLibrary.Devices;
using ObneVex.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.ObneVexRouting
{
    /// <summary>
    /// The TELVOTEC device list, group and web information server as the program joins them: an
    /// Edge unit (TelvotecMnsDeviceGen2) whose notifier talks over 127.0.0.1 to the library's
    /// mass-notification simulator.
    /// </summary>
    public class TelvotecGroupTests
    {
        private static bool waitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end) return condition();
                Thread.Sleep(20);
            }
            return true;
        }

        private static TelvotecMassNotificationSimulatorNetwork startSimulator(out int port)
        {
            port = IoDeviceLibrary.TestWait.FreePort();
            TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork();
            simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
            simulator.Connect("127.0.0.1", port);
            return simulator;
        }

        internal static TelvotecMnsDeviceGen2 edgeUnit(int port, string name)
        {
            TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2();
            unit.DeviceName = name;
            unit.MassNotifier.RemoteIpAddress = "127.0.0.1";
            unit.MassNotifier.RemotePort = port;
            return unit;
        }

        /// <summary>
        /// Job: keep the device list (device list dialog, Save / next start): the saved list comes
        /// back as the same kind of unit with its identity and address, and the restored unit
        /// connects to its device.
        /// </summary>
        [Fact]
        public void DeviceManager_SavesAndLoadsTheDeviceList()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "obn-route-" + Guid.NewGuid().ToString("N") + ".json");
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            {
                try
                {
                    TelvotecDeviceManager saving = new TelvotecDeviceManager { DeviceListFileName = fileName };
                    TelvotecMnsDeviceGen2 unit = edgeUnit(port, "mast");
                    saving.AddDevice(unit);
                    saving.SaveDeviceList();

                    // The main window's own manager reads the list back.
                    TelvotecGroupManager loading = new TelvotecGroupManager { DeviceListFileName = fileName };
                    loading.LoadDeviceList();
                    TelvotecMnsDeviceGen2 loaded = Assert.IsType<TelvotecMnsDeviceGen2>(Assert.Single(loading.DeviceList));
                    Assert.Equal(unit.Guid, loaded.Guid);
                    Assert.Equal("mast", loaded.DeviceName);
                    Assert.Equal(port, loaded.MassNotifier.RemotePort);

                    loaded.Connect();
                    Assert.True(waitFor(() => loaded.ConnectionState == ConnectionStateType.Connected));
                    loaded.Close("test done");
                    loading.Dispose();
                    saving.Dispose();
                    simulator.Close("test done");
                }
                finally
                {
                    File.Delete(fileName);
                }
            }
        }

        /// <summary>
        /// The saved list reads back each kind of unit with its parts: an MNS unit (its notifier
        /// is also an amplifier), an NXT unit (its speaker type) and a Custom unit with a laser.
        /// </summary>
        [Fact]
        public void DeviceManager_ReadsBackEachKindOfUnit()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "obn-units-" + Guid.NewGuid().ToString("N") + ".json");
            try
            {
                using (TelvotecDeviceManager saving = new TelvotecDeviceManager { DeviceListFileName = fileName })
                {
                    saving.AddDevice(new TelvotecMnsDevice(TelvotecDeviceTypes.TELVOTEC_MNS));
                    saving.AddDevice(new TelvotecNxtDevice());
                    TelvotecRxDevice custom = new TelvotecRxDevice(TelvotecDeviceTypes.Custom);
                    custom.AddDevice(DeviceTypes.Priletra_Systems_Laser);
                    saving.AddDevice(custom);
                    saving.SaveDeviceList();
                }
                using (TelvotecGroupManager loading = new TelvotecGroupManager { DeviceListFileName = fileName })
                {
                    loading.LoadDeviceList();
                    Assert.Equal(3, loading.DeviceCount);
                    Assert.Equal(TelvotecDeviceTypes.TELVOTEC_MNS, Assert.IsType<TelvotecMnsDevice>(loading.DeviceList[0]).TelvotecType);
                    Assert.IsType<TelvotecNxtDevice>(loading.DeviceList[1]);
                    TelvotecRxDevice loaded = Assert.IsType<TelvotecRxDevice>(loading.DeviceList[2]);
                    Assert.True(loaded.HasLaser);
                    Assert.NotNull(loaded.Laser);
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Job: keep the device list over two restarts (device list dialog OK, then the main
        /// window's start and close, twice): each unit reads back its parts in their order (the
        /// first leads the unit), each of its class and at its address: an MNS unit, an Edge unit,
        /// an NXT unit, an I/O unit with its Barionet first and a Custom unit with its pan-tilt
        /// first and a laser.
        /// </summary>
        [Fact]
        public void DeviceManager_KeepsEachUnitsPartsInOrderOverTwoRestarts()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "obn-parts-" + Guid.NewGuid().ToString("N") + ".json");
            Func<ICommunicationsDevice, string> partsOf = unit => unit.GetType().Name + ": " + string.Join(", ",
                ((TelvotecNetworkDevice)unit).DeviceList.Select(part => part.GetType().Name + " " + ((InterfaceDevice)part).EndpointDescription));
            try
            {
                string[] saved;
                using (TelvotecDeviceManager saving = new TelvotecDeviceManager { DeviceListFileName = fileName })
                {
                    TelvotecMnsDevice mns = new TelvotecMnsDevice(TelvotecDeviceTypes.TELVOTEC_MNS);
                    mns.Router.RemotePort = 10001;
                    mns.MassNotifier.RemotePort = 10002;
                    saving.AddDevice(mns);
                    saving.AddDevice(edgeUnit(10003, "edge"));
                    TelvotecNxtDevice nxt = new TelvotecNxtDevice();
                    nxt.MassNotifier.RemoteIpAddress = "127.0.0.1";
                    nxt.MassNotifier.RemotePort = 10004;
                    saving.AddDevice(nxt);
                    TelvotecIoDevice io = new TelvotecIoDevice { RemoteIpAddress = "127.0.0.1" };
                    io.AddDevice(DeviceTypes.Barix_Barionet);
                    io.AddDevice(DeviceTypes.MikroTik_Router);
                    ((BarionetIoNetworkDevice)io.IoDevice).RemotePort = 10005;
                    io.Router.RemotePort = 10006;
                    saving.AddDevice(io);
                    TelvotecRxDevice custom = new TelvotecRxDevice(TelvotecDeviceTypes.Custom) { RemoteIpAddress = "127.0.0.1" };
                    custom.AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                    custom.AddDevice(DeviceTypes.TELVOTEC_Laser);
                    custom.PanTiltController.RemotePort = 10007;
                    custom.Laser.RemotePort = 10008;
                    saving.AddDevice(custom);
                    saved = saving.DeviceList.Select(partsOf).ToArray();
                    saving.SaveDeviceList();
                }
                for (int start = 1; start <= 2; start++)
                {
                    using (TelvotecGroupManager loading = new TelvotecGroupManager { DeviceListFileName = fileName })
                    {
                        loading.LoadDeviceList();
                        Assert.Equal(saved, loading.DeviceList.Select(partsOf).ToArray());
                        loading.SaveDeviceList();
                    }
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Job: connect the system (File > System Connect) on a new profile: the group's streamer
        /// has no address yet, yet the units connect and the radar is opened.
        /// </summary>
        [Fact]
        public void GroupManager_ConnectsItsUnitsAndRadarOnANewProfile()
        {
            global::NmeaLibrary.DataManager radar = global::NmeaLibrary.DataManager.Instance;
            bool enabled = radar.SettingRadarEnabled;
            int radarPort = radar.SettingDefaultPort;
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            {
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecMnsDeviceGen2 unit = edgeUnit(port, "mast");
                group.AddDevice(unit);
                try
                {
                    radar.SettingRadarEnabled = true;
                    radar.SettingDefaultPort = global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreeUdpPort();
                    Assert.True(string.IsNullOrEmpty(group.Multicaster.RemoteIpAddress));
                    group.Connect();
                    Assert.NotNull(group.RadarDevice);
                    Assert.True(waitFor(() => unit.ConnectionState == ConnectionStateType.Connected, 15000));
                }
                finally
                {
                    radar.SettingRadarEnabled = enabled;
                    radar.SettingDefaultPort = radarPort;
                    group.Close();
                    group.Dispose();
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// A unit closed by the user in the main window's device list stays closed: its parts
        /// going down on the close are not taken for a lost link that starts a reconnect.
        /// </summary>
        [Fact]
        public void UnitClosedInTheGroupDoesNotReconnect()
        {
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            {
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecMnsDeviceGen2 unit = edgeUnit(port, "mast");
                group.AddDevice(unit);
                try
                {
                    unit.Connect();
                    Assert.True(waitFor(() => unit.ConnectionState == ConnectionStateType.Connected));
                    bool reopened = false;
                    unit.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "ConnectionState" && unit.ConnectionState == ConnectionStateType.Connecting) reopened = true;
                    };

                    unit.Close("closed by user");
                    Assert.False(waitFor(() => reopened, 1000), "the closed unit reconnects");
                    Assert.Equal(ConnectionStateType.Not_Connected, unit.ConnectionState);
                }
                finally
                {
                    group.Dispose();
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// Job: play a stored message to the group (main window, group playback): the group
        /// manager, connected, starts the file on its units and stops them again.
        /// </summary>
        [Fact]
        public void GroupManager_PlaysRemoteFileToTheGroup()
        {
            int port;
            using (TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port))
            {
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecMnsDeviceGen2 unit = edgeUnit(port, "mast");
                group.AddDevice(unit);
                group.SelectedDeviceIndex = 0;
                group.RoutingScheme = RoutingSchemeType.Broadcast;
                // The group's streamer, set up as in the multicast dialog: here to 127.0.0.1.
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = IoDeviceLibrary.TestWait.FreePort();
                group.AudioUnicaster.SocketTimeOut = 500;
                try
                {
                    group.Connect();
                    Assert.True(waitFor(() => group.Connected && unit.RemoteAudioFiles.Count == 1));

                    group.PlayRemoteFile(new List<int> { 0 }, "alert.wav", false, 0, false, false);
                    Assert.True(waitFor(() => unit.AudioActive));

                    group.Stop(new List<int> { 0 });
                    Assert.True(waitFor(() => !unit.AudioActive));
                }
                finally
                {
                    group.Close();
                    group.Dispose();
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// A group of one IO unit whose Barionet is the stand-in, with the group's streamer sending
        /// to 127.0.0.1.
        /// </summary>
        internal static TelvotecGroupManager ioGroup(BarionetStandIn standIn, out TelvotecIoDevice io)
        {
            TelvotecGroupManager group = new TelvotecGroupManager();
            io = new TelvotecIoDevice(TelvotecDeviceTypes.Custom) { DeviceName = "io" };
            io.AddDevice(DeviceTypes.Barix_Barionet);
            BarionetIoNetworkDevice barionet = (BarionetIoNetworkDevice)io.IoDevice;
            barionet.RemoteIpAddress = "127.0.0.1";
            barionet.RemotePort = standIn.Port;
            group.AddDevice(io);
            group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
            group.AudioUnicaster.RemotePort = IoDeviceLibrary.TestWait.FreePort();
            group.AudioUnicaster.SocketTimeOut = 300;
            return group;
        }

        /// <summary>
        /// An automation event of the group: when the group's stream starts, relay 2 of its IO
        /// unit is switched on.
        /// </summary>
        [Fact]
        public void GroupPlaybackEventSwitchesTheRelayOfOneUnit()
        {
            string path = Path.Combine(Path.GetTempPath(), "obn-route-" + Guid.NewGuid().ToString("N") + ".wav");
            using (global::NAudio.Wave.WaveFileWriter writer = new global::NAudio.Wave.WaveFileWriter(path, new global::NAudio.Wave.WaveFormat(8000, 16, 1)))
            {
                writer.Write(new byte[3200], 0, 3200);
            }
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecIoDevice io;
                TelvotecGroupManager group = ioGroup(standIn, out io);
                group.RoutingScheme = RoutingSchemeType.Broadcast;
                try
                {
                    group.AutomationManager.ImportEvent("amplifier", "Audio playback initiated", "Activate relay 2 on io", " enabled");
                    group.AutomationManager.ArmEvents();
                    group.Connect();
                    // Playback events are armed only while the streamer is connected; the startup's
                    // preferred-NIC update reopens its socket, and the streamer follows it back up.
                    Assert.True(waitFor(() => group.Connected && io.ConnectionState == ConnectionStateType.Connected
                        && group.Multicaster.ConnectionState == ConnectionStateType.Connected));

                    group.Play(path);
                    Assert.True(waitFor(() => standIn[2] == 1), "relay 2 not switched on");
                    Assert.Equal(0, standIn[1]);
                }
                finally
                {
                    group.AutomationManager.DisarmEvents();
                    group.Close();
                    group.Dispose();
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// An input event of one unit: when digital input 1 of the IO unit turns on, relay 2 of
        /// the unit is switched on (the automation takes the unit that changed from the group's
        /// device change).
        /// </summary>
        [Fact]
        public void InputEventSwitchesTheRelayOfItsUnit()
        {
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecIoDevice io;
                TelvotecGroupManager group = ioGroup(standIn, out io);
                try
                {
                    group.AutomationManager.ImportEvent("door", "Digital input 1 activated on io", "Activate relay 2 on io", " enabled");
                    group.Connect();
                    Assert.True(waitFor(() => io.StartupComplete), "unit startup");
                    group.AutomationManager.ArmEvents();

                    standIn.ChangeInput(201, 1);
                    Assert.True(waitFor(() => standIn[2] == 1), "relay 2 not switched on");
                    // The group combines the inputs of its units.
                    Assert.True(waitFor(() => group.DigitalInputs.Count > 0 && group.DigitalInputs[0]), "group input");
                }
                finally
                {
                    group.AutomationManager.DisarmEvents();
                    group.Close();
                    group.Dispose();
                }
            }
        }

        /// <summary>
        /// Closing the group ends its startup, so the units going down on the close do not open
        /// the group's streamer again.
        /// </summary>
        [Fact]
        public void GroupCloseDoesNotOpenTheStreamerAgain()
        {
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecIoDevice io;
                TelvotecGroupManager group = ioGroup(standIn, out io);
                bool opened = false;
                group.Multicaster.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "ConnectionState" && group.Multicaster.ConnectionState == ConnectionStateType.Connecting) opened = true;
                };
                try
                {
                    // The startup opens the streamer.
                    group.Connect();
                    Assert.True(waitFor(() => io.ConnectionState == ConnectionStateType.Connected && opened));

                    group.Close();
                    Assert.True(io.NotConnected);
                }
                finally
                {
                    group.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: answer the REST API (web information server): GET /telvotec/v1/devices on a free
        /// 127.0.0.1 port lists the group's unit with its name and uid.
        /// </summary>
        [Fact]
        public void WebInformationServer_AnswersDevicesRequest()
        {
            TelvotecGroupManager group = new TelvotecGroupManager();
            TelvotecMnsDeviceGen2 unit = edgeUnit(IoDeviceLibrary.TestWait.FreePort(), "mast");
            group.AddDevice(unit);
            WebInformationServer server = Assert.IsType<WebInformationServer>(group.WebInformationServer);
            int port = IoDeviceLibrary.TestWait.FreePort();
            server.WebListenerHost = "127.0.0.1";
            server.WebListenerPort = port.ToString();
            server.StreamEnabled = false;
            try
            {
                group.StartWebInformationServer();
                Assert.True(group.WebInformationServerIsRunning);

                string text;
                using (WebClient client = new WebClient())
                {
                    text = client.DownloadString("http://127.0.0.1:" + port + "/telvotec/v1/devices?fields=DeviceName,Uid");
                }
                ArrayList devices = Assert.IsType<ArrayList>(Json.JsonDecode(text));
                Hashtable device = Assert.IsType<Hashtable>(Assert.Single(devices));
                Assert.Equal("mast", device["DeviceName"]);
                Assert.Equal(unit.Guid.ToString(), device["Uid"]);
            }
            finally
            {
                group.StopWebInfomationServer();
                group.Dispose();
            }
        }

        private static int get(string url, out string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 5000;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                response = (HttpWebResponse)ex.Response;
                Assert.NotNull(response);
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                body = reader.ReadToEnd();
                return (int)response.StatusCode;
            }
        }

        /// <summary>
        /// The REST API's error answers: a route outside /telvotec is a bad request, a malformed
        /// uid is reported with its own error code, an unknown uid is not found.
        /// </summary>
        [Fact]
        public void WebInformationServer_AnswersBadRequestsWithTheirErrorCodes()
        {
            TelvotecGroupManager group = new TelvotecGroupManager();
            group.AddDevice(edgeUnit(IoDeviceLibrary.TestWait.FreePort(), "mast"));
            WebInformationServer server = (WebInformationServer)group.WebInformationServer;
            int port = IoDeviceLibrary.TestWait.FreePort();
            server.WebListenerHost = "127.0.0.1";
            server.WebListenerPort = port.ToString();
            server.StreamEnabled = false;
            string root = "http://127.0.0.1:" + port;
            try
            {
                group.StartWebInformationServer();
                string body;

                Assert.Equal(400, get(root + "/other/v1/devices", out body));

                Assert.Equal(400, get(root + "/telvotec/v1/devices/not-a-uid", out body));
                Hashtable error = Assert.IsType<Hashtable>(Json.JsonDecode(body));
                Assert.Contains("Bad Guid format", (string)error["errorMsg"]);

                Assert.Equal(404, get(root + "/telvotec/v1/devices/" + Guid.NewGuid(), out body));
            }
            finally
            {
                group.StopWebInfomationServer();
                group.Dispose();
            }
        }

        /// <summary>
        /// The rules the device list rests on: only TELVOTEC units are listed, a unit whose uid is
        /// already listed gets a new one, and the group plays nothing without a file or while not
        /// connected.
        /// </summary>
        [Fact]
        public void Managers_KeepUidsUniqueAndRefuseBadPlayback()
        {
            TelvotecDeviceManager manager = new TelvotecDeviceManager();
            TelvotecMnsDeviceGen2 first = edgeUnit(IoDeviceLibrary.TestWait.FreePort(), "first");
            TelvotecMnsDeviceGen2 second = edgeUnit(IoDeviceLibrary.TestWait.FreePort(), "second");
            second.Guid = first.Guid;
            manager.AddDevice(first);
            manager.AddDevice(second);
            Assert.Equal(2, manager.DeviceCount);
            Assert.NotEqual(first.Guid, second.Guid);
            Assert.Throws<NotSupportedException>(() => manager.AddDevice(new global::MassNotificationLibrary.Devices.TelvotecMassNotificationDevice()));

            TelvotecGroupManager group = new TelvotecGroupManager();
            group.AddDevice(edgeUnit(IoDeviceLibrary.TestWait.FreePort(), "mast"));
            Assert.Throws<ArgumentNullException>(() => group.PlayRemoteFile(new List<int> { 0 }, "", false, 0, false, false));
            Assert.Throws<InvalidOperationException>(() => group.PlayRemoteFile(new List<int> { 0 }, "alert.wav", false, 0, false, false));
            group.Dispose();
            manager.Dispose();
        }
    }
}
