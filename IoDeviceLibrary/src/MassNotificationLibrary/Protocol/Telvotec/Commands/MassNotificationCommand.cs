/*
 * Builds and parses binary command frames. Each frame has a start-of-message byte at offset 0, a
 * command code at offset 1, a little-endian total length at offsets 2 and 3, and a checksum in the
 * last byte. The protected constructors lay out outgoing frames; subclasses that add payload must
 * finish them with UpdateChecksum and CreateMessageString. UpdateProperties checks an incoming
 * frame's start byte, length and checksum. CreateResponse walks a receive buffer frame by frame
 * through GetMessage until it finds a response with this command's code. GetCommand maps a code
 * byte to the command type that handles it.
 */
using System;
using System.Linq;

using CommonLibrary.Protocol;

using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationCommand : DeviceCommand, IMassNotificationCommand
    {
        private const String className = "MassNotificationCommand";

        /// <summary>
        /// Equals the protocol's minimum message length; the hard-coded 5 used throughout this
        /// class is the size of a frame with no payload (start byte, code, two length bytes,
        /// checksum).
        /// </summary>
        public const int MIN_COMMAND_LENGTH = MassNotificationConstants.MESSAGE_LENGTH_MINIMUM;

        #region Command Properties

        // Offset: 0
        protected byte StartOfMessage
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        // Offset: 1
        public byte CommandCode
        {
            get { return Data[1]; }
            protected set { Data[1] = value; }
        }

        public virtual int RequiredAccessLevel
        {
            get { return 0; }	// override in subclasses
        }

        // Offset: 2, 3
        protected UInt16 MessageLength
        {
            // The length is little-endian: for example Data[2] = 0x10 and Data[3] = 0x01 give
            // 0x0110 = 272. The setter splits a value back into the same two bytes.
            get { return (UInt16)((Data[3] << 8) | Data[2]); }
            set { Data[2] = (byte)value; Data[3] = (byte)(value >> 8); }
        }

        // variable data 

        private int indexOfChecksum;
        /// <summary>
        /// indexOfChecksum is set to DataLength - 1 by each constructor that builds a frame and by
        /// UpdateProperties, so Checksum always reads or writes the frame's last byte.
        /// </summary>
        public byte Checksum
        {
            get { return Data[indexOfChecksum]; }
            protected set { Data[indexOfChecksum] = value; }
        }
        #endregion Command Properties

        protected int CommandDataLength
        {
            // The declared total length minus 2; for example a 15-byte frame gives 13.
            get { return (MessageLength - 2); }
        }

        /// <summary>
        /// Upper bound that GetMessage applies to a frame's declared length. Every constructor and
        /// InitializeProperties fall back to 2500 when no positive value is set.
        /// </summary>
        public ushort MaxMessageLength { get; protected set; }

        /// <summary>
        /// Constructor: 
        ///			Creates a generic protocolCommand from from a text string
        /// </summary>
        /// <param name="text">e.g. "Password: &lt;password&gt;&CR"</param>
        public MassNotificationCommand(String text) : base(text, false)
        {
            const String MethodName = "::MassNotificationCommand";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            if (MaxMessageLength <= 0)
            {
                MaxMessageLength = 2500;
            }

            // The text is checked only after the base constructor has already run with it.
            if (text.Length < 2)
            {
                throw new ArgumentException("Invalid length: " + text);
            }
        }

        public MassNotificationCommand(byte[] dataBuffer, int startIndex, int dataLength) : base (dataBuffer, startIndex, dataLength)
        {
            const String MethodName = "::MassNotificationCommand";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);
            if (MaxMessageLength <= 0)
            {
                MaxMessageLength = 2500;
            }
        }

        /// <summary>
        /// Get a response, described by the dataBuffer bytes.
        /// </summary>
        public override int CreateResponse(Byte[] dataBuffer, Int32 startIndex, Int32 dataLength)
        {
            const String MethodName = "::CreateResponse";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // A buffer shorter than a minimal frame returns 0, meaning no response was taken from
            // it.
            if (dataLength < 5)
            {
                return 0;
            }

            #region Use GetMessage() to get complete messages

            // tempDataLength holds an end index, not a count; for example startIndex 10 and
            // dataLength 20 give an end of 30. The loop runs while at least 5 bytes remain before
            // that end.
            Int32 tempStartIndex = startIndex;
            Int32 tempDataLength = startIndex + dataLength;

            while (tempDataLength - tempStartIndex >= 5)
            {
                // GetMessage moves tempStartIndex forward through its out parameter, which is what
                // advances this loop. It is passed the count still remaining.
                byte[] messageBuffer = GetMessage(dataBuffer, tempStartIndex, tempDataLength - tempStartIndex, out tempStartIndex);
               
                // A missing or too-short frame ends the scan with an exception instead of skipping
                // ahead.
                if ((messageBuffer == null) || (messageBuffer.Length < 5))
                {
                    throw new FormatException("Response not found");
                }

                MassNotificationResponse response = new MassNotificationResponse(messageBuffer, 0, messageBuffer.Length);
                if (response == null)
                {
                    continue;
                }

                // Frames whose command code differs from this command's are passed over, and the
                // loop continues from the end of that frame. The first match is stored, clears
                // WaitingForResponse, and its DataLength is returned.
                if (response.CommandCode == this.CommandCode)
                {
                    this.Response = response;
                    this.WaitingForResponse = false;

                    // my response was found!
                    return this.Response.DataLength;
                }
            }
           
            #endregion Use GetMessage() to get complete messages

            // Running out of data without a match is an error rather than a 0 result, so callers
            // must tell this apart from the short-buffer return of 0 above.
            throw new FormatException("Response not found");
        }

        public static bool IsEndOfResponse(Byte responseByte)
        {
            const String MethodName = "::IsEndOfResponse";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            throw new NotImplementedException(className + MethodName);
        }

        /// <summary>
        /// Associates the command code to the type of command that code references.
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Type GetCommand(byte code)
        {
            const String MethodName = "::GetCommand";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.EVENT_LOGGED, className + MethodName);

            // An unrecognized code returns null, so callers must check the result before creating
            // an instance.
            switch (code)
            {
                case MassNotificationCommandConstants.COMMAND_CONNECT:
                    return typeof(Connect);
                case MassNotificationCommandConstants.COMMAND_DISCONNECT:
                    return typeof(Disconnect);
                case MassNotificationCommandConstants.COMMAND_CREDENTIALS:
                    return typeof(Credentials);
                case MassNotificationCommandConstants.COMMAND_SET_AUDIOSTREAM_ENDPOINTS:
                    return typeof(SetAudioStreamEndpoints);
                case MassNotificationCommandConstants.COMMAND_SET_NETWORK_CONFIGURATION:
                    return typeof(SetNetworkConfiguration);
                case MassNotificationCommandConstants.COMMAND_GET_AUDIOSTREAM_ENDPOINTS:
                    return typeof(GetAudioStreamEndpoints);
                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION:
                    return typeof(GetNetworkConfiguration);
                case MassNotificationCommandConstants.COMMAND_SET_DATETIME:
                    return typeof(SetDatetime);
                case MassNotificationCommandConstants.COMMAND_RESET:
                    return typeof(Reset);
                case MassNotificationCommandConstants.COMMAND_QUIT: 
                    return typeof(Quit);
                case MassNotificationCommandConstants.COMMAND_GET_STATUS: 
                    return typeof(GetStatus);
                case MassNotificationCommandConstants.COMMAND_GET_STATUS_DETAILS: 
                    return typeof(GetStatusDetails);
				case MassNotificationCommandConstants.COMMAND_SET_CONFIGURATION: 
                    return typeof(SetConfiguration);
				case MassNotificationCommandConstants.COMMAND_GET_CONFIGURATION: 
                    return typeof(GetConfiguration);
                case MassNotificationCommandConstants.COMMAND_GET_COMBINED_STATUS:
                    return typeof(GetCombinedStatus);
                case MassNotificationCommandConstants.COMMAND_SET_VOLUME:
                    return typeof(SetVolume);
                case MassNotificationCommandConstants.COMMAND_SET_MUTESTATE: 
                    return typeof(SetMuteState);
                case MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_NAME: 
                    return typeof(PlayAudioFileByName);
                case MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_KEY: 
                    return typeof(PlayAudioFileByKey);
                case MassNotificationCommandConstants.COMMAND_STOP_PLAYBACK: 
                    return typeof(StopPlayback);
                case MassNotificationCommandConstants.COMMAND_SET_PAUSESTATE:
                    return typeof(SetPauseState);
                case MassNotificationCommandConstants.COMMAND_PLAYTONE:
                    return typeof(PlayTone);
                case MassNotificationCommandConstants.COMMAND_SET_REPEATSTATE:
                    return typeof(SetRepeatState);
                case MassNotificationCommandConstants.COMMAND_SET_ENDPOINT_VOLUME:
                    return typeof(SetEndpointVolume);
                case MassNotificationCommandConstants.COMMAND_GET_FILE_INFO:
                    return typeof(GetFileInfo);
                case MassNotificationCommandConstants.COMMAND_GET_ALL_FILEINFO:
                    return typeof(GetAllFileInfo);
                case MassNotificationCommandConstants.COMMAND_GET_FREESPACE:
                    return typeof(GetFreespace);
                case MassNotificationCommandConstants.COMMAND_SAVE_FILE://= 0x45;
                    return typeof(SaveFile);
                case MassNotificationCommandConstants.COMMAND_REMOVE_FILE://= 0x46;
                    return typeof(RemoveFile);
                case MassNotificationCommandConstants.COMMAND_GET_LOGFILE://= 0x48;
                    return typeof(GetLogfile);
                case MassNotificationCommandConstants.COMMAND_UPDATE_FIRMNARE://= 0x49;
                    return typeof(UpdateFirmware);
                case MassNotificationCommandConstants.COMMAND_GET_AMPLIFIER_DETAILED_STATUS://= 0x50;
                    return typeof(GetAmplifierDetailedStatus);
                case MassNotificationCommandConstants.COMMAND_AMPLIFIER_POWER_CONTROL://= 0x51;
                    return typeof(AmplifierPowerControl);
                case MassNotificationCommandConstants.COMMAND_RUN_DEVICE_DIAGNOSTIC://= 0x52;
                    return typeof(RunDeviceDiagnostic);
                case MassNotificationCommandConstants.COMMAND_GET_BATTERY_DETAILED_STATUS:
                    return typeof(GetBatteryDetailedStatus);
                case MassNotificationCommandConstants.COMMAND_GET_POWER_MODULE_DETAILED_STATUS:
                    return typeof(GetPowerModuleDetailedStatus);
                case MassNotificationCommandConstants.COMMAND_GET_CPU_DETAILED_STATUS:
                    return typeof(GetCpuDetailedStatus);
                case MassNotificationCommandConstants.COMMAND_GET_SATELLITE_TERMINAL_DETAILED_STATUS:
                    return typeof(GetSatelliteTerminalDetailedStatus);
                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_GLOBAL_STATISTICS:
                    return typeof(GetNetworkGlobalStatistics);
                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_INTERFACE_STATISTICS:
                    return typeof(GetNetworkInterfaceStatistics);
                case MassNotificationCommandConstants.COMMAND_GET_CLIENT_LIST:
                    return typeof(GetClientList);
                case MassNotificationCommandConstants.COMMAND_GET_AVAILABILITY_STATISTICS:
                    return typeof(GetAvailabilityStatistics);
                case MassNotificationCommandConstants.COMMAND_GET_SATELLITE_TERMINAL_CONFIGURATION_DATA:
                    return typeof(GetSatelliteTerminalConfiguration);
                default:
                    return null;
            }
        }

        protected override void UpdateProperties(Byte[] dataBuffer, Int32 startIndex, Int32 dataLength)
        {
            const String MethodName = "::UpdateProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // The declared length is read from offsets 2 and 3 relative to startIndex, so the
            // buffer must reach at least that far.
            int minExpectedDataLength = startIndex + sizeof(UInt16) + 1;
            if (dataLength < minExpectedDataLength)
            {
                throw new ArgumentException(className + MethodName + ": dataLength too short: " + dataLength.ToString());
            }

            // For example the bytes 0x0A and 0x00 at offsets 2 and 3 declare a 10-byte frame.
            int messageLength = (UInt16)((dataBuffer[startIndex + 3] << 8) | dataBuffer[startIndex + 2]);

            if ((dataBuffer.Length - startIndex) < messageLength)
            {
                throw new ArgumentException(className + MethodName + ": incomplete message received");
            }

            // Bytes past the declared length are trimmed off, so a buffer holding one frame
            // followed by others is accepted as just the first frame. Input shorter than the
            // declared length reaches the check below and throws.
            if (dataLength > messageLength)
            {
                dataLength = messageLength;
            }

            // this will force an Exception for an incomplete message
            if (dataLength != messageLength)
            {
                throw new ArgumentException();
            }

            base.UpdateProperties(dataBuffer, startIndex, dataLength);

            // The base has copied the frame into Data by now, so the start byte is checked on the
            // stored copy.
            if (this.StartOfMessage != MassNotificationConstants.START_OF_MESSAGE)
            {
                throw new ArgumentException(className + MethodName + ": StartOfMessage != MoxaConstants.START_OF_MESSAGE");
            }

            // The length is read again from the caller's buffer and must equal the DataLength set
            // by the base.
            messageLength = (UInt16)((dataBuffer[startIndex + 3] << 8) | dataBuffer[startIndex + 2]);
            if (messageLength != DataLength)
            {
                throw new FormatException(className + MethodName + ": invalid DataLength: " + DataLength.ToString());
            }

            // The checksum covers every byte before the last one. For example a 15-byte frame is
            // summed over bytes 0 to 13 and compared with byte 14.
            indexOfChecksum = DataLength - 1;
            byte calculatedChecksum = MassNotificationConstants.CalculateChecksum(Data, 0, (this.DataLength - 1));
            if (calculatedChecksum != this.Checksum)
            {
                // A zero checksum byte is accepted for these two command codes only; any other
                // mismatch throws.
                if ((Checksum == 0) && ((CommandCode == MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION) ||
                   (CommandCode == MassNotificationCommandConstants.COMMAND_GET_NETWORK_INTERFACE_STATISTICS)))
                {
                    return;
                }
                throw new FormatException(className + MethodName + ": invalid Checksum: " + Checksum.ToString());
            }
        }    

        protected MassNotificationCommand(byte command)
        {
            const String MethodName = "::MassNotificationCommand";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            if (MaxMessageLength <= 0)
            {
                MaxMessageLength = 2500;
            }

            // Builds a complete 5-byte frame with no payload: start byte, code, length 5 stored as
            // 0x05 0x00, and a checksum at index 4. indexOfChecksum must be set before
            // UpdateChecksum writes through Checksum.
            DataLength = 5;
            indexOfChecksum = DataLength - 1;
            Data = new byte[DataLength];

            StartOfMessage = MassNotificationConstants.START_OF_MESSAGE;
            MessageLength = (byte)(DataLength);
            CommandCode = command;
            // The checksum is computed after the start byte, length and code are in place, because
            // it covers bytes 0 to 3; the message string is built last so it includes the
            // checksum.
            UpdateChecksum();
            CreateMessageString();
        }

        protected MassNotificationCommand(byte command, int dataLength)
        {
            const String MethodName = "::MassNotificationCommand";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            if (MaxMessageLength <= 0)
            {
                MaxMessageLength = 2500;
            }

            // Reserves dataLength payload bytes on top of the 5-byte minimum; for example a
            // payload of 10 gives a 15-byte frame with the checksum at index 14. Unlike the
            // one-argument constructor, this one computes neither the checksum nor the message
            // string. The subclass must fill in the payload, then call UpdateChecksum and then
            // CreateMessageString.
            DataLength = 5 + dataLength;
            indexOfChecksum = DataLength - 1;
            Data = new byte[DataLength];

            StartOfMessage = MassNotificationConstants.START_OF_MESSAGE;
            // The full 16-bit length is stored, so frames over 255 bytes keep a correct length field.
            MessageLength = (UInt16)(DataLength);
            CommandCode = command;
        }

        protected void CreateMessageString()
        {
            const String MethodName = "::CreateMessageString";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // Each byte becomes two uppercase hex digits with no separator; for example the bytes
            // 0x0A and 0xFF give "0AFF".
            Message = String.Empty;
            for (int i = 0; i < DataLength; i++)
            {
                Message += Data[i].ToString("X02");
            }
        }

        protected void UpdateChecksum()
        {
            const String MethodName = "::UpdateChecksum";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // Sums bytes 0 to indexOfChecksum - 1 into the last byte, so it must run again after
            // any change to the frame's earlier bytes.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, indexOfChecksum);
        }

        protected override void InitializeProperties()
        {
            const String MethodName = "::InitializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            base.InitializeProperties();

            // Commands of this type are binary frames, not text.
            IsString = false;

            // Taken from application settings; a zero or negative setting falls back to 2500.
            MaxMessageLength = DataManager.Instance.SettingMaxMessageLength;

            if (MaxMessageLength <= 0)
            {
                MaxMessageLength = 2500;
            }
        }

        /// <summary>
        /// Skips ahead to the first start-of-message byte, then returns exactly the one frame its
        /// length field declares. stopIndex comes back set to the end of the returned frame.
        /// </summary>
        protected byte[] GetMessage(byte[] dataBuffer, int startIndex, int dataLength, out int stopIndex)
        {
            const String MethodName = "::GetMessage(byte[], int, int)";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            stopIndex = startIndex;

            if (dataBuffer == null)
            {
                throw new ArgumentNullException(className + MethodName + ": Invalid dataBuffer");
            }
            if (dataLength < 5)
            {
                throw new ArgumentOutOfRangeException(className + MethodName + ": Invalid data length: " + dataLength.ToString());
            }

            int maxIndex = startIndex + dataLength;
            bool hasSOM = false;

            // Bytes before the first start-of-message byte are skipped; a region without one
            // throws.
            while (stopIndex < maxIndex)
            {
                if (dataBuffer[stopIndex] == MassNotificationConstants.START_OF_MESSAGE)
                {
                    hasSOM = true;
                    break;
                }
                stopIndex++;
            }
            if (!hasSOM)
            {
                throw new ArgumentOutOfRangeException(className + MethodName + ": SOM not found.");
            }

            int frameStartIndex = stopIndex;
            int bufferIndex = 0;
            // Copies from the start byte to the end of the region. The copy fits because at most
            // dataLength bytes lie between the start byte and the end of the region.
            byte[] tmpBuffer = new byte[dataLength];

            while (stopIndex < maxIndex)
            {
                tmpBuffer[bufferIndex++] = dataBuffer[stopIndex++];
            }

            int messageIndex = 2;
            // Reads the little-endian length at offsets 2 and 3 relative to the start byte that
            // was found.
            int messageLength = (UInt16)((tmpBuffer[messageIndex + 1] << 8) | tmpBuffer[messageIndex]);

            // A declared length above MaxMessageLength is rejected. A declared length longer than
            // the region passed in is reported as an incomplete message.
            if (messageLength > MaxMessageLength)
            {
                throw new FormatException("messageLength > " + MaxMessageLength.ToString());
            }
            if (messageLength > dataLength)
            {
                throw new FormatException("Incomplete message.");
            }

            byte[] messageBuffer = new byte[messageLength];
            bufferIndex = 0;
            while (bufferIndex < messageLength)
            {
                messageBuffer[bufferIndex] = tmpBuffer[bufferIndex];
                bufferIndex++;
            }

            // For example a start byte at index 7 and a declared length of 12 give stopIndex 19,
            // which is where CreateResponse resumes scanning.
            stopIndex = frameStartIndex + messageLength;
            return (messageBuffer);
        }
    }
}
