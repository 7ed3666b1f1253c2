/*
 * Presents a microphone settings panel: a capture-device combo box filled from the
 * MicrophoneDeviceManager singleton, an input-source combo box used only when the OS major version
 * is below 6, a recording-level meter, an advanced-options control and a debug panel that starts
 * hidden. Changing the device selection asks the manager to acquire that device and rebuilds the
 * input-source list from that device's mixer. The manager's PropertyChanged event is moved onto
 * the UI thread and rebuilds both lists. Load, save and restore-default calls pass through to the
 * manager and child controls, and the event subscription made at construction is removed on
 * disposal.
 */
using System.ComponentModel;

namespace NAudioControls.UserControls.AudioIo
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlMicrophoneSettings : CommonControls.UserControls.UserControlBase
    {
        /// <summary>
        /// Prefix for every trace message in this class; InitializeComponent also uses it as the
        /// control's Name.
        /// </summary>
        private const string className = "UserControlMicrophoneSettings";

        /// <summary>
        /// Designer default for DirectionsText, used only by ResetDirectionsText and
        /// ShouldSerializeDirectionsText; the constructor fills DirectionsText from the string
        /// resources instead.
        /// </summary>
        private const string DEFAULT_DIRECTIONS_TEXT = "Speak normally into the microphone." + "\r\n" + "Adjust the Mic Level slider so that the Clip indicator does not light while speaking into the Mic.";
        /// <summary>
        /// Only the length of this prefix is used: getAudioInputDeviceNumber skips that many
        /// characters (7) before parsing the device number.
        /// </summary>
        private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device ";
        private const NAudio.Telvotec.AudioIo.SampleRatesSupportedType MICROPHONE_DEFAULT_SAMPLE_RATE = NAudio.Telvotec.AudioIo.SampleRatesSupportedType.twentyfourK;
        private const string DEFAULT_TITLE = "Mic Settings";



        #region Properties

        /// <summary>
        /// Read only in OnLoad, so setting it after the control has loaded does not show the debug
        /// panel.
        /// </summary>
        [Description("Indicates whether debug controls are visible")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool DebugMode { get; set; }

        /// <summary>
        /// Copied into labelDirections only in OnLoad, so later changes are not shown until the
        /// control loads again.
        /// </summary>
        [Description("The text describing the directions for this control.")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string DirectionsText { get; set; }

        /// <summary>
        /// Hidden from the designer and property grid because it reflects runtime recording state,
        /// not a design-time setting.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool MicrophoneIsOn
        {
            get { return this.microphoneIsOn; }
            set
            {
                // Acts only on a real change, so setting the same value again does not touch the
                // child controls.
                if (this.microphoneIsOn != value)
                {
                    this.microphoneIsOn = value;
                    // While the microphone is on, the device combo, input combo and advanced
                    // control are disabled so the capture setup cannot change; turning it off
                    // enables them again.
                    SetControlEnableState(this.comboBoxMicrophone, !this.microphoneIsOn);
                    SetControlEnableState(this.comboBoxXpAudioInput, !this.microphoneIsOn);
                    SetControlEnableState(this.userControlMicrophoneAdvanced, !this.microphoneIsOn);
                    // The debug panel receives the state whether it is visible or not.
                    this.userControlMicrophoneDebug.MicrophoneIsOn = value;
                }
            }
        }
        /// <summary>
        /// Backing field; false until a caller sets MicrophoneIsOn.
        /// </summary>
        private bool microphoneIsOn;

        /// <summary>
        /// No state is kept here; the value lives in the advanced child control.
        /// </summary>
        [Description("Gets or sets a value indicating whether PCM is the only compression allowed.")]
        [Category("Values")]
        [DefaultValue(false)]
        public bool PcmCompressionOnly
        {
            get { return this.userControlMicrophoneAdvanced.PcmCompressionOnly; }
            set { this.userControlMicrophoneAdvanced.PcmCompressionOnly = value; }
        }

        /// <summary>
        /// The title is stored only in labelTitle's Text.
        /// </summary>
        [Description("Gets or sets the title text.")]
        [Category("Values")]
        [DefaultValue(DEFAULT_TITLE)]
        public string Title
        {
            get { return this.labelTitle.Text; }
            set { SetControlText(this.labelTitle, value); }
        }

        #endregion Properties



        /// <summary>
        /// Holds the singleton instance taken in initializePropterties; dispose sets it to null
        /// after unsubscribing.
        /// </summary>
        private NAudio.Telvotec.AudioIo.MicrophoneDeviceManager microphoneManager;
        /// <summary>
        /// The delegate is stored so the same instance can be removed from PropertyChanged in
        /// dispose and passed to BeginInvoke when the event arrives on another thread.
        /// </summary>
        private System.EventHandler eventHandlerMicrophoneManagerPropertyChanged;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox comboBoxMicrophone;
        private System.Windows.Forms.Label labelAudioDevice;
        private System.Windows.Forms.Label labelDirections;
        private RecordingLevelUserControl recordingLevelUserControl;
        private System.Windows.Forms.Label labelXpAudioInput;
        private System.Windows.Forms.ComboBox comboBoxXpAudioInput;
        private System.Windows.Forms.Label labelAdvanced;
        private UserControlMicrophoneAdvanced userControlMicrophoneAdvanced;
        private System.Windows.Forms.Label labelTitle;
        private UserControlMicrophoneDebug userControlMicrophoneDebug;



        /// <summary>
        /// InitializeComponent must run first because initializePropterties fills the combo boxes
        /// it creates.
        /// </summary>
        public UserControlMicrophoneSettings()
        {
            string methodName = "::UserControlMicrophoneSettings";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            InitializeComponent();

            initializePropterties();
        }



        /// <summary>
        /// Loads in this order: manager, recording level, advanced options. Each part is skipped if
        /// it is null.
        /// </summary>
        public void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.microphoneManager != null)
            {
                this.microphoneManager.LoadOptionSettings();
            }
            if (this.recordingLevelUserControl != null)
            {
                this.recordingLevelUserControl.LoadOptionSettings();
            }
            if (this.userControlMicrophoneAdvanced != null)
            {
                this.userControlMicrophoneAdvanced.LoadOptionSettings();
            }
        }


        /// <summary>
        /// Saves in the reverse of the load order: advanced options, recording level, then the
        /// manager.
        /// </summary>
        public void SaveOptionSettings()
        {
            string methodName = "::SaveOptionSettings";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.userControlMicrophoneAdvanced != null)
            {
                this.userControlMicrophoneAdvanced.SaveOptionSettings();
            }
            if (this.recordingLevelUserControl != null)
            {
                this.recordingLevelUserControl.SaveOptionSettings();
            }
            if (this.microphoneManager != null)
            {
                this.microphoneManager.SaveOptionSettings();
            }
        }


        /// <summary>
        /// Resets the shared DataManager and then reloads every part from it, so the manager and
        /// child controls show the defaults.
        /// </summary>
        public void RestoreDefaultOptionSettings()
        {
            string methodName = "::RestoreDefaultOptionSettings";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            try
            {
                NAudio.DataManager.Instance.Reset();
                LoadOptionSettings();
            }
            catch (System.Exception Exception)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)CommonLibrary.Debugging.EventID.Error, className + methodName + ": Error restoring default option settings: " + Exception.ToString());
            }
        }





        protected override void OnLoad(System.EventArgs e)
        {
            string methodName = "::OnLoad";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            base.OnLoad(e);
            // Below major version 6 the XP-specific directions are added after a blank line,
            // because only those versions use the input-source combo.
            if (System.Environment.OSVersion.Version.Major < 6)    // XP compatibility
            {
                this.labelDirections.Text = this.DirectionsText + System.Environment.NewLine + System.Environment.NewLine + CommonControls.StringResourceManager.Instance.MicrophoneSettingsDirectionsXp;
            }
            else
            {
                this.labelDirections.Text = this.DirectionsText;
            }

            if (this.DebugMode)
            {
                this.userControlMicrophoneDebug.Visible = true;
            }

            // Forces a layout pass so OnLayout sizes the directions label for its new text.
            this.PerformLayout();
        }


        /// <summary>
        /// Runs on every layout pass. It hides the XP input row on version 6 and later, moves the
        /// advanced row up into its place, and sizes the directions label.
        /// </summary>
        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Returns early while any of these controls is still null, so layout calls made before
            // InitializeComponent finishes do nothing.
            if (this.labelAdvanced == null ||
                this.userControlMicrophoneAdvanced == null ||
                this.labelXpAudioInput == null || this.comboBoxXpAudioInput == null ||
                this.labelAudioDevice == null || this.comboBoxMicrophone == null)
            {
                return;
            }
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                // no need for the XP audio input.
                SetControlEnableState(this.comboBoxXpAudioInput, false);
                SetControlVisibleState(this.comboBoxXpAudioInput, false);
                SetControlEnableState(this.labelXpAudioInput, false);
                SetControlVisibleState(this.labelXpAudioInput, false);
                if (this.labelAdvanced != null && this.labelXpAudioInput != null && this.userControlMicrophoneAdvanced != null && this.comboBoxMicrophone != null)
                {
                    // With the designer values, labelAdvanced moves to (58, 228), the
                    // labelAudioDevice X and the labelXpAudioInput Y, so the advanced row fills
                    // the gap left by the hidden XP row.
                    this.labelAdvanced.Location = new System.Drawing.Point(this.labelAudioDevice.Location.X, this.labelXpAudioInput.Location.Y);
                    // With the designer values, the advanced control moves to (135, 225), the
                    // position of the hidden XP input combo.
                    this.userControlMicrophoneAdvanced.Location = new System.Drawing.Point(this.comboBoxMicrophone.Location.X, this.comboBoxXpAudioInput.Location.Y);
                }
            }
            if (comboBoxMicrophone == null ||
                this.labelDirections == null || this.recordingLevelUserControl == null)
            {
                return;
            }

            // size the directions label
            this.labelDirections.Height = this.recordingLevelUserControl.Height;
            // Makes the label end at the device combo's right edge; with the designer values, 135
            // + 297 - 169 = 263, and the height matches the level meter's 163.
            this.labelDirections.Width = this.comboBoxMicrophone.Location.X + this.comboBoxMicrophone.Width - this.labelDirections.Location.X;
        }





        /// <summary>
        /// Sets the default directions, subscribes to the manager, and fills the combo boxes only
        /// when at least one capture device exists.
        /// </summary>
        private void initializePropterties()
        {
            string methodName = "::initializePropterties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            DirectionsText = CommonControls.StringResourceManager.Instance.MicrophoneSettingsDirections;
            this.microphoneManager = NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance;
            if (this.microphoneManager != null)
            {
                // The delegate is kept in a field so dispose can remove this exact instance.
                this.eventHandlerMicrophoneManagerPropertyChanged = new System.EventHandler(microphoneManager_PropertyChanged);
                this.microphoneManager.PropertyChanged += this.eventHandlerMicrophoneManagerPropertyChanged;
            }
            // NAudio's WaveIn.DeviceCount is the number of capture devices; when it is 0 the
            // control is disabled and the combo boxes are left empty.
            if (NAudio.Wave.WaveIn.DeviceCount > 0)
            {
                comboBoxMicrophoneInitialize();
                comboBoxXpAudioInputInitialize();
            }
            else
            {
                Disable();
            }
        }



        /// <summary>
        /// Removing the handler stops the singleton manager from calling into this control, and
        /// from keeping it reachable, after disposal. Nothing happens unless both the manager and
        /// the delegate are set.
        /// </summary>
        private void dispose()
        {
            string methodName = "::dispose";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.microphoneManager != null && this.eventHandlerMicrophoneManagerPropertyChanged != null)
            {
                this.microphoneManager.PropertyChanged -= this.eventHandlerMicrophoneManagerPropertyChanged;
                this.microphoneManager = null;
                this.eventHandlerMicrophoneManagerPropertyChanged = null;
            }
        }


        /// <summary>
        /// The manager may raise PropertyChanged on any thread, so the combo boxes are rebuilt only
        /// on the UI thread.
        /// </summary>
        private void microphoneManager_PropertyChanged(object sender, System.EventArgs e)
        {
            string methodName = "::microphoneManager_PropertyChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.InvokeRequired)
            {
                try
                {
                    // Posts the same stored delegate to the UI thread; when it runs there,
                    // InvokeRequired is false and the else branch rebuilds the lists.
                    BeginInvoke(this.eventHandlerMicrophoneManagerPropertyChanged, new object[] { sender, e });
                }
                catch (System.Exception Exception)
                {
                    string infoMessage = ": " + "BeginInvoke Exception: " + Exception.ToString();
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)CommonLibrary.Debugging.EventID.Error, className + methodName + infoMessage);
                }
            }
            else
            {
                this.comboBoxMicrophoneInitialize();
                this.comboBoxXpAudioInputInitialize();
            }
        }




        /// <summary>
        /// Rebuilds the device list so that combo item i matches manager.MicrophoneList[i].
        /// comboBoxMicrophone_SelectedIndexChanged relies on this, because it picks the device by
        /// index.
        /// </summary>
        private void comboBoxMicrophoneInitialize()
        {
            string methodName = "::comboBoxMicrophoneInitialize";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            this.comboBoxMicrophone.Items.Clear();

            // Treats a null list and an empty list the same: disables the control and shows the
            // prompt text in place of a selection.
            if (this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0)
            {
                // Warns only on the change from enabled to disabled, so repeated rebuilds with no
                // devices do not repeat the warning.
                if (this.Enabled)
                {
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": No audio devices found.");
                }
                Disable();
                this.comboBoxMicrophone.SelectedIndex = -1;
                this.comboBoxMicrophone.Text = CommonControls.StringResourceManager.Instance.ConnectMicrophone;
            }
            else
            {
                foreach (NAudio.Telvotec.AudioIo.MicrophoneProperties microphoneProperties in this.microphoneManager.MicrophoneList)
                {
                    this.comboBoxMicrophone.Items.Add(microphoneProperties.ToString());
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventID.Information, className + methodName + ": " + microphoneProperties.ToString());
                }
                // Items.Clear has already reset SelectedIndex to -1, so any valid index raises
                // SelectedIndexChanged and acquires that device again. MicrophoneAcquiredIndex
                // must lie between -1 and Count - 1.
                this.comboBoxMicrophone.SelectedIndex = this.microphoneManager.MicrophoneAcquiredIndex;
                Enable();
            }
        }


        /// <summary>
        /// Finds the MicrophoneProperties for the selected combo text. It first tries the parsed
        /// device number as a list index, and accepts that entry only if the product name matches.
        /// Then it takes the first entry with that product name; otherwise it returns null.
        /// </summary>
        private NAudio.Telvotec.AudioIo.MicrophoneProperties getSelectedMicrophoneProperties()
        {
            string methodName = "::getSelectedMicrophoneProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.comboBoxMicrophone == null || this.comboBoxMicrophone.Items.Count < 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": comboBoxMicrophone == null || comboBoxMicrophone.Items.Count < 0");
                return null;
            }
            if (this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0");
                    return null;
            }
            // A null or empty selection makes both parsers throw ArgumentNullException, and that
            // exception is not caught here.
            int deviceNumber = getAudioInputDeviceNumber((string)this.comboBoxMicrophone.SelectedItem);
            string productName = getAudioInputProductName((string)this.comboBoxMicrophone.SelectedItem);

            // first chance - try for the microphone at the proper index.
            if (this.microphoneManager.MicrophoneList.Count > deviceNumber)
            {
                // For the item "Device 2: USB Mic", entry 2 is returned only if its ProductName is
                // "USB Mic". A device number of -1 from a failed parse is less than Count and
                // reaches this index lookup.
                if (this.microphoneManager.MicrophoneList[deviceNumber].ProductName == productName)
                {
                    return this.microphoneManager.MicrophoneList[deviceNumber];
                }
            }
            // second chance - try for any microphone with that name.
            foreach (NAudio.Telvotec.AudioIo.MicrophoneProperties mic in this.microphoneManager.MicrophoneList)
            {
                if (mic.ProductName == productName)
                {
                    return mic;
                }
            }
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": " + productName + " not found.");
            return null;
        }


        /// <summary>
        /// Expects text of the form "Device N: Name". For "Device 2: USB Mic", the part before the
        /// first colon is "Device 2"; skipping the 7-character prefix leaves "2", which parses to
        /// 2.
        /// </summary>
        private int getAudioInputDeviceNumber(string microphoneDescription)
        {
            string methodName = "::getAudioInputDeviceNumber";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (string.IsNullOrEmpty(microphoneDescription))
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": invalid argument.");
                throw new System.ArgumentNullException(className + methodName);
            }
            string[] descriptionTokens = microphoneDescription.Split(':');
            int deviceNumber = -1;
            bool success = false;
            if (descriptionTokens != null && descriptionTokens.Length > 0)
            {
                // Only the length of the prefix is skipped; the skipped characters are not checked
                // against it.
                success = int.TryParse(descriptionTokens[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out deviceNumber);
            }
            if (success == false)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": failed to parse device number integer: " + microphoneDescription);
            }
            // Returns -1 when parsing fails; the failure is only traced.
            return deviceNumber;
        }



        /// <summary>
        /// For "Device 2: USB Mic", token 1 is " USB Mic", and removing its first character gives
        /// "USB Mic". A name that contains a colon keeps only the part before that colon.
        /// </summary>
        private string getAudioInputProductName(string microphoneDescription)
        {
            string methodName = "::getAudioInputProductName";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (string.IsNullOrEmpty(microphoneDescription))
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName + ": invalid argument.");
                throw new System.ArgumentNullException(className + methodName);
            }
            string[] descriptionTokens = microphoneDescription.Split(':');
            string productName = string.Empty;
            if (descriptionTokens != null && descriptionTokens.Length > 0)
            {
                productName = descriptionTokens[1].Remove(0, 1);
            }
            return productName;
        }



        /// <summary>
        /// Fills the XP input combo with the names of the acquired device's wave-in sources that
        /// have a volume control. It does nothing on version 6 and later, or when no microphone has
        /// been acquired.
        /// </summary>
        private void comboBoxXpAudioInputInitialize()
        {
            string methodName = "::comboBoxXpAudioInputInitialize";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (System.Environment.OSVersion.Version.Major >= 6)    // Vista and greater use the audio endpoint API
            {
                return;
            }
            // Returns without clearing, so the list from the previously acquired device stays in
            // place.
            if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
            {
                return;
            }
            this.comboBoxXpAudioInput.Items.Clear();

            // Opens the NAudio mixer whose index is the acquired device's DeviceNumber.
            NAudio.Mixer.Mixer mixer = new NAudio.Mixer.Mixer(this.microphoneManager.MicrophoneAcquired.DeviceNumber);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventID.Information, className + methodName + ": " + mixer.ToString());
            foreach (NAudio.Mixer.MixerLine destination in mixer.Destinations)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventID.Information, className + methodName + ": " + destination.ToString());
                // Only wave-in destinations hold recording sources; all other destinations are
                // traced and skipped.
                if (destination.ComponentType == NAudio.Mixer.MixerLineComponentType.DestinationWaveIn)
                {
                    foreach (NAudio.Mixer.MixerLine source in destination.Sources)
                    {
                        // Keeps only the sources whose target name equals the acquired
                        // microphone's product name.
                        if (source.TargetName != this.microphoneManager.MicrophoneAcquired.ProductName)
                        {
                            continue;
                        }
                        foreach (NAudio.Mixer.MixerControl control in source.Controls)
                        {
                            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventID.Information, className + methodName + ": " + control.ToString());
                            if (control.ControlType != NAudio.Mixer.MixerControlType.Volume)
                            {
                                continue;
                            }
                            // The source name is added once for each volume control it has, so a
                            // source with two volume controls appears twice.
                            this.comboBoxXpAudioInput.Items.Add(source.Name);
                        }
                    }
                }
                // This check runs after each destination, and the item count includes earlier
                // destinations, so the enabled state after the last destination is what stays.
                if (this.comboBoxXpAudioInput.Items.Count > 0)
                {
                    // Selecting index 0 raises SelectedIndexChanged, unless index 0 is already
                    // selected, and the handler passes the input name to the level meter.
                    this.comboBoxXpAudioInput.SelectedIndex = 0;
                    SetControlEnableState(this.comboBoxXpAudioInput, true);
                    SetControlEnableState(this.labelXpAudioInput, true);
                }
                else
                {
                    SetControlEnableState(this.comboBoxXpAudioInput, false);
                    SetControlEnableState(this.labelXpAudioInput, false);
                }
            }
        }



        /// <summary>
        /// Also runs when comboBoxMicrophoneInitialize sets SelectedIndex, not only on user choice.
        /// A negative index, as after the list is cleared, is ignored.
        /// </summary>
        private void comboBoxMicrophone_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string methodName = "::comboBoxMicrophone_SelectedIndexChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.recordingLevelUserControl == null || this.comboBoxMicrophone.SelectedIndex < 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName);
                return;
            }
            // The selected index is used directly as an index into MicrophoneList, which is why
            // the combo items must stay in list order.
            NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance.AcquireMicrophone(NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance.MicrophoneList[this.comboBoxMicrophone.SelectedIndex]);
            // The input-source list depends on the acquired device, so it is rebuilt after each
            // acquisition.
            comboBoxXpAudioInputInitialize();
        }

        private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string methodName = "::comboBoxXpAudioInput_SelectedIndexChanged";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventID.BasicTrace, className + methodName);

            if (this.recordingLevelUserControl == null || this.comboBoxXpAudioInput.SelectedIndex < 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)CommonLibrary.Debugging.EventID.InformationalWarning, className + methodName);
                return;
            }

            // The selected source name is the only value the level meter receives from this combo.
            this.recordingLevelUserControl.XpAudioInput = (string)this.comboBoxXpAudioInput.SelectedItem;
        }



        /// <summary>
        /// The designer finds this Reset/ShouldSerialize pair by name. The reset value is the
        /// constant, not the resource text the constructor sets.
        /// </summary>
        public void ResetDirectionsText()
        {
            this.DirectionsText = DEFAULT_DIRECTIONS_TEXT;
        }

        public bool ShouldSerializeDirectionsText()
        {
            // DirectionsText is written to designer code only when it differs from the constant.
            return (this.DirectionsText != DEFAULT_DIRECTIONS_TEXT);
        }


        public void ResetPcmCompressionOnly()
        {
            this.PcmCompressionOnly = false;
        }

        public bool ShouldSerializePcmCompressionOnly()
        {
            // Written to designer code only when true, because false is the default.
            return this.PcmCompressionOnly;
        }


        public virtual void ResetTitle()
        {
            this.Title = DEFAULT_TITLE;
        }

        /// <summary>
        /// Compares labelTitle's Text with the constant. InitializeComponent sets the title from a
        /// resource string, so the title is written to designer code whenever that string differs
        /// from the constant.
        /// </summary>
        public virtual bool ShouldSerializeTitle()
        {
            return (this.Title != DEFAULT_TITLE);
        }



        /// <summary>
        /// dispose runs after base.Dispose for both values of disposing, so the manager
        /// subscription is removed even when components is null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
            dispose();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDirections = new System.Windows.Forms.Label();
            this.labelAudioDevice = new System.Windows.Forms.Label();
            this.comboBoxMicrophone = new System.Windows.Forms.ComboBox();
            this.labelXpAudioInput = new System.Windows.Forms.Label();
            this.comboBoxXpAudioInput = new System.Windows.Forms.ComboBox();
            this.labelAdvanced = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.userControlMicrophoneAdvanced = new NAudioControls.UserControls.AudioIo.UserControlMicrophoneAdvanced();
            this.recordingLevelUserControl = new NAudioControls.UserControls.AudioIo.RecordingLevelUserControl();
            this.userControlMicrophoneDebug = new NAudioControls.UserControls.AudioIo.UserControlMicrophoneDebug();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.userControlMicrophoneDebug);
            this.PanelMain.Controls.Add(this.labelTitle);
            this.PanelMain.Controls.Add(this.labelAdvanced);
            this.PanelMain.Controls.Add(this.userControlMicrophoneAdvanced);
            this.PanelMain.Controls.Add(this.labelXpAudioInput);
            this.PanelMain.Controls.Add(this.comboBoxXpAudioInput);
            this.PanelMain.Controls.Add(this.recordingLevelUserControl);
            this.PanelMain.Controls.Add(this.comboBoxMicrophone);
            this.PanelMain.Controls.Add(this.labelDirections);
            this.PanelMain.Controls.Add(this.labelAudioDevice);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(442, 279);
            // 
            // labelDirections
            // 
            this.labelDirections.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelDirections.Location = new System.Drawing.Point(169, 28);
            this.labelDirections.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelDirections.Name = "labelDirections";
            this.labelDirections.Padding = new System.Windows.Forms.Padding(8);
            this.labelDirections.Size = new System.Drawing.Size(263, 163);
            this.labelDirections.TabIndex = 3;
            this.labelDirections.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelAudioDevice
            // 
            this.labelAudioDevice.AutoSize = true;
            this.labelAudioDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAudioDevice.Location = new System.Drawing.Point(58, 200);
            this.labelAudioDevice.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAudioDevice.Name = "labelAudioDevice";
            this.labelAudioDevice.Size = new System.Drawing.Size(71, 13);
            this.labelAudioDevice.TabIndex = 4;
            this.labelAudioDevice.Text = CommonControls.StringResourceManager.Instance.AudioDevice;
            // 
            // comboBoxMicrophone
            // 
            this.comboBoxMicrophone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMicrophone.FormattingEnabled = true;
            this.comboBoxMicrophone.Location = new System.Drawing.Point(135, 198);
            this.comboBoxMicrophone.Name = "comboBoxMicrophone";
            this.comboBoxMicrophone.Size = new System.Drawing.Size(297, 21);
            this.comboBoxMicrophone.TabIndex = 5;
            this.comboBoxMicrophone.SelectedIndexChanged += new System.EventHandler(this.comboBoxMicrophone_SelectedIndexChanged);
            // 
            // labelXpAudioInput
            // 
            this.labelXpAudioInput.AutoSize = true;
            this.labelXpAudioInput.Enabled = false;
            this.labelXpAudioInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelXpAudioInput.Location = new System.Drawing.Point(66, 228);
            this.labelXpAudioInput.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelXpAudioInput.Name = "labelXpAudioInput";
            this.labelXpAudioInput.Size = new System.Drawing.Size(61, 13);
            this.labelXpAudioInput.TabIndex = 6;
            this.labelXpAudioInput.Text = CommonControls.StringResourceManager.Instance.AudioInput;
            this.labelXpAudioInput.Visible = false;
            // 
            // comboBoxXpAudioInput
            // 
            this.comboBoxXpAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxXpAudioInput.Enabled = false;
            this.comboBoxXpAudioInput.FormattingEnabled = true;
            this.comboBoxXpAudioInput.Location = new System.Drawing.Point(135, 225);
            this.comboBoxXpAudioInput.Name = "comboBoxXpAudioInput";
            this.comboBoxXpAudioInput.Size = new System.Drawing.Size(297, 21);
            this.comboBoxXpAudioInput.TabIndex = 7;
            this.comboBoxXpAudioInput.Visible = false;
            this.comboBoxXpAudioInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxXpAudioInput_SelectedIndexChanged);
            // 
            // labelAdvanced
            // 
            this.labelAdvanced.AutoSize = true;
            this.labelAdvanced.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAdvanced.Location = new System.Drawing.Point(73, 253);
            this.labelAdvanced.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAdvanced.Name = "labelAdvanced";
            this.labelAdvanced.Size = new System.Drawing.Size(56, 13);
            this.labelAdvanced.TabIndex = 8;
            this.labelAdvanced.Text = CommonControls.StringResourceManager.Instance.Advanced;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(4, 3);
            this.labelTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(82, 17);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = CommonControls.StringResourceManager.Instance.Microphone;
            // 
            // userControlMicrophoneAdvanced
            // 
            this.userControlMicrophoneAdvanced.BackColor = System.Drawing.Color.Transparent;
            this.userControlMicrophoneAdvanced.Location = new System.Drawing.Point(135, 250);
            this.userControlMicrophoneAdvanced.Margin = new System.Windows.Forms.Padding(1);
            this.userControlMicrophoneAdvanced.Name = "userControlMicrophoneAdvanced";
            this.userControlMicrophoneAdvanced.Size = new System.Drawing.Size(297, 21);
            this.userControlMicrophoneAdvanced.TabIndex = 9;
            // 
            // recordingLevelUserControl
            // 
            this.recordingLevelUserControl.BackColor = System.Drawing.Color.Transparent;
            this.recordingLevelUserControl.Location = new System.Drawing.Point(10, 28);
            this.recordingLevelUserControl.Margin = new System.Windows.Forms.Padding(1);
            this.recordingLevelUserControl.MinimumSize = new System.Drawing.Size(65, 124);
            this.recordingLevelUserControl.Name = "recordingLevelUserControl";
            this.recordingLevelUserControl.Size = new System.Drawing.Size(156, 163);
            this.recordingLevelUserControl.TabIndex = 2;
            // 
            // userControlMicrophoneDebug
            // 
            this.userControlMicrophoneDebug.BackColor = System.Drawing.Color.Transparent;
            this.userControlMicrophoneDebug.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlMicrophoneDebug.Location = new System.Drawing.Point(7, 277);
            this.userControlMicrophoneDebug.Margin = new System.Windows.Forms.Padding(1);
            this.userControlMicrophoneDebug.Name = "userControlMicrophoneDebug";
            this.userControlMicrophoneDebug.Size = new System.Drawing.Size(425, 93);
            this.userControlMicrophoneDebug.TabIndex = 10;
            this.userControlMicrophoneDebug.Title = CommonControls.StringResourceManager.Instance.Debug;
            this.userControlMicrophoneDebug.Visible = false;
            // 
            // UserControlMicrophoneSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(442, 279);
            this.Name = className;
            this.Size = new System.Drawing.Size(442, 279);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
