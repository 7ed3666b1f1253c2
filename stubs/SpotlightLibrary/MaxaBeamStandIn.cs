// Stand-in for a MaxaBeam spotlight (and the TELVOTEC laser that speaks the same protocol) on its
// TCP control port. It answers the text commands of SpotlightLibrary/Protocol/MaxaBeam as those
// classes write and parse them: each command is a line ending in CR LF; beam (B), zoom (Z),
// go-to-position (G) and strobe (S) commands get no answer, program (P) and write-feedback (W)
// commands get one line ending in CR LF. It listens on 127.0.0.1 only, on the port given
// (0 picks a free one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.SpotlightLibrary
{
    /// <summary>
    /// A MaxaBeam spotlight (or, with isLaser, a TELVOTEC laser) answering on 127.0.0.1.
    /// </summary>
    public sealed class MaxaBeamStandIn : IDisposable
    {
        private const string TERMINATOR = "\r\n";
        private const int ZOOM_MAXIMUM = 99;

        private readonly object stateLock = new object();
        private readonly TcpListener listener;
        private readonly Thread acceptThread;
        private readonly List<string> commands = new List<string>();
        private TcpClient client;
        private bool disposed;

        // Beam state: one of "Off", "Low", "Normal", "High", "Strobe" (the names the unit reports).
        private string beamLevel = "Off";
        private string lastLitLevel = "Normal";
        private string storedLevel = "Normal";
        private int zoomPosition;
        private int initialPosition;
        private int strobeRate = 5;
        private int strobePercentage = 3;
        private int storedStrobeRate = 5;
        private int storedStrobePercentage = 3;

        public MaxaBeamStandIn(int port, bool isLaser, float version)
        {
            IsLaser = isLaser;
            Version = version;
            // The temperature stays at the value a test sets; a real unit reports the temperature
            // it measures.
            Temperature = 25;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            acceptThread = new Thread(acceptLoop) { IsBackground = true, Name = "MaxaBeamStandIn" };
            acceptThread.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public bool IsLaser { get; private set; }

        public float Version { get; private set; }

        /// <summary>Temperature the unit reports, in degrees Celsius.</summary>
        public int Temperature { get; set; }

        public string BeamLevel { get { lock (stateLock) { return beamLevel; } } }

        public int ZoomPosition { get { lock (stateLock) { return zoomPosition; } } }

        public int StrobeRate { get { lock (stateLock) { return strobeRate; } } }

        /// <summary>The command lines received so far, without CR LF.</summary>
        public string[] Commands { get { lock (stateLock) { return commands.ToArray(); } } }

        public void Dispose()
        {
            disposed = true;
            listener.Stop();
            TcpClient current = client;
            if (current != null)
            {
                current.Close();
            }
            acceptThread.Join(2000);
        }

        private void acceptLoop()
        {
            while (!disposed)
            {
                try
                {
                    client = listener.AcceptTcpClient();
                    serve(client);
                }
                catch (Exception)
                {
                    if (disposed)
                    {
                        return;
                    }
                }
            }
        }

        private void serve(TcpClient connection)
        {
            NetworkStream stream = connection.GetStream();
            StringBuilder line = new StringBuilder();
            int value;
            while ((value = stream.ReadByte()) >= 0)
            {
                if (value == '\n')
                {
                    string command = line.ToString().TrimEnd('\r');
                    line.Clear();
                    string answer = handle(command);
                    if (answer != null)
                    {
                        byte[] data = Encoding.ASCII.GetBytes(answer + TERMINATOR);
                        stream.Write(data, 0, data.Length);
                    }
                }
                else
                {
                    line.Append((char)value);
                }
            }
            connection.Close();
        }

        /// <summary>Carries out one command; returns the answer line, or null for none.</summary>
        private string handle(string command)
        {
            lock (stateLock)
            {
                commands.Add(command);
                if (command.Length < 2)
                {
                    return "Invalid";
                }
                string argument = command.Substring(1);
                switch (command[0])
                {
                    case 'B':
                        beam(argument);
                        return null;
                    case 'Z':
                        zoom(argument);
                        return null;
                    case 'G':
                        goTo(argument);
                        return null;
                    case 'S':
                        strobe(argument);
                        return null;
                    case 'P':
                        return program(argument);
                    case 'W':
                        return writeFeedback(argument);
                    default:
                        return "Invalid";
                }
            }
        }

        private void setLit(string level)
        {
            beamLevel = level;
            lastLitLevel = level;
        }

        private void beam(string argument)
        {
            switch (argument)
            {
                case "L": setLit("Low"); break;
                case "N": setLit("Normal"); break;
                case "H": setLit("High"); break;
                case "I":
                    // Intensity steps Low, Normal, High and round again.
                    setLit(beamLevel == "Low" ? "Normal" : (beamLevel == "Normal" ? "High" : "Low"));
                    break;
                case "O": beamLevel = "Off"; break;
                case "1M": setLit(storedLevel); break;
                case "0M":
                    storedLevel = (beamLevel == "Off" || beamLevel == "Strobe") ? lastLitLevel : beamLevel;
                    beamLevel = "Off";
                    break;
            }
        }

        private void zoom(string argument)
        {
            // The unit moves to the end of travel; the stand-in is there at once.
            if (argument == "I") zoomPosition = ZOOM_MAXIMUM;
            else if (argument == "O") zoomPosition = 0;
        }

        private void goTo(string argument)
        {
            int position;
            if (argument == "S") zoomPosition = ZOOM_MAXIMUM;
            else if (argument == "F") zoomPosition = 0;
            else if (argument == "I") zoomPosition = initialPosition;
            else if (int.TryParse(argument, NumberStyles.None, CultureInfo.InvariantCulture, out position) && position <= ZOOM_MAXIMUM) zoomPosition = position;
        }

        private void strobe(string argument)
        {
            int value;
            if (argument == "SR") storedStrobeRate = strobeRate;
            else if (argument == "SP") storedStrobePercentage = strobePercentage;
            else if (argument == "0") { if (beamLevel == "Strobe") beamLevel = lastLitLevel; }
            else if (argument == "1") { strobeRate = storedStrobeRate; strobePercentage = storedStrobePercentage; beamLevel = "Strobe"; }
            else if (argument == "F+") strobeRate = Math.Min(31, strobeRate + 1);
            else if (argument == "F-") strobeRate = Math.Max(1, strobeRate - 1);
            else if (argument == "FS") storedStrobeRate = strobeRate;
            else if (argument == "D+") strobePercentage = Math.Min(63, strobePercentage + 1);
            else if (argument == "D-") strobePercentage = Math.Max(3, strobePercentage - 1);
            else if (argument == "DS") storedStrobePercentage = strobePercentage;
            else if (argument.StartsWith("R") && int.TryParse(argument.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out value)) { strobeRate = value; beamLevel = "Strobe"; }
            else if (argument.StartsWith("P") && int.TryParse(argument.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out value)) { strobePercentage = value; beamLevel = "Strobe"; }
            else if (int.TryParse(argument, NumberStyles.None, CultureInfo.InvariantCulture, out value)) { strobeRate = value; beamLevel = "Strobe"; }
        }

        private string program(string argument)
        {
            switch (argument)
            {
                case "ZI": zoomPosition = ZOOM_MAXIMUM; break;
                case "ZO": zoomPosition = 0; break;
                case "ZS": break;
                case "ZIM": break;
                case "ZOM": break;
                case "ZIP": initialPosition = zoomPosition; break;
                case "RFS":
                    storedLevel = "Normal"; initialPosition = 0;
                    storedStrobeRate = 5; storedStrobePercentage = 3;
                    break;
                default:
                    return "Invalid";
            }
            // The unit confirms a program command with SL.
            return "SL";
        }

        private string writeFeedback(string argument)
        {
            switch (argument)
            {
                case "BL": return beamLevel;
                case "ZP": return zoomPosition.ToString(CultureInfo.InvariantCulture) + "%";
                case "SR": return strobeRate.ToString(CultureInfo.InvariantCulture) + "Hz";
                case "SP": return strobePercentage.ToString(CultureInfo.InvariantCulture) + "%";
                case "TMP": return Temperature.ToString(CultureInfo.InvariantCulture) + "C";
                case "V#":
                    string version = Version.ToString("0.0", CultureInfo.InvariantCulture);
                    return IsLaser ? "LRADLASER,V" + version : "Version " + version;
                default:
                    return "Invalid";
            }
        }
    }
}
