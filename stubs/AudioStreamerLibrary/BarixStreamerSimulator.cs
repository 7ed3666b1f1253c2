// Stand-in for a Barix audio streamer (Exstreamer box), which the library has no simulator for.
// On 127.0.0.1 it answers, from the formats of AudioStreamerLibrary.Protocol.Barix, the control
// lines of the standard firmware (c=N, v=N, L=FILE, discover), the streaming client files, the SIP
// client status and the custom firmware commands over TCP and UDP control; it serves the status
// pages and setup CGI that the Barix HTTP clients read and write, answers the binary discovery
// query, and receives the RTP audio stream that AudioStreamProcess sends.
namespace Stubs.AudioStreamerLibrary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public sealed class BarixStreamerSimulator : IDisposable
    {
        private readonly TcpListener controlListener;
        private readonly UdpClient controlUdp;
        private readonly TcpListener httpListener;
        private readonly UdpClient rtpReceiver;
        private readonly UdpClient discovery;
        private readonly List<Thread> threads = new List<Thread>();
        private readonly object sync = new object();
        private volatile bool running = true;
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        private readonly List<string> commands = new List<string>();
        private readonly List<int> rtpPayloadTypes = new List<int>();
        private readonly List<int> rtpSequenceNumbers = new List<int>();

        public BarixStreamerSimulator(int controlPort = 0, int httpPort = 0, int rtpPort = 0)
        {
            IpAddress = "127.0.0.1";
            Netmask = "255.255.255.0";
            Gateway = "127.0.0.254";
            DhcpHostName = "barix";
            SipUserId = "1001";
            FirmwareType = "TELVOTEC Custom Firmware";
            FirmwareVersion = "01.07";
            MacAddress = "00:08:E1:01:02:03";
            Url1 = "rtp://127.0.0.1:4040";
            Url2 = string.Empty;
            Url3 = string.Empty;



            controlListener = new TcpListener(IPAddress.Loopback, controlPort);
            controlListener.Start();
            controlUdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)controlListener.LocalEndpoint).Port));
            httpListener = new TcpListener(IPAddress.Loopback, httpPort);
            httpListener.Start();
            rtpReceiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, rtpPort));
            discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            DeviceType = global::AudioStreamerLibrary.Protocol.Barix.BarixDeviceType.Exstreamer_100;

            start(acceptControl);
            start(receiveControlUdp);
            start(acceptHttp);
            start(receiveRtp);
            start(answerDiscovery);
        }

        public int ControlPort { get { return ((IPEndPoint)controlListener.LocalEndpoint).Port; } }
        public int HttpPort { get { return ((IPEndPoint)httpListener.LocalEndpoint).Port; } }
        public int RtpPort { get { return ((IPEndPoint)rtpReceiver.Client.LocalEndPoint).Port; } }
        /// <summary>UDP port that answers the binary discovery query.</summary>
        public int DiscoveryPort { get { return ((IPEndPoint)discovery.Client.LocalEndPoint).Port; } }
        public global::AudioStreamerLibrary.Protocol.Barix.BarixDeviceType DeviceType { get; set; }

        public string IpAddress { get; set; }
        public string Netmask { get; set; }
        public string Gateway { get; set; }
        public string DhcpHostName { get; set; }
        public string Url1 { get; set; }
        public string Url2 { get; set; }
        public string Url3 { get; set; }
        public int Volume { get; private set; }

        public void SetVolume(int volume)
        {
            Volume = volume;
        }
        public string SipUserId { get; set; }
        public string FirmwareType { get; set; }
        public string FirmwareVersion { get; set; }
        public string MacAddress { get; set; }
        public byte Inputs { get; set; }
        public byte Relays { get; set; }
        public byte Outputs { get; set; }
        public string PlayingFile { get; private set; }
        /// <summary>The download server last set ("url=..,user=..,pass=..,folder=..").</summary>
        public string FtpServer { get; private set; }

        /// <summary>Pairs received by setup.cgi, by name (a copy).</summary>
        public Dictionary<string, string> Settings { get { lock (sync) { return new Dictionary<string, string>(settings); } } }
        /// <summary>Control lines received, in order (a copy).</summary>
        public List<string> Commands { get { lock (sync) { return new List<string>(commands); } } }

        public int RtpPacketCount { get; private set; }
        public long RtpPayloadBytes { get; private set; }
        /// <summary>Packets whose payload is sound: not all its bytes alike, as silence is in each coding.</summary>
        public int RtpSoundPacketCount { get; private set; }
        public List<int> RtpPayloadTypes { get { lock (sync) { return new List<int>(rtpPayloadTypes); } } }
        public List<int> RtpSequenceNumbers { get { lock (sync) { return new List<int>(rtpSequenceNumbers); } } }

        public void Dispose()
        {
            running = false;
            controlListener.Stop();
            httpListener.Stop();
            controlUdp.Close();
            rtpReceiver.Close();
            discovery.Close();
            foreach (Thread thread in threads)
            {
                thread.Join(1000);
            }
        }

        private void start(ThreadStart body)
        {
            // A client that drops its connection, or Dispose closing the sockets, ends the loop.
            Thread thread = new Thread(() => { try { body(); } catch (Exception) { } }) { IsBackground = true };
            threads.Add(thread);
            thread.Start();
        }

        #region Control

        /// <summary>
        /// Answers one control line with the reply lines of the custom firmware.
        /// </summary>
        private IEnumerable<string> answer(string line)
        {
            lock (sync)
            {
                commands.Add(line);
            }
            // Standard firmware: "v=N" sets the volume, "c=N" runs command N, "L=FILE" asks for
            // a generated file; several may be joined with '&'.
            if (line.StartsWith("v=") || line.StartsWith("L=") || (line.StartsWith("c=") && line != "c=65535"))
            {
                return answerStandard(line);
            }
            string[] parts = line.Split(new[] { ' ' }, 2);
            string command = parts[0];
            string parameter = parts.Length > 1 ? parts[1] : string.Empty;

            switch (command)
            {
                case "config":
                    return new[] { "IP Address", IpAddress, "Netmask", Netmask, "Default Gateway", Gateway, "DHCP Host Name", DhcpHostName,
                                   "Web Server Port", HttpPort.ToString(), "High Priority Audio", "127.0.0.1:" + RtpPort.ToString(), "OK config" };
                case "status":
                    return new[] { "SHOW status", PlayingFile == null ? "0" : "1", "SHOW status " + (PlayingFile == null ? "0" : "1"), "OK status" };
                case "play":
                    PlayingFile = parameter.StartsWith("file=") ? parameter.Substring(5) : parameter;
                    return new[] { "ACK play", "OK play" };
                case "stop":
                    PlayingFile = null;
                    return new[] { "OK stop" };
                case "volume":
                    int volume;
                    if (parameter.StartsWith("to=") && int.TryParse(parameter.Substring(3), out volume))
                    {
                        Volume = volume;
                    }
                    return new[] { "ACK volume", "volume=" + Volume.ToString(), "OK volume" };
                case "server":
                    // Custom firmware: "server url=U,user=N,pass=P,folder=F" sets the download server.
                    if (!parameter.StartsWith("url="))
                    {
                        return new[] { "ERR server" };
                    }
                    FtpServer = parameter;
                    return new[] { "OK server" };
                case "reset":
                    return new[] { "OK reset" };
                case "timeout":
                    // "timeout to=N" sets the inactivity timeout.
                    return new[] { "OK timeout" };
                case "getio":
                    // "getio DI=n" or "getio DO=n": the level follows '=' in the input/output item,
                    // e.g. "ACK getio,DI1=1,SHOW getio,DI1=1,OK getio".
                    int number = parameter.Length > 3 ? parameter[3] - '0' : 0;
                    byte levels = parameter.StartsWith("DI=") ? Inputs : Outputs;
                    string name = parameter.StartsWith("DI=") ? "DI" : "DO";
                    string item = name + number.ToString() + "=" + ((levels >> (number - 1)) & 1).ToString();
                    return new[] { "ACK getio", item, "SHOW getio", item, "OK getio" };
                case "setio":
                    // "setio DOn=v"
                    if (parameter.Length >= 5)
                    {
                        int output = parameter[2] - '0';
                        Outputs = (parameter[4] == '1') ? (byte)(Outputs | (1 << (output - 1))) : (byte)(Outputs & ~(1 << (output - 1)));
                    }
                    return new[] { "OK setio" };
                case "c=65535":
                    // Discover: the EXSTREAMER document of AudioStreamerLibrary.Protocol.Barix.DiscoverType on one line.
                    return new[] { "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><EXSTREAMER><HWTYPE>Exstreamer 100</HWTYPE><FIRMWARE>" + FirmwareType
                                   + "</FIRMWARE><FWVERSION>" + FirmwareVersion + "</FWVERSION><IP>" + IpAddress + "</IP><MAC>" + MacAddress
                                   + "</MAC><NAME>" + DhcpHostName + "</NAME></EXSTREAMER>" };
                case "getstatus":
                    return new[] { "STATUS " + SipUserId + ",registered,0x" + Inputs.ToString("X2") + ",0x00,0x" + Relays.ToString("X2") };
                default:
                    return new[] { "ERR " + command };
            }
        }

        private IEnumerable<string> answerStandard(string line)
        {
            string file = null;
            foreach (string pair in line.Split('&'))
            {
                int volume;
                if (pair.StartsWith("v=") && int.TryParse(pair.Substring(2), out volume))
                {
                    Volume = volume;
                }
                else if (pair.StartsWith("L="))
                {
                    file = pair.Substring(2);
                }
            }
            switch (file)
            {
                case "volume.ack":
                    return new[] { "<VOLUME>" + Volume.ToString() + "</VOLUME>" };
                case "buffer.ack":
                    return new[] { "<BUFFER></BUFFER>" };
                case "deviceinfo.ack":
                    return new[] { "<DEVICEINFO></DEVICEINFO>" };
                case "lradextensions.ack":
                    return new[] { "<TELVOTEC></TELVOTEC>" };
                case "config.ack":
                    return new[] { "<CONFIGURATION><NETWORK><IP>" + IpAddress + "</IP><NETMASK>" + Netmask + "</NETMASK><GATEWAY>" + Gateway
                                   + "</GATEWAY><NAME>" + DhcpHostName + "</NAME><WEBSERVERPORT>" + HttpPort.ToString() + "</WEBSERVERPORT></NETWORK>"
                                   + "<STREAMING><URL1>" + Url1 + "</URL1><URL2>" + Url2 + "</URL2><URL3>" + Url3 + "</URL3></STREAMING></CONFIGURATION>" };
            }
            return new[] { file == null ? "ACK" : "<NOSUPPORT/>" };
        }

        private void acceptControl()
        {
            while (running)
            {
                TcpClient client = controlListener.AcceptTcpClient();
                start(() => serveControl(client));
            }
        }

        private void serveControl(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StringBuilder line = new StringBuilder();
                int value;
                while (running && (value = stream.ReadByte()) >= 0)
                {
                    if (value != '\r' && value != '\n')
                    {
                        line.Append((char)value);
                        continue;
                    }
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    byte[] reply = Encoding.ASCII.GetBytes(string.Join("\r\n", answer(line.ToString())) + "\r\n");
                    line.Clear();
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }

        private void receiveControlUdp()
        {
            while (running)
            {
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                string text = Encoding.ASCII.GetString(controlUdp.Receive(ref sender)).Trim('\r', '\n');
                if (text.Length == 0)
                {
                    continue;
                }
                byte[] reply = Encoding.ASCII.GetBytes(string.Join("\r\n", answer(text)) + "\r\n");
                controlUdp.Send(reply, reply.Length, sender);
            }
        }

        #endregion

        #region HTTP

        private void acceptHttp()
        {
            while (running)
            {
                TcpClient client = httpListener.AcceptTcpClient();
                start(() => serveHttp(client));
            }
        }

        private void serveHttp(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? string.Empty;
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                string[] parts = requestLine.Split(' ');
                string target = parts.Length > 1 ? parts[1] : "/";
                string body;
                string status = "200 OK";
                if (target.StartsWith("/setup.cgi"))
                {
                    int query = target.IndexOf('?');
                    if (query >= 0)
                    {
                        foreach (string pair in target.Substring(query + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string[] nameValue = pair.Split(new[] { '=' }, 2);
                            lock (sync)
                            {
                                settings[nameValue[0]] = nameValue.Length > 1 ? Uri.UnescapeDataString(nameValue[1]) : string.Empty;
                            }
                        }
                    }
                    // The reply says it is restarting, but in this stub the pairs are only
                    // recorded in Settings: IpAddress and the other properties keep their values
                    // and nothing restarts, unlike a device, which applies the saved settings.
                    body = "<html><body>Settings saved, restarting</body></html>";
                }
                else if (target.EndsWith("lradx_cfgstate.html"))
                {
                    body = statusPage();
                }
                else if (target.EndsWith(".html"))
                {
                    // Every other path ending in .html gets this same page in this stub, whatever
                    // its name, unlike a device's web server, which serves the page the path
                    // names.
                    body = streamingClientStatusPage();
                }
                else
                {
                    status = "404 Not Found";
                    body = "<html><body>Not found</body></html>";
                }

                byte[] content = Encoding.ASCII.GetBytes(body);
                byte[] header = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nServer: Barix stand-in\r\nContent-Type: text/html\r\nContent-Length: "
                    + content.Length.ToString() + "\r\nConnection: close\r\n\r\n");
                stream.Write(header, 0, header.Length);
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// The status page in the layout the custom firmware's HTTP client reads: a NETWORK SETTINGS
        /// table with one label row and one value cell per setting.
        /// </summary>
        private string statusPage()
        {
            return "<html>\r\n<body>\r\n<h2>NETWORK SETTINGS</h2>\r\n<table>\r\n"
                + "\t<tr><td>IP Address\r\n\t\t<td>" + IpAddress + "\r\n"
                + "\t<tr><td>Netmask\r\n\t\t<td>" + Netmask + "\r\n"
                + "\t<tr><td>Gateway IP Address\r\n\t\t<td>" + Gateway + "\t\r\n"
                + "\t<tr><td>DHCP Host Name\r\n\t\t<td >" + DhcpHostName + "\t\r\n"
                + "\t<tr><td>Web Server Port\r\n\t\t<td>" + HttpPort.ToString() + "\r\n"
                + "</table>\r\n</body>\r\n</html>\r\n";
        }

        /// <summary>
        /// The status page in the layout the streaming client firmware's HTTP client reads: one
        /// "label: value" line per setting, each value ended by a tag.
        /// </summary>
        private string streamingClientStatusPage()
        {
            return "<html><body>\r\n<h3>Network Settings:</h3>\r\n"
                + "IP Address: " + IpAddress + "<br>\r\n"
                + "Netmask: " + Netmask + "<br>\r\n"
                + "Gateway: " + Gateway + "<br>\r\n"
                + "DHCP Host Name: " + DhcpHostName + "<br>\r\n"
                + "Web Server Port: " + HttpPort.ToString() + "<br>\r\n"
                + "URL 1: " + Url1 + "<br>\r\n"
                + "URL 2: " + Url2 + "<br>\r\n"
                + "URL 3: " + Url3 + "<br>\r\n"
                + "</body></html>\r\n";
        }

        #endregion

        #region Discovery

        /// <summary>
        /// Answers the query BarixDeviceDiscovery.DISCOVERY_COMMAND_DATA with the reply that
        /// BarixDiscoveryResponse reads: header, MAC, IP, then length-prefixed product id, hardware
        /// profile (device type in its second last byte), firmware version and device name.
        /// </summary>
        private void answerDiscovery()
        {
            while (running)
            {
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                byte[] query = discovery.Receive(ref sender);
                byte[] expected = global::AudioStreamerLibrary.Devices.BarixDeviceDiscovery.DISCOVERY_COMMAND_DATA;
                if (query.Length != expected.Length || !System.Linq.Enumerable.SequenceEqual(query, expected))
                {
                    continue;
                }
                List<byte> reply = new List<byte>(global::AudioStreamerLibrary.Protocol.Barix.BarixDiscoveryResponse.DISCOVERY_RESPONSE_DATA_HEADER);
                foreach (string part in MacAddress.Split(':'))
                {
                    reply.Add(Convert.ToByte(part, 16));
                }
                reply.AddRange(IPAddress.Parse(IpAddress).GetAddressBytes());
                reply.Add(2);
                reply.AddRange(new byte[] { 0x00, 0x01 });
                reply.Add(3);
                reply.AddRange(new byte[] { 0x00, (byte)DeviceType, 0x00 });
                string[] version = FirmwareVersion.Split('.');
                reply.Add((byte)version.Length);
                foreach (string part in version)
                {
                    reply.Add(Convert.ToByte(part, 16));
                }
                reply.Add((byte)DhcpHostName.Length);
                reply.AddRange(Encoding.ASCII.GetBytes(DhcpHostName));
                discovery.Send(reply.ToArray(), reply.Count, sender);
            }
        }

        #endregion

        #region RTP

        private void receiveRtp()
        {
            while (running)
            {
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet = rtpReceiver.Receive(ref sender);
                if (packet.Length < 12 || (packet[0] >> 6) != 2)
                {
                    continue;
                }
                lock (sync)
                {
                    RtpPacketCount++;
                    RtpPayloadBytes += packet.Length - 12;
                    for (int index = 13; index < packet.Length; index++)
                    {
                        if (packet[index] != packet[12])
                        {
                            RtpSoundPacketCount++;
                            break;
                        }
                    }
                    rtpPayloadTypes.Add(packet[1] & 0x7F);
                    rtpSequenceNumbers.Add((packet[2] << 8) | packet[3]);
                }
            }
        }

        #endregion
    }
}
