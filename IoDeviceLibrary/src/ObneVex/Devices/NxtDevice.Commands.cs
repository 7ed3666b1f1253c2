/*
 * Turns pan-tilt requests into command objects and puts them on the transmit queue through
 * AddCommandToTransmitQueue; no method here waits for or returns a device reply. Overloads that
 * take plain numbers wrap them in typed values (JogType, SetpointType, CoordinatesFloatType, limit
 * types) and forward to the typed overload, which builds and queues the command. Jog, absolute
 * move, speed-limit and acceleration-limit requests are dropped when they equal the Jog,
 * OffsetCoordinates, MachineSpeedLimits or MachineAccelerationLimits values, so repeated identical
 * calls do not flood the queue. Reset clears the transmit buffer and sets DeviceResetTimerInterval
 * before queueing its own command, and GetRegisters does nothing until StartupComplete is set.
 */
using System;
using System.Xml.Serialization;

using PanTiltLibrary;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace ObneVex.Devices
{
	public partial class NxtDevice : NxtBoardControlledDevice
	{
		/// <summary>
		/// Queues register and status reads for both drives, and the command form depends on
		/// PanTiltServoDrive. The Amc branch queues eight SendRawAmcStringCommand objects: four
		/// query constants, each sent to the pan drive and then to the tilt drive. The Elmo branch
		/// sends eight raw strings the same way, sixteen sends in all. Any other drive type only
		/// traces.
		/// </summary>
		public void GetRegisters() {
			String methodHandlerName = "::GetRegisters";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Before startup completes this returns silently, so callers get no error and nothing
			// is queued.
			if (!StartupComplete) {
				return;
			}

			if (PanTiltServoDrive == PanTiltServoDriveType.Amc) {
				SendRawAmcStringCommand command;

				// A new command object is created for every drive and query pair; the variable is
				// only reassigned, so every queued entry is a distinct object with its own
				// IsUserCommand setting.
				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_DRIVE_STATUS);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_DRIVE_STATUS);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_DRIVE_STATUS_HISTORY);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_DRIVE_STATUS_HISTORY);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_FEEDBACK_HARDWARE_DIAGNOSTICS);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_FEEDBACK_HARDWARE_DIAGNOSTICS);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_INTERFACE_INPUT_REGISTERS);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);

				command = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_INTERFACE_INPUT_REGISTERS);
				command.IsUserCommand = false;
				AddCommandToTransmitQueue(command);
			}
			else if (PanTiltServoDrive == PanTiltServoDriveType.Elmo) {
				// Each query string is passed unchanged to SendRawCommandString, pan first and
				// then tilt.
				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "EC");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "EC");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "MF");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "MF");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "PE");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "PE");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "SR");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "SR");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "WS[19]");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[19]");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "WS[93]");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[93]");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "WS[94]");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[94]");

				SendRawCommandString(PanTiltDriveNumberType.PanDrive,  "WS[95]");
				SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[95]");
			}
			else {
				// For drive types other than Amc or Elmo nothing is sent; this only repeats the
				// entry trace.
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);
			}
		}

		/// <summary>
		/// Raw values go straight into JogType with no range check; SetJogSpeed and SetJogPercent
		/// are the checked paths into the same SetJog(JogType).
		/// </summary>
		public void SetJog(Int32 panSpeed, Int32 tiltSpeed) {
			String methodHandlerName = "::SetJog(int, int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			JogType requestedJogSpeed = new JogType(panSpeed,tiltSpeed);
			SetJog(requestedJogSpeed);
		}

		/// <summary>
		/// Rejects any axis whose magnitude exceeds SpeedMaximum for that axis, then scales the
		/// speed to a raw value in -125..125 and rounds half away from zero. Example with
		/// SpeedMaximum.Pan of 50: pan 1 gives 1*125/50 = 2.5, then 2.5+0.5 = 3.0, truncated to 3.
		/// Pan -1 gives 3 with the sign restored, so -3. Pan 50 gives exactly 125.
		/// </summary>
		public void SetJogSpeed(float pan, float tilt) {
			String methodHandlerName = "::SetJogSpeed(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			float absoluteValue;

			// The check uses the absolute value, so negative speeds in the opposite direction get
			// the same bound as positive ones.
			absoluteValue = Math.Abs(pan);
			if (absoluteValue > (float)SpeedMaximum.Pan) {
				throw new ArgumentOutOfRangeException("pan speed (" + pan.ToString() + ") exceeds absolute maximum: " + SpeedMaximum.Pan.ToString());
			}
			absoluteValue = Math.Abs(tilt);
			if (absoluteValue > (float)SpeedMaximum.Tilt) {
				throw new ArgumentOutOfRangeException("tilt speed (" + tilt.ToString() + ") exceeds absolute maximum: " + SpeedMaximum.Tilt.ToString());
			}

			int rawPan;
			// The float product is cast to double before the division by the axis maximum.
			double convertedPan = ((double)(pan * 125f)) / ((double)SpeedMaximum.Pan);
				// The magnitude is rounded and the sign is put back afterwards, which keeps
				// rounding symmetric; truncating a negative value plus 0.5 would round -2.5 to -2
				// instead of -3.
				rawPan = (Int32)(Math.Abs(convertedPan) + 0.5);
				if (pan < 0) {
					rawPan *= -1;
				}
			int rawTilt;
			// Tilt uses the same scaling against SpeedMaximum.Tilt, so the two axes can have
			// different maxima but share the same raw range.
			double convertedTilt = ((double)(tilt * 125f)) / ((double)SpeedMaximum.Tilt);
				rawTilt = (Int32)(Math.Abs(convertedTilt) + 0.5);
				if (tilt < 0) {
					rawTilt *= -1;
				}
			JogType requestedJogSpeed = new JogType(rawPan,rawTilt);

			SetJog(requestedJogSpeed);
		}

		/// <summary>
		/// Accepts percentages in -100..100 per axis and maps them onto the same -125..125 raw
		/// range as SetJogSpeed. Example: 50 gives 62.5, then 63.0, so 63; -50 gives -63; 1 gives
		/// 1.25, then 1.75, truncated to 1; 100 gives 125.
		/// </summary>
		public void SetJogPercent(float pan, float tilt) {
			String methodHandlerName = "::SetJogPercent(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			float absoluteValue;

			absoluteValue = Math.Abs(pan);
			if (absoluteValue > 100f) {
				throw new ArgumentOutOfRangeException("pan speed (" + pan.ToString() + ") exceeds absolute maximum: " + 100f.ToString());
			}
			absoluteValue = Math.Abs(tilt);
			if (absoluteValue > 100f) {
				throw new ArgumentOutOfRangeException("tilt speed (" + tilt.ToString() + ") exceeds absolute maximum: " + 100f.ToString());
			}

			int rawPan;
			double convertedPan = pan * 125f / 100f;
				rawPan = (Int32)(Math.Abs(convertedPan) + 0.5);
				if (pan < 0) {
					rawPan *= -1;
				}
			int rawTilt;
			double convertedTilt = tilt * 125f / 100f;
				rawTilt = (Int32)(Math.Abs(convertedTilt) + 0.5);
				if (tilt < 0) {
					rawTilt *= -1;
				}
			JogType requestedJogSpeed = new JogType(rawPan,rawTilt);

			SetJog(requestedJogSpeed);
		}

		/// <summary>
		/// All jog overloads end here. A nonzero request equal to Jog is dropped. A zero request on
		/// both axes is never dropped, even when Jog is already zero, so every stop request is
		/// queued.
		/// </summary>
		public void SetJog(JogType jogSpeed) {
			String methodHandlerName = "::SetJog(JogType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);
			// This Critical trace runs before the duplicate check, so it logs every requested jog,
			// including the ones that are then dropped.
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,16,className+methodHandlerName+": "+jogSpeed.ToString());

			if ((Jog == jogSpeed) && ((jogSpeed.Pan != 0) || (jogSpeed.Tilt != 0))) {
				// do not continuously request nonzero values
				return;
			}
			// Zero on both axes falls through to the queueing below like any other value; this
			// branch only traces.
			if ((jogSpeed.Pan == 0) && (jogSpeed.Tilt == 0)) {
				// do not dump our queue out.  Zero jog can happen when user no longer requests values
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);
			}


			JogCommand command = new JogCommand(jogSpeed);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Raw angles from the device format are turned into float degrees by
		/// MoxaResponse.ConvertRawAngleToFloat, so they pass through the same assertCoordinates
		/// range check as float callers.
		/// </summary>
		public void MoveToCoordinatesRaw(int rawPanAngle, int rawTiltAngle) {
			String methodHandlerName = "::MoveToCoordinatesRaw";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// We convert raw into floats return then back to raw so that we dont test our range everytime in 
			MoveToCoordinates(MoxaResponse.ConvertRawAngleToFloat(rawPanAngle), MoxaResponse.ConvertRawAngleToFloat(rawTiltAngle));
		}

		/// <summary>
		/// assertCoordinates runs before the coordinate value is built. If it throws, the exception
		/// reaches the caller and nothing is queued.
		/// </summary>
		public void MoveToCoordinates(float pan, float tilt) {
			String methodHandlerName = "::MoveToCoordinates(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			try {
				assertCoordinates(pan, tilt);
				CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(pan,tilt);
				MoveToCoordinates(panAndTiltAngles);
			}
			catch (Exception ex) {
				throw ex;
			}
		}
		/// <summary>
		/// The move is dropped when the target equals OffsetCoordinates. The Critical trace logs
		/// the target together with the command's Message for every queued move.
		/// </summary>
		public void MoveToCoordinates(CoordinatesFloatType panAndTiltAngles) {
			String methodHandlerName = "::MoveToCoordinates(CoordinatesFloatType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			if (OffsetCoordinates == panAndTiltAngles) {
				// do not continuously request movement
				return;
			}
			MoveToCoordinatesCommand command = new MoveToCoordinatesCommand(panAndTiltAngles);
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical,8,className+methodHandlerName+": "+panAndTiltAngles.ToString()+", "+command.Message);
			AddCommandToTransmitQueue(command);
		}

		// The pan-tilt head knows no position of its own, so a GPS target cannot be turned into angles here.
		public void MoveToGpsCoordinates(double latitude, double longitude, double elevation) {
			String methodHandlerName = "::MoveToGpsCoordinates";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Always throws NotSupportedException after the trace, so callers must be ready to
			// catch it; nothing is queued.
			throw new NotSupportedException(className+methodHandlerName+": the pan-tilt head has no location of its own");
		}

		/// <summary>
		/// The setpoint number is wrapped in SetpointType with no range check in this method.
		/// </summary>
		public void MoveToSetpoint(Int32 number) {
			String methodHandlerName = "::MoveToSetpoint(int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			SetpointType setpoint = new SetpointType(number);
			MoveToSetpoint(setpoint);
		}
		public void MoveToSetpoint(SetpointType setpoint) {
			String methodHandlerName = "::MoveToSetpoint(SetpointType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// One command is queued per call, with no duplicate suppression, so calling twice
			// queues two moves to the same setpoint.
			MoveToSetpointCommand command = new MoveToSetpointCommand(setpoint);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// A relative move: there is no assertCoordinates check and no duplicate check, so each
		/// call queues another increment and identical calls add up.
		/// </summary>
		public void MoveIncrementallyByAngles(float panAngle,float tiltAngle) {
			String methodHandlerName = "::MoveIncrementallyByAngles(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(panAngle,tiltAngle);
			MoveIncrementallyByAngles(panAndTiltAngles);
		}
		public void MoveIncrementallyByAngles(CoordinatesFloatType panAndTiltAngles) {
			String methodHandlerName = "::MoveIncrementallyByAngles(CoordinatesFloatType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			MoveIncrementallyByAnglesCommand command = new MoveIncrementallyByAnglesCommand(panAndTiltAngles);
			AddCommandToTransmitQueue(command);
		}

		public void MoveToSetpointHome() {
			String methodHandlerName = "::MoveToSetpointHome";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Each call queues one parameterless home command; there is no check against a move
			// already queued.
			MoveToSetpointHomeCommand command = new MoveToSetpointHomeCommand();
			AddCommandToTransmitQueue(command);
		}

		public void MoveToMachineCenter() {
			String methodHandlerName = "::MoveToMachineCenter";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Like the home move, each call queues a new command unconditionally.
			MoveToMachineCenterCommand command = new MoveToMachineCenterCommand();
			AddCommandToTransmitQueue(command);
		}

		public void SavePresentPositionToSetpoint(Int32 number) {
			String methodHandlerName = "::SavePresentPositionToSetpoint(int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Stores whatever position the head has when this command is sent, so it depends on
			// moves queued before it.
			SetpointType setpoint = new SetpointType(number);
			SavePresentPositionToSetpoint(setpoint);
		}
		public void SavePresentPositionToSetpoint(SetpointType setpoint) {
			String methodHandlerName = "::SavePresentPositionToSetpoint(SetpointType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			SavePresentPositionToSetpointCommand command = new SavePresentPositionToSetpointCommand(setpoint);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Builds the setpoint and coordinates from plain values and forwards them. Unlike
		/// MoveToCoordinates, no coordinate range check is applied here.
		/// </summary>
		public void SaveSetpoint(Int32 setpointNumber, float pan, float tilt) {
			String methodHandlerName = "::SaveCoordinatesToSetpoint(int, float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			SetpointType setpoint = new SetpointType(setpointNumber);
			CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(pan,tilt);
			SaveCoordinatesToSetpoint(setpoint, panAndTiltAngles);
		}
		public void SaveCoordinatesToSetpoint(SetpointType setpoint, CoordinatesFloatType panAndTiltAngles) {
			String methodHandlerName = "::SaveCoordinatesToSetpoint(SetpointType, CoordinatesFloatType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// The coordinates are stored as given by the typed overload; the head does not move as
			// part of this.
			SaveCoordinatesToSetpointCommand command = new SaveCoordinatesToSetpointCommand(setpoint, panAndTiltAngles);
			AddCommandToTransmitQueue(command);
		}

		public void SavePresentPositionAsSoftLimit(AxisDirectionType softLimitAxisAndDirection) {
			String methodHandlerName = "::SavePresentPositionAsSoftLimit";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// The axis and direction value is passed unchanged to the command; the limit comes
			// from the head's position when the command is sent.
			SavePresentPositionAsSoftLimitCommand command = new SavePresentPositionAsSoftLimitCommand(softLimitAxisAndDirection);
			AddCommandToTransmitQueue(command);
		}

		public void SavePresentPositionAsOffsetCenter() {
			String methodHandlerName = "::SavePresentPositionAsOffsetCenter";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// The center is taken from the position at send time, so commands queued earlier
			// affect what is saved.
			SavePresentPositionAsOffsetCenterCommand command = new SavePresentPositionAsOffsetCenterCommand();
			AddCommandToTransmitQueue(command);
		}

		public void OffsetUserCoordinatesOriginByAngles(float panAngle, float tiltAngle) {
			String methodHandlerName = "::OffsetUserCoordinatesOriginByAngles(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// A relative offset: each call queues another adjustment, so repeated calls add up.
			CoordinatesFloatType panAndTiltAngles = new CoordinatesFloatType(panAngle, tiltAngle);
			OffsetUserCoordinatesOriginByAngles(panAndTiltAngles);
		}
		public void OffsetUserCoordinatesOriginByAngles(CoordinatesFloatType panAndTiltAngles) {
			String methodHandlerName = "::OffsetUserCoordinatesOriginByAngles(CoordinatesFloatType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand command = new OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand(panAndTiltAngles);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Clockwise and Counterclockwise select the pan wrapper, and every other direction is
		/// treated as tilt. The angle is read back through the wrapper's Value, times 100 and
		/// truncated toward zero to a raw integer. Example: 45.5 gives 4550; -0.015 gives -1.5,
		/// truncated to -1.
		/// </summary>
		public void SetSoftLimit(AxisDirectionType softLimitAxisAndDirection, float angle) {
			String methodHandlerName = "::SaveEnteredValueToSoftLimit(AxisDirectionType, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			ConstrainedFloatType desired = null;

			if ((softLimitAxisAndDirection == AxisDirectionType.Clockwise) || (softLimitAxisAndDirection == AxisDirectionType.Counterclockwise)) {
				desired = new PanAngleCoordinateFloatType(angle);
			}
			else {
				desired = new TiltAngleCoordinateFloatType(angle);
			}

			// The (int) cast truncates instead of rounding, so fractions below a hundredth of a
			// degree are lost toward zero.
			SaveEnteredValueToSoftLimit(softLimitAxisAndDirection,((int)(desired.Value * 100)));
		}

		/// <summary>
		/// Uses the same axis choice as SetSoftLimit; the raw value is wrapped in the pan or tilt
		/// raw type before it goes into the command.
		/// </summary>
		public void SaveEnteredValueToSoftLimit(AxisDirectionType softLimitAxisAndDirection, int rawAngle) {
			String methodHandlerName = "::SaveEnteredValueToSoftLimit(AxisDirectionType, int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			ConstrainedIntegerType desired = null;

			if ((softLimitAxisAndDirection == AxisDirectionType.Clockwise) || (softLimitAxisAndDirection == AxisDirectionType.Counterclockwise)) {
				desired = new PanAngleCoordinateRawType(rawAngle);
			}
			else {
				desired = new TiltAngleCoordinateRawType(rawAngle);
			}
		
			SaveEnteredValueToSoftLimitCommand command = new SaveEnteredValueToSoftLimitCommand(softLimitAxisAndDirection, desired);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Only queues the read; the limit value is not returned by this method.
		/// </summary>
		public void ReadSoftLimit(AxisDirectionType softLimitAxisAndDirection) {
			String methodHandlerName = "::ReadSoftLimit";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			ReadSoftLimitCommand command = new ReadSoftLimitCommand(softLimitAxisAndDirection);
			AddCommandToTransmitQueue(command);
		}


		public void ReadSetpointCoordinates(Int32 setpointNumber) {
			String methodHandlerName = "::ReadSetpointCoordinates(int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Wraps the number and forwards it, with no range check here.
			SetpointType setpoint = new SetpointType(setpointNumber);
			ReadSetpointCoordinates(setpoint);
		}
		public void ReadSetpointCoordinates(SetpointType setpoint) {
			String methodHandlerName = "::ReadSetpointCoordinates(SetpointType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Queues the read; the coordinates are not returned by this method.
			ReadSetpointCoordinatesCommand command = new ReadSetpointCoordinatesCommand(setpoint);
			AddCommandToTransmitQueue(command);
		}

		public void ReadOffsetAngle() {
			String methodHandlerName = "::ReadOffsetAngle";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// The offset is not returned here; the method only queues the read request.
			ReadOffsetAngleCommand command = new ReadOffsetAngleCommand();
			AddCommandToTransmitQueue(command);
		}

		public void ReadInvertedStatus() {
			String methodHandlerName = "::ReadInvertedStatus";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Only queues the read, with no duplicate check, so each call adds a request.
			ReadInvertedStatusCommand command = new ReadInvertedStatusCommand();
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Each call queues one status request, with no duplicate suppression, so polling callers
		/// add one entry per call.
		/// </summary>
		public void GetPositionAndMoveStatus() {
			String methodHandlerName = "::GetPositionAndMoveStatus";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			GetPositionAndMoveStatusCommand command = new GetPositionAndMoveStatusCommand();
			AddCommandToTransmitQueue(command);
		}

		public void GetMachineStatus() {
			String methodHandlerName = "::GetMachineStatus";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Like the position query, this queues one request per call and returns immediately.
			GetMachineStatusCommand command = new GetMachineStatusCommand();
			AddCommandToTransmitQueue(command);
		}

		public void GetMachineSerialNumberAndFirmwareRevision() {
			String methodHandlerName = "::GetMachineSerialNumberAndFirmwareRevision";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// Only queues the request; this method neither waits for nor returns the reply.
			GetMachineSerialNumberAndFirmwareRevisionCommand command = new GetMachineSerialNumberAndFirmwareRevisionCommand();
			AddCommandToTransmitQueue(command);
		}

		public void SetMachineSerialNumber(String serialNumber) {
			String methodHandlerName = "::SetMachineSerialNumber";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// The serial number string is passed to the command as given, with no validation in
			// this method.
			SetMachineSerialNumberCommand command = new SetMachineSerialNumberCommand(serialNumber);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Overrides the base Reset by delegating entirely to PerformResetAndSelfTest.
		/// </summary>
		public override void Reset() {
			String methodHandlerName = "::Reset";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			PerformResetAndSelfTest();
		}
		public void PerformResetAndSelfTest() {
			String methodHandlerName = "::PerformResetAndSelfTest";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);
			// The buffer is cleared before the reset command is queued, so the clear cannot remove
			// the reset command itself.
			ClearTransmitBuffer();

			// DeviceResetTimerInterval is set to MOXA_RESET_TIME before the command is queued, so
			// the interval is already in place when the reset goes out.
			DeviceResetTimerInterval = MOXA_RESET_TIME;

			PerformResetAndSelfTestCommand command = new PerformResetAndSelfTestCommand();
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Builds a limits value with zero current speeds and the machine maxima, then
		/// SetPercentages fills in the values from the percentages before it goes to the shared
		/// typed overload.
		/// </summary>
		public void SetSpeedLimitPercentages(int panSpeedLimitPercentage, int tiltSpeedLimitPercentage) {
			String methodHandlerName = "::SetSpeedLimitPercentages(int, int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			SpeedLimitsType desiredSpeedLimits = new SpeedLimitsType(
				0f,SpeedMaximum.Pan,
				0f,SpeedMaximum.Tilt
			);

			desiredSpeedLimits.SetPercentages(panSpeedLimitPercentage,tiltSpeedLimitPercentage);

			SetSpeedLimits(desiredSpeedLimits);
		}

		public void SetSpeedLimits(float pan, float tilt) {
			String methodHandlerName = "::SetSpeedLimits(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// assertSpeeds checks the values before the limits object is built; if it throws,
			// nothing is queued.
			assertSpeeds(pan,tilt);

			SpeedLimitsType desiredSpeedLimits = new SpeedLimitsType(
				pan,SpeedMaximum.Pan,
				tilt,SpeedMaximum.Tilt
			);
		
			SetSpeedLimits(desiredSpeedLimits);
		}
		/// <summary>
		/// Limits equal to MachineSpeedLimits are dropped. Otherwise the request is recorded in
		/// desiredSpeedLimits before the command is queued, so that field holds the last queued
		/// request, not a confirmed value.
		/// </summary>
		public void SetSpeedLimits(PhysicsLimitType speedLimits) {
			String methodHandlerName = "::SetSpeedLimits(PhysicsLimitType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			if (MachineSpeedLimits == speedLimits) {
				// do not continuously request movement
				return;
			}

			this.desiredSpeedLimits = speedLimits;
			SetMachineSpeedLimitsCommand command = new SetMachineSpeedLimitsCommand(speedLimits);
			AddCommandToTransmitQueue(command);
		}

		/// <summary>
		/// Mirrors SetSpeedLimitPercentages, with zero starting values and AccelerationMaximum per
		/// axis, which SetPercentages then overwrites.
		/// </summary>
		public void SetAccelerationLimitPercentages(int panAccelerationLimitPercentage, int tiltAccelerationLimitPercentage) {
			String methodHandlerName = "::SetAccelerationLimitPercentages(int, int)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			AccelerationLimitsType desiredAccelerationLimits = new AccelerationLimitsType(
				0f,AccelerationMaximum.Pan,
				0f,AccelerationMaximum.Tilt
			);

			desiredAccelerationLimits.SetPercentages(panAccelerationLimitPercentage,tiltAccelerationLimitPercentage);
	
			SetAccelerationLimits(desiredAccelerationLimits);
		}

		public void SetAccelerationLimits(float pan, float tilt) {
			String methodHandlerName = "::SetAccelerationLimits(float, float)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			// assertAccelerations runs first, so values it rejects never reach the limits object
			// or the queue.
			assertAccelerations(pan,tilt);

			AccelerationLimitsType desiredAccelerationLimits = new AccelerationLimitsType(
				pan,AccelerationMaximum.Pan,
				tilt,AccelerationMaximum.Tilt
			);
		
			SetAccelerationLimits(desiredAccelerationLimits);
		}
		/// <summary>
		/// Limits equal to MachineAccelerationLimits are dropped. Unlike the speed path, no desired
		/// value is stored; the command is queued directly.
		/// </summary>
		public void SetAccelerationLimits(PhysicsLimitType machineAccelerationLimits) {
			String methodHandlerName = "::SetAccelerationLimits(PhysicsLimitType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16,className+methodHandlerName);

			if (MachineAccelerationLimits == machineAccelerationLimits) {
				// do not continuously request movement
				return;
			}
			SetMachineAccelerationLimitsCommand command = new SetMachineAccelerationLimitsCommand(machineAccelerationLimits);
			AddCommandToTransmitQueue(command);
		}
	}
}
