/*
 * Names the reply to the move-incrementally-by-angles command. The coordinate layout and accessors
 * come from MoxaCoordinateResponse, and this class only supplies the command code to both
 * constructors.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoveIncrementallyByAnglesResponse : MoxaCoordinateResponse
    {
        #region Constants and Readonly Fields

        private const string className = "MoveIncrementallyByAnglesResponse";

        private const byte COMMAND = (byte)Commands.MOVE_INCREMENTALLY_BY_ANGLES;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public MoveIncrementallyByAnglesResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::MoveIncrementallyByAnglesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public MoveIncrementallyByAnglesResponse()
            : base(COMMAND)
        {
            const string method = "::MoveIncrementallyByAnglesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
