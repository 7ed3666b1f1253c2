using CommonLibrary;
using IoDeviceLibrary.Devices.Teensy.BoardComponents;
using static IoDeviceLibrary.Devices.Teensy.Mpb.Enums;
using IoDeviceLibrary.Devices.Teensy.Shared;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using static IoDeviceLibrary.Devices.Teensy.TeensyCommon.Enums;
using IoDeviceLibrary.Protocol.Teensy.Commands.mpb;
using IoDeviceLibrary.Protocol.Teensy.Commands.Mpb;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.Mpb;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;

namespace IoDeviceLibrary.Devices.Teensy.Mpb
{
    /// <summary>
    /// Device class for the power and microphone board; also exposes its built-in USB hub as a
    /// child board named "usbhub".
    /// </summary>
    [ComVisible(false)]
    public class MpbDevice : TeensyDevice, ITeensyUsbHub
    {
        const string className = "MpbDevice";
        public const string DEFAULT_DEVICE_NAME = "MPB";
        public const string DEFAULT_DEVICE_DESCRIPTION = "MPB Device";

        /// <summary>
        /// Default milliseconds the activity LED stays lit per blink, applied by
        /// LoadOptionSettings.
        /// </summary>
        const int DEFAULT_ACTIVITY_LED_BLINK_DURATION = 500;
        /// <summary>
        /// Default milliseconds between blinks; each tick also decides whether a status query is
        /// due.
        /// </summary>
        const int DEFAULT_ACTIVITY_LED_BLINK_INTERVAL = 5000;

        /// <summary>
        /// Inclusive gain bounds enforced by SetGain; a value of exactly 0.0 or 1.0 is accepted.
        /// </summary>
        public const double GAIN_VALUE_MINIMUM = 0.0;
        public const double GAIN_VALUE_MAXIMUM = 1.0;

        /// <summary>
        /// Null whenever blinking is stopped; stopBlinkingActivityLed disposes it and clears this
        /// field.
        /// </summary>
        Timer activityLedBlinkTimer = null;


        /// <summary>
        /// Gains relating to mics and inputs built into this MPB.
        /// </summary>
        public MixerChain Gains
        {
            get
            {
                return properties.GetValueOrDefault<MixerChain>(nameof(Gains));
            }
            private set
            {
                UpdatePropertyValue(nameof(Gains), value);
            }
        }

        /// <summary>
        /// The input mode of the  MPB, determines which mics and inputs are mixed together to produce an audio output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MpbInputModeType InputMode
        {
            get
            {
                return properties.GetValueOrDefault<MpbInputModeType>(nameof(InputMode));
            }
            private set
            {
                UpdatePropertyValue(nameof(InputMode), value);
            }
        }

        /// <summary>
        /// USB hub component of the MPB.
        /// </summary>
        public UsbHub UsbHub { get; private set; }

        /// <summary>
        /// Milliseconds of time for activity led to stay lit during blinking
        /// </summary>
        public int ActivityLedBlinkDuration
        {
            get
            {
                return properties.GetValueOrDefault<int>(nameof(ActivityLedBlinkDuration));
            }
            set
            {
                // The value is stored here before setActivityLedBlinkDuration runs, so its
                // changed-value check sees no difference and the blink timer is not restarted.
                UpdatePropertyValue(nameof(ActivityLedBlinkDuration), value);
                setActivityLedBlinkDuration(value);
            }
        }

        /// <summary>
        /// Interval between blinking the activity led
        /// </summary>
        public int ActivityLedBlinkInterval
        {
            get
            {
                return properties.GetValueOrDefault<int>(nameof(ActivityLedBlinkInterval));
            }
            set
            {
                // Unlike the duration setter, the value is stored only inside
                // setActivityLedBlinkInterval, which restarts a running blink timer when the value
                // differs.
                setActivityLedBlinkInterval(value);
            }
        }

        /// <summary>
        /// Set to true to make the activity led blink
        /// </summary>
        public bool ActivityLedBlinkEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(ActivityLedBlinkEnabled));
            }
            set
            {
                // Setting the same value again does nothing, so the timer is never started twice
                // by this setter.
                if (value != this.ActivityLedBlinkEnabled)
                {
                    if (value)
                    {
                        // The timer is started before the flag is stored, so
                        // startBlinkingActivityLed sees the flag as false and skips its own stop
                        // call.
                        startBlinkingActivityLed(ActivityLedBlinkInterval);
                    }
                    else
                    {
                        stopBlinkingActivityLed();
                    }
                    UpdatePropertyValue(nameof(ActivityLedBlinkEnabled), value);
                }
            }
        }

        /// <summary>
        /// A string corresponding to the device type of the Mpb.
        /// </summary>
        public override string DeviceType { get { return "mpb"; } }

        /// <summary>
        /// Indicates whether the MPB is enabled or not.
        /// </summary>
        public bool MpbEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(MpbEnabled));
            }
            private set
            {
                UpdatePropertyValue(nameof(MpbEnabled), value);
            }
        }

        /// <summary>
        /// Indicates whether the APB1 is enabled or not.
        /// </summary>
        public bool Apb1Enabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(Apb1Enabled));
            }
            private set
            {
                // Each peripheral setter also mirrors its value into powerStates, which
                // PowerCyclePeripheral reads to decide whether to power on first.
                powerStates[MpbPeripheralType.PERIPHERAL_APB1] = value;
                UpdatePropertyValue(nameof(Apb1Enabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed on the APB1 as measured by the MPB.
        /// </summary>
        public Voltage Apb1Voltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(Apb1Voltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(Apb1Voltage), value);
            }
        }

        /// <summary>
        /// Indicates whether the APB2 is enabled or not.
        /// </summary>
        public bool Apb2Enabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(Apb2Enabled));
            }
            private set
            {
                powerStates[MpbPeripheralType.PERIPHERAL_APB2] = value;
                UpdatePropertyValue(nameof(Apb2Enabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed on the APB2 as measured by the MPB.
        /// </summary>
        public Voltage Apb2Voltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(Apb2Voltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(Apb2Voltage), value);
            }
        }

        /// <summary>
        /// Indicates whether the MAXA Beam is enabled or not.
        /// </summary>
        public bool MaxaBeamEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(MaxaBeamEnabled));
            }
            private set
            {
                powerStates[MpbPeripheralType.PERIPHERAL_MAXA] = value;
                UpdatePropertyValue(nameof(MaxaBeamEnabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed to the MAXA beam as measured by the MPB.
        /// </summary>
        public Voltage MaxaBeamVoltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(MaxaBeamVoltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(MaxaBeamVoltage), value);
            }
        }

        /// <summary>
        /// Indicates whether the K300 is enabled or not.
        /// </summary>
        public bool K300Enabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(K300Enabled));
            }
            private set
            {
                powerStates[MpbPeripheralType.PERIPHERAL_K300] = value;
                UpdatePropertyValue(nameof(K300Enabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed to the K300 as measured by the MPB.
        /// </summary>
        public Voltage K300Voltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(K300Voltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(K300Voltage), value);
            }
        }

        /// <summary>
        /// Indicates whether the range finder is enabled or not.
        /// </summary>
        public bool RangeFinderEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(RangeFinderEnabled));
            }
            private set
            {
                powerStates[MpbPeripheralType.PERIPHERAL_FIND] = value;
                UpdatePropertyValue(nameof(RangeFinderEnabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed to the range finder as measured by the MPB.
        /// </summary>
        public Voltage RangeFinderVoltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(RangeFinderVoltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(RangeFinderVoltage), value);
            }
        }

        /// <summary>
        /// Indicates whether the Laser dazzler is enabled or not.
        /// </summary>
        public bool LaserDazzlerEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(LaserDazzlerEnabled));
            }
            private set
            {
                powerStates[MpbPeripheralType.PERIPHERAL_DAZZ] = value;
                UpdatePropertyValue(nameof(LaserDazzlerEnabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed to the laser dazzler as measured by the mpb.
        /// </summary>
        public Voltage LaserDazzlerVoltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(LaserDazzlerVoltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(LaserDazzlerVoltage), value);
            }
        }

        /// <summary>
        /// Indicates whether the camera is enabled or not.
        /// </summary>
        public bool CameraEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(CameraEnabled));
            }
            private set
            {
                powerStates[MpbPeripheralType.PERIPHERAL_CAM] = value;
                UpdatePropertyValue(nameof(CameraEnabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed to the camera as measured by the MPB.
        /// </summary>
        public Voltage CameraVoltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(CameraVoltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(CameraVoltage), value);
            }
        }

        /// <summary>
        /// The value of the internal temperature.
        /// </summary>
        public AnalogPropertyIntEquality Temp
        {
            get
            {
                return properties.GetValueOrDefault<AnalogPropertyIntEquality>(nameof(Temp));
            }
            set
            {
                UpdatePropertyValue(nameof(Temp), value);
            }
        }

        /// <summary>
        /// The value of the internal humidity.
        /// </summary>
        public AnalogPropertyIntEquality Humidity
        {
            get
            {
                return properties.GetValueOrDefault<AnalogPropertyIntEquality>(nameof(Humidity));
            }
            set
            {
                UpdatePropertyValue(nameof(Humidity), value);
            }
        }

        /// <summary>
        /// Indicates whether the external power port is enabled or not.
        /// </summary>
        public bool ExtPowerEnabled
        {
            get
            {
                return properties.GetValueOrDefault<bool>(nameof(ExtPowerEnabled));
            }
            private set
            {
                UpdatePropertyValue(nameof(ExtPowerEnabled), value);
            }
        }

        /// <summary>
        /// Raw voltage feed to the external power port as measured by the MPB.
        /// </summary>
        public Voltage ExtPowerVoltage
        {
            get
            {
                return properties.GetValueOrDefault<Voltage>(nameof(ExtPowerVoltage));
            }
            private set
            {
                UpdatePropertyValue(nameof(ExtPowerVoltage), value);
            }
        }


        /// <summary>
        /// State of fan.
        /// </summary>
        public bool FanEnabled
        {
            get { return this.properties.GetValueOrDefault<bool>(nameof(FanEnabled)); }
            private set { this.UpdatePropertyValue(nameof(FanEnabled), value); }
        }

        /// <summary>
        /// State of heater.
        /// </summary>
        public bool HeaterEnabled
        {
            get { return this.properties.GetValueOrDefault<bool>(nameof(HeaterEnabled)); }
            private set { this.UpdatePropertyValue(nameof(HeaterEnabled), value); }
        }

        /// <summary>
        /// Tracks the power states of the peripherals.
        /// </summary>
        Dictionary<MpbPeripheralType, bool> powerStates = new Dictionary<MpbPeripheralType, bool>()
        {
            {MpbPeripheralType.PERIPHERAL_APB1,     false },
            {MpbPeripheralType.PERIPHERAL_APB2,     false },
            {MpbPeripheralType.PERIPHERAL_CAM,      false },
            {MpbPeripheralType.PERIPHERAL_DAZZ,     false },
            {MpbPeripheralType.PERIPHERAL_EXTPWER,  false },
            {MpbPeripheralType.PERIPHERAL_FAN,      false },
            {MpbPeripheralType.PERIPHERAL_FIND,     false },
            {MpbPeripheralType.PERIPHERAL_HEAT,     false },
            {MpbPeripheralType.PERIPHERAL_K300,     false },
            {MpbPeripheralType.PERIPHERAL_MAXA,     false },
        };

        /// <summary>
        /// Registers the USB hub under the key "usbhub" so the base device can route to it as a
        /// child board.
        /// </summary>
        public MpbDevice()
        {
            this.UsbHub = new UsbHub(this);
            this.ChildBoards.Add("usbhub", this.UsbHub);
        }

        /// <summary>
        /// Sends a command to the MPB requesting a change in its input mode. Fails if the device hasn't been connected yet.
        /// </summary>
        /// <param name="value"> The requested input mode.</param>
        public void SetInputMode(MpbInputModeType value)
        {
            string methodName = "::setInputMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);

            // Logged at Warning level, so the change shows up in the device event log even when
            // verbose tracing is off.
            logTeensyEvent("Setting input mode to " + value.ToString(), TraceEventType.Warning);

            // Only queues the command; InputMode changes only when a later status response reports
            // it on MPB_2 or MPB_3 hardware.
            this.AddCommandToTransmitQueue(new InputModeCommand(value.ToCommandParameter()));
        }

        /// <summary>
        /// Sets the master gain for the current MPB.
        /// </summary>
        /// <param name="value">A double value in the  [0.0, 1.0] range. Both min and max are inclusive.</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void SetMasterGain(double value)
        {
            string methodName = $"::{nameof(SetMasterGain)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);

            SetGain(MpbInputGainMixerType.GAIN_MASTER, value);
        }

        /// <summary>
        /// Sets the gain for an individual channel on an MPB.
        /// </summary>
        /// <param name="channel"> The channel to set the gain for. </param>
        /// <param name="value">The new gain value in the [0.0, 1.0] range. Both min and max are inclusive.</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void SetGain(MpbInputGainMixerType channel, double value)
        {
            string methodName = "::SetGain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            
            // NaN fails both comparisons, so it passes this check.
            if ((value < GAIN_VALUE_MINIMUM) || (value > GAIN_VALUE_MAXIMUM))
            {
                throw new ArgumentOutOfRangeException($"{className}{methodName}: Gain out of range: {value}, min: {GAIN_VALUE_MINIMUM}, max: {GAIN_VALUE_MAXIMUM}");
            }
            logTeensyEvent($"Setting gain to {value} for channel {channel.ToString()}", TraceEventType.Warning);
            this.AddCommandToTransmitQueue(new MpbGainSetCommand(channel.ToCommandParameter(), value));
        }

        /// <summary>
        /// Loads all saved and hard coded values for option settings common to all MPB devices.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_EVENT_ID_INFORMATION, className + methodName);

            try
            {
                base.LoadOptionSettings();

                // A name that is empty or still the built-in default is replaced by the configured
                // default; any other saved name is kept.
                if (string.IsNullOrEmpty(DeviceName) || DeviceName == DEFAULT_DEVICE_NAME)
                {
                    DeviceName = DataManager.Instance.SettingDefaultMpbDeviceName;
                }

                if (string.IsNullOrEmpty(DeviceDescription) || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultMpbDeviceDescription;
                }

                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultMpbResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultMpbRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultMpbStatusTimerInterval;

                // Assigned on every load, so saved blink timings are reset to the defaults here.
                ActivityLedBlinkDuration = DEFAULT_ACTIVITY_LED_BLINK_DURATION;
                ActivityLedBlinkInterval = DEFAULT_ACTIVITY_LED_BLINK_INTERVAL;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG_EVENT_ID_ERROR, $"{className}{methodName}: Error loading option settings: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Queries the MPB for its status.
        /// </summary>
        public override void QueryStatus()
        {
            string methodName = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            this.AddCommandToTransmitQueue(new MpbStatusCommand());
        }

        /// <summary>
        /// Sends a command to the MPB requesting power of a specific peripheral be turned on or off
        /// </summary>
        /// <param name="peripheralType">Peripheral that power status should be changed for</param>
        /// <param name="powerEnabled">True to turn power on, false to turn power off</param>
        public void PowerPeripheral(MpbPeripheralType peripheralType, bool powerEnabled)
        {
            string methodName = "::PowerPeripheral";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            this.AddCommandToTransmitQueue(new MpbPowerPeripheralCommand(peripheralType.ToCommandParameter(), powerEnabled));
        }

        /// <summary>
        /// Sends commands to the MPB to turn an enabled peripheral off and back on for a specified duration. Enables the peripheral afterward.
        /// </summary>
        /// <param name="peripheralType">Peripheral that will be cycled</param>
        /// <param name="waitMilliseconds">Milliseconds to wait before turning power back on</param>
        public void PowerCyclePeripheral(MpbPeripheralType peripheralType, int waitMilliseconds)
        {
            string methodName = "::PowerCyclePeripheral";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);

            // Runs on a worker thread so the sleeps do not block the caller; the method returns
            // before any command is sent.
            Task.Run(() =>
            {
                // A peripheral recorded as off is first switched on and given one wait period, so
                // the cycle always runs off then on. For example, 2000 ms on an off peripheral
                // takes about 4000 ms in total.
                if (!powerStates[peripheralType])
                {
                    this.AddCommandToTransmitQueue(new MpbPowerPeripheralCommand(peripheralType.ToCommandParameter(), true));
                    System.Threading.Thread.Sleep(waitMilliseconds);
                }

                this.AddCommandToTransmitQueue(new MpbPowerPeripheralCommand(peripheralType.ToCommandParameter(), false));
                System.Threading.Thread.Sleep(waitMilliseconds);
                this.AddCommandToTransmitQueue(new MpbPowerPeripheralCommand(peripheralType.ToCommandParameter(), true));
            });
        }

        /// <summary>
        /// Voltages start at zero so they have a value before the first status response arrives.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            base.InitializeProperties();

            this.Apb1Voltage = 0.0;
            this.Apb2Voltage = 0.0;
            this.CameraVoltage = 0.0;
            this.K300Voltage = 0.0;
            this.LaserDazzlerVoltage = 0.0;
            this.MaxaBeamVoltage = 0.0;
            this.RangeFinderVoltage = 0.0;
        }

        protected override void ProcessCalculatedProperties(string propKey)
        {
            string methodName = "::ProcessCalculatedProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            base.ProcessCalculatedProperties(propKey);
        }

        /// <summary>
        /// On input voltage loss every peripheral is marked off, its voltage zeroed and the gains
        /// reset, so stale readings are not reported.
        /// </summary>
        protected override void handleValidVinLost()
        {
            base.handleValidVinLost();
            this.Apb1Enabled = false;
            this.Apb1Voltage = 0.0;

            this.Apb2Enabled = false;
            this.Apb2Voltage = 0.0;

            this.MaxaBeamEnabled = false;
            this.MaxaBeamVoltage = 0.0;

            this.RangeFinderEnabled = false;
            this.RangeFinderVoltage = 0.0;

            this.K300Enabled = false;
            this.K300Voltage = 0.0;

            this.CameraEnabled = false;
            this.CameraVoltage = 0.0;

            this.LaserDazzlerEnabled = false;
            this.LaserDazzlerVoltage = 0.0;

            this.FanEnabled = false;
            this.HeaterEnabled = false;
            this.MpbEnabled = false;
            this.Gains = new MixerChain();
        }

        /// <summary>
        /// Unlike the voltage-loss handler, this leaves FanEnabled and HeaterEnabled unchanged.
        /// </summary>
        protected override void handleBoardDisconnected()
        {
            base.handleBoardDisconnected();
            this.Apb1Enabled = false;
            this.Apb1Voltage = 0.0;

            this.Apb2Enabled = false;
            this.Apb2Voltage = 0.0;

            this.MaxaBeamEnabled = false;
            this.MaxaBeamVoltage = 0.0;

            this.RangeFinderEnabled = false;
            this.RangeFinderVoltage = 0.0;

            this.K300Enabled = false;
            this.K300Voltage = 0.0;

            this.CameraEnabled = false;
            this.CameraVoltage = 0.0;

            this.LaserDazzlerEnabled = false;
            this.LaserDazzlerVoltage = 0.0;

            this.MpbEnabled = false;
            this.Gains = new MixerChain();
        }

        protected override void runBoardSpecificDiagnostics(bool isOnConnectAutoRun)
        {
            string methodName = "::runBoardSpecificDiagnostics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
        }

        protected override void ProcessCommandResponse(TeensyCommand command)
        {
            string methodName = "::ProcessCommandResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);

            try
            {
                if (command.Response is MpbStatusResponse)
                {
                    var mpbStatusResponse = (MpbStatusResponse)command.Response;
                    MpbEnabled = mpbStatusResponse.MpbEnabled;
                    Apb1Enabled = mpbStatusResponse.Apb1Enabled;
                    Apb2Enabled = mpbStatusResponse.Apb2Enabled;
                    MaxaBeamEnabled = mpbStatusResponse.MaxabeamEnabled;
                    K300Enabled = mpbStatusResponse.K300Enabled;
                    RangeFinderEnabled = mpbStatusResponse.RangeFinderEnabled;
                    LaserDazzlerEnabled = mpbStatusResponse.LaserDazzlerEnabled;
                    CameraEnabled = mpbStatusResponse.CameraEnabled;
                    FanEnabled = mpbStatusResponse.FanEnabled;
                    HeaterEnabled = mpbStatusResponse.HeaterEnabled;
                    SdCardPresent = mpbStatusResponse.SdCardStatus;
                    VdcIn = mpbStatusResponse.MpbVoltage;
                    Apb1Voltage = mpbStatusResponse.Apb1Voltage;
                    Apb2Voltage = mpbStatusResponse.Apb2Voltage;
                    MaxaBeamVoltage = mpbStatusResponse.MaxabeamVoltage;
                    K300Voltage = mpbStatusResponse.K300Voltage;
                    CameraVoltage = mpbStatusResponse.CameraVoltage;
                    
                    
                    // Range finder and laser dazzler voltages are read only from MPB_1 status; on
                    // other hardware they keep their last values.
                    if(HardwareVersion == HardwareVersionType.MPB_1)
                    {
                        RangeFinderVoltage = mpbStatusResponse.RangeFinderVoltage;
                        LaserDazzlerVoltage = mpbStatusResponse.LaserDazzlerVoltage;
                    }

                    // Input mode and gains are read only from MPB_2 and MPB_3 status.
                    if(HardwareVersion == HardwareVersionType.MPB_2 || HardwareVersion == HardwareVersionType.MPB_3)
                    {
                        InputMode = mpbStatusResponse.InputMode.FromResponse();
                        Gains = mpbStatusResponse.FromResponse();
                    }

                    Humidity = mpbStatusResponse.Humidity;
                    Temp = mpbStatusResponse.Temp;
                }
                // After any power command a status query is queued, so the per-peripheral flags
                // are refreshed from the board rather than taken from the command.
                if(command is MpbPowerPeripheralCommand)
                {
                    this.QueryStatus();
                    // External power is not in the status response, so its flag is taken from the
                    // command that was sent.
                    if(((MpbPowerPeripheralCommand)command).Peripheral == IoDeviceLibrary.Protocol.Teensy.Commands.Mpb.PeripheralParameterType.POWER_EXTPWER)
                    {
                        this.ExtPowerEnabled = ((MpbPowerPeripheralCommand)command).Enable;
                    }
                }
            }
            catch (Exception ex)
            {
                string error = $": Exception caught - {ex.ToString()}";
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG_EVENT_ID_ERROR, className + methodName + error);
            }
        }

        protected override void StartupQuery()
        {
            string methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            base.StartupQuery();
        }

        /// <summary>
        /// Starts blinking the activity led once a valid input voltage is detected.
        /// </summary>
        protected override void handleValidVinDetected()
        {
            string methodName = "::HandleValidVinDetected";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            base.handleValidVinDetected();

            logTeensyEvent("Starting activity led blinking task", TraceEventType.Warning);
            // Goes through the property setter, so a repeated detection does not start a second
            // timer.
            this.ActivityLedBlinkEnabled = true;
        }

        /// <summary>
        /// Sets the activity led blinking duration time in milliseconds
        /// </summary>
        /// <param name="durationMilliseconds"></param>
        private void setActivityLedBlinkDuration(int durationMilliseconds)
        {
            string methodName = "::setActivityLedBlinkDuration";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_EVENT_ID_INFORMATION, className + methodName);

            // Compares against the stored value; when called from the ActivityLedBlinkDuration
            // setter the value is already stored, so this is false.
            bool valueChanged = durationMilliseconds != ActivityLedBlinkDuration;

            if (valueChanged)
            {
                UpdatePropertyValue(nameof(ActivityLedBlinkDuration), durationMilliseconds);

                if (ActivityLedBlinkEnabled)
                {
                    logTeensyEvent("Blink duration changed, restarting blink task.", TraceEventType.Warning);
                    // Restarts with the current interval so the new duration takes effect from the
                    // next tick.
                    startBlinkingActivityLed(ActivityLedBlinkInterval);
                }
            }
        }

        /// <summary>
        /// Sets the activity led blinking interval in millisecond
        /// </summary>
        /// <param name="intervalMilliseconds"></param>
        private void setActivityLedBlinkInterval(int intervalMilliseconds)
        {
            string methodName = "::setActivityLedBlinkInterval";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_EVENT_ID_INFORMATION, className + methodName);

            if (intervalMilliseconds != ActivityLedBlinkInterval)
            {
                UpdatePropertyValue(nameof(ActivityLedBlinkInterval), intervalMilliseconds);

                if (ActivityLedBlinkEnabled)
                {
                    logTeensyEvent("Blinking interval changed, restarting blink task.", TraceEventType.Warning);
                    startBlinkingActivityLed(intervalMilliseconds);
                }
            }
        }

        /// <summary>
        /// Starts the activity LED blinking timer
        /// </summary>
        private void startBlinkingActivityLed(int intervalMilliseconds)
        {
            string methodName = "::startBlinkingActivityLed";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_EVENT_ID_INFORMATION, className + methodName);

            // Only disposes the old timer when the flag is already true; when the flag is false
            // any existing timer is replaced without being stopped.
            if (ActivityLedBlinkEnabled)
                stopBlinkingActivityLed();

            // Each tick sends one blink command, so the interval sets how often the LED flashes.
            activityLedBlinkTimer = new Timer(intervalMilliseconds);
            activityLedBlinkTimer.Elapsed += new ElapsedEventHandler(ActivityLedBlinkTimer_Elapsed);
            activityLedBlinkTimer.Start();
        }

        /// <summary>
        /// Triggered by activity LED blinking timer 
        /// </summary>
        private void ActivityLedBlinkTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.AddCommandToTransmitQueue(new MpbLedBlinkCommand(MpbLedBlinkCommand.LedType.LedTypeActivity, ActivityLedBlinkDuration));

            // Status polling piggybacks on the blink timer, so it runs no more often than the
            // blink interval. For example, with a 5000 ms interval and StatusTimerInterval 12000
            // ms, a query goes out about every 15000 ms.
            if (!LastStatusCheck.HasValue ||
                DateTime.Now.Subtract(LastStatusCheck.Value).TotalMilliseconds > StatusTimerInterval)
            {
                this.QueryStatus();
                LastStatusCheck = DateTime.Now;
            }
        }

        /// <summary>
        /// Stops the activity LED blinking timer
        /// </summary>
        private void stopBlinkingActivityLed()
        {
            string methodName = "::stopBlinkingActivityLed";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_EVENT_ID_INFORMATION, className + methodName);

            if (activityLedBlinkTimer != null)
            {
                activityLedBlinkTimer.Stop();
                activityLedBlinkTimer.Dispose();
                activityLedBlinkTimer = null;
            }
        }
    }
}
