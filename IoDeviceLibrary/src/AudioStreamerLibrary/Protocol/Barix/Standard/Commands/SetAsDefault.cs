/*
 * Numbered command 13, formed as the data "c=13" by BarixCommand_c, which stops waiting when a
 * reply contains ACK; the constructor appends " (SetAsDefault)" to Message afterwards.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class SetAsDefault : BarixCommand_c
    {
        private const string className = "SetAsDefault";
        new public const int COMMAND = 13;


        public SetAsDefault()
            : base(SetAsDefault.COMMAND)
        {
            string thisMethod = "::SetAsDefault";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (SetAsDefault)";
        }
    }
}
