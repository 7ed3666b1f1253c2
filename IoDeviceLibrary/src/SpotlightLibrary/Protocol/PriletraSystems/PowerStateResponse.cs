using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// The power state response from the laser on turning the power off or on.
    /// </summary>
    internal class PowerStateResponse : StateResponse
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "PowerStateResponse";

        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array that was returned from the device</param>
        public PowerStateResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::PowerStateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // A mismatch is only logged, so the object is still created with whatever State the
            // base parsed.
            if (Data[0] != ((Byte)'L'))
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": Invalid command argument" + ((char)Data[0]).ToString());
            }
        }
        #endregion // constructor/destructor
    } // end internal class PowerStateResponse : StateResponse //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
