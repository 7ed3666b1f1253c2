/*
 * Builds numbered command 14, so BarixCommand_c produces the data "c=14" and stops waiting when a
 * reply contains ACK; the constructor then appends " (FactoryDefault)" to Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class FactoryDefault : BarixCommand_c
    {
        private const string className = "FactoryDefault";
        new public const int COMMAND = 14;


        public FactoryDefault()
            : base(FactoryDefault.COMMAND)
        {
            string thisMethod = "::FactoryDefault";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (FactoryDefault)";
        }
    }
}
