// Stand-in for a Viasat satellite terminal, which the library has no simulator for. On 127.0.0.1
// it answers the AT commands of RouterLibrary.Protocol.Viasat.Commands over UDP (the terminal's
// control port): one datagram "AT<name><arguments>" CR in, one datagram with the information line
// "<name>: <values>" (plain text for the +CGMx identification commands) and a final "OK" or "ERROR"
// out. It keeps the terminal's state: facility lock, radio blocks, registration, signal,
// temperature, transmit state, GPS fix, statistics and Wi-Fi settings.
namespace Stubs.RouterLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public sealed class ViasatTerminalSimulator : IDisposable
    {
        private readonly UdpClient control;
        private readonly Thread thread;
        private readonly object sync = new object();
        private volatile bool running = true;

        public int Port { get; private set; }
        public bool Locked { get; private set; }
        public bool WifiBlocked { get; private set; }
        public int Reboots { get; private set; }
        public int RegistrationState { get; set; }
        public int SignalQuality { get; set; }
        public int SignalStrength { get; set; }
        public int Temperature { get; set; }
        public bool TransmitInhibited { get; set; }
        public string PdpAddress { get; set; }
        public string Version { get; set; }
        public string SerialNumber { get; set; }
        public string WifiSsid { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>Every command received, without its CR.</summary>
        public List<string> Received { get; private set; }

        public ViasatTerminalSimulator(int port = 0)
        {
            Locked = true;
            RegistrationState = 1;
            SignalQuality = 27;
            SignalStrength = 21;
            Temperature = 41;
            PdpAddress = "10.20.30.40";
            Version = "3.7.1";
            SerialNumber = "VS0012345";
            WifiSsid = "terminal";
            Latitude = 47.3769;
            Longitude = 8.5417;
            Received = new List<string>();
            control = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)control.Client.LocalEndPoint).Port;
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            running = false;
            try { control.Close(); } catch (Exception) { }
            thread.Join(2000);
        }

        private void serve()
        {
            while (running)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try
                {
                    request = control.Receive(ref remote);
                }
                catch (Exception)
                {
                    return;
                }
                string command = Encoding.ASCII.GetString(request).Trim();
                string reply;
                lock (sync)
                {
                    Received.Add(command);
                    reply = answer(command);
                }
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                try
                {
                    control.Send(bytes, bytes.Length, remote);
                }
                catch (Exception)
                {
                }
            }
        }

        private string answer(string command)
        {
            if (!command.StartsWith("AT", StringComparison.OrdinalIgnoreCase))
            {
                return "\r\nERROR\r\n";
            }
            string body = command.Substring(2);
            string arguments = string.Empty;
            int split = body.IndexOfAny(new[] { '=', '?' });
            if (split >= 0)
            {
                arguments = body.Substring(split);
                body = body.Substring(0, split);
            }
            // commands other than the facility lock are refused while the terminal is locked
            if (Locked && (body != "+CLCK"))
            {
                return "\r\n+CME ERROR: 16\r\n";
            }
            string information;
            switch (body)
            {
                case "+CLCK":
                    string[] lockArguments = arguments.TrimStart('=').Split(',');
                    if (lockArguments.Length < 2) return "\r\nERROR\r\n";
                    Locked = (lockArguments[1] == "1");
                    information = null;
                    break;
                case "_VRFKILL":
                    string[] rfArguments = arguments.TrimStart('=').Split(',');
                    if ((rfArguments.Length < 2) || (rfArguments[0] != "wifi")) return "\r\nERROR\r\n";
                    WifiBlocked = (rfArguments[1] == "1");
                    information = "_VRFKILL: wifi," + (WifiBlocked ? "1" : "0");
                    break;
                case "_VREBOOT":
                    Reboots++;
                    information = null;
                    break;
                case "_VATCMDVERS": information = "_VATCMDVERS: 1.4"; break;
                case "+CBC": information = "+CBC: 0,100"; break;
                case "_VDHCP": information = "_VDHCP: 192.168.1.100,192.168.1.200"; break;
                case "_VGPS": information = string.Format(System.Globalization.CultureInfo.InvariantCulture, "_VGPS: {0:F4},{1:F4},3D", Latitude, Longitude); break;
                case "+CLAC": information = "+CGMI +CGMM +CGMR +CGSN +CSQ +CREG +CLCK +CGPADDR _VGPS _VSQ _VTEMP _VZTXS _VZSTAT _VVERS _VWIFI _VREBOOT _VRFKILL"; break;
                case "+CREG": information = "+CREG: 0," + RegistrationState; break;
                case "_VSQ": information = "_VSQ: 1," + SignalQuality + ",beam12"; break;
                case "+CGMI": information = "Viasat"; break;
                case "+CGMM": information = "SatTerminal 100"; break;
                case "+CSQ": information = "+CSQ: " + SignalStrength; break;
                case "+CGMR": information = "R" + Version; break;
                case "+CGSN": information = SerialNumber; break;
                case "_VGPSMODE": information = "_VGPSMODE: auto"; break;
                case "+CGPADDR": information = "+CGPADDR: 1," + PdpAddress; break;
                case "_VZSTAT": information = string.Format(System.Globalization.CultureInfo.InvariantCulture, "_VZSTAT: Esn0=11.5,ForwardLinkFrequencyOffset=-120,ForwardLinkDropped=2,GpsAltitude=408.0,GpsLatitude={0:F4},GpsLongitude={1:F4},GpsLock=1,LoginState={2},ReturnLinkTransmitBackoff=3.5,SymRateOffset=7,Timestamp=1700000000", Latitude, Longitude, RegistrationState == 1 ? 4 : 1); break;
                case "_VTEMP": information = "_VTEMP: " + Temperature; break;
                case "_VZTXS": information = "_VZTXS: " + (TransmitInhibited ? "Inhibited" : "Normal"); break;
                case "_VVERS": information = "_VVERS: " + Version; break;
                case "_VWIFI": information = "_VWIFI: " + WifiSsid + "," + (WifiBlocked ? "off" : "on"); break;
                default: return "\r\nERROR\r\n";
            }
            return (information == null) ? "\r\nOK\r\n" : "\r\n" + information + "\r\n\r\nOK\r\n";
        }
    }
}
