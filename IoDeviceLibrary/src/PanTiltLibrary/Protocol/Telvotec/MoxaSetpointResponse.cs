/*
 * Reads a response frame whose single payload byte, at index 3, is a setpoint number, and exposes
 * it both as an int and as a SetpointType. An instance either wraps a MoxaResponse whose command
 * byte matches, or is built with one data byte by default, which gives a 5-byte acknowledged
 * frame.
 */
using System;

using System.Diagnostics;

using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoxaSetpointResponse : MoxaResponse
    {
        private const string className = "MoxaSetpointResponse";

        protected const int indexOfSetpointNumber = 3;
        public int SetpointNumber
        {
            get
            {
                // The getter reads a single unsigned byte, so it returns 0 to 255.
                return Data[indexOfSetpointNumber];
            }
            set
            {
                // Values above 255 throw ArgumentOutOfRangeException before the frame is changed.
                if (value > Byte.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }

                Data[indexOfSetpointNumber] = (byte)value;

                UpdateDebugMessage();
            }
        }

        /// <summary>
        /// A new SetpointType is built from the current byte at each read.
        /// </summary>
        public SetpointType Setpoint
        {
            get
            {
                return new SetpointType (SetpointNumber);
            }
        }

        public MoxaSetpointResponse(MoxaResponse response, byte command) : base(response, command)
        {
            string methodName = "::MoxaSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

        }

        public MoxaSetpointResponse(byte command, int dataLength = 1) : base(command, dataLength)
        {
            string methodName = "::MoxaSetpointResponse(byte, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

        }
    }
}
