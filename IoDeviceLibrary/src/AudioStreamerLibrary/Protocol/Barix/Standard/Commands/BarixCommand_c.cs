/*
 * Base for numbered commands. The constructor turns a number into the data string "c=" plus its
 * decimal digits, so 19 gives "c=19". CreateResponse stops waiting for a reply once that reply
 * contains ACK.
 */
using System;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class BarixCommand_c : BarixStandardCommand
    {
        private const string className = "BarixCommand_c";


        public BarixCommand_c(int commandNumber)
            : base("c=" + commandNumber.ToString())
        {
            string thisMethod = "::BarixCommand_c";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);
        }


        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string thisMethod = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            // Every non-positive count from the base parser, negative ones included, becomes 0, so
            // callers see one failure value.
            int amountRead = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (amountRead <= 0)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.EVENT_INFORMATION, className + thisMethod + ": Failed to create response");
                return 0;
            }

            // This is an ordinal, case-sensitive substring test, so the marker may appear anywhere
            // in the reply. Without it, WaitingForResponse keeps its current value.
            if (Response.Message.Contains("ACK"))
            {
                WaitingForResponse = false;
            }

            return amountRead;
        }
    }
}
