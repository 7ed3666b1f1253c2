using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Used to define a getState response from an encoder.
    /// </summary>
    [ComVisible(false)]
    public class GetIoResponse : BarionetResponse
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "GetStateResponse";

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the GetIoResponse class, using the specified input number and state.
        /// </summary>
        /// <param name="inputNumber"></param>
        /// <param name="state"></param>
        public GetIoResponse(int inputNumber, int state)
        {
            const string MethodName = "::GetStateResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            var dataResponse = inputNumber.ToString() + "," + state.ToString();

            // Six bytes for "state,", the "number,state" payload and a carriage return. For
            // example, (201, 1) becomes "state,201,1\r".
            Data = new byte[7 + dataResponse.Length];
            DataLength = Data.Length;
            Data[0] = (byte)'s';
            Data[1] = (byte)'t';
            Data[2] = (byte)'a';
            Data[3] = (byte)'t';
            Data[4] = (byte)'e';
            Data[5] = (byte)',';

            for( var index = 0; index < dataResponse.Length; index++ )
            {
                Data[index + 6] = (byte)dataResponse[index];
            }

            Data[Data.Length - 1] = (byte)'\r';
            Message = string.Empty;

            for( var index = 0; index < DataLength; index++ )
            {
                Message += (char)Data[index];
            }
        }

        #endregion
    }
}
