using System;
using System.Collections.Generic;
using System.Net;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// 
    /// </summary>    
    /// <seealso cref="CommonLibrary.Protocol.DiscoveryResponse" />
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DiscoveryResponse : CommonLibrary.Protocol.DiscoveryResponse
    {
        #region Private Constants

        /// <summary>
        /// The class name
        /// </summary>
        private const string className = "DiscoveryResponse";

        /// <summary>
        /// The mac address length
        /// </summary>
        private const Int32 macAddressLength = 6;

        /// <summary>
        /// The ip address length
        /// </summary>
        private const Int32 ipAddressLength = 4;

        #endregion

        #region Public Constants

        /// <summary>
        /// The ixvilix discovery response data header
        /// </summary>
        public static Byte[] DISCOVERY_RESPONSE_DATA_HEADER = { 0x81, 0x88, 0x53, 0x81, 0x81 };

        #endregion

        #region Private Fields

        /// <summary>
        /// The device type
        /// </summary>
        private DiscoveryDeviceType deviceType;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the product identifier.
        /// </summary>
        /// <value>
        /// The product identifier.
        /// </value>
        public String ProductId { get; private set; }
        
        /// <summary>
        /// Gets the hardware profile.
        /// </summary>
        /// <value>
        /// The hardware profile.
        /// </value>
        public String HardwareProfile { get; private set; }

        /// <summary>
        /// Gets the hardware type.
        /// </summary>
        /// <value>
        /// The hardware type.
        /// </value>
        public String HardwareType { get; private set; }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public DiscoveryDeviceType DeviceType
        {
            get { return deviceType; }

            private set
            {
                if( deviceType != value)
                {
                    deviceType = value;
                    // Only device type values from 159 up to 254 switch the control port to 10100;
                    // any other value leaves ControlPort as it was. The port is set only when the
                    // type actually changes, so assigning the same type twice does nothing.
                    if (((Int32)deviceType >= 159) && ((Int32)deviceType < 255))
                    {
                        ControlPort = 10100;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        public String FirmwareVersion { get; private set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public Byte[] Data { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes an instance of the <see cref="DiscoveryResponse" /> class.
        /// </summary>
        public DiscoveryResponse() : base()
        {
            const String methodName = "::DiscoveryResponse()";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);
        }

        /// <summary>
        /// Initializes an instance of the <see cref="DiscoveryResponse" /> class.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="data">The data.</param>
        /// <param name="length">The length.</param>
        public DiscoveryResponse( IPAddress ipAddress, Byte[] data, Int32 length) : base (ipAddress)
        {
            const String methodName = "::DiscoveryResponse(IPAddress, byte[], int)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);
            
            Data = null;

            // Both null and empty data throw before any parsing begins. On every other early
            // return the instance stays partly filled and Data stays null.
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException("Invalid data");
            }

            Int32 index = 0;

            // get header
            Int32 maxIndex = DISCOVERY_RESPONSE_DATA_HEADER.Length;

            // Each field is checked against the array length before it is read. A short reply
            // stops parsing quietly, keeping whatever fields were already parsed.
            if (isTruncated(data, index, maxIndex))
            {
                return;
            }
            
            for (; index < maxIndex; index++)
            {
                // Message collects the hex of every byte read, so the truncation and mismatch
                // traces show exactly how far parsing got.
                Message += data[index].ToString("X02");

                if (data[index] != DISCOVERY_RESPONSE_DATA_HEADER[index])
                {
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Hexdump, "Invalid Telvotec Exstreamer Binary Discovery Protocol response: " + Message);
                    return;
                }
            }

            // get mac address
            if (isTruncated(data, index, macAddressLength))
            {
                return;
            }
            maxIndex = index + macAddressLength;
            
            while (index < maxIndex)
            {
                MacAddress = MacAddress + data[index].ToString("X02") + ":";
                Message = Message + data[index++].ToString("X02");
            }
            
            // chop off last ":"
            MacAddress = MacAddress.Remove(MacAddress.LastIndexOf(":"));

            // get ip address
            if (isTruncated(data, index, ipAddressLength))
            {
                return;
            }
            maxIndex = index + ipAddressLength;
            IpAddress = string.Empty;
            while (index < maxIndex)
            {
                Message += data[index].ToString("X02");
                IpAddress = IpAddress + data[index++].ToString("D") + ".";
            }

            // chop off last "."
            IpAddress = IpAddress.Remove(IpAddress.LastIndexOf("."));

            // get product id size
            if (isTruncated(data, index, 1))
            {
                return;
            }
            Message += data[index].ToString("X02");
            // Length prefixes are single bytes, so each variable field holds from 0 to 255 bytes.
            var maxI = data[index++];

            // get product id
            if (isTruncated(data, index, maxI))
            {
                return;
            }
            maxIndex = maxI + index;
            while (index < maxIndex)
            {
                Message += data[index].ToString("X02");
                // The product id is kept as hex text, for example bytes 01 05 give "0105".
                ProductId = ProductId + data[index++].ToString("X02");
            }

            // get hardware profile size
            if (isTruncated(data, index, 1))
            {
                return;
            }
            Message += data[index].ToString("X02");
            var maxH = data[index++];

            // get hardware profile
            if (isTruncated(data, index, maxH))
            {
                return;
            }
            maxIndex = maxH + index;
            while (index < maxIndex)
            {
                Message += data[index].ToString("X02");
                HardwareProfile = HardwareProfile + data[index++].ToString("X02");
            }

            // get device type from second to last byte of hardware profile
            try
            {
                // The device type is the second to last byte of the hardware profile, so this
                // depends on maxIndex still marking the end of that profile. A profile shorter
                // than two bytes gives a negative index, which throws and falls back to unknown.
                // The built form writes the same byte at index - 2.
                DeviceType = (DiscoveryDeviceType)data[maxIndex-2];
            }
            catch(Exception)
            {
                DeviceType = DiscoveryDeviceType.unknown;
            }
            
            DeviceDescription = DeviceType.ToString().Replace('_', ' ');

            HardwareType = DeviceType.ToString().Replace('_', ' ');

            // get firmware version size
            if (isTruncated(data, index, 1))
            {
                return;
            }
            Message += data[index].ToString("X02");
            var maxF = data[index++];

            // get firmware
            if (isTruncated(data, index, maxF))
            {
                return;
            }
            maxIndex = index + maxF;
            var firmwareBuffer = new Byte[maxF];
            var firIndex = 0;
            while (index < maxIndex)
            {
                Message += data[index].ToString("X02");
                // The buffer is fresh and all zero, so adding is the same as assigning each
                // firmware byte.
                firmwareBuffer[firIndex++] += data[index++];
            }
            // Firmware bytes are printed in reverse order, last byte first. For example bytes 01
            // 02 03 read as "03.02.01".
            for(firIndex = firmwareBuffer.Length-1; firIndex >= 0; firIndex--)
            {
                FirmwareVersion = FirmwareVersion + firmwareBuffer[firIndex].ToString("X02") + ".";
            }
            // With a zero-length firmware field the loop adds nothing, and the check avoids a
            // Substring on a missing dot.
            if( FirmwareVersion.Contains("."))
            {
                FirmwareVersion = FirmwareVersion.Substring(0, FirmwareVersion.LastIndexOf("."));
            }

            // get device name size
            if (isTruncated(data, index, 1))
            {
                return;
            }
            Message += data[index].ToString("X02");
            var maxD = data[index++];

            // get device name
            maxIndex = index + maxD;            
            // The name is bounded by the caller's length, the declared size and the array length
            // together, so a short name field is read as far as it goes instead of being rejected.
            while( index < length && index < maxIndex && index < data.Length)
            {
                Message += data[index].ToString("X02");
                DeviceName = DeviceName + (Char)data[index++];
            }

            var properties = IpAddress+", "+MacAddress+", "+DeviceName+", "+FirmwareVersion+", "+ProductId+", "+HardwareProfile;
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, CommonLibrary.Debugging.TraceEventType_Hexdump, className + methodName + ": properties: " + properties);

            // cache the response
            Data = new Byte[data.Length];
            // Only a reply that parses all the way to the name is copied into Data. The whole
            // input array is kept, whatever the length argument says.
            Buffer.BlockCopy(data, 0, Data, 0, Data.Length);
        }

        /// <summary>
        /// Initializes an instance of the <see cref="DiscoveryResponse" /> class.
        /// </summary>
        /// <param name="macAddress">The mac address.</param>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="firmwareVersion">The firmware version.</param>
        public DiscoveryResponse( String macAddress, String ipAddress, String deviceName, String firmwareVersion, DiscoveryDeviceType deviceType = DiscoveryDeviceType.Ixvilix_Unknown, String productId = "0105", String hardwareProfile = "03600E00") : base(ipAddress, deviceName, macAddress)
        {
            const String methodName = "::DiscoveryResponse(macAddress, ipAddress, deviceName, deviceType, firmwareVersion, productId, hardwareProfile)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);
            
            // The fixed 100-byte buffer has to hold the header, MAC, IP, both fixed fields, the
            // firmware and a name of up to 15 characters. With default arguments this adds up to
            // about 54 bytes.
            Byte[] buffer = new Byte[100];
            int index = 0;
            
            // write discovery response data buffer header
            while (index < DISCOVERY_RESPONSE_DATA_HEADER.Length)
            {
                buffer[index] = DISCOVERY_RESPONSE_DATA_HEADER[index++];
            }

            // write mac address based on this instance's MacAddress class property
            MacAddress = macAddress;
            int maxIndex = index + macAddressLength;
            var macAddressBytes = macAddress.Split(':');
            // The MAC text is expected to have six colon-separated hex pairs. More pairs run past
            // the reserved space, because maxIndex is not checked here.
            foreach( String macByte in macAddressBytes)
            {
                buffer[index++] = CommonLibrary.CommonUtilities.HexTextToByte(macByte);
            }

            // write ip address based on the parameter:ipAddress
            IpAddress = ipAddress;
            maxIndex = index + ipAddressLength;
            // GetAddressBytes on an IPv4 address gives the four bytes the parser expects. An IPv6
            // address would write 16 bytes.
            var address = IPAddress.Parse(ipAddress);
            foreach (Byte quad in address.GetAddressBytes())
            {
                buffer[index++] = quad;
            }

            // write product id size
            ProductId = productId;
            // The product id field is always written with a size of 2 bytes and padded with zeros
            // when the hex text is shorter.
            byte len = 0x2;
            buffer[index++] = len;
            maxIndex = len + index;

            // write product id
            var idBytes = CommonLibrary.CommonUtilities.HexTextToBytes(ProductId);
            for (int i = 0; i < idBytes.Length; i++)
            {
                buffer[index++] = idBytes[i];
            }
            while (index < maxIndex)
            {
                buffer[index++] = 0;
            }

            // write hardware profile size
            HardwareProfile = hardwareProfile;
            len = 0x4;
            buffer[index++] = len;
            maxIndex = len + index;

            // write hardware type/profile
            idBytes = CommonLibrary.CommonUtilities.HexTextToBytes(HardwareProfile);
            for (int i = 0; i < idBytes.Length; i++)
            {
                buffer[index++] = idBytes[i];
            }
            while (index < maxIndex)
            {
                buffer[index++] = 0;
            }

            // write device type byte, hardware type is based on the device type.
            DeviceType = deviceType;
            // The device type overwrites the second to last hardware profile byte, matching where
            // the parser reads it.
            buffer[index - 2] = (Byte)DeviceType;
            DeviceDescription = DeviceType.ToString().Replace('_', ' ');
           
            HardwareType = DeviceType.ToString().Replace('_', ' ');

            // write firmware version size
            FirmwareVersion = firmwareVersion;

            if( FirmwareVersion.Contains("."))
            {
                String[] fwVer = firmwareVersion.Split('.');
                // At most three dotted parts are written, in reverse order, so "1.2.3" is stored
                // as bytes 03 02 01 and parses back to "1.2.3".
                Int32 maxJ = Math.Min(fwVer.Length, 3);
                buffer[index++] = (Byte)maxJ;
                for (Int32 j = maxJ - 1; j >= 0; j--)
                {
                    buffer[index++] = CommonLibrary.CommonUtilities.HexTextToByte(fwVer[j]);
                }
            }
            else
            {
                // When the firmware string has no dot, it is read as hex text and its bytes are
                // written in reverse order after a size byte.
                idBytes = CommonLibrary.CommonUtilities.HexTextToBytes(FirmwareVersion);
                buffer[index++] = (Byte)idBytes.Length;
                for (Int32 j = idBytes.Length - 1; j >= 0; j--)
                {
                    buffer[index++] = idBytes[j];
                }
            }                                    

            DeviceName = deviceName;
            
            // write device name size
            if (DeviceName.Length > 15)
            {
                // The name is cut to 15 characters, and each character is stored as one byte, so
                // characters above 255 lose their high bits.
                DeviceName = DeviceName.Substring(0, 15);
            }
            buffer[index++] = (Byte)DeviceName.Length;

            // write device name
            foreach (Char character in DeviceName)
            {
                buffer[index++] = (Byte)character;
            }

            // create buffer with only message content in it            
            Data = new byte[index];
            Buffer.BlockCopy(buffer, 0, Data, 0, index);

            // write message content
            Message = String.Empty;
            for (int i = 0; i < Data.Length; i++)
            {
                Message += Data[i].ToString("X02");
            }
         }

        /// <summary>
        /// Initializes the properties.
        /// </summary>
        protected internal override void InitializeProperties()
        {
            const String methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            base.InitializeProperties();

            HardwareProfile = String.Empty;
            ProductId = String.Empty;
            FirmwareVersion = String.Empty;
            Message = String.Empty;

            try
            {
                // If reading the defaults fails, the error is only logged and the base values are
                // kept.
                DeviceDescription = AudioStreamerLibrary.DataManager.Instance.SettingDefaultDeviceDescription;
                ControlPort = AudioStreamerLibrary.DataManager.Instance.SettingDefaultControlPort;
                StreamPort = AudioStreamerLibrary.DataManager.Instance.SettingDefaultStreamPort;
            }
            catch(Exception exception)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, CommonLibrary.Debugging.TraceEventType_Error, className + methodName + ": Error loading option settings: " + exception.ToString());
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determines whether the data holds fewer than count bytes from index on.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        private Boolean isTruncated(Byte[] data, Int32 index, Int32 count)
        {
            // This also returns true for a negative index or count, so a caller may pass a
            // computed length without checking it first.
            if (index >= 0 && count >= 0 && index + count <= data.Length)
            {
                return false;
            }

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Hexdump, "Truncated Telvotec Exstreamer Binary Discovery Protocol response: " + Message);
            return true;
        }

        #endregion
    }
}
