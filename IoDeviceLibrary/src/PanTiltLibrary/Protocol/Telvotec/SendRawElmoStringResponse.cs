/*
 * Carries the reply to command code 89: a one-byte drive number at offset 3, followed by a raw
 * text response from offset 4. The text ends one byte before DataLength. The getter returns that
 * text for an acknowledged reply and the error code otherwise. The setter fills the text area,
 * zero-padding or truncating it to fit.
 */
using System;
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SendRawElmoStringResponse : MoxaResponse
    {
        private const string className = @"SendRawElmoStringResponse";

        private const byte COMMAND = 89;
        private const int indexOfDriveNumber = 3;
        private const int indexOfRawResponse = indexOfDriveNumber + 1;

        public PanTiltDriveNumberType DriveNumber
        {
            get
            {
                // The byte is cast directly to PanTiltDriveNumberType, so a value with no matching
                // enum member still comes through as a number.
                return (PanTiltDriveNumberType)(Data[indexOfDriveNumber]);
            }

            set
            {
                Data[indexOfDriveNumber] = (byte)value;
                this.UpdateDebugMessage();
            }
        }

        public String RawResponse
        {
            get
            {
                String result = String.Empty;
                if (this.IsAcknowledge)
                {
                    // An acknowledged reply with no message bytes is logged as a warning and
                    // returns an empty string before any Data is read.
                    if (this.MessageLength <= 0)
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.EventID.WARN_INVALID_SETTINGS, @"SendRawElmoStringResponse::RawResponse.get: MessageLength <= 0");
                        return String.Empty;
                    }
                    // Characters are read from offset 4 while the index stays below DataLength -
                    // 1. For example, a DataLength of 10 covers offsets 4 to 8, which is five
                    // characters.
                    for (int index = indexOfRawResponse, indexMax = this.DataLength - 1; index < indexMax; index++)
                    {
                        result += ((char)Data[index]).ToString();
                    }
                    if (String.IsNullOrEmpty(result))
                    {
                        // An acknowledged reply with no text comes back as the literal "<null>"
                        // rather than an empty string.
                        result = "<null>";
                    }
                }
                else
                {
                    // A reply that is not an acknowledgement returns the base ErrorCode instead of
                    // reading the text area.
                    result = this.ErrorCode;
                }
                return result;
            }

            set
            {
                string rawResponse = String.Empty;
                if (!String.IsNullOrEmpty(value))
                {
                    rawResponse = value;
                }

                int index_value = 0;
                // Writes the same span that the getter reads. Characters beyond it are dropped,
                // unused positions become 0x00, and each character keeps only its low 8 bits.
                for (int index = indexOfRawResponse, indexMax = this.DataLength -1; index < indexMax; index++)
                {
                    byte rawByte = 0x00;
                    if (index_value < rawResponse.Length)
                    {
                        rawByte = (byte)rawResponse[index_value];
                    }
                    Data[index] = rawByte;
                    index_value++;
                }
                this.UpdateDebugMessage();
            }
        }


        #region *** Constructors ***
        public SendRawElmoStringResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::SendRawElmoStringResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// The caller picks the payload length, and that length sets how much raw text the reply
        /// can hold.
        /// </summary>
        public SendRawElmoStringResponse(int dataLength)
            : base(COMMAND, dataLength)
        {
            string method = @"::SendRawElmoStringResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion

    }
}
