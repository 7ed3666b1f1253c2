/*
 * Keeps the pan-tilt device's stored settings in step with XML and hashtable form, and turns
 * status responses into its live properties. ParseXml and FromHashtable read settings by key and
 * ToHashtable writes some of them back; any key they don't handle goes to the base class. The
 * timeout overrides decide whether a timeout is handled here, only traced, or passed to the base
 * handler. The private update methods build coordinates, speed limits, move status and error flags
 * from responses; updateSpeedLimits calls updateErrorStatus, and updateMoveStatus switches the
 * status timer between its moving and idle intervals. The last amplifier's detail response sets
 * StartupComplete, which decides whether reported speed limits are taken as desired or restored,
 * and a helper scans a firmware file for its version text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol;
using PanTiltLibrary.Protocol.Telvotec;
using static PanTiltLibrary.Devices.MoxaDevice;

namespace ObneVex.Devices
{
    /// <summary>
    /// Partial class implementing the device interface to the Telvotec NXT device.
    /// </summary>
    public partial class NxtDevice : NxtBoardControlledDevice
    {
        /// <summary>
        /// Parses inherited xml.
        /// </summary>
        /// <param name="reader"></param>
        protected override void ParseXml(XmlReader reader)
        {
            // Prefix for every trace this method writes, so log lines can be matched to the class
            // and method.
            const string THIS = className + "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            string result = String.Empty;
            // The element name picks the setting; unknown names fall through to the base parser in
            // the default case.
            string xmlMember = reader.Name;
            switch (xmlMember)
            {
                /*
                 * Implementation Guidelines:
                 * 1. First test for device tags.
                 * 2. Second test for usage tags (e.g. Network).
                 */
                case XML_FtpPort:
                    {
                        // Int32.Parse throws a FormatException on non-numeric text and an
                        // OverflowException on out-of-range text, and nothing here catches it, so
                        // a bad port value ends the parse with an exception.
                        result = GetXmlText(reader);
                        FtpPort = Int32.Parse(result);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " " + result);
                        break;
                    }
                case XML_TelnetPort:
                    {
                        result = GetXmlText(reader);
                        TelnetPort = Int32.Parse(result);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " " + result);
                        break;
                    }
                // These two tags are matched by literal text rather than XML_ constants, and they
                // fill the login credentials used elsewhere in the class.
                case "Username":
                    {
                        MoxaLoginUsername = GetXmlText(reader);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " " + MoxaLoginUsername);
                        break;
                    }
                case "Password":
                    {
                        // The password is kept but never written to the trace; only asterisks are
                        // logged in its place.
                        MoxaLoginPassword = GetXmlText(reader);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " ********");
                        break;
                    }
                case XML_StowOnClose:
                    {
                        result = GetXmlText(reader);
                        // Boolean.Parse accepts "true" or "false" in any letter case, with
                        // surrounding spaces, and throws on anything else.
                        StowOnClose = Boolean.Parse(result);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " " + result);
                        break;
                    }
                case XML_MovingStatusTimerInterval:
                    {
                        result = GetXmlText(reader);
                        // Sets the status timer interval that updateMoveStatus switches to while
                        // the device reports it is moving.
                        moxaStatusTimerIntervalWhileMoving = Int32.Parse(result);
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " " + result);
                        break;
                    }
                case XML_StowCoordinates:
                    result = GetXmlText(reader);
                    // The value returned by TryParse is assigned directly, so the property holds
                    // whatever it yields for the given text.
                    StowCoordinates = CoordinatesFloatType.TryParse(result);
                    break;
                case XML_HomeCoordinates:
                    result = GetXmlText(reader);
                    HomeCoordinates = CoordinatesFloatType.TryParse(result);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.NxtDevice, THIS + ": " + reader.Name + " " + result);
                    break;
                default:
                    {
                        // Tags that aren't device-specific go to the base class, so settings it
                        // owns are still read from the same XML.
                        base.ParseXml(reader);
                        break;
                    }
            }
        }
        /// <summary>
        /// Override to convert the instance class to a hash table.
        /// </summary>
        /// <param name="hashtable"></param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string THIS = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // Base entries go in first; the keys below must not also be added by the base, since
            // Hashtable.Add throws ArgumentException on a duplicate key.
            base.ToHashtable(hashtable);
            // This override adds only these four keys; ports and login credentials are not written
            // by it.
            hashtable.Add(XML_StowOnClose, StowOnClose);
            hashtable.Add(XML_MovingStatusTimerInterval, moxaStatusTimerIntervalWhileMoving);
            // Coordinates are stored as text so that FromHashtable can turn them back with
            // CoordinatesFloatType.TryParse.
            hashtable.Add(XML_StowCoordinates, this.StowCoordinates.ToString());
            hashtable.Add(XML_HomeCoordinates, this.HomeCoordinates.ToString());
        }
        /// <summary>
        /// Override to convert a value pair to the instance class.
        /// </summary>
        /// <param name="entry"></param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string THIS = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // The cast throws InvalidCastException if a key is not a string.
            string key = (String)entry.Key;
            switch (key)
            {
                case XML_FtpPort:
                    {
                        // The value must be a boxed double, as numbers read from a deserialized
                        // table are; it is unboxed as double and then truncated, so 2121.9 becomes
                        // 2121, while a boxed int here would throw InvalidCastException.
                        this.FtpPort = (int)(double)entry.Value;
                        break;
                    }
                case XML_TelnetPort:
                    {
                        //  DO NOT SPECIFY THIS -- it will lead to corrupted settings when deprecated xml setting files specify default port 23 for a telnet port.
                        break;
                    }
                // Credentials are skipped when loading from a hashtable, so the values read by
                // ParseXml or set elsewhere remain in place.
                case "Username":
                    {
                        //  DO NOT SPECIFY THIS
                        break;
                    }
                case "Password":
                    {
                        //  DO NOT SPECIFY THIS
                        break;
                    }
                case XML_StowOnClose:
                    {
                        // The value must be a boxed bool, otherwise the cast throws
                        // InvalidCastException.
                        this.StowOnClose = (bool)entry.Value;
                        break;
                    }
                case XML_MovingStatusTimerInterval:
                    {
                        // Same double-then-int unboxing as the FTP port, so 250.0 gives 250 and
                        // 250.7 also gives 250.
                        moxaStatusTimerIntervalWhileMoving = (int)(double)entry.Value;
                        break;
                    }
                case XML_StowCoordinates:
                    // Expects the text form that ToHashtable stored with ToString.
                    this.StowCoordinates = CoordinatesFloatType.TryParse((string)entry.Value);
                    break;
                case XML_HomeCoordinates:
                    this.HomeCoordinates = CoordinatesFloatType.TryParse((string)entry.Value);
                    break;
                default:
                    {
                        // Every key not matched above is handed to the base class.
                        base.FromHashtable(entry);
                        break;
                    }
            }
        }
        /// <summary>
        /// Handle responses that timeout
        /// </summary>
        /// <param name="e">The interface timeout event</param>
        protected override void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            // Unlike other methods, this prefix omits the class name, which is prepended when
            // tracing.
            const String THIS = "::HandleControlPortResponseTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, className + THIS);

            //  Handle timeouts that require specific action (ResetDevice, GetSystemConfiguration, etc.)
            if ((ControlPort.Connected && LastMessageSent is SendRawElmoStringCommand) || LastMessageSent is SendRawAmcStringCommand)
            {
                //  SendRawElmoStringCommand and SendRawAmcStringCommand response timeouts are normal, so just handle statuses.
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, EndpointDescription + ": NxtDevice" + THIS + ": " + LastMessageSent.ToString() + " timeout");
                // Pending commands are dropped and a fresh position and move status request is
                // queued, so polling keeps going; the base timeout handling is skipped. By
                // operator precedence, a raw Elmo string command only takes this path while
                // ControlPort is connected, but a raw Amc string command takes it regardless.
                ClearTransmitQueue();
                GetPositionAndMoveStatus();
            }
            else
            {
                // All other timeouts, including a raw Elmo command with the port disconnected, get
                // the base class handling.
                base.HandleControlPortResponseTimeout(e);
            }
        }

        /// <summary>
        /// Events handler for device communications timeouts.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            const String THIS = "::OnDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, className + THIS);

            // We expect timeouts while the firmware update is going.
            if (backgroundWorkerFirmwareUpdate != null && backgroundWorkerFirmwareUpdate.IsBusy ||
                backgroundWorkerFileDelete != null && backgroundWorkerFileDelete.IsBusy)
            {
                // While either background worker is busy, the timeout is only traced and the base
                // class is not told; && binds tighter than ||, so each worker is checked for null
                // before IsBusy.
                Debugging.TRACE_EVENT(TraceEventType.Critical, TraceEventId.PanTiltControl, className + THIS + ": ignore communication timeout.");
            }
            else
            {
                // With no firmware update or file delete running, the timeout follows the base
                // class path.
                base.OnDeviceCommunicationTimeout(e);
            }
        }

        /// <summary>
        /// Reset the status timer.
        /// </summary>
        protected override void StatusTimerReset()
        {
            const String THIS = "::StatusTimerReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, className + THIS);

            // This override adds only the trace; the timer reset itself is done by the base class.
            base.StatusTimerReset();
        }

        /// <summary>
        /// Create an amplifier details object.
        /// </summary>
        /// <returns></returns>
        protected override MassNotificationLibrary.Protocol.Telvotec.GenericAmplifierDetailsType CreateAmplifierDetails()
        {
            // The Apb details type is returned through its GenericAmplifierDetailsType base, so
            // amplifier details held by this device use that form.
            return new MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbDetailsType();
        }
        /// <summary>
        /// Clear the setpoints collection and its members.
        /// </summary>
        private void clearSetpoints()
        {
            const string THIS = className + "::clearSetpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // Clear leaves Capacity as it was, so the loop refills the list with Capacity entries
            // of (0, 0); with a capacity of 8 the list ends with 8 zero setpoints, and
            // readAllSetpointCoordinates then walks that Count.
            setpoints.Clear();
            for (int i = 0; i < setpoints.Capacity; i++)
            {
                setpoints.Add(new CoordinatesFloatType(0f, 0f));
            }
        }
        /// <summary>
        /// Process a get amplifier detailed status response for the amp controlled by the moxa
        /// </summary>
        /// <param name="massNotificationResponse">The response</param>
        protected override void processGetAmplifierDetailedStatus(MassNotificationLibrary.Protocol.Telvotec.Responses.MassNotificationResponse massNotificationResponse)
        {
            const string THIS = className + "::processGetAmplifierDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // The generic mass notification response is wrapped in the Apb detailed status form so
            // its amplifier number and Apb details can be read.
            MassNotificationLibrary.Protocol.Teensy.Apb.Responses.GetApbDetailedStatusResponse details =
                new MassNotificationLibrary.Protocol.Teensy.Apb.Responses.GetApbDetailedStatusResponse(massNotificationResponse);

            if (details == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.MassNotifications, THIS + ": getAmplifierDetails == null");
                return;
            }

            // Decides whether one PropertyChanged notification for AmplifierDetailsList is raised
            // at the end of this response.
            bool changed = false;

            if (AmplifierCount <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);
            }

            // The stored entry is replaced only when it is missing or no longer equal to the
            // reported details; AmplifierNumber is used directly as the list index.
            if ((AmplifierDetailsList[details.AmplifierNumber] == null) ||
                (!AmplifierDetailsList[details.AmplifierNumber].Equals((MassNotificationLibrary.Protocol.Telvotec.GenericAmplifierDetailsType)details.ApbDetails)))
            {
                // While logAmplifierDetails is set, single changes raise no notification; the
                // first full pass is reported once when the last amplifier answers.
                if (!logAmplifierDetails) changed = true;
                MassNotificationLibrary.Protocol.Telvotec.GenericAmplifierDetailsType combinedStatus;
                // The reported details are merged with the combined status before being stored for
                // this amplifier.
                combinedStatus = overrideAmplifierDetailsWithCombinedStatus(details.AmplifierNumber, details.ApbDetails);
                setAmplifierDetailsStatus(details.AmplifierNumber, combinedStatus);
            }

            //  NOTE: This is the last amplifier response we are waiting for...
            if (details.AmplifierNumber == (AmplifierCount - 1) && logAmplifierDetails)
            {
                // The last amplifier is number AmplifierCount - 1, so with 4 amplifiers amplifier
                // 3 ends the pass; clearing the flag makes later changes notify one by one.
                changed = true;
                logAmplifierDetails = false;
            }
            if (changed)
            {
                // Raised at most once per response, whether the cause was a changed entry or the
                // end of the first pass.
                OnPropertyChanged("AmplifierDetailsList");
            }

            if (details.AmplifierNumber == (AmplifierCount - 1))
            {
                // Set each time the last amplifier answers; from then on updateSpeedLimits keeps
                // desiredSpeedLimits and updateMoveStatus restores it while idle.
                StartupComplete = true;
            }
        }
        /// <summary>
        /// Update the virtual controller error status
        /// </summary>
        private void updateErrorStatus()
        {
            const string THIS = className + "::updateErrorStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // Both copies start from the current status, so flags this method doesn't touch are
            // kept, and each flag below is set or cleared on its own.
            PanTiltErrorStatusType originalErrorStatus = this.ErrorStatus;
            PanTiltErrorStatusType newErrorStatus = this.ErrorStatus;
            // Set only for the listed drive, encoder, comms or stall faults; if the status then
            // changes, it causes the status log dump and register read at the end.
            bool statusTrace = false;

            //  use parenthesis to indicate precedence (soft limits symbol at end)
            if (this.MachineStatus != null)
            {
                if (this.MachineStatus.HasError)
                {
                    // Any machine error sets the general flag, even when none of the listed drive
                    // faults is present.
                    newErrorStatus |= PanTiltErrorStatusType.Machine_Status_Error;
                    if (this.MachineStatus.PanDriveFaulted ||
                        this.MachineStatus.PanEncoderInitializationError ||
                        this.MachineStatus.PanMotorControllerCommsFailed ||
                        this.MachineStatus.PanMotorStall ||
                        this.MachineStatus.TiltDriveFaulted ||
                        this.MachineStatus.TiltEncoderInitializationError ||
                        this.MachineStatus.TiltMotorControllerCommsFailed ||
                        this.MachineStatus.TiltMotorStall)
                    {
                        statusTrace = true;
                    }
                }
                else
                {
                    newErrorStatus &= ~PanTiltErrorStatusType.Machine_Status_Error;
                }

                // Ping response error should not be set as an error if complete device has never ping responded.

                bool machineStatusInternalIpPortPingResponseOk = MachineStatus.InternalIpPort1PingResponseOk &
                                                                 MachineStatus.InternalIpPort2PingResponseOk &
                                                                 MachineStatus.InternalIpPort3PingResponseOk;
                // Amc drives also need ports 4 and 5 to answer; the non-short-circuit & evaluates
                // each port and the result is true only when all required ports are OK.
                if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
                {
                    machineStatusInternalIpPortPingResponseOk &= MachineStatus.InternalIpPort4PingResponseOk &
                                                                 MachineStatus.InternalIpPort5PingResponseOk;
                }
                // When the ping response isn't yet valid, the flag is cleared even if some port
                // failed to answer.
                if (InternalIpPortPingResponseIsValid && ! machineStatusInternalIpPortPingResponseOk)
                {
                    newErrorStatus |= PanTiltErrorStatusType.Internal_IP_Port_Ping_Response_Error;
                }
                else
                {
                    newErrorStatus &= ~PanTiltErrorStatusType.Internal_IP_Port_Ping_Response_Error;
                }
                if (this.MachineStatus.HasFault)
                {
                    // A machine-status fault is reported as Soft_Limit_Fault.
                    newErrorStatus |= PanTiltErrorStatusType.Soft_Limit_Fault;
                }
                else
                {
                    newErrorStatus &= ~PanTiltErrorStatusType.Soft_Limit_Fault;
                }
            }
            else
            {
                // With no machine status at all, the three flags that depend on it are cleared.
                newErrorStatus &= ~PanTiltErrorStatusType.Machine_Status_Error;
                newErrorStatus &= ~PanTiltErrorStatusType.Internal_IP_Port_Ping_Response_Error;
                newErrorStatus &= ~PanTiltErrorStatusType.Soft_Limit_Fault;
            }

            if (this.SpeedLimits != null &&
                (this.SpeedLimits.Pan == 0 ||
                this.SpeedLimits.Tilt == 0))
            {
                // Either axis at zero sets the flag, so Pan 0 with Tilt 30 is a fault; a null
                // SpeedLimits clears it.
                newErrorStatus |= PanTiltErrorStatusType.Zero_Speed_Fault;
            }
            else
            {
                newErrorStatus &= ~PanTiltErrorStatusType.Zero_Speed_Fault;
            }

            if (this.PanDriveDetailStatus != null &&
                this.PanDriveDetailStatus.HasError)
            {
                // Set only when detail status exists and reports an error; a null detail status
                // clears the flag.
                newErrorStatus |= PanTiltErrorStatusType.Pan_Drive_Detail_Error;
            }
            else
            {
                newErrorStatus &= ~PanTiltErrorStatusType.Pan_Drive_Detail_Error;
            }

            if (this.TiltDriveDetailStatus != null &&
                this.TiltDriveDetailStatus.HasError)
            {
                newErrorStatus |= PanTiltErrorStatusType.Tilt_Drive_Detail_Error;
            }
            else
            {
                newErrorStatus &= ~PanTiltErrorStatusType.Tilt_Drive_Detail_Error;
            }

            // One assignment of the combined value, so the property is set once rather than once
            // per flag.
            this.ErrorStatus = newErrorStatus;

            // The trace and follow-up requests happen only on a change, not on every status
            // update.
            if (originalErrorStatus != this.ErrorStatus)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, TraceEventId.PanTiltControl,
                    EndpointDescription + ": error status changed: " + this.ErrorStatus.ToString() +
                    ", MachineStatus=" + MachineStatus.ToString() +
                    ", PanDriveDetailStatus=" + PanDriveDetailStatus.ToString() +
                    ", TiltDriveDetailStatus=" + TiltDriveDetailStatus.ToString() +
                    ", AbsoluteCoordinates=" + AbsoluteCoordinates.ToString() +
                    ", OffsetCoordinates=" + OffsetCoordinates.ToString() +
                    ", SpeedLimits=" + SpeedLimits.ToLongString() +
                    ", AccelerationLimits=" + AccelerationLimits.ToLongString() +
                    ", DecelerationLimits=" + DecelerationLimits.ToLongString());
                // When the previous status was nonzero and all flags are now clear, soft limits
                // are read again from the device.
                if ((byte)originalErrorStatus != 0 && this.ErrorStatus == PanTiltErrorStatusType.None)
                {
                    this.GetAllSoftLimits();
                }
                if (statusTrace)
                {
                    // Builds the endpoint name followed by "{timestamp,message}," pairs from the
                    // two logs, matched by index; timestamps use seven fractional digits and a
                    // literal Z.
                    string logEntriesMessage = EndpointDescription;
                    List<string> messages = statusMessageLog.ToList();
                    List<DateTime> stamps = statusTimeStampLog.ToList();
                    for (int i = 0; i < statusMessageLog.Count; i++)
                    {
                        logEntriesMessage +=
                            "{" + stamps[i].ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ") + "," + messages[i] + "},";
                    }
                    // Cuts the text from the last comma on, so "Dev{t1,m1},{t2,m2}," ends as
                    // "Dev{t1,m1},{t2,m2}".
                    if (logEntriesMessage.Contains(','))
                    {
                        logEntriesMessage = logEntriesMessage.Remove(logEntriesMessage.LastIndexOf(','));
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Critical, TraceEventId.PanTiltControl, logEntriesMessage);
                    // Register contents are requested after the log is dumped.
                    GetRegisters();
                }
            }
        }
        /// <summary>
        /// Read setpoint coordinates
        /// </summary>
        private void readAllSetpointCoordinates()
        {
            const String THIS = className + "::readAllSetpointCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // Elmo drives are asked for each setpoint by index, over the setpoint list's Count;
            // other drives get every setpoint with a single request.
            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                for (int i = 0; i < setpoints.Count; i++)
                {
                    ReadSetpointCoordinates(i);
                }
            }
            else
            {
                GetAllSetpoints();
            }
        }
        /// <summary>
        /// Update the virtual controller absolute coordinates
        /// </summary>
        /// <param name="offsetCoordinates">The scaled floating-point coordinates offsets</param>
        /// <param name="offsetCoordinatesRaw">The unscaled coordinates offsets</param>
        private void updateCoordinates(CoordinatesFloatType offsetCoordinates, CoordinatesRawType offsetCoordinatesRaw)
        {
            const String THIS = className + "::updateCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // Later code reads indexes 0 to 3, so anything other than exactly four limits is
            // replaced with all-zero limits and a warning.
            if (softLimits == null || softLimits.Count != 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, THIS + ": softLimits == null || softLimits.Count != 4");
                softLimits = CreateSoftLimits(0, 0, 0, 0);
            }

            // Offset values are stored together with the current soft limits in both the scaled
            // and the raw form.
            OffsetCoordinates = new CoordinatesFloatType(
                (float)offsetCoordinates.Pan,
                (float)offsetCoordinates.Tilt,
                softLimits);
            OffsetCoordinatesRaw = new CoordinatesRawType(
                (int)offsetCoordinatesRaw.Pan,
                (int)offsetCoordinatesRaw.Tilt,
                softLimits);

            // Absolute pan is offset plus OffsetAngle, so an offset of 10.5 with an angle of 90
            // gives 100.5, bounded by the raw soft limits converted to degrees.
            PanAngleCoordinateFloatType panAngleCoordinateFloat = new PanAngleCoordinateFloatType(
                (float)OffsetCoordinates.Pan +
                (float)OffsetAngle.Pan,
                MoxaResponse.ConvertRawAngleToFloat(SoftlimitMinimumRaw.Pan),
                MoxaResponse.ConvertRawAngleToFloat(SoftlimitMaximumRaw.Pan),
                false);

            // Tilt is built the same way from its own offset, angle and raw tilt limits.
            TiltAngleCoordinateFloatType tiltAngleCoordinateFloat = new TiltAngleCoordinateFloatType(
                (float)OffsetCoordinates.Tilt +
                (float)OffsetAngle.Tilt,
                MoxaResponse.ConvertRawAngleToFloat(SoftlimitMinimumRaw.Tilt),
                MoxaResponse.ConvertRawAngleToFloat(SoftlimitMaximumRaw.Tilt),
                false);

            AbsoluteCoordinates = new CoordinatesFloatType(panAngleCoordinateFloat, tiltAngleCoordinateFloat);

            // Range checks run only when the value differs from the last one seen, so an
            // out-of-range position is not warned about on every poll.
            if (lastPanAbsoluteValue != AbsoluteCoordinates.Pan.Value)
            {
                lastPanAbsoluteValue = AbsoluteCoordinates.Pan.Value;
                // Index 1 holds the clockwise and index 0 the counter-clockwise pan limit; both
                // are truncated to int, so a limit of 170.9 becomes 170 and a pan of 170.5 warns.
                int cw = (int)softLimits[1].AngleFloat;
                int ccw = (int)softLimits[0].AngleFloat;
                if (lastPanAbsoluteValue > cw)
                {
                    string message = EndpointDescription + ": Absolute pan value (" + lastPanAbsoluteValue.ToString() +
                                     ") is greater than cw limit (" + cw.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
                else if (lastPanAbsoluteValue < ccw)
                {
                    string message = EndpointDescription + ": Absolute pan value (" + lastPanAbsoluteValue.ToString() +
                                     ") is less than ccw limit (" + ccw.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
            }
            if (lastTiltAbsoluteValue != AbsoluteCoordinates.Tilt.Value)
            {
                lastTiltAbsoluteValue = AbsoluteCoordinates.Tilt.Value;
                // Index 3 holds the upper and index 2 the lower tilt limit, also truncated to
                // whole degrees before the comparison.
                int upper = (int)softLimits[3].AngleFloat;
                int lower = (int)softLimits[2].AngleFloat;
                if (lastTiltAbsoluteValue > upper)
                {
                    string message = EndpointDescription + ": Absolute tilt value (" + lastTiltAbsoluteValue.ToString() +
                                     ") is greater than upper soft limit (" + upper.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
                else if (lastTiltAbsoluteValue < lower)
                {
                    string message = EndpointDescription + ": Absolute tilt value (" + lastTiltAbsoluteValue.ToString() +
                                     ") is less than lower soft limit (" + lower.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
            }
        }
        /// <summary>
        /// Update the virtual controller speed limits
        /// </summary>
        /// <param name="speedLimitResponse">The speed limit response to update from</param>
        private void updateSpeedLimits(ISpeedLimitsResponse speedLimitResponse)
        {
            const String THIS = className + "::updateSpeedLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // The machine limits come straight from the response's physics limit property.
            this.MachineSpeedLimits = speedLimitResponse.PhysicsLimitProperty;
            // Reported speeds are truncated to int and paired with the per-axis maximums from
            // SpeedMaximum.
            this.SpeedLimits = new SpeedLimitsType(
                (int)speedLimitResponse.SpeedLimits.Pan,
                this.SpeedMaximum.Pan,
                (int)speedLimitResponse.SpeedLimits.Tilt,
                this.SpeedMaximum.Tilt);

            if (SpeedLimits.Pan <= 0 || SpeedLimits.Tilt <= 0)
            {
                // A zero or negative speed is only traced here; updateErrorStatus below sets
                // Zero_Speed_Fault when either axis is exactly zero.
                Debugging.TRACE_EVENT(TraceEventType.Critical, TraceEventId.General, THIS + ": SPEED <= 0!!!!!!!!!!!!!!");
            }

            if (!StartupComplete)
            {
                // Until startup completes, every reported limit becomes the desired one;
                // afterwards desiredSpeedLimits is kept, and updateMoveStatus puts it back when
                // idle.
                desiredSpeedLimits = SpeedLimits;
            }

            // Must follow the SpeedLimits assignment, because the zero speed flag is computed from
            // it.
            updateErrorStatus();

            // Range warnings are written only when a value changes, in the same way as the
            // coordinate checks.
            if (lastPanSpeedLimitsValue != SpeedLimits.Pan.Value)
            {
                lastPanSpeedLimitsValue = SpeedLimits.Pan.Value;
                if (lastPanSpeedLimitsValue > SpeedLimits.Pan.Maximum)
                {
                    string message = EndpointDescription + ": Pan speed limit value (" + lastPanSpeedLimitsValue.ToString() +
                                     ") is greater than maximum constraint (" + SpeedLimits.Pan.Maximum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
                else if (lastPanSpeedLimitsValue < SpeedLimits.Pan.Minimum)
                {
                    string message = EndpointDescription + ": Pan speed limit value (" + lastPanSpeedLimitsValue.ToString() +
                                     ") is less than minimum constraint (" + SpeedLimits.Pan.Minimum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
            }
            if (lastTiltSpeedLimitsValue != SpeedLimits.Tilt.Value)
            {
                lastTiltSpeedLimitsValue = SpeedLimits.Tilt.Value;
                if (lastTiltSpeedLimitsValue > SpeedLimits.Tilt.Maximum)
                {
                    string message = EndpointDescription + ": Tilt speed limit value (" + lastTiltSpeedLimitsValue.ToString() +
                                     ") is greater than maximum constraint (" + SpeedLimits.Tilt.Maximum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
                else if (lastTiltSpeedLimitsValue < SpeedLimits.Tilt.Minimum)
                {
                    string message = EndpointDescription + ": Tilt speed limit value (" + lastTiltSpeedLimitsValue.ToString() +
                                     ") is less than minimum constraint (" + SpeedLimits.Tilt.Minimum.ToString() + ").";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Devices, message);
                }
            }
        }
        /// <summary>
        /// Update the virtual controller move status
        /// </summary>
        /// <param name="moveStatus">The move status to update</param>
        private void updateMoveStatus(bool moveStatus)
        {
            const String THIS = "::updateMoveStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, className + THIS);

            // The move status is stored before the steps below, which read it back through
            // MoveStatus.
            this.MoveStatus = moveStatus;

            if (DeviceResetInProgress)
            {
                // The flag is cleared by the first move status after a reset, so the follow-up
                // requests below are queued once per reset.
                DeviceResetInProgress = false;
                //  Always do Machine Status and Drive Detail Status after HL7 reset.
                if (PanTiltServoDrive != PanTiltServoDriveType.Amc)
                {
                    this.GetMachineStatus();
                    this.GetDriveDetailStatus();
                }
            }

            if (MoveStatus)
            {
                //  If the device is moving, we need to set a faster interval in the status timer.
                if (StatusTimerInterval != moxaStatusTimerIntervalWhileMoving)
                {
                    // The idle interval is saved before the faster one replaces it; this happens
                    // only on the switch, so a saved interval is not overwritten by the moving one
                    // on later responses.
                    moxaStatusTimerInterval = StatusTimerInterval;
                    StatusTimerInterval = moxaStatusTimerIntervalWhileMoving;
                    // Makes the first idle response after moving keep the fast rate; with an idle
                    // interval of 1000 and a moving one of 200, the first stopped response only
                    // clears this flag and the second restores 1000 and calls QueryStatus.
                    waitForOneMoreGetPositionAndMoveStatusResponse = true;
                }
            }
            else
            {

                // Once startup is complete and the device is stopped, speed limits that differ
                // from the desired ones are written back to the device.
                if ((PhysicsLimitType)SpeedLimits != desiredSpeedLimits && StartupComplete)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, TraceEventId.PanTiltControl, EndpointDescription + ": NxtDevice" + THIS + ": " +
                        "Setting speed limits to desired value. Current speed limits: " + SpeedLimits.ToString() + ", desired speed limits " + desiredSpeedLimits.ToString());
                    this.SetSpeedLimits(desiredSpeedLimits);
                }

                // Jog is reset to a new JogType whenever the device reports that it is not moving.
                Jog = new JogType();
                // True only while the interval is still below the saved idle one, so the restore
                // below happens once per stop.
                if (StatusTimerInterval < moxaStatusTimerInterval)
                {
                    if (waitForOneMoreGetPositionAndMoveStatusResponse)
                    {
                        waitForOneMoreGetPositionAndMoveStatusResponse = false;
                    }
                    else
                    {
                        StatusTimerInterval = this.moxaStatusTimerInterval;
                        QueryStatus();
                    }
                }
            }
        }
        /// <summary>
        /// Reads the version string from a firmware file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string getVersionStringFromMoxaFirmwareFile(string filePath)
        {
            const string THIS = className + "::getVersionStringFromMoxaFirmwareFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.NxtDevice, THIS);

            // An empty string is returned when no marker is found in the file.
            string version = String.Empty;
            long versionPosition = -1;
            // File.Open throws if the file is missing; FileShare.ReadWrite lets the file be read
            // while other handles have it open for writing.
            using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                //  Search the file for the version string start bytes.
                while (fileStream.Position < fileStream.Length)
                {
                    // The start of each candidate is kept, so the version text is later read from
                    // the first marker byte on.
                    long currentPosition = fileStream.Position;
                    int value = fileStream.ReadByte();
                    // The first byte may match either marker, and the second byte then picks which
                    // marker's remaining bytes are compared; on a mismatch the scan goes on after
                    // the last byte read, without stepping back.
                    if (value == atcdVersionStringStart[0] || value == rxdVersionStringStart[0])
                    {
                        value = fileStream.ReadByte();
                        if (value == atcdVersionStringStart[1])
                        {
                            value = fileStream.ReadByte();
                            if (value == atcdVersionStringStart[2])
                            {
                                value = fileStream.ReadByte();
                                if (value == atcdVersionStringStart[3])
                                {
                                    versionPosition = currentPosition;
                                    break;
                                }

                            }
                        }
                        else if (value == rxdVersionStringStart[1])
                        {
                            value = fileStream.ReadByte();
                            if (value == rxdVersionStringStart[2])
                            {
                                value = fileStream.ReadByte();
                                if (value == rxdVersionStringStart[3])
                                {
                                    versionPosition = currentPosition;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The version is read only when a marker was found at an offset greater than zero.
                if (versionPosition > 0)
                {
                    // Goes back to the marker start so the marker bytes are part of the eight
                    // bytes read.
                    fileStream.Seek(versionPosition, SeekOrigin.Begin);
                    // Eight bytes are read and only characters above 0x20 are kept, so spaces,
                    // NULs and control bytes are dropped; eight bytes ending in two NULs give six
                    // characters.
                    for (int i = 0; i < 8; i++)
                    {
                        var newChar = (Char)fileStream.ReadByte();
                        if (newChar > (Char)0x20)
                        {
                            version += newChar.ToString();
                        }
                    }
                }
            }

            // The result holds only the characters kept from the eight bytes, or an empty string
            // when no marker was found.
            return version;
        }
    }
}
