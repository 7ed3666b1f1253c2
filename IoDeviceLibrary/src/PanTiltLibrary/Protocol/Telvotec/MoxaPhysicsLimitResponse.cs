/*
 * Reads a response frame holding two unsigned 16-bit big-endian values, pan at bytes 3–4 and tilt
 * at bytes 5–6, and returns them together as a PhysicsLimitType. An instance either wraps a
 * MoxaResponse whose command byte matches, or is built as an 8-byte acknowledged frame whose
 * setters write the values back.
 */
using System;

using System.Diagnostics;

using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoxaPhysicsLimitResponse : MoxaResponse
    {
        private const string className = "MoxaPhysicsLimitResponse";
        protected const int indexOfSetpointNumber = 3;

        private const int indexOfPan = 3;
        public uint Pan
        {
            get
            {
                // The value is unsigned, so the range is 0 to 65535; for example, 0x01 0x2C gives
                // 300.
                return (UInt16)( ( (UInt16) Data[indexOfPan]) << 8 | Data[indexOfPan + 1]);
            }
            set
            {
                // Only the low 16 bits are stored; for example, 70000 is written as 0x1170 and
                // reads back as 4464.
                Data[indexOfPan]     = (byte)(value >> 8);
                Data[indexOfPan + 1] = (byte)(value);

                UpdateDebugMessage();
            }
        }

        private const int indexOfTilt = 5;
        public uint Tilt
        {
            get
            {
                return (UInt16)(((UInt16)Data[indexOfTilt]) << 8 | Data[indexOfTilt + 1]);
            }
            set
            {
                Data[indexOfTilt] = (byte)(value >> 8);
                Data[indexOfTilt + 1] = (byte)(value);

                UpdateDebugMessage();
            }
        }

        public PhysicsLimitType PhysicsLimitProperty
        {
            get
            {
                // Both values are decoded at each call, and the int casts never produce a negative
                // number.
                return new PhysicsLimitType ((int) Pan, (int) Tilt);
            }
        }

        public MoxaPhysicsLimitResponse(MoxaResponse response, byte command) : base(response, command)
        {
            string methodName = "::MoxaPhysicsLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

        }

        /// <summary>
        /// The 4 data bytes give an 8-byte frame with both values starting at 0.
        /// </summary>
        public MoxaPhysicsLimitResponse(byte command) : base(command, 4)
        {
            string methodName = "::MoxaPhysicsLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            UpdateDebugMessage();
        }
    }
}
