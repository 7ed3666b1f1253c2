/*
 * Carries a device message, which goes to the base class, together with the object given as its
 * sender. The public constructor records that sender. The protected one sets Sender to null. Both
 * trace a verbose event on construction.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    [ComVisible(false)]
    public class DirectedDeviceMessageEventArgs : DeviceMessageEventArgs
    {
        private const string className = "DirectedDeviceMessageEventArgs";

        public object Sender { get; protected set; }

        public DirectedDeviceMessageEventArgs(object sender, IDeviceMessage message)
            : base(message)
        {
            string methodName = "::DirectedDeviceMessageEventArgs";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            Sender = sender;
        }

        /// <summary>
        /// Only subclasses can call this one. Sender stays null unless a subclass later sets it
        /// through the protected setter.
        /// </summary>
        protected DirectedDeviceMessageEventArgs(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::DirectedDeviceMessageEventArgs";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            Sender = null;
        }
    }
}
