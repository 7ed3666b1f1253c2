using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

using SpotlightLibrary.Protocol;
using SpotlightLibrary.Protocol.MaxaBeam;

namespace SpotlightLibrary.Devices
{
  /// <summary>
  /// The TelvotecLaserDevice class is used to encapsulate
  /// the I/O functions for a spotlight device.
  /// </summary>
  [XmlRoot("TelvotecLaserDevice")]
  [ComVisible(false)]
  public class TelvotecLaserDevice : ControlInterfaceDevice, ILaserDevice
  {
    #region Constants

    /// <summary>
    /// The class name.
    /// </summary>
    private const string className = "TelvotecLaserDevice";

    /// <summary>
    /// The default device description value.
    /// </summary>
    public const string DEFAULT_DEVICE_DESCRIPTION = "TELVOTEC Laser";

    /// <summary>
    /// The default poweroff on close value.
    /// </summary>
    public const bool DEFAULT_POWER_OFF_ON_CLOSE = true;

    private const string XML_PowerOffOnClose = "PowerOffOnClose";

    #endregion

    #region Variables

    /// <summary>
    /// Driver version number.
    /// </summary>
    private float versionNumber;

    /// <summary>
    /// The connection temerature value.
    /// </summary>
    private string temperature;

    private bool powerOffOnClose;

    #endregion

    #region Properties

    /// <summary>
    /// Gets/sets the power state to on or off.
    /// </summary>
    [XmlIgnore]
    public override bool PowerState
    {
      get { return base.PowerState; }
      set
      {
        // Writes go out only on a change, so setting the current state again sends nothing to the
        // laser. The base state changes only when a beam level response comes back.
        if (PowerState != value)
        {
          // Only queues the beam command and a beam level query. PowerState itself is updated
          // later, when the response arrives in ProcessReceivedMessage.
          this.setPowerState(value);
        }
      }
    }

    /// <summary>
    /// The connection temperature value.
    /// </summary>
    [XmlIgnore]
    public string Temperature
    {
      get => temperature;
      private set
      {
        if (temperature != value)
        {
          temperature = value;

          // Raised only when the text changes, so repeated readings of the same temperature do not
          // notify observers.
          OnPropertyChanged(nameof(Temperature));
        }
      }
    }

    /// <summary>
    /// Get or sets a value as to whether device power should be turned off
    /// when the communications connection to the device is closed.
    /// </summary>
    [XmlElement(XML_PowerOffOnClose, IsNullable = false)]
    public bool PowerOffOnClose
    {
      get { return powerOffOnClose; }
      set
      {
        if (powerOffOnClose != value)
        {
          powerOffOnClose = value;
          // The notification uses the XML element name. This matches the property name only
          // because both are "PowerOffOnClose".
          OnPropertyChanged(XML_PowerOffOnClose);
        }
      }
    }

    #endregion

    #region Constructor, destructor

    /// <summary>
    /// The class constructor.
    /// </summary>
    public TelvotecLaserDevice()
    {
      string THIS = className + "::TelvotecLaserDevice()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sends the custom command to the device.  This method adds the custom command 
    /// to the transmit queue.
    /// </summary>
    /// <param name="text">The user entered command text.</param>
    /// <returns>Returns true if the command is waiting for a response from the device,
    /// otherwise false.</returns>
    public override bool SendCustomCommand(string text)
    {
      const string THIS = className + "::SendCustomCommand";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // Passing true marks this as a user command. ProcessReceivedMessage forwards its response to
      // observers and then returns without parsing it.
      MaxaBeamCommand command = new MaxaBeamCommand(text, true);
      this.AddCommandToTransmitQueue(command);
      return command.WaitingForResponse;
    }

    /// <summary>
    /// Loads values from the program option file.
    /// </summary>
    public override void LoadOptionSettings()
    {
      string THIS = className + "::LoadOptionSettings";
      Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_NORMAL, THIS);

      try
      {
        base.LoadOptionSettings();
        if (String.IsNullOrEmpty(this.DeviceName))
          this.DeviceName = DataManager.Instance.SettingDefaultLaserDeviceName;
        // An empty description, or one equal to the default, is set to the default. Any other
        // description from the base settings is kept.
        if (String.IsNullOrEmpty(this.DeviceDescription) || (this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
          this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
        this.ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultLaserResponseTimeout;
        this.ResponseTimeoutRetries = DataManager.Instance.SettingDefaultLaserRetryAttempts;
        this.StatusTimerInterval = DataManager.Instance.SettingDefaultLaserStatusTimerInterval;

        // Option defaults overwrite any PowerOffOnClose value set before this call.
        this.PowerOffOnClose = DataManager.Instance.SettingDefaultLaserPowerOffOnClose;
      }
      catch (Exception ex)
      {
        // Errors are only logged. Any settings assigned before the failure stay in effect.
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TEXT_LOG_ERROR, $"{THIS}: Error loading option settings: {ex}");
      }
    }

    /// <summary>
    /// Returns a string that represents this object.
    /// </summary>
    /// <returns>The string representation of this object.</returns>
    public override string ToString()
    {
      const string THIS = className + "::ToString";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      return base.ToString();
    }

    /// <summary>
    /// Build the diagnostic query command.
    /// </summary>
    public void QueryBeamLevel()
    {
      string THIS = className + "::QueryBeamLevel";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.BeamLevel);
      this.AddCommandToTransmitQueue(command);
    }

    /// <summary>
    /// Build the diagnostic query command.
    /// </summary>
    public void QueryTemperature()
    {
      string THIS = className + "::QueryTemperature";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.Temperature);
      this.AddCommandToTransmitQueue(command);
    }

    /// <summary>
    /// Build the diagnostic query command.
    /// </summary>
    public void QueryVersion()
    {
      string THIS = className + "::QueryVersion";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.Version);
      this.AddCommandToTransmitQueue(command);
    }
    /// <summary>
    /// Gets the xml equelavant of this object.
    /// </summary>
    /// <param name="writer">The xml stream to write to.</param>
    public override void WriteXml(XmlWriter writer)
    {
      string THIS = className + "::WriteXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.WriteXml(writer);
      WriteString(writer, XML_PowerOffOnClose, PowerOffOnClose.ToString());
    }

    /// <summary>
    /// Initializes the device's property values.
    /// </summary>
    protected override void InitializeProperties()
    {
      string THIS = className + "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // Set before the base call, so that the base initialization sees this interval.
      this.StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

      base.InitializeProperties();

      this.InterfaceDeviceType = SpotlightDeviceTypes.TELVOTEC_Laser.ToString();
      if (String.IsNullOrEmpty(this.DeviceDescription))
        this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
      this.ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

      this.Temperature = string.Empty;

      // Uses base.PowerState to set the local state only. The overriding setter would queue beam
      // commands to the device.
      base.PowerState = false;

      this.versionNumber = 0.0f;

      // Goes through the property setter, so observers get a change notification if the value
      // differs.
      this.PowerOffOnClose = DEFAULT_POWER_OFF_ON_CLOSE;
    }

    /// <summary>
    /// Closes the interface port.
    /// </summary>
    protected override void CloseConnection(string reason)
    {
      string THIS = className + "::CloseConnection";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // Send the beam off command to the spotlight.
      if (this.PowerOffOnClose && this.InterfacePortConnected)
      {
        MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOff);
        this.AddCommandToTransmitQueue(command);
        // Marked off at once, because no beam level reply is expected after the connection closes.
        base.PowerState = false;
      }
      // Then close the communications connection.
      base.CloseConnection(reason);
    }

    /// <summary>
    /// Reads diagnostics information from the spotlight.
    /// </summary>
    protected override void StartupQuery()
    {
      string THIS = className + "::StartupQuery";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // The cached values are reset after the base startup work. This way stale readings from an
      // earlier connection are not shown before fresh replies arrive.
      base.StartupQuery();

      this.temperature = string.Empty;
      // Writes the backing field directly, so no beam command is sent and no notification is
      // raised.
      this.powerState = false;
      this.versionNumber = 0.0f;

      // Only the version is queried here. Status queries start after the version reply confirms
      // the device is a laser, in ProcessReceivedMessage.
      this.QueryVersion();
    }

    /// <summary>
    /// Query the remote device for its current status.
    /// </summary>
    protected void QueryStatus()
    {
      const string THIS = className + "::QueryStatus";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      this.QueryBeamLevel();
      this.QueryTemperature();
    }

    /// <summary>
    /// Processes messages received from the device.
    /// </summary>
    /// <param name="command">The command whose response is to be processed.</param>
    protected override void ProcessReceivedMessage(IDeviceCommand command)
    {
      const string THIS = className + "::ProcessReceivedMessage";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      try
      {
        // The response is used without a null check. A command that is not a MaxaBeamCommand
        // throws here, and the exception is logged by the catch below.
        MaxaBeamCommand maxaCommand = command as MaxaBeamCommand;
        OnDeviceMessageReceived(maxaCommand.Response);
        // If the command is a user command then sit back and relax.
        if (command.IsUserCommand)
        {
          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_NORMAL,
                THIS + ": custom command response received.");
          return;
        }
        string text = ": Received - " + maxaCommand.Response.Message;
        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_NORMAL,
              THIS + text);

        // Test to see if this is really read feedback.
        if (maxaCommand.Response is WriteFeedbackResponse feedback)
        {
          // Test to see if the response is the beam power state.
          if (feedback is WriteFeedbackBeamLevelResponse)
          {
            WriteFeedbackBeamLevelResponse stateResponse = (WriteFeedbackBeamLevelResponse)maxaCommand.Response;
            // Both Normal and Off are mapped to the local state. Any other level is only logged
            // and leaves PowerState unchanged.
            switch (stateResponse.BeamLevel)
            {
              case SpotlightStateType.Normal:
                // Uses base.PowerState to record what the device reported without sending another
                // command.
                base.PowerState = true;
                break;
              case SpotlightStateType.Off:
                base.PowerState = false;
                break;
              default:
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TEXT_LOG_WARNING,
                      THIS + ": unknown beam level response: " + stateResponse.BeamLevel.ToString());
                break;
            }
          }
          // Test to see if the response is the temperature.
          else if (feedback is WriteFeedbackTemperatureResponse)
          {
            WriteFeedbackTemperatureResponse temperatureResponse = (WriteFeedbackTemperatureResponse)maxaCommand.Response;
            // Produces text such as "25˚ C" for a reading of 25.
            this.Temperature = temperatureResponse.Temperature.ToString() + "˚ C";
          }
          // Test to see if the response is the firwmare version.
          else if (feedback is WriteFeedbackVersionResponse)
          {
            WriteFeedbackVersionResponse versionResponse = (WriteFeedbackVersionResponse)maxaCommand.Response;
            if (!versionResponse.IsLaser)
            {
              // Closing with PowerOffOnClose set queues a beam off command to the unit before the
              // connection closes.
              this.CloseConnection("Remote device is not a laser!");
              return;
            }
            this.versionNumber = versionResponse.Version;
            this.DeviceVersion = versionNumber.ToString();
            // Startup is marked complete only after the unit identifies itself as a laser. The
            // first status query follows immediately.
            this.StartupComplete = true;
            this.QueryStatus();
          }
          else
          {
            text = ": Unknown response - " + maxaCommand.Response.Message;
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TEXT_LOG_WARNING,
                  THIS + text);
          }
        }
        else
        {
          text = ": Unknown response - " + maxaCommand.Response.Message;
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TEXT_LOG_WARNING,
                THIS + text);

        }

      }
      catch (Exception ex)
      {
        // All errors from parsing a response are logged and swallowed, so one bad reply does not
        // stop later replies from being processed.
        string text = ": Exception caught - " + ex.ToString();
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TEXT_LOG_ERROR,
                  THIS + text);
      }
    }

    /// <summary>
    /// Calls the device device status method.
    /// </summary>
    /// <param name="e">The timer event data.</param>
    protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
    {
      string THIS = className + "::HandleStatusTimerElapsed";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      this.QueryStatus();
    }

    /// <summary>
    /// Parses data retrieved from an xml element.
    /// </summary>
    /// <param name="reader">The xml stream to read from.</param>
    protected override void ParseXml(XmlReader reader)
    {
      string THIS = className + "::ParseXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      string text = string.Empty;
      switch (reader.Name)
      {
        case XML_PowerOffOnClose:
          text = GetXmlText(reader);
          // bool.Parse accepts only "True" or "False", ignoring case. Any other text throws, and
          // this method does not catch it.
          this.PowerOffOnClose = bool.Parse(text);
          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_DETAILED,
            THIS + ": " + reader.Name + ": " + text);
          break;
        default:
          base.ParseXml(reader);
          break;
      }
    }

    /// <summary>
    /// Populates the hashtable with the serialized values of this object.
    /// </summary>
    /// <param name="hashtable">The hashtable to populate with this object data.</param>
    protected override void ToHashtable(Hashtable hashtable)
    {
      string THIS = className + "::ToHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.ToHashtable(hashtable);
      hashtable.Add(XML_PowerOffOnClose, PowerOffOnClose);
    }

    /// <summary>
    /// Sets class properties from hashtable key/value pairs.
    /// </summary>
    /// <param name="entry">The hashtable entry to read from.</param>
    protected override void FromHashtable(DictionaryEntry entry)
    {
      string THIS = className + "::FromHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      string elementName = (string)entry.Key;
      switch (elementName)
      {
        case XML_PowerOffOnClose:
          // The unboxing cast requires the stored value to be a bool, as written by ToHashtable.
          // Any other type throws InvalidCastException.
          this.PowerOffOnClose = (bool)entry.Value;
          break;
        default:
          base.FromHashtable(entry);
          break;
      }
    }

    /// <summary>
    /// Sets the beam level.
    /// </summary>
    /// <param name="value">The beam level value.</param>
    private void setBeamLevel(BeamLevelType value)
    {
      string THIS = className + "::setBeamLevel";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      MaxaBeamCommand command = null;
      switch (value)
      {
        case BeamLevelType.Low:
          command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnLow);
          break;
        case BeamLevelType.Normal:
          command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnNormal);
          break;
        case BeamLevelType.High:
          command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnHigh);
          break;
        default:
          // BeamLevelType values other than Low, Normal and High throw before anything is queued.
          throw new NotImplementedException(value.ToString());
      }
      this.AddCommandToTransmitQueue(command);
      // Each beam command is followed by a level query, so the local state tracks what the device
      // actually reports.
      this.QueryBeamLevel();
    }

    /// <summary>
    /// The power off method.
    /// </summary>
    private void powerBeamOff()
    {
      // The trace name used here is "powerOff", which differs from the method name.
      string THIS = className + "::powerOff";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOff);
      this.AddCommandToTransmitQueue(command);
      this.QueryBeamLevel();
    }

    /// <summary>
    /// The power on method.
    /// </summary>
    private void powerBeamOn()
    {
      string THIS = className + "::powerBeamOn";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnNormal);
      this.AddCommandToTransmitQueue(command);
      this.QueryBeamLevel();
    }

    /// <summary>
    /// Sets the power state.
    /// </summary>
    /// <param name="value">True to set power on, false to set power off.</param>
    private void setPowerState(bool value)
    {
      string THIS = className + "::setPowerState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      if (value == false)
        this.powerBeamOff();
      else
        this.powerBeamOn();
    }

    #endregion

  }
}
