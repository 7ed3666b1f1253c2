/*
 * Exposes seven 32-bit signed position readings packed back to back in a reply's Data, from byte 4
 * to byte 31. Each getter joins four bytes low byte first, so the top byte lands in the sign bit.
 * For example, bytes 10 27 00 00 read as 10000, and FF FF FF FF read as -1. The indexes are fixed
 * numbers rather than offsets from a data-field constant, and no length is checked, so reading any
 * property needs Data to hold at least 32 bytes.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    internal class PositionValues : AmcResponse
    {
        private const string className = nameof(PositionValues);

        /// <summary>
        /// Bytes 4–7. Shift binds tighter than OR, so each byte is moved into place before the four
        /// are combined.
        /// </summary>
        public int PositionMeasured
        {
            get { return (int)((Data[4]) |
                               (Data[5]) << 8 |
                               (Data[6]) << 16 |
                               (Data[7]) << 24); }
            // Splits the value back into the same four bytes, low byte first; each byte cast drops
            // the higher bits.
            protected set
            {
                Data[4] = (byte)(value);
                Data[5] = (byte)(value >> 8);
                Data[6] = (byte)(value >> 16);
                Data[7] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Bytes 8–11, directly after the measured position.
        /// </summary>
        public int PositionTarget
        {
            get { return (int)((Data[8]) |
                               (Data[9]) << 8 |
                               (Data[10]) << 16 |
                               (Data[11]) << 24); }
            protected set
            {
                Data[8] = (byte)(value);
                Data[9] = (byte)(value >> 8);
                Data[10] = (byte)(value >> 16);
                Data[11] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Bytes 12–15.
        /// </summary>
        public int PositionDemand
        {
            get { return (int)((Data[12]) |
                               (Data[13]) << 8 |
                               (Data[14]) << 16 |
                               (Data[15]) << 24); }
            protected set
            {
                Data[12] = (byte)(value);
                Data[13] = (byte)(value >> 8);
                Data[14] = (byte)(value >> 16);
                Data[15] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Bytes 16–19.
        /// </summary>
        public int PositionLoopError
        {
            get { return (int)((Data[16]) |
                               (Data[17]) << 8 |
                               (Data[18]) << 16 |
                               (Data[19]) << 24); }
            protected set
            {
                Data[16] = (byte)(value);
                Data[17] = (byte)(value >> 8);
                Data[18] = (byte)(value >> 16);
                Data[19] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Bytes 20–23.
        /// </summary>
        public int PositionSummationInput
        {
            get { return (int)((Data[20]) |
                               (Data[21]) << 8 |
                               (Data[22]) << 16 |
                               (Data[23]) << 24); }
            protected set
            {
                Data[20] = (byte)(value);
                Data[21] = (byte)(value >> 8);
                Data[22] = (byte)(value >> 16);
                Data[23] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Bytes 24–27.
        /// </summary>
        public int PositionSummationOffset
        {
            get { return (int)((Data[24]) |
                               (Data[25]) << 8 |
                               (Data[26]) << 16 |
                               (Data[27]) << 24); }
            protected set
            {
                Data[24] = (byte)(value);
                Data[25] = (byte)(value >> 8);
                Data[26] = (byte)(value >> 16);
                Data[27] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Bytes 28–31, the last field; a reply shorter than 32 bytes cannot supply it.
        /// </summary>
        public int PositionIndexCaptureValue
        {
            get { return (int)((Data[28]) |
                               (Data[29]) << 8 |
                               (Data[30]) << 16 |
                               (Data[31]) << 24); }
            protected set
            {
                Data[28] = (byte)(value);
                Data[29] = (byte)(value >> 8);
                Data[30] = (byte)(value >> 16);
                Data[31] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionValues" /> class.
        /// </summary>
        /// <param name="data">Data buffer.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="length">Buffer length</param>
        public PositionValues(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::PositionValues";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }

        /// <summary>
        /// Builds from an existing message instead of a buffer slice; the getters read whatever
        /// Data the base holds, at the same fixed positions.
        /// </summary>
        public PositionValues(IDeviceMessage message) : base(message)
        {
            string methodName = "::PositionValues(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }
}
