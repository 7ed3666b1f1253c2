/*
 * Response handlers for the pan/tilt device, each taking the remote end point, the parsed response
 * and the command that caused it. Most parse the response into a typed object and copy its values
 * into NxtDevice properties, which raises change notifications. Several then queue a follow-up
 * read so local state is refreshed from the device: soft limits, the Pelco port, the factory
 * origin and the position. The limit-switch handlers arm or stop the test timer, and the raw AMC
 * handler decodes drive current and health from hexadecimal reply text. Handlers that read the
 * command cast it to the expected command type.
 */
#region

using System;
using System.Net;
using CommonLibrary;
using CommonLibrary.Devices;
using MassNotificationLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

#endregion

namespace ObneVex.Devices {
    public partial class NxtDevice : NxtBoardControlledDevice {
        //****************************************************************************
        #region response handlers

        private void processGetStatusResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response,
            MoxaCommand command) {
            var getStatusResponse = new GetStatusResponse(response);

            // The last 20 raw status messages and their UTC arrival times are kept in two parallel
            // queues; dequeuing before enqueuing holds each queue at 20, so the 21st reply drops
            // the first.
            if (statusMessageLog.Count >= 20) statusMessageLog.Dequeue();
            statusMessageLog.Enqueue(response.Message);

            if (statusTimeStampLog.Count >= 20) statusTimeStampLog.Dequeue();
            statusTimeStampLog.Enqueue(DateTime.UtcNow);

            // updateErrorStatus runs only after move status, coordinates, machine status and both
            // drive details have been assigned from this reply; StartupComplete is then set on
            // every status reply, so the first one marks startup done.
            updateMoveStatus(getStatusResponse.MoveStatus);
            updateCoordinates(getStatusResponse.CoordinatesFloat, getStatusResponse.CoordinatesRaw);
            MachineStatus = getStatusResponse.MachineStatus;
            PanDriveDetailStatus = getStatusResponse.GetPanDriveDetailStatus(PanTiltServoDrive);
            TiltDriveDetailStatus = getStatusResponse.GetTiltDriveDetailStatus(PanTiltServoDrive);
            updateErrorStatus();
            StartupComplete = true;
        }

        private void
            processClearAllSetpointsResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            // Setpoints are cleared locally once the device confirms, and then listeners are told.
            clearSetpoints();
            OnPropertyChanged("Setpoints");
        }

        private void processClearAllSoftLimitsResponse(
            IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {

            // Local limits are replaced with all-zero values, then ReadAllSoftLimits requests the
            // device's actual values, which arrive in a later reply.
            softLimits.Clear();
            softLimits = CreateSoftLimits(0, 0, 0, 0);
            ReadAllSoftLimits();

            OnPropertyChanged("SoftLimits");
        }

        private void
            processImmediateStopResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            var immediateStopResponse = new ImmediateStopResponse(response);
            // MoveStatus is cleared at once, and a position and move-status query is queued so
            // that a later reply reports the actual state and position.
            MoveStatus = false;
            GetPositionAndMoveStatus();
        }

        private void
            processMotorStateResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            // The logged state comes from the sent command, not the reply. The cast throws if the
            // command is of another type, and a null command makes the State read throw
            // NullReferenceException.
            var motorStateCommand = (MotorStateCommand)command;
            string temp;
            if (motorStateCommand.State) temp = EndpointDescription + ": motors on";
            else temp = EndpointDescription + ": motors off";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice, temp);
        }

        private void
            processBrakeStateResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            // Follows the same pattern as the motor handler: the logged state comes from the
            // command that was sent.
            var brakeStateCommand = (BrakeStateCommand)command;
            string temp;
            if (brakeStateCommand.State) temp = EndpointDescription + ": brakes on";
            else temp = EndpointDescription + ": brakes off";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice, temp);
        }

        private void
            processFindLimitsResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            var findLimitsCommand = (FindLimitsCommand)command;

            // Maps the requested search to a test status; any value not listed maps to
            // Not_running.
            switch (findLimitsCommand.FindLimits) {
                case FindLimitsType.Find_both_pan_and_tilt_limits:
                    LimitsTestStatus =
                        LimitSwitchTestStatusType
                            .Finding_both_pan_and_tilt_limit_switches;
                    break;

                case FindLimitsType.Find_pan_limits:
                    LimitsTestStatus = LimitSwitchTestStatusType.Finding_pan_limit_switches;
                    break;

                case FindLimitsType.Find_tilt_limits:
                    LimitsTestStatus = LimitSwitchTestStatusType.Finding_tilt_limit_switches;
                    break;

                default:
                    LimitsTestStatus = LimitSwitchTestStatusType.Not_running;
                    break;
            }

            // The timer is armed only for an active search and only if it exists; both Enabled and
            // Start are set.
            if (LimitsTestStatus != LimitSwitchTestStatusType.Not_running)
                if (limitSwitchTestTimer != null) {
                    limitSwitchTestTimer.Enabled = true;
                    limitSwitchTestTimer.Start();
                }

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice,
                EndpointDescription + ": FindLimitsCommand");
        }

        private void
            processReadLimitsTestStatusResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            var readLimitsTestStatusResponse = new ReadLimitsTestStatusResponse(response);

            // While the device reports Test_running, the timer is armed again; any other status
            // ends the test through stopLimitsTest.
            if (readLimitsTestStatusResponse.Status ==
                ReadLimitsTestStatusResponse.ReadLimitsStatusType.Test_running) {
                if (limitSwitchTestTimer != null) {
                    limitSwitchTestTimer.Enabled = true;
                    limitSwitchTestTimer.Start();
                }
            }
            else {
                stopLimitsTest();
            }

            //deliver results (for debug or operator display)
            limitSwitches = readLimitsTestStatusResponse.Limits;
            // Results are stored first, each value is logged, and listeners are notified once at
            // the end.
            foreach (var value in limitSwitches)
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                    CommonLibrary.Debugging.MessageSources.NxtDevice,
                    EndpointDescription + ": Limit Switch: " + value.ToString());

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice,
                EndpointDescription + ": " + readLimitsTestStatusResponse.Status.ToString());

            OnPropertyChanged("LimitSwitches");
        }


        private void
            processSetPelcoPortResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            // After a set, the port is read back with GetPelcoPort rather than being taken from
            // the command.
            GetPelcoPort();
        }

        private void
            processGetPelcoPortResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            var getPelcoPortResponse = new GetPelcoPortResponse(response);
            PelcoPort = getPelcoPortResponse.PelcoPort;
        }

        //****************************************************************************
        // pan/tilt board diagnostics

        private void processSendRawAmcStringResponse(
            IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {

            // The command is taken with as, so a missing or differently typed command yields null
            // and lands in the second branch instead of throwing.
            var sendRawAmcStringResponse = new SendRawAmcStringResponse(response);
            var sendRawAmcStringCommand = command as SendRawAmcStringCommand;

            LastRawResponse = sendRawAmcStringResponse.RawResponse;

            string temp;

            // Branch order matters: empty replies and missing commands are handled before any
            // Substring call, and each Substring needs the reply to be long enough.
            if (string.IsNullOrEmpty(LastRawResponse))
                temp = EndpointDescription + ": empty raw AMC response: " +
                    sendRawAmcStringResponse.DriveNumber;
            else if (sendRawAmcStringCommand == null)
                temp = EndpointDescription + ": empty raw AMC command: " +
                       sendRawAmcStringResponse.DriveNumber;

            else if (sendRawAmcStringCommand.RawAmcCommand == AMC_DRIVE_CURRENT
                && LastRawResponse.StartsWith("02010001")) {
                //special processing for AMC_DRIVE_CURRENT response
                var rawCurrentString =
                    LastRawResponse.Substring(10, 2) + LastRawResponse.Substring(8, 2);
                // rawCurrentString puts characters 10-11 before 8-9, turning a little-endian byte
                // pair into hex text. If characters 8-11 are 0004, the text is 0400, which parses
                // to 1024 and gives 1024 / 409.6 = 2.5. FFFF parses as -1, unparsable text leaves
                // 0, and a reply shorter than 12 characters makes Substring throw.
                double current = 0;
                if (rawCurrentString != null) {
                    short tempShort = 0;
                    short.TryParse(rawCurrentString, System.Globalization.NumberStyles.HexNumber,
                        System.Globalization.CultureInfo.InvariantCulture, out tempShort);
                    current = tempShort / 409.6;
                }

                // Any drive number other than PanDrive is treated as tilt.
                if (sendRawAmcStringResponse.DriveNumber ==
                    PanTiltDriveNumberType.PanDrive) {
                    PanDriveCurrent = current;
                    temp = EndpointDescription + ": pan current: " + current;
                }
                else {
                    TiltDriveCurrent = current;
                    temp = EndpointDescription + ": tilt current: " + current;
                }
            }
            else if (sendRawAmcStringCommand.RawAmcCommand == AMC_FEEDBACK_HARDWARE_DIAGNOSTICS
                && LastRawResponse.StartsWith("02010004")) {
                //special processing for hardware diagnostics response

                temp = EndpointDescription;
                // Any drive number other than PanDrive is labelled tilt here as well.
                if (sendRawAmcStringResponse.DriveNumber == PanTiltDriveNumberType.PanDrive)
                    temp += "pan:";
                else temp += "tilt:";

                // sine wave
                temp += " sine: 0x" + LastRawResponse.Substring(10, 2) +
                        LastRawResponse.Substring(8, 2);

                // cosine wave
                temp += ", cosine: 0x" + LastRawResponse.Substring(14, 2) +
                        LastRawResponse.Substring(12, 2);

                // health
                var rawHealthString =
                    LastRawResponse.Substring(18, 2) + LastRawResponse.Substring(16, 2);
                // Health uses the same byte swap on characters 16-19 and is stored as the signed
                // value; for example, 1200 there becomes 0012, which is health 18, while the log
                // keeps the hex text. Fault reads characters 20-23, so this branch needs a reply
                // of at least 24 characters.
                double health = 0;
                if (rawHealthString != null) {
                    short tempShort = 0;
                    var result = short.TryParse(rawHealthString,
                        System.Globalization.NumberStyles.HexNumber,
                        System.Globalization.CultureInfo.InvariantCulture, out tempShort);
                    health = tempShort;
                }

                if (sendRawAmcStringResponse.DriveNumber == PanTiltDriveNumberType.PanDrive) {
                    PanDriveHealth = health;
                }
                else {
                    TiltDriveHealth = health;
                }

                temp += ", health: 0x" + rawHealthString;

                // fault
                temp += ", fault: 0x" + LastRawResponse.Substring(22, 2) +
                        LastRawResponse.Substring(20, 2);
            }
            else {
                // The fallback logs the drive, the command and the raw reply; it is reached only
                // with a non-null command.
                temp = EndpointDescription + ": raw AMC response: " +
                       sendRawAmcStringResponse.DriveNumber + ", " + sendRawAmcStringCommand.RawAmcCommand +
                       ": " + sendRawAmcStringResponse.RawResponse;
            }

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice, temp);
        }

        //***********************************************
                
        private void
            processGetExtendedVersionInformationResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            var extendedStatusResponse = new GetExtendedVersionInformationResponse(response);

            // The stored information is logged together with SerialNumber.
            ExtendedVersionInformation = extendedStatusResponse.ExtendedVersionInformation;
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice,
                EndpointDescription + ": " + SerialNumber + ": extended version information: " +
                ExtendedVersionInformation.ToString());
        }

        private void
            processSavePresentPositionAsFactoryOriginResponse(IPEndPoint remoteIpEndPoint, MoxaResponse response,
                MoxaCommand command) {
            // Both origin-changing replies trigger a read-back, so FactoryOriginRaw reflects the
            // value held by the device.
            ReadFactoryOrigin();
        }

        private void
            processSetFactoryOriginResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            ReadFactoryOrigin();
        }

        private void
            processReadFactoryOriginResponse(
                IPEndPoint remoteIpEndPoint, MoxaResponse response, MoxaCommand command) {
            var readFactoryOriginResponse = new ReadFactoryOriginResponse(response);
            if (readFactoryOriginResponse == null) {
                return;
            }

            // Only the raw pan and tilt values are kept; afterwards a position query is queued so
            // the current position is refreshed too.
            FactoryOriginRaw =
                new CoordinatesRawType(readFactoryOriginResponse.RawPan,
                    readFactoryOriginResponse.RawTilt);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,
                CommonLibrary.Debugging.MessageSources.NxtDevice,
                EndpointDescription + ": " + SerialNumber + ": factory origin " +
                FactoryOriginRaw.ToString());
            GetPositionAndMoveStatus();
        }
        #endregion response handlers
        //****************************************************************************

        private static byte[] atcdVersionStringStart = new byte[] { 0x52, 0x65, 0x76, 0x5f };
        /// <summary>
        /// Fixed four-byte prefixes, held in static fields so that every NxtDevice shares one copy.
        /// </summary>
        private static byte[] rxdVersionStringStart = new byte[] { 0x52, 0x58, 0x44, 0x2d };

        /// <summary>
        /// Not_running is -1, which keeps it apart from the three active search states 0 to 2 that
        /// processFindLimitsResponse picks from the requested FindLimitsType.
        /// </summary>
        public enum LimitSwitchTestStatusType {
            Not_running = -1,
            Finding_pan_limit_switches = 0,
            Finding_tilt_limit_switches = 1,
            Finding_both_pan_and_tilt_limit_switches = 2
        }

        /// <summary>
        /// Private outcome codes with implicit values 0 to 4, with Success last; being private,
        /// they can be used only inside NxtDevice.
        /// </summary>
        private enum MoxaFirmwareUpdateResultType {
            File_transfer_failure,
            Telnet_failure,
            Reconnect_failure,
            Unknown_failure,
            Success
        }
    }
}
