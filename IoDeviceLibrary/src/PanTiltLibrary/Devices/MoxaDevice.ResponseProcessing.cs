/*
 * Turns each completed command's reply into updates of this device object's cached state: the
 * moving flag and position, setpoints, soft limits, origin offsets, speed, acceleration and
 * deceleration limits, drive and machine status, firmware-dependent bounds, and raw drive
 * readings. ProcessReceivedMessage first raises OnDeviceMessageReceived. It stops there for user
 * commands, and for refused replies other than raw drive strings; otherwise it dispatches on
 * CommandCode. Many cases issue follow-up requests such as GetPositionAndMoveStatus,
 * ReadAllSoftLimits or ReadOffsetAngle, and the replies to those are handled by other cases of the
 * same switch. Collection changes are announced through OnPropertyChanged. Any exception thrown
 * inside the try block is logged and swallowed, and state already changed before the throw stays
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;


using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;


using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
    {

        /// <summary>
        /// Receives a command whose Response has already been filled in. The method takes no lock
        /// of its own while it reads and writes the shared fields: MoveStatus, setpoints,
        /// softLimits, the status queues and the bound tuples.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            // This name is added to className or EndpointDescription in every trace the method
            // writes, including the exception trace at the end, so all of its log lines can be
            // grouped by it.
            string functionName = "::ProcessReceivedMessage";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  16,
                                  className + functionName);

            // deviceMessage starts as the raw response text. Most cases overwrite it, but the
            // firmware warnings in the serial-number case still carry this text, because nothing
            // before them reassigns it. This line and its trace run before the try block, so an
            // exception from reading command.Response.Message reaches the caller instead of the
            // catch below.
            string deviceMessage = ": Response = " + command.Response.Message;
            Debugging.TRACE_EVENT(TraceEventType.Information,
                                  8,
                                  EndpointDescription + ": MoxaDevice" + functionName +
                                  deviceMessage);

            try
            {
                // The as cast yields null when the reply is not a MoxaResponse. In that case the
                // first member access on response further down throws, and the catch at the end
                // logs the exception.
                MoxaResponse response = command.Response as MoxaResponse;

                // Listeners get every reply at this point, before any filtering. That includes
                // user-command replies and refused replies, which are not processed any further.
                OnDeviceMessageReceived(response);

                // A user command's reply changes no cached value, and it returns before the
                // acknowledge check. A custom command therefore never produces the non-acknowledge
                // warning and never alters MoveStatus, limits or setpoints.
                if (command.IsUserCommand)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          8,
                                          EndpointDescription + ": MoxaDevice" +
                                          "::ProcessReceivedMessage: custom command response received.");
                    return;
                }

                // Refused raw Elmo and raw AMC string replies fall through to their normal cases,
                // so their raw text still reaches LastRawResponse. Every other refused reply only
                // logs a warning and returns.
                if (!response.IsAcknowledge)
                {
                    switch (response.CommandCode)
                    {
                        case MoxaResponse.moxaSendRawElmoStringResponse:
                        case MoxaResponse.moxaSendRawAmcStringResponse:
                            break;
                        default:
                            deviceMessage = ": MOXA sent non-acknowledge response (while ";
                            // The warning records whether MoveStatus was set when the refusal
                            // arrived. The resulting text reads, for example, "(while moving) to
                            // the following command: ...".
                            if (MoveStatus)
                            {
                                deviceMessage = deviceMessage + "moving";
                            }
                            else
                            {
                                deviceMessage = deviceMessage + "stopped";
                            }
                            // Both command.ToString() and command.Message are appended, so the log
                            // shows the command object and the text that was sent.
                            deviceMessage = deviceMessage + ") to the following command: " + command.ToString() + ", " + command.Message;
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                  4,
                                                  EndpointDescription + ": MoxaDevice" + functionName + deviceMessage);
                            // Returning here leaves every cached value as it was. A refused move,
                            // for example, never sets MoveStatus.
                            return;
                    }
                }

                // Each case builds a typed response from the generic one. Any exception from those
                // constructors, from an out-of-range index or from a failed cast ends processing
                // in the catch, and no later step of that case runs.
                switch (response.CommandCode)
                {
                    case MoxaResponse.moxaJogResponse:
                        // JogResponse is given MachineSpeedLimits along with the reply, so the Jog
                        // it yields depends on the machine speed limits stored when this reply is
                        // handled.
                        JogResponse jogResponse = new JogResponse(response, MachineSpeedLimits);
                        Jog = jogResponse.Jog;
                        deviceMessage = ": JogResponse: Jog: " + Jog.ToString();
                        // A jog of pan 0, tilt 3 sets MoveStatus. A jog of 0, 0 leaves MoveStatus
                        // as it was, because this case only ever sets it to true. The status cases
                        // further down hand the device's own move status to updateMoveStatus.
                        if ((Jog.Pan != 0) || (Jog.Tilt != 0))
                        {
                            MoveStatus = true;
                        }
                        // Every motion reply ends with GetPositionAndMoveStatus. The flag set just
                        // above is a guess from the target alone, and the position/move-status
                        // reply case passes the reported status on to updateMoveStatus.
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaMoveToCoordinatesResponse:
                        MoveToCoordinatesResponse moveToCoordinatesResponse = new MoveToCoordinatesResponse(response);
                        // The raw target is compared with the current raw position, axis by axis.
                        // A target of 100/0 while at 100/0 leaves MoveStatus untouched; a target
                        // of 100/50 sets it.
                        if ((moveToCoordinatesResponse.RawPan != OffsetCoordinatesRaw.Pan)
                        || (moveToCoordinatesResponse.RawTilt != OffsetCoordinatesRaw.Tilt))
                        {
                            MoveStatus = true;
                        }
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaMoveToSetpointResponse:
                        MoveToSetpointResponse moveToSetpointResponse = new MoveToSetpointResponse(response);
                        // The setpoint number from the reply indexes Setpoints directly. A number
                        // outside the list throws into the catch, and in that case no position
                        // request is issued. The comparison uses the float coordinates, not the
                        // raw ones.
                        if (Setpoints[moveToSetpointResponse.Setpoint].Pan != OffsetCoordinates.Pan
                        || Setpoints[moveToSetpointResponse.Setpoint].Tilt != OffsetCoordinates.Tilt)
                        {
                            MoveStatus = true;
                        }
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaMoveIncrementallyByAnglesResponse:
                        MoveIncrementallyByAnglesResponse moveIncrementallyByAnglesResponse
                            = new MoveIncrementallyByAnglesResponse(response);
                        // This uses the same raw-coordinate test as the absolute move, applied to
                        // the RawPan and RawTilt this response carries.
                        if ((moveIncrementallyByAnglesResponse.RawPan != OffsetCoordinatesRaw.Pan)
                        || (moveIncrementallyByAnglesResponse.RawTilt != OffsetCoordinatesRaw.Tilt))
                        {
                            MoveStatus = true;
                        }
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaMoveToSetpointHomeResponse:
                        MoveToSetpointHomeResponse moveToSetpointHomeResponse = new MoveToSetpointHomeResponse(response);
                        // Index 0 of Setpoints is the home position. Going home counts as a move
                        // unless the current float coordinates already equal it on both axes.
                        if (Setpoints[0].Pan != OffsetCoordinates.Pan
                        || Setpoints[0].Tilt != OffsetCoordinates.Tilt)
                        {
                            MoveStatus = true;
                        }
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaRestoreDefaultsResponse:
                        // MoveStatus becomes true unless OffsetCoordinates are already 0 on both
                        // pan and tilt.
                        if ((OffsetCoordinates.Pan != 0) || (OffsetCoordinates.Tilt != 0))
                        {
                            MoveStatus = true;
                        }
                        GetPositionAndMoveStatus();
                        // The flag is cleared on the first reply that finds it set, so the Stop
                        // trace "defaults restored" is written once for each time the flag is
                        // raised.
                        if (restoringDefaults == true)
                        {
                            restoringDefaults = false;
                            Debugging.TRACE_EVENT(TraceEventType.Stop,
                                                  512,
                                                  EndpointDescription + ": defaults restored.");
                        }
                        break;
                    case MoxaResponse.moxaSavePresentPositionToSetpointResponse:
                        SavePresentPositionToSetpointResponse savePresentPositionToSetpointResponse
                            = new SavePresentPositionToSetpointResponse(response);
                        // The stored setpoint is not written from this reply.
                        // ReadSetpointCoordinates is issued for that setpoint number, and the
                        // read-setpoint case stores whatever the device reports.
                        ReadSetpointCoordinates(savePresentPositionToSetpointResponse.Setpoint);
                        break;
                    case MoxaResponse.moxaSaveCoordinatesToSetpointResponse:
                        SaveCoordinatesToSetpointResponse saveCoordinatesToSetpointResponse
                            = new SaveCoordinatesToSetpointResponse(response);
                        // The list entry is replaced, and Setpoints is announced, only when the
                        // saved coordinates differ from the cached ones. Saving identical
                        // coordinates raises no change notification.
                        if (setpoints[saveCoordinatesToSetpointResponse.Setpoint] != saveCoordinatesToSetpointResponse.CoordinatesFloat)
                        {
                            setpoints[saveCoordinatesToSetpointResponse.Setpoint]
                                = saveCoordinatesToSetpointResponse.CoordinatesFloat;
                            deviceMessage = ": SaveCoordinatesToSetpointResponse: Setpoint: "
                                          + setpoints[saveCoordinatesToSetpointResponse.Setpoint].ToString();
                            OnPropertyChanged("Setpoints");
                        }
                        break;
                    case MoxaResponse.moxaSavePresentPositionAsSoftLimitResponse:
                        SavePresentPositionAsSoftLimitResponse savePresentPositionAsSoftLimitResponse
                            = new SavePresentPositionAsSoftLimitResponse(response);
                        // As with setpoints, the cached soft limit is refreshed by ReadSoftLimit
                        // for the reported axis and direction, and the read-soft-limit case
                        // applies the result.
                        ReadSoftLimit(savePresentPositionAsSoftLimitResponse.AxisAndDirection);
                        break;
                    case MoxaResponse.moxaOffsetOriginOfUserCoordinatesIncrementallyByPresentAnglesResponse:
                        // This reply carries no offset value. The offset is re-read, and soft
                        // limits, position and setpoints are requested again, because soft limits
                        // are converted with OffsetAngleRaw everywhere in this method.
                        ReadOffsetAngle();
                        ReadAllSoftLimits();
                        GetPositionAndMoveStatus();
                        readAllSetpointCoordinates();
                        break;
                    case MoxaResponse.moxaOffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse:
                        OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse offsetResponse
                            = new OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse(response);
                        // The conversion bounds are the OffsetMinimumRaw and OffsetMaximumRaw
                        // stored when this reply arrives. The firmware reply case replaces them
                        // according to the firmware family.
                        OffsetAngle
                            = offsetResponse.GetCoordinatesFloat(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan,
                                                                 OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);
                        OffsetAngleRaw
                            = offsetResponse.GetCoordinatesRaw(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan,
                                                               OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);
                        deviceMessage = ": OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand: OffsetAngleRaw: "
                                      + OffsetAngleRaw.ToString();
                        // After the offset is stored from the reply, the same four refreshes as in
                        // the present-angle case are requested. Later soft-limit and setpoint
                        // replies are then converted against the new origin.
                        ReadOffsetAngle();
                        ReadAllSoftLimits();
                        GetPositionAndMoveStatus();
                        readAllSetpointCoordinates();
                        break;
                    case MoxaResponse.moxaSaveEnteredValueAsSoftLimitResponse:
                        SaveEnteredValueAsSoftLimitResponse saveEnteredValueAsSoftLimitResponse
                            = new SaveEnteredValueAsSoftLimitResponse(response);
                        // The entered value is turned into a SoftLimitType with the current
                        // OffsetAngleRaw. Whatever offset is cached at that moment decides the
                        // converted angle.
                        SoftLimitType enteredSoftLimit = saveEnteredValueAsSoftLimitResponse.GetSoftLimit(OffsetAngleRaw);
                        // The axis-and-direction value is cast to int and used as a list index.
                        // The cached list must already hold that entry, otherwise List indexing
                        // throws into the catch.
                        if (softLimits[(int)saveEnteredValueAsSoftLimitResponse.AxisAndDirection] != enteredSoftLimit)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                  8,
                                                  EndpointDescription                              + ": soft limit change: "
                                                + "old="
                                                + softLimits[(int)saveEnteredValueAsSoftLimitResponse.AxisAndDirection].ToString()
                                                + ", "
                                                + "new=" + enteredSoftLimit.ToString());
                            // The stored element is updated through UpdateProperties rather than
                            // being replaced. SoftLimits is announced only when the value
                            // differed.
                            softLimits[(int)saveEnteredValueAsSoftLimitResponse.AxisAndDirection].UpdateProperties(saveEnteredValueAsSoftLimitResponse.AxisAndDirection,
                                                                                                                   enteredSoftLimit.AngleRaw,
                                                                                                                   OffsetAngleRaw);
                            OnPropertyChanged("SoftLimits");
                        }
                        deviceMessage = ": SaveEnteredValueAsSoftLimitResponse: soft limit direction: "
                                      + enteredSoftLimit.AxisDirection.ToString()
                                      + ", value: " + enteredSoftLimit.AngleFloat.ToString();
                        break;
                    case MoxaResponse.moxaReadSoftLimitResponse:
                        ReadSoftLimitResponse readSoftLimitResponse = new ReadSoftLimitResponse(response);
                        SoftLimitType readSoftLimit = readSoftLimitResponse.GetSoftLimit(OffsetAngleRaw);
                        // When the list is too short for this direction, a new element is inserted
                        // at the direction's index. List.Insert accepts an index no greater than
                        // Count: with Count 2, direction index 2 becomes the third entry, but
                        // index 3 throws into the catch.
                        if (softLimits.Count <= (int)readSoftLimit.AxisDirection)
                        {
                            // A newly added limit is built with the current SoftlimitMaximumRaw
                            // and SoftlimitMinimumRaw, then filled in with the angle that was
                            // read.
                            SoftLimitType newSoftLimit
                                = new SoftLimitType(SoftlimitMaximumRaw.Pan, SoftlimitMinimumRaw.Pan,
                                                    SoftlimitMaximumRaw.Tilt, SoftlimitMinimumRaw.Tilt);
                            newSoftLimit.UpdateProperties(readSoftLimit.AxisDirection, readSoftLimit.AngleRaw, OffsetAngleRaw);
                            softLimits.Insert((int)readSoftLimit.AxisDirection, newSoftLimit);
                            Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                  8,
                                                  EndpointDescription                              + ": soft limit added: "
                                                + newSoftLimit.ToString());
                        }
                        else
                        {
                            // Only the Critical trace depends on the comparison. UpdateProperties
                            // and the SoftLimits notification run on every read, even when nothing
                            // changed.
                            if (softLimits[(int)readSoftLimit.AxisDirection] != readSoftLimit)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                      8,
                                                      EndpointDescription                              + ": soft limit change: "
                                                    + "old="
                                                    + softLimits[(int)readSoftLimit.AxisDirection].ToString()
                                                    + ", "
                                                    + "new=" + readSoftLimit.ToString());
                            }
                            softLimits[(int)readSoftLimit.AxisDirection].UpdateProperties(readSoftLimit.AxisDirection,
                                                                                          readSoftLimit.AngleRaw,
                                                                                          OffsetAngleRaw);
                        }
                        deviceMessage = ": ReadSoftLimitResponse: SoftLimit: " + readSoftLimit.ToString();
                        OnPropertyChanged("SoftLimits");
                        break;
                    case MoxaResponse.moxaReadSetpointCoordinatesResponse:
                        ReadSetpointCoordinatesResponse readSetpointCoordinatesResponse
                            = new ReadSetpointCoordinatesResponse(response);
                        // The setpoint number indexes the cached list directly. The entry is
                        // replaced, and Setpoints announced, only when the reported coordinates
                        // differ.
                        if (setpoints[readSetpointCoordinatesResponse.SetpointNumber]
                            != readSetpointCoordinatesResponse.CoordinatesFloat)
                        {
                            setpoints[readSetpointCoordinatesResponse.SetpointNumber]
                                = readSetpointCoordinatesResponse.CoordinatesFloat;
                            deviceMessage = ": ReadSetpointCoordinatesResponse: Setpoints: "
                                          + setpoints[readSetpointCoordinatesResponse.SetpointNumber].ToString();
                            OnPropertyChanged("Setpoints");
                        }
                        break;
                    case MoxaResponse.moxaReadOffsetAngleResponse:
                        ReadOffsetAngleResponse readOffsetAngleResponse = new ReadOffsetAngleResponse(response);
                        // The offset is stored as floats and as raw values, both bounded by the
                        // firmware-specific offset ranges. Nothing is re-read here, unlike in the
                        // offset-changing cases.
                        OffsetAngle
                            = readOffsetAngleResponse.GetCoordinatesFloat(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan,
                                                                          OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);
                        OffsetAngleRaw
                            = readOffsetAngleResponse.GetCoordinatesRaw(OffsetMinimumRaw.Pan, OffsetMaximumRaw.Pan,
                                                                        OffsetMinimumRaw.Tilt, OffsetMaximumRaw.Tilt);
                        deviceMessage = ": ReadOffsetAngleResponse: OffsetAngleRaw: " + OffsetAngleRaw.ToString();
                        break;
                    case MoxaResponse.moxaReadInvertedStatusResponse:
                        ReadInvertedStatusResponse readInvertedStatusResponse = new ReadInvertedStatusResponse(response);
                        // The inversion state reported by the device is cached as it is. No
                        // position refresh follows, unlike in the set-inversion case.
                        InvertedStatus = readInvertedStatusResponse.InvertedStatus;
                        deviceMessage = ": ReadInvertedStatusResponse: InvertedStatus: " + InvertedStatus.ToString();
                        break;
                    case MoxaResponse.moxaGetPositionAndMoveStatusResponse:
                        // Both status queues are capped. Once a queue holds 20 entries, the oldest
                        // is dropped before the new one is added, so it stays at 20. In both cases
                        // that do this, the message and its UTC timestamp are added together,
                        // which keeps the two queues aligned entry for entry.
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
                        GetPositionAndMoveStatusResponse getPositionAndMoveStatusResponse
                            = new GetPositionAndMoveStatusResponse(response);
                        // The move status is passed on before the coordinates, so
                        // updateCoordinates runs with MoveStatus already reflecting this reply.
                        updateMoveStatus(getPositionAndMoveStatusResponse.MoveStatus);
                        updateCoordinates(getPositionAndMoveStatusResponse.CoordinatesFloat,
                                          getPositionAndMoveStatusResponse.CoordinatesRaw);
                        break;
                    case MoxaResponse.moxaGetMachineStatusResponse:
                        GetMachineStatusResponse getMachineStatusResponse = new GetMachineStatusResponse(response);
                        // updateErrorStatus is called only after the new MachineStatus has been
                        // stored.
                        MachineStatus = getMachineStatusResponse.MachineStatus;
                        updateErrorStatus();
                        break;
                    case MoxaResponse.moxaReadSerialNumberAndFirmwareRevisionResponse:
                        GetMachineSerialNumberAndFirmwareRevisionResponse getMachineSerialNumberAndFirmwareRevisionResponse
                            = new GetMachineSerialNumberAndFirmwareRevisionResponse(response);
                        SerialNumber = getMachineSerialNumberAndFirmwareRevisionResponse.SerialNumber;
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              EndpointDescription + ": Pan-Tilt serial #: " + SerialNumber);
                        FirmwareRevision = getMachineSerialNumberAndFirmwareRevisionResponse.FirmwareRevision;
                        DeviceVersion = FirmwareRevision;
                        bool amcFeatureSetIsPresent = true;
                        // A null, empty or short string (fewer than 6 characters) sets the drive
                        // type to Unknown and marks internal ping replies as not valid. The length
                        // check also guarantees that the character tests in the following branches
                        // can index positions 0 to 4.
                        if (String.IsNullOrEmpty(FirmwareRevision) || (FirmwareRevision.Length < 6))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                  4,
                                                  EndpointDescription + ": " + deviceMessage                       + ": "
                                                + "Unknown Moxa firmware revision string: \""
                                                + FirmwareRevision + "\". "
                                                + "Defaulting to elmo drive.");
                            InternalIpPortPingResponseIsValid = false;
                            PanTiltServoDrive = PanTiltServoDriveType.Unknown;
                        }
                        else if ((FirmwareRevision[0] == 'R')
                              && (FirmwareRevision[1] == 'X')
                              && (FirmwareRevision[2] == 'D')
                              && (FirmwareRevision[3] == '-'))
                        {
                            // Reached for strings beginning "RXD-". The fifth character picks the
                            // bound set: "RXD-5..." takes the 500RX constants, and any other
                            // character takes the 1000RX constants for soft limits, offsets,
                            // speed, acceleration and deceleration.
                            if (FirmwareRevision[4] == '5')
                            {
                                SoftlimitMaximumRaw
                                    = new PanTiltTuple<int,int>(softlimitRawPanMaximum500RX, softlimitRawTiltMaximum500RX);
                                SoftlimitMinimumRaw
                                    = new PanTiltTuple<int,int>(softlimitRawPanMinimum500RX, softlimitRawTiltMinimum500RX);
                                OffsetMaximumRaw
                                    = new PanTiltTuple<int,int>(offsetRawPanMaximum500RX, offsetRawTiltMaximum500RX);
                                OffsetMinimumRaw
                                    = new PanTiltTuple<int,int>(offsetRawPanMinimum500RX, offsetRawTiltMinimum500RX);
                                SpeedMaximum
                                    = new PanTiltTuple<float,float>(speedPanMaximum500RX, speedTiltMaximum500RX);
                                AccelerationMaximum
                                    = new PanTiltTuple<float,float>(accelerationPanMaximum500RX, accelerationTiltMaximum500RX);
                                DecelerationMaximum
                                    = new PanTiltTuple<float,float>(decelerationPanMaximum500RX, decelerationTiltMaximum500RX);
                            }
                            else
                            {
                                SoftlimitMaximumRaw
                                    = new PanTiltTuple<int,int>(softlimitRawPanMaximum1000RX, softlimitRawTiltMaximum1000RX);
                                SoftlimitMinimumRaw
                                    = new PanTiltTuple<int,int>(softlimitRawPanMinimum1000RX, softlimitRawTiltMinimum1000RX);
                                OffsetMaximumRaw
                                    = new PanTiltTuple<int,int>(offsetRawPanMaximum1000RX, offsetRawTiltMaximum1000RX);
                                OffsetMinimumRaw
                                    = new PanTiltTuple<int,int>(offsetRawPanMinimum1000RX, offsetRawTiltMinimum1000RX);
                                SpeedMaximum
                                    = new PanTiltTuple<float,float>(speedPanMaximum1000RX, speedTiltMaximum1000RX);
                                AccelerationMaximum
                                    = new PanTiltTuple<float,float>(accelerationPanMaximum1000RX, accelerationTiltMaximum1000RX);
                                DecelerationMaximum
                                    = new PanTiltTuple<float,float>(decelerationPanMaximum1000RX, decelerationTiltMaximum1000RX);
                            }
                            // Clearing the flag keeps the 1000RX block after the firmware checks
                            // from overwriting the bounds just chosen. This family is the only one
                            // that sets the Amc drive type and requests the port and extended
                            // version.
                            amcFeatureSetIsPresent = false;
                            PanTiltServoDrive = PanTiltServoDriveType.Amc;
                            InternalIpPortPingResponseIsValid = true;
                            // Both requests are issued only for this family. Their replies come
                            // back through the Pelco-port case and the extended-version case of
                            // this switch.
                            GetPelcoPort();
                            GetExtendedVersionInformation();
                        }
                        else if ((FirmwareRevision[0] == 'R')
                              && (FirmwareRevision[1] == 'e')
                              && (FirmwareRevision[2] == 'v')
                              && (FirmwareRevision[3] == '_'))
                        {
                            // The test is an exact, case-sensitive string comparison. Only
                            // "Rev_4.2C" marks internal ping replies as valid; "Rev_4.2D" or
                            // "Rev_4.2c" do not. Every "Rev_" string selects the Elmo drive type.
                            if (FirmwareRevision == "Rev_4.2C")
                            {
                                InternalIpPortPingResponseIsValid = true;
                            }
                            else
                            {
                                InternalIpPortPingResponseIsValid = false;
                            }
                            PanTiltServoDrive = PanTiltServoDriveType.Elmo;
                        }
                        else if ((FirmwareRevision[0] == 'I')
                              && (FirmwareRevision[1] == 'A')
                              && (FirmwareRevision[2] == 'H')
                              && (FirmwareRevision[3] == 'D'))
                        {
                            // Strings beginning "IAHD" select the Elmo drive type, with internal
                            // ping replies marked not valid.
                            InternalIpPortPingResponseIsValid = false;
                            PanTiltServoDrive = PanTiltServoDriveType.Elmo;
                        }
                        else
                        {
                            // Any other string of six or more characters is logged with the
                            // original response text and leaves the drive type Unknown.
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                  4,
                                                  EndpointDescription + deviceMessage                      + ": "
                                                + "Unknown Moxa firmware revision string: \""
                                                + FirmwareRevision + "\". "
                                                + "Defaulting to elmo drive.");
                            InternalIpPortPingResponseIsValid = false;
                            PanTiltServoDrive = PanTiltServoDriveType.Unknown;
                        }
                        // Every family except "RXD-", including unknown and short strings, ends up
                        // with the 1000RX bounds. Conversions after this reply therefore always
                        // have some set of bounds.
                        if (amcFeatureSetIsPresent == true)
                        {
                            SoftlimitMaximumRaw = new PanTiltTuple<int,int>(softlimitRawPanMaximum1000RX, softlimitRawTiltMaximum1000RX);
                            SoftlimitMinimumRaw = new PanTiltTuple<int,int>(softlimitRawPanMinimum1000RX, softlimitRawTiltMinimum1000RX);
                            OffsetMaximumRaw    = new PanTiltTuple<int,int>(offsetRawPanMaximum1000RX, offsetRawTiltMaximum1000RX);
                            OffsetMinimumRaw    = new PanTiltTuple<int,int>(offsetRawPanMinimum1000RX, offsetRawTiltMinimum1000RX);
                            SpeedMaximum        = new PanTiltTuple<float,float>(speedPanMaximum1000RX, speedTiltMaximum1000RX);
                            AccelerationMaximum = new PanTiltTuple<float,float>(accelerationPanMaximum1000RX, accelerationTiltMaximum1000RX);
                            DecelerationMaximum = new PanTiltTuple<float,float>(decelerationPanMaximum1000RX, decelerationTiltMaximum1000RX);
                        }
                        // The full initial read is requested only while StartupComplete is false.
                        // The drive-detail and combined-status cases set it to true, so firmware
                        // replies after that point do not repeat these requests.
                        if (StartupComplete == false)
                        {
                            readAllSetpointCoordinates();
                            ReadAllSoftLimits();
                            QueryStatus();
                        }
                        break;
                    // When a reply carries this code, the serial-number and firmware request is
                    // sent again.
                    case MoxaResponse.moxaReadSerialNumberAndFirmwareRevisionCommand:
                        GetMachineSerialNumberAndFirmwareRevision();
                        break;
                    case MoxaResponse.moxaQueryStatusCommand:
                        // When a reply carries this code, the status query is issued again.
                        QueryStatus();
                        break;
                    case MoxaResponse.moxaSetMachineSpeedLimitsResponse:
                        SetMachineSpeedLimitsResponse setMachineSpeedLimitsResponse
                            = new SetMachineSpeedLimitsResponse(response);
                        // The reply object itself is handed to updateSpeedLimits. The summary
                        // string is built afterwards, so it shows SpeedLimits after that update.
                        updateSpeedLimits(setMachineSpeedLimitsResponse);
                        deviceMessage = ": SetMachineSpeedLimitsResponse: "
                                      + "SpeedLimits: " + SpeedLimits.ToLongString()
                                      + ", " + command.Message;
                        break;
                    case MoxaResponse.moxaSetMachineAccelerationLimitsResponse:
                        SetMachineAccelerationLimitsResponse setMachineAccelerationLimitsResponse
                            = new SetMachineAccelerationLimitsResponse(response);
                        // The physics limits are stored as delivered. The acceleration limits are
                        // rebuilt from the reply's pan and tilt values cast to int, each paired
                        // with the firmware-dependent AccelerationMaximum for its axis.
                        MachineAccelerationLimits = setMachineAccelerationLimitsResponse.PhysicsLimitProperty;
                        AccelerationLimits
                            = new AccelerationLimitsType((int)setMachineAccelerationLimitsResponse.AccelerationLimits.Pan,
                                                         AccelerationMaximum.Pan,
                                                         (int)setMachineAccelerationLimitsResponse.AccelerationLimits.Tilt,
                                                         AccelerationMaximum.Tilt);
                        deviceMessage = ": SetMachineAccelerationLimitsResponse: "
                                      + "AccelerationLimits: " + AccelerationLimits.ToLongString()
                                      + ", " + command.Message;
                        // The comparison uses the int-cast values. A zero or negative acceleration
                        // on either axis is logged at Critical level but is still kept.
                        if (((int)AccelerationLimits.Pan <= 0) || ((int)AccelerationLimits.Tilt <= 0))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                  1,
                                                  EndpointDescription + deviceMessage + ": " +
                                                  "ACCELERATION <= 0!!!!!!!!!!!!!!");
                        }
                        break;
                    case MoxaResponse.moxaReadMachineNameResponse:
                        ReadMachineNameResponse readMachineNameResponse = new ReadMachineNameResponse(response);
                        // The machine name from the reply replaces the cached name with no
                        // comparison.
                        MachineName = readMachineNameResponse.MachineName;
                        break;
                    case MoxaResponse.moxaReadMachineSpeedLimitsResponse:
                        ReadMachineSpeedLimitsResponse readMachineSpeedLimitsResponse
                            = new ReadMachineSpeedLimitsResponse(response);
                        // This goes through the same updateSpeedLimits path as the set case, so
                        // reading and setting speed limits leave the same state.
                        updateSpeedLimits(readMachineSpeedLimitsResponse);
                        deviceMessage = ": ReadMachineSpeedLimitsResponse: "
                                      + "SpeedLimits: " + SpeedLimits.ToLongString()
                                      + ", " + command.Message;
                        break;
                    case MoxaResponse.moxaReadMachineAccelerationLimitsResponse:
                        ReadMachineAccelerationLimitsResponse readMachineAccelerationLimitsResponse
                            = new ReadMachineAccelerationLimitsResponse(response);
                        // This mirrors the set-acceleration case, including the warning for values
                        // of zero or below.
                        MachineAccelerationLimits = readMachineAccelerationLimitsResponse.PhysicsLimitProperty;
                        AccelerationLimits
                            = new AccelerationLimitsType((int)readMachineAccelerationLimitsResponse.AccelerationLimits.Pan,
                                                         AccelerationMaximum.Pan,
                                                         (int)readMachineAccelerationLimitsResponse.AccelerationLimits.Tilt,
                                                         AccelerationMaximum.Tilt);
                        deviceMessage = ": ReadMachineAccelerationLimitsResponse: "
                                      + "AccelerationLimits: " + AccelerationLimits.ToLongString()
                                      + ", " + command.Message;
                        if (((int)AccelerationLimits.Pan <= 0) || ((int)AccelerationLimits.Tilt <= 0))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                  1,
                                                  EndpointDescription + deviceMessage + ": " +
                                                  "ACCELERATION <= 0!!!!!!!!!!!!!!");
                        }
                        break;
                    case MoxaResponse.moxaGetDriveDetailStatusResponse:
                        GetDriveDetailStatusResponse getDriveDetailStatusResponse
                            = new GetDriveDetailStatusResponse(response);
                        // How the drive detail is decoded depends on PanTiltServoDrive, so it uses
                        // the drive type the firmware reply last determined. Storing it marks
                        // startup as complete.
                        PanDriveDetailStatus = getDriveDetailStatusResponse.GetPanDriveDetailStatus(PanTiltServoDrive);
                        TiltDriveDetailStatus = getDriveDetailStatusResponse.GetTiltDriveDetailStatus(PanTiltServoDrive);
                        updateErrorStatus();
                        StartupComplete = true;
                        break;
                    case MoxaResponse.moxaReadMachineDecelerationLimitsResponse:
                        ReadMachineDecelerationLimitsResponse readMachineDecelerationLimitsResponse
                            = new ReadMachineDecelerationLimitsResponse(response);
                        MachineDecelerationLimits = readMachineDecelerationLimitsResponse.PhysicsLimitProperty;
                        // Deceleration limits reuse AccelerationLimitsType, built with the
                        // firmware-dependent DecelerationMaximum in place of AccelerationMaximum.
                        DecelerationLimits
                            = new AccelerationLimitsType((int)readMachineDecelerationLimitsResponse.DecelerationLimits.Pan,
                                                         DecelerationMaximum.Pan,
                                                         (int)readMachineDecelerationLimitsResponse.DecelerationLimits.Tilt,
                                                         DecelerationMaximum.Tilt);
                        deviceMessage = ": ReadMachineDecelerationLimitsResponse: "
                                      + "DecelerationLimits: " + DecelerationLimits.ToLongString()
                                      + ", " + command.Message;
                        break;
                    case MoxaResponse.moxaSetMachineDecelerationLimitsResponse:
                        SetMachineDecelerationLimitsResponse setMachineDecelerationLimitsResponse
                            = new SetMachineDecelerationLimitsResponse(response);
                        MachineDecelerationLimits = setMachineDecelerationLimitsResponse.PhysicsLimitProperty;
                        // This is the same as the read-deceleration case, taking the values from
                        // the set reply.
                        DecelerationLimits
                            = new AccelerationLimitsType((int)setMachineDecelerationLimitsResponse.DecelerationLimits.Pan,
                                                         DecelerationMaximum.Pan,
                                                         (int)setMachineDecelerationLimitsResponse.DecelerationLimits.Tilt,
                                                         DecelerationMaximum.Tilt);
                        deviceMessage = ": SetMachineDecelerationLimitsResponse: "
                                      + "DecelerationLimits: " + DecelerationLimits.ToLongString()
                                      + ", " + command.Message;
                        break;
                    case MoxaResponse.moxaSetPanAndTiltAxisInversionResponse:
                        SetPanAndTiltAxisInversionResponse setPanAndTiltAxisInversionResponse
                            = new SetPanAndTiltAxisInversionResponse(response);
                        // After the new inversion is cached, the position is requested again.
                        InvertedStatus = setPanAndTiltAxisInversionResponse.InvertedStatus;
                        deviceMessage = ": SetPanAndTiltAxisInversionResponse: InvertedStatus: " + InvertedStatus.ToString();
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaRestoreDefaultsCommand:
                        // For this command code, the offset, soft limits, setpoints and position
                        // are all read again.
                        ReadOffsetAngle();
                        ReadAllSoftLimits();
                        readAllSetpointCoordinates();
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaSendRawElmoStringResponse:
                        SendRawElmoStringResponse sendRawElmoStringResponse = new SendRawElmoStringResponse(response);
                        LastRawResponse = sendRawElmoStringResponse.RawResponse;
                        // Only replies containing "IQ" are treated as current readings. The text
                        // is split on ';', and the fourth part is parsed as a double in the
                        // current culture. For "IQ;a;b;2.5" the current is 2.5; with fewer than
                        // four parts, or an unparsable fourth part, it is 0.
                        if (!String.IsNullOrEmpty(LastRawResponse) && LastRawResponse.Contains("IQ"))
                        {
                            string[] responseSegments = LastRawResponse.Split(';');
                            double currentValue = 0.0;
                            if ((responseSegments != null) && (responseSegments.Length > 3))
                            {
                                Double.TryParse(responseSegments[3], out currentValue);
                            }
                            // Any drive number other than PanDrive is recorded as tilt.
                            if (sendRawElmoStringResponse.DriveNumber == PanTiltDriveNumberType.PanDrive)
                            {
                                PanDriveCurrent = currentValue;
                                deviceMessage = EndpointDescription + ": pan current: " + currentValue.ToString();
                            }
                            else
                            {
                                TiltDriveCurrent = currentValue;
                                deviceMessage = EndpointDescription + ": tilt current: " + currentValue.ToString();
                            }
                        }
                        else
                        {
                            // Building this message casts the command to SendRawElmoStringCommand.
                            // A command of any other type throws into the catch before the trace
                            // is written.
                            deviceMessage = EndpointDescription + ": raw ELMO response: "
                                          + sendRawElmoStringResponse.DriveNumber.ToString()
                                          + ", "
                                          + ((SendRawElmoStringCommand)command).RawElmoCommand
                                          + ": " + sendRawElmoStringResponse.RawResponse;
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              deviceMessage);
                        break;
                    case MoxaResponse.moxaGetAllSetpointsResponse:
                        GetAllSetpointsResponse getAllSetpointsResponse = new GetAllSetpointsResponse(response);
                        // A change is announced when either list is null, when the counts differ,
                        // or when any element differs in order. Two identical lists raise no
                        // notification, though the cached list is still replaced.
                        List<CoordinatesFloatType> newValues = getAllSetpointsResponse.GetFloatingPointSetpoinst();
                        bool signalPropertyChanged = false;
                        if ((setpoints == null) || (newValues == null) || (setpoints.Count != newValues.Count))
                        {
                            signalPropertyChanged = true;
                        }
                        else 
                        {
                            for (int i = 0; i < setpoints.Count; i++)
                            {
                                if (setpoints[i] != newValues[i])
                                {
                                    signalPropertyChanged = true;
                                    break;
                                }
                            }
                        }
                        setpoints = getAllSetpointsResponse.GetFloatingPointSetpoinst();
                        deviceMessage = ": GetAllSetpointsResponse";
                        if (signalPropertyChanged)
                        {
                            OnPropertyChanged("Setpoints");
                        }
                        break;
                    case MoxaResponse.moxaGetAllSoftLimitsResponse:
                        GetAllSoftLimitsResponse getAllSoftLimitsResponse = new GetAllSoftLimitsResponse(response);
                        ReadOnlyCollection<SoftLimitType> receivedSoftLimits
                            = getAllSoftLimitsResponse.GetSoftLimits(OffsetAngleRaw);
                        // A missing list is created with a capacity equal to the number of
                        // AxisDirectionType names. It is then cleared and filled entirely from
                        // this reply.
                        if (softLimits == null)
                        {
                            string[] moxaAxisDirectionLabels
                                = Enum.GetNames(typeof(AxisDirectionType));
                            softLimits = new List<SoftLimitType>(moxaAxisDirectionLabels.Length);
                        }
                        softLimits.Clear();
                        // When the reply marks its boundaries as valid, the soft-limit bounds are
                        // taken from it. The pan maximum comes from the Clockwise entry and the
                        // tilt maximum from the Up entry; the pan minimum comes from the
                        // Counterclockwise entry and the tilt minimum from the Down entry. The
                        // received list is indexed by direction value.
                        if (getAllSoftLimitsResponse.SoftLimitBoundariesAreValid)
                        {
                            SoftlimitMaximumRaw = new PanTiltTuple<int,int>(receivedSoftLimits[(int)AxisDirectionType.Clockwise].AngleRaw.Maximum,
                                                                            receivedSoftLimits[(int)AxisDirectionType.Up].AngleRaw.Maximum);
                            SoftlimitMinimumRaw = new PanTiltTuple<int,int>(receivedSoftLimits[(int)AxisDirectionType.Counterclockwise].AngleRaw.Minimum,
                                                                            receivedSoftLimits[(int)AxisDirectionType.Down].AngleRaw.Minimum);
                        }
                        // Each received limit is rebuilt with the current bounds and inserted at
                        // its direction's index in the cleared list. This succeeds only when each
                        // index is at most the list's current size, as it is when entries arrive
                        // in ascending direction order with no gaps.
                        foreach (SoftLimitType newSoftLimit in receivedSoftLimits)
                        {
                            SoftLimitType moxaSoftLimit
                                = new SoftLimitType(SoftlimitMaximumRaw.Pan, SoftlimitMinimumRaw.Pan,
                                                    SoftlimitMaximumRaw.Tilt, SoftlimitMinimumRaw.Tilt);
                            moxaSoftLimit.UpdateProperties(newSoftLimit.AxisDirection, newSoftLimit.AngleRaw, OffsetAngleRaw);
                            softLimits.Insert((int)newSoftLimit.AxisDirection, moxaSoftLimit);
                            Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                  8,
                                                  EndpointDescription + ": SoftLimit: " + newSoftLimit.ToString());
                        }
                        if (softLimits == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                  4,
                                                  EndpointDescription + ": this.SoftLimits == null");
                            softLimits = CreateSoftLimits(0, 0, 0, 0); //creates default values
                        }
                        // Anything other than exactly four entries is thrown away. Three received
                        // limits, for example, leave four default limits created with zero bounds
                        // instead.
                        if (softLimits.Count != 4)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                  4,
                                                  EndpointDescription + ": this.SoftLimits.Count != 4");
                            softLimits = CreateSoftLimits(0, 0, 0, 0); //creates default values
                        }
                        deviceMessage = ": GetAllSoftLimitsResponse";
                        // SoftLimits is announced every time, whether or not the values changed.
                        OnPropertyChanged("SoftLimits");
                        break;
                    case MoxaResponse.moxaGetStatusResponse:
                        GetStatusResponse getStatusResponse = new GetStatusResponse(response);
                        // One combined status reply updates what the position reply,
                        // machine-status reply and drive-detail reply update separately. It is
                        // logged in the same capped queues.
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
                        updateMoveStatus(getStatusResponse.MoveStatus);
                        updateCoordinates(getStatusResponse.CoordinatesFloat,
                                          getStatusResponse.CoordinatesRaw);
                        MachineStatus = getStatusResponse.MachineStatus;
                        PanDriveDetailStatus = getStatusResponse.GetPanDriveDetailStatus(PanTiltServoDrive);
                        TiltDriveDetailStatus = getStatusResponse.GetTiltDriveDetailStatus(PanTiltServoDrive);
                        updateErrorStatus();
                        // As in the drive-detail case, the first combined status reply marks
                        // startup as complete.
                        StartupComplete = true;
                        break;
                    case MoxaResponse.moxaClearAllSetpointsCommand:
                        // Setpoints is announced after clearing, regardless of how many entries
                        // were cleared.
                        clearSetpoints();
                        OnPropertyChanged("Setpoints");
                        break;
                    case MoxaResponse.moxaClearAllSoftLimitsResponse:
                        deviceMessage = ": ClearAllSoftLimitsResponse: " + command.Message;
                        // Listeners first see four default limits with zero bounds.
                        // ReadAllSoftLimits is requested so that the values the device reports
                        // replace them later.
                        softLimits.Clear();
                        softLimits = CreateSoftLimits(0, 0, 0, 0); //creates default values
                        ReadAllSoftLimits();
                        OnPropertyChanged("SoftLimits");
                        break;
                    case MoxaResponse.moxaImmediateStopResponse:
                        ImmediateStopResponse immediateStopResponse = new ImmediateStopResponse(response);
                        // MoveStatus is cleared at once, without waiting for a status reply. The
                        // position request that follows lets the reported status confirm it.
                        MoveStatus = false;
                        GetPositionAndMoveStatus();
                        break;
                    case MoxaResponse.moxaMotorStateResponse:
                        // The state is taken from the command, cast to MotorStateCommand, not from
                        // the reply. A command of another type throws into the catch.
                        if (((MotorStateCommand)command).State == true)
                        {
                            deviceMessage = EndpointDescription + ": motors on";
                        }
                        else
                        {
                            deviceMessage = EndpointDescription + ": motors off";
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              deviceMessage);
                        break;
                    case MoxaResponse.moxaBrakeStateResponse:
                        // As with the motors, the brake state is taken from the cast command and
                        // only logged.
                        if (((BrakeStateCommand)command).State == true)
                        {
                            deviceMessage = EndpointDescription + ": brakes on";
                        }
                        else
                        {
                            deviceMessage = EndpointDescription + ": brakes off";
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              deviceMessage);
                        break;
                    case MoxaResponse.moxaFindLimitsResponse:
                        // The cast command decides the test status. Any FindLimits value other
                        // than the three listed sets Not_running, and then no timer is started.
                        FindLimitsCommand findLimitsCommand = (FindLimitsCommand)command;
                        switch (findLimitsCommand.FindLimits)
                        {
                            case FindLimitsType.Find_both_pan_and_tilt_limits:
                                LimitsTestStatus = LimitSwitchTestStatusType.Finding_both_pan_and_tilt_limit_switches;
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
                        if (LimitsTestStatus != LimitSwitchTestStatusType.Not_running)
                        {
                            // Nothing is started when the timer field is null. Enabled is set
                            // before Start, and the code does not rely on either call's return
                            // value.
                            if (limitSwitchTestTimer != null)
                            {
                                limitSwitchTestTimer.Enabled = true;
                                limitSwitchTestTimer.Start();
                            }
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              EndpointDescription                + ": "
                                            + "FindLimitsCommand");
                        break;
                    case MoxaResponse.moxaReadLimitsTestStatusResponse:
                        ReadLimitsTestStatusResponse readLimitsTestStatusResponse
                            = new ReadLimitsTestStatusResponse(response);
                        // While the device reports the test as running, the timer is restarted.
                        // Any other status ends the test through stopLimitsTest.
                        if (readLimitsTestStatusResponse.Status == ReadLimitsTestStatusResponse.ReadLimitsStatusType.Test_running)
                        {
                            if (limitSwitchTestTimer != null)
                            {
                                limitSwitchTestTimer.Enabled = true;
                                limitSwitchTestTimer.Start();
                            }
                        }
                        else
                        {
                            stopLimitsTest();
                        }
                        // The switch list is replaced wholesale on every reply. Each entry is
                        // logged, and LimitSwitches is announced whether or not anything changed.
                        limitSwitches = readLimitsTestStatusResponse.Limits;
                        foreach (SoftLimitType limitSwitch in limitSwitches)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical,
                                                  8,
                                                  EndpointDescription + ": " + "Limit Switch: " + limitSwitch.ToString());
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              EndpointDescription + ": " + readLimitsTestStatusResponse.Status.ToString());
                        OnPropertyChanged("LimitSwitches");
                        break;
                    case MoxaResponse.moxaGetPelcoPortCommand:
                        GetPelcoPort();
                        break;
                    case MoxaResponse.moxaGetPelcoPortResponse:
                        GetPelcoPortResponse getPelcoPortResponse
                            = new GetPelcoPortResponse(response);
                        // The port number from the reply is cached as it is.
                        PelcoPort = getPelcoPortResponse.PelcoPort;
                        break;
                    case MoxaResponse.moxaSendRawAmcStringResponse:
                        SendRawAmcStringResponse sendRawAmcStringResponse = new SendRawAmcStringResponse(response);
                        // The as cast gives null for a command of another type. The empty-reply
                        // check comes first, and the null-command branch is taken only when the
                        // reply has text.
                        SendRawAmcStringCommand sendRawAmcStringCommand = command as SendRawAmcStringCommand;
                        LastRawResponse = sendRawAmcStringResponse.RawResponse;
                        if (String.IsNullOrEmpty(LastRawResponse))
                        {
                            deviceMessage = EndpointDescription + ": empty raw AMC response: "
                                          + sendRawAmcStringResponse.DriveNumber.ToString();
                        }
                        else if (sendRawAmcStringCommand == null)
                        {
                            deviceMessage = EndpointDescription + ": empty raw AMC command: "
                                          + sendRawAmcStringResponse.DriveNumber.ToString();
                        }
                        else if ((sendRawAmcStringCommand.RawAmcCommand == AMC_DRIVE_CURRENT)
                              && LastRawResponse.StartsWith("02010001"))
                        {
                            // The current is read from characters 8 to 11, with the two character
                            // pairs swapped. For characters 8 to 11 of "3412", rawCurrent is
                            // "1234", which parses as hex 4660. The reply must be at least 12
                            // characters long, or Substring throws into the catch.
                            double currentValue = 0.0;
                            string rawCurrent = LastRawResponse.Substring(10, 2)
                                              + LastRawResponse.Substring( 8, 2);
                            Int16 current = 0;
                            if (rawCurrent != null)
                            {
                                Int16.TryParse(rawCurrent, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out current);
                                // Hex parsing into Int16 keeps the sign bit, so "FFFF" yields -1.
                                // Continuing the example, 4660 / 409.6 ≈ 11.38; a failed parse
                                // leaves 0.
                                currentValue = (double)current / 409.6;
                            }
                            if (sendRawAmcStringResponse.DriveNumber == PanTiltDriveNumberType.PanDrive)
                            {
                                PanDriveCurrent = currentValue;
                                deviceMessage = EndpointDescription + ": pan current: " + currentValue.ToString();
                            }
                            else
                            {
                                TiltDriveCurrent = currentValue;
                                deviceMessage = EndpointDescription + ": tilt current: " + currentValue.ToString();
                            }
                        }
                        else if ((sendRawAmcStringCommand.RawAmcCommand == AMC_FEEDBACK_HARDWARE_DIAGNOSTICS)
                              && LastRawResponse.StartsWith("02010004"))
                        {
                            deviceMessage = EndpointDescription;
                            // Any drive number other than PanDrive is labelled and recorded as
                            // tilt, as in the current branch.
                            if (sendRawAmcStringResponse.DriveNumber == PanTiltDriveNumberType.PanDrive)
                            {
                                deviceMessage = deviceMessage + "pan:";
                            }
                            else
                            {
                                deviceMessage = deviceMessage + "tilt:";
                            }
                            // Each field is four hex characters with its two pairs swapped: sine
                            // from 8 to 11, cosine from 12 to 15, health from 16 to 19 and fault
                            // from 20 to 23. The reply needs at least 24 characters, or Substring
                            // throws into the catch.
                            deviceMessage = deviceMessage
                                          + " sine: 0x" + LastRawResponse.Substring(10, 2)
                                          + LastRawResponse.Substring(8, 2);
                            deviceMessage = deviceMessage
                                          + ", cosine: 0x" + LastRawResponse.Substring(14, 2)
                                          + LastRawResponse.Substring(12, 2);
                            string rawHealth = LastRawResponse.Substring(18, 2)
                                              + LastRawResponse.Substring(16, 2);
                            double healthValue = 0.0;
                            Int16 health = 0;
                            if (rawHealth != null)
                            {
                                // Health is parsed the same way as the current, keeping the Int16
                                // sign, but without scaling. The stored value is the signed
                                // integer, while the log shows the swapped hex text.
                                Int16.TryParse(rawHealth, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out health);
                                healthValue = health;
                            }
                            if (sendRawAmcStringResponse.DriveNumber == PanTiltDriveNumberType.PanDrive)
                            {
                                PanDriveHealth = healthValue;
                            }
                            else
                            {
                                TiltDriveHealth = healthValue;
                            }
                            deviceMessage = deviceMessage
                                          + ", health: 0x" + rawHealth;
                            deviceMessage = deviceMessage
                                          + ", fault: 0x" + LastRawResponse.Substring(22, 2)
                                          + LastRawResponse.Substring(20, 2);
                        }
                        else
                        {
                            // Replies to any other command, or with an unexpected prefix, are only
                            // logged, together with the raw command and the raw text.
                            deviceMessage = EndpointDescription + ": raw AMC response: "
                                          + sendRawAmcStringResponse.DriveNumber.ToString()
                                          + ", "
                                          + sendRawAmcStringCommand.RawAmcCommand
                                          + ": " + sendRawAmcStringResponse.RawResponse;
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              deviceMessage);
                        break;
                    case MoxaResponse.moxaGetExtendedVersionInformationResponse:
                        GetExtendedVersionInformationResponse getRsVersionInformationResponse
                            = new GetExtendedVersionInformationResponse(response);
                        // The information is cached and logged together with the cached serial
                        // number, so the serial-number reply should come first for that log line
                        // to be complete.
                        ExtendedVersionInformation = getRsVersionInformationResponse.ExtendedVersionInformation;
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              EndpointDescription + ": " + SerialNumber + ": "
                                              + "extended version information: "
                                              + ExtendedVersionInformation.ToString());
                        break;
                    case MoxaResponse.moxaSetFactoryOriginResponse:
                    case MoxaResponse.moxaOffsetFactoryOriginResponse:
                        // Setting or offsetting the factory origin stores nothing locally. The
                        // origin is read back, and the read case stores it.
                        ReadFactoryOrigin();
                        break;
                    case MoxaResponse.moxaReadFactoryOriginResponse:
                        ReadFactoryOriginResponse readFactoryOriginResponse = new ReadFactoryOriginResponse(response);
                        if (readFactoryOriginResponse == null)
                        {
                            break;
                        }
                        // The factory origin is stored as raw pan and tilt, and then the position
                        // is requested, so the cached coordinates follow the new origin.
                        FactoryOriginRaw = new CoordinatesRawType(readFactoryOriginResponse.RawPan,
                                                                  readFactoryOriginResponse.RawTilt);
                        Debugging.TRACE_EVENT(TraceEventType.Critical,
                                              8,
                                              EndpointDescription + ": " + SerialNumber + ": "
                                              + "factory origin " + FactoryOriginRaw.ToString());
                        GetPositionAndMoveStatus();
                        break;
                }
            }
            catch (Exception exception)
            {
                // The full exception text, including the stack trace, is logged at Error level.
                // The exception is not rethrown, so the caller never learns that handling failed,
                // and changes already made in the failed case stay in place.
                string message = ": Exception caught - " + exception.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error,
                                      2,
                                      className + functionName + message);
            }
        }
    }
}
