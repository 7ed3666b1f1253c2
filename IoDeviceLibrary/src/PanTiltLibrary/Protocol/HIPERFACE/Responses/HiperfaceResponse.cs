/*
 * Base for decoding reply packets laid out as address byte, command byte, payload and a trailing
 * XOR checksum. Each constructor lets DeviceMessage take the bytes and rejects a missing buffer or
 * one shorter than three bytes. It then builds a hex text form in Message and calls the virtual
 * ProcessResponse, which subclasses override to read their payload after the base checks.
 * IsInvalid is the flag those overrides test before decoding. It is set by a checksum mismatch or
 * by the high bit of the command byte.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class HiperfaceResponse :
        DeviceMessage
    {
        private const string className = "HiperfaceResponse";

        /// <summary>
        /// Address, Command and Checksum read and write the packet buffer in place, at offsets 0, 1
        /// and DataLength - 1.
        /// </summary>
        public byte Address
        {
            get
            {
                return (Data[0]);
            }
            protected set
            {
                Data[0] = value;
            }
        }
        protected byte Command
        {
            get
            {
                return (Data[1]);
            }
            set
            {
                Data[1] = value;
            }
        }
        protected byte Checksum
        {
            get
            {
                return (Data[this.DataLength - 1]);
            }
            set
            {
                Data[this.DataLength - 1] = value;
            }
        }

        /// <summary>
        /// True after ProcessResponse when the checksum does not match or the command has bit 0x80
        /// set. Subclasses skip payload decoding when it is true.
        /// </summary>
        public bool IsInvalid
        {
            get;
            private set;
        }

        public HiperfaceResponse(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::HiperfaceResponse(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            if (Data == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }
            if (DataLength < 3)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than minimum: " + DataLength.ToString());
            }

            Message = string.Empty;

            // CreateMessage and ProcessResponse are virtual and run here, inside the constructor.
            // Subclass overrides therefore execute before the subclass constructor body.
            CreateMessage();

            ProcessResponse();
        }

        public HiperfaceResponse(byte[] data, int startIndex, int length):
            base(data, startIndex, length)
        {
            string strMethodName = className + "::HiperfaceResponse(byte[], int, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            if (Data == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }
            if (DataLength < 3)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than minimum: " + DataLength.ToString());
            }

            Message = string.Empty;

            CreateMessage();

            ProcessResponse();
        }

        protected virtual void CreateMessage()
        {
            string strMethodName = className + "::CreateMessage";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            // Appends each byte as two uppercase hex digits, so bytes [0xFF, 0x42, 0xAD] give
            // "FF42AD".
            for (int index = 0; index < DataLength; index++)
            {
                Message += Data[index].ToString("X02");
            }
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            this.IsInvalid = false;

            IsString = false;
        }

        protected virtual void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            if (DataLength < 3)
            {
                throw new ArgumentOutOfRangeException("Invalid response data length: " + DataLength.ToString());
            }

            // Cleared first so that only the checks below decide the result.
            IsInvalid = false;

            // The XOR covers every byte except the last, which holds the checksum sent with the
            // packet.
            byte calculatedChecksum = CalculateChecksum(Data, 0, DataLength - 1);

            if (Checksum != calculatedChecksum)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, strMethodName + " : checksum error: " + Checksum.ToString() + ", " + calculatedChecksum.ToString());

                IsInvalid = true;
            }
            else
            {
                // A wrong address is only logged; it does not mark the response invalid.
                if (Address != 0xFF)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, strMethodName + " : address error: 0x" + Address.ToString("X2"));
                }

                // The high bit of the command byte is treated as an error flag: 0x42 passes, while
                // 0xC2 sets IsInvalid.
                if ((Command & 0x80) == 0x80)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, strMethodName + " : response error: 0x" + Command.ToString("X2"));

                    IsInvalid = true;
                }
            }
        }

        /// <summary>
        /// XORs length bytes starting at offset, and a zero length returns 0. For example, FF ^ 42
        /// = BD and BD ^ 10 = AD, so the packet [FF, 42, 10, AD] passes the check.
        /// </summary>
        protected byte CalculateChecksum(byte[] buffer, int offset, int length)
        {
            string strMethodName = className + "::CalculateChecksum";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            byte xor = 0;

            int index = offset;

            while (index < offset + length)
            {
                xor ^= buffer[index++];
            }

            return (xor);
        }
    }
}
