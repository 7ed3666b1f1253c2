using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// Sets the state of a boolean state command. 
    /// May be used for set or read the state of the internal strobe, the laser modulation, or the laser power.
    /// </summary>
    [ComVisible(false)]
    public class StateCommand : PriletraSystemsCommand
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const string className = "StateCommand";


        // The state property is only used for the response command
        /// <summary>
        /// The state of the laser
        /// </summary>
        public bool State { get; protected set; }


        #region constructor/destructor
        /// <summary>
        /// Constructor with command and data
        /// </summary>
        /// <param name="command">The command character</param>
        /// <param name="data">The byte data to be sent to the device</param>
        public StateCommand(char command, Byte data)
            : base(command, data)
        {
            String functionName = "::StateCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // State is taken from the data byte of the outgoing frame, so a command built with '0'
            // or '1' already reports the state it sets.
            updateState();
        } // end constructor


        /// <summary>
        /// Constructor with string, used to test error processing
        /// </summary>
        /// <param name="text">The string to encapsulate</param>
        /// <param name="isUserCommand">Processes &amp; and ? to make string</param>
        public StateCommand(string text, Boolean isUserCommand)
            : base(text, isUserCommand)
        {
            String functionName = "::StateCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // A user-entered string shorter than four bytes leaves State unset; a fourth byte
            // other than 0, 1 or ? throws.
            updateState();
        } // end constructor



        /// <summary>
        /// Constructor from an already assembled DeviceMessage, 
        /// </summary>
        /// <param name="message">The device message that needs to be turned into a typed message</param>
        public StateCommand(IDeviceMessage message) : base(message)
        {
            String functionName = "::StateCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
        } // end constructor
        #endregion // constructor/destructor


        /// <summary>
        /// Create the reponse to the StateCommand
        /// </summary>
        /// <param name="dataBuffer">The buffer of byte data</param>
        /// <param name="startIndex">The start index to the bytes in the buffer</param>
        /// <param name="dataLength">The available number fo byes in the buffer</param>
        /// <returns></returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            String functionName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            if (IsUserCommand)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            }

            Int32 responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (responseLength < 1)
            {
                Response = null;
                WaitingForResponse = true;
                return 0;
            }
            
            try
            {
                // The reply is re-wrapped as a StateResponse, whose byte at index 2 gives the
                // state.
                Response = new StateResponse(Response);
                if (!(Response is StateResponse))
                {
                    WaitingForResponse = true;
                    return 0;
                }
                WaitingForResponse = false;

                var deviceResponse = Response as StateResponse;
                // State is reported as off when the device rejects the command.
                if (deviceResponse.CommandWasInvalid)
                {
                    State = false;
                    return responseLength;
                }
                State = deviceResponse.State;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,  (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": " + ex.Message);
            }
            return responseLength;
        } // end public Int32 CreateResponse(byte[] dataBuffer, Int32 startIndex, Int32 dataLength)


        /// <summary>
        /// Update the state variable
        /// </summary>
        private void updateState()
        {
            String functionName = "::updateState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            // Index 3 holds the data byte of "$X d\r"; shorter frames carry no state.
            if (DataLength < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": DataLength < 4)");
                return;
            }

            switch (Data[3])
            {
                case (Byte)'0':
                    State = false;
                    break;
                case (Byte)'1':
                    State = true;
                    break;
                // A '?' is a query, so State keeps its default until the reply arrives.
                case (Byte)'?':
                    break;
                default:
                    throw new ArgumentException(className + functionName + ": Invalid data argument");
            } // end switch

        } // end private void updateState()
    } // end public class StateCommand : PriletraSystemsCommand //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
