/*
 * Carries a detailed satellite terminal status, command byte 0x56, between a
 * SatelliteTerminalDetailedStatusType object and a packed byte layout in Data. Multi-byte fields
 * are stored low byte first. Temperature is scaled by 100 and transmit attenuation by 10 so they
 * fit in 16-bit integers, and the beam type is a two-character field padded with zeros. The
 * decoding constructors read each field through the properties and rebuild the status object,
 * dividing attenuation back down. The encoding constructor copies the caller's status, writes
 * every field, and then computes the checksum.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisibleAttribute(false)]
    public class GetSatelliteTerminalDetailedStatus : MassNotificationResponse
    {
        private const string className = "GetSatelliteTerminalDetailedStatus";

        #region Constants

        private const byte COMMAND  = 0x56;     // 86

        // values used to parse data
        private const int indexOfStatus         = 4;
        /// <summary>
        /// The two-byte fields from here to offset 21 sit at consecutive odd offsets. The
        /// exceptions are the single bytes RxQuality at 17 and GpsFix at 18, and RxDropped at 19.
        /// </summary>
        private const int indexOfFaultDetail    = 5;
        private const int indexOfNetStatus      = 7;
        private const int indexOfRssi           = 9;
        private const int indexOfTemperature    = 11;
        private const int indexOfEsn0           = 13;
        private const int indexOfTxAttenuation  = 15;
        private const int indexOfRxQuality      = 17;
        private const int indexOfGpsFix         = 18;
        private const int indexOfRxDropped      = 19;
        private const int indexOfRxBeamType     = 21;
        /// <summary>
        /// The beam type takes bytes 21 and 22, and the 4-byte timestamp follows at 23 through 26.
        /// </summary>
        private const int lengthOfRxBeamType    = 2;
        private const int indexOfTimestamp      = 23;
        /// <summary>
        /// The size the encoding constructor passes to the base constructor.
        /// </summary>
        private const int dataLength            = 23;

        /// <summary>
        /// A temperature of 23.45 is stored as the integer 2345. Reading divides by 100 to give
        /// 23.45 back.
        /// </summary>
        private const int SCALE = 100;  // to / from shorts

        /// <summary>
        /// LENGTH is dataLength plus 5 (28 = 23 + 5).
        /// </summary>
        public const int LENGTH = 28;   // hard coded to ensure constant value and to bypass missing field error
        
        #endregion Constants

        #region Data variables

        /// <summary>
        /// Only the low 8 bits of the enum value are stored.
        /// </summary>
        protected OperationalStatusType Status         
        { 
            get { return (OperationalStatusType)Data[indexOfStatus]; }
            set { Data[indexOfStatus] = (byte)value; }
        }

        public SatelliteTerminalFaultFlagsValueType FaultDetail
        {
            // The low byte is at offset 5 and the high byte at 6. For example, bytes 0x01 and 0x02
            // give flags value 0x0201.
            get { return (SatelliteTerminalFaultFlagsValueType)(ushort)(Data[indexOfFaultDetail] | Data[indexOfFaultDetail + 1] << 8); }
            private set
            {
                Data[indexOfFaultDetail] = (byte)(ushort)value;
                Data[indexOfFaultDetail + 1] = (byte)((ushort)value >> 8);
            }
        }

        protected LoginStateType NetStatus     
        { 
            // Uses the same low-byte-first layout as FaultDetail, at offsets 7 and 8.
            get { return (LoginStateType)(ushort)(Data[indexOfNetStatus] | Data[indexOfNetStatus + 1] << 8); } 
            private set 
            {
                // byte reversed
                Data[indexOfNetStatus] = (byte)(ushort)value;
                Data[indexOfNetStatus + 1] = (byte)((ushort)value >> 8);
            } 
        }

        protected short Rssi          
        { 
            // Casting the combined value to short keeps its sign. For example, bytes 0xB5 and 0xFF
            // give 0xFFB5, which is -75.
            get { return (short)(Data[indexOfRssi] | Data[indexOfRssi + 1] << 8); } 
            private set
            {
                // Rssi is  stored byte-reversed
                Data[indexOfRssi] = (byte)value;
                Data[indexOfRssi + 1] = (byte)(value >> 8);
            } 
        }

        protected double Temperature       
        {
            get
            {
                // The two bytes are read as a signed value, so temperatures below zero survive:
                // -550 decodes as -5.5.
                var temp = (short)(Data[indexOfTemperature] | Data[indexOfTemperature + 1] << 8);
                return temp / (double)SCALE;
            } 
            private set
            {
                // byte swapped
                var temp = (short)(value * SCALE);
                // The scaled value 2345 is 0x0929, so 0x29 is written to offset 11 and 0x09 to
                // offset 12. Any fraction beyond hundredths is dropped when cast to short, so
                // 23.456 is stored as 2345.
                Data[indexOfTemperature] = (byte)temp;
                Data[indexOfTemperature + 1] = (byte)(temp >> 8);
            } 
        }

        protected short Esn0
        { 
            // Signed 16-bit value, low byte at offset 13.
            get { return (short)(Data[indexOfEsn0] | Data[indexOfEsn0 + 1] << 8); } 
            private set
            {
                Data[indexOfEsn0] = (byte)value;
                Data[indexOfEsn0 + 1] = (byte)(value >> 8);
            } 
        }

        protected short TxAttenuation
        { 
            // Holds the attenuation multiplied by 10. The constructors do that scaling; this
            // property stores the integer as given.
            get  { return (short)(Data[indexOfTxAttenuation] | Data[indexOfTxAttenuation + 1] << 8); } 
            private set
            {
                Data[indexOfTxAttenuation] = (byte)value;
                Data[indexOfTxAttenuation + 1] = (byte)(value >> 8);
            }
        }

        protected byte RxQuality
        { 
            get { return Data[indexOfRxQuality]; } 
            set
            {
                Data[indexOfRxQuality] = value;
            }
        }

        protected byte GpsFix
        { 
            get { return Data[indexOfGpsFix]; } 
            set
            {
                Data[indexOfGpsFix] = value;
            }
        }

        /// <summary>
        /// Unlike the other two-byte fields, this one is unsigned, covering 0 to 65535.
        /// </summary>
        protected ushort RxDropped 
        { 
            get 
            {
                return (ushort)(Data[indexOfRxDropped] | Data[indexOfRxDropped + 1] << 8);
            } 
            private set
            {
                Data[indexOfRxDropped] = (byte)value;
                Data[indexOfRxDropped + 1] = (byte)(value >> 8);
            }
        }

        protected string RxBeamType
        {
            get 
            {
                // Builds the string one character per byte, for at most two bytes.
                string returnValue = string.Empty;
                
                for (int i = 0; i < lengthOfRxBeamType; ++i)
                {
                    char c = (char)Data[i + indexOfRxBeamType];
                    // Stops at the first control character or zero byte. Zero padding therefore
                    // ends the string early: bytes 'A' and 0 read as "A".
                    if (c < ' ' )
                    {
                        break;
                    }
                    returnValue += c.ToString();
                }
                return returnValue;

            }
            private set
            {
                // A null value is treated as empty, so both bytes are written as zeros.
                if( value == null ) value = String.Empty;
                int i = 0;
                // A longer string is cut to two characters, so "ABC" is sent as "AB". Each
                // character keeps only its low 8 bits.
                int stringLength = Math.Min(value.Length, lengthOfRxBeamType);
                for( ; i < stringLength; ++i )
                {
                    Data[i + indexOfRxBeamType] = (byte)value[i];
                }
                // Any unused byte is padded with 0, which is what makes the getter stop there.
                for ( ; i < lengthOfRxBeamType; ++i )
                {
                    Data[i + indexOfRxBeamType] = 0;
                }
            }
        }

        protected uint Timestamp   
        { 
            // Assembled from four bytes, lowest first: offset 23 supplies bits 0 to 7 and offset
            // 26 supplies bits 24 to 31.
            get { return (uint)Data[indexOfTimestamp] | (uint)Data[indexOfTimestamp + 1] << 8 | (uint)Data[indexOfTimestamp + 2] << 16 | (uint)Data[indexOfTimestamp + 3] << 24; }
            private set
            {
                Data[indexOfTimestamp] = (byte)value;
                Data[indexOfTimestamp + 1] = (byte)(value >> 8);
                Data[indexOfTimestamp + 2] = (byte)(value >> 16);
                Data[indexOfTimestamp + 3] = (byte)(value >> 24);
            } 
        }

        #endregion Data variables

        /// <summary>
        /// Set by every constructor, either rebuilt from Data or copied from the caller's status.
        /// </summary>
        public SatelliteTerminalDetailedStatusType SatelliteTerminalDetailedStatus { get; protected set; }

        #region Constructors

        /// <summary>
        /// Decodes a response that was already received. Each field is read from Data as the base
        /// constructor leaves it for this command byte.
        /// </summary>
        public GetSatelliteTerminalDetailedStatus(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string debugMessage = "::GetSatelliteTerminalDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // TxAttenuation is divided by 10 here, since the building constructor stores
            // the value times 10.
            SatelliteTerminalDetailedStatus = new SatelliteTerminalDetailedStatusType(Status, FaultDetail, Temperature, (double)Esn0, RxQuality,
                                                                                      (double)Rssi, (uint)RxDropped, TxAttenuation / 10.0, Timestamp,
                                                                                      GpsFix, RxBeamType, NetStatus);
        }

        /// <summary>
        /// Builds the outgoing message from the caller's status. A copy is made first, and every
        /// field of Data is written from that copy.
        /// </summary>
        public GetSatelliteTerminalDetailedStatus(SatelliteTerminalDetailedStatusType statusDetails)
            :base(COMMAND, dataLength)
        {
            string debugMessage = "::GetSatelliteTerminalDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            SatelliteTerminalDetailedStatus = new SatelliteTerminalDetailedStatusType(statusDetails);

            Status = SatelliteTerminalDetailedStatus.Status;
            FaultDetail = SatelliteTerminalDetailedStatus.FaultDetail;
            Temperature = SatelliteTerminalDetailedStatus.Temperature;
            // Esn0 and Rssi are cast from double to short, which drops any fraction: 7.8 is sent
            // as 7.
            Esn0 = (short)SatelliteTerminalDetailedStatus.Esn0;
            Rssi = (short)SatelliteTerminalDetailedStatus.Rssi;
            // Scaling by 10 keeps one decimal place: 12.3 is stored as 123. Decoding divides by
            // 10.0 to recover it.
            TxAttenuation = (short)(SatelliteTerminalDetailedStatus.TxAttenuation * 10.0);
            RxQuality = SatelliteTerminalDetailedStatus.RxQuality;
            // Only the low 16 bits of the dropped count are kept, so 65537 is sent as 1.
            RxDropped = (ushort)SatelliteTerminalDetailedStatus.RxDropped;
            RxBeamType = SatelliteTerminalDetailedStatus.RxBeamType;
            Timestamp = SatelliteTerminalDetailedStatus.Timestamp;
            GpsFix = SatelliteTerminalDetailedStatus.GpsFix;
            NetStatus = SatelliteTerminalDetailedStatus.NetStatus;

            // finalize and debug
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            // Called once every field is written and the checksum above has been computed over
            // Data from index 0 for DataLength bytes.
            UpdateDebugMessage();
        }

        /// <summary>
        /// Parses a message from a byte range and decodes it the same way as the response-based
        /// constructor.
        /// </summary>
        public GetSatelliteTerminalDetailedStatus(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string debugMessage = "::GetSatelliteTerminalDetailedStatus(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // As in the response-based constructor, TxAttenuation is divided by 10.0 to undo the
            // encoding scale. The argument order must match that constructor.
            SatelliteTerminalDetailedStatus = new SatelliteTerminalDetailedStatusType(Status, FaultDetail, Temperature, (double)Esn0, RxQuality, 
                                                                                      (double)Rssi, (uint)RxDropped, TxAttenuation / 10.0, Timestamp, 
                                                                                      GpsFix, RxBeamType, NetStatus);
        }

        #endregion Constructors
    }
}
