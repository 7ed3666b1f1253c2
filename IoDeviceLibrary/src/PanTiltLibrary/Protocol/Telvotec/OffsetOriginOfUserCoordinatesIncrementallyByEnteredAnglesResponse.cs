/*
 * Names the reply to the command that offsets the user-coordinate origin incrementally by entered
 * angles. The angle fields and their accessors come from MoxaCoordinateResponse, and this class
 * only adds the command code to both constructors.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse : MoxaCoordinateResponse
    {
        #region Constants and Readonly Fields

        private const string className = "OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse";

        private const byte COMMAND = (byte)Commands.OFFSET_ORIGIN_OF_USER_COORDINATES_INCREMENTALLY_BY_ENTERED_ANGLES;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse()
            : base(COMMAND)
        {
            const string method = "::OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
