/*
 * Runs a chain of audio processing stages over one input file on a BackgroundWorker and copies the
 * final result to OutputFilePath. Start checks the paths and launches
 * backgroundWorkerNormalize_DoWork. DoWork passes a file path through decoding, filtering,
 * resampling, trimming, compression, normalizing, fading and encoding stages, as far as the
 * settings allow. Each stage writes a new temporary file and returns its path, or an empty string
 * when cancelled. DoWork deletes each replaced intermediate file unless it is the caller's own
 * input. The stages share the audioFileReader, waveFileWriter and stopwatch fields, so they must
 * run one after another, as DoWork calls them.
 */
using System;
using System.IO;
using CommonLibrary;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using NAudio.Wave;
using NAudio.Dsp;
using NAudio.MediaFoundation;
using NAudio.Telvotec.AudioIo;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// Audio Normalizer
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Normalizer
    {
        #region Constants

        // Constants
        private const string className = "Normalizer";

        /// <summary>
        /// Maximum value of a wave sample
        /// </summary>
        public const float MAX_SAMPLE_VALUE = 1.0F;

        /// <summary>
        /// Minimum value of a wave sample
        /// </summary>
        public const float MIN_SAMPLE_VALUE = -1.0F;

        /// <summary>
        /// Default output format constant; initializeProperties assigns the same
        /// Pcm24000Hz16bitMono value by name instead of reading this constant, so changing only
        /// this line does not change the startup format.
        /// </summary>
        private const OutputFormatTypes DEFAULT_OUTPUT_FORMAT = OutputFormatTypes.Pcm24000Hz16bitMono;

        /// <summary>
        /// Default normalizer factor value.  When normalizer factor is 1, the input audio file is normalized to
        /// 0 dB
        /// </summary>
        public const float DEFAULT_NORMALIZER_FACTOR = 1.0F;

        /// <summary>
        /// Compressor attack time, passed to FastAttackCompressor.AttackTime as a float;
        /// compressWithFastAttackCompressor labels this value in seconds in its log line.
        /// </summary>
        private const double DEFAULT_COMPRESSOR_ATTACK_TIME = 5;

        /// <summary>
        /// Compressor release time of 10. trim also uses this constant as the multiplier in 10 ×
        /// log10(mean square) when it turns window energy into decibels, so changing it also moves
        /// trim's level readings against NoiseFloor.
        /// </summary>
        private const double DEFAULT_COMPRESSOR_RELEASE_TIME = 10;

        /// <summary>
        /// Compressor threshold in dB; together with the default ratio of 2, a signal 4 dB above
        /// −15 dB comes out 2 dB above it.
        /// </summary>
        private const double DEFAULT_COMPRESSOR_THRESHOLD = -15.0;

        /// <summary>
        /// Default compression ratio; with the −15 dB threshold, an input peak at −9 dB (6 dB over)
        /// is reduced to −12 dB (3 dB over) before make-up gain is added.
        /// </summary>
        private const double DEFAULT_COMPRESSOR_RATIO = 2.0;

        /// <summary>
        /// Make-up gain in dB that the compressor adds back after reducing levels above the
        /// threshold.
        /// </summary>
        private const double DEFAULT_COMPRESSOR_MAKE_UP_GAIN = 16.0;

        /// <summary>
        /// Cutoff in Hz for each high-pass BiQuadFilter; content below it is attenuated in every
        /// high-pass pass DoWork runs.
        /// </summary>
        private const int DEFAULT_HIGHPASS_CUTOFF_FREQUENCY = 260;

        /// <summary>
        /// Default low pass cutoff frequency
        /// </summary>
        public const int DEFAULT_LOWPASS_CUTOFF_FREQUENCY = 7000;

        /// <summary>
        /// Q of the high-pass biquad; it sets how sharply the response bends near the 260 Hz
        /// cutoff.
        /// </summary>
        private const float DEFAULT_HIGHPASS_FILTER_Q = 0.85F;

        /// <summary>
        /// Default low pass filter Q value
        /// </summary>
        public const float DEFAULT_LOWPASS_FILTER_Q = 0.707F;

        /// <summary>
        /// Window length in milliseconds used by normalize and trim to size their read buffer: at
        /// 24000 Hz mono, (24000 / 1000) × 10 = 240 floats per read.
        /// </summary>
        private const int DEFAULT_WINDOW_SIZE = 10;

        /// <summary>
        /// Default trim noise floor
        /// </summary>
        public const int DEFAULT_NOISE_FLOOR = -30;

        /// <summary>
        /// Lead-in kept before the first loud window in trim. At 24000 Hz mono float it becomes 24
        /// × 100 = 2400 frames, times BlockAlign 4, giving 9600 bytes of reader position.
        /// </summary>
        private const int DEFAULT_START_SILENCE_MILLISECONDS = 100;

        /// <summary>
        /// Tail kept after the last loud window in trim. At 24000 Hz mono float it becomes 24 × 500
        /// = 12000 frames, times 4, giving 48000 bytes.
        /// </summary>
        private const int DEFAULT_STOP_SILENCE_MILLISECONDS = 500;

        /// <summary>
        /// Fade-in and fade-out length in milliseconds; at 24000 Hz mono fadeInOut turns 30 ms into
        /// 24000 × 1 × 30 / 1000 = 720 ramped samples.
        /// </summary>
        private const int DEFAULT_FADE = 30;

        #endregion

        #region Enumerations

        /// <summary>
        /// Stopped has the value 0 and the other states follow as 1, 2 and 3 in declaration order.
        /// </summary>
        public enum AudioNormalizerStateType
        {
            Stopped = 0,
            Initializing,
            Normalizing,
            Finalizing
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// The one worker that runs the whole pipeline. Start and Stop consult its IsBusy flag, and
        /// its CancellationPending flag is the signal every stage reads to stop early and remove
        /// its partial output.
        /// </summary>
        private BackgroundWorker backgroundWorkerNormalize;

        /// <summary>
        /// Backing field for OutputFormat. setOutputFormat compares against it and returns early
        /// when the value is unchanged, so the derived rate, depth, channel and cutoff values are
        /// recomputed only when the value really changes.
        /// </summary>
        private OutputFormatTypes outputFormat;

        /// <summary>
        /// The Audio file reader
        /// </summary>
        private AudioFileReader audioFileReader;

        /// <summary>
        /// The Wave file writer
        /// </summary>
        private WaveFileWriter waveFileWriter;

        /// <summary>
        /// The output file format
        /// </summary>
        private WaveFormat outputFileWaveFormat;

        /// <summary>
        /// Used to time operations
        /// </summary>
        private Stopwatch stopwatch;

        #endregion

        #region Events

        /// <summary>
        /// Fires when the ProgressChanged event from the internal BackgroundWorker is raised.
        /// </summary>
        public ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Fires when the RunWorkerCompleted event from the internal BackgroundWorker is raised.
        /// </summary>
        public RunWorkerCompletedEventHandler RunWorkerCompleted;

        #endregion

        #region Member Properties
        /// <summary>
        /// Gets/Sets the input audio file path
        /// </summary>
        public string InputFilePath { get; set; }

        /// <summary>
        /// Gets/Sets the output audio file path
        /// </summary>
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Output file format
        /// </summary>
        public OutputFormatTypes OutputFormat
        {
            get { return outputFormat; }
            // Setting the format recomputes OutputSampleRate, OutputBitDepth, OutputChannelCount
            // and outputFileWaveFormat, and also overwrites LowPassFilterCutoffFrequency. Any
            // cutoff set before the format changes is therefore replaced.
            set { setOutputFormat(value); }
        }

        /// <summary>
        /// Enable/disable the resampler.
        /// </summary>
        public bool ResamplerEnabled { get; set; }

        /// <summary>
        /// The output sample rate
        /// </summary>
        public SampleRatesSupportedType OutputSampleRate { get; private set; }

        /// <summary>
        /// The output audio bit depth.
        /// </summary>
        public int OutputBitDepth { get; private set; }

        /// <summary>
        /// The output channel count.
        /// </summary>
        public int OutputChannelCount { get; private set; }

        /// <summary>
        /// Gets/Sets the compressor enabled/disabled
        /// </summary>
        public bool CompressorEnabled { get; set; }

        /// <summary>
        /// Gets/Sets the compressor's attack time in seconds
        /// </summary>
        public double AttackTime { get; set; }

        /// <summary>
        /// Gets/Sets the compressor's release time in seconds
        /// </summary>
        public double ReleaseTime { get; set; }

        /// <summary>
        /// Gets/Sets the compressor's threshold in dB
        /// </summary>
        public double Threshold { get; set; }

        /// <summary>
        /// Gets/Sets the compressor's ratio.  If ratio is 2 and threshold is -20 dB, then a 2 dB increase over
        /// the threshhold will be compressed to a one dB increase over the threshhold.
        /// </summary>
        public double Ratio { get; set; }

        /// <summary>
        /// Gets/Sets the amount of gain in dB to "make up" for the loss caused by the compression threshold & ratio.
        /// For example, when the threshold is -20 dB and the ratio is 2, the most amount of make up gain is
        /// 10 dB.  If make up gain is set to zero, there would be a -10 dB drop in the output audio.
        /// </summary>
        public double MakeUpGain { get; set; }

        /// <summary>
        /// Gets/Sets the mix of the compressed and decompressed audio signals
        /// </summary>
        public double Mix { get; set; }

        /// <summary>
        /// Gets/Sets the low pass filter enabled/disable
        /// </summary>
        public bool LowPassFilterEnabled { get; set; }

        /// <summary>
        /// Gets/Sets the low pass filter Q
        /// </summary>
        public float LowPassFilterQ { get; set; }

        /// <summary>
        /// Gets/Sets the low pass filter cutoff frequency in Hertz
        /// </summary>
        public int LowPassFilterCutoffFrequency { get; set; }

        /// <summary>
        /// Gets/Sets the low pass filter count
        /// </summary>
        public int LowPassFilterCount { get; set; }

        /// <summary>
        /// Gets/Sets the high pass filter enabled/disable
        /// </summary>
        public bool HighPassFilterEnabled { get; set; }

        /// <summary>
        /// Gets/Sets the high pass filter Q
        /// </summary>
        public float HighPassFilterQ { get; set; }

        /// <summary>
        /// Gets/Sets the high pass filter cutoff frequency in Hertz
        /// </summary>
        public int HighPassFilterCutoffFrequency { get; set; }

        /// <summary>
        /// Gets/Sets the high pass filter count
        /// </summary>
        public int HighPassFilterCount { get; set; }

        /// <summary>
        /// Gets/Sets the trim enabled/disabled
        /// </summary>
        public bool TrimEnabled { get; set; }

        /// <summary>
        /// Trim Window Size in milliseconds.  The signal is in the window for this amount of time.
        /// Signal level is calculated once per window
        /// </summary>
        public int WindowSize { get; set; }

        /// <summary>
        /// Trim noise floor in dBt.
        /// </summary>
        public int NoiseFloor { get; set; }

        /// <summary>
        /// The number of milliseconds of silence that will be left at the beginning of the audio.
        /// </summary>
        public int StartSilenceMilliseconds { get; set; }

        /// <summary>
        /// The number of milliseconds of silence that will be left at the end of the audio.
        /// </summary>
        public int StopSilenceMilliseconds { get; set; }

        /// <summary>
        /// Gets/Sets the normalizer enabled/disabled
        /// </summary>
        public bool NormalizerEnabled { get; set; }

        /// <summary>
        /// Normalizer correction factor.  When normailzer factor is 1, the input audio file is normalized to 0 dB.
        /// </summary>
        public float NormalizerFactor { get; set; }

        /// <summary>
        /// Gets/Sets the fade in/out enabled/disabled
        /// </summary>
        public bool FadeInOutEnabled { get; set; }

        /// <summary>
        /// Gets/Sets the fade in time in milliseconds
        /// </summary>
        public int FadeIn { get; set; }

        /// <summary>
        /// Gets/Sets the fade out time in milliseconds
        /// </summary>
        public int FadeOut { get; set; }

        #endregion

        #region Interface

        /// <summary>
        /// Constructor.
        /// </summary>
        public Normalizer()
        {
            string methodName = "::Normalizer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // All defaults, the stopwatch and the worker with its event handlers are created here.
            // Start and Stop would hit a null worker without this call.
            initializeProperties();
        }

        /// <summary>
        /// Starts normalizing
        /// </summary>
        public void Start()
        {
            string methodName = "::Start";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // A second Start while a run is active is ignored rather than queued, so the settings
            // of the running pass stay in force.
            if (backgroundWorkerNormalize.IsBusy)
            {
                return;
            }

            // The check runs on the caller's thread before the worker starts, so a missing input
            // file surfaces as an exception from Start, not through RunWorkerCompleted. A null
            // path fails this check too, because File.Exists returns false for null.
            if (!File.Exists(InputFilePath))
            {
                throw new FileNotFoundException(InputFilePath);
            }

            // DoWork ends with File.Copy without overwrite, which throws IOException if the target
            // still exists, so an old output is removed first. If deleteFile's prompt is
            // cancelled, the failure is only logged here, and the later copy fails inside DoWork.
            if (File.Exists(OutputFilePath))
            {
                try
                {
                    deleteFile(OutputFilePath);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                }
            }

            // DoWork runs on a thread-pool thread. Its message boxes and file work happen there,
            // and only the completion handler comes back through BackgroundWorker's context.
            backgroundWorkerNormalize.RunWorkerAsync();
        }

        /// <summary>
        /// Stops normalizing
        /// </summary>
        public void Stop()
        {
            string methodName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Stop on an idle normalizer does nothing.
            if (!backgroundWorkerNormalize.IsBusy)
            {
                return;
            }

            // CancelAsync only raises CancellationPending. Each stage polls it between reads,
            // deletes its own partial file and returns an empty path, and DoWork skips all later
            // stages and the final copy.
            backgroundWorkerNormalize.CancelAsync();
        }

        /// <summary>
        /// Load normalizer settings
        /// </summary>
        public void LoadSettings()
        {
            string methodName = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            try
            {
                // Settings come from the DataManager singleton. WindowSize,
                // StartSilenceMilliseconds, StopSilenceMilliseconds and Mix are not loaded and
                // keep their current values. An exception partway leaves the properties before it
                // updated and the rest unchanged, and is only logged.
                this.LowPassFilterEnabled = DataManager.Instance.SettingLowPassFilterEnabled;
                this.LowPassFilterCutoffFrequency = DataManager.Instance.SettingLowPassFilterCutoffFrequency;
                this.LowPassFilterQ = DataManager.Instance.SettingLowPassFilterQ;
                this.LowPassFilterCount = DataManager.Instance.SettingLowPassFilterCount;
                this.HighPassFilterEnabled = DataManager.Instance.SettingHighPassFilterEnabled;
                this.HighPassFilterCutoffFrequency = DataManager.Instance.SettingHighPassFilterCutoffFrequency;
                this.HighPassFilterQ = DataManager.Instance.SettingHighPassFilterQ;
                this.HighPassFilterCount = DataManager.Instance.SettingHighPassFilterCount;
                this.NormalizerEnabled = DataManager.Instance.SettingNormalizerEnabled;
                this.NormalizerFactor = DataManager.Instance.SettingNormalizerFactor;
                this.TrimEnabled = DataManager.Instance.SettingTrimEnabled;
                this.NoiseFloor = DataManager.Instance.SettingTrimNoiseFloor;
                this.ResamplerEnabled = DataManager.Instance.SettingResamplerEnabled;
                // This assignment goes through setOutputFormat. When the stored format differs
                // from the current one, it replaces the LowPassFilterCutoffFrequency loaded a few
                // lines earlier with min(7000, half the output rate).
                this.OutputFormat = (OutputFormatTypes)DataManager.Instance.SettingResamplerOutputFormat;
                this.MakeUpGain = DataManager.Instance.SettingCompressionMakeUpGain;
                this.CompressorEnabled = DataManager.Instance.SettingCompressionEnabled;
                this.Ratio = DataManager.Instance.SettingCompressorRatio;
                this.Threshold = DataManager.Instance.SettingCompressorThreshold;
                this.AttackTime = DataManager.Instance.SettingCompressorAttackTime;
                this.ReleaseTime = DataManager.Instance.SettingCompressorReleaseTime;
                this.FadeInOutEnabled = DataManager.Instance.SettingFadeInOutEnabled;
                this.FadeIn = DataManager.Instance.SettingFadeIn;
                this.FadeOut = DataManager.Instance.SettingFadeOut;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + ": Error saving settings: " + ex.ToString());
            }

        }

        /// <summary>
        /// Save normalizer settings
        /// </summary>
        public void SaveSettings()
        {
            string methodName = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            try
            {
                // The same property set that LoadSettings reads is written back; an exception on
                // any line skips DataManager.Instance.Save and is only logged.
                DataManager.Instance.SettingLowPassFilterEnabled = this.LowPassFilterEnabled;
                DataManager.Instance.SettingLowPassFilterCutoffFrequency = this.LowPassFilterCutoffFrequency;
                DataManager.Instance.SettingLowPassFilterQ = this.LowPassFilterQ;
                DataManager.Instance.SettingLowPassFilterCount = this.LowPassFilterCount;
                DataManager.Instance.SettingHighPassFilterEnabled = this.HighPassFilterEnabled;
                DataManager.Instance.SettingHighPassFilterCutoffFrequency = this.HighPassFilterCutoffFrequency;
                DataManager.Instance.SettingHighPassFilterQ = this.HighPassFilterQ;
                DataManager.Instance.SettingHighPassFilterCount = this.HighPassFilterCount;
                DataManager.Instance.SettingNormalizerEnabled = this.NormalizerEnabled;
                DataManager.Instance.SettingNormalizerFactor = this.NormalizerFactor;
                DataManager.Instance.SettingTrimEnabled = this.TrimEnabled;
                DataManager.Instance.SettingTrimNoiseFloor = this.NoiseFloor;
                DataManager.Instance.SettingResamplerEnabled = this.ResamplerEnabled;
                DataManager.Instance.SettingResamplerOutputFormat = (int)this.OutputFormat;
                DataManager.Instance.SettingCompressionMakeUpGain = this.MakeUpGain;
                DataManager.Instance.SettingCompressionEnabled = this.CompressorEnabled;
                DataManager.Instance.SettingCompressorRatio = this.Ratio;
                DataManager.Instance.SettingCompressorThreshold = this.Threshold;
                DataManager.Instance.SettingCompressorAttackTime = this.AttackTime;
                DataManager.Instance.SettingCompressorReleaseTime = this.ReleaseTime;
                DataManager.Instance.SettingFadeInOutEnabled = this.FadeInOutEnabled;
                DataManager.Instance.SettingFadeIn = this.FadeIn;
                DataManager.Instance.SettingFadeOut = this.FadeOut;
                // Persisting happens once, after all values are assigned, so a failure before this
                // line leaves nothing saved to storage.
                DataManager.Instance.Save();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + ": Error saving settings: " + ex.ToString());
            }

        }

        /// <summary>
        /// Translates the enumertion value to the SampleRatesSupportedType enumeration value.
        /// </summary>
        /// <param name="format"></param>
        /// <returns>SampleRatesSupportedType</returns>
        public static SampleRatesSupportedType GetSampleRate(OutputFormatTypes format)
        {
            string methodName = "::GetSampleRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Maps an output format to the sample-rate enum without touching instance state. Mp3
            // maps to the 24 kHz rate. Any value without a case, SameAsInput included, throws
            // NotSupportedException.
            switch (format)
            {
                case OutputFormatTypes.Pcm8000Hz16bitMono:
                    return SampleRatesSupportedType.eightK;

                case OutputFormatTypes.Pcm24000Hz16bitMono:
                    return SampleRatesSupportedType.twentyfourK;

                case OutputFormatTypes.Pcm44100Hz16bitStereo:
                    return SampleRatesSupportedType.fortyfourK;

                case OutputFormatTypes.Pcm48000Hz16bitStereo:
                    return SampleRatesSupportedType.fortyeightK;

                case OutputFormatTypes.Mp3:
                    return SampleRatesSupportedType.twentyfourK;

                default:
                    throw new NotSupportedException();

            }
        }

        #endregion

        #region Implementation

        private void setOutputFormat(OutputFormatTypes value)
        {
            string methodName = "::setOutputFormat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Repeated assignment of the same format is a no-op, which also means the cutoff is
            // not reset in that case.
            if (outputFormat == value)
            {
                return;
            }

            // Each case fixes bit depth at 16 and picks mono or stereo. The cutoff assignments
            // inside the switch are overwritten by the Nyquist step after it.
            switch (value)
            {
                case OutputFormatTypes.Pcm8000Hz16bitMono:
                    OutputSampleRate = SampleRatesSupportedType.eightK;
                    OutputBitDepth = 16;
                    OutputChannelCount = 1;
                    break;

                case OutputFormatTypes.Pcm24000Hz16bitMono:
                    OutputSampleRate = SampleRatesSupportedType.twentyfourK;
                    OutputBitDepth = 16;
                    OutputChannelCount = 1;
                    LowPassFilterCutoffFrequency = DEFAULT_LOWPASS_CUTOFF_FREQUENCY;
                    break;

                case OutputFormatTypes.Pcm44100Hz16bitStereo:
                    OutputSampleRate = SampleRatesSupportedType.fortyfourK;
                    OutputBitDepth = 16;
                    OutputChannelCount = 2;
                    LowPassFilterCutoffFrequency = DEFAULT_LOWPASS_CUTOFF_FREQUENCY;
                    break;

                case OutputFormatTypes.Pcm48000Hz16bitStereo:
                    OutputSampleRate = SampleRatesSupportedType.fortyeightK;
                    OutputBitDepth = 16;
                    OutputChannelCount = 2;
                    LowPassFilterCutoffFrequency = DEFAULT_LOWPASS_CUTOFF_FREQUENCY;
                    break;

                // Every other value, including Mp3 and SameAsInput, configures 24 kHz 16-bit mono.
                // The value itself is still stored below, so OutputFormat can read back as Mp3
                // while the WAV stages produce 24 kHz mono.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName +
                          ": Output format not supported. Defaulting to Pcm24000Hz16bitMono");
                    OutputSampleRate = SampleRatesSupportedType.twentyfourK;
                    OutputBitDepth = 16;
                    OutputChannelCount = 1;
                    LowPassFilterCutoffFrequency = DEFAULT_LOWPASS_CUTOFF_FREQUENCY;
                    break;

            }

            // The backing field is updated only after the derived properties, so a failed
            // WaveFormat construction on the next line leaves the new format already stored.
            outputFormat = value;
            // The 16-bit PCM target that resampleAcm and resampleDmo convert to. The enum's
            // numeric value is used directly as the rate in Hz.
            outputFileWaveFormat = new WaveFormat((int)OutputSampleRate, OutputBitDepth, OutputChannelCount);

            // the Nyquist Limit is 1/2 the sampling frequency.  By Nyquist's theorem, it is impossible to
            // recover any frequency components above the Nyquist Limit.  Consequently, there is no point
            // in attempting to preserve these high frequency. 
            int nyquistLimit = ((int)OutputSampleRate / 2);
            // With a rate of 8000 the limit is 4000, below 7000, so the cutoff becomes 4000. With
            // 24000 the limit is 12000, so the cutoff stays 7000, and 44100 or 48000 also give
            // 7000.
            if (nyquistLimit > DEFAULT_LOWPASS_CUTOFF_FREQUENCY)
            {
                LowPassFilterCutoffFrequency = DEFAULT_LOWPASS_CUTOFF_FREQUENCY;
            }
            else
            {
                LowPassFilterCutoffFrequency = nyquistLimit;
            }
        }

        /// <summary>
        /// Initializes audioFileReader
        /// </summary>
        /// <param name="filePath"></param>
        private void initializeAudioFileReader(String filePath)
        {
            string methodName = "::initializeAudioFileReader";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Only one reader is kept in the shared field, so any reader left from an earlier
            // stage is closed before the new one replaces it.
            closeAudioFileReader();
            try
            {
                // AudioFileReader exposes the file as 32-bit float samples, so Position and Length
                // in the stages count float bytes, four per sample, not bytes of the file's own
                // encoding.
                audioFileReader = new AudioFileReader(filePath);
            }
            catch (Exception ex)
            {
                // On failure the error is only logged and audioFileReader stays null. The calling
                // stage then fails at its first use of the reader, and DoWork's general handler
                // shows the message.
                string errMessage = "Please select another file." + System.Environment.NewLine + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + errMessage);
            }
        }

        /// <summary>
        /// Closes audioFileReader
        /// </summary>
        private void closeAudioFileReader()
        {
            string methodName = "::closeAudioFileReader";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Safe to call when nothing is open; errors while closing are logged at verbose level,
            // and the field is cleared either way so a later initialize starts fresh.
            if (null != audioFileReader)
            {
                try
                {
                    audioFileReader.Close();
                    string msg = "audioFileReader closed.";
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": " + msg);
                }
                catch (Exception ex)
                {
                    string msg = ": Error closing audioFileReader" + System.Environment.NewLine + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName + msg);
                }
                audioFileReader = null;
            }
        }

        /// <summary>
        /// Initializes waveFileWriter
        /// </summary>
        /// <param name="filePath"></param>
        private void initializeWaveFileWriter(String filePath, WaveFormat waveFormat)
        {
            string methodName = "::initializeWaveFileWriter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Any writer still open from an earlier stage is closed first, which completes that
            // file before the new one is created.
            closeWaveFileWriter();
            try
            {
                this.waveFileWriter = new WaveFileWriter(filePath, waveFormat);
                string msg = filePath + System.Environment.NewLine + getWaveFormatString(waveFormat);
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName + ": " + msg);
            }
            catch (Exception ex)
            {
                string errMessage = "Error creating output file." + System.Environment.NewLine + ex.ToString();
                string captionText = "Audio Output Error";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons button = MessageBoxButtons.OK;
                // The box is modal and shown from the worker thread, so the pipeline waits for the
                // user. Afterwards the writer stays null and the stage's first WriteSample throws,
                // ending the run in DoWork's handlers.
                DialogResult result = MessageBox.Show(errMessage, captionText, button, icon);

                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + errMessage);
            }
        }

        /// <summary>
        /// Closes waveFileWriter
        /// </summary>
        private void closeWaveFileWriter()
        {
            string methodName = "::closeWaveFileWriter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Closing a WaveFileWriter writes the final chunk sizes into the header. A file left
            // unclosed cannot be read back correctly by the next stage's reader.
            if (null != waveFileWriter)
            {
                try
                {
                    waveFileWriter.Close();
                    string msg = "waveFileWriter closed.";
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": " + msg);
                }
                catch (Exception ex)
                {
                    string msg = ": Error closing waveFileWriter" + System.Environment.NewLine + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + msg);
                }
                this.waveFileWriter = null;
            }
        }

        /// <summary>
        /// Returns a string of the wave format
        /// </summary>
        /// <param name="waveFormat"></param>
        /// <returns></returns>
        private string getWaveFormatString(WaveFormat waveFormat)
        {
            string methodName = "::getWaveFormatString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Builds a one-line description for the logs; 24 kHz 16-bit mono PCM gives
            // AverageBytesPerSecond = 48000, BitsPerSample = 16, BlockAlign = 2, Channels = 1,
            // Encoding = Pcm, ExtraSize = 0, SampleRate = 24000.
            string sample = "AverageBytesPerSecond = ";
            sample += waveFormat.AverageBytesPerSecond.ToString();
            sample += ", BitsPerSample = ";
            sample += waveFormat.BitsPerSample.ToString();
            sample += ", BlockAlign = ";
            sample += waveFormat.BlockAlign.ToString();
            sample += ", Channels = ";
            sample += waveFormat.Channels.ToString();
            sample += ", Encoding = ";
            sample += waveFormat.Encoding.ToString();
            sample += ", ExtraSize = ";
            sample += waveFormat.ExtraSize.ToString();
            sample += ", SampleRate = ";
            sample += waveFormat.SampleRate.ToString();

            return sample;
        }

        /// <summary>
        /// Re-sample the wave file asynchronously using wave format converter
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string resampleAcm(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::resampleAcm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // The stopwatch is shared by all stages and restarted at the start of each, so each
            // logged elapsed time covers only that stage.
            this.stopwatch.Restart();

            // DoWork always passes an empty path, so each call gets a unique GUID-named file in
            // the temp folder, and successive stages never write over each other's input.
            string resampledFile = outputFile;
            if (null == resampledFile || resampledFile == String.Empty)
            {
                resampledFile = System.IO.Path.GetTempPath() + className + "_resampled_" + Guid.NewGuid().ToString() + ".wav";
            }

            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                string msg = ": Re-sample start: Input file format = " + this.getWaveFormatString(rdr.WaveFormat) + ", Output file format = " + this.getWaveFormatString(this.outputFileWaveFormat);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);

                // When encoding, rate, depth and channels already match the target, the file is
                // copied byte for byte with no conversion. Extra format bytes are not compared.
                if (outputFileWaveFormat.Encoding == rdr.WaveFormat.Encoding &&
                    outputFileWaveFormat.SampleRate == rdr.WaveFormat.SampleRate &&
                    outputFileWaveFormat.BitsPerSample == rdr.WaveFormat.BitsPerSample &&
                    outputFileWaveFormat.Channels == rdr.WaveFormat.Channels)
                {
                    File.Copy(inputFile, resampledFile);
                }
                else
                {
                    try
                    {
                        // WaveFormatConversionStream converts through the ACM codecs. If no codec
                        // can do the conversion, the MmException handler below copies the input
                        // unchanged, so the result keeps the input format.
                        using (WaveFormatConversionStream cvrtr = new WaveFormatConversionStream(outputFileWaveFormat, rdr))
                        {
                            using (WaveFileWriter wtr = new WaveFileWriter(resampledFile, outputFileWaveFormat))
                            {
                                // Data moves in 1024-byte blocks. The writer is disposed at the
                                // end of the using block, which finalizes the WAV header.
                                byte[] buffer = new byte[1024];
                                while (true)
                                {
                                    int bytesRead = cvrtr.Read(buffer, 0, buffer.Length);
                                    // The block is written before the end check; a zero-length
                                    // write at end of stream adds nothing.
                                    wtr.Write(buffer, 0, bytesRead);
                                    if (0 == bytesRead)
                                    {
                                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);
                                    }

                                    // Ending on zero bytes marks end of stream. Ending on
                                    // cancellation leaves a partial file, which the block after
                                    // the reader's using deletes.
                                    if (bytesRead <= 0 || worker.CancellationPending)
                                    {
                                        break;
                                    }
                                }

                                this.stopwatch.Stop();

                                msg = ": Re-sample stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() +
                                    ", Output file format = " + this.getWaveFormatString(wtr.WaveFormat);
                                Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);
                            }
                        }
                    }
                    catch (MmException ex)
                    {
                        msg = ": Re-sample aborted - " +  ex.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + msg);

                        // copy sampled audio to next buffer in series
                        File.Copy(inputFile, resampledFile);
                    }
                }
            }

            // if the resampling was cancelled, delete the resampled file
            if (worker.CancellationPending)
            {
                // On cancellation the partial output is removed and an empty path returned.
                // DoWork's File.Exists checks then find nothing to copy to OutputFilePath.
                if (File.Exists(resampledFile))
                {
                    try
                    {
                        deleteFile(resampledFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    // The empty path is the cancelled result. Later stages are skipped by their
                    // CancellationPending checks, so nothing reads from it.
                    resampledFile = String.Empty;
                }
            }
            return resampledFile;
        }

        /// <summary>
        /// Re-sample the wave file asynchronously using DMO
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        /// <returns>resampled audio file path</returns>
        private string resampleDmo(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::resampleDmo";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            string resampledFile = outputFile;
            if (null == resampledFile || resampledFile == String.Empty)
            {
                resampledFile = System.IO.Path.GetTempPath() + className + "_resampled_" + Guid.NewGuid().ToString() + ".wav";
            }

            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                string msg = ": Re-sample start: Input file format = " + this.getWaveFormatString(rdr.WaveFormat) + ", Output file format = " + this.getWaveFormatString(this.outputFileWaveFormat);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": output format = " + this.OutputFormat.ToString());

                // Matching formats are copied and returned at once, before the stopwatch is
                // stopped and before the stop log line; the timing entry for this stage is then
                // missing.
                if (outputFileWaveFormat.Encoding == rdr.WaveFormat.Encoding &&
                    outputFileWaveFormat.SampleRate == rdr.WaveFormat.SampleRate &&
                    outputFileWaveFormat.BitsPerSample == rdr.WaveFormat.BitsPerSample &&
                    outputFileWaveFormat.Channels == rdr.WaveFormat.Channels)
                {
                    File.Copy(inputFile, resampledFile);
                    return resampledFile;
                }

                // ResamplerDmoStream uses the DirectX Media Object resampler. DoWork picks this
                // path when the OS major version is 6 or above. There is no MmException fallback
                // here, so conversion errors propagate to DoWork.
                using (ResamplerDmoStream cvrtr = new ResamplerDmoStream(rdr, outputFileWaveFormat))
                {
                    using (WaveFileWriter wtr = new WaveFileWriter(resampledFile, outputFileWaveFormat))
                    {
                        byte[] buffer = new byte[1024];
                        while (true)
                        {
                            int bytesRead = cvrtr.Read(buffer, 0, buffer.Length);
                            wtr.Write(buffer, 0, bytesRead);

                            // Stops on end of stream or cancellation; the cancelled file is
                            // deleted after the reader closes.
                            if (bytesRead <= 0 || worker.CancellationPending)
                            {
                                break;
                            }
                        }

                        this.stopwatch.Stop();

                        msg = ": Re-sample stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() +
                            ", Output file format = " + this.getWaveFormatString(wtr.WaveFormat);
                        Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);
                    }
                }
            }

            // if the resampling was cancelled, delete the resampled file
            if (worker.CancellationPending)
            {
                if (File.Exists(resampledFile))
                {
                    try
                    {
                        deleteFile(resampledFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    resampledFile = String.Empty;
                }
            }
            return resampledFile;
        }

        /// <summary>
        /// Compress the wave file asynchronously using the simple compressor stream
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string compressWithSimpleCompressorStream(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::compressWithSimpleCompressorStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            string compressedFile = outputFile;
            if (null == compressedFile || compressedFile == String.Empty)
            {
                compressedFile = System.IO.Path.GetTempPath() + className + "_compressed_" + Guid.NewGuid().ToString() + ".wav";
            }

            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                WaveFormat wfmt = rdr.WaveFormat;
                string msg = ": SimpleCompressorStream start: Input file format = " + this.getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": output format = " + this.OutputFormat.ToString());

                // SimpleCompressorStream wraps the reader, so each Read yields compressed bytes in
                // the input's own format. The output writer below therefore reuses wfmt unchanged.
                using (SimpleCompressorStream cmp = new SimpleCompressorStream(rdr))
                {
                    // The parameters are assigned before the first Read, so every block is
                    // processed with the current property values.
                    cmp.MakeUpGain = this.MakeUpGain;
                    cmp.Threshold = this.Threshold;
                    cmp.Ratio = this.Ratio;
                    cmp.Attack = this.AttackTime;
                    cmp.Release = this.ReleaseTime;
                    cmp.Enabled = true;

                    using (WaveFileWriter wtr = new WaveFileWriter(compressedFile, wfmt))
                    {
                        byte[] buffer = new byte[1024];
                        while (true)
                        {
                            int bytesRead = cmp.Read(buffer, 0, buffer.Length);
                            wtr.Write(buffer, 0, bytesRead);
                            // The loop ends when the compressor stream's position reaches its
                            // length, or on cancellation, rather than on a zero-byte read.
                            if (cmp.Position >= cmp.Length || worker.CancellationPending)
                            {
                                break;
                            }
                        }

                        this.stopwatch.Stop();

                        msg = ": SimpleCompressorStream stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() +
                            ", Output file format = " + this.getWaveFormatString(wtr.WaveFormat);
                        Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);
                    }
                }
            }

            // if the operation was cancelled, delete the compressed file
            if (worker.CancellationPending)
            {
                if (File.Exists(compressedFile))
                {
                    try
                    {
                        deleteFile(compressedFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    compressedFile = String.Empty;
                }
            }
            return compressedFile;
        }

        /// <summary>
        /// Compress the wave file using the fast attack compressor
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string compressWithFastAttackCompressor(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::compressWithFastAttackCompressor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            WaveFormat wfmt;
            string msg;
            // This short-lived WaveFileReader only captures the on-disk format and logs the
            // settings. It is closed before the AudioFileReader opens the same file for the actual
            // processing.
            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                wfmt = rdr.WaveFormat;
                msg = ": FastAttackCompressor start: Input file format = " + this.getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": AttackTime = " + this.AttackTime.ToString() + " sec, ReleaseTime = " + this.ReleaseTime.ToString() + " sec, Threshold = " + this.Threshold.ToString() + " dB, Ratio = " + this.Ratio.ToString() +
                                                                                        ":1, MakeUpGain = " + this.MakeUpGain.ToString() + " dB, Mix = " + this.Mix.ToString());
            }

            string compressedFile = outputFile;
            if (null == compressedFile || compressedFile == String.Empty)
            {
                compressedFile = System.IO.Path.GetTempPath() + className + "_compressed_" + Guid.NewGuid().ToString() + ".wav";
            }

            // AudioFileReader delivers float samples while the writer uses the on-disk format
            // wfmt. WriteSample converts each float back into that format, for example 16-bit PCM.
            using (AudioFileReader rdr = new AudioFileReader(inputFile))
            {
                // The compressor is built with the sample rate, which it needs to turn attack and
                // release times into per-sample coefficients.
                FastAttackCompressor cmp = new FastAttackCompressor((float)rdr.WaveFormat.SampleRate);
                cmp.MakeUpGain = (float)this.MakeUpGain;
                cmp.Threshold = (float)this.Threshold;
                cmp.Ratio = (float)this.Ratio;
                cmp.AttackTime = (float)this.AttackTime;
                cmp.ReleaseTime = (float)this.ReleaseTime;
                // Neither initializeProperties nor LoadSettings assigns Mix, so it stays 0.0
                // unless a caller sets the property.
                cmp.Mix = (float)this.Mix;

                using (WaveFileWriter wtr = new WaveFileWriter(compressedFile, wfmt))
                {
                    // The array holds exactly one frame, one float per channel, so each Read and
                    // each compressor call handles a single frame.
                    float[] smp = new float[rdr.WaveFormat.Channels];
                    while (true)
                    {
                        int ch = rdr.Read(smp, 0, smp.Length);
                        // Mono frames pass their one sample. Otherwise the first two samples of
                        // the frame go to the stereo overload, which updates them in place by
                        // reference before both are written.
                        if (wfmt.Channels == 1)
                        {
                            cmp.ProcessSamples(ref smp[0]);

                            wtr.WriteSample(smp[0]);
                        }
                        else
                        {
                            cmp.ProcessSamples(ref smp[0], ref smp[1]);

                            wtr.WriteSamples(smp, 0, 2);
                        }
                        // Ends when the reader's position reaches its length, meaning every frame
                        // has been processed, or when cancellation is requested.
                        if (rdr.Position >= rdr.Length || worker.CancellationPending)
                        {
                            break;
                        }
                    }

                    this.stopwatch.Stop();

                    msg = ": FastAttackCompressor stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() + 
                        ", Output file format = " + this.getWaveFormatString(wtr.WaveFormat);
                    Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);
                }
            }

            // if the operation was cancelled, delete the compressed file
            if (worker.CancellationPending)
            {
                if (File.Exists(compressedFile))
                {
                    try
                    {
                        deleteFile(compressedFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    compressedFile = String.Empty;
                }
            }
            return compressedFile;
        }

        /// <summary>
        /// High pass filter the wave file asynchronously.
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string highPassFilter(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::highPassFilter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            WaveFormat wfmt;
            string msg;
            // Reading the header first gives the on-disk format for both the log and the writer.
            // The float AudioFileReader opened below reports a different, IEEE float, format.
            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                wfmt = rdr.WaveFormat;
                msg = ": highPassFilter start: Input file format = " + this.getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": fc = " + this.HighPassFilterCutoffFrequency.ToString() + " Hz, Q = " +
                                                                   this.HighPassFilterQ.ToString() + ", count = " + HighPassFilterCount.ToString());
            }

            string highPassFilteredFile = outputFile;
            if (null == highPassFilteredFile || highPassFilteredFile == String.Empty)
            {
                highPassFilteredFile = System.IO.Path.GetTempPath() + className + "_highpassfiltered_" + Guid.NewGuid().ToString() + ".wav";
            }

            // open the audio file reader
            initializeAudioFileReader(inputFile);

            // initialize the high pass filters (one for each audio channel)
            BiQuadFilter filterValueLow = BiQuadFilter.HighPassFilter(audioFileReader.WaveFormat.SampleRate, this.HighPassFilterCutoffFrequency, this.HighPassFilterQ);
            // Each channel needs its own BiQuadFilter, because a biquad keeps per-stream history.
            // Feeding interleaved left and right samples through one instance would mix their
            // states. For mono input this second filter is created but never used.
            BiQuadFilter filterValueHigh = BiQuadFilter.HighPassFilter(audioFileReader.WaveFormat.SampleRate, this.HighPassFilterCutoffFrequency, this.HighPassFilterQ);

            // open the output audio wave file.
            this.initializeWaveFileWriter(highPassFilteredFile, wfmt);

            // 16384 floats per read, an even count, so a stereo frame is never split across two
            // reads.
            int bufferSize = 2048 * 8;
            var buffer = new float[bufferSize];
            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (this.audioFileReader.Position >= this.audioFileReader.Length)
                {
                    break;
                }

                // Read returns the number of floats placed in the buffer, and the inner loop walks
                // exactly that many.
                int bytesRead = audioFileReader.Read(buffer, 0, buffer.Length);

                // process each sample in the buffer
                int n = 0;
                // De-interleaves in place. For stereo, n = 0 filters buffer[0] as left, then n
                // becomes 2, steps back to 1 for the right sample buffer[1], and ends at 2, the
                // next frame's left sample.
                while (n < bytesRead)
                {

                    // filter first channel samples
                    var sampleValueLow = buffer[n];
                    sampleValueLow = filterValueLow.Transform(sampleValueLow);
                    waveFileWriter.WriteSample(sampleValueLow);

                    // For mono this advances one sample. For stereo it overshoots by one, which
                    // the step back below corrects.
                    n += audioFileReader.WaveFormat.Channels;

                    if (wfmt.Channels == 2)
                    {
                        n -= audioFileReader.WaveFormat.Channels - 1;
                        // If a buffer ends on a lone left sample, this stops before reading past
                        // the valid data.
                        if (n >= bytesRead)
                        {
                            break;
                        }

                        // filter second channel samples
                        var sampleValueHigh = buffer[n];
                        sampleValueHigh = filterValueHigh.Transform(sampleValueHigh);
                        waveFileWriter.WriteSample(sampleValueHigh);
                        n++;
                    }
                }
            }

            this.stopwatch.Stop();

            msg = ": highPassFilter stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() +
                ", Output file format = " + this.getWaveFormatString(waveFileWriter.WaveFormat);
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            // Reader and writer are closed directly here, not through the close helpers. The
            // writer must be closed so its header is final before DoWork hands the file to the
            // next stage.
            this.audioFileReader.Close();
            this.audioFileReader = null;

            this.waveFileWriter.Close();
            this.waveFileWriter = null;

            // if the operation was cancelled, delete the high pass filtered file
            if (worker.CancellationPending)
            {
                if (File.Exists(highPassFilteredFile))
                {
                    try
                    {
                        deleteFile(highPassFilteredFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    highPassFilteredFile = String.Empty;
                }
            }
            return highPassFilteredFile;
        }

        /// <summary>
        /// Low pass (high cut) filter the wave file asynchronously.
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string lowPassFilter(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::lowPassFilter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            WaveFormat wfmt;
            string msg;
            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                wfmt = rdr.WaveFormat;
                msg = ": lowPassFilter start: Input file format = " + getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": fc = " + this.LowPassFilterCutoffFrequency.ToString() + " Hz, Q = " +
                                                                                        this.LowPassFilterQ.ToString() + ", count = " + this.LowPassFilterCount.ToString());
            }

            string lowPassFilteredFile = outputFile;
            if (null == lowPassFilteredFile || lowPassFilteredFile == String.Empty)
            {
                lowPassFilteredFile = System.IO.Path.GetTempPath() + className + "_lowpassfiltered_" + Guid.NewGuid().ToString() + ".wav";
            }

            // open the audio file reader
            initializeAudioFileReader(inputFile);

            // initialize the low pass filters (one for each audio channel)
            BiQuadFilter filterValueLow = BiQuadFilter.LowPassFilter(wfmt.SampleRate, this.LowPassFilterCutoffFrequency, this.LowPassFilterQ);
            // Separate per-channel filters, as in highPassFilter. Here the rate comes from the
            // on-disk header, which matches the float reader's rate for the same file.
            BiQuadFilter filterValueHigh = BiQuadFilter.LowPassFilter(wfmt.SampleRate, this.LowPassFilterCutoffFrequency, this.LowPassFilterQ);

            // open the output audio wave file.
            this.initializeWaveFileWriter(lowPassFilteredFile, wfmt);

            int bufferSize = (2048 * 8);  // must be even
            var buffer = new float[bufferSize];
            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (this.audioFileReader.Position >= this.audioFileReader.Length)
                {
                    break;
                }

                // The float count read drives the loop, which also handles the shorter final read.
                int bytesRead = this.audioFileReader.Read(buffer, 0, buffer.Length);

                // process each sample in the buffer
                int n = 0;
                while (n < bytesRead)
                {

                    // filter first channel samples
                    var sampleValueLow = buffer[n];
                    sampleValueLow = filterValueLow.Transform(sampleValueLow);

                    // Only this first-channel write is wrapped. An ApplicationException from the
                    // writer closes it, removes the partial output and ends the stage by
                    // rethrowing.
                    try
                    {
                        waveFileWriter.WriteSample(sampleValueLow);
                    }
                    catch (ApplicationException ex)
                    {
                        // if writing the wave file gets an out of memory exception, delete the file and exit
                        this.closeWaveFileWriter();

                        // The comparison with InputFilePath keeps the caller's original file from
                        // being deleted even if it were passed in as the output path.
                        if (File.Exists(lowPassFilteredFile) && lowPassFilteredFile != this.InputFilePath)
                        {
                            try
                            {
                                deleteFile(lowPassFilteredFile);
                            }
                            catch (Exception exx)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + exx.ToString());
                            }
                        }
                        // Only the message text is carried over to the new exception. DoWork's
                        // ApplicationException handler shows it in an "Audio Format Error" box and
                        // deletes the current intermediate file.
                        throw new ApplicationException(ex.Message);
                    }

                    n += audioFileReader.WaveFormat.Channels;

                    // Same interleave stepping as highPassFilter: for stereo, n moves from the
                    // left sample to the right one, then on to the next frame.
                    if (wfmt.Channels == 2)
                    {
                        n -= audioFileReader.WaveFormat.Channels - 1;
                        if (n >= bytesRead)
                        {
                            break;
                        }

                        // filter second channel samples
                        var sampleValueHigh = buffer[n];
                        sampleValueHigh = filterValueHigh.Transform(sampleValueHigh);
                        waveFileWriter.WriteSample(sampleValueHigh);
                        n++;
                    }
                }
            }

            this.stopwatch.Stop();

            msg = ": lowPassFilter stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() +
                ", Output file format = " + this.getWaveFormatString(waveFileWriter.WaveFormat);
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            this.audioFileReader.Close();
            this.audioFileReader = null;

            this.waveFileWriter.Close();
            this.waveFileWriter = null;

            // if the operation was cancelled, delete the low pass filtered file
            if (worker.CancellationPending)
            {
                if (File.Exists(lowPassFilteredFile))
                {
                    try
                    {
                        deleteFile(lowPassFilteredFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    lowPassFilteredFile = String.Empty;
                }
            }
            return lowPassFilteredFile;
        }

        /// <summary>
        /// Normalize the wave file asynchronously
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string normalize(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::normalize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            WaveFormat wfmt;
            string msg;
            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                wfmt = rdr.WaveFormat;
                msg = ": normalize start: Input file format = " + this.getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + ": NormalizerFactor = " + this.NormalizerFactor.ToString());
            }

            string normalizedFile = outputFile;
            if (null == normalizedFile || normalizedFile == String.Empty)
            {
                normalizedFile = System.IO.Path.GetTempPath() + className + "_normalized_" + Guid.NewGuid().ToString() + ".wav";
            }

            // open the audio file reader
            this.initializeAudioFileReader(inputFile);

            // find the maximum sample value in the input audio file
            int bufferSize = (wfmt.SampleRate / 1000) * this.WindowSize;
            // Multiplying by the channel count keeps each read a whole number of frames.
            bufferSize *= wfmt.Channels;
            float[] buffer = new float[bufferSize];
            // Peaks start at zero and only grow, so an all-silent file leaves them at zero.
            float maxChannel1 = 0.0F;
            float maxChannel2 = 0.0F;
            int n = 0;
            long startPosition;
            int samplesRead;
            float sampleValue;
            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (this.audioFileReader.Position >= this.audioFileReader.Length)
                {
                    break;
                }

                startPosition = audioFileReader.Position;
                samplesRead = audioFileReader.Read(buffer, 0, buffer.Length);
                n = 0;
                // Samples are split alternately into two running peaks regardless of channel
                // count. For mono, even and odd samples go to different trackers and are merged
                // after the scan.
                while (n < samplesRead)
                {
                    sampleValue = buffer[n];
                    sampleValue = Math.Abs(sampleValue);
                    if (maxChannel1 < sampleValue)
                    {
                        maxChannel1 = sampleValue;
                    }
                    n++;
                    // A buffer with an odd count ends on the first tracker, so this stops before
                    // reading past the valid samples.
                    if (n >= samplesRead)
                    {
                        break;
                    }
                    sampleValue = buffer[n];
                    sampleValue = Math.Abs(sampleValue);
                    if (maxChannel2 < sampleValue)
                    {
                        maxChannel2 = sampleValue;
                    }
                    n++;
                }
            }

            // return audio file reader to start
            this.audioFileReader.Seek(0L, System.IO.SeekOrigin.Begin);

            // open the wave file writer
            this.initializeWaveFileWriter(normalizedFile, wfmt);

            // calculate the level adjustment factor for each channel based on the maximum sample value in
            // the input audio file and the normalizer correction factor
            if (wfmt.Channels == 1 && maxChannel2 > maxChannel1)
            {
                // For mono the alternate-sample split is undone: samples 0.2, −0.7, 0.4 leave the
                // trackers at 0.4 and 0.7, and the merge makes 0.7 the file's peak.
                maxChannel1 = maxChannel2;
            }
            // Gain = NormalizerFactor / peak. A peak of 0.5 with factor 1 gives 2.0, lifting that
            // sample to 1.0, full scale; factor 0.5 would place the peak at 0.5 instead. A peak of
            // 0 gives positive infinity.
            float amplification1 = 1.0F / maxChannel1;
            amplification1 *= this.NormalizerFactor;

            // The second channel's gain is computed the same way; for mono it is not applied,
            // since the stereo branch below never runs.
            float amplification2 = 1.0F / maxChannel2;
            amplification2 *= this.NormalizerFactor;

            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (this.audioFileReader.Position >= this.audioFileReader.Length)
                {
                    break;
                }

                int samplesRead2 = audioFileReader.Read(buffer, 0, buffer.Length);
                n = 0;
                while (n < samplesRead2)
                {
                    float sampleValue2 = buffer[n];
                    sampleValue2 *= amplification1;
                    // Clamps to the float range ±1; with a gain of 1.2 a sample of 0.9 becomes
                    // 1.08 and is written as 1.0.
                    if (sampleValue2 > MAX_SAMPLE_VALUE)
                    {
                        sampleValue2 = MAX_SAMPLE_VALUE;
                    }
                    else if (sampleValue2 < MIN_SAMPLE_VALUE)
                    {
                        sampleValue2 = MIN_SAMPLE_VALUE;
                    }
                    waveFileWriter.WriteSample(sampleValue2);

                    // Same stepping as the filters: mono advances one sample; stereo goes two
                    // forward and one back to reach the right sample.
                    n += audioFileReader.WaveFormat.Channels;

                    if (wfmt.Channels == 2)
                    {
                        n--;  // decrement n
                        if (n >= samplesRead2)
                        {
                            break;
                        }

                        // The right sample gets the second channel's gain and the same clamp
                        // before it is written.
                        sampleValue2 = buffer[n];
                        sampleValue2 *= amplification2;
                        if (sampleValue2 > MAX_SAMPLE_VALUE)
                        {
                            sampleValue2 = MAX_SAMPLE_VALUE;
                        }
                        else if (sampleValue2 < MIN_SAMPLE_VALUE)
                        {
                            sampleValue2 = MIN_SAMPLE_VALUE;
                        }
                        waveFileWriter.WriteSample(sampleValue2);
                        n++;  // increment n
                    }
                }
            }

            this.stopwatch.Stop();

            msg = ": Normalize stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() +
                ", Output file format = " + getWaveFormatString(waveFileWriter.WaveFormat);
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            // The writer is closed so the next stage can open the complete WAV.
            this.audioFileReader.Close();
            this.audioFileReader = null;

            this.waveFileWriter.Close();
            this.waveFileWriter = null;

            // if the operation was cancelled, delete the normalized file
            if (worker.CancellationPending)
            {
                if (File.Exists(normalizedFile))
                {
                    try
                    {
                        deleteFile(normalizedFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    normalizedFile = String.Empty;
                }
            }
            return normalizedFile;
        }

        /// <summary>
        /// Trims the wave file asynchronously
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="inputFile"></param>
        /// <param name="outputFile"></param>
        private string trim(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::trim";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            WaveFormat wfmt;
            string msg;
            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                wfmt = rdr.WaveFormat;
                msg = ": normalize start: Input file format = " + getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
            }

            string trimmedFile = outputFile;
            if (null == trimmedFile || trimmedFile == String.Empty)
            {
                trimmedFile = System.IO.Path.GetTempPath() + className + "_trimmed_" + Guid.NewGuid().ToString() + ".wav";
            }

            // open the audio file reader
            initializeAudioFileReader(inputFile);

            // Length / BlockAlign gives frames, and multiplying by channels gives floats. One
            // second of 24 kHz mono float is 96000 / 4 × 1 = 24000 samples. It is used only in the
            // log line.
            int totalSampleCount = (int)(audioFileReader.Length / this.audioFileReader.WaveFormat.BlockAlign) * audioFileReader.WaveFormat.Channels;

            msg = ": Trim start: Noise Floor = " + this.NoiseFloor.ToString() + " dB, Window Size = " + this.WindowSize.ToString() + " msec, Start Silence = " + this.StartSilenceMilliseconds.ToString() +
                " msec, Stop Silence = " + this.StopSilenceMilliseconds.ToString() + " msec, Input file duration = " + this.audioFileReader.TotalTime.ToString() + ", sample count = " + totalSampleCount.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + msg);

            // Silence margins are first computed in frames, at whole kilohertz: 24000 Hz gives 24
            // frames per millisecond, so 100 ms is 2400 frames.
            int numStartSilenceSamples = (audioFileReader.WaveFormat.SampleRate / 1000) * this.StartSilenceMilliseconds;
            int numStopSilenceSamples = (audioFileReader.WaveFormat.SampleRate / 1000) * this.StopSilenceMilliseconds;

            // Scaled by BlockAlign to byte offsets, because the margins are later added to or
            // subtracted from Position, which counts bytes: 2400 × 4 = 9600.
            numStartSilenceSamples *= audioFileReader.WaveFormat.BlockAlign;
            numStopSilenceSamples *= audioFileReader.WaveFormat.BlockAlign;

            // One window of floats per read, the same size formula as in normalize.
            int bufferSize = (audioFileReader.WaveFormat.SampleRate / 1000) * this.WindowSize;
            bufferSize *= audioFileReader.WaveFormat.Channels;
            float[] buffer = new float[bufferSize];

            // Start defaults to the opening position and stop to the full length. If no window
            // ever rises above the noise floor, the whole file is copied unchanged.
            long start1 = this.audioFileReader.Position;
            long stop1 = this.audioFileReader.Length;
            var sumSquared1 = 0.0;
            var meanSquared1 = 0.0;
            var power1 = 0.0;
            bool channel1ZoneStarted = false;
            bool channel1ZoneEnded = false;
            // The second tracker mirrors the first; the trimmed range is later the union of both
            // trackers.
            long start2 = this.audioFileReader.Position;
            long stop2 = this.audioFileReader.Length;
            var sumSquared2 = 0.0;
            var meanSquared2 = 0.0;
            var power2 = 0.0;
            bool channel2ZoneStarted = false;
            bool channel2ZoneEnded = false;

            int sampleCount = 0;
            long startPosition;
            int samplesRead;
            float sampleValue;

            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                if (this.audioFileReader.Position >= this.audioFileReader.Length)
                {
                    break;
                }

                startPosition = audioFileReader.Position;
                samplesRead = audioFileReader.Read(buffer, 0, buffer.Length);

                sampleCount = 0;
                sumSquared1 = 0.0;
                sumSquared2 = 0.0;
                // Sums squares alternately into two totals, reset for each window. As in
                // normalize, mono samples alternate between the two trackers.
                while (sampleCount < samplesRead)
                {
                    sampleValue = buffer[sampleCount];
                    sampleValue = Math.Abs(sampleValue);
                    sumSquared1 += sampleValue * sampleValue;
                    if (sumSquared1 > double.MaxValue)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + ": Overflow!");
                    }

                    sampleCount++;

                    if (sampleCount >= samplesRead)
                    {
                        break;
                    }

                    sampleValue = buffer[sampleCount];
                    sampleValue = Math.Abs(sampleValue);
                    sumSquared2 += sampleValue * sampleValue;
                    if (sumSquared2 > double.MaxValue)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + ": Overflow!");
                    }

                    sampleCount++;
                }

                // Divides by half the window's sample count and takes a square root, then squares
                // the result back to the mean square; a steady level of 0.1 gives 0.01.
                sumSquared1 /= (double)(sampleCount / 2);
                sumSquared1 = Math.Sqrt(sumSquared1);
                meanSquared1 = sumSquared1 * sumSquared1;
                // 10 × log10(mean square) in dB: 0.01 gives −20 dB, above the −30 floor, while
                // 0.0001 gives −40 dB. An all-zero window gives negative infinity, which always
                // counts as quiet.
                power1 = DEFAULT_COMPRESSOR_RELEASE_TIME * Math.Log10(meanSquared1);

                // A loud window clears any pending end and resets stop to the full length, so
                // sound that resumes after a pause extends the kept range.
                if (power1 > this.NoiseFloor)
                {
                    channel1ZoneEnded = false;
                    stop1 = audioFileReader.Length;

                    // start trim zone
                    if (!channel1ZoneStarted)
                    {
                        channel1ZoneStarted = true;
                        // Position is already past the window just read, so the kept start lies
                        // one start-silence margin before that window's end, clamped at the file
                        // start.
                        start1 = audioFileReader.Position - numStartSilenceSamples;
                        if (start1 < 0)
                        {
                            start1 = 0;
                        }
                    }
                }
                else if (channel1ZoneStarted && !channel1ZoneEnded)
                {
                    channel1ZoneEnded = true;
                    // bufferSize floats × BlockAlign / channels is one window's length in bytes,
                    // 960 for 24 kHz mono, so subtracting it measures the stop margin from the
                    // quiet window's start.
                    long totalBufferSize = bufferSize * audioFileReader.WaveFormat.BlockAlign / audioFileReader.WaveFormat.Channels;

                    // stop trimming
                    stop1 = audioFileReader.Position + numStopSilenceSamples - totalBufferSize;

                    // With mono at 24 kHz, a quiet window ending at byte 240000 gives 240000 +
                    // 48000 − 960 = 287040, clamped to the file length.
                    if (stop1 > audioFileReader.Length)
                    {
                        stop1 = audioFileReader.Length;
                    }
                }

                // The second tracker is evaluated with the same formula and the same sampleCount.
                sumSquared2 /= (double)(sampleCount / 2);
                sumSquared2 = Math.Sqrt(sumSquared2);
                meanSquared2 = sumSquared2 * sumSquared2;
                power2 = DEFAULT_COMPRESSOR_RELEASE_TIME * Math.Log10(meanSquared2);

                if (power2 > this.NoiseFloor)
                {
                    channel2ZoneEnded = false;
                    stop2 = audioFileReader.Length;

                    // start trim zone
                    if (!channel2ZoneStarted)
                    {
                        channel2ZoneStarted = true;
                        start2 = audioFileReader.Position - numStartSilenceSamples;
                        if (start2 < 0)
                        {
                            start2 = 0;
                        }
                    }
                }
                else if (channel2ZoneStarted && !channel2ZoneEnded)
                {
                    channel2ZoneEnded = true;
                    int totalBufferSize = bufferSize * audioFileReader.WaveFormat.BlockAlign / audioFileReader.WaveFormat.Channels;

                    // stop trimming
                    stop2 = audioFileReader.Position + numStopSilenceSamples - totalBufferSize;

                    if (stop2 > audioFileReader.Length)
                    {
                        stop2 = audioFileReader.Length;
                    }
                }
            }

            msg = ": Input audio: startPosition = " + start1.ToString() + ", stopPosition = " + stop1.ToString() + ", length = " + this.audioFileReader.Length.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + msg);

            // The earlier start of the two trackers wins, so either channel's sound keeps its
            // lead-in.
            long startPosition2 = start1;
            if (startPosition2 > start2)
            {
                startPosition2 = start2;
            }

            // The later stop wins, so the copy runs until both trackers have fallen quiet.
            long stopPosition = stop1;
            if (stopPosition < stop2)
            {
                stopPosition = stop2;
            }

            // Copying restarts from the chosen byte offset; the windowed reads after it step in
            // whole windows from there.
            this.audioFileReader.Seek(startPosition2, System.IO.SeekOrigin.Begin);

            // open the wave file writer
            this.initializeWaveFileWriter(trimmedFile, wfmt);

            sumSquared1 = 0.0;
            sumSquared2 = 0.0;
            while (true)
            {
                if (worker.CancellationPending)
                {
                    break;
                }

                // The check happens once per window, so the output can extend up to one window
                // past stopPosition.
                if (this.audioFileReader.Position >= stopPosition)
                {
                    break;
                }

                int samplesRead2 = audioFileReader.Read(buffer, 0, buffer.Length);
                sampleCount = 0;
                while (sampleCount < samplesRead2)
                {
                    float sampleValue2 = buffer[sampleCount];
                    waveFileWriter.WriteSample(sampleValue2);
                    // Sums squares of the written samples for the closing RMS log only; they do
                    // not affect the output.
                    sumSquared1 += sampleValue2 * sampleValue2;
                    if (sumSquared1 > double.MaxValue)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + ": Overflow!");
                    }

                    sampleCount += audioFileReader.WaveFormat.Channels;

                    if (wfmt.Channels == 2)
                    {
                        sampleCount--;  // decrement sampleCount
                        if (sampleCount >= samplesRead2)
                        {
                            break;
                        }

                        sampleValue2 = buffer[sampleCount];
                        waveFileWriter.WriteSample(sampleValue2);
                        sumSquared2 += sampleValue2 * sampleValue2;

                        if (sumSquared2 > double.MaxValue)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERRORS, className + methodName + ": Overflow!");
                        }

                        sampleCount++;  // increment sampleCount
                    }
                }
            }

            // These RMS and dB values only feed the log lines; the trimmed file is already
            // complete.
            sumSquared1 /= (double)(sampleCount / audioFileReader.WaveFormat.Channels);
            sumSquared1 = Math.Sqrt(sumSquared1);
            meanSquared1 = sumSquared1 * sumSquared1;
            power1 = DEFAULT_COMPRESSOR_RELEASE_TIME * Math.Log10(meanSquared1);

            msg = ": Normalized audio: channel 1: rms voltage = " + sumSquared1.ToString("F06") + " V, rms power = " + power1.ToString("F06") + " dB";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + msg);

            if (wfmt.Channels == 2)
            {
                sumSquared2 /= (double)(sampleCount / audioFileReader.WaveFormat.Channels);
                sumSquared2 = Math.Sqrt(sumSquared2);
                meanSquared2 = sumSquared2 * sumSquared2;
                power2 = DEFAULT_COMPRESSOR_RELEASE_TIME * Math.Log10(meanSquared2);

                msg = ": Normalized audio: channel 2: rms voltage = " + sumSquared2.ToString("F06") + " V, rms power = " + power2.ToString("F06") + " dB";
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + msg);
            }

            this.stopwatch.Stop();

            // Bytes divided by bytes per second gives seconds; multiplying by 10,000,000 converts
            // to TimeSpan ticks, so 48000 bytes at 48000 B/s logs as one second.
            double totalSamples = (double)this.waveFileWriter.Length / (double)this.waveFileWriter.WaveFormat.AverageBytesPerSecond;
            TimeSpan ts = new TimeSpan((long)(totalSamples * 10000000.0));
            // Written floats, derived as in the input count: bytes over BlockAlign times channels.
            totalSampleCount = (int)(waveFileWriter.Length / waveFileWriter.WaveFormat.BlockAlign) * waveFileWriter.WaveFormat.Channels;
            msg = ": Trim stop: ElapsedMilliseconds = " + stopwatch.ElapsedMilliseconds.ToString() +
                ", Output file duration = " + ts.ToString() + ", sample count = " + totalSampleCount.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            this.audioFileReader.Close();
            this.audioFileReader = null;

            this.waveFileWriter.Close();
            this.waveFileWriter = null;

            // if the operation was cancelled, delete the trimmed file
            if (worker.CancellationPending)
            {
                if (File.Exists(trimmedFile))
                {
                    try
                    {
                        deleteFile(trimmedFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    trimmedFile = String.Empty;
                }
            }
            return trimmedFile;
        }

        /// <summary>
        /// Fade in/out the wave file asynchronously
        /// </summary>
        private string fadeInOut(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::fadeInOut";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            WaveFormat wfmt;
            string msg;
            using (WaveFileReader rdr = new WaveFileReader(inputFile))
            {
                wfmt = rdr.WaveFormat;
                msg = ": normalize start: Input file format = " + getWaveFormatString(wfmt);
                Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);
            }

            string outputFilePath = outputFile;
            if (null == outputFilePath || outputFilePath == String.Empty)
            {
                outputFilePath = System.IO.Path.GetTempPath() + className + "_fadedInOut_" + Guid.NewGuid().ToString() + ".wav";
            }

            // open the audio file reader
            this.initializeAudioFileReader(inputFile);

            // The total float count sizes the single buffer below, which holds the entire file.
            int totalSampleCount = (int)(audioFileReader.Length / this.audioFileReader.WaveFormat.BlockAlign) * audioFileReader.WaveFormat.Channels;
            msg = ": Fade in/out start: fade in = " + this.FadeIn.ToString() + " msec, fade out = " + this.FadeOut.ToString() + " msec, Input file duration = " + this.audioFileReader.TotalTime.ToString() + ", sample count = " + totalSampleCount.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INFO, className + methodName + msg);

            // Fade lengths are counted in floats, not frames: 24000 Hz × 1 channel × 30 ms / 1000
            // = 720, and 44100 × 2 × 30 / 1000 = 2646.
            int numFadeInSamples = (this.audioFileReader.WaveFormat.SampleRate * this.audioFileReader.WaveFormat.Channels * this.FadeIn) / 1000;
            int numFadeOutSamples = (this.audioFileReader.WaveFormat.SampleRate * this.audioFileReader.WaveFormat.Channels * this.FadeOut) / 1000;

            // return audio file reader to start
            this.audioFileReader.Seek(0L, System.IO.SeekOrigin.Begin);

            // open the output audio file in waveFileWriter
            this.initializeWaveFileWriter(outputFilePath, wfmt);

            // get the input audio data in buffer
            float[] buffer = new float[totalSampleCount];
            // The whole file is read into memory at once, and the phases below walk it with one
            // index.
            int samplesRead = this.audioFileReader.Read(buffer, 0, buffer.Length);

            // n only moves forward. Each phase below starts where the previous one stopped, so the
            // phases write disjoint, consecutive ranges.
            int n = 0;

            // copy samples until there is actual audio data
            while (!worker.CancellationPending)
            {
                // Leading near-silence is copied unchanged until the first frame whose first
                // sample exceeds the threshold.
                if (n >= samplesRead)
                {
                    break;
                }

                // 0.001 is 20 × log10(0.001) = −60 dB below full scale.
                if (Math.Abs(buffer[n]) > 0.001)
                {
                    break;
                }

                waveFileWriter.WriteSample(buffer[n]);

                n += audioFileReader.WaveFormat.Channels;

                if (wfmt.Channels == 2)
                {
                    n--; // decrement n
                    if (n >= samplesRead)
                    {
                        break;
                    }

                    waveFileWriter.WriteSample(buffer[n]);
                    n++; // increment n
                }
            }

            //fade in
            int t2 = Math.Min(n + numFadeInSamples, samplesRead);
            // coeff counts floats written since the fade began, so dividing it by
            // numFadeInSamples, which is also in floats, ramps the gain from 0 toward 1.
            float coeff = 0.0F;
            while (!worker.CancellationPending)
            {
                if (n >= t2)
                {
                    break;
                }

                // For the 720-sample mono fade, sample k is scaled by k / 720. With FadeIn at 0
                // the loop exits at once, since the ramp end equals n, and no division happens.
                float multiplier = coeff / (float)numFadeInSamples;
                float sampleValue = buffer[n] * multiplier;
                waveFileWriter.WriteSample(sampleValue);

                n += audioFileReader.WaveFormat.Channels;
                // Advancing coeff by the channel count keeps the ramp in float units; both samples
                // of a stereo frame share one multiplier.
                coeff += audioFileReader.WaveFormat.Channels;

                if (wfmt.Channels == 2)
                {
                    n--; // decrement n
                    if (n >= t2)
                    {
                        break;
                    }

                    sampleValue = buffer[n] * multiplier;
                    waveFileWriter.WriteSample(sampleValue);
                    n++; // increment n
                }
            }

            // find the end of actual audio data
            t2 = buffer.Length - 1;
            // Scans back from the last float, one frame step at a time, for the last sample above
            // the threshold, stopping at n so it never moves before the fade-in's end.
            while (!worker.CancellationPending)
            {
                if (t2 <= n)
                {
                    break;
                }

                // The first loud sample found from the end becomes t2, the end of the fade-out;
                // everything after it is copied unchanged later.
                if (Math.Abs(buffer[t2]) > 0.001)
                {
                    break;
                }

                t2 -= audioFileReader.WaveFormat.Channels;
            }

            // copy samples until start of fade out
            int t3 = (t2 - numFadeOutSamples);
            // Copies unchanged up to t3, numFadeOutSamples before t2. When the audio is shorter
            // than that, t3 is at or below n and nothing is copied here.
            while (!worker.CancellationPending)
            {
                if (n >= t3)
                {
                    break;
                }

                waveFileWriter.WriteSample(buffer[n]);

                n += audioFileReader.WaveFormat.Channels;

                if (wfmt.Channels == 2)
                {
                    n--; // decrement n
                    if (n >= samplesRead)
                    {
                        break;
                    }

                    waveFileWriter.WriteSample(buffer[n]);
                    n++; // increment n
                }
            }

            //fade out
            coeff = 0.0F;
            while (!worker.CancellationPending)
            {
                if (n >= t2)
                {
                    break;
                }

                // The gain falls from 1 toward 0: for a 720-sample mono fade, sample k gets 1 − k
                // / 720. With FadeOut at 0, t3 equals t2 and this loop does not run.
                float multiplier = 1.0F - (coeff / (float)numFadeOutSamples);
                float sampleValue = buffer[n] * multiplier;
                waveFileWriter.WriteSample(sampleValue);

                n += audioFileReader.WaveFormat.Channels;
                coeff += audioFileReader.WaveFormat.Channels;

                if (wfmt.Channels == 2)
                {
                    n--; // decrement n
                    if (n >= samplesRead)
                    {
                        break;
                    }

                    sampleValue = buffer[n] * multiplier;
                    waveFileWriter.WriteSample(sampleValue);
                    n++; // increment n
                }
            }

            // copy remainder of samples
            while (!worker.CancellationPending)
            {
                // The remainder after t2, the trailing near-silence, is copied unchanged up to the
                // buffer's end.
                if (n >= buffer.Length)
                {
                    break;
                }

                waveFileWriter.WriteSample(buffer[n]);

                n += audioFileReader.WaveFormat.Channels;

                if (wfmt.Channels == 2)
                {
                    n--; // decrement n
                    if (n >= samplesRead)
                    {
                        break;
                    }

                    waveFileWriter.WriteSample(buffer[n]);
                    n++; // increment n
                }
            }

            this.stopwatch.Stop();

            double totalSamples = (double)this.waveFileWriter.Length / (double)this.waveFileWriter.WaveFormat.AverageBytesPerSecond;
            TimeSpan ts = new TimeSpan((long)(totalSamples * 10000000.0));
            totalSampleCount = (int)(waveFileWriter.Length / waveFileWriter.WaveFormat.BlockAlign) * waveFileWriter.WaveFormat.Channels;
            msg = ": Fade in/out stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            this.audioFileReader.Close();
            this.audioFileReader = null;

            this.waveFileWriter.Close();
            this.waveFileWriter = null;

            // if the operation was cancelled, delete the fade in/out file
            if (worker.CancellationPending)
            {
                if (File.Exists(outputFilePath))
                {
                    try
                    {
                        this.deleteFile(outputFilePath);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    outputFilePath = String.Empty;
                }
            }
            return outputFilePath;
        }

        // Initialize normalizer properties.
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // Every stage restarts this stopwatch, so it must exist before the first run.
            stopwatch = new Stopwatch();

            this.ResamplerEnabled = true;
            // This goes through setOutputFormat. When the stored value differs, the rate, depth,
            // channels, target WaveFormat and cutoff are set here.
            this.OutputFormat = OutputFormatTypes.Pcm24000Hz16bitMono;

            this.NormalizerEnabled = true;
            this.NormalizerFactor = DEFAULT_NORMALIZER_FACTOR;

            this.TrimEnabled = true;
            this.StopSilenceMilliseconds = DEFAULT_STOP_SILENCE_MILLISECONDS;
            this.StartSilenceMilliseconds = DEFAULT_START_SILENCE_MILLISECONDS;
            this.WindowSize = DEFAULT_WINDOW_SIZE;
            this.NoiseFloor = DEFAULT_NOISE_FLOOR;

            this.LowPassFilterEnabled = true;
            // Assigned after the format, so 7000 Hz stands whatever the setter chose. At 24 kHz
            // the Nyquist step gives the same 7000.
            this.LowPassFilterCutoffFrequency = DEFAULT_LOWPASS_CUTOFF_FREQUENCY;
            this.LowPassFilterQ = DEFAULT_LOWPASS_FILTER_Q;

            this.HighPassFilterEnabled = true;
            this.HighPassFilterCutoffFrequency = DEFAULT_HIGHPASS_CUTOFF_FREQUENCY;
            this.HighPassFilterQ = DEFAULT_HIGHPASS_FILTER_Q;

            // Mix, LowPassFilterCount and HighPassFilterCount are not assigned and start at zero,
            // so DoWork's repeat-filter loops run no extra passes by default.
            this.CompressorEnabled = true;
            this.AttackTime = DEFAULT_COMPRESSOR_ATTACK_TIME;
            this.ReleaseTime = DEFAULT_COMPRESSOR_RELEASE_TIME;
            this.Threshold = DEFAULT_COMPRESSOR_THRESHOLD;
            this.Ratio = DEFAULT_COMPRESSOR_RATIO;
            this.MakeUpGain = DEFAULT_COMPRESSOR_MAKE_UP_GAIN;

            this.FadeInOutEnabled = true;
            this.FadeIn = DEFAULT_FADE;
            this.FadeOut = DEFAULT_FADE;

            this.audioFileReader = null;
            this.waveFileWriter = null;

            this.backgroundWorkerNormalize = new BackgroundWorker();
            // Without cancellation support, CancelAsync would throw InvalidOperationException, so
            // Stop depends on this flag.
            this.backgroundWorkerNormalize.WorkerSupportsCancellation = true;
            // The handlers are attached once, here. DoWork runs the pipeline, and the other two
            // forward to the public delegate fields.
            this.backgroundWorkerNormalize.DoWork += new DoWorkEventHandler(backgroundWorkerNormalize_DoWork);
            this.backgroundWorkerNormalize.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerNormalize_ProgressChanged);
            this.backgroundWorkerNormalize.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerNormalize_RunWorkerCompleted);
        }

        private void deleteFile(string filePath)
        {
            string methodName = "::deleteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // done becomes false only when the user chooses Retry, which repeats the delete. Every
            // other outcome either succeeds or throws out of the loop.
            bool done = true;
            do
            {
                try
                {
                    // File.Delete does not throw for a missing file, so a file already removed
                    // counts as success.
                    File.Delete(filePath);
                    done = true;
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    string errMessage = "The following file is in use: " + filePath +
                        Environment.NewLine + "Please close any application that may be using this file and press Retry to continue. Otherwise, click Cancel.";
                    string captionText = "File In Use";
                    MessageBoxIcon icon = MessageBoxIcon.Error;
                    MessageBoxButtons button = MessageBoxButtons.RetryCancel;
                    DialogResult result = MessageBox.Show(errMessage, captionText, button, icon);

                    // A locked file can be retried as often as the user clicks Retry. The modal
                    // box holds up the worker thread until the user answers.
                    if (result == DialogResult.Retry)
                    {
                        done = false;
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        // Cancel rethrows the exception. All callers in DoWork and the stages
                        // catch it and only log a warning, so processing continues.
                        throw (ex);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    string errMessage = "The following file is in use: " + filePath +
                        Environment.NewLine + "Please close any application that may be using this file and press Retry to continue. Otherwise, click Cancel.";
                    string captionText = "File In Use";
                    MessageBoxIcon icon = MessageBoxIcon.Error;
                    MessageBoxButtons button = MessageBoxButtons.RetryCancel;
                    DialogResult result = MessageBox.Show(errMessage, captionText, button, icon);

                    if (result == DialogResult.Retry)
                    {
                        done = false;
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        throw (ex);
                    }
                }
                catch (Exception ex)
                {
                    // Any other delete failure gets an OK-only box and is rethrown at once, with
                    // no retry offered.
                    string errMessage = "Error creating output file." + System.Environment.NewLine + ex.ToString();
                    string captionText = "Audio Output Error";
                    MessageBoxIcon icon = MessageBoxIcon.Error;
                    MessageBoxButtons button = MessageBoxButtons.OK;
                    DialogResult result = MessageBox.Show(errMessage, captionText, button, icon);

                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + errMessage);
                    throw (ex);
                }
            } while (!done);
        }

        private string mp3ToWav(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::mp3ToWav";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            string msg = ": mp3ToWav start";
            Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);

            string wavFile1 = outputFile;
            if (null == wavFile1 || wavFile1 == String.Empty)
            {
                wavFile1 = System.IO.Path.GetTempPath() + className + "_mp3towav_" + Guid.NewGuid().ToString() + ".wav";
            }

            // This placeholder is replaced by the decoded stream's format, which is then logged.
            WaveFormat wfmt = new WaveFormat();
            using (Mp3FileReader rdr = new Mp3FileReader(inputFile))
            {
                // CreatePcmStream decodes the MP3 frames to PCM at the MP3's own rate and channel
                // count. Resampling to the output format happens later in DoWork.
                using (WaveStream enc = WaveFormatConversionStream.CreatePcmStream(rdr))
                {
                    wfmt = enc.WaveFormat;
                    // The whole file is written in one call with no cancellation check inside.
                    // Cancellation is noticed only afterwards, when the finished file is deleted.
                    WaveFileWriter.CreateWaveFile(wavFile1, enc);
                }
            }
            this.stopwatch.Stop();

            msg = ": mp3ToWav stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString() + 
                ", Output file format = " + this.getWaveFormatString(wfmt);
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            // if the operation was cancelled, delete the wav file
            if (worker.CancellationPending)
            {
                if (File.Exists(wavFile1))
                {
                    try
                    {
                        deleteFile(wavFile1);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    wavFile1 = String.Empty;
                }
            }
            return wavFile1;
        }

        private string wavToMp3(BackgroundWorker worker, string inputFile, string outputFile)
        {
            string methodName = "::wavToMp3";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            this.stopwatch.Restart();

            string msg = ": wavToMp3 start";
            Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg);

            string mp3File2 = outputFile;
            if (null == mp3File2 || mp3File2 == String.Empty)
            {
                mp3File2 = System.IO.Path.GetTempPath() + className + "_wavtomp3_" + Guid.NewGuid().ToString() + ".mp3";
            }

            using (MediaFoundationReader rdr = new MediaFoundationReader(inputFile))
            {
                // Media Foundation lists the MP3 encoder's available output types; the loop below
                // picks one of them by channels, sample rate and bitrate.
                var mp3Types = MediaFoundationEncoder.GetOutputMediaTypes(AudioSubtypes.MFAudioFormat_MP3);
                // −1 marks that no type has been chosen yet.
                int formatIndex = -1;
                for (int n = 0; n < mp3Types.Length; n++)
                {
                    // For example, with 24 kHz mono input, only types at 24000 Hz with one channel
                    // stay candidates.
                    if (mp3Types[n].ChannelCount != rdr.WaveFormat.Channels || mp3Types[n].SampleRate != rdr.WaveFormat.SampleRate)
                    {
                        continue;
                    }

                    // The highest-bitrate type with the same channel count and sample rate as the input is chosen.
                    // On a tie, the later entry wins.
                    if (formatIndex < 0 || mp3Types[n].AverageBytesPerSecond >= mp3Types[formatIndex].AverageBytesPerSecond)
                    {
                        // A matching type with AverageBytesPerSecond greater than or equal to the
                        // current choice replaces it.
                        formatIndex = n;
                    }
                }
                // If no type matches the channel count and sample rate, the highest bitrate of any type is chosen.
                if (formatIndex < 0 || formatIndex > mp3Types.Length)
                {
                    // The fallback ignores channels and rate and takes the highest bitrate
                    // overall; the encoder then receives input that may not match that type's
                    // format.
                    for (int n = 0; n < mp3Types.Length; n++)
                    {
                        if (formatIndex < 0 || mp3Types[n].AverageBytesPerSecond >= mp3Types[formatIndex].AverageBytesPerSecond)
                        {
                            formatIndex = n;
                        }
                    }
                }

                // With an empty type list formatIndex stays −1, and this index throws; DoWork's
                // general handler reports the failure.
                using (var enc = new MediaFoundationEncoder(mp3Types[formatIndex]))
                {
                    // Encode reads the whole WAV through Media Foundation and writes the MP3 in
                    // one call.
                    enc.Encode(mp3File2, rdr);
                }
            }
            this.stopwatch.Stop();

            msg = ": mp3ToWav stop: ElapsedMilliseconds = " + this.stopwatch.ElapsedMilliseconds.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            // if the operation was cancelled, delete the mp3 file
            if (worker.CancellationPending)
            {
                if (File.Exists(mp3File2))
                {
                    try
                    {
                        this.deleteFile(mp3File2);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                    mp3File2 = String.Empty;
                }
            }
            return mp3File2;
        }

        private void backgroundWorkerNormalize_DoWork(object sender, DoWorkEventArgs e)
        {
            string methodName = "::backgroundWorkerNormalize_DoWork";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            string msg = ": Normalizing started";
            Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_TIMING_START, className + methodName + msg + ": input format: " + AudioOutputStream.GetRtpPayload(InputFilePath).ToString());

            // inputFile always holds the current stage's result; each enabled stage replaces it
            // with the path it returns.
            string inputFile = this.InputFilePath;

            string extension = string.Empty;

            try
            {
                // The lowercase extension decides whether MP3 decoding runs first and takes part
                // in the final encoding decision below.
                extension = Path.GetExtension(inputFile).ToLower();
                if (extension == ".mp3" && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    // Each stage follows this pattern: remember the old path, run the stage, then
                    // delete the old file. Intermediates are therefore removed as soon as the next
                    // one exists.
                    string prevFile = inputFile;
                    inputFile = this.mp3ToWav(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    // The first stage that runs has the caller's file as prevFile, which this
                    // comparison protects from deletion.
                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // This low-pass pass runs before resampling, so with the cutoff kept at or below
                // half the output rate, content the output rate cannot hold is reduced before the
                // rate changes.
                if (this.LowPassFilterEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;
                    inputFile = this.lowPassFilter(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                if (this.ResamplerEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;

                    // OS major version 6 or above uses the DMO resampler; older versions use ACM
                    // conversion with its copy fallback.
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        inputFile = this.resampleDmo(this.backgroundWorkerNormalize, inputFile, string.Empty);
                    }
                    else
                    {
                        inputFile = this.resampleAcm(this.backgroundWorkerNormalize, inputFile, string.Empty);
                    }

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // High-pass filtering runs on the resampled file, at the output rate.
                if (this.HighPassFilterEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;
                    inputFile = this.highPassFilter(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // Trimming follows filtering and precedes compression, so its level decisions use
                // the filtered but uncompressed signal.
                if (this.TrimEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;
                    inputFile = this.trim(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // Only the fast-attack compressor is used in the pipeline; its output keeps the
                // trimmed file's format.
                if (this.CompressorEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;
                    inputFile = this.compressWithFastAttackCompressor(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // Extra low-pass passes: with LowPassFilterCount at 2 and the filter enabled, the
                // audio is low-passed three times in total, counting the pass before resampling.
                for (int n = 0; n < this.LowPassFilterCount; n++)
                {
                    if (this.LowPassFilterEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                    {
                        string prevFile = inputFile;
                        inputFile = this.lowPassFilter(this.backgroundWorkerNormalize, inputFile, string.Empty);

                        if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                        {
                            try
                            {
                                this.deleteFile(prevFile);
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                            }
                        }
                    }
                }

                // Extra high-pass passes on top of the first; a count of 1 gives two high-pass
                // passes in total.
                for (int n = 0; n < this.HighPassFilterCount; n++)
                {
                    if (this.HighPassFilterEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                    {
                        string prevFile = inputFile;
                        inputFile = this.highPassFilter(this.backgroundWorkerNormalize, inputFile, string.Empty);

                        if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                        {
                            try
                            {
                                this.deleteFile(prevFile);
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                            }
                        }
                    }
                }

                // Normalizing comes after filtering and compression, so the peak gain reflects the
                // levels those stages produced.
                if (this.NormalizerEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;
                    inputFile = this.normalize(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // Fading runs on the normalized file, so the ramps scale the final levels.
                if (this.FadeInOutEnabled && !this.backgroundWorkerNormalize.CancellationPending)
                {
                    string prevFile = inputFile;
                    inputFile = this.fadeInOut(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // Encodes to MP3 when OutputFormat is Mp3, or when the input was .mp3 and either
                // resampling is off or the format is SameAsInput. An .mp3 input resampled to
                // Pcm24000Hz16bitMono stays WAV. The OutputFilePath extension is not consulted.
                if (!this.backgroundWorkerNormalize.CancellationPending && (outputFormat == OutputFormatTypes.Mp3 || (extension == ".mp3" && (!this.ResamplerEnabled || outputFormat == OutputFormatTypes.SameAsInput))))
                {
                    string prevFile = inputFile;
                    inputFile = this.wavToMp3(this.backgroundWorkerNormalize, inputFile, string.Empty);

                    if (File.Exists(prevFile) && prevFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(prevFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }

                // An empty path left by a cancelled stage fails this check, so nothing is copied
                // or deleted.
                if (File.Exists(inputFile))
                {
                    if (!this.backgroundWorkerNormalize.CancellationPending)
                    {
                        // The copy is made only when no cancellation is pending; the copy does not
                        // overwrite, which is why Start removed any old output first.
                        File.Copy(inputFile, this.OutputFilePath);
                    }

                    // When no stage ran, inputFile is still the caller's file; it is copied to the
                    // output but never deleted.
                    if (File.Exists(inputFile) && inputFile != this.InputFilePath)
                    {
                        try
                        {
                            this.deleteFile(inputFile);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                        }
                    }
                }
            }
            catch (ApplicationException aex)
            {
                // Every catch here absorbs the exception, so RunWorkerCompleted receives no Error.
                // The message box and the log are the only reports, and the current intermediate
                // file is removed.
                msg = aex.Message;
                string captionText = "Audio Format Error";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons button = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(msg, captionText, button, icon);

                if (File.Exists(inputFile) && inputFile != this.InputFilePath)
                {
                    try
                    {
                        this.deleteFile(inputFile);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + ex.ToString());
                    }
                }

                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + msg);
            }
            catch (IOException ex)
            {
                // IOException covers open failures and the final File.Copy hitting an existing
                // output; the box names the file the current stage was working on.
                msg = "An error occurred while trying to open the following audio file:" + System.Environment.NewLine + inputFile + System.Environment.NewLine + ex.Message;
                string captionText = "Audio Format Error";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons button = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(msg, captionText, button, icon);

                if (File.Exists(inputFile) && inputFile != this.InputFilePath)
                {
                    try
                    {
                        this.deleteFile(inputFile);
                    }
                    catch (Exception exx)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + exx.ToString());
                    }
                }

                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + msg);
            }
            catch (Exception ex)
            {
                // Anything else, such as a null reader or writer left by a failed initialize, ends
                // here with the same cleanup.
                msg = "An error occurred while trying to open the following audio file:" + System.Environment.NewLine + inputFile + System.Environment.NewLine + ex.Message;
                string captionText = "Error";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons button = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(msg, captionText, button, icon);

                if (File.Exists(inputFile) && inputFile != this.InputFilePath)
                {
                    try
                    {
                        this.deleteFile(inputFile);
                    }
                    catch (Exception exx)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + exx.ToString());
                    }
                }

                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNINGS, className + methodName + ": " + msg);
            }
        }

        private void backgroundWorkerNormalize_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string methodName = "::backgroundWorkerNormalize_ProgressChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            // ProgressChanged and RunWorkerCompleted are public delegate fields rather than
            // events, so callers assign them directly and the null check guards against none being
            // set.
            if (null != this.ProgressChanged)
            {
                this.ProgressChanged(sender, e);
            }
        }

        private void backgroundWorkerNormalize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string methodName = "::backgroundWorkerNormalize_RunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EXTENDED, className + methodName);

            string msg = ": Normalizing stopped";
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_TIMING_END, className + methodName + msg);

            // RunWorkerCompleted is raised through the synchronization context captured when
            // RunWorkerAsync was called, so a caller that ran Start on the UI thread receives this
            // on that thread.
            if (null != this.RunWorkerCompleted)
            {
                // DoWork never sets Cancel and catches its own exceptions, so the forwarded
                // arguments report neither Cancelled nor Error, even after Stop.
                this.RunWorkerCompleted(sender, e);
            }
        }

        /// <summary>
        /// Simple 4 pole low pass filter class.  May be replaced with biquad filter.
        /// </summary>
        private class ChebyshevLpf4Pole
        {
            /// <summary>
            /// Number of past inputs kept; the xv history therefore holds NZEROS + 1 = 5 values.
            /// </summary>
            private const int NZEROS = 4;

            private const int NPOLES = 4;

            /// <summary>
            /// Each input is divided by this constant before it enters the history.
            /// </summary>
            private const float GAIN = 1.403178621e+001f;

            // Constructor.
            public ChebyshevLpf4Pole() { }

            public float Filter(float inValue)
            {
                // Shift registers: each call drops the oldest input and output and appends the new
                // ones at index 4.
                xv[0] = xv[1];
                xv[1] = xv[2];
                xv[2] = xv[3];
                xv[3] = xv[4];
                xv[4] = inValue / GAIN;
                yv[0] = yv[1];
                yv[1] = yv[2];
                yv[2] = yv[3];
                yv[3] = yv[4];
                // New output = input taps weighted 1, 4, 6, 4, 1 plus weighted past outputs; the
                // state in xv and yv carries between calls, so one instance must serve only one
                // channel.
                yv[4] = (xv[0] + xv[4]) + 4 * (xv[1] + xv[3]) + 6 * xv[2]
                    + (-0.1641503351f * yv[0]) + (0.4023376700f * yv[1])
                    + (-0.9100944070f * yv[2]) + (0.5316387781f * yv[3]);

                return yv[4];
            }

            /// <summary>
            /// Both histories start at zero, so the first outputs ramp up from silence.
            /// </summary>
            private float[] xv = new float[NZEROS + 1];

            private float[] yv = new float[NPOLES + 1];
        }

        /// <summary>
        /// Fourth order Butterworth low pass filter.  May be replaced with biquad filter.
        /// </summary>
        public class ButterworthLowPassFilter
        {
            /// <summary>
            /// Fixes the length of both coefficient arrays and the ring buffers, and the modulus
            /// used to wrap positions.
            /// </summary>
            private const int LowPassOrder = 4;   // Sort of self evident, but don't modify

            private double[] inputValueModifier;

            private double[] outputValueModifier;

            private double[] inputValue = null;
            private double[] outputValue = null;

            /// <summary>
            /// Index of the newest slot in the input and output rings; it starts at −1 so the first
            /// advance lands on 0.
            /// </summary>
            private int valuePosition;  // Doubles as order function position and counter target

            // Constructor.
            public ButterworthLowPassFilter()
            {
                // Input and output coefficients used by Filter; the output coefficient at index 0
                // is 1.
                this.inputValueModifier = new double[LowPassOrder];
                this.inputValueModifier[0] = 0.098531160923927;
                this.inputValueModifier[1] = 0.295593482771781;
                this.inputValueModifier[2] = 0.295593482771781;
                this.inputValueModifier[3] = 0.098531160923927;

                this.outputValueModifier = new double[LowPassOrder];
                this.outputValueModifier[0] = 1;
                this.outputValueModifier[1] = -0.577240524806303;
                this.outputValueModifier[2] = 0.421787048689562;
                this.outputValueModifier[3] = -0.0562972364918427;
            }

            public double Filter(double inputValue)
            {
                // The first call fills both histories with the first input, so a first input of
                // 0.5 returns 0.5 and leaves every slot at 0.5, with no start-up jump.
                if (this.inputValue == null && outputValue == null) // Is this the first call?
                {
                    this.inputValue = new double[LowPassOrder]; // Initialize the input and output arrays
                    this.outputValue = new double[LowPassOrder];
                    valuePosition = -1;

                    for (int i = 0; i < LowPassOrder; i++)
                    {
                        this.inputValue[i] = inputValue;
                        this.outputValue[i] = inputValue;
                    }

                    return inputValue;  // On the first filter call the filter should return the input it was handed.  Otherwise, we'd have signal delay

                }
                else if (this.inputValue != null && outputValue != null) // Has this been called prior to now?
                {
                    // Advances the ring: positions cycle 0, 1, 2, 3, 0. The new input overwrites
                    // the oldest slot.
                    valuePosition = IncrementLowOrderPosition(valuePosition);

                    this.inputValue[valuePosition] = inputValue;
                    // The newest output slot is cleared before accumulation, so the i = 0 output
                    // term multiplies zero and adds nothing.
                    this.outputValue[valuePosition] = 0;

                    int tempValuePosition = valuePosition;

                    // Walks backward from the newest slot through older ones, pairing index i with
                    // the value i steps in the past.
                    for (int i = 0; i < LowPassOrder; i++)
                    {
                        this.outputValue[valuePosition] +=
                            inputValueModifier[i] * this.inputValue[tempValuePosition] -
                            outputValueModifier[i] * this.outputValue[tempValuePosition];

                        tempValuePosition = DecrementLowOrderPosition(tempValuePosition);
                    }

                    return this.outputValue[valuePosition];
                }
                else
                {
                    // The two histories are always created together, so exactly one of them being
                    // null is treated as an invalid state.
                    throw new Exception("Both inputValue and outputValue should either be null or not null.  This should never be thrown.");
                }
            }

            /// <summary>
            /// Decrements with a wrap: 0 becomes 3, so the backward walk in Filter stays inside the
            /// four slots.
            /// </summary>
            private int DecrementLowOrderPosition(int j)
            {
                j -= 1;

                if (j == -1)
                {
                    j += LowPassOrder;  // Much faster in an embedded environment than modulus
                }

                return j;
            }

            private int IncrementLowOrderPosition(int position)
            {
                // Wraps with modulus: 3 becomes 0, and the initial −1 becomes 0 on the first
                // filtered sample.
                return position = (position + 1) % LowPassOrder;
            }
        }
        #endregion
    }
}
