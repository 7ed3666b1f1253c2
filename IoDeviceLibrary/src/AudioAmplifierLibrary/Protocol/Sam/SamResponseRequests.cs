/*
 * Decodes replies from the amplifier board into typed objects, one class per command byte. Each
 * class passes its command ID and the received SamResponse to a base constructor, which runs
 * before the class body, and then records where its fields sit in Data. The three attenuation
 * replies reuse the status layout of GetStatusRequestResponse and can also be built from field
 * values. The two register-set replies reuse the register layout of
 * GetRegisterValueAmpRequestResponse. Accessors read and write Data in place at fixed offsets,
 * while the sensor-current reply converts its raw reading once, in the constructor.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;
using AudioAmplifierLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
    // Command 0xFB: SET ATTENUATION
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetAttenuationRequestResponse : GetStatusRequestResponse
    {
        /// <summary>
        /// Put in front of the method name in each trace message, so the log shows which response
        /// class ran.
        /// </summary>
        const string className = "SetAttenuationRequestResponse";

        /// <summary>
        /// Wraps a received reply; the base constructor gets the SET_ATTENUATION_REQUEST ID, so the
        /// payload is handled with the status layout.
        /// </summary>
        internal SetAttenuationRequestResponse(SamResponse response) : base((byte)SAM_COMMAND_IDS.SET_ATTENUATION_REQUEST, response)
        {
            // parent base class handles data packet parsing
            string mName = "::SetAttenuationRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }

        /// <summary>
        /// Builds the same reply from values rather than bytes. Any argument left out takes the
        /// default shown: 5.0, 12.0 and 48.0 for the three supply readings, status bits 0, and
        /// "input is low" for both GPIO texts.
        /// </summary>
        public SetAttenuationRequestResponse(int gain, double temperature, bool mute,
                                             bool notAcknowledge = false,
                                             double fiveVolt = 5.0d, double twelveVolt = 12.0d, double fortyEightVolt = 48.0d,
                                             byte statusBits = 0, string gpio4 = "input is low", string gpio5 = "input is low") :
            base(gain, temperature, mute, (byte)SAM_COMMAND_IDS.SET_ATTENUATION_REQUEST, notAcknowledge,
                 fiveVolt, twelveVolt, fortyEightVolt, statusBits, gpio4, gpio5)
        {
            string mName = "::SetAttenuationRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }
    }

    // Command 0xFA: Increment Attenuation
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IncrementAttenuationRequestResponse : GetStatusRequestResponse
    {
        const string className = "IncrementAttenuationRequestResponse";

        /// <summary>
        /// Same pair of constructors as the set-attenuation reply, differing only in the
        /// INCREMENT_ATTENUATION_REQUEST ID handed to the base.
        /// </summary>
        internal IncrementAttenuationRequestResponse(SamResponse response) : base((byte)SAM_COMMAND_IDS.INCREMENT_ATTENUATION_REQUEST, response)
        {
            // parent base class handles data packet parsing
            string mName = "::IncrementAttenuationRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }

        public IncrementAttenuationRequestResponse(int gain, double temperature, bool mute,
                                                   bool notAcknowledge = false,
                                                   double fiveVolt = 5.0d, double twelveVolt = 12.0d, double fortyEightVolt = 48.0d,
                                                   byte statusBits = 0, string gpio4 = "input is low", string gpio5 = "input is low") :
            base(gain, temperature, mute, (byte)SAM_COMMAND_IDS.INCREMENT_ATTENUATION_REQUEST, notAcknowledge,
                 fiveVolt, twelveVolt, fortyEightVolt, statusBits, gpio4, gpio5)
        {
            string mName = "::IncrementAttenuationRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }
    }

    // Command 0xF9: Decrement Attenuation
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DecrementAttenuationRequestResponse : GetStatusRequestResponse
    {
        const string className = "DecrementAttenuationRequestResponse";

        /// <summary>
        /// As above, with DECREMENT_ATTENUATION_REQUEST as the ID.
        /// </summary>
        internal DecrementAttenuationRequestResponse(SamResponse response) : base((byte)SAM_COMMAND_IDS.DECREMENT_ATTENUATION_REQUEST, response)
        {
            // parent base class handles data packet parsing
            string mName = "::DecrementAttenuationRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }

        public DecrementAttenuationRequestResponse(int gain, double temperature, bool mute,
                                                   bool notAcknowledge = false,
                                                   double fiveVolt = 5.0d, double twelveVolt = 12.0d, double fortyEightVolt = 48.0d,
                                                   byte statusBits = 0, string gpio4 = "input is low", string gpio5 = "input is low") :
            base(gain, temperature, mute, (byte)SAM_COMMAND_IDS.DECREMENT_ATTENUATION_REQUEST, notAcknowledge,
                 fiveVolt, twelveVolt, fortyEightVolt, statusBits, gpio4, gpio5)
        {
            string mName = "::DecrementAttenuationRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }
    }


    // Command 0xE0;: SET REGISTER VALUE FOR AMP 0
    internal class SetRegisterValueAmp0RequestResponse : GetRegisterValueAmpRequestResponse
    {
        const string className = "SetRegisterValueAmp0RequestResponse";

        /// <summary>
        /// Adds no fields: the set reply for this amplifier is read with the same register-number
        /// and register-value offsets as the get reply, and only the command ID differs.
        /// </summary>
        public SetRegisterValueAmp0RequestResponse(SamResponse response) : base((byte)SAM_COMMAND_IDS.CMD_SET_REGISTER_VALUE_AMP0, response)
        {
            string mName = "::SetRegisterValueAmp0RequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }
    }

    // Command 0xE1;: SET REGISTER VALUE FOR AMP 1
    internal class SetRegisterValueAmp1RequestResponse : GetRegisterValueAmpRequestResponse
    {
        const string className = "SetRegisterValueAmp1RequestResponse";

        /// <summary>
        /// Identical to the amp 0 class apart from CMD_SET_REGISTER_VALUE_AMP1.
        /// </summary>
        public SetRegisterValueAmp1RequestResponse(SamResponse response) : base((byte)SAM_COMMAND_IDS.CMD_SET_REGISTER_VALUE_AMP1, response)
        {
            string mName = "::SetRegisterValueAmp1RequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }
    }


    // Command 0xE ~: GET REGISTER VALUE FOR AMP ~
    internal class GetRegisterValueAmpRequestResponse : SamResponse
    {
        /// <summary>
        /// Takes the command byte as a parameter, so the get and set register replies for either
        /// amplifier share one layout: the register number at Data[3] and the value in the three
        /// bytes after it.
        /// </summary>
        const string className = "GetRegisterValueAmpRequestResponse";

        private int IndexOfRegisterNumber { get; set; }
        public byte RegisterNumber
        {
            get
            {
                // Reads straight from Data. The offset only points at the register number after
                // the constructor has set it; before that it is 0.
                return Data[IndexOfRegisterNumber];
            }
            private set
            {
                Data[IndexOfRegisterNumber] = value;
            }
        }

        private int IndexOfRegisterValue { get; set; }
        public UInt32 RegisterValue
        {
            get
            {
                // Assembles a 24-bit value, low byte first, from Data[4..6]; for example, bytes
                // 0x34, 0x12, 0x00 give 0x001234, which is 4660.
                return Data[IndexOfRegisterValue] |
                       (UInt32)Data[IndexOfRegisterValue + 1] << 8 |
                       (UInt32)Data[IndexOfRegisterValue + 2] << 16;
            }
            private set
            {
                // Stores the low three bytes, low byte first. Bits 24 to 31 of value are dropped,
                // so 0x01ABCDEF is stored as EF CD AB.
                Data[IndexOfRegisterValue] = (byte)((value >> 0) & 0xFF);
                Data[IndexOfRegisterValue + 1] = (byte)((value >> 8) & 0xFF);
                Data[IndexOfRegisterValue + 2] = (byte)((value >> 16) & 0xFF);
            }
        }

        public GetRegisterValueAmpRequestResponse(byte command, SamResponse response) : base(command, response)
        {
            string mName = "::GetRegisterValueAmpRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            // The value's bytes start right after the register-number byte, so moving one offset
            // moves the other with it.
            IndexOfRegisterNumber = 3;
            IndexOfRegisterValue = IndexOfRegisterNumber + 1;
        }
    }

    // Command 0xE4: GET SENSOR CURRENT
    internal class GetSensorCurrentRequestResponse : SamResponse
    {
        const string className = "GetSensorCurrentRequestResponse";

        /// <summary>
        /// Subtracted from the raw reading before scaling; any reading below 161 gives a negative
        /// Current.
        /// </summary>
        public const int ADC_OFFSET = 161;
        private int IndexOfCurrentSensor { get; set; }
        public int CurrentSensor
        {
            get
            {
                // Two bytes at Data[3] and Data[4], high byte first, unlike the low-first register
                // value; bytes 0x01, 0xC5 give 453.
                return Data[IndexOfCurrentSensor] << 8 |
                       Data[IndexOfCurrentSensor + 1];
            }
            private set
            {
                Data[IndexOfCurrentSensor] = (byte)((value >> 8) & 0xFF);
                Data[IndexOfCurrentSensor + 1] = (byte)((value >> 0) & 0xFF);
            }
        }
        /// <summary>
        /// Computed once in the constructor and not recalculated if Data changes afterwards.
        /// </summary>
        public double Current { get; private set; }
        
        public GetSensorCurrentRequestResponse(SamResponse response) : base((byte)SAM_COMMAND_IDS.GET_SENSOR_CURRENT, response)
        {
            string mName = "::GetSensorCurrentRequestResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            // Must be set before the next line, because CurrentSensor reads through this offset
            // and would otherwise use index 0.
            IndexOfCurrentSensor = 3;
            // Trace: a raw 453 minus 161 gives 292, and 292 times the factor below is about 5.087.
            Current = CurrentSensor - ADC_OFFSET;
            Current *= 0.017419763513513514;
        }
    }
}
