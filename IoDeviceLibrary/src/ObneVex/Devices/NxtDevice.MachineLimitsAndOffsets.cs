/*
 * Builds device commands for machine limits, offsets, setpoints, the factory origin, brakes and
 * motors, and puts them on the transmit queue through AddCommandToTransmitQueue. Nearly every
 * method logs a verbose trace, queues one command and returns at once, so any reply is handled
 * elsewhere. Many request methods throw NotImplementedException when PanTiltServoDrive is the
 * drive type they don't support, and brake control and raw strings take a different command path
 * for each drive type. Offset, home and stow setters compare against the current values and return
 * early when nothing changed. WriteXml adds this device's settings after the base class writes its
 * own.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    public partial class NxtDevice : NxtBoardControlledDevice, IPanTiltDevice, INetworkControlDevice, IControlStatistics
    {
        #region Helper functions
        /// <summary>
        /// Queues the request and returns; the machine name is not read or returned here.
        /// </summary>
        public void ReadMachineName()
        {
            const string METHOD_NAME = "::ReadMachineName";
            // The trace runs before any check, so calls that later throw or return early are still
            // logged.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ReadMachineNameCommand();
            AddCommandToTransmitQueue(command);
        }

        public void ReadMachineSpeedLimits()
        {
            const string METHOD_NAME = "::ReadMachineSpeedLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ReadMachineSpeedLimitsCommand();
            AddCommandToTransmitQueue(command);
        }
        public void ReadMachineAccelerationLimits()
        {
            const string METHOD_NAME = "::ReadMachineAccelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ReadMachineAccelerationLimitsCommand();
            AddCommandToTransmitQueue(command);
        }
        public void GetDriveDetailStatus()
        {
            const string METHOD_NAME = "::GetDriveDetailStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new GetDriveDetailStatusCommand();
            AddCommandToTransmitQueue(command);
        }
        public void ReadMachineDecelerationLimits()
        {
            const string METHOD_NAME = "::ReadMachineDecelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ReadMachineDecelerationLimitsCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// Percentages are never checked by assertDecelerations here, unlike the Single overload;
        /// the limit object starts with zero values and the pan and tilt maxima from
        /// DecelerationMaximum, and SetPercentages then sets its values from the two percentages.
        /// </summary>
        public void SetDecelerationLimitPercentages(Int32 panDecelerationLimitPercentage, Int32 tiltDecelerationLimitPercentage)
        {
            const string METHOD_NAME = "::SetDecelerationLimitPercentages(int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // Both values start at 0f and are replaced by SetPercentages on the next line.
            var decelerationLimits = new AccelerationLimitsType(0f, DecelerationMaximum.Pan, 0f, DecelerationMaximum.Tilt);
            decelerationLimits.SetPercentages(panDecelerationLimitPercentage, tiltDecelerationLimitPercentage);

            SetDecelerationLimits(decelerationLimits);
        }
        /// <summary>
        /// Takes absolute pan and tilt deceleration values, checks them, then pairs them with the
        /// same maxima as the percentage overload.
        /// </summary>
        public void SetDecelerationLimits(Single pan, Single tilt)
        {
            const string METHOD_NAME = "::SetDecelerationLimits(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // This check runs before the limit object is built, so values it rejects never reach
            // the queue.
            assertDecelerations(pan, tilt);

            var decelerationLimits = new AccelerationLimitsType(pan, DecelerationMaximum.Pan, tilt, DecelerationMaximum.Tilt);
            SetDecelerationLimits(decelerationLimits);
        }
        /// <summary>
        /// The other two overloads end here; both pass an AccelerationLimitsType as the
        /// PhysicsLimitType.
        /// </summary>
        public void SetDecelerationLimits(PhysicsLimitType decelerationLimits)
        {
            const string METHOD_NAME = "::SetDecelerationLimits(PhysicsLimitType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // If the == comparison with MachineDecelerationLimits holds, nothing is queued, so
            // repeating the current limits sends no command.
            if (MachineDecelerationLimits == decelerationLimits)
                return;

            var command = new SetMachineDecelerationLimitsCommand(decelerationLimits);
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// The pan and tilt arguments are the full new offset, not a change; the method turns them
        /// into a change from OffsetAngle before passing them on.
        /// </summary>
        public void SetOffsetAngle(Single pan, Single tilt)
        {
            const string METHOD_NAME = "::SetOffsetAngle";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var newOffsetAngle = new CoordinatesFloatType(pan, tilt);

            // Are we just directed to set the same value again?
            if ((OffsetAngle.Pan == newOffsetAngle.Pan) && 
                (OffsetAngle.Tilt == newOffsetAngle.Tilt))
                return;

            // The equality check above runs before this, so a repeat of the current offset returns
            // without being checked.
            assertCoordinates(pan, tilt);
            // The offset is applied through the user-coordinate origin rather than by queueing a
            // command directly from here. That command shifts the origin, so it gets the change from the current offset.
            OffsetUserCoordinatesOriginByAngles(new CoordinatesFloatType(pan - OffsetAngle.Pan.Value, tilt - OffsetAngle.Tilt.Value));
        }
        /// <summary>
        /// Stores the new home position in HomeCoordinates and saves it on the device as setpoint
        /// 31 through SaveSetpoint.
        /// </summary>
        public void SetHomeCoordinates(Single pan, Single tilt)
        {
            const string METHOD_NAME = "::SetHomeCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // Are we just directed to set the same value again?
            if (((Single)HomeCoordinates.Pan == pan) &&
                ((Single)HomeCoordinates.Tilt == tilt))
                return;

            // Runs before HomeCoordinates is assigned; if assertCoordinates throws, neither the
            // property nor setpoint 31 changes.
            assertCoordinates(pan, tilt);
            // Assigned before SaveSetpoint so the saved setpoint is read back from the new
            // property, casts included.
            HomeCoordinates = new CoordinatesFloatType(pan, tilt);

            // Save new Home coordinates as Setpoint #31
            SaveSetpoint(31, (Single)HomeCoordinates.Pan, (Single)HomeCoordinates.Tilt);
        }
        /// <summary>
        /// Unlike SetHomeCoordinates, nothing is sent to the device; the new value lives in
        /// StowCoordinates, which WriteXml writes out.
        /// </summary>
        public void SetStowCoordinates(Single pan, Single tilt)
        {
            const string METHOD_NAME = "::SetStowCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // Are we just directed to set the same value again?
            if (((Single)StowCoordinates.Pan == pan) &&
                ((Single)StowCoordinates.Tilt == tilt))
                return;

            assertCoordinates(pan, tilt);
            // A rejected value throws in assertCoordinates above, if it throws, before this
            // assignment.
            StowCoordinates = new CoordinatesFloatType(pan, tilt);
        }
        /// <summary>
        /// One flag covers both axes; no per-axis inversion is offered here.
        /// </summary>
        public void SetPanAndTiltAxisInversion(Boolean inverted)
        {
            const string METHOD_NAME = "::SetPanAndTiltAxisInversion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new SetPanAndTiltAxisInversionCommand(inverted);
            AddCommandToTransmitQueue(command);
        }
        public void ClearOffsetCenter()
        {
            const string METHOD_NAME = "::ClearOffsetCenter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ClearOffsetCenterCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>Sends a command that doesn't use our typical protocol</summary>
        public void SendRawCommandString(PanTiltDriveNumberType drive, String rawCommandString)
        {
            const string METHOD_NAME = "::SendRawCommandString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // The first drive type gets its string padded and terminated before queueing; any
            // other type gets the string unchanged as a different command.
            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                // Elmo user commands are padded to 5 characters
                var paddingCharactersRequired = 5 - rawCommandString.Length;

                // Pad the end with trailing semicolons (they add NOP)
                for (Int32 i = 0; i < paddingCharactersRequired; ++i)
                {
                    // Example: "AB" needs 3 pad characters and becomes "AB;;;"; "OP=0" needs 1 and
                    // becomes "OP=0;". A null string throws at Length in this branch.
                    rawCommandString += ";";
                }

                // A string of 5 or more characters gets no padding, since the loop runs zero
                // times, so it may still lack a semicolon; example: "XYZAB" becomes "XYZAB;",
                // which is 6 characters.
                if(!rawCommandString.EndsWith(";"))
                    rawCommandString += ";";

                var command = new SendRawElmoStringCommand(drive, rawCommandString);
                AddCommandToTransmitQueue(command);
            }
            else
            {
                // No padding, terminator or null check is done on this path.
                var command = new SendRawAmcStringCommand(drive, rawCommandString);
                AddCommandToTransmitQueue(command);
            }
        }
        public void GetAllSetpoints()
        {
            const string METHOD_NAME = "::GetAllSetpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // The throw comes before any command is built, so nothing is queued for this drive
            // type; the message includes FirmwareRevision.
            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": GetAllSetpointsCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new GetAllSetpointsCommand();
            AddCommandToTransmitQueue(command);
        }
        public void GetAllSoftLimits()
        {
            const string METHOD_NAME = "::GetAllSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": GetAllSoftLimitsCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new GetAllSoftLimitsCommand();
            AddCommandToTransmitQueue(command);
        }
        public void GetStatus()
        {
            const string METHOD_NAME = "::GetStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": GetStatusCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new GetStatusCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// There is no drive-type check here, unlike GetAllSetpoints, so this is queued for either
        /// drive type.
        /// </summary>
        public void ClearAllSetpoints()
        {
            const string METHOD_NAME = "::ClearAllSetpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ClearAllSetpointsCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// Like ClearAllSetpoints, queued for any drive type.
        /// </summary>
        public void ClearAllSoftLimits()
        {
            const string METHOD_NAME = "::ClearAllSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ClearAllSoftLimitsCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>Stops both drives immediately while moving</summary>
        public void ImmediateStop()
        {
            const string METHOD_NAME = "::ImmediateStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // When MoveStatus is false nothing is queued, so calling this while still sends no
            // command.
            if (!MoveStatus)
                return;

            var command = new ImmediateStopCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>WARNING! Brakes have priority, so if the brakes are on, this command will have no effect until the brakes are off</summary>
        public void SetPanAndTiltMotorState(Boolean state)
        {
            const string METHOD_NAME = "::SetPanAndTiltMotorState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // WARNING! Brakes have priority, so if the brakes are on, this command will have no effect until the brakes are off
            var command = new MotorStateCommand(state);
            // The command is queued even if the brakes are on; the warning above says it then
            // takes effect only once the brakes are released.
            AddCommandToTransmitQueue(command);
        }
        /// <summary>Activates or deactivates the pan and tilt brake</summary>
        public void SetPanAndTiltBrakeState(Boolean state)
        {
            const string METHOD_NAME = "::SetPanAndTiltBrakeState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // On the second drive type a dedicated brake command is queued; on the other, the
            // brakes are worked by a raw string to the tilt drive, true sending "OP=0" and false
            // "OP=2", each padded to "OP=0;" or "OP=2;" by SendRawCommandString.
            if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
            {
                // New firmware has a dedicated brake state command
                var command = new BrakeStateCommand(state);
                AddCommandToTransmitQueue(command);
            }
            else
            {
                // Older firmware can only open and close the brakes via tilt drive control
                if (state)
                    SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "OP=0");
                else
                    SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "OP=2");
            }
        }

        /// <summary>
        /// Pan-only, tilt-only and combined searches all use FindLimitsCommand with a different
        /// FindLimitsType, and all three are refused on the same drive type.
        /// </summary>
        public void FindPanLimits()
        {
            const string METHOD_NAME = "::FindPanLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": FindLimitsCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new FindLimitsCommand(FindLimitsType.Find_pan_limits);
            AddCommandToTransmitQueue(command);
        }
        public void FindTiltLimit()
        {
            const string METHOD_NAME = "::FindTiltLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": FindLimitsCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new FindLimitsCommand(FindLimitsType.Find_tilt_limits);
            AddCommandToTransmitQueue(command);
        }
        public void FindPanAndTiltLimits()
        {
            const string METHOD_NAME = "::FindPanAndTiltLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": FindLimitsCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new FindLimitsCommand(FindLimitsType.Find_both_pan_and_tilt_limits);
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// Refused on the same drive type as the limit searches it reports on.
        /// </summary>
        public void ReadLimitsTestStatus()
        {
            const string METHOD_NAME = "::ReadLimitsTestStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": ReadLimitsTestStatusCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new ReadLimitsTestStatusCommand();
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// The port value is passed to the command with no range check.
        /// </summary>
        public void SetPelcoPort(Int32 port)
        {
            const string METHOD_NAME = "::SetPelcoPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": SetPelcoPortCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new SetPelcoPortCommand(port);
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// Refused on the same drive type as the setter above.
        /// </summary>
        public void GetPelcoPort()
        {
            const string METHOD_NAME = "::GetPelcoPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": GetPelcoPortCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new GetPelcoPortCommand();
            AddCommandToTransmitQueue(command);
        }

        public void GetExtendedVersionInformation()
        {
            const string METHOD_NAME = "::GetExtendedVersionInformation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
                throw new NotImplementedException(className + METHOD_NAME + ": GetExtendedVersionInformationCommand is not supported by pan-tilt firmware version " + FirmwareRevision);

            var command = new GetExtendedVersionInformationCommand();
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Takes no angles; the command itself tells the device to use its present position as the
        /// factory origin.
        /// </summary>
        public void SetFactoryOrigin()
        {
            const string METHOD_NAME = "::SavePresentPositionAsFactoryOrigin";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);
        
            var command = new SavePresentPositionAsFactoryOriginCommand();
            AddCommandToTransmitQueue(command);
        }
        /// <summary>
        /// Converts degrees to raw hundredths by multiplying by 100 and casting, which truncates
        /// toward zero; example: 12.345 becomes 1234 and -0.019 becomes -1.
        /// </summary>
        public void SetFactoryOrigin(Single panAngle, Single tiltAngle)
        {
            const string METHOD_NAME = "::SetFactoryOrigin(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // Pass up the chain
            SetFactoryOrigin((Int32)(panAngle * 100), (Int32)(tiltAngle * 100));
        }
        /// <summary>
        /// Both raw values must lie within plus or minus FACTORY_ORIGIN_BOUNDARY, inclusive, or
        /// ArgumentOutOfRangeException is thrown before anything is queued.
        /// </summary>
        public void SetFactoryOrigin(Int32 panAngleRaw, Int32 tiltAngleRaw)
        {
            const string METHOD_NAME = "::SetFactoryOrigin(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // Pan is checked first, so when both are out of range only the pan error is raised.
            if ((panAngleRaw < -FACTORY_ORIGIN_BOUNDARY) || (panAngleRaw > FACTORY_ORIGIN_BOUNDARY))
                throw new ArgumentOutOfRangeException("raw pan angle (" + panAngleRaw + ") must be less than " + FACTORY_ORIGIN_BOUNDARY + " and greater than -" + FACTORY_ORIGIN_BOUNDARY);

            if ((tiltAngleRaw < -FACTORY_ORIGIN_BOUNDARY) || (tiltAngleRaw > FACTORY_ORIGIN_BOUNDARY))
                throw new ArgumentOutOfRangeException("raw tilt angle (" + tiltAngleRaw + ") must be less than " + FACTORY_ORIGIN_BOUNDARY + " and greater than -" + FACTORY_ORIGIN_BOUNDARY);

            // The raw values are passed on as they are, with no scaling.
            var desiredFactoryOriginOffsetAngleInDegrees = new CoordinatesRawType(panAngleRaw, tiltAngleRaw);

            // Pass up the chain
            SetFactoryOrigin(desiredFactoryOriginOffsetAngleInDegrees);
        }
        /// <summary>
        /// This overload does no range check, so callers that reach it directly skip the bounds
        /// enforced by the Int32 overload.
        /// </summary>
        public void SetFactoryOrigin(CoordinatesRawType panAndTiltAngles)
        {
            const string METHOD_NAME = "::SetFactoryOrigin(CoordinatesFloatType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new SetFactoryOriginCommand(panAndTiltAngles);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues the read only; the stored factory origin is not updated here.
        /// </summary>
        public void ReadFactoryOrigin()
        {
            const string METHOD_NAME = "::ReadFactoryOrigin";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            var command = new ReadFactoryOriginCommand();
            AddCommandToTransmitQueue(command);
        }


        #endregion
        #region IXmlSerializable Members
        /// <summary>
        /// Writes the base class's XML first, then appends this device's settings as strings.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const string METHOD_NAME = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonTraceEventId.PanTiltDevice, className + METHOD_NAME);

            // Must run first so the base settings come before the ones added below.
            base.WriteXml(writer);

            // Attributes
            WriteString(writer, XML_FtpPort,    FtpPort.ToString());
            WriteString(writer, XML_TelnetPort, TelnetPort.ToString());
            WriteString(writer, "Username",      MoxaLoginUsername);
            WriteString(writer, "Password",      MoxaLoginPassword);
            WriteString(writer, XML_StowOnClose, StowOnClose.ToString());
            // Written from the field moxaStatusTimerIntervalWhileMoving, not from a property.
            WriteString(writer, XML_MovingStatusTimerInterval, moxaStatusTimerIntervalWhileMoving.ToString());
            // Both coordinate pairs are written by their ToString, so reading them back depends on
            // that format; this is the only place here where StowCoordinates is saved.
            WriteString(writer, XML_StowCoordinates, StowCoordinates.ToString());
            WriteString(writer, XML_HomeCoordinates, HomeCoordinates.ToString());
        }
        #endregion
    }
}
