/*
 * Runs automation events of a TelvotecGroupManager against real device traffic on 127.0.0.1. An IO
 * unit talks to a BarionetStandIn relay and input board, an Edge unit talks to the
 * mass-notification simulator, and the web information server and the IIM alert port listen on
 * free loopback ports. Each test builds its units with the helpers below, imports one event from
 * its trigger and action text, connects, and waits for startup before it arms the events. It then
 * causes the trigger and polls with TestWait.Until for the effect: a relay state, Edge AudioActive
 * or the event's IsActive. The finally blocks disarm, close and dispose the manager and put back
 * any DataManager setting the test changed, because those settings are shared singletons.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Automation;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using GalteRex.Tests.IoDeviceLibrary;
using IoDeviceLibrary.Devices;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using ObneVex.Devices;
using ObneVex.Protocol.Athoc;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.ObneVexAutomation
{
    /// <summary>
    /// Automation events of the group manager fired by real device changes: units of the group
    /// talk over 127.0.0.1 to the Barionet stand-in and the mass-notification simulator. In the
    /// UI collection: the schedule test rewrites the shared audio file list.
    /// </summary>
    [Collection("CommonControls UI")]
    public class AutomationDeviceEventTests
    {
        /// <summary>
        /// The cast to BarionetIoNetworkDevice relies on AddDevice(DeviceTypes.Barix_Barionet)
        /// having put that device type into IoDevice. The unit is then pointed at the loopback port
        /// of the standIn.
        /// </summary>
        private static TelvotecIoDevice ioUnit(BarionetStandIn standIn, string name)
        {
            TelvotecIoDevice io = new TelvotecIoDevice(TelvotecDeviceTypes.Custom) { DeviceName = name };
            io.AddDevice(DeviceTypes.Barix_Barionet);
            BarionetIoNetworkDevice barionet = (BarionetIoNetworkDevice)io.IoDevice;
            barionet.RemoteIpAddress = "127.0.0.1";
            barionet.RemotePort = standIn.Port;
            return io;
        }

        /// <summary>An Edge unit "mast" whose notifier talks to the simulator, started on a free port with one stored file.</summary>
        private static TelvotecMnsDeviceGen2 edgeUnit(TelvotecMassNotificationSimulatorNetwork simulator)
        {
            // The stored file is added before Connect, so the unit should list exactly one remote
            // file. Later tests wait for RemoteAudioFiles.Count == 1 before they play preset 1.
            int port = TestWait.FreePort();
            simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
            simulator.Connect("127.0.0.1", port);
            // The simulator and the unit are given the same free port. The unit itself is built by
            // the helper of TelvotecGroupTests under the name "mast".
            return global::GalteRex.Tests.ObneVexRouting.TelvotecGroupTests.edgeUnit(port, "mast");
        }

        private static TelvotecGroupManager group(params ICommunicationsDevice[] units)
        {
            TelvotecGroupManager group = new TelvotecGroupManager();
            foreach (ICommunicationsDevice unit in units)
            {
                // Each unit added here counts toward the group, for example toward the input and
                // relay counts checked in GroupInputEventSwitchesTheRelay.
                group.AddDevice(unit);
            }
            // The audio unicaster gets a free loopback port and a 300 ms socket timeout.
            group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
            group.AudioUnicaster.RemotePort = TestWait.FreePort();
            group.AudioUnicaster.SocketTimeOut = 300;
            return group;
        }

        /// <summary>
        /// "Fault activated": when an Edge unit of the group loses its notifier, relay 2 of the
        /// group's IO unit is switched on.
        /// </summary>
        [Fact]
        public void FaultEventSwitchesTheRelayOfAnotherUnit()
        {
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecMnsDeviceGen2 edge = edgeUnit(simulator);
                TelvotecIoDevice io = ioUnit(standIn, "io");
                TelvotecGroupManager manager = group(io, edge);
                try
                {
                    // ImportEvent takes the event name, the trigger text, the action text and the
                    // state text " enabled", with its leading space, as the saved events hold
                    // them.
                    manager.AutomationManager.ImportEvent("fault", "Fault activated", "Activate relay 2 on io", " enabled");
                    manager.Connect();
                    // The wait also needs !FaultActive, so the fault caused later is a change from
                    // a clean start and not a leftover of startup.
                    Assert.True(TestWait.Until(() => io.StartupComplete && edge.ConnectionState == ConnectionStateType.Connected && !manager.FaultActive, 15000), "startup");
                    // Events are armed only once startup is complete.
                    manager.AutomationManager.ArmEvents();

                    // Closing the simulator drops the Edge unit's notifier, which is the fault the
                    // trigger waits for.
                    simulator.Close("test: notifier lost");
                    Assert.True(TestWait.Until(() => manager.FaultActive, 15000), "no fault");
                    // standIn[2] reads relay 2 as the board sees it, so this checks the switching
                    // command arrived over the network.
                    Assert.True(TestWait.Until(() => standIn[2] == 1, 15000), "relay 2 not switched on");
                }
                finally
                {
                    // Events are disarmed before the manager is closed.
                    manager.AutomationManager.DisarmEvents();
                    manager.Close();
                    manager.Dispose();
                }
            }
        }

        /// <summary>
        /// An input event of the group ("Digital input 1 activated on" the group, as loaded from
        /// the saved events): when input 1 of the group's IO unit turns on, the group's combined
        /// input 1 does, and the event switches relay 2 of the unit.
        /// </summary>
        [Fact]
        public void GroupInputEventSwitchesTheRelay()
        {
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecIoDevice io = ioUnit(standIn, "io");
                TelvotecGroupManager manager = group(io);
                try
                {
                    manager.AutomationManager.ImportEvent("door", "Digital input 1 activated on io", "Activate relay 2 on io", " enabled");
                    // Events[0] is the event just imported.
                    global::ObneVex.Automation.EventInputChange input = (global::ObneVex.Automation.EventInputChange)manager.AutomationManager.Events[0];
                    // An empty DeviceGuid and the name "group" point the input trigger at the
                    // group's combined inputs instead of the unit, as the saved events load it.
                    input.InputTrigger.DeviceGuid = Guid.Empty;
                    input.InputTrigger.Name = "group";
                    manager.Connect();
                    // The group counts the inputs and relays of its units.
                    Assert.True(TestWait.Until(() => io.StartupComplete && manager.DigitalInputCount == 2 && manager.RelayCount == 2, 15000), "startup");
                    manager.AutomationManager.ArmEvents();

                    // LastFailure of the event is added to the failure message below, so a refused
                    // action shows its reason.
                    standIn.ChangeInput(201, 1);
                    Assert.True(TestWait.Until(() => standIn[2] == 1, 15000), "relay 2 not switched on: " + input.LastFailure);
                }
                finally
                {
                    manager.AutomationManager.DisarmEvents();
                    manager.Close();
                    manager.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: play a message when an input changes (editor, the target it offers: the group
        /// streamer's own end point): input 1 of the IO unit starts the Edge unit's stored file.
        /// </summary>
        [Fact]
        public void InputEventPlaysRemotePresetInTheStreamersEndPoint()
        {
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecMnsDeviceGen2 edge = edgeUnit(simulator);
                TelvotecIoDevice io = ioUnit(standIn, "io");
                TelvotecGroupManager manager = group(io, edge);
                try
                {
                    // The target text is the multicaster's name followed by its remote end point
                    // in parentheses, the form the action text names a streamer end point in.
                    string target = manager.Multicaster.DeviceName + " (" + manager.Multicaster.RemoteEndPoint + ")";
                    manager.AutomationManager.ImportEvent("door", "Digital input 1 activated on io", "Play remote preset 1 in " + target, " enabled");
                    global::ObneVex.Automation.EventInputChange input = (global::ObneVex.Automation.EventInputChange)manager.AutomationManager.Events[0];
                    manager.Connect();
                    // Preset 1 refers to the unit's stored file, so the test waits until that file
                    // is listed.
                    Assert.True(TestWait.Until(() => io.StartupComplete && edge.RemoteAudioFiles.Count == 1, 15000), "startup");
                    manager.AutomationManager.ArmEvents();

                    standIn.ChangeInput(201, 1);
                    // The failure message here comes from the action's own LastFailure.
                    Assert.True(TestWait.Until(() => edge.AudioActive, 15000), "not played: " + input.Action.LastFailure);
                }
                finally
                {
                    manager.AutomationManager.DisarmEvents();
                    manager.Close();
                    manager.Dispose();
                    // The simulator is closed only after the manager has been closed and disposed.
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// Job: run a CAP message event on a CAP alert posted to the web information server: the
        /// alert from the filter's sender plays the Edge unit's stored file.
        /// </summary>
        [Fact]
        public void PostedCapAlertRunsItsCapMessageEvent()
        {
            // DataManager is a singleton shared with other tests, so the trigger setting is saved
            // here and put back in the finally block.
            global::ObneVex.DataManager data = global::ObneVex.DataManager.Instance;
            StringCollection before = data.SettingCapAutomationTriggers;
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            {
                TelvotecMnsDeviceGen2 edge = edgeUnit(simulator);
                TelvotecGroupManager manager = group(edge);
                WebInformationServer server = (WebInformationServer)manager.WebInformationServer;
                // The web server listens on a free loopback port. StreamEnabled is off, so only
                // the CAP path is exercised.
                server.WebListenerHost = "127.0.0.1";
                server.WebListenerPort = TestWait.FreePort().ToString();
                server.StreamEnabled = false;
                try
                {
                    // The CAP filter "fire", as the CAP alert settings keep it.
                    global::CommonLibrary.Protocol.XML.CAP.Alert filter = new global::CommonLibrary.Protocol.XML.CAP.Alert { Sender = "ops@example.org" };
                    // The CAP trigger is stored in its Stringify text under the name "fire". The
                    // trigger text "CAP Alert: fire Expired Active" refers to it by that name.
                    data.SettingCapAutomationTriggers = new StringCollection { new global::ObneVex.Automation.CapMessageTrigger(filter) { Name = "fire" }.Stringify() };
                    string target = manager.Multicaster.DeviceName + " (" + manager.Multicaster.RemoteEndPoint + ")";
                    manager.AutomationManager.ImportEvent("fire", "CAP Alert: fire Expired Active", "Play remote preset 1 in " + target, " enabled");
                    manager.Connect();
                    Assert.True(TestWait.Until(() => manager.Connected && edge.RemoteAudioFiles.Count == 1, 15000), "startup");
                    manager.AutomationManager.ArmEvents();
                    // The web server is started only after the events are armed.
                    manager.StartWebInformationServer();

                    string alert = "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>F-1</identifier><sender>ops@example.org</sender>" +
                        "<sent>2026-12-13T07:27:44+00:00</sent><status>Actual</status><msgType>Alert</msgType><scope>Public</scope>" +
                        "<info><event>Fire</event><urgency>Immediate</urgency><severity>Extreme</severity><certainty>Observed</certainty></info></alert>";
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        // The posted alert carries the filter's sender. A WebException from the
                        // reply is ignored, since the test judges the outcome only by the Edge
                        // unit playing.
                        try { client.UploadString("http://127.0.0.1:" + server.WebListenerPort + "/telvotec/v1/cap", alert); }
                        catch (System.Net.WebException) { }  // the server's own CAP playback answers for itself
                    }
                    Assert.True(TestWait.Until(() => edge.AudioActive, 15000), "not played: " + ((global::ObneVex.Automation.EventCapMessage)manager.AutomationManager.Events[0]).LastFailure);
                }
                finally
                {
                    manager.StopWebInfomationServer();
                    manager.AutomationManager.DisarmEvents();
                    manager.Close();
                    manager.Dispose();
                    simulator.Close("test done");
                    // The saved trigger list is restored last.
                    data.SettingCapAutomationTriggers = before;
                }
            }
        }

        /// <summary>A TCP port to 127.0.0.1 in place of the AtHoc device's serial port, which mono cannot open.</summary>
        private class TcpSerialListener : InterfaceSocketListener, IInterfaceSerialListener
        {
            /// <summary>
            /// The error and pin-change events have empty accessors, so handlers attached to them
            /// are dropped. The serial properties only store their values.
            /// </summary>
            public event SerialErrorReceivedEventHandler ErrorReceived { add { } remove { } }
            public event SerialPinChangedEventHandler PinChanged { add { } remove { } }
            public int BaudRate { get; set; }
            public int ConnectTimeout { get; set; }
            public int DataBits { get; set; }
            public Handshake Handshake { get; set; }
            public Parity Parity { get; set; }
            public string PortName { get; set; }
            public StopBits StopBits { get; set; }
            public bool DtrEnable { get; set; }
            public bool RtsEnable { get; set; }
            /// <summary>
            /// The port name and baud rate are ignored, and the connection goes to RemoteIpAddress
            /// and RemotePort over TCP.
            /// </summary>
            public void Connect(string portName, int baudRate) { Connect(); }
        }

        /// <summary>
        /// The group opens its AtHoc IIM device when the saved settings enable it; an alert frame
        /// the device receives runs the CAP message event for the alert's sender, which plays the
        /// Edge unit's stored file.
        /// </summary>
        [Fact]
        public void AthocAlertRunsItsCapMessageEvent()
        {
            global::ObneVex.DataManager data = global::ObneVex.DataManager.Instance;
            StringCollection before = data.SettingCapAutomationTriggers;
            string athocBefore = data.SettingAthocIimDevice;
            TcpListener iim = new TcpListener(IPAddress.Loopback, 0);
            iim.Start();
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            {
                TelvotecMnsDeviceGen2 edge = edgeUnit(simulator);
                // The setting is written before the manager is built. Its Key is the same text
                // later given to SerialFrame as key bytes.
                data.SettingAthocIimDevice = "{\"On\":true,\"Key\":\"athoc-key\"}";
                TelvotecGroupManager manager = group(edge);
                // This replaces the device's serial interface, so it connects to the TcpListener
                // instead.
                manager.AthocIimDevice.InterfacePort = new TcpSerialListener { NetworkProtocol = NetworkProtocolType.TCP, RemoteIpAddress = "127.0.0.1", RemotePort = ((IPEndPoint)iim.LocalEndpoint).Port };
                try
                {
                    global::CommonLibrary.Protocol.XML.CAP.Alert filter = new global::CommonLibrary.Protocol.XML.CAP.Alert { Sender = "ATHOC" };
                    data.SettingCapAutomationTriggers = new StringCollection { new global::ObneVex.Automation.CapMessageTrigger(filter) { Name = "iim" }.Stringify() };
                    string target = manager.Multicaster.DeviceName + " (" + manager.Multicaster.RemoteEndPoint + ")";
                    manager.AutomationManager.ImportEvent("iim", "CAP Alert: iim Expired Active", "Play remote preset 1 in " + target, " enabled");
                    manager.Connect();
                    Assert.True(TestWait.Until(() => manager.Connected && edge.RemoteAudioFiles.Count == 1, 15000), "startup");
                    manager.AutomationManager.ArmEvents();
                    // Pending becomes true once the IIM device has connected to the listener.
                    Assert.True(TestWait.Until(() => iim.Pending(), 5000), "the AtHoc device was not opened");

                    // Siren 1, message 1, as the IIM addresses them.
                    SerialFrame frame = new SerialFrame(new global::CommonLibrary.Protocol.XML.CAP.Alert("<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\">" +
                        "<identifier>I-1</identifier><sender>ATHOC</sender><sent>2026-12-13T07:27:44+00:00</sent><status>Actual</status>" +
                        "<msgType>Alert</msgType><scope>Private</scope><addresses>TELVOTEC,1,1</addresses><code>1,0</code>" +
                        "<info><event>Siren</event></info></alert>"), Encoding.ASCII.GetBytes("athoc-key"));
                    // The connection is accepted only after Pending, and the frame is written up
                    // to DataLength, not the whole buffer.
                    using (TcpClient client = iim.AcceptTcpClient())
                    {
                        client.GetStream().Write(frame.Data, 0, frame.DataLength);
                        Assert.True(TestWait.Until(() => edge.AudioActive, 15000), "not played: " + ((global::ObneVex.Automation.EventCapMessage)manager.AutomationManager.Events[0]).LastFailure);
                    }
                }
                finally
                {
                    manager.AutomationManager.DisarmEvents();
                    manager.Close();
                    manager.Dispose();
                    simulator.Close("test done");
                    // The listener is stopped and both changed settings are put back.
                    iim.Stop();
                    data.SettingCapAutomationTriggers = before;
                    data.SettingAthocIimDevice = athocBefore;
                }
            }
        }

        /// <summary>
        /// A scheduled "Play stream preset 1 in" a multicast group of the streamer plays the first
        /// file of the audio file list; the event is active while the stream plays and no longer
        /// once the streamer has stopped.
        /// </summary>
        [Fact]
        public void ScheduledPlaybackIsActiveUntilTheStreamerStops()
        {
            // A new GUID in the name keeps the temporary file from clashing with other files.
            string path = Path.Combine(Path.GetTempPath(), "obn-auto-" + Guid.NewGuid().ToString("N") + ".wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
            {
                // 96000 zero bytes at 8000 Hz, 16-bit mono, is 16000 bytes per second, so the file
                // holds 6 seconds of silence.
                writer.Write(new byte[96000], 0, 96000);
            }
            global::AudioStreamerLibrary.DataManager data = global::AudioStreamerLibrary.DataManager.Instance;
            // The shared audio file list is saved here and restored in the finally block.
            StringCollection before = data.SettingAudioFiles;
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            // The hall's speakers take the stream: sent to a port nobody holds, it stopped at its
            // first packets (SocketException), not when the file ended.
            using (UdpClient speakers = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                TelvotecIoDevice io = ioUnit(standIn, "io");
                TelvotecGroupManager manager = group(io);
                MulticastAudioStreamDevice multicaster = (MulticastAudioStreamDevice)manager.Multicaster;
                // The hall end point targets the speakers' UDP port on loopback, so the stream has
                // a receiver.
                MulticastEndPoint hall = new MulticastEndPoint(true, "hall", "127.0.0.1", ((IPEndPoint)speakers.Client.LocalEndPoint).Port);
                multicaster.AddEndPoint(hall);
                try
                {
                    // With this list, stream preset 1 is the temporary file.
                    data.SettingAudioFiles = new StringCollection { path };
                    manager.Connect();
                    Assert.True(TestWait.Until(() => manager.Connected && multicaster.ConnectionState == ConnectionStateType.Connected, 15000), "startup");
                    manager.AutomationManager.ArmEvents();

                    // The event fires once, 5 seconds from now. Here it is imported after the
                    // events were armed.
                    string schedule = new ScheduleTrigger(DateTime.Now.AddSeconds(5), ScheduleType.one_time).ToString();
                    manager.AutomationManager.ImportEvent("hall", schedule, "Play stream preset 1 in hall (" + hall + ")", " enabled");
                    global::ObneVex.Automation.EventSchedule play = (global::ObneVex.Automation.EventSchedule)manager.AutomationManager.Events[0];
                    bool wasActive = false;
                    // The handler ORs IsActive into wasActive, so even a short active phase is
                    // remembered after it ends.
                    play.ActiveStateChanged += (s, e) => wasActive |= play.IsActive;

                    // The test allows 30 s for the schedule to start playback, then 20 s for the 6
                    // s file to end and the event to go inactive.
                    Assert.True(TestWait.Until(() => wasActive, 30000), "not played: " + play.LastFailure);
                    Assert.True(TestWait.Until(() => !play.IsActive, 20000), "still active");
                }
                finally
                {
                    manager.AutomationManager.DisarmEvents();
                    manager.Close();
                    manager.Dispose();
                    data.SettingAudioFiles = before;
                    // The temporary file is deleted once the settings are restored.
                    File.Delete(path);
                }
            }
        }
    }
}
