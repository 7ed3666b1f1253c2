/// <summary>
/// This command directs the Machine to save the pan and tilt angles contained in the command to the angle setpoint specified.  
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
    /// Angle command with code 39 that also carries a setpoint number. It moves the pan and tilt
    /// fields one byte further into the data so that the setpoint byte fits ahead of them.
    /// </summary>
    [ComVisible(false)]
    public class SaveCoordinatesToSetpointCommand : AngleCommand
    {

        #region Constants

        private const string className = "SaveCoordinatesToSetpointCommand";

        public const byte COMMAND = 39;

        /// <summary>
        /// Payload size handed to the base: the leading setpoint byte plus the pan and tilt fields
        /// that follow it.
        /// </summary>
        public const int COMMAND_DATA_LENGTH = 5;
        #endregion

        #region Constructors

        #region Properties

        /// <summary>
        /// Fixed message offset of the setpoint byte.
        /// </summary>
        private const int indexOfSetpointNumber = 3;
        /// <summary>
        /// The setter keeps only the low 8 bits, so 256 is stored as 0 and 300 as 44. The getter
        /// always returns 0 to 255.
        /// </summary>
        public int SetpointNumber
        {
            get { return (int)Data[indexOfSetpointNumber]; }
            protected set { Data[indexOfSetpointNumber] = (byte)value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the explicit data length so the base sizes Data for the extra setpoint byte, and
        /// then fills in that byte.
        /// </summary>
        public SaveCoordinatesToSetpointCommand(SetpointType setpoint, CoordinatesFloatType angles)
            : base(COMMAND, COMMAND_DATA_LENGTH, angles)
        {
            string methodName = "::SaveCoordinatesToSetpointCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);

            // The enum value is stored as a raw byte.
            SetpointNumber = (int)setpoint;

            // The message string is rebuilt after the setpoint byte is written, so the outgoing
            // text includes it.
            CreateMessageString();
        }
            
        /// <summary>
        /// Receiving form: the setpoint number and angles are read straight from the decoded Data
        /// through the properties.
        /// </summary>
        public SaveCoordinatesToSetpointCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SaveCoordinatesToSetpointCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Any command code other than 39 throws.
                throw new FormatException(className + methodName);
            }
        }

        #endregion

        #endregion

        #region Hidden Base Class Methods

        /// <summary>
        /// Runs the base initialization first, then moves the pan offset to one past the start of
        /// data and places tilt directly after the pan field.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);

            base.InitializeProperties();

            // these need to be defined before calling subsequest initialize/create methods

            indexOfPan = Command.indexOfData + 1;
            indexOfTilt = indexOfPan + COORDINATE_BYTE_LENGTH;
        }

        /// <summary>
        /// Sets the shifted offsets itself, then writes the raw pan and tilt values and rebuilds
        /// the message. The offsets are assigned before RawPan and RawTilt are written.
        /// </summary>
        protected override void InitializeProperties(short rawPan, short rawTilt)
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);

            // these need to be defined before calling subsequest initialize/create methods
            indexOfPan = Command.indexOfData + 1;
            indexOfTilt = indexOfPan + COORDINATE_BYTE_LENGTH;

            RawPan = rawPan;
            RawTilt = rawTilt;
            CreateMessageString();
        }


        #endregion
    }
}
