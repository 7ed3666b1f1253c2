using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Base of the standard commands whose request asks the player to write a reply file
    /// ("&amp;L=file"), for example "b=4&amp;L=bass.ack": every complete message is wrapped in the
    /// command's own response, with no check of Error or WaitingForResponse.
    /// </summary>
    internal abstract class BarixFileReplyCommand : BarixStandardCommand
    {
        private readonly string commandName;

        /// <param name="name">The command's name in the traces, for example "Repeat".</param>
        /// <param name="data">The whole request, file request included.</param>
        protected BarixFileReplyCommand(string name, string data)
            : base(data)
        {
            commandName = name;
            string location = "::" + name;
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, commandName + location);
        }

        /// <summary>
        /// A command that sets one level: the value must lie in minimum to maximum, and the
        /// request is command + value + "&amp;L=" + fileName; the name is added to Message.
        /// </summary>
        /// <param name="valueName">The value's name in the out-of-range error.</param>
        protected BarixFileReplyCommand(string name, string command, string fileName, int minimum, int maximum, string valueName, int value)
            : this(name, command + convert(fileName, minimum, maximum, valueName, value))
        {
            Message += " (" + name + ")";
        }

        /// <summary>
        /// The command's own response made from a complete message.
        /// </summary>
        protected abstract BarixResponse CreateReplyResponse(BarixResponse response);

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string location = "::" + nameof(CreateResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, commandName + location);

            int messageLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (messageLength <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)TelvotecConsole.Program.TraceEvents.RESPONSE, commandName + location + ": Failed to create response");
                return 0;
            }
            Response = CreateReplyResponse(this.Response);
            return messageLength;
        }

        private static string convert(string fileName, int minimum, int maximum, string valueName, int value)
        {
            if (value < minimum || value > maximum)
            {
                throw new ArgumentOutOfRangeException(valueName + " out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + fileName;
        }
    }
}
