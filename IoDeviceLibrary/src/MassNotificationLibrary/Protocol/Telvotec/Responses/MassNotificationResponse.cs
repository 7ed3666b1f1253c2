/*
 * Wraps a response frame from the device and turns a negative acknowledgement into readable text.
 * A frame starts with a start byte, then a command code at byte 1 and a 16-bit length at bytes 2
 * and 3, stored low byte first, and it ends with a checksum byte. A NAK puts 0xF0 at byte 1, the
 * original command at byte 4 and an error code at byte 5. The byte-array constructor checks length
 * and checksum, then builds ErrorCode. A second constructor re-wraps a response against an
 * expected command, and a third allocates an empty frame for a command.
 */
using System;
using System.Diagnostics;
using System.Linq;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class MassNotificationResponse : DeviceMessage
    {
        #region ::CONSTANTS:

        private const string className = "MassNotificationResponse";

        /// <summary>
        /// Value at byte 1 that marks a response as a negative acknowledgement instead of a command
        /// code.
        /// </summary>
        protected const byte NAK = 0xf0;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:

        private const int INDEX_OF_ERROR_CODE = 5;

        protected byte MessageStart
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        protected UInt16 MessageLength
        {
            // Length bytes are little-endian: 0x12 at byte 2 and 0x00 at byte 3 read as 18.
            get { return (UInt16)(Data[3] << 8 | Data[2]); }
            set { Data[2] = (byte)value; Data[3] = (byte)(value >> 8); }
        }

        public bool IsNak
        {
            get { return Data[1] == NAK; }
            // Setting false writes 0 into byte 1, which also wipes any command code stored there.
            set { Data[1] = value ? NAK : (byte)0; }
        }

        public byte CommandCode
        {
            // Which byte holds the code depends on IsNak. To build a NAK frame, set IsNak before
            // CommandCode; otherwise the code lands in byte 1 and is then overwritten by 0xF0.
            get { return IsNak ? Data[4] : Data[1]; }
            set { if (IsNak) Data[4] = value; else Data[1] = value; }
        }

        /// <summary>
        /// Position of the last byte. Every constructor sets it from DataLength before Checksum is
        /// read or written.
        /// </summary>
        private int indexOfChecksum;
        protected byte Checksum
        {
            get { return Data[indexOfChecksum]; }
            set { Data[indexOfChecksum] = value; }
        }

        /// <summary>
        /// Meaningful only in a NAK frame. In a normal response, byte 5 is simply a payload byte.
        /// </summary>
        protected byte ErrorByte
        {
            get { return Data[INDEX_OF_ERROR_CODE]; }
            set { Data[INDEX_OF_ERROR_CODE] = value; }
        }

        /// <summary>
        /// Filled by UpdateErrorCodeText or copied from the wrapped response. The (command,
        /// dataLength) constructor does not set it.
        /// </summary>
        public String ErrorCode { get; private set; }

        #endregion
        #region ::CTORS:

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the frame is shorter than five bytes, when its
        /// length field differs from DataLength, or when its last byte differs from the calculated
        /// checksum. Only a frame that passes all three checks gets its ErrorCode built.
        /// </summary>
        public MassNotificationResponse(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::MassNotificationResponse(byte[], int, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // read the actual length of the message from the data and compare with the length passed in
            // validate that the message length extracted matches the length of the data provided
            if (DataLength < 5)
                throw new ArgumentOutOfRangeException("Invalid response data length: " + DataLength);

            // For the 7-byte NAK 02 F0 07 00 20 E3 plus its checksum, the field reads 0x0007 and
            // matches.
            if (MessageLength != DataLength)
                throw new ArgumentOutOfRangeException("Invalid response message length field: 0x" + MessageLength.ToString("X02"));

            // Must be set before the Checksum property is read just below.
            indexOfChecksum = DataLength - 1;
            // calculate the checksum and compare
            byte calculatedChecksum = MassNotificationConstants.CalculateChecksum(data, startIndex, startIndex + length - 1);
            // The reference value comes from the caller's buffer at startIndex, while Checksum
            // reads the last byte of Data.
            if (Checksum != calculatedChecksum)
                throw new ArgumentOutOfRangeException("Invalid checksum field: 0x" + Checksum.ToString("X02"));

            UpdateErrorCodeText();
        }

        /// <summary>
        /// Takes over the length, data and error text of an existing response. Length and checksum
        /// are not checked again; the only check is that a non-NAK response carries the expected
        /// command code.
        /// </summary>
        public MassNotificationResponse(MassNotificationResponse response, byte command)
        {
            string methodName = "::MassNotificationResponse(MassNotificationResponse response)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            this.DataLength = response.DataLength;
            // DataLength and Data both describe the wrapped response before indexOfChecksum is
            // derived from them.
            this.Data = response.Data;

            indexOfChecksum = response.DataLength - 1;
            // Copied rather than rebuilt, since this constructor does not call
            // UpdateErrorCodeText.
            this.ErrorCode = response.ErrorCode;

            // NAK frames pass whatever command they name, so the caller still sees the error
            // through IsNak and ErrorCode.
            if (IsNak == false && CommandCode != command)
                throw new ArgumentOutOfRangeException("Invalid response command field: 0x" + CommandCode.ToString("X02"));
        }

        /// <summary>
        /// Allocates a zeroed frame of 5 + dataLength bytes: four header bytes, the payload and a
        /// checksum byte that stays 0 here. For example, dataLength 3 gives 8 bytes, a length field
        /// of 0x0008 and the checksum at byte 7.
        /// </summary>
        public MassNotificationResponse(byte command, int dataLength)
        {
            string methodName = "::MassNotificationResponse(byte command, int dataLength)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            this.IsString = false;

            this.DataLength = 5 + dataLength;
            indexOfChecksum = DataLength - 1;

            this.Data = new byte[this.DataLength];

            // Only this constructor writes the start byte. The other constructors keep whatever
            // byte 0 holds.
            this.MessageStart = 2;
            this.MessageLength = (UInt16)this.DataLength;
            // Byte 1 is still 0 in the new array, so IsNak is false and the code goes to byte 1.
            this.CommandCode = command;
        }

        #endregion
        #region ::METHODS:

        /// <summary>
        /// Clears IsString only after base.InitializeProperties has run, so false is the value left
        /// in place.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            base.InitializeProperties();
            this.IsString = false;
        }

        /// <summary>
        /// Leaves ErrorCode empty for a normal response. For a NAK, it joins "NAK", the command
        /// name taken from byte 4 and the meaning of the error byte at 5, each with its hex value.
        /// For example, 02 F0 07 00 20 E3 gives "NAK, Connect (0x20), The connection is invalid
        /// (0xE3)".
        /// </summary>
        protected void UpdateErrorCodeText()
        {
            string methodName = "::UpdateErrorCodeText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // Reset first, so a repeated call on a response that is no longer a NAK does not keep
            // old text.
            ErrorCode = string.Empty;

            // if its a NAK
            if (!IsNak)
                return;

            ErrorCode = "NAK";

            // get the originating command
            switch (CommandCode)
            {
                case 0x20:
                    ErrorCode = ErrorCode + ", Connect (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x21:
                    ErrorCode = ErrorCode + ", Disconnect (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x22:
                    ErrorCode = ErrorCode + ", Credentials (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x23:
                    ErrorCode = ErrorCode + ", SetNetworkConfiguration (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x24:
                    ErrorCode = ErrorCode + ", GetNetworkConfiguration (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x29:
                    ErrorCode = ErrorCode + ", GetMulticastAudioEndpoints (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x25:
                    ErrorCode = ErrorCode + ", SetDatetime (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x26:
                    ErrorCode = ErrorCode + ", Reset (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x27:
                    ErrorCode = ErrorCode + ", Quit (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x2A:
                    ErrorCode = ErrorCode + ", GetStatus (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x2b:
                    ErrorCode = ErrorCode + ", GetStatusDetails (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x2C:
                    ErrorCode = ErrorCode + ", SetConfiguration (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x2D:
                    ErrorCode = ErrorCode + ", GetConfiguration (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x2e:
                    ErrorCode = ErrorCode + ", GetCombinedStatus (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x30:
                    ErrorCode = ErrorCode + ", SetVolume (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x31:
                    ErrorCode = ErrorCode + ", SetMuteState (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x32:
                    ErrorCode = ErrorCode + ", PlayAudioFileByName (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x33:
                    ErrorCode = ErrorCode + ", PlayAudioFileByKey (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x34:
                    ErrorCode = ErrorCode + ", StopPlayback (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x35:
                    ErrorCode = ErrorCode + ", SetPauseState (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x36:
                    ErrorCode = ErrorCode + ", PlayTone (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x37:
                    ErrorCode = ErrorCode + ", SetRepeatState (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x3A:
                    ErrorCode = ErrorCode + ", SetEndpointVolume (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x40:
                    ErrorCode = ErrorCode + ", GetFileInfo (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x41:
                    ErrorCode = ErrorCode + ", GetAllFileInfo (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x42:
                    ErrorCode = ErrorCode + ", GetFreespace (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x43:
                    ErrorCode = ErrorCode + ", SetAudioFileDescription (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x45:
                    ErrorCode = ErrorCode + ", SaveFile (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x46:
                    ErrorCode = ErrorCode + ", RemoveFile (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x48:
                    ErrorCode = ErrorCode + ", GetLogfile (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x49:
                    ErrorCode = ErrorCode + ", UpdateFirmware (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x50:
                    ErrorCode = ErrorCode + ", GetAmplifierDetails (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x51:
                    ErrorCode = ErrorCode + ", AmplifierPowerControl (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x52:
                    ErrorCode = ErrorCode + ", RunDeviceDiagnostic (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x54:
                    ErrorCode = ErrorCode + ", GetPowerModuleDetailedStatus (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x55:
                    ErrorCode = ErrorCode + ", GetCpuDetailedStatus (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x56:
                    ErrorCode = ErrorCode + ", GetSatelliteTerminalDetailedStatus (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x57:
                    ErrorCode = ErrorCode + ", GetNetworkGlobalStatistics (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x58:
                    ErrorCode = ErrorCode + ", GetNetworkInterfaceStatistics (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x59:
                    ErrorCode = ErrorCode + ", GetClientList (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x5A:
                    ErrorCode = ErrorCode + ", GetAvailabilityStatistics (0x" + CommandCode.ToString("X02") + ")";
                    break;

                case 0x5B:
                    ErrorCode = ErrorCode + ", GetSatelliteConfiguration (0x" + CommandCode.ToString("X02") + ")";
                    break;

                default:
                    ErrorCode = ErrorCode + ", unknown command (0x" + CommandCode.ToString("X02") + ")";
                    break;
            }

            // Error bytes 0xE0 through 0xEE have descriptions. Any other value is reported as an
            // unknown error code with its hex value.
            switch (ErrorByte)
            {
                case 0xE0:
                    ErrorCode = ErrorCode + ", Invalid message packet structure (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE1:
                    ErrorCode = ErrorCode + ", The checksum byte does not match (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE2:
                    ErrorCode = ErrorCode + ", Origination system invalid or not authorized (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE3:
                    ErrorCode = ErrorCode + ", The connection is invalid (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE4:
                    ErrorCode = ErrorCode + ", Credential invalid for the endpoint (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE5:
                    ErrorCode = ErrorCode + ", Date or time data supplied is invalid (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE6:
                    ErrorCode = ErrorCode + ", Attenuation value supplied is invalid (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE7:
                    ErrorCode = ErrorCode + ", The audio output driver system is in a faulted state (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE8:
                    ErrorCode = ErrorCode + ", The supplied file key value is invalid (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xE9:
                    ErrorCode = ErrorCode + ", The file referenced is invalid (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xEA:
                    ErrorCode = ErrorCode + ", An audio file playback is currently active (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xEB:
                    ErrorCode = ErrorCode + ", Error retrieving the information from storage media (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xEC:
                    ErrorCode = ErrorCode + ", System memory error (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xED:
                    ErrorCode = ErrorCode + ", Error accessing a device (0x" + ErrorByte.ToString("X02") + ")";
                    break;
                case 0xEE:
                    ErrorCode = ErrorCode + ", System currently running self-test (0x" + ErrorByte.ToString("X02") + ")";
                    break;

                default:
                    ErrorCode = ErrorCode + ", unknown error code (0x" + ErrorByte.ToString("X02") + ")";
                    break;
            }

            return;
        }

        #endregion
        #region ::EVENTS:
        #endregion
    }
}
