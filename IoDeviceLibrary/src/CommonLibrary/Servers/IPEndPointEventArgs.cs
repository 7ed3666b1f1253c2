/*
 * Event data that carries one remote IP endpoint to event handlers; building an instance also
 * sends a verbose trace message.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CommonLibrary.Servers
{
    [ComVisible(false)]
    public class IPEndPointEventArgs : EventArgs
    {
        private const string className = "IPEndPointEventArgs";

        public IPEndPoint RemoteIpEndPoint { get; private set; }

        public IPEndPointEventArgs(IPEndPoint ipEndPoint)
        {
            string methodName = "::IPEndPointEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            // The endpoint is stored as given, including null, and the private setter means only
            // this constructor assigns it.
            RemoteIpEndPoint = ipEndPoint;
        }
    }
}
