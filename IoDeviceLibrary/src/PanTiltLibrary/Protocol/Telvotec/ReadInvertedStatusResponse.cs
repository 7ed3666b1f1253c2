/*
 * Reads and writes a reply whose single data byte carries an inverted-status flag. One constructor
 * wraps a response that has already been received. The other builds an empty reply sized by a
 * protocol constant, for the flag to be set through InvertedStatus.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadInvertedStatusResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "ReadInvertedStatusResponse";

        private const byte COMMAND = (byte)Commands.READ_INVERTED_STATUS;

        /// <summary>
        /// The flag byte directly follows the start, length and command bytes.
        /// </summary>
        private const int indexOfInvertedStatus = 3;
        
        #endregion

        #region Properties

        #region De/Serialized Properties

        public bool InvertedStatus
        {
            // Only the lowest bit counts: 0x03 reads as true and 0x02 as false.
            get { return (Data[indexOfInvertedStatus] & 1) == 1; }
            set
            {
                // Writing stores exactly 1 or 0, clearing any other bits that were in the byte.
                if (value) Data[indexOfInvertedStatus] = (byte)1;
                else Data[indexOfInvertedStatus] = (byte)0;
                UpdateDebugMessage();
            }
        }

        #endregion
        #endregion


        #region Constructors

        public ReadInvertedStatusResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::ReadInvertedStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public ReadInvertedStatusResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_INVERTED_STATUS)
        {
            const string method = "::ReadInvertedStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
