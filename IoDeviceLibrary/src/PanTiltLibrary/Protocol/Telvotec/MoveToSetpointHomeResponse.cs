/*
 * Names the reply to the move-to-setpoint-home command. It decodes no fields of its own and only
 * fixes the command code and data size used by MoxaResponse.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoveToSetpointHomeResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "MoveToSetpointHomeResponse";

        private const byte COMMAND = (byte)Commands.MOVE_TO_SETPOINT_HOME;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public MoveToSetpointHomeResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::MoveToSetpointHomeResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public MoveToSetpointHomeResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_NONE)
        {
            const string method = "::MoveToSetpointHomeResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
