using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;
using CommonLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
    {
        #region Commands

        // Moving Commands

        /// <summary>
        /// Sets the jog rate of the device
        /// </summary>
        /// <param name="panSpeed">Jog pan speed</param>
        /// <param name="tiltSpeed">Jog tilt speed</param>
        public void SetJog(int panSpeed, int tiltSpeed)
        {
            const String MethodName = "::SetJog(int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            JogType jogSpeed = new JogType(panSpeed, tiltSpeed);
            
            SetJog(jogSpeed);
        }

        /// <summary>
        /// Sets the jog rate of the device
        /// </summary>
        /// <param name="pan">Jog pan speed, in range(-100, 100) to reverse direction</param>
        /// <param name="tilt">Jog tilt speed, in range(-100, 100) to reverse direction</param>
        public void SetJogPercent(float pan, float tilt)
        {
            const String MethodName = "::SetJogPercent(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            if (Math.Abs(pan) > 100.0F)
            {
                throw new ArgumentOutOfRangeException("pan speed (" + pan.ToString() + ") exceeds absolute maximum: " + 100.0F.ToString());
            }
            if (Math.Abs(tilt) > 100.0F)
            {
                throw new ArgumentOutOfRangeException("tilt speed (" + tilt.ToString() + ") exceeds absolute maximum: " + 100.0F.ToString());
            }

            // Percent maps linearly onto a jog scale of ±125: 100% gives 125, 50% gives 62.5,
            // which rounds to 63, and -40% gives -50. The bounds checks above keep the result
            // within ±125.
            double panJogValue = pan *  MAXIMUM_MACHINE_JOG / 100.0F;
            // The rounding is done on the magnitude with +0.5 and the sign is put back afterwards.
            // This makes rounding symmetric about zero, so -62.5 becomes -63 and not -62 as a
            // plain cast of (x + 0.5) would give.
            int panJogValueInt = (int)(Math.Abs(panJogValue) + 0.5);
            // Only the sign of the input matters here. A pan of exactly 0 stays 0, and a small
            // negative percent that rounds to 0 also stays 0.
            if (pan < 0.0F)
            {
                panJogValueInt *= -1;
            }

            double tiltJogValue = tilt *  MAXIMUM_MACHINE_JOG / 100.0F;
            int tiltJogValueInt = (int)(Math.Abs(tiltJogValue) + 0.5);
            if (tilt < 0.0F)
            {
                tiltJogValueInt *= -1;
            }
           
            JogType jogSpeed = new JogType(panJogValueInt, tiltJogValueInt);

            SetJog(jogSpeed);
        }

        /// <summary>
        /// Sets the jog rate of the device
        /// </summary>
        /// <param name="jogSpeed">Jog pan and tilt speeds</param>
        public void SetJog(JogType jogSpeed)
        {
            const String MethodName = "::SetJog(JogType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);
            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName + ": " + jogSpeed.ToString());

            // A repeat of the current jog is dropped only while it is non-zero. A zero (stop) jog
            // is always queued even when Jog already reads zero, so a stop request is never
            // swallowed by the duplicate check.
            if ((Jog == jogSpeed) && ((int)jogSpeed.Pan != 0 || (int)jogSpeed.Tilt != 0))
            {
                return;
            }

            JogCommand cmd = new JogCommand(jogSpeed);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Moves to the given pan and tilt coordinates
        /// </summary>
        /// <param name="rawPanAngle">Raw pan angle, in range(-360000, 360000)</param>
        /// <param name="rawTiltAngle">Raw tilt angle, in range(-100000, 100000)</param>
        public void MoveToCoordinatesRaw(int rawPanAngle, int rawTiltAngle)
        {
            const String MethodName = "::MoveToCoordinatesRaw";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // Raw angles are turned into floats first so that they go through the same range
            // assertion and duplicate check as the float overload.
            MoveToCoordinates(MoxaResponse.ConvertRawAngleToFloat(rawPanAngle), MoxaResponse.ConvertRawAngleToFloat(rawTiltAngle));
        }

        /// <summary>
        /// Moves to the given pan and tilt coordinates
        /// </summary>
        /// <param name="pan">Pan angle in range(-360.0, 360.0)</param>
        /// <param name="tilt">Tilt angle in range(-100.0, 100.0)</param>
        public void MoveToCoordinates(float pan, float tilt)
        {
            const String MethodName = "::MoveToCoordinates(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // This throws before anything is queued if either angle is outside the allowed pan or
            // tilt range.
            assertCoordinates(pan, tilt);

            CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(pan, tilt);
            MoveToCoordinates(panAndTiltAngles);
        }

        /// <summary>
        /// Moves to the given pan and tilt coordinates
        /// </summary>
        /// <param name="panAndTiltAngles">Pan and tilt angles, in an object</param>
        public void MoveToCoordinates(CoordinatesFloatType panAndTiltAngles)
        {
            const String MethodName = "::MoveToCoordinates(CoordinatesFloatType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // The move is skipped when the target equals OffsetCoordinates. This compares against
            // the position in user (offset) coordinates, so callers must pass user-frame angles
            // for the duplicate check to work.
            if (OffsetCoordinates == panAndTiltAngles)
            {
                return;
            }

            MoveToCoordinatesCommand cmd = new MoveToCoordinatesCommand(panAndTiltAngles);
            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.GroupCategory.XML_COMMANDS_OUT, className + MethodName + ": " + panAndTiltAngles.ToString() + ", " + cmd.Message);

            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Moves to the given setpoint
        /// </summary>
        /// <param name="number">Setpoint number, in range(31, 101)</param>
        public void MoveToSetpoint(int number)
        {
            const String MethodName = "::MoveToSetpoint(int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // The constructor of the setpoint type is where the setpoint number is range-checked,
            // if it is checked at all.
            SetpointType setpoint = new SetpointType(number);
            MoveToSetpoint(setpoint);
        }

        /// <summary>
        /// Moves to the given setpoint
        /// </summary>
        /// <param name="setpoint">Setpoint in an object</param>
        public void MoveToSetpoint(SetpointType setpoint)
        {
            const String MethodName = "::MoveToSetpoint(SetpointType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            MoveToSetpointCommand cmd = new MoveToSetpointCommand(setpoint);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Moves incrementally by given angles in their respective axes
        /// </summary>
        /// <param name="panAngle">Pan angle change, may be positive or negative</param>
        /// <param name="tiltAngle">Tilt angle change, may be positive or negative</param>
        public void MoveIncrementallyByAngles(float panAngle, float tiltAngle)
        {
            const String MethodName = "::MoveIncrementallyByAngles(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(panAngle, tiltAngle);
            MoveIncrementallyByAngles(panAndTiltAngles);
        }

        /// <summary>
        /// Moves incrementally by given angles in their respective axes
        /// </summary>
        /// <param name="panAndTiltAngles">Pan and tilt angle changes, in an object</param>
        public void MoveIncrementallyByAngles(CoordinatesFloatType panAndTiltAngles)
        {
            const String MethodName = "::MoveIncrementallyByAngles(CoordinatesFloatType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            MoveIncrementallyByAnglesCommand cmd = new MoveIncrementallyByAnglesCommand(panAndTiltAngles);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Moves to the stored home position
        /// </summary>
        public void MoveToSetpointHome()
        {
            const String MethodName = "::MoveToSetpointHome";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            MoveToSetpointHomeCommand cmd = new MoveToSetpointHomeCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Moves to the internal center position (right in the middle between the soft limits),
        /// which is *not* the user's offset zero center
        /// </summary>
        public void MoveToMachineCenter()
        {
            const String MethodName = "::MoveToMachineCenter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            MoveToMachineCenterCommand cmd = new MoveToMachineCenterCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Saves the present coordinates to given setpoint
        /// </summary>
        /// <param name="number">Setpoint number, in range(31, 101)</param>
        public void SavePresentPositionToSetpoint(int number)
        {
            const String MethodName = "::SavePresentPositionToSetpoint(int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SetpointType setpoint = new SetpointType(number);
            SavePresentPositionToSetpoint(setpoint);
        }

        /// <summary>
        /// Saves the present coordinates to given setpoint
        /// </summary>
        /// <param name="setpoint">Setpoint in an object</param>
        public void SavePresentPositionToSetpoint(SetpointType setpoint)
        {
            const String MethodName = "::SavePresentPositionToSetpoint(SetpointType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SavePresentPositionToSetpointCommand cmd = new SavePresentPositionToSetpointCommand(setpoint);
            AddCommandToTransmitQueue(cmd);
        }
 
        /// <summary>
        /// Saves the given coordinates to given setpoint
        /// </summary>
        /// <param name="setpointNumber">Setpoint number, in range(2, 100)</param>
        /// <param name="pan">Pan angle, in range(-360.0, 360.0)</param>
        /// <param name="tilt">Tilt angle, in range(-100.0, 100.0)</param>
        public void SaveSetpoint(int setpointNumber, float pan, float tilt)
        {
            const String MethodName = "::SaveCoordinatesToSetpoint(int, float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // The setpoint is built before the coordinates, so a bad setpoint number fails first.
            SetpointType setpoint = new SetpointType(setpointNumber);
            CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(pan, tilt);

            SaveCoordinatesToSetpoint(setpoint, panAndTiltAngles);
        }

        /// <summary>
        /// Saves the given coordinates to given setpoint
        /// </summary>
        /// <param name="setpoint">Setpoint in an object</param>
        /// <param name="panAndTiltAngles">Pan and tilt angles, in an object</param>
        public void SaveCoordinatesToSetpoint(SetpointType setpoint, CoordinatesFloatType panAndTiltAngles)
        {
            const String MethodName = "::SaveCoordinatesToSetpoint(SetpointType, CoordinatesFloatType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SaveCoordinatesToSetpointCommand cmd = new SaveCoordinatesToSetpointCommand(setpoint, panAndTiltAngles);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Saves the present position as given soft limit
        /// </summary>
        /// <param name="softLimitAxisAndDirection">soft limit to save</param>
        public void SavePresentPositionAsSoftLimit(AxisDirectionType softLimitAxisAndDirection)
        {
            const String MethodName = "::SavePresentPositionAsSoftLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SavePresentPositionAsSoftLimitCommand cmd = new SavePresentPositionAsSoftLimitCommand(softLimitAxisAndDirection);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Saves the present position as the origin of the user coordinate system
        /// </summary>
        public void SavePresentPositionAsOffsetCenter()
        {
            const String MethodName = "::SavePresentPositionAsOffsetCenter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SavePresentPositionAsOffsetCenterCommand cmd = new SavePresentPositionAsOffsetCenterCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Sets the origin of the user coordinate system incrementally by given angles
        /// </summary>
        /// <param name="panAngle">Pan angle change, may be positive or negative</param>
        /// <param name="tiltAngle">Tilt angle change, may be positive or negative</param>
        public void OffsetUserCoordinatesOriginByAngles(float panAngle, float tiltAngle)
        {
            const String MethodName = "::OffsetUserCoordinatesOriginByAngles(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            CoordinatesFloatType panAndTitlAngles = new CoordinatesFloatType(panAngle, tiltAngle);
            OffsetUserCoordinatesOriginByAngles(panAndTitlAngles);
        }

        /// <summary>
        /// Sets the origin of the user coordinate system incrementally by angles given in an object
        /// </summary>
        /// <param name="panAndTiltAngles">Pan and tilt angles, in an object</param>
        public void OffsetUserCoordinatesOriginByAngles(CoordinatesFloatType panAndTiltAngles)
        {
            const String MethodName = "::OffsetUserCoordinatesOriginByAngles(CoordinatesFloatType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand cmd = new OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand(panAndTiltAngles);
            AddCommandToTransmitQueue(cmd);
        }
        
        /// <summary>
        /// Sets soft limit of pan or tilt with float angle
        /// </summary>
        /// <param name="softLimitAxisAndDirection">soft limit to set </param>
        /// <param name="angle">angle of soft limit</param>
        public void SetSoftLimit(AxisDirectionType softLimitAxisAndDirection, float angle)
        {
            const String MethodName = "::SaveEnteredValueToSoftLimit(AxisDirectionType, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // Convert float to rawAngle
            ConstrainedFloatType convertedAngle = null;
            // Clockwise and Counterclockwise are treated as the pan limits, and every other
            // direction is treated as a tilt limit. Adding a new direction value would send it
            // down the tilt path.
            if ((softLimitAxisAndDirection == AxisDirectionType.Clockwise) || (softLimitAxisAndDirection == AxisDirectionType.Counterclockwise))
            {
                convertedAngle = new PanAngleCoordinateFloatType(angle);
            }
            else
            {
                convertedAngle = new TiltAngleCoordinateFloatType(angle); 
            }
            // The constrained type bounds the angle before it is scaled by 100 into raw units:
            // 12.345 degrees becomes 1234. The cast truncates toward zero, so -12.345 becomes
            // -1234 and not -1235.
            SaveEnteredValueToSoftLimit(softLimitAxisAndDirection, (int)(convertedAngle.Value * 100.0F));
        }

        /// <summary>
        /// Sets soft limit of pan or tilt with raw int angle
        /// </summary>
        /// <param name="softLimitAxisAndDirection">soft limit to set</param>
        /// <param name="rawAngle">angle of soft limit</param>
        public void SaveEnteredValueToSoftLimit(AxisDirectionType softLimitAxisAndDirection, int rawAngle)
        {
            const String MethodName = "::SaveEnteredValueToSoftLimit(AxisDirectionType, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // The raw value is wrapped in the pan or tilt raw type chosen the same way as in
            // SetSoftLimit, so the range that applies matches the axis.
            ConstrainedIntegerType convertedRawAngle = null;
            if ((softLimitAxisAndDirection == AxisDirectionType.Clockwise) || (softLimitAxisAndDirection == AxisDirectionType.Counterclockwise))
            {
                convertedRawAngle = new PanAngleCoordinateRawType(rawAngle);
            }
            else
            {
                convertedRawAngle = new TiltAngleCoordinateRawType(rawAngle);
            }
            SaveEnteredValueToSoftLimitCommand cmd = new SaveEnteredValueToSoftLimitCommand(softLimitAxisAndDirection, convertedRawAngle);
            AddCommandToTransmitQueue(cmd);
        }

        #endregion Commands

        #region Queries
        
        /// <summary>
        /// Reads given soft limit
        /// </summary>
        /// <param name="softLimitAxisAndDirection">soft limit to read</param>
        public void ReadSoftLimit(AxisDirectionType softLimitAxisAndDirection)
        {
            const String MethodName = "::ReadSoftLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            var cmd = new ReadSoftLimitCommand(softLimitAxisAndDirection);
            AddCommandToTransmitQueue(cmd);
        }
        
        /// <summary>
        /// Reads the coordinates of the given setpoint
        /// </summary>
        /// <param name="setpointNumber">Setpoint number, in range(2, 100)</param>
        public void ReadSetpointCoordinates(int setpointNumber)
        {
            const String MethodName = "::ReadSetpointCoordinates(int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SetpointType setpoint = new SetpointType(setpointNumber);
            ReadSetpointCoordinates(setpoint);
        }
        
        /// <summary>
        /// Reads the coordinates of the given setpoint
        /// </summary>
        /// <param name="setpoint">Setpoint in an object</param>
        public void ReadSetpointCoordinates(SetpointType setpoint)
        {
            const String MethodName = "::ReadSetpointCoordinates(SetpointType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadSetpointCoordinatesCommand cmd = new ReadSetpointCoordinatesCommand(setpoint);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Reads the coordinates of the origin of the user coordinate system
        /// </summary>
        public void ReadOffsetAngle()
        {
            const String MethodName = "::ReadOffsetAngle";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadOffsetAngleCommand cmd = new ReadOffsetAngleCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Reads the inverted (mirror) status
        /// </summary>
        public void ReadInvertedStatus()
        {
            const String MethodName = "::ReadInvertedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadInvertedStatusCommand cmd = new ReadInvertedStatusCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Reads the coordinates of the present position
        /// </summary>
        public void GetPositionAndMoveStatus()
        {
            const String MethodName = "::GetPositionAndMoveStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            GetPositionAndMoveStatusCommand cmd = new GetPositionAndMoveStatusCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Gets the thermal kill levels, CPU load and internal memory usage
        /// </summary>
        public void GetMachineStatus()
        {
            const String MethodName = "::GetMachineStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            GetMachineStatusCommand cmd = new GetMachineStatusCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Queries serial number and firmware revision
        /// </summary>
        public void GetMachineSerialNumberAndFirmwareRevision()
        {
            const String MethodName = "::GetMachineSerialNumberAndFirmwareRevision";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            GetMachineSerialNumberAndFirmwareRevisionCommand cmd = new GetMachineSerialNumberAndFirmwareRevisionCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Sets Hardware Serial Number 4-character string
        /// </summary>
        public void SetMachineSerialNumber(String serialNumber)
        {
            const String MethodName = "::SetMachineSerialNumber";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            SetMachineSerialNumberCommand cmd = new SetMachineSerialNumberCommand(serialNumber);
            AddCommandToTransmitQueue(cmd);
        }


        #endregion Queries

        /// <summary>
        /// Perform MoxaDevice reset and the internal self test
        /// </summary>
        new public void Reset()
        {
            const String MethodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            PerformResetAndSelfTest();
        }

            /// <summary>
        /// Perform MoxaDevice reset and the internal self test
        /// </summary>
        public void PerformResetAndSelfTest()
        {
            const String MethodName = "::PerformResetAndSelfTest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // remove all pending commands (since reset will wipe out anything we may wanted to do, it only makes sense to clear the transmit queue now!)
            ClearTransmitBuffer();

            // we also want to extend the network device's response timer during MoxaDevice's non-communi reset time
            DeviceResetTimerInterval = 5000.0;

            PerformResetAndSelfTestCommand cmd = new PerformResetAndSelfTestCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Set limits for pan and tilt velocities as percentages
        /// </summary>
        /// <param name="panSpeedLimitPercentage">0 - 100 percentage for Pan speed limit</param>
        /// <param name="tiltSpeedLimitPercentage">0 - 100 percentage for Tilt speed limit</param>
        public void SetSpeedLimitPercentages(int panSpeedLimitPercentage, int tiltSpeedLimitPercentage)
        {
            const String MethodName = "::SetSpeedLimitPercentages(int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // Only the maxima matter in this type. SetPercentages replaces the zero starting
            // values with the given percentages of SpeedMaximum.
            SpeedLimitsType sl = new SpeedLimitsType(0.0F, SpeedMaximum.Pan, 0.0F, SpeedMaximum.Tilt);
            sl.SetPercentages(panSpeedLimitPercentage, tiltSpeedLimitPercentage);

            SetSpeedLimits(sl);
        }

        /// <summary>
        /// Limits for pan and tilt velocities
        /// </summary>
        /// <param name="pan">Pan velocity limit in range(0.000, 150.000)</param>
        /// <param name="tilt">Tilt velocity limit in range(0.000, 50.000)</param>
        public void SetSpeedLimits(float pan, float tilt)
        {
            const String MethodName = "::SetSpeedLimits(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            assertSpeeds(pan, tilt);

            SpeedLimitsType sl = new SpeedLimitsType(pan, SpeedMaximum.Pan, tilt, SpeedMaximum.Tilt);
            SetSpeedLimits(sl);
        }


        /// <summary>
        /// Limits for pan and tilt velocities
        /// </summary>
        /// <param name="speedLimits">Pan velocity and tilt velocity limits in an object</param>
        public void SetSpeedLimits(PhysicsLimitType speedLimits)
        {
            const String MethodName = "::SetSpeedLimits(PhysicsLimitType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // An unchanged limit is not sent again. desiredSpeedLimits is recorded only when a
            // command is actually queued.
            if (MachineSpeedLimits == speedLimits)
            {
                return;
            }

            // The requested limits are remembered before the device confirms them, presumably so
            // they can be compared with the value the device reports later.
            desiredSpeedLimits = speedLimits;
            SetMachineSpeedLimitsCommand cmd = new SetMachineSpeedLimitsCommand(speedLimits);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Set limits for pan and tilt acceleration as percentages
        /// </summary>
        /// <param name="panAccelerationLimitPercentage">0 - 100 percentage for Pan acceleration limit</param>
        /// <param name="tiltAccelerationLimitPercentage">0 - 100 percentage for Tilt acceleration limit</param>
        public void SetAccelerationLimitPercentages(int panAccelerationLimitPercentage, int tiltAccelerationLimitPercentage)
        {
            const String MethodName = "::SetAccelerationLimitPercentages(int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // The percentages are taken against AccelerationMaximum and are converted by
            // SetPercentages.
            AccelerationLimitsType al = new AccelerationLimitsType(0.0F, AccelerationMaximum.Pan, 0.0F, AccelerationMaximum.Tilt);
            al.SetPercentages(panAccelerationLimitPercentage, tiltAccelerationLimitPercentage);

            SetAccelerationLimits(al);
        }

        /// <summary>
        /// Limits for pan and tilt accelerations
        /// </summary>
        /// <param name="pan">Pan acceleration limit in range(0.000, 150.000)</param>
        /// <param name="tilt">Tilt acceleration limit in range(0.000, 50.000)</param>
        public void SetAccelerationLimits(float pan, float tilt)
        {
            const String MethodName = "::SetAccelerationLimits(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            assertAccelerations(pan, tilt);

            AccelerationLimitsType al = new AccelerationLimitsType(pan, AccelerationMaximum.Pan, tilt, AccelerationMaximum.Tilt);
            SetAccelerationLimits(al);
        }

        /// <summary>
        /// Limits for pan and tilt accelerations
        /// </summary>
        /// <param name="machineAccelerationLimits">Pan acceleration and tilt acceleration limits in an object</param>
        public void SetAccelerationLimits(PhysicsLimitType machineAccelerationLimits)
        {
            const String MethodName = "::SetAccelerationLimits(PhysicsLimitType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // A request equal to the current machine acceleration limits is dropped, and nothing
            // is queued.
            if (MachineAccelerationLimits == machineAccelerationLimits)
            {
                return;
            }

            SetMachineAccelerationLimitsCommand cmd = new SetMachineAccelerationLimitsCommand(machineAccelerationLimits);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Read the name of the Machine
        /// </summary>
        public void ReadMachineName()
        {
            const String MethodName = "::ReadMachineName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadMachineNameCommand cmd = new ReadMachineNameCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Read the Speed Limits from the Machine.  Most useful as the first reciveved packet after power on
        /// to ensure that the GUI knows the current speed
        /// </summary>
        public void ReadMachineSpeedLimits()
        {
            const String MethodName = "::ReadMachineSpeedLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadMachineSpeedLimitsCommand cmd = new ReadMachineSpeedLimitsCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Read the Acceleration Limits from the Machine.  Most useful as the first reciveved packet after power on
        /// to ensure that the GUI knows the current acceleration
        /// </summary>
        public void ReadMachineAccelerationLimits()
        {
            const String MethodName = "::ReadMachineAccelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadMachineAccelerationLimitsCommand cmd = new ReadMachineAccelerationLimitsCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Queues a request for the detailed drive status.
        /// </summary>
        public void GetDriveDetailStatus()
        {
            const String MethodName = "::GetDriveDetailStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            GetDriveDetailStatusCommand cmd = new GetDriveDetailStatusCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Read the Deceleration Limits from the Machine.  Most useful as the first reciveved packet after power on
        /// to ensure that the GUI knows the current deceleration
        /// </summary>
        public void ReadMachineDecelerationLimits()
        {
            const String MethodName = "::ReadMachineDecelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            ReadMachineDecelerationLimitsCommand cmd = new ReadMachineDecelerationLimitsCommand();
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Set limits for pan and tilt deceleration as percentages
        /// </summary>
        /// <param name="panDecelerationLimitPercentage">0 - 100 percentage for Pan deceleration limit</param>
        /// <param name="tiltDecelerationLimitPercentage">0 - 100 percentage for Tilt deceleration limit</param>
        public void SetDecelerationLimitPercentages(int panDecelerationLimitPercentage, int tiltDecelerationLimitPercentage)
        {
            const String MethodName = "::SetDecelerationLimitPercentages(int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // Deceleration reuses AccelerationLimitsType but scales against DecelerationMaximum,
            // so the percentages refer to the deceleration maxima.
            AccelerationLimitsType dl = new AccelerationLimitsType(0.0F, DecelerationMaximum.Pan, 0.0F, DecelerationMaximum.Tilt);
            dl.SetPercentages(panDecelerationLimitPercentage, tiltDecelerationLimitPercentage);

            SetDecelerationLimits(dl);
        }

        /// <summary>
        /// Limits for pan and tilt deceleration
        /// </summary>
        /// <param name="pan">Pan deceleration limit in range(0.000, 150.000)</param>
        /// <param name="tilt">Tilt deceleration limit in range(0.000, 50.000)</param>
        public void SetDecelerationLimits(float pan, float tilt)
        {
            const String MethodName = "::SetDecelerationLimits(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            assertDecelerations(pan, tilt);

            AccelerationLimitsType dl = new AccelerationLimitsType(pan, DecelerationMaximum.Pan, tilt, DecelerationMaximum.Tilt);
            SetDecelerationLimits(dl);
        }

        /// <summary>
        /// Limits for pan and tilt decelerations
        /// </summary>
        /// <param name="decelerationLimits">Pan and tilt deceleration limits in an object</param>
        public void SetDecelerationLimits(PhysicsLimitType decelerationLimits)
        {
            const String MethodName = "::SetDecelerationLimits(PhysicsLimitType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // A request equal to the current machine deceleration limits is dropped, and nothing
            // is queued.
            if (MachineDecelerationLimits == decelerationLimits)
            {
                return;
            }

            SetMachineDecelerationLimitsCommand cmd = new SetMachineDecelerationLimitsCommand(decelerationLimits);
            AddCommandToTransmitQueue(cmd);
        }

        /// <summary>
        /// Sets the offset angles (user center offset from mechanical center)
        /// </summary>
        /// <param name="pan">Pan offset angle to use</param>
        /// <param name="tilt">Tilt offset angle to use</param>
        public void SetOffsetAngle(float pan, float tilt)
        {
            // update the offset angle
            const String MethodName = "::SetOffsetAngle";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            var newOffsetAngle = new CoordinatesFloatType(pan, tilt);
            // The unchanged check runs before the range assertion. An out-of-range value that
            // equals the current offset therefore returns quietly instead of throwing.
            if ((ConstrainedFloatType)OffsetAngle.Pan == newOffsetAngle.Pan &&
                (ConstrainedFloatType)OffsetAngle.Tilt == newOffsetAngle.Tilt)
            {
                // unchanged, no need to proceed
                return;
            }
            assertCoordinates(pan, tilt);

            // The change from the current offset is passed to the incremental offset command. The device
            // is told to shift the origin by these angles, not to set the origin to them.
            OffsetUserCoordinatesOriginByAngles(new CoordinatesFloatType(pan - (float)((ConstrainedFloatType)OffsetAngle.Pan).Value, tilt - (float)((ConstrainedFloatType)OffsetAngle.Tilt).Value));
        }

        /// <summary>
        /// Sets the home (sefpoint 31) coordinates
        /// </summary>
        /// <param name="pan">Pan angle of home, in range(-360.000, 360.000)</param>
        /// <param name="tilt">Tilt angle of home, in range(-100.000, 100.000)</param>
        public void SetHomeCoordinates(float pan, float tilt)
        {
            const String MethodName = "::SetHomeCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            // Exact float equality is used. A value that differs only by rounding still counts as
            // a change and is re-sent.
            if ((float)HomeCoordinates.Pan == pan &&
                (float)HomeCoordinates.Tilt == tilt)
            {
                // unchanged, no need to proceed
                return;
            }
            assertCoordinates(pan, tilt);

            // The stored home is updated before the setpoint is saved, so the save reads back the
            // new values.
            HomeCoordinates = new CoordinatesFloatType(pan, tilt);
            // normally we would wait for the API MetaData file to be read, but HomeCoordinates don't have GUI controls
            // and this command is from the API file (it is the API parameters that we want saved with each setpoint)
            SaveSetpoint(31, (float)HomeCoordinates.Pan, (float)HomeCoordinates.Tilt); // make sure setpoint is updated
        }

        /// <summary>
        /// Sets the stow coordinates
        /// </summary>
        /// <param name="pan">Pan angle of stow, in range(-360.000, 360.000)</param>
        /// <param name="tilt">Tilt angle of stow, in range(-100.000, 100.000)</param>
        public void SetStowCoordinates(float pan, float tilt)
        {
            const String MethodName = "::SetStowCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.GroupCategory.XML_COMMANDS_IN, className + MethodName);

            if ((float)StowCoordinates.Pan == pan &&
                (float)StowCoordinates.Tilt == tilt)
            {
                // unchanged, no need to proceed
                return;
            }
            assertCoordinates(pan, tilt);

            // Stow is kept only on this object, and no command is queued for the device.
            StowCoordinates = new CoordinatesFloatType(pan, tilt);
        }
    }
}
