/*
 * Names the reply to the read-origin-offset-angle command. The pan and tilt offset fields come
 * from MoxaCoordinateResponse, and this class contributes only the command code.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadOffsetAngleResponse : MoxaCoordinateResponse
    {
        #region Constants and Readonly Fields

        private const string className = "ReadOffsetAngleResponse";

        private const byte COMMAND = (byte)Commands.READ_ORIGIN_OFFSET_ANGLE;

        #endregion


        #region Constructors

        /// <summary>
        /// Reinterprets a response that has already been received, under this command code.
        /// </summary>
        public ReadOffsetAngleResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::ReadOffsetAngleResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public ReadOffsetAngleResponse()
            : base(COMMAND)
        {
            const string method = "::ReadOffsetAngleResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
