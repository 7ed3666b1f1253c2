using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// Return/set the laser modulation state
    /// </summary>
    internal class ModulationStateCommand : StateCommand
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "ModulationStateCommand";

        // The character command identifier
        private const char COMMAND = 'M';


        #region constructor/destructor
        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="state">The on/off state to set the laser modulation</param>
        public ModulationStateCommand(PriletraSystemsStateType state) : base(COMMAND, (Byte)state)
        {
            String functionName = "::ModulationStateCommand";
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

            // The call only passes through to StateCommand; the reply is parsed as a general
            // StateResponse, not as a ModulationStateResponse.
            return base.CreateResponse(dataBuffer, startIndex, dataLength);
        }
    } // end public class ModulationStateCommand : StateCommand //
} // end namespace SpotlightLibrary.Protocol.PriletraSystems //
