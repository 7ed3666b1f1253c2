/*
 * Holds a device configuration image as a byte array read whole from a file, and exposes typed
 * properties that read and write fields at fixed offsets inside that array. Addresses are four
 * bytes shown as dotted decimal, and the netmask is stored as 32 minus the prefix length. Serial
 * settings are packed codes or bit fields, with data bits, parity and stop bits sharing the byte
 * at 0x50. The host name is a fixed 15-byte field and the web port is a little-endian 16-bit word.
 * Setters change only the array, and the changes reach storage only when Write copies the whole
 * array to a stream.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace AudioStreamerLibrary.Protocol.Barix
{
    /// <summary>
    /// Eeprom パラメータ類
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Eeprom
    {
        /// <summary>
        /// クラス名。
        /// </summary>
        private const string className = "Eeprom";

        // IPアドレス
        private const int INDEX_OFFSET_IP_ADDRESS = 0x0;
        // ゲートウェイのIPアドレス
        private const int INDEX_OFFSET_GATEWAY = 0x4;
        // サブネットマスクのIPアドレス
        protected const int INDEX_OFFSET_NETMASK = 0x08;
        // 優先DNS IPアドレス
        private const int INDEX_OFFSET_PRIMARY_DNS = 0x40;
        // 代替DNS IPアドレス
        private const int INDEX_OFFSET_ALTERNATIVE_DNS = 0x44;

        // ボーレート
        private const int INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE = 0x51;
        // データビット
        private const int INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS = 0x50;
        // パリティ
        private const int INDEX_OFFSET_SERIAL_PORT_1_PARITY = 0x50;
        // ストップビット
        private const int INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT = 0x50;
        // フロー制御
        private const int INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL = 0x52;

        // DHCP名
        private const int INDEX_OFFSET_DHCP_HOST_NAME = 0x62;

        // Webサーバーポート#
        private const int INDEX_OFFSET_WEB_SERVER_PORT = 0x11B;

        /// <summary>
        /// Eeprom テーブル。
        /// </summary>
        protected byte[] EepromTable;

        /// <summary>
        /// IPアドレス。
        /// </summary>
        public string IpAddress
        {
            get
            {
                return GetIpAddress(INDEX_OFFSET_IP_ADDRESS);
            }

            set
            {
                // Throws unless the value splits into exactly four dot-separated parts, as
                // enforced in SetIpAddress.
                SetIpAddress(INDEX_OFFSET_IP_ADDRESS, value);
            }
        }

        /// <summary>
        /// サブネットマスク。
        /// </summary>
        public virtual string Netmask
        {
            get
            {
                // The byte holds 32 minus the prefix length, so a stored 8 becomes 32 - 8 = 24,
                // which is then passed to GetSubMaskFromMaskNumber.
                return CommonLibrary.CommonUtilities.GetSubMaskFromMaskNumber(32 - EepromTable[INDEX_OFFSET_NETMASK]);
            }

            set
            {
                // This is the inverse of the getter: a mask that converts to 24 is stored as 32 -
                // 24 = 8.
                EepromTable[INDEX_OFFSET_NETMASK] = (byte)(32 - CommonLibrary.CommonUtilities.ConvertSubnetMask2Int(value));
            }
        }

        /// <summary>
        /// ゲートウェイのIPアドレス。
        /// </summary>
        public string Gateway
        {
            get
            {
                // Uses the same four-byte dotted layout as IpAddress, starting at offset 4.
                return GetIpAddress(INDEX_OFFSET_GATEWAY);
            }

            set
            {
                SetIpAddress(INDEX_OFFSET_GATEWAY, value);
            }
        }

        /// <summary>
        /// 優先DNSのIPアドレス。
        /// </summary>
        public virtual string PrimaryDns
        {
            get
            {
                // The DNS fields sit at 0x40 and 0x44, away from the addresses at 0x0 to 0x0B.
                // Derived classes may override them.
                return GetIpAddress(INDEX_OFFSET_PRIMARY_DNS);
            }

            set
            {
                SetIpAddress(INDEX_OFFSET_PRIMARY_DNS, value);
            }
        }

        /// <summary>
        /// 代替DNSのIPアドレス。
        /// </summary>
        public virtual string AlternativeDns
        {
            get
            {
                return GetIpAddress(INDEX_OFFSET_ALTERNATIVE_DNS);
            }

            set
            {
                SetIpAddress(INDEX_OFFSET_ALTERNATIVE_DNS, value);
            }
        }

        /// <summary>
        /// ボーレート。
        /// </summary>
        public CommonLibrary.IO.SerialBaudRateType SerialPort1BaudRate
        {
            get
            {
                // The byte at 0x51 holds a code, not a rate. Codes 0x00 to 0x07 run downward from
                // 38400 to 300, and 0x08 to 0x0B cover the higher rates in a non-sequential order.
                switch (EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE])
                {
                    case 0x07:
                        return CommonLibrary.IO.SerialBaudRateType._300;
                    case 0x06:
                        return CommonLibrary.IO.SerialBaudRateType._600;
                    case 0x05:
                        return CommonLibrary.IO.SerialBaudRateType._1200;
                    case 0x04:
                        return CommonLibrary.IO.SerialBaudRateType._2400;
                    case 0x03:
                        return CommonLibrary.IO.SerialBaudRateType._4800;
                    case 0x02:
                        return CommonLibrary.IO.SerialBaudRateType._9600;
                    case 0x01:
                        return CommonLibrary.IO.SerialBaudRateType._19200;
                    case 0x00:
                        return CommonLibrary.IO.SerialBaudRateType._38400;
                    case 0x09:
                        return CommonLibrary.IO.SerialBaudRateType._57600;
                    case 0x0B:
                        return CommonLibrary.IO.SerialBaudRateType._76800;
                    case 0x08:
                        return CommonLibrary.IO.SerialBaudRateType._115200;
                    case 0x0A:
                        return CommonLibrary.IO.SerialBaudRateType._230400;
                    default:
                        // Any code outside the table maps to the enum's default value instead of
                        // throwing.
                        return default(CommonLibrary.IO.SerialBaudRateType);
                }
            }

            set
            {
                // Each case writes the code its rate has in the getter's table. An enum value
                // outside the table leaves the byte unchanged and logs nothing.
                switch (value)
                {
                    case CommonLibrary.IO.SerialBaudRateType._300:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x07;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._600:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x06;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._1200:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x05;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._2400:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x04;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._4800:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x03;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._9600:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x02;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._19200:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x01;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._38400:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x00;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._57600:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x09;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._76800:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x0B;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._115200:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x08;
                        break;
                    case CommonLibrary.IO.SerialBaudRateType._230400:
                        EepromTable[INDEX_OFFSET_SERIAL_PORT_1_BAUD_RATE] = 0x0A;
                        break;
                }
            }
        }

        /// <summary>
        /// データビット。
        /// </summary>
        public int SerialPort1DataBits
        {
            get
            {
                // Bits 2 and 3 (mask 0xC) of byte 0x50 give the data bits. Both set means 8, and
                // any other combination, including 0x8 or 0, reads as 7.
                if ((EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] & 0xC) == 0xC)
                {
                    return 8;
                }
                return 7;
            }

            set
            {
                if (value == 7)
                {
                    // The 0xF3 mask clears only bits 2 and 3 before 0x8 is set, so the parity and
                    // stop-bit fields in the same byte keep their values.
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] &= 0xF3;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] |= 0x8;
                }
                else if (value == 8)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] &= 0xF3;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_DATA_BITS] |= 0xC;
                }
                else
                {
                    // Values other than 7 or 8 leave the byte unchanged; only a warning trace is
                    // emitted.
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "Eeprom::SerialPort1DataBits.set: invalid value: " + value);
                }
            }
        }

        /// <summary>
        /// パリティ。
        /// </summary>
        public System.IO.Ports.Parity SerialPort1Parity
        {
            get
            {
                // Even is tested first because its pattern 0x30 also contains the Odd bit 0x10. A
                // byte with only 0x20 set in this field therefore reads as None.
                if ((EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] & 0x30) == 0x30)
                {
                    return System.IO.Ports.Parity.Even;
                }
                if ((EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] & 0x10) == 0x10)
                {
                    return System.IO.Ports.Parity.Odd;
                }
                return System.IO.Ports.Parity.None;
            }

            set
            {
                if (value == System.IO.Ports.Parity.Even)
                {
                    // The 0xCF mask clears bits 4 and 5 before the new pattern is OR-ed in, so
                    // switching from Even to Odd does not leave bit 5 set.
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] &= 0xCF;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] |= 0x30;
                }
                else if (value == System.IO.Ports.Parity.Odd)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] &= 0xCF;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] |= 0x10;
                }
                else if (value == System.IO.Ports.Parity.None)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_PARITY] &= 0xCF;
                }
                else
                {
                    // Mark and Space have no encoding here, so they land in this branch and the
                    // byte is left unchanged.
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "Eeprom::SerialPort1Parity.set: invalid value: " + value);
                }
            }
        }

        /// <summary>
        /// ストップビット。
        /// </summary>
        public System.IO.Ports.StopBits SerialPort1StopBit
        {
            get
            {
                // Bits 6 and 7 (mask 0xC0) give the stop bits. Both set reads as Two, and 0x40,
                // 0x80 or neither reads as One.
                if ((EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] & 0xC0) == 0xC0)
                {
                    return System.IO.Ports.StopBits.Two;
                }
                return System.IO.Ports.StopBits.One;
            }

            set
            {
                if (value == System.IO.Ports.StopBits.Two)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] &= 0x3F;
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] |= 0xC0;
                }
                else if (value == System.IO.Ports.StopBits.One)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] &= 0x3F;
                    // One is written as 0x40 rather than 0, and the getter reads either as One.
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_STOP_BIT] |= 0x40;
                }
                else
                {
                    // StopBits.None and OnePointFive reach this branch and do not change the byte.
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "Eeprom::SerialPort1StopBit.set: invalid value: " + value);
                }
            }
        }

        /// <summary>
        /// フロー制御。
        /// </summary>
        public System.IO.Ports.Handshake SerialPort1FlowControl
        {
            get
            {
                // The whole byte at 0x52 is the code: 1 means XOnXOff, 2 means RequestToSend, and
                // any other value reads as None.
                if (EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] == 0x1)
                {
                    return System.IO.Ports.Handshake.XOnXOff;
                }
                if (EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] == 0x2)
                {
                    return System.IO.Ports.Handshake.RequestToSend;
                }
                return System.IO.Ports.Handshake.None;
            }

            set
            {
                if (value == System.IO.Ports.Handshake.XOnXOff)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] = 0x1;
                }
                else if (value == System.IO.Ports.Handshake.RequestToSend)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] = 0x2;
                }
                else if (value == System.IO.Ports.Handshake.None)
                {
                    EepromTable[INDEX_OFFSET_SERIAL_PORT_1_FLOW_CONTROL] = 0x0;
                }
                else
                {
                    // RequestToSendXOnXOff has no code here, so it is logged and the stored byte
                    // is kept.
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "Eeprom::SerialPort1FlowControl.set: invalid value: " + value);
                }
            }
        }

        /// <summary>
        /// DHCPホスト名。
        /// </summary>
        public string DhcpHostName
        {
            get
            {
                // Reads at most 15 bytes from 0x62 and stops early at the first byte at or below a
                // space.
                return GetString(INDEX_OFFSET_DHCP_HOST_NAME, 15);
            }

            set
            {
                // Writes up to 15 characters and drops the rest, then fills the unused bytes with
                // 0. A null or empty value clears the whole field.
                SetString(INDEX_OFFSET_DHCP_HOST_NAME, value, 15);
            }
        }

        /// <summary>
        /// Webサーバーポート番号。
        /// </summary>
        public virtual int WebServerPort
        {
            get
            {
                // Combines the two bytes at 0x11B and 0x11C, low byte first; bytes 0x50 and 0x00
                // give 80.
                return GetWord(INDEX_OFFSET_WEB_SERVER_PORT);
            }

            set
            {
                // Only the low 16 bits are kept, so 65616 (0x10050) is stored as 80.
                SetWord(INDEX_OFFSET_WEB_SERVER_PORT, value);
            }
        }

        /// <summary>/// コンストラクタ。
        /// </summary>
        /// <remarks>この時点で、ファイルへアクセスする。</remarks>
        /// <param name="path">アクセスパス</param>
        public Eeprom(string path)
        {
            string methodName = "::Eeprom(String)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                // The table is sized to the file length with no check against the offsets used. A
                // file shorter than 0x11D bytes makes some property accesses throw
                // IndexOutOfRangeException.
                System.IO.FileStream fileStream = System.IO.File.OpenRead(path);
                EepromTable = new byte[fileStream.Length];
                fileStream.Read(EepromTable, 0, (int)fileStream.Length);
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
            catch (Exception)
            {
                // The exception is rethrown, so a failed open or read leaves the caller with no
                // constructed object.
                throw;
            }
        }

        /// <summary>
        /// ストリームへ書き込む。
        /// </summary>
        public void Write(System.IO.FileStream fileStream)
        {
            string methodName = "::Write";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                // Writes the entire table at the stream's current position. The stream is neither
                // flushed nor closed here, so the caller keeps ownership of it.
                fileStream.Write(EepromTable, 0, EepromTable.Length);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// EepromTable stays null here, so a derived class must assign it before any property,
        /// helper or Write is used.
        /// </summary>
        protected Eeprom()
        {
            string methodName = "::Eeprom()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// IPアドレスのセット・ゲットルーチン
        /// </summary>
        protected string GetIpAddress(int offset)
        {
            string methodName = "::GetIpAddress";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return EepromTable[offset].ToString() + "." + EepromTable[offset + 1].ToString() + "." + EepromTable[offset + 2].ToString() + "." + EepromTable[offset + 3].ToString();
        }

        protected void SetIpAddress(int offset, string value)
        {
            string methodName = "::SetIpAddress";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Contains with a char argument resolves to the LINQ extension over the string's
            // characters, which is why System.Linq is imported.
            if (!value.Contains('.'))
                throw new Exception("value.Contains('.') == false");

            // "10.0.0" splits into 3 parts and "1.2.3.4." into 5, and both throw here before any
            // byte is written.
            string[] buf = value.Split('.');
            if (buf.Length != 4)
            {
                throw new Exception("ipAddress.Length != 4");
            }
            // int.Parse throws on a non-numeric part, which can leave earlier bytes already
            // written. Values above 255 wrap through the byte cast, so 300 is stored as 44.
            EepromTable[offset] = (byte)int.Parse(buf[0]);
            EepromTable[offset + 1] = (byte)int.Parse(buf[1]);
            EepromTable[offset + 2] = (byte)int.Parse(buf[2]);
            EepromTable[offset + 3] = (byte)int.Parse(buf[3]);
        }

        protected string GetString(int offset, int maxLength)
        {
            string methodName = "::GetString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string value = String.Empty;
            // Each byte becomes the char with the same code, so the field is read as single-byte
            // characters.
            for (int i = 0; i < maxLength; i++)
            {
                char charBuf;
                charBuf = (char)EepromTable[offset + i];
                // This catches the zero padding written by SetString, any control character, and a
                // space, so a name cannot contain a space when read back.
                if (charBuf <= ' ') break;
                value += charBuf;
            }
            return value;
        }

        protected void SetString(int offset, string value, int maxLength)
        {
            string methodName = "::SetString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            int i = 0;
            if (!String.IsNullOrEmpty(value))
            {
                while (i < value.Length && i < maxLength)
                {
                    // Each character keeps only its low 8 bits, so characters above U+00FF are
                    // stored as their low byte.
                    EepromTable[offset + i] = (byte)value[i];
                    i++;
                }
            }
            // 残りの部分を0で初期化。
            while (i < maxLength)
            {
                EepromTable[offset + i] = (byte)0;
                i++;
            }
        }
        protected int GetWord(int offset)
        {
            string methodName = "::GetWord";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Little-endian: the byte at offset is the low half and offset + 1 is the high half.
            return EepromTable[offset + 1] << 8 | EepromTable[offset];
        }
        protected void SetWord(int offset, int value)
        {
            string methodName = "::SetWord";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Writes in the same low-then-high order that GetWord reads, so a value round-trips
            // when it is from 0 to 65535.
            EepromTable[offset] = (byte)(value & 0xFF);
            EepromTable[offset + 1] = (byte)((value >> 8) & 0xFF);
        }
    }
}
