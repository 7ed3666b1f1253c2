/*
 * Sets up and polls a Moxa pan-tilt device across its control-device lifecycle. StartupQuery runs
 * the base startup, resets every cached value to a default, and then sends the reads for identity,
 * machine limits, offset angle and inverted status. QueryStatus picks its polling commands by
 * servo drive type. For Elmo drives it sends position/move, machine and drive-detail queries; for
 * other drives it sends GetStatus plus queued AMC current and health requests. OnDeviceMessageSent
 * watches outgoing reset and status commands and changes the status timer interval to the reset or
 * moving value, saving the previous interval in moxaStatusTimerInterval.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Serialization;

using Newtonsoft.Json;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using PanTiltLibrary.Protocol.Telvotec;


namespace PanTiltLibrary.Devices
{
    // We derive from the NetworkControlInterfaceDevice, because we need a program that supports both serial communications and TCP/IP (Ethernet) communications.
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
    {
        #region "Overridden Control Device C# Methods and Properties"
        /// <summary>
        /// The base startup runs first and the reads at the end run last, so all fields hold fresh
        /// defaults before the read requests go out.
        /// </summary>
        protected override void StartupQuery()
        {
            string methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.StartupQuery();			// Allow the parent device first perform it's start up query.

            // Clears the flag that OnDeviceMessageSent sets when it switches the timer to the
            // moving interval.
            waitForOneMoreGetPositionAndMoveStatusResponse = false;
            restoringDefaults = false;

            jog = new JogType();
            offsetCoordinates = new CoordinatesFloatType();
            offsetCoordinatesRaw = new CoordinatesRawType();
            absoluteCoordinates = new CoordinatesFloatType();
            // The list starts with a capacity of SETPOINT_COUNT but no entries; clearSetpoints is
            // applied to it straight away.
            setpoints = new List<CoordinatesFloatType>(SETPOINT_COUNT);
            clearSetpoints();

            // Create the CommonSoftLimit variables (for now).
            softLimits = CreateSoftLimits(0, 0, 0, 0);

            // The limit switches use the same factory as the soft limits, with every bound zero.
            limitSwitches = CreateSoftLimits(0, 0, 0, 0);

            // Raw offsets start at 0; pan is bounded to -10700..10700 and tilt to the default
            // machine tilt soft-limit range.
            offsetAngleRaw = new CoordinatesRawType(
                new ConstrainedIntegerType(0, -10700, 10700),
                new ConstrainedIntegerType(0, DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM, DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM));

            // Builds the float offset from the raw offset's value, minimum and maximum through
            // ConvertRawAngleToFloat, so the float ranges follow the raw ranges. This reads
            // OffsetAngleRaw, so it must stay after the raw offset is created.
            offsetAngle = new CoordinatesFloatType(
                new ConstrainedFloatType((float)MoxaResponse.ConvertRawAngleToFloat((int)OffsetAngleRaw.Pan), (float)MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Pan.Minimum), (float)MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Pan.Maximum)),
                new ConstrainedFloatType((float)MoxaResponse.ConvertRawAngleToFloat((int)OffsetAngleRaw.Tilt), (float)MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Tilt.Minimum), (float)MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Tilt.Maximum)));
                
            invertedStatus = false;
            moveStatus = false;

            machineStatus = new MachineStatusType();
            serialNumber = "UNKNOWN";
            firmwareRevision = "UNKNOWN";
            machineName = "UNKNOWN";
            panDriveDetailStatus = new DriveDetailStatusType();
            tiltDriveDetailStatus = new DriveDetailStatusType();
            speedLimits = new SpeedLimitsType();
            // Reads the SpeedLimits property, so it must follow the assignment of speedLimits
            // above.
            desiredSpeedLimits = SpeedLimits;
            accelerationLimits = new AccelerationLimitsType();
            decelerationLimits = new AccelerationLimitsType();

            MachineSpeedLimits = new PhysicsLimitType();
            MachineAccelerationLimits = new PhysicsLimitType();
            MachineDecelerationLimits = new PhysicsLimitType();

            internalIpPortPingResponseIsValid = false;

            errorStatus = PanTiltErrorStatusType.None;
            panTiltServoDrive = PanTiltServoDriveType.Unknown;

            tourIsRunning = false;

            firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;

            limitsTestStatus = MoxaDevice.LimitSwitchTestStatusType.Not_running;

            lastRawResponse = string.Empty;

            extendedVersionInformation = new ExtendedVersionInformation();

            lastPanAbsoluteValue = 0;
            lastTiltAbsoluteValue = 0;
            lastPanSpeedLimitsValue = 0;
            lastTiltSpeedLimitsValue = 0;
            panDriveCurrent = 0.0;
            tiltDriveCurrent = 0.0;
            panDriveHealth = 0.0;
            tiltDriveHealth = 0.0;

            // The device reads are sent only after all cached state has been reset.
            GetMachineSerialNumberAndFirmwareRevision();

            ReadMachineName();

            ReadMachineSpeedLimits();
            ReadMachineAccelerationLimits();
            ReadMachineDecelerationLimits();

            ReadOffsetAngle();

            ReadInvertedStatus();
        }

        // Performs the status querying every so often.
        protected void QueryStatus()
        {
            string methodName = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The Elmo devices support reading machine status and drive detail status.
            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                GetPositionAndMoveStatus();

                // Make sure the Moxa is not reseting or that we have an outstanding move.
                if (StatusTimerInterval != moxaStatusTimerIntervalWhileMoving && !DeviceResetInProgress)
                {
                    GetMachineStatus();
                    GetDriveDetailStatus();
                }

                if (MonitorPanDriveCurrent)
                {
                    // Sends the raw "IQ" string to the pan drive only when pan current monitoring
                    // is on; the tilt block below does the same for the tilt drive.
                    SendRawCommandString(PanTiltDriveNumberType.PanDrive, "IQ");
                }

                if (MonitorTiltDriveCurrent)
                {
                    SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "IQ");
                }
            }
            else
            {
                // For the other drives we do not ask for machine status or drive detail status.
                GetStatus();

                if (MonitorPanDriveCurrent)
                {
                    // Each AMC request is built for one drive and marked IsUserCommand = false, so
                    // it is queued as internal polling instead of a user command.
                    SendRawAmcStringCommand panDriveCurrentCommand = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_DRIVE_CURRENT);
                    panDriveCurrentCommand.IsUserCommand = false;
                    AddCommandToTransmitQueue(panDriveCurrentCommand);
                }

                if (MonitorTiltDriveCurrent)
                {
                    SendRawAmcStringCommand tiltDriveCurrentCommand = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_DRIVE_CURRENT);
                    tiltDriveCurrentCommand.IsUserCommand = false;
                    AddCommandToTransmitQueue(tiltDriveCurrentCommand);
                }

                // Health polling uses the AMC feedback hardware diagnostics string, sent
                // separately to each monitored drive.
                if (MonitorPanDriveHealth)
                {
                    SendRawAmcStringCommand panDriveHealthCommand = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_FEEDBACK_HARDWARE_DIAGNOSTICS);
                    panDriveHealthCommand.IsUserCommand = false;
                    AddCommandToTransmitQueue(panDriveHealthCommand);
                }

                if (MonitorTiltDriveHealth)
                {
                    SendRawAmcStringCommand tiltDriveHealthCommand = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_FEEDBACK_HARDWARE_DIAGNOSTICS);
                    tiltDriveHealthCommand.IsUserCommand = false;
                    AddCommandToTransmitQueue(tiltDriveHealthCommand);
                }
            }
        }

        protected void ReadAllSoftLimits()
        {
            string methodName = "::ReadAllSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                // Gets each AxisDirectionType name and parses it back to its value, so
                // ReadSoftLimit runs once for every member of the enum.
                string[] axisDirectionNames = Enum.GetNames(typeof(AxisDirectionType));

                for (int idx = 0; idx < axisDirectionNames.Length; ++idx)
                {
                    AxisDirectionType direction = (AxisDirectionType)Enum.Parse(typeof(AxisDirectionType), axisDirectionNames[idx]);
                    ReadSoftLimit(direction);
                }
            }
            else
            {
                // Non-Elmo drives fetch all soft limits with a single request.
                GetAllSoftLimits();
            }
        }

        /// <summary>
        /// Only traces, then passes the message to the base handler.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string methodName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string methodName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Sending a reset command marks the reset as in progress and restarts the status
            // timer, which QueryStatus and the branch below both check.
            if (message is PerformResetAndSelfTestCommand)
            {
                DeviceResetInProgress = true;
                StatusTimerReset();
            }
            else if ((message is GetPositionAndMoveStatusCommand) || ((message is GetStatusCommand)))
            {
                // Reset is checked before movement, so it wins when both apply. The current
                // interval is saved only when the timer is not already at the reset interval, so
                // the saved value is never overwritten by the reset interval itself.
                if ((StatusTimerInterval != moxaStatusTimerIntervalWhileReseting) && DeviceResetInProgress)
                {
                    moxaStatusTimerInterval = StatusTimerInterval;
                    StatusTimerInterval = moxaStatusTimerIntervalWhileReseting;
                }
                else if ((StatusTimerInterval != moxaStatusTimerIntervalWhileMoving) && StartupComplete && MoveStatus)
                {
                    moxaStatusTimerInterval = StatusTimerInterval;
                    StatusTimerInterval = moxaStatusTimerIntervalWhileMoving;

                    waitForOneMoreGetPositionAndMoveStatusResponse = true;
                }
            }

            // The base handler runs after the timer interval has been adjusted.
            base.OnDeviceMessageSent(message);
        }
        #endregion	// "Overridden Control Device C# Methods and Properties"
    }
}
