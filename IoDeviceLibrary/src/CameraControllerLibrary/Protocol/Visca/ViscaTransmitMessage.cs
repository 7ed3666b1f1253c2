/*
 * Builds VISCA command packets as byte arrays on top of DeviceCommand and matches replies read
 * back from the device. A packet can be sized empty, parsed from a hex string, copied from a
 * buffer or wrapped from another message. In the sized case the header and terminator are written
 * at once, and subclasses fill the middle bytes through the protected accessors. CreateResponse
 * scans received bytes up to the first terminator and wraps them as a ViscaResponse. Only a reply
 * that is not an acknowledgement clears WaitingForResponse.
 */
using CommonLibrary;
using static CommonLibrary.Debugging;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;

namespace CameraControllerLibrary.Protocol.Visca
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ViscaTransmitMessage : DeviceCommand
    {
        private const string className = "ViscaTransmitMessage";
        /// <summary>
        /// Fixed byte offsets in Data: the header sits at 0, the packet type at 1 and the category
        /// at 2, and the terminator is always the last byte, at DataLength - 1.
        /// </summary>
        private const Int32 INDEX_OF_PACKET_TYPE = 1;
        private const Int32 INDEX_OF_CATEGORY_CODE = 2;

        protected byte Header
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        protected byte PacketType
        {
            get { return Data[INDEX_OF_PACKET_TYPE]; }
            set { Data[INDEX_OF_PACKET_TYPE] = value; }
        }

        protected Int32 CategoryCode
        {
            get { return Data[INDEX_OF_CATEGORY_CODE]; }
            // The value is stored as one byte, so the setter keeps only the low 8 bits: 0x104 is
            // stored as 0x04.
            set { Data[INDEX_OF_CATEGORY_CODE] = (byte)value; }
        }

        protected byte Terminator
        {
            get { return Data[DataLength - 1]; }
            set { Data[DataLength - 1] = value; }
        }

        public ViscaResponse ViscaResponsePacket
        {
            // A plain cast, so it throws InvalidCastException if Response holds some other message
            // type; a null Response yields null.
            get { return (ViscaResponse)Response; }
            protected set { Response = value; }
        }

        private ViscaTransmitMessage() : base()
        {
            
        }

        public ViscaTransmitMessage(Int32 dataLength)
        {
            string methodName = "::ViscaTransmitMessage()";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // DataLength must be set before Data is allocated and before Terminator is written,
            // because Terminator indexes DataLength - 1. A length of 0 leaves Data empty and makes
            // that write throw IndexOutOfRangeException.
            DataLength = dataLength;

            Data = new Byte[DataLength];
            Header = ViscaConstants.TX_PACKET_HEADER;
            Terminator = ViscaConstants.PACKET_TERMINATOR;

            // Starts empty so that CreateMessage can append the hex text to it.
            Message = string.Empty;
        }

        /// <summary>
        /// Each byte takes two hex characters, so the byte count is Length / 2; a 6-character
        /// string gives 3 bytes. The string is checked and converted before the chained constructor
        /// runs, so an odd or over-long string throws first, and a null one throws
        /// NullReferenceException.
        /// </summary>
        public ViscaTransmitMessage(string customPacket) : this(CustomPacketToBytes(customPacket), 0, customPacket.Length / 2)
        {
            string methodName = "::ViscaTransmitMessage(String)";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public ViscaTransmitMessage(Byte[] dataBuffer, Int32 startIndex, Int32 dataLength) : base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::ViscaTransmitMessage";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Checks the copied bytes after the base constructor has stored them. It validates the
            // whole of Data rather than the dataLength argument.
            AssertValidPacket(Data, Data.Length);
            IsUserCommand = true;
            WaitingForResponse = true;
        }

        public ViscaTransmitMessage(IDeviceMessage message) : base(message)
        {
            string methodName = "::ViscaTransmitMessage(IDeviceMessage)";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override String ToString()
        {
            return className + "," + Message;
        }

        private static Byte[] CustomPacketToBytes(string customPacket)
        {
            string methodName = "::ViscaTransmitMessage";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (customPacket.Length % 2 != 0)
            {
                throw new ArgumentException("Packet length must be an even number.");
            }
            // 32 hex characters is 16 bytes, the size cap named in the message.
            if (customPacket.Length > 32)
            {
                string message = "Packet length is greater than VISCA maximum (16). Custom packet: " + customPacket;
                throw new ArgumentOutOfRangeException(message);
            }
            return CommonUtilities.HexTextToBytes(customPacket);
        }

        protected virtual byte BooleanToMode(bool mode)
        {
            string methodName = "::BooleanToMode";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if (mode)
                return (Byte)ViscaConstants.ModeType.On;
            else
                return (Byte)ViscaConstants.ModeType.Off;
        }

        protected void AssertValidPacket(byte[] packetBuffer, Int32 packetLength)
        {
            string methodName = "::AssertValidPacket";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // The checks run in this order: null, minimum length, terminator in the last byte,
            // then header bits. packetLength must not exceed the buffer length, or the terminator
            // check throws IndexOutOfRangeException.
            if (packetBuffer == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }
            if (packetLength < ViscaConstants.PACKET_MIN_LENGTH)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than three: " + packetLength.ToString());
            }
            if (packetBuffer[packetLength - 1] != ViscaConstants.PACKET_TERMINATOR)
            {
                throw new FormatException("Packet with last byte is not terminator: 0x" + String.Format("{0:X}", packetBuffer[packetLength - 1]));
            }
            // Every bit set in THE_MASTER_ID must also be set in the first byte.
            if ((packetBuffer[0] & ViscaConstants.THE_MASTER_ID) != ViscaConstants.THE_MASTER_ID)
            {
                throw new FormatException("Packet header incorrect: 0x" + String.Format("{0:X}", packetBuffer[0] & 0x80));
            }
        }

        protected virtual void CreateMessage()
        {
            string methodName = "::CreateMessage";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Appends to Message, so a second call repeats the text. Each byte becomes two
            // uppercase hex digits: byte 10 becomes "0A".
            for (Int32 i = 0; i < DataLength; ++i)
            {
                Message += Data[i].ToString("X02");
            }
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Returns the number of bytes consumed, or 0 when no terminator lies in the range, so
            // the caller can retry once more bytes arrive. With startIndex 2, dataLength 5 and a
            // terminator at index 4, index ends at 5 and the response takes the 3 bytes at 2..4.
            var index = startIndex;
            var endIndex = startIndex + dataLength;
            while (index < endIndex)
            {
                if (IsEndOfResponseIndex(dataBuffer[index++]))
                {
                    // index has already moved past the terminator, so index - startIndex counts
                    // the terminator as part of the response.
                    Response = new ViscaResponse(dataBuffer, startIndex, index - startIndex);
                    // An acknowledgement only confirms receipt, so WaitingForResponse stays true
                    // and a later completion or error packet can still be matched to this command.
                    if (!ViscaResponsePacket.IsAck)
                    {
                        WaitingForResponse = false;
                    }
                    return Response.DataLength;
                }
            }
            return 0;
        }

        public override bool IsEndOfResponseIndex(byte responseByte)
        {
            string methodName = "::IsEndOfPacket";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            //Visca response terminator
            if (responseByte == ViscaConstants.PACKET_TERMINATOR)
                return true;

            return false;
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.InitializeProperties();

            // VISCA packets are binary, so this message is not treated as text.
            IsString = false;
            WaitingForResponse = true;
        }
    }
}
