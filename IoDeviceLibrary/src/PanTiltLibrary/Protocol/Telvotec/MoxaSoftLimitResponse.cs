/*
 * Reads a response frame whose payload byte at index 3 encodes a soft-limit axis and direction as
 * an AxisDirectionType. An instance either wraps a MoxaResponse whose command byte matches, or is
 * built as an acknowledged frame with one data byte by default.
 */
using System;

using System.Diagnostics;

using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoxaSoftLimitResponse : MoxaResponse
    {
        private const string className = "MoxaSoftLimitResponse";
        protected const int indexOfSoftLimitAxisAndDirection = 3;
        public AxisDirectionType AxisAndDirection
        {
            get
            {
                // The getter treats the byte as a position in the list from Enum.GetNames, which
                // .NET orders by underlying value. For example, byte 2 selects the third name. A
                // byte at or past the number of names throws ArgumentOutOfRangeException.
                string[] names = Enum.GetNames(typeof(AxisDirectionType));
                int i = (int)Data[indexOfSoftLimitAxisAndDirection];
                if (i >= names.Length)
                {
                    throw new ArgumentOutOfRangeException("Unkown Soft Limit Axis And Direction");
                }
                return (AxisDirectionType)Enum.Parse(typeof(AxisDirectionType), names[i]);
            }
            set
            {
                // The setter stores the enum's underlying value, cast to byte.
                Data[indexOfSoftLimitAxisAndDirection] = (byte) value;

                UpdateDebugMessage();
            }
        }

        public MoxaSoftLimitResponse(MoxaResponse response, byte command) : base (response, command)
        {
            string methodName = "::MoxaSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

        }

        /// <summary>
        /// The default of one data byte gives a 5-byte frame whose axis byte starts at 0.
        /// </summary>
        public MoxaSoftLimitResponse(byte command, int dataLength = 1) : base(command, dataLength)
        {
            string methodName = "::MoxaSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            UpdateDebugMessage();
        }
    }
}
