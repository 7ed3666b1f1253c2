using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using AudioAmplifierLibrary.Protocol;
using AudioAmplifierLibrary.Protocol.Hid;
using AudioAmplifierLibrary.Protocol.Sam;
using AudioAmplifierLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Simulators;


namespace AudioAmplifierLibrary.Devices
{
    /// <summary>
    /// A simulator to respond with data representative of the Audio Amplifier Control Boards
    /// </summary>
    [XmlRoot("AudioAmplifierSimulator")]
    [ComVisible(false)]
    public abstract class AudioAmplifierDevice : SimulatorDevice, IAudioAmplifierDevice
    {
        /// <summary>
        /// the class name, used for debug messages
        /// </summary>
        private const string className = "AudioAmplifierSimulator";

        /// <summary>
        /// the default device description
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "Audio Amplifier Simulator";

        // Private member variables
        private int gain;
        private int gainMaximum;
        private int gainMinimum;
        private int gainMaximumBoundary;
        private int gainMinimumBoundary;
        private double volumePercentage;
        private int volumePercentageLimit;
        private bool mute;
        private List<AmplifierRegisterControlType> amplifierControlRegister;
        private List<AmplifierRegisterControlType> amplifierControlRegisterPrevious;

        // Variables related to camera control
        private int splTargetDistance;

        // Variables related to status
        private string statusBits;
        private string gpio4;
        private string gpio5;
        private double currentSensor;
        private bool currentSensorSupported;
        private double temperature;
        private double fiveVolt;
        private double twelveVolt;
        private double fortyEightVolt;

        // Variables related to configuration and settings
        private bool muteOnClose;

        // variables related to SPL calculations
        private double maximumSplAtOneMeter;
        private double minimumSplAtOneMeter;

        //-----------------------------------------------------
        // Public properties and accessors
        //-----------------------------------------------------
        #region Public properties

        //-----------------------------------------------------
        /// <summary>
        /// Gain is an attenuation value in dB from RF
        /// </summary>
        [XmlIgnore]
        public int Gain
        {
            get { return gain; }
            set
            {
                // The setter runs only when the value changes, so assigning the current gain sends
                // no command.
                if (gain != value)
                {
                    setGain(value);
                }
            }
        }

        //-----------------------------------------------------
        /// <summary>
        /// The maximum gain that the operator can select
        /// </summary>
        [XmlIgnore]
        public int GainMaximum
        {
            get { return gainMaximum; }
            set
            {
                // The notification here is raised after setGainMaximum returns, even if it logged
                // and swallowed an error.
                if (value != gainMaximum)
                {
                    setGainMaximum(value);
                    OnPropertyChanged("GainMaximum");
                }
            }
        }

        //-----------------------------------------------------
        /// <summary>
        /// The minimum gain that the operator can select
        /// </summary>
        [XmlIgnore]
        public int GainMinimum
        {
            get { return gainMinimum; }
            set
            {
                if (value != gainMinimum)
                {
                    // The minimum is stored without a range check and without recomputing the
                    // volume percentage.
                    gainMinimum = value;
                    OnPropertyChanged("GainMinimum");
                }
            }
        }

        //-----------------------------------------------------
        /// <summary>
        /// The volume as a percentage, which maps to the gain range
        /// </summary>
        [XmlIgnore]
        public double VolumePercentage
        {
            get { return volumePercentage; }
            set
            {
                // Out-of-range percentages throw ArgumentException from setVolumePercentage.
                if (volumePercentage != value)
                {
                    setVolumePercentage(value);
                }
            }
        }

        //-----------------------------------------------------
        /// <summary>
        /// The maximum volume as a percentage (<= 100%), which maps to the acceptable gain range
        /// </summary>
        [XmlIgnore]
        public int VolumePercentageLimit
        {
            get { return volumePercentageLimit; }
            set
            {
                // Setting the limit goes through GainMaximum, which also persists the limit.
                if (volumePercentageLimit != value)
                {
                    setVolumePercentageLimit(value);
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the temperature status property
        //-----------------------------------------------------
        /// <summary>
        /// The Temperature (in degrees Celsius) of the control board
        /// </summary>
        [XmlIgnore]
        public double Temperature
        {
            get { return temperature; }
            private set
            {
                if (temperature != value)
                {
                    temperature = value;
                    OnPropertyChanged("Temperature");
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the fiveVolt status property
        //-----------------------------------------------------
        /// <summary>
        /// The Five Volt Sensor status value, in Volts
        /// </summary>
        [XmlIgnore]
        public double FiveVolt
        {
            get { return fiveVolt; }
            private set
            {
                if (fiveVolt != value)
                {
                    fiveVolt = value;
                    OnPropertyChanged("FiveVolt");
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the twelveVolt status property
        //-----------------------------------------------------
        /// <summary>
        /// The Twelve Volt Sensor status value, in Volts
        /// </summary>
        [XmlIgnore]
        public double TwelveVolt
        {
            get { return twelveVolt; }
            private set
            {
                if (twelveVolt != value)
                {
                    twelveVolt = value;
                    OnPropertyChanged("TwelveVolt");
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the fortyEightVolt status property
        //-----------------------------------------------------
        /// <summary>
        /// The Forty-Eight Volt Sensor status value, in Volts
        /// </summary>
        [XmlIgnore]
        public double FortyEightVolt
        {
            get { return fortyEightVolt; }
            private set
            {
                if (fortyEightVolt != value)
                {
                    fortyEightVolt = value;
                    OnPropertyChanged("FortyEightVolt");
                }
            }
        }

        //-----------------------------------------------------
        // Setter for the mute status property
        //-----------------------------------------------------
        /// <summary>
        /// True indicates that sound is muted.
        /// </summary>
        [XmlIgnore]
        public bool Mute
        {
            get { return mute; }
            set
            {
                // A changed value only queues mute or unmute requests. The mute field is updated
                // when a status reply arrives.
                if (mute != value)
                {
                    setMute(value);
                }
            }
        }


        //-----------------------------------------------------
        // Private setter for the statusBits property
        //-----------------------------------------------------
        /// <summary>
        /// A 2-character (hex) string that represents the status bits - exactly as read from the unit
        /// </summary>
        [XmlIgnore]
        public string StatusBits
        {
            get { return statusBits; }
            private set
            {
                if (statusBits != value)
                {
                    statusBits = value;
                    OnPropertyChanged("StatusBits");
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the gpio4 status property
        //-----------------------------------------------------
        /// <summary>
        /// The manufacturing date read from GPIO register 4
        /// (manufacturing date is stored in 4 different 
        /// registers: 2 & 3 for one amplifier and 4 & 5 for
        /// the other).
        /// </summary>
        [XmlIgnore]
        public string Gpio4
        {
            get { return gpio4; }
            private set
            {
                if (gpio4 != value)
                {
                    gpio4 = value;
                    OnPropertyChanged("Gpio4");
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the gpio5 status property
        //-----------------------------------------------------
        /// <summary>
        /// The manufacturing date read from GPIO register 5
        /// (manufacturing date is stored in 4 differnt
        /// registers: 2 & 3 for one amplifier and 4 & 5 for
        /// the other).
        /// </summary>
        [XmlIgnore]
        public string Gpio5
        {
            get { return gpio5; }
            private set
            {
                if (gpio5 != value)
                {
                    gpio5 = value;
                    OnPropertyChanged("Gpio5");
                }
            }
        }

        //-----------------------------------------------------
        // Private setter for the CurrentSensor status property
        //-----------------------------------------------------
        /// <summary>
        /// The Audio Amplifier Control Board Active Current Sensor reading (milliamperes)
        /// </summary>
        [XmlIgnore]
        public double CurrentSensor
        {
            get { return currentSensor; }
            private set
            {
                if (currentSensor != value)
                {
                    currentSensor = value;
                    OnPropertyChanged("CurrentSensor");
                }
            }
        }

        //----------------------------------------------------
        // Public setter AmplifierControlRegister property
        //----------------------------------------------------
        /// <summary>
        /// A 25-bit value that contains all the control bits for the amplifier drivers
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<AmplifierRegisterControlType> AmplifierControlRegister
        {
            get
            {
                // The read-only view wraps the live list rather than a copy.
                return amplifierControlRegister.AsReadOnly();
            }
        }

        //-----------------------------------------------------
        // Public setter for the CurrentSensorSupported status property
        //-----------------------------------------------------
        /// <summary>
        /// True indicates that this unit supports the Active Current Sensor.
        /// </summary>
        [XmlIgnore]
        public bool CurrentSensorSupported
        {
            get { return currentSensorSupported; }
            private set
            {
                if (currentSensorSupported != value)
                {
                    currentSensorSupported = value;
                    OnPropertyChanged("CurrentSensorSupported");
                }
            }
        }

        //-----------------------------------------------------
        // Public setter for the muteOnClose setting
        //-----------------------------------------------------
        /// <summary>
        /// True indicates that the audio amplifier board will be muted before the communications port is closed.
        /// </summary>
        [XmlElement(XML_MuteOnClose, IsNullable = true)]
        public bool MuteOnClose
        {
            get { return muteOnClose; }
            set
            {
                if (muteOnClose != value)
                {
                    muteOnClose = value;
                    OnPropertyChanged(XML_MuteOnClose);
                }
            }
        }

        private const string XML_MuteOnClose = "MuteOnClose";

        //-----------------------------------------------------
        // Public setter for the splTargetDistance parameter
        //-----------------------------------------------------
        /// <summary>
        /// The distance to a target (in meters) for calculating the Sound Pressure Level (SPL)
        /// </summary>
        [XmlElement("SplTargetDistance", IsNullable = true)]
        public int SplTargetDistance
        {
            get { return splTargetDistance; }
            set
            {
                if (splTargetDistance != value)
                {
                    splTargetDistance = value;
                    OnPropertyChanged(XML_SplTargetDistance);
                }
            }
        }

        private const string XML_SplTargetDistance = "SplTargetDistance";

        //-----------------------------------------------------
        // Public setter for the SPL at one meter setting
        //-----------------------------------------------------
        /// <summary>
        /// A value (in dime) that represents the maximum SPL at one meter from the front of the TELVOTEC
        /// </summary>
        [XmlIgnore]
        public double MaximumSplAtOneMeter
        {
            get { return maximumSplAtOneMeter; }
            protected set
            {
                if (maximumSplAtOneMeter != value)
                {
                    maximumSplAtOneMeter = value;
                    OnPropertyChanged("MaximumSplAtOneMeter");
                }
            }
        }
        //-------------------------------------------------------
        // Public setter for the minimum SPL at one meter value
        //-------------------------------------------------------
        /// <summary>
        /// A value (in dime) that represents the minimum SPL at one meter from the front of the TELVOTEC
        /// </summary>
        [XmlIgnore]
        public double MinimumSplAtOneMeter
        {
            get { return minimumSplAtOneMeter; }
            protected set
            {
                if (minimumSplAtOneMeter != value)
                {
                    minimumSplAtOneMeter = value;
                    OnPropertyChanged("MinimumSplAtOneMeter");
                }
            }
        }

        #endregion

        //-----------------------------------------------------
        // Constructor
        //-----------------------------------------------------
        #region Constructor

        //-----------------------------------------------------
        public AudioAmplifierDevice()
        {
            string API_NAME = "::AudioAmplifierSimulator";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);
        }

        #endregion 

        //-----------------------------------------------------
        // Public methods
        //-----------------------------------------------------
        #region Public methods

        //-----------------------------------------------------
        /// <summary>
        /// The Sound Pressure Level at the target distance (in dB)
        /// </summary>
        /// <returns>Sound Presure Level in dB</returns>
        public double GetSpl()
        {
            string API_NAME = "::GetSpl";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // A zero or negative distance would divide by zero or flip the sign, so it is rejected
            // before the calculation.
            if (SplTargetDistance <= 0)
            {
                throw new ArgumentOutOfRangeException(className + API_NAME + ": distance out of range: " + SplTargetDistance.ToString());
            }

            // The one-meter maximum plus Gain (a negative attenuation), less 20 log10 of the
            // distance. With the defaults (153, a gain of -119, a distance of 1 m) it gives 34.
            return GetSpl(SplTargetDistance, Gain, MaximumSplAtOneMeter);
        }

        //-----------------------------------------------------
        /// <summary>
        /// The Sound Pressure Level (in dB) at a distance (in meters) for a gain and a maximum SPL at one meter
        /// </summary>
        public static double GetSpl(int distance, int gain, double maximumSplAtOneMeter)
        {
            return maximumSplAtOneMeter + gain - 20d * Math.Log10(distance);
        }

        //-----------------------------------------------------
        public override void LoadOptionSettings()
        {
            string API_NAME = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(
                TraceEventType.Information,
                Debugging.MSG_PROGRESS,
                className + API_NAME);

            try
            {
                if (String.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }
                // A description that is still the built-in default is replaced, so a value
                // configured in the settings takes precedence over it.
                if (String.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
                MuteOnClose = DataManager.Instance.SettingDefaultMuteOnClose;
                SplTargetDistance = DataManager.Instance.SettingDefaultSplTargetDistance;
                // The field is assigned directly. Going through the property would save the
                // settings again and would skip this call if the value were unchanged.
                volumePercentageLimit = DataManager.Instance.SettingDefaultVolumePercentageLimit;

                // The saved percentage limit is converted into a maximum gain over the current
                // boundaries, using the same mapping as setVolumePercentageLimit. At load time
                // these are the defaults until the board identifies itself.
                double value = (double)volumePercentageLimit / 100;
                value = gainMinimumBoundary + (value * (gainMaximumBoundary - gainMinimumBoundary));
                GainMaximum = (int)Math.Round(value);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    Debugging.RET_ERROR,
                    className + API_NAME + ": Error loading option settings: " + ex.ToString());
            }
        }

        //-----------------------------------------------------
        public override string ToString()
        {
            string API_NAME = "::ToString";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            return base.ToString();
        }

        //-----------------------------------------------------
        public override void WriteXml(XmlWriter writer)
        {
            string API_NAME = "::WriteXml";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // The base elements are written first, then the two settings of this class. ParseXml
            // reads them by element name.
            base.WriteXml(writer);

            // Mute On Close
            WriteString(writer, XML_MuteOnClose, MuteOnClose.ToString());

            // SPL target distance
            WriteString(writer, XML_SplTargetDistance, SplTargetDistance.ToString());
        }

        #endregion

        //-----------------------------------------------------
        // Protected methods
        //-----------------------------------------------------
        #region Protected methods

        //-----------------------------------------------------
        protected override void InitializeProperties()
        {
            string API_NAME = "::InitializeProperties";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // The device type must be set before the base initializer runs; the base call is made
            // afterwards.
            InterfaceDeviceType = AudioAmplifierDeviceTypes.TELVOTEC_Audio_Amplifier.ToString();

            // Call to base class will set properties to their default values
            base.InitializeProperties();

            // The default description is applied only if the base did not supply one.
            if (String.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // Initialize the gain boundaries to default values - until the amplifier identifies itself
            gainMaximumBoundary = 0;
            gainMinimumBoundary = -119;

            // Initialize the spl boundaries to defauls values - until the amplifier identifies itself
            MaximumSplAtOneMeter = 153;
            MinimumSplAtOneMeter = 34;

            //  Initialize unit status variables
            gainMinimum = -119;
            gainMaximum = -18;
            gain = -119;
            Temperature = 0;
            FiveVolt = 0;
            TwelveVolt = 0;
            FortyEightVolt = 0;
            mute = false;
            StatusBits = "0x00";
            Gpio4 = string.Empty;
            Gpio5 = string.Empty;
            CurrentSensor = 0;

            // Index 0 must hold Amplifier_0 and index 1 Amplifier_1, because the response handlers
            // index this list by amplifier enum value.
            amplifierControlRegister = new List<AmplifierRegisterControlType>(2);
            amplifierControlRegister.Add(new AmplifierRegisterControlType(AudioAmplifierNumberType.Amplifier_0));
            amplifierControlRegister.Add(new AmplifierRegisterControlType(AudioAmplifierNumberType.Amplifier_1));

            // This is a separate set of register objects for the previous state, kept so the two
            // lists never share entries.
            amplifierControlRegisterPrevious = new List<AmplifierRegisterControlType>(2);
            amplifierControlRegisterPrevious.Add(new AmplifierRegisterControlType(AudioAmplifierNumberType.Amplifier_0));
            amplifierControlRegisterPrevious.Add(new AmplifierRegisterControlType(AudioAmplifierNumberType.Amplifier_1));

            // Private process control variables
            CurrentSensorSupported = false;
            MuteOnClose = true;
            // The field is set directly to 1 m, which GetSpl accepts.
            splTargetDistance = 1; // in meters
        }

        //-----------------------------------------------------
        protected override void CloseConnection(string reason)
        {
            string API_NAME = "::CloseConnection";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Attempt to mute before closing the connection
            if (MuteOnClose && InterfacePortConnected)
            {
                Mute = true;
            }
            base.CloseConnection(reason);
        }

        //-----------------------------------------------------
        protected override void StartupQuery()
        {
            string API_NAME = "::StartupQuery";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Identify the board, then read its status (the status reply completes the startup)
            AddCommandToTransmitQueue(new GetIdRequest());
            AddCommandToTransmitQueue(new GetStatusRequest());
        }

        //-----------------------------------------------------
        /// <summary>
        /// Process the next command off the received bytes queue
        /// </summary>
        /// <param name="dataBuffer">the raw data buffer</param>
        /// <param name="startIndex">the starting character index of the valid data</param>
        /// <param name="stopIndex">the ending character index of the valid data</param>
        /// <returns>the number of bytes processed</returns>
        protected override int ProcessReceivedData(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string API_NAME = "::ProcessReceivedData";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            SamCommand samCommand = null;

            try
            {
                // The unsolicited response from the device
                samCommand = new SamCommand(dataBuffer, startIndex, stopIndex);
                // Returning 0 consumes no bytes, so the data stays in the buffer for a later pass.
                if (samCommand == null || samCommand.DataLength < 1)
                {
                    return 0;
                }

                OnDeviceMessageReceived(samCommand);

                // handle the received message
                ProcessReceivedMessage(samCommand);

                // The return value is the count of bytes consumed. The caller advances past them.
                return samCommand.DataLength;
            }
            catch (Exception ex)
            {
                // issue a debug message
                string messageText = "unknown command";
                string messageResult = "unknown message";
                if (samCommand != null)
                {
                    messageText = samCommand.ToString();
                    messageResult = samCommand.Message;
                }
                string API_MSG = ": An exception was thrown while processing the response to the following command: " + messageText + ": " + messageResult;
                API_MSG += Environment.NewLine + "Exception: " + ex.ToString();
                API_MSG += Environment.NewLine + "Stack trace: " + ex.StackTrace;
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    Debugging.RET_ERROR,
                    className + API_NAME + API_MSG);
            }
            // After an exception, no bytes are reported as consumed.
            return 0;
        }

        //-----------------------------------------------------
        protected override int GetMinimumMessageLength()
        {
            string API_NAME = "::GetMinimumMessageLength";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // The length is reported as 4 bytes; GetMinimumMessageLength is overridden to return
            // it.
            return 4;
        }

        //-----------------------------------------------------
        public override bool IsStartOfMessage(byte data)
        {
            string API_NAME = "::IsStartOfMessage";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Check for the start of message
            if (2 == data)
            {
                return true;
            }

            return false;
        }

        //-----------------------------------------------------
        /// <summary>
        /// Process the response to a command.
        /// </summary>
        /// <param name="command">command whose response was received</param>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string API_NAME = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);
            try
            {
                // Get the response
                SamResponse samResponse = new SamResponse(command.Response);

                OnDeviceMessageReceived(samResponse);
                
                // User-issued commands are only reported to listeners and traced; their replies
                // never change the simulated state.
                if(command.IsUserCommand)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        Debugging.MSG_PROGRESS,
                        className + API_NAME + ": custom command response received.");

                    return;
                }

                // Check the command ID
                switch (samResponse.Command)
                {
                    //--------------------
                    case (byte)SAM_COMMAND_IDS.GET_ID_REQUEST:
                        {
                            // Read the packet
                            GetIdRequestResponse response = new GetIdRequestResponse(samResponse);
                            DeviceVersion = response.DeviceVersion;

                            // Set the gain boundaries based on the version string
                            gainMinimum = -119;
                            gainMaximum = -18;
                            gainMaximumBoundary = 0;
                            gainMinimumBoundary = -119;

                            // Set the spl boundaries based on the version string
                            MaximumSplAtOneMeter = 153;
                            MinimumSplAtOneMeter = 34;

                            // Detect TELVOTEC-ADP-SAM boards first
                            if (DeviceVersion.Contains("LRADADPSAM"))
                            {
                                CurrentSensorSupported = false;

                                gainMinimum = -103;
                                gainMaximum = -13;
                                gainMaximumBoundary = 0;
                                gainMinimumBoundary = -103;

                                // Set the SPL boundaries off of propietary sentinel
                                if (DeviceVersion.EndsWith("L"))
                                {
                                    MaximumSplAtOneMeter = 151;
                                    MinimumSplAtOneMeter = 48;
                                }
                                else
                                {
                                    MaximumSplAtOneMeter = 149;
                                    MinimumSplAtOneMeter = 46;
                                }
                            }
                            // Check for support of active current sensor feature
                            else if (DeviceVersion.Contains("V1.4")) 
                            {
                                CurrentSensorSupported = true;
                            }
                            else
                            {
                                CurrentSensorSupported = false;
                            }

                            // Make sure the gain limits are updated
                            double limitValue = (double)volumePercentageLimit / 100;
                            limitValue = gainMinimumBoundary + (limitValue * (gainMaximumBoundary - gainMinimumBoundary));
                            GainMaximum = (int)Math.Round(limitValue);
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.GET_STATUS_REQUEST:
                        {
                            // Read the packet
                            GetStatusRequestResponse response = new GetStatusRequestResponse(samResponse);

                            // Update the current status
                            parseStatusResponse(response);

                            // Set the startup flag
                            StartupComplete = true;
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.SET_MUTE_STATE_REQUEST:
                        {
                            // Read the packet
                            SetMuteStateRequestResponse response = new SetMuteStateRequestResponse(samResponse);

                            // Update the current status
                            parseStatusResponse(response);
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.SET_ATTENUATION_REQUEST:
                        {
                            // Read the packet
                            SetAttenuationRequestResponse response = new SetAttenuationRequestResponse(samResponse);

                            // Update the current status
                            parseStatusResponse(response);
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.INCREMENT_ATTENUATION_REQUEST:
                        {
                            // Read the packet
                            IncrementAttenuationRequestResponse response = new IncrementAttenuationRequestResponse(samResponse);

                            // Update the current status
                            parseStatusResponse(response);
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.DECREMENT_ATTENUATION_REQUEST:
                        {
                            // Read the packet
                            DecrementAttenuationRequestResponse response = new DecrementAttenuationRequestResponse(samResponse);

                            // Update the current status
                            parseStatusResponse(response);
                        }
                        break;
                        
                    //--------------------
                    case (byte)SAM_COMMAND_IDS.GET_REGISTER_VALUE_AMP0:
                        {
                            // Read the packet
                            GetRegisterValueAmpRequestResponse response = new GetRegisterValueAmpRequestResponse(
                                (byte)SAM_COMMAND_IDS.GET_REGISTER_VALUE_AMP0, 
                                samResponse);

                            AudioAmplifierNumberType amplifierType = AudioAmplifierNumberType.Amplifier_0;
                            AudioAmplifierRegisterNumberType registerType = (AudioAmplifierRegisterNumberType)response.RegisterNumber;
                            // The register list is indexed by the amplifier enum value, which
                            // relies on InitializeProperties adding Amplifier_0 at index 0 and
                            // Amplifier_1 at index 1. The register array is indexed by the
                            // register number taken from the response.
                            if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != response.RegisterValue)
                            {
                                amplifierControlRegister[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                // The previous-state copy is updated only when the value just
                                // stored differs from 0x00FFFFFF.
                                if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != AmplifierRegisterControlType.AMPLIFIER_REGISTER_VALUE_MUTE)  //I.E. Unknown state 0xFF is the initialized state.
                                {
                                    amplifierControlRegisterPrevious[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                }
                                // Listeners are notified only when the register really changed.
                                // The read-only view does not copy the registers, so handlers see
                                // the updated values.
                                OnPropertyChanged("AmplifierControlRegister");
                            }
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.GET_REGISTER_VALUE_AMP1:
                        {
                            // Read the packet
                            GetRegisterValueAmpRequestResponse response = new GetRegisterValueAmpRequestResponse(
                                (byte)SAM_COMMAND_IDS.GET_REGISTER_VALUE_AMP1,
                                samResponse);

                            AudioAmplifierNumberType amplifierType = AudioAmplifierNumberType.Amplifier_1;
                            AudioAmplifierRegisterNumberType registerType = (AudioAmplifierRegisterNumberType)response.RegisterNumber;
                            // This repeats the Amp0 handling for Amplifier_1 at list index 1.
                            if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != response.RegisterValue)
                            {
                                amplifierControlRegister[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != AmplifierRegisterControlType.AMPLIFIER_REGISTER_VALUE_MUTE)  //I.E. Unknown state 0xFF is the initialized state.
                                {
                                    amplifierControlRegisterPrevious[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                }
                                OnPropertyChanged("AmplifierControlRegister");
                            }
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.CMD_SET_REGISTER_VALUE_AMP0:
                        {
                            // Read the packet
                            GetRegisterValueAmpRequestResponse response = new GetRegisterValueAmpRequestResponse(
                                (byte)SAM_COMMAND_IDS.CMD_SET_REGISTER_VALUE_AMP0,
                                samResponse);

                            AudioAmplifierNumberType amplifierType = AudioAmplifierNumberType.Amplifier_0;
                            AudioAmplifierRegisterNumberType registerType = (AudioAmplifierRegisterNumberType)response.RegisterNumber;
                            // This applies the echoed value from a set request the same way as a
                            // read reply.
                            if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != response.RegisterValue)
                            {
                                amplifierControlRegister[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != AmplifierRegisterControlType.AMPLIFIER_REGISTER_VALUE_MUTE)  //I.E. Unknown state 0xFF is the initialized state.
                                {
                                    amplifierControlRegisterPrevious[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                }
                                OnPropertyChanged("AmplifierControlRegister");
                            }
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.CMD_SET_REGISTER_VALUE_AMP1:
                        {
                            // Read the packet
                            GetRegisterValueAmpRequestResponse response = new GetRegisterValueAmpRequestResponse(
                                (byte)SAM_COMMAND_IDS.CMD_SET_REGISTER_VALUE_AMP1,
                                samResponse);

                            AudioAmplifierNumberType amplifierType = AudioAmplifierNumberType.Amplifier_1;
                            AudioAmplifierRegisterNumberType registerType = (AudioAmplifierRegisterNumberType)response.RegisterNumber;
                            // This applies the echoed value from a set request to Amplifier_1.
                            if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != response.RegisterValue)
                            {
                                amplifierControlRegister[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                if (amplifierControlRegister[(int)amplifierType].Register[(byte)registerType] != AmplifierRegisterControlType.AMPLIFIER_REGISTER_VALUE_MUTE)  //I.E. Unknown state 0xFF is the initialized state.
                                {
                                    amplifierControlRegisterPrevious[(int)amplifierType].SetRegister(registerType, response.RegisterValue);
                                }
                                OnPropertyChanged("AmplifierControlRegister");
                            }
                        }
                        break;

                    //--------------------
                    case (byte)SAM_COMMAND_IDS.GET_SENSOR_CURRENT:
                        {
                            // Read the packet
                            GetSensorCurrentRequestResponse response = new GetSensorCurrentRequestResponse(samResponse);
                            CurrentSensor = response.Current;
                        }
                        break;

                    //--------------------
                    default:
                        {
                            string API_MSG = ": samCommand response not handled - " + samResponse.ToString();
                            Debugging.TRACE_EVENT(
                                TraceEventType.Information,
                                Debugging.MSG_PROGRESS,
                                className + API_NAME + API_MSG);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                string API_MSG = ": Exception caught - " + ex.ToString();
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    Debugging.RET_ERROR,
                    className + API_NAME + API_MSG);
            }
        }

        //-----------------------------------------------------
        /// <summary>
        /// Answers a request that a simulator received, as the board does: the set requests
        /// change the simulated gain and mute, and the reply carries the board's state.
        /// Requests that the board does not answer here get no reply.
        /// </summary>
        /// <param name="command">the request received</param>
        protected void AnswerRequest(IDeviceCommand command)
        {
            string API_NAME = "::AnswerRequest";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            SamResponse reply = null;
            switch (((SamCommand)command).Command)
            {
                case (byte)SAM_COMMAND_IDS.GET_ID_REQUEST:
                    reply = new GetIdRequestResponse();
                    break;

                case (byte)SAM_COMMAND_IDS.GET_STATUS_REQUEST:
                    reply = new GetStatusRequestResponse(gain, Temperature, mute);
                    break;

                case (byte)SAM_COMMAND_IDS.SET_MUTE_STATE_REQUEST:
                    bool muteRequested = new SetMuteStateRequest(command.Data, 0, command.DataLength).Mute;
                    if (mute != muteRequested)
                    {
                        mute = muteRequested;
                        OnPropertyChanged("Mute");
                    }
                    reply = new SetMuteStateRequestResponse(gain, Temperature, mute);
                    break;

                case (byte)SAM_COMMAND_IDS.SET_ATTENUATION_REQUEST:
                    setGainAndVolumePercentage(new SetAttenuationRequest(command.Data, 0, command.DataLength).Attenuation);
                    reply = new SetAttenuationRequestResponse(gain, Temperature, mute);
                    break;

                // The gain is a negative attenuation: one more dB of attenuation is one less of gain.
                case (byte)SAM_COMMAND_IDS.INCREMENT_ATTENUATION_REQUEST:
                    setGainAndVolumePercentage(gain - 1);
                    reply = new IncrementAttenuationRequestResponse(gain, Temperature, mute);
                    break;

                case (byte)SAM_COMMAND_IDS.DECREMENT_ATTENUATION_REQUEST:
                    setGainAndVolumePercentage(gain + 1);
                    reply = new DecrementAttenuationRequestResponse(gain, Temperature, mute);
                    break;
            }

            if (reply != null)
            {
                ListenerPort.AddMessageToTransmitQueue(reply);
            }
        }

        //-----------------------------------------------------
        // Protected method to handle the status  timer call
        //-----------------------------------------------------
        /// <summary>
        /// Method for requesting device status when the StatusTimer is elapsed
        /// </summary>
        /// <param name="e"></param>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string API_NAME = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            AddCommandToTransmitQueue(new GetStatusRequest());
        }

        //-----------------------------------------------------
        protected override void ParseXml(XmlReader reader)
        {
            string API_NAME = "::ParseXml";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            string strValue = string.Empty;

            switch (reader.Name)
            {
                case XML_MuteOnClose:
                    // bool.Parse accepts "True" or "False" in any case and throws on anything
                    // else, including an empty element.
                    strValue = GetXmlText(reader);
                    MuteOnClose = bool.Parse(strValue);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        Debugging.MSG_ENTERING,
                        className + API_NAME + ": " + reader.Name + " " + strValue);
                    break;

                case XML_SplTargetDistance:
                    strValue = GetXmlText(reader);
                    // int.Parse throws on non-integer text. The value is not range-checked here;
                    // GetSpl rejects values below 1.
                    SplTargetDistance = int.Parse(strValue);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        Debugging.MSG_ENTERING,
                        className + API_NAME + ": " + reader.Name + " " + strValue);
                    break;

                default:
                    // Call the base class to handle the xml element
                    base.ParseXml(reader);
                    break;
            }
        }

        //-----------------------------------------------------
        /// <summary>
        /// Processes the properties to be saved into the supplied hash table.
        /// </summary>
        /// <param name="hashtable">The table to store the property data.</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string API_NAME = "::ToHashtable";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws if the base has already added a key with the same name.
            hashtable.Add(XML_MuteOnClose, MuteOnClose);
            hashtable.Add(XML_SplTargetDistance, SplTargetDistance);
        }

        //-----------------------------------------------------
        /// <summary>
        /// Processes a hashtable's data entry into the object.
        /// </summary>
        /// <param name="entry">The hashtable item to be processed into the object.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string API_NAME = "::FromHashtable";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_MuteOnClose:
                    // The entry must hold a boxed bool, or the cast throws.
                    MuteOnClose = (bool)entry.Value;
                    break;

                case XML_SplTargetDistance:
                    // The value is unboxed as a double and then truncated, so the table must hold
                    // a boxed double; a boxed int would throw InvalidCastException. For example,
                    // 2.9 becomes 2.
                    SplTargetDistance = (int)(double)entry.Value;
                    break;

                default:
                    // Call the base class to handle the item
                    base.FromHashtable(entry);
                    break;
            }
        }


        #endregion

        //-----------------------------------------------------
        // Private methods
        //-----------------------------------------------------
        #region Private methods

        //-----------------------------------------------------
        private void setMute(bool value)
        {
            string API_NAME = "::setMute";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            try
            {
                // This defaults to unmute and switches to mute only when value is true.
                byte muteCommand = (byte)SamMuteStateType.MuteStateType_Unmute;
                if(value)
                {
                    muteCommand = (byte)SamMuteStateType.MuteStateType_Mute;
                }
                else
                {
                    // Also set the gain for unmute
                    SetAttenuationRequest setGainCommand = new SetAttenuationRequest((byte)gain);
                    AddCommandToTransmitQueue(setGainCommand);
                }
                SetMuteStateRequest command = new SetMuteStateRequest(muteCommand);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    Debugging.RET_WARNING,
                    className + API_NAME + ": " + ex.Message);
            }
        }

        //-----------------------------------------------------
        private void setGain(int value)
        {
            string API_NAME = "::setGain";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Gain is checked against the operator range, which is narrower than the hardware
            // boundaries.
            if (value > GainMaximum || value < GainMinimum)
            {
                throw new ArgumentException(className + API_NAME
                    + ": Desired gain (" + value.ToString()
                    + ") is out of range: [" + GainMinimum.ToString()
                    + ", " + GainMaximum.ToString() + "]");
            }

            // While muted, no attenuation request is sent and the new gain is stored locally only.
            // setMute sends it later when unmuting.
            if (mute)
            {
                // Make the change internally, but do not send a command in this case
                setGainAndVolumePercentage(value);
            }
            else
            {
                try
                {
                    // The cast to byte keeps only the low 8 bits of a negative gain; -68 becomes
                    // 188. The request receives that wrapped value.
                    SetAttenuationRequest command = new SetAttenuationRequest((byte)value);
                    AddCommandToTransmitQueue(command);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        Debugging.RET_WARNING,
                        className + API_NAME + ": Exception caught - " + ex.Message);
                }
            }
        }

        //-----------------------------------------------------
        private void setGainMaximum(int value)
        {
            string API_NAME = "::setGainMaximum";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Enforce the valid range [gainMaximumBoundary, gainMinimumBoundary] - remember, these are negative values
            if (value < gainMinimumBoundary || value > gainMaximumBoundary)
            {
                throw new ArgumentException(className + API_NAME
                    + ": Desired maximum gain (" + value.ToString()
                    + ") is out of range: [" + gainMinimumBoundary.ToString() 
                    + ", " + gainMaximumBoundary.ToString() + "]");
            }

            try
            {
                gainMaximum = value;

                // Calculate the new volume percentage limit and potentially update it
                double newVolumPercentageLimit = (double)(value - gainMinimumBoundary) / (double)(gainMaximumBoundary - gainMinimumBoundary) * 100;
                // The setting is saved only when the truncated percentage actually differs, which
                // avoids writing to disk when GainMaximum moves by less than one percent.
                if (volumePercentageLimit != (int)newVolumPercentageLimit)
                {
                    // Changing the limit here also writes it to the shared default settings and
                    // saves them. Any change to GainMaximum therefore persists the percentage
                    // limit as a side effect.
                    volumePercentageLimit = (int)newVolumPercentageLimit;
                    DataManager.Instance.SettingDefaultVolumePercentageLimit = volumePercentageLimit;
                    DataManager.Instance.Save();
                    OnPropertyChanged("VolumePercentageLimit");
                }

                // Clipping case: make sure the current gain is relative to gainMaximum
                if (gain > gainMaximum)
                {
                    Gain = gainMaximum; // triggers an update to volume percentage property
                }
                else
                {
                    // Still need to update the volume percentage property
                    setGainAndVolumePercentage(Gain);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    Debugging.RET_ERROR,
                    className + API_NAME + ": Error saving settings: " + ex.ToString());
            }
        }

        //-----------------------------------------------------
        private void setVolumePercentage(double value)
        {
            string API_NAME = "::setVolumePercentage";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Enforce the valid range [0%, 100%]
            if (value > 100.0 || value < 0.0)
            {
                throw new ArgumentException(className + API_NAME
                    + ": Desired volume percentage (" + value.ToString() 
                    + ") is out of range: [" + ((int)0).ToString()
                    + ", " + ((int)100).ToString() + "]");
            }

            // Convert the volume percentage into a scaled gain value
            // Convert the value to a scalar
            double scalar = (double)value / 100;
            // Map the value into the desired gain range
            double gainValue = (scalar * (gainMaximum - gainMinimum)) + gainMinimum;
            // Assigning Gain applies setGain's range check and the mute handling. Gain itself is
            // changed only by setGainAndVolumePercentage, either directly when muted or from the
            // device's status reply after the attenuation request.
            Gain = (int)Math.Round(gainValue);
        }

        //-----------------------------------------------------
        private void setVolumePercentageLimit(int value)
        {
            string API_NAME = "::setVolumePercentageLimit";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Enforce the valid range [0%, 100%]
            if (value > 100 || value < (int)0)
            {
                throw new ArgumentException(className + API_NAME
                    + ": Desired maximium volume limit (" + value.ToString()
                    + ") is out of range: [" + ((int)0).ToString() 
                    + ", " + ((int)100).ToString() + "]");
            }

            // Catch the completely silenced case
            if (value == (int)0)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Verbose,
                    Debugging.MSG_ENTERING,
                    className + API_NAME);
            }

            // Convert the volume percentage limit into a scaled maximum gain boundary
            // Convert the value to a scalar
            double scalar = (double)value / 100;
            // Map the value into the desired gain range
            double gainValue = (scalar * (gainMaximumBoundary - gainMinimumBoundary)) + gainMinimumBoundary;
            GainMaximum = (int)Math.Round(gainValue);
        }

        //-----------------------------------------------------
        private void setGainAndVolumePercentage(int g)
        {
            string API_NAME = "::setGainAndVolumePercentage";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Enforce the valid range [maximum acceptable gain, minimum acceptable gain]
            if (g < gainMinimumBoundary)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    Debugging.RET_WARNING,
                    className + API_NAME + ": gain (" + g.ToString()
                    + ") is out of range: [" + gainMinimumBoundary.ToString()
                    + ", " + gainMaximumBoundary.ToString() + "]");
                g = gainMinimumBoundary;
            }

            // Enforce the valid range [maximum acceptable gain, minimum acceptable gain]
            if (g > gainMaximumBoundary)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    Debugging.RET_WARNING,
                    className + API_NAME + ": gain (" + g.ToString() 
                    + ") is out of range: [" + gainMinimumBoundary.ToString()
                    + ", " + gainMaximumBoundary.ToString() + "]");
                g = gainMaximumBoundary;
            }


            // Convert the gain to the volume percentage
            double newVolumePercentage = (double)(g - gainMinimum) / (double)(gainMaximum - gainMinimum) * 100;

            // Update the gain if it's new (limiting to out of range values)
            bool updateGain = false;
            // Both fields are assigned before either notification is raised, so a handler for
            // either property already sees a consistent gain and percentage.
            if (gain != g)
            {
                updateGain = true;
                gain = g;
            }

            // Update the volume percentage if it's new (limiting to out of range values before casting to int)
            bool updateVolumePercentage = false;
            if (volumePercentage != newVolumePercentage)
            {
                updateVolumePercentage = true;
                volumePercentage = newVolumePercentage;
            }

            // Notify them that the gain has changed
            if (updateGain)
            {
                OnPropertyChanged("Gain");
            }
            if (updateVolumePercentage)
            {
                OnPropertyChanged("VolumePercentage");
            }
        }

        //-----------------------------------------------------
        private void parseStatusResponse(GetStatusRequestResponse statusResponse)
        {
            string API_NAME = "::parseStatusResponse";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // Ignore the gain in the response if the current settings are muted
            if (!mute)
            {
                setGainAndVolumePercentage(statusResponse.Gain);
            }

            Temperature       = statusResponse.Temperature;
            FiveVolt          = statusResponse.FiveVolt;
            TwelveVolt        = statusResponse.TwelveVolt;
            FortyEightVolt    = statusResponse.FortyEightVolt;
            // The status byte is formatted as "0x" plus two uppercase hex digits, for example 10
            // becomes "0x0A".
            StatusBits        = "0x" + statusResponse.StatusBits.ToString("X02");

            // Mute is written to the field directly. Going through the Mute property would queue
            // another mute request in reply to a response.
            if (mute != statusResponse.Mute)
            {
                mute = statusResponse.Mute;
                OnPropertyChanged("Mute");
            }

            Gpio4             = statusResponse.Gpio4;
            Gpio5             = statusResponse.Gpio5;
        }

        //-----------------------------------------------------
        private void getAmplifierAndRegisterFromDriveNumber(int driverNumber, out AudioAmplifierNumberType amplifier, out AudioAmplifierRegisterNumberType register)
        {
            string API_NAME = "::getAmplifierAndRegisterFromDriveNumber";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                Debugging.MSG_ENTERING,
                className + API_NAME);

            // This maps driver numbers 1 to 7 onto an amplifier and register pair. Drivers 5 and 6
            // map to registers 3 and 2 on Amplifier_1, the reverse of drivers 2 and 3. Any other
            // number throws after a warning is traced.
            switch (driverNumber)
            {
                case 1:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_0;
                        register = AudioAmplifierRegisterNumberType.Register_1;
                    }
                    break;
                case 2:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_0;
                        register = AudioAmplifierRegisterNumberType.Register_2;
                    }
                    break;
                case 3:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_0;
                        register = AudioAmplifierRegisterNumberType.Register_3;
                    }
                    break;
                case 4:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_1;
                        register = AudioAmplifierRegisterNumberType.Register_1;
                    }
                    break;
                case 5:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_1;
                        register = AudioAmplifierRegisterNumberType.Register_3;
                    }
                    break;
                case 6:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_1;
                        register = AudioAmplifierRegisterNumberType.Register_2;
                    }
                    break;
                case 7:
                    {
                        amplifier = AudioAmplifierNumberType.Amplifier_0;
                        register = AudioAmplifierRegisterNumberType.Register_4;
                    }
                    break;
                default:
                    string msg = "Driver number out of range: " + driverNumber.ToString();
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        Debugging.RET_WARNING,
                        className + API_NAME + ": " + msg);
                    throw new ArgumentOutOfRangeException(msg);
            }
        }

        #endregion
    }
}
