/*
 * EffectUserControl lays out an enable check box carrying the effect's name, a description label,
 * and a flow panel of value fields. Each subclass adds its fields in its constructor through
 * AddValueControl and exposes typed properties. Getters cast the field's decimal value; setters go
 * through SetValue, which clamps to the field's range. Every field's change event is routed into
 * OnPropertyChanged under the name of the matching property, so one PropertyChanged subscription
 * covers all of an effect's settings. Because the events come from the controls, a setter raises
 * PropertyChanged only when it actually changes the value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CommonLibrary;
using CommonControls.UserControls;
using NAudio.Telvotec.Dsp;

namespace NAudioControls.UserControls.Dsp
{
    /// <summary>
    /// One effect of the normalizer settings: an enable check box titled with the effect's name,
    /// its description, and one numeric field per setting. Every change a user makes (or a
    /// setter makes) raises PropertyChanged with the name of the property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EffectUserControl : UserControlBase, INotifyPropertyChanged
    {
        private const String className = "EffectUserControl";

        private CheckBox checkBoxEffectEnabled;
        private Label labelEffectDescription;
        /// <summary>
        /// Fields are added in pairs of label and control and flow left to right, wrapping as the
        /// width requires.
        /// </summary>
        private FlowLayoutPanel panelValues;

        public event PropertyChangedEventHandler PropertyChanged;

        public EffectUserControl()
        {
            // Layout is suspended while the three children are added, so docking is worked out
            // once at ResumeLayout.
            this.SuspendLayout();
            this.panelValues = new FlowLayoutPanel();
            this.panelValues.Dock = DockStyle.Fill;
            this.panelValues.AutoSize = true;
            this.labelEffectDescription = new Label();
            this.labelEffectDescription.Dock = DockStyle.Top;
            this.labelEffectDescription.AutoSize = true;
            this.checkBoxEffectEnabled = new CheckBox();
            this.checkBoxEffectEnabled.Dock = DockStyle.Top;
            // Raised for changes made by the user and by the EffectEnabled setter alike.
            // CheckedChanged does not fire when the same state is set again.
            this.checkBoxEffectEnabled.CheckedChanged += (sender, e) => OnPropertyChanged("EffectEnabled");
            // Docked children are laid out from the last one added to the first. The check box is
            // therefore on top, the description sits below it, and the Fill panel of values takes
            // the rest.
            this.PanelMain.Controls.Add(this.panelValues);
            this.PanelMain.Controls.Add(this.labelEffectDescription);
            this.PanelMain.Controls.Add(this.checkBoxEffectEnabled);
            this.ResumeLayout(false);
        }

        [Category("Values")]
        [DefaultValue(true)]
        public Boolean EffectEnabled
        {
            get { return this.checkBoxEffectEnabled.Checked; }
            set { this.checkBoxEffectEnabled.Checked = value; }
        }

        [Category("Appearance")]
        public String EffectName
        {
            get { return this.checkBoxEffectEnabled.Text; }
            set { this.checkBoxEffectEnabled.Text = value; }
        }

        [Category("Appearance")]
        public String EffectDescription
        {
            get { return this.labelEffectDescription.Text; }
            set { this.labelEffectDescription.Text = value; }
        }

        /// <summary>
        /// Adds a labelled numeric field whose changes are reported under propertyName.
        /// </summary>
        protected NumericUpDown AddValueControl(String propertyName, String text, Decimal minimum, Decimal maximum, Int32 decimalPlaces)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Text = text;
            NumericUpDown numeric = new NumericUpDown();
            // Setting Minimum lifts the field's initial 0 to the minimum when the minimum is above
            // 0. Example: Ratio (1 to 20) starts at 1, while Threshold (-60 to 0) stays at 0.
            numeric.Minimum = minimum;
            numeric.Maximum = maximum;
            numeric.DecimalPlaces = decimalPlaces;
            // One step equals the last shown digit. Example: 2 decimal places give 10^-2 = 0.01, 1
            // gives 0.1, and 0 gives 1.
            numeric.Increment = decimalPlaces == 0 ? 1 : (Decimal)Math.Pow(10, -decimalPlaces);
            numeric.Width = 70;
            // The captured name must match the public property, because subscribers use it to read
            // the new value back.
            numeric.ValueChanged += (sender, e) => OnPropertyChanged(propertyName);
            this.panelValues.Controls.Add(label);
            this.panelValues.Controls.Add(numeric);
            return numeric;
        }

        /// <summary>
        /// Adds a field of another kind next to the numeric ones.
        /// </summary>
        protected void AddValueControl(Control control)
        {
            // The control's own change event must call OnPropertyChanged, as ResamplerUserControl
            // does; otherwise changes to it go unreported.
            this.panelValues.Controls.Add(control);
        }

        /// <summary>
        /// Writes a value into a numeric field, limited to the field's range.
        /// </summary>
        protected static void SetValue(NumericUpDown numeric, Decimal value)
        {
            // The value is clamped because NumericUpDown.Value throws when set outside Minimum to
            // Maximum. Example: Ratio (1 to 20) given 25 takes 20.
            numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, value));
        }

        protected void OnPropertyChanged(String propertyName)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnPropertyChanged: " + propertyName);

            // The handler is copied to a local so that an unsubscription between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The compressor: attack and release time (ms), threshold (dB), ratio, make-up gain (dB) and
    /// mix (0 dry .. 1 wet).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CompressorUserControl : EffectUserControl
    {
        private NumericUpDown numericAttackTime;
        private NumericUpDown numericReleaseTime;
        private NumericUpDown numericThreshold;
        private NumericUpDown numericRatio;
        private NumericUpDown numericMakeUpGain;
        private NumericUpDown numericMix;

        public CompressorUserControl()
        {
            // Each setting gets a named field with its own range and decimals; the name is what
            // PropertyChanged reports.
            this.numericAttackTime = AddValueControl("AttackTime", "Attack (ms)", 0, 1000, 1);
            this.numericReleaseTime = AddValueControl("ReleaseTime", "Release (ms)", 0, 5000, 1);
            this.numericThreshold = AddValueControl("Threshold", "Threshold (dB)", -60, 0, 1);
            this.numericRatio = AddValueControl("Ratio", "Ratio", 1, 20, 1);
            this.numericMakeUpGain = AddValueControl("MakeUpGain", "Make-up gain (dB)", 0, 40, 1);
            this.numericMix = AddValueControl("Mix", "Mix", 0, 1, 2);
            // Mix starts fully wet. This raises PropertyChanged("Mix") during construction, before
            // any subscriber can have attached.
            this.numericMix.Value = 1;
        }

        /// <summary>
        /// Each setter converts Double to Decimal, which throws OverflowException for NaN, infinity
        /// or magnitudes beyond Decimal's range; finite values are then clamped.
        /// </summary>
        public Double AttackTime { get { return (Double)this.numericAttackTime.Value; } set { SetValue(this.numericAttackTime, (Decimal)value); } }
        public Double ReleaseTime { get { return (Double)this.numericReleaseTime.Value; } set { SetValue(this.numericReleaseTime, (Decimal)value); } }
        public Double Threshold { get { return (Double)this.numericThreshold.Value; } set { SetValue(this.numericThreshold, (Decimal)value); } }
        public Double Ratio { get { return (Double)this.numericRatio.Value; } set { SetValue(this.numericRatio, (Decimal)value); } }
        public Double MakeUpGain { get { return (Double)this.numericMakeUpGain.Value; } set { SetValue(this.numericMakeUpGain, (Decimal)value); } }
        public Double Mix { get { return (Double)this.numericMix.Value; } set { SetValue(this.numericMix, (Decimal)value); } }
    }

    /// <summary>
    /// Fade in at the start and fade out at the end (ms).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FadeInOutUserControl : EffectUserControl
    {
        private NumericUpDown numericFadeIn;
        private NumericUpDown numericFadeOut;

        public FadeInOutUserControl()
        {
            // Whole milliseconds from 0 to 10000, starting at 0, which leaves both fades off.
            this.numericFadeIn = AddValueControl("FadeIn", "Fade in (ms)", 0, 10000, 0);
            this.numericFadeOut = AddValueControl("FadeOut", "Fade out (ms)", 0, 10000, 0);
        }

        public Int32 FadeIn { get { return (Int32)this.numericFadeIn.Value; } set { SetValue(this.numericFadeIn, value); } }
        public Int32 FadeOut { get { return (Int32)this.numericFadeOut.Value; } set { SetValue(this.numericFadeOut, value); } }
    }

    /// <summary>
    /// A high or low pass filter: cutoff frequency (Hz, within its minimum and maximum), Q and
    /// the number of filter stages.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FilterBaseUserControl : EffectUserControl
    {
        private NumericUpDown numericFilterCutoffFrequency;
        private NumericUpDown numericFilterQ;
        private NumericUpDown numericFilterCount;

        public FilterBaseUserControl()
        {
            // The default cutoff range is 1 to 24000 Hz; FilterCutoffFrequencyMinimum and
            // FilterCutoffFrequencyMaximum can narrow or move it.
            this.numericFilterCutoffFrequency = AddValueControl("FilterCutoffFrequency", "Cutoff (Hz)", 1, 24000, 0);
            this.numericFilterQ = AddValueControl("FilterQ", "Q", 0.1M, 10, 2);
            // Between 1 and 8 stages, starting at 1 because the minimum lifts the initial 0.
            this.numericFilterCount = AddValueControl("FilterCount", "Count", 1, 8, 0);
        }

        public Int32 FilterCutoffFrequency { get { return (Int32)this.numericFilterCutoffFrequency.Value; } set { SetValue(this.numericFilterCutoffFrequency, value); } }

        /// <summary>
        /// Raising the minimum above the current cutoff moves the cutoff up with it, which raises
        /// PropertyChanged("FilterCutoffFrequency").
        /// </summary>
        public Int32 FilterCutoffFrequencyMinimum
        {
            get { return (Int32)this.numericFilterCutoffFrequency.Minimum; }
            set { this.numericFilterCutoffFrequency.Minimum = value; }
        }

        /// <summary>
        /// Lowering the maximum below the current cutoff moves the cutoff down with it, which also
        /// raises PropertyChanged.
        /// </summary>
        public Int32 FilterCutoffFrequencyMaximum
        {
            get { return (Int32)this.numericFilterCutoffFrequency.Maximum; }
            set { this.numericFilterCutoffFrequency.Maximum = value; }
        }

        /// <summary>
        /// Q is held to two decimals between 0.1 and 10, and starts at 0.1 because the minimum
        /// lifts the initial 0.
        /// </summary>
        public Single FilterQ { get { return (Single)this.numericFilterQ.Value; } set { SetValue(this.numericFilterQ, (Decimal)value); } }
        public Int32 FilterCount { get { return (Int32)this.numericFilterCount.Value; } set { SetValue(this.numericFilterCount, value); } }
    }

    /// <summary>
    /// Peak normalization: the level (fraction of full scale) the highest sample is brought to.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NormalizerUserControl : EffectUserControl
    {
        private NumericUpDown numericNormalizerFactor;

        public NormalizerUserControl()
        {
            // Example: 0.9 brings the highest sample to 90% of full scale. The field starts at 0.
            this.numericNormalizerFactor = AddValueControl("NormalizerFactor", "Peak level", 0, 1, 2);
        }

        public Single NormalizerFactor { get { return (Single)this.numericNormalizerFactor.Value; } set { SetValue(this.numericNormalizerFactor, (Decimal)value); } }
    }

    /// <summary>
    /// Delay after the microphone button is pressed before recording starts (ms).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RecordingDelayUserControl : EffectUserControl
    {
        private NumericUpDown numericRecordingDelay;

        public RecordingDelayUserControl()
        {
            // Whole milliseconds from 0 to 10000, starting with no delay.
            this.numericRecordingDelay = AddValueControl("RecordingDelay", "Delay (ms)", 0, 10000, 0);
        }

        public Int32 RecordingDelay { get { return (Int32)this.numericRecordingDelay.Value; } set { SetValue(this.numericRecordingDelay, value); } }
    }

    /// <summary>
    /// The output format the input is converted to.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ResamplerUserControl : EffectUserControl
    {
        private ComboBox comboBoxOutputFormat;

        public ResamplerUserControl()
        {
            this.comboBoxOutputFormat = new ComboBox();
            this.comboBoxOutputFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxOutputFormat.Width = 180;
            // Every OutputFormatTypes value is listed in enum order, so any defined value the
            // OutputFormat setter receives is in the list.
            foreach (OutputFormatTypes format in Enum.GetValues(typeof(OutputFormatTypes)))
            {
                this.comboBoxOutputFormat.Items.Add(format);
            }
            this.comboBoxOutputFormat.SelectedItem = OutputFormatTypes.SameAsInput;
            // Attached after the initial selection, so choosing SameAsInput during construction
            // raises nothing.
            this.comboBoxOutputFormat.SelectedIndexChanged += (sender, e) => OnPropertyChanged("OutputFormat");
            // The combo box reports its own changes through the handler above, because this
            // overload does not attach one.
            AddValueControl(this.comboBoxOutputFormat);
        }

        public OutputFormatTypes OutputFormat
        {
            // The cast relies on an item being selected; the constructor selects SameAsInput, so a
            // selection exists from the start.
            get { return (OutputFormatTypes)this.comboBoxOutputFormat.SelectedItem; }
            set { this.comboBoxOutputFormat.SelectedItem = value; }
        }
    }

    /// <summary>
    /// Removes the silence (below the noise floor, dB) at the beginning and end of the audio.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrimUserControl : EffectUserControl
    {
        private NumericUpDown numericNoiseFloor;

        public TrimUserControl()
        {
            // Whole decibels from -96 to 0; the field starts at 0.
            this.numericNoiseFloor = AddValueControl("NoiseFloor", "Noise floor (dB)", -96, 0, 0);
        }

        public Int32 NoiseFloor { get { return (Int32)this.numericNoiseFloor.Value; } set { SetValue(this.numericNoiseFloor, value); } }
    }
}
