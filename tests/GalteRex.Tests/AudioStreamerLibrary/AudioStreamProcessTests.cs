/*
 * Exercises the audio stream process, which plays a WAV file or the alert tone from memory in the
 * background and hands each packet to whatever subscribes to SendAudioPacket. The tests subscribe
 * counters or a UDP socket, start playback, then poll until the state falls back to Stopped before
 * checking what was sent. Packet and byte counts follow from 20 ms packets: 0.1 s of 8 kHz mono
 * audio is 800 samples in 5 packets.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary.IO;
using GalteRex.Tests.IoDeviceLibrary;
using NAudio.Telvotec.AudioIo;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class AudioStreamProcessTests
    {
        /// <summary>
        /// Job: play an audio file to a speaker over RTP. The stream process hands its packets to
        /// the device's send, here a UDP socket to the streamer stand-in.
        /// </summary>
        [Fact]
        public void PlayFile_StreamsRtpPacketsToStreamer()
        {
            string path = TestAudio.WriteTone(0.2, 8000, 2);
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            using (UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                AudioStreamProcess process = new AudioStreamProcess();
                // Connecting fixes the destination, so the handler can send with just the buffer
                // and length.
                socket.Connect(IPAddress.Loopback, streamer.RtpPort);
                process.SendAudioPacket += (data, length) => socket.Send(data, length);
                try
                {
                    process.Play(path);
                    Assert.Equal(AudioStateType.Playing_File, process.AudioStreamState);
                    Assert.True(TestWait.Until(() => process.AudioStreamState == AudioStateType.Stopped));
                    // Reaching Stopped does not mean the simulator has read every datagram, so the
                    // packet count is polled separately.
                    Assert.True(TestWait.Until(() => streamer.RtpPacketCount == 10));

                    // 0.2 s of 8 kHz audio mixed to mono: 10 packets of 20 ms, 2 bytes a sample.
                    Assert.Equal(1600 * 2, streamer.RtpPayloadBytes);
                    Assert.All(streamer.RtpPayloadTypes, type => Assert.Equal((int)RtpPayloadType.PCM16bitBigEndianMono8kHz, type));
                    int first = streamer.RtpSequenceNumbers[0];
                    // RTP sequence numbers are 16 bits, so the expected run wraps: a first number
                    // of 65535 is followed by 0, then 1, and so on.
                    Assert.Equal(Enumerable.Range(0, 10).Select(i => (first + i) & 0xFFFF), streamer.RtpSequenceNumbers);
                    Assert.Equal(10, process.AudioStreamStatistics.CurrentStreamFrames);
                }
                finally
                {
                    process.Dispose();
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void Companding_SetsPayloadTypeAndOneBytePerSample()
        {
            string path = TestAudio.WriteTone(0.1);
            AudioStreamProcess process = new AudioStreamProcess();
            int packets = 0;
            long bytes = 0;
            int payloadType = -1;
            // The first 12 bytes are the fixed RTP header, and the low 7 bits of its second byte
            // carry the payload type.
            process.SendAudioPacket += (data, length) => { packets++; bytes += length - 12; payloadType = data[1] & 0x7F; };
            try
            {
                process.AudioCompanding = CompandingType.a_law;
                process.Play(path);
                Assert.True(TestWait.Until(() => process.AudioStreamState == AudioStateType.Stopped));
                Assert.Equal(5, packets);
                // A-law takes one byte a sample: 800 samples give 800 bytes over 5 packets of 160.
                Assert.Equal(800, bytes);
                Assert.Equal((int)RtpPayloadType.a_law, payloadType);
            }
            finally
            {
                process.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void AlertTone_IsStreamedForItsTwoSeconds()
        {
            AudioStreamProcess process = new AudioStreamProcess();
            int packets = 0;
            process.SendAudioPacket += (data, length) => packets++;
            try
            {
                process.PlayAlertTone();
                Assert.Equal(AudioStateType.Playing_MemoryStream, process.AudioStreamState);
                Assert.True(TestWait.Until(() => process.AudioStreamState == AudioStateType.Stopped));
                // 2 s of tone in 20 ms packets.
                Assert.Equal(100, packets);
            }
            finally
            {
                process.Dispose();
            }
        }

        [Fact]
        public void NonRtpOutput_SendsBarePayload()
        {
            string path = TestAudio.WriteTone(0.1);
            AudioStreamProcess process = new AudioStreamProcess();
            long bytes = 0;
            process.SendAudioPacket += (data, length) => bytes += length;
            try
            {
                // Without RTP there is no header, so the 800 two-byte samples arrive as exactly
                // 1600 bytes.
                process.OutputStreamNetworkProtocol = NetworkProtocolType.UDP;
                process.Play(path);
                Assert.True(TestWait.Until(() => process.AudioStreamState == AudioStateType.Stopped));
                Assert.Equal(1600, bytes);
            }
            finally
            {
                process.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void Stop_EndsRepeatingPlayback()
        {
            string path = TestAudio.WriteTone(0.1);
            AudioStreamProcess process = new AudioStreamProcess();
            int packets = 0;
            // The handler runs on the playback thread while the test reads the count, hence the
            // interlocked increment.
            process.SendAudioPacket += (data, length) => Interlocked.Increment(ref packets);
            try
            {
                process.Play(path, 50, true);
                // One pass of the 0.1 s tone is 5 packets, so a count above 12 means a third pass
                // has started.
                Assert.True(TestWait.Until(() => packets > 12));
                Assert.Equal(AudioStateType.Playing_File, process.AudioStreamState);
                process.Stop();
                Assert.True(TestWait.Until(() => process.AudioStreamState == AudioStateType.Stopped));
                int stopped = packets;
                // Long enough for several 20 ms packets; the count must not grow once Stopped has
                // been reported.
                Thread.Sleep(100);
                Assert.Equal(stopped, packets);
            }
            finally
            {
                process.Dispose();
                File.Delete(path);
            }
        }

        [Fact]
        public void Play_MissingFile_Throws()
        {
            AudioStreamProcess process = new AudioStreamProcess();
            Assert.Throws<FileNotFoundException>(() => process.Play(Path.Combine(Path.GetTempPath(), "no_such_galterex.wav")));
            // The failed Play leaves the process in Stopped rather than in a playing state.
            Assert.Equal(AudioStateType.Stopped, process.AudioStreamState);
            process.Dispose();
        }
    }
}
