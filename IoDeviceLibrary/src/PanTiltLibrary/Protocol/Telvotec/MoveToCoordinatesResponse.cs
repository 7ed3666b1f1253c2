/*
 * Names the reply to the move-to-coordinates command. Its coordinate layout and accessors come
 * from MoxaCoordinateResponse, and this class only passes in the command code.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoveToCoordinatesResponse : MoxaCoordinateResponse
    {
        #region Constants and Readonly Fields

        private const string className = "MoveToCoordinatesResponse";

        private const byte COMMAND = (byte)Commands.MOVE_TO_COORDINATES;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public MoveToCoordinatesResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::MoveToCoordinatesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public MoveToCoordinatesResponse()
            : base(COMMAND)
        {
            const string method = "::MoveToCoordinatesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
