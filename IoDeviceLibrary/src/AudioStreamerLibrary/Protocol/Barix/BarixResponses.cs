/*
 * Defines the device's XML reply bodies as classes that XmlSerializer can fill, each bound to one
 * root element by XmlRoot, which suits BarixResponse.DeserializeResponse because it needs those
 * roots and public parameterless constructors. CapabilitiesType maps the five child elements of
 * CAPABILITIES to string properties and adds value equality and a table of differing fields. The
 * other classes each map the text of one root element to a single string through XmlText. Each
 * single-value class can also be built from an XDocument, which reads the root text directly and
 * traces an error when the root has another name.
 */
using System;              // ArgumentNullException
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;  // XmlElement
using System.Collections;      // Hashtable()
using CommonLibrary;           // Debugging

namespace AudioStreamerLibrary.Protocol.Barix
{
    /// <summary>
    /// Capabilities reply. Each child element appears with attributes only, so each string property
    /// gets the element text, which is usually empty, and never the attribute values. Keep that in
    /// mind before relying on these fields.
    /// </summary>
    [XmlRoot("CAPABILITIES", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CapabilitiesType : ISerializable
    {
        /// <summary>
        /// Prefix of every trace message from this class; each method appends its own methodId to
        /// it.
        /// </summary>
        private const string className = "CapabilitiesType";

        private const string XML_CAPABILITIES = "CAPABILITIES";
        /// <summary>
        /// Element names for the XmlElement attributes below, which need compile-time constants.
        /// </summary>
        private const string XML_BUFFER = "BUFFER";
        private const string XML_CONFIG = "CONFIG";
        private const string XML_DEVICEINFO = "DEVICEINFO";
        private const string XML_LRADEXTENSIONS = "LRADEXTENSIONS";
        private const string XML_VOLUME = "VOLUME";

        /// <summary>
        /// IsNullable lets an element marked xsi:nil deserialize to null, and that null then counts
        /// as different from the empty default in equals and GetDifferences.
        /// </summary>
        [XmlElement(XML_BUFFER, IsNullable = true)]
        public string Buffer { get; set; }
        [XmlElement(XML_CONFIG, IsNullable = true)]
        public string Config { get; set; }
        [XmlElement(XML_DEVICEINFO, IsNullable = true)]
        public string DeviceInfo { get; set; }
        /// <summary>
        /// The XML tag is LRADEXTENSIONS even though the property is named TelvotecExtensions.
        /// </summary>
        [XmlElement(XML_LRADEXTENSIONS, IsNullable = true)]
        public string TelvotecExtensions { get; set; }
        [XmlElement(XML_VOLUME, IsNullable = true)]
        public string Volume { get; set; }

        // An example <CAPABILITIES>:
        //      <?xml version="1.0" encoding="UTF-8" ?>
        //      <CAPABILITIES>
        //          <BUFFER MAX="HIGH" SIZE="UNBOUNDED" />
        //          <CONFIG LOAD="1" SCRIPT="1" SAVE="1" RESET="1" CODEC="BACKPORT" />
        //          <DEVICEINFO CLIENTTYPE="LRADX" TONESREADY="1" LRADVERSION="1.4.0.9" CODECVERSION="3.0.0.3" />
        //          <LRADEXTENSIONS TONES="1" MUTING="0" SILENCE="1" INDIVIDUALSETUP="1" REPEAT="1" DEFINETONETEXT="1" HAZARDSYSTEM="1" FILTER="1" FILETONEUPLOAD="1" ONLINETRANSDUCERFD="1" BATTERYPRIO="1" COMPANDING="0" TTSSAMPLERATE="22050" />
        //      </CAPABILITIES>
        //      "HTTP/1.0 200 OK\r\nConnection:Close\r\nServer:Barix mx3\r\nDate:Wed, 03 June 2015 18:44:17 GMT\r\nContent-Type:text/xml\r\nContent-Length:312\r\n

        public CapabilitiesType()
        {
            string methodId = "::CapabilitiesType()";
            // Each member traces its entry at Verbose level before doing any work, with className
            // plus methodId as the text.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // XmlSerializer runs this constructor before it fills properties, so any child element
            // missing from the reply keeps the empty string set here.
            initializeProperties();
        }

        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Null and empty fields both print as nothing, so an all-default object gives ", , , ,
            // " and looks the same as one holding nulls.
            return Buffer + ", " + Config + ", " + DeviceInfo
                + ", " + TelvotecExtensions + ", " + Volume;
        }

        // ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            string methodId = "::GetObjectData";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            throw new System.NotImplementedException(className + methodId);
        }

        public override bool Equals(object obj)
        {
            string methodId = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Null, and any object that is not a CapabilitiesType or derived from it, gives false;
            // otherwise the five fields decide.
            if (obj == null)
            {
                return false;
            }

            CapabilitiesType data = obj as CapabilitiesType;

            if (data == null)
            {
                return false;
            }

            return equals(this, data);
        }

        /// <summary>
        /// Picked at compile time for typed arguments. It is virtual, but Equals(object) calls the
        /// private equals directly, so an override here does not change what Equals(object)
        /// returns.
        /// </summary>
        public virtual bool Equals(CapabilitiesType value)
        {
            string methodId = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// This returns the reference-based hash, so equal objects can still hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            string methodId = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            return base.GetHashCode();
        }

        /// <summary>
        /// Returns the fields whose value differs, holding this object's values and keyed by
        /// property name. A null argument is compared against empty defaults.
        /// </summary>
        public Hashtable GetDifferences(CapabilitiesType data)
        {
            string methodId = "::GetDifferences";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // A new table on each call; the keys are fixed property names, so Add never meets a
            // duplicate key.
            Hashtable differences = new Hashtable();
            // For example, with a null argument and Volume "5" here, the defaults hold "" in every
            // field, so only Volume appears, mapped to "5".
            if (data == null)
            {
                data = new CapabilitiesType();
            }

            // String != compares ordinally by value, so case matters and null differs from empty;
            // a null value is still added, since Hashtable accepts null values.
            if (Buffer != data.Buffer)
            {
                differences.Add("Buffer", Buffer);
            }

            if (Config != data.Config)
            {
                differences.Add("Config", Config);
            }

            if (DeviceInfo != data.DeviceInfo)
            {
                differences.Add("DeviceInfo", DeviceInfo);
            }

            if (TelvotecExtensions != data.TelvotecExtensions)
            {
                differences.Add("TelvotecExtensions", TelvotecExtensions);
            }

            if (Volume != data.Volume)
            {
                differences.Add("Volume", Volume);
            }

            return differences;
        }

        private void initializeProperties()
        {
            string methodId = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Empty strings rather than null let ToString, equals and GetDifferences work on plain
            // text for elements that the XML omitted.
            Buffer = string.Empty;
            Config = string.Empty;
            DeviceInfo = string.Empty;
            TelvotecExtensions = string.Empty;
            Volume = string.Empty;
        }

        /// <summary>
        /// Ordinal field-by-field comparison over all five properties.
        /// </summary>
        private bool equals(CapabilitiesType a, CapabilitiesType b)
        {
            string methodId = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // a is this at both call sites, so only the checks on b can decide; these tests
            // compare references because the class defines no == operator.
            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null) || (b == null))
            {
                return false;
            }

            // Fields are checked in declaration order and the first mismatch returns false; a new
            // property must be added both here and in GetDifferences.
            if (a.Buffer != b.Buffer)
            {
                return false;
            }

            if (a.Config != b.Config)
            {
                return false;
            }

            if (a.DeviceInfo != b.DeviceInfo)
            {
                return false;
            }

            if (a.TelvotecExtensions != b.TelvotecExtensions)
            {
                return false;
            }

            if (a.Volume != b.Volume)
            {
                return false;
            }

            return true;
        }
    }

    //
    //  VOLUME Response Element:  VOLUME
    //

    [XmlRoot("VOLUME", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class VolumeType
    {
        private const string className = "VolumeType";

        /// <summary>
        /// Used only by the XDocument constructor; XmlRoot repeats the name as a literal, so both
        /// must change together.
        /// </summary>
        private const string XML_VOLUME = "VOLUME";

        /// <summary>
        /// XmlText maps the root element's own text to this property, so
        /// &lt;VOLUME&gt;50&lt;/VOLUME&gt; deserializes to Volume "50".
        /// </summary>
        [XmlText]
        public string Volume { get; set; }

        public VolumeType()
        {
            string methodId = "::VolumeType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            initializeProperties();
        }

        /// <summary>
        /// If the root is missing, this returns before initializeProperties, so Volume stays null
        /// rather than empty.
        /// </summary>
        public VolumeType(XDocument xdoc)
        {
            string methodId = "::VolumeType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Element on an XDocument matches only the document root, by exact case-sensitive name
            // with no namespace; a null xdoc throws NullReferenceException here.
            XElement rootElement = xdoc.Element(XML_VOLUME);
            if (rootElement == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 0x0002,
                    className + methodId + ": XML element not found: VOLUME");
                return;
            }

            // Volume is set to empty and then overwritten by the element text, which is empty
            // rather than null for <VOLUME />.
            initializeProperties();

            Volume = rootElement.Value;
        }

        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Returns null when the XDocument constructor found no VOLUME root, so callers that
            // concatenate or compare must allow for that.
            return Volume;
        }

        private void initializeProperties()
        {
            string methodId = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Volume = string.Empty;
        }
    }

    //
    //  MUTE Response Element:  MUTE
    //

    [XmlRoot("MUTE", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MuteType
    {
        private const string className = "MuteType";

        private const string XML_MUTE = "MUTE";

        /// <summary>
        /// As with VOLUME, the text inside the MUTE root becomes this property, unparsed.
        /// </summary>
        [XmlText]
        public string Mute { get; set; }

        public MuteType()
        {
            string methodId = "::MuteType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Sets Mute directly instead of calling initializeProperties; the result is the same
            // empty default.
            Mute = string.Empty;
        }

        /// <summary>
        /// If the root is missing, Mute stays null, unlike the empty value the parameterless
        /// constructor sets.
        /// </summary>
        public MuteType(XDocument xdoc)
        {
            string methodId = "::MuteType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // A document whose root is named differently, even only in case, takes the error
            // branch.
            XElement rootElement = xdoc.Element(XML_MUTE);
            if (rootElement == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 0x0002,
                    className + methodId + ": XML element not found: MUTE");
                return;
            }

            initializeProperties();

            Mute = rootElement.Value;
        }

        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            return Mute;
        }

        private void initializeProperties()
        {
            string methodId = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Mute = string.Empty;
        }
    }

    //
    //  BALANCE Response Element:  BALANCE
    //

    [XmlRoot("BALANCE", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BalanceType
    {
        private const string className = "BalanceType";

        private const string XML_BALANCE = "BALANCE";

        /// <summary>
        /// Holds the BALANCE text as a string; nothing here parses it, so callers convert it and
        /// handle bad text themselves.
        /// </summary>
        [XmlText]
        public string Balance { get; set; }

        public BalanceType()
        {
            string methodId = "::BalanceType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Balance = string.Empty;
        }

        /// <summary>
        /// Unlike the VOLUME and MUTE readers, this one has no initializing step, so a missing root
        /// leaves Balance null and ToString returns null.
        /// </summary>
        public BalanceType(XDocument xdoc)
        {
            string methodId = "::BalanceType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            XElement rootElement = xdoc.Element(XML_BALANCE);
            if (rootElement == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 0x0002,
                    className + methodId + ": XML element not found: BALANCE");
                return;
            }

            // An element that is present but empty, as in <BALANCE />, gives an empty string, not
            // null.
            Balance = rootElement.Value;
        }

        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            return Balance;
        }
    }

    //
    //  BASS Response Element:  BASS
    //

    [XmlRoot("BASS", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BassType
    {
        private const string className = "BassType";

        private const string XML_BASS = "BASS";

        [XmlText]
        public string Bass { get; set; }

        public BassType()
        {
            string methodId = "::BassType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Bass = string.Empty;
        }

        /// <summary>
        /// Same pattern as BalanceType: on a missing root the error is traced and Bass stays null.
        /// </summary>
        public BassType(XDocument xdoc)
        {
            string methodId = "::BassType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            XElement rootElement = xdoc.Element(XML_BASS);
            if (rootElement == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 0x0002,
                    className + methodId + ": XML element not found: BASS");
                return;
            }

            Bass = rootElement.Value;
        }

        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            return Bass;
        }
    }

    //
    //  BYTES Response Element:  BYTES
    //

    [XmlRoot("BYTES", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FeedbackInBytesType
    {
        private const string className = "FeedbackInBytesType";

        private const string XML_BYTES = "BYTES";

        /// <summary>
        /// Holds the BYTES text as delivered; turning it into a number is left to the caller.
        /// </summary>
        [XmlText]
        public string FeedbackInBytes { get; set; }

        public FeedbackInBytesType()
        {
            string methodId = "::FeedbackInBytesType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            FeedbackInBytes = string.Empty;
        }

        /// <summary>
        /// A missing root leaves FeedbackInBytes null, because nothing here sets it to empty first.
        /// </summary>
        public FeedbackInBytesType(XDocument xdoc)
        {
            string methodId = "::FeedbackInBytesType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Value joins all descendant text, so any nested elements would be merged into a
            // single string.
            XElement rootElement = xdoc.Element(XML_BYTES);
            if (rootElement == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 0x0002,
                    className + methodId + ": XML element not found: BYTES");
                return;
            }

            FeedbackInBytes = rootElement.Value;
        }

        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // Returns the raw text, or null after an XDocument read that found no BYTES root.
            return FeedbackInBytes;
        }
    }
}
