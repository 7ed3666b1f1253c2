using System;
using System.Diagnostics;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Reply to the discover command (c=65535): the EXSTREAMER XML document that names the
    /// device, its MAC address and its firmware. Discovery is null when the reply is not such a
    /// document.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Discover : BarixResponse
    {
        private const string className = "Discover";

        public DiscoverType Discovery { get; private set; }

        public Discover(BarixResponse response)
            : base(response)
        {
            string methodName = "::Discover";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName);

            int start = (Message == null) ? -1 : Message.IndexOf('<');
            if (start < 0)
            {
                return;
            }
            if (start > 0)
            {
                Message = Message.Substring(start);
            }
            Discovery = DeserializeResponse(typeof(DiscoverType)) as DiscoverType;
        }
    }
}
