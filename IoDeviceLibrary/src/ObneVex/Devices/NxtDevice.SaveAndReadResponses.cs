/*
 * Handles each decoded reply from the pan-tilt unit. Each handler gets the endpoint, the raw
 * MoxaResponse and the paired MoxaCommand, which can be null. It wraps the raw response in a typed
 * response class and copies the decoded values into the device's state: setpoints, soft limits,
 * offset angle, speed, acceleration and deceleration limits, and status. Replies that shift the
 * coordinate frame send follow-up reads. The state these handlers share is OffsetAngleRaw, which
 * converts every soft limit, and the raw range tuples that the firmware revision reply selects.
 * During startup, the serial number and firmware reply starts reading setpoints, soft limits and
 * status, and the drive detail status reply marks startup complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Collections.ObjectModel;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;

using PanTiltLibrary.Protocol.Telvotec;
using PanTiltLibrary.Devices;

namespace ObneVex.Devices
{
    public partial class NxtDevice : NxtBoardControlledDevice, IPanTiltDevice 
    {
        #region Response processing

        /// <summary>
        /// Update local copy with response
        /// </summary>
        private void processSaveCoordinatesToSetpointResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            string text = className + "::processSaveCoordinatesToSetpointCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, text);

            // The typed response decodes a setpoint index and its coordinates. The index goes
            // straight into the setpoints List, so it must be below the list's Count or the
            // indexer throws ArgumentOutOfRangeException.
            SaveCoordinatesToSetpointResponse responseClass = new SaveCoordinatesToSetpointResponse(response);

            // Setpoints is raised only when the stored entry compares unequal with !=, so saving a
            // value equal to the stored one gives no notification.
            if (setpoints[responseClass.Setpoint] != responseClass.CoordinatesFloat)
            {
                setpoints[responseClass.Setpoint] = responseClass.CoordinatesFloat;
                string changeText = ": SaveCoordinatesToSetpointResponse: Setpoint: " + setpoints[responseClass.Setpoint].ToString();

                OnPropertyChanged("Setpoints");
            }
        }

        /// <summary>
        /// Update local copy with response
        /// </summary>
        private void processSavePresentPositionAsSoftLimitResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            string text = className + "::processSavePresentPositionAsSoftLimitCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, text);

            SavePresentPositionAsSoftLimitResponse responseClass = new SavePresentPositionAsSoftLimitResponse(response);
            // Nothing from this response is stored. Only its axis and direction are used, passed
            // to ReadSoftLimit so that this one limit is requested from the device again.
            ReadSoftLimit(responseClass.AxisAndDirection);
        }

        /// <summary>
        /// Update local copy with response
        /// </summary>
        private void processSavePresentPositionAsOffsetCenterResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            string text = className + "::processSavePresentPositionAsOffsetCenterCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, text);

            // Soft limits are converted with OffsetAngleRaw when their responses are handled, so
            // the offset, every soft limit, the position and every setpoint are requested again
            // after the offset center moves.
            ReadOffsetAngle();
            ReadAllSoftLimits();
            GetPositionAndMoveStatus();
            readAllSetpointCoordinates();
        }

        /// <summary>
        /// Update local copy with response
        /// </summary>
        private void processOffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            string text = className + "::processOffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, text);

            OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse responseClass = new OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse(response);

            // Both forms are decoded against the offset raw range chosen in
            // processGetMachineSerialNumberAndFirmwareRevisionResponse, so they depend on that
            // response having been handled first.
            OffsetAngle = responseClass.GetCoordinatesFloat(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan, OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);
            OffsetAngleRaw = responseClass.GetCoordinatesRaw(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan, OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);

            string changeText = ": OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand: OffsetAngleRaw: " + OffsetAngleRaw.ToString();

            // The offset just stored is then read back from the device, together with the values
            // that depend on it, using the same four requests as after saving the present position
            // as offset center.
            ReadOffsetAngle();
            ReadAllSoftLimits();
            GetPositionAndMoveStatus();
            readAllSetpointCoordinates();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSaveEnteredValueToSoftLimitResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            string text = className + "::processSaveEnteredValueToSoftLimitCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, text);

            SaveEnteredValueAsSoftLimitResponse responseClass = new SaveEnteredValueAsSoftLimitResponse(response);
            // The raw limit is converted relative to the OffsetAngleRaw held at this moment, so
            // the result depends on the latest offset response having been processed.
            SoftLimitType newSoftLimit = responseClass.GetSoftLimit(OffsetAngleRaw);

            // The list is indexed by the integer value of the axis direction. The entry must
            // already exist, because the List indexer throws ArgumentOutOfRangeException for an
            // index at or past Count.
            if (softLimits[(int)responseClass.AxisAndDirection] != newSoftLimit)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": soft limit change: old=" + softLimits[(int)responseClass.AxisAndDirection].ToString() + ", new=" + newSoftLimit.ToString()); 

                // The existing entry is updated in place with UpdateProperties rather than
                // replaced by newSoftLimit. Only the direction, the raw angle and the current
                // offset are passed to it.
                softLimits[(int)responseClass.AxisAndDirection].UpdateProperties(responseClass.AxisAndDirection, newSoftLimit.AngleRaw, OffsetAngleRaw);

                OnPropertyChanged("SoftLimits");
            }

            string text2 = ": SaveEnteredValueAsSoftLimitResponse: soft limit direction: " + newSoftLimit.AxisDirection.ToString() + ", value: " + newSoftLimit.AngleFloat.ToString();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadSoftLimitResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            ReadSoftLimitResponse responseClass = new ReadSoftLimitResponse(response);
            SoftLimitType newSoftLimit = responseClass.GetSoftLimit(OffsetAngleRaw);

            // An index at or past Count means no entry exists for this direction yet, so a new one
            // is built from the current raw bounds and inserted. List.Insert accepts an index up
            // to Count: with Count 2, index 2 appends, while index 3 throws
            // ArgumentOutOfRangeException.
            if (softLimits.Count <= (int)newSoftLimit.AxisDirection)
            {
                // Bounds are passed in the order pan maximum, pan minimum, tilt maximum, tilt
                // minimum, the same as when all soft limits are rebuilt.
                SoftLimitType newSoftLimit2 = new SoftLimitType(SoftlimitMaximumRaw.Pan,
                                                                SoftlimitMinimumRaw.Pan,
                                                                SoftlimitMaximumRaw.Tilt,
                                                                SoftlimitMinimumRaw.Tilt);
                newSoftLimit2.UpdateProperties(newSoftLimit.AxisDirection, newSoftLimit.AngleRaw, OffsetAngleRaw);
                softLimits.Insert((int)newSoftLimit.AxisDirection, newSoftLimit2);

                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": soft limit added: " + newSoftLimit2.ToString());
            }
            else
            {
                // For an existing entry the change is traced only when it differs. The update and
                // the SoftLimits notification below run on every read, unlike
                // processSaveEnteredValueToSoftLimitResponse, which does both only on a
                // difference.
                if (softLimits[(int)newSoftLimit.AxisDirection] != newSoftLimit)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": soft limit change: old=" + softLimits[(int)newSoftLimit.AxisDirection].ToString() + ", new=" + newSoftLimit.ToString());
                }

                softLimits[(int)newSoftLimit.AxisDirection].UpdateProperties(newSoftLimit.AxisDirection, newSoftLimit.AngleRaw, OffsetAngleRaw);
            }

            string changeText = ": ReadSoftLimitResponse: SoftLimit: " + newSoftLimit.ToString();

            OnPropertyChanged("SoftLimits");
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadSetpointCoordinatesResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            ReadSetpointCoordinatesResponse responseClass = new ReadSetpointCoordinatesResponse(response);

            // Same rule as for a saved setpoint: a value is stored and announced only when it
            // differs from the stored one.
            if (setpoints[responseClass.SetpointNumber] != responseClass.CoordinatesFloat)
            {
                setpoints[responseClass.SetpointNumber] = responseClass.CoordinatesFloat;
                string changeText = ": ReadSetpointCoordinatesResponse: Setpoints: " + setpoints[responseClass.SetpointNumber].ToString();

                OnPropertyChanged("Setpoints");
            }
        }

        /// <summary>
        /// Update local copy with response
        /// </summary>
        private void processReadOffsetAngleResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            ReadOffsetAngleResponse responseClass = new ReadOffsetAngleResponse(response);

            // Float and raw forms are decoded against the same offset raw range. No notification
            // is raised here, and the soft limit handlers read OffsetAngleRaw afterwards when
            // converting limits.
            OffsetAngle = responseClass.GetCoordinatesFloat(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan, OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);
            OffsetAngleRaw = responseClass.GetCoordinatesRaw(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan, OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);

            string changeText = ": ReadOffsetAngleResponse: OffsetAngleRaw: " + OffsetAngleRaw.ToString();
        }
        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadInvertedStatusResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            ReadInvertedStatusResponse responseClass = new ReadInvertedStatusResponse(response);

            // The reported status is copied as is, and nothing else is requested, unlike
            // processSetPanAndTiltAxisInversionResponse.
            InvertedStatus = responseClass.InvertedStatus;

            string changeText = ": ReadInvertedStatusResponse: InvertedStatus: " + InvertedStatus.ToString();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processGetPositionAndMoveStatusResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // The two logs keep only the 20 newest status messages and their UTC receive times. At
            // 20 entries the oldest is dequeued before the new one is added, so the count goes 20,
            // 19, 20. Both queues are trimmed and filled together, which keeps their entries
            // paired by position.
            if (statusMessageLog.Count >= 20)
            {
                statusMessageLog.Dequeue();
            }
            statusMessageLog.Enqueue(response.Message);

            if (statusTimeStampLog.Count >= 20)
            {
                statusTimeStampLog.Dequeue();
            }
            statusTimeStampLog.Enqueue(DateTime.UtcNow);

            GetPositionAndMoveStatusResponse responseClass = new GetPositionAndMoveStatusResponse(response);

            // Move status and coordinates come from the same decoded response, and the move status
            // is applied first.
            updateMoveStatus(responseClass.MoveStatus);
            updateCoordinates(responseClass.CoordinatesFloat, responseClass.CoordinatesRaw);
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processGetMachineStatusResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            GetMachineStatusResponse responseClass = new GetMachineStatusResponse(response);

            // updateErrorStatus runs after machine status is stored here and again after drive
            // detail status is stored, so it is recomputed whenever either arrives.
            MachineStatus = responseClass.MachineStatus;

            updateErrorStatus();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processGetMachineSerialNumberAndFirmwareRevisionResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            GetMachineSerialNumberAndFirmwareRevisionResponse responseClass = new GetMachineSerialNumberAndFirmwareRevisionResponse(response);

            SerialNumber = responseClass.SerialNumber;
            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": Pan-Tilt serial #: " + SerialNumber);

            FirmwareRevision = responseClass.FirmwareRevision;

            // result starts true and selects the range constants. Major 2 with any Minor, or Major
            // 1 with Minor 6 or above, takes the NXT constants and clears result. Major 1 with
            // Minor 5, or Major 0, keeps result true and gets the 1000RX constants below.
            bool result = true;
            if (Major > 1 ||
                (Major == 1 && Minor >= 6))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, EndpointDescription + ": Unknown pan-tilt firmware revision string: \"" + FirmwareRevision + "\". Defaulting to elmo drive.");

                // Both branches set the same servo drive type and clear
                // InternalIpPortPingResponseIsValid. They differ only in which raw bounds and
                // physics maximums end up applied.
                InternalIpPortPingResponseIsValid = false;

                PanTiltServoDrive = PanTiltLibrary.Devices.PanTiltServoDriveType.Clearpath_SC;

                // These soft limit and offset raw bounds are the ones later used to decode offset
                // angles and to build soft limit entries, so those results depend on this
                // response.
                SoftlimitMaximumRaw = new PanTiltTuple<Int32, Int32>(softlimitRawPanMaximumNXT, softlimitRawTiltMaximumNXT);
                SoftlimitMinimumRaw = new PanTiltTuple<Int32, Int32>(softlimitRawPanMinimumNXT, softlimitRawTiltMinimumNXT);

                OffsetMaximumRaw = new PanTiltTuple<Int32, Int32>(offsetRawPanMaximumNXT, offsetRawTiltMaximumNXT);
                OffsetMinimumRaw = new PanTiltTuple<Int32, Int32>(offsetRawPanMinimumNXT, offsetRawTiltMinimumNXT);

                SpeedMaximum = new PanTiltTuple<float, float>(speedPanMaximumNXT, speedTiltMaximumNXT);

                AccelerationMaximum = new PanTiltTuple<float, float>(accelerationPanMaximumNXT, accelerationTiltMaximumNXT);
                DecelerationMaximum = new PanTiltTuple<float, float>(decelerationPanMaximumNXT, decelerationTiltMaximumNXT);

                result = false;
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, EndpointDescription + ": Unknown pan-tilt firmware revision string: \"" + FirmwareRevision + "\". Defaulting to elmo drive.");

                InternalIpPortPingResponseIsValid = false;

                PanTiltServoDrive = PanTiltLibrary.Devices.PanTiltServoDriveType.Clearpath_SC;
            }

            if (result)
            {
                SoftlimitMaximumRaw = new PanTiltTuple<Int32, Int32>(softlimitRawPanMaximum1000RX, softlimitRawTiltMaximum1000RX);
                SoftlimitMinimumRaw = new PanTiltTuple<Int32, Int32>(softlimitRawPanMinimum1000RX, softlimitRawTiltMinimum1000RX);

                OffsetMaximumRaw = new PanTiltTuple<Int32, Int32>(offsetRawPanMaximum1000RX, offsetRawTiltMaximum1000RX);
                OffsetMinimumRaw = new PanTiltTuple<Int32, Int32>(offsetRawPanMinimum1000RX, offsetRawTiltMinimum1000RX);

                SpeedMaximum = new PanTiltTuple<float, float>(speedPanMaximum1000RX, speedTiltMaximum1000RX);

                AccelerationMaximum = new PanTiltTuple<float, float>(accelerationPanMaximum1000RX, accelerationTiltMaximum1000RX);
                DecelerationMaximum = new PanTiltTuple<float, float>(decelerationPanMaximum1000RX, decelerationTiltMaximum1000RX);
            }

            // During startup this reply sends the follow-up reads. StartupComplete is set only in
            // processGetDriveDetailStatusResponse, so a second serial and firmware reply that
            // arrives before then repeats these reads.
            if (!StartupComplete)
            {
                readAllSetpointCoordinates();
                ReadAllSoftLimits();
                QueryStatus();
            }
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSetMachineSerialNumberResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // Reading serial number and firmware again also re-runs the firmware-dependent range
            // selection.
            GetMachineSerialNumberAndFirmwareRevision();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processPerformResetAndSelfTestResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // After reset and self-test, only the status is queried again.
            QueryStatus();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSetMachineSpeedLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            SetMachineSpeedLimitsResponse responseClass = new SetMachineSpeedLimitsResponse(response);

            string commandText = string.Empty;
            // A null command means the response came with no paired request. The speed limits the
            // device reports then become the desired limits, taken as a Clone() of the response's
            // value. With a command present, the desired limits are left unchanged.
            if (command == null)
            {
                commandText = ", <null>";
                desiredSpeedLimits = responseClass.SpeedLimits.Clone();
            }
            else
            {
                commandText = ", " + command.Message;
            }

            string text = ": SetMachineSpeedLimitsResponse: SpeedLimits: " + SpeedLimits.ToLongString() + commandText;

            // updateSpeedLimits receives the whole response in both cases.
            updateSpeedLimits(responseClass);
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSetMachineAccelerationLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            SetMachineAccelerationLimitsResponse responseClass = new SetMachineAccelerationLimitsResponse(response);

            // The pan and tilt values are cast to int, so fractional values are truncated toward
            // zero (0.9 becomes 0). They are then paired with the acceleration maximums selected
            // from the firmware revision.
            MachineAccelerationLimits = responseClass.PhysicsLimitProperty;
            AccelerationLimits = new AccelerationLimitsType((int)responseClass.AccelerationLimits.Pan, AccelerationMaximum.Pan,
                                                            (int)responseClass.AccelerationLimits.Tilt, AccelerationMaximum.Tilt);

            string commandText = string.Empty;
            if (command == null)
            {
                commandText = ", <null>";
            }
            else
            {
                commandText = ", " + command.Message;
            }
            string text = ": SetMachineAccelerationLimitsResponse: AccelerationLimits: " + AccelerationLimits.ToLongString() + commandText;

            // A limit of zero or less after the cast is only traced at Critical level; the value
            // is still kept.
            if ((int)AccelerationLimits.Pan <= 0 || (int)AccelerationLimits.Tilt <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 1, EndpointDescription + text + ": ACCELERATION <= 0!!!!!!!!!!!!!!");
            }
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadMachineNameResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            ReadMachineNameResponse responseClass = new ReadMachineNameResponse(response);
            MachineName = responseClass.MachineName;
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadMachineSpeedLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // Same handling as a set speed limits response: a null command copies the reported
            // limits into the desired limits.
            ReadMachineSpeedLimitsResponse responseClass = new ReadMachineSpeedLimitsResponse(response);

            string commandText = string.Empty;
            if (command == null)
            {
                commandText = ", <null>";
                desiredSpeedLimits = responseClass.SpeedLimits.Clone();
            }
            else
            {
                commandText = ", " + command.Message;
            }

            string text = ": ReadMachineSpeedLimitsResponse: SpeedLimits: " + SpeedLimits.ToLongString() + commandText;

            updateSpeedLimits(responseClass);
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadMachineAccelerationLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // Decoded the same way as a set acceleration limits response, including the int cast
            // and the check for zero or less.
            ReadMachineAccelerationLimitsResponse responseClass = new ReadMachineAccelerationLimitsResponse(response);

            MachineAccelerationLimits = responseClass.PhysicsLimitProperty;
            AccelerationLimits = new AccelerationLimitsType((int)responseClass.AccelerationLimits.Pan, AccelerationMaximum.Pan,
                                                            (int)responseClass.AccelerationLimits.Tilt, AccelerationMaximum.Tilt);

            string commandText = string.Empty;
            if (command == null)
            {
                commandText = ", <null>";
            }
            else
            {
                commandText = ", " + command.Message;
            }
            string text = ": ReadMachineAccelerationLimitsResponse: AccelerationLimits: " + AccelerationLimits.ToLongString() + commandText;

            if ((int)AccelerationLimits.Pan <= 0 || (int)AccelerationLimits.Tilt <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 1, EndpointDescription + text + ": ACCELERATION <= 0!!!!!!!!!!!!!!");
            }
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processGetDriveDetailStatusResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            GetDriveDetailStatusResponse responseClass = new GetDriveDetailStatusResponse(response);

            PanDriveDetailStatus = responseClass.GetPanDriveDetailStatus(PanTiltServoDrive);
            TiltDriveDetailStatus = responseClass.GetTiltDriveDetailStatus(PanTiltServoDrive);

            updateErrorStatus();

            StartupComplete = true;
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processReadMachineDecelerationLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            ReadMachineDecelerationLimitsResponse responseClass = new ReadMachineDecelerationLimitsResponse(response);

            // Decoded like acceleration and paired with DecelerationMaximum, but no check for zero
            // or negative values follows.
            MachineDecelerationLimits = responseClass.PhysicsLimitProperty;
            DecelerationLimits = new AccelerationLimitsType((int)responseClass.DecelerationLimits.Pan, DecelerationMaximum.Pan,
                                                            (int)responseClass.DecelerationLimits.Tilt, DecelerationMaximum.Tilt);

            string commandText = string.Empty;
            if (command == null)
            {
                commandText = ", <null>";
            }
            else
            {
                commandText = ", " + command.Message;
            }
            string text = ": ReadMachineDecelerationLimitsResponse: DecelerationLimits: " + DecelerationLimits.ToLongString() + commandText;
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSetMachineDecelerationLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // Same decoding as a read deceleration limits response.
            SetMachineDecelerationLimitsResponse responseClass = new SetMachineDecelerationLimitsResponse(response);

            MachineDecelerationLimits = responseClass.PhysicsLimitProperty;
            DecelerationLimits = new AccelerationLimitsType((int)responseClass.DecelerationLimits.Pan, DecelerationMaximum.Pan,
                                                            (int)responseClass.DecelerationLimits.Tilt, DecelerationMaximum.Tilt);

            string commandText = string.Empty;
            if (command == null)
            {
                commandText = ", <null>";
            }
            else
            {
                commandText = ", " + command.Message;
            }
            string text = ": SetMachineDecelerationLimitsResponse: DecelerationLimits: " + DecelerationLimits.ToLongString() + commandText;
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSetPanAndTiltAxisInversionResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            SetPanAndTiltAxisInversionResponse responseClass = new SetPanAndTiltAxisInversionResponse(response);

            // Inversion is taken from the response rather than from the command, and then a new
            // position and move status is requested.
            InvertedStatus = responseClass.InvertedStatus;

            string changeText = ": SetPanAndTiltAxisInversionResponse: InvertedStatus: " + InvertedStatus.ToString();

            GetPositionAndMoveStatus();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processClearOffsetCenterResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            // Same follow-up reads as after moving the offset center, but here setpoints are
            // requested before position.
            ReadOffsetAngle();
            ReadAllSoftLimits();
            readAllSetpointCoordinates();
            GetPositionAndMoveStatus();
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processSendRawElmoStringResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            string text = string.Empty;

            SendRawElmoStringResponse responseClass = new SendRawElmoStringResponse(response);

            LastRawResponse = responseClass.RawResponse;

            // Only a non-empty response containing IQ is parsed as a drive current; any other raw
            // response is just traced together with its command.
            if (!string.IsNullOrEmpty(LastRawResponse) && LastRawResponse.Contains("IQ"))
            {
                // The current is the fourth semicolon-separated field, so for "a;b;c;1.25" it is
                // 1.25. With fewer than four fields, or with text that double.TryParse cannot read
                // in the current culture, tmp stays 0 and 0 is stored.
                string[] splitResponse = LastRawResponse.Split(new char[] { ';' });

                double tmp = 0;
                if (splitResponse != null &&
                    splitResponse.Length > 3)
                {
                    double.TryParse(splitResponse[3], out tmp);
                }

                // Any drive number other than PanDrive is stored as the tilt current.
                if (responseClass.DriveNumber == PanTiltDriveNumberType.PanDrive)
                {
                    PanDriveCurrent = tmp;

                    text = EndpointDescription + ": pan current: " + tmp.ToString();
                }
                else
                {
                    TiltDriveCurrent = tmp;

                    text = EndpointDescription + ": tilt current: " + tmp.ToString();
                }
            }
            else
            {
                // This path casts the paired command to SendRawElmoStringCommand so the trace can
                // show the raw command text.
                text = EndpointDescription + ": raw ELMO response: " + responseClass.DriveNumber.ToString() + ", " + ((SendRawElmoStringCommand)command).RawElmoCommand + ": " + responseClass.RawResponse;
            }

            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, text);
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processGetAllSetpointsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            GetAllSetpointsResponse responseClass = new GetAllSetpointsResponse(response);

            List<CoordinatesFloatType> newValue = responseClass.GetFloatingPointSetpoinst();

            // A change is assumed when either list is null or the counts differ, such as 3 stored
            // and 4 received. Otherwise the entries are compared by index with !=, and the loop
            // stops at the first difference.
            bool valueChanged = false;
            if (setpoints == null ||
                newValue == null ||
                setpoints.Count != newValue.Count)
            {
                valueChanged = true;
            }
            else
            {
                for (int ii = 0; ii < setpoints.Count; ii++)
                {
                    if (setpoints[ii] != newValue[ii])
                    {
                        valueChanged = true;
                        break;
                    }
                }
            }

            // setpoints is replaced from a fresh call on every response, changed or not; only the
            // notification depends on valueChanged.
            setpoints = responseClass.GetFloatingPointSetpoinst();

            string text = ": GetAllSetpointsResponse";
            if (valueChanged)
            {
                OnPropertyChanged("Setpoints");
            }
        }

        /// <summary>
        /// Processing response
        /// </summary>
        private void processGetAllSoftLimitsResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command)
        {
            GetAllSoftLimitsResponse responseClass = new GetAllSoftLimitsResponse(response);

            // All limits are decoded against the current OffsetAngleRaw, the same as a single soft
            // limit read.
            ReadOnlyCollection<SoftLimitType> newValue = responseClass.GetSoftLimits(OffsetAngleRaw);

            if (softLimits == null)
            {
                // A new list gets a capacity equal to the number of AxisDirectionType names. In
                // every case the list is then cleared, so its entries are rebuilt from this
                // response alone.
                string[] names = Enum.GetNames(typeof(AxisDirectionType));
                softLimits = new List<SoftLimitType>(names.Length);
            }
            softLimits.Clear();

            // Valid boundaries from the device replace the firmware defaults before the loop. Each
            // rebuilt limit is then clamped to them. The pan maximum comes from Clockwise and the
            // minimum from Counterclockwise, and tilt uses Up and Down the same way.
            if (responseClass.SoftLimitBoundariesAreValid)
            {
                SoftlimitMaximumRaw = new PanTiltTuple<Int32, Int32>(newValue[(int)AxisDirectionType.Clockwise].AngleRaw.Maximum, newValue[(int)AxisDirectionType.Up].AngleRaw.Maximum);
                SoftlimitMinimumRaw = new PanTiltTuple<Int32, Int32>(newValue[(int)AxisDirectionType.Counterclockwise].AngleRaw.Minimum, newValue[(int)AxisDirectionType.Down].AngleRaw.Minimum);
            }
            
            // Each entry is rebuilt with the current raw bounds and inserted at its direction's
            // integer value. Starting from an empty list, entries in the order 0, 1, 2, 3 are each
            // appended, but an index above the current Count makes List.Insert throw.
            foreach (SoftLimitType softLimit in newValue)
            {
                SoftLimitType newSoftLimit = new SoftLimitType(SoftlimitMaximumRaw.Pan, 
                                                               SoftlimitMinimumRaw.Pan, 
                                                               SoftlimitMaximumRaw.Tilt,
                                                               SoftlimitMinimumRaw.Tilt);
                newSoftLimit.UpdateProperties(softLimit.AxisDirection, softLimit.AngleRaw, OffsetAngleRaw);

                softLimits.Insert((int)softLimit.AxisDirection, newSoftLimit);

                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": SoftLimit: " + softLimit.ToString());
            }

            if (softLimits == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, EndpointDescription + ": this.SoftLimits == null");
                softLimits = CreateSoftLimits(0, 0, 0, 0);
            }
            // Any count other than exactly four replaces the list with CreateSoftLimits(0, 0, 0,
            // 0) and logs a warning.
            if (softLimits.Count != 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, EndpointDescription + ": this.SoftLimits.Count != 4");
                softLimits = CreateSoftLimits(0, 0, 0, 0);
            }

            string changeText = ": GetAllSoftLimitsResponse";

            // SoftLimits is raised on every full read, changed or not. After that, the current
            // offset coordinates are passed to updateCoordinates again.
            OnPropertyChanged("SoftLimits");

            updateCoordinates(OffsetCoordinates, OffsetCoordinatesRaw);
        }
        #endregion Response processing
    }
}
