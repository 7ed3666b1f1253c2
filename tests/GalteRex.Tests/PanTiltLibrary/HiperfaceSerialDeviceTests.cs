/*
 * Tests that run the HIPERFACE serial device against a scripted encoder on a local TCP port, so
 * the device's own framing and reply parsing are exercised. The scripted encoder reads 3-byte
 * frames and records each one. It can echo a frame back first, and it answers only when the XOR of
 * the first two bytes matches the third. connect sets a 300 ms response timeout with no retries
 * and opens the device. Each test waits for StartupComplete, then checks the fields taken from the
 * type label and version replies, and finally reads position or counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PanTiltLibrary.Devices.MotorEncoders;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The HIPERFACE motor encoder over serial, whose port mono cannot open: the device gets a TCP
    /// control port to a scripted encoder on 127.0.0.1 instead, so its own commands and reply
    /// classes run end to end. Frames are address, command, data, XOR checksum.
    /// </summary>
    public class HiperfaceSerialDeviceTests
    {
        /// <summary>
        /// An encoder that answers each 3-byte command frame whose checksum holds, from its own
        /// address, with the reply of that command; a frame with a wrong checksum is ignored, as the
        /// encoder ignores it.
        /// </summary>
        private sealed class ScriptedEncoder : ScriptedPeer
        {
            /// <summary>
            /// Holds every frame received, including ones with a bad checksum; Frames copies it
            /// under the same lock, so a test can read it while Serve keeps appending.
            /// </summary>
            private readonly List<byte[]> frames = new List<byte[]>();
            /// <summary>
            /// Written as the first byte of every reply; incoming frames are answered whatever
            /// address byte they carry.
            /// </summary>
            private readonly byte address;
            private readonly bool echo;

            /// <param name="echo">True for a shared line that sends each frame straight back
            /// before the encoder's reply follows.</param>
            public ScriptedEncoder(byte address, bool echo = false)
            {
                this.address = address;
                this.echo = echo;
                Start();
            }

            public List<byte[]> Frames
            {
                get { lock (frames) return frames.ToList(); }
            }

            /// <summary>
            /// Appends the XOR of all bytes, e.g. 0x40, 0x50, 0x00 gives checksum 0x10 and the
            /// frame 40 50 00 10.
            /// </summary>
            private static byte[] frame(params byte[] bytes)
            {
                byte checksum = 0;
                foreach (byte value in bytes) checksum ^= value;
                return bytes.Concat(new[] { checksum }).ToArray();
            }

            /// <summary>
            /// Pads with NUL bytes to a fixed field width: "V1.2" becomes 4 characters plus 16
            /// NULs.
            /// </summary>
            private static byte[] text(string value, int count)
            {
                return Encoding.ASCII.GetBytes(value.PadRight(count, '\0'));
            }

            private byte[] reply(byte command)
            {
                switch (command)
                {
                    case 0x52: return frame(address, command, 0x01, 0x32, 0x04, 0x00);         // type label: RS485 settings, type, EEPROM size, options
                    // Address, command, 9-byte serial number, 20-byte firmware version, 8-byte
                    // date, then checksum: 40 bytes in all.
                    case 0x56: return frame(new byte[] { address, command }.Concat(text("123456789", 9)).Concat(text("V1.2", 20)).Concat(text("20261213", 8)).ToArray());
                    case 0x4E: return frame(address, command, 0x0C, 0x02);                     // free memory, data fields
                    case 0x44: return frame(address, command, 0x48, 0x01, 0x23);               // analogue channel, value
                    // The tests expect these bytes read most significant first, as 0x00010203.
                    case 0x42: return frame(address, command, 0x00, 0x01, 0x02, 0x03);         // position
                    // The tests expect these bytes to read as a counter of 7.
                    case 0x46: return frame(address, command, 0x00, 0x00, 0x07);               // counter
                    case 0x50: return frame(address, command, 0x00);                           // encoder status
                }
                // No reply is written for any other command, so the device only sees its response
                // timeout.
                return null;
            }

            protected override void Serve(NetworkStream stream)
            {
                // Reused for every frame, which is why each frame is cloned before it is stored.
                byte[] received = new byte[3];
                while (true)
                {
                    // TCP may deliver a frame in pieces, so this reads until 3 bytes are in; a
                    // read of 0 means the peer closed, which ends Serve.
                    for (int done = 0; done < 3; )
                    {
                        int count = stream.Read(received, done, 3 - done);
                        if (count <= 0) return;
                        done += count;
                    }
                    lock (frames) frames.Add((byte[])received.Clone());
                    // The echo goes out before the checksum check, so even an ignored frame is
                    // echoed; the 50 ms pause keeps the echo and the reply apart.
                    if (echo)
                    {
                        stream.Write(received, 0, 3);
                        Thread.Sleep(50);
                    }
                    if ((received[0] ^ received[1]) != received[2]) continue;
                    byte[] answer = reply(received[1]);
                    if (answer != null) stream.Write(answer, 0, answer.Length);
                }
            }
        }

        private static HiperfaceSerialDevice connect(int port)
        {
            HiperfaceSerialDevice device = new HiperfaceSerialDevice();
            device.StatusTimerInterval = 0;
            // A short timeout with no retries, so each missed reply shows at once in
            // ResponseTimeouts.
            device.ResponseTimeoutTimerInterval = 300;
            device.ResponseTimeoutRetries = 0;
            device.InterfacePort = TestWait.TcpPortTo(port);
            device.Connect();
            return device;
        }

        [Fact]
        public void StartupReadsTheTypeLabelAndVersionsAndThePositionIsRead()
        {
            using (ScriptedEncoder encoder = new ScriptedEncoder(0xFF))
            using (HiperfaceSerialDevice device = connect(encoder.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "analogue value reply not taken");
                Assert.Equal(0x32, device.EncoderType);
                Assert.Equal(0x04, device.SizeOfEeprom);
                Assert.Equal(0x01, device.Rs485Settings);
                Assert.Equal("123456789", device.SerialNumber);
                Assert.Equal("V1.2", device.FirmwareVersion);
                Assert.Equal("20261213", device.FirmwareDate);

                device.ReadPosition();
                device.ReadCounter();
                Assert.True(TestWait.Until(() => device.Position == 0x00010203 && device.Counter == 7), "position or counter reply not taken");
            }
        }

        [Fact]
        public void CommandsAfterTheTypeLabelGoToTheReportedAddressWithTheirChecksum()
        {
            using (ScriptedEncoder encoder = new ScriptedEncoder(0x40))
            using (HiperfaceSerialDevice device = connect(encoder.Port))
            {
                Assert.True(TestWait.Until(() => device.StartupComplete), "analogue value reply not taken");
                // The address comes from the first byte of the type label reply, 0x40 here.
                Assert.Equal(0x40, device.Address);

                device.ReadPosition();
                Assert.True(TestWait.Until(() => device.Position == 0x00010203), "position command to the encoder's address not answered");
                // 0x40 ^ 0x42 is 0x02, so the last frame sent must be 40 42 02.
                Assert.Equal(new byte[] { 0x40, 0x42, 0x40 ^ 0x42 }, encoder.Frames.Last());
            }
        }

        [Fact]
        public void RepliesAfterTheEchoOfASharedLineAreTakenPromptly()
        {
            using (ScriptedEncoder encoder = new ScriptedEncoder(0xFF, echo: true))
            using (HiperfaceSerialDevice device = connect(encoder.Port))
            {
                // Longer waits than the other tests, since each echo adds a 50 ms pause before the
                // reply.
                Assert.True(TestWait.Until(() => device.StartupComplete, 2000), "analogue value reply not taken");
                Assert.Equal(0x32, device.EncoderType);
                Assert.Equal("123456789", device.SerialNumber);

                device.ReadPosition();
                Assert.True(TestWait.Until(() => device.Position == 0x00010203, 1000), "position reply not taken");
                // Zero timeouts shows the device did not take the echoed frame as the reply and
                // miss the real one.
                Assert.Equal(0, device.ResponseTimeouts);
            }
        }
    }
}
