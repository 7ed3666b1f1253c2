using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using IoDeviceLibrary.Protocol.Meanwell;

using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// The measurement and configuration properties below are marked XmlIgnore, so XML
    /// serialization carries what the base class writes; WriteXml and ParseXml here pass straight
    /// to the base.
    /// </summary>
    [XmlRootAttribute("MeanwellInverterDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MeanwellInverterDevice : ControlInterfaceDevice, IMeanwellInverter
    {
        /// <summary>
        /// Prefix for every trace message in this class; each method appends its own "::name"
        /// string to it.
        /// </summary>
        private const string className = "MeanwellInverterDevice";

        public const string DEFAULT_DEVICE_NAME = "Meanwell";
        public const string DEFAULT_DEVICE_DESCRIPTION = "Meanwell Inverter";
        /// <summary>
        /// Assigned to DeviceResetTimerInterval in InitializeProperties.
        /// </summary>
        private const int DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 3000;

        public const MeanwellModelType DEFAULT_MODEL = MeanwellModelType.TN_3000_112;
        public const string DEFAULT_MANUFACTURER = "MEANWELL";
        public const string DEFAULT_SERIAL_NUMBER = "LOC-1234567890";
        public const string DEFAULT_REVISION = "REV:1.09";
        public const string DEFAULT_MANUFACTURE_DATE = "04/02/2010\x01";

        /// <summary>
        /// These names are passed to OnPropertyChanged by the matching setters, so listeners can
        /// compare the changed property name against these constants.
        /// </summary>
        public const string XML_BatteryPercentFull = "BatteryPercentFull";
        public const string XML_BatteryVoltage = "BatteryVoltage";
        public const string XML_OutputVoltage = "OutputVoltage";
        public const string XML_UtilityVoltage = "UtilityVoltage";
        public const string XML_SolarVoltage = "SolarVoltage";
        public const string XML_OutputFrequency = "OutputFrequency";
        public const string XML_LoadPercent = "LoadPercent";
        public const string XML_DcBusVoltage = "DcBusVoltage";
        public const string XML_Temperature = "Temperature";
        public const string XML_Flags = "Flags";
        public const string XML_Configuration = "Configuration";

        private bool oneTime;
        /// <summary>
        /// Communication fault latched by the ConnectionState setter; IsFaulted checks it before
        /// any status flag.
        /// </summary>
        private bool comFault;

        private double temperature;
        private double utilityVoltage;
        private double solarVoltage;
        private double batteryVoltage;
        private double outputFrequency;
        private double outputVoltage;

        private uint loadPercent;
        private uint batteryPercentFull;
        private double dcBusVoltage;

        private QFlagsType flags;

        private MeanwellInverterConfigurationType meanwellInverterConfiguration;

        /// <summary>
        /// Trace level used when a Q reply differs from the stored values; InitializeProperties
        /// sets it to Information.
        /// </summary>
        private TraceEventType QResponseLoggingLevel;

        [XmlIgnore]
        public override bool PowerState
        {
            get
            {
                return base.PowerState;
            }
            // Assigns to the base only on a real change, so whatever the base setter does is not
            // repeated for an equal value.
            set
            {
                if (base.PowerState != value)
                {
                    base.PowerState = value;
                }
            }
        }

        [XmlIgnore]
        public double UtilityVoltage
        {
            get
            {
                return utilityVoltage;
            }
            // Like the other measurement setters, this one stores and notifies only on a change,
            // so ProcessReceivedMessage can assign every Q reply field on each poll without
            // flooding listeners. The comparison is exact, so any difference in the double counts
            // as a change.
            protected set
            {
                if (utilityVoltage != value)
                {
                    utilityVoltage = value;
                    OnPropertyChanged(XML_UtilityVoltage);
                }
            }
        }

        [XmlIgnore]
        public double SolarVoltage
        {
            get
            {
                return solarVoltage;
            }
            protected set
            {
                if (solarVoltage != value)
                {
                    solarVoltage = value;
                    OnPropertyChanged(XML_SolarVoltage);
                }
            }
        }

        [XmlIgnore]
        public double BatteryVoltage
        {
            get
            {
                return batteryVoltage;
            }
            protected set
            {
                if (batteryVoltage != value)
                {
                    batteryVoltage = value;
                    OnPropertyChanged(XML_BatteryVoltage);
                }
            }
        }

        [XmlIgnore]
        public double Temperature
        {
            get
            {
                return temperature;
            }
            // Private, unlike the protected setters of the other measurements, so only this class
            // can change the temperature.
            private set
            {
                if (temperature != value)
                {
                    temperature = value;
                    OnPropertyChanged(XML_Temperature);
                }
            }
        }

        [XmlIgnore]
        public double OutputFrequency
        {
            get
            {
                return outputFrequency;
            }
            protected set
            {
                if (outputFrequency != value)
                {
                    outputFrequency = value;
                    OnPropertyChanged(XML_OutputFrequency);
                }
            }
        }

        [XmlIgnore]
        public double OutputVoltage
        {
            get
            {
                return outputVoltage;
            }
            protected set
            {
                if (outputVoltage != value)
                {
                    outputVoltage = value;
                    OnPropertyChanged(XML_OutputVoltage);
                }
            }
        }

        [XmlIgnore]
        public uint LoadPercent
        {
            get
            {
                return loadPercent;
            }
            protected set
            {
                if (loadPercent != value)
                {
                    loadPercent = value;
                    OnPropertyChanged(XML_LoadPercent);
                }
            }
        }

        [XmlIgnore]
        public uint BatteryPercentFull
        {
            get
            {
                return batteryPercentFull;
            }
            protected set
            {
                if (batteryPercentFull != value)
                {
                    batteryPercentFull = value;
                    OnPropertyChanged(XML_BatteryPercentFull);
                }
            }
        }

        [XmlIgnore]
        public double DcBusVoltage
        {
            get
            {
                return dcBusVoltage;
            }
            protected set
            {
                if (dcBusVoltage != value)
                {
                    dcBusVoltage = value;
                    OnPropertyChanged(XML_DcBusVoltage);
                }
            }
        }

        /// <summary>
        /// Status bits from the last Q reply, read by IsFaulted and TogglePower.
        /// InitializeProperties starts it as a new QFlagsType, so those reads have an object before
        /// the first reply arrives.
        /// </summary>
        [XmlIgnore]
        public QFlagsType Flags
        {
            get
            {
                return flags;
            }
            protected set
            {
                if (flags != value)
                {
                    flags = value;
                    OnPropertyChanged(XML_Flags);
                }
            }
        }

        [XmlIgnore]
        public MeanwellInverterConfigurationType MeanwellInverterConfiguration
        {
            get
            {
                return meanwellInverterConfiguration;
            }
            // A non-null value is stored when nothing is stored yet; otherwise it is stored when
            // Equals reports a difference. Storing always goes through
            // setMeanwellInverterConfiguration, so the copy and the notification happen in one
            // place.
            protected set
            {
                if ((meanwellInverterConfiguration == null) && (value != null))
                {
                    setMeanwellInverterConfiguration(value);
                }
                else if ((value != null) && (meanwellInverterConfiguration == null))
                {
                    setMeanwellInverterConfiguration(value);
                }
                else if (!meanwellInverterConfiguration.Equals(value))
                {
                    setMeanwellInverterConfiguration(value);
                }
            }
        }

        /// <summary>
        /// Stores a new instance built from value, not the caller's object. It logs the result at
        /// Critical level so every configuration change appears in the trace, then raises the
        /// Configuration notification.
        /// </summary>
        private void setMeanwellInverterConfiguration(MeanwellInverterConfigurationType value)
        {
            string mn = "::setMeanwellInverterConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            meanwellInverterConfiguration = new MeanwellInverterConfigurationType(value);
            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)AppLoggingCategories.Important, className + mn + ": " + meanwellInverterConfiguration.ToString());
            OnPropertyChanged(XML_Configuration);
        }

        /// <summary>
        /// Exposes the stored configuration as the battery charger interface, the same type that
        /// UpdateConfiguration accepts.
        /// </summary>
        [XmlIgnore]
        public IBatteryChargerConfigurationType Configuration
        {
            get { return MeanwellInverterConfiguration; }
        }

        /// <summary>
        /// Returns 0.0 while no configuration is stored, so callers need no null check;
        /// FloatVoltage and AbsorptionVoltage below follow the same rule.
        /// </summary>
        [XmlIgnore]
        public double EqualizationVoltage
        {
            get
            {
                if (MeanwellInverterConfiguration == null)
                {
                    return 0.0;
                }
                else
                {
                    return MeanwellInverterConfiguration.EqualizationVoltage;
                }
            }
        }

        [XmlIgnore]
        public double FloatVoltage
        {
            get
            {
                if (MeanwellInverterConfiguration == null)
                {
                    return 0.0;
                }
                else
                {
                    return MeanwellInverterConfiguration.FloatingVoltage;
                }
            }
        }

        [XmlIgnore]
        public double AbsorptionVoltage
        {
            get
            {
                if (MeanwellInverterConfiguration == null)
                {
                    return 0.0;
                }
                else
                {
                    return MeanwellInverterConfiguration.EqualizationVoltage;
                }
            }
        }

        [XmlIgnore]
        public override ConnectionStateType ConnectionState
        {
            get
            {
                return base.ConnectionState;
            }

            // The base is set first and comFault is derived from the resulting state.
            // Cannot_Connect latches the fault. Connecting leaves it unchanged, so a fault stays
            // reported during a reconnect attempt. Any other state clears it.
            protected set
            {
                base.ConnectionState = value;

                if (base.ConnectionState == ConnectionStateType.Cannot_Connect)
                {
                    comFault = true;
                }
                else if (base.ConnectionState != ConnectionStateType.Connecting)
                {
                    comFault = false;
                }
            }
        }

        /// <summary>
        /// True on the latched communication fault or on any listed protection or shutdown flag. It
        /// is also true when utility power is present, utility charging is disabled and the battery
        /// is below 75 percent. The checks run in order and stop at the first hit.
        /// </summary>
        public bool IsFaulted
        {
            get
            {
                if (comFault)
                {
                    return true;
                }
                // if a fault is reported then it is faulted

                else if (Flags.AbnormalShutdown)
                {
                    return true;
                }
                else if (Flags.BatteryLow)
                {
                    return true;
                }
                else if (Flags.BatteryOverVoltageProtection)
                {
                    return true;
                }
                else if (Flags.BatteryUsedUp)
                {
                    return true;
                }
                else if (Flags.FanLockProtection)
                {
                    return true;
                }
                else if (Flags.InverterFault)
                {
                    return true;
                }
                else if (Flags.InverterOverVoltageProtection)
                {
                    return true;
                }
                else if (Flags.InverterUnderVoltageProtection)
                {
                    return true;
                }
                else if (Flags.OverloadProtection100)
                {
                    return true;
                }
                else if (Flags.OverloadProtection115)
                {
                    return true;
                }
                else if (Flags.PowerOff)
                {
                    return true;
                }
                else if (Flags.RemoteOff)
                {
                    return true;
                }
                else if (Flags.UtilityPowerPresent && !Flags.UtilityChargingEnabled && BatteryPercentFull < 75)
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Only traces; the field defaults are assigned in InitializeProperties, not here.
        /// </summary>
        public MeanwellInverterDevice()
        {
            string mn = "::MeanwellInverterDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);
        }

        /// <summary>
        /// Wraps the raw text in a MeanwellCommand built with the true flag and queues it. Replies
        /// whose command reports IsUserCommand are forwarded to listeners but not parsed by
        /// ProcessReceivedMessage. The return value is WaitingForResponse, read right after
        /// queueing.
        /// </summary>
        public override bool SendCustomCommand(string text)
        {
            string mn = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);
            //
            string commandStr = text;
            //
            MeanwellCommand command = new MeanwellCommand(commandStr, true);
            //
            AddCommandToTransmitQueue(command);
            //
            return command.WaitingForResponse;
        }

        /// <summary>
        /// Lets the base load the saved settings, then fills in a default device name when none was
        /// loaded. Exceptions are logged and swallowed, so a failed load leaves whatever values
        /// were already set.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string mn = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)AppLoggingCategories.Highlight, className + mn);
            //
            try
            {
                // load settings
                base.LoadOptionSettings();

                // set unspecified defaults.
                if (String.IsNullOrEmpty(DeviceName))
                {
                    this.DeviceName = DEFAULT_DEVICE_NAME;
                }

                if (String.IsNullOrEmpty(DeviceDescription) ||
                    DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                {
                }
                // These three timing values are set from the DataManager defaults after the base
                // load, so any values the base load set for them are replaced.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": Error loading option settings: " + ex.ToString());
            }

        }

        /// <summary>
        /// Builds the factory configuration for the stored model and writes it through
        /// UpdateConfiguration. Writing is skipped when the stored configuration already equals it.
        /// </summary>
        public void RestoreDefaults()
        {
            string mn;

            mn = "::UndoRestoreDefaultsChanges";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            // Throws before the stored configuration is read, so nothing is queued while
            // disconnected.
            if (NotConnected)
            {
                throw new InvalidOperationException("Meanwell not connected.");
            }

            String notSupportedMessage = "Default settings not supported for Meanwell model: ";
            MeanwellInverterConfigurationType defaultConfiguration;
            // Only TN_1500_112, TN_3000_112 and TN_3000_212 have default tables here; every other
            // listed model throws NotSupportedException with the model name, and an unlisted model
            // throws without a message.
            switch (MeanwellInverterConfiguration.MeanwellModel)
            {
                case MeanwellModelType.TN_1500_112:
                    defaultConfiguration = new MeanwellInverterConfigurationType(MeanwellInverterConfigurationType.DEFAULT_TN_1500_112, false);
                    break;
                case MeanwellModelType.TN_1500_124:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_1500_148:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_1500_212:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_1500_224:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_1500_248:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_3000_112:
                    defaultConfiguration = new MeanwellInverterConfigurationType(MeanwellInverterConfigurationType.DEFAULT_TN_3000_112, false);
                    break;
                case MeanwellModelType.TN_3000_124:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_3000_148:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_3000_212:
                    defaultConfiguration = new MeanwellInverterConfigurationType(MeanwellInverterConfigurationType.DEFAULT_TN_3000_212, false);
                    break;
                case MeanwellModelType.TN_3000_224:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);
                case MeanwellModelType.TN_3000_248:
                    throw new NotSupportedException(notSupportedMessage + MeanwellInverterConfiguration.ModelName);

                default:
                    throw new NotSupportedException();
            }

            // Equal to the defaults means nothing to write; without this check an identical W
            // write would still start a device reset.
            if (MeanwellInverterConfiguration.Equals(defaultConfiguration))
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn + "Defaults already loaded.");
                return;
            }

            // The defaults pass through the same range checks as any user configuration before the
            // W command is queued.
            UpdateConfiguration(defaultConfiguration);
        }

        /// <summary>
        /// Adds nothing to the base text; the builder holds only base.ToString().
        /// </summary>
        public override String ToString()
        {
            string mn = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);
            StringBuilder builder = new StringBuilder();
            builder.Append(base.ToString());

            return builder.ToString();
        }

        /// <summary>
        /// Queues a status query; the reply refreshes every measurement and the flags in
        /// ProcessReceivedMessage.
        /// </summary>
        public void Qquery()
        {
            string mn = "::Qquery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            MeanwellCommand command = new QCommand();
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues a configuration query; the reply stores the configuration and sets
        /// StartupComplete.
        /// </summary>
        public void Iquery()
        {
            string mn = "::Iquery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            MeanwellCommand command = new ICommand();
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues a control command with an empty payload; like every C reply, its reply triggers a
        /// fresh Q query.
        /// </summary>
        public void Cquery()
        {
            string mn = "::Cquery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            MeanwellCommand command = new CCommand("");
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Chooses the payload from the last Q reply's PowerOff flag. When PowerOff is set it sends
        /// the same string that SetPower(true) sends; otherwise it sends the SetPower(false)
        /// string. The C reply then triggers a Q query that refreshes Flags.
        /// </summary>
        public void TogglePower()
        {
            string mn = "::Cquery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            string query = string.Empty;
            if(Flags.PowerOff)
            {
                query = "010000000000000";
            }
            else
            {
                query = "100000000000000";
            }
            MeanwellCommand command = new CCommand(query);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Sends a fixed control payload without consulting Flags, so repeated calls queue repeated
        /// commands.
        /// </summary>
        public void SetPower(bool powerState)
        {
            string mn = "::Cquery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            if(powerState)
            {
                AddCommandToTransmitQueue(new CCommand("010000000000000"));
            }
            else
            {
                AddCommandToTransmitQueue(new CCommand("100000000000000"));
            }
        }
        /// <summary>
        /// Uses the stored model's numeric value as modelOffset, which matters only when the stored
        /// model reaches the default branch of the two-argument overload.
        /// </summary>
        public void UpdateConfiguration(IBatteryChargerConfigurationType configuration)
        {
            string mn = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            UpdateConfiguration(configuration, (int)MeanwellInverterConfiguration.MeanwellModel);
        }

        /// <summary>
        /// Validates a configuration against voltage limits for its battery class, logs the fields
        /// that differ from the stored configuration, sets DeviceResetInProgress and queues a W
        /// write. Out-of-range values throw ArgumentOutOfRangeException before anything is queued.
        /// </summary>
        public void UpdateConfiguration(IBatteryChargerConfigurationType configuration, int modelOffset = 0)
        {
            string mn = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            // A null argument or a different implementation of the interface is logged and ignored
            // without an exception.
            MeanwellInverterConfigurationType config = configuration as MeanwellInverterConfigurationType;

            if (config == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": configuration is not MeanwellInverterConfigurationType");
                return;
            }

            // The initial limits are the 12 V set and stay in force for the 112 and 212 models,
            // whose cases only break.
            float minEqualizationVoltage = 13.6f;
            float maxEqualizationVoltage = 15.0f;
            float minFloatingVoltage = 13.0f;
            float maxFloatingVoltage = 13.5f;
            float minAlarmVoltage = 9.5f;
            float maxAlarmVoltage = 11.5f;
            float minShutdownVoltage = 9.0f;
            float maxShutdownVoltage = 11.0f;
            float minTransferVoltage = 11.0f;
            float maxTransferVoltage = 12.0f;

            // Create a copy of the current configuration to compute the differences being written.
            MeanwellInverterConfigurationType currentConfig = new MeanwellInverterConfigurationType(MeanwellInverterConfiguration);

            // The limits follow the stored model, not the model named in the new configuration,
            // except in the default branch below.
            switch (MeanwellInverterConfiguration.MeanwellModel)
            {
                case MeanwellModelType.TN_1500_112:
                    // defaults are loaded
                    break;

                // 24 V limit set, repeated in each 124 and 224 case; the default branch also jumps
                // here for 24 V IoTypes.
                case MeanwellModelType.TN_1500_124:
                    minEqualizationVoltage = 27.2f;
                    maxEqualizationVoltage = 30.0f;
                    minFloatingVoltage = 26.0f;
                    maxFloatingVoltage = 27.0f;
                    minAlarmVoltage = 19.0f;
                    maxAlarmVoltage = 23.0f;
                    minShutdownVoltage = 18.0f;
                    maxShutdownVoltage = 22.0f;
                    minTransferVoltage = 22.0f;
                    maxTransferVoltage = 24.0f;
                    break;

                // 48 V limit set, repeated in each 148 and 248 case; the default branch also jumps
                // here for 48 V IoTypes.
                case MeanwellModelType.TN_1500_148:
                    minEqualizationVoltage = 54.4f;
                    maxEqualizationVoltage = 60.0f;
                    minFloatingVoltage = 52.0f;
                    maxFloatingVoltage = 54.0f;
                    minAlarmVoltage = 38.0f;
                    maxAlarmVoltage = 46.0f;
                    minShutdownVoltage = 36.0f;
                    maxShutdownVoltage = 44.0f;
                    minTransferVoltage = 44.0f;
                    maxTransferVoltage = 48.0f;
                    break;

                case MeanwellModelType.TN_1500_212:
                    // same as TN_1500_112
                    break;

                case MeanwellModelType.TN_1500_224:
                    // same as TN_1500_124
                    minEqualizationVoltage = 27.2f;
                    maxEqualizationVoltage = 30.0f;
                    minFloatingVoltage = 26.0f;
                    maxFloatingVoltage = 27.0f;
                    minAlarmVoltage = 19.0f;
                    maxAlarmVoltage = 23.0f;
                    minShutdownVoltage = 18.0f;
                    maxShutdownVoltage = 22.0f;
                    minTransferVoltage = 22.0f;
                    maxTransferVoltage = 24.0f;
                    break;

                case MeanwellModelType.TN_1500_248:
                    // same as TN_1500_148
                    minEqualizationVoltage = 54.4f;
                    maxEqualizationVoltage = 60.0f;
                    minFloatingVoltage = 52.0f;
                    maxFloatingVoltage = 54.0f;
                    minAlarmVoltage = 38.0f;
                    maxAlarmVoltage = 46.0f;
                    minShutdownVoltage = 36.0f;
                    maxShutdownVoltage = 44.0f;
                    minTransferVoltage = 44.0f;
                    maxTransferVoltage = 48.0f;
                    break;

                case MeanwellModelType.TN_3000_112:
                    // same as in TN_1500_112
                    break;

                case MeanwellModelType.TN_3000_124:
                    // same as in TN_1500_124
                    
                    minEqualizationVoltage = 27.2f;
                    maxEqualizationVoltage = 30.0f;
                    minFloatingVoltage = 26.0f;
                    maxFloatingVoltage = 27.0f;
                    minAlarmVoltage = 19.0f;
                    maxAlarmVoltage = 23.0f;
                    minShutdownVoltage = 18.0f;
                    maxShutdownVoltage = 22.0f;
                    minTransferVoltage = 22.0f;
                    maxTransferVoltage = 24.0f;
                    break;

                case MeanwellModelType.TN_3000_148:
                    // same as in TN_1500_248

                    minEqualizationVoltage = 54.4f;
                    maxEqualizationVoltage = 60.0f;
                    minFloatingVoltage = 52.0f;
                    maxFloatingVoltage = 54.0f;
                    minAlarmVoltage = 38.0f;
                    maxAlarmVoltage = 46.0f;
                    minShutdownVoltage = 36.0f;
                    maxShutdownVoltage = 44.0f;
                    minTransferVoltage = 44.0f;
                    maxTransferVoltage = 48.0f;
                    break;

                case MeanwellModelType.TN_3000_212:
                    // same as in TN_1500_112

                    break;

                case MeanwellModelType.TN_3000_224:
                    // same as in TN_1500_124
                    
                    minEqualizationVoltage = 27.2f;
                    maxEqualizationVoltage = 30.0f;
                    minFloatingVoltage = 26.0f;
                    maxFloatingVoltage = 27.0f;
                    minAlarmVoltage = 19.0f;
                    maxAlarmVoltage = 23.0f;
                    minShutdownVoltage = 18.0f;
                    maxShutdownVoltage = 22.0f;
                    minTransferVoltage = 22.0f;
                    maxTransferVoltage = 24.0f;
                    break;

                case MeanwellModelType.TN_3000_248:
                    // same as in TN_1500_248

                    minEqualizationVoltage = 54.4f;
                    maxEqualizationVoltage = 60.0f;
                    minFloatingVoltage = 52.0f;
                    maxFloatingVoltage = 54.0f;
                    minAlarmVoltage = 38.0f;
                    maxAlarmVoltage = 46.0f;
                    minShutdownVoltage = 36.0f;
                    maxShutdownVoltage = 44.0f;
                    minTransferVoltage = 44.0f;
                    maxTransferVoltage = 48.0f;
                    break;

                // Reached when the stored model is not a listed TN model. The requested IoType
                // then picks a model as modelOffset plus 0 to 5, in the order 112, 124, 148, 212,
                // 224, 248.
                default:
                    MeanwellModelType selectedModel = MeanwellModelType.unknown;
                    switch (config.IoType)
                    {
                        case MeanwellIoType.TN_xx00_112:
                            // Example: modelOffset 10 with IoType TN_xx00_148 gives
                            // (MeanwellModelType)12. The byte cast keeps only the low eight bits
                            // of the sum.
                            selectedModel = (MeanwellModelType)(byte)modelOffset;
                            break;
                        case MeanwellIoType.TN_xx00_124:
                            selectedModel = (MeanwellModelType)(byte)(modelOffset + 1);
                            break;
                        case MeanwellIoType.TN_xx00_148:
                            selectedModel = (MeanwellModelType)(byte)(modelOffset + 2);
                            break;
                        case MeanwellIoType.TN_xx00_212:
                            selectedModel = (MeanwellModelType)(byte)(modelOffset + 3);
                            break;
                        case MeanwellIoType.TN_xx00_224:
                            selectedModel = (MeanwellModelType)(byte)(modelOffset + 4);
                            break;
                        case MeanwellIoType.TN_xx00_248:
                            selectedModel = (MeanwellModelType)(byte)(modelOffset + 5);
                            break;
                        default:
                            selectedModel = MeanwellModelType.unknown;
                            break;
                    }

                    // Only an IoType outside the six listed ones, or a sum that equals the unknown
                    // value, throws here.
                    if (selectedModel == MeanwellModelType.unknown)
                    {
                        throw new NotSupportedException("MeanwellModel: " + MeanwellInverterConfiguration.MeanwellModel.ToString()
                                           + ", ModelName: " + MeanwellInverterConfiguration.ModelName
                                           + ", IoType" + config.IoType.ToString());
                    }
                    // Example: a selected model printing as TN_3000_124 becomes "TN-3000-124".
                    var modelString = selectedModel.ToString().Replace('_', '-');  // replace underscore with hyphen

                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)AppLoggingCategories.Alarm, className + mn + ": changing model, old: " + config.ModelName + ", new: " + modelString);
                    // This writes ModelName on the caller's object. The change stays even if a
                    // range check below throws.
                    config.ModelName = modelString;
                    // The limits follow the battery voltage of the requested IoType.
                    if ((config.IoType == MeanwellIoType.TN_xx00_124) || (config.IoType == MeanwellIoType.TN_xx00_224))
                    {
                        // goto case reuses the 24 V limits, and that case's break leaves the whole
                        // switch.
                        goto case MeanwellModelType.TN_1500_124;
                    }
                    if ((config.IoType == MeanwellIoType.TN_xx00_148) || (config.IoType == MeanwellIoType.TN_xx00_248))
                    {
                        goto case MeanwellModelType.TN_1500_148;
                    }
                    // The 112 and 212 IoTypes keep the 12 V defaults set at the top.
                    break;
            }

            // Bounds are inclusive. Example with the 12 V limits: 15.0 passes and 15.1 throws.
            // Each check throws with the failing field's name, in the order equalization,
            // floating, alarm, shutdown, transfer.
            if ((config.EqualizationVoltage < minEqualizationVoltage)
                || (config.EqualizationVoltage > maxEqualizationVoltage))
            {
                throw new ArgumentOutOfRangeException("EqualizationVoltage");
            }

            if ((config.FloatingVoltage < minFloatingVoltage)
                || (config.FloatingVoltage > maxFloatingVoltage))
            {
                throw new ArgumentOutOfRangeException("FloatingVoltage");
            }

            if ((config.AlarmVoltage < minAlarmVoltage)
                || (config.AlarmVoltage > maxAlarmVoltage))
            {
                throw new ArgumentOutOfRangeException("AlarmVoltage");
            }

            if ((config.ShutdownVoltage < minShutdownVoltage)
                || (config.ShutdownVoltage > maxShutdownVoltage))
            {
                throw new ArgumentOutOfRangeException("ShutdownVoltage");
            }

            if ((config.TransferVoltage < minTransferVoltage)
                || (config.TransferVoltage > maxTransferVoltage))
            {
                throw new ArgumentOutOfRangeException("TransferVoltage");
            }

            // The differences are only logged; the W command is built from the whole
            // configuration.
            Hashtable differences = config.GetDifferences(currentConfig);
            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)AppLoggingCategories.Important, className + mn + ": writing differences: " + Json.JsonEncode(differences));
            // Marks a reset in progress before queueing; the W reply in ProcessReceivedMessage
            // clears it.
            DeviceResetInProgress = true;
            MeanwellCommand command = new WCommand(config);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Writes the stored configuration back to the device, which sets DeviceResetInProgress and
        /// triggers a W reply followed by a new startup.
        /// </summary>
        public void Reset()
        {
            string mn = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            if (MeanwellInverterConfiguration == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": MeanwellInverterConfiguration == null");
                return;
            }

            // The stored object is passed directly, so the logged differences against its copy are
            // expected to be empty.
            UpdateConfiguration(MeanwellInverterConfiguration);
        }

        /// <summary>
        /// Adds nothing to the base XML output.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string mn = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            base.WriteXml(writer);
            return;
        }
   
        /// <summary>
        /// Sets the timing defaults and device description, then zeroes every measurement and
        /// creates empty flags and configuration objects, so the properties and IsFaulted can be
        /// read before any reply arrives.
        /// </summary>
        protected override void InitializeProperties()
        {
            string mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            // Set before base.InitializeProperties runs; the other defaults are set after it.
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
            base.InitializeProperties();
            InterfaceDeviceType = DEFAULT_DEVICE_DESCRIPTION;

            if(String.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            ResponseTimeoutTimerInterval= DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // Goes through the PowerState property, which assigns the base only when its value
            // differs.
            PowerState = false;

            DeviceResetTimerInterval = DEFAULT_DEVICE_RESET_TIMER_INTERVAL;

            // These are field writes, so no change notifications are raised during initialization.
            utilityVoltage = 0;
            solarVoltage = 0;
            batteryVoltage = 0;

            temperature = 0;

            outputFrequency = 0;
            outputVoltage = 0;

            loadPercent = 0;
            batteryPercentFull = 0;
            dcBusVoltage = 0;
            flags = new QFlagsType();
            comFault = false;
            oneTime = false;
            
            // An empty configuration keeps the null checks in Reset and the voltage getters from
            // triggering, and gives UpdateConfiguration a model to switch on.
            meanwellInverterConfiguration = new MeanwellInverterConfigurationType();

            QResponseLoggingLevel = TraceEventType.Information;

            return;
        }

        protected override void CloseConnection(string reason)
        {
            string mn = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            base.CloseConnection(reason);
        }

        protected override void StartupQuery()
        {
            string mn;

            mn = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            base.StartupQuery();

            InterfaceDeviceType = DEFAULT_DEVICE_DESCRIPTION;

            temperature = 0;
            // A field write, so no PowerState or Temperature notification is raised here.
            powerState = false;
            
            DeviceVersion = string.Empty;

            oneTime = false;

            Qquery();
            Iquery();
        }

        protected void QueryStatus()
        {
            string mn;

            mn = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            Qquery();
        }

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string mn;
            string msg;

            mn = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            try
            {
                MeanwellCommand meanwellCommand = command as MeanwellCommand;

                if (meanwellCommand == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": meanwellCommand == null");
                    return;
                }
                // Listeners get the reply before the user-command and null checks, so custom
                // command replies and empty replies are forwarded too.
                OnDeviceMessageReceived(meanwellCommand.Response);

                // Replies to SendCustomCommand texts stop here, so free-form commands never
                // overwrite parsed state.
                if (command.IsUserCommand)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)AppLoggingCategories.Intent, className + mn + ": custom command response received.");
                    // Custom command - do not process.
                    return;
                }

                if(meanwellCommand.Response == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": Response == null: " + meanwellCommand.Command.ToString());
                    return;
                }

                msg = ": Received - " + meanwellCommand.Response.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)AppLoggingCategories.Intent, className + mn + msg);

                switch (meanwellCommand.Command)
                {
                    case 'Q':
                        // The change test below only decides whether the reply is logged at
                        // QResponseLoggingLevel; the else-if chain stops at the first field that
                        // differs.
                        QResponse qResponse = meanwellCommand.Response as QResponse;
                        bool changed = false;

                        if (UtilityVoltage != qResponse.UtilityVoltage)
                        {
                            changed = true;
                        }
                        else if (SolarVoltage != qResponse.SolarVoltage)
                        {
                            changed = true;
                        }
                        else if (BatteryVoltage != qResponse.BatteryVoltage)
                        {
                            changed = true;
                        }
                        else if (Temperature != qResponse.InternalTemperature)
                        {
                            changed = true;
                        }
                        else if (OutputFrequency != qResponse.OutputFrequency)
                        {
                            changed = true;
                        }
                        else if (OutputVoltage != qResponse.OutputVoltage)
                        {
                            changed = true;
                        }
                        else if (LoadPercent != qResponse.LoadPercent)
                        {
                            changed = true;
                        }
                        else if (BatteryPercentFull != qResponse.BatteryPercentFull)
                        {
                            changed = true;
                        }
                        else if (DcBusVoltage != qResponse.DcBusVoltage)
                        {
                            changed = true;
                        }
                        else if (Flags != qResponse.Flags)
                        {
                            changed = true;
                        }

                        if (changed)
                        {
                            msg = ": QResponse: " + qResponse.Message;
                            Debugging.TRACE_EVENT(QResponseLoggingLevel, (int)AppLoggingCategories.Intent, className + mn + msg);
                        }

                        // Every field is assigned regardless of the test, and each setter raises
                        // its own notification only when its value changed.
                        UtilityVoltage = qResponse.UtilityVoltage;
                        SolarVoltage = qResponse.SolarVoltage;
                        BatteryVoltage = qResponse.BatteryVoltage;
                        Temperature = qResponse.InternalTemperature;
                        OutputFrequency = qResponse.OutputFrequency;
                        OutputVoltage = qResponse.OutputVoltage;
                        LoadPercent = qResponse.LoadPercent;
                        BatteryPercentFull = qResponse.BatteryPercentFull;
                        DcBusVoltage = qResponse.DcBusVoltage;
                        Flags = qResponse.Flags;
                        break;
                    case 'I':
                        msg = ": IResponse: " + meanwellCommand.Response.Message;
                        Debugging.TRACE_EVENT(TraceEventType.Critical, (int)AppLoggingCategories.Important, className + mn + msg);
                        IResponse iResponse = meanwellCommand.Response as IResponse;

                        // A reply without a configuration causes one re-query; the break skips
                        // StartupComplete until the retry's reply arrives.
                        if (iResponse.InverterConfiguration == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": iResponse.InverterConfiguration == null");
                            if (!oneTime)
                            {
                                oneTime = true;
                                Iquery();
                                break;
                            }
                        }
                        else
                        {
                            MeanwellInverterConfiguration = iResponse.InverterConfiguration;
                        }
                        // Reached after a valid reply, or after a second reply without a
                        // configuration; startup is then completed with the configuration that is
                        // already stored.
                        oneTime = false;

                        StartupComplete = true;
                        break;
                    case 'C':
                        // A control command can change power and status, so a fresh status query
                        // follows each C reply.
                        Qquery();
                        break;
                    case 'W':
                        // Cleared first, so the reset flag drops even if the reply carries no
                        // configuration.
                        DeviceResetInProgress = false;
                        WResponse wResponse = (WResponse)meanwellCommand.Response;

                        if (wResponse.InverterConfiguration == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + ": wResponse.InverterConfiguration == null");
                        }
                        else
                        {
                            MeanwellInverterConfiguration = wResponse.InverterConfiguration;
                        }

                        // Clearing StartupComplete and rerunning StartupQuery reads status and
                        // configuration back after the write.
                        StartupComplete = false;
                        StartupQuery();
                        break;
                    default:
                        msg = ": Unknown command character: " + meanwellCommand.Command.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)AppLoggingCategories.Alarm, className + mn + msg);
                        break;
                }
            }
            catch (Exception ex)
            {
                msg = ": Exception caught - " + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)AppLoggingCategories.Error, className + mn + msg);
            }
        }

        /// <summary>
        /// Each timer tick queues one Q query through QueryStatus.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string mn;

            mn = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            QueryStatus();
        }

        /// <summary>
        /// Only traces; the base raises the message event.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string mn;

            mn = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            base.OnDeviceMessageReceived(message);
            return;
        }

        /// <summary>
        /// Only traces; the base handles the sent message.
        /// </summary>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string mn;

            mn = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            base.OnDeviceMessageSent(message);
            return;
        }

        /// <summary>
        /// No elements are handled at this level; every element goes to the base parser.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string mn = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            string valueStr = string.Empty;
            string element = reader.Name;

            switch (element)
            {
            }
            
            base.ParseXml(reader);
            return;
        }

        /// <summary>
        /// Adds no entries of its own; the hashtable holds only what the base writes.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string mn;

            mn = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            base.ToHashtable(hashtable);
            return;

        }

        /// <summary>
        /// No keys are handled at this level; every entry goes to the base.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string mn;
            
            mn = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)AppLoggingCategories.Development, className + mn);

            switch ((string)entry.Key)
            {
            }

            base.FromHashtable(entry);
        }
    }
}
