/*
 * Builds a microphone settings panel around the shared AudioInputDeviceManager singleton, which it
 * also hands to the level, advanced and debug child controls. Construction creates the child
 * controls, loads localized strings, subscribes to the manager's PropertyChanged and fills the
 * device combo box. Any manager change refills the lists, after being reposted to the UI thread
 * when needed. Picking a device acquires it in the manager. On systems with an OS major version
 * below 6, it also rebuilds a second combo box of mixer source lines, and the chosen line is
 * passed to the level control. Option load, save and restore calls are passed on to the manager
 * and the child controls, and setting MicrophoneIsOn locks the device pickers.
 */
using CommonControls;
using CommonControls.UserControls;
using CommonLibrary;

using NAudio;
using NAudio.Telvotec.AudioIo;

using NAudio.Mixer;
using NAudio.Wave;

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace NAudioControls.UserControls.AudioIo
{
  /// <summary>
  /// A UserControl used for handling microphone configuration, level getting/setting, recording start/stop, clipped indicator, etc.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class UserControlAudioInputSettings : UserControlBase
  {
    private IContainer components = null;
    #region Constants

    /// <summary>
    /// Prefix for every trace location string, and also assigned as the control's Name in
    /// InitializeComponent.
    /// </summary>
    private const string className = "UserControlAudioInputSettings";

    private const string DEFAULT_DIRECTIONS_TEXT = "Speak normally into the microphone.\r\nAdjust the Mic Level slider so that the Clip indicator does not light while speaking into the Mic.";

    /// <summary>
    /// Only its length matters here: getAudioInputDeviceNumber skips that many leading characters
    /// before parsing, so "Device 3: Line In" yields "3".
    /// </summary>
    private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device ";

    private const SampleRatesSupportedType MICROPHONE_DEFAULT_SAMPLE_RATE = SampleRatesSupportedType.twentyfourK;

    /// <summary>
    /// Baseline used by the DefaultValue attribute on Title and by ResetTitle and
    /// ShouldSerializeTitle.
    /// </summary>
    private const string DEFAULT_TITLE = "Mic Settings";

    #endregion
    #region Fields

    /// <summary>
    /// Set from AudioInputDeviceManager.Instance and shared with the three child controls; dispose
    /// sets it to null after unsubscribing.
    /// </summary>
    private AudioInputDeviceManager audioInputDeviceManager;

    private bool microphoneIsOn;

    /// <summary>
    /// Stored so that dispose can remove exactly this delegate, and so the handler can repost
    /// itself through BeginInvoke.
    /// </summary>
    private PropertyChangedEventHandler eventHandlerAudioInputDeviceManagerPropertyChanged;

    /// <summary>
    /// Localized help text loaded in initializeLocale; it is the value that ResetDirectionsText
    /// restores and that ShouldSerializeDirectionsText compares against.
    /// </summary>
    private string micVolumeAdjustDirectionsHelpText;
    private ComboBox comboBoxAudioInput;
    private Label labelAudioDevice;
    private Label labelDirections;
    private Label labelXpAudioInput;
    private ComboBox comboBoxXpAudioInput;
    private Label labelAdvanced;
    private UserControlAudioDeviceAdvanced userControlAudioDeviceAdvanced;
    private Label labelTitle;
    private UserControlAudioDeviceDebug userControlAudioDeviceDebug;
    private UserControlAudioDeviceLevel userControlAudioDeviceLevel;

    #endregion
    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether the debug controls are visible.
    /// </summary>
    /// <value>A value indicating whether the debug controls are visible.</value>
    [Description("Indicates whether debug controls are visible"),
     Category("Values"),
     DefaultValue(false),
     RefreshProperties(RefreshProperties.Repaint)]
    public bool DebugMode { get; set; }

    /// <summary>
    /// Gets or sets the directions text.
    /// </summary>
    /// <value>The directions text.</value>
    [Description("The text describing the directions for this control."),
     Category("Values"),
     DefaultValue(false),
     RefreshProperties(RefreshProperties.Repaint)]
    public string DirectionsText { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether or not the microphone is currently on.
    /// </summary>
    /// <value>A value indicating whether or not the microphone is currently on.</value>
    [EditorBrowsable(EditorBrowsableState.Advanced),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Browsable(false)]
    public bool MicrophoneIsOn
    {
      get
      {
        return this.microphoneIsOn;
      }
      set
      {
        // Only a real change toggles the enable states, so setting the same value again does
        // nothing.
        if (this.microphoneIsOn != value)
        {
          this.microphoneIsOn = value;

          // While the microphone is on, the device picker, the mixer line picker and the advanced
          // settings are disabled; they are re-enabled when it is turned off.
          SetControlEnableState(comboBoxAudioInput, !this.microphoneIsOn);
          SetControlEnableState(comboBoxXpAudioInput, !this.microphoneIsOn);
          SetControlEnableState(userControlAudioDeviceAdvanced, !this.microphoneIsOn);
          // The debug child keeps its own copy of the flag, so it is forwarded on every change.
          this.userControlAudioDeviceDebug.MicrophoneIsOn = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether PCM is the only compression allowed.
    /// </summary>
    /// <value>
    /// <c>true</c> if [pcm compression only]; otherwise, <c>false</c>.
    /// </value>
    [Description("Gets or sets a value indicating whether PCM is the only compression allowed."),
    Category("Values"),
    DefaultValue(false)]
    public bool PcmCompressionOnly
    {
      get
      {
        // No local storage: the value lives entirely in the advanced child control.
        return this.userControlAudioDeviceAdvanced.PcmCompressionOnly;
      }
      set
      {
        this.userControlAudioDeviceAdvanced.PcmCompressionOnly = value;
      }
    }

    /// <summary>
    /// Gets or sets the title text.
    /// </summary>
    /// <value>The title text.</value>
    [Description("Gets or sets the title text."),
    Category("Values"),
    DefaultValue(DEFAULT_TITLE)]
    public String Title
    {
      get
      {
        // Reads the label directly, so the title is whatever text the label shows, including the
        // resource text set in InitializeComponent.
        return this.labelTitle.Text;
      }
      set
      {
        SetControlText(this.labelTitle, value);
      }
    }

    #endregion
    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="UserControlAudioInputSettings"/> class.
    /// </summary>
    public UserControlAudioInputSettings()
    {
      string location = className + "::UserControlAudioInputSettings";
      // Verbose trace at construction; every method here traces its location string the same way.
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      // Must run first, because initializeLocale and initializePropterties write to child controls
      // that it creates. Filling the combo boxes can raise SelectedIndexChanged and so acquire a
      // device during construction.
      InitializeComponent();
      initializeLocale();
      initializePropterties();
    }

    #endregion
    #region Interfaces

    /// <summary>
    /// Loads the option settings.
    /// </summary>
    public void LoadOptionSettings()
    {
      string location = className + "::LoadOptionSettings";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      // Loads in the order manager, level control, advanced control; each step is skipped if that
      // object is null.
      if (this.audioInputDeviceManager != null)
      {
        this.audioInputDeviceManager.LoadOptionSettings();
      }
      if (this.userControlAudioDeviceLevel != null)
      {
        this.userControlAudioDeviceLevel.LoadOptionSettings();
      }
      if (this.userControlAudioDeviceAdvanced != null)
      {
        this.userControlAudioDeviceAdvanced.LoadOptionSettings();
      }
    } //end LoadOptionSettings method 

    /// <summary>
    /// Saves the option settings.
    /// </summary>
    public void SaveOptionSettings()
    {
      string location = className + "::SaveOptionSettings";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      // Saves in the reverse of the LoadOptionSettings order: advanced control, level control,
      // then the manager.
      if (userControlAudioDeviceAdvanced != null)
      {
        this.userControlAudioDeviceAdvanced.SaveOptionSettings();
      }
      if (this.userControlAudioDeviceLevel != null)
      {
        this.userControlAudioDeviceLevel.SaveOptionSettings();
      }
      if (this.audioInputDeviceManager != null)
      {
        this.audioInputDeviceManager.SaveOptionSettings();
       }
    } //end SaveOptionSettings method 

    /// <summary>
    /// Restores the default option settings.
    /// </summary>
    public void RestoreDefaultOptionSettings()
    {
      string location = className + "::RestoreDefaultOptionSettings";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      try
      {
        // Resets the shared DataManager and then reloads the manager and the child controls
        // through LoadOptionSettings. An exception from either step is traced as an error and not
        // rethrown.
        NAudio.DataManager.Instance.Reset();
        this.LoadOptionSettings();
      }
      catch (Exception ex)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, location + ": Error restoring default option settings: " + ex.ToString() );
      }
    } //end RestoreDefaultOptionSettings method 

    /// <summary>
    /// Resets the directions text to the help text.
    /// </summary>
    public void ResetDirectionsText()
    {
      // The Windows Forms designer pairs Reset and ShouldSerialize methods with a property by
      // name; this one restores the localized help text.
      this.DirectionsText = this.micVolumeAdjustDirectionsHelpText;
    }

    /// <summary>
    /// Determines whether the directions text differs from the help text.
    /// </summary>
    /// <returns><c>true</c> if the directions text should be serialized; otherwise, <c>false</c>.</returns>
    public bool ShouldSerializeDirectionsText()
    {
      // DirectionsText is written to designer code only when it differs from the localized help
      // text.
      return this.DirectionsText != this.micVolumeAdjustDirectionsHelpText;
    }

    /// <summary>
    /// Resets the PCM compression only flag.
    /// </summary>
    public void ResetPcmCompressionOnly()
    {
      // Restores the designer default of false.
      this.PcmCompressionOnly = false;
    }

    /// <summary>
    /// Determines whether the PCM compression only flag should be serialized.
    /// </summary>
    /// <returns><c>true</c> if the flag is set; otherwise, <c>false</c>.</returns>
    public bool ShouldSerializePcmCompressionOnly()
    {
      // The flag is serialized only when it is true, matching its DefaultValue of false.
      return this.PcmCompressionOnly;
    }

    /// <summary>
    /// Resets the title text to its default.
    /// </summary>
    public virtual void ResetTitle()
    {
      // Restores the DEFAULT_TITLE constant, not the resource text that InitializeComponent puts
      // in the label.
      this.Title = DEFAULT_TITLE;
    }

    /// <summary>
    /// Determines whether the title text differs from its default.
    /// </summary>
    /// <returns><c>true</c> if the title should be serialized; otherwise, <c>false</c>.</returns>
    public virtual bool ShouldSerializeTitle()
    {
      return this.Title != DEFAULT_TITLE;
    }

    #endregion
    #region Event Handling

    /// <summary>
    /// Handles the initialize of a user control.
    /// Use this to set up and add data sources to data bindings.
    /// Do not call the layout because it will cause the control to recursively load several times.
    /// </summary>
    /// <param name="e">The e.</param>
    protected override void OnLoad(EventArgs e)
    {
      string location = className + "::OnLoad";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      base.OnLoad(e);

      // Windows versions before Vista report a major version below 6. There, a localized paragraph
      // about the extra input selector is appended after a blank line. The label is set only here,
      // so later changes to DirectionsText do not show until the next Load.
      if (Environment.OSVersion.Version.Major < 6)
      {
      labelDirections.Text = this.DirectionsText + Environment.NewLine + Environment.NewLine + StringResourceManager.Instance.MicrophoneSettingsDirectionsXp;
      }
      else
      {
        labelDirections.Text = this.DirectionsText;
      }
      // The debug panel starts hidden in InitializeComponent, and nothing here hides it again.
      if (this.DebugMode)
      {
        userControlAudioDeviceDebug.Visible = true;
      }

      // Forces OnLayout so the OS-dependent repositioning is applied right after Load.
      this.PerformLayout();
    } //end OnLoad method 

    /// <summary>
    /// Subscribes to the Layout event to proper size and point the child controls.
    /// </summary>
    /// <param name="e">The <see cref="T:System.Windows.Forms.LayoutEventArgs" /> instance containing the event data.</param>
    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);

      // Layout passes can run before InitializeComponent has created the child controls, for
      // example from the base constructor. Those passes are ignored.
      if (this.labelAdvanced == null || this.userControlAudioDeviceAdvanced == null || this.labelXpAudioInput == null ||
          this.comboBoxXpAudioInput == null || this.labelAudioDevice == null || this.comboBoxAudioInput == null)
      {
        return;
      }

      // On Vista and later, the mixer line row is hidden and the Advanced row moves up into its
      // place. With the designer positions, labelAdvanced moves from (73,253) to (58,228), and the
      // advanced control moves from (135,250) to (135,225).
      if (Environment.OSVersion.Version.Major >= 6)
      {
        SetControlEnableState(comboBoxXpAudioInput, false);
        SetControlVisibleState(comboBoxXpAudioInput, false);
        SetControlEnableState(labelXpAudioInput, false);
        SetControlVisibleState(labelXpAudioInput, false);

        if (this.labelAdvanced != null && this.labelXpAudioInput != null && this.userControlAudioDeviceAdvanced != null && this.comboBoxAudioInput != null)
        {
          this.labelAdvanced.Location = new Point(this.labelAudioDevice.Location.X, this.labelXpAudioInput.Location.Y);
          this.userControlAudioDeviceAdvanced.Location = new Point(this.comboBoxAudioInput.Location.X, this.comboBoxXpAudioInput.Location.Y);
        }
      }

      if (this.comboBoxAudioInput == null ||
          this.labelDirections == null ||
          this.userControlAudioDeviceLevel == null)
      {
        return;
      }

      // The directions box matches the level control's height and stretches to the right edge of
      // the device combo box. With the designer values, the height is 165 and the width is 135 +
      // 297 - 169 = 263.
      this.labelDirections.Height = this.userControlAudioDeviceLevel.Height;
      this.labelDirections.Width = this.comboBoxAudioInput.Location.X + this.comboBoxAudioInput.Width - this.labelDirections.Location.X;
    } //end OnLayout method
    
    /// <summary>
    /// Cleans up class resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);

      // Runs after base.Dispose and whatever the disposing flag is, so the singleton manager's
      // event list no longer refers to this control.
      dispose();
    } //end dispose method

    #region Initialize

    /// <summary>
    /// Initializes the locale.
    /// </summary>
    private void initializeLocale()
    {
      // Replaces the literal title that InitializeComponent gave the debug panel with the
      // localized one.
      this.userControlAudioDeviceDebug.Title = StringResourceManager.GetString("StringDebug");
      this.micVolumeAdjustDirectionsHelpText = StringResourceManager.GetString("StringMicVolumeAdjustDirectionsHelpText");
    }

    /// <summary>
    /// Initializes the properties.
    /// </summary>
    private void initializePropterties()
    {
      string location = className + "::initializePropterties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      this.DirectionsText = StringResourceManager.Instance.MicrophoneSettingsDirections;

      // All three child controls receive this same instance, so they share one device manager.
      this.audioInputDeviceManager = AudioInputDeviceManager.Instance;

      this.userControlAudioDeviceAdvanced.AudioDeviceManager = this.audioInputDeviceManager;
      this.userControlAudioDeviceDebug.AudioDeviceManager = this.audioInputDeviceManager;
      this.userControlAudioDeviceLevel.AudioDeviceManager = this.audioInputDeviceManager;

      if (this.audioInputDeviceManager != null)
      {
        // The handler is subscribed only when the singleton exists; dispose relies on the stored
        // delegate being non-null to undo this.
        this.eventHandlerAudioInputDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioInputDeviceManager_PropertyChanged);
        this.audioInputDeviceManager.PropertyChanged += this.eventHandlerAudioInputDeviceManagerPropertyChanged;
      }

      // WaveIn.DeviceCount is NAudio's count of wave input devices. With none, the whole control
      // is disabled and neither list is built.
      if (WaveIn.DeviceCount > 0)
      { 
        comboBoxAudioInputInitialize();
        comboBoxXpAudioInputInitialize();
      }
      else
      {
        Disable();
      }
    }

    #endregion

    /// <summary>
    /// Cleans up class resources.
    /// </summary>
    private void dispose()
    {
      string location = className + "::dispose";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      // The fields are cleared after unsubscribing, so a second call finds them null and does
      // nothing.
      if (this.audioInputDeviceManager != null && this.eventHandlerAudioInputDeviceManagerPropertyChanged != null)
      {
        this.audioInputDeviceManager.PropertyChanged -= this.eventHandlerAudioInputDeviceManagerPropertyChanged;

        this.audioInputDeviceManager = null;
        this.eventHandlerAudioInputDeviceManagerPropertyChanged = null;
      }
    } //end dispose method

    /// <summary>
    /// Handles the PropertyChanged event of the microphone control.
    /// Used when audio input is attached to the device.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void audioInputDeviceManager_PropertyChanged(object sender, EventArgs e)
    {
      string location = className + "::microphoneManager_PropertyChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);
      
      // PropertyChanged may be raised off the UI thread. The stored delegate is reposted with
      // BeginInvoke and runs again on the UI thread, where the else branch applies. BeginInvoke
      // failures, such as when no window handle exists yet, are traced and the update is dropped.
      if (this.InvokeRequired)
      {
        try
        {
          this.BeginInvoke(this.eventHandlerAudioInputDeviceManagerPropertyChanged, new object[] { sender, e });
        }
        catch (Exception ex)
        {
          string message = ": BeginInvoke Exception: " + ex.ToString();
          Debugging.TRACE_EVENT(TraceEventType.Error, 2, location + message);
        }
      }
      else
      {
        // Any manager property change rebuilds both lists; the property name is not inspected.
        comboBoxAudioInputInitialize();
        comboBoxXpAudioInputInitialize();
      }
    } //end microphoneManager_PropertyChanged method

    /// <summary>
    /// Populates the audio input device list combo box.
    /// </summary>
    private void comboBoxAudioInputInitialize()
    {
      string location = className + "::comboBoxAudioInputInitialize";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);
      
      // Clearing first keeps repeated notifications from duplicating entries.
      this.comboBoxAudioInput.Items.Clear();

      if (this.audioInputDeviceManager.AudioDeviceList == null || this.audioInputDeviceManager.AudioDeviceList.Count <= 0)
      {
        // The warning is traced only while still enabled, so repeated empty notifications after
        // Disable stay quiet.
        if (this.Enabled)
        {
          // If we're disabled, never mind
          Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": No audio devices found.");
        }
        // With no devices, the control is disabled, the selection is cleared, and the combo box
        // text is set to the localized connect prompt.
        Disable();
        comboBoxAudioInput.SelectedIndex = -1;
        this.comboBoxAudioInput.Text = StringResourceManager.Instance.ConnectMicrophone;
      }
      else
      {
        foreach (IAudioDeviceProperties audioDeviceProperties in this.audioInputDeviceManager.AudioDeviceList)
        {
          // Item text is the device's ToString(). The parsing helpers below expect it to be the
          // prefix, a number, a colon, a space and the product name.
          this.comboBoxAudioInput.Items.Add(audioDeviceProperties.ToString());
          Debugging.TRACE_EVENT(TraceEventType.Information, 8, location + ": " + audioDeviceProperties.ToString());
        }

        // Items are added in list order, so combo index equals manager list index. Setting the
        // acquired index can raise SelectedIndexChanged, which acquires that same device again.
        this.comboBoxAudioInput.SelectedIndex = this.audioInputDeviceManager.AudioDeviceAcquiredIndex;

        Enable();
      }
    } //end comboBoxAudioInputInitialize method

    /// <summary>
    /// Gets the selected audio input device properties.
    /// </summary>
    /// <returns>The selected IAudioDeviceProperties.</returns>
    private IAudioDeviceProperties getSelectedAudioDeviceProperties()
    {
      string location = className + "::getSelectedAudioDeviceProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      // Returns null when the combo box is missing or the manager has no devices; a null
      // SelectedItem makes the parsing helpers throw ArgumentNullException.
      if (this.comboBoxAudioInput == null || this.comboBoxAudioInput.Items.Count < 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": comboBoxAudioInput == null || comboBoxAudioInput.Items.Count < 0");
        return null;
      }
      else if (this.audioInputDeviceManager.AudioDeviceList == null || this.audioInputDeviceManager.AudioDeviceList.Count <= 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": this.microphoneManager.AudioDeviceList == null || this.microphoneManager.AudioDeviceList.Count <= 0");
        return null;
      }

      // For "Device 2: Line In", the number is 2 and the name is "Line In". If list entry 2 exists
      // and has that ProductName, it is returned directly. Otherwise the first entry with a
      // matching ProductName is returned, and if none matches the result is null.
      int selectedDeviceNumber = getAudioInputDeviceNumber( (string)this.comboBoxAudioInput.SelectedItem) ;
      string productName = getAudioInputProductName( (string)this.comboBoxAudioInput.SelectedItem);
      if (this.audioInputDeviceManager.AudioDeviceList.Count > selectedDeviceNumber && this.audioInputDeviceManager.AudioDeviceList[selectedDeviceNumber].ProductName == productName)
      {
        return this.audioInputDeviceManager.AudioDeviceList[selectedDeviceNumber];
      }

      foreach (IAudioDeviceProperties properties in this.audioInputDeviceManager.AudioDeviceList)
      {
        if (properties.ProductName == productName)
        {
          return properties;
        }
      }

      Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": " + productName + " not found.");
      return null;
    } //end getSelectedAudioDeviceProperties method

    /// <summary>
    /// Converts the string into an audio input device number.
    /// </summary>
    /// <param name="microphoneDescription">the string to convert.</param>
    /// <returns>the audio input device number from the string.</returns>
    private int getAudioInputDeviceNumber(string microphoneDescription)
    {
      string location = className + "::getAudioInputDeviceNumber";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      if (string.IsNullOrEmpty(microphoneDescription))
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": invalid argument.");
        throw new ArgumentNullException(location);
      }

      // For "Device 12: Headset", the split gives "Device 12" and " Headset". Substring of the
      // first piece past the 7-character prefix gives "12", which parses to 12.
      string[] microphone = microphoneDescription.Split(':');
      int deviceNumber = -1;
      bool parsed = false;
      if (microphone.Length  > 0)
      {
        parsed = Int32.TryParse(microphone[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out deviceNumber);
      }
      // On a parse failure a warning is traced, and the value TryParse leaves in deviceNumber, 0,
      // is returned.
      if (!parsed)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": failed to parse device number integer: " + microphoneDescription);
      }

      return deviceNumber;
    } //end getAudioInputDeviceNumber method

    /// <summary>
    /// Converts the string into the audio input product name.
    /// </summary>
    /// <param name="microphoneDescription">the string to convert.</param>
    /// <returns>the audio input product name.</returns>
    private string getAudioInputProductName(string microphoneDescription)
    {
      string location = className + "::getAudioInputProductName";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      if (string.IsNullOrEmpty(microphoneDescription))
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location + ": invalid argument.");
        throw new ArgumentNullException(location);
      }

      string[] microphone = microphoneDescription.Split(':');
      string productName = String.Empty;
      if (microphone.Length > 0)
      {
        // Takes the text after the first colon and drops its first character, the space, so "
        // Headset" becomes "Headset". A name that itself contains a colon is cut short at that
        // colon.
        productName = microphone[1].Remove(0, 1);
      }
      return productName;
    } //end getAudioInputProductName method

    /// <summary>
    /// Populates the sub audio input device list combo box for Windows XP.
    /// </summary>
    private void comboBoxXpAudioInputInitialize()
    {
      string location = className + "::comboBoxXpAudioInputInitialize";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);
      
      // On Vista and later this list is never filled, matching OnLayout, which hides it there.
      if (Environment.OSVersion.Version.Major >= 6)
      {
        return; // Must be an OS prior to Vista
      }

      // The mixer is opened by the acquired device's number, so nothing is built until a device is
      // acquired.
      if (this.audioInputDeviceManager == null || this.audioInputDeviceManager.AudioDeviceAcquired == null)
      {
        return;
      }

      this.comboBoxXpAudioInput.Items.Clear();

      // Walks the NAudio mixer's wave-in destination lines. It keeps each source line whose
      // TargetName equals the acquired device's ProductName and lists it once per Volume control
      // it has.
      Mixer mixer = new Mixer(this.audioInputDeviceManager.AudioDeviceAcquired.DeviceNumber);
      Debugging.TRACE_EVENT(TraceEventType.Information, 8, location + ": "  + mixer.ToString());

      foreach (MixerLine destination in mixer.Destinations)
      {
        Debugging.TRACE_EVENT(TraceEventType.Information, 8, location + ": " + destination.ToString());
        if (destination.ComponentType == MixerLineComponentType.DestinationWaveIn)
        {
          foreach (MixerLine source in destination.Sources)
          {
            if (source.TargetName == this.audioInputDeviceManager.AudioDeviceAcquired.ProductName)
            {
              foreach (MixerControl mixerControl in source.Controls)
              {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, location + ": " + mixerControl.ToString());
                if (mixerControl.ControlType == MixerControlType.Volume)
                {
                  this.comboBoxXpAudioInput.Items.Add(source.Name);
                }
              }
            }
          }
        }

        // This check sits inside the destination loop, so the selection and enable state are
        // re-evaluated after each destination; the last pass reflects all collected items. Setting
        // index 0 raises SelectedIndexChanged, which passes the first line to the level control.
        // With no destinations, the enable state is left as it was.
        if (this.comboBoxXpAudioInput.Items.Count > 0)
        {
          this.comboBoxXpAudioInput.SelectedIndex = 0;
          SetControlEnableState(comboBoxXpAudioInput, true);
          SetControlEnableState(labelXpAudioInput, true);
        }
        else
        {
          SetControlEnableState(comboBoxXpAudioInput, false);
          SetControlEnableState(labelXpAudioInput, false);
        }
      }
    } //end comboBoxXpAudioInputInitialize method

    /// <summary>
    /// Handles the SelectedIndexChanged event of the comboBoxAudioInput control.
    /// This acquires the selected device.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void comboBoxAudioInput_SelectedIndexChanged(object sender, EventArgs e)
    {
      string location = className + "::comboBoxAudioInput_SelectedIndexChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      // A negative index, for example after the list is cleared, is ignored instead of acquiring.
      if (this.userControlAudioDeviceLevel == null || this.comboBoxAudioInput.SelectedIndex < 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location);
        return;
      }

      // The combo index is used directly as the AudioDeviceList index, which relies on
      // comboBoxAudioInputInitialize having added the items in list order. The mixer line list is
      // then rebuilt for the newly acquired device.
      this.audioInputDeviceManager.Acquire(this.audioInputDeviceManager.AudioDeviceList[this.comboBoxAudioInput.SelectedIndex]);
      this.comboBoxXpAudioInputInitialize();
    } //end comboBoxAudioInput_SelectedIndexChanged method
 
    /// <summary>
    /// Handles the SelectedIndexChanged event of the comboBoxXpAudioInput control.
    /// This sets the XPAudioInput property of the UserControlAudioDeviceLevel.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)
    {
      string location = className + "::comboBoxXpAudioInput_SelectedIndexChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, location);

      if (this.userControlAudioDeviceLevel == null || this.comboBoxXpAudioInput.SelectedIndex < 0)
      {
        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, location);
        return;
      }

      // Items are plain source line names, so the selected string is handed to the level control
      // as is.
      this.userControlAudioDeviceLevel.XpAudioInput = (string)this.comboBoxXpAudioInput.SelectedItem;
    } //end comboBoxXpAudioInput_SelectedIndexChanged method

    #endregion
    #region Designer



    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.labelDirections = new System.Windows.Forms.Label();
      this.labelAudioDevice = new System.Windows.Forms.Label();
      this.comboBoxAudioInput = new System.Windows.Forms.ComboBox();
      this.labelXpAudioInput = new System.Windows.Forms.Label();
      this.comboBoxXpAudioInput = new System.Windows.Forms.ComboBox();
      this.labelAdvanced = new System.Windows.Forms.Label();
      this.labelTitle = new System.Windows.Forms.Label();
      this.userControlAudioDeviceDebug = new UserControlAudioDeviceDebug();
      this.userControlAudioDeviceAdvanced = new UserControlAudioDeviceAdvanced();
      this.userControlAudioDeviceLevel = new UserControlAudioDeviceLevel();
      this.PanelMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // PanelMain
      // 
      this.PanelMain.Controls.Add(this.userControlAudioDeviceLevel);
      this.PanelMain.Controls.Add(this.userControlAudioDeviceDebug);
      this.PanelMain.Controls.Add(this.labelTitle);
      this.PanelMain.Controls.Add(this.labelAdvanced);
      this.PanelMain.Controls.Add(this.userControlAudioDeviceAdvanced);
      this.PanelMain.Controls.Add(this.labelXpAudioInput);
      this.PanelMain.Controls.Add(this.comboBoxXpAudioInput);
      this.PanelMain.Controls.Add(this.comboBoxAudioInput);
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
      this.labelAudioDevice.Text = StringResourceManager.Instance.AudioDevice;
      // 
      // comboBoxAudioInput
      // 
      this.comboBoxAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAudioInput.FormattingEnabled = true;
      this.comboBoxAudioInput.Location = new System.Drawing.Point(135, 198);
      this.comboBoxAudioInput.Name = "comboBoxAudioInput";
      this.comboBoxAudioInput.Size = new System.Drawing.Size(297, 21);
      this.comboBoxAudioInput.TabIndex = 5;
      this.comboBoxAudioInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxAudioInput_SelectedIndexChanged);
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
      this.labelXpAudioInput.Text = StringResourceManager.Instance.AudioInput;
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
      this.labelAdvanced.Text = StringResourceManager.Instance.Advanced;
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
      this.labelTitle.Text = StringResourceManager.Instance.Microphone;
      // 
      // userControlAudioDeviceDebug
      // 
      this.userControlAudioDeviceDebug.BackColor = System.Drawing.Color.Transparent;
      this.userControlAudioDeviceDebug.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.userControlAudioDeviceDebug.Location = new System.Drawing.Point(7, 277);
      this.userControlAudioDeviceDebug.Margin = new System.Windows.Forms.Padding(1);
      this.userControlAudioDeviceDebug.Name = "userControlAudioDeviceDebug";
      this.userControlAudioDeviceDebug.Size = new System.Drawing.Size(425, 93);
      this.userControlAudioDeviceDebug.TabIndex = 10;
      this.userControlAudioDeviceDebug.Title = "Debug";
      this.userControlAudioDeviceDebug.Visible = false;
      // 
      // userControlAudioDeviceAdvanced
      // 
      this.userControlAudioDeviceAdvanced.BackColor = System.Drawing.Color.Transparent;
      this.userControlAudioDeviceAdvanced.Location = new System.Drawing.Point(135, 250);
      this.userControlAudioDeviceAdvanced.Margin = new System.Windows.Forms.Padding(1);
      this.userControlAudioDeviceAdvanced.Name = "userControlAudioDeviceAdvanced";
      this.userControlAudioDeviceAdvanced.Size = new System.Drawing.Size(297, 21);
      this.userControlAudioDeviceAdvanced.TabIndex = 9;
      // 
      // userControlAudioDeviceLevel
      // 
      this.userControlAudioDeviceLevel.BackColor = System.Drawing.Color.Transparent;
      this.userControlAudioDeviceLevel.Location = new System.Drawing.Point(7, 26);
      this.userControlAudioDeviceLevel.Margin = new System.Windows.Forms.Padding(1);
      this.userControlAudioDeviceLevel.Name = "userControlAudioDeviceLevel";
      this.userControlAudioDeviceLevel.Size = new System.Drawing.Size(155, 165);
      this.userControlAudioDeviceLevel.TabIndex = 11;
      // 
      // UserControlAudioInputSettings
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
  } //end UserControlAudioInputSettings class
  #endregion // Designer
} //end NAudioControls.UserControls.AudioIo namespace
