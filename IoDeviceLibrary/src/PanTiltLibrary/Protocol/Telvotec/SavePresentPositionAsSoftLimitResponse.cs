/*
 * Names the reply to the command that saves the present position as a soft limit. Field access
 * comes from MoxaSoftLimitResponse, and this class supplies only the command code and the data
 * size for an empty reply.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SavePresentPositionAsSoftLimitResponse : MoxaSoftLimitResponse
    {
        #region Constants and Readonly Fields

        private const string className = "SavePresentPositionAsSoftLimitResponse";

        private const byte COMMAND = (byte)Commands.SAVE_PRESENT_POSITION_AS_SOFT_LIMIT;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public SavePresentPositionAsSoftLimitResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::SavePresentPositionAsSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public SavePresentPositionAsSoftLimitResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_SINGLE)
        {
            const string method = "::SavePresentPositionAsSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
