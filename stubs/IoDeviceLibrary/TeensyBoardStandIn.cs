// Stand-in for a Teensy I/O board (audio power board, main processor board, power management
// board) reached over a TCP port, which the library has no simulator for. On 127.0.0.1 it reads
// the JSON commands of IoDeviceLibrary.Protocol.Teensy.Commands ({"timestamp","uuid","command":
// {"name","params"},"crc"} ended by CR LF) and answers each with the JSON reply the Teensy
// responses parse: {"errorCode","errorText","response":{...},"crc"}, the CRC-32 of the compact
// reply without its crc field (IoDeviceLibrary.Protocol.Teensy.Common.Crc32). A command whose CRC
// does not match is answered with CMD_ERR_UNKNOWN; an unknown name with CMD_NOT_FOUND. As an MPB
// it keeps its peripheral outputs ("enable apb1", "disable apb1") and reports them in its status.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using global::IoDeviceLibrary.Protocol.Teensy.Common;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Answers JSON command lines ended by LF on each connection of the shared TCP listener with
    /// one compact JSON reply line, and keeps the board state those commands set so tests can read
    /// it back. Handle cuts the pending bytes at each LF. answer parses the line, removes its crc
    /// field and compares it with the CRC-32 of the rest, then respond switches on the command
    /// name. The reply gets its own CRC, one higher when CorruptReplyCrc is set. The board name
    /// "mpb" selects the peripheral-output status, and lines that are not JSON are logged with a
    /// "?" prefix and get no answer.
    /// </summary>
    public sealed class TeensyBoardStandIn : TcpDeviceStandIn
    {
        private const int CMD_OK = 0, CMD_NOT_FOUND = 1, CMD_ERR_UNKNOWN = 3;

        public TeensyBoardStandIn(string board = "apb", int port = 0) : base(port)
        {
            Board = board;
            Version = "2.1.0";
            Pca = "120703-02";
            Position = 'R';
            VoltageCentivolts = 2400;
            ValidVin = true;
            SdCardOk = true;
            Gains = new Dictionary<string, double>();
            Peripherals = new Dictionary<string, bool>();
        }

        public string Board { get; set; }
        public string Version { get; set; }
        public string Pca { get; set; }
        public char Position { get; set; }
        public int VoltageCentivolts { get; set; }
        public bool ValidVin { get; set; }
        public bool SdCardOk { get; set; }
        public bool Power { get; private set; }
        public bool AmpPower { get; private set; }
        public bool AmpMute { get; private set; }
        public bool VoiceBoost { get; private set; }
        public bool BeamNarrow { get; private set; }
        public int InputMode { get; private set; }
        public int LogLevel { get; private set; }
        public DateTime Rtc { get; private set; }
        public Dictionary<string, double> Gains { get; private set; }
        /// <summary>The power of the MPB's peripheral outputs (apb1, apb2, cam, ...), set by enable/disable.</summary>
        public Dictionary<string, bool> Peripherals { get; private set; }

        /// <summary>When set, every reply carries a CRC one off the right one (a corrupted frame).</summary>
        public bool CorruptReplyCrc { get; set; }

        /// <summary>The commands received, as "name param param ...".</summary>
        public List<string> Received { get; } = new List<string>();

        protected override byte[] Handle(List<byte> pending)
        {
            StringBuilder reply = new StringBuilder();
            int end;
            while ((end = pending.IndexOf((byte)'\n')) >= 0)
            {
                string line = Encoding.ASCII.GetString(pending.GetRange(0, end).ToArray()).Trim();
                pending.RemoveRange(0, end + 1);
                if (line.Length == 0) continue;
                string answerText = answer(line);
                if (answerText.Length > 0) reply.Append(answerText).Append("\r\n");
            }
            return Encoding.ASCII.GetBytes(reply.ToString());
        }

        private static uint crcOf(JObject json)
        {
            return new Crc32().Get<byte>(Encoding.ASCII.GetBytes(json.ToString(Formatting.None)));
        }

        private string answer(string line)
        {
            JObject command;
            try
            {
                command = JObject.Parse(line);
            }
            catch (JsonReaderException)
            {
                // A line that is no JSON (a CLI command) is not answered.
                lock (Received) Received.Add("? " + line);
                return "";
            }
            uint crc = (uint)command["crc"];
            command.Remove("crc");
            string name = (string)command["command"]["name"];
            string[] parameters = command["command"]["params"].Select(p => (string)p).ToArray();
            lock (Received) Received.Add(name + (parameters.Length > 0 ? " " + string.Join(" ", parameters) : ""));

            JObject reply = new JObject();
            if (crc != crcOf(command))
            {
                reply["errorCode"] = CMD_ERR_UNKNOWN;
                reply["errorText"] = "crc mismatch";
            }
            else
            {
                int errorCode = CMD_OK;
                JToken response = respond(name, parameters, ref errorCode);
                reply["errorCode"] = errorCode;
                reply["errorText"] = errorCode == CMD_OK ? "" : "command not found";
                if (response != null) reply["response"] = response;
            }
            reply["crc"] = crcOf(reply) + (CorruptReplyCrc ? 1u : 0u);
            return reply.ToString(Formatting.None);
        }

        private static string parameter(string[] parameters, int index)
        {
            return parameters.Length > index ? parameters[index] : "";
        }

        private JToken respond(string name, string[] parameters, ref int errorCode)
        {
            switch (name)
            {
                case "version":
                    return new JObject
                    {
                        ["version"] = Version,
                        ["eepromUid"] = "00000001",
                        ["manufacturerId"] = "29",
                        ["compilationDate"] = "Jan  1 2024 00:00:00",
                        ["board"] = Board,
                        ["position"] = (int)Position,
                        ["pca"] = Pca
                    };
                case "isinit":
                    return new JObject { ["voltage"] = VoltageCentivolts, ["isValid"] = ValidVin };
                case "status":
                    return Board == "mpb" ? mpbStatus() : status();
                case "event":
                    switch (parameter(parameters, 0))
                    {
                        case "power": Power = parameter(parameters, 1) == "on"; break;
                        case "voiceboost": VoiceBoost = parameter(parameters, 1) == "on"; break;
                        case "beamwidth": BeamNarrow = parameter(parameters, 1) == "narrow"; break;
                    }
                    return null;
                case "amplifier":
                    if (parameter(parameters, 0) == "power") AmpPower = parameter(parameters, 1) == "on";
                    if (parameter(parameters, 0) == "mute") AmpMute = parameter(parameters, 1) == "on";
                    return null;
                case "gain":
                    if (parameters.Length >= 3)
                        Gains[parameters[0]] = double.Parse(parameters[2], CultureInfo.InvariantCulture);
                    return null;
                case "inputmode":
                    InputMode = Array.IndexOf(new[] { "mute", "fs_unbal", "sine", "usb", "fs_usb", "sd", "fs_sd", "fs", "streaming" }, parameter(parameters, 0));
                    return null;
                case "log":
                    if (parameter(parameters, 0) == "set") LogLevel = int.Parse(parameter(parameters, 1));
                    return parameter(parameters, 0) == "get" ? new JObject { ["logLevel"] = LogLevel } : null;
                case "rtc":
                    if (parameter(parameters, 0) == "set")
                        Rtc = DateTime.ParseExact(parameter(parameters, 1) + " " + parameter(parameters, 2), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return parameter(parameters, 0) == "get" ? new JObject { ["date"] = Rtc.ToString("yyyy-MM-dd"), ["time"] = Rtc.ToString("HH:mm:ss") } : null;
                case "sdcard":
                    if (parameter(parameters, 0) == "status") return new JValue(SdCardOk);
                    if (parameter(parameters, 0) == "test") return new JObject { ["testError"] = SdCardOk ? 0 : 122 };
                    return null;
                case "enable":
                case "disable":
                    Peripherals[parameter(parameters, 0)] = name == "enable";
                    return null;
                case "reset":
                case "ignorevin":
                case "alarm":
                case "board":
                case "monitor":
                case "usb":
                case "blink":
                    return null;
                default:
                    errorCode = CMD_NOT_FOUND;
                    return null;
            }
        }

        private JObject status()
        {
            JObject json = new JObject
            {
                ["controlUnitPower"] = Power,
                ["amplifier"] = AmpPower,
                ["voiceBoost"] = VoiceBoost,
                ["voiceBoostSwitch"] = false,
                ["beamWidth"] = BeamNarrow,
                ["beamWidthSwitch"] = false,
                ["faultCode"] = 0,
                ["ampFaultCode"] = 0,
                ["alarm"] = new JObject { ["ampClipCounter"] = 0, ["ampFaultCounter"] = 0, ["tempAlarm"] = false, ["tempWarning"] = false, ["ampFault"] = false, ["ampClip"] = false },
                ["vdcIn"] = VoltageCentivolts / 100.0,
                ["idcIn"] = 0.5,
                ["temp"] = 25.0,
                ["hum"] = 40.0,
                ["sdCard"] = SdCardOk,
                ["ana"] = Gains.ContainsKey("ana") ? Gains["ana"] : 0.0,
                ["usb"] = Gains.ContainsKey("usb") ? Gains["usb"] : 0.0,
                ["master"] = Gains.ContainsKey("master") ? Gains["master"] : 0.0,
                ["validVin"] = ValidVin ? 1 : 3,
                ["inputMode"] = InputMode < 0 ? 0 : InputMode
            };
            for (int i = 1; i <= 5; i++)
                json["mixer" + i] = Gains.ContainsKey("mixer" + i) ? Gains["mixer" + i] : 0.0;
            return json;
        }

        /// <summary>The MPB's status: an "enabled" and a "value" (volts) entry per peripheral output.</summary>
        private JObject mpbStatus()
        {
            JObject enabled = new JObject { ["main"] = Power, ["sdCard"] = SdCardOk };
            JObject value = new JObject { ["main"] = VoltageCentivolts / 100.0 };
            foreach (string output in new[] { "apb1", "apb2", "maxa", "k300", "find", "dazz", "cam", "fan", "heater" })
            {
                bool on = Peripherals.ContainsKey(output) && Peripherals[output];
                enabled[output] = on;
                value[output] = on ? VoltageCentivolts / 100.0 : 0.0;
            }
            return new JObject { ["enabled"] = enabled, ["value"] = value, ["temp"] = 25.0, ["hum"] = 40.0 };
        }
    }
}
