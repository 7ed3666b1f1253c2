using System;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

namespace CommonLibrary
{
    /// <summary>
    /// Class that can establish a telnet connection to
    /// a target device, login, perform various commands, then close
    /// </summary>
    [ComVisible(false)]
    public class TelnetConnection
    {
        private const string className = "TelnetConnection";

        /// <summary>
        /// Tim out in msec to retry a read
        /// </summary>
        int TimeOutMs = 100;
        TcpClient tcpSocket;

        /// <summary>
        /// Telnet connection in listen mode
        /// </summary>
        /// <param name="Hostname">IP address</param>
        /// <param name="Port">Port waiting on for telnet connection</param>
        public TelnetConnection(string Hostname, int Port)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + "::" + "TelnetConnection");
            // Connects immediately; an unreachable host throws from the constructor.
            tcpSocket = new TcpClient(Hostname, Port);
        }

        /// <summary>
        /// Telnet login to the target device
        /// </summary>
        /// <param name="Username">Username for the account</param>
        /// <param name="Password">Password for the account</param>
        /// <param name="LoginTimeOutMs">Login timeout in msec</param>
        /// <returns>Success or failure with verbose response</returns>
        public string Login(string Username, string Password, int LoginTimeOutMs)
        {
            string name = "::Login";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            int oldTimeOutMs = TimeOutMs;
            // The login timeout replaces the poll pause for the prompt reads and is put back after
            // the password reply.
            TimeOutMs = LoginTimeOutMs;
            string s = Read();
            // The login and password prompts are expected to end with ':' after trailing
            // whitespace is trimmed.
            if (!s.TrimEnd().EndsWith(":"))
                throw new Exception("Failed to connect : no login prompt");
            WriteLine(Username);

            // Replies are appended, so s holds the whole login transcript that is traced and
            // returned.
            s += Read();
            if (!s.TrimEnd().EndsWith(":"))
                throw new Exception("Failed to connect : no password prompt");
            WriteLine(Password);

            s += Read();
            TimeOutMs = oldTimeOutMs;
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.NETWORK, s);
            string prompt = s.TrimEnd();
            prompt = s.Substring(prompt.Length - 1, 1);
            // Only a '$', '>' or '#' shell prompt counts as a successful login.
            if (prompt != "$"
                && prompt != ">"
                && prompt != "#")
            {
                throw new Exception("Connection failed");
            }
            return s;
        }

        /// <summary>
        /// Write a line to the target device
        /// </summary>
        /// <param name="cmd">Command string</param>
        public void WriteLine(string cmd)
        {
            string name = "::WriteLine";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            Write(cmd + "\n");
        }

        /// <summary>
        /// Send the string to the target device
        /// </summary>
        /// <param name="cmd">Command string</param>
        public void Write(string cmd)
        {
            string name = "::Write";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            if (!tcpSocket.Connected) return;
            // ASCII encoding turns any non-ASCII character into '?'.
            byte[] buf = System.Text.ASCIIEncoding.ASCII.GetBytes(cmd.Replace("\0xFF", "\0xFF\0xFF"));
            tcpSocket.GetStream().Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Read a response from the target device
        /// </summary>
        /// <returns>Response else null string</returns>
        public string Read()
        {
            string name = "::Read";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // Returns null, not an empty string, once disconnected.
            if (!tcpSocket.Connected) return null;
            StringBuilder sb = new StringBuilder();
            // Always drains and sleeps at least once, then keeps going while new bytes arrived
            // during the sleep; the read ends after one full pause with no new data.
            do
            {
                ParseTelnet(sb);
                System.Threading.Thread.Sleep(TimeOutMs);
            } while (tcpSocket.Available > 0);
            return sb.ToString();
        }

        /// <summary>
        /// Telnet connection state
        /// </summary>
        public bool IsConnected
        {
            get { return tcpSocket.Connected; }
        }

        /// <summary>
        /// Close the stream
        /// </summary>
        public void Close()
        {
            tcpSocket.Close();
        }

        /// <summary>
        /// Reboot the target device
        /// </summary>
        public void Reboot()
        {
            string name = "::KillProcess";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            WriteLine("reboot");
            string command = "";
            // Reads until one read comes back empty, i.e. the device stayed silent for a full
            // pause.
            do
            {
                command = Read();
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.NETWORK, command);
            } while (command != "");
        }

        /// <summary>
        /// Rename the specificed process
        /// </summary>
        /// <param name="path">Directory holding the process file</param>
        /// <param name="oldProcessName">Current process name</param>
        /// <param name="newProcessName">New process name</param>
        public void Rename(string path, string oldProcessName, string newProcessName)
        {
            string name = "::KillProcess";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // The program is stopped before its file is moved.
            KillProcess(oldProcessName);
            WriteLine("mv " + ShellQuote(path + oldProcessName) + " " + ShellQuote(path + newProcessName));
            string command = "";
            do
            {
                command = Read();
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.NETWORK, command);
            } while (command != "");
        }

        /// <summary>
        /// Kill the specificed process
        /// </summary>
        /// <param name="processName">Process ID or Process name (lower case)</param>
        public void KillProcess(string processName)
        {
            string name = "::KillProcess";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            WriteLine("ps | grep " + ShellQuote(processName));
            string pid = "";
            string command = "";
            do
            {
                command = Read();
                // Each output line is examined separately to find the process line.
                string[] commands = command.Split(new char[] { '\n' }); // split string based on returns
                for (int i = 0; i < commands.Length; i++)
                {
                    // find the non grep'ed string
                    if (!commands[i].Contains("grep") && commands[i] != "")
                    {
                        // The PID is the line's first field.
                        pid = commands[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[0];
                        // Clearing the text ends the outer loop once the first process line is
                        // found.
                        command = "";
                        break;
                    }
                }
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.NETWORK, command);
            } while (command != "");
            WriteLine("kill " + pid);
            do
            {
                command = Read();
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIDs.NETWORK, command);
            } while (command != "");

        }

        /// <summary>
        /// Quote a value so the remote shell takes it as a single argument
        /// </summary>
        /// <param name="value">Value to quote</param>
        /// <returns>Quoted value</returns>
        private static string ShellQuote(string value)
        {
            // Wraps the value in single quotes and writes each embedded quote as '\'' so the shell
            // sees one argument, e.g. it's becomes 'it'\''s'. Null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Parse the telnet connection
        /// Buils a string
        /// </summary>
        /// <param name="sb">Input stream</param>
        private void ParseTelnet(StringBuilder sb)
        {
            string name = "::ParseTelnet";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            while (tcpSocket.Available > 0)
            {
                int input = tcpSocket.GetStream().ReadByte();
                switch (input)
                {
                    case -1:
                        break;
                    // 255 starts a telnet command; the bytes that follow are negotiation, not
                    // text.
                    case (int)Verbs.IAC:
                        // interpret as command
                        int inputverb = tcpSocket.GetStream().ReadByte();
                        // The stream ended mid-command; the byte is dropped.
                        if (inputverb == -1) break;
                        switch (inputverb)
                        {
                            case (int)Verbs.IAC:
                                //literal IAC = 255 escaped, so append char 255 to string
                                sb.Append((char)inputverb);
                                break;
                            case (int)Verbs.DO:
                            case (int)Verbs.DONT:
                            case (int)Verbs.WILL:
                            case (int)Verbs.WONT:
                                // reply to all options with "WONT", unless it is SGA (suppress go ahead)
                                int inputoption = tcpSocket.GetStream().ReadByte();
                                if (inputoption == -1) break;
                                tcpSocket.GetStream().WriteByte((byte)Verbs.IAC);
                                // Suppress-go-ahead is accepted (DO gets WILL, the others get DO);
                                // every other option is refused (DO gets WONT, the others get
                                // DONT). Each reply is IAC, verb, option.
                                if (inputoption == (int)Options.SGA)
                                    tcpSocket.GetStream().WriteByte(inputverb == (int)Verbs.DO ? (byte)Verbs.WILL : (byte)Verbs.DO);
                                else
                                    tcpSocket.GetStream().WriteByte(inputverb == (int)Verbs.DO ? (byte)Verbs.WONT : (byte)Verbs.DONT);
                                tcpSocket.GetStream().WriteByte((byte)inputoption);
                                break;
                            default:
                                // Other commands are consumed and add nothing to the text.
                                break;
                        }
                        break;
                    default:
                        // Each data byte becomes one char with the same code, so values above 127
                        // are kept unchanged.
                        sb.Append((char)input);
                        break;
                }
            }
        }
        enum Verbs
        {
            WILL = 251,
            WONT = 252,
            DO = 253,
            DONT = 254,
            IAC = 255
        }

        enum Options
        {
            SGA = 3
        }
    }
}
