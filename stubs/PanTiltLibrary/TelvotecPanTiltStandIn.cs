// Stand-in for the MOXA pan-tilt controller (the pan-tilt head behind PanTiltLibrary.Devices.MoxaDevice).
// It listens on 127.0.0.1 and answers the Telvotec pan-tilt protocol of PanTiltLibrary.Protocol.Telvotec
// (frames 0x02, length, command, data, 0x03; replies built with MoxaResponse), as an Elmo-drive unit
// whose position moves toward the commanded target or at the commanded jog speed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using PanTiltLibrary.Protocol.Telvotec;

namespace Stubs.PanTiltLibrary
{
    public class TelvotecPanTiltStandIn : IDisposable
    {
        /// <summary>Interval of the motion model, in milliseconds.</summary>
        private const int TICK_MS = 20;
        private const int MACHINE_LIMIT_RANGE = 250;
        private const float MAXIMUM_SPEED_DEGREES_PER_SECOND = 60.0f;
        private const int MAXIMUM_JOG = 125;
        private const int HOME_SETPOINT = 31;
        private const byte NAK_INVALID_COMMAND = 0x71;
        private const uint MACHINE_STATUS_ALL_PINGS_OK = 0x0FF00000;

        private readonly object sync = new object();
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private Thread acceptThread;
        private Thread motionThread;
        private volatile bool running;

        // Position in raw units (hundredths of a degree) of the user coordinates.
        private double pan;
        private double tilt;
        private int? targetPan;
        private int? targetTilt;
        private int jogPan;
        private int jogTilt;
        private readonly int[,] setpoints = new int[256, 2];
        private readonly int[] softLimits = new int[4];

        public TelvotecPanTiltStandIn(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            SerialNumber = "SIM00001";
            FirmwareRevision = "Rev_4.2C";
            MachineName = "STANDIN";
            SpeedLimitPan = SpeedLimitTilt = MACHINE_LIMIT_RANGE;
            AccelerationLimitPan = AccelerationLimitTilt = MACHINE_LIMIT_RANGE;
            DecelerationLimitPan = DecelerationLimitTilt = MACHINE_LIMIT_RANGE;
            clearSoftLimits();
        }

        #region State
        public int Port { get; private set; }
        public string SerialNumber { get; set; }
        public string FirmwareRevision { get; set; }
        public string MachineName { get; set; }
        public int SpeedLimitPan { get; private set; }
        public int SpeedLimitTilt { get; private set; }
        public int AccelerationLimitPan { get; private set; }
        public int AccelerationLimitTilt { get; private set; }
        public int DecelerationLimitPan { get; private set; }
        public int DecelerationLimitTilt { get; private set; }
        public int OffsetPan { get; private set; }
        public int OffsetTilt { get; private set; }
        public bool Inverted { get; private set; }
        public int ImmediateStops { get; private set; }
        public int Resets { get; private set; }
        /// <summary>The machine status word reported: all pings answered, no error bits unless set.</summary>
        public uint MachineStatus { get; set; } = MACHINE_STATUS_ALL_PINGS_OK;
        /// <summary>Command codes received, in order.</summary>
        public List<byte> ReceivedCommands { get; } = new List<byte>();

        public int RawPan { get { lock (sync) { return (int)Math.Round(pan); } } }
        public int RawTilt { get { lock (sync) { return (int)Math.Round(tilt); } } }
        public int JogPan { get { lock (sync) { return jogPan; } } }
        public int JogTilt { get { lock (sync) { return jogTilt; } } }
        public bool Moving { get { lock (sync) { return isMoving(); } } }

        /// <summary>Motor current (A) the drives report to the ELMO "IQ" query.</summary>
        public double PanDriveCurrent { get; set; }
        public double TiltDriveCurrent { get; set; }

        public int GetSoftLimit(AxisDirectionType axis) { lock (sync) { return softLimits[(int)axis]; } }
        public int[] GetSetpoint(int number) { lock (sync) { return new[] { setpoints[number, 0], setpoints[number, 1] }; } }
        public bool HasReceived(byte command) { lock (sync) { return ReceivedCommands.Contains(command); } }
        #endregion

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            acceptThread = new Thread(acceptLoop) { IsBackground = true, Name = "PanTiltStandIn.Accept" };
            acceptThread.Start();
            motionThread = new Thread(motionLoop) { IsBackground = true, Name = "PanTiltStandIn.Motion" };
            motionThread.Start();
        }

        public void Stop()
        {
            running = false;
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
            acceptThread?.Join(1000);
            motionThread?.Join(1000);
        }

        public void Dispose()
        {
            Stop();
        }

        #region Network
        private void acceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => clientLoop(client)) { IsBackground = true, Name = "PanTiltStandIn.Client" }.Start();
            }
        }

        private void clientLoop(TcpClient client)
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[1024];
            try
            {
                NetworkStream stream = client.GetStream();
                while (running)
                {
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        break;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        pending.Add(buffer[i]);
                    }
                    // One frame: start byte, length byte (bytes after itself), command, data, end byte.
                    while (pending.Count >= 2)
                    {
                        if (pending[0] != MoxaConstants.START_OF_MESSAGE)
                        {
                            pending.RemoveAt(0);
                            continue;
                        }
                        int size = pending[1] + 2;
                        if (pending.Count < size)
                        {
                            break;
                        }
                        byte[] frame = pending.GetRange(0, size).ToArray();
                        pending.RemoveRange(0, size);
                        byte[] reply = answer(frame);
                        if (reply != null)
                        {
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // the device closed the connection, or the stand-in is stopping
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
                client.Close();
            }
        }
        #endregion

        #region Protocol
        private byte[] answer(byte[] frame)
        {
            MoxaCommand command = new MoxaCommand(frame, 0, frame.Length);
            byte code = command.CommandCode;
            byte[] data = new byte[frame.Length - 4];
            Array.Copy(frame, 3, data, 0, data.Length);

            byte[] replyData;
            lock (sync)
            {
                ReceivedCommands.Add(code);
                replyData = execute(code, data);
            }

            if (replyData == null)
            {
                MoxaResponse nak = new MoxaResponse(code, new byte[] { NAK_INVALID_COMMAND });
                byte[] bytes = copy(nak);
                // The NAK keeps the whole reply layout of an answer and only swaps its first byte,
                // so its length and end byte are those MoxaResponse builds for the data byte 0x71.
                bytes[0] = 0x15;
                return bytes;
            }
            return copy(new MoxaResponse(code, replyData));
        }

        private static byte[] copy(MoxaResponse response)
        {
            byte[] bytes = new byte[response.DataLength];
            Array.Copy(response.Data, bytes, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Carries out one command on the state and returns the reply data, or null for a command
        /// this stand-in does not know (answered with NAK, invalid command).
        /// </summary>
        private byte[] execute(byte code, byte[] data)
        {
            switch (code)
            {
                case JogCommand.COMMAND:
                    jogPan = (sbyte)data[0];
                    jogTilt = (sbyte)data[1];
                    targetPan = targetTilt = null;
                    return new[] { data[0], data[1] };
                case MoveToCoordinatesCommand.COMMAND:
                    setTarget(int16(data, 0), int16(data, 2));
                    return echo(data, 4);
                case MoveIncrementallyByAnglesCommand.COMMAND:
                    setTarget(RawPanInt() + int16(data, 0), RawTiltInt() + int16(data, 2));
                    return echo(data, 4);
                case MoveToSetpointCommand.COMMAND:
                    setTarget(setpoints[data[0], 0], setpoints[data[0], 1]);
                    return new[] { data[0] };
                case MoveToSetpointHomeCommand.COMMAND:
                    setTarget(setpoints[HOME_SETPOINT, 0], setpoints[HOME_SETPOINT, 1]);
                    return new byte[0];
                case MoveToMachineCenterCommand.COMMAND:
                    setTarget(-OffsetPan, -OffsetTilt);
                    return new byte[0];
                case ImmediateStopCommand.COMMAND:
                    ImmediateStops++;
                    stopMotion();
                    return new byte[0];
                case PerformResetAndSelfTestCommand.COMMAND:
                    // A reset only counts and stops motion. Position, offsets, setpoints, soft
                    // limits and the open connection all stay as they were.
                    Resets++;
                    stopMotion();
                    return new byte[0];
                case GetPositionAndMoveStatusCommand.COMMAND:
                    return new[] { (byte)(isMoving() ? MoxaConstants.BYTE.MOVE_STATUS_MOVE_ON : MoxaConstants.BYTE.MOVE_STATUS_MOVE_OFF),
                                   hi(RawPanInt()), lo(RawPanInt()), hi(RawTiltInt()), lo(RawTiltInt()) };
                case GetStatusCommand.COMMAND:
                    // Move status, position, machine status, pan and tilt drive detail status.
                    return concat(new[] { (byte)(isMoving() ? MoxaConstants.BYTE.MOVE_STATUS_MOVE_ON : MoxaConstants.BYTE.MOVE_STATUS_MOVE_OFF),
                                          hi(RawPanInt()), lo(RawPanInt()), hi(RawTiltInt()), lo(RawTiltInt()) },
                                  concat(pair((int)(MachineStatus >> 16), (int)(MachineStatus & 0xFFFF)), new byte[8]));
                case GetAllSoftLimitsCommand.COMMAND:
                    // The four soft limits, then the bounds they may take.
                    return concat(concat(pair(softLimits[(int)AxisDirectionType.Counterclockwise], softLimits[(int)AxisDirectionType.Clockwise]),
                                         pair(softLimits[(int)AxisDirectionType.Down], softLimits[(int)AxisDirectionType.Up])),
                                  concat(pair(SoftLimitType.DEFAULT_RAW_PAN_MINIMUM, SoftLimitType.DEFAULT_RAW_PAN_MAXIMUM),
                                         pair(SoftLimitType.DEFAULT_RAW_TILT_MINIMUM, SoftLimitType.DEFAULT_RAW_TILT_MAXIMUM)));
                case GetMachineStatusCommand.COMMAND:
                    return pair((int)(MachineStatus >> 16), (int)(MachineStatus & 0xFFFF));
                case GetDriveDetailStatusCommand.COMMAND:
                    return new byte[8];
                case GetMachineSerialNumberAndFirmwareRevisionCommand.COMMAND:
                    return concat(text(SerialNumber, GetMachineSerialNumberAndFirmwareRevisionResponse.SERIAL_NUMBER_LENGTH),
                                  text(FirmwareRevision, GetMachineSerialNumberAndFirmwareRevisionResponse.FIRMWARE_REVISION_LENGTH));
                case ReadMachineNameCommand.COMMAND:
                    return text(MachineName, 8);
                case ReadMachineSpeedLimitsCommand.COMMAND:
                    return pair(SpeedLimitPan, SpeedLimitTilt);
                case ReadMachineAccelerationLimitsCommand.COMMAND:
                    return pair(AccelerationLimitPan, AccelerationLimitTilt);
                case ReadMachineDecelerationLimitsCommand.COMMAND:
                    return pair(DecelerationLimitPan, DecelerationLimitTilt);
                case SetMachineSpeedLimitsCommand.COMMAND:
                    SpeedLimitPan = uint16(data, 0);
                    SpeedLimitTilt = uint16(data, 2);
                    return echo(data, 4);
                case SetMachineAccelerationLimitsCommand.COMMAND:
                    AccelerationLimitPan = uint16(data, 0);
                    AccelerationLimitTilt = uint16(data, 2);
                    return echo(data, 4);
                case SetMachineDecelerationLimitsCommand.COMMAND:
                    DecelerationLimitPan = uint16(data, 0);
                    DecelerationLimitTilt = uint16(data, 2);
                    return echo(data, 4);
                case ReadOffsetAngleCommand.COMMAND:
                    return pair(OffsetPan, OffsetTilt);
                case SavePresentPositionAsOffsetCenterCommand.COMMAND:
                    shiftOrigin(RawPanInt(), RawTiltInt());
                    return new byte[0];
                case OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand.COMMAND:
                    shiftOrigin(int16(data, 0), int16(data, 2));
                    return echo(data, 4);
                case ClearOffsetCenterCommand.COMMAND:
                    shiftOrigin(-OffsetPan, -OffsetTilt);
                    return new byte[0];
                case ReadInvertedStatusCommand.COMMAND:
                    return new[] { (byte)(Inverted ? 1 : 0) };
                case SetPanAndTiltAxisInversionCommand.COMMAND:
                    Inverted = data[0] == 1;
                    return new[] { data[0] };
                case ReadSetpointCoordinatesCommand.COMMAND:
                    return new[] { data[0], hi(setpoints[data[0], 0]), lo(setpoints[data[0], 0]), hi(setpoints[data[0], 1]), lo(setpoints[data[0], 1]) };
                case SavePresentPositionToSetpointCommand.COMMAND:
                    setpoints[data[0], 0] = RawPanInt();
                    setpoints[data[0], 1] = RawTiltInt();
                    return new[] { data[0] };
                case SaveCoordinatesToSetpointCommand.COMMAND:
                    setpoints[data[0], 0] = int16(data, 1);
                    setpoints[data[0], 1] = int16(data, 3);
                    return echo(data, 5);
                case ClearAllSetpointsCommand.COMMAND:
                    Array.Clear(setpoints, 0, setpoints.Length);
                    return new byte[0];
                case ReadSoftLimitCommand.COMMAND:
                    return new[] { data[0], hi(softLimits[data[0]]), lo(softLimits[data[0]]) };
                case SavePresentPositionAsSoftLimitCommand.COMMAND:
                    softLimits[data[0]] = isPan((AxisDirectionType)data[0]) ? RawPanInt() : RawTiltInt();
                    return new[] { data[0] };
                case SaveEnteredValueToSoftLimitCommand.COMMAND:
                    softLimits[data[0]] = int16(data, 1);
                    return echo(data, 3);
                case ClearAllSoftLimitsCommand.COMMAND:
                    clearSoftLimits();
                    return new byte[0];
                case SendRawElmoStringCommand.COMMAND:
                    return concat(new[] { data[0] }, text(elmoAnswer((PanTiltDriveNumberType)data[0], Encoding.ASCII.GetString(data, 1, data.Length - 1)), 0));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The drive's answer passed through by the controller: the query as sent (padded with ';'
        /// to five characters) followed by the drive's value, e.g. "IQ;;;1.25".
        /// </summary>
        private string elmoAnswer(PanTiltDriveNumberType drive, string query)
        {
            string value = string.Empty;
            // Only the IQ query gets a value. Any other query comes back as sent with nothing
            // after it, where a real drive answers its other commands as well.
            if (query.TrimEnd(';') == "IQ")
            {
                double current = drive == PanTiltDriveNumberType.PanDrive ? PanDriveCurrent : TiltDriveCurrent;
                value = current.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return query + value;
        }
        #endregion

        #region Motion
        private void motionLoop()
        {
            while (running)
            {
                Thread.Sleep(TICK_MS);
                lock (sync)
                {
                    // The step jumps straight to the one for the speed limit. The acceleration and
                    // deceleration limits are only stored and read back and never shape the
                    // motion, unlike drives, which ramp their speed by them.
                    double panStep = degreesPerTick(SpeedLimitPan);
                    double tiltStep = degreesPerTick(SpeedLimitTilt);
                    if (jogPan != 0 || jogTilt != 0)
                    {
                        pan = clamp(pan + panStep * jogPan / MAXIMUM_JOG, softLimits[(int)AxisDirectionType.Counterclockwise], softLimits[(int)AxisDirectionType.Clockwise]);
                        tilt = clamp(tilt + tiltStep * jogTilt / MAXIMUM_JOG, softLimits[(int)AxisDirectionType.Down], softLimits[(int)AxisDirectionType.Up]);
                    }
                    if (targetPan.HasValue)
                    {
                        pan = approach(pan, targetPan.Value, panStep);
                        tilt = approach(tilt, targetTilt.Value, tiltStep);
                        if (pan == targetPan.Value && tilt == targetTilt.Value)
                        {
                            targetPan = targetTilt = null;
                        }
                    }
                }
            }
        }

        /// <summary>Raw units moved per tick at a machine speed limit (250 = 60 degrees per second).</summary>
        private static double degreesPerTick(int machineSpeed)
        {
            return machineSpeed * MAXIMUM_SPEED_DEGREES_PER_SECOND / MACHINE_LIMIT_RANGE * 100.0 * TICK_MS / 1000.0;
        }

        private static double approach(double value, int target, double step)
        {
            if (Math.Abs(target - value) <= step)
            {
                return target;
            }
            return value + Math.Sign(target - value) * step;
        }

        private static double clamp(double value, int minimum, int maximum)
        {
            return Math.Max(minimum, Math.Min(maximum, value));
        }

        private void setTarget(int rawPan, int rawTilt)
        {
            jogPan = jogTilt = 0;
            targetPan = (int)clamp(rawPan, softLimits[(int)AxisDirectionType.Counterclockwise], softLimits[(int)AxisDirectionType.Clockwise]);
            targetTilt = (int)clamp(rawTilt, softLimits[(int)AxisDirectionType.Down], softLimits[(int)AxisDirectionType.Up]);
        }

        private void stopMotion()
        {
            jogPan = jogTilt = 0;
            targetPan = targetTilt = null;
        }

        private bool isMoving()
        {
            return jogPan != 0 || jogTilt != 0 || targetPan.HasValue;
        }

        /// <summary>Moves the user origin by the given raw angles; the head itself stays where it is.</summary>
        private void shiftOrigin(int rawPan, int rawTilt)
        {
            OffsetPan += rawPan;
            OffsetTilt += rawTilt;
            pan -= rawPan;
            tilt -= rawTilt;
        }

        private void clearSoftLimits()
        {
            softLimits[(int)AxisDirectionType.Counterclockwise] = SoftLimitType.DEFAULT_RAW_PAN_MINIMUM;
            softLimits[(int)AxisDirectionType.Clockwise] = SoftLimitType.DEFAULT_RAW_PAN_MAXIMUM;
            softLimits[(int)AxisDirectionType.Down] = SoftLimitType.DEFAULT_RAW_TILT_MINIMUM;
            softLimits[(int)AxisDirectionType.Up] = SoftLimitType.DEFAULT_RAW_TILT_MAXIMUM;
        }

        private int RawPanInt() { return (int)Math.Round(pan); }
        private int RawTiltInt() { return (int)Math.Round(tilt); }
        #endregion

        #region Byte helpers
        private static bool isPan(AxisDirectionType axis)
        {
            return axis == AxisDirectionType.Clockwise || axis == AxisDirectionType.Counterclockwise;
        }

        private static byte hi(int value) { return (byte)(value >> 8); }
        private static byte lo(int value) { return (byte)value; }
        private static int int16(byte[] data, int index) { return (short)((data[index] << 8) | data[index + 1]); }
        private static int uint16(byte[] data, int index) { return (data[index] << 8) | data[index + 1]; }
        private static byte[] pair(int first, int second) { return new[] { hi(first), lo(first), hi(second), lo(second) }; }

        private static byte[] echo(byte[] data, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, result, Math.Min(length, data.Length));
            return result;
        }

        /// <summary>The ASCII bytes of value in a field of length bytes (0: as long as the value).</summary>
        private static byte[] text(string value, int length)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value ?? string.Empty);
            byte[] result = new byte[length == 0 ? bytes.Length : length];
            Array.Copy(bytes, result, Math.Min(result.Length, bytes.Length));
            return result;
        }

        private static byte[] concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }
        #endregion
    }
}
