// Stand-in for a Lantronix serial port server's telnet setup port (9999), which the library has no
// simulator for. On 127.0.0.1 it greets with the boot banner ("Press Enter for Setup Mode"),
// answers Enter with the setup screen that IoDeviceLibrary.Protocol.Lantronix (Setup, Server)
// parses and the "Your choice ?" prompt, walks the server menu (choice 0: IP address octets, the
// y/n gateway question and its octets, netmask host bits, the y/n telnet password question) as
// LantronixDevice answers it, and ends the session on the menu choices 8 ("exiting without
// save !") and 9 ("Parameters stored ..."). It also answers the discovery query 00 00 00 F6 on a
// UDP port of 127.0.0.1 with the 30-byte reply DiscoveryResponse decodes (F7, firmware version,
// type id, MAC address).
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public sealed class LantronixStandIn : TcpDeviceStandIn
    {
        private enum Step { Banner, Menu, IpAddress, GatewayQuestion, Gateway, Netmask, PasswordQuestion, Password }

        private Step step;
        private readonly List<string> octets = new List<string>();
        private readonly UdpClient discovery;

        public LantronixStandIn(int port = 0) : base(port)
        {
            MacAddress = "00-20-4A-00-00-01";
            IpAddress = "127.0.0.1";
            Netmask = "255.255.255.000";
            SoftwareVersion = "V6.5.0.0 (060815)";
            discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            DiscoveryPort = ((IPEndPoint)discovery.Client.LocalEndPoint).Port;
            new Thread(discoveryLoop) { IsBackground = true, Name = "LantronixStandIn discovery" }.Start();
        }

        /// <summary>The UDP port the discovery query is answered on.</summary>
        public int DiscoveryPort { get; private set; }

        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string Netmask { get; set; }
        public string SoftwareVersion { get; set; }
        /// <summary>The gateway set in the server menu (null: no gateway set).</summary>
        public string Gateway { get; set; }
        /// <summary>The telnet config password set in the server menu.</summary>
        public string TelnetPassword { get; private set; }

        /// <summary>The menu choices received, in order.</summary>
        public List<string> Choices { get; } = new List<string>();

        /// <summary>Set when a session ended by a choice of 8 or 9.</summary>
        public string Ended { get; private set; }

        protected override void OnConnected(NetworkStream stream)
        {
            step = Step.Banner;
            byte[] banner = Encoding.ASCII.GetBytes("MAC address " + MacAddress + "\n\rSoftware version " + SoftwareVersion + "\r\n\r\nPress Enter for Setup Mode \r\n");
            stream.Write(banner, 0, banner.Length);
        }

        private string setupScreen()
        {
            return "\r\n*** Lantronix Universal Device Server ***\r\n"
                + "Serial Number 1234567 MAC address " + MacAddress + "\n\r"
                + "Software version " + SoftwareVersion + "\r\n"
                + "\n\n*** basic parameters \n\r"
                + "Hardware: Ethernet TPI\r\n"
                + "IP addr " + IpAddress + (Gateway == null ? ", no gateway set" : ", gateway " + Gateway) + ",netmask " + Netmask + "\r\n"
                + "\n*** Security\r\n"
                + "SNMP is              enabled\r\n"
                + "\r\nChange Setup:\r\n  0 Server\r\n  1 Channel 1\r\n  2 Channel 2\r\n  5 Expert\r\n  6 Security\r\n  7 Defaults\r\n"
                + "  8 Exit without save\r\n  9 Save and exit            Your choice ? ";
        }

        protected override byte[] Handle(List<byte> pending)
        {
            StringBuilder reply = new StringBuilder();
            while (pending.Count > 0)
            {
                if (step == Step.GatewayQuestion || step == Step.PasswordQuestion)
                {
                    // A y/n question takes one key, no Enter.
                    char key = char.ToLowerInvariant((char)pending[0]);
                    pending.RemoveAt(0);
                    if (key == 'y' || key == 'n') reply.Append(key).Append(answerKey(key == 'y'));
                    continue;
                }
                int end = pending.IndexOf((byte)'\r');
                if (end < 0) break;
                StringBuilder line = new StringBuilder();
                foreach (byte b in pending.GetRange(0, end))
                    if (b >= 0x20 && b < 0x7F) line.Append((char)b);
                pending.RemoveRange(0, end + 1);
                reply.Append(answerLine(line.ToString().Trim()));
            }
            return Encoding.ASCII.GetBytes(reply.ToString());
        }

        private string answerKey(bool yes)
        {
            if (step == Step.GatewayQuestion)
            {
                octets.Clear();
                step = yes ? Step.Gateway : Step.Netmask;
                if (!yes) Gateway = null;
                return yes ? "\r\nGateway IP addr " : netmaskPrompt();
            }
            step = yes ? Step.Password : Step.Menu;
            return yes ? "\r\nEnter new Password : " : setupScreen();
        }

        private string netmaskPrompt()
        {
            return "\r\nNetmask: Number of Bits for Host Part (0=default) (8) ";
        }

        private string answerLine(string line)
        {
            switch (step)
            {
                case Step.Banner:
                    step = Step.Menu;
                    return setupScreen();
                case Step.IpAddress:
                case Step.Gateway:
                    octets.Add(line);
                    if (octets.Count < 4) return ".";
                    if (step == Step.IpAddress)
                    {
                        IpAddress = string.Join(".", octets);
                        step = Step.GatewayQuestion;
                        return "\r\nSet Gateway IP Address (N) ? ";
                    }
                    Gateway = string.Join(".", octets);
                    step = Step.Netmask;
                    return netmaskPrompt();
                case Step.Netmask:
                    int hostBits;
                    if (int.TryParse(line, out hostBits) && hostBits > 0 && hostBits < 32)
                    {
                        uint mask = 0xFFFFFFFFu << hostBits;
                        Netmask = (mask >> 24).ToString("000") + "." + ((mask >> 16) & 0xFF).ToString("000") + "." + ((mask >> 8) & 0xFF).ToString("000") + "." + (mask & 0xFF).ToString("000");
                    }
                    step = Step.PasswordQuestion;
                    return "\r\nChange telnet config password (N) ? ";
                case Step.Password:
                    TelnetPassword = line;
                    step = Step.Menu;
                    return setupScreen();
            }
            if (line.Length == 0) return setupScreen();
            lock (Choices) Choices.Add(line);
            switch (line)
            {
                case "0":
                    octets.Clear();
                    step = Step.IpAddress;
                    return "\r\nIP Address : (" + IpAddress.Split('.')[0] + ") ";
                case "8":
                    Ended = "exit without save";
                    return "\r\nexiting without save !\r\n";
                case "9":
                    Ended = "save and exit";
                    return "\r\nParameters stored ...\r\n";
                default:
                    return "\r\nYour choice ? ";
            }
        }

        private void discoveryLoop()
        {
            try
            {
                while (true)
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] query = discovery.Receive(ref sender);
                    if (query.Length != 4 || query[3] != 0xF6) continue;
                    byte[] reply = new byte[30];
                    reply[3] = 0xF7;
                    string[] version = SoftwareVersion.TrimStart('V').Split('.');
                    reply[6] = (byte)(int.Parse(version[1]) << 4);
                    reply[7] = byte.Parse(version[0]);
                    reply[8] = (byte)'U';
                    reply[9] = (byte)'2';
                    string[] mac = MacAddress.Split('-');
                    for (int i = 0; i < 6; i++) reply[24 + i] = Convert.ToByte(mac[i], 16);
                    discovery.Send(reply, reply.Length, sender);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            discovery.Close();
        }
    }
}
