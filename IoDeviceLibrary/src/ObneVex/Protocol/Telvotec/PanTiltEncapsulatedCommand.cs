/*
 * Wraps a pan-tilt command inside a mass-notification frame whose command byte is 0x60. After the
 * base header comes one pan-tilt sub-command byte, then the pan-tilt data bytes, then the
 * checksum. The payload length passed to the base is therefore the data length plus one. A frame
 * can be built from a sub-command code and data, from raw device bytes (checked for 0x60 at byte
 * 1), or from a MoxaCommand whose data bytes are copied across. CreateResponse then re-wraps the
 * base response as a PanTiltEncapsulatedResponse.
 */
using System;

using CommonLibrary;
using CommonLibrary.Protocol;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;

using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Protocol.Telvotec
{
    #pragma warning disable RECS0135 // Function does not reach its end or a 'return' statement by design.
    #pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

    [System.Runtime.InteropServices.ComVisible(false)]
    public class PanTiltEncapsulatedCommand : MassNotificationCommand
    {
        private const string className = nameof(PanTiltEncapsulatedCommand);

        /// <summary>
        /// Stored at byte 1 of the frame; the IDeviceMessage constructor rejects any frame whose
        /// byte 1 differs.
        /// </summary>
        public const byte COMMAND = 0x60;

        /// <summary>
        /// The sub-command sits at offset HEADER_LENGTH, the first byte after the header.
        /// </summary>
        public byte PanTiltCommand
        {
            set
            {
                const int OFFSET = MassNotificationConstants.HEADER_LENGTH;
                this.Data[OFFSET] = value;
            }

            get
            {
                const int OFFSET = MassNotificationConstants.HEADER_LENGTH;
                return this.Data[OFFSET];
            }
        }

        public byte[] PanTiltData
        {
            set
            {
                // A null array leaves the data bytes unchanged; nothing checks that a non-null
                // array fits the space allocated by the constructor.
                if (value != null)
                {
                    const int OFFSET = MassNotificationConstants.HEADER_LENGTH + 1;
                    for (int i = 0; i < value.Length; i++)
                    {
                        this.Data[OFFSET + i] = value[i];
                    }
                }
            }

            get
            {
                const int OFFSET = MassNotificationConstants.HEADER_LENGTH + 1;
                // Everything between the sub-command byte and the checksum counts as data, so the
                // length is DataLength minus the header, minus one for the sub-command, minus
                // CHECKSUM_LENGTH.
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
        /// The payload is one sub-command byte plus the data, e.g. a 5-byte array gives a length of
        /// 6 and a null array gives 1.
        /// </summary>
        public PanTiltEncapsulatedCommand(int panTiltCommandCode, byte[] data) :
            base(COMMAND, getLength(data) + 1)
        {
            const string METHOD = "::" + nameof(PanTiltEncapsulatedCommand);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            this.PanTiltCommand = (byte)panTiltCommandCode;
            if (data != null)
            {
                this.PanTiltData = data;
            }

            // Both calls run only after every payload byte is written, so the checksum and message
            // string reflect the finished frame.
            this.UpdateChecksum();
            this.CreateMessageString();
        }

        public PanTiltEncapsulatedCommand(IDeviceMessage command) : base(command.Data, 0, command.DataLength)
        {
            const string METHOD = "::" + nameof(PanTiltEncapsulatedCommand);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);
            // Byte 1 must hold 0x60; any other command code fails with FormatException.
            if (this.Data[1] != COMMAND)
            {
                throw new FormatException(className + METHOD);
            }
        }

        public PanTiltEncapsulatedCommand(MoxaCommand command) : base(COMMAND, getLength(command))
        {
            const string METHOD = "::" + nameof(PanTiltEncapsulatedCommand);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            this.PanTiltCommand = command.CommandCode;
            // A Moxa frame carries 4 bytes besides its data, which start at index 3; with
            // DataLength 7, bytes 3, 4 and 5 are copied and the last Moxa byte is not.
            if (command.DataLength > 4)
            {
                for (int i = 0; i < command.DataLength - 4; i++)
                {
                    int offset = MassNotificationConstants.HEADER_LENGTH + 1 + i;
                    // Stops the copy before it reaches the final byte of this frame, so an
                    // oversized source cannot overwrite the checksum position.
                    if (offset >= this.DataLength - 1)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, EventId.Error, className + METHOD + ": i >= this.DataLength - 2");
                        break;
                    }
                    this.Data[offset] = command.Data[3 + i];
                }
            }

            this.UpdateChecksum();
            this.CreateMessageString();
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string METHOD = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            try
            {
                // A positive length means the base built a response; it is then re-parsed as an
                // encapsulated response, which throws FormatException unless byte 1 is 0x60.
                int length = base.CreateResponse(dataBuffer, startIndex, dataLength);
                if (length > 0)
                {
                    PanTiltEncapsulatedResponse response = new PanTiltEncapsulatedResponse(this.Response);
                    if (response != null)
                    {
                        this.Response = response;
                        return this.Response.DataLength;
                    }
                    return length;
                }
                return length;
            }
            catch (Exception ex)
            {
               Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, EventId.Error, className + METHOD + ": " + ex.ToString());
            }
            return 0;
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
        /// Gives the payload length as the Moxa data bytes (DataLength minus 4) plus one
        /// sub-command byte, e.g. DataLength 7 gives 4; DataLength 4 gives 1 and a null command
        /// gives 0.
        /// </summary>
        private static int getLength(MoxaCommand command)
        {
            int length;
            if (command == null)
            {
                length = 0;
            }
            else if (command.DataLength == 4)
            {
                length = 1;
            }
            else
            {
                length = command.DataLength - 4 + 1;
            }
            return length;
        }
    }

    #pragma warning restore CS1591

    #pragma warning disable RECS0135
}
