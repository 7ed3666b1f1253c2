/*
 * Carries the reply to command code 86: an 8-byte serial number at offsets 3 to 10. The getter
 * returns all 8 bytes as characters, zero padding included. The setter writes a string into the
 * span, truncating or zero-padding it to 8 bytes.
 */
using System;
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetMachineSerialNumberResponse : MoxaResponse
    {
        private const string className = @"SetMachineSerialNumberResponse";

        private const byte COMMAND = 86;
        private const int indexOfSerialNumberStart = 3;
        public const int SERIAL_NUMBER_LENGTH = 8;
        private const int indexOfSerialNumberEnd = indexOfSerialNumberStart + SERIAL_NUMBER_LENGTH;
        
        public string SerialNumber
        {
            get
            {
                string result = String.Empty;
                for (int index = indexOfSerialNumberStart; index < indexOfSerialNumberEnd; index++)
                {
                    // Zero padding is kept, so a stored "AB" reads back as "AB" followed by six
                    // '\0' characters.
                    result += ((char)Data[index]).ToString();
                }
                return result;
            }

            set
            {
                String serialNumber = string.Empty;
                // A null or empty value zeroes all 8 bytes.
                if (!string.IsNullOrEmpty(value))
                {
                    serialNumber = value;
                }

                for (int index = indexOfSerialNumberStart, serialNumberIndex = 0;
                    index < indexOfSerialNumberEnd;
                    index++, serialNumberIndex++)
                {
                    // Characters past the eighth are dropped, and each one that is written keeps
                    // only its low 8 bits.
                    if (serialNumberIndex < serialNumber.Length)
                    {
                        Data[index] = (byte)serialNumber[serialNumberIndex];
                    }
                    else
                    {
                        Data[index] = 0;
                    }
                }
                this.UpdateDebugMessage();
            }
        }


        #region *** Constructors ***
        public SetMachineSerialNumberResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::SetMachineSerialNumberResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with an 8-byte payload, the size of the serial number field.
        /// </summary>
        public SetMachineSerialNumberResponse()
            : base(COMMAND, SERIAL_NUMBER_LENGTH)
        {
            string method = @"::SetMachineSerialNumberResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion

    }
}
