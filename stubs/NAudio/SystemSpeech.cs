// Stand-in for System.Speech (the Windows speech synthesizer), which Mono does not have and no
// served package gives off Windows: only the members the text-to-speech stream calls. It is
// compiled only off Windows. Speak hands the prompt's text to Debian's espeak-ng (on its standard
// input, no shell), at the rate and volume of the prompt's style, and writes the spoken WAV into the
// output stream in the format the output was set to (PCM, a-law or μ-law, its rate and channels).
// The enum values are those of System.Speech.
using System;
using System.Diagnostics;
using System.IO;
using System.Speech.AudioFormat;
using System.Text;
using System.Threading.Tasks;
using NAudio.Codecs;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace System.Speech.AudioFormat
{
    public enum EncodingFormat
    {
        Pcm = 1,
        ALaw = 6,
        ULaw = 7
    }

    public class SpeechAudioFormatInfo
    {
        public SpeechAudioFormatInfo(EncodingFormat encodingFormat, int samplesPerSecond, int bitsPerSample, int channelCount,
            int averageBytesPerSecond, int blockAlign, byte[] formatSpecificData)
        {
            EncodingFormat = encodingFormat;
            SamplesPerSecond = samplesPerSecond;
            BitsPerSample = bitsPerSample;
            ChannelCount = channelCount;
            AverageBytesPerSecond = averageBytesPerSecond;
            BlockAlign = blockAlign;
        }

        public EncodingFormat EncodingFormat { get; private set; }
        public int SamplesPerSecond { get; private set; }
        public int BitsPerSample { get; private set; }
        public int ChannelCount { get; private set; }
        public int AverageBytesPerSecond { get; private set; }
        public int BlockAlign { get; private set; }
    }
}

namespace System.Speech.Synthesis
{
    public enum VoiceGender { NotSet = 0, Male = 1, Female = 2, Neutral = 3 }

    public enum VoiceAge { NotSet = 0, Child = 10, Teen = 15, Adult = 30, Senior = 65 }

    public enum PromptEmphasis { NotSet = 0, Strong, Moderate, None, Reduced }

    public enum PromptRate { NotSet = 0, ExtraFast, Fast, Medium, Slow, ExtraSlow }

    public enum PromptVolume { NotSet = 0, Silent, ExtraSoft, Soft, Medium, Loud, ExtraLoud, Default }

    public class PromptStyle
    {
        public PromptEmphasis Emphasis { get; set; }
        public PromptRate Rate { get; set; }
        public PromptVolume Volume { get; set; }
    }

    /// <summary>
    /// The prompt's style, paragraph, voice and sentence marks and text; the text and the style
    /// (its rate and volume) are kept and spoken.
    /// </summary>
    public class PromptBuilder
    {
        internal readonly StringBuilder Text = new StringBuilder();
        internal PromptStyle Style = new PromptStyle();

        public void StartStyle(PromptStyle style) { Style = style; }
        public void EndStyle() { }
        public void StartParagraph() { }
        public void EndParagraph() { }
        public void StartVoice(VoiceGender gender, VoiceAge age, int voiceAlternate) { }
        public void EndVoice() { }
        public void StartSentence() { }
        public void EndSentence() { }

        public void AppendText(string textToSpeak) { Text.Append(textToSpeak).Append(' '); }
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
        private Stream output;
        private SpeechAudioFormatInfo format;

        // espeak-ng's words a minute (-s) for each PromptRate, and its amplitude (-a, 100 its own)
        // for each PromptVolume; NotSet and Default (-1) leave espeak-ng's own.
        private static readonly int[] wordsPerMinute = { -1, 320, 240, 175, 120, 80 };
        private static readonly int[] amplitudes = { -1, 0, 20, 40, 60, 80, 100, -1 };

        public void SetOutputToAudioStream(Stream audioDestination, SpeechAudioFormatInfo formatInfo)
        {
            if (audioDestination == null)
            {
                throw new ArgumentNullException("audioDestination");
            }
            output = audioDestination;
            format = formatInfo;
        }

        public void SetOutputToNull() { output = null; }

        /// <summary>
        /// Speaks the prompt's text with espeak-ng (16 bit mono WAV), at its style's rate and
        /// volume, and writes it into the output, resampled and coded as the output's format asks.
        /// </summary>
        public void Speak(PromptBuilder promptBuilder)
        {
            if (promptBuilder == null)
            {
                throw new ArgumentNullException("promptBuilder");
            }
            if (output == null)
            {
                return;
            }
            string arguments = "-b 1 --stdout";
            if (wordsPerMinute[(int)promptBuilder.Style.Rate] >= 0)
            {
                arguments += " -s " + wordsPerMinute[(int)promptBuilder.Style.Rate];
            }
            if (amplitudes[(int)promptBuilder.Style.Volume] >= 0)
            {
                arguments += " -a " + amplitudes[(int)promptBuilder.Style.Volume];
            }
            ProcessStartInfo startInfo = new ProcessStartInfo("espeak-ng", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            MemoryStream wav = new MemoryStream();
            using (Process espeak = Process.Start(startInfo))
            {
                byte[] text = Encoding.UTF8.GetBytes(promptBuilder.Text.ToString());
                Task writing = Task.Run(() =>
                {
                    espeak.StandardInput.BaseStream.Write(text, 0, text.Length);
                    espeak.StandardInput.Close();
                });
                espeak.StandardOutput.BaseStream.CopyTo(wav);
                writing.Wait();
                espeak.WaitForExit();
            }
            wav.Position = 0;

            // espeak-ng writes to a pipe with an open-ended data length: the samples are the rest.
            WaveFormat spoken;
            using (WaveFileReader reader = new WaveFileReader(wav))
            {
                spoken = reader.WaveFormat;
                wav = new MemoryStream(wav.ToArray(), (int)wav.Position, (int)(wav.Length - wav.Position));
            }
            ISampleProvider samples = new RawSourceWaveStream(wav, spoken).ToSampleProvider();
            if (samples.WaveFormat.SampleRate != format.SamplesPerSecond)
            {
                samples = new WdlResamplingSampleProvider(samples, format.SamplesPerSecond);
            }
            if (format.ChannelCount == 2)
            {
                samples = new MonoToStereoSampleProvider(samples);
            }
            IWaveProvider pcm = new SampleToWaveProvider16(samples);
            byte[] buffer = new byte[4096];
            int read;
            while ((read = pcm.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (format.EncodingFormat == EncodingFormat.Pcm)
                {
                    output.Write(buffer, 0, read);
                    continue;
                }
                for (int index = 0; index + 1 < read; index += 2)
                {
                    short sample = BitConverter.ToInt16(buffer, index);
                    output.WriteByte(format.EncodingFormat == EncodingFormat.ALaw ? ALawEncoder.LinearToALawSample(sample) : MuLawEncoder.LinearToMuLawSample(sample));
                }
            }
        }

        public void Dispose() { }
    }
}
