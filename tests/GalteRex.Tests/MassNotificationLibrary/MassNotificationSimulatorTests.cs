/*
 * Sends raw protocol frames, built by the command classes, to the network simulator over a plain
 * TcpClient on a loopback port, and parses the replies with the response classes. The constructor
 * gives the simulator one audio file, "alert.wav", connects it, then connects the client. ask
 * writes one frame and reads exactly one reply, whose length comes from its own header. The single
 * test runs its requests in order on one connection: the second play request is refused only
 * because the first one left playback active.
 */
using System;
using System.Net;
using System.Net.Sockets;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using Xunit;
using GetStatus = MassNotificationLibrary.Protocol.Telvotec.Commands.GetStatus;
using PlayAudioFileByName = MassNotificationLibrary.Protocol.Telvotec.Commands.PlayAudioFileByName;
using SetVolume = MassNotificationLibrary.Protocol.Telvotec.Commands.SetVolume;
using StatusResponse = MassNotificationLibrary.Protocol.Telvotec.Responses.GetStatus;

namespace GalteRex.Tests.MassNotificationLibrary
{
    /// <summary>
    /// The network simulator answers the mass notification protocol on 127.0.0.1: frames built by
    /// the part's command classes go in, frames parsed by its response classes come back.
    /// </summary>
    public class MassNotificationSimulatorTests : IDisposable
    {
        private readonly TelvotecMassNotificationSimulatorNetwork simulator;
        private readonly TcpClient client;

        public MassNotificationSimulatorTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            simulator = new TelvotecMassNotificationSimulatorNetwork();
            simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
            simulator.Connect("127.0.0.1", port);

            client = new TcpClient();
            // A lost reply makes the read fail after 3 s instead of blocking the test.
            client.ReceiveTimeout = 3000;
            client.Connect(IPAddress.Loopback, port);
        }

        public void Dispose()
        {
            client.Close();
            simulator.Close("test done");
            simulator.Dispose();
        }

        private MassNotificationResponse ask(byte[] frame)
        {
            NetworkStream stream = client.GetStream();
            stream.Write(frame, 0, frame.Length);
            byte[] header = read(stream, 4);
            // The length is little-endian in header bytes 2 and 3 and counts the header itself:
            // bytes 0x0C, 0x00 give 12, so 8 more bytes are read.
            int length = header[2] | (header[3] << 8);
            byte[] rest = read(stream, length - 4);
            byte[] response = new byte[length];
            Array.Copy(header, response, 4);
            Array.Copy(rest, 0, response, 4, length - 4);
            // The reply is rebuilt as one buffer so it parses from offset 0.
            return new MassNotificationResponse(response, 0, length);
        }

        /// <summary>
        /// Loops because Read may return fewer bytes than asked; a return of 0 means the peer
        /// closed, and the test fails.
        /// </summary>
        private static byte[] read(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                Assert.True(n > 0, "connection closed");
                done += n;
            }
            return buffer;
        }

        [Fact]
        public void StatusVolumePlaybackAndRefusals()
        {
            // A fresh simulator reports no active audio and its minimum gain as the attenuation.
            StatusResponse status = new StatusResponse(ask(new GetStatus().Data));
            Assert.False(status.Status.StatusFlags.AudioActive);
            Assert.Equal(TelvotecMassNotificationSimulator.GAIN_MINIMUM, status.Status.Attenuation);

            // An accepted volume comes back as an extended acknowledge whose status carries the
            // new attenuation.
            Assert.Equal(-20, new ExtendedAcknowledgeResponse(ask(new SetVolume(-20).Data), SetVolume.COMMAND).Status.Attenuation);
            Assert.True(new ExtendedAcknowledgeResponse(ask(new PlayAudioFileByName("alert.wav").Data), PlayAudioFileByName.COMMAND).Status.StatusFlags.AudioActive);

            // Playback from the previous step is still active, so the same request now gets a NAK
            // with this text.
            MassNotificationResponse busy = ask(new PlayAudioFileByName("alert.wav").Data);
            Assert.True(busy.IsNak);
            Assert.Contains("An audio file playback is currently active", busy.ErrorCode);

            // Unlike -20, a volume of 10 is refused, and the NAK names the SetVolume command.
            MassNotificationResponse volume = ask(new SetVolume(10).Data);
            Assert.True(volume.IsNak);
            Assert.Equal(SetVolume.COMMAND, volume.CommandCode);

            // Cloning leaves the command's own Data untouched; incrementing the last byte, which
            // wraps 255 to 0, makes the simulator report a checksum error.
            byte[] damaged = (byte[])new GetStatus().Data.Clone();
            damaged[damaged.Length - 1]++;
            MassNotificationResponse refused = ask(damaged);
            Assert.True(refused.IsNak);
            Assert.Contains("checksum", refused.ErrorCode);
        }
    }
}
