/*
 * Shows a microphone's compression type and sample rate in two linked drop-down lists and keeps
 * them in step with the shared microphone device manager in both directions. When the user picks a
 * value, the matching handler pushes it to the acquired microphone through UpdateProperties. When
 * the manager raises PropertyChanged, the handler moves to the UI thread and either selects the
 * new values or rebuilds both lists. The sample-rate list always depends on the selected
 * compression type, so it is rebuilt after that list whenever the compression changes. Load, Save
 * and RestoreDefault copy the microphone values to and from the persisted option settings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;

namespace NAudioControls.UserControls.AudioIo
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlMicrophoneAdvanced : UserControlBase
    {
        /// <summary>
        /// Prefix for every trace message, joined with each method's "::name" string.
        /// </summary>
        private const string className = "UserControlMicrophoneAdvanced";
        private MicrophoneDeviceManager microphoneManager;
        /// <summary>
        /// Kept in a field so that dispose can unsubscribe exactly this delegate and the handler
        /// can pass itself to BeginInvoke.
        /// </summary>
        private EventHandler microphoneManagerPropertyChangedEventHandler;
        /// <summary>
        /// Kept in a field so the compression handler can detach and reattach this handler around
        /// rebuilding the sample-rate list.
        /// </summary>
        private EventHandler comboBoxMicrophoneSampleRateSelectedIndexChanged;
        private bool pcmCompressionOnly;

        [Description("Gets or sets a value indicating whether PCM is the only compression allowed.")]
        [Category("Values")]
        [DefaultValue(false)]
        public bool PcmCompressionOnly
        {
            get
            {
                return pcmCompressionOnly;
            }
            set
            {
                // The compression list is rebuilt only when the value actually changes. Setting
                // the same value again leaves the current selection alone.
                if (this.pcmCompressionOnly != value)
                {
                    this.pcmCompressionOnly = value;
                    initializeCompressionTypeComboBox();
                }
            }
        }

        public UserControlMicrophoneAdvanced()
        {
            string methodName = "::UserControlMicrophoneAdvanced";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // InitializeComponent must run first, because initializePropterties uses the combo
            // boxes it creates.
            InitializeComponent();
            initializePropterties();
        }

        public void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Nothing is loaded until a microphone has been acquired, because the settings are
            // applied to that microphone and not to the lists.
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                return;
            }
            try
            {
                string compressionType = NAudio.DataManager.Instance.SettingMicrophoneCompressionType;
                // Enum.Parse throws when the stored name is not a member of the enum. The catch
                // below then logs a warning and leaves the microphone unchanged.
                CompressionTypesSupportedType ctEnum = (CompressionTypesSupportedType)Enum.Parse(typeof(CompressionTypesSupportedType), compressionType);
                // The stored setting is a plain int and is cast straight to the enum, so a number
                // that is not a defined member passes through unchecked.
                SampleRatesSupportedType srEnum = (SampleRatesSupportedType)NAudio.DataManager.Instance.SettingMicrophoneSampleRate;
                microphoneManager.MicrophoneAcquired.UpdateProperties(ctEnum, srEnum);
            }
            catch (Exception Exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + Exc.ToString());
            }
        }

        public void SaveOptionSettings()
        {
            string methodName = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                return;
            }
            try
            {
                // The lists hold strings and ints once filled. If the placeholder text is still
                // selected, the int cast below throws and Save is skipped, although the
                // compression setting may already have been assigned.
                NAudio.DataManager.Instance.SettingMicrophoneCompressionType = (string)comboBoxCompressionType.SelectedItem;
                NAudio.DataManager.Instance.SettingMicrophoneSampleRate = (int)comboBoxMicrophoneSampleRate.SelectedItem;
                NAudio.DataManager.Instance.Save();
            }
            catch (Exception Exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + Exc.ToString());
            }
        }

        public void RestoreDefaultOptionSettings()
        {
            string methodName = "::RestoreDefaultOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                // Reset comes first so that LoadOptionSettings reads the default values and
                // applies them to the acquired microphone. The combo boxes are not touched
                // directly here.
                NAudio.DataManager.Instance.Reset();
                LoadOptionSettings();
            }
            catch (Exception Exc)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error restoring default option settings: " + Exc.ToString());
            }
        }

        /// <summary>
        /// prepares properties
        /// </summary>
        private void initializePropterties()
        {
            string methodName = "::initializePropterties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            //Initialize Delegates
            comboBoxMicrophoneSampleRateSelectedIndexChanged = new EventHandler(this.comboBoxMicrophoneSampleRate_SelectedIndexChanged);
            // This handler is attached in code and not by the designer, so that it can be detached
            // and reattached while its list is being rebuilt.
            comboBoxMicrophoneSampleRate.SelectedIndexChanged += comboBoxMicrophoneSampleRateSelectedIndexChanged;
            microphoneManager = MicrophoneDeviceManager.Instance;
            if (microphoneManager == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": microphoneManager == null");
                // Without a manager, no PropertyChanged subscription is made and both lists stay
                // empty as the designer left them.
                return;
            }
            microphoneManagerPropertyChangedEventHandler = new EventHandler(this.microphoneManager_PropertyChanged);
            microphoneManager.PropertyChanged += microphoneManagerPropertyChangedEventHandler;
            // With no wave-in device, the lists are never filled and the control is disabled
            // instead.
            if (WaveIn.DeviceCount > 0)
            {
                initializeCompressionTypeComboBox();
                initializeMicrophoneSampleRateComboBox();
            }
            else // No microphone device available
            {
                Disable();
            }
        }

        /// <summary>
        /// Disposes
        /// </summary>
        private void dispose()
        {
            string methodName = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Only a subscription made by initializePropterties is undone. Clearing the fields
            // afterwards makes a second call return at once.
            if (microphoneManager == null)
            {
                return;
            }
            if (microphoneManagerPropertyChangedEventHandler != null)
            {
                microphoneManager.PropertyChanged -= microphoneManagerPropertyChangedEventHandler;
            }
            microphoneManagerPropertyChangedEventHandler = null;
            microphoneManager = null;
        }

        /// <summary>
        /// event handler for Microphone Manager property changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void microphoneManager_PropertyChanged(object sender, EventArgs e)
        {
            string methodName = "::microphoneManager_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // PropertyChanged may be raised off the UI thread. BeginInvoke queues the same handler
            // through the stored delegate and returns at once, so the rest of this method only
            // runs on the UI thread.
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(microphoneManagerPropertyChangedEventHandler, new object[] { sender, e });
                }
                catch (Exception Exc)
                {
                    string strExc = ": BeginInvoke Exception: " + Exc.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + strExc);
                }
                return;
            }
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                return;
            }
            // An index of -1 means the selected compression text matches no enum name, which is
            // the case while the placeholder item is selected.
            int compressionIndex = getCompressionTypeIndex();
            if (compressionIndex < 0)
            {
                // The lists still hold placeholders from when no microphone was acquired.
                initializeCompressionTypeComboBox();
                initializeMicrophoneSampleRateComboBox();
                updateControlEnableStates();
                return;
            }
            // This compares the enum position returned by getCompressionTypeIndex with the enum's
            // numeric value, so the two match only when the members are numbered in declaration
            // order from zero.
            if (compressionIndex != (int)microphoneManager.MicrophoneAcquired.CompressionType)
            {
                // Changing the selection here raises comboBoxCompressionType_SelectedIndexChanged.
                // That handler returns early because the microphone already has this compression
                // type.
                comboBoxCompressionType.SelectedItem = microphoneManager.MicrophoneAcquired.CompressionType.ToString();
                if (comboBoxCompressionType.SelectedItem == null)
                {
                    // If no entry matches, for example a non-PCM type while PcmCompressionOnly is
                    // set, the last entry is selected instead.
                    comboBoxCompressionType.SelectedIndex = comboBoxCompressionType.Items.Count - 1;
                }
            }
            else if ((int)comboBoxMicrophoneSampleRate.SelectedItem != (int)microphoneManager.MicrophoneAcquired.SampleRate)
            {
                comboBoxMicrophoneSampleRate.SelectedItem = (int)microphoneManager.MicrophoneAcquired.SampleRate;
            }
            updateControlEnableStates();
        }

        /// <summary>
        /// intializes the compression types ComboBox
        /// </summary>
        private void initializeCompressionTypeComboBox()
        {
            string methodName = "::initializeCompressionTypeComboBox";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            comboBoxCompressionType.Items.Clear();
            // The placeholder keeps the list from looking empty until a microphone is acquired.
            // getCompressionTypeIndex reports it as -1.
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                comboBoxCompressionType.Items.Add("Compression Type");
                return;
            }
            string[] names = Enum.GetNames(typeof(CompressionTypesSupportedType));
            foreach (string name in names)
            {
                // With PcmCompressionOnly set, only the PCM name is added. The list then has one
                // entry even though the enum has more names.
                if (PcmCompressionOnly && name != CompressionTypesSupportedType.PCM.ToString())
                {
                    continue;
                }
                comboBoxCompressionType.Items.Add(name);
            }
            // Selecting an item raises the compression handler. In the case above, a non-PCM
            // microphone makes the fallback pick "PCM" at index 0, and the handler then pushes PCM
            // to the device.
            comboBoxCompressionType.SelectedItem = microphoneManager.MicrophoneAcquired.CompressionType.ToString();
            if (comboBoxCompressionType.SelectedItem == null)
            {
                comboBoxCompressionType.SelectedIndex = comboBoxCompressionType.Items.Count - 1;
            }
        }

        /// <summary>
        /// initializates the sample rates based on choosen compression type
        /// </summary>
        private void initializeMicrophoneSampleRateComboBox()
        {
            string methodName = "::initializeMicrophoneSampleRateComboBox";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            comboBoxMicrophoneSampleRate.Items.Clear();
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                comboBoxMicrophoneSampleRate.Items.Add("Sample Rate");
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": microphoneManager == null || microphoneManager.MicrophoneAcquired == null");
                return;
            }
            int compressionTypeIndex = getCompressionTypeIndex();
            if (compressionTypeIndex < 0)
            {
                comboBoxMicrophoneSampleRate.Items.Add("Sample Rate");
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": getCompressionTypeIndex < 0");
                return;
            }
            // CompressionTypeSampleRates is indexed by the compression type's position in
            // Enum.GetNames, not by its position in the combo box. Each rate is added as its int
            // value, which the handlers later map back to the enum.
            SampleRatesSupportedType[] sampleRates = microphoneManager.MicrophoneAcquired.CompressionTypeSampleRates[compressionTypeIndex];
            foreach (SampleRatesSupportedType sampleRate in sampleRates)
            {
                comboBoxMicrophoneSampleRate.Items.Add((int)sampleRate);
            }
            // If the microphone's rate is not offered for this compression type, the last and
            // presumably highest rate is selected instead.
            comboBoxMicrophoneSampleRate.SelectedItem = (int)microphoneManager.MicrophoneAcquired.SampleRate;
            if (comboBoxMicrophoneSampleRate.SelectedItem == null)
            {
                comboBoxMicrophoneSampleRate.SelectedIndex = comboBoxMicrophoneSampleRate.Items.Count - 1;
            }
        }

        /// <summary>
        /// updates control enable states, since there are multiple controls, this is a separate function
        /// </summary>
        private void updateControlEnableStates()
        {
            string methodName = "::updateControlEnableStates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            bool state = true;
            // Both lists are enabled only while a microphone is acquired, otherwise both are
            // disabled.
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                state = false;
            }
            // The combo boxes live inside PanelMain, so its children are scanned.
            foreach (Control control in this.PanelMain.Controls)
            {
                // Only combo boxes and numeric inputs are switched, so any other children of
                // PanelMain keep their state.
                if (control is ComboBox || control is NumericUpDown)
                {
                    SetControlEnableState(control, state);
                }
            }
        }

        /// <summary>
        /// gets the index of the compression ComboBox that is currently selected
        /// </summary>
        /// <returns></returns>
        private int getCompressionTypeIndex()
        {
            string methodName = "::getCompressionTypeIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // The loop returns the position in the full enum name list. With PcmCompressionOnly
            // set, combo index 0 can therefore map to a larger number, such as 2 if PCM is the
            // third name.
            string[] compressionTypes = Enum.GetNames(typeof(CompressionTypesSupportedType));
            for (int i = 0; i < compressionTypes.Length; i++)
            {
                if (compressionTypes[i] == (string)comboBoxCompressionType.SelectedItem)
                {
                    return i;
                }
            }
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            return -1;
        }

        /// <summary>
        /// event handler for the compression types selected index change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxCompressionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string methodName = "::comboBoxCompressionType_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": microphone not acquired.");
                return;
            }
            // If the selection already matches the microphone, the handler returns at once. This
            // is what stops the echo when the property-change handler sets the selection itself.
            if (microphoneManager.MicrophoneAcquired.CompressionType.ToString() == (string)comboBoxCompressionType.SelectedItem)
            {
                return;
            }
            CompressionTypesSupportedType compressionType = (CompressionTypesSupportedType)Enum.Parse(typeof(CompressionTypesSupportedType), (string)comboBoxCompressionType.SelectedItem);
            // The sample-rate handler is detached while the list is rebuilt, so that the rebuild's
            // own selection does not push a rate paired with the old compression type.
            comboBoxMicrophoneSampleRate.SelectedIndexChanged -= comboBoxMicrophoneSampleRateSelectedIndexChanged;
            initializeMicrophoneSampleRateComboBox();
            comboBoxMicrophoneSampleRate.SelectedIndexChanged += comboBoxMicrophoneSampleRateSelectedIndexChanged;
            // The int shown in the list is converted back to the enum by name. The rate and the
            // compression type are then sent together in one UpdateProperties call.
            string sampleRateName = Enum.GetName(typeof(SampleRatesSupportedType), (int)comboBoxMicrophoneSampleRate.SelectedItem);
            SampleRatesSupportedType sampleRateType = (SampleRatesSupportedType)Enum.Parse(typeof(SampleRatesSupportedType), sampleRateName);
            microphoneManager.MicrophoneAcquired.UpdateProperties(compressionType, sampleRateType);
        }

        /// <summary>
        /// event handler for the sample rates selected index changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxMicrophoneSampleRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            string methodName = "::comboBoxMicrophoneSampleRate_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": microphone not acquired.");
                return;
            }
            string sampleRateName = Enum.GetName(typeof(SampleRatesSupportedType), (int)comboBoxMicrophoneSampleRate.SelectedItem);
            SampleRatesSupportedType objectEnum = (SampleRatesSupportedType)Enum.Parse(typeof(SampleRatesSupportedType), sampleRateName);
            // If the rate is unchanged, no update is sent. This avoids a loop when the selection
            // was set from a property change.
            if (microphoneManager.MicrophoneAcquired.SampleRate == objectEnum)
            {
                return;
            }
            microphoneManager.MicrophoneAcquired.UpdateProperties(objectEnum);
        }

        /// <summary>
        /// Together with ShouldSerializePcmCompressionOnly, this follows the WinForms designer
        /// convention: the property is written to designer code only when it is true, and Reset
        /// restores the default of false.
        /// </summary>
        public void ResetPcmCompressionOnly()
        {
            this.PcmCompressionOnly = false;
        }

        public bool ShouldSerializePcmCompressionOnly()
        {
            return this.PcmCompressionOnly;
        }

        //** Begin Generated Code **
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // This runs after the base disposal so that the subscription on the shared manager is
            // dropped and the manager no longer refers to this control.
            dispose();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxCompressionType = new System.Windows.Forms.ComboBox();
            this.comboBoxMicrophoneSampleRate = new System.Windows.Forms.ComboBox();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.comboBoxMicrophoneSampleRate);
            this.PanelMain.Controls.Add(this.comboBoxCompressionType);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(297, 21);
            this.PanelMain.TabIndex = 0;
            //
            // comboBoxCompressionType
            // 
            this.comboBoxCompressionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCompressionType.FormattingEnabled = true;
            this.comboBoxCompressionType.Location = new System.Drawing.Point(0, 0);
            this.comboBoxCompressionType.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.comboBoxCompressionType.Name = "comboBoxCompressionType";
            this.comboBoxCompressionType.Size = new System.Drawing.Size(182, 21);
            this.comboBoxCompressionType.TabIndex = 1;
            this.comboBoxCompressionType.SelectedIndexChanged += new System.EventHandler(this.comboBoxCompressionType_SelectedIndexChanged);
            // 
            // comboBoxMicrophoneSampleRate
            // 
            this.comboBoxMicrophoneSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMicrophoneSampleRate.FormattingEnabled = true;
            this.comboBoxMicrophoneSampleRate.Location = new System.Drawing.Point(188, 0);
            this.comboBoxMicrophoneSampleRate.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.comboBoxMicrophoneSampleRate.Name = "comboBoxMicrophoneSampleRate";
            this.comboBoxMicrophoneSampleRate.Size = new System.Drawing.Size(109, 21);
            this.comboBoxMicrophoneSampleRate.TabIndex = 2;
            // 
            // UserControlMicrophoneAdvanced
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = className;
            this.Size = new System.Drawing.Size(297, 21);
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds CompressionTypesSupportedType names as strings, or the placeholder "Compression
        /// Type" when no microphone is acquired.
        /// </summary>
        private ComboBox comboBoxCompressionType;
        /// <summary>
        /// Holds sample rates as boxed ints, or the placeholder string "Sample Rate", which the int
        /// casts in the handlers and in SaveOptionSettings cannot read.
        /// </summary>
        private ComboBox comboBoxMicrophoneSampleRate;        
    }
}
