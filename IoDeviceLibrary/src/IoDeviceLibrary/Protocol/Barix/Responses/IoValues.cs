/*
 * Builds an outgoing ioValues message from current I/O states by turning each collection into
 * id,value pairs and storing the text both as bytes in Data and as Message. Each kind of point
 * gets its own id range, the pairs follow the fixed lowercase prefix separated by commas, and a
 * carriage return ends the message.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Used to define a ioValues response from an encoder.
    /// </summary>
    [ComVisible(false)]
    public class IoValues : BarionetResponse
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "IoValues";
        
        #endregion
        
        #region Public constants

        public const string COMMAND = "ioValues";

        #endregion

        #region Public constructors

        /// <summary>
        /// Any collection may be null and is then skipped. The order in the text is relays, digital
        /// outputs, digital inputs, analog inputs, then temperature sensors.
        /// </summary>
        public IoValues(
            ReadOnlyCollection<int> analogInputs,
            ReadOnlyCollection<bool> digitalInputs,
            ReadOnlyCollection<int> analogOutputs,
            ReadOnlyCollection<bool> digitalOutputs,
            ReadOnlyCollection<int> irOutputs,
            ReadOnlyCollection<bool> relays,
            ReadOnlyCollection<int> temperatureSensors)
        {
            const string MethodName = "::IoValues";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            var values = string.Empty;

            // Relays are numbered from 1, and booleans are written as 1 or 0. Each pair ends with
            // a comma that is trimmed later, so relays [true, false] give "1,1,2,0,".
            if( relays != null )
            {
                for( var index = 0; index < relays.Count; index++ )
                {
                    if( relays[index] == true )
                    {
                        values += ( index + 1 ).ToString() + ",1,";
                    }
                    else
                    {
                        values += ( index + 1 ).ToString() + ",0,";
                    }
                }
            }

            // Digital outputs start at id 101, and the digital inputs below start at 201.
            if( digitalOutputs != null )
            {
                for( var index = 0; index < digitalOutputs.Count; index++ )
                {
                    if( digitalOutputs[index] == true )
                    {
                        values += ( index + 101 ).ToString() + ",1,";
                    }
                    else
                    {
                        values += ( index + 101 ).ToString() + ",0,";
                    }
                }
            }

            if( digitalInputs != null )
            {
                for( var index = 0; index < digitalInputs.Count; index++ )
                {
                    if( digitalInputs[index] == true )
                    {
                        values += ( index + 201 ).ToString() + ",1,";
                    }
                    else
                    {
                        values += ( index + 201 ).ToString() + ",0,";
                    }
                }
            }

            // Analog inputs start at 501 and carry their integer value as text, so a reading of
            // 512 on the first input adds "501,512,". Temperature sensors follow the same pattern
            // from 601.
            if( analogInputs != null )
            {
                for( var index = 0; index < analogInputs.Count; index++ )
                {
                    values += ( index + 501 ).ToString()
                        + "," + analogInputs[index].ToString() + ",";
                }
            }

            var startingIndex = 601;

            if( temperatureSensors != null )
            {
                for( var index = 0; index < temperatureSensors.Count; index++ )
                {
                    values += ( index + startingIndex ).ToString() + "," + temperatureSensors[index].ToString() + ",";
                }
            }

            // Analog outputs and IR outputs add nothing to the text; passing them only writes a
            // trace.
            if( analogOutputs != null )
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Verbose,
                    (int)EventType.Protocol,
                    className + MethodName + ": analogOutputs not supported" );
            }

            if( irOutputs != null )
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Verbose,
                    (int)EventType.Protocol,
                    className + MethodName + ": irOutputs not supported" );
            }

            // Every pair ends with a comma, so dropping the last comma and putting one in front
            // turns "1,1,2,0," into ",1,1,2,0". With no values the string stays empty.
            if( !string.IsNullOrEmpty( values ) )
            {
                values = "," + values.Substring( 0, values.LastIndexOf( ',' ) );
            }

            // Eight bytes hold the "iovalues" prefix and one holds the carriage return. The
            // example gives 9 + 8 = 17 bytes, "iovalues,1,1,2,0\r", and with nothing to report the
            // message is "iovalues\r".
            Data = new byte[9 + values.Length];
            DataLength = Data.Length;
            Data[0] = (byte)'i';
            Data[1] = (byte)'o';
            Data[2] = (byte)'v';
            Data[3] = (byte)'a';
            Data[4] = (byte)'l';
            Data[5] = (byte)'u';
            Data[6] = (byte)'e';
            Data[7] = (byte)'s';

            // Values are copied in right after the eight-byte prefix and fill every byte up to the
            // last one.
            for( var index = 0; index < values.Length; index++ )
            {
                Data[index + 8] = (byte)values[index];
            }

            Data[Data.Length - 1] = (byte)'\r';
            Message = string.Empty;

            // Message repeats Data as text, including the closing carriage return.
            for( var index = 0; index < DataLength; index++ )
            {
                Message += (char)Data[index];
            }
        }

        #endregion
    }
}
