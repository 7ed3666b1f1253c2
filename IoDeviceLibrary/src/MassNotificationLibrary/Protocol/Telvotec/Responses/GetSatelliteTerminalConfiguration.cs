/*
 * Lays out a satellite terminal's configuration in the response's Data: fixed fields from offset 4
 * to 27, then three null-terminated strings for the software version, the Wi-Fi SSID and the Wi-Fi
 * password. The string positions move with the string lengths, so updateIndexes recomputes the
 * SSID and password offsets from the version and SSID currently in Data, and every string setter
 * calls it. The reading constructor locates the strings and then builds a
 * SatelliteTerminalConfigurationType. The building constructor sizes the buffer with
 * getDataLength, writes the fields in layout order, omits or shortens strings according to the
 * flags, and computes the checksum last.
 */
using System;
using System.Linq;
using System.Net;
using System.Diagnostics;

using MassNotificationLibrary.Protocol.Telvotec.Commands;
using CommonLibrary;

using ConfigurationFlags = MassNotificationLibrary.Protocol.Telvotec.Commands.GetSatelliteTerminalConfiguration.ConfigurationFlagsType;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class GetSatelliteTerminalConfiguration : MassNotificationResponse
    {
        private const string className = nameof(GetSatelliteTerminalConfiguration);

        private const byte COMMAND = (byte)ResponseCommandCode.GET_SATELLITE_TERMINAL_CONFIGURATION;

        /// <summary>
        /// The ids take one byte each; flags, port and altitude take two; the address, both
        /// coordinates and the number take four. The version text starts right after them, at 28.
        /// </summary>
        private const int indexOfManufacturerId = 4;
        private const int indexOfModelId        = 5;
        private const int indexOfConfigFlags    = 6;
        private const int indexOfControlPort    = 8;
        private const int indexOfIpAddress      = 10;
        private const int indexOfLatitude       = 14;
        private const int indexOfLongitude      = 18;
        private const int indexOfAltitude       = 22;
        private const int indexOfFtiNumber      = 24;
        private const int indexOfSwVersion      = 28;
        /// <summary>
        /// Not constant: updateIndexes sets these from the lengths of the strings in front of them.
        /// </summary>
        private int       indexOfWifiSsid;
        private int       indexOfWifiPassword;

        public SatelliteTerminalManufacturerIdType ManufacturerId   {
            get { return (SatelliteTerminalManufacturerIdType)Data[indexOfManufacturerId]; }
            set { Data[indexOfManufacturerId] = (byte)value; }
        }

        public SatelliteTerminalModelIdType ModelId {
            get { return (SatelliteTerminalModelIdType)Data[indexOfModelId]; }
            set { Data[indexOfModelId] = (byte)value; }
        }

        /// <summary>
        /// Two bytes, least significant first: 0x34 at offset 6 and 0x12 at offset 7 read as
        /// 0x1234.
        /// </summary>
        public ushort ConfigFlags {
            get { return (ushort)(Data[indexOfConfigFlags] | Data[indexOfConfigFlags + 1] << 8); }
            set { Data[indexOfConfigFlags] = (byte)value; Data[indexOfConfigFlags + 1] = (byte)(value >> 8); }
        }

        public ushort ControlPort {
            get { return (ushort)(Data[indexOfControlPort] | Data[indexOfControlPort + 1] << 8); }
            set { Data[indexOfControlPort] = (byte)value; Data[indexOfControlPort + 1] = (byte)(value >> 8); }
        }

        /// <summary>
        /// The four bytes at offsets 10 to 13 are passed to IPAddress in the order stored, so 0x0A,
        /// 0x00, 0x00, 0x01 gives 10.0.0.1. The setter writes back the first four bytes of
        /// GetAddressBytes.
        /// </summary>
        public IPAddress PdpAddress {
            get {
                var lsAddress = new IPAddress(new byte[] { Data[indexOfIpAddress], Data[indexOfIpAddress + 1], Data[indexOfIpAddress + 2]
                    , Data[indexOfIpAddress + 3] });
                return lsAddress;
            }
            set {
                var lsAddress = value.GetAddressBytes();
                Data[indexOfIpAddress] = lsAddress[0];
                Data[indexOfIpAddress+1] = lsAddress[1];
                Data[indexOfIpAddress+2] = lsAddress[2];
                Data[indexOfIpAddress+3] = lsAddress[3];
            }
        }

        /// <summary>
        /// Degrees are stored as a signed 32-bit count of millionths, least significant byte first,
        /// so -12.5 is stored as -12500000. The cast truncates toward zero, so digits past the
        /// sixth decimal are dropped.
        /// </summary>
        public double Latitude {
            get {
                var liValue = (Int32)(Data[indexOfLatitude] | Data[indexOfLatitude + 1] << 8 | Data[indexOfLatitude+2] << 16 | Data[indexOfLatitude + 3] << 24);
                return liValue / 1000000.0;
            }
            set {
                var liValue = (Int32)(value * 1000000);
                Data[indexOfLatitude] = (byte)liValue;
                Data[indexOfLatitude + 1] = (byte)(liValue >> 8);
                Data[indexOfLatitude + 2] = (byte)(liValue >> 16);
                Data[indexOfLatitude + 3] = (byte)(liValue >> 24);
            }
        }

        /// <summary>
        /// Same encoding as Latitude.
        /// </summary>
        public double Longitude {
            get {
                var liValue = (int)(Data[indexOfLongitude] | Data[indexOfLongitude + 1] << 8 | Data[indexOfLongitude + 2] << 16 | Data[indexOfLongitude + 3] << 24);
                return liValue / 1000000.0;
            }
            set {
                var liValue = (Int32)(value * 1000000);
                Data[indexOfLongitude] = (byte)liValue;
                Data[indexOfLongitude + 1] = (byte)(liValue >> 8);
                Data[indexOfLongitude + 2] = (byte)(liValue >> 16);
                Data[indexOfLongitude + 3] = (byte)(liValue >> 24);
            }
        }

        /// <summary>
        /// Stored as a signed 16-bit count of hundredths, so 12.5 becomes 1250 and the range is
        /// -327.68 to 327.67. The setter is private, so only this class writes it.
        /// </summary>
        protected double Altitude {
            get {
                Int16 liValue = (Int16)(Data[indexOfAltitude] | Data[indexOfAltitude + 1] << 8);
                return liValue / 100.0;
            }
            private set {
                var liValue = (Int16)(value * 100);
                Data[indexOfAltitude] = (byte)liValue;
                Data[indexOfAltitude + 1] = (byte)(liValue >> 8);
            }
        }

        public UInt32 FtiNumber {
            get {
                return (UInt32)(Data[indexOfFtiNumber] | Data[indexOfFtiNumber + 1] << 8 | Data[indexOfFtiNumber + 2] << 16 | Data[indexOfFtiNumber + 3] << 24);
            }
            set {
                Data[indexOfFtiNumber] = (byte)value;
                Data[indexOfFtiNumber + 1] = (byte)(value >> 8);
                Data[indexOfFtiNumber + 2] = (byte)(value >> 16);
                Data[indexOfFtiNumber + 3] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Setting any string rewrites Data from its offset and then moves the later offsets. A
        /// longer or shorter version therefore shifts where the SSID and password are read, without
        /// moving their bytes.
        /// </summary>
        public string SwVersion {
            get { return getString(indexOfSwVersion); }
            set {
                setString(indexOfSwVersion, value);
                updateIndexes();
            }
        }

        public string WifiSsid {
            get { return getString(indexOfWifiSsid); }
            set {
                setString(indexOfWifiSsid, value);
                updateIndexes();
            }
        }

        public string WifiPassword {
            get { return getString(indexOfWifiPassword); }
            set {
                setString(indexOfWifiPassword, value);
                updateIndexes();
            }
        }

        /// <summary>
        /// Each constructor sets this once; later property writes change Data but not this object.
        /// </summary>
        public SatelliteTerminalConfigurationType Configuration { get; protected set; }

        public GetSatelliteTerminalConfiguration(MassNotificationResponse response, byte command = COMMAND) : base(response, command)
        {
            var methodName = "::" + nameof(GetSatelliteTerminalConfiguration);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // This must run first, because the SSID and password offsets depend on the version and
            // SSID lengths in the received bytes.
            updateIndexes();

            Configuration = 
                new SatelliteTerminalConfigurationType(ManufacturerId, ModelId, ConfigFlags, ControlPort, PdpAddress, Latitude, Longitude, Altitude, FtiNumber
                , SwVersion, WifiSsid, WifiPassword);
        }

        /// <summary>
        /// The base buffer is sized by getDataLength with the same flags, which counts the same
        /// strings this constructor writes.
        /// </summary>
        public GetSatelliteTerminalConfiguration(SatelliteTerminalConfigurationType configuration
            , ConfigurationFlags flags = ConfigurationFlags.GetMinimum, byte command = COMMAND) : base(command, getDataLength(configuration, flags))
        {
            var methodName = "::" + nameof(GetSatelliteTerminalConfiguration);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            Configuration = new SatelliteTerminalConfigurationType(configuration);
            ManufacturerId  = Configuration.ManufacturerId;
            ModelId         = Configuration.ModelId;
            ConfigFlags     = Configuration.ConfigFlags;
            ControlPort     = Configuration.ControlPort;
            PdpAddress      = Configuration.PdpAddress;
            Latitude        = Configuration.Latitude;
            Longitude       = Configuration.Longitude;
            Altitude        = Configuration.Altitude;
            FtiNumber       = Configuration.FtiNumber;
            // The version must be written before the SSID, because its setter runs updateIndexes
            // and the SSID offset depends on the version length; the SSID in turn fixes the
            // password offset.
            SwVersion       = getSwVersion(configuration, flags);

            // Flags are compared on their low eight bits only. Without the flag a lone terminator
            // is written, so the field reads back as an empty string.
            if ((byte)(flags & ConfigurationFlags.IncludeWifiSsid) == (byte)ConfigurationFlags.IncludeWifiSsid) {
                WifiSsid = Configuration.WifiSsid;
            }
            else {
                Data[indexOfWifiSsid] = (byte)'\0';
            }
            if ((byte)(flags & ConfigurationFlags.IncludeWifiPassword) == (byte)ConfigurationFlags.IncludeWifiPassword) {
                WifiPassword = Configuration.WifiPassword;
            }
            else {
                Data[indexOfWifiPassword] = (byte)'\0';
            }

            // Computed last, since it covers Data up to DataLength and any later write would leave
            // it stale.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }

        /// <summary>
        /// A version without a comma is returned unchanged. The same result feeds getDataLength, so
        /// the buffer size and the written text agree.
        /// </summary>
        private static string getSwVersion(SatelliteTerminalConfigurationType configuration, ConfigurationFlags flags)
        {
            var methodName = "::" + nameof(getDataLength);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            string lsSwVersion = configuration.SwVersion;
            // Without IncludeLongSwVersion, only the text after the last comma is kept, e.g.
            // "1.2,3.4" becomes "3.4".
            if ((byte)(flags & ConfigurationFlags.IncludeLongSwVersion) != (byte)ConfigurationFlags.IncludeLongSwVersion) {
                if (lsSwVersion.Contains(",")) {
                    var piOffset = lsSwVersion.LastIndexOf(",") + 1;
                    lsSwVersion = lsSwVersion.Substring(piOffset, lsSwVersion.Length - piOffset);
                }
            }

            return lsSwVersion;
        }

        /// <summary>
        /// The starting value of 24 equals the bytes at offsets 4 to 27. With GetMinimum and
        /// version "3.4" the result is 24 + 3 + 1 + 2 = 30. With flags that differ from GetMinimum
        /// and include both Wi-Fi flags, version "3.4", SSID "net" and password "pw" give 24 + 4 +
        /// 4 + 3 = 35.
        /// </summary>
        private static int getDataLength(SatelliteTerminalConfigurationType configuration
            , ConfigurationFlags flags = ConfigurationFlags.GetAll)
        {
            var methodName = "::" + nameof(getDataLength);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            var dataLength = indexOfFtiNumber;  // Start with the length of the fixed settings.

            var lsVersion = getSwVersion(configuration, flags);
            if (!string.IsNullOrEmpty(lsVersion)) {
                dataLength += lsVersion.Length;
            }
            dataLength++;   // NULL terminate

            // GetMinimum adds two bytes and counts no Wi-Fi text, whatever the configuration
            // holds.
            if (flags == ConfigurationFlags.GetMinimum) {
                dataLength += 2;
                return dataLength;
            }
            else {
                if ((byte)(flags & ConfigurationFlags.IncludeWifiSsid) == (byte)ConfigurationFlags.IncludeWifiSsid) {
                    if (!string.IsNullOrEmpty(configuration.WifiSsid)) {
                        dataLength += configuration.WifiSsid.Length;
                    }
                }
                dataLength++;   // NULL terminate, also written for an omitted SSID
                if ((byte)(flags & ConfigurationFlags.IncludeWifiPassword) == (byte)ConfigurationFlags.IncludeWifiPassword) {
                    if (!string.IsNullOrEmpty(configuration.WifiPassword)) {
                        dataLength += configuration.WifiPassword.Length;
                    }
                }
                dataLength++;   // NULL terminate, also written for an omitted password
                return dataLength;
            }
        }

        private void updateIndexes()
        {
            var methodName = "::" + nameof(updateIndexes);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // Example: version "3.4" puts the SSID at 28 + 3 + 1 = 32, and SSID "net" then puts
            // the password at 32 + 3 + 1 = 36. The SSID is read at its new offset before the
            // password offset is computed, so the order of these two lines matters.
            indexOfWifiSsid = indexOfSwVersion + SwVersion.Length + 1;
            indexOfWifiPassword = indexOfWifiSsid + WifiSsid.Length + 1;
        }

        private string getString(int startIndex)
        {
            var methodName = "::" + nameof(getString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            String lsSetting = String.Empty;
            int liPosition = 0;
            // Reading stops at the end of Data or at any byte below a space. The terminator and
            // control characters end the string; a space is kept.
            while (startIndex + liPosition < Data.Length && Data[startIndex + liPosition] >= ' ') { // Space == 0x20
                // Each byte becomes one char of the same value.
                lsSetting += (char)Data[startIndex + liPosition];
                liPosition++;
            }
            return lsSetting;
        }

        /// <summary>
        /// Writes the low byte of each char followed by a terminator, so value.Length + 1 bytes
        /// from index must lie inside Data; chars above 0xFF lose their high byte.
        /// </summary>
        private void setString(int index, string value)
        {
            var methodName = "::" + nameof(setString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            int liPosition = 0;
            while (liPosition < value.Length) {
                Data[index + liPosition] = (byte)value[liPosition];
                liPosition++;
            }
            Data[index + liPosition] = (byte)'\0';
        }
    }

}
