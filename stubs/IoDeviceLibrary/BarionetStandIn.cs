// Stand-in for a Barix Barionet I/O box (its TCP control port), which the library has no simulator
// for. On 127.0.0.1 it answers the text commands of IoDeviceLibrary.Protocol.Barix.Commands, each
// ended by CR LF, with CR-ended lines: "iolist" -> "io,<analog in>,<digital in>,<analog out>,
// <digital out>,<ir>,<relays>,<temperature sensors>", "getio,<address>" and "setio,<address>,
// <value>" -> "state,<address>,<value>", "version" -> "version,<hardware> <protocol version>",
// anything else -> "cmderr". Addresses follow IoDeviceLibrary.Protocol.Barix.BarionetIos (relays
// 1.., digital outputs 101.., digital inputs 201.., analog inputs 501.., temperatures 601..).
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public sealed class BarionetStandIn : TcpDeviceStandIn
    {
        private readonly Dictionary<int, int> values = new Dictionary<int, int>();

        public BarionetStandIn(int port = 0, int relays = 2, int digitalOutputs = 4, int digitalInputs = 8, int analogInputs = 4, int temperatureSensors = 0)
            : base(port)
        {
            Relays = relays;
            DigitalOutputs = digitalOutputs;
            DigitalInputs = digitalInputs;
            AnalogInputs = analogInputs;
            TemperatureSensors = temperatureSensors;
        }

        public int Relays { get; private set; }
        public int DigitalOutputs { get; private set; }
        public int DigitalInputs { get; private set; }
        public int AnalogInputs { get; private set; }
        public int TemperatureSensors { get; private set; }

        /// <summary>The command lines received, in order.</summary>
        public List<string> Received { get; } = new List<string>();

        /// <summary>The value of an I/O address (0 when never set).</summary>
        public int this[int address]
        {
            get { lock (values) { int value; return values.TryGetValue(address, out value) ? value : 0; } }
            set { lock (values) { values[address] = value; } }
        }

        /// <summary>An input changes at the device, which reports it to its clients on its own.</summary>
        public void ChangeInput(int address, int value)
        {
            this[address] = value;
            SendToClients(Encoding.ASCII.GetBytes("statechange," + address + "," + value + "\r"));
        }

        protected override byte[] Handle(List<byte> pending)
        {
            StringBuilder reply = new StringBuilder();
            int end;
            while ((end = pending.FindIndex(b => b == '\r' || b == '\n')) >= 0)
            {
                string line = Encoding.ASCII.GetString(pending.GetRange(0, end).ToArray()).Trim();
                pending.RemoveRange(0, end + 1);
                if (line.Length == 0) continue;
                lock (Received) Received.Add(line);
                reply.Append(answer(line)).Append('\r');
            }
            return Encoding.ASCII.GetBytes(reply.ToString());
        }

        private string answer(string line)
        {
            string[] field = line.Split(',');
            int address, value;
            switch (field[0])
            {
                case "iolist":
                    return string.Format("io,{0:00},{1:00},00,{2:00},00,{3:00},{4:00}", AnalogInputs, DigitalInputs, DigitalOutputs, Relays, TemperatureSensors);
                case "getio":
                    if (field.Length == 2 && int.TryParse(field[1], out address))
                        return "state," + address + "," + this[address];
                    break;
                case "setio":
                    if (field.Length == 3 && int.TryParse(field[1], out address) && int.TryParse(field[2], out value))
                    {
                        this[address] = value;
                        return "state," + address + "," + value;
                    }
                    break;
                case "version":
                    return "version,BARIONET 1.0";
            }
            return "cmderr";
        }
    }
}
