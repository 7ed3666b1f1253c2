/*
 * Builds numbered command 27, which BarixCommand_c turns into the data "c=27" while handling the
 * ACK reply; " (SerialbIn)" is then appended to the inherited Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class SerialbIn : BarixCommand_c
    {
        private const string className = "SerialbIn";
        new public const int COMMAND = 27;


        public SerialbIn()
            : base(SerialbIn.COMMAND)
        {
            string thisMethod = "::SerialbIn";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (SerialbIn)";
        }
    }
}
