/*
 * Simulates a mass notification unit on a listener port. ProcessReceivedData frames the incoming
 * bytes and parses them into a MassNotificationCommand, ProcessReceivedCommand applies the command
 * to the simulated state, and answer queues the reply. InitializeProperties creates that state:
 * status, details, configuration, files, amplifier details, free space and CPU status. One lock
 * object guards the state, and both the command handler and the public properties take it;
 * property-changed events are raised after the lock is released. InitializeProperties must run
 * before any command or property access, because until then the state fields are null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.Simulators;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace MassNotificationLibrary.Simulators
{
    /// <summary>
    /// A simulated TELVOTEC mass notification unit: it takes the command frames of the mass
    /// notification protocol from its listener port and answers each one from a simulated state
    /// (configuration, status, status details, amplifiers, stored audio files, free space), the way
    /// a unit does. A command it does not know is refused with a NAK. The port (socket or serial
    /// line) is chosen by the derived classes.
    /// </summary>
    [ComVisible(false)]
    public abstract class TelvotecMassNotificationSimulator : SimulatorDevice
    {
        #region Constants

        /// <summary>
        /// Prefix of every trace message this class writes.
        /// </summary>
        private const string className = "TelvotecMassNotificationSimulator";

        public const string DEFAULT_DEVICE_DESCRIPTION = "TELVOTEC Mass Notification Simulator";

        /// <summary>
        /// Inclusive bounds of the attenuation that SET_VOLUME accepts: 0 down to -103.
        /// </summary>
        public const int GAIN_MAXIMUM = 0;
        public const int GAIN_MINIMUM = -103;
        public const string DEFAULT_FIRMWARE_VERSION = "1.6.0.0";
        /// <summary>
        /// InitializeProperties builds this many amplifier entries, numbered 0 and 1, so
        /// GET_AMPLIFIER_DETAILED_STATUS for amplifier 2 or above is refused with DEVICE_HW_ERROR.
        /// </summary>
        public const byte DEFAULT_AMPLIFIER_COUNT = 2;
        public const byte DEFAULT_DRIVER_COUNT = 7;
        /// <summary>
        /// Used both as the unit temperature in the status details and as the single CPU
        /// temperature in the CPU status.
        /// </summary>
        public const sbyte DEFAULT_TEMPERATURE = 40;
        public const byte DEFAULT_BATTERY_CHARGE = 192;
        /// <summary>
        /// Initial value reported by GET_FREESPACE; the field is a ushort, so it holds 0 to 65535.
        /// </summary>
        public const ushort DEFAULT_FREE_SPACE = 1024;
        public const float DEFAULT_CPU_PACKAGE_POWER = 4.5f;
        public const float DEFAULT_CPU_CORE_POWER = 2.0f;
        public const float DEFAULT_CPU_LOAD = 10.0f;
        public const float DEFAULT_CPU_BUS_SPEED = 100.0f;
        /// <summary>
        /// Clock frequency of the single simulated CPU.
        /// </summary>
        public const float DEFAULT_CPU_CLOCK_FREQUENCY = 1000.0f;

        #endregion Constants

        #region Private Members

        /// <summary>
        /// Guards the state fields below; ProcessReceivedCommand holds it across the whole switch,
        /// so each command reads and changes the state as one step.
        /// </summary>
        private readonly object stateLock = new object();
        /// <summary>
        /// Changed by the set, play, stop and power commands; the Status property returns a copy of
        /// it.
        /// </summary>
        private StatusType status;
        private StatusDetailsType statusDetails;
        private ConfigurationType configuration;
        /// <summary>
        /// Unique by Key: AddAudioFile removes any entry with the same key before adding the new
        /// one.
        /// </summary>
        private List<AudioFileInfoType> audioFiles;
        /// <summary>
        /// Indexed by amplifier number; it may hold ApbDetailsType entries, which are answered in
        /// their own form.
        /// </summary>
        private List<GenericAmplifierDetailsType> amplifierDetails;
        private ushort freeSpace;
        private CpuDetailedStatusType cpuDetailedStatus;

        #endregion Private Members

        #region Construction

        protected TelvotecMassNotificationSimulator()
        {
            string methodName = "::TelvotecMassNotificationSimulator";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);
        }

        #endregion Construction

        #region Simulated state

        /// <summary>
        /// The status the simulator reports; every acknowledgement carries it.
        /// </summary>
        [XmlIgnore]
        public StatusType Status
        {
            // Returns a copy made under the lock, so callers cannot change the simulated status
            // through it.
            get { lock (stateLock) return new StatusType(status); }
        }

        [XmlIgnore]
        public StatusDetailsType StatusDetails
        {
            get { lock (stateLock) return new StatusDetailsType(statusDetails); }
            // The lock covers only the assignment; OnPropertyChanged runs after the lock is
            // released, so a handler may read the properties back without blocking.
            set { lock (stateLock) statusDetails = new StatusDetailsType(value); OnPropertyChanged("StatusDetails"); }
        }

        [XmlIgnore]
        public ConfigurationType Configuration
        {
            get { lock (stateLock) return new ConfigurationType(configuration); }
            set { lock (stateLock) configuration = new ConfigurationType(value); OnPropertyChanged("Configuration"); }
        }

        /// <summary>
        /// The audio files the simulated unit stores.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
        {
            // Returns a copy of the list as it is now; files added later do not appear in it.
            get { lock (stateLock) return new List<AudioFileInfoType>(audioFiles).AsReadOnly(); }
        }

        /// <summary>
        /// The CPU status the simulator reports.
        /// </summary>
        [XmlIgnore]
        public CpuDetailedStatusType CpuDetailedStatus
        {
            get { lock (stateLock) return cpuDetailedStatus; }
            // The setter stores a copy of value; value must not be null, since the copy
            // constructor reads its members.
            set { lock (stateLock) cpuDetailedStatus = new CpuDetailedStatusType(value); OnPropertyChanged("CpuDetailedStatus"); }
        }

        [XmlIgnore]
        public int FreeSpace
        {
            get { return freeSpace; }
            // The value is cast to ushort, so only 0 to 65535 is kept as given; 70000 would be
            // stored as 4464.
            set { freeSpace = (ushort)value; OnPropertyChanged("FreeSpace"); }
        }

        /// <summary>
        /// Stores a file on the simulated unit (as an upload and SaveFile would).
        /// </summary>
        public void AddAudioFile(AudioFileInfoType audioFile)
        {
            lock (stateLock)
            {
                // Replacing by key keeps keys unique: adding a file whose key is already stored
                // drops the old entry first.
                audioFiles.RemoveAll(f => f.Key == audioFile.Key);
                // A copy is stored, so later changes to audioFile do not reach the simulated unit.
                audioFiles.Add(new AudioFileInfoType(audioFile));
            }
            OnPropertyChanged("RemoteAudioFiles");
        }

        /// <summary>
        /// Sets what one amplifier of the simulated unit reports; an amplifier power board's
        /// details (ApbDetailsType) are answered in the board's own, shorter form.
        /// </summary>
        public void SetAmplifierDetails(GenericAmplifierDetailsType details)
        {
            lock (stateLock)
            {
                // Only replaces an existing entry: AmplifierNumber must be below the amplifier
                // count (2 by default), or the list indexer throws ArgumentOutOfRangeException.
                // The object is stored as passed, not copied.
                amplifierDetails[details.AmplifierNumber] = details;
            }
            OnPropertyChanged("AmplifierDetails");
        }

        #endregion Simulated state

        #region SimulatorDevice

        public override bool IsStartOfMessage(byte data)
        {
            // Tells the base class which byte starts a frame.
            return data == MassNotificationConstants.START_OF_MESSAGE;
        }

        protected override int GetMinimumMessageLength()
        {
            return MassNotificationConstants.MESSAGE_LENGTH_MINIMUM;
        }

        /// <summary>
        /// Takes the one frame that starts at startIndex and answers it. Returns 0 while the frame
        /// is not complete; a frame that fails its checks is answered with a NAK and dropped.
        /// </summary>
        protected override int ProcessReceivedData(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string methodName = "::ProcessReceivedData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            int available = stopIndex - startIndex;
            // Waits for at least the minimum frame before reading the length field, which lies
            // inside it.
            if (available < MassNotificationConstants.MESSAGE_LENGTH_MINIMUM)
            {
                return 0;
            }
            // The length field is two bytes, low byte first: bytes 0x20, 0x00 give 32, and bytes
            // 0x00, 0x01 give 256.
            int messageLength = dataBuffer[startIndex + MassNotificationConstants.INDEX_OF_MSL] | (dataBuffer[startIndex + MassNotificationConstants.INDEX_OF_MSL + 1] << 8);
            if (messageLength < MassNotificationConstants.MESSAGE_LENGTH_MINIMUM || messageLength > MassNotificationConstants.MESSAGE_LENGTH_MAXIMUM)
            {
                answer(new NotAcknowledgeResponse(dataBuffer[startIndex + MassNotificationConstants.INDEX_OF_CMD], ErrorCodeType.INV_PACKET));
                // With a length outside the protocol's range, the end of the frame is unknown, so
                // only one byte is consumed and the search for the next start byte resumes after
                // it.
                return 1;
            }
            if (messageLength > available)
            {
                // A valid length larger than what has arrived means the frame is still incomplete;
                // returning 0 keeps the bytes for the next call.
                return 0;
            }

            MassNotificationCommand command;
            try
            {
                // Any exception while parsing the frame is answered as a checksum error, and the
                // whole frame, as measured by its length, is consumed.
                command = new MassNotificationCommand(dataBuffer, startIndex, messageLength);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Error, className + methodName + ": " + ex.Message);
                answer(new NotAcknowledgeResponse(dataBuffer[startIndex + MassNotificationConstants.INDEX_OF_CMD], ErrorCodeType.INV_CHECKSUM));
                return messageLength;
            }

            // Listeners are told of the command before it changes the state.
            OnDeviceMessageReceived(command);
            try
            {
                // A failure inside a handler becomes an UNKNOWN_ERROR NAK for that command instead
                // of escaping to the port.
                answer(ProcessReceivedCommand(command));
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Error, className + methodName + ": " + ex.ToString());
                answer(new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.UNKNOWN_ERROR));
            }
            return messageLength;
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            InterfaceDeviceType = Devices.MassNotificationDeviceTypes.TELVOTEC_Mass_Notification.ToString();

            lock (stateLock)
            {
                status = new StatusType(0, 0, GAIN_MINIMUM, 0, 0);
                // The amplifier and driver masks go on the wire as working masks (the unit's parser
                // complements them into fault masks): all work.
                statusDetails = new StatusDetailsType(DataAcquisitionModuleStatusType.Active, (DioAlertsValueType)0, DEFAULT_TEMPERATURE,
                    DEFAULT_BATTERY_CHARGE, DEFAULT_AMPLIFIER_COUNT, new BitMask16(0xFFFF), DEFAULT_DRIVER_COUNT, uint.MaxValue, 0.0, 0.0);
                configuration = new ConfigurationType();
                configuration.FwVersion = DEFAULT_FIRMWARE_VERSION;
                configuration.Name = DEFAULT_DEVICE_DESCRIPTION;
                configuration.AmplifierCount = DEFAULT_AMPLIFIER_COUNT;
                configuration.DriverCount = DEFAULT_DRIVER_COUNT;
                audioFiles = new List<AudioFileInfoType>();
                amplifierDetails = new List<GenericAmplifierDetailsType>();
                // Amplifiers start as plain AmplifierDetailsType entries numbered 0 and 1;
                // SetAmplifierDetails can replace them later.
                for (byte i = 0; i < DEFAULT_AMPLIFIER_COUNT; i++)
                {
                    AmplifierDetailsType details = new AmplifierDetailsType();
                    details.AmplifierNumber = i;
                    amplifierDetails.Add(details);
                }
                freeSpace = DEFAULT_FREE_SPACE;
                // One simulated CPU: a count of 1 and one value in each list.
                cpuDetailedStatus = new CpuDetailedStatusType(DEFAULT_CPU_PACKAGE_POWER, DEFAULT_CPU_CORE_POWER, DEFAULT_CPU_LOAD, DEFAULT_CPU_BUS_SPEED, 1,
                    new List<float> { DEFAULT_TEMPERATURE }, new List<float> { DEFAULT_CPU_LOAD }, new List<float> { DEFAULT_CPU_CLOCK_FREQUENCY });
            }

            base.InitializeProperties();
        }

        #endregion SimulatorDevice

        #region Protocol

        /// <summary>
        /// Applies a command to the simulated unit and returns the reply.
        /// </summary>
        protected virtual MassNotificationResponse ProcessReceivedCommand(MassNotificationCommand command)
        {
            string methodName = "::ProcessReceivedCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName + ": 0x" + command.CommandCode.ToString("X02"));

            // Every case reads and changes the state under one lock, so the reply is built from
            // the state this command left behind.
            lock (stateLock)
            {
                switch (command.CommandCode)
                {
                    case MassNotificationCommandConstants.COMMAND_GET_STATUS:
                        return new Protocol.Telvotec.Responses.GetStatus(status);

                    case MassNotificationCommandConstants.COMMAND_GET_STATUS_DETAILS:
                        return new Protocol.Telvotec.Responses.GetStatusDetails(statusDetails);

                    case MassNotificationCommandConstants.COMMAND_GET_CONFIGURATION:
                        return new Protocol.Telvotec.Responses.GetConfiguration(configuration);

                    case MassNotificationCommandConstants.COMMAND_GET_FREESPACE:
                        return new Protocol.Telvotec.Responses.GetFreespace(freeSpace);

                    case MassNotificationCommandConstants.COMMAND_GET_ALL_FILEINFO:
                        return new Protocol.Telvotec.Responses.GetAllFileInfo(audioFiles, false);

                    case MassNotificationCommandConstants.COMMAND_GET_FILE_INFO:
                        string fileKey = new Protocol.Telvotec.Commands.GetFileInfo(command).FileKey;
                        // Keys are unique (see AddAudioFile), so Find returns at most one match;
                        // no match gives INV_FILE_KEY.
                        AudioFileInfoType audioFile = audioFiles.Find(f => f.Key == fileKey);
                        if (audioFile == null)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.INV_FILE_KEY);
                        }
                        return new Protocol.Telvotec.Responses.GetFileInfo(audioFile);

                    case MassNotificationCommandConstants.COMMAND_GET_AMPLIFIER_DETAILED_STATUS:
                        int amplifierNumber = new Protocol.Telvotec.Commands.GetAmplifierDetailedStatus(command).AmplifierNumber;
                        // Amplifier numbers at or above the list size, such as 2 with the default
                        // two amplifiers, are refused as a hardware error.
                        if (amplifierNumber >= amplifierDetails.Count)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.DEVICE_HW_ERROR);
                        }
                        // An amplifier power board's details are answered in the board's own
                        // response, and every other entry is cast to AmplifierDetailsType. An
                        // entry that is neither type makes the cast throw, and ProcessReceivedData
                        // answers that with UNKNOWN_ERROR.
                        Protocol.Teensy.Apb.BaseClasses.ApbDetailsType apbDetails = amplifierDetails[amplifierNumber] as Protocol.Teensy.Apb.BaseClasses.ApbDetailsType;
                        if (apbDetails != null)
                        {
                            return new Protocol.Teensy.Apb.Responses.GetApbDetailedStatusResponse(apbDetails);
                        }
                        return new Protocol.Telvotec.Responses.GetAmplifierDetailedStatus((AmplifierDetailsType)amplifierDetails[amplifierNumber]);

                    case MassNotificationCommandConstants.COMMAND_SET_VOLUME:
                        sbyte attenuation = new Protocol.Telvotec.Commands.SetVolume(command).Attenuation;
                        // Inclusive range: -103 and 0 are accepted, while -104 and 1 are refused
                        // with INV_VOLUME and leave the status unchanged.
                        if (attenuation > GAIN_MAXIMUM || attenuation < GAIN_MINIMUM)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.INV_VOLUME);
                        }
                        // Only an accepted attenuation is stored, and the reply carries the
                        // updated status.
                        status.Attenuation = attenuation;
                        return new Protocol.Telvotec.Responses.SetVolume(status);

                    case MassNotificationCommandConstants.COMMAND_SET_ENDPOINT_VOLUME:
                        // The volume is taken as sent, with no range check.
                        status.EndpointVolume = new Protocol.Telvotec.Commands.SetEndpointVolume(command).Volume;
                        return new Protocol.Telvotec.Responses.SetEndpointVolume(status);

                    case MassNotificationCommandConstants.COMMAND_SET_MUTESTATE:
                        status.StatusFlags.MuteEnable = new Protocol.Telvotec.Commands.SetMuteState(command).MuteState;
                        return new Protocol.Telvotec.Responses.SetMuteState(status);

                    case MassNotificationCommandConstants.COMMAND_SET_REPEATSTATE:
                        status.StatusFlags.RepeatEnabled = new Protocol.Telvotec.Commands.SetRepeatState(command).RepeatState;
                        return new Protocol.Telvotec.Responses.SetRepeatState(status);

                    case MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_NAME:
                        string fileName = new Protocol.Telvotec.Commands.PlayAudioFileByName(command).FileName;
                        // The busy check comes before the file check, so a missing file requested
                        // while audio plays is reported as AUDIO_BUSY.
                        if (status.StatusFlags.AudioActive)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.AUDIO_BUSY);
                        }
                        // Files are matched by Name here and by Key in the play-by-key case below.
                        if (!audioFiles.Exists(f => f.Name == fileName))
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.INV_FILE);
                        }
                        // Nothing in this class clears AudioActive except STOP_PLAYBACK, so
                        // playback does not end on its own.
                        status.StatusFlags.AudioActive = true;
                        return new Protocol.Telvotec.Responses.PlayAudioFileByName(status);

                    case MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_KEY:
                        string key = new Protocol.Telvotec.Commands.PlayAudioFileByKey(command).FileKey;
                        if (status.StatusFlags.AudioActive)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.AUDIO_BUSY);
                        }
                        if (!audioFiles.Exists(f => f.Key == key))
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.INV_FILE_KEY);
                        }
                        status.StatusFlags.AudioActive = true;
                        return new Protocol.Telvotec.Responses.PlayAudioFileByKey(status);

                    case MassNotificationCommandConstants.COMMAND_PLAYTONE:
                        // A tone needs no file, so only the busy check applies.
                        if (status.StatusFlags.AudioActive)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.AUDIO_BUSY);
                        }
                        status.StatusFlags.AudioActive = true;
                        return new Protocol.Telvotec.Responses.PlayTone(status);

                    case MassNotificationCommandConstants.COMMAND_STOP_PLAYBACK:
                        // Accepted whether or not audio is playing.
                        status.StatusFlags.AudioActive = false;
                        return new Protocol.Telvotec.Responses.StopPlayback(status);

                    case MassNotificationCommandConstants.COMMAND_AMPLIFIER_POWER_CONTROL:
                        ushort power = (ushort)new Protocol.Telvotec.Commands.AmplifierPowerControl(command).AmplifierPower;
                        // Any nonzero power value turns the amplifiers on; the reply carries no
                        // status.
                        status.StatusFlags.AmplifiersOn = (power != 0);
                        return new Protocol.Telvotec.Responses.AmplifierPowerControl();

                    case MassNotificationCommandConstants.COMMAND_GET_CPU_DETAILED_STATUS:
                        return new Protocol.Telvotec.Responses.GetCpuDetailedStatus(cpuDetailedStatus);

                    case MassNotificationCommandConstants.COMMAND_GET_NETWORK_GLOBAL_STATISTICS:
                        // The simulated unit reports the statistics of the host it runs on.
                        return new Protocol.Telvotec.Responses.GetNetworkGlobalStatistics(IPGlobalProperties.GetIPGlobalProperties().GetIPv4GlobalStatistics());

                    case MassNotificationCommandConstants.COMMAND_GET_NETWORK_INTERFACE_STATISTICS:
                        int nicIndex = new Protocol.Telvotec.Commands.GetNetworkInterfaceStatistics(command).NicIndex;
                        NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                        // nicIndex selects from the host's interfaces in the order
                        // GetAllNetworkInterfaces returns them; an index at or beyond their count
                        // is refused as a hardware error.
                        if (nicIndex >= interfaces.Length)
                        {
                            return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.DEVICE_HW_ERROR);
                        }
                        return new Protocol.Telvotec.Responses.GetNetworkInterfaceStatistics(interfaces[nicIndex].GetIPv4Statistics(), nicIndex);

                    default:
                        // Codes without a case, such as CONNECT or RESET, are refused with
                        // INV_PACKET.
                        return new NotAcknowledgeResponse(command.CommandCode, ErrorCodeType.INV_PACKET);
                }
            }
        }

        private void answer(IDeviceMessage response)
        {
            if (ListenerPort == null)
            {
                // Without a listener port there is nowhere to send the reply, so the call throws
                // InvalidOperationException.
                throw new InvalidOperationException(className + "::answer: no listener port");
            }
            ListenerPort.AddMessageToTransmitQueue(response);
            // Raised after every reply, since a command may have changed the status.
            OnPropertyChanged("Status");
        }

        #endregion Protocol
    }
}
