using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace RouterLibrary.Protocol.Viasat.Commands
{
    /// <summary>
    /// An AT command of the terminal: "AT" + Body + Arguments + CR. The terminal answers with
    /// lines (CR LF), the information line(s) first and a final "OK" or "ERROR" line last.
    /// </summary>
    [ComVisible(false)]
    public class AtCommand : DeviceCommand
    {
        private const string className = "AtCommand";

        /// <summary>The command name after "AT", e.g. "+CBC" or "_VGPS"; the device's replies are matched by it.</summary>
        public string Body { get; private set; }

        public string Arguments { get; private set; }

        public AtResponse AtResponse
        {
            get { return Response as AtResponse; }
        }

        public AtCommand(string body, string arguments, bool isUserCommand)
            : base("AT" + body + arguments + "\r", isUserCommand)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEventId.VerboseEventId, className + "::AtCommand: " + body + arguments);
            Body = body;
            Arguments = arguments;
        }

        /// <summary>
        /// Takes the answer once its final result line has arrived: the count of bytes up to and
        /// including that line, or 0 while it is incomplete.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; (i < dataLength) && (i < dataBuffer.Length); i++)
            {
                text.Append((char)dataBuffer[(startIndex + i) % dataBuffer.Length]);
            }
            string received = text.ToString();
            int lineStart = 0;
            while (lineStart < received.Length)
            {
                int lineEnd = received.IndexOf('\n', lineStart);
                if (lineEnd < 0)
                {
                    return 0;
                }
                string line = received.Substring(lineStart, lineEnd - lineStart).Trim();
                if (AtResponse.IsFinalResult(line))
                {
                    Response = new AtResponse(received.Substring(0, lineEnd + 1), Body);
                    WaitingForResponse = false;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceEventId.InformationalEvent, className + "::CreateResponse: " + Body + ": " + line);
                    return lineEnd + 1;
                }
                lineStart = lineEnd + 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// The terminal's answer to an AT command: Payload is the information line that starts with
    /// the command's name (else the first information line), Error is set by a final "ERROR".
    /// </summary>
    [ComVisible(false)]
    public class AtResponse : DeviceMessage
    {
        public string Payload { get; private set; }

        public bool Error { get; private set; }

        public AtResponse(string text, string body)
            : base(text)
        {
            Payload = string.Empty;
            List<string> information = new List<string>();
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if ((line.Length == 0) || line.StartsWith("AT", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (IsFinalResult(line))
                {
                    Error = (line != "OK");
                    break;
                }
                information.Add(line);
            }
            foreach (string line in information)
            {
                if (!string.IsNullOrEmpty(body) && line.StartsWith(body + ":"))
                {
                    Payload = line;
                    return;
                }
            }
            if (information.Count > 0)
            {
                Payload = information[0];
            }
        }

        internal static bool IsFinalResult(string line)
        {
            return (line == "OK") || (line == "ERROR") || line.StartsWith("+CME ERROR");
        }
    }
}
