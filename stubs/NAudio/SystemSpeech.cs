// Stand-in for System.Speech (the Windows speech synthesizer), which Mono does not have and no
// served package gives off Windows: only the members the text-to-speech stream calls. It speaks as
// a machine with no voice installed: the prompt is built as given, and Speak renders no audio
// into the output stream (the stream stays as it was). The enum values are those of System.Speech.
using System;
using System.IO;
using System.Speech.AudioFormat;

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
    /// The prompt's style, paragraph, voice and sentence marks and text; with no voice to speak
    /// them nothing of them is kept.
    /// </summary>
    public class PromptBuilder
    {
        public void StartStyle(PromptStyle style) { }
        public void EndStyle() { }
        public void StartParagraph() { }
        public void EndParagraph() { }
        public void StartVoice(VoiceGender gender, VoiceAge age, int voiceAlternate) { }
        public void EndVoice() { }
        public void StartSentence() { }
        public void EndSentence() { }

        public void AppendText(string textToSpeak) { }
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
        public void SetOutputToAudioStream(Stream audioDestination, SpeechAudioFormatInfo formatInfo)
        {
            if (audioDestination == null)
            {
                throw new ArgumentNullException("audioDestination");
            }
        }

        public void SetOutputToNull() { }

        /// <summary>
        /// No voice is installed: nothing is rendered into the output.
        /// </summary>
        public void Speak(PromptBuilder promptBuilder)
        {
            if (promptBuilder == null)
            {
                throw new ArgumentNullException("promptBuilder");
            }
        }

        public void Dispose() { }
    }
}
