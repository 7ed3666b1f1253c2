/*
 * Wraps a pan-tilt reply inside a mass-notification frame with command byte 0x60. After the
 * header, the frame holds an ACK or NAK byte, then the pan-tilt sub-command byte, then the data
 * bytes and finally the checksum. The payload length passed to the base is the data length plus
 * two. A reply can be built from a code and data, from raw device bytes (checked for 0x60 at byte
 * 1), or from a MoxaResponse. Each constructor that writes bytes recomputes the checksum over the
 * finished frame.
 */
using System;

using CommonLibrary;
using CommonLibrary.Protocol;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Protocol.Telvotec
{
    #pragma warning disable RECS0135 // Function does not reach its end or a 'return' statement by design.
    #pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

    [System.Runtime.InteropServices.ComVisible(false)]
    public class PanTiltEncapsulatedResponse : MassNotificationResponse
    {
        private const string className = nameof(PanTiltEncapsulatedResponse);

        public const byte COMMAND = 0x60;

        /// <summary>
        /// The acknowledge byte is the first byte after the header, holding
        /// MassNotificationConstants.ACK or NAK.
        /// </summary>
        public byte PanTiltAckOrNak
        {
            set
            {
                this.Data[MassNotificationConstants.HEADER_LENGTH] = value;
            }

            get
            {
                return this.Data[MassNotificationConstants.HEADER_LENGTH];
            }
        }

        public byte PanTiltCommand
        {
            set
            {
                // The sub-command follows the acknowledge byte, one position later than in the
                // command frame.
                const int OFFSET = MassNotificationConstants.HEADER_LENGTH + 1;
                this.Data[OFFSET] = value;
            }

            get
            {
                const int OFFSET = MassNotificationConstants.HEADER_LENGTH + 1;
                return this.Data[OFFSET];
            }
        }

        public byte[] PanTiltData
        {
            set
            {
                // A null array is ignored; nothing checks that a non-null array fits the space
                // allocated by the constructor.
                if (value != null)
                {
                    const int OFFSET = MassNotificationConstants.HEADER_LENGTH + 2;
                    for  (int i = 0; i < value.Length; i++)
                    {
                        this.Data[OFFSET + i] = value[i];
                    }
                }
            }

            get
            {
                const int OFFSET = MassNotificationConstants.HEADER_LENGTH + 2;
                // Data runs from after the acknowledge and sub-command bytes up to the checksum,
                // so two bytes beyond the header are excluded along with CHECKSUM_LENGTH.
                int dataLength = this.DataLength - OFFSET - MassNotificationConstants.CHECKSUM_LENGTH;
                byte[] data = new byte[dataLength];
                for  (int i = 0; i < data.Length; i++)
                {
                    data[i] = this.Data[OFFSET + i];
                }
                return data;
            }
        }

        /// <summary>
        /// The payload is the acknowledge byte, the sub-command byte and the data, e.g. 3 data
        /// bytes give a length of 5; isNak defaults to false, giving ACK.
        /// </summary>
        public PanTiltEncapsulatedResponse(int panTiltCommandCode, byte[] data, bool isNak = false) :
            base(COMMAND, getLength(data) + 2)
        {
            const string METHOD = "::" + nameof(PanTiltEncapsulatedResponse);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            if (isNak)
            {
                this.PanTiltAckOrNak = MassNotificationConstants.NAK;
            }
            else
            {
                this.PanTiltAckOrNak = MassNotificationConstants.ACK;
            }
            this.PanTiltCommand = (byte)panTiltCommandCode;
            if (data != null)
            {
                this.PanTiltData = data;
            }

            // The checksum is computed over the whole frame only after all payload bytes are
            // written; computing it earlier would leave it stale.
            this.Checksum = MassNotificationConstants.CalculateChecksum(this.Data, 0, this.DataLength);
            this.UpdateDebugMessage();
        }

        public PanTiltEncapsulatedResponse(IDeviceMessage response)
            : base(response.Data, 0, response.DataLength)
        {
            const string METHOD = "::" + nameof(PanTiltEncapsulatedResponse);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);
            // Byte 1 must be 0x60; a reply for any other command throws FormatException, which
            // CreateResponse in the command class catches.
            if (this.Data[1] != COMMAND)
            {
                throw new FormatException(className + METHOD);
            }
        }

        public PanTiltEncapsulatedResponse(MoxaResponse response) : base(COMMAND, getLength(response))
        {
            const string METHOD = "::" + nameof(PanTiltEncapsulatedResponse);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            // A MoxaResponse that is not an acknowledge becomes NAK; no third state is kept.
            if (response.IsAcknowledge)
            {
                this.PanTiltAckOrNak = MassNotificationConstants.ACK;
            }
            else
            {
                this.PanTiltAckOrNak = MassNotificationConstants.NAK;
            }
            this.PanTiltCommand = response.CommandCode;
            // Moxa data starts at index 3 with 4 non-data bytes; with DataLength 6, bytes 3 and 4
            // are copied after the acknowledge and sub-command bytes.
            if (response.DataLength > 4)
            {
                for (int i = 0; i < response.DataLength - 4; i++)
                {
                    int offset = MassNotificationConstants.HEADER_LENGTH + 2 + i;
                    // Ends the copy before the last byte of this frame, so excess source data
                    // cannot reach the checksum position.
                    if (offset >= this.DataLength - 1)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, EventId.Error, className + METHOD + ": i >= this.DataLength - 2");
                        break;
                    }
                    this.Data[offset] = response.Data[3 + i];
                }
            }

            this.Checksum = MassNotificationConstants.CalculateChecksum(this.Data, 0, this.DataLength);
            this.UpdateDebugMessage();
        }

        private static int getLength(byte[] data)
        {
            int length;
            if (data == null)
            {
                length = 0;
            }
            else
            {
                length = data.Length;
            }
            return length;
        }

        /// <summary>
        /// Moxa data bytes (DataLength minus 4) plus the acknowledge and sub-command bytes, e.g.
        /// DataLength 6 gives 4; DataLength 4 gives 2 and a null response gives 0.
        /// </summary>
        private static int getLength(MoxaResponse response)
        {
            int length;
            if (response == null)
            {
                length = 0;
            }
            else if (response.DataLength == 4)
            {
                length = 2;
            }
            else
            {
                length = response.DataLength - 4 + 2;
            }
            return length;
        }
    }

    #pragma warning restore CS1591

    #pragma warning disable RECS0135
}
