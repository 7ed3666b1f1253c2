/*
 * Checks that the AMC network device, pointed at a scripted drive on the loopback address, reads
 * the firmware version, the bootloader version and the measured position once it connects.
 * ScriptedDrive starts in its constructor and answers frames in a loop on the stream the device
 * opens. The static read helper pulls whole headers and data blocks off that stream. The test
 * connects, waits for startup and then for the reported position, checks both version strings, and
 * closes the device.
 */
using System;
using System.Net.Sockets;
using System.Text;
using PanTiltLibrary.Devices.ServoDrives;
using PanTiltLibrary.Protocol.AMC.Responses;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The AMC servo drive over the network against a scripted drive on 127.0.0.1 that answers
    /// each AMC frame (control, index, offset, word count, words) with a reply of the same word
    /// count (control, status 1, status 2, word count, words).
    /// </summary>
    public class AmcNetworkDeviceTests
    {
        private const byte INDEX_FIRMWARE = 0x8D;
        private const byte INDEX_POSITION_VALUES = 0x12;

        /// <summary>
        /// Loops because a single Read may return fewer bytes than asked for. A return of zero or
        /// less means the peer has closed, so it throws, which is what ends the drive's serve loop.
        /// </summary>
        private static void read(NetworkStream stream, byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0) throw new SocketException();
                done += n;
            }
        }

        /// <summary>Answers frames until the device closes the connection.</summary>
        private sealed class ScriptedDrive : ScriptedPeer
        {
            public ScriptedDrive()
            {
                Start();
            }

            protected override void Serve(NetworkStream stream)
            {
                byte[] header = new byte[4];
                byte[] data = new byte[512];
                while (true)
                {
                    read(stream, header, 4);
                    // A write frame (low two control bits 0x02) carries header[3] words that must
                    // be drained before the next header, and it is answered with zero words. A
                    // read frame gets back as many words as it asked for: a 20-word read gives a
                    // 44-byte reply.
                    bool write = (header[0] & 0x03) == 0x02;
                    int words = write ? 0 : header[3];
                    if (write) read(stream, data, header[3] * 2);
                    byte[] reply = new byte[4 + words * 2];
                    reply[0] = header[0];
                    reply[1] = AmcResponse.STS_COMMAND_COMPLETE;
                    reply[3] = (byte)words;
                    if (header[1] == INDEX_FIRMWARE)
                    {
                        // The firmware text goes at byte 4 and the bootloader text 32 bytes
                        // further on. This needs a reply of at least 42 bytes, so a read of at
                        // least 19 words.
                        Encoding.ASCII.GetBytes("AMC 2.1").CopyTo(reply, 4);
                        Encoding.ASCII.GetBytes("BL 1.0").CopyTo(reply, 4 + 32);
                    }
                    else if (header[1] == INDEX_POSITION_VALUES)
                    {
                        // 123456 goes into the first two words as a 32-bit value in host byte
                        // order.
                        BitConverter.GetBytes(123456).CopyTo(reply, 4);
                    }
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }

        [Fact]
        public void ConnectReadsFirmwareAndPositionFromTheDrive()
        {
            using (ScriptedDrive drive = new ScriptedDrive())
            using (AmcNetworkDevice device = new AmcNetworkDevice())
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = drive.Port;
                device.Connect();
                TestWait.For(() => device.StartupComplete);
                TestWait.For(() => device.PositionMeasured == 123456);
                Assert.Equal("AMC 2.1", device.FirmwareVersion);
                Assert.Equal("BL 1.0", device.BootloaderVersion);
                device.Close("test done");
            }
        }
    }
}
