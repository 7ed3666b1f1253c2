using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;


namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// This is a response class that is produced by various commands that indicte
    /// PriletraSystems state.
    /// </summary>
    [ComVisible(false)]
    public class StateResponse : PriletraSystemsResponse
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "StateResponse";


        /// <summary>
        /// The state code
        /// </summary>
        public Boolean State { get; private set; }


        #region  constructor/destructor
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="response">The response to the command obtained from the command hardware</param>
        public StateResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::StateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // The state digit is expected at index 2 of the reply, as in "L 1\r".
            switch (Data[2])
            {
                case ((Byte)'0'):
                    State = (false);
                    break;
                case ((Byte)'1'):
                    State = (true);
                    break;
                // For any other byte, State stays false and a warning is logged; no exception is
                // thrown.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": Invalid command argument" + ((char)Data[2]).ToString());
                    break;
            }
        } // end constructor
        #endregion // constructor/destructor
    } // end public class StateResponse: PriletraSystemsResponse //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
