using System.IO;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using GalteRex.Tests.IoDeviceLibrary;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixStreamingDeviceTests
    {
        /// <summary>
        /// Job: play an audio file to one speaker: the streamer device connects its controller,
        /// which finds the custom firmware and is replaced by that firmware's controller, and the
        /// file goes out over RTP to the speaker.
        /// </summary>
        [Fact]
        public void Connect_FindsFirmwareAndPlaysFile()
        {
            string path = TestAudio.WriteTone(0.2);
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                try
                {
                    TestAudio.Connect(streamer, speaker);
                    Assert.True(streamer.StartupComplete);
                    Assert.Equal(ExstreamerFirmwareType.TELVOTEC_Custom_Firmware, streamer.ExstreamerFirmware);
                    Assert.True(streamer.AudioController is IBarixControllerCustomTelvotecFirmware);

                    streamer.Play(path);
                    Assert.True(TestWait.Until(() => streamer.AudioStreamState == AudioStateType.Stopped && speaker.RtpPacketCount == 10, 8000));
                }
                finally
                {
                    streamer.Dispose();
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Job: speak a text on one speaker: the text is spoken through the text-to-speech stream
        /// and goes out over RTP as sound, not silence.
        /// </summary>
        [Fact]
        public void PlayTextToSpeech_SendsTheSpokenTextAsSound()
        {
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                try
                {
                    TestAudio.Connect(streamer, speaker);
                    streamer.PlayTextToSpeech("Please leave the building.");
                    Assert.True(TestWait.Until(() => speaker.RtpSoundPacketCount >= 20, 8000));
                }
                finally
                {
                    streamer.Dispose();
                }
            }
        }
    }
}
