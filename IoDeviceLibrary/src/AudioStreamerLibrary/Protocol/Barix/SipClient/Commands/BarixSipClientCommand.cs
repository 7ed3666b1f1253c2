using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.SipClient.Commands
{
    /// <summary>
    /// Base of the SIP client firmware commands: one text line, answered by one line.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixSipClientCommand : BarixCommand
    {
        private const string className = "BarixSipClientCommand";

        public BarixSipClientCommand(string data)
            : base(data)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::BarixSipClientCommand");
        }
    }
}
