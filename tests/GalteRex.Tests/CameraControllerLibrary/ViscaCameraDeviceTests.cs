/*
 * Exercises the VISCA camera device over TCP against a scripted peer on 127.0.0.1. ScriptedCamera
 * splits the incoming byte stream into packets at each 0xFF terminator. It answers each packet
 * from the test's reply function or a default, then records it for WaitFor. connect builds a
 * device with status polling set to 0, a short response timeout and no retries. Each test sets a
 * property or sends a query. It checks the packet with WaitFor and waits with TestWait.Until for
 * the state the reply sets. The last test points the device at the library's network simulator
 * instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CameraControllerLibrary.Devices;
using CameraControllerLibrary.Protocol.Visca;
using CameraControllerLibrary.Simulators;
using CommonLibrary.Protocol;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.CameraControllerLibrary
{
    /// <summary>
    /// The VISCA camera device over TCP on 127.0.0.1: the packets it sends for zoom, focus and
    /// inquiries, and what it makes of the camera's replies.
    /// </summary>
    public class ViscaCameraDeviceTests
    {
        /// <summary>
        /// A camera peer on 127.0.0.1 for one test: it records every VISCA packet the device sends
        /// and writes back the reply the test gives for it; a packet the test gives none for gets
        /// ACK and completion (a command) or "not executable" (an inquiry).
        /// </summary>
        internal sealed class ScriptedCamera : ScriptedPeer
        {
            /// <summary>
            /// Returns the bytes to answer a packet with, or null to fall back to the default
            /// answer.
            /// </summary>
            private readonly Func<byte[], byte[]> reply;
            /// <summary>
            /// Written by the Serve thread and read by WaitFor on the test thread, so both lock it.
            /// </summary>
            private readonly List<byte[]> packets = new List<byte[]>();

            public ScriptedCamera(Func<byte[], byte[]> reply)
            {
                this.reply = reply;
                Start();
            }

            /// <summary>
            /// Polls every 10 ms for up to 5 s. Any packet recorded so far counts, including ones
            /// sent before the call.
            /// </summary>
            public bool WaitFor(Func<byte[], bool> match)
            {
                DateTime end = DateTime.UtcNow.AddSeconds(5);
                while (DateTime.UtcNow < end)
                {
                    lock (packets)
                    {
                        if (packets.Any(match)) return true;
                    }
                    Thread.Sleep(10);
                }
                return false;
            }

            protected override void Serve(NetworkStream stream)
            {
                List<byte> packet = new List<byte>();
                int value;
                // ReadByte returns -1 at end of stream, which ends Serve when the device closes
                // the connection.
                while ((value = stream.ReadByte()) >= 0)
                {
                    packet.Add((byte)value);
                    // Bytes are collected until the 0xFF terminator; only then is the packet
                    // complete.
                    if (value != 0xFF) continue;
                    byte[] received = packet.ToArray();
                    packet.Clear();
                    // Byte 1 is 0x09 in an inquiry. Unscripted inquiries get NotExecutable, and
                    // unscripted commands such as 81 01 04 47 … FF get Ack and Completion in one
                    // write.
                    byte[] answer = reply(received) ?? (received[1] == 0x09 ? NotExecutable : Ok);
                    stream.Write(answer, 0, answer.Length);
                    // The packet is recorded only after its answer is written, so when WaitFor
                    // sees it, the reply is already on its way.
                    lock (packets) packets.Add(received);
                }
            }
        }

        private static readonly byte[] Ack = { 0x90, 0x41, 0xFF };
        private static readonly byte[] Completion = { 0x90, 0x51, 0xFF };
        /// <summary>
        /// Six bytes: the ACK packet followed by the completion packet.
        /// </summary>
        private static readonly byte[] Ok = Ack.Concat(Completion).ToArray();
        private static readonly byte[] NotExecutable = { 0x90, 0x61, 0x41, 0xFF };

        /// <summary>An inquiry reply: 90 50 data FF.</summary>
        internal static byte[] inquiryReply(params byte[] data)
        {
            return new byte[] { 0x90, 0x50 }.Concat(data).Concat(new byte[] { 0xFF }).ToArray();
        }

        /// <summary>A 16-bit position as the four nibble bytes VISCA carries it in.</summary>
        internal static byte[] nibbles(ushort value)
        {
            // Example: 0x1234 becomes 01 02 03 04. The top nibble needs no mask because a ushort
            // shifted by 12 is at most 0xF.
            return new[] { (byte)(value >> 12), (byte)((value >> 8) & 0xF), (byte)((value >> 4) & 0xF), (byte)(value & 0xF) };
        }

        /// <summary>The zoom direct command to a raw zoom position: 81 01 04 47 p p p p FF.</summary>
        internal static byte[] zoomDirect(ushort raw)
        {
            // Nine bytes in all: four header bytes, four position nibbles and the terminator.
            return new byte[] { 0x81, 0x01, 0x04, 0x47 }.Concat(nibbles(raw)).Concat(new byte[] { 0xFF }).ToArray();
        }

        internal static bool isInquiry(byte[] packet, byte category, byte code)
        {
            // Inquiries are five bytes: address, 09, category, code, FF. The address byte is not
            // checked.
            return packet.Length == 5 && packet[1] == 0x09 && packet[2] == category && packet[3] == code;
        }

        /// <summary>
        /// With no retries, a packet left unanswered fails after one responseTimeout in
        /// milliseconds. The last test passes 20 so the startup inquiries end fast.
        /// </summary>
        private static ViscaCameraNetworkDevice connect(int port, double responseTimeout = 1000)
        {
            ViscaCameraNetworkDevice device = new ViscaCameraNetworkDevice();
            device.StatusTimerInterval = 0;
            device.ResponseTimeoutTimerInterval = responseTimeout;
            device.ResponseTimeoutRetries = 0;
            device.RemoteIpAddress = "127.0.0.1";
            device.RemotePort = port;
            device.Connect();
            return device;
        }

        [Fact]
        public void ZoomAndFocusAreSentAndTakenOnCompletion()
        {
            // Every packet gets the default answer, so the device's own inquiries get not
            // executable and its commands complete.
            using (ScriptedCamera camera = new ScriptedCamera(packet => null))
            using (ViscaCameraNetworkDevice device = connect(camera.Port))
            {
                device.OpticalZoomFactor = 10;

                // The optical table is indexed by factor minus one, so factor 10 uses entry 9.
                byte[] zoom = zoomDirect(ZoomConstants.RAW_ZOOM_OPTICAL[9]);
                Assert.True(camera.WaitFor(packet => packet.SequenceEqual(zoom)), "no zoom direct packet");
                // The new factor must appear only once the completion has arrived, not when the
                // packet is sent.
                Assert.True(TestWait.Until(() => device.OpticalZoomFactor == 10), "zoom not taken");
                // No digital zoom is in play here, so the combined factor equals the optical one.
                Assert.Equal(10, device.CombinedZoomFactor);

                device.FocusFactor = 3;

                // Only the length and command bytes are checked, not the focus position nibbles.
                Assert.True(camera.WaitFor(packet => packet.Length == 9 && packet[1] == 0x01 && packet[3] == 0x48), "no focus direct packet");
                Assert.True(TestWait.Until(() => device.FocusFactor == 3), "focus not taken");
            }
        }

        [Fact]
        public void InquiryRepliesSetTheCameraState()
        {
            // Answers three inquiries; every other packet gets the default answer.
            Func<byte[], byte[]> reply = packet =>
            {
                if (isInquiry(packet, 0x04, ViscaZoomPositionInquiry.CAM_ZoomPosInq)) return inquiryReply(nibbles(ZoomConstants.RAW_ZOOM_OPTICAL[4]));
                if (isInquiry(packet, 0x04, ViscaFocusModeInquiry.CAM_FocusModeInq)) return inquiryReply(0x02);  // auto
                if (isInquiry(packet, 0x04, ViscaLeftRightReverseModeInquiry.CAM_LR_REVERSE_MODE_INQ)) return inquiryReply(0x02);  // on
                return null;
            };
            using (ScriptedCamera camera = new ScriptedCamera(reply))
            using (ViscaCameraNetworkDevice device = connect(camera.Port))
            {
                device.QueryZoom();
                device.QueryAutofocus();
                device.QueryFlipHorizontal();

                // Entry 4 of the optical table is the position for factor 5.
                Assert.True(TestWait.Until(() => device.OpticalZoomFactor == 5), "zoom position not taken");
                Assert.True(TestWait.Until(() => device.AutoFocus), "focus mode not taken");
                Assert.True(TestWait.Until(() => device.FlipHorizontal), "left/right reverse not taken");
            }
        }

        [Fact]
        public void CombineModeZoomCountsStepsInDigitalMultiples()
        {
            // The combine-mode table is also indexed by factor minus one: entry 2 is 3x digital,
            // entry 4 is 5x.
            ushort raw = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC[2];  // 3x digital
            Func<byte[], byte[]> reply = packet =>
            {
                if (isInquiry(packet, 0x04, ViscaDZoomModeInquiry.CAM_DZoomModeInq)) return inquiryReply(0x02);      // digital zoom on
                if (isInquiry(packet, 0x04, ViscaDZoomCSModeInquiry.CAM_DZoomCSModeInq)) return inquiryReply(0x00);  // combine mode
                if (isInquiry(packet, 0x04, ViscaZoomPositionInquiry.CAM_ZoomPosInq)) return inquiryReply(nibbles(raw));
                return null;
            };
            using (ScriptedCamera camera = new ScriptedCamera(reply))
            using (ViscaCameraNetworkDevice device = connect(camera.Port))
            {
                device.QueryZoom();

                // 26x optical times 3x digital; the step counts digital multiples past the optical end.
                Assert.True(TestWait.Until(() => device.CombinedZoomFactor == 78), "combine zoom position not taken");
                // The step is the 26 optical steps plus the digital factor minus one: 26 + 3 − 1 =
                // 28.
                Assert.Equal(26, device.OpticalZoomFactor);
                Assert.Equal(28, device.CombinedZoomStep);

                // Step 30 gives digital 30 − 26 + 1 = 5, sent as entry 4. The combined factor
                // becomes 26 × 5 = 130.
                device.CombinedZoomStep = 30;

                byte[] zoom = zoomDirect(ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC[4]);
                Assert.True(camera.WaitFor(packet => packet.SequenceEqual(zoom)), "no 5x digital zoom packet");
                Assert.True(TestWait.Until(() => device.CombinedZoomFactor == 130), "combine zoom not taken");
                Assert.Equal(5, device.DigitalZoomFactor);
                Assert.Equal(30, device.CombinedZoomStep);
            }
        }

        /// <summary>
        /// No version query is sent by the test; the device sends the version inquiry itself after
        /// connecting.
        /// </summary>
        [Fact]
        public void VersionReplySelectsTheModelsZoomRangeAndTables()
        {
            // Version inquiry 81 09 00 02 FF: vendor 0x0020, model 1135 (EV7520), ROM 0x0123, socket 2.
            ushort raw = ZoomConstants.RAW_ZOOM_OPTICAL_HD[29];
            Func<byte[], byte[]> reply = packet =>
            {
                if (isInquiry(packet, 0x00, ViscaVersionInquiry.CAM_VersionInq)) return inquiryReply(0x00, 0x20, 0x04, 0x6F, 0x01, 0x23, 0x02);
                if (isInquiry(packet, 0x04, ViscaZoomPositionInquiry.CAM_ZoomPosInq)) return inquiryReply(nibbles(raw));
                return null;
            };
            using (ScriptedCamera camera = new ScriptedCamera(reply))
            using (ViscaCameraNetworkDevice device = connect(camera.Port))
            {
                // The model from the reply selects the HD tables and the EV7520 limits asserted
                // below.
                Assert.True(TestWait.Until(() => device.IsHdCamera), "version reply not taken");
                Assert.Equal(ViscaVersion.SonyModelIdType.EV7520, device.CameraVersion.SonyModelId);
                Assert.Equal("Vendor: Sony, Model: FCB-EV7520, Version: 0x0123", device.DeviceVersion);
                Assert.Equal(ViscaCameraDevice.ZOOM_FACTOR_OPTICAL_MAXIMUM, device.OpticalZoomFactorMax);
                Assert.Equal(ViscaCameraDevice.HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520, device.HorizontalAngleOfViewWideEnd);

                // The 30x position is in the HD optical table only.
                device.QueryZoom();
                // Entry 29 is factor 30 in the HD table. It is read correctly only after the model
                // reply has switched tables.
                Assert.True(TestWait.Until(() => device.OpticalZoomFactor == 30), "HD zoom position not taken");
            }
        }

        [Fact]
        public void ErrorReplyLeavesTheZoomAsTheCameraLastConfirmed()
        {
            byte[] syntaxError = { 0x90, 0x60, 0x02, 0xFF };
            // Only zoom direct packets (byte 1 is 0x01, byte 3 is 0x47) get the error; the focus
            // command after it completes normally.
            using (ScriptedCamera camera = new ScriptedCamera(packet => packet[1] == 0x01 && packet[3] == 0x47 ? syntaxError : null))
            using (ViscaCameraNetworkDevice device = connect(camera.Port))
            {
                device.OpticalZoomFactor = 12;

                Assert.True(camera.WaitFor(packet => packet[1] == 0x01 && packet[3] == 0x47), "no zoom direct packet");
                // Commands are answered in order, so once the next one is taken the error was handled.
                device.FocusFactor = 4;
                Assert.True(TestWait.Until(() => device.FocusFactor == 4), "focus not taken");
                // The rejected zoom leaves the factor at 1, the value it held before the command.
                Assert.Equal(1, device.OpticalZoomFactor);
            }
        }

        [Fact]
        public void SimulatorReceivesTheDevicesPacketOverTcp()
        {
            // An unused TCP port, for the simulator to listen on and the device to connect to.
            int port = TestWait.FreePort();

            using (ViscaCameraSimulatorNetwork simulator = new ViscaCameraSimulatorNetwork())
            {
                // Each packet the simulator receives is recorded as hyphen-separated hex text. The
                // test checks a copy, so the list is not read while it is being written.
                List<string> received = TestWait.RecordReceived(simulator);
                // Setting the interval to 0 keeps the simulator's status timer from adding traffic
                // of its own.
                simulator.StatusTimerInterval = 0;
                simulator.Connect("127.0.0.1", port);

                // The simulator answers nothing, so the device's startup inquiries time out quickly.
                using (ViscaCameraNetworkDevice device = connect(port, 20))
                {
                    // Address set, broadcast to every camera: 88 30 01 FF.
                    device.SendCustomCommand("883001FF");

                    Assert.True(TestWait.Until(() => TestWait.Copy(received).Contains("88-30-01-FF")), "the simulator got no packet");
                }
            }
        }
    }
}
