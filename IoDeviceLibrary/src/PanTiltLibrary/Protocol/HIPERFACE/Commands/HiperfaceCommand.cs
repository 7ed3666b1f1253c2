/*
 * Builds three-byte HIPERFACE request frames and turns the bytes that come back into a
 * HiperfaceResponse. The protected constructor lays out the frame as address, command code and an
 * XOR checksum of the first two, then renders it as hex in Message; subclasses only pass their
 * code. Address, Command and Checksum read and write fixed positions of Data, so they change the
 * frame in place. CreateResponse drops an exact echo of the sent frame, waits for at least three
 * bytes, then parses everything received.
 */
using System;

using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{
    internal class HiperfaceCommand : DeviceCommand
    {
        private const string className = "HiperfaceCommand";

        #region access

        /// <summary>
        /// Gets or sets the address of the encoder.
        /// </summary>
        public byte Address
        {
            get
            {
                return Data[0];
            }
            // Writing the address recomputes the checksum over every byte but the last and
            // rebuilds Message, keeping frame and text consistent.
            set
            {
                Data[0] = value;
                Checksum = CalculateChecksum(Data, 0, DataLength - 1);
                CreateMessageString();
            }
        }

        /// <summary>
        /// Gets or sets the command code.
        /// </summary>
        public byte Command
        {
            get
            {
                return Data[1];
            }
            // Unlike Address, this leaves Checksum and Message untouched, so both must be
            // recomputed afterwards, as the protected constructor does.
            protected set
            {
                Data[1] = value;
            }
        }

        /// <summary>
        /// Gets or sets the checksum value.
        /// </summary>
        protected byte Checksum
        {
            get
            {
                return Data[DataLength - 1];
            }
            set
            {
                Data[DataLength - 1] = value;
            }
        }

        /// <summary>
        /// True when the latest block passed to CreateResponse was an exact copy of the sent frame.
        /// </summary>
        public bool ResponseIsEcho { get; protected set; }

        #endregion

        #region overridden methods

        public HiperfaceCommand(string text)
            : base(text, false) // Not a text command.
        {
            string methodName = "::HiperfaceCommand";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (text.Length < 2)
            {
                throw new ArgumentException("Invalid length: " + text);
            }
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // On a shared line the sent frame can come straight back. A reply of the same length
            // with identical bytes is treated as that echo and consumed whole; the command keeps
            // waiting for the encoder's reply that follows it.
            if (dataLength == DataLength)
            {
                // The loop stops at the first differing byte, so i reaches DataLength only when
                // every byte matched.
                int i = 0;
                int k = startIndex;

                while (i < DataLength)
                {
                    if (Data[i] != dataBuffer[k])
                    {
                        break;
                    }

                    i++;
                    k++;
                }

                if (i == DataLength)// if we ran to the end of DataLength, then it's an echo.
                {
                    ResponseIsEcho = true;

                    return dataLength;
                }
            }

            // Anything other than an exact echo, including a same-length block with one differing
            // byte, is parsed as a reply.
            ResponseIsEcho = false;

            int endIndex = startIndex + dataLength - 1; // -1 because we are determining an index.
            // eorIndex is the third byte's position and lies past endIndex only when fewer than
            // three bytes arrived: startIndex 10 with dataLength 2 gives endIndex 11 and eorIndex
            // 12, so 0 is returned.
            int eorIndex = startIndex + 3 - 1; // -1 because we are determining an index.

            if (eorIndex > endIndex)
            {
                return 0; // Need more data.
            }
            try
            {
                // The reply is every byte received; its length differs by command.
                Response = new HiperfaceResponse(dataBuffer, startIndex, dataLength);

                // Only a successfully built response ends the wait; if construction throws, the
                // flag keeps its previous value.
                WaitingForResponse = false;

                return Response.DataLength;
            }
            catch (Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName + ": Failed to find end of response byte. Failed to create response.");

                throw ex;
            }
        }

        public override bool IsEndOfResponseIndex(byte responseByte)
        {
            string methodName = "::IsEndOfResponseIndex";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        #endregion

        protected HiperfaceCommand(byte command)
        {
            string methodName = "::HiperfaceCommand";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The length is fixed before any property touches Data, because Address, Command and
            // Checksum all index into it.
            DataLength = 3;
            Data = new byte[DataLength];

            // This also computes a provisional checksum while the command byte is still 0; the
            // explicit checksum below replaces it once the code is in place.
            Address = 0xFF;
            Command = command;
            Checksum = CalculateChecksum(Data, 0, DataLength - 1);

            // Needed because the Command setter does not refresh Message, which after the Address
            // write still shows a zero command byte.
            CreateMessageString();
        }

        protected void CreateMessageString()
        {
            string methodName = "::CreateMessageString";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            Message = string.Empty;

            for (int i = 0; i < DataLength; i++)
            {
                // Each byte becomes two uppercase hex digits, so bytes 0x0A and 0xFF give 0AFF.
                Message += Data[i].ToString("X02");
            }
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();

            IsString = false;
            ResponseIsEcho = false;
        }

        protected byte CalculateChecksum(byte[] buffer, int offset, int length)
        {
            string methodName = "::CalculateChecksum";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // XOR of buffer[offset] through buffer[offset + length - 1]; a length of 0 yields 0,
            // and bytes 0xFF and 0x50 give 0xAF.
            byte bcc = 0;

            int index = offset;

            while (index < offset + length)
            {
                bcc ^= buffer[index++];
            }
            return bcc;
        }
    }
}
