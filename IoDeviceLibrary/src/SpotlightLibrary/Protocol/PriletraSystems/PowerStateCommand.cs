using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// Return/set the laser power state
    /// </summary>
    internal class PowerStateCommand : StateCommand
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "PowerStateCommand";

        // The character command identifier
        private const char COMMAND = 'L';


        #region constructor/destructor
        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="state">The on/off state to set the laser power</param>
        public PowerStateCommand(PriletraSystemsStateType state) : base(COMMAND, (Byte)state)
        {
            String functionName = "::PowerStateCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

        }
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

            // The call only passes through to StateCommand. No PowerStateResponse is created here,
            // so State comes from a general StateResponse.
            return base.CreateResponse(dataBuffer, startIndex, dataLength);
        }
    } // end public class PowerStateCommand : StateCommand //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
