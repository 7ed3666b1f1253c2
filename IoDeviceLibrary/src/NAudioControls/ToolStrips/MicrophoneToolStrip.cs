using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using NAudio.Telvotec.AudioIo;
using NAudio.Mixer;
using NAudio.Wave;

using CommonControls.Components.ToolStripControlHosts;
using CommonControls.ToolStrips;
using CommonLibrary;

namespace NAudioControls.ToolStrips
{
    /// <summary>
    /// A tool strip that selects a microphone, sets its input level with a slider, and shows a live
    /// peak meter. Before major version 6 it also offers a mixer input.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    [ComVisible(false)]
    public class MicrophoneToolStrip : ToolStripBase
    {
        #region Private Class Variables

        private const String className = "MicrophoneToolStrip";
        /// <summary>
        /// This is also the trackbar maximum, so levels range from 0 to 100 percent.
        /// </summary>
        private const Int32 DEFAULT_VOLUME = 100;
        /// <summary>
        /// Its length, seven characters, is how much getAudioInputDeviceNumber skips before the
        /// number.
        /// </summary>
        private const String DEFAULT_DEVICE_INDEX_PREFIX = "Device ";

        private EventHandler eventHandlerMicrophoneManagerPropertyChanged;

        private MicrophoneDeviceManager microphoneManager;
        private UnsignedMixerControl volumeControl;
        private Double microphoneLevel;
        private Single lastPeak;
        private EventHandler<CommonLibrary.MaxSampleEventArgs> eventHandlerMicrophoneManagerMaximumCalculated;
        private String xpAudioInput;

        private MicrophoneProperties currentMicrophoneProperties;

        private ToolStripLabel labelTitle;
        private ToolStripControlHostAsynchronousTrackBar asynchronousTrackBar;
        private ToolStripControlHostProgressBar progressBar;
        private TschProgressBarFastResponse progressBarFastResponse;
        private ToolStripControlHostComboBox comboBoxMicrophone;
        private ToolStripControlHostComboBox comboBoxXpAudioInput;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Public Class Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public MicrophoneToolStrip()
        {
            String procedureName = "::MicrophoneToolStrip";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            InitializeComponent();

            initializeProperties();
        }

        /// <summary>
        /// Disables the checkboxes, labels and trackbars.
        /// </summary>
        public override void Disable()
        {
            String procedureName = "::Disable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            foreach (ToolStripItem item in this.Items)
            {
                // enable only labelTitle
                if (item == this.labelTitle)
                {
                    // The title label stays enabled so the strip stays readable while disabled.
                    SetControlEnableState(item, true);
                }
                else
                {
                    SetControlEnableState(item, false);
                }
            }
        }

        /// <summary>
        /// Enables the checkboxes, labels and trackbars.
        /// </summary>
        public override void Enable()
        {
            String procedureName = "::Enable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            foreach (ToolStripItem item in this.Items)
            {
                SetControlEnableState(item, true);
            }
        }

        /// <summary>
        /// Reads the stored settings file, and updates the corresponding properties in the class.
        /// </summary>
        public override void LoadSettings()
        {
            String procedureName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            base.LoadSettings();

            // The drop-down widths are measured again here, with the items already present.
            setComboBoxDropDownWidth(comboBoxMicrophone);
            setComboBoxDropDownWidth(comboBoxXpAudioInput);

            try
            {
                // Going through the property pushes the loaded level to the device and slider when
                // it differs.
                this.MicrophoneLevel = NAudio.DataManager.Instance.SettingMicrophoneLevel;

                this.LoadLocation();

                this.Visible = NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripVisible;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Stores the current properties settings.
        /// </summary>
        public override void SaveSettings()
        {
            String procedureName = "::SaveSettings";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            try
            {
                NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripVisible = this.Visible;
                this.SaveLocation();
                // Both settings stores are saved separately; an exception in the first skips
                // saving the level.
                NAudioControls.Properties.Settings.Default.Save();

                NAudio.DataManager.Instance.SettingMicrophoneLevel = this.MicrophoneLevel;
                NAudio.DataManager.Instance.Save();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + ": Error saving settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the stored settings file, and updates the corresponding property in the class.
        /// </summary>
        public override void LoadLocation()
        {
            String procedureName = "::LoadLocation";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            this.SavedLocation = NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation;

            base.LoadLocation();
        }

        /// <summary>
        /// Stores the current Location setting.
        /// </summary>
        public override void SaveLocation()
        {
            String procedureName = "::SaveLocation";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // A location of PointZero is not stored, so the last real position is kept.
            if (this.Location != ToolStripBase.PointZero)
            {
                NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation = this.Location;

                base.SaveLocation();
            }
        }

        /// <summary>
        /// Performs control initialization elements.
        /// </summary>
        protected override void OnCreateControl()
        {
            String procedureName = "::OnCreateControl";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            base.OnCreateControl();

            // do not do anything more is an Null Reference exception will occur
            if (this.comboBoxXpAudioInput == null || this.comboBoxMicrophone == null) { return; }

            // Version 6.0 is Vista; from Vista on the XP audio input combobox is not used
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // remove the combobox
                SetControlEnableState(this.comboBoxXpAudioInput, false);
                // From major version 6 on, the mixer-input combo box is disabled and hidden, and
                // the volume control is obtained without a mixer input name.
                SetControlVisibleState(this.comboBoxXpAudioInput, false);
            }
        }

        #endregion

        #region Protected Class Variables

        /// <summary>
        /// Determines the current level of the input peak sample (in percent).
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected Int32 CurrentInputLevel
        {
            get
            {
                // The peak is taken as a fraction and truncated to a whole percent; 0.737 gives
                // 73.
                return (Int32)(this.lastPeak * 100);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control has input focus.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override Boolean Focused
        {
            get
            {
                try
                {
                    // The non-short-circuit | reads both values; any exception reports the strip
                    // as not focused.
                    return base.Focused | this.comboBoxMicrophone.Focused;
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, "MicrophoneToolStrip::Focused.get: " + e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// The current microphone level setting (in percent).
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected Double MicrophoneLevel
        {
            get
            {
                return this.microphoneLevel;
            }

            set
            {
                // Equal values are skipped. Writing the trackbar Value raises ValueChanged, which
                // sets this property again with the same number, so this check is what ends that
                // round trip.
                if (this.microphoneLevel != value)
                {
                    this.setMicrophoneLevel(value);
                }
            }
        }


        /// <summary>
        /// Specifies the microphone input when the operating system platform
        /// is Windows XP.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected String XpAudioInput
        {
            get
            {
                return this.xpAudioInput;
            }

            set
            {
                if (this.xpAudioInput != value)
                {
                    this.setXpAudioInput(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current size for the ToolStripSize.
        /// </summary>
        public override ToolStripSizeType ToolStripSize
        {
            get
            {
                return base.ToolStripSize;
            }

            set
            {
                if (base.ToolStripSize != value)
                {
                    setToolStripSize(value);
                }
            }
        }

        #endregion

        #region Protected Class Methods

        /// <summary>
        /// Minimum size for the tool strip when in small mode.
        /// </summary>
        private static Size MINIMUM_SIZE_SMALL = new Size(277, 31);

        /// <summary>
        /// Returns the minimum size of the ToolStrip, based on the current ToolStripSize.
        /// </summary>
        /// <returns>
        /// A Size object which specifies the minimum size of the size type of this ToolStrip.
        /// </returns>
        protected override Size GetMinimumSize()
        {
            String procedureName = "::GetMinimumSize";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            switch (this.ToolStripSize)
            {
                case ToolStripSizeType.small:
                    // Only the small size has its own minimum; every other size uses the base
                    // minimum.
                    return MINIMUM_SIZE_SMALL;
                case ToolStripSizeType.medium:
                case ToolStripSizeType.large:
                case ToolStripSizeType.extra_large:
                default:
                    break;
            }

            return base.GetMinimumSize();
        }

        /// <summary>
        /// Initializes the properties for all the invidual controls.
        /// </summary>
        private void initializeProperties()
        {
            String procedureName = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            this.currentMicrophoneProperties = null;
            this.xpAudioInput = String.Empty;

            // acquire a microphone device manager
            this.microphoneManager = MicrophoneDeviceManager.Instance;

            if (this.microphoneManager != null)
            {
                this.eventHandlerMicrophoneManagerPropertyChanged = this.microphoneManager_PropertyChanged;
                this.microphoneManager.PropertyChanged += this.eventHandlerMicrophoneManagerPropertyChanged;
            }

            // make sure audio inputs are actually present
            if (NAudio.Wave.WaveIn.DeviceCount > 0)
            {
                // initialize the microphone combo box control
                this.comboBoxMicrophoneInitialize();

                // initialize the xp combo box control
                this.comboBoxXpAudioInputInitialize();
            }
            else
            {
                this.Disable();
            }

            // The field is written directly rather than through the property.
            // initializeVolumeControl then applies the value to any control it obtains.
            this.microphoneLevel = DEFAULT_VOLUME;
            this.initializeVolumeControl();
        }

        /// <summary>
        /// Sets the current microphone level.
        /// </summary>
        private void setMicrophoneLevel(Double value)
        {
            String procedureName = "::setMicrophoneLevel";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            this.microphoneLevel = value;

            try
            {
                if (this.volumeControl != null)
                {
                    // The write to the device is skipped when it already reports the same percent.
                    // A failing mixer call is traced and swallowed, so the trackbar below is still
                    // updated.
                    if (this.volumeControl.Percent != this.microphoneLevel)
                    {
                        this.volumeControl.Percent = this.microphoneLevel;
                    }
                }
            }
            catch (NAudio.MmException mmex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": " + mmex.ToString());
            }

            if (this.asynchronousTrackBar != null)
            {
                // The level is a Double but the trackbar holds whole numbers, so the value is
                // truncated; 42.7 puts the slider at 42. The next ValueChanged then sets
                // MicrophoneLevel to 42.
                if (this.asynchronousTrackBar.Value != (Int32)this.microphoneLevel)
                {
                    this.asynchronousTrackBar.Value = (Int32)this.microphoneLevel;
                }
            }
        }

        /// <summary>
        /// Sets the ToolStripSize and resizes the combobox drop-down widths.
        /// </summary>
        /// <param name="value"></param>
        private void setToolStripSize(ToolStripSizeType value)
        {
            String procedureName = "::setToolStripSize";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            base.ToolStripSize = value;

            this.setComboBoxDropDownWidth(this.comboBoxMicrophone);
            this.setComboBoxDropDownWidth(this.comboBoxXpAudioInput);
        }

        /// <summary>
        /// Sets the current XP audio input endpoint.
        /// </summary>
        private void setXpAudioInput(String value)
        {
            String procedureName = "::setXpAudioInput";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            this.xpAudioInput = value;

            this.initializeVolumeControl();
        }

        /// <summary>
        /// Initializes the volume control based on the current microphone manager.
        /// </summary>
        private void initializeVolumeControl()
        {
            String procedureName = "::initializeVolumeControl";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            #region sanity check
            if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
            {
                // With no manager or no acquired microphone, everything tied to the old device is
                // dropped. setMicrophoneLevel then only updates the slider.
                this.currentMicrophoneProperties = null;

                // remove the microphone manager maximum calculated event handler
                if (this.microphoneManager != null && this.eventHandlerMicrophoneManagerMaximumCalculated != null)
                {
                    this.microphoneManager.MaximumCalculated -= this.eventHandlerMicrophoneManagerMaximumCalculated;
                }
                this.eventHandlerMicrophoneManagerMaximumCalculated = null;

                // remove the volume control
                this.volumeControl = null;

                return;
            }
            #endregion

            // if the new acquired microphone propeties all match the current microphone
            {
                // If the acquired microphone still matches the stored copy, the existing volume
                // control and MaximumCalculated subscription are kept. This also prevents the same
                // handler from being subscribed twice.
                if (this.microphoneManager.MicrophoneAcquired.Equals((AudioDeviceProperties)this.currentMicrophoneProperties))
                {
                    // there is nothing to do
                    return;
                }
            }

            // release the current microphone properties
            this.currentMicrophoneProperties = null;

            // remove the microphone manager maximum calculated event handler
            if (this.eventHandlerMicrophoneManagerMaximumCalculated != null)
            {
                // The old handler is removed before a new one is added, so the meter is never
                // driven by two subscriptions at once.
                this.microphoneManager.MaximumCalculated -= this.eventHandlerMicrophoneManagerMaximumCalculated;
            }
            this.eventHandlerMicrophoneManagerMaximumCalculated = null;

            // remove the volume control
            this.volumeControl = null;

            // acquire the volume control
            bool isVistaOrLater = System.Environment.OSVersion.Version.Major >= 6;
            // Only before major version 6 is the selected mixer input passed, and there it chooses
            // the control.
            if (isVistaOrLater)
            {
                this.volumeControl = this.microphoneManager.GetVolumeControl();
            }
            else // (!isVistaOrLater)
            {
                // use the mixer input selected for Windows XP
                this.volumeControl = this.microphoneManager.GetVolumeControl(this.xpAudioInput);
            }

            if (this.volumeControl != null)
            {
                // apply the new value to the volume control
                this.setMicrophoneLevel(this.MicrophoneLevel);

                // make a copy of the audio input currently in use
                this.currentMicrophoneProperties = new MicrophoneProperties(this.microphoneManager.MicrophoneAcquired.DeviceNumber, this.microphoneManager.MicrophoneAcquired.WaveInCapabilities);
                this.currentMicrophoneProperties.UpdateProperties(this.microphoneManager.MicrophoneAcquired.CompressionType, this.microphoneManager.MicrophoneAcquired.SampleRate);

                // This is traced at Critical so the chosen device and control appear at any trace
                // level.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + procedureName + ": Audio input level trackbar is controlling the " + this.currentMicrophoneProperties.ProductName + ", " + this.volumeControl.ToString());

                // hook into the audio capture maximum sample calculated event
                this.eventHandlerMicrophoneManagerMaximumCalculated = this.microphoneManager_MaximumCalculated;
                // The handler is kept in a field so that exactly the same delegate can be removed
                // later and re-posted through BeginInvoke.
                this.microphoneManager.MaximumCalculated += this.eventHandlerMicrophoneManagerMaximumCalculated;

                // re-enable the microphone controls
                this.Enable();
            }
        }

        /// <summary>
        /// Disposes any objects generated by this class.
        /// </summary>
        private void dispose()
        {
            String procedureName = "::dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            #region Deregister from Property Changed Events
            if (this.microphoneManager != null)
            {
                // The stored delegates are removed as the same instances that were added.
                this.microphoneManager.PropertyChanged -= this.eventHandlerMicrophoneManagerPropertyChanged;
                if (this.eventHandlerMicrophoneManagerMaximumCalculated != null)
                {
                    this.microphoneManager.MaximumCalculated -= this.eventHandlerMicrophoneManagerMaximumCalculated;
                }
                this.microphoneManager = null;
            }
            #endregion
        }

        /// <summary>
        /// Sets the current progress bar value.
        /// </summary>
        /// <param name="value"></param>
        private void setProgressBarValue(Int32 value)
        {
            String procedureName = "::setProgressBarValue";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // check if progress bar fast response can be used
            if (ProgressBarRenderer.IsSupported)
            {
                // This uses the same IsSupported test that chose which bar was created, so only
                // the existing bar is written.
                this.progressBarFastResponse.Percentage = value;
            }
            // otherwise if the progress bar component is present
            else if (this.progressBar != null)
            {
                this.progressBar.Value = value;
            }
        }
    
        /// <summary>
        /// MicrophoneManager_MaximumCalculated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void microphoneManager_MaximumCalculated(object sender, CommonLibrary.MaxSampleEventArgs e)
        {
            String procedureName = "::microphoneManager_MaximumCalculated";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // invoke the event to take place on the parent control's thread 
            if (this.InvokeRequired) // Is this called from a different thread?
            {
                try
                {
                    // call the delegate
                    this.BeginInvoke(this.eventHandlerMicrophoneManagerMaximumCalculated, new Object[] { sender, e });
                }
                catch (Exception beginInvokeException)
                {
                    String exceptionText = ": BeginInvoke Exception: " + beginInvokeException.ToString();

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + exceptionText);
                }
            }
            else // Not called from a different thread
            {
                try
                {
                    #region Sanity Check
                    if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
                    {
                        // The meter falls to zero when no microphone is acquired.
                        this.lastPeak = 0;
                    }
                    #endregion
                    else
                    {
                        // The peak is whichever sample is farther from zero; MaxSample 0.4 and
                        // MinSample -0.6 give 0.6.
                        this.lastPeak = Math.Max(e.MaxSample, Math.Abs(e.MinSample));
                    }

                    this.setProgressBarValue(this.CurrentInputLevel);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + ": " + ex.ToString());
                }
            } // end InvokeRequired
        }

        /// <summary>
        /// microphoneManager_PropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void microphoneManager_PropertyChanged(object sender, EventArgs e)
        {
            String procedureName = "::microphoneManager_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // invoke the event to take place on the parent control's thread 
            if (this.InvokeRequired) // Is this called from a different thread?
            {
                try
                {
                    // call the delegate
                    this.BeginInvoke(this.eventHandlerMicrophoneManagerPropertyChanged, new Object[] { sender, e });
                }
                catch (Exception beginInvokeException)
                {
                    String exceptionText = ": BeginInvoke Exception: " + beginInvokeException.ToString();

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + exceptionText);
                }
            }
            else // Not called from a different thread
            {
                try
                {
                    #region Sanity Check
                    if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
                    {
                        this.lastPeak = 0;
                        // With no microphone, the meter is forced to zero before the controls are
                        // rebuilt.
                        this.setProgressBarValue(this.CurrentInputLevel);
                    }
                    #endregion

                    // The volume control is rebuilt first, so the combo boxes refilled next
                    // reflect the newly acquired device.
                    this.initializeVolumeControl();

                    this.comboBoxMicrophoneInitialize();
                    this.comboBoxXpAudioInputInitialize();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + ": " + ex.ToString());
                }
            } // end InvokeRequired
        }

        /// <summary>
        /// This event handler is called when the Value property of the 
        /// control host ToolStripControlHostTrackBar has changed. The 
        /// event will update the current microphone level parameter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripControlHostAsynchronousTrackBar_ValueChanged(Object sender, EventArgs e)
        {
            String procedureName = "::toolStripControlHostAsynchronousTrackBar_ValueChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // invoke the event to take place on the parent control's thread 
            if (this.InvokeRequired) // Is this called from a different thread?
            {
                try
                {
                    // call the delegate
                    this.BeginInvoke(new EventHandler(this.toolStripControlHostAsynchronousTrackBar_ValueChanged), new Object[] { sender, e });
                }
                catch (Exception beginInvokeException)
                {
                    String exceptionText = ": BeginInvoke Exception: " + beginInvokeException.ToString();

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + exceptionText);
                }
            }
            else // Not called from a different thread
            {
                try
                {
                    this.MicrophoneLevel = this.asynchronousTrackBar.Value;
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + procedureName + ": " + ex.ToString());
                }
            } // end InvokeRequired
        }

        /// <summary>
        /// Initializes the comboBoxMicrophone.
        /// </summary>
        private void comboBoxMicrophoneInitialize()
        {
            String procedureName = "::comboBoxMicrophoneInitialize";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // The list is cleared first so that repeated property-changed events do not append
            // duplicate entries.
            this.comboBoxMicrophone.Items.Clear();

            if (this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0)
            {
                if (this.Enabled)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": No audio devices found.");
                }
                this.Disable();

                // With no devices, the selection is cleared so that the placeholder text can be
                // shown in the box.
                this.comboBoxMicrophone.SelectedIndex = -1;
                this.comboBoxMicrophone.Text = CommonControls.StringResourceManager.Instance.ConnectMicrophone;
            }
            else
            {
                foreach (MicrophoneProperties device in this.microphoneManager.MicrophoneList)
                {
                    this.comboBoxMicrophone.Items.Add(device.ToString());
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + procedureName + ": " + device.ToString());
                }

                // Setting SelectedIndex raises SelectedIndexChanged, which calls AcquireMicrophone
                // on the manager for the item at that index.
                this.comboBoxMicrophone.SelectedIndex = this.microphoneManager.MicrophoneAcquiredIndex;
                this.setComboBoxDropDownWidth(this.comboBoxMicrophone);

                this.Enable();
            }
        }

        /// <summary>
        /// Looks at all the text of all the items in the combobox, and sets the drop-down width to the width in pixels of the longest text.
        /// </summary>
        /// <param name="comboBox"></param>
        private void setComboBoxDropDownWidth(ToolStripControlHostComboBox comboBox)
        {
            String procedureName = "::setComboBoxDropDownWidth";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            using (Graphics g = comboBox.CreateGraphics())
            {
                // The starting width is the combo's own width, so the drop-down is never narrower
                // than the box.
                Int32 maxWidth = comboBox.Width;

                foreach (Object item in comboBox.Items)
                {
                    // The cast relies on every item being a String, as both fill methods add only
                    // strings.
                    String text = (String)item;
                    SizeF size = g.MeasureString(text, comboBox.Font);
                    Int32 width = (Int32)size.Width;
                    if (maxWidth < width)
                    {
                        maxWidth = width;
                    }
                }

                // set the width of the drop-down  
                comboBox.DropDownWidth = maxWidth;
            }
        }

        /// <summary>
        /// Acquires the selected microphone device.
        /// </summary>
        private MicrophoneProperties getSelectedMicrophoneProperties()
        {
            String procedureName = "::getSelectedMicrophoneProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            #region Sanity Check
            if (this.comboBoxMicrophone == null || this.comboBoxMicrophone.Items.Count < 0)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": comboBoxMicrophone == null || comboBoxMicrophone.Items.Count < 0");
                return null;
            }

            if (this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0");

                return null;
            }
            #endregion

            Int32 deviceNumber = this.getAudioInputDeviceNumber((string)this.comboBoxMicrophone.SelectedItem);
            string productName = this.getAudioInputProductName((string)this.comboBoxMicrophone.SelectedItem);

            // First, check the speciifed direct index specified (fast)
            if ((this.microphoneManager.MicrophoneList.Count > deviceNumber) && (this.microphoneManager.MicrophoneList[deviceNumber].ProductName == productName))
            {
                return this.microphoneManager.MicrophoneList[deviceNumber];
            }

            // Secondly, exhaustively search for the driver
            foreach (MicrophoneProperties waveInCapabilities in this.microphoneManager.MicrophoneList)
            {
                if (waveInCapabilities.ProductName == productName)
                {
                    return waveInCapabilities;
                }
            }

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": " + productName + " not found.");
            return null;
        }

        /// <summary>
        /// Returns the audio device number from an audio device description.
        /// </summary>
        /// <param name="microphoneDescription"></param>
        /// <returns></returns>
        private Int32 getAudioInputDeviceNumber(String microphoneDescription)
        {
            String procedureName = "::getAudioInputDeviceNumber";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            #region Sanity checks
            if (String.IsNullOrEmpty(microphoneDescription))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": invalid argument.");
                // Null or empty input throws rather than returning -1.
                throw new ArgumentNullException(className + procedureName);
            }
            #endregion

            // an example string: "Device 1: Microphone (Andrea)"
            String[] segments = microphoneDescription.Split(':');
            Int32 deviceNumber = -1;
            Boolean success = false;

            if (0 != segments.Length)
            {
                // The description is expected to start with the "Device " prefix, so skipping its
                // seven characters leaves only the number; for "Device 1: Microphone (Andrea)",
                // segments[0] is "Device 1" and Substring(7) gives "1". If parsing fails,
                // deviceNumber is left at -1 and a warning is traced.
                success = Int32.TryParse(segments[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out deviceNumber);
            }

            if (success == false)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": failed to parse device number integer: " + microphoneDescription);
            }

            return deviceNumber;
        }

        /// <summary>
        /// Returns the audio product name from an audio device description.
        /// </summary>
        /// <param name="microphoneDescription"></param>
        /// <returns></returns>
        private String getAudioInputProductName(String microphoneDescription)
        {
            String procedureName = "::getAudioInputProductName";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            #region Sanity checks
            if (String.IsNullOrEmpty(microphoneDescription))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + procedureName + ": invalid argument.");
                throw new ArgumentNullException(className + procedureName);
            }
            #endregion

            // an example string: "Device 1: Microphone (Andrea)"
            String[] segments = microphoneDescription.Split(':');

            // the product name follows the first colon and a space
            String productName = String.Empty;

            if (0 != segments.Length)
            {
                // The text after the first colon begins with a single space, which is removed; "
                // Microphone (Andrea)" becomes "Microphone (Andrea)". Only the text up to a second
                // colon, if there is one, becomes the product name.
                productName = segments[1].Remove(0,1);
            }
            
            return productName;
        }

        /// <summary>
        /// Initializes the comboBoxXpAudioInput.
        /// </summary>
        private void comboBoxXpAudioInputInitialize()
        {
            String procedureName = "::comboBoxXpAudioInputInitialize";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            #region Sanity Check
            // Version 6.0 is Vista, so anything lesser is valid for this combobox
            if (Environment.OSVersion.Version.Major >= 6)
            {
                return;
            }
            if ((this.microphoneManager == null) || (this.microphoneManager.MicrophoneAcquired == null))
            {
                return;
            }
            #endregion

            #region Fill out acceptable Win XP inputs
            // Items are cleared once per fill. Inputs are then gathered from every wave-in
            // destination whose source targets the acquired microphone and carries a volume
            // control.
            this.comboBoxXpAudioInput.Items.Clear();

            Mixer mixer = new Mixer(this.microphoneManager.MicrophoneAcquired.DeviceNumber);

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + procedureName + ": " + mixer.ToString());

            foreach (MixerLine m in mixer.Destinations)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + procedureName + ": " + m.ToString());

                if (m.ComponentType == MixerLineComponentType.DestinationWaveIn)
                {
                    foreach (MixerLine s in m.Sources)
                    {
                        if (s.TargetName == this.microphoneManager.MicrophoneAcquired.ProductName)
                        {
                            foreach (MixerControl c in s.Controls)
                            {
                                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + procedureName + ": " + c.ToString());

                                if (c.ControlType == MixerControlType.Volume)
                                {
                                    // A source's name is added once for each volume control it
                                    // carries.
                                    this.comboBoxXpAudioInput.Items.Add(s.Name);
                                }
                            }
                        }
                    }
                }

                // This runs after each destination, against the list so far, so the count only
                // grows across destinations.
                if (this.comboBoxXpAudioInput.Items.Count > 0)
                {
                    // Selecting an item raises SelectedIndexChanged, which sets XpAudioInput and
                    // rebuilds the volume control for that mixer input.
                    this.comboBoxXpAudioInput.SelectedIndex = 0;
                    this.SetControlEnableState(this.comboBoxXpAudioInput, true);
                    this.setComboBoxDropDownWidth(this.comboBoxXpAudioInput);
                }
                else
                {
                    this.SetControlEnableState(this.comboBoxXpAudioInput, false);
                }
            }
            #endregion
        }

        /// <summary>
        /// Occurs when the comboBoxMicrophone.SelectedIndex property has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxMicrophone_SelectedIndexChanged(object sender, EventArgs e)
        {
            String procedureName = "::comboBoxMicrophone_SelectedIndexChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            // acquire, initialize, and start the currently selected microphone device
            MicrophoneDeviceManager.Instance.AcquireMicrophone(MicrophoneDeviceManager.Instance.MicrophoneList[this.comboBoxMicrophone.SelectedIndex]);

            // initialize the xp combo box control
            this.comboBoxXpAudioInputInitialize();
        }
 
        /// <summary>
        /// Occurs when the comboBoxXpAudioInput.SelectedIndex property has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            String procedureName = "::comboBoxXpAudioInput_SelectedIndexChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + procedureName);

            XpAudioInput = (String)this.comboBoxXpAudioInput.SelectedItem;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Overrides the base class' Dispose method in order to free any resources
        /// generated by the managed components contained in the container,
        /// and then the dispose method (this) is called, which frees any
        /// resources generated by the unmanaged code.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to release both managed and unmanaged resources; <b>
        /// false</b> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
            // Runs after base disposal. It unsubscribes from the singleton manager so the manager
            // no longer holds references to this strip's handlers.
            this.dispose();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            this.labelTitle = new System.Windows.Forms.ToolStripLabel();
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Text = CommonControls.StringResourceManager.Instance.Mic;
            this.Items.Add(this.labelTitle);
            
            this.comboBoxMicrophone = new ToolStripControlHostComboBox();
            this.comboBoxMicrophone.Name = "comboBoxMicrophone";
            this.comboBoxMicrophone.SelectedIndexChanged += new System.EventHandler(this.comboBoxMicrophone_SelectedIndexChanged);
            this.Items.Add(this.comboBoxMicrophone);
            
            this.comboBoxXpAudioInput = new ToolStripControlHostComboBox();
            this.comboBoxXpAudioInput.Name = "comboBoxXpAudioInput";
            this.comboBoxXpAudioInput.Visible = false;
            this.comboBoxXpAudioInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxXpAudioInput_SelectedIndexChanged);
            this.Items.Add(this.comboBoxXpAudioInput);

            // use the simplified progress bar control for Aero styling
            if (ProgressBarRenderer.IsSupported)
            {
                this.progressBarFastResponse = new TschProgressBarFastResponse();
                this.progressBarFastResponse.Name = "progressBarFastResponse";
                this.progressBarFastResponse.Visible = false;
                this.Items.Add(this.progressBarFastResponse);
            }
            // otherwise use the standard progress bar control
            else
            {
                this.progressBar = new ToolStripControlHostProgressBar();
                this.progressBar.Name = "progressBar";
                this.progressBar.Visible = false;
                this.Items.Add(this.progressBar);
            }

            this.asynchronousTrackBar = new ToolStripControlHostAsynchronousTrackBar();
            this.asynchronousTrackBar.Minimum = 0;
            this.asynchronousTrackBar.Maximum = DEFAULT_VOLUME;
            this.asynchronousTrackBar.Name = "asynchronousTrackBar";
            this.asynchronousTrackBar.TickFrequency = 5;
            this.asynchronousTrackBar.ValueChanged += new System.EventHandler(this.toolStripControlHostAsynchronousTrackBar_ValueChanged);
            this.Items.Add(this.asynchronousTrackBar);
            
            this.AutoSize = true;
            this.Text = CommonControls.StringResourceManager.Instance.Microphone;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
