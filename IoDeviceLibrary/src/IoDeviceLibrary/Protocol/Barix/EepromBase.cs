/*
 * Keeps a device configuration image as a byte array and exposes selected settings as typed
 * properties that read and write fixed offsets in it. The public constructor loads the whole file
 * into EepromTable, while the protected one leaves the table for a derived class to fill.
 * Properties convert through the protected helpers (dotted decimal from four bytes, fixed-width
 * padded text, a two-byte little-endian word) or through bit masks on shared bytes. Changes stay
 * in memory until Write copies the full table to a caller's stream. No length check guards the
 * table, so every offset used must fall inside the loaded data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.IO;

using IoDeviceLibrary.Protocol.Barix;

namespace IoDeviceLibrary.Protocol.Barix
{
    /// <summary>
    /// Provides methods to manipulate Eeprom files.
    /// </summary>
    [ComVisible(false)]
    public abstract class EepromBase
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "Eeprom";

        #endregion

        #region Constant fields

        /// <summary>
        /// Byte offsets into EepromTable. Each IP field spans four consecutive bytes from its
        /// offset, so the gateway at 0x04 directly follows the address at 0x00, and the single
        /// netmask byte at 0x08 follows the gateway.
        /// </summary>
        private const int INDEX_OFFSET_IP_ADDRESS = 0x00;
        private const int INDEX_OFFSET_GATEWAY = 0x04;
        protected const int INDEX_OFFSET_NETMASK = 0x08;
        private const int INDEX_OFFSET_PRIMARY_DNS = 0x40;
        private const int INDEX_OFFSET_ALTERNATIVE_DNS = 0x44;
        
        /// <summary>
        /// Data bits, parity and stop bits share the byte at 0x50 and are told apart by masks: bits
        /// 2-3 (0x0C) for data bits, bits 4-5 (0x30) for parity and bits 6-7 (0xC0) for stop bits.
        /// Baud rate and flow control each use a whole byte.
        /// </summary>
        private const int INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE = 0x51;
        private const int INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS = 0x50;
        private const int INDEX_OFFSET_SERIAL_PORT_1_PARITY = 0x50;
        private const int INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT = 0x50;
        private const int INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL = 0x52;

        /// <summary>
        /// The host name occupies 15 bytes, 0x62 through 0x70, handled by GetString and SetString.
        /// </summary>
        private const int INDEX_OFFSET_DHCP_HOST_NAME = 0x62;

        /// <summary>
        /// This is the low byte of a two-byte little-endian word, so bytes 0x11B and 0x11C are both
        /// used, and the table must be at least 0x11D bytes long.
        /// </summary>
        private const int INDEX_OFFSET_WEB_SERVER_PORT = 0x011B; // 283

        #endregion

        #region Protected fields

        /// <summary>
        /// Table with config parameters.
        /// </summary>
        protected byte[] EepromTable;

        #endregion

        #region Public properties

        /// <summary>
        /// Four bytes at offset 0x00, read and written as dotted decimal through GetIpAddress and
        /// SetIpAddress.
        /// </summary>
        public string IpAddress
        {
            get
            {
                return GetIpAddress( INDEX_OFFSET_IP_ADDRESS );
            }
            set
            {
                SetIpAddress( INDEX_OFFSET_IP_ADDRESS, value );
            }
        }
        
        /// <summary>
        /// One byte holds 32 minus the number ConvertSubnetMask2Int returns for the mask. The
        /// getter undoes that subtraction before passing the number to GetSubMaskFromMaskNumber, so
        /// both directions depend on that pair of helpers agreeing.
        /// </summary>
        public virtual string Netmask
        {
            get
            {
                return CommonUtilities.GetSubMaskFromMaskNumber( 32 - EepromTable[INDEX_OFFSET_NETMASK] );
            }
            set
            {
                EepromTable[INDEX_OFFSET_NETMASK] = (byte)( 32 - CommonUtilities.ConvertSubnetMask2Int( value ) );
            }
        }

        public string Gateway
        {
            get
            {
                return GetIpAddress( INDEX_OFFSET_GATEWAY );
            }
            set
            {
                SetIpAddress( INDEX_OFFSET_GATEWAY, value );
            }
        }

        /// <summary>
        /// Virtual, like Netmask, AlternativeDns and WebServerPort, so a derived class can read or
        /// store this value differently. The base stores it as four bytes at 0x40.
        /// </summary>
        public virtual string PrimaryDns
        {
            get
            {
                return GetIpAddress( INDEX_OFFSET_PRIMARY_DNS );
            }
            set
            {
                SetIpAddress( INDEX_OFFSET_PRIMARY_DNS, value );
            }
        }

        public virtual string AlternativeDns
        {
            get
            {
                return GetIpAddress( INDEX_OFFSET_ALTERNATIVE_DNS );
            }
            set
            {
                SetIpAddress( INDEX_OFFSET_ALTERNATIVE_DNS, value );
            }
        }

        /// <summary>
        /// The stored byte is a device code from 0 to 11 that does not follow rate order. Codes 0
        /// to 7 run from 38400 down to 300, then 8 is 115200, 9 is 57600, 10 is 230400 and 11 is
        /// 76800.
        /// </summary>
        public SerialBaudRateType SerialPort1BaudRate
        {
            get
            {
                switch( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] )
                {
                    case 7: return SerialBaudRateType._300;
                    case 6: return SerialBaudRateType._600;
                    case 5: return SerialBaudRateType._1200;
                    case 4: return SerialBaudRateType._2400;
                    case 3: return SerialBaudRateType._4800;
                    case 2: return SerialBaudRateType._9600;
                    case 1: return SerialBaudRateType._19200;
                    case 0: return SerialBaudRateType._38400;
                    case 9: return SerialBaudRateType._57600;
                    case 11: return SerialBaudRateType._76800;
                    case 8: return SerialBaudRateType._115200;
                    case 10: return SerialBaudRateType._230400;
                    // Any other code yields the enum value 0 instead of throwing.
                    default: return (SerialBaudRateType)0;
                }
            }
            set
            {
                // A rate with no case leaves the stored byte unchanged and writes no trace.
                switch( value )
                {
                    case SerialBaudRateType._300:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x07;
                        break;

                    case SerialBaudRateType._600:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x06;
                        break;

                    case SerialBaudRateType._1200:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x05;
                        break;

                    case SerialBaudRateType._2400:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x04;
                        break;

                    case SerialBaudRateType._4800:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x03;
                        break;

                    case SerialBaudRateType._9600:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x02;
                        break;

                    case SerialBaudRateType._19200:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x01;
                        break;

                    case SerialBaudRateType._38400:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x00;
                        break;

                    case SerialBaudRateType._57600:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x09;
                        break;

                    case SerialBaudRateType._76800:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x0B;
                        break;

                    case SerialBaudRateType._115200:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x08;
                        break;

                    case SerialBaudRateType._230400:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x0A;
                        break;
                }
            }
        }

        public int SerialPort1DataBits
        {
            get
            {
                // Only both bits 2 and 3 set mean 8, and every other pattern, including 0x00,
                // reads as 7. For example, 0x4C & 0x0C is 0x0C, giving 8.
                if( ( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] & 0x0C ) == 0x0C )
                {
                    return 8;
                }

                return 7;
            }
            set
            {
                // Clearing bits 2-3 with 0xF3 first keeps the parity and stop-bit bits of the
                // shared byte intact. 7 is written as 0x08 and 8 as 0x0C, while other values are
                // only traced and the byte is left as it was.
                if( value == 7 )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] &= 0xF3;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] |= 0x08;
                }
                else if( value == 8 )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] &= 0xF3;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] |= 0x0C;
                }
                else
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        (int)EventType.Protocol,
                        "Eeprom::SerialPort1DataBits.set: invalid value: " + value.ToString() );
                }
            }
        }

        public Parity SerialPort1Parity
        {
            get
            {
                // Even must be tested first because its pattern 0x30 also contains the odd bit
                // 0x10. A byte with only bit 5 set (0x20) matches neither test and reads as None.
                if( ( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] & 0x30 ) == 0x30 )
                {
                    return Parity.Even;
                }

                if( ( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] & 0x10 ) == 0x10 )
                {
                    return Parity.Odd;
                }

                return Parity.None;
            }
            set
            {
                // Each branch clears bits 4-5 with 0xCF before setting them, leaving data bits and
                // stop bits as they were. None just leaves both bits clear, and Mark or Space are
                // only traced.
                if( value == Parity.Even )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] &= 0xCF;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] |= 0x30;
                }
                else if( value == Parity.Odd )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] &= 0xCF;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] |= 0x10;
                }
                else if( value == Parity.None )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] &= 0xCF;
                }
                else
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        (int)EventType.Protocol,
                        "Eeprom::SerialPort1Parity.set: invalid value: " + value.ToString() );
                }
            }
        }

        public StopBits SerialPort1StopBit
        {
            get
            {
                // Only both bits 6 and 7 set mean two stop bits, so 0x40, 0x80 and 0x00 all read
                // as one.
                if( ( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] & 0xC0 ) == 0xC0 )
                {
                    return StopBits.Two;
                }

                return StopBits.One;
            }
            set
            {
                // Masking with 0x3F keeps the lower six bits of the shared byte. One stop bit is
                // written as 0x40 and two as 0xC0, while None and OnePointFive are only traced.
                if( value == StopBits.Two )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] &= 0x3F;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] |= 0xC0;
                }
                else if( value == StopBits.One )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] &= 0x3F;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] |= 0x40;
                }
                else
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        (int)EventType.Protocol,
                        "Eeprom::SerialPort1StopBit.set: invalid value: " + value.ToString() );
                }
            }
        }

        public Handshake SerialPort1FlowControl
        {
            get
            {
                // The whole byte is a code: 1 is XOnXOff and 2 is RequestToSend, and 0 or any
                // other value reads as None.
                if( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] == 0x01 )
                {
                    return Handshake.XOnXOff;
                }
                else if( EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] == 0x02 )
                {
                    return Handshake.RequestToSend;
                }

                return Handshake.None;
            }
            set
            {
                // RequestToSendXOnXOff has no code, so it is traced and the byte keeps its old
                // value.
                if( value == Handshake.XOnXOff )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] = 0x01;
                }
                else if( value == Handshake.RequestToSend )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] = 0x02;
                }
                else if( value == Handshake.None )
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] = 0x00;
                }
                else
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning,
                        (int)EventType.Protocol,
                        "Eeprom::SerialPort1FlowControl.set: invalid value: " + value.ToString() );
                }
            }
        }

        public string DhcpHostName
        {
            get
            {
                // Reads at most 15 bytes and stops at the first byte at or below a space, so the
                // name ends where its zero padding begins.
                return GetString( INDEX_OFFSET_DHCP_HOST_NAME, 15 );
            }
            set
            {
                // Longer names are cut to 15 bytes and shorter ones are padded with zeros, so no
                // tail of an earlier, longer name remains.
                SetString( INDEX_OFFSET_DHCP_HOST_NAME, value, 15 );
            }
        }

        public virtual int WebServerPort
        {
            get
            {
                // Little-endian: bytes 0x50, 0x00 read as 80, and setting 8080 (0x1F90) stores
                // 0x90 then 0x1F.
                return GetWord( INDEX_OFFSET_WEB_SERVER_PORT );
            }
            set
            {
                SetWord( INDEX_OFFSET_WEB_SERVER_PORT, value );
            }
        }

        #endregion

        #region Constructor & destructor

        /// <summary>
        /// Initializes a new instance of the EEPROM class, using the specified path.
        /// </summary>
        /// <param name="path"></param>
        public EepromBase(string path)
        {
            const string MethodName = "::Eeprom(String)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            try
            {
                // The table size equals the file size. A file too short for an offset makes the
                // matching property throw IndexOutOfRangeException when used, not when loaded.
                FileStream fileStream = File.OpenRead( path );

                EepromTable = new byte[fileStream.Length];
                fileStream.Read( EepromTable, 0, (int)fileStream.Length );
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
            catch( Exception ex )
            {
                throw ex;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// This method write the config to the specified file.
        /// </summary>
        /// <param name="fileStream"></param>
        public void Write(FileStream fileStream)
        {
            const string MethodName = "::Write";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            try
            {
                // Writes the full table at the stream's current position. The stream stays open
                // and remains the caller's to flush and close.
                fileStream.Write( EepromTable, 0, EepromTable.Length );
            }
            catch( Exception ex )
            {
                throw ex;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Leaves EepromTable null, so a derived class must assign it before any property, helper
        /// or Write is used.
        /// </summary>
        protected EepromBase()
        {
            const string MethodName = "::Eeprom()";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );
        }

        protected string GetIpAddress(int offset)
        {
            const string MethodName = "::GetIpAddress";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // Each of the four bytes becomes its decimal text, so the result always has four parts
            // from 0 to 255 joined by dots.
            return EepromTable[offset].ToString() + "."
                + EepromTable[offset+1].ToString() + "."
                + EepromTable[offset+2].ToString() + "."
                + EepromTable[offset+3].ToString();
        }

        protected void SetIpAddress(int offset, string value)
        {
            const string MethodName = "::SetIpAddress";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // A null value throws NullReferenceException here, and a string without any dot is
            // rejected before splitting.
            if( !value.Contains( '.' ) )
            {
                throw new Exception( "value.Contains('.') == false" );
            }

            string[] ipAddress = value.Split( new char[] { '.' } );

            // Exactly four parts are required, so a trailing dot or a fifth part is rejected.
            // Empty parts pass this check but fail in int.Parse.
            if( ipAddress.Length != 4 )
            {
                throw new Exception( "ipAddress.Length != 4" );
            }

            // int.Parse throws on non-numeric text, and by then the bytes of earlier parts have
            // already been written. In the default unchecked context the cast keeps the low eight
            // bits, so 256 is stored as 0 and -1 as 255.
            EepromTable[offset] = (byte)int.Parse( ipAddress[0] );
            EepromTable[offset+1] = (byte)int.Parse( ipAddress[1] );
            EepromTable[offset+2] = (byte)int.Parse( ipAddress[2] );
            EepromTable[offset+3] = (byte)int.Parse( ipAddress[3] );
        }

        protected string GetString(int offset, int maxLength)
        {
            const string MethodName = "::GetString";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            string retString = string.Empty;

            // Stops at maxLength even when no terminator is found, so a full-length field never
            // reads into the next setting.
            for( int i = 0; i < maxLength; i++ )
            {
                char c = (char)EepromTable[offset + i];

                // Any byte up to 0x20, such as zero padding or a space, ends the text, and
                // everything after it is ignored.
                if( c <= ' ' )
                {
                    break;
                }

                retString += c;
            }

            return retString;
        }

        protected void SetString(int offset, string value, int maxLength)
        {
            const string MethodName = "::SetString";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            int index = 0;

            // Null and empty both skip the copy and leave index at 0, so the whole field is
            // zeroed. Each char is cast to a byte, keeping only its low eight bits.
            if( !string.IsNullOrEmpty( value ) )
            {
                while( ( index < value.Length ) && ( index < maxLength ) )
                {
                    EepromTable[offset + index] = (byte)value[index];
                    index++;
                }
            }

            // Zero-fills from the end of the copied text up to maxLength.
            while( index < maxLength )
            {
                EepromTable[offset + index] = 0;
                index++;
            }
        }

        protected int GetWord(int offset)
        {
            const string MethodName = "::GetWord";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // The byte at offset is the low half and offset + 1 the high half, so the result
            // always lies between 0 and 65535.
            return ( EepromTable[offset + 1] << 8 ) | EepromTable[offset];
        }

        protected void SetWord(int offset, int value)
        {
            const string MethodName = "::SetWord";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // Only the low 16 bits of value are kept. For example, 70000 (0x11170) is stored as
            // 0x70, 0x11 and reads back as 4464.
            EepromTable[offset] = (byte)( value & 0xFF );
            EepromTable[offset + 1] = (byte)( ( value >> 8 ) & 0xFF );
        }

        #endregion
    }
}
