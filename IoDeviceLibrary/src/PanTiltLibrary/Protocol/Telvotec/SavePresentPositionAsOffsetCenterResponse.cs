/*
 * Names the reply to the command that saves the present position as the origin. It decodes no
 * fields of its own and only fixes the command code and data size handed to MoxaResponse.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SavePresentPositionAsOffsetCenterResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "SavePresentPositionAsOffsetCenterResponse";

        private const byte COMMAND = (byte)Commands.SAVE_PRESENT_POSITION_AS_ORIGIN;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public SavePresentPositionAsOffsetCenterResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::SavePresentPositionAsOffsetCenterResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public SavePresentPositionAsOffsetCenterResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_NONE)
        {
            const string method = "::SavePresentPositionAsOffsetCenterResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
