/*
 * Names the reply to the move-to-setpoint command. The setpoint fields come from
 * MoxaSetpointResponse, and this class supplies only the command code and data size.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoveToSetpointResponse : MoxaSetpointResponse
    {
        #region Constants and Readonly Fields

        private const string className = "MoveToSetpointResponse";

        private const byte COMMAND = (byte)Commands.MOVE_TO_SETPOINT;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public MoveToSetpointResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::MoveToSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public MoveToSetpointResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_SINGLE)
        {
            const string method = "::MoveToSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
