using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Simulators;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using static MassNotificationLibrary.DiagnosticIds;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

namespace MassNotificationLibrary.Simulators
{
    [XmlRootAttribute("TelvotecMassNotificationSimDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecMassNotificationSimDevice : NetworkControlListenerInterfaceDevice
    {
        #region -- members --

        private const string className = "TelvotecMassNotificationSimDevice";

        // Gain range is [-103,0] dB.
        // Increments of 3 dB; i.e., -103, -100, -97, -94, -91, -88, -85, -82, -79, -76, -73, -70, -67, -64, -61, -58, -55, -52, -49, -46, -43, -40, -37, -34, -31, -28, -25, -22, -19, -16, -13, -10, -7, -4, -1, and 0.
        //
        // 85%: -103 + 0.85*103 = -16.45

        public const string DEFAULT_DEVICE_DESCRIPTION = "TELVOTEC Mass Notification Simulator";

        public const string GAIN_UNITS = " dB";
        public const int GAIN_MAXIMUM = 0;
        public const int GAIN_MINIMUM = -103;
        public const int GAIN_EIGHTFIVE_PERCENT = -16;

        public const int VOLUME_PERCENTAGE_MAXIMUM = 100;   // %
        public const int VOLUME_PERCENTAGE_MINIMUM = 0;     // %
        public const int VOLUME_PERCENTAGE_EIGHTFIVE_PERCENT = 85; // %

        public const double MAXIMUM_SPL_AT_1_METER_DB = 153.0; // dB
        public const double MINIMUM_SPL_AT_1_METER_DB = 50.0;  // dB

        public const string TEMPERATURE_UNITS = " \u00B0C";

        public const bool DEFAULT_MUTE_ON_CLOSE = true;

        /// <summary>
        /// The default sound pressure level (SPL) reporting target distance is set to 1 meter.
        /// </summary>

        public const int DEFAULT_SPL_TARGET_DISTANCE = 1;
        public const UInt16 DEFAULT_STATUS_FLAGS = 0;
        public const byte DEFAULT_DIO_STATE = 0;
        public const sbyte DEFAULT_TEMPERATURE = 40;
        /// <summary>
        /// 192 of 255 is about 75%.
        /// </summary>
        public const byte DEFAULT_BATTERY_CHARGE = 192;   // from 0 to 255
        public const byte DEFAULT_AMPLIFIER_COUNT = 2;
        public const byte DEFAULT_AMPLIFIER_STATUS = 1;
        public const byte DEFAULT_DRIVER_COUNT = 7;
        public const UInt32 DEFAULT_DRIVER_STATUS = 0;

        public const double DEFAULT_LATTITUDE = 33.018137; 
        public const double DEFAULT_LONGITUDE = -117.10743;

        private const String XML_MuteOnClose = "MuteOnClose";
        private const string XML_SplTargetDistance = "SplTargetDistance";

        private Double statusTimerInterval = 0;

        private StatusType status;
        private StatusDetailsType statusDetails;
        private ConfigurationType configuration;
        private int gainMaximum;
        private int gainMinimum;
        private double volumePercentage;
        private int volumePercentageLimit;
        private int splTargetDistance;
        private List<AudioFileInfoType> audioFileInfoList;
        private List<AmplifierDetailsType> amplifierDetailsList;
        #endregion  // -- members --
        #region -- properties --

        /// <summary>
        /// Gets or sets the status of the TELVOTEC transducer.
        /// </summary>

        [XmlIgnore]
        public StatusType Status
        {
            get
            {
                return status;
            }
            set
            {
                // Equals is called on the field, so it must be non-null, which
                // InitializeProperties ensures. setStatus raises PropertyChanged itself, so this
                // setter does not.
                if (!status.Equals(value))
                {
                    setStatus(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the details about the status of the TELVOTEC transducer.
        /// </summary>

        [XmlIgnore]
        public StatusDetailsType StatusDetails
        {
            get
            {
                return statusDetails;
            }
            set
            {
                // Same non-null precondition as Status. setStatusDetails does not raise
                // PropertyChanged, so the setter does.
                if (!statusDetails.Equals(value))
                {
                    setStatusDetails(value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the configuration details of the TELVOTEC transducer.
        /// </summary>

        [XmlIgnore]
        public ConfigurationType Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                // Same non-null precondition. setConfiguration does not raise PropertyChanged, so
                // the setter does.
                if (!configuration.Equals(value))
                {
                    setConfiguration(value);
                    OnPropertyChanged();
                }
            }
        }

        // Gain range is [-103,0] dB.
        // Increments of 3 dB; i.e., -103, -100, -97, -94, -91, -88, -85, -82, -79, -76, -73, -70, -67, -64, -61, -58, -55, -52, -49, -46, -43, -40, -37, -34, -31, -28, -25, -22, -19, -16, -13, -10, -7, -4, -1, and 0.


        /// <summary>
        /// Gets or sets the current gain in terms of attenuation from the maximum amplification. The range of gain is [-103,0] dB.
        /// </summary>

        [XmlIgnore]
        public int Gain
        {
            get
            {
                return status.Attenuation;
            }
            set
            {
                if (status.Attenuation != value)
                {
                    setGain(value);
                }
            }
        }

        /// <summary>
        /// The maximum attenuation (corresponding to minimum amplification) that will be applied to the TELVOTEC transducer output.
        /// </summary>

        [XmlIgnore]
        public int GainMaximum
        {
            get
            {
                return gainMaximum;
            }
            set
            {
                if (value != gainMaximum)
                {
                    // setGainMaximum throws outside [GAIN_MINIMUM, GAIN_MAXIMUM]. An accepted
                    // value also updates and persists VolumePercentageLimit and may lower the
                    // current gain.
                    setGainMaximum(value);
                }
            }
        }

        /// <summary>
        /// The minimum attenuation (corresponding to maximum amplification) that will be applied to the TELVOTEC transducer output.
        /// </summary>

        [XmlIgnore]
        public int GainMinimum
        {
            get
            {
                return gainMinimum;
            }
            set
            {
                if (value != gainMinimum)
                {
                    // Changing the floor does not clamp the current attenuation or recompute
                    // VolumePercentage, unlike GainMaximum.
                    gainMinimum = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume percentage, which ranges from 0 to 100%, and is used to set the maximum gain level.
        /// </summary>

        [XmlIgnore]
        public double VolumePercentage
        {
            get
            {
                return volumePercentage;
            }
            set
            {
                if (volumePercentage != value)
                {
                    setVolumePercentage(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum allowable volume % that will be allowed by the application.
        /// </summary>

        [XmlIgnore]
        public int VolumePercentageLimit
        {
            get
            {
                return volumePercentageLimit;
            }
            set
            {
                if (volumePercentageLimit != value)
                {
                    setVolumePercentageLimit(value);
                }
            }
        }

        /// <summary>
        /// Sets or returns the mute state of the TELVOTEC transducer.
        /// </summary>

        [XmlIgnore]
        public bool Mute
        {
            // The Mute and Repeat setters change a flag inside Status without raising
            // PropertyChanged; callers such as ProcessReceivedMessage raise it themselves. Both
            // read Status, so InitializeProperties must have run first.
            get { return Status.StatusFlags.MuteEnable; }
            set { Status.StatusFlags.MuteEnable = value; }
        }

        /// <summary>
        /// Gets or sets the state of the mute-on-close flag.
        /// <para>If true, when the command line control port is closed, the TELVOTEC transducer will be muted.</para>
        /// <para>If false, when the command line control port is closed, the TELVOTEC transducer will not be muted.</para>
        /// </summary>

        [XmlElement("MuteOnClose", IsNullable = true)]
        public bool MuteOnClose
        {
            get;
            set;
        }

        /// <summary>
        /// The target distance in meters from the TELVOTEC transducer to report the SPL.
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
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the maximum sound pressure level obtainable at one meter.
        /// </summary>

        [XmlIgnore]
        public double MaximumSplAtOneMeter
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the minimum sound pressure level obtainable at one meter.
        /// </summary>

        [XmlIgnore]
        public double MinimumSplAtOneMeter
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the latitude value for the GPS record.
        /// </summary>

        [XmlIgnore]
        public double Latitude
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the longitude value for the GPS record.
        /// </summary>

        [XmlIgnore]
        public double Longitude
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the heading value for the GPS record.
        /// </summary>

        [XmlIgnore]
        public double Heading
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true if the audio prompt is currently being repeated.
        /// </summary>

        [XmlIgnore]
        public bool Repeat
        {
            get { return Status.StatusFlags.RepeatEnabled; }
            set { Status.StatusFlags.RepeatEnabled = value; }
        }

        /// <summary>
        /// Gets a read/only collection of audio file information for all remote audio files (validated and unvalidated) stored on the TELVOTEC unit.
        /// </summary>

        [XmlIgnore]
        public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
        {
            get
            {
                if (this.audioFileInfoList == null) { return null; }

                // The wrapper is read-only but live: later changes to the underlying list show
                // through it.
                return this.audioFileInfoList.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the number of bytes as a 16-bit value of available space on the TELVOTEC unit's audio storage partition.
        /// </summary>
        /// 
        [XmlIgnore]
        public int FreeSpace
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the number of amplifiers on the connected TELVOTEC.
        /// </summary>

        [XmlIgnore]
        public int AmplifierCount
        {
            get
            {
                // Before status details exist, the count is reported as 0.
                if (StatusDetails == null)
                {
                    return 0;
                }

                return StatusDetails.AmplifierCount;
            }
        }

        /// <summary>
        /// Gets or sets the amplifier details for the TELVOTEC.
        /// </summary>
        /// 
        [XmlIgnore]
        public List<AmplifierDetailsType> AmplifierDetailsList
        {
            get
            {
                return amplifierDetailsList;
            }
            set
            {
                // Reference comparison: reassigning the same list instance after changing its
                // contents raises no notification.
                if (amplifierDetailsList != value)
                {
                    amplifierDetailsList = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion  // -- properties --
        #region -- constructors and destructor --

        /// <summary>
        /// Simulated mass notification device that emulates the TELVOTEC network control line protocol.
        /// </summary>

        public TelvotecMassNotificationSimDevice()
            : base()
        {
            string methodName = "::TelvotecMassNotificationSimDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);
        }

        #endregion  // -- constructors and destructor --
        #region -- methods --

        /// <summary>
        /// Loads configuration for the TELVOTEC Mass Notification device using the saved configuration
        /// as specified in DataManager.
        /// </summary>

        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_INFO, className + methodName);

            try
            {
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                this.statusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
                MuteOnClose = DataManager.Instance.SettingDefaultMuteOnClose;
                SplTargetDistance = DataManager.Instance.SettingDefaultSplTargetDistance;
                // Assigned to the field directly, so the [0, 100] check in
                // setVolumePercentageLimit is not applied. The GainMaximum assignment below may
                // overwrite and re-save it. If the derived cap equals the current one, the setter
                // does nothing.
                this.volumePercentageLimit = DataManager.Instance.SettingDefaultVolumePercentageLimit;

                double tempValue = (double)this.volumePercentageLimit / 100.0;

                // 103.0 equals GAIN_MAXIMUM - GAIN_MINIMUM.
                tempValue = GAIN_MINIMUM + (tempValue * 103.0);

                // Round up so that users can get a 100% volume.

                GainMaximum = (int)Math.Ceiling(tempValue);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    DIAG_ERROR,
                    className + methodName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns a string representation of the current instance.
        /// </summary>

        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            return base.ToString();
        }

        /// <summary>
        /// Converts the object to XML representation.
        /// </summary>

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            base.WriteXml(writer);

            // Written after the base elements; ParseXml reads these two by element name.
            // bool.ToString writes "True" or "False".
            WriteString(writer, XML_MuteOnClose, MuteOnClose.ToString());
            WriteString(writer, XML_SplTargetDistance, SplTargetDistance.ToString());
        }

        #endregion  // -- methods --
        #region -- protected methods --

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            InterfaceDeviceType = MassNotificationDeviceTypes.TELVOTEC_Mass_Notification.ToString();

            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // The gain limits must be set before setStatus below, because updateGain clamps the
            // initial attenuation against them.
            this.gainMinimum = GAIN_MINIMUM;
            // Assigned to the field directly, so volumePercentageLimit is neither derived nor
            // saved here. -16 corresponds to (-16 + 103) / 103 × 100 = 84.47%. LoadOptionSettings
            // later derives the cap from the stored limit.
            this.gainMaximum = GAIN_EIGHTFIVE_PERCENT;
            MuteOnClose = DEFAULT_MUTE_ON_CLOSE;
            this.splTargetDistance = DEFAULT_SPL_TARGET_DISTANCE;

            this.Latitude = 0.0;
            this.Longitude = 0.0;
            this.Heading = 0.0;

            audioFileInfoList = new List<AudioFileInfoType>();
            amplifierDetailsList = new List<AmplifierDetailsType>();

            FreeSpace = 0;

            var statusFlags = new StatusFlagsType(); // all false
            statusFlags.AudioActive = false;
            statusFlags.MuteEnable = false;
            statusFlags.RepeatEnabled = false;
            statusFlags.DiagnosticsActive = false;
            statusFlags.DioAlertActive = false;
            statusFlags.AmplifiersOn = false;
            statusFlags.FansOn = false;
            statusFlags.BatteriesCharging = false;

            var deviceFaults = new DeviceFaultsType(); // all false

            // Starts at attenuation GAIN_MINIMUM, which is 0% volume, with all flags and faults
            // clear.
            setStatus(
                new StatusType(
                    statusFlags: statusFlags.StatusFlagsRaw,
                    faultFlags: deviceFaults.DeviceFaultsRaw,
                    volume: GAIN_MINIMUM,
                    endpointVolume: 0,
                    reserved: 0));


            // An amplifier count of 2 makes setStatusDetails replace the empty list created above
            // with two default entries.
            setStatusDetails(
                new StatusDetailsType(
                    dataAcquisitionModuleStatus: (DataAcquisitionModuleStatusType)0,
                    dioState: (DioAlertsValueType)0,
                    temperature: TelvotecMassNotificationSimDevice.DEFAULT_TEMPERATURE,
                    batteryCharge: TelvotecMassNotificationSimDevice.DEFAULT_BATTERY_CHARGE,
                    amplifierCount: TelvotecMassNotificationSimDevice.DEFAULT_AMPLIFIER_COUNT,
                    amplifierStatus: new BitMask16(TelvotecMassNotificationSimDevice.DEFAULT_AMPLIFIER_STATUS),
                    driverCount: TelvotecMassNotificationSimDevice.DEFAULT_DRIVER_COUNT,
                    driverStatus: TelvotecMassNotificationSimDevice.DEFAULT_DRIVER_STATUS,
                    latitude: DEFAULT_LATTITUDE, 
                    longitude: DEFAULT_LONGITUDE,
                    heading: 0.0,
                    elevation:0.0));

            setConfiguration(new ConfigurationType());

            base.InitializeProperties();

            // Because we are a simulator we connect to ourselves and take input from ourselves.
            // This is in contrast to the normal operating mode where we are connected to an TELVOTEC
            // device and take input from the TELVOTEC device.

            Loopback = true;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>

        protected override void CloseConnection(String reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // The mute is applied before the base close and only while the port is still
            // connected.
            if (MuteOnClose)
            {
                // Mute the TELVOTEC transducer.

                if (InterfacePortConnected)
                {
                    Mute = true;
                }
            }

            // Now close the port as usual.

            base.CloseConnection(reason);
        }

        /// <summary>
        /// Processes incoming data sent from the TELVOTEC device.
        /// </summary>

        protected override void ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string methodName = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            if (dataBuffer == null)
            {
                return;
            }

            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName +
                ": StartIndex=" + startIndex.ToString() + 
                ", StopIndex=" + stopIndex.ToString());

            // An empty span is logged as a warning and ignored.
            if (startIndex == stopIndex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, DIAG_WARNINGS, className + methodName +
                    ": StartIndex == StopIndex");
                return;
            }

            int length = stopIndex - startIndex;

            // To satisfy the minimum length of a command check, the entire command must fit between the start and stop indices.

            if (length < MassNotificationCommand.MIN_COMMAND_LENGTH)
            {
                return; // Not enough data in buffer to have a command.
            }

            int startIndexAbsolute = startIndex;

            // Each pass parses one command starting at startIndex and advances by its DataLength.
            // The loop ends as soon as a pass consumes nothing: the byte is not STX, the command
            // is incomplete, or parsing throws. Bytes from that point on are left unprocessed.
            while (startIndex < stopIndex)
            {
                // Current byte must be STX.

                int bytesProcessed = 0;
                String message;

                if (dataBuffer[startIndex] == (byte)EasternAcousticsProtocolSpecialCharacters.STX)
                {
                    // Convert raw serial data into TELVOTEC message object.

                    MassNotificationCommand massNotificationCommand = null;

                    try
                    {
                        massNotificationCommand = new MassNotificationCommand(dataBuffer, startIndex, stopIndex);

                        OnDeviceMessageReceived(massNotificationCommand);
                        // DataLength is taken before ProcessReceivedMessage, so the loop advances
                        // past a command even if handling it fails.
                        bytesProcessed = massNotificationCommand.DataLength;
                        ProcessReceivedMessage(massNotificationCommand);
                    }
                    catch (Exception ex)
                    {
                        string commandStr = "unknown command";
                        string messageStr = "unknown message";

                        if (massNotificationCommand != null)
                        {
                            commandStr = massNotificationCommand.ToString();
                            messageStr = massNotificationCommand.Message;
                        }

                        message = ": " + RemoteEndPoint.ToString() + ": An exception was thrown while processing the response to the following command: " + commandStr + ": " + messageStr;
                        message += System.Environment.NewLine + "Exception: " + ex.ToString();
                        message += System.Environment.NewLine + "Stack trace: " + ex.StackTrace;

                        Debugging.TRACE_EVENT(TraceEventType.Error, DIAG_ERROR, className + methodName + message);
                    }
                }

                startIndexAbsolute++;

                if (bytesProcessed == 0)
                {
                    message = ": " + RemoteEndPoint.ToString() + ": partial command received";
                    Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_INFO, className + methodName + message);
                    break;
                }

                startIndex += bytesProcessed;

                message = ": " + RemoteEndPoint.ToString() + ": Bytes processed=" + bytesProcessed.ToString() + ", StartIndex=" + startIndex.ToString() + ", StopIndex=" + stopIndex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_INFO, className + methodName + message);
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_INFO, className + methodName + ": complete");
        }

        /// <summary>
        /// Processes mass notification messages sent from the TELVOTEC device.
        /// </summary>

        private void ProcessReceivedMessage(MassNotificationCommand command)
        {
            string methodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // The change notification is raised once, after the try. It is still raised if an
            // exception occurs after the flag is set, so changes made before the failure are
            // announced.
            bool sendPropertyChanged = false;
            string message;

            try
            {
                if (command == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_INFO, className + methodName + ": command == null.");
                    return;
                }

                switch (command.CommandCode)
                {
                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_STATUS:
                        // Get requests reply with a snapshot of the current state and change
                        // nothing.
                        var getStatus = new Protocol.Telvotec.Responses.GetStatus(Status);
                        AddMessageToTransmitQueue(getStatus);
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_STATUS_DETAILS:
                        var getStatusDetails = new Protocol.Telvotec.Responses.GetStatusDetails(StatusDetails);
                        AddMessageToTransmitQueue(getStatusDetails);
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_CONFIGURATION:
                        var getConfiguration = new Protocol.Telvotec.Responses.GetConfiguration(Configuration, EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_CONFIGURATION);
                        AddMessageToTransmitQueue(getConfiguration);
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_FREE_SPACE:
                        // In an unchecked context the cast to ushort keeps only the low 16 bits;
                        // for example, 70000 is sent as 4464.
                        var getFreeSpace = new Protocol.Telvotec.Responses.GetFreespace((ushort)FreeSpace);
                        AddMessageToTransmitQueue(getFreeSpace);
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_ALL_FILE_INFO:
                        var getAllFileInfo = new Protocol.Telvotec.Responses.GetAllFileInfo(audioFileInfoList, false);
                        AddMessageToTransmitQueue(getAllFileInfo);
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_SET_MUTE:
                        var setMute = new Protocol.Telvotec.Commands.SetMuteState(command);
                        this.Mute = setMute.MuteState;

                        var ackSetMute = new Protocol.Telvotec.Responses.SetMuteState(Status);
                        AddMessageToTransmitQueue(ackSetMute);
                        sendPropertyChanged = true;

                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_START_PLAYBACK:
                        // Playback commands are only acknowledged with the current Status; no flag
                        // of this device changes here.
                        var playAudioFileByName = new Protocol.Telvotec.Responses.PlayAudioFileByName(Status);
                        AddMessageToTransmitQueue(playAudioFileByName);
                        sendPropertyChanged = true;
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_STOP_PLAYBACK:
                        var stopPlayback = new Protocol.Telvotec.Responses.StopPlayback(Status);
                        AddMessageToTransmitQueue(stopPlayback);
                        sendPropertyChanged = true;
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_SET_VOLUME:
                        var setVolume = new Protocol.Telvotec.Commands.SetVolume(command);
                        Debugging.TRACE_EVENT(TraceEventType.Error, DIAG_ERROR, className + methodName + ": setVolume.Attenuation: " + setVolume.Attenuation.ToString());
                        // The Gain setter throws if the requested attenuation is outside
                        // [GainMinimum, GainMaximum]. The outer catch logs it, so no
                        // acknowledgement is queued and no change notification is raised.
                        Gain = setVolume.Attenuation;
                        var ackSetVolume = new Protocol.Telvotec.Responses.SetVolume(Status);
                        AddMessageToTransmitQueue(ackSetVolume);
                        sendPropertyChanged = true;
                        break;

                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_SET_REPEAT_TRIGGER_PROMPT:
                        var setRepeatTrigger = new Protocol.Telvotec.Commands.SetRepeatState(command);
                        Repeat = setRepeatTrigger.RepeatState;

                        var ackSetRepeatTrigger = new Protocol.Telvotec.Responses.SetRepeatState(Status);
                        AddMessageToTransmitQueue(ackSetRepeatTrigger);
                        sendPropertyChanged = true;

                        break;
                    case EasternAcousticsMassNotificationCommands.EASTERN_ACOUSTICS_COMMAND_GET_AMPLIFIER_DETAILED_STATUS:
                        var getAmplifierDetails = new Protocol.Telvotec.Commands.GetAmplifierDetailedStatus(command);

                        Protocol.Telvotec.Responses.GetAmplifierDetailedStatus getAmplifierDetailsResponse = null;

                        // A missing list is answered the same way as an out-of-range number, with
                        // empty details.
                        if (amplifierDetailsList == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, DIAG_ERROR, className + methodName +
                                ": amplifierDetailsList == null");

                            getAmplifierDetailsResponse = new Protocol.Telvotec.Responses.GetAmplifierDetailedStatus(new AmplifierDetailsType());
                            AddMessageToTransmitQueue(getAmplifierDetailsResponse);

                            break;
                        }

                        // AmplifierNumber is used as a zero-based index. A number at or beyond the
                        // list count is answered with an empty AmplifierDetailsType, so the client
                        // still receives a reply.
                        if (amplifierDetailsList.Count <= getAmplifierDetails.AmplifierNumber)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, DIAG_ERROR, className + methodName +
                                ": amplifierDetailsList.Count <= getAmplifierDetails.AmplifierNumber");

                            getAmplifierDetailsResponse = new Protocol.Telvotec.Responses.GetAmplifierDetailedStatus(new AmplifierDetailsType());
                            AddMessageToTransmitQueue(getAmplifierDetailsResponse);

                            break;
                        }

                        getAmplifierDetailsResponse = new Protocol.Telvotec.Responses.GetAmplifierDetailedStatus(amplifierDetailsList[getAmplifierDetails.AmplifierNumber]);
                        AddMessageToTransmitQueue(getAmplifierDetailsResponse);
                        break;

                    default:
                        message = ": Mass notificationo command not handled - " + command.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_INFO, className + methodName + message);
                        break;
                }
            }
            catch (Exception ex)
            {
                message = ": Exception caught - " + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, DIAG_ERROR, className + methodName + message);
            }

            if (sendPropertyChanged)
            {
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Parses data as written by the WriteXml method of this class.
        /// </summary>
        /// 
        /// <remarks>
        /// Classes that inherit from this class should override this method and the <c>WriteXml</c> method.
        /// </remarks>

        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            string value = String.Empty;

            switch (reader.Name)
            {
                case XML_MuteOnClose:
                    value = GetXmlText(reader);
                    // Boolean.Parse accepts "True" or "False" in any case, matching bool.ToString
                    // in WriteXml. Other text throws FormatException, which is not caught here.
                    MuteOnClose = Boolean.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_DETAILS, className + methodName + ": " + reader.Name + " " + value);
                    break;

                case XML_SplTargetDistance:
                    value = GetXmlText(reader);
                    // int.Parse throws FormatException or OverflowException on bad text; neither
                    // is caught here.
                    SplTargetDistance = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, DIAG_DETAILS, className + methodName + ": " + reader.Name + " " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <summary>
        /// Overriden to add class specific information.
        /// </summary>
        /// 
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws ArgumentException if the base call has already added the same
            // key.
            hashtable.Add(XML_MuteOnClose, MuteOnClose);
            hashtable.Add(XML_SplTargetDistance, SplTargetDistance);
        }

        /// <summary>
        /// Overridden to assign data stored in the hashtable to class data.
        /// </summary>

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            string key = (string)entry.Key;

            switch (key)
            {
                case XML_MuteOnClose:
                    MuteOnClose = (Boolean)entry.Value;
                    break;

                case XML_SplTargetDistance:
                    // The value is unboxed as double and truncated toward zero, so 2.9 becomes 2.
                    // A value boxed as any other type throws InvalidCastException.
                    SplTargetDistance = (int)(double)entry.Value;
                    break;

                default:
                    // Process all items that are not associated with our members.

                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion  // -- protected methods --
        #region -- private methods --

        /// <summary>
        /// Sets the status of the TELVOTEC transducer.
        /// </summary>

        private void setStatus(StatusType value)
        {
            string methodName = "::setGain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // A null status is replaced by a default StatusType rather than rejected.
            if (value == null)
            {
                value = new StatusType();
            }

            this.status = new StatusType(value);

            // The incoming attenuation is clamped into [GainMinimum, GainMaximum] here, so both
            // limits must already be set. InitializeProperties assigns them before its first call.
            updateGain(status.Attenuation);

            OnPropertyChanged();
        }

        /// <summary>
        /// Sets the gain and attenuation of the TELVOTEC transducer in decibels.
        /// </summary>

        private void setGain(int value)
        {
            string methodName = "::setGain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // Out-of-range values throw instead of being clamped; updateGain is the clamping path.
            if (value > this.GainMaximum || value < this.GainMinimum)
            {
                throw new ArgumentException(className + methodName +
                    ": Desired gain (" + value.ToString() + ") is out of range: [" + this.GainMinimum.ToString() + ", " + this.GainMaximum.ToString() + "]");
            }

            this.status.Attenuation = value;
            // The percentage is relative to the current cap, not to 0 dB, so 100 means attenuation
            // equals GainMaximum. Example: range [-103, -15] with attenuation -59 gives 44 / 88 ×
            // 100 = 50. When gainMaximum equals gainMinimum, the double division is 0/0 and yields
            // NaN rather than throwing.
            this.volumePercentage = ((double)(this.status.Attenuation - this.gainMinimum)) / ((double)(this.gainMaximum - this.gainMinimum)) * 100.0;

            OnPropertyChanged();
        }

        /// <summary>
        /// Sets the maximum gain of the TELVOTEC transducer in decibels.
        /// </summary>

        private void setGainMaximum(int value)
        {
            string methodName = "::setGainMaximum";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            if (value < GAIN_MINIMUM || value > GAIN_MAXIMUM)
            {
                throw new ArgumentException(className + methodName +
                    ": Desired maximum gain (" + value.ToString() + ") is out of range: [" + GAIN_MINIMUM.ToString() + ", " + GAIN_MAXIMUM.ToString() + "]");
            }

            // Only the range check above throws to the caller. Anything that fails inside this
            // try, including the settings save, is logged and swallowed, and gainMaximum keeps its
            // new value.
            try
            {
                gainMaximum = value;

                // Get the percentage based on the new gain maximum.

                double pcnt = ((double)(value - GAIN_MINIMUM) / (double)(GAIN_MAXIMUM - GAIN_MINIMUM)) * 100.0;

                // Save the percentage so that we don't eliminate volume percentages less than 100

                if (volumePercentageLimit != (int)pcnt)
                {
                    volumePercentageLimit = (int)pcnt;
                    DataManager.Instance.SettingDefaultVolumePercentageLimit = volumePercentageLimit;
                    DataManager.Instance.Save();
                }

                // gainMaximum is assigned first so that setGain, reached through the Gain setter,
                // validates and computes VolumePercentage against the new cap. Example: lowering
                // the cap to -20 while attenuation is -10 clamps attenuation to -20 and gives
                // 100%.
                if (status.Attenuation > gainMaximum)
                {
                    Gain = gainMaximum;
                }
                else
                {
                    volumePercentage = ((double)(status.Attenuation - gainMinimum)) / ((double)(gainMaximum - gainMinimum)) * 100.0;
                }

                OnPropertyChanged();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, DIAG_ERROR, className + methodName +
                    ": Error saving settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sets the current gain attenuation as a % of the maximum possible gain attenuation.
        /// </summary>

        private void setVolumePercentage(double value)
        {
            string methodName = "::setVolumePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // Out-of-range percentages throw before GainMaximum is touched.
            if (value > VOLUME_PERCENTAGE_MAXIMUM || value < VOLUME_PERCENTAGE_MINIMUM)
            {
                throw new ArgumentException(className + methodName +
                    ": Desired volume percentage (" + value.ToString() + ") is out of range: [" + VOLUME_PERCENTAGE_MINIMUM.ToString() + ", " + VOLUME_PERCENTAGE_MAXIMUM.ToString() + "]");
            }

            // Adjust gain maximum which indirectly adjusts volume percentage.

            double gainMax = ((double)value / 100.0) * (GainMaximum - GainMinimum) + GainMinimum;

            GainMaximum = (int)gainMax;
        }

        /// <summary>
        /// Sets the current maximum volume percentage limit which is used to limit the maximum gain of the amplification of the audio file.
        /// </summary>

        private void setVolumePercentageLimit(int value)
        {
            string methodName = "::setVolumePercentageLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // Values outside [0, 100] throw ArgumentException to the caller.
            if (value > VOLUME_PERCENTAGE_MAXIMUM || value < VOLUME_PERCENTAGE_MINIMUM)
            {
                throw new ArgumentException(className + methodName +
                    ": Desired maximium volume limit (" + value.ToString() + ") is out of range: [" + VOLUME_PERCENTAGE_MINIMUM.ToString() + ", " + VOLUME_PERCENTAGE_MAXIMUM.ToString() + "]");
            }

            if (value == VOLUME_PERCENTAGE_MINIMUM)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);
            }

            double temp = (double)value / 100.0;

            temp = GAIN_MINIMUM + (temp * (GAIN_MAXIMUM - GAIN_MINIMUM));

            // The cast truncates toward zero, which for these negative values rounds up, matching
            // the Math.Ceiling in LoadOptionSettings. Example: 50 gives -103 + 51.5 = -51.5, and
            // the cap becomes -51.
            GainMaximum = (int)temp;
        }

        /// <summary>
        /// Updates the current gain attenuation and volume percentage.
        /// </summary>

        private void updateGain(int value)
        {
            string methodName = "::updateGain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            // Clamps instead of throwing. The clamped branches go through setGain, which raises
            // PropertyChanged; the in-range branch does not.
            if (value < GainMinimum)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, DIAG_WARNINGS, className + methodName +
                    ": gain (" + value.ToString() + ") is out of range: [" + GainMinimum.ToString() + ", " + GainMaximum.ToString() + "]");

                setGain(GainMinimum);
            }
            else if (value > GainMaximum)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, DIAG_WARNINGS, className + methodName +
                    ": gain (" + value.ToString() + ") is out of range: [" + GainMinimum.ToString() + ", " + GainMaximum.ToString() + "]");

                setGain(GainMaximum);
            }
            else
            {
                this.status.Attenuation = value;
                this.volumePercentage = ((double)(this.status.Attenuation - gainMinimum)) / ((double)(gainMaximum - gainMinimum)) * 100.0;
            }
        }

        /// <summary>
        /// Sets the current status details to the specified value.
        /// </summary>

        private void setStatusDetails(StatusDetailsType value)
        {
            string methodName = "::setStatusDetails";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            this.statusDetails = new StatusDetailsType(value);

            // The amplifier list is rebuilt with default entries only when the count differs, so
            // with an equal count the existing details are kept. statusDetails must be assigned
            // before this, because the loop bound reads AmplifierCount from it.
            if (amplifierDetailsList == null || amplifierDetailsList.Count != statusDetails.AmplifierCount)
            {
                amplifierDetailsList = new List<AmplifierDetailsType>(statusDetails.AmplifierCount);

                for (int i = 0; i < this.AmplifierCount; i++)
                {
                    amplifierDetailsList.Add(new AmplifierDetailsType());
                }
            }
        }

        /// <summary>
        /// Sets the current configuration details to the specified value.
        /// </summary>

        private void setConfiguration(ConfigurationType value)
        {
            string methodName = "::setConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DIAG_DETAILS, className + methodName);

            this.configuration = new ConfigurationType(value);
        }

        #endregion  // -- private methods --
    }
}
