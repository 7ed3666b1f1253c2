using System;
using CommonLibrary;
using CommonLibrary.Devices;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using IoDeviceLibrary.Devices.Teensy.Apb;
using IoDeviceLibrary.Devices.Teensy.BoardComponents;
using IoDeviceLibrary.Devices.Teensy.Shared;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using static IoDeviceLibrary.Devices.Teensy.TeensyCommon.Enums;
using IoDeviceLibrary.Protocol.Teensy.Commands.Pmb;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.Pmb;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

namespace IoDeviceLibrary.Devices.Teensy.Pmb
{
    /// <summary>
    ///     This class serves as the base type for all PMB device interfaces (both previous versions and current).
    /// </summary>
    [ComVisible(false)]
    public class PmbDevice : TeensyDevice, ITeensyUsbHub
    {
        #region FIELDS

        /// <summary>
        ///     Class name constant.
        /// </summary>
        private new const string className = "PmbDevice";

        /// <summary>
        ///     Constant. Name associated with "default" device settings.
        /// </summary>
        /// <remarks>Default device name.</remarks>
        public const string DEFAULT_DEVICE_NAME = "PMB";

        /// <summary>
        ///     Constant. Device description.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "PMB Device";

        #endregion FIELDS


        //
        // CLASS PROPERTIES
        //

        #region PROPERTIES

        /// <summary>
        ///     Gets the underlying PMB USB hub.
        /// </summary>
        public UsbHub UsbHub { get; private set; }

        /// <summary>
        ///     Gets the PMB device type identifier value.
        /// </summary>
        /// <remarks>Device Type 'PMB'.</remarks>
        public override string DeviceType => "pmb";

        /// <summary>
        ///     Boolean indicative of the enabled/powered status of the PMB-motor peripheral device.
        /// </summary>
        public bool MotorEnabled => properties.GetValueOrDefault<bool>("MotorEnabled");

        /// <summary>
        ///     Boolean indicative of the enabled/powered status of the PMB-SC Hub peripheral device.
        /// </summary>
        public bool ScHubEnabled => properties.GetValueOrDefault<bool>("ScHubEnabled");

        /// <summary>
        ///     Boolean indicative of the enabled/powered status of the PMB-external power transfer peripheral device (also
        ///     sometimes called ExtPower).
        /// </summary>
        public bool ExtPowerEnabled => properties.GetValueOrDefault<bool>("ExtPowerEnabled");

        /// <summary>
        ///     Gets the PMB temperature reading.
        /// </summary>
        public AnalogPropertyIntEquality Temp => properties.GetValueOrDefault<AnalogPropertyIntEquality>("Temp");

        /// <summary>
        ///     Gets the PMB humidity reading.
        /// </summary>
        public AnalogPropertyIntEquality Humidity => properties.GetValueOrDefault<AnalogPropertyIntEquality>("Humidity");

        /// <summary>
        ///     Boolean value set when the 10V Vin input fault alarm triggers.
        /// </summary>
        public bool VdcIn10Alert => properties.GetValueOrDefault<bool>("VdcIn10Alert");

        /// <summary>
        ///     Boolean value set when the 20V Vin input fault alarm triggers.
        /// </summary>
        public bool VdcIn20Alert => properties.GetValueOrDefault<bool>("VdcIn20Alert");

        /// <summary>
        ///     Boolean value set when the 60V Vin input fault alarm triggers.
        /// </summary>
        public bool VdcIn60Alert => properties.GetValueOrDefault<bool>("VdcIn60Alert");

        /// <summary>
        ///     Boolean value set when the temperature warning alarm triggers.
        /// </summary>
        public bool TempWarning => properties.GetValueOrDefault<bool>("TempWarning");

        /// <summary>
        ///     Boolean value set when the temperature critical (overheat) alarm triggers.
        /// </summary>
        public bool TempAlarm => properties.GetValueOrDefault<bool>("TempAlarm");

        /// <summary>
        ///     Gets the PMB's main fan status. This field is only relevant for PMBs of version 4 or greater.
        /// </summary>
        public bool Fan1 => properties.GetValueOrDefault<bool>("Fan1");

        /// <summary>
        ///     Gets the PMB's secondary fan status. This field is only relevant for PMBs of version 4 or greater.
        /// </summary>
        public bool Fan2 => properties.GetValueOrDefault<bool>("Fan2");

        /// <summary>
        ///     Gets the PMB's main fan status. This field is only relevant for PMBs of version 4 or greater.
        /// </summary>
        public bool Fan1RotorLock => properties.GetValueOrDefault<bool>("Fan1RotorLock");

        /// <summary>
        ///     Gets the PMB's secondary fan status. This field is only relevant for PMBs of version 4 or greater.
        /// </summary>
        public bool Fan2RotorLock => properties.GetValueOrDefault<bool>("Fan2RotorLock");

        #endregion PROPERTIES


        //
        // CONSTRUCTION
        //

        #region CONSTRUCTION

        /// <summary>
        ///     Constructor.
        /// </summary>
        public PmbDevice()
        {
            // Initialize the board components.
            UsbHub = new UsbHub(this);
            // The hub is registered under the key "usbhub" at construction, so it exists in
            // ChildBoards before any initialisation or connection takes place.
            ChildBoards.Add("usbhub", UsbHub);
        }

        /// <summary>
        ///     Loads any C#fx settings from the application settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            var MethodBase = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + MethodBase);

            //
            // Load the value. if an exception occurs, log it.
            //
            try
            {
                base.LoadOptionSettings();

                // Load the user's application settings.
                // In addition to this, any interface-specific settings would also be loaded here.
                if (string.IsNullOrEmpty(DeviceName) || DeviceName == DEFAULT_DEVICE_NAME)
                    DeviceName = DataManager.Instance.SettingDefaultPmbDeviceName;
                if (string.IsNullOrEmpty(DeviceDescription) || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                    DeviceDescription = DataManager.Instance.SettingDefaultPmbDeviceDescription;

                // The timeout, retry count and status poll interval are always taken from the
                // settings, with no check against existing values. Later code that sets these
                // values is overwritten on the next settings load.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultPmbResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultPmbRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultPmbStatusTimerInterval;
            }
            catch (Exception ex)
            {
                // A failure part-way through leaves whatever was assigned before the exception in
                // place, and the error is only logged.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + MethodBase + ": Error loading option settings: " + ex);
            }
        }

        /// <summary>
        ///     Performs a PMB device-specific USB port(s) check/update procedure.
        /// </summary>
        public void UsbCheck()
        {
            var MethodBase = "::UsbCheck";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
        }

        /// <summary>
        ///     Sends the device-specific status command to the underlying device/board.
        /// </summary>
        public override void QueryStatus()
        {
            var MethodBase = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
            // The status request is queued rather than sent directly. It goes out in queue order
            // after any commands already waiting.
            AddCommandToTransmitQueue(new PmbStatusCommand());
        }

        /// <summary>
        ///     Sets the PMB motor's enabled/disabled status.
        /// </summary>
        /// <param name="enabled">
        ///     Boolean value indicating whether to enable (TRUE) or disable (FALSE) power to the peripheral
        ///     device.
        /// </param>
        public void SetMotorEnabled(bool enabled)
        {
            var MethodBase = "::SetMotorEnabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            var onOff = enabled ? "ON" : "OFF";
            logTeensyEvent("Sending motor POWER-" + onOff + " command.", TraceEventType.Verbose);

            // A status query is queued right after the power command so the reported state is
            // refreshed from the board. Between the two responses, MotorEnabled is updated from
            // the command itself in ProcessCommandResponse.
            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_MOTOR,
                enabled ? PowerManagementCommandType.COMMANDTYPE_TURNON : PowerManagementCommandType.COMMANDTYPE_TURNOFF));
            QueryStatus();
        }

        /// <summary>
        ///     Sets the PMB SC Hub power's enabled/disabled status.
        /// </summary>
        /// <param name="enabled">
        ///     Boolean value indicating whether to enable (TRUE) or disable (FALSE) power to the peripheral
        ///     device.
        /// </param>
        public void SetScHubEnabled(bool enabled)
        {
            var MethodBase = "::SetScHubEnabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // This log message says "Enabling" even when enabled is false.
            logTeensyEvent("Enabling SC Hub power output.", TraceEventType.Warning);

            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_SCHUB,
                enabled ? PowerManagementCommandType.COMMANDTYPE_TURNON : PowerManagementCommandType.COMMANDTYPE_TURNOFF));
            QueryStatus();
        }

        /// <summary>
        ///     Sets the PMB main 5V power's enabled/disabled status.
        /// </summary>
        /// <param name="enabled">
        ///     Boolean value indicating whether to enable (TRUE) or disable (FALSE) power to the peripheral
        ///     device.
        /// </param>
        public void SetExtPowerEnabled(bool enabled)
        {
            var MethodBase = "::SetExtPowerEnabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // Unlike the motor and SC Hub setters, no status query follows this command. The
            // property is updated only when the command's response is processed. The fan setters
            // below behave the same way.
            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_EXTPOWER,
                enabled ? PowerManagementCommandType.COMMANDTYPE_TURNON : PowerManagementCommandType.COMMANDTYPE_TURNOFF));
        }

        /// <summary>
        ///     Sets the PMBv4 main fan power's enabled/disabled status.
        /// </summary>
        /// <param name="enabled">
        ///     Boolean value indicating whether to enable (TRUE) or disable (FALSE) power to the peripheral
        ///     device.
        /// </param>
        public void SetFan1Enabled(bool enabled)
        {
            var MethodBase = "::SetFan1Enabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_FAN1,
                enabled ? PowerManagementCommandType.COMMANDTYPE_TURNON : PowerManagementCommandType.COMMANDTYPE_TURNOFF));
        }

        /// <summary>
        ///     Sets the PMBv4 auxiliary fan power's enabled/disabled status.
        /// </summary>
        /// <param name="enabled">
        ///     Boolean value indicating whether to enable (TRUE) or disable (FALSE) power to the peripheral
        ///     device.
        /// </param>
        public void SetFan2Enabled(bool enabled)
        {
            var MethodBase = "::SetFan2Enabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_FAN2,
                enabled ? PowerManagementCommandType.COMMANDTYPE_TURNON : PowerManagementCommandType.COMMANDTYPE_TURNOFF));
        }

        /// <summary>
        ///     Sends a command to the PMB motor peripheral device that will cause its
        ///     50us reset line to get pulled low.
        /// </summary>
        public void ResetMotor()
        {
            var MethodBase = "::ResetMotor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // A reset command does not change any enabled property. ProcessCommandResponse sets
            // MotorEnabled to false when a RESET command succeeds, because the command is compared
            // only against TURNON.
            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_MOTOR,
                PowerManagementCommandType.COMMANDTYPE_RESET));
        }

        /// <summary>
        ///     Sends a command to the PMB SC Hub peripheral device that will cause its
        ///     50us reset line to get pulled low.
        /// </summary>
        public void ResetScHub()
        {
            var MethodBase = "::ResetScHub";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_SCHUB,
                PowerManagementCommandType.COMMANDTYPE_RESET));
        }

        /// <summary>
        ///     Sends a command to the PMB main 5V power peripheral device that will cause its
        ///     50us reset line to get pulled low.
        /// </summary>
        public void ResetExtPower()
        {
            var MethodBase = "::ResetExtPower";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            AddCommandToTransmitQueue(new PmbPeripheralCommand(PowerManagementPeripheralType.PMPT_EXTPOWER,
                PowerManagementCommandType.COMMANDTYPE_RESET));
        }

        /// <summary>
        ///     Method override.
        /// </summary>
        /// <param name="isOnConnectAutoRun"></param>
        protected override void runBoardSpecificDiagnostics(bool isOnConnectAutoRun)
        {
            var MethodBase = "::runBoardSpecificDiagnostics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
        }

        #endregion CONSTRUCTION


        /// <summary>
        /// The base handling runs first, then the motor and SC Hub are powered on. Each setter also
        /// queues a status query, so this adds four commands to the queue in total.
        /// </summary>
        protected override void handleValidVinDetected()
        {
            var MethodBase = "::HandleValidVinDetected";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
            base.handleValidVinDetected();

            // Turn on power FETs.
            logTeensyEvent("Valid 48v Vin detected.", TraceEventType.Warning);
            SetMotorEnabled(true);
            SetScHubEnabled(true);
        }

        protected override void StartupQuery()
        {
            var MethodBase = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
            base.StartupQuery();
        }

        protected override void ProcessCommandResponse(TeensyCommand command)
        {
            var MethodBase = "::ProcessCommandResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            try
            {
                //================================================================
                // STATUS
                //================================================================
                if (command.Response is PmbStatusResponse)
                {
                    var r = (PmbStatusResponse) command.Response;
                    // Every field of the status response overwrites the cached properties, whether
                    // the board reports the same value or a different one.
                    UpdatePropertyValue("VdcIn", (Voltage) r.VdcIn);
                    UpdatePropertyValue("MotorEnabled", r.MotorStatus);
                    UpdatePropertyValue("ScHubEnabled", r.SchubStatus);
                    UpdatePropertyValue("ExtPowerEnabled", r.ExtPowerStatus);

                    UpdatePropertyValue("Temp", (AnalogPropertyIntEquality) r.Temperature);
                    UpdatePropertyValue("Humidity", (AnalogPropertyIntEquality) r.Humidity);

                    UpdatePropertyValue("VdcIn10Alert", r.Alarm.Vin10);
                    UpdatePropertyValue("VdcIn20Alert", r.Alarm.Vin20);
                    UpdatePropertyValue("VdcIn60Alert", r.Alarm.Vin60);
                    UpdatePropertyValue("TempWarning", r.Alarm.TemperatureWarning);
                    UpdatePropertyValue("TempAlarm", r.Alarm.TemperatureAlarm);
                    UpdatePropertyValue("SdCardPresent", r.SdCardStatus);

                    // The fan and rotor-lock fields are stored only for PMB_4 hardware. On other
                    // versions these properties keep their defaults, so they read false.
                    if (HardwareVersion == HardwareVersionType.PMB_4)
                    {
                        UpdatePropertyValue("Fan1", r.Fan1);
                        UpdatePropertyValue("Fan2", r.Fan2);
                        UpdatePropertyValue("Fan1RotorLock", r.Fan1RotorLock);
                        UpdatePropertyValue("Fan2RotorLock", r.Fan2RotorLock);
                    }
                }

                //================================================================
                // PMB-SPECIFIC COMMANDS
                //================================================================
                if (command is PmbPeripheralCommand)
                    if (!(command.Response is ErrorResponse))
                        // Handle results accordingly.
                        switch (((PmbPeripheralCommand) command).Peripheral)
                        {
                            // The flag becomes true only for TURNON. Both TURNOFF and RESET set it
                            // to false.
                            case PowerManagementPeripheralType.PMPT_EXTPOWER:
                                UpdatePropertyValue("ExtPowerEnabled",
                                    ((PmbPeripheralCommand) command).Command ==
                                    PowerManagementCommandType.COMMANDTYPE_TURNON);
                                break;

                            case PowerManagementPeripheralType.PMPT_FAN1:
                                UpdatePropertyValue("Fan1",
                                    ((PmbPeripheralCommand) command).Command ==
                                    PowerManagementCommandType.COMMANDTYPE_TURNON);
                                break;

                            case PowerManagementPeripheralType.PMPT_FAN2:
                                UpdatePropertyValue("Fan2",
                                    ((PmbPeripheralCommand) command).Command ==
                                    PowerManagementCommandType.COMMANDTYPE_TURNON);
                                break;

                            case PowerManagementPeripheralType.PMPT_MOTOR:
                                UpdatePropertyValue("MotorEnabled",
                                    ((PmbPeripheralCommand) command).Command ==
                                    PowerManagementCommandType.COMMANDTYPE_TURNON);
                                break;

                            case PowerManagementPeripheralType.PMPT_SCHUB:
                                UpdatePropertyValue("ScHubEnabled",
                                    ((PmbPeripheralCommand) command).Command ==
                                    PowerManagementCommandType.COMMANDTYPE_TURNON);
                                break;
                        }
            }
            catch (Exception ex)
            {
                // Exceptions during response processing are only traced, so one malformed response
                // does not stop later responses from being processed. Updates applied before the
                // failure are kept.
                var msg = ": Exception caught - " + ex;
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + MethodBase + msg);
            }
        }
    }
}
