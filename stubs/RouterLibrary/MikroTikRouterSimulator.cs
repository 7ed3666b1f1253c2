// Stand-in for a MikroTik router (RouterOS), which the library has no simulator for. On 127.0.0.1
// it serves the RouterOS API over TCP as MikroTikCommand/MikroTikResponse frame it (words with a
// length prefix, a sentence ends with an empty word; replies are "!re" records, "!done", "!trap"),
// keeps the router's state in menus of records (the fields the RouterLibrary print parsers read),
// runs print/getall/set/add/remove/enable/disable, the two logins (challenge-response and plain),
// scripts, backup load and reboot, and answers MNDP discovery requests over UDP in the layout
// MikroTikDiscoveryResponse reads.
namespace Stubs.RouterLibrary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    public sealed class MikroTikRouterSimulator : IDisposable
    {
        private readonly TcpListener apiListener;
        private readonly UdpClient discovery;
        private readonly List<Thread> threads = new List<Thread>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly object sync = new object();
        private volatile bool running = true;
        private int nextId = 100;

        /// <summary>Menus by path ("/ip/address"), each a list of records (field name to value).</summary>
        public Dictionary<string, List<Dictionary<string, string>>> Menus { get; private set; }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string MacAddress { get; set; }
        public int ApiPort { get; private set; }
        public int DiscoveryPort { get; private set; }
        /// <summary>Every sentence received, its words joined by a space.</summary>
        public List<string> Sentences { get; private set; }
        /// <summary>
        /// One flag serves the whole simulator, unlike RouterOS, where each API connection logs in
        /// on its own. A login on any connection lets every connection in, and a failed login on
        /// any connection shuts them all out.
        /// </summary>
        public bool LoggedIn { get; private set; }
        public string LoadedBackup { get; private set; }
        public int Reboots { get; private set; }

        public MikroTikRouterSimulator(int apiPort = 0, int discoveryPort = 0)
        {
            UserName = "admin";
            Password = string.Empty;
            MacAddress = "4C:5E:0C:11:22:33";
            Sentences = new List<string>();
            Menus = new Dictionary<string, List<Dictionary<string, string>>>();
            add("/interface", "name=ether1", "type=ether", "mtu=1500", "running=true");
            add("/interface", "name=ether5", "type=ether", "mtu=1500", "running=false");
            add("/interface/ethernet", "name=ether1", "mac-address=" + MacAddress, "running=true");
            add("/interface/ethernet", "name=ether5", "mac-address=4C:5E:0C:11:22:37", "running=false");
            add("/ip/address", "address=127.0.0.1/8", "network=127.0.0.0", "interface=ether1", "actual-interface=ether1", "invalid=false", "dynamic=false", "disabled=false");
            add("/ip/dhcp-client", "interface=ether1", "add-default-route=true", "use-peer-dns=true", "status=stopped", "invalid=false", "disabled=true");
            add("/ip/route", "dst-address=0.0.0.0/0", "gateway=127.0.0.254", "distance=1", "active=true", "static=true", "dynamic=false", "disabled=false");
            add("/ip/firewall/nat", "chain=dstnat", "action=dst-nat", "protocol=tcp", "dst-port=21", "invalid=false", "disabled=false");
            add("/system/identity", "name=MikroTik-Lab");
            add("/system/resource", "uptime=1h2m3s", "version=5.9", "free-memory=100000000", "total-memory=134217728", "cpu=MIPS 24Kc V7.4", "cpu-count=1", "cpu-frequency=400", "cpu-load=3", "free-hdd-space=50000000", "total-hdd-space=134217728", "architecture-name=mipsbe", "board-name=RB750", "platform=MikroTik");
            add("/system/package", "name=system", "version=5.9", "disabled=false");
            add("/system/script", "name=power_on", "source=:global power is_on");
            add("/system/script", "name=power_off", "source=:global power is_off");
            add("/system/script/environment", "name=power", "user=admin", "value=is_on");
            // The clock record is filled in once, when the simulator is built, and never advances,
            // unlike a router's clock.
            add("/system/clock", "time=" + DateTime.Now.ToString("HH:mm:ss"), "date=" + DateTime.Now.ToString("MMM/dd/yyyy").ToLowerInvariant(), "time-zone-name=manual", "gmt-offset=+00:00", "dst-active=false");
            add("/system/ntp/client", "enabled=false", "mode=unicast", "primary-ntp=0.0.0.0", "secondary-ntp=0.0.0.0");
            add("/system/gps", "enabled=false", "port=serial0", "channel=0", "set-system-time=false");
            add("/user/active", "name=admin", "address=127.0.0.1", "via=api", "group=full");
            add("/file", "name=MikroTik-v5.9.backup", "type=backup", "size=24576", "creation-time=jan/02/1970 00:00:00");
            // the clock record has no id, like the other single-record menus
            Menus["/system/identity"][0].Remove(".id");
            Menus["/system/resource"][0].Remove(".id");
            Menus["/system/clock"][0].Remove(".id");
            Menus["/system/ntp/client"][0].Remove(".id");
            Menus["/system/gps"][0].Remove(".id");

            apiListener = new TcpListener(IPAddress.Loopback, apiPort);
            apiListener.Start();
            ApiPort = ((IPEndPoint)apiListener.LocalEndpoint).Port;
            discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort));
            DiscoveryPort = ((IPEndPoint)discovery.Client.LocalEndPoint).Port;
            start(acceptLoop);
            start(discoveryLoop);
        }

        /// <summary>The records of a menu (an empty list for an unknown one).</summary>
        public List<Dictionary<string, string>> Menu(string path)
        {
            lock (sync)
            {
                List<Dictionary<string, string>> records;
                if (!Menus.TryGetValue(path, out records))
                {
                    records = new List<Dictionary<string, string>>();
                    Menus[path] = records;
                }
                return records;
            }
        }

        public void Dispose()
        {
            running = false;
            try { apiListener.Stop(); } catch (Exception) { }
            try { discovery.Close(); } catch (Exception) { }
            lock (sync)
            {
                foreach (TcpClient client in clients)
                {
                    try { client.Close(); } catch (Exception) { }
                }
            }
            foreach (Thread thread in threads)
            {
                thread.Join(2000);
            }
        }

        private void add(string path, params string[] fields)
        {
            Dictionary<string, string> record = new Dictionary<string, string>();
            record[".id"] = "*" + (++nextId).ToString("X");
            foreach (string field in fields)
            {
                int split = field.IndexOf('=');
                record[field.Substring(0, split)] = field.Substring(split + 1);
            }
            Menu(path).Add(record);
        }

        private void start(ThreadStart loop)
        {
            Thread thread = new Thread(loop) { IsBackground = true };
            threads.Add(thread);
            thread.Start();
        }

        private void acceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = apiListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (sync)
                {
                    clients.Add(client);
                }
                Thread thread = new Thread(() => serve(client)) { IsBackground = true };
                lock (sync)
                {
                    threads.Add(thread);
                }
                thread.Start();
            }
        }

        private void serve(TcpClient client)
        {
            string challenge = null;
            try
            {
                NetworkStream stream = client.GetStream();
                List<string> sentence = new List<string>();
                while (running)
                {
                    string word = readWord(stream);
                    if (word == null)
                    {
                        return;
                    }
                    if (word.Length > 0)
                    {
                        sentence.Add(word);
                        continue;
                    }
                    if (sentence.Count == 0)
                    {
                        continue;
                    }
                    List<List<string>> reply;
                    lock (sync)
                    {
                        lock (Sentences) Sentences.Add(string.Join(" ", sentence));
                        reply = answer(sentence, ref challenge);
                    }
                    // a whole reply goes out in one write
                    MemoryStream output = new MemoryStream();
                    foreach (List<string> replySentence in reply)
                    {
                        foreach (string replyWord in replySentence)
                        {
                            writeWord(output, replyWord);
                        }
                        output.WriteByte(0);
                    }
                    byte[] bytes = output.ToArray();
                    stream.Write(bytes, 0, bytes.Length);
                    sentence = new List<string>();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                client.Close();
            }
        }

        private List<List<string>> answer(List<string> sentence, ref string challenge)
        {
            string command = sentence[0];
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            foreach (string word in sentence.Skip(1))
            {
                // Only words of the form =name=value are kept. Query words starting with "?", .tag
                // and .proplist are dropped, although RouterOS honours them. So replies carry no
                // tag, and print returns every record with every field.
                if (!word.StartsWith("=")) continue;
                int split = word.IndexOf('=', 1);
                if (split < 0) continue;
                arguments[word.Substring(1, split - 1)] = word.Substring(split + 1);
            }

            if (command == "/login")
            {
                return login(arguments, ref challenge);
            }
            if (!LoggedIn)
            {
                return trap("not logged in");
            }

            int last = command.LastIndexOf('/');
            string path = command.Substring(0, last);
            string verb = command.Substring(last + 1);
            List<Dictionary<string, string>> records = Menus.ContainsKey(path) ? Menus[path] : null;

            switch (command)
            {
                case "/system/reboot":
                case "/system/shutdown":
                    // RouterOS restarts or powers off and drops the connection. Here both commands
                    // only raise the counter, and the session stays open.
                    Reboots++;
                    return done();
                case "/system/backup/load":
                    string name;
                    if (!arguments.TryGetValue("name", out name) || !Menu("/file").Any(f => f["name"] == name && f["type"] == "backup"))
                    {
                        return trap("no such file");
                    }
                    // Only the name is recorded. The menus stay as they were and no reboot
                    // follows, whereas RouterOS restores the saved configuration and restarts.
                    LoadedBackup = name;
                    return done();
                case "/system/script/run":
                    return runScript(arguments);
                case "/interface/lte/info":
                case "/interface/lte/scan":
                case "/system/gps/monitor":
                    if (!Menus.ContainsKey(command)) return trap("no such command prefix");
                    return print(Menus[command], null);
            }

            if (records == null)
            {
                return trap("no such command prefix");
            }
            Dictionary<string, string> record = null;
            string id;
            if (arguments.TryGetValue(".id", out id) || arguments.TryGetValue("numbers", out id) || arguments.TryGetValue("number", out id))
            {
                record = records.FirstOrDefault(r => r.ContainsKey(".id") && r[".id"] == id || r.ContainsKey("name") && r["name"] == id);
                if (record == null) return trap("no such item");
            }
            else if (records.Count == 1 && !records[0].ContainsKey(".id"))
            {
                record = records[0];
            }

            switch (verb)
            {
                case "print":
                case "getall":
                    return print(records, arguments);
                case "set":
                    if (record == null) return trap("no such item");
                    foreach (KeyValuePair<string, string> argument in arguments)
                    {
                        if (argument.Key != ".id") record[argument.Key] = argument.Value;
                    }
                    return done();
                case "add":
                    Dictionary<string, string> added = new Dictionary<string, string>(arguments);
                    added[".id"] = "*" + (++nextId).ToString("X");
                    if (!added.ContainsKey("disabled")) added["disabled"] = "false";
                    if (path == "/ip/address")
                    {
                        added["dynamic"] = "false";
                        added["invalid"] = "false";
                        added["actual-interface"] = added.ContainsKey("interface") ? added["interface"] : string.Empty;
                    }
                    records.Add(added);
                    List<List<string>> reply = done();
                    reply[0].Add("=ret=" + added[".id"]);
                    return reply;
                case "remove":
                    if (record == null) return trap("no such item");
                    records.Remove(record);
                    return done();
                case "enable":
                case "disable":
                    if (record == null) return trap("no such item");
                    record["disabled"] = (verb == "disable") ? "true" : "false";
                    // The status switches straight to bound or stopped. A real DHCP client reaches
                    // bound only after it gets a lease.
                    if (path == "/ip/dhcp-client") record["status"] = (verb == "disable") ? "stopped" : "bound";
                    return done();
                default:
                    return trap("no such command");
            }
        }

        private List<List<string>> login(Dictionary<string, string> arguments, ref string challenge)
        {
            string name;
            if (!arguments.TryGetValue("name", out name))
            {
                // first step of the challenge-response login: hand out a challenge
                byte[] random = new byte[16];
                new Random().NextBytes(random);
                challenge = BitConverter.ToString(random).Replace("-", string.Empty).ToLowerInvariant();
                List<List<string>> reply = done();
                reply[0].Add("=ret=" + challenge);
                return reply;
            }
            string response;
            string password;
            bool ok = false;
            if (arguments.TryGetValue("response", out response) && (challenge != null))
            {
                byte[] challengeBytes = new byte[challenge.Length / 2];
                for (int i = 0; i < challengeBytes.Length; i++)
                {
                    challengeBytes[i] = Convert.ToByte(challenge.Substring(2 * i, 2), 16);
                }
                byte[] data = new byte[1 + Password.Length + challengeBytes.Length];
                Encoding.ASCII.GetBytes(Password).CopyTo(data, 1);
                challengeBytes.CopyTo(data, 1 + Password.Length);
                string expected = "00" + BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
                ok = (name == UserName) && (response == expected);
            }
            else if (arguments.TryGetValue("password", out password))
            {
                ok = (name == UserName) && (password == Password);
            }
            LoggedIn = ok;
            return ok ? done() : trap("cannot log in");
        }

        private List<List<string>> runScript(Dictionary<string, string> arguments)
        {
            string number;
            if (!arguments.TryGetValue("number", out number)) return trap("no such item");
            Dictionary<string, string> script = Menu("/system/script").FirstOrDefault(s => s["name"] == number || s[".id"] == number);
            if (script == null) return trap("no such item");
            // the power scripts set the global variable "power"
            string[] parts = script["source"].Split(' ');
            Dictionary<string, string> variable = Menu("/system/script/environment").FirstOrDefault(v => v["name"] == parts[1]);
            if (variable != null) variable["value"] = parts[2];
            return done();
        }

        private static List<List<string>> print(List<Dictionary<string, string>> records, Dictionary<string, string> arguments)
        {
            List<List<string>> reply = new List<List<string>>();
            foreach (Dictionary<string, string> record in records)
            {
                List<string> words = new List<string> { "!re" };
                foreach (KeyValuePair<string, string> field in record)
                {
                    words.Add("=" + field.Key + "=" + field.Value);
                }
                reply.Add(words);
            }
            reply.AddRange(done());
            return reply;
        }

        private static List<List<string>> done()
        {
            return new List<List<string>> { new List<string> { "!done" } };
        }

        private static List<List<string>> trap(string message)
        {
            return new List<List<string>> { new List<string> { "!trap", "=message=" + message }, new List<string> { "!done" } };
        }

        private static string readWord(Stream stream)
        {
            int first = stream.ReadByte();
            if (first < 0) return null;
            int length;
            if (first < 0x80) length = first;
            else if (first < 0xC0) length = ((first & 0x3F) << 8) | readByte(stream);
            else if (first < 0xE0) length = ((first & 0x1F) << 16) | (readByte(stream) << 8) | readByte(stream);
            else length = ((first & 0x0F) << 24) | (readByte(stream) << 16) | (readByte(stream) << 8) | readByte(stream);
            byte[] word = new byte[length];
            int read = 0;
            while (read < length)
            {
                int count = stream.Read(word, read, length - read);
                if (count <= 0) return null;
                read += count;
            }
            return Encoding.ASCII.GetString(word);
        }

        private static int readByte(Stream stream)
        {
            int value = stream.ReadByte();
            if (value < 0) throw new EndOfStreamException();
            return value;
        }

        private static void writeWord(Stream stream, string word)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(word);
            int length = bytes.Length;
            if (length < 0x80) stream.WriteByte((byte)length);
            else if (length < 0x4000) { stream.WriteByte((byte)((length >> 8) | 0x80)); stream.WriteByte((byte)length); }
            else { stream.WriteByte((byte)((length >> 16) | 0xC0)); stream.WriteByte((byte)(length >> 8)); stream.WriteByte((byte)length); }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// MNDP: a request of 4 zero bytes is answered with a 4-byte header and type-length-value
        /// fields (2-byte type, 2-byte length, big-endian): MAC, identity, version, platform,
        /// uptime, software id, board.
        /// </summary>
        private void discoveryLoop()
        {
            while (running)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try
                {
                    request = discovery.Receive(ref remote);
                }
                catch (Exception)
                {
                    return;
                }
                if (request.Length != 4) continue;
                MemoryStream packet = new MemoryStream();
                packet.Write(new byte[] { 0, 0, 0, 1 }, 0, 4);
                byte[] mac = MacAddress.Split(':').Select(part => Convert.ToByte(part, 16)).ToArray();
                Dictionary<string, string> identity = Menu("/system/identity")[0];
                Dictionary<string, string> resource = Menu("/system/resource")[0];
                writeField(packet, 1, mac);
                writeField(packet, 5, Encoding.ASCII.GetBytes(identity["name"]));
                writeField(packet, 7, Encoding.ASCII.GetBytes(resource["version"]));
                writeField(packet, 8, Encoding.ASCII.GetBytes(resource["platform"]));
                // Uptime is fixed at 3723 seconds (1h2m3s, as in the resource record) and does not
                // grow as it does on a router. The software id on the next line is fixed as well.
                writeField(packet, 10, BitConverter.GetBytes(3723));
                writeField(packet, 11, Encoding.ASCII.GetBytes("ABCD-1234"));
                writeField(packet, 12, Encoding.ASCII.GetBytes(resource["board-name"]));
                byte[] bytes = packet.ToArray();
                try
                {
                    discovery.Send(bytes, bytes.Length, remote);
                }
                catch (Exception)
                {
                }
            }
        }

        private static void writeField(Stream stream, int type, byte[] value)
        {
            stream.WriteByte((byte)(type >> 8));
            stream.WriteByte((byte)type);
            stream.WriteByte((byte)(value.Length >> 8));
            stream.WriteByte((byte)value.Length);
            stream.Write(value, 0, value.Length);
        }
    }
}
