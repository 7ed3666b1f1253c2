using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Resources;
using System.Xml;
using System.Xml.Serialization;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// 
    /// </summary>    
    [XmlRootAttribute(XML_AmpDetails)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class GenericAmplifierDetailsType : JsonSerializableBase
    {
        #region Private Constants

        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "AmplifierDetailsType";

        #endregion

        #region Protected Constants

        /// <summary>
        /// The XML amplifier details
        /// </summary>
        private const String XML_AmpDetails = "AmpDetails";

        /// <summary>
        /// The XML amplifier number
        /// </summary>
        private const string XML_AmpNumber = "AmpNumber";

        /// <summary>
        /// The XML status
        /// </summary>
        private const String XML_Status = "Status";

        /// <summary>
        /// The XML signature
        /// </summary>
        private const String XML_Signature = "Signature";

        /// <summary>
        /// The XML firmware version
        /// </summary>
        private const String XML_FwVersion = "FwVersion";

        /// <summary>
        /// The XML fault detail
        /// </summary>
        private const String XML_FaultDetail = "FaultDetail";

        /// <summary>
        /// The XML attenuation
        /// </summary>
        private const String XML_Attenuation = "Attenuation";

        /// <summary>
        /// The XML mute on
        /// </summary>
        private const String XML_MuteOn = "MuteOn";

        /// <summary>
        /// The XML amplifier temperature
        /// </summary>
        private const String XML_AmpTemp = "AmpTemp";

        #endregion

        #region Public Methods

        /// <summary>
        /// HTML-encoded string representation of a fault value
        /// Example "None (&#x21e8;Inactive)"
        /// </summary>
        /// <returns></returns>
        public abstract String FaultString();

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public abstract GenericAmplifierDetailsType Clone();

        /// <summary>
        /// Determines if they are equivalent.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public abstract Boolean Equals(GenericAmplifierDetailsType value);

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the amplifier number.
        /// </summary>
        /// <value>
        /// The amplifier number.
        /// </value>
        [XmlElementAttribute(XML_AmpNumber, IsNullable = false)]
        public Byte AmplifierNumber { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [XmlElementAttribute(XML_Status, IsNullable = false)]
        public OperationalStatusType Status { get; set; }

        /// <summary>
        /// Gets or sets the signature.
        /// </summary>
        /// <value>
        /// The signature.
        /// </value>
        [XmlElementAttribute(XML_Signature, IsNullable = false)]
        public String Signature { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        [XmlElementAttribute(XML_FwVersion, IsNullable = false)]
        public String FwVersion { get; set; }

        /// <summary>
        /// Gets or sets the firmware ver major.
        /// </summary>
        /// <value>
        /// The firmware ver major.
        /// </value>
        [XmlIgnore()]
        public Byte FwVerMajor { get; set; }

        /// <summary>
        /// Gets or sets the firmware ver minor.
        /// </summary>
        /// <value>
        /// The firmware ver minor.
        /// </value>
        [XmlIgnore()]
        public Byte FwVerMinor { get; set; }

        /// <summary>
        /// Gets or sets the firmware ver revision.
        /// </summary>
        /// <value>
        /// The firmware ver revision.
        /// </value>
        [XmlIgnore()]
        public Byte FwVerRevision { get; set; }

        /// <summary>
        /// Gets or sets the firmware ver build.
        /// </summary>
        /// <value>
        /// The firmware ver build.
        /// </value>
        [XmlIgnore()]
        public Byte FwVerBuild { get; set; }

        /// <summary>
        /// Gets or sets the fault detail.
        /// </summary>
        /// <value>
        /// The fault detail.
        /// </value>
        [XmlElementAttribute(XML_FaultDetail, IsNullable = false)]
        public AmplifierFaultFlagsValueType FaultDetail { get; set; }

        /// <summary>
        /// Gets or sets the attenuation.
        /// </summary>
        /// <value>
        /// The attenuation.
        /// </value>
        [XmlElementAttribute(XML_Attenuation, IsNullable = false)]
        public SByte Attenuation { get; set; }

        /// <summary>
        /// Gets or sets the state of the mute.
        /// </summary>
        /// <value>
        /// The state of the mute.
        /// </value>
        [XmlElementAttribute(XML_MuteOn, IsNullable = false)]
        public Byte MuteState { get; set; }

        /// <summary>
        /// Gets or sets the amp temperature.
        /// </summary>
        /// <value>
        /// The temperature of the amp.
        /// </value>
        [XmlElementAttribute(XML_AmpTemp, IsNullable = false)]
        public SByte AmpTemperature { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes an instance of the <see cref="GenericAmplifierDetailsType" /> class.
        /// </summary>
        public GenericAmplifierDetailsType () : base()
        {
	        const String methodName = "::AmplifierDetailsType()";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);
	
            // This is a virtual call from the constructor, so a derived override runs before the
            // derived constructor body has run.
            initializeProperties();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override String ToString()
        {
	        const String methodName = "::ToString";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);
     
            return "Number: " + AmplifierNumber.ToString() +
                    ", Status: " + Status.ToString() +
                    ", Signature: " + Signature +
                    ", FwVersion: " + FwVersion +
                    ", FaultDetail: " + FaultDetail.ToString() +
                    ", Attenuation: " + Attenuation.ToString() +
                    ", MuteState: " + MuteState.ToString() +
                    ", AmpTemperature: " + AmpTemperature.ToString();
        }

        /// <summary>
        /// Determines if they are equivalent.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public override Boolean Equals(Object obj)
        {
	        const String methodName = "::Equals";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            if (obj == null)
            {
                return false;
            }

            GenericAmplifierDetailsType type = obj as GenericAmplifierDetailsType;
            if( type == null)
            {
                return false;
            }

            return equals(this, type);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
	        const String methodName = "::GetHashCode";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            // The hash comes from fields compared in equals, so two equal instances hash alike.
            return AmplifierNumber.GetHashCode() ^ (((Byte)Status) << 8);
        }

        /// <summary>
        /// Converts an object into its XML representation
        /// </summary>
        /// <param name="writer">The stream to which the object is serialized.</param>
        public override void WriteXml(XmlWriter writer)
        {
	        const String methodName = "::WriteXml";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            WriteString(writer, XML_AmpNumber, AmplifierNumber.ToString());
            // Status and FaultDetail are written as their numeric values, and ParseXml reads them
            // back through Byte.Parse and UInt16.Parse.
            WriteString(writer, XML_Status, ((Byte)Status).ToString());
            WriteString(writer, XML_Signature, Signature);
            WriteString(writer, XML_FwVersion, FwVersion);
            WriteString(writer, XML_FaultDetail, ((UInt16)FaultDetail).ToString());
            WriteString(writer, XML_Attenuation, Attenuation.ToString());
            WriteString(writer, XML_MuteOn, MuteState.ToString());
            WriteString(writer, XML_AmpTemp, AmpTemperature.ToString());
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reads well-formed xml and parses thru the output object properying assigning the read values.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ParseXml(XmlReader reader)
        {
            const String methodName = "::ParseXml";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            String xmlString = String.Empty;

            switch (reader.Name)
            {
                case XML_AmpNumber:
                {
                    xmlString = GetXmlText(reader);
                    AmplifierNumber = Byte.Parse(xmlString);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name + ": " + xmlString);
                    break;
                }
                case XML_Status:
                {
                    xmlString = GetXmlText(reader);
                    Status = (OperationalStatusType)Byte.Parse(xmlString);
		            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name  + ": " + xmlString);
                    break;
                }
                case XML_Signature:
                {
                    Signature = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name + ": " + Signature);
                    break;
                }
		        case XML_FwVersion:
                {
                    FwVersion = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name + ": " + FwVersion);
                    break;
                }
                case XML_FaultDetail:
                {
                    xmlString = GetXmlText(reader);
                    // Unlike the other cases, this case writes no trace entry.
                    FaultDetail = (AmplifierFaultFlagsValueType)UInt16.Parse(xmlString);
                    break;
                }
                case XML_Attenuation:
                {
                        xmlString = GetXmlText(reader);
                        // Parse throws on text that is not a number or falls outside the -128 to
                        // 127 range. Nothing here catches the exception, so a malformed element
                        // stops the parse.
                        Attenuation = SByte.Parse(xmlString);
                        CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name + ": " + xmlString);
                        break;
                }
                case XML_MuteOn:
                {
                    xmlString = GetXmlText(reader);
                    MuteState = Byte.Parse(xmlString);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name + ": " + xmlString);
                    break;
                }
                case XML_AmpTemp:
                {
                    xmlString = GetXmlText(reader);
                    AmpTemperature = SByte.Parse(xmlString);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName + ": " + reader.Name + ": " + xmlString);
                    break;
                }
                default:
                {
                    // Unknown elements are still read through GetXmlText, so the reader moves past
                    // them.
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, CommonLibrary.Debugging.TraceEventType_Error, className + methodName + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
                }
            }
        }

        /// <summary>
        /// Aggregates this instance's (and/or descendant) properties into an existing <see cref="Hashtable"/> instance
        /// </summary>
        /// <param name="hashtable">The hashtable.</param>
        protected override void ToHashtable( Hashtable hashtable)
        {
            const String methodName = "::ToHashtable";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            // Add throws if the hashtable already holds one of these keys, so each instance may be
            // added to a given table only once.
            hashtable.Add(XML_AmpNumber, AmplifierNumber);
            // Status is stored as a string here, and FromHashtable accepts it as either a string
            // or a Double.
            hashtable.Add(XML_Status, ((Byte)Status).ToString());
            hashtable.Add(XML_Signature, Signature);
            hashtable.Add(XML_FwVersion, FwVersion);
            hashtable.Add(XML_FaultDetail, FaultDetail);
            hashtable.Add(XML_Attenuation, Attenuation);
            hashtable.Add(XML_MuteOn, MuteState);
            hashtable.Add(XML_AmpTemp, AmpTemperature);
        }

        /// <summary>
        /// Assigns this instance's (and/or descendant) properties based on the key/value pair in the <see cref="DictionaryEntry" />.
        /// </summary>
        /// <param name="entry">The entry.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String methodName = "::FromHashtable";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            var key = ((String)entry.Key);

            switch (key)
            {
                case XML_AmpNumber:
                {
                    // Numeric values are expected to arrive as Double, as a JSON number would. Any
                    // other boxed type throws an InvalidCastException.
                    AmplifierNumber = (Byte)((Double)entry.Value);
                    break;
                }
                case XML_Status:
                {
                    // The string is parsed, or the Double narrowed, to Byte and then converted to the enum.
                    Status = (OperationalStatusType)(entry.Value is String ? Byte.Parse((String)entry.Value) : (Byte)((Double)entry.Value));                    
                    break;
                }
                case XML_Signature:
                {
                    Signature = (String)entry.Value;
                    break;
                }
                case XML_FwVersion:
                {
                    FwVersion = (String)entry.Value;
                    break;
                }
                case XML_FaultDetail:
                {
                    FaultDetail = (AmplifierFaultFlagsValueType)((UInt16)((Double)entry.Value));
                    break;
                }
                case XML_Attenuation:
                {
                    Attenuation = (SByte)((Double)entry.Value);
                    break;
                }
                case XML_MuteOn:
                {
                    MuteState = (Byte)((Double)entry.Value);
                    break;
                }
                case XML_AmpTemp:
                {
                    AmpTemperature = (SByte)((Double)entry.Value);
                    break;
                }
                default:
                {
                    // Unknown keys are logged and ignored, and the key itself does not appear in
                    // the trace.
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, CommonLibrary.Debugging.TraceEventType_Error, className + methodName);
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes the properties.
        /// </summary>
        protected virtual void initializeProperties()
        {
            const String methodName = "::initializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            AmplifierNumber = 0;
            Status = OperationalStatusType.INACTIVE;
            Signature = String.Empty;
            FwVersion = String.Empty;
            FwVerMajor = 0;
            FwVerMinor = 0;
            FwVerRevision = 0;
            FwVerBuild = 0;
            FaultDetail = AmplifierFaultFlagsValueType.none;
            Attenuation = 0;
            MuteState = 0;
            AmpTemperature = 0;
        }

        /// <summary>
        /// Determines if they are equivalent.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns></returns>
        protected Boolean equals(GenericAmplifierDetailsType a, GenericAmplifierDetailsType b)
        {
            const String methodName = "::equals";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);

            // Two nulls count as equal, and a single null never equals anything.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.AmplifierNumber != b.AmplifierNumber)
            {
                return false;
            }
            else if (a.Status != b.Status)
            {
                return false;
            }
            else if (a.Signature != b.Signature)
            {
                return false;
            }
            else if (a.FwVersion != b.FwVersion ||
                    a.FwVerBuild != b.FwVerBuild ||
                    a.FwVerMajor != b.FwVerMajor ||
                    a.FwVerMinor != b.FwVerMinor ||
                    a.FwVerRevision != b.FwVerRevision )
            {
                return false;
            }
            else if (a.FaultDetail != b.FaultDetail)
            {
                return false;
            }
            else if (a.Attenuation != b.Attenuation)
            {
                return false;
            }
            else if (a.MuteState != b.MuteState)
            {
                return false;
            }
            else if (a.AmpTemperature != b.AmpTemperature)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
