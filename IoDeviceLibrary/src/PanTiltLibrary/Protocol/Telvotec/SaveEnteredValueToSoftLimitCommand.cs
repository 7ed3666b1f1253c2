/// <summary>
/// This command orders the pointing system laser to save the entered value as the limit of travel for this axis in this direction, and implement this limit immediately. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command code 47 saves an entered angle as the travel limit for one axis and direction. The
    /// payload is the base axis/direction selector plus a signed 16-bit angle.
    /// </summary>
    [ComVisible(false)]
    public class SaveEnteredValueToSoftLimitCommand : SoftLimitAxisAndDirectionCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace output and FormatException text.
        /// </summary>
        private const string className = "SaveEnteredValueAsSoftLimitCommand";

        public const byte COMMAND = 47;

        /// <summary>
        /// Payload size: the selector at indexOfData plus the two angle bytes after it.
        /// </summary>
        public const int COMMAND_DATA_LENGTH = 3;
        #endregion

        #region Properties

        /// <summary>
        /// The angle occupies the two bytes immediately after the start of data.
        /// </summary>
        private const int indexOfAngle = indexOfData + 1;
        /// <summary>
        /// Big-endian signed 16-bit value. For example, -200 is written as 0xFF, 0x38; the getter
        /// joins them to 0xFF38, and the Int16 cast gives -200 back.
        /// </summary>
        public Int16 Angle
        {
            get {                
                return (Int16)((Data[indexOfAngle] << 8) | Data[indexOfAngle + 1]); }
            protected set 
            {
                Data[indexOfAngle] = (byte)((value>>8) & 0xFF); // first byte is MSB
                Data[indexOfAngle+1] = (byte)(value & 0xFF);  // second byte is LSB
            }
        }

        /// <summary>
        /// Angle in degrees, typed as pan or tilt according to the axis/direction.
        /// </summary>
        public CommonLibrary.BaseTypes.ConstrainedFloatType ConstrainedAngle { get; protected set; }
        /// <summary>
        /// The same angle in centi-degrees, typed as pan or tilt.
        /// </summary>
        public CommonLibrary.BaseTypes.ConstrainedIntegerType RawConstrainedAngle { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the angle in centi-degrees. It builds float and raw constrained forms, writes the
        /// raw value into Data, and then rebuilds the message.
        /// </summary>
        public SaveEnteredValueToSoftLimitCommand(AxisDirectionType softLimitAxisAndDirection, ConstrainedIntegerType angle)
            : base(COMMAND, COMMAND_DATA_LENGTH, softLimitAxisAndDirection)
        {
            string methodName = "::SaveEnteredValueAsSoftLimitCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 

            // the value in integer comes from a caller in centi-degrees... convert to float first...
            float floatAngle = 0.0f;
            // Centi-degrees to degrees: 4500 becomes 45.0f.
            floatAngle = (int)angle / 100.0f;

            // Clockwise and Counterclockwise select the pan types; every other direction is
            // treated as tilt.
            if (softLimitAxisAndDirection == AxisDirectionType.Clockwise || softLimitAxisAndDirection == AxisDirectionType.Counterclockwise)
            {
                ConstrainedAngle = new PanAngleCoordinateFloatType(floatAngle);
                RawConstrainedAngle = new PanAngleCoordinateRawType((int)angle);
            }
            else
            {
                ConstrainedAngle = new TiltAngleCoordinateFloatType(floatAngle);
                RawConstrainedAngle = new TiltAngleCoordinateRawType((int)angle);
            }

            // The payload is taken from the constrained raw value, not from the argument directly.
            Angle = (Int16)RawConstrainedAngle.Value;

            // Rebuilt after Angle is written so the message text holds the new bytes.
            CreateMessageString();
        }
            
        /// <summary>
        /// Receiving form: decodes the angle from Data and rebuilds both constrained forms from the
        /// axis/direction parsed by the base.
        /// </summary>
        public SaveEnteredValueToSoftLimitCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SaveEnteredValueAsSoftLimitCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Any other command code throws before the angle is decoded.
                throw new FormatException(className + methodName);
            }

            float floatAngle = 0.0f;
            // Raw centi-degrees to degrees: -200 becomes -2.0f.
            floatAngle = Angle / 100.0f;

            // The same pan/tilt choice as the sending constructor, here using the received
            // axis/direction.
            if (AxisAndDirection == AxisDirectionType.Clockwise || AxisAndDirection == AxisDirectionType.Counterclockwise)
            {
                ConstrainedAngle = new PanAngleCoordinateFloatType(floatAngle);
                RawConstrainedAngle = new PanAngleCoordinateRawType(Angle);
            }
            else
            {
                ConstrainedAngle = new TiltAngleCoordinateFloatType(floatAngle);
                RawConstrainedAngle = new TiltAngleCoordinateRawType(Angle);
            }




        }
        #endregion
    }
}
