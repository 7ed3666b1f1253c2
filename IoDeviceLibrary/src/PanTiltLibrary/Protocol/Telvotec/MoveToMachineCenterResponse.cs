/*
 * Names the reply to the move-to-machine-center command. It decodes no fields of its own and only
 * fixes the command code and data size used by MoxaResponse.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoveToMachineCenterResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "MoveToMachineCenterResponse";

        private const byte COMMAND = (byte)Commands.MOVE_TO_MACHINE_CENTER;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public MoveToMachineCenterResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::MoveToMachineCenterResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public MoveToMachineCenterResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_NONE)
        {
            const string method = "::MoveToMachineCenterResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
