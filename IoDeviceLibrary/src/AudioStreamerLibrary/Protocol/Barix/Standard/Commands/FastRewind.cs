/*
 * Command 18 would be built as data "c=18" through BarixCommand_c.
 */
using System;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class FastRewind : BarixCommand_c
    {
        private const string className = "FastRewind";
        new public const int COMMAND = 18;


        public FastRewind()
            : base(FastRewind.COMMAND)
        {
            string thisMethod = "::FastRewind";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // The base constructor runs first and then this throw follows, so constructing
            // FastRewind always raises NotImplementedException and no instance reaches a caller.
            throw new NotImplementedException("Not implemented by Barix");
        }
    }
}
