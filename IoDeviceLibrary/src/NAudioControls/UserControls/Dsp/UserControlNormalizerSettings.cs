/*
 * Binds a stack of audio effect panels to a Normalizer processing engine and to the settings held
 * by NAudio.DataManager, so each effect can be edited on screen, applied to the engine and kept
 * between runs. Values travel three ways: the public properties write the panel and then the
 * engine, most panels' PropertyChanged handlers copy the panel's values into the engine, and
 * loadOptionsTabSettings and SaveSettings move values between the store, the engine and the
 * panels. OnLoad runs LoadSettings, which works on the engine directly, so the Normalizer setter
 * has to be called first. Format changes routed through setAudioNormalizerOutputFormat also hold
 * the low-pass cutoff maximum at half the output sample rate.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CommonLibrary;
using CommonControls;
using CommonControls.UserControls;
using NAudio;
using NAudio.Telvotec;
using NAudio.Telvotec.Dsp;

namespace NAudioControls.UserControls.Dsp
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class UserControlNormalizerSettings : UserControlBase
    {
        #region Private Fields
        // ---------------------------------------------------------------------------------------------------------------

        private const String className = "UserControlNormalizerSettings";

        /// <summary>
        /// Set from the application setting in LoadSettings; it only has an effect when the OS
        /// major version is below 6.
        /// </summary>
        private bool useXpDefaults;

        /// <summary>
        /// Processing engine that every effect property writes through to. It must be assigned
        /// before the control loads, because LoadSettings dereferences it without a null check.
        /// </summary>
        private Normalizer normalizer;

        /// <summary>
        /// These handlers are created in initializeProperties, which the constructor runs, so they
        /// exist before any Normalizer assignment subscribes them.
        /// </summary>
        private ProgressChangedEventHandler eventHandlerProgressChanged;
        /// <summary>
        /// Delegate for the engine's completion event. It is built once in initializeProperties, so
        /// every Normalizer assignment adds this same instance.
        /// </summary>
        private RunWorkerCompletedEventHandler eventHandlerRunWorkerCompleted;
        
        /// <summary>
        /// Container for the effect panels in the order the designer stacks them, with the
        /// resampler at the top and fade in/out at the bottom.
        /// </summary>
        private Panel panelOptions;
        /// <summary>
        /// Fade in/out panel. Its values reach the engine through the FadeInOutEnabled, FadeIn and
        /// FadeOut properties and through fadeInOutUserControl_PropertyChanged.
        /// </summary>
        private FadeInOutUserControl fadeInOutUserControl;
        /// <summary>
        /// Recording delay panel. Of all the panels, it alone has nothing forwarded to the
        /// Normalizer, and its values are only read back for saving.
        /// </summary>
        private RecordingDelayUserControl recordingDelayUserControl;
        /// <summary>
        /// Normalizer gain panel, mirrored onto the engine's NormalizerEnabled and
        /// NormalizerFactor.
        /// </summary>
        private NormalizerUserControl normalizerUserControl;
        /// <summary>
        /// Trim panel, mirrored onto the engine's TrimEnabled and NoiseFloor.
        /// </summary>
        private TrimUserControl trimUserControl;
        /// <summary>
        /// Resampler panel. Besides its own settings, its format choice sets the low-pass cutoff
        /// maximum when it passes through setAudioNormalizerOutputFormat.
        /// </summary>
        private ResamplerUserControl resamplerUserControl;
        /// <summary>
        /// Both filter panels share one type. Only the Hpf or Lpf suffix decides which group of
        /// engine properties a panel is paired with.
        /// </summary>
        private FilterBaseUserControl filterBaseUserControlHpf;
        /// <summary>
        /// Low-pass panel. Its FilterCutoffFrequencyMaximum is the one panel value this class
        /// computes rather than copies from the store or the engine.
        /// </summary>
        private FilterBaseUserControl filterBaseUserControlLpf;
        /// <summary>
        /// Compressor panel with five numeric values and an enabled flag that are stored and
        /// restored, plus Mix.
        /// </summary>
        private CompressorUserControl compressorUserControl;
        // ---------------------------------------------------------------------------------------------------------------
        #endregion

        public Normalizer Normalizer
        {
            // Returns the field unchanged, which stays null until the setter has been called.
            get
            {
                return normalizer;
            }
            set
            {
                // A null value is stored first and then throws a NullReferenceException at the
                // subscription below, so the control ends up detached and no effect values are
                // copied.
                normalizer = value;
                // Handlers are added on every assignment and are never removed here, so assigning
                // the same normalizer twice subscribes it twice.
                normalizer.ProgressChanged += eventHandlerProgressChanged;
                // Subscription comes before the copy region, so the handlers are attached even if
                // a property copy below throws.
                normalizer.RunWorkerCompleted += eventHandlerRunWorkerCompleted;
                #region Set Effect Settings
                // ---------------------------------------------------------------------------------------------------------------

                CompressorEnabled = normalizer.CompressorEnabled;
                // The compressor Mix value is not copied here or persisted. The compressor panel
                // sends it to the engine only from its change handler.
                CompressorAttackTime = normalizer.AttackTime;
                // Each assignment in this region runs the matching public setter, so the panel
                // takes the engine's value and the same value is then written back to the engine.
                // This is the engine-to-panel direction, the opposite of loadOptionsTabSettings,
                // which starts from the store.
                CompressorMakeUpGain = normalizer.MakeUpGain;
                CompressorRatio = normalizer.Ratio;
                CompressorReleaseTime = normalizer.ReleaseTime;
                CompressorThreshold = normalizer.Threshold;
                // Here the fade values are read from the engine. loadOptionsTabSettings instead
                // sets them on the fade panel alone.
                FadeInOutEnabled = normalizer.FadeInOutEnabled;
                FadeIn = normalizer.FadeIn;
                FadeOut = normalizer.FadeOut;
                // The filter copies are independent of each other: each setter touches only its
                // own panel and its own engine property, so their order among themselves does not
                // matter.
                HighPassFilterEnabled = normalizer.HighPassFilterEnabled;
                HighPassFilterCount = normalizer.HighPassFilterCount;
                HighPassFilterCutoffFrequency = normalizer.HighPassFilterCutoffFrequency;
                HighPassFilterQ = normalizer.HighPassFilterQ;
                LowPassFilterEnabled = normalizer.LowPassFilterEnabled;
                LowPassFilterCount = normalizer.LowPassFilterCount;
                LowPassFilterCutoffFrequency = normalizer.LowPassFilterCutoffFrequency;
                LowPassFilterQ = normalizer.LowPassFilterQ;
                NormalizerEnabled = normalizer.NormalizerEnabled;
                NormalizerFactor = normalizer.NormalizerFactor;
                ResamplerEnabled = normalizer.ResamplerEnabled;
                // This goes through the property setter rather than
                // setAudioNormalizerOutputFormat, so the low-pass cutoff maximum is not
                // recalculated here.
                ResamplerOutputFormat = normalizer.OutputFormat;
                // Trim is copied after the resampler, but nothing in the trim setters reads the
                // output format.
                TrimEnabled = normalizer.TrimEnabled;
                // RecordingDelayEnabled and RecordingDelay are not copied here. Those panels keep
                // whatever they held before, and only loadOptionsTabSettings fills them from the
                // store.
                TrimNoiseFloor = normalizer.NoiseFloor;
                // ---------------------------------------------------------------------------------------------------------------
                #endregion // Set Effect Settings
            }
        }

        #region Public Properties - Effect Specific
        // --------------------------------------------------------------------------------------------------------------
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean LowPassFilterEnabled
        {
            // Every getter below falls back to a sentinel (false, -1 or SameAsInput) when its
            // panel does not exist. That lets the designer and serializer read the property before
            // InitializeComponent runs.
            get
            {
                // The getter reads the panel, not the engine. After someone changes the engine
                // directly, the two can differ until a later copy brings them back in line.
                if (filterBaseUserControlLpf != null)
                {
                    return (filterBaseUserControlLpf.EffectEnabled);
                }
                else return (false);
            }
            // Every setter below writes to the panel first and then to the engine. Either target
            // is skipped while it is null, so setting a value before a normalizer is attached only
            // updates the UI.
            set
            {
                // set user control
                if (filterBaseUserControlLpf != null)
                {
                    filterBaseUserControlLpf.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    // The engine is written even when the panel is null. In that state the engine
                    // can hold true while this getter reports false.
                    normalizer.LowPassFilterEnabled = value;
                }
            }
        }

        /// <summary>
        /// DefaultValue only tells the designer when the property can be left out of generated
        /// code. Nothing in this class applies 7000 at run time; the running value comes from the
        /// store.
        /// </summary>
        [Description("The value of the filter cutoff frequency trackbar.")]
        [Category("Values")]
        [DefaultValue(7000)]
        [Browsable(true)]
        public int LowPassFilterCutoffFrequency
        {
            get
            {
                if (filterBaseUserControlLpf != null)
                {
                    // Returns the panel's value. Because of that, SaveSettings stores whatever
                    // limit the panel kept, not necessarily the value last passed to the setter.
                    return (filterBaseUserControlLpf.FilterCutoffFrequency);
                }
                else return (-1);
            }
            // The panel may limit the cutoff to FilterCutoffFrequencyMaximum, but the engine
            // receives the raw value. The two can differ if the value exceeds half the output
            // sample rate.
            set
            {
                // set user control
                if (filterBaseUserControlLpf != null)
                {
                    filterBaseUserControlLpf.FilterCutoffFrequency = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.LowPassFilterCutoffFrequency = value;
                }
            }
        }

        /// <summary>
        /// The 0.707f default is for the designer only. At run time the Q is restored by
        /// loadOptionsTabSettings and sent to the engine unchanged as a float.
        /// </summary>
        [Description("The filter Q trackbar value.")]
        [Category("Values")]
        [DefaultValue(0.707f)]
        [Browsable(true)]
        public float LowPassFilterQ
        {
            get
            {
                if (filterBaseUserControlLpf != null)
                {
                    // A missing panel makes this report -1. If SaveSettings ran in that state, -1
                    // is the Q it would store.
                    return (filterBaseUserControlLpf.FilterQ);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (filterBaseUserControlLpf != null)
                {
                    filterBaseUserControlLpf.FilterQ = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.LowPassFilterQ = value;
                }
            }
        }
        
        /// <summary>
        /// An integer pass count that is copied straight between panel, engine and store. No step
        /// here limits its range.
        /// </summary>
        [Description("The number of time the filter is applied.")]
        [Category("Values")]
        [DefaultValue(2)]
        [Browsable(true)]
        public int LowPassFilterCount
        {
            get
            {
                if (filterBaseUserControlLpf != null)
                {
                    return (filterBaseUserControlLpf.FilterCount);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (filterBaseUserControlLpf != null)
                {
                    filterBaseUserControlLpf.FilterCount = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.LowPassFilterCount = value;
                }
            }
        }

        /// <summary>
        /// The high-pass block repeats the low-pass block member for member. Only the panel field
        /// and the engine properties differ.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean HighPassFilterEnabled
        {
            get
            {
                if (filterBaseUserControlHpf != null)
                {
                    return (filterBaseUserControlHpf.EffectEnabled);
                }
                else return (false);
            }
            set
            {
                // set user control
                if (filterBaseUserControlHpf != null)
                {
                    filterBaseUserControlHpf.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.HighPassFilterEnabled = value;
                }
            }
        }

        /// <summary>
        /// It has the same 7000 designer default as the low-pass cutoff. However,
        /// setAudioNormalizerOutputFormat adjusts only the low-pass maximum, so the high-pass range
        /// is left as its panel defines it.
        /// </summary>
        [Description("The value of the filter cutoff frequency trackbar.")]
        [Category("Values")]
        [DefaultValue(7000)]
        [Browsable(true)]
        public int HighPassFilterCutoffFrequency
        {
            get
            {
                if (filterBaseUserControlHpf != null)
                {
                    return (filterBaseUserControlHpf.FilterCutoffFrequency);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (filterBaseUserControlHpf != null)
                {
                    filterBaseUserControlHpf.FilterCutoffFrequency = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    // As with the low-pass cutoff, the engine receives the raw value, not the
                    // value the panel settles on.
                    normalizer.HighPassFilterCutoffFrequency = value;
                }
            }
        }

        /// <summary>
        /// The high-pass Q has the same float type and designer default as the low-pass Q, and it
        /// is restored separately from its own stored setting.
        /// </summary>
        [Description("The filter Q trackbar value.")]
        [Category("Values")]
        [DefaultValue(0.707f)]
        [Browsable(true)]
        public float HighPassFilterQ
        {
            get
            {
                if (filterBaseUserControlHpf != null)
                {
                    return (filterBaseUserControlHpf.FilterQ);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (filterBaseUserControlHpf != null)
                {
                    filterBaseUserControlHpf.FilterQ = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.HighPassFilterQ = value;
                }
            }
        }

        /// <summary>
        /// A separate pass count from the low-pass filter. It is stored under its own setting and
        /// can differ from it.
        /// </summary>
        [Description("The number of time the filter is applied.")]
        [Category("Values")]
        [DefaultValue(2)]
        [Browsable(true)]
        public int HighPassFilterCount
        {
            get
            {
                if (filterBaseUserControlHpf != null)
                {
                    return (filterBaseUserControlHpf.FilterCount);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (filterBaseUserControlHpf != null)
                {
                    filterBaseUserControlHpf.FilterCount = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.HighPassFilterCount = value;
                }
            }
        }

        /// <summary>
        /// Enables the gain normalization stage on both panel and engine. The flag is independent
        /// of the factor below, and each has its own stored setting.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean NormalizerEnabled
        {
            get
            {
                if (normalizerUserControl != null)
                {
                    return (normalizerUserControl.EffectEnabled);
                }
                else return (false);
            }
            set
            {
                // set user control
                if (normalizerUserControl != null)
                {
                    normalizerUserControl.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.NormalizerEnabled = value;
                }
            }
        }

        /// <summary>
        /// The factor travels as a float in every direction: panel to engine here, store to engine
        /// to panel on load, and panel to store on save. No conversion happens along the way.
        /// </summary>
        [Description("The value of the normalizer factor trackbar.")]
        [Category("Values")]
        [DefaultValue(1.0f)]
        [Browsable(true)]
        public float NormalizerFactor
        {
            get
            {
                if (normalizerUserControl != null)
                {
                    // With no panel this reports -1, a value SaveSettings would then store as the
                    // factor.
                    return (normalizerUserControl.NormalizerFactor);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (normalizerUserControl != null)
                {
                    normalizerUserControl.NormalizerFactor = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.NormalizerFactor = value;
                }
            }
        }

        /// <summary>
        /// Enables trimming on panel and engine. The noise floor below is what the engine's
        /// NoiseFloor property receives.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean TrimEnabled
        {
            get
            {
                if (trimUserControl != null)
                {
                    return (trimUserControl.EffectEnabled);
                }
                else return (false);
            }
            set
            {
                // set user control
                if (trimUserControl != null)
                {
                    trimUserControl.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.TrimEnabled = value;
                }
            }
        }

        /// <summary>
        /// The noise floor is an int, copied unchanged to the engine's NoiseFloor. Its -1 fallback
        /// stands apart from the -30 designer default.
        /// </summary>
        [Description("The value of the trim factor trackbar.")]
        [Category("Values")]
        [DefaultValue(-30)]
        [Browsable(true)]
        public int TrimNoiseFloor
        {
            get
            {
                if (trimUserControl != null)
                {
                    return (trimUserControl.NoiseFloor);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (trimUserControl != null)
                {
                    trimUserControl.NoiseFloor = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.NoiseFloor = value;
                }
            }
        }

        /// <summary>
        /// The enabled flag for resampling. On load it is restored before the output format.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean ResamplerEnabled
        {
            get
            {
                if (resamplerUserControl != null)
                {
                    return (resamplerUserControl.EffectEnabled);
                }
                else return (false);
            }
            set
            {
                // set user control
                if (resamplerUserControl != null)
                {
                    resamplerUserControl.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.ResamplerEnabled = value;
                }
            }
        }

        /// <summary>
        /// The enum type is cast to an int by SaveSettings and cast back by loadOptionsTabSettings.
        /// </summary>
        [Description("The value of the resampler factor trackbar.")]
        [Category("Values")]
        [DefaultValue(-30)]
        [Browsable(true)]
        public OutputFormatTypes ResamplerOutputFormat
        {
            get
            {
                if (resamplerUserControl != null)
                {
                    // Returns the panel's choice. When LoadSettings forces 44100 Hz 16-bit stereo
                    // on an older OS, this reports the forced format, and SaveSettings then stores
                    // it.
                    return (resamplerUserControl.OutputFormat);
                }
                else return (OutputFormatTypes.SameAsInput);
            }
            // Changing the format here does not update the low-pass trackbar maximum. Only
            // setAudioNormalizerOutputFormat does that.
            set
            {
                // set user control
                if (resamplerUserControl != null)
                {
                    resamplerUserControl.OutputFormat = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.OutputFormat = value;
                }
            }
        }

        /// <summary>
        /// Enables compression on both panel and engine. The other compressor values are sent by
        /// the compressor change handler whenever any of them changes.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean CompressorEnabled
        {
            get
            {
                if (compressorUserControl != null)
                {
                    return (compressorUserControl.EffectEnabled);
                }
                else return (false);
            }
            set
            {
                // set user control
                if (compressorUserControl != null)
                {
                    compressorUserControl.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.CompressorEnabled = value;
                }
            }
        }

        /// <summary>
        /// This and the next four double properties map one to one onto the engine's AttackTime,
        /// ReleaseTime, MakeUpGain, Threshold and Ratio. Each has its own stored setting.
        /// </summary>
        [Description("The value of the CompressorAttackTime trackbar.")]
        [Category("Values")]
        [DefaultValue(0)]
        [Browsable(true)]
        public double CompressorAttackTime
        {
            get
            {
                if (compressorUserControl != null)
                {
                    return (compressorUserControl.AttackTime);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (compressorUserControl != null)
                {
                    compressorUserControl.AttackTime = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.AttackTime = value;
                }
            }
        }

        /// <summary>
        /// Release time is read from the panel on save and restored into the engine first on load.
        /// </summary>
        [Description("The CompressorReleaseTime value.")]
        [Category("Values")]
        [DefaultValue(0)]
        [Browsable(true)]
        public double CompressorReleaseTime
        {
            get
            {
                if (compressorUserControl != null)
                {
                    return (compressorUserControl.ReleaseTime);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (compressorUserControl != null)
                {
                    compressorUserControl.ReleaseTime = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.ReleaseTime = value;
                }
            }
        }

        /// <summary>
        /// Make-up gain has a designer default of 2. At run time the stored value replaces it
        /// during load.
        /// </summary>
        [Description("The CompressorMakeUpGain.")]
        [Category("Values")]
        [DefaultValue(2)]
        [Browsable(true)]
        public double CompressorMakeUpGain
        {
            get
            {
                if (compressorUserControl != null)
                {
                    return (compressorUserControl.MakeUpGain);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (compressorUserControl != null)
                {
                    compressorUserControl.MakeUpGain = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.MakeUpGain = value;
                }
            }
        }

        /// <summary>
        /// Threshold is passed as a double from panel to engine with no scaling in this class.
        /// </summary>
        [Description("The CompressorThreshold.")]
        [Category("Values")]
        [DefaultValue(2)]
        [Browsable(true)]
        public double CompressorThreshold
        {
            get
            {
                if (compressorUserControl != null)
                {
                    return (compressorUserControl.Threshold);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (compressorUserControl != null)
                {
                    compressorUserControl.Threshold = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.Threshold = value;
                }
            }
        }

        /// <summary>
        /// Ratio is restored third among the compressor numbers on load, but any order works
        /// because each engine property is set on its own.
        /// </summary>
        [Description("The CompressorRatio.")]
        [Category("Values")]
        [DefaultValue(2)]
        [Browsable(true)]
        public double CompressorRatio
        {
            get
            {
                if (compressorUserControl != null)
                {
                    return (compressorUserControl.Ratio);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (compressorUserControl != null)
                {
                    compressorUserControl.Ratio = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.Ratio = value;
                }
            }
        }

        /// <summary>
        /// The enabled flag is reported only from the panel, so with no panel SaveSettings stores
        /// false.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean RecordingDelayEnabled
        {
            get
            {
                if (recordingDelayUserControl != null)
                {
                    return (recordingDelayUserControl.EffectEnabled);
                }
                else return (false);
            }
            // Recording delay has no engine counterpart. Its values live only in the panel and the
            // saved settings.
            set
            {
                // set user control
                if (recordingDelayUserControl != null)
                {
                    recordingDelayUserControl.EffectEnabled = value;
                }
            }
        }

        /// <summary>
        /// With no panel this reports -1, and SaveSettings stores that -1 as the delay.
        /// </summary>
        [Description("The value of the RecordingDelay factor trackbar.")]
        [Category("Values")]
        [DefaultValue(-30)]
        [Browsable(true)]
        public Int32 RecordingDelay
        {
            get
            {
                if (recordingDelayUserControl != null)
                {
                    return (recordingDelayUserControl.RecordingDelay);
                }
                else return (-1);
            }
            // Like RecordingDelayEnabled, this value reaches only the panel and is persisted by
            // SaveSettings.
            set
            {
                // set user control
                if (recordingDelayUserControl != null)
                {
                    recordingDelayUserControl.RecordingDelay = value;
                }
            }
        }

        /// <summary>
        /// Enables fading on both panel and engine. On load only the panel is set; the engine gets
        /// the value through the fade panel's handler.
        /// </summary>
        [Description("Indicates whether this effect is enabled.")]
        [Category("Values")]
        [DefaultValue(true)]
        [Browsable(true)]
        public Boolean FadeInOutEnabled
        {
            get
            {
                if (fadeInOutUserControl != null)
                {
                    return (fadeInOutUserControl.EffectEnabled);
                }
                else return (false);
            }
            set
            {
                // set user control
                if (fadeInOutUserControl != null)
                {
                    fadeInOutUserControl.EffectEnabled = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.FadeInOutEnabled = value;
                }
            }
        }

        /// <summary>
        /// Fade-in length as an int. The setter writes the engine's FadeIn directly.
        /// </summary>
        [Description("The value of the FadeIn factor trackbar.")]
        [Category("Values")]
        [DefaultValue(-30)]
        [Browsable(true)]
        public Int32 FadeIn
        {
            get
            {
                if (fadeInOutUserControl != null)
                {
                    return (fadeInOutUserControl.FadeIn);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (fadeInOutUserControl != null)
                {
                    fadeInOutUserControl.FadeIn = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.FadeIn = value;
                }
            }
        }

        /// <summary>
        /// Fade-out length as an int, handled the same way as FadeIn.
        /// </summary>
        [Description("The value of the FadeOut factor trackbar.")]
        [Category("Values")]
        [DefaultValue(-30)]
        [Browsable(true)]
        public Int32 FadeOut
        {
            get
            {
                if (fadeInOutUserControl != null)
                {
                    return (fadeInOutUserControl.FadeOut);
                }
                else return (-1);
            }
            set
            {
                // set user control
                if (fadeInOutUserControl != null)
                {
                    fadeInOutUserControl.FadeOut = value;
                }

                // set normalizer
                if (normalizer != null)
                {
                    normalizer.FadeOut = value;
                }
            }
        }

        // --------------------------------------------------------------------------------------------------------------
        #endregion

        #region Constructors
        // ---------------------------------------------------------------------------------------------------------------
        public UserControlNormalizerSettings()
        {
            String debugString = "::UserControlNormalizerSettings";
            // Tracing happens before InitializeComponent, so the entry is logged even if building
            // the child panels throws.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);

            // The child panels are created here. initializeLocale writes to them and would throw a
            // NullReferenceException if it ran first.
            InitializeComponent();
            // The locale step only sets effect names and descriptions. It does not touch values,
            // so it has no effect on what is stored or sent to the engine.
            initializeLocale();
            // The event handler delegates must exist before a Normalizer is assigned. Otherwise
            // null handlers would be subscribed.
            initializeProperties();
        }
        // --------------------------------------------------------------------------------------------------------------
        #endregion

        #region Protected Methods
        // --------------------------------------------------------------------------------------------------------------

        /// <summary>
        /// Loads saved application settings
        /// </summary>
        protected void LoadSettings()
        {
            String debugString = "::LoadSettings";
            // Logged before any work, so a failure caught below can be matched to this entry in
            // the trace.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);

            // ------------------------------------------------------------------------------------
            try
            {
                // Stored values are applied first so the OS checks below override them instead of
                // being overwritten. If this call throws, control jumps to the catch and the OS
                // overrides are skipped as well.
                loadOptionsTabSettings();

                // Major version 6 and above covers Vista and later. The override only runs when
                // both the setting and an older OS apply.
                this.useXpDefaults = global::NAudioControls.Properties.Settings.Default.SettingUseXpDefaults;

                // Windows XP default values
                if ((useXpDefaults) && (Environment.OSVersion.Version.Major < 6))
                {
                    #region Turn on ReSample feature with the following specifications:
                    // ----------------------------------------------------------------
                    if (normalizer.ResamplerEnabled == false)
                    {
                        // The test reads the engine, which at this point holds the stored flag
                        // copied in by loadOptionsTabSettings. Here the panel is set before the
                        // engine, the reverse of the load step, but both end up true.
                        resamplerUserControl.EffectEnabled = true;
                        normalizer.ResamplerEnabled = true;
                    }
                    // --------------------------------------------
                    // Output format: 44100 Hz, 16 bit, stereo
                    // --------------------------------------------
                    if (resamplerUserControl.OutputFormat != OutputFormatTypes.Pcm44100Hz16bitStereo)
                    {
                        // The engine format is set first so the low-pass trackbar maximum is
                        // recalculated for 44100 Hz (22050) before the panel shows the format.
                        setAudioNormalizerOutputFormat(OutputFormatTypes.Pcm44100Hz16bitStereo);
                        // The block is skipped when the panel already shows 44100 Hz 16-bit
                        // stereo. In that case the engine matches too, because
                        // loadOptionsTabSettings copied the engine's format into the panel.
                        resamplerUserControl.OutputFormat = OutputFormatTypes.Pcm44100Hz16bitStereo;
                    }
                    // --------------------------------------------
                    // Prevents user from changing ReSampler
                    // feature when using XP
                    // --------------------------------------------
                    resamplerUserControl.Disable();
                    // ----------------------------------------------------------------
                    #endregion // ReSample

                    #region Turn off Low Pass Filter Feature
                    // ----------------------------------------------------------------
                    if (normalizer.LowPassFilterEnabled == true)
                    {
                        // The engine is switched off first, and the panel then copies the engine's
                        // value rather than a literal.
                        normalizer.LowPassFilterEnabled = false;
                        // After this the panel and the engine both report false, so the next
                        // SaveSettings stores the low-pass filter as off.
                        filterBaseUserControlLpf.EffectEnabled = normalizer.LowPassFilterEnabled;
                    }
                    // --------------------------------------------
                    // Prevents user from changing Low Pass Filter
                    // feature when using XP
                    // --------------------------------------------
                    filterBaseUserControlLpf.Disable();
                    // ----------------------------------------------------------------
                    #endregion // Low Pass Filter
                } // -- if ((useXpDefaults) && (Environment.OSVersion.Version.Major < 6))
            }
            catch (Exception ex)
            {
                // The full exception text is logged and nothing is rethrown. The control keeps
                // whatever values were applied before the failure.
                Debugging.TRACE_EVENT(TraceEventType.Error, CommonLibraryTraceEventIDs.Error, className + debugString + ": Error loading settings: " + ex.ToString());
            }
            // ------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Saves application settings
        /// </summary>
        protected void SaveSettings()
        {
            // Reads every value from the panels, not the engine, so a value that only exists in
            // the engine (Mix) is not stored. Errors are logged and swallowed, and Save() is
            // skipped when any assignment throws.
            String debugString = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // Every read below goes through a public property. A missing panel therefore yields
            // its fallback (false, -1 or SameAsInput), and that fallback is what gets stored.
            try
            {
                // Low-pass values are read from the panel. If the panel kept a cutoff lower than a
                // raw value the engine received, the panel's value is the one saved.
                NAudio.DataManager.Instance.SettingLowPassFilterEnabled = this.LowPassFilterEnabled;
                NAudio.DataManager.Instance.SettingLowPassFilterCutoffFrequency = this.LowPassFilterCutoffFrequency;
                NAudio.DataManager.Instance.SettingLowPassFilterQ = this.LowPassFilterQ;
                NAudio.DataManager.Instance.SettingLowPassFilterCount = this.LowPassFilterCount;

                // High-pass values are saved under their own keys, apart from the low-pass ones.
                NAudio.DataManager.Instance.SettingHighPassFilterEnabled = this.HighPassFilterEnabled;
                NAudio.DataManager.Instance.SettingHighPassFilterCutoffFrequency = this.HighPassFilterCutoffFrequency;
                NAudio.DataManager.Instance.SettingHighPassFilterQ = this.HighPassFilterQ;
                NAudio.DataManager.Instance.SettingHighPassFilterCount = this.HighPassFilterCount;

                NAudio.DataManager.Instance.SettingNormalizerEnabled = this.NormalizerEnabled;
                NAudio.DataManager.Instance.SettingNormalizerFactor = this.NormalizerFactor;

                NAudio.DataManager.Instance.SettingTrimEnabled = this.TrimEnabled;
                NAudio.DataManager.Instance.SettingTrimNoiseFloor = this.TrimNoiseFloor;

                // The enabled flag and the format are saved separately, matching the two separate
                // steps that restore them.
                NAudio.DataManager.Instance.SettingResamplerEnabled = this.ResamplerEnabled;
                // The enum is stored as its integer value. loadOptionsTabSettings casts it back,
                // so renumbering OutputFormatTypes would change what old saved settings mean.
                NAudio.DataManager.Instance.SettingResamplerOutputFormat = (int)this.ResamplerOutputFormat;

                // Six compressor values are saved here; none of them is the Mix value.
                NAudio.DataManager.Instance.SettingCompressionMakeUpGain = this.CompressorMakeUpGain;
                NAudio.DataManager.Instance.SettingCompressionEnabled = this.CompressorEnabled;
                NAudio.DataManager.Instance.SettingCompressorRatio = this.CompressorRatio;
                NAudio.DataManager.Instance.SettingCompressorThreshold = this.CompressorThreshold;
                NAudio.DataManager.Instance.SettingCompressorAttackTime = this.CompressorAttackTime;
                NAudio.DataManager.Instance.SettingCompressorReleaseTime = this.CompressorReleaseTime;

                // These two values exist only on the recording delay panel, so the panel is the
                // only source they can be saved from.
                NAudio.DataManager.Instance.SettingRecordingDelayEnabled = this.RecordingDelayEnabled;
                NAudio.DataManager.Instance.SettingRecordingDelay = this.RecordingDelay;

                // Fade values come from the panel. A change made on the engine alone is not saved
                // unless it was also copied to the panel.
                NAudio.DataManager.Instance.SettingFadeInOutEnabled = this.FadeInOutEnabled;
                NAudio.DataManager.Instance.SettingFadeIn = this.FadeIn;
                NAudio.DataManager.Instance.SettingFadeOut = this.FadeOut;

                NAudio.DataManager.Instance.Save();
            }
            catch (Exception ex)
            {
                // Logged and swallowed so that a failed save does not interrupt the caller,
                // including dispose.
                Debugging.TRACE_EVENT(TraceEventType.Error, CommonLibraryTraceEventIDs.Error, className + debugString + ": Error saving settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">A EventArgs that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            String debugString = "::OnLoad";
            // Traced before base.OnLoad, so the entry is logged even if loading fails later.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);

            // The base Load runs first, then the saved settings. The Normalizer must already be
            // assigned by this point.
            base.OnLoad(e);

            // Anything that base.OnLoad triggers runs before the stored settings are applied, so
            // it sees the values the designer set.
            LoadSettings();
        }
        // --------------------------------------------------------------------------------------------------------------
        #endregion // Protected Methods

        #region Private Methods
        // ---------------------------------------------------------------------------------------------------------------

        private void initializeLocale()
        {
            // --------------------------------------------------------------------------------------------------------------
            // GetString
            // --------------------------------------------------------------------------------------------------------------
            this.fadeInOutUserControl.EffectName = StringResourceManager.GetString("StringFadeInOutEffectName");
            
            // The compressor panel gets no text here, and the fade panel gets a name without a
            // description. The other six panels get both, looked up by key from
            // StringResourceManager.
            this.recordingDelayUserControl.EffectName = StringResourceManager.GetString("StringRecordingDelay");
            this.recordingDelayUserControl.EffectDescription = StringResourceManager.GetString("StringRecordingDelayEffectDescription");

            this.normalizerUserControl.EffectName = StringResourceManager.GetString("StringNormalizerEffectName");
            this.normalizerUserControl.EffectDescription = StringResourceManager.GetString("StringNormalizerEffectDescription");

            this.trimUserControl.EffectName = StringResourceManager.GetString("StringTrimEffectName");
            this.trimUserControl.EffectDescription = StringResourceManager.GetString("StringTrimEffectDescription");

            this.resamplerUserControl.EffectName = StringResourceManager.GetString("StringReSamplerEffectName");
            this.resamplerUserControl.EffectDescription = StringResourceManager.GetString("StringReSamplerEffectDescription");

            // Both filter panels share one type and differ only in the resource keys they are
            // given.
            this.filterBaseUserControlHpf.EffectName = StringResourceManager.GetString("StringHPFEffectName");
            this.filterBaseUserControlHpf.EffectDescription = StringResourceManager.GetString("StringHPFEffectDescription");

            this.filterBaseUserControlLpf.EffectName = StringResourceManager.GetString("StringLPFEffectName");
            this.filterBaseUserControlLpf.EffectDescription = StringResourceManager.GetString("StringLPFEffectDescription");
            // --------------------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Only builds the delegates. Subscription happens in the Normalizer setter.
        /// </summary>
        private void initializeProperties()
        {
            String debugString = "::initializeProperties";
            // Runs last in the constructor, after the panels exist and their text is set.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------------------
            eventHandlerProgressChanged = new ProgressChangedEventHandler(backgroundWorkerNormalize_ProgressChanged);
            // Both delegates point at handlers that only trace, so subscribing them to the engine
            // only adds log entries.
            eventHandlerRunWorkerCompleted = new RunWorkerCompletedEventHandler(backgroundWorkerNormalize_RunWorkerCompleted);
            // --------------------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Called from Dispose after base.Dispose, so settings are saved on every Dispose call,
        /// including the finalizer path where disposing is false.
        /// </summary>
        private void dispose()
        {
            String debugString = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // Errors while saving are logged inside SaveSettings and not rethrown, so this call
            // always returns normally.
            SaveSettings();
        }

        /// <summary>
        /// Copies stored values into the engine first, then copies each engine value back into its
        /// panel. This keeps the panel equal to whatever the engine accepted. The output format is
        /// applied before the low-pass cutoff, so the cutoff maximum already matches the current
        /// sample rate when the cutoff is set. Example: a 44100 Hz output gives a maximum of 22050
        /// instead of the designer's 1000.
        /// </summary>
        private void loadOptionsTabSettings()
        {
            String debugString = "::loadOptionsTabSettings";
            // Every engine access below is unguarded. Calling this method with no Normalizer
            // attached throws a NullReferenceException on the first assignment.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            // Get user saved settings 
            // --------------------------------------------------------------------------------------------------
            normalizer.ResamplerEnabled = NAudio.DataManager.Instance.SettingResamplerEnabled;
            // Restoring the enabled flag first means the engine has it before the format change
            // below takes effect.
            resamplerUserControl.EffectEnabled = normalizer.ResamplerEnabled;

            // This goes through the helper, so the low-pass maximum follows the restored sample
            // rate.
            setAudioNormalizerOutputFormat((OutputFormatTypes)NAudio.DataManager.Instance.SettingResamplerOutputFormat);
            // The format is read back from the engine rather than from the stored int, so the
            // panel shows the format the engine ended up with.
            resamplerUserControl.OutputFormat = normalizer.OutputFormat;
            
            // The low-pass flag is set after the format, so by the time the cutoff is restored two
            // lines below, the trackbar maximum is already in place.
            normalizer.LowPassFilterEnabled = NAudio.DataManager.Instance.SettingLowPassFilterEnabled;
            filterBaseUserControlLpf.EffectEnabled = normalizer.LowPassFilterEnabled;

            // Example: a stored cutoff of 7000 at 44100 Hz output. The engine gets 7000, the
            // maximum is already 22050, and the panel then receives 7000 from the engine.
            normalizer.LowPassFilterCutoffFrequency = NAudio.DataManager.Instance.SettingLowPassFilterCutoffFrequency;
            filterBaseUserControlLpf.FilterCutoffFrequency = normalizer.LowPassFilterCutoffFrequency;

            // Q and count do not depend on the output format and only follow the same
            // engine-then-panel pattern.
            normalizer.LowPassFilterQ = NAudio.DataManager.Instance.SettingLowPassFilterQ;
            filterBaseUserControlLpf.FilterQ = normalizer.LowPassFilterQ;

            normalizer.LowPassFilterCount = NAudio.DataManager.Instance.SettingLowPassFilterCount;
            filterBaseUserControlLpf.FilterCount = normalizer.LowPassFilterCount;

            // The high-pass group has no maximum adjustment before it. Its cutoff goes to the
            // panel with whatever range the panel already has.
            normalizer.HighPassFilterEnabled = NAudio.DataManager.Instance.SettingHighPassFilterEnabled;
            filterBaseUserControlHpf.EffectEnabled = normalizer.HighPassFilterEnabled;

            normalizer.HighPassFilterCutoffFrequency = NAudio.DataManager.Instance.SettingHighPassFilterCutoffFrequency;
            filterBaseUserControlHpf.FilterCutoffFrequency = normalizer.HighPassFilterCutoffFrequency;

            normalizer.HighPassFilterQ = NAudio.DataManager.Instance.SettingHighPassFilterQ;
            filterBaseUserControlHpf.FilterQ = normalizer.HighPassFilterQ;

            normalizer.HighPassFilterCount = NAudio.DataManager.Instance.SettingHighPassFilterCount;
            filterBaseUserControlHpf.FilterCount = normalizer.HighPassFilterCount;

            // The normalizer pair restores the enabled flag before the factor, the same order the
            // change handler uses.
            normalizer.NormalizerEnabled = NAudio.DataManager.Instance.SettingNormalizerEnabled;
            normalizerUserControl.EffectEnabled = normalizer.NormalizerEnabled;

            normalizer.NormalizerFactor = NAudio.DataManager.Instance.SettingNormalizerFactor;
            normalizerUserControl.NormalizerFactor = normalizer.NormalizerFactor;

            // The trim pair restores the flag and then the noise floor. The stored name
            // TrimNoiseFloor maps onto the engine's NoiseFloor.
            normalizer.TrimEnabled = NAudio.DataManager.Instance.SettingTrimEnabled;
            trimUserControl.EffectEnabled = normalizer.TrimEnabled;

            normalizer.NoiseFloor = NAudio.DataManager.Instance.SettingTrimNoiseFloor;
            trimUserControl.NoiseFloor = normalizer.NoiseFloor;
            
            // Compressor values load in this order: enabled, make-up gain, ratio, threshold,
            // attack, release. Each engine setter runs before its panel counterpart.
            normalizer.CompressorEnabled = NAudio.DataManager.Instance.SettingCompressionEnabled;
            compressorUserControl.EffectEnabled = normalizer.CompressorEnabled;

            normalizer.MakeUpGain = NAudio.DataManager.Instance.SettingCompressionMakeUpGain;
            compressorUserControl.MakeUpGain = normalizer.MakeUpGain;

            normalizer.Ratio = NAudio.DataManager.Instance.SettingCompressorRatio;
            compressorUserControl.Ratio = normalizer.Ratio;

            normalizer.Threshold = NAudio.DataManager.Instance.SettingCompressorThreshold;
            compressorUserControl.Threshold = normalizer.Threshold;

            normalizer.AttackTime = NAudio.DataManager.Instance.SettingCompressorAttackTime;
            compressorUserControl.AttackTime = normalizer.AttackTime;

            normalizer.ReleaseTime = NAudio.DataManager.Instance.SettingCompressorReleaseTime;
            compressorUserControl.ReleaseTime = normalizer.ReleaseTime;

            // Recording delay and fade values are set on the panels only. Fades reach the engine
            // through the fade panel's change handler, which only applies once a normalizer is
            // attached.
            recordingDelayUserControl.EffectEnabled = NAudio.DataManager.Instance.SettingRecordingDelayEnabled;
            // Recording delay takes its value straight from the store into the panel, with no
            // engine step to round-trip through.
            recordingDelayUserControl.RecordingDelay = NAudio.DataManager.Instance.SettingRecordingDelay;

            fadeInOutUserControl.EffectEnabled = NAudio.DataManager.Instance.SettingFadeInOutEnabled;
            fadeInOutUserControl.FadeIn = NAudio.DataManager.Instance.SettingFadeIn;
            fadeInOutUserControl.FadeOut = NAudio.DataManager.Instance.SettingFadeOut;
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// The low-pass cutoff cannot usefully exceed half the output sample rate. The trackbar
        /// maximum is kept at that limit, e.g. 48000 Hz gives 24000.
        /// </summary>
        private void setAudioNormalizerOutputFormat(OutputFormatTypes outputFormat)
        {
            String debugString = "::setAudioNormalizerOutputFormat";
            // Logged so that each format change made on load, in LoadSettings, or from the
            // resampler panel can be followed in the trace.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            
            // This must come before reading OutputSampleRate, which depends on the format just
            // set.
            normalizer.OutputFormat = outputFormat;
            
            // -------- Update LowPassFilterTrackbar maximum
            int filterMaximum = (int)normalizer.OutputSampleRate / 2;
            // The maximum is only written when it differs, which avoids resetting the trackbar on
            // every format change.
            if (filterBaseUserControlLpf.FilterCutoffFrequencyMaximum != filterMaximum)
            {
                // The cast applies to OutputSampleRate before the division, so halving is integer
                // division: 44100 gives 22050 and 11025 gives 5512. Switching from 48000 to 44100
                // moves the maximum from 24000 to 22050, and switching back restores 24000.
                filterBaseUserControlLpf.FilterCutoffFrequencyMaximum = filterMaximum;
            }
        }
        // ---------------------------------------------------------------------------------------------------------------
        #endregion

        #region Event Handlers
        // --------------------------------------------------------------------------------------------------------------

        private void backgroundWorkerNormalize_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            // Only traced. Progress from the engine is not shown by this control.
            String debugString = "::backgroundWorkerNormalize_ProgressChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
        }

        /// <summary>
        /// Like the progress handler, this only traces. The completion result and any error carried
        /// in e are not inspected.
        /// </summary>
        private void backgroundWorkerNormalize_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            String debugString = "::backgroundWorkerNormalize_RunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
        }
        // --------------------------------------------------------------------------------------------------------------
        #endregion

        #region Effect User Control Event Handlers
        // --------------------------------------------------------------------------------------------------------------

        private void resamplerUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The designer wires these handlers in InitializeComponent, so they can fire before a
            // normalizer is attached. The null guard keeps early changes in the UI only.
            String debugString = "::resamplerUserControl_PropertyChanged";
            // Tracing comes before the null check, so changes made before a normalizer is attached
            // are still logged.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                // Returning here means changes made before attachment are not replayed later. The
                // Normalizer setter then copies engine values into the panels, which replaces
                // them.
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.ResamplerEnabled = resamplerUserControl.EffectEnabled;
            // Passing through the helper keeps the low-pass trackbar maximum in step with each
            // format choice.
            setAudioNormalizerOutputFormat(resamplerUserControl.OutputFormat);
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Any change on the normalizer panel sends both of its values, whichever one actually
        /// changed.
        /// </summary>
        private void normalizerUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            String debugString = "::normalizerUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.NormalizerEnabled = normalizerUserControl.EffectEnabled;
            normalizer.NormalizerFactor = normalizerUserControl.NormalizerFactor;
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Sends the trim flag and noise floor together on any change of the trim panel.
        /// </summary>
        private void trimUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            String debugString = "::trimUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.TrimEnabled = trimUserControl.EffectEnabled;
            normalizer.NoiseFloor = trimUserControl.NoiseFloor;
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Sends all seven compressor values on any single change, so the engine matches the whole
        /// panel after each event.
        /// </summary>
        private void compressorUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            String debugString = "::compressorUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.CompressorEnabled = compressorUserControl.EffectEnabled;
            normalizer.AttackTime = compressorUserControl.AttackTime;
            normalizer.ReleaseTime = compressorUserControl.ReleaseTime;
            normalizer.MakeUpGain = compressorUserControl.MakeUpGain;
            normalizer.Ratio = compressorUserControl.Ratio;
            normalizer.Threshold = compressorUserControl.Threshold;
            // Mix is pushed to the engine here only. It is neither loaded from nor saved to the
            // stored settings.
            normalizer.Mix = compressorUserControl.Mix;
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// This sends the panel's cutoff, whatever limit the panel keeps against
        /// FilterCutoffFrequencyMaximum. The LowPassFilterCutoffFrequency setter, by contrast,
        /// passes the raw value on.
        /// </summary>
        private void filterBaseUserControlLpf_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            String debugString = "::filterBaseUserControlLpf_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.LowPassFilterEnabled = filterBaseUserControlLpf.EffectEnabled;
            normalizer.LowPassFilterCutoffFrequency = filterBaseUserControlLpf.FilterCutoffFrequency;
            normalizer.LowPassFilterQ = filterBaseUserControlLpf.FilterQ;
            normalizer.LowPassFilterCount = filterBaseUserControlLpf.FilterCount;
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Sends all four high-pass values together. No maximum is involved for this filter in this
        /// class.
        /// </summary>
        private void filterBaseUserControlHpf_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            String debugString = "::filterBaseUserControlHpf_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.HighPassFilterEnabled = filterBaseUserControlHpf.EffectEnabled;
            normalizer.HighPassFilterCutoffFrequency = filterBaseUserControlHpf.FilterCutoffFrequency;
            normalizer.HighPassFilterQ = filterBaseUserControlHpf.FilterQ;
            normalizer.HighPassFilterCount = filterBaseUserControlHpf.FilterCount;
            // --------------------------------------------------------------------------------------------------
        }

        /// <summary>
        /// Sends the fade flag and both lengths together. This is how fade values restored on load
        /// reach the engine.
        /// </summary>
        private void fadeInOutUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            String debugString = "::fadeInOutUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
            // --------------------------------------------------------------------------------------------------
            if (normalizer == null)
            {
                return;
            }
            // --------------------------------------------------------------------------------------------------
            normalizer.FadeInOutEnabled = fadeInOutUserControl.EffectEnabled;
            normalizer.FadeIn = fadeInOutUserControl.FadeIn;
            normalizer.FadeOut = fadeInOutUserControl.FadeOut;
            // --------------------------------------------------------------------------------------------------
        }

        private void recordingDelayUserControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The trace name lets panel events be told apart in the log, even though nothing else
            // happens here.
            String debugString = "::recordingDelayUserControl_PropertyChanged";
            // Only traced. Recording delay is read from the panel when saving and never sent to
            // the engine.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);
        }
        // --------------------------------------------------------------------------------------------------------------
        #endregion

        #region Toolstrip Event Handlers
        // --------------------------------------------------------------------------------------------------------------

        private void toolStripStatusLabelRestoreDefaults_Click(object sender, EventArgs e)
        {
            String debugString = "::toolStripStatusLabelRestoreDefaults_Click";
            // Logged on each click, before the user answers the dialog.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibraryTraceEventIDs.Enter, className + debugString);

            String message, title;
            MessageBoxIcon icon;
            MessageBoxButtons buttons;
            DialogResult dialogResult;

            // The prompt text is fixed in English, unlike the panel names, which come from
            // StringResourceManager.
            message = "You are about to overwrite the current options with the default option. Do you want to proceed?";
            title = "Restore Defaults";
            icon = MessageBoxIcon.Question;
            buttons = MessageBoxButtons.YesNoCancel;

            // YesNoCancel offers three answers, and only Yes goes on to the reset.
            dialogResult = ShowMessageDialog(message, title, buttons, icon);

            // No and Cancel both leave the current options untouched.
            if (dialogResult != DialogResult.Yes)
            {
                return;
            }

            // Reset restores the stored defaults, the reload applies them to the engine and
            // panels, and Save persists them. Reordering these steps would save or apply the old
            // values. The XP overrides from LoadSettings are not reapplied here.
            NAudio.DataManager.Instance.Reset();
            // The reload dereferences the engine. If no Normalizer is attached, it throws, and
            // nothing in this handler catches that, so Save below is not reached.
            loadOptionsTabSettings();
            // Save runs after the reload. If the reload throws, the reset values are not persisted
            // by this handler.
            NAudio.DataManager.Instance.Save();
        }
        // --------------------------------------------------------------------------------------------------------------
        #endregion
    }
}
