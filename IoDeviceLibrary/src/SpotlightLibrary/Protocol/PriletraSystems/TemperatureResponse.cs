using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// The response to a get temperature command.
    /// </summary>
    [ComVisible(false)]
    public class TemperatureResponse : PriletraSystemsResponse
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const string className = "TemperatureResponse";

        /// <summary>
        /// The temperature code
        /// </summary>
        private int temperature;
        /// <summary>
        /// The temperature code
        /// </summary>
        public int Temperature { get { return temperature; } }



        #region  constructor/destructor
        /// <summary>
        /// Constructor.  No additional parameters since the result depends on the command.
        /// </summary>
        public TemperatureResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::TemperatureResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // Here the reply starts with the command letter at index 0, unlike the outgoing frame,
            // where the command letter is at index 1.
            if (Data[0] != ((Byte)'T'))
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": Invalid command argument" + ((char)Data[0]).ToString());
            }

            String tempSt = string.Empty;
            // Digits are read from index 3 until the first control byte; for "T  42\r" this gives
            // "42".
            for (int i = 3; i < DataLength; i++)
            {
                if (Data[i] <= 31)
                {
                    break;
                }
                tempSt += ((char)Data[i]).ToString();
            }
            temperature = 0;
            // TryParse uses the current culture and sets the value to 0 when it fails, so an
            // unparsable reply reports 0.
            if (!Int32.TryParse(tempSt, out temperature))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse temperature: " + Message);
            }
        } // end constructor
        #endregion // constructor/destructor
    } // end public class TemperatureResponse : PriletraSystemsResponse //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
