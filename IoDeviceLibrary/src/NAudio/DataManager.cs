/*
 * Wraps the DataManagerSingleton store named by STORE_NAME in typed properties. Each getter calls
 * GetSetting with a key string and the default to return when nothing is stored under it. Each
 * setter hands the value to SetSetting under the same key. Besides the normalizer and microphone
 * settings, the store holds the audio input and output devices with their formats and levels, and
 * the text-to-speech voice. No property checks ranges or allowed values; values are stored and
 * returned as given.
 */
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Dsp;

namespace NAudio
{
    /// <summary>
    /// Settings of the audio library: the normalizer's filters, compressor, trimming, fading and
    /// output format, and the microphone's level, compression and sample rate. The defaults are the
    /// normalizer's own. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Passed to the base constructor; every setting below is kept under this store name.
        /// </summary>
        private const string STORE_NAME = "NAudio";
        #endregion

        #region Construction
        /// <summary>
        /// Protected so that instances come from the base class rather than from new.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public bool SettingLowPassFilterEnabled
        {
            // Each key equals its property name. The getter finds a stored value only under that
            // exact string, so a mistyped or renamed key quietly yields the default.
            get { return GetSetting("SettingLowPassFilterEnabled", true); }
            set { SetSetting("SettingLowPassFilterEnabled", value); }
        }
        public int SettingLowPassFilterCutoffFrequency
        {
            get { return GetSetting("SettingLowPassFilterCutoffFrequency", 7000); }
            set { SetSetting("SettingLowPassFilterCutoffFrequency", value); }
        }
        public float SettingLowPassFilterQ
        {
            // The F suffix makes the default a float literal, matching the property type.
            get { return GetSetting("SettingLowPassFilterQ", 0.707F); }
            set { SetSetting("SettingLowPassFilterQ", value); }
        }
        public int SettingLowPassFilterCount
        {
            get { return GetSetting("SettingLowPassFilterCount", 1); }
            set { SetSetting("SettingLowPassFilterCount", value); }
        }
        public bool SettingHighPassFilterEnabled
        {
            get { return GetSetting("SettingHighPassFilterEnabled", true); }
            set { SetSetting("SettingHighPassFilterEnabled", value); }
        }
        public int SettingHighPassFilterCutoffFrequency
        {
            get { return GetSetting("SettingHighPassFilterCutoffFrequency", 260); }
            set { SetSetting("SettingHighPassFilterCutoffFrequency", value); }
        }
        public float SettingHighPassFilterQ
        {
            get { return GetSetting("SettingHighPassFilterQ", 0.85F); }
            set { SetSetting("SettingHighPassFilterQ", value); }
        }
        public int SettingHighPassFilterCount
        {
            get { return GetSetting("SettingHighPassFilterCount", 1); }
            set { SetSetting("SettingHighPassFilterCount", value); }
        }
        public bool SettingNormalizerEnabled
        {
            get { return GetSetting("SettingNormalizerEnabled", true); }
            set { SetSetting("SettingNormalizerEnabled", value); }
        }
        public float SettingNormalizerFactor
        {
            get { return GetSetting("SettingNormalizerFactor", 1.0F); }
            set { SetSetting("SettingNormalizerFactor", value); }
        }
        public bool SettingTrimEnabled
        {
            get { return GetSetting("SettingTrimEnabled", true); }
            set { SetSetting("SettingTrimEnabled", value); }
        }
        public int SettingTrimNoiseFloor
        {
            // Negative by default; the setter accepts any integer, positive or negative.
            get { return GetSetting("SettingTrimNoiseFloor", -30); }
            set { SetSetting("SettingTrimNoiseFloor", value); }
        }
        public bool SettingResamplerEnabled
        {
            get { return GetSetting("SettingResamplerEnabled", true); }
            set { SetSetting("SettingResamplerEnabled", value); }
        }
        public int SettingResamplerOutputFormat
        {
            // Enum settings are stored as their int value. The setter takes any int, so a stored
            // number need not match a member of OutputFormatTypes.
            get { return GetSetting("SettingResamplerOutputFormat", (int)OutputFormatTypes.Pcm24000Hz16bitMono); }
            set { SetSetting("SettingResamplerOutputFormat", value); }
        }
        public bool SettingCompressionEnabled
        {
            get { return GetSetting("SettingCompressionEnabled", true); }
            set { SetSetting("SettingCompressionEnabled", value); }
        }
        public double SettingCompressionMakeUpGain
        {
            get { return GetSetting("SettingCompressionMakeUpGain", 16.0); }
            set { SetSetting("SettingCompressionMakeUpGain", value); }
        }
        public double SettingCompressorRatio
        {
            get { return GetSetting("SettingCompressorRatio", 2.0); }
            set { SetSetting("SettingCompressorRatio", value); }
        }
        public double SettingCompressorThreshold
        {
            get { return GetSetting("SettingCompressorThreshold", -15.0); }
            set { SetSetting("SettingCompressorThreshold", value); }
        }
        public double SettingCompressorAttackTime
        {
            get { return GetSetting("SettingCompressorAttackTime", 5.0); }
            set { SetSetting("SettingCompressorAttackTime", value); }
        }
        public double SettingCompressorReleaseTime
        {
            get { return GetSetting("SettingCompressorReleaseTime", 10.0); }
            set { SetSetting("SettingCompressorReleaseTime", value); }
        }
        public bool SettingFadeInOutEnabled
        {
            get { return GetSetting("SettingFadeInOutEnabled", true); }
            set { SetSetting("SettingFadeInOutEnabled", value); }
        }
        public int SettingFadeIn
        {
            get { return GetSetting("SettingFadeIn", 30); }
            set { SetSetting("SettingFadeIn", value); }
        }
        public int SettingFadeOut
        {
            get { return GetSetting("SettingFadeOut", 30); }
            set { SetSetting("SettingFadeOut", value); }
        }
        public bool SettingRecordingDelayEnabled
        {
            // The recording delay has its own switch. A delay value can be stored while the switch
            // is off, and its default is 0.
            get { return GetSetting("SettingRecordingDelayEnabled", false); }
            set { SetSetting("SettingRecordingDelayEnabled", value); }
        }
        public int SettingRecordingDelay
        {
            get { return GetSetting("SettingRecordingDelay", 0); }
            set { SetSetting("SettingRecordingDelay", value); }
        }
        public double SettingMicrophoneLevel
        {
            // A double defaulting to 50.0; the setter takes any value, including negatives.
            get { return GetSetting("SettingMicrophoneLevel", 50.0); }
            set { SetSetting("SettingMicrophoneLevel", value); }
        }
        public string SettingMicrophoneCompressionType
        {
            // The compression type is free text, "PCM" by default; matching it against known types
            // is left to whoever reads the setting.
            get { return GetSetting("SettingMicrophoneCompressionType", "PCM"); }
            set { SetSetting("SettingMicrophoneCompressionType", value); }
        }
        public int SettingMicrophoneSampleRate
        {
            // Sample rates are stored as the int of a SampleRatesSupportedType member, so the same
            // enum must be used when casting back.
            get { return GetSetting("SettingMicrophoneSampleRate", (int)SampleRatesSupportedType.twentyfourK); }
            set { SetSetting("SettingMicrophoneSampleRate", value); }
        }
        public string SettingAudioInputDevice
        {
            // An empty string is returned until a device name is stored.
            get { return GetSetting("SettingAudioInputDevice", string.Empty); }
            set { SetSetting("SettingAudioInputDevice", value); }
        }
        public string SettingAudioInputCompressionType
        {
            get { return GetSetting("SettingAudioInputCompressionType", "PCM"); }
            // Audio input and output each keep their own compression type and sample rate, with
            // input also holding a level. These are separate from the microphone's settings,
            // though they share the same defaults.
            set { SetSetting("SettingAudioInputCompressionType", value); }
        }
        public int SettingAudioInputSampleRate
        {
            get { return GetSetting("SettingAudioInputSampleRate", (int)SampleRatesSupportedType.twentyfourK); }
            set { SetSetting("SettingAudioInputSampleRate", value); }
        }
        public string SettingAudioOutputDevice
        {
            get { return GetSetting("SettingAudioOutputDevice", string.Empty); }
            set { SetSetting("SettingAudioOutputDevice", value); }
        }
        public string SettingAudioOutputCompressionType
        {
            get { return GetSetting("SettingAudioOutputCompressionType", "PCM"); }
            set { SetSetting("SettingAudioOutputCompressionType", value); }
        }
        public int SettingAudioOutputSampleRate
        {
            get { return GetSetting("SettingAudioOutputSampleRate", (int)SampleRatesSupportedType.twentyfourK); }
            set { SetSetting("SettingAudioOutputSampleRate", value); }
        }
        public double SettingAudioInputLevel
        {
            get { return GetSetting("SettingAudioInputLevel", 50.0); }
            set { SetSetting("SettingAudioInputLevel", value); }
        }
        public string SettingVoiceGender
        {
            // The voice settings are stored as text, such as "Male", "Adult" and "ExtraLoud";
            // nothing restricts them to a fixed set.
            get { return GetSetting("SettingVoiceGender", "Male"); }
            set { SetSetting("SettingVoiceGender", value); }
        }
        public string SettingVoiceAge
        {
            get { return GetSetting("SettingVoiceAge", "Adult"); }
            set { SetSetting("SettingVoiceAge", value); }
        }
        public int SettingVoiceAlternate
        {
            // The only numeric voice setting besides the encoding format.
            get { return GetSetting("SettingVoiceAlternate", 2); }
            set { SetSetting("SettingVoiceAlternate", value); }
        }
        public string SettingVoiceEmphasis
        {
            get { return GetSetting("SettingVoiceEmphasis", "None"); }
            set { SetSetting("SettingVoiceEmphasis", value); }
        }
        public string SettingVoiceRate
        {
            get { return GetSetting("SettingVoiceRate", "Medium"); }
            set { SetSetting("SettingVoiceRate", value); }
        }
        public string SettingVoiceVolume
        {
            get { return GetSetting("SettingVoiceVolume", "ExtraLoud"); }
            set { SetSetting("SettingVoiceVolume", value); }
        }
        /// <summary>
        /// The text-to-speech stream's encoding as its RTP payload number; -1 when none is stored.
        /// </summary>
        public int SettingVoiceEncodingFormat
        {
            get { return GetSetting("SettingVoiceEncodingFormat", -1); }
            set { SetSetting("SettingVoiceEncodingFormat", value); }
        }
        #endregion
    }
}
