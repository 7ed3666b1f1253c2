/*
 * Builds frames for command index 0xD1. The abstract base fixes the index and passes command,
 * offset and length on to AmcCommand, and two subclasses choose read or write at offset 0 with a
 * two-byte length. A read frame is only the four header bytes 01 D1 00 01, with one data word
 * requested. A write frame is 02 D1 00 01 followed by two data bytes, which the shown code leaves
 * at zero.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    internal abstract class ControlLoopConfig : AmcCommand
    {
        private const string className = nameof(ControlLoopConfig);

        public const byte INDEX = 0xD1;

        public ControlLoopConfig(byte cmd, byte offset, int length)
            : base(cmd, INDEX, offset, length)
        {
            string methodName = "::ControlLoopConfig";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }


    internal class SetControlLoopConfig : ControlLoopConfig
    {
        /// <summary>
        /// The trace label differs from the class name, so log searches must use this string.
        /// </summary>
        private const string className = "AmcSetControlLoopConfig";

        public const byte OFFSET = 0x00;

        public const int LENGTH = 2;

        public SetControlLoopConfig() : base(CMD_WRITE, OFFSET, LENGTH)
        {
            string methodName = "::AmcSetControlLoopConfig";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class SetControlLoopConfig


    internal class GetControlLoopConfig : ControlLoopConfig
    {
        private const string className = "AmcGetControlLoopConfig";

        public const byte OFFSET = 0x00;

        public const int LENGTH = 2;

        public GetControlLoopConfig() : base(CMD_READ, OFFSET, LENGTH)
        {
            string methodName = "::AmcGetControlLoopConfig";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class GetControlLoopConfig
}
