/*
 * Handles the pan-tilt device's status polling, response and communication timeouts,
 * device-specific settings persistence, and the derivation of error, coordinate, speed-limit and
 * move status from device responses, plus a version-string scan of a firmware file. Settings
 * travel through ParseXml and FromHashtable into properties and fields, and ToHashtable writes
 * them back out. The update methods share device state such as ErrorStatus, MachineStatus,
 * softLimits, SpeedLimits and the status timer intervals. updateSpeedLimits calls
 * updateErrorStatus, so zero-speed faults follow every new speed limit. updateMoveStatus switches
 * the status timer between its normal and moving intervals, which changes how often
 * HandleStatusTimerElapsed fires QueryStatus.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using PanTiltLibrary.Protocol.Telvotec;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Xml;

namespace PanTiltLibrary.Devices
{
    /// <summary>
    /// MOXA device
    /// </summary>
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice, IPanTiltController, IPanTilt
    {
        /// <summary>
        /// Each status timer tick sends one status query. The tick rate comes from
        /// StatusTimerInterval, which updateMoveStatus shortens while the device moves and restores
        /// after it stops.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string methodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            QueryStatus();
        }

        protected override void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            string methodName = "::HandleControlPortResponseTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            //ignore timeouts wrt raw Elmo and Amc commands
            if ((ControlPort.Connected && LastMessageSent is SendRawElmoStringCommand) ||
                (LastMessageSent is SendRawAmcStringCommand))
            {
                // Raw Elmo command timeouts are handled here only while the control port is
                // connected, and raw Amc command timeouts in any connection state. Every other
                // timeout, including a raw Elmo one on a disconnected port, goes to the base
                // handler.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, EndpointDescription + ": " + className + methodName + ": " + LastMessageSent.ToString() + " timeout");
                // Pending queued commands are dropped, then a fresh position and move-status
                // request is queued, so polling carries on instead of the timeout escalating
                // through the base handling.
                ClearTransmitQueue();
                GetPositionAndMoveStatus();
            }
            else
            {
                base.HandleControlPortResponseTimeout(e);
            }
        }

        protected override void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            string methodName = "::OnDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // While either background worker (firmware update or file delete) is busy, the
            // communication timeout is only logged and then swallowed, so the base timeout
            // handling does not run during those operations.
            if ((backgroundWorkerFirmwareUpdate != null && backgroundWorkerFirmwareUpdate.IsBusy) || (backgroundWorkerFileDelete != null && backgroundWorkerFileDelete.IsBusy))
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": ignore communication timeout.");
                return;
            }

            base.OnDeviceCommunicationTimeout(e);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            String dataString = String.Empty;

            // Dispatches on the current element name, and names not handled here fall through to
            // the base parser. int.Parse and bool.Parse throw FormatException on malformed element
            // text.
            switch (reader.Name)
            {
                case XML_FtpPort:
                    dataString = GetXmlText(reader);
                    FtpPort = int.Parse(dataString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " " + dataString);
                    break;

                case XML_TelnetPort:
                    dataString = GetXmlText(reader);
                    TelnetPort = int.Parse(dataString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " " + dataString);
                    break;

                case XML_LoginUsername:
                    MoxaLoginUsername = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " " + MoxaLoginUsername);
                    break;

                case XML_LoginPassword:
                    MoxaLoginPassword = GetXmlText(reader);
                    // The password is masked in the trace, while the username is logged in full.
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " ********");
                    break;

                case XML_StowOnClose:
                    dataString = GetXmlText(reader);
                    StowOnClose = bool.Parse(dataString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " " + dataString);
                    break;

                case XML_MovingStatusTimerInterval:
                    dataString = GetXmlText(reader);
                    // This value is the polling interval that updateMoveStatus switches the status
                    // timer to while the device reports it is moving.
                    moxaStatusTimerIntervalWhileMoving = Int32.Parse(dataString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " " + dataString);
                    break;

                case XML_StowCoordinates:
                    dataString = GetXmlText(reader);
                    // The coordinates come from CoordinatesFloatType.TryParse of the element text,
                    // the same parse FromHashtable uses for the string form written by
                    // ToHashtable.
                    StowCoordinates = CoordinatesFloatType.TryParse(dataString);
                    break;

                case XML_HomeCoordinates:
                    dataString = GetXmlText(reader);
                    HomeCoordinates = CoordinatesFloatType.TryParse(dataString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + " " + dataString);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            String methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Base entries are added first. Hashtable.Add throws ArgumentException on a duplicate
            // key, so these keys must not repeat any key the base class adds.
            base.ToHashtable(hashtable);
            hashtable.Add(XML_FtpPort, FtpPort);
            hashtable.Add(XML_TelnetPort, TelnetPort);
            hashtable.Add(XML_LoginUsername, MoxaLoginUsername);
            hashtable.Add(XML_LoginPassword, MoxaLoginPassword);
            hashtable.Add(XML_StowOnClose, StowOnClose);
            hashtable.Add(XML_MovingStatusTimerInterval, moxaStatusTimerIntervalWhileMoving);
            // Coordinates are stored as their string form, and FromHashtable turns them back into
            // coordinates with CoordinatesFloatType.TryParse.
            hashtable.Add(XML_StowCoordinates, StowCoordinates.ToString());
            hashtable.Add(XML_HomeCoordinates, HomeCoordinates.ToString());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            String methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_FtpPort:
                    // The boxed value is unboxed as double and then truncated to int, so this
                    // entry must hold a boxed double. A boxed int would throw InvalidCastException
                    // here. A stored 21.9 becomes 21.
                    FtpPort = (int)(double)entry.Value;
                    break;

                case XML_TelnetPort:
                    TelnetPort = (int)(double)entry.Value;
                    break;

                case XML_LoginUsername:
                    MoxaLoginUsername = (string)entry.Value;
                    break;

                case XML_LoginPassword:
                    MoxaLoginPassword = (string)entry.Value;
                    break;

                case XML_StowOnClose:
                    // The boolean is unboxed directly, so the entry must hold a boxed bool, not a
                    // string.
                    StowOnClose = (bool)entry.Value;
                    break;

                case XML_MovingStatusTimerInterval:
                    moxaStatusTimerIntervalWhileMoving = (int)(double)entry.Value;
                    break;

                case XML_StowCoordinates:
                    StowCoordinates = CoordinatesFloatType.TryParse((string)entry.Value);
                    break;

                case XML_HomeCoordinates:
                    HomeCoordinates = CoordinatesFloatType.TryParse((string)entry.Value);
                    break;

                // Keys that are not device-specific are handed to the base class.
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        protected override void StatusTimerReset()
        {
            String methodName = "::StatusTimerReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Only traces, then defers entirely to the base reset.
            base.StatusTimerReset();
        }

        private void clearSetpoints()
        {
            string methodName = "::clearSetpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // List.Clear sets Count to zero but leaves Capacity unchanged. The loop then refills
            // the list with one (0,0) coordinate per slot of the current Capacity. For example, a
            // list with capacity 8 ends up holding eight zero setpoints, which
            // readAllSetpointCoordinates then walks by Count.
            setpoints.Clear();
            for (int index = 0; index < setpoints.Capacity; index++)
            {
                setpoints.Add(new CoordinatesFloatType(0f, 0f));
            }
        }

        private void updateErrorStatus()
        {
            string methodName = "::updateErrorStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // work starts from the current ErrorStatus, so flags this method does not handle are
            // kept. Each handled flag is then explicitly set or cleared.
            PanTiltErrorStatusType previousErrorStatus = ErrorStatus;
            PanTiltErrorStatusType work = ErrorStatus;
            bool criticalFault = false;

            if (MachineStatus != null)
            {
                if (MachineStatus.HasError)
                {
                    work |= PanTiltErrorStatusType.Machine_Status_Error;

                    // The drive-fault, encoder-initialization, controller-comms and stall flags on
                    // either axis mark a critical fault. They are only checked when
                    // MachineStatus.HasError is true.
                    if (MachineStatus.PanDriveFaulted ||
                        MachineStatus.PanEncoderInitializationError ||
                        MachineStatus.PanMotorControllerCommsFailed ||
                        MachineStatus.PanMotorStall ||

                        MachineStatus.TiltDriveFaulted ||
                        MachineStatus.TiltEncoderInitializationError ||
                        MachineStatus.TiltMotorControllerCommsFailed ||
                        MachineStatus.TiltMotorStall)
                    {
                        criticalFault = true;
                    }
                }
                else
                {
                    work &= ~PanTiltErrorStatusType.Machine_Status_Error;
                }

                // Ports 1 to 3 are always part of the ping check, and the Amc servo drive also
                // requires ports 4 and 5.
                Boolean ipPortPingResponsesAllOk = MachineStatus.InternalIpPort1PingResponseOk &&
                                                   MachineStatus.InternalIpPort2PingResponseOk &&
                                                   MachineStatus.InternalIpPort3PingResponseOk;

                if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
                {
                    ipPortPingResponsesAllOk &= MachineStatus.InternalIpPort4PingResponseOk &&
                                                MachineStatus.InternalIpPort5PingResponseOk;
                }

                // The ping error flag is raised only when the ping results are marked valid and at
                // least one required port failed. Invalid results clear the flag.
                if (InternalIpPortPingResponseIsValid && !ipPortPingResponsesAllOk)
                {
                    work |= PanTiltErrorStatusType.Internal_IP_Port_Ping_Response_Error;
                }
                else
                {
                    work &= ~PanTiltErrorStatusType.Internal_IP_Port_Ping_Response_Error;
                }

                if (MachineStatus.HasFault)
                {
                    work |= PanTiltErrorStatusType.Soft_Limit_Fault;
                }
                else
                {
                    work &= ~PanTiltErrorStatusType.Soft_Limit_Fault;
                }
            }
            else
            {
                // Without a machine status, all three flags derived from it are cleared rather
                // than left at their old values.
                work &= ~PanTiltErrorStatusType.Machine_Status_Error;
                work &= ~PanTiltErrorStatusType.Internal_IP_Port_Ping_Response_Error;
                work &= ~PanTiltErrorStatusType.Soft_Limit_Fault;
            }

            // Only an exact zero on either axis sets this flag, while updateSpeedLimits separately
            // logs values at or below zero. A null SpeedLimits clears the flag.
            if (SpeedLimits != null && (SpeedLimits.Pan == 0 || SpeedLimits.Tilt == 0))
            {
                work |= PanTiltErrorStatusType.Zero_Speed_Fault;
            }
            else
            {
                work &= ~PanTiltErrorStatusType.Zero_Speed_Fault;
            }

            if (PanDriveDetailStatus != null && PanDriveDetailStatus.HasError)
            {
                work |= PanTiltErrorStatusType.Pan_Drive_Detail_Error;
            }
            else
            {
                work &= ~PanTiltErrorStatusType.Pan_Drive_Detail_Error;
            }

            if (TiltDriveDetailStatus != null && TiltDriveDetailStatus.HasError)
            {
                work |= PanTiltErrorStatusType.Tilt_Drive_Detail_Error;
            }
            else
            {
                work &= ~PanTiltErrorStatusType.Tilt_Drive_Detail_Error;
            }

            // The error status is written back once, after every flag has been decided.
            ErrorStatus = work;

            // The snapshot is logged only when the combined status actually changed, so a
            // persistent error is reported once rather than on every update.
            if (previousErrorStatus != ErrorStatus)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8,
                    EndpointDescription + ": error status changed: " + ErrorStatus.ToString() +
                    ", MachineStatus=" + MachineStatus +
                    ", PanDriveDetailStatus=" + PanDriveDetailStatus +
                    ", TiltDriveDetailStatus=" + TiltDriveDetailStatus +
                    ", AbsoluteCoordinates=" + AbsoluteCoordinates.ToString() +
                    ", OffsetCoordinates=" + OffsetCoordinates.ToString() +
                    ", SpeedLimits=" + SpeedLimits.ToLongString() +
                    ", AccelerationLimits=" + AccelerationLimits.ToLongString() +
                    ", DecelerationLimits=" + DecelerationLimits.ToLongString()
                    );

                // The status history dump and register read happen only when the status changed in
                // this call and one of the critical drive flags is set.
                if (criticalFault)
                {
                    String log = EndpointDescription;
                    // Both history logs are copied into lists and paired by index. Each pair is
                    // appended as {timestamp,message}, with the timestamp in a round-trip UTC
                    // style format and a comma after every entry.
                    List<String> statusMessages = statusMessageLog.ToList<String>();
                    List<DateTime> statusTimeStamps = statusTimeStampLog.ToList<DateTime>();
                    for (int messageIndex = 0; messageIndex < statusMessageLog.Count; messageIndex++)
                    {
                        log += "{" + statusTimeStamps[messageIndex].ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ") + "," + statusMessages[messageIndex] + "},";
                    }
                    if (log.Contains(','))
                    {
                        // Everything from the last comma onward is removed, which strips the
                        // trailing separator after the final entry.
                        log = log.Remove(log.LastIndexOf(','));
                    }

                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, log);

                    // Requests the device registers after the history dump.
                    GetRegisters();
                }
            }
        }

        private void readAllSetpointCoordinates()
        {
            string methodName = "::readAllSetpointCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // For the Elmo drive each setpoint slot is read with its own request, one per entry in
            // setpoints, so the number of requests equals setpoints.Count. Other drives fetch all
            // setpoints in one call.
            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                for (int index = 0; index < setpoints.Count; index++)
                {
                    ReadSetpointCoordinates(index);
                }
            }
            else
            {
                GetAllSetpoints();
            }
        }

        private void updateCoordinates(CoordinatesFloatType offsetCoordinates, CoordinatesRawType offsetCoordinatesRaw)
        {
            string methodName = "::updateCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Later lines index softLimits 0 to 3, so a missing or wrongly sized list is replaced
            // with four zero limits before any indexing happens.
            if (softLimits == null || softLimits.Count != 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": softLimits == null || softLimits.Count != 4");
                softLimits = CreateSoftLimits(0, 0, 0, 0);
            }

            // The offset coordinates are rebuilt from the response values with the current soft
            // limits attached, both in float form and in raw form.
            OffsetCoordinates = new CoordinatesFloatType(offsetCoordinates.Pan, offsetCoordinates.Tilt, softLimits);

            OffsetCoordinatesRaw = new CoordinatesRawType(offsetCoordinatesRaw.Pan, offsetCoordinatesRaw.Tilt, softLimits);

            // The absolute angle per axis is the offset angle plus OffsetAngle, bounded by the raw
            // soft-limit minimum and maximum converted to floats. For example, an offset pan of 10
            // with OffsetAngle.Pan 5 gives an absolute pan of 15.
            PanAngleCoordinateFloatType panAbsoluteCoordinate = new PanAngleCoordinateFloatType(OffsetCoordinates.Pan + OffsetAngle.Pan, MoxaResponse.ConvertRawAngleToFloat(SoftlimitMinimumRaw.Pan), MoxaResponse.ConvertRawAngleToFloat(SoftlimitMaximumRaw.Pan), false);
            TiltAngleCoordinateFloatType tiltAbsoluteCoordinate = new TiltAngleCoordinateFloatType(OffsetCoordinates.Tilt + OffsetAngle.Tilt, MoxaResponse.ConvertRawAngleToFloat(SoftlimitMinimumRaw.Tilt), MoxaResponse.ConvertRawAngleToFloat(SoftlimitMaximumRaw.Tilt), false);

            AbsoluteCoordinates = new CoordinatesFloatType(panAbsoluteCoordinate, tiltAbsoluteCoordinate);

            // Range warnings are logged only when the absolute value differs from the previous
            // call, so a stationary out-of-range position warns once.
            if (lastPanAbsoluteValue != AbsoluteCoordinates.Pan.Value)
            {
                lastPanAbsoluteValue = AbsoluteCoordinates.Pan.Value;

                // softLimits index 1 is the pan clockwise limit and index 0 the counter-clockwise
                // limit. Both are truncated to int, so a cw limit of 170.7 becomes 170 and an
                // absolute pan of 170.5 triggers the warning.
                int panCwLimit = (int)softLimits[1].AngleFloat;
                int panCcwLimit = (int)softLimits[0].AngleFloat;
                if (lastPanAbsoluteValue > panCwLimit)
                {
                    String log = EndpointDescription + ": Absolute pan value (" + lastPanAbsoluteValue.ToString() + ") is greater than cw limit (" + panCwLimit.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
                else if (lastPanAbsoluteValue < panCcwLimit)
                {
                    String log = EndpointDescription + ": Absolute pan value (" + lastPanAbsoluteValue.ToString() + ") is less than ccw limit (" + panCcwLimit.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
            }

            if (lastTiltAbsoluteValue != AbsoluteCoordinates.Tilt.Value)
            {
                lastTiltAbsoluteValue = AbsoluteCoordinates.Tilt.Value;

                // Index 3 is the tilt upper limit and index 2 the lower limit, truncated the same
                // way as the pan limits.
                int tiltUpperLimit = (int)softLimits[3].AngleFloat;
                int tiltLowerLimit = (int)softLimits[2].AngleFloat;
                if (lastTiltAbsoluteValue > tiltUpperLimit)
                {
                    String log = EndpointDescription + ": Absolute tilt value (" + lastTiltAbsoluteValue.ToString() + ") is greater than upper soft limit (" + tiltUpperLimit.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
                else if (lastTiltAbsoluteValue < tiltLowerLimit)
                {
                    String log = EndpointDescription + ": Absolute tilt value (" + lastTiltAbsoluteValue.ToString() + ") is less than lower soft limit (" + tiltLowerLimit.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
            }
        }

        void updateSpeedLimits(ISpeedLimitsResponse speedLimitResponse)
        {
            string methodName = "::updateSpeedLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The machine's physical speed limits are taken as reported. The active SpeedLimits
            // pair the reported per-axis speeds, cast to int, with this device's SpeedMaximum for
            // each axis.
            MachineSpeedLimits = speedLimitResponse.PhysicsLimitProperty;

            SpeedLimits = new SpeedLimitsType((int)speedLimitResponse.SpeedLimits.Pan, this.SpeedMaximum.Pan, (int)speedLimitResponse.SpeedLimits.Tilt, this.SpeedMaximum.Tilt);

            if (SpeedLimits.Pan <= 0 || SpeedLimits.Tilt <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 1, className + methodName + ": SPEED <= 0!!!!!!!!!!!!!!");
            }

            // Until startup completes, the desired limits follow whatever the device reports, so
            // updateMoveStatus has nothing to restore. After startup, desiredSpeedLimits is no
            // longer changed here.
            if (StartupComplete == false)
            {
                desiredSpeedLimits = this.SpeedLimits;
            }

            // Re-evaluates the error flags so Zero_Speed_Fault reflects the new limits
            // immediately.
            updateErrorStatus();

            // Constraint warnings are logged only when the axis value changed since the last
            // update, comparing against that axis's own Minimum and Maximum.
            if (lastPanSpeedLimitsValue != SpeedLimits.Pan.Value)
            {
                lastPanSpeedLimitsValue = SpeedLimits.Pan.Value;

                if (lastPanSpeedLimitsValue > SpeedLimits.Pan.Maximum)
                {
                    String log = EndpointDescription + ": Pan speed limit value (" + lastPanSpeedLimitsValue.ToString() + ") is greater than maximum constraint (" + SpeedLimits.Pan.Maximum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
                else if (lastPanSpeedLimitsValue < SpeedLimits.Pan.Minimum)
                {
                    String log = EndpointDescription + ": Pan speed limit value (" + lastPanSpeedLimitsValue.ToString() + ") is less than minimum constraint (" + SpeedLimits.Pan.Minimum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
            }

            if (lastTiltSpeedLimitsValue != SpeedLimits.Tilt.Value)
            {
                lastTiltSpeedLimitsValue = SpeedLimits.Tilt.Value;

                if (lastTiltSpeedLimitsValue > SpeedLimits.Tilt.Maximum)
                {
                    String log = EndpointDescription + ": Tilt speed limit value (" + lastTiltSpeedLimitsValue.ToString() + ") is greater than maximum constraint (" + SpeedLimits.Tilt.Maximum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
                else if (lastTiltSpeedLimitsValue < SpeedLimits.Tilt.Minimum)
                {
                    String log = EndpointDescription + ": Tilt speed limit value (" + lastTiltSpeedLimitsValue.ToString() + ") is less than minimum constraint (" + SpeedLimits.Tilt.Minimum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, log);
                }
            }
        }

        void updateMoveStatus(bool moveStatus)
        {
            string methodName = "::updateMoveStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            MoveStatus = moveStatus;

            // The first move status after a device reset ends the reset. Drives other than Amc
            // then get a machine status and drive detail status refresh.
            if (DeviceResetInProgress)
            {
                DeviceResetInProgress = false;

                if (PanTiltServoDrive != PanTiltServoDriveType.Amc)
                {
                    GetMachineStatus();
                    GetDriveDetailStatus();
                }
            }

            if (MoveStatus)
            {
                // The normal interval is saved and replaced only when the timer is not already on
                // the moving interval. This keeps repeated moving responses from overwriting the
                // saved normal value with the moving one.
                if (StatusTimerInterval != moxaStatusTimerIntervalWhileMoving)
                {
                    moxaStatusTimerInterval = StatusTimerInterval;
                    StatusTimerInterval = moxaStatusTimerIntervalWhileMoving;

                    // Asks for one extra stopped response at the fast rate before the normal
                    // interval is restored.
                    waitForOneMoreGetPositionAndMoveStatusResponse = true;
                }
            }
            else
            {
                // Once the device stops after startup, any speed limits that differ from the
                // desired ones are sent back to the device.
                if ((PhysicsLimitType)SpeedLimits != desiredSpeedLimits && StartupComplete)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": " + className + methodName + ": Setting speed limits to desired value. Current speed limits: " + SpeedLimits.ToString() + ", desired speed limits " + desiredSpeedLimits.ToString());
                    SetSpeedLimits(desiredSpeedLimits);
                }

                Jog = new JogType();

                // Restoration only applies when the current interval is shorter than the saved
                // normal one. As a trace: a moving response switches to the fast rate and sets the
                // flag; the first stopped response only clears the flag; the second stopped
                // response restores the normal interval and queries status at once.
                if (StatusTimerInterval < moxaStatusTimerInterval)
                {
                    if (waitForOneMoreGetPositionAndMoveStatusResponse)
                    {
                        waitForOneMoreGetPositionAndMoveStatusResponse = false;
                    }
                    else
                    {
                        StatusTimerInterval = moxaStatusTimerInterval;
                        QueryStatus();
                    }
                }
            }
        }

        private string getVersionStringFromMoxaFirmwareFile(string filePath)
        {
            string methodName = "::getVersionStringFromMoxaFirmwareFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            String result = String.Empty;

            long versionStringFoundPosition = -1;

            // FileShare.ReadWrite lets the file be opened even while another handle has it open
            // for writing.
            using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                while (fileStream.Position < fileStream.Length)
                {
                    long tempPosition = fileStream.Position;

                    int tempByte = fileStream.ReadByte();

                    // The file is scanned one byte at a time for either of the two four-byte start
                    // markers. A first byte that matches either marker is accepted, and the second
                    // byte decides which marker's remaining bytes are compared.
                    if (tempByte == atcdVersionStringStart[0] || tempByte == rxdVersionStringStart[0])
                    {
                        tempByte = fileStream.ReadByte();

                        if (tempByte == atcdVersionStringStart[1])
                        {
                            tempByte = fileStream.ReadByte();

                            if (tempByte == atcdVersionStringStart[2])
                            {
                                tempByte = fileStream.ReadByte();

                                if (tempByte == atcdVersionStringStart[3])
                                {
                                    // The recorded position is the marker's first byte, so the
                                    // marker itself becomes part of the version text read below.
                                    versionStringFoundPosition = tempPosition;
                                    break;
                                }
                            }
                        }
                        else if (tempByte == rxdVersionStringStart[1])
                        {
                            tempByte = fileStream.ReadByte();

                            if (tempByte == rxdVersionStringStart[2])
                            {
                                tempByte = fileStream.ReadByte();

                                if (tempByte == rxdVersionStringStart[3])
                                {
                                    versionStringFoundPosition = tempPosition;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (versionStringFoundPosition > 0)
                {
                    // Seeks back to the marker start and reads exactly 8 bytes from there.
                    fileStream.Seek(versionStringFoundPosition, SeekOrigin.Begin);

                    for (int charCount = 0; charCount < 8; charCount++)
                    {
                        Char rxChar = (char)fileStream.ReadByte();
                        // Spaces and control characters are dropped. For example, eight bytes made
                        // of four letters, a space and three digits give a 7-character result.
                        if (rxChar > ' ')
                        {
                            result += rxChar.ToString();
                        }
                    }
                }
            }

            // The result is an empty string when no marker is found.
            return result;
        }
    }
}
