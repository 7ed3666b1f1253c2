using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Custom.Commands
{
    /// <summary>
    /// A command of the custom firmware's control interface. The text is sent as it is given, and
    /// the reply is read as lines ended by CR or LF. Response.Message holds the non-empty lines
    /// received so far joined by ',', so "ACK play" CR LF "OK play" CR LF gives "ACK play,OK play".
    /// The derived commands look at the last item to decide whether the reply is complete.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixCustomCommand : BarixCommand
    {
        private const string className = "BarixCustomCommand";

        public BarixCustomCommand(string data)
        {
            string methodName = "::BarixCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName);

            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }

            DataLength = data.Length;
            Data = Encoding.ASCII.GetBytes(data);
            Message = data.TrimEnd('\r', '\n');
            WaitingForResponse = true;
        }

        /// <summary>
        /// Takes every complete line offered, and returns the bytes up to and including the last
        /// line end and the control bytes after it. It returns 0 when no line is complete.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName);

            Error = false;
            Acknowledge = false;

            List<string> lines = new List<string>();
            StringBuilder line = new StringBuilder();
            int consumed = 0;

            for (int count = 0; count < dataLength; count++)
            {
                byte value = dataBuffer[(startIndex + count) % dataBuffer.Length];
                if (value == CARRIAGE_RETURN || value == LINE_FEED)
                {
                    if (line.Length > 0)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }
                    consumed = count + 1;
                }
                else if (value >= 0x20)
                {
                    line.Append((char)value);
                }
            }

            if (lines.Count == 0)
            {
                return 0;
            }

            base.Response = new BarixResponse(new CommonLibrary.Protocol.DeviceMessage(string.Join(",", lines)));

            string last = lines[lines.Count - 1];
            Error = last.StartsWith("ERR");
            Acknowledge = last.StartsWith("ACK");
            WaitingForResponse = !(last.StartsWith("OK") || Error);

            return consumed;
        }

        public override bool IsEndOfResponseIndex(byte responseByte)
        {
            return (responseByte == CARRIAGE_RETURN) || (responseByte == LINE_FEED);
        }
    }

    /// <summary>
    /// A named custom firmware command, sent as "command" or "command parameter" ended by CR.
    /// The reply ends with "OK command" or "ERR command", or with "ACK command" when AckResponse
    /// is set.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixCommand_cmd : BarixCustomCommand
    {
        private const string className = "BarixCommand_cmd";

        public string Command { get; private set; }

        /// <summary>
        /// An "ACK command" line also ends the reply.
        /// </summary>
        public bool AckResponse { get; protected set; }

        public BarixCommand_cmd(string command)
            : this(command, null)
        {
        }

        public BarixCommand_cmd(string command, string parameter)
            : base(string.IsNullOrEmpty(parameter) ? command + "\r" : command + " " + parameter + "\r")
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::BarixCommand_cmd");

            Command = command;
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (result <= 0)
            {
                return result;
            }

            string[] items = Response.Message.Split(',');
            string last = items[items.Length - 1];
            WaitingForResponse = !((last == "OK " + Command) || (last == "ERR " + Command) || (AckResponse && last == "ACK " + Command));
            return result;
        }
    }
}
