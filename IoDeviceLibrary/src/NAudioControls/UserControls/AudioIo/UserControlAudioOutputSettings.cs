/*
 * Provides a settings panel for choosing an audio output device and, on older Windows versions, an
 * input line on that device's mixer. The constructor builds the controls, applies localized label
 * text, then binds to the object returned by AudioOutputDeviceManager.Instance and shares it with
 * the advanced and debug child controls. It also subscribes to the manager's PropertyChanged and
 * fills the combo boxes when WaveOut reports at least one device. Choosing a device asks the
 * manager to acquire it and rebuilds the mixer-input list, and any manager property change
 * rebuilds both lists on the UI thread. Load, save and restore calls are forwarded to the manager
 * and the advanced child, and disposal removes the PropertyChanged subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls;
using CommonControls.UserControls; 
using CommonLibrary;   
using NAudio;
using NAudio.Telvotec.AudioIo;
using NAudio.Mixer;
using NAudio.Wave;

namespace NAudioControls.UserControls.AudioIo { 
    /// <summary>
    /// This module implements the user control for the Audio Output Settings.<para/>
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlAudioOutputSettings: UserControlBase
    { 
        /// <summary>
        /// Prefix for every trace message, joined with each method's own sMethod constant, e.g.
        /// "UserControlAudioOutputSettings::OnLoad".
        /// </summary>
        private const string className              = "UserControlAudioOutputSettings";
        /// <summary>
        /// Its length (7) is the number of leading characters skipped when the device number is
        /// parsed out of a combo entry such as "Device 2: Speakers".
        /// </summary>
        private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device " ;
        private const SampleRatesSupportedType MICROPHONE_DEFAULT_SAMPLE_RATE = SampleRatesSupportedType.twentyfourK;
        /// <summary>
        /// Used by the Title DefaultValue attribute, ResetTitle and ShouldSerializeTitle;
        /// initializeLocale overwrites the label with a resource string at construction.
        /// </summary>
        private const string DEFAULT_TITLE        = "Audio Output Settings";

        #region member variables

        /// <summary>member variable for the Audio Output device manager. (Singleton)</summary>
        private AudioOutputDeviceManager    audioOutputDeviceManager;
        /// <summary>member variable indicates whether the Microphone is broadcasting ON</summary>
        private bool                        microphoneIsOn;
        /// <summary>
        /// The delegate is stored so that dispose can remove the same instance from PropertyChanged
        /// and BeginInvoke can re-post it to the UI thread.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerAudioOutputDeviceManagerPropertyChanged;

        #endregion member variables
        
        #region user controls
        /// <summary>User control for the audio device combobox </summary>
        private System.Windows.Forms.ComboBox   comboBoxAudioDevice;
        private System.Windows.Forms.Label      labelAudioDevice;
        /// <summary>
        /// This label and its combo box form the mixer-input row, which is filled only when the OS
        /// major version is below 6 and is hidden by OnLayout otherwise.
        /// </summary>
        private System.Windows.Forms.Label      labelXpAudioInput;
        private System.Windows.Forms.ComboBox   comboBoxXpAudioInput;
        private System.Windows.Forms.Label      labelAdvanced;
        /// <summary>
        /// Shares the device manager with this control, and the PcmCompressionOnly property stores
        /// its value here.
        /// </summary>
        private UserControlAudioDeviceAdvanced  userControlAudioDeviceAdvanced;
        private System.Windows.Forms.Label      labelTitle;
        /// <summary>
        /// Hidden by the designer; OnLoad shows it only when DebugMode is true.
        /// </summary>
        private UserControlAudioDeviceDebug     userControlAudioDeviceDebug; 
        #endregion user controls

        /// <summary>
        /// Gets or sets the debug mode visibility.
        /// </summary>
        /// <value>Indicates whether debug controls are visible</value>
        [Description("Indicates whether debug controls are visible")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool DebugMode { get; set; }
 
        /// <summary>
        /// Gets or sets the microphone is on.
        /// </summary>
        /// <value>Indicates whether the microphone is on</value>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool MicrophoneIsOn
        {
            get
            {
                return this.microphoneIsOn;
            }
            set
            {
                // Only a real change touches the controls; while the microphone is on, the device
                // combo, the input combo and the advanced settings are disabled so the device
                // setup cannot be altered, and the debug child receives the same flag.
                if (this.microphoneIsOn != value)
                {
                    this.microphoneIsOn = value; 

                    this.SetControlEnableState(this.comboBoxAudioDevice            , !this.microphoneIsOn);
                    this.SetControlEnableState(this.comboBoxXpAudioInput           , !this.microphoneIsOn);
                    this.SetControlEnableState(this.userControlAudioDeviceAdvanced , !this.microphoneIsOn); 
                    this.userControlAudioDeviceDebug.MicrophoneIsOn = value;
                }
            }
        }
       
        /// <summary>
        /// Gets or sets a value indicating whether PCM is the only compression allowed.
        /// </summary>
        /// <value><c>true</c> if [PCM compression only]; otherwise, <c>false</c>.</value>
        [Description("Gets or sets a value indicating whether PCM is the only compression allowed.")]
        [Category("Values")]
        [DefaultValue(false)]
        public bool PcmCompressionOnly
        {
            get
            {
                // No local copy is kept; the value lives in the advanced child control.
                return userControlAudioDeviceAdvanced.PcmCompressionOnly;
            }
            set
            {
                userControlAudioDeviceAdvanced.PcmCompressionOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets the title string.
        /// </summary>
        /// <value>The  title string.</value>
        [Description("Gets or sets the title text.")]
        [Category("Values")]
        [DefaultValue(DEFAULT_TITLE)]
        public string Title
        {
            get
            {
                return this.labelTitle.Text;
            }
            set
            {
                this.SetControlText(this.labelTitle, value);
            }
        }

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        #region constructor

        /// <summary>
        /// Constructor for UserControlAudioOutputSettings.
        /// </summary> 
        public UserControlAudioOutputSettings()
        {
            const string sMethod = "::UserControlAudioOutputSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );

            // InitializeComponent must run first because the two calls after it write to the
            // controls it creates. initializePropterties runs last because filling the device
            // combo can raise SelectedIndexChanged and acquire a device.
            this.InitializeComponent();
            this.initializeLocale();
            this.initializePropterties();
        }

        #endregion constructor

        /// <summary>
        /// Loads the option settings.
        /// </summary>
        public void LoadOptionSettings()
        {
            const string sMethod = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
 
            // The manager field is null after dispose, so both targets are checked before use.
            if (this.audioOutputDeviceManager != null)
            {
                // The manager loads before the advanced child; SaveOptionSettings uses the reverse
                // order.
                this.audioOutputDeviceManager.LoadOptionSettings();
            }
            if (this.userControlAudioDeviceAdvanced != null)
            {
                this.userControlAudioDeviceAdvanced.LoadOptionSettings();
            }
        }

        /// <summary>
        /// Saves the option settings.
        /// </summary>
        public void SaveOptionSettings()
        {
            const string sMethod = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
        
            // The advanced child saves first, then the manager, the mirror of the load order.
            if (this.userControlAudioDeviceAdvanced != null)
            {
                this.userControlAudioDeviceAdvanced.SaveOptionSettings();
            }
            if (this.audioOutputDeviceManager != null)
            {
                this.audioOutputDeviceManager.SaveOptionSettings();
            }
        }
       
        /// <summary>
        /// Restores the default option settings.
        /// </summary>
        public void RestoreDefaultOptionSettings()
        {
            const string sMethod = "::RestoreDefaultOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
           
            try
            {
                // Resetting the shared data store and then reloading lets both the manager and the
                // advanced child pick up the default values. Any exception is only traced, so the
                // caller gets no sign of failure.
                NAudio.DataManager.Instance.Reset();

                this.LoadOptionSettings();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, merrLogCategory.MethodFailure, className + sMethod+": Error restoring default option settings: " + e.ToString() );
            }
        }
        

            
        #region implementation helpers 

        /// <summary>
        /// Called when [load].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            const string sMethod = "::OnLoad";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );

            base.OnLoad(e);
            
            // Visibility is decided once, at load; changing DebugMode afterwards does not show or
            // hide the debug panel through this code.
            if (DebugMode)
            {
                userControlAudioDeviceDebug.Visible = true; 
            }
          
            // Forces OnLayout so the OS-dependent rearrangement is applied once the control has
            // loaded.
            this.PerformLayout();
        }// protected override void OnLoad(EventArgs e)
        
        /// <summary>
        /// Called when [layout].
        /// </summary>
        /// <param name="e">The <see cref="LayoutEventArgs"/> instance containing the event data.</param>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The rearrangement is skipped until every control it touches has been created; the
            // empty branch does nothing by design.
            if (!((labelAdvanced != null) && (userControlAudioDeviceAdvanced != null) && (labelXpAudioInput != null) && (comboBoxXpAudioInput != null) && (labelAudioDevice != null) && (comboBoxAudioDevice != null)))
            { 
                // GNDN
            } 
            else if (Environment.OSVersion.Version.Major >= 6)
            {
                this.SetControlEnableState(comboBoxXpAudioInput,false); 
                this.SetControlVisibleState(comboBoxXpAudioInput,false); 
                this.SetControlEnableState(labelXpAudioInput,false); 
                this.SetControlVisibleState(labelXpAudioInput,false); 
                if ((labelAdvanced != null) && (labelXpAudioInput != null) && (userControlAudioDeviceAdvanced != null) && (comboBoxAudioDevice != null))
                { 
                    labelAdvanced.Location = new Point(labelAudioDevice.Location.X, labelXpAudioInput.Location.Y );
                    userControlAudioDeviceAdvanced.Location = new Point(comboBoxAudioDevice.Location.X, comboBoxXpAudioInput.Location.Y );
                }
            }
        }
        
        /// <summary>
        /// initializes programmatic strings for this control
        /// </summary>
        private void initializeLocale()
        {
            // Resource strings replace the designer's literal text, so the title shows the
            // "StringAudioOutput" resource rather than DEFAULT_TITLE.
            this.labelAudioDevice.Text    = StringResourceManager.GetString("StringAudioDevice")          ;
            this.labelXpAudioInput.Text   = StringResourceManager.GetString("StringAudioInput")           ;
            this.labelAdvanced.Text       = StringResourceManager.GetString("StringAdvanced")             ;
            this.labelTitle.Text          = StringResourceManager.GetString("StringAudioOutput")          ;
            this.userControlAudioDeviceDebug.Title     = StringResourceManager.GetString("StringDebug");

        }

        /// <summary>
        /// initializes default values for this control
        /// </summary>
        private void initializePropterties()
        {
            const string sMethod = "::initializePropterties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
         
            // Instantiate....
            this.audioOutputDeviceManager = AudioOutputDeviceManager.Instance;
                 
            this.userControlAudioDeviceAdvanced.AudioDeviceManager = this.audioOutputDeviceManager;
            this.userControlAudioDeviceDebug.AudioDeviceManager = this.audioOutputDeviceManager;
      
            // Subscribes only when an instance exists; dispose checks the same field before
            // unsubscribing.
            if (this.audioOutputDeviceManager!=null)
            {
                  eventHandlerAudioOutputDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioOutputDeviceManager_PropertyChanged);
                this.audioOutputDeviceManager.PropertyChanged += eventHandlerAudioOutputDeviceManagerPropertyChanged;  
            }


            // The device count is taken from WaveOut, matching the output devices this control lists.
            // With a count of zero the whole control is disabled and neither combo box is filled.
            if (WaveOut.DeviceCount > 0)
            {
                // Filling the device combo sets SelectedIndex, which raises
                // comboBoxAudioDevice_SelectedIndexChanged, so constructing this control can
                // already acquire a device.
                this.comboBoxAudioOutputInitialize();
                this.comboBoxXpAudioInputInitialize();
            }
            else
            {
                this.Disable();
            }
        }

        /// <summary>
        /// Disposes of allocated user resources
        /// </summary>
        private void dispose()
        {
            const string sMethod = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
       
            // Removes the stored delegate and then clears both fields, so a second call finds them
            // null and does nothing.
            if (this.audioOutputDeviceManager != null && this.eventHandlerAudioOutputDeviceManagerPropertyChanged!=null)
            {
                this.audioOutputDeviceManager.PropertyChanged -= eventHandlerAudioOutputDeviceManagerPropertyChanged;  
                 this.audioOutputDeviceManager                       = null;
                 this.eventHandlerAudioOutputDeviceManagerPropertyChanged = null;
            }
        }

        /// <summary>
        /// Audio Output Device Manager was modified.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void audioOutputDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string sMethod = "::audioOutputDeviceManager_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
            // PropertyChanged may arrive on a worker thread. BeginInvoke re-posts this same
            // handler to the UI thread, where InvokeRequired is false and the else branch rebuilds
            // both lists.
            if (this.InvokeRequired)
            {
				try
				{
				// If posting fails, for example because the window handle does not exist yet, the
				// exception is traced and that refresh is dropped.
				this.BeginInvoke(this.eventHandlerAudioOutputDeviceManagerPropertyChanged, sender, e);
				}
				catch(Exception exception)
				{
					string message = ": BeginInvoke Exception: " + exception.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, merrLogCategory.MethodFailure, className + sMethod + message  );
				}
            } 
            else
            { 
                comboBoxAudioOutputInitialize();
                comboBoxXpAudioInputInitialize();
            }
        }

        /// <summary>
        /// Initializes the audio output device combo box.
        /// </summary>
        private void comboBoxAudioOutputInitialize()
        {
            const string sMethod = "::comboBoxAudioOutputInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
           
            // Clearing first keeps repeated refreshes from duplicating entries; it also leaves the
            // combo with no selection.
            this.comboBoxAudioDevice.Items.Clear();
                     
            if ( audioOutputDeviceManager.AudioDeviceList == null || audioOutputDeviceManager.AudioDeviceList.Count <= 0)
            {
                // Warns only while the control is still enabled, so later refreshes that find no
                // devices after Disable do not log again.
                if (Enabled)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": No audio devices found." );
                }
                this.Disable();
                
                // No selection is set and a placeholder prompt is shown in place of a device name.
                this.comboBoxAudioDevice.SelectedIndex = -1; 
                this.comboBoxAudioDevice.Text          = @"Connect Audio Device" ;

            }
            else
            {
                // Entries are added in list order, so combo index N always means
                // AudioDeviceList[N]; comboBoxAudioDevice_SelectedIndexChanged relies on this.
                foreach ( IAudioDeviceProperties audioDeviceProperties in audioOutputDeviceManager.AudioDeviceList )
                {
                     this.comboBoxAudioDevice.Items.Add(audioDeviceProperties.ToString());
                     Debugging.TRACE_EVENT(TraceEventType.Information, merrLogCategory.Info, className + sMethod+": "+audioDeviceProperties.ToString() );
                }

                // Selects the device the manager already holds. This raises SelectedIndexChanged,
                // which acquires that device again and rebuilds the mixer inputs.
                this.comboBoxAudioDevice.SelectedIndex =  this.audioOutputDeviceManager.AudioDeviceAcquiredIndex;
                 
                // Re-enables the panel, undoing any Disable from an earlier empty refresh or from
                // construction.
                this.Enable();
            }
        }
        
        /// <summary>
        /// Gets the selected AudioDevice Description.
        /// </summary>
        /// <returns>The selected audio device properties, or null.</returns>
        private IAudioDeviceProperties getSelectedAudioDeviceProperties()
        {
            // Resolves the selected combo entry back to its device record. It parses the number
            // and product name from the text and tries that list index first, accepting it only if
            // the product names match. Otherwise it returns the first entry with the same product
            // name, or null. Example: "Device 2: Speakers" checks AudioDeviceList[2].ProductName
            // == "Speakers" before scanning.
            const string sMethod = "::getSelectedAudioDeviceProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
        
            if (this.comboBoxAudioDevice == null || this.comboBoxAudioDevice.Items.Count < 0 ) 
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": comboBoxAudioDevice == null || comboBoxAudioDevice.Items.Count < 0" );
                return null;
            }
          
            if (this.audioOutputDeviceManager.AudioDeviceList == null || audioOutputDeviceManager.AudioDeviceList.Count <= 0 ) 
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": this.audioDeviceManager.AudioDeviceList == null || this.audioDeviceManager.AudioDeviceList.Count <= 0" );
                return null;
            }
                     
            // With nothing selected, SelectedItem is null and both parsing helpers throw
            // ArgumentNullException, which reaches the caller.
            int    index                = getAudioInputDeviceNumber((string)this.comboBoxAudioDevice.SelectedItem);
            string productName          = getAudioInputProductName((string)this.comboBoxAudioDevice.SelectedItem);
            
            // The Count check keeps the direct lookup within the list. The name comparison catches
            // a list that has changed order since the combo was filled.
            if (this.audioOutputDeviceManager.AudioDeviceList.Count > index && this.audioOutputDeviceManager.AudioDeviceList[index].ProductName==productName )
            {
                return this.audioOutputDeviceManager.AudioDeviceList[index];
            }
            // search through entire list
            foreach (IAudioDeviceProperties audioDeviceEntry in audioOutputDeviceManager.AudioDeviceList)
            {
                if (audioDeviceEntry.ProductName == productName)
                {
                    return audioDeviceEntry;
                } 
            }
            // not found
            Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": " + productName + " not found." );
            return null;
        }

        /// <summary>
        /// Gets the audio input device number from the  audio device string.
        /// </summary>
        /// <param name="audioDeviceDescription">Device Description descipriotn</param>
        private int getAudioInputDeviceNumber(string audioDeviceDescription)
        {
            const string sMethod = "::getAudioInputDeviceNumber";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
                        
            // Null or empty text is rejected with an ArgumentNullException and is not parsed.
            if (string.IsNullOrEmpty(audioDeviceDescription))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": invalid argument." );
                throw new ArgumentNullException(className + sMethod );
            }
            
            string[] split = audioDeviceDescription.Split(':');
            
            int index = -1;
            bool result = false;
            if (split.Length!=0)
            {
                // Parses the text before the first colon after skipping the prefix. For "Device 2:
                // Speakers", split[0] is "Device 2" and Substring(7) gives "2", so 2 is returned.
                // If parsing fails, a warning is traced and -1 is returned.
                result = int.TryParse(split[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out index);
            }
            if (!result)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": failed to parse device number integer: "+audioDeviceDescription );
            }
            return index;
               
        }
        
        /// <summary>
        /// Gets the audio input amixer name from the  audio device string.
        /// </summary>
        /// <param name="audioDeviceDescription">Device Description descipriotn</param>
        private string getAudioInputProductName(string audioDeviceDescription)
        {
            const string sMethod = "::getAudioInputProductName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );

            if (string.IsNullOrEmpty(audioDeviceDescription))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod + ": invalid argument." );
                throw new ArgumentNullException(className + sMethod );
            }

            string[] split         = audioDeviceDescription.Split(':');
            
            string audioMixer = String.Empty;
            if (split.Length!=0)
            {
                // Keeps the text between the first and second colon and drops its leading space,
                // so "Device 2: Speakers" yields "Speakers".
                audioMixer = split[1].Remove(0,1);  
            }
            return audioMixer;
        }
 
        /// <summary>
        /// Initializes the comboBoxXpAudioInput combo box.
        /// </summary>
        private void comboBoxXpAudioInputInitialize()
        {
            const string sMethod = "::comboBoxXpAudioInputInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
            
            // From major version 6 onward the combo is left untouched, because OnLayout hides this
            // row there.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                return ;
            }
            
            // Without an acquired device the existing items are kept, because the method returns
            // before Clear runs.
            if (this.audioOutputDeviceManager == null || this.audioOutputDeviceManager.AudioDeviceAcquired == null)
            {
                return;
            }
            
            this.comboBoxXpAudioInput.Items.Clear();

            // Opens the mixer of the acquired device by its device number and walks its
            // destinations, tracing each one.
            Mixer mixer = new Mixer(this.audioOutputDeviceManager.AudioDeviceAcquired.DeviceNumber);
            Debugging.TRACE_EVENT(TraceEventType.Information, merrLogCategory.Info, className + sMethod + ": " + mixer.ToString() );
          
            foreach (MixerLine destination in mixer.Destinations)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, merrLogCategory.Info, className + sMethod + ": " + destination.ToString() );
                // Only wave-in destinations are searched. A source is listed when its target name
                // equals the acquired device's product name, and it is added once for each volume
                // control it has.
                if (destination.ComponentType == MixerLineComponentType.DestinationWaveIn)
                {
                    foreach (MixerLine source in destination.Sources)
                    {
                        if (source.TargetName == this.audioOutputDeviceManager.AudioDeviceAcquired.ProductName )
                        {
                            foreach (MixerControl control in source.Controls)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Information, merrLogCategory.Info, className + sMethod + ": " + control.ToString() );
                                if (control.ControlType == MixerControlType.Volume)
                                {
                                    this.comboBoxXpAudioInput.Items.Add(source.Name);
                                }                            
                            }
                        }
                    }
                } //if (destination.ComponentType == MixerLineComponentType.DestinationWaveIn)
                   
                // This check sits inside the destination loop, so the enable state and selection
                // are reapplied after each destination. The result reflects items gathered up to
                // the last destination, and the selection is reset to the first item on each pass
                // that has items.
                if (comboBoxXpAudioInput.Items.Count > 0  )
                {
                    comboBoxXpAudioInput.SelectedIndex =0;
                    SetControlEnableState(this.comboBoxXpAudioInput,true); 
                    SetControlEnableState(this.labelXpAudioInput,true); 
                } 
                else
                {
                    SetControlEnableState(this.comboBoxXpAudioInput,false); 
                    SetControlEnableState(this.labelXpAudioInput,false); 
                }
            } //foreach (MixerLine destination in mixer.Destinations)
        }// private void comboBoxXpAudioInputInitialize()
       
       #endregion implementation helpers
        #region agents
        
        /// <summary>
        /// combo box audio device selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void comboBoxAudioDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string sMethod = "::comboBoxAudioDevice_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
             
            // An index of -1 occurs while the list is cleared or when no device is selected, and
            // it is ignored.
            if (this.comboBoxAudioDevice.SelectedIndex < 0)
            {
                return;
            }
            // Uses the combo index directly as the list index, relying on the two being filled in
            // the same order. The mixer inputs are then rebuilt for the newly acquired device.
            this.audioOutputDeviceManager.Acquire(audioOutputDeviceManager.AudioDeviceList[this.comboBoxAudioDevice.SelectedIndex]);
            comboBoxXpAudioInputInitialize(); 

        }// private void comboBoxAudioDevice_SelectedIndexChanged(object sender, EventArgs e)

        /// <summary>
        /// selection for the xp single mixer audio input changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string sMethod = "::comboBoxXpAudioInput_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, merrLogCategory.MethodEntrance, className + sMethod  );
           
            // Only logs a missing selection; choosing an input changes no device or manager state
            // here.
            if (this.comboBoxXpAudioInput.SelectedIndex < 0 )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, merrLogCategory.WarningLow, className + sMethod );
            }
        }// private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)

        #endregion agents
       
        #region DefaultValue  

        /// <summary>
        /// Resets the PCM compression only value
        /// </summary>
        public void ResetPcmCompressionOnly()
        {
            // Together with ShouldSerializePcmCompressionOnly this follows the designer's
            // Reset/ShouldSerialize pattern: false is the default, and the value is written to
            // designer code only when it is true.
            this.PcmCompressionOnly = false;
        }
        /// <summary>
        /// used by the IDE to serialize any change from default
        /// </summary>
        /// <returns>bool</returns>
        public bool ShouldSerializePcmCompressionOnly()
        {
            return PcmCompressionOnly;
        }

        /// <summary>
        /// Resets the title to DEFAULT_TITLE
        /// </summary>
        public virtual void ResetTitle()
        {
            // Restores the constant default. Because ShouldSerializeTitle compares against that
            // constant, the designer then stops writing a Title value.
            Title = DEFAULT_TITLE;
        }
        /// <summary>
        /// used by the IDE to serialize any change from default
        /// </summary>
        /// <returns>bool</returns>
        public virtual bool ShouldSerializeTitle()
        {
            //use '!=' so should serialize when it has been modified
            return Title != DEFAULT_TITLE;
        }

        #endregion DefaultValue
        
        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">OVERRIDE true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed first, then the base control. The private dispose
            // runs last and removes the PropertyChanged subscription, so manager changes no longer
            // reach this control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            this.dispose();
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelAudioDevice = new System.Windows.Forms.Label();
            this.comboBoxAudioDevice = new System.Windows.Forms.ComboBox();
            this.labelXpAudioInput = new System.Windows.Forms.Label();
            this.comboBoxXpAudioInput = new System.Windows.Forms.ComboBox();
            this.labelAdvanced = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.userControlAudioDeviceAdvanced = new NAudioControls.UserControls.AudioIo.UserControlAudioDeviceAdvanced();
            this.userControlAudioDeviceDebug = new NAudioControls.UserControls.AudioIo.UserControlAudioDeviceDebug();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.userControlAudioDeviceDebug);
            this.PanelMain.Controls.Add(this.labelTitle);
            this.PanelMain.Controls.Add(this.labelAdvanced);
            this.PanelMain.Controls.Add(this.userControlAudioDeviceAdvanced);
            this.PanelMain.Controls.Add(this.labelXpAudioInput);
            this.PanelMain.Controls.Add(this.comboBoxXpAudioInput);
            this.PanelMain.Controls.Add(this.comboBoxAudioDevice);
            this.PanelMain.Controls.Add(this.labelAudioDevice);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(387, 184);
            // 
            // labelAudioDevice
            // 
            this.labelAudioDevice.AutoSize = true;
            this.labelAudioDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAudioDevice.Location = new System.Drawing.Point(8, 25);
            this.labelAudioDevice.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAudioDevice.Name = "labelAudioDevice";
            this.labelAudioDevice.Size = new System.Drawing.Size(71, 13);
            this.labelAudioDevice.TabIndex = 4;
            this.labelAudioDevice.Text = "Audio Device";
            // 
            // comboBoxAudioDevice
            // 
            this.comboBoxAudioDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAudioDevice.FormattingEnabled = true;
            this.comboBoxAudioDevice.Location = new System.Drawing.Point(85, 23);
            this.comboBoxAudioDevice.Name = "comboBoxMicrophone";
            this.comboBoxAudioDevice.Size = new System.Drawing.Size(297, 21);
            this.comboBoxAudioDevice.TabIndex = 5;
            this.comboBoxAudioDevice.SelectedIndexChanged += new System.EventHandler(this.comboBoxAudioDevice_SelectedIndexChanged);
            // 
            // labelXpAudioInput
            // 
            this.labelXpAudioInput.AutoSize = true;
            this.labelXpAudioInput.Enabled = false;
            this.labelXpAudioInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelXpAudioInput.Location = new System.Drawing.Point(16, 53);
            this.labelXpAudioInput.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelXpAudioInput.Name = "labelXpAudioInput";
            this.labelXpAudioInput.Size = new System.Drawing.Size(61, 13);
            this.labelXpAudioInput.TabIndex = 6;
            this.labelXpAudioInput.Text = "Audio Input";
            this.labelXpAudioInput.Visible = false;
            // 
            // comboBoxXpAudioInput
            // 
            this.comboBoxXpAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxXpAudioInput.Enabled = false;
            this.comboBoxXpAudioInput.FormattingEnabled = true;
            this.comboBoxXpAudioInput.Location = new System.Drawing.Point(85, 50);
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
            this.labelAdvanced.Location = new System.Drawing.Point(23, 78);
            this.labelAdvanced.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAdvanced.Name = "labelAdvanced";
            this.labelAdvanced.Size = new System.Drawing.Size(56, 13);
            this.labelAdvanced.TabIndex = 8;
            this.labelAdvanced.Text = "Advanced";
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(4, 3);
            this.labelTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(91, 17);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "Audio Output";
            // 
            // userControlAudioDeviceAdvanced
            // 
            this.userControlAudioDeviceAdvanced.BackColor = System.Drawing.Color.Transparent;
            this.userControlAudioDeviceAdvanced.Location = new System.Drawing.Point(85, 75);
            this.userControlAudioDeviceAdvanced.Margin = new System.Windows.Forms.Padding(1);
            this.userControlAudioDeviceAdvanced.Name = "userControlAudioDeviceAdvanced";
            this.userControlAudioDeviceAdvanced.Size = new System.Drawing.Size(297, 21);
            this.userControlAudioDeviceAdvanced.TabIndex = 9;
            // 
            // userControlAudioDeviceDebug
            // 
            this.userControlAudioDeviceDebug.BackColor = System.Drawing.Color.Transparent;
            this.userControlAudioDeviceDebug.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlAudioDeviceDebug.Location = new System.Drawing.Point(7, 98);
            this.userControlAudioDeviceDebug.Margin = new System.Windows.Forms.Padding(1);
            this.userControlAudioDeviceDebug.Name = "userControlMicrophoneDebug";
            this.userControlAudioDeviceDebug.Size = new System.Drawing.Size(375, 81);
            this.userControlAudioDeviceDebug.TabIndex = 10;
            this.userControlAudioDeviceDebug.Title = "Debug";
            this.userControlAudioDeviceDebug.Visible = false;
            // 
            // UserControlAudioOutputSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(387, 180);
            this.Name = "UserControlAudioOutputSettings";
            this.Size = new System.Drawing.Size(387, 184);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code
    }
}
