using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    internal abstract class ControlParameters : AmcCommand
    {
        private const string className = nameof(ControlParameters);

        public const byte INDEX = 0x01;

        /// <summary>
        /// Four bytes are sent, but only the low two carry the control word; the upper two stay
        /// zero.
        /// </summary>
        public const int LENGTH = 4;

        /// <summary>
        /// Drive Control Word 0 Parameters (r/w)
        /// <para>This word sets value of nine on-board drive control
        /// functions. Each element is readable only when the value is
        /// zero as a safety feature.</para>
        /// </summary>
        public const byte OFFSET_DriveControlWord0 = 0x00;

        /// <summary>
        /// Drive Control Word 1 Parameters (r/w)
        /// <para>This word sets value of nine on-board drive control
        /// functions. Each element is readable only when the value is
        /// zero as a safety feature.</para>
        /// </summary>
        public const byte OFFSET_DriveControlWord1 = 0x01;

        /// <summary>
        /// Gets or sets the configuration value.
        /// </summary>
        /// <value>The value.</value>
        public UInt16 Value
        {
            get
            {
                // The control word is read low byte first from the first two data bytes.
                return (UInt16)(Data[INDEX_OF_DATA_FIELD] |
                                 (Data[INDEX_OF_DATA_FIELD + 1] << 8));
            }
            protected set
            {
                Data[INDEX_OF_DATA_FIELD] = (byte)(value);
                Data[INDEX_OF_DATA_FIELD + 1] = (byte)((value) >> 8);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlParameters" /> class.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="offset">The address.</param>
        public ControlParameters(byte cmd, byte offset)
            : base(cmd, INDEX, offset, LENGTH)
        {
            string methodName = "::ControlParameters";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class ControlParameters



    /// <summary>
    /// Enable this command to read the state of the motor enable commands.
    /// </summary>
    internal class DriveControlWord0Read : ControlParameters
    {
        private const string className = nameof(DriveControlWord0Read);

        public DriveControlWord0 DriveControlWord
        {
            // Casts the raw word straight to the flag type; unknown bits are kept as they are.
            get { return (DriveControlWord0)Value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveControlWord0Read" /> class.
        /// </summary>
        public DriveControlWord0Read() : base(CMD_READ, ControlParameters.OFFSET_DriveControlWord0)
        {
            string methodName = "::DriveControlWord0Read";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of DriveControlWord0Read



    internal class DriveControlWord0Write : ControlParameters
    {
        private const string className = nameof(DriveControlWord0Write);

        public DriveControlWord0 DriveControlWord
        {
            get { return (DriveControlWord0)Value; }
            set { Value = (UInt16)value; }
        }

        /// <summary>
        /// Enable this command to enable motor commands on the Control Panel LCD
        /// or write access to the Device Control.
        /// </summary>
        public DriveControlWord0Write(DriveControlWord0 driveControlWord) : base(CMD_WRITE, ControlParameters.OFFSET_DriveControlWord0)
        {
            string methodName = "::DriveControlWord0Write";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // Assigned after the base constructor has sized the frame for a write, so both data
            // bytes exist.
            DriveControlWord = driveControlWord;
        }
    } // end of DriveControlWord0Write



    /// <summary>
    /// Enable this command to read the state of the motor enable commands.
    /// </summary>
    internal class DriveControlWord1Read : ControlParameters
    {
        private const string className = nameof(DriveControlWord1Read);

        /// <summary>
        /// Matches ControlParameters.OFFSET_DriveControlWord1.
        /// </summary>
        public const byte OFFSET = 0x01;

        public DriveControlWord1 DriveControlWord
        {
            get { return (DriveControlWord1)Value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveControlWord1Read" /> class.
        /// </summary>
        public DriveControlWord1Read() : base(CMD_READ, OFFSET)
        {
            string methodName = "::DriveControlWord1Read";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of DriveControlWord1Read



    internal class DriveControlWord1Write : ControlParameters
    {
        private const string className = nameof(DriveControlWord1Write);

        public const byte OFFSET = 0x01;

        public DriveControlWord1 DriveControlWord
        {
            get { return (DriveControlWord1)Value; }
            set { Value = (UInt16)value; }
        }

        /// <summary>
        /// Enable this command to enable motor commands on the Control Panel LCD
        /// or write access to the Device Control.
        /// </summary>
        public DriveControlWord1Write(DriveControlWord1 driveControlWord) : base(CMD_WRITE, OFFSET)
        {
            string methodName = "::DriveControlWord1Write";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            DriveControlWord = driveControlWord;
        }
    } // end of DriveControlWord1Write
}
