/*
 * Builds write frames for command index 0x45 that carry a signed 16-bit value; SetPosition sends
 * encoder counts at offset 0.
 */
using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    internal abstract class InterfaceInputs : AmcCommand
    {
        private const string className = nameof(InterfaceInputs);

        public const byte INDEX = 0x45;

        public const int LENGTH = 4;

        /// <summary>
        /// The base call always uses CMD_WRITE whatever cmd holds, so Data is 8 bytes with two data
        /// words, and bytes 6–7 stay zero.
        /// </summary>
        protected InterfaceInputs(byte cmd, byte offset, Int16 value) : base(CMD_WRITE, INDEX, offset, LENGTH)
        {
            string methodName = "::InterfaceInputs";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            Data[INDEX_OF_DATA_FIELD] = (byte)(value);
            // The arithmetic shift keeps the sign, so -2 (0xFFFE) is stored as the bytes FE FF.
            Data[INDEX_OF_DATA_FIELD + 1] = (byte)((value >> 8) & 0xFF);
        }
    } // end of class InterfaceInputs

    internal class SetPosition : InterfaceInputs
    {
        private const string className = nameof(SetPosition);

        public const byte OFFSET = 0x00;

        public SetPosition(Int16 encoderCounts) : base(CMD_WRITE, OFFSET, encoderCounts)
        {
            string methodName = "::SetPosition";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class SetPosition
} // end of namespace
