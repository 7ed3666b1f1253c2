/*
 * Carries the reply to command code 80: a one-byte payload at offset 3 whose lowest bit tells
 * whether the pan and tilt axes are inverted. InvertedStatus reads that bit and rewrites the whole
 * byte.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetPanAndTiltAxisInversionResponse : MoxaResponse
    {
        private const string className = @"SetPanAndTiltAxisInversionResponse";

        private const byte COMMAND = 80;
        private const int indexOfInvertedStatus = 3;


        public bool InvertedStatus
        {
            get
            {
                // Only bit 0 is tested, so a byte of 0x03 reads as inverted and 0x02 reads as not
                // inverted.
                return ((Data[indexOfInvertedStatus] & 0x01) == 0x01);
            }

            set
            {
                if (value)
                {
                    // The whole byte is replaced, so any other bits already set are cleared.
                    Data[indexOfInvertedStatus] = 0x01;
                }
                else
                {
                    Data[indexOfInvertedStatus] = 0x00;
                }
                this.UpdateDebugMessage();
            }
        }

        #region *** Constructors ***
        public SetPanAndTiltAxisInversionResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::SetPanAndTiltAxisInversionResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with a one-byte payload for the inversion flag.
        /// </summary>
        public SetPanAndTiltAxisInversionResponse()
            : base(COMMAND, 1)
        {
            string method = @"::SetPanAndTiltAxisInversionResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
