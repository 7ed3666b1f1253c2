namespace PanTiltLibrary.Protocol.Telvotec
{
    using System;
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// Class SendRawAmcStringResponse
    /// Send a raw string of hexbytes = ascii chars to the AMC servo driver.
    /// --------------------
    /// hexBytes = byteAryLen - dataLenIdx -> input variable
    ///      convert from ASCII Hex number to byte array and then from byte array to ASCII Hex number
    ///      
    /// The example translation here was created using the online converter: 
    /// http://www.yougetsignal.com/tools/ascii-to-hex-text-converter/
    /// <summary> 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SendRawAmcStringResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to send raw string (0xD2). Byte 3 holds the drive number, and bytes from 4 up to
        /// but not including DataLength - 1 hold the raw reply.
        /// </summary>
        private const string className = "SendRawAmcStringResponse";

        /// <summary>
        /// Send raw string (MoxaCommand) command type.
        /// </summary>
        private const byte COMMAND = 0xD2;

        /// <summary>
        /// Index in the response data for drive number.
        /// </summary>
        private const int indexOfDriveNumber = 3;

        /// <summary>
        /// Index in the response data for raw response.
        /// </summary>
        private const int indexOfRawResponse = 4;

        /// <summary>
        /// Set/Get the drive.
        /// http://en.wikipedia.org/wiki/Pan_tilt
        /// A pan–tilt platform is an immobile base that provides two degrees of freedom so that a payload may be freely pointed in any direction.
        /// Applications include pointing a video surveillance (physical security or law enforcement) or military camera, a security light,
        /// a Terrestrial observatory telescope, automatic fire sprinklers, an optical tweezers, a laser or microwave source,
        /// a display device such as a data projector, a directional antenna (ex., RF, microwave, radar or sonar), earth stations, etc.
        /// 
        /// 01  PAN and TILT > Generic AUXILIARY CHARACTER 1
        /// 02  PAN > Pan DRIVE CHARACTER 2
        /// 03  TILT > Tilt DRIVE CHARACTER 3
        /// 04  PAN and TILT > Generic AUXILIARY CHARACTER 4
        /// </summary>
        public PanTiltDriveNumberType DriveNumber
        {
            // The cast does not check the range, so unknown drive numbers pass through as unnamed
            // enum values.
            get { return (PanTiltDriveNumberType)this.Data[indexOfDriveNumber]; }
            set
            {
                this.Data[indexOfDriveNumber] = (byte)value;
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Set/Get the ArraySegment containing the raw response
        /// </summary>
        public string RawResponse
        {
            get
            {
                string returnValue = string.Empty;

                // A refused reply returns the error code text instead of hex bytes.
                if (this.IsAcknowledge)
                {
                    // A length of zero or less gives an empty string rather than "<null>".
                    if (this.MessageLength <= 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "SendRawAmcStringResponse::RawResponse.get: MessageLength <= 0");
                        return string.Empty;
                    }

                    // Each byte becomes two uppercase hex digits. For example, 0x0A 0x3F gives
                    // "0A3F".
                    for (int i = SendRawAmcStringResponse.indexOfRawResponse; i < this.DataLength - 1; i++)
                    {
                        returnValue += this.Data[i].ToString("X02");
                    }

                    // An empty payload is reported as "<null>" so it can be told apart from a
                    // length failure.
                    if (string.IsNullOrEmpty(returnValue))
                    {
                        returnValue = "<null>";
                    }
                }
                else
                {
                    returnValue = this.ErrorCode;
                }

                return returnValue;
            }

            set
            {
                // A null or empty value zeroes every payload byte.
                string hexStringByteNumber = string.Empty;
                if (!string.IsNullOrEmpty(value))
                {
                    hexStringByteNumber = value;
                }

                int j = 0;
                for (int i = SendRawAmcStringResponse.indexOfRawResponse; i < this.DataLength - 1; i++)
                {
                    byte b = 0x00;
                    // Two hex characters are consumed per byte. A trailing odd character is
                    // ignored, and bytes left over after the string runs out are written as 0x00.
                    // For example, "0A3" with three slots gives 0x0A 0x00 0x00.
                    if (j < hexStringByteNumber.Length - 1)
                    {
                        // A character that is not a hex digit makes byte.Parse throw
                        // FormatException, leaving the bytes before it already written.
                        b = (byte)(0xF0 & (byte.Parse(hexStringByteNumber[j++].ToString(), System.Globalization.NumberStyles.HexNumber) << 4));
                        b = (byte)(b | (0x0F & byte.Parse(hexStringByteNumber[j++].ToString(), System.Globalization.NumberStyles.HexNumber)));
                    }

                    this.Data[i] = b;
                }

                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Initializes a new instance of the SendRawAmcStringResponse class.
        /// </summary>
        public SendRawAmcStringResponse(MoxaResponse response)
            : base(response, SendRawAmcStringResponse.COMMAND)
        {
            const string methodName = "::SendRawAmcStringResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the SendRawAmcStringResponse class.
        /// </summary>
        public SendRawAmcStringResponse(int dataLength)
            : base(SendRawAmcStringResponse.COMMAND, dataLength)
        {
            // The caller chooses dataLength, which must leave room for the drive byte, the payload
            // and the final byte that the loops skip.
            const string methodName = "::SendRawAmcStringResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
