// Stand-in for a Modbus I/O device on a TCP port (a Modbus I/O module, a WebRelay, the Barionet's
// or a TriStar's Modbus side), which the library has no simulator for. On 127.0.0.1 it keeps coils,
// discrete inputs, holding and input registers and answers the requests of
// IoDeviceLibrary.Protocol.Modbus.Commands (function codes 1-6, 15, 16 and the device identification 0x2B/0x0E) in the frames the Modbus
// responses parse: RTU frames (unit, PDU, CRC-16 low byte first, as the devices send over TCP) and
// MBAP frames (Modbus TCP) alike, each answered in its own framing. Any other function code or an
// address out of range gets an exception reply.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using global::IoDeviceLibrary.Protocol.Modbus;

    public sealed class ModbusTcpStandIn : TcpDeviceStandIn
    {
        private const int SIZE = 65536;

        public ModbusTcpStandIn(int port = 0) : base(port)
        {
            Coils = new bool[SIZE];
            DiscreteInputs = new bool[SIZE];
            HoldingRegisters = new ushort[SIZE];
            InputRegisters = new ushort[SIZE];
        }

        public bool[] Coils { get; private set; }
        public bool[] DiscreteInputs { get; private set; }
        public ushort[] HoldingRegisters { get; private set; }
        public ushort[] InputRegisters { get; private set; }

        /// <summary>The function codes of the requests received, in order.</summary>
        public List<byte> Requests { get; } = new List<byte>();

        protected override byte[] Handle(List<byte> pending)
        {
            List<byte> reply = new List<byte>();
            int rtuLength;
            while ((rtuLength = rtuFrameLength(pending)) > 0)
            {
                byte[] frame = pending.GetRange(0, rtuLength).ToArray();
                pending.RemoveRange(0, rtuLength);
                List<byte> rtu = new List<byte> { frame[0] };
                rtu.AddRange(answer(frame[1], frame, 2));
                ushort crc = ModbusCrc.ModbusRtuCrc(rtu.ToArray(), 0, rtu.Count);
                rtu.Add((byte)crc);
                rtu.Add((byte)(crc >> 8));
                reply.AddRange(rtu);
            }
            // MBAP: transaction (2), protocol (2), length (2), then length bytes of unit id and PDU.
            while (pending.Count >= 7 && rtuFrameLength(pending) == 0)
            {
                int length = (pending[4] << 8) | pending[5];
                if (pending.Count < 6 + length) break;
                byte[] frame = pending.GetRange(0, 6 + length).ToArray();
                pending.RemoveRange(0, 6 + length);
                byte[] pdu = answer(frame[7], frame, 8);
                reply.Add(frame[0]); reply.Add(frame[1]); reply.Add(0); reply.Add(0);
                reply.Add((byte)((pdu.Length + 1) >> 8)); reply.Add((byte)(pdu.Length + 1));
                reply.Add(frame[6]);
                reply.AddRange(pdu);
            }
            return reply.ToArray();
        }

        /// <summary>
        /// The length of the RTU request at the start of pending whose CRC checks out, 0 when the
        /// bytes there are no (complete) RTU request.
        /// </summary>
        private static int rtuFrameLength(List<byte> pending)
        {
            if (pending.Count < 4) return 0;
            byte function = pending[1];
            int length;
            switch (function)
            {
                case 15:
                case 16: length = pending.Count > 6 ? 9 + pending[6] : 0; break;
                case 0x2B: length = 7; break;
                default: length = 8; break;
            }
            if (length == 0 || pending.Count < length) return 0;
            byte[] frame = pending.GetRange(0, length).ToArray();
            ushort crc = ModbusCrc.ModbusRtuCrc(frame, 0, length - 2);
            return (frame[length - 2] == (byte)crc && frame[length - 1] == (byte)(crc >> 8)) ? length : 0;
        }

        private static int word(byte[] frame, int index)
        {
            return (frame[index] << 8) | frame[index + 1];
        }

        private byte[] answer(byte function, byte[] frame, int data)
        {
            lock (Requests) Requests.Add(function);
            try
            {
                switch (function)
                {
                    case 1:
                    case 2:
                        return readBits(function, function == 1 ? Coils : DiscreteInputs, word(frame, data), word(frame, data + 2));
                    case 3:
                    case 4:
                        return readRegisters(function, function == 3 ? HoldingRegisters : InputRegisters, word(frame, data), word(frame, data + 2));
                    case 5:
                        Coils[word(frame, data)] = word(frame, data + 2) == 0xFF00;
                        return echo(function, frame, data);
                    case 6:
                        HoldingRegisters[word(frame, data)] = (ushort)word(frame, data + 2);
                        return echo(function, frame, data);
                    case 15:
                        {
                            int start = word(frame, data), count = word(frame, data + 2);
                            for (int i = 0; i < count; i++)
                                Coils[start + i] = ((frame[data + 5 + i / 8] >> (i % 8)) & 1) == 1;
                            return echo(function, frame, data);
                        }
                    case 16:
                        {
                            int start = word(frame, data), count = word(frame, data + 2);
                            for (int i = 0; i < count; i++)
                                HoldingRegisters[start + i] = (ushort)word(frame, data + 5 + 2 * i);
                            return echo(function, frame, data);
                        }
                    case 0x2B:
                        return identification(frame[data + 1]);
                    default:
                        return new byte[] { (byte)(function | 0x80), 0x01 };
                }
            }
            catch (IndexOutOfRangeException)
            {
                return new byte[] { (byte)(function | 0x80), 0x02 };
            }
        }

        /// <summary>
        /// The basic device identification objects (vendor, product code, revision) that
        /// function 0x2B / MEI 0x0E returns.
        /// </summary>
        public string[] Identification { get; set; } = { "Vendor", "Product", "1.0" };

        private byte[] identification(byte readDeviceIdCode)
        {
            List<byte> pdu = new List<byte> { 0x2B, 0x0E, readDeviceIdCode, 0x01, 0x00, 0x00, (byte)Identification.Length };
            for (int i = 0; i < Identification.Length; i++)
            {
                pdu.Add((byte)i);
                pdu.Add((byte)Identification[i].Length);
                foreach (char c in Identification[i]) pdu.Add((byte)c);
            }
            return pdu.ToArray();
        }

        private static byte[] echo(byte function, byte[] frame, int data)
        {
            return new byte[] { function, frame[data], frame[data + 1], frame[data + 2], frame[data + 3] };
        }

        private static byte[] readBits(byte function, bool[] bits, int start, int count)
        {
            int bytes = (count + 7) / 8;
            byte[] pdu = new byte[2 + bytes];
            pdu[0] = function;
            pdu[1] = (byte)bytes;
            for (int i = 0; i < count; i++)
                if (bits[start + i]) pdu[2 + i / 8] |= (byte)(1 << (i % 8));
            return pdu;
        }

        private static byte[] readRegisters(byte function, ushort[] registers, int start, int count)
        {
            byte[] pdu = new byte[2 + 2 * count];
            pdu[0] = function;
            pdu[1] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                pdu[2 + 2 * i] = (byte)(registers[start + i] >> 8);
                pdu[3 + 2 * i] = (byte)registers[start + i];
            }
            return pdu;
        }
    }
}
