using System;
using System.Diagnostics;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Multi-byte fields of a response frame. Like the length field and the fault word, every
    /// field is stored little-endian: the low byte at the given index.
    /// </summary>
    public partial class MassNotificationResponse
    {
        /// <summary>
        /// Trace id of the detailed response decoding.
        /// </summary>
        protected const int cLEVEL_FULL_DETAIL = (int)TraceEventType.Verbose;

        protected UInt16 GetUInt16Data(int index)
        {
            return (UInt16)(Data[index] | (Data[index + 1] << 8));
        }

        protected void SetUInt16Data(int index, UInt16 value)
        {
            Data[index] = (byte)value;
            Data[index + 1] = (byte)(value >> 8);
        }

        protected Int16 GetInt16Data(int index)
        {
            return (Int16)GetUInt16Data(index);
        }

        protected void SetInt16Data(int index, Int16 value)
        {
            SetUInt16Data(index, (UInt16)value);
        }

        protected UInt32 GetUInt32Data(int index)
        {
            return (UInt32)(Data[index] | (Data[index + 1] << 8) | (Data[index + 2] << 16) | (Data[index + 3] << 24));
        }

        protected void SetUInt32Data(int index, UInt32 value)
        {
            for (int i = 0; i < 4; i++)
            {
                Data[index + i] = (byte)(value >> (8 * i));
            }
        }

        protected UInt64 GetUInt64Data(int index)
        {
            return (UInt64)GetUInt32Data(index) | ((UInt64)GetUInt32Data(index + 4) << 32);
        }

        protected void SetUInt64Data(int index, UInt64 value)
        {
            SetUInt32Data(index, (UInt32)value);
            SetUInt32Data(index + 4, (UInt32)(value >> 32));
        }
    }
}
