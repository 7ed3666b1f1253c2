// Stand-in for the TELVOTEC NXT unit (the device behind ObneVex.Devices.NxtDevice). Its mass
// notification controller answers the mass notification protocol from the simulated state of
// MassNotificationLibrary's simulator; a pan-tilt frame that arrives encapsulated
// (ObneVex.Protocol.Telvotec.PanTiltEncapsulatedCommand, 0x60) is passed to the unit's pan-tilt
// controller (the pan-tilt stand-in, reached over TCP on 127.0.0.1) and its reply is sent back
// encapsulated (PanTiltEncapsulatedResponse); the board status request (0xE0,
// GetNxtBoardsStatusDetailCommand) is answered from the boards' details
// (GetNxtBoardStatusDetailResponse); its amplifiers (APBs) report in the APB form, and its
// digital I/O module answers the port list request (Barix "iolist": no ports).
using System;
using System.IO;
using System.Net.Sockets;

using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses;
using MassNotificationLibrary.Protocol.Teensy.Apb.Responses;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using MassNotificationLibrary.Simulators;

using IoDeviceLibrary.Devices.Teensy.Shared;

using ObneVex.Protocol.NxtBoards.Commands;
using ObneVex.Protocol.Teensy.BaseClasses;
using ObneVex.Protocol.Teensy.Responses;
using ObneVex.Protocol.Telvotec;

using PanTiltLibrary.Protocol.Telvotec;

namespace Stubs.ObneVex
{
    public class NxtStandIn : TelvotecMassNotificationSimulator
    {
        private const int PAN_TILT_TIMEOUT = 2000;

        public const string FIRMWARE_VERSION = "1.5.1.0";

        private readonly object panTiltLock = new object();
        private TcpClient panTiltClient;

        /// <summary>
        /// The unit's boards as the board status reply reports them.
        /// </summary>
        public MpbBoardDetailsType MpbDetails { get; set; }
        public PmbBoardDetailsType PmbDetails { get; set; }
        public ApbBoardDetailsType Apb1Details { get; set; }
        public ApbBoardDetailsType Apb2Details { get; set; }

        /// <summary>
        /// The unit's amplifiers are amplifier power boards: they report their details in the APB
        /// form (GetApbDetailedStatusResponse).
        /// </summary>
        public ApbDetailsType[] Amplifiers { get; private set; }

        /// <summary>
        /// Port of the pan-tilt controller on 127.0.0.1 (0: the unit has none, pan-tilt frames are
        /// refused).
        /// </summary>
        public int PanTiltPort { get; set; }

        public NxtStandIn()
        {
            MpbDetails = new MpbBoardDetailsType() { Status = OperationalStatusType.ACTIVE, ConnectionState = ConnectionStateType.Connected,
                FwVerMajor = 1, FwVerMinor = 2, SerialPort = 3, VdcIn = (Voltage)24.0, Apb1Enabled = true, Apb2Enabled = true, Apb1Voltage = (Voltage)24.0, Apb2Voltage = (Voltage)24.0 };
            PmbDetails = new PmbBoardDetailsType() { Status = OperationalStatusType.ACTIVE, ConnectionState = ConnectionStateType.Connected,
                FwVerMajor = 1, FwVerMinor = 1, SerialPort = 4, VdcIn = (Voltage)24.0 };
            Apb1Details = new ApbBoardDetailsType(OperationalStatusType.ACTIVE, 2, 0, 0, 1, ConnectionStateType.Connected, 5, 24.0, true);
            Apb2Details = new ApbBoardDetailsType(OperationalStatusType.ACTIVE, 2, 0, 0, 1, ConnectionStateType.Connected, 6, 24.0, true);

            Amplifiers = new ApbDetailsType[DEFAULT_AMPLIFIER_COUNT];
            for (byte i = 0; i < Amplifiers.Length; i++)
            {
                Amplifiers[i] = new ApbDetailsType() { AmplifierNumber = i, Status = OperationalStatusType.ACTIVE, AmpPowerOn = true };
            }

            // The unit streams audio on the default RTP port; its firmware lists its digital I/O
            // ports (none here) and reads no port values.
            ConfigurationType configuration = Configuration;
            configuration.FwVersion = FIRMWARE_VERSION;
            configuration.StreamPort = TelvotecMassNotificationStreamerIoDevice.DEFAULT_RTP_STREAMING_PORT;
            Configuration = configuration;
        }

        private IInterfaceSocketListener ControlSocket
        {
            get { return InterfacePort as IInterfaceSocketListener; }
        }

        public void Connect(string ipAddress, int port)
        {
            ConnectionState = ConnectionStateType.Connecting;
            ControlSocket.Connect(ipAddress, port);
            if (ControlSocket.Connected)
            {
                ConnectionState = ConnectionStateType.Connected;
            }
        }

        public override void Close(string reason)
        {
            lock (panTiltLock)
            {
                if (panTiltClient != null)
                {
                    panTiltClient.Close();
                    panTiltClient = null;
                }
            }
            base.Close(reason);
        }

        protected override void InitializeProperties()
        {
            base.InitializeProperties();
            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketListener();
            }
            ControlSocket.NetworkProtocol = NetworkProtocolType.TCP;
            ControlSocket.Loopback = true;
        }

        public override bool IsStartOfMessage(byte data)
        {
            return base.IsStartOfMessage(data) || char.IsLetter((char)data);
        }

        /// <summary>
        /// A text line (the Barix I/O commands of the unit's digital I/O module) is answered here:
        /// "iolist" with the port counts; frames go to the mass notification protocol.
        /// </summary>
        protected override int ProcessReceivedData(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            if (base.IsStartOfMessage(dataBuffer[startIndex]))
            {
                return base.ProcessReceivedData(dataBuffer, startIndex, stopIndex);
            }
            int end = startIndex;
            while (end < stopIndex && dataBuffer[end] != (byte)'\r' && dataBuffer[end] != (byte)'\n')
            {
                end++;
            }
            string line = System.Text.Encoding.ASCII.GetString(dataBuffer, startIndex, end - startIndex);
            while (end < stopIndex && (dataBuffer[end] == (byte)'\r' || dataBuffer[end] == (byte)'\n'))
            {
                end++;
            }
            if (line == global::IoDeviceLibrary.Protocol.Barix.Commands.Iolist.COMMAND)
            {
                ListenerPort.AddMessageToTransmitQueue(new global::IoDeviceLibrary.Protocol.Barix.Responses.Iolist(0, 0, 0, 0, 0, 0, 0));
            }
            return end - startIndex;
        }

        protected override MassNotificationResponse ProcessReceivedCommand(MassNotificationCommand command)
        {
            if (command.CommandCode == MassNotificationCommandConstants.COMMAND_GET_AMPLIFIER_DETAILED_STATUS)
            {
                int amplifierNumber = new MassNotificationLibrary.Protocol.Telvotec.Commands.GetAmplifierDetailedStatus(command).AmplifierNumber;
                if (amplifierNumber < Amplifiers.Length)
                {
                    return new GetApbDetailedStatusResponse(Amplifiers[amplifierNumber]);
                }
            }
            if (command.CommandCode != PanTiltEncapsulatedCommand.COMMAND)
            {
                return base.ProcessReceivedCommand(command);
            }

            PanTiltEncapsulatedCommand encapsulated = new PanTiltEncapsulatedCommand(command);
            MoxaCommand panTiltCommand = new MoxaCommand(encapsulated.PanTiltCommand, encapsulated.PanTiltData);
            MoxaResponse reply;
            if (panTiltCommand.CommandCode == GetNxtBoardsStatusDetailCommand.COMMAND)
            {
                reply = new GetNxtBoardStatusDetailResponse(MpbDetails, PmbDetails, Apb1Details, Apb2Details);
            }
            else
            {
                reply = relayToPanTilt(panTiltCommand);
            }
            return new PanTiltEncapsulatedResponse(reply);
        }

        /// <summary>
        /// Sends the frame to the pan-tilt controller and returns its reply; without a controller
        /// the command is refused (NAK, invalid command).
        /// </summary>
        private MoxaResponse relayToPanTilt(MoxaCommand panTiltCommand)
        {
            if (PanTiltPort == 0)
            {
                return new global::PanTiltLibrary.Protocol.Telvotec.NotAcknowledgeResponse(panTiltCommand.CommandCode, MoxaResponse.ErrorCodeType.INVALID_COMMAND);
            }
            lock (panTiltLock)
            {
                if (panTiltClient == null)
                {
                    panTiltClient = new TcpClient();
                    panTiltClient.Connect("127.0.0.1", PanTiltPort);
                    panTiltClient.ReceiveTimeout = PAN_TILT_TIMEOUT;
                }
                NetworkStream stream = panTiltClient.GetStream();
                stream.Write(panTiltCommand.Data, 0, panTiltCommand.DataLength);

                // Reply frame: acknowledge, length (bytes after itself), command, data, end.
                byte[] head = read(stream, 2);
                byte[] frame = new byte[head[1] + 2];
                Array.Copy(head, frame, 2);
                Array.Copy(read(stream, head[1]), 0, frame, 2, head[1]);
                return new MoxaResponse(frame, 0, frame.Length);
            }
        }

        private static byte[] read(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new IOException("pan-tilt controller closed the connection");
                }
                offset += read;
            }
            return buffer;
        }
    }
}
