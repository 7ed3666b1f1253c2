using System;
using System.Collections;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using ObneVex.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;
using static GalteRex.Tests.IoDeviceLibrary.TestWait;

namespace GalteRex.Tests.ObneVexRouting
{
    /// <summary>
    /// The group's web information server as the program starts it, with a web client on its
    /// change stream; the group's IO unit talks to the Barionet stand-in.
    /// </summary>
    public class TelvotecWebServerTests
    {
        /// <summary>
        /// Job: report the group's device changes to web clients: a browser-style WebSocket client
        /// on the server's stream port gets {"DevicePropertyChanged": [{uid: {...}}]} when the
        /// unit connects.
        /// </summary>
        [Fact]
        public void WebInformationServer_StreamsAUnitsChangeToAWebClient()
        {
            // The IO endpoint exposes two relays and two digital inputs; the 10000 ms token bounds
            // every connect and receive below, so a silent server fails the test rather than
            // hanging it.
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            using (CancellationTokenSource timeout = new CancellationTokenSource(10000))
            {
                ClientWebSocket client = null;
                TelvotecIoDevice io;
                // ioGroup returns the group and hands back its IO unit through io, whose Guid is
                // the key looked up in the streamed changes.
                TelvotecGroupManager group = TelvotecGroupTests.ioGroup(standIn, out io);
                WebInformationServer server = (WebInformationServer)group.WebInformationServer;
                // Binding to loopback and to ports from FreePort keeps both the REST listener and
                // the stream listener off fixed ports.
                server.WebListenerHost = "127.0.0.1";
                server.WebListenerPort = FreePort().ToString();
                server.StreamPort = FreePort();
                try
                {
                    group.StartWebInformationServer();
                    Uri uri = new Uri("ws://127.0.0.1:" + server.StreamPort + "/");
                    for (int attempt = 0; client == null; attempt++)
                    {
                        // The stream's listener starts on its own task, so the port opens a moment later.
                        ClientWebSocket candidate = new ClientWebSocket();
                        // A ClientWebSocket cannot be reused after a failed connect, so each
                        // attempt gets a new one. The loop gives up on the failure seen at attempt
                        // 41, after about forty 50 ms pauses. A handshake that takes over 5 s
                        // fails the assertion at once instead of retrying.
                        try { Assert.True(candidate.ConnectAsync(uri, timeout.Token).Wait(5000), "no WebSocket handshake"); client = candidate; }
                        catch (AggregateException) { candidate.Dispose(); if (attempt > 40) throw; Thread.Sleep(50); }
                    }
                    // The group connects only after the client is attached, so the unit's change
                    // to Connected is pushed while the client is already listening.
                    group.Connect();

                    string unitUid = io.Guid.ToString();
                    byte[] buffer = new byte[8192];
                    // Streamed messages that are not this unit's Connected change are read and
                    // skipped. The loop ends only on that change or when a receive assertion or
                    // the timeout fails.
                    while (true)
                    {
                        var receive = client.ReceiveAsync(new ArraySegment<byte>(buffer), timeout.Token);
                        Assert.True(receive.Wait(5000), "no change received");
                        WebSocketReceiveResult result = receive.Result;
                        // Only the bytes this receive returned (result.Count) are decoded; the
                        // JSON decoder yields Hashtable for objects and ArrayList for arrays.
                        Hashtable message = Assert.IsType<Hashtable>(Json.JsonDecode(Encoding.UTF8.GetString(buffer, 0, result.Count)));
                        ArrayList changes = message["DevicePropertyChanged"] as ArrayList;
                        // Only the first entry of the DevicePropertyChanged array is checked for
                        // the unit's uid. A message without that array, or without this uid, gives
                        // null and the loop keeps reading.
                        Hashtable unit = changes == null ? null : ((Hashtable)changes[0])[unitUid] as Hashtable;
                        if (unit != null && (string)unit["ConnectionState"] == "Connected") break;
                    }
                }
                finally
                {
                    // The client is disposed before the server stops; it stays null if no
                    // handshake ever succeeded.
                    if (client != null) client.Dispose();
                    group.StopWebInfomationServer();
                    group.Close();
                    group.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: report the system and a unit over the REST API: GET /telvotec/v1/system answers
        /// with the device manager's state and traffic, GET /telvotec/v1/devices/{uid} with the
        /// Edge unit's files from the mass-notification simulator and its power module status.
        /// </summary>
        [Fact]
        public void WebInformationServer_AnswersSystemAndUnitRequests()
        {
            // The same port joins the simulator and the Edge unit built by edgeUnit.
            int port = FreePort();
            using (global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork simulator = new global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork())
            {
                // The simulator holds exactly one file, so a file count of 1 on the unit marks its
                // startup as complete.
                simulator.AddAudioFile(new global::NAudio.Telvotec.AudioIo.AudioFileInfoType("1", "alert.wav", "Alert"));
                simulator.Connect("127.0.0.1", port);
                TelvotecMnsDeviceGen2 unit = TelvotecGroupTests.edgeUnit(port, "mast");
                TelvotecGroupManager group = new TelvotecGroupManager();
                group.AddDevice(unit);
                // Only the unit is connected here, not the whole group.
                unit.Connect();
                WebInformationServer server = (WebInformationServer)group.WebInformationServer;
                server.WebListenerHost = "127.0.0.1";
                server.WebListenerPort = FreePort().ToString();
                // With the stream off, only the REST listener is started.
                server.StreamEnabled = false;
                string root = "http://127.0.0.1:" + server.WebListenerPort + "/telvotec/v1/";
                try
                {
                    // The server starts only after the unit has its file list, so the device reply
                    // already carries alert.wav.
                    Assert.True(Until(() => unit.RemoteAudioFiles.Count == 1, 15000), "unit startup");
                    group.StartWebInformationServer();
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        Hashtable system = Assert.IsType<Hashtable>(Json.JsonDecode(client.DownloadString(root + "system?fields=DeviceManager")));
                        Hashtable manager = Assert.IsType<Hashtable>(system["DeviceManager"]);
                        // The delay is expected to arrive as the JSON string "0", not as a number.
                        // ReceiveCount is only required to be present.
                        Assert.Equal("0", manager["DelayBetweenDeviceConnects"]);
                        Assert.NotNull(manager["ReceiveCount"]);

                        Hashtable device = Assert.IsType<Hashtable>(Json.JsonDecode(client.DownloadString(root + "devices/" + unit.Guid)));
                        Hashtable mns = Assert.IsType<Hashtable>(device["MnsState"]);
                        // The audio file value is re-encoded to JSON text and searched, so the
                        // check holds whatever shape the list takes.
                        Assert.Contains("alert.wav", Json.JsonEncode(mns["AudioFiles"]));
                        Assert.IsType<Hashtable>(mns["PowerModuleDetailedStatus"]);
                    }
                }
                finally
                {
                    group.StopWebInfomationServer();
                    unit.Close("test done");
                    group.Dispose();
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// Job: play a CAP alert's stored file on every unit of the group and end it with a CAP
        /// Cancel: with a pan-tilt-only unit (no streamer) in the group, the alert posted to the
        /// web information server plays the Edge unit's file, and the Cancel stops the unit.
        /// </summary>
        [Fact]
        public void WebInformationServer_PlaysACapAlertOnEveryUnitAndCancelStopsIt()
        {
            int port = FreePort();
            using (global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork simulator = new global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork())
            using (global::Stubs.PanTiltLibrary.TelvotecPanTiltStandIn head = new global::Stubs.PanTiltLibrary.TelvotecPanTiltStandIn())
            {
                simulator.AddAudioFile(new global::NAudio.Telvotec.AudioIo.AudioFileInfoType("1", "alert.wav", "Alert"));
                simulator.Connect("127.0.0.1", port);
                head.Start();
                TelvotecMnsDeviceGen2 edge = TelvotecGroupTests.edgeUnit(port, "mast");
                // This unit carries only a pan-tilt controller and no streamer. It tests that the
                // alert still reaches the Edge unit when one unit cannot play audio.
                TelvotecDevice panTilt = new TelvotecDevice(TelvotecDeviceTypes.Custom) { DeviceName = "head" };
                panTilt.AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                panTilt.PanTiltController.RemoteIpAddress = "127.0.0.1";
                panTilt.PanTiltController.RemotePort = head.Port;
                TelvotecGroupManager group = new TelvotecGroupManager();
                group.AddDevice(edge);
                group.AddDevice(panTilt);
                // The unicaster targets a loopback port that no part of this test opens, with a
                // short socket timeout of 300.
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = FreePort();
                group.AudioUnicaster.SocketTimeOut = 300;
                WebInformationServer server = (WebInformationServer)group.WebInformationServer;
                server.WebListenerHost = "127.0.0.1";
                server.WebListenerPort = FreePort().ToString();
                server.StreamEnabled = false;
                string cap = "http://127.0.0.1:" + server.WebListenerPort + "/telvotec/v1/cap";
                // Both CAP posts share this header: identifier, sender, sent time and status. Only
                // the msgType and what follows differ.
                string alertHead = "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>F-1</identifier><sender>ops@example.org</sender>" +
                    "<sent>2026-12-13T07:27:44+00:00</sent><status>Actual</status>";
                try
                {
                    group.Connect();
                    // All three conditions must hold together within 15 s: the group connected,
                    // the Edge unit's single file listed, and the pan-tilt controller connected.
                    Assert.True(Until(() => group.Connected && edge.RemoteAudioFiles.Count == 1 && panTilt.PanTiltControllerConnected, 15000), "startup");
                    group.StartWebInformationServer();
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        // The PlayAudioRemote parameter names the stored file to play; its value
                        // matches the simulator's alert.wav.
                        client.UploadString(cap, alertHead + "<msgType>Alert</msgType><scope>Public</scope><info><event>Fire</event><urgency>Immediate</urgency>" +
                            "<severity>Extreme</severity><certainty>Observed</certainty><parameter><valueName>PlayAudioRemote</valueName><value>alert.wav</value></parameter></info></alert>");
                        Assert.True(Until(() => edge.AudioActive, 15000), "not played");

                        // The Cancel carries no info block; the test expects it alone to stop the
                        // unit's audio.
                        client.UploadString(cap, alertHead + "<msgType>Cancel</msgType><scope>Public</scope></alert>");
                        Assert.True(Until(() => !edge.AudioActive, 15000), "the Cancel leaves the unit playing");
                    }
                }
                finally
                {
                    group.StopWebInfomationServer();
                    group.Close();
                    group.Dispose();
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// Job: reject a CAP alert whose XML is cut short: the request gets an error reply and
        /// the alert's file is not played.
        /// </summary>
        [Fact]
        public void WebInformationServer_RejectsACutShortCapAlert()
        {
            int port = FreePort();
            using (global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork simulator = new global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork())
            {
                simulator.AddAudioFile(new global::NAudio.Telvotec.AudioIo.AudioFileInfoType("1", "alert.wav", "Alert"));
                simulator.Connect("127.0.0.1", port);
                TelvotecMnsDeviceGen2 edge = TelvotecGroupTests.edgeUnit(port, "mast");
                TelvotecGroupManager group = new TelvotecGroupManager();
                group.AddDevice(edge);
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = FreePort();
                group.AudioUnicaster.SocketTimeOut = 300;
                WebInformationServer server = (WebInformationServer)group.WebInformationServer;
                server.WebListenerHost = "127.0.0.1";
                server.WebListenerPort = FreePort().ToString();
                server.StreamEnabled = false;
                string cap = "http://127.0.0.1:" + server.WebListenerPort + "/telvotec/v1/cap";
                try
                {
                    group.Connect();
                    Assert.True(Until(() => group.Connected && edge.RemoteAudioFiles.Count == 1, 15000), "startup");
                    group.StartWebInformationServer();
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        // The alert ends inside its info block: no closing tags.
                        Assert.Throws<System.Net.WebException>(() => client.UploadString(cap, "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>F-2</identifier>" +
                            "<sender>ops@example.org</sender><sent>2026-12-13T07:27:44+00:00</sent><status>Actual</status><msgType>Alert</msgType><scope>Public</scope>" +
                            "<info><event>Fire</event><urgency>Immediate</urgency><severity>Extreme</severity><certainty>Observed</certainty>" +
                            "<parameter><valueName>PlayAudioRemote</valueName><value>alert.wav</value></parameter>"));
                        // Until is expected to time out here. The test passes only if AudioActive
                        // stays false for the whole 2000 ms window.
                        Assert.False(Until(() => edge.AudioActive, 2000), "the cut-short alert played");
                    }
                }
                finally
                {
                    group.StopWebInfomationServer();
                    group.Close();
                    group.Dispose();
                    simulator.Close("test done");
                }
            }
        }

        /// <summary>
        /// Job: remove a stored file from one unit over the REST API: a DELETE to
        /// /devices/{uid}/audio/remote/files sent without a body is answered as a bad request
        /// (the file name is missing), not as the service being unavailable.
        /// </summary>
        [Fact]
        public void WebInformationServer_AnswersAUnitsFileDeleteWithoutBodyAsABadRequest()
        {
            // The group has no devices and the uid below is a fresh Guid. The BadRequest must
            // therefore come from the missing body, even for a device the group does not know.
            TelvotecGroupManager group = new TelvotecGroupManager();
            WebInformationServer server = (WebInformationServer)group.WebInformationServer;
            server.WebListenerHost = "127.0.0.1";
            server.WebListenerPort = FreePort().ToString();
            server.StreamEnabled = false;
            try
            {
                group.StartWebInformationServer();
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(
                    "http://127.0.0.1:" + server.WebListenerPort + "/telvotec/v1/devices/" + Guid.NewGuid() + "/audio/remote/files");
                request.Method = "DELETE";
                // GetResponse throws WebException for an error status. The response attached to
                // the exception carries the status code checked next.
                System.Net.WebException error = Assert.Throws<System.Net.WebException>(() => request.GetResponse().Dispose());
                Assert.Equal(System.Net.HttpStatusCode.BadRequest, ((System.Net.HttpWebResponse)error.Response).StatusCode);
            }
            finally
            {
                group.StopWebInfomationServer();
                group.Dispose();
            }
        }

        /// <summary>
        /// Job: remove a stored file from one unit over the REST API: a DELETE of alert.wav to
        /// /devices/{uid}/audio/remote/files removes it from that unit only, not from the other
        /// unit of the group.
        /// </summary>
        [Fact]
        public void WebInformationServer_DeletesAUnitsFileOnThatUnitOnly()
        {
            int firstPort = FreePort(), secondPort = FreePort();
            using (global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork first = new global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork())
            using (global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork second = new global::MassNotificationLibrary.Simulators.TelvotecMassNotificationSimulatorNetwork())
            {
                // Each unit gets its own simulator on its own port, so the two units stay
                // separate. Neither simulator has a file added, so the test checks the reply text
                // rather than a file count.
                first.Connect("127.0.0.1", firstPort);
                second.Connect("127.0.0.1", secondPort);
                TelvotecMnsDeviceGen2 mast = TelvotecGroupTests.edgeUnit(firstPort, "mast");
                TelvotecMnsDeviceGen2 gate = TelvotecGroupTests.edgeUnit(secondPort, "gate");
                TelvotecGroupManager group = new TelvotecGroupManager();
                group.AddDevice(mast);
                group.AddDevice(gate);
                WebInformationServer server = (WebInformationServer)group.WebInformationServer;
                server.WebListenerHost = "127.0.0.1";
                server.WebListenerPort = FreePort().ToString();
                server.StreamEnabled = false;
                try
                {
                    mast.Connect();
                    gate.Connect();
                    // Readiness here is only the notifier connection of each unit; no file list is
                    // awaited.
                    Assert.True(Until(() => mast.MassNotifierConnected && gate.MassNotifierConnected, 15000), "unit startup");
                    group.StartWebInformationServer();
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        // UploadString with the method "DELETE" sends the JSON body that names the
                        // file, unlike the body-less request in the previous test.
                        string reply = client.UploadString("http://127.0.0.1:" + server.WebListenerPort + "/telvotec/v1/devices/" + mast.Guid + "/audio/remote/files",
                            "DELETE", "{\"FileName\":\"alert.wav\"}");
                        // The reply must name the mast unit's Guid followed by " deleting" and
                        // must not mention the gate unit's Guid.
                        Assert.Contains(mast.Guid + " deleting", reply);
                        Assert.DoesNotContain(gate.Guid.ToString(), reply);
                    }
                }
                finally
                {
                    // Both units are closed before the group is disposed, and the simulators are
                    // closed last.
                    group.StopWebInfomationServer();
                    mast.Close("test done");
                    gate.Close("test done");
                    group.Dispose();
                    first.Close("test done");
                    second.Close("test done");
                }
            }
        }
    }
}
