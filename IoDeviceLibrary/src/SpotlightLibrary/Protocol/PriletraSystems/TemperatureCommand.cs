using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// Returns the internal temperature of the laser.
    /// </summary>
    [ComVisible(false)]
    public class TemperatureCommand : PriletraSystemsCommand
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "TemperatureCommand";

        // The character command identifier
        private const char COMMAND = 'T';


        #region public properties
        /// <summary>
        /// The Temperature
        /// </summary>
        public int Temperature { get; protected set; }
        #endregion  // public properties


        #region  constructor/destructor
        /// <summary>
        /// Constructor with no parameters.
        /// </summary>
        public TemperatureCommand()
            : base(COMMAND, (Byte)'?')
        {
            String functionName = "::TemperatureCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
        } // end constructor



        /// <summary>
        /// Constructor with command and data
        /// </summary>
        /// <param name="command">The command character</param>
        /// <param name="data">The byte data to be sent to the device</param>
        public TemperatureCommand(char command, Byte data)
            : base(command, data)
        {
            String functionName = "::TemperatureCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
        } // end constructor


        /// <summary>
        /// Constructor with string, used to test error processing
        /// </summary>
        /// <param name="text">The string to encapsulate</param>
        /// <param name="isUserCommand">Processes &amp; and ? to make string</param>
        public TemperatureCommand(String text, Boolean isUserCommand)
            : base(text, isUserCommand)
        {
            String functionName = "::TemperatureCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
        } // end constructor



        /// <summary>
        /// Constructor from an already assembled DeviceMessage, 
        /// </summary>
        /// <param name="message">The device message that needs to be turned into a typed message</param>
        public TemperatureCommand(IDeviceMessage message) : base(message)
        {
            String functionName = "::TemperatureCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
        } // end constructor

        #endregion // constructor/destructor





        /// <summary>
        /// Create the reponse to the TemperatureCommand
        /// </summary>
        /// <param name="dataBuffer">A byte array with the response bytes</param>
        /// <param name="startIndex">The index of the first byte of the response</param>
        /// <param name="dataLength">The length of the response</param>
        /// <returns>The length of the response, if non positive, response invalid or not complete</returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            String functionName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // The temperature is reset first, so a reply that is incomplete or invalid never
            // leaves an old value behind.
            Temperature = 0;
            if (IsUserCommand)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            }

            // The base strips leading control bytes and wraps the reply in a
            // PriletraSystemsResponse.
            Int32 responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength); // Sets up the response
            // A length of zero or less means the reply is not complete yet. The command keeps
            // waiting and reports 0 bytes used.
            if (responseLength < 1)
            {
                Response = null;
                WaitingForResponse = true;
                return 0;
            }
            
            try
            {
                // The general response is re-wrapped as a TemperatureResponse. Any exception from
                // parsing is caught below and the length is still returned.
                Response = new TemperatureResponse(Response);
                if (!(Response is TemperatureResponse))
                {
                    WaitingForResponse = true;
                    return 0;
                }
                WaitingForResponse = false;

                var deviceResponse = Response as TemperatureResponse;
                // An invalid-command reply still counts as an answer, but Temperature stays 0.
                if (deviceResponse.CommandWasInvalid)
                {
                    return responseLength;
                }

                Temperature = deviceResponse.Temperature;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": " + ex.Message);
            }
            return responseLength;
        } // end public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
    } // end public class TemperatureCommand : PriletraSystemsCommand //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
