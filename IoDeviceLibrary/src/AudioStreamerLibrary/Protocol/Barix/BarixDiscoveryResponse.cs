using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using System.Net;
using System.Net.Sockets;

namespace AudioStreamerLibrary.Protocol.Barix
{
    /// <summary>
    /// this class represents the discovery response of a Barix device.
    /// It supports the Barix binary device discovery protocol.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixDiscoveryResponse : CommonLibrary.Protocol.DiscoveryResponse
    {
        private const string className = "BarixDiscoveryResponse";
        private const int macAddressLength = 6;
        private const int ipAddressLength = 4;
        /// <summary>
        /// Every valid response starts with these five bytes. The header check walks this array
        /// element by element, so its length sets how many bytes are consumed.
        /// </summary>
        public static byte[] DISCOVERY_RESPONSE_DATA_HEADER = new byte[] { 0x81, 0x88, 0x53, 0x81, 0x81};

        public string ProductId { get; private set; }

        public string HardwareProfile { get; private set; }

        public string HardwareType { get; private set; }

        // added BarixDeviceType to allow for easier control
        public BarixDeviceType barixDeviceType;

        /// <summary>
        /// Barix device type
        /// </summary>
        public BarixDeviceType BarixDeviceType {
            get {
                return this.barixDeviceType;
            }
            private set {
                // Setting the same type again returns early, so ControlPort changes only when the
                // type really changes.
                if (this.barixDeviceType == value)
                {
                    return;
                }

                this.barixDeviceType = value;

                // Only the three Barionet types move ControlPort to 12302. Every other type leaves
                // the port as it was.
                if (this.barixDeviceType == BarixDeviceType.Barionet_100
                    || this.barixDeviceType == BarixDeviceType.Barionet_200
                    || this.barixDeviceType == BarixDeviceType.Barionet_50)
                {
                    this.ControlPort = 12302;
                }
            }
        }

        public string FirmwareVersion { get; private set; }

        #region Constructors

        public BarixDiscoveryResponse()
        {
            string methodName = @"::BarixDiscoveryResponse()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        } // end BarixDiscoveryResponse constructor

        /// <summary>
        /// initializes an instance of a object.
        /// </summary>
        /// <remarks>
        /// the barix's discovery response is structured like this
        /// 
        /// uint8[5] = response header
        /// uint8[6] = mac address
        /// uint8[4] = ip address
        /// uint1    = product id length
        /// char[]   = product id
        /// uint1    = hardware version length
        /// char[]   = hardware version (holds the barix device type)
        /// uint1    = firmware version length
        /// char[]   = firmware version
        /// uint1    = barix device name length
        /// char[]   = barix device name
        /// 
        /// </remarks>
        /// <param name="ipAddress"></param>
        /// <param name="data"></param>
        /// <param name="length"></param>
        public BarixDiscoveryResponse(IPAddress ipAddress, byte[] data, int length)
        {
            string methodName = @"::BarixDiscoveryResponse(IPAddress, byte[], int)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Null and empty buffers throw. A buffer that is only too short is handled by the
            // truncation checks below.
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException("Invalid data");
            }

            // where from the buffer we are reading from
            int offset = 0;

            // the number of bytes of the response that may be read
            int end = Math.Min(length, data.Length);

            // process the barix header
            if (this.isTruncated(offset, DISCOVERY_RESPONSE_DATA_HEADER.Length, end, methodName))
            {
                // A truncated response is not treated as an error. The constructor returns and
                // keeps whatever properties were parsed so far.
                return;
            }
            for (int i = 0; i < DISCOVERY_RESPONSE_DATA_HEADER.Length; i++)
            {
                // Message collects the hex of every byte read, so each trace shows the response up
                // to the point where parsing stopped.
                this.Message += data[offset].ToString("X02");
                if (data[offset++] != DISCOVERY_RESPONSE_DATA_HEADER[i])
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, "Invalid Barix Exstreamer Binary Discovery Protocol response: " + this.Message);
                    // A header mismatch stops parsing before any address is read.
                    return;
                }
            }

            // process the mac address
            if (this.isTruncated(offset, macAddressLength + ipAddressLength, end, methodName))
            {
                return;
            }
            // The header used bytes 0 to 4, so the MAC is read from 5 to 10 and the IP from 11 to
            // 14. The product id length is then at 15.
            int imax = offset + macAddressLength;
            while (offset < imax)
            {
                // get the mac address
                this.MacAddress = this.MacAddress + data[offset].ToString("X02") + ":";
                this.Message = this.Message + data[offset++].ToString("X02");
            } // end while loop, mac address

            // strip off the tailing colon
            this.MacAddress = this.MacAddress.Remove(this.MacAddress.LastIndexOf(":"));

            imax = offset + ipAddressLength;
            while (offset < imax)
            {
                // get the ip address
                this.Message += data[offset].ToString("X02");
                this.IpAddress = this.IpAddress + data[offset++].ToString("D") + ".";
            } // end while loop, ip address

            // strip off the traiing dot
            this.IpAddress = this.IpAddress.Remove(this.IpAddress.LastIndexOf("."));

            // product id
            if (this.isTruncated(offset, 1, end, methodName))
            {
                return;
            }
            this.Message += data[offset].ToString("X02");
            // The length prefix is a single byte, so the product id holds 0 to 255 bytes.
            byte productIdLength = data[offset++];
            // offset + count must not pass end. A length of zero passes and leaves ProductId as it
            // was.
            if (this.isTruncated(offset, productIdLength, end, methodName))
            {
                return;
            }
            imax = productIdLength + offset;
            while (offset < imax)
            {
                this.Message += data[offset].ToString("X02");
                // The product id is kept as hex text, two digits per byte, not as characters.
                // Bytes 41 42 give 4142.
                this.ProductId = this.ProductId + data[offset++].ToString("X02");
            } // end while loop, product id

            // hardware profile
            if (this.isTruncated(offset, 1, end, methodName))
            {
                return;
            }
            this.Message += data[offset].ToString("X02");
            byte hardwareProflieLength = data[offset++];
            if (this.isTruncated(offset, hardwareProflieLength, end, methodName))
            {
                return;
            }
            // imax stays at the end of the hardware profile after this loop, and the device type
            // lookup below depends on it.
            imax = hardwareProflieLength + offset;
            while (offset < imax)
            {
                this.Message += data[offset].ToString("X02");
                // Like the product id, the hardware profile is hex text, two digits per byte.
                this.HardwareProfile = this.HardwareProfile + data[offset++].ToString("X02");
            } // end while loop, hardware profile

            // save the barix device type
            try {
                // The device type is the byte two before the end of the hardware profile field,
                // because imax still marks the first byte after that field here. A byte with no
                // matching enum name still casts without error, and its ToString then gives the
                // number as digits.
                this.BarixDeviceType = (BarixDeviceType)data[imax - 2];
                // Underscores in the enum name become spaces, so Barionet_100 reads Barionet 100.
                this.DeviceDescription = this.BarixDeviceType.ToString().Replace('_', ' ');
            }
            catch (Exception) {
                // On this path DeviceDescription keeps its earlier value. Only the type falls back
                // to unknown.
                this.BarixDeviceType = BarixDeviceType.unknown;
            }

            // HardwareType follows the type even when the unknown fallback was taken.
            this.HardwareType = this.BarixDeviceType.ToString().Replace('_', ' ');

            // get the firmware version
            if (this.isTruncated(offset, 1, end, methodName))
            {
                return;
            }
            this.Message += data[offset].ToString("X02");
            byte firmwareVersionLength = data[offset++];
            if (this.isTruncated(offset, firmwareVersionLength, end, methodName))
            {
                return;
            }
            imax = offset + firmwareVersionLength;
            // A new byte array starts zeroed, so the += below stores each byte unchanged.
            byte[] firmwareVersion = new Byte[firmwareVersionLength];
            int index = 0;
            while (offset < imax)
            {
                // get the firmware id
                this.Message += data[offset].ToString("X02");
                firmwareVersion[index++] += data[offset++];
            } // end while loop, firmware version

            index = firmwareVersion.Length - 1;
            while (index >= 0)
            {
                this.FirmwareVersion = this.FirmwareVersion + firmwareVersion[index--].ToString("X02");
            }

            // get device name
            if (this.isTruncated(offset, 1, end, methodName))
            {
                return;
            }
            this.Message += data[offset].ToString("X02");
            // The device name has no truncation check. The loop stops at end as well as at the
            // stated length, so a cut-off name is kept as far as it arrived.
            byte deviceNameLength = data[offset++];
            imax = offset + deviceNameLength;
            while ((offset < end) && (offset < imax))
            {
                this.Message += data[offset].ToString("X02");
                // Each byte becomes one char by its numeric value, so bytes above 127 map to the
                // Latin-1 code points of the same number.
                this.DeviceName = this.DeviceName + ((char)data[offset++]).ToString();
            } // end while loop, device name

            // trace the properties
            string propertiesTrace = this.IpAddress + ", "
                + this.MacAddress + ", "
                + this.DeviceName + ", "
                + this.FirmwareVersion + ", "
                + this.ProductId + ", "
                + this.HardwareProfile;
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": properties: " + propertiesTrace);
        }

        #endregion

        #region ProtectedInternalMethods

        /// <summary>
        /// load in the default parameters
        /// </summary>
        protected internal override void InitializeProperties()
        {
            string methodName = @"::InitializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // The base defaults are applied first, so the assignments below override them.
            base.InitializeProperties();

            this.HardwareProfile = string.Empty;
            this.ProductId = string.Empty;

            this.FirmwareVersion = string.Empty;
            this.Message = string.Empty;

            // load our configuration
            try {
                this.DeviceDescription = AudioStreamerLibrary.DataManager.Instance.SettingDefaultDeviceDescription;
                this.ControlPort = AudioStreamerLibrary.DataManager.Instance.SettingDefaultControlPort;
                this.StreamPort = AudioStreamerLibrary.DataManager.Instance.SettingDefaultStreamPort;
            }
            catch (Exception ex) {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error loading option settings: " + ex.ToString());
            }

        } // end method InitializeProperties

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Returns true, and traces the bytes read so far, when count bytes starting at offset
        /// would pass end. A count of zero is never truncated while offset is within end.
        /// </summary>
        private bool isTruncated(int offset, int count, int end, string methodName)
        {
            if (offset + count <= end)
            {
                return false;
            }
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": incomplete Barix Exstreamer Binary Discovery Protocol response: " + this.Message);
            return true;
        }

        #endregion

    }//end class BarixDiscoveryResponse

    #region Barix Extension Packet

    // beginning of TelvotecExtensionsType class
    // Barix ExstreamerBinary extension packets:
    // <?xml version="1.0" encoding="ISO-8859-1"?>
    // <TELVOTEC>
    //     <VERSION>1.0</VERSION>
    // 	    <CAPABILITIES>
    // 		    <BUFFER>0</BUFFER>
    // 		    <CONFIG>1</CONFIG>
    // 		    <DEVICEINFO>0</DEVICEINFO>
    // 		    <LRADEXTENSIONS>1</LRADEXTENSIONS>
    // 		    <VOLUME>0</VOLUME>
    // 	    </CAPABILITIES>
    // </TELVOTEC>
    [System.Xml.Serialization.XmlRootAttribute(XML_TELVOTEC, Namespace = "", IsNullable = false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecExtensionsType
    {
        /// <summary>
        /// Holds the TELVOTEC extension packet, which is a version string and the capability
        /// values. Both constructors start from an empty version and a fresh CapabilitiesType.
        /// </summary>
        private const string className = "TelvotecExtensionsType";
        private const string XML_TELVOTEC="TELVOTEC";
        private const string XML_VERSION="VERSION";
        private const string XML_CAPABILITIES="CAPABILITIES";
        private const string XML_BUFFER="BUFFER";
        private const string XML_CONFIG="CONFIG";
        private const string XML_DEVICEINFO="DEVICEINFO";
        private const string XML_LRADEXTENSIONS="LRADEXTENSIONS";
        private const string XML_VOLUME="VOLUME";

		[System.Xml.Serialization.XmlElement(XML_VERSION, IsNullable = true)]
		public string Version {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_CAPABILITIES, IsNullable = true)]
		public CapabilitiesType Capabilities {
			get;
			set;
		}
			
		#region Constructors

		// xmlserializer requires a parameterless constructor.  However
		// we must have the parameterless constructor return all the 
		// properties that we expect the client to use without constructing
		// one of the other specialized constructors.
		public TelvotecExtensionsType()
		{
			string methodName = @"::TelvotecExtensionsType()";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            this.initializeProperties();
		}

        /// <summary>
        /// deserialize our xml object
        /// </summary>
        /// <param name="xdoc"></param>
        public TelvotecExtensionsType(XDocument xdoc)
        {
            string methodName = @"::TelvotecExtensionsType(XDocument)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            XElement n = xdoc.Element(XML_TELVOTEC);
            // A document without a TELVOTEC root returns before initializeProperties, so Version
            // and Capabilities stay null.
            if (n == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": XML element not found: " + XML_TELVOTEC);
                return;
            }

            this.initializeProperties();
            // Elements are applied in document order, so a repeated element overwrites the earlier
            // value.
            foreach (XElement p in n.Elements())
            {
                switch (p.Name.LocalName)
                {
                    case XML_VERSION:
                        this.Version = p.Value;
                        break;
                    case XML_CAPABILITIES:
                        // Capability values are written into the CapabilitiesType created by
                        // initializeProperties, not into a new one.
                        foreach (XElement c in p.Elements())
                        {
                            switch (c.Name.LocalName)
                            {
                                case XML_BUFFER:
                                    this.Capabilities.Buffer = c.Value;
                                    break;
                                case XML_CONFIG:
                                    this.Capabilities.Config = c.Value;
                                    break;
                                case XML_DEVICEINFO:
                                    this.Capabilities.DeviceInfo = c.Value;
                                    break;
                                // LRADEXTENSIONS is stored in the TelvotecExtensions property.
                                case XML_LRADEXTENSIONS:
                                    this.Capabilities.TelvotecExtensions = c.Value;
                                    break;
                                case XML_VOLUME:
                                    this.Capabilities.Volume = c.Value;
                                    break;
                                default:
                                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": unknown XML element: " + c.Name.LocalName);
                                    break;
                            }//end switch statement
                        }//end foreach Capabilities
                        break;
                    // Unknown elements are traced and skipped rather than rejected.
                    default:
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": unknown XML element: " + p.Name.LocalName);
                        break;
                }//end switch statement
            }//end foreach
        }//end constructor TelvotecExtensionsType(XDocument)


        #endregion

        #region PublicMethods

        /// <summary>
        /// returns the object properties as a string
        /// </summary>
        /// <returns>String</returns>
		public override string ToString()
		{
			string methodName = @"::ToString";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			// Capabilities comes first in the output, then a comma and a space, then Version.
			return (
                this.Capabilities.ToString() + ", "
                + this.Version
                ); ;
		}

        /// <summary>
        /// performs an equals comparison between the instance and
        /// the object out a general object list.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>bool true if equal else false</returns>
        public override bool Equals(object obj)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (obj == null) {
                return (false);
            }

            // convert object into our type and return results of
            // strongly type comparison.
            TelvotecExtensionsType tmp = obj as TelvotecExtensionsType;
            if (tmp == null) {
                return (false);
            }

            return (this.equals(this, tmp));
        } // end method Equals

        /// <summary>
        /// performs a type comparison between the current instance 
        /// and the object passed in.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>bool true if equal else false</returns>
        public virtual bool Equals(TelvotecExtensionsType value)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value == null) {
                return (false);
            }

            return (this.equals(this, value));
        } // end method Equals

        /// <summary>
        /// returns the hash code of the current instance
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            string methodName = @"::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            return (base.GetHashCode());
        }

        /// <summary>
        /// Lists the values of this instance that differ from data, keyed by property name. A null
        /// data is compared with a default instance, so every non-default value is listed.
        /// </summary>
        public Hashtable GetDifferences(TelvotecExtensionsType data)
        {
            string methodName = @"::GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Hashtable h = new Hashtable();
            if (data == null) {
                data = new TelvotecExtensionsType();
            } // end if null

            if (this.Version != data.Version) {
                h.Add("Version", this.Version);
            }
            // A null Capabilities on this side adds nothing to the table.
            if (this.Capabilities != null) {
                Hashtable j = this.Capabilities.GetDifferences(data.Capabilities);
                if ((j != null) && (j.Count > 0)) {
                    // Capability differences are nested as a Hashtable of their own, and added
                    // only when not empty.
                    h.Add("Capabilities", j);
                }
            }
            return (h);
        } // end method getDifferences

        #endregion

        #region PrivateMethods

        private void initializeProperties()
        {
            string methodName = @"::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.Version = string.Empty;
            this.Capabilities = new CapabilitiesType();

        } // end method initializeProperties

        private bool equals(TelvotecExtensionsType a, TelvotecExtensionsType b)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // check for attribute equality    
            if (a == null && b == null) {
                // they are both null, and are therefore equal
                return (true);
            }
            else if (a == null || b == null) { 
                // one is null and the other isn't.
                return (false);
            }
            // Strings are compared by content with ==. Null and empty count as different.
            if (a.Version != b.Version) {
                return (false);
            }
            // Capabilities is compared through its own Equals.
            if (a.Capabilities.Equals(b.Capabilities) == false) {
                return (false);
            }
            return (true);
        }
        #endregion

    } // end class TelvotecExtensionsType

    // beginning of BufferType class

    // Barix ExstreamerBinary extension packets:

    // <?xml version="1.0" encoding="ISO-8859-1"?>
    // <BUFFER>1</buffer>
    [System.Xml.Serialization.XmlRootAttribute(XML_BUFFER, Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BufferType
    {
        private const string className = "BufferType";
        private const string XML_BUFFER = "BUFFER";

        #region Properties

        /// <summary>
        /// XmlText maps Buffer to the text content of the BUFFER element, as in
        /// &lt;BUFFER&gt;1&lt;/BUFFER&gt;.
        /// </summary>
        [System.Xml.Serialization.XmlText()]
        public string Buffer {
            get;
            set;
        }

        #endregion

        #region Constructors

        // xmlserializer requires a parameterless constructor.  However
        // we must have the parameterless constructor return all the 
        // properties that we expect the client to use without constructing
        // one of the other specialized constructors.
        public BufferType()
        {
            string methodName = @"::BufferType()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            this.initializeProperties();
        }

        /// <summary>
        /// deserialize our xml object
        /// </summary>
        /// <param name="xdoc"></param>
        public BufferType (XDocument xdoc)
        {
            string methodName = @"::BufferType(XDocument)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            XElement n = xdoc.Element(XML_BUFFER);
            // Without a BUFFER root the constructor returns before initializeProperties, so Buffer
            // stays null rather than empty.
            if (n == null) {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": XML element not found: " + XML_BUFFER);
                return;
            }
            this.initializeProperties();
            // Value joins all descendant text, so any markup nested inside BUFFER is flattened
            // into one string.
            this.Buffer = n.Value;

        } // end constructor BufferType(XDocument)

        #endregion

        #region PublicMethods

        /// <summary>
        /// returns the object properties as a string
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            string methodName = @"::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            return (this.Buffer);
        }

        #endregion

        #region PrivateMethods

        private void initializeProperties()
        {
            string methodName = @"::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.Buffer = string.Empty;
        } // end method initializeProperties

        #endregion

        } // end class BufferType


    #endregion

    #region Barix Extension Configuration Packet

    /// <summary>
    /// this class represents the barix extensions configuration packet
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(XML_CONFIGURATION, Namespace = "", IsNullable = false)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConfigType
    {
        /// <summary>
        /// Holds the configuration packet as one object per section. Each section reads its own
        /// element and reports its own differences.
        /// </summary>
        private const string className = "ConfigType";
        private const string XML_CONFIGURATION = "CONFIGURATION";
        private const string XML_NETWORK="NETWORK";
        private const string XML_STREAMING = "STREAMING";
        private const string XML_PRIORITY = "PRIORITY";
        private const string XML_AUDIO="AUDIO";
        private const string XML_MANAGEMENT="MANAGEMENT";
        private const string XML_SERIAL="SERIAL";
        private const string XML_CONTROL="CONTROL";
        private const string XML_IO = "IO";
        private const string XML_ADVANCED = "ADVANCED";
        private const string XML_SECURITY = "SECURITY";

        #region Properties

		[System.Xml.Serialization.XmlElement(XML_NETWORK, IsNullable = true)]
		public NetworkType Network {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_STREAMING, IsNullable = true)]
		public StreamingType Streaming {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_PRIORITY, IsNullable = true)]
		public PriorityType Priority {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_AUDIO, IsNullable = true)]
		public AudioType Audio {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_MANAGEMENT, IsNullable = true)]
		public ManagementType Management {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_SERIAL, IsNullable = true)]
		public SerialType Serial {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_CONTROL, IsNullable = true)]
		public ControlType Control {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_IO, IsNullable = true)]
		public IoType Io {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_ADVANCED, IsNullable = true)]
		public AdvancedType Advanced {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement(XML_SECURITY, IsNullable = true)]
		public SecurityType Security {
			get;
			set;
		}

        #endregion

        #region Constructors

        // xmlserializer requires a parameterless constructor.  However
		// we must have the parameterless constructor return all the 
		// properties that we expect the client to use without constructing
		// one of the other specialized constructors.
        public ConfigType()
		{
			string methodName = @"::ConfigType()";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            this.initializeProperties();
        }

        public ConfigType(XDocument xdoc)
        {
            string methodName = @"::ConfigType(XDocument)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            XElement n = xdoc.Element(XML_CONFIGURATION);
            // Without a CONFIGURATION root every section stays null.
            if (n == null) {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": XML element not found: " + XML_CONFIGURATION);
                return;
            }
            // The defaults are created first, so a section missing from the document keeps its
            // empty default instance.
            this.initializeProperties();
            // Each known section replaces its default with one built from that element. If a
            // section is repeated, the last one wins.
            foreach (XElement node in n.Elements())
            {
                switch (node.Name.LocalName)
                {
                    case XML_NETWORK:
                        this.Network = new NetworkType(node);
                        break;
                    case XML_STREAMING:
                        this.Streaming = new StreamingType(node);
                        break;
                    case XML_PRIORITY:
                        this.Priority = new PriorityType(node);
                        break;
                    case XML_AUDIO:
                        this.Audio = new AudioType(node);
                        break;
                    case XML_MANAGEMENT:
                        this.Management = new ManagementType(node);
                        break;
                    case XML_SERIAL:
                        this.Serial = new SerialType(node);
                        break;
                    case XML_CONTROL:
                        this.Control = new ControlType();
                        break;
                    case XML_IO:
                        this.Io = new IoType(node);
                        break;
                    case XML_ADVANCED:
                        this.Advanced = new AdvancedType(node);
                        break;
                    case XML_SECURITY:
                        this.Security = new SecurityType(node);
                        break;
                    default:
				        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": unknown XML element: " + node.Name.LocalName);
                        break;
                }//end swithc statement
            }//end forEach element
        }//end constructor ConfigType(XDocument)

        #endregion

        #region PublicMethods

        /// <summary>
        /// returns the object properties as a string
        /// </summary>
        /// <returns>String</returns>
		public override string ToString()
		{
			string methodName = @"::ToString";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			return (
                this.Network.ToString() + ","
                + this.Streaming.ToString() + ","
                + this.Priority.ToString() + ","
                + this.Audio.ToString() + ","
                + this.Management.ToString() + ","
                + this.Serial.ToString() + ","
                + this.Control.ToString() + ","
                + this.Io.ToString() + ","
                + this.Advanced.ToString() + ","
                + this.Security.ToString()
                );
		}

        /// <summary>
        /// performs an equals comparison between the instance and
        /// the object out of a general object list.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>bool true if equal else false</returns>
        public override bool Equals(object obj)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (obj == null) {
                return (false);
            }

            // convert object into our type and return results of
            // strongly type comparison.
            ConfigType tmp = obj as ConfigType;
            if (tmp == null) {
                return (false);
            }

            return (this.equals(this, tmp));
        } // end method Equals

        /// <summary>
        /// performs a type comparison between the current instance 
        /// and the object passed in.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>bool true if equal else false</returns>
        public virtual bool Equals(ConfigType value)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value == null) {
                return (false);
            }

            return (this.equals(this, value));
        } // end method Equals

        /// <summary>
        /// returns the hash code of the current instance
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            string methodName = @"::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            return (base.GetHashCode());
        }

        /// <summary>
        /// Each section's differences are added under the section name, and only when not empty. A
        /// null section on this side is skipped.
        /// </summary>
        public Hashtable GetDifferences(ConfigType data)
        {
            string methodName = @"::GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // A null data is replaced by a default instance, so the sections are compared against
            // empty defaults.
            Hashtable h = new Hashtable();
            if (data == null) {
                data = new ConfigType();
            } // end if null

            Hashtable d = null;
            if (this.Network != null) {
                d = this.Network.GetDifferences(data.Network);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Network", d);
                }
            }
            if (this.Streaming != null) {
                d = this.Streaming.GetDifferences(data.Streaming);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Streaming", d);
                }
            }
            if (this.Priority != null) {
                d = this.Priority.GetDifferences(data.Priority);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Priority", d);
                }
            }
            if (this.Audio != null) {
                d = this.Audio.GetDifferences(data.Audio);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Audio", d);
                }
            }
            if (this.Management != null) {
                d = this.Management.GetDifferences(data.Management);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Management", d);
                }
            }
            if (this.Serial != null) {
                d = this.Serial.GetDifferences(data.Serial);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Serial", d);
                }
            }
            if (this.Io != null) {
                d = this.Io.GetDifferences(data.Io);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Io", d);
                }
            }
            if (this.Advanced != null) {
                d = this.Advanced.GetDifferences(data.Advanced);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Advanced", d);
                }
            }
            if (this.Security != null) {
                d = this.Security.GetDifferences(data.Security);
                if ((d != null) && (d.Count > 0)) {
                    h.Add("Security", d);
                }
            }
            return (h);
        } // end method getDifferences

        #endregion

        #region PrivateMethods

        private void initializeProperties()
        {
            string methodName = @"::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Control is created here as well, so it is never null.
            this.Network = new NetworkType();
            this.Streaming = new StreamingType();
            this.Priority = new PriorityType();
            this.Audio = new AudioType();
            this.Management = new ManagementType();
            this.Serial = new SerialType();
            this.Control = new ControlType();
            this.Io = new IoType();
            this.Advanced = new AdvancedType();
            this.Security = new SecurityType();

        } // end method initializeProperties

        private bool equals(ConfigType a, ConfigType b)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // check for attribute equality    
            if (a == null && b == null) {
                // they are both null, and are therefore equal
                return (true);
            }
            else if (a == null || b == null) { 
                // one is null and the other isn't.
                return (false);
            }
            // A null section on a makes the pair unequal, even when the same section on b is null
            // too. A null section on b is left to the section type's Equals.
            if (a.Network == null || a.Network.Equals(b.Network) == false) {
                return (false);
            }
            if (a.Streaming == null || a.Streaming.Equals(b.Streaming)== false) {
                return (false);
            }
            if (a.Priority == null || a.Priority.Equals(b.Priority)== false) {
                return (false);
            }
            if (a.Audio == null || a.Audio.Equals(b.Audio) == false) {
                return (false);
            }
            if (a.Management == null || a.Management.Equals(b.Management) == false) {
                return (false);
            }
            if (a.Serial == null || a.Serial.Equals(b.Serial) == false) {
                return (false);
            }
            if (a.Io == null || a.Io.Equals(b.Io) == false) {
                return (false);
            }
            if (a.Advanced == null || a.Advanced.Equals(b.Advanced) == false) {
                return (false);
            }
            if (a.Security == null || a.Security.Equals(b.Security) == false) {
                return (false);
            }

            return (true);
        }

        #endregion

    } // end class ConfigType

    #endregion

    #region Barix Extension Configuration Protocol See Bug Id 1860 OBSOLETETE
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ConfigureDataType
	{
        private const string className = "ConfigureDataType";

        /// <summary>
        /// network configuration datagram
        /// 
        /// Supported format
        /// 
        /// static_network=192.168.10.100
        /// static_netmask=255.255.255.0
        /// static_gateway=192.168.10.1
        /// stream_decoder_addr=192.168.10.100
        /// stream_decoder_port=10110
        /// web_port=80
        /// url=http://192.168.10.50/cgi-bin/playlist_status.cgi
        /// url2=http://192.168.10.50/cgi-bin/play_next.cgi
        /// </summary>

        #region Properties

        public string DhcpHostName {
            get;
            protected set;
        }

        public string IpAddress {
            get;
            protected set;
        }

        public string IpGatewayAddress {
            get;
            protected set;
        }

        public string Netmask {
            get;
            protected set;
        }

        public int WebServerPort {
            get;
            protected set;
        }

        public string Url1 {
            get;
            protected set;
        }

        public string Url2 {
            get;
            protected set;
        }

        public string Url3 {
            get;
            protected set;
        }

        #endregion

        #region Constructors

        public ConfigureDataType()
		{
			string methodName = @"::ConfigureDataType()";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            this.initializeProperties();
        }

		/// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="dhcpHostName">Barix DHCP host name, this string must be between 0 and 32 in length and is commonly Barix-xxxxxx-Exs</param> 
        /// <param name="ipAddress">Barix static ip address, used only when host is not configured to accept DHCP</param> 
        /// <param name="ipGatewayAddress">Barix static gateway address, used only when host is not configured to accept DHCP</param> 
        /// <param name="netmask">Barix static netmask, used only when host is not configured to accept DHCP</param> 
        /// <param name="webServerPort">The default server port for the barix</param> 
        /// <param name="url1">Barix specific predefined url 1 we dont do much with these URLS</param> 
        /// <param name="url2">Barix specific predefined url 2 we dont do much with these URLS</param> 
        /// <param name="url3">Barix specific predefined url 3 we dont do much with these URLS</param> 
        public ConfigureDataType(string dhcpHostName, string ipAddress, string ipGatewayAddress, string netmask, int webServerPort, string url1, string url2, string url3)
        {
			string methodName = @"::ConfigureDataType(String, String, String, String, int, String, String, String)";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Defaults are applied before the arguments. A null argument therefore replaces the
            // empty-string default with null, and it then differs from a default instance in both
            // equals and GetDifferences.
            this.initializeProperties();

            this.DhcpHostName = dhcpHostName;
            this.IpAddress = ipAddress;
            this.IpGatewayAddress = ipGatewayAddress;
            this.Netmask = netmask;
            this.WebServerPort = webServerPort;
            this.Url1 = url1;
            this.Url2 = url2;
            this.Url3 = url3;
        }//end constructor ConfigureDataType

        #endregion

        #region PublicMethods

        /// <summary>
        /// performs an equals comparison between the instance and
        /// the object out a general object list.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>bool true if equal else false</returns>
        public override bool Equals(object obj)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (obj == null) {
                return (false);
            }

            // convert object into our type and return results of
            // strongly type comparison.
            ConfigureDataType tmp = obj as ConfigureDataType;
            if (tmp == null) {
                return (false);
            }

            return (this.equals(this, tmp));
        } // end method Equals

        /// <summary>
        /// performs a type comparison between the current instance 
        /// and the object passed in.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>bool true if equal else false</returns>
        public virtual bool Equals(ConfigureDataType value)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value == null) {
                return (false);
            }

            return (this.equals(this, value));
        } // end method Equals

        /// <summary>
        /// returns the hash code of the current instance
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            string methodName = @"::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            return (base.GetHashCode());
        }

        /// <summary>
        /// The listed values come from this instance. A null data is compared with a default
        /// instance, so every field that is not empty or zero is listed.
        /// </summary>
        public Hashtable GetDifferences(ConfigureDataType data)
        {
            string methodName = @"::GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Hashtable h = new Hashtable();
            if (data == null) {
                data = new ConfigureDataType();
            } // end if null

            if (this.DhcpHostName != data.DhcpHostName) {
                h.Add("DhcpHostName", this.DhcpHostName);
            }
            if (this.IpAddress != data.IpAddress) {
                h.Add("IpAddress", this.IpAddress);
            }
            if (this.IpGatewayAddress != data.IpGatewayAddress) {
                h.Add("IpGatewayAddress", this.IpGatewayAddress);
            }
            if (this.Netmask != data.Netmask) {
                h.Add("Netmask", this.Netmask);
            }
            if (this.WebServerPort != data.WebServerPort) {
                // The port is stored as text, so every value in this table is a string.
                h.Add("WebServerPort", this.WebServerPort.ToString());
            }
            if (this.Url1 != data.Url1) {
                h.Add("Url1", this.Url1);
            }
            if (this.Url2 != data.Url2) {
                h.Add("Url2", this.Url2);
            }
            if (this.Url3 != data.Url3) {
                h.Add("Url3", this.Url3);
            }
            return (h);
        } // end getDifferences

        #endregion

        #region PrivateMethods

        private void initializeProperties()
        {
            string methodName = @"::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Empty strings and zero form the baseline that GetDifferences uses when it is given
            // null.
            this.DhcpHostName = string.Empty;
            this.IpAddress = string.Empty;
            this.IpGatewayAddress = string.Empty;
            this.Netmask = string.Empty;
            this.WebServerPort = 0;
            this.Url1 = string.Empty;
            this.Url2 = string.Empty;
            this.Url3 = string.Empty;

        } // end method initializeProperties

        private bool equals(ConfigureDataType a, ConfigureDataType b)
        {
            string methodName = @"::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // check for attribute equality    
            if (a == null && b == null) {
                // they are both null, and are therefore equal
                return (true);
            }
            else if (a == null || b == null) { 
                // one is null and the other isn't.
                return (false);
            }
            // Strings are compared by content with ==. Null and empty count as different.
            if (a.DhcpHostName != b.DhcpHostName) {
                return (false);
            }
            if (a.IpAddress != b.IpAddress) {
                return (false);
            }
            if (a.IpGatewayAddress != b.IpGatewayAddress) {
                return (false);
            }
            if (a.Netmask != b.Netmask) {
                return (false);
            }
            if (a.WebServerPort != b.WebServerPort) {
                return (false);
            }
            if (a.Url1 != b.Url1) {
                return (false);
            }
            if (a.Url2 != b.Url2) {
                return (false);
            }
            if (a.Url3 != b.Url3) {
                return (false);
            }
            return (true);
        }
        #endregion

    }//end class ConfigureDataType
	#endregion
}//end AudioStreamerLibrary.Protocol.Barix
