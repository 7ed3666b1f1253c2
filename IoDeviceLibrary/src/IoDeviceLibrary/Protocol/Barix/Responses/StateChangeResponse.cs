/*
 * Builds an outgoing statechange message for one I/O point. The fixed prefix, the point number and
 * its state are laid out as bytes in Data, then copied into Message.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Used to define a stateChange response from an encoder.
    /// </summary>
    [ComVisible(false)]
    public class StateChangeResponse : BarionetResponse
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "StateChangeResponse";

        #endregion

        #region Public constructors

        public StateChangeResponse(int ioNumber, int state)
        {
            const string MethodName = "::StateChangeResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            var dataResponse = ioNumber.ToString() + "," + state.ToString();

            // Twelve bytes hold "statechange," and one holds the closing carriage return. For
            // example, ioNumber 201 with state 1 gives "201,1" and an 18-byte
            // "statechange,201,1\r".
            Data = new byte[13 + dataResponse.Length];
            DataLength = Data.Length;
            
            int index = 0;

            Data[index++] = (byte)'s';
            Data[index++] = (byte)'t';
            Data[index++] = (byte)'a';
            Data[index++] = (byte)'t';
            Data[index++] = (byte)'e';
            Data[index++] = (byte)'c';
            Data[index++] = (byte)'h';
            Data[index++] = (byte)'a';
            Data[index++] = (byte)'n';
            Data[index++] = (byte)'g';
            Data[index++] = (byte)'e';
            Data[index++] = (byte)',';

            // index is reset for the payload, which is written from offset 12, right after the
            // comma that ends the prefix.
            for( index = 0; index < dataResponse.Length; index++ )
            {
                Data[index + 12] = (byte)dataResponse[index];
            }

            Data[Data.Length - 1] = (byte)'\r';
            Message = string.Empty;

            for( index = 0; index < DataLength; index++ )
            {
                Message += (char)Data[index];
            }
        }

        #endregion
    }
}
