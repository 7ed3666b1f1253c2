// Stand-in for a Lantronix serial port server's telnet setup port (9999), which the library has no
// simulator for. On 127.0.0.1 it greets with the boot banner ("Press Enter for Setup Mode"),
// answers Enter with the setup screen that IoDeviceLibrary.Protocol.Lantronix (Setup, Server)
// parses and the "Your choice ?" prompt, and ends the session on the menu choices 8 ("exiting
// without save !") and 9 ("Parameters stored ..."), as LantronixDevice expects.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Text;

    public sealed class LantronixStandIn : TcpDeviceStandIn
    {
        private bool inMenu;

        public LantronixStandIn(int port = 0) : base(port)
        {
            MacAddress = "00-20-4A-00-00-01";
            IpAddress = "127.0.0.1";
            Netmask = "255.255.255.000";
            SoftwareVersion = "V6.5.0.0 (060815)";
        }

        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string Netmask { get; set; }
        public string SoftwareVersion { get; set; }

        /// <summary>The menu choices received, in order.</summary>
        public List<string> Choices { get; } = new List<string>();

        /// <summary>Set when a session ended by a choice of 8 or 9.</summary>
        public string Ended { get; private set; }

        protected override void OnConnected(NetworkStream stream)
        {
            inMenu = false;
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
                + "IP addr " + IpAddress + ", no gateway set,netmask " + Netmask + "\r\n"
                + "\n*** Security\r\n"
                + "SNMP is              enabled\r\n"
                + "\r\nChange Setup:\r\n  0 Server\r\n  1 Channel 1\r\n  2 Channel 2\r\n  5 Expert\r\n  6 Security\r\n  7 Defaults\r\n"
                + "  8 Exit without save\r\n  9 Save and exit            Your choice ? ";
        }

        protected override byte[] Handle(List<byte> pending)
        {
            StringBuilder reply = new StringBuilder();
            int end;
            while ((end = pending.IndexOf((byte)'\r')) >= 0)
            {
                StringBuilder line = new StringBuilder();
                foreach (byte b in pending.GetRange(0, end))
                    if (b >= 0x20 && b < 0x7F) line.Append((char)b);
                pending.RemoveRange(0, end + 1);
                string choice = line.ToString().Trim();
                if (!inMenu)
                {
                    inMenu = true;
                    reply.Append(setupScreen());
                    continue;
                }
                if (choice.Length == 0)
                {
                    reply.Append(setupScreen());
                    continue;
                }
                lock (Choices) Choices.Add(choice);
                if (choice == "8")
                {
                    Ended = "exit without save";
                    reply.Append("\r\nexiting without save !\r\n");
                }
                else if (choice == "9")
                {
                    Ended = "save and exit";
                    reply.Append("\r\nParameters stored ...\r\n");
                }
                else
                {
                    reply.Append("\r\nYour choice ? ");
                }
            }
            return Encoding.ASCII.GetBytes(reply.ToString());
        }
    }
}
