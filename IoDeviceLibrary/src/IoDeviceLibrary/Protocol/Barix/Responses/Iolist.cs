using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Used to define a iolist response from an encoder.
    /// </summary>
    [ComVisible(false)]
    public class Iolist : BarionetResponse
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "Iolist";
        
        #endregion
        
        #region Public constants

        public const string COMMAND = "iolist";

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the Iolist class, using the specified number of Analog Inputs,
        /// Digital Inputs, Analog Outputs, Digital Outputs, IR Outputs, Relays, and Temperature Sensors.
        /// </summary>
        /// <param name="analogInputCount"></param>
        /// <param name="digitalInputCount"></param>
        /// <param name="analogOutputCount"></param>
        /// <param name="digitalOutputCount"></param>
        /// <param name="irOutputCount"></param>
        /// <param name="relayCount"></param>
        /// <param name="temperatureSensorCount"></param>
        public Iolist(
            int analogInputCount,
            int digitalInputCount,
            int analogOutputCount,
            int digitalOutputCount,
            int irOutputCount,
            int relayCount,
            int temperatureSensorCount)
        {
            const string MethodName = "::Iolist";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // The seven counts are written in the order AI, DI, AO, DO, IR, relay, temperature,
            // for example "2,4,0,4,0,2,1".
            var dataResponse = analogInputCount.ToString() + ","
                + digitalInputCount.ToString() + ","
                + analogOutputCount.ToString() + ","
                + digitalOutputCount.ToString() + ","
                + irOutputCount.ToString() + ","
                + relayCount.ToString() + ","
                + temperatureSensorCount.ToString();

            // Three prefix bytes "io," plus the payload plus a trailing carriage return.
            Data = new byte[4 + dataResponse.Length];
            DataLength = Data.Length;
            Data[0] = (byte)'i';
            Data[1] = (byte)'o';
            Data[2] = (byte)',';

            for( var index = 0; index < dataResponse.Length; index++ )
            {
                Data[index + 3] = (byte)dataResponse[index];
            }

            Data[Data.Length - 1] = (byte)'\r';
            Message = string.Empty;

            for( var index = 0; index < DataLength; index++ )
            {
                // Message keeps the trailing carriage return.
                Message += (char)Data[index];
            }
        }

        #endregion
    }
}
