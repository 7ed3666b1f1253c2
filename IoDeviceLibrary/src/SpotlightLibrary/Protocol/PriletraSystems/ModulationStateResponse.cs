using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// The modulation state response from the laser on turning the modulation off or on.
    /// Internal strobe will not function if modulation state is off.
    /// </summary>
    internal class ModulationStateResponse : StateResponse
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "ModulationStateResponse";

        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array that was returned from the device</param>
        public ModulationStateResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::ModulationStateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // A mismatch is only logged and never rejects the response.
            if (Data[0] != ((Byte)'M'))
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": Invalid command argument" + ((char)Data[0]).ToString());
            }
        }
        #endregion // constructor/destructor
    } // end public class ModulationStateResponse : StateResponse //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
