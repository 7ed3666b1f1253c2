/*
 * Names the reply to the command that saves the present position to a setpoint. Field access comes
 * from MoxaSetpointResponse, and this class supplies only the command code and the data size for
 * an empty reply.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SavePresentPositionToSetpointResponse : MoxaSetpointResponse
    {
        #region Constants and Readonly Fields

        private const string className = "SavePresentPositionToSetpointResponse";

        private const byte COMMAND = (byte)Commands.SAVE_PRESENT_POSITION_TO_SETPOINT;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public SavePresentPositionToSetpointResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::SavePresentPositionToSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public SavePresentPositionToSetpointResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_SINGLE)
        {
            const string method = "::SavePresentPositionToSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
