/*
 * Builds frames for command index 0x04, each one data word long: ResetHeartbeat writes offset 0,
 * SetConsumerTimeout writes offset 1 and ReadConsumerTimeout reads it. Both writers store a 16-bit
 * value low byte first at data bytes 4 and 5, and both load zero in their constructors. Their
 * frames are therefore 02 04 00 01 00 00 and 02 04 01 01 00 00. The read frame is the four header
 * bytes 01 04 01 01.
 */
using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    internal abstract class HeartbeatParameters : AmcCommand
    {
        private const string className = nameof(HeartbeatParameters);

        public const byte INDEX = 0x04;

        public const int LENGTH = 2;

        public HeartbeatParameters(byte cmd, byte offset)
            : base(cmd, INDEX, offset, LENGTH)
        {
            string methodName = "::HeartbeatParameters";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class HeartbeatParameters


    internal class ResetHeartbeat : HeartbeatParameters
    {
        private const string className = nameof(ResetHeartbeat);

        public const byte OFFSET = 0x00;

        /// <summary>
        /// Little-endian word at data bytes 4–5; for example, 0x1234 is stored as 34 12.
        /// </summary>
        public UInt16 HeartBeat
        {
            get
            {
                return (UInt16)(Data[INDEX_OF_DATA_FIELD + 1] << 8 |
                    Data[INDEX_OF_DATA_FIELD]);
            }
            private set
            {
                Data[INDEX_OF_DATA_FIELD] = (byte)(value);
                Data[INDEX_OF_DATA_FIELD + 1] = (byte)((value) >> 8);
            }
        }



        public ResetHeartbeat() : base(CMD_WRITE, OFFSET)
        {
            string methodName = "::ResetHeartbeat";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // Zero is the only value this class ever sends, since the setter is private.
            HeartBeat = 0;
        }
    } // end of class ResetHeartbeat


    internal class SetConsumerTimeout : HeartbeatParameters
    {
        private const string className = nameof(SetConsumerTimeout);

        public const byte OFFSET = 0x01;

        /// <summary>
        /// Same low-byte-first layout and data bytes as HeartBeat, but the frame targets offset 1.
        /// </summary>
        public UInt16 ConsumerTimeout
        {
            get
            {
                return (UInt16)(Data[INDEX_OF_DATA_FIELD + 1] << 8 |
                    Data[INDEX_OF_DATA_FIELD]);
            }
            private set
            {
                Data[INDEX_OF_DATA_FIELD] = (byte)(value);
                Data[INDEX_OF_DATA_FIELD + 1] = (byte)((value) >> 8);
            }
        }


        public SetConsumerTimeout()
            : base(CMD_WRITE, OFFSET)
        {
            string methodName = "::SetConsumerTimeout";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            ConsumerTimeout = 0;
        }
    } // end of class SetConsumerTimeout


    internal class ReadConsumerTimeout : HeartbeatParameters
    {
        private const string className = nameof(ReadConsumerTimeout);

        public const byte OFFSET = 0x01;

        /// <summary>
        /// The read frame carries no data bytes; AmcCommand.CreateResponse takes the reply's length
        /// from the word count in its fourth byte.
        /// </summary>
        public ReadConsumerTimeout() : base(CMD_READ, OFFSET)
        {
            string methodName = "::ReadConsumerTimeout";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class ReadConsumerTimeout
}
