using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudioAmplifierLibrary.Devices;
using AudioAmplifierLibrary.Protocol.Sam;
using AudioAmplifierLibrary.Simulators;
using CommonLibrary.Protocol;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.AudioAmplifierLibrary
{
    /// <summary>
    /// The SAM amplifier network device over TCP on 127.0.0.1: the requests it sends for its id,
    /// status, attenuation and mute state, and what it makes of the amplifier's replies.
    /// </summary>
    public class AudioAmplifierNetworkDeviceTests
    {
        /// <summary>
        /// A SAM amplifier peer on 127.0.0.1 for one test. It reads each request frame (STX .. ETX)
        /// with the part's own request classes, keeps gain and mute like the board does, and writes
        /// back the reply frame built by the part's own response classes.
        /// </summary>
        internal sealed class ScriptedAmplifier : ScriptedPeer
        {
            /// <summary>
            /// Guarded by its own lock because Serve adds to it on the peer's thread while the test
            /// thread reads Requests.
            /// </summary>
            private readonly List<SamCommand> requests = new List<SamCommand>();

            /// <summary>
            /// -119 is the bottom of the attenuation range, so with no initializer the peer reports
            /// 0 % volume. Fields are read on each request, so values set in an object initializer
            /// after Start still reach the first status reply.
            /// </summary>
            public int Gain = -119;
            public bool Mute;

            /// <summary>Replies sent, in order, in place of the next requests' own replies.</summary>
            public readonly Queue<SamResponse> Replies = new Queue<SamResponse>();

            /// <summary>
            /// Starting in the constructor lets a test read Port and connect as soon as the object
            /// exists.
            /// </summary>
            public ScriptedAmplifier()
            {
                Start();
            }

            public List<SamCommand> Requests
            {
                // Hands out a copy taken under the lock, so LINQ over it cannot collide with a
                // request added meanwhile.
                get { lock (requests) return requests.ToList(); }
            }

            private SamResponse answer(byte[] frame)
            {
                // Parsed only to get the command byte; the set requests are parsed again below
                // with their own classes to read the value.
                SamCommand request = new SamCommand(frame, 0, frame.Length);
                lock (Replies)
                {
                    // A queued reply wins over the scripted one and the request is not acted on,
                    // so a set request answered this way leaves Gain and Mute unchanged.
                    if (Replies.Count > 0) return Replies.Dequeue();
                }
                switch (request.Command)
                {
                    case GetIdRequest.GET_ID_REQUEST:
                        // The device shows these as "XYZVENDSAM,V1.4b": 1 and 4 become the version
                        // and 'b' the letter.
                        return new GetIdRequestResponse(1, 4, 'b');
                    case GetStatusRequest.GET_STATUS_REQUEST:
                        return new GetStatusRequestResponse(Gain, 17.0, Mute);
                    case SetAttenuationRequest.SET_ATTENUATION_REQUEST:
                        // Gain and Mute are kept like the board keeps them, so the next status or
                        // set reply echoes the latest values.
                        Gain = new SetAttenuationRequest(frame, 0, frame.Length).Attenuation;
                        return new SetAttenuationRequestResponse(Gain, 17.0, Mute);
                    case SetMuteStateRequest.SET_MUTE_STATE_REQUEST:
                        Mute = new SetMuteStateRequest(frame, 0, frame.Length).Mute;
                        return new SetMuteStateRequestResponse(Gain, 17.0, Mute);
                }
                // An unknown command gets no reply at all; it is still recorded in Requests.
                return null;
            }

            protected override void Serve(NetworkStream stream)
            {
                List<byte> frame = new List<byte>();
                int value;
                while ((value = stream.ReadByte()) >= 0)
                {
                    // A start byte discards any partial frame, so stray bytes before it never
                    // reach the parser.
                    if (value == SamConstants.START_OF_MESSAGE) frame.Clear();
                    frame.Add((byte)value);
                    if (value != SamConstants.END_OF_MESSAGE) continue;
                    // The frame, start and end bytes included, is copied out and the buffer
                    // cleared before answering, ready for the next request.
                    byte[] received = frame.ToArray();
                    frame.Clear();
                    SamResponse reply = answer(received);
                    // The request is recorded before its reply is written, so by the time the
                    // device has taken a reply its request is already in Requests.
                    lock (requests) requests.Add(new SamCommand(received, 0, received.Length));
                    if (reply != null) stream.Write(reply.Data, 0, reply.DataLength);
                }
            }
        }

        /// <summary>
        /// Each test builds its device the same way: one 500 ms response wait with no retries, so a
        /// missing reply shows up quickly.
        /// </summary>
        private static AudioAmplifierNetworkDevice connect(int port, double responseTimeout = 500)
        {
            // The volume limit is a stored setting (the program sets 100 at start); a test may change it.
            global::AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = 100;
            AudioAmplifierNetworkDevice device = new AudioAmplifierNetworkDevice();
            // With a zero interval the only status request comes from startup; the mute test below
            // expects exactly one in its request list.
            device.StatusTimerInterval = 0;
            device.ResponseTimeoutTimerInterval = responseTimeout;
            device.ResponseTimeoutRetries = 0;
            device.MuteOnClose = false;
            device.RemoteIpAddress = "127.0.0.1";
            device.RemotePort = port;
            device.Connect();
            return device;
        }

        [Fact]
        public void StartupReadsTheIdAndTheStatus()
        {
            using (ScriptedAmplifier amplifier = new ScriptedAmplifier { Gain = -60 })
            using (AudioAmplifierNetworkDevice device = connect(amplifier.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");
                // Comes from GetIdRequestResponse(1, 4, 'b') in answer.
                Assert.Equal("XYZVENDSAM,V1.4b", device.DeviceVersion);
                Assert.True(device.CurrentSensorSupported);
                Assert.Equal(-60, device.Gain);
                Assert.False(device.Mute);
                // The status reply's fixed ADC counts: 0x027C, 0x025F, 0x0258 and 0x00D7.
                Assert.Equal(636 * 5.0 / 624.0, device.FiveVolt, 6);
                Assert.Equal(607 * 12.0 / 624.0, device.TwelveVolt, 6);
                Assert.Equal(600 * 48.0 / 624.0, device.FortyEightVolt, 6);
                Assert.Equal(25 - 14 / 1.769, device.Temperature, 6);
                // Volume maps [-119, 0] dB onto [0, 100] %: (-60 + 119) / 119 * 100 = 59 / 119 *
                // 100 ≈ 49.58 %.
                Assert.Equal((-60 + 119) / 119.0 * 100, device.VolumePercentage, 6);
            }
        }

        [Fact]
        public void StartupTakesAStatusReplyWhoseChecksumIsEscaped()
        {
            // Muted at -24 dB the status reply's LRC is 0x15 (NAK), so the frame carries it escaped.
            using (ScriptedAmplifier amplifier = new ScriptedAmplifier { Gain = -24, Mute = true })
            using (AudioAmplifierNetworkDevice device = connect(amplifier.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");
                Assert.Equal(-24, device.Gain);
                Assert.True(device.Mute);
            }
        }

        [Fact]
        public void AttenuationIsSetRaisedAndLoweredAndTakenFromTheReply()
        {
            using (ScriptedAmplifier amplifier = new ScriptedAmplifier())
            using (AudioAmplifierNetworkDevice device = connect(amplifier.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");

                // 50 % of the range [-119, 0] dB.
                device.VolumePercentage = 50;
                // 50 % is -119 + 0.5 * 119 = -59.5 dB, and the device ends at -60 both locally and
                // in the peer.
                Assert.True(TestWait.Until(() => device.Gain == -60), "set attenuation not taken");
                Assert.Equal(-60, amplifier.Gain);

                device.Gain = -30;
                Assert.True(TestWait.Until(() => device.Gain == -30), "raised gain not taken");
                device.Gain = -90;
                Assert.True(TestWait.Until(() => device.Gain == -90), "lowered gain not taken");

                // The attenuation travels as a signed byte, so the cast through sbyte turns 0xC4
                // back into -60.
                List<int> sent = amplifier.Requests
                    .Where(request => request.Command == SetAttenuationRequest.SET_ATTENUATION_REQUEST)
                    .Select(request => (int)(sbyte)request.Data[2]).ToList();
                // One request per change, in the order made, each carrying the value the device
                // then shows.
                Assert.Equal(new[] { -60, -30, -90 }, sent);
            }
        }

        [Fact]
        public void GainOutsideTheOperatorRangeIsRefusedAndNotSent()
        {
            using (ScriptedAmplifier amplifier = new ScriptedAmplifier())
            using (AudioAmplifierNetworkDevice device = connect(amplifier.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");
                // With the same mapping as above, a 50 % limit caps the gain at -60 dB.
                device.VolumePercentageLimit = 50;
                Assert.Equal(-60, device.GainMaximum);

                // Both out-of-range values throw before anything is sent; the single set request
                // counted below is the one at the limit.
                Assert.Throws<ArgumentException>(() => device.Gain = -59);
                Assert.Throws<ArgumentException>(() => device.VolumePercentage = 101);

                device.Gain = -60;
                Assert.True(TestWait.Until(() => device.Gain == -60), "gain at the limit not taken");
                Assert.Single(amplifier.Requests, request => request.Command == SetAttenuationRequest.SET_ATTENUATION_REQUEST);
            }
            // connect sets 100 only in memory; saving it here puts the stored setting back after
            // the 50 % limit above.
            global::AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = 100;
            global::AudioAmplifierLibrary.DataManager.Instance.Save();
        }

        [Fact]
        public void MuteHoldsTheGainBackUntilUnmute()
        {
            using (ScriptedAmplifier amplifier = new ScriptedAmplifier { Gain = -80 })
            using (AudioAmplifierNetworkDevice device = connect(amplifier.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");

                device.Mute = true;
                Assert.True(TestWait.Until(() => device.Mute), "mute not taken");
                Assert.True(amplifier.Mute);

                // While muted the new gain stays in the device.
                device.Gain = -40;
                // While muted, the device keeps the new gain itself and the peer still holds -80.
                Assert.Equal(-40, device.Gain);
                Assert.Equal(-80, amplifier.Gain);

                device.Mute = false;
                Assert.True(TestWait.Until(() => !device.Mute), "unmute not taken");
                Assert.Equal(-40, amplifier.Gain);
                Assert.False(amplifier.Mute);

                // Unmute sends the held attenuation first and the mute-off request after it, so
                // the gain is in place before sound returns.
                byte[] commands = amplifier.Requests.Select(request => request.Command).ToArray();
                Assert.Equal(new byte[]
                {
                    GetIdRequest.GET_ID_REQUEST, GetStatusRequest.GET_STATUS_REQUEST,
                    SetMuteStateRequest.SET_MUTE_STATE_REQUEST,
                    SetAttenuationRequest.SET_ATTENUATION_REQUEST, SetMuteStateRequest.SET_MUTE_STATE_REQUEST
                }, commands);
            }
        }

        [Fact]
        public void RegisterRepliesAreTakenIntoTheAmplifierControlRegisters()
        {
            using (ScriptedAmplifier amplifier = new ScriptedAmplifier())
            {
                // Register number, then the 24-bit value low byte first. The program sends no
                // register request, so the replies answer its startup requests.
                amplifier.Replies.Enqueue(new SamResponse((byte)SAM_COMMAND_IDS.GET_REGISTER_VALUE_AMP0, new byte[] { 3, 0xEF, 0xCD, 0xAB }, false));
                amplifier.Replies.Enqueue(new SamResponse((byte)SAM_COMMAND_IDS.GET_REGISTER_VALUE_AMP1, new byte[] { 1, 0x56, 0x34, 0x12 }, false));
                using (AudioAmplifierNetworkDevice device = connect(amplifier.Port))
                {
                    // The bytes EF CD AB, low byte first, make 0x00ABCDEF for register 3 of
                    // amplifier 0; likewise 56 34 12 make 0x00123456 for register 1 of amplifier
                    // 1.
                    Assert.True(TestWait.Until(() => device.AmplifierControlRegister[0].Register[3] == 0x00ABCDEF), "amplifier 0 register reply not taken");
                    Assert.True(TestWait.Until(() => device.AmplifierControlRegister[1].Register[1] == 0x00123456), "amplifier 1 register reply not taken");
                    // Only the registers named in the replies change; the others keep their
                    // defaults.
                    Assert.Equal(AmplifierRegisterControlType.AMPLIFIER0_REGISTER1_VALUE_DEFAULT, device.AmplifierControlRegister[0].GetRegister(AudioAmplifierRegisterNumberType.Register_1));
                    Assert.Equal(AmplifierRegisterControlType.AMPLIFIER1_REGISTER3_VALUE_DEFAULT, device.AmplifierControlRegister[1].GetRegister(AudioAmplifierRegisterNumberType.Register_3));
                }
            }
        }

        [Fact]
        public void SimulatorAnswersTheDeviceEndToEnd()
        {
            // The device and the simulator agree on a port picked before either uses it.
            int port = TestWait.FreePort();

            using (AudioAmplifierSimulatorNetwork simulator = new AudioAmplifierSimulatorNetwork())
            {
                // Zero keeps the simulator from adding timed traffic of its own to the exchange.
                simulator.StatusTimerInterval = 0;
                simulator.Connect("127.0.0.1", port);

                using (AudioAmplifierNetworkDevice device = connect(port))
                {
                    Assert.True(TestWait.Until(() => device.StartupComplete), "no status reply taken");
                    // The simulator starts at version 1.3b with the gain at the bottom of the
                    // range, unlike the scripted peer.
                    Assert.Equal("XYZVENDSAM,V1.3b", device.DeviceVersion);
                    Assert.Equal(-119, device.Gain);

                    device.Gain = -40;
                    Assert.True(TestWait.Until(() => device.Gain == -40), "set attenuation not answered");
                    Assert.Equal(-40, simulator.Gain);

                    device.Mute = true;
                    Assert.True(TestWait.Until(() => simulator.Mute && device.Mute), "mute not answered");
                }
            }
        }
    }
}
