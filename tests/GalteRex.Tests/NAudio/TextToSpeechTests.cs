using NAudio.Telvotec.AudioIo;
using Xunit;

namespace GalteRex.Tests.NAudio
{
    public class TextToSpeechTests
    {
        /// <summary>
        /// Job: text to speech. The stream takes its voice and encoding from the settings, opens
        /// the spoken text ready to send (about a second and a half of a-law audio), and
        /// stores its encoding so that a new stream reads the same one back.
        /// </summary>
        [Fact]
        public void TextToSpeech_OpensTheSpokenTextAndKeepsItsEncoding()
        {
            global::NAudio.DataManager.Instance.Reset();
            try
            {
                global::NAudio.DataManager.Instance.SettingVoiceEncodingFormat = (int)RtpPayloadType.a_law;
                global::NAudio.DataManager.Instance.SettingVoiceRate = "Slow";
                AudioInputTextToSpeechStream speech = new AudioInputTextToSpeechStream { TextToSpeech = "Please leave the building." };
                speech.LoadOptionSettings();
                Assert.Equal(RtpPayloadType.a_law, speech.RtpPayload);
                Assert.Equal(SampleRatesSupportedType.eightK, speech.SampleRate);
                Assert.Equal(System.Speech.Synthesis.PromptRate.Slow, speech.VoiceRate);

                speech.Open();
                Assert.True(speech.DataReady);
                Assert.NotNull(speech.InputStream);
                Assert.InRange(speech.TotalSeconds, 0.5, 5.0);
                Assert.Equal(160, speech.FrameSize);
                speech.Close();
                Assert.Null(speech.InputStream);

                speech.SaveOptionSettings();
                global::NAudio.DataManager.Instance.SettingVoiceEncodingFormat = -1;
                global::NAudio.DataManager.Instance.Load();
                AudioInputTextToSpeechStream again = new AudioInputTextToSpeechStream();
                again.LoadOptionSettings();
                Assert.Equal(RtpPayloadType.a_law, again.RtpPayload);
            }
            finally
            {
                global::NAudio.DataManager.Instance.Reset();
                global::NAudio.DataManager.Instance.Save();
            }
        }

        /// <summary>
        /// Job: speak at the voice's rate and volume from the settings: the Slow voice speaks the
        /// text longer than the Fast one, and the ExtraSoft voice more quietly than the ExtraLoud.
        /// </summary>
        [Fact]
        public void TextToSpeech_SpeaksAtTheVoicesRateAndVolume()
        {
            global::NAudio.DataManager.Instance.Reset();
            try
            {
                System.Func<string, string, AudioInputTextToSpeechStream> speak = (rate, volume) =>
                {
                    global::NAudio.DataManager.Instance.SettingVoiceRate = rate;
                    global::NAudio.DataManager.Instance.SettingVoiceVolume = volume;
                    AudioInputTextToSpeechStream speech = new AudioInputTextToSpeechStream { TextToSpeech = "Please leave the building." };
                    speech.LoadOptionSettings();
                    speech.Open();
                    return speech;
                };
                System.Func<AudioInputTextToSpeechStream, int> peak = speech =>
                {
                    byte[] pcm = ((System.IO.MemoryStream)speech.InputStream).ToArray();
                    int largest = 0;
                    for (int index = 0; index + 1 < pcm.Length; index += 2)
                    {
                        largest = System.Math.Max(largest, System.Math.Abs((int)System.BitConverter.ToInt16(pcm, index)));
                    }
                    speech.Close();
                    return largest;
                };

                AudioInputTextToSpeechStream slow = speak("Slow", "ExtraLoud");
                AudioInputTextToSpeechStream fast = speak("Fast", "ExtraLoud");
                Assert.True(slow.TotalSeconds > 1.5 * fast.TotalSeconds, "Slow " + slow.TotalSeconds + " s, Fast " + fast.TotalSeconds + " s");
                int loud = peak(fast);
                int soft = peak(speak("Fast", "ExtraSoft"));
                Assert.True(soft < loud / 2, "ExtraSoft peak " + soft + ", ExtraLoud peak " + loud);
                slow.Close();
            }
            finally
            {
                global::NAudio.DataManager.Instance.Reset();
                global::NAudio.DataManager.Instance.Save();
            }
        }

        /// <summary>
        /// The stream's PCM defaults, 8 kHz 16-bit mono (its own, kept when no encoding is stored,
        /// and those a stored encoding it cannot speak falls back to), send 20 ms frames of that
        /// format, 320 bytes, as the same format chosen by its payload does.
        /// </summary>
        [Theory]
        [InlineData(-1)]
        [InlineData((int)RtpPayloadType.MPEG)]
        public void TextToSpeech_PcmDefaultsSendFramesOfTheirFormat(int storedEncoding)
        {
            global::NAudio.DataManager.Instance.Reset();
            try
            {
                global::NAudio.DataManager.Instance.SettingVoiceEncodingFormat = storedEncoding;
                AudioInputTextToSpeechStream speech = new AudioInputTextToSpeechStream { TextToSpeech = "Please leave the building." };
                speech.LoadOptionSettings();
                Assert.Equal(RtpPayloadType.PCM16bitBigEndianMono8kHz, speech.RtpPayload);

                speech.Open();
                Assert.True(speech.DataReady);
                Assert.Equal(8000 * 2 * AudioInputStream.FRAME_MILLISECONDS / 1000, speech.FrameSize);
                speech.Close();
            }
            finally
            {
                global::NAudio.DataManager.Instance.Reset();
                global::NAudio.DataManager.Instance.Save();
            }
        }
    }
}
