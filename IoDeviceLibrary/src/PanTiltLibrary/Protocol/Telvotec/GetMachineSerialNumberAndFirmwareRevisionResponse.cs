/*
 * Carries the reply to command code 66: an 8-byte serial number at offsets 3 to 10, followed by an
 * 8-byte firmware revision at offsets 11 to 18. Each property converts between its byte span and a
 * string one character per byte, padding or truncating to 8. The two properties differ in how they
 * treat bytes at or below 0x20.
 */
using System;
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetMachineSerialNumberAndFirmwareRevisionResponse : MoxaResponse
    {
        private const String className = @"GetMachineSerialNumberAndFirmwareRevisionResponse";

        private const byte COMMAND = 66;
        private const int  indexOfSerialNumberStart = 3;
        public const int   SERIAL_NUMBER_LENGTH = 8;
        /// <summary>
        /// The end offsets are exclusive: the serial number is 3 up to 11, and the firmware
        /// revision starts where it ends, at 11 up to 19.
        /// </summary>
        private const int  indexOfSerialNumberEnd = indexOfSerialNumberStart + SERIAL_NUMBER_LENGTH;
        private const int  indexOfFirmwareRevisionStart = indexOfSerialNumberEnd;
        public const int   FIRMWARE_REVISION_LENGTH = 8;
        private const int  indexOfFirmwareRevisionEnd = indexOfFirmwareRevisionStart + FIRMWARE_REVISION_LENGTH;

        public string SerialNumber
        {
            get
            {
                string result = String.Empty;
                for (int index = indexOfSerialNumberStart; index < indexOfSerialNumberEnd; index++)
                {
                    // Every byte is kept, including zero padding, so a stored "AB" reads back as
                    // "AB" followed by six '\0' characters. Bytes above 0x7F become the char with
                    // the same code.
                    result += ((char)Data[index]).ToString();
                }
                return result;
            }

            set
            {
                String serialNumber = string.Empty;
                // A null or empty value leaves serialNumber empty, so all 8 bytes are zeroed.
                if (!string.IsNullOrEmpty(value))
                {
                    serialNumber = value;
                }

                for (int index = indexOfSerialNumberStart, serialNumberIndex = 0;
                    index < indexOfSerialNumberEnd;
                    index++, serialNumberIndex++)
                {
                    // Characters past the eighth are dropped. Each character is cast to byte,
                    // which keeps only its low 8 bits.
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

        public string FirmwareRevision
        {
            get
            {
                string result = String.Empty;
                for (int index = indexOfFirmwareRevisionStart; index < indexOfFirmwareRevisionEnd; index++)
                {
                    // Bytes at or below 0x20 are skipped, which drops spaces, control codes and
                    // the zero padding. So bytes "1.2" followed by five zeros read back as "1.2".
                    if (Data[index] > 0x20)
                        result += ((char)Data[index]).ToString();
                }
                return result;
            }

            set
            {
                String fwr = string.Empty;
                if (!string.IsNullOrEmpty(value))
                {
                    fwr = value;
                }

                for (int index = indexOfFirmwareRevisionStart, serialNumberIndex = 0;
                    index < indexOfFirmwareRevisionEnd;
                    index++, serialNumberIndex++)
                {
                    if (serialNumberIndex < fwr.Length)
                    {
                        // A character at or below 0x20 is not written, so the byte already in Data
                        // at that position stays as it was. Positions past the end of the string
                        // are zeroed.
                        if ((byte)fwr[serialNumberIndex] > 0x20)
                        {
                            Data[index] = (byte)fwr[serialNumberIndex];
                        }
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
        public GetMachineSerialNumberAndFirmwareRevisionResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::GetMachineSerialNumberAndFirmwareRevisionResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with 16 payload bytes: 8 for the serial number plus 8 for the
        /// firmware revision.
        /// </summary>
        public GetMachineSerialNumberAndFirmwareRevisionResponse()
            : base(COMMAND, SERIAL_NUMBER_LENGTH + FIRMWARE_REVISION_LENGTH)
        {
            string method = @"::GetMachineSerialNumberAndFirmwareRevisionResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
            this.UpdateDebugMessage();
        }

        #endregion
    }
}
