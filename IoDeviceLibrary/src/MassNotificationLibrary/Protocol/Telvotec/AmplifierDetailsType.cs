/*
 * Extends GenericAmplifierDetailsType with an amplifier's ADC, GPI/GPO and MPU temperature
 * readings. WriteXml, ParseXml, ToHashtable, FromHashtable, initializeProperties and the private
 * equals each call the base version before handling their own fields, so base fields come first in
 * output and base defaults are set before local ones. The full constructor builds an instance from
 * raw values: it derives FwVersion and FaultDetail and wraps the ADC array in an AdcStatusType.
 * The copy constructor backs Clone. FaultString builds a one-line fault summary whose tail depends
 * on whether the fault is a temperature fault.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Contains TELVOTEC information returned from TELVOTEC controller.
    /// </summary>
    [ComVisible(false)]
    public class AmplifierDetailsType : GenericAmplifierDetailsType
    {
//*******************************************************************************
// constants
//*******************************************************************************

#region constants

        #region private constants

        private const String className = "AmplifierDetailsType";
        public const int SIGNATURE_LENGTH = 10;
        /// <summary>
        /// Element names and hashtable keys for the fields this class adds; base-class fields are
        /// written and read by the base under its own names.
        /// </summary>
        private const string XML_AdcChannels = "AdcChannels";
        private const string XML_AdcScaling = "AdcScaling";
        private const string XML_AdcStatus = "AdcStatus";
        private const string XML_GpiChannels = "GpiChannels";
        private const string XML_GpiStatus = "GpiStatus";
        private const string XML_GpoChannels = "GpoChannels";
        private const string XML_GpoValues = "GpoValues";
        private const string XML_MpuTemp = "MpuTemp";

        #endregion

#endregion

//*******************************************************************************
// properties
//*******************************************************************************

#region properties

        #region public properties

        [XmlElement(XML_AdcChannels, IsNullable = false)]
        public UInt16 AdcChannels
        {
            set;
            get;
        }

        [XmlElement(XML_AdcScaling, IsNullable = false)]
        public UInt16 AdcScaling
        {
            set;
            get;
        }

        [XmlElement(XML_AdcStatus, IsNullable = false)]
        public AdcStatusType AdcStatus
        {
            set;
            get;
        }

        [XmlElement(XML_GpiChannels, IsNullable = false)]
        public UInt16 GpiChannels
        {
            set;
            get;
        }

        [XmlElement(XML_GpiStatus, IsNullable = false)]
        public UInt16 GpiStatus
        {
            set;
            get;
        }

        [XmlElement(XML_GpoChannels, IsNullable = false)]
        public UInt16 GpoChannels
        {
            set;
            get;
        }

        [XmlElement(XML_GpoValues, IsNullable = false)]
        public UInt16 GpoValues
        {
            set;
            get;
        }

        /// <summary>
        /// MpuTemperature is written, parsed and keyed under "MpuTemp", not under the property
        /// name.
        /// </summary>
        [XmlElement(XML_MpuTemp, IsNullable = false)]
        public SByte MpuTemperature
        {
            set;
            get;
        }

        #endregion

#endregion

//*******************************************************************************
// public methods
//*******************************************************************************

#region methods

        #region constructor(s)

        /// <summary>
        /// Constructor.
        /// </summary>
        public AmplifierDetailsType()
            : base()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::AmplifierDetailsType()");

            // Sets base and local defaults, including a non-null AdcStatus.
            initializeProperties();
        }

        /// <summary>
        /// Constructors.
        /// </summary>
        public AmplifierDetailsType(Byte amplifierNumber, OperationalStatusType status, String signature,
            Byte fwVerMajor, Byte fwVerMinor, Byte fwVerRevision, Byte fwVerBuild,
            UInt16 fwFlags, SByte attenuation, Byte muteState, UInt16 adcChannels, UInt16 adcScaling, 
            UInt16[] adcStatus, UInt16 gpiChannels, UInt16 gpiStatus, UInt16 gpoChannels, UInt16 gpoValues,
            SByte mpuTemperature, SByte ampTemperature)
            : base()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::AmplifierDetailsType");
            
            // Defaults are applied first so that any base property not covered by the arguments
            // still has a defined value before the assignments below overwrite the rest.
            initializeProperties();
            
            this.AmplifierNumber = amplifierNumber;
            Status = status;
            Signature = signature;
            this.FwVerMajor = fwVerMajor;
            this.FwVerMinor = fwVerMinor;
            this.FwVerRevision = fwVerRevision;
            this.FwVerBuild = fwVerBuild;
            FwVersion = this.FwVerMajor.ToString() + "." + this.FwVerMinor.ToString() + "." +
                        this.FwVerRevision.ToString() + "." + this.FwVerBuild.ToString();
            // The raw firmware flag word is cast straight to the enum, so bit patterns with no
            // named member are kept as numeric values.
            FaultDetail = (AmplifierFaultFlagsValueType)fwFlags;
            this.Attenuation = attenuation;
            this.MuteState = muteState;
            this.AdcChannels = adcChannels;
            this.AdcScaling = adcScaling;
            // The raw ADC array and the scaling factor go to AdcStatusType together; AdcScaling is
            // also kept separately on this object.
            AdcStatus = new AdcStatusType(adcStatus, adcScaling);
            this.GpiChannels = gpiChannels;
            this.GpiStatus = gpiStatus;
            this.GpoChannels = gpoChannels;
            this.GpoValues = gpoValues;
            this.MpuTemperature = mpuTemperature;
            this.AmpTemperature = ampTemperature;
        }

        public AmplifierDetailsType(AmplifierDetailsType details)
            : base()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::AmplifierDetailsType(AmplifierDetailsType)");
            
            initializeProperties();

            // A null source leaves the instance with the defaults just set by initializeProperties
            // rather than throwing.
            if (details == null)
            {
                return;
            }

            this.AmplifierNumber = details.AmplifierNumber;
            Status = details.Status;
            Signature = details.Signature;
            // FwVersion is copied as text, not rebuilt from the four bytes, so the copy keeps
            // whatever string the source held.
            FwVersion = details.FwVersion;
            this.FwVerMajor = details.FwVerMajor;
            this.FwVerMinor = details.FwVerMinor;
            this.FwVerRevision = details.FwVerRevision;
            this.FwVerBuild = details.FwVerBuild;
            FaultDetail = details.FaultDetail;
            this.Attenuation = details.Attenuation;
            this.MuteState = details.MuteState;
            this.AdcChannels = details.AdcChannels;
            this.AdcScaling = details.AdcScaling;
            // A new AdcStatusType is built from the source's AdcStatus, so the copy holds its own
            // object instead of the source's reference.
            AdcStatus = new AdcStatusType(details.AdcStatus);
            this.GpiChannels = details.GpiChannels;
            this.GpiStatus = details.GpiStatus;
            this.GpoChannels = details.GpoChannels;
            this.GpoValues = details.GpoValues;
            this.MpuTemperature = details.MpuTemperature;
            this.AmpTemperature = details.AmpTemperature;
        }

        #endregion

        #region public methods

        public override string FaultString()
        {
            string fault = "Amp " + AmplifierNumber.ToString() +
                           ": Status: " + Status.ToString() +
                           ", FaultDetail: " + FaultDetail.ToString();

            // The test is exact equality: only a FaultDetail equal to TemperatureFault alone
            // reports the amp temperature. Any other value, including TemperatureFault combined
            // with other bits, reports the ADC status instead.
            if (FaultDetail == AmplifierFaultFlagsValueType.TemperatureFault)
            {
                fault = fault + ", Temp: " + AmpTemperature.ToString();
            }
            else
            {
                fault = fault + ", ADC: " + AdcStatus.ToString();
            }

            return fault;
        }

        public override GenericAmplifierDetailsType Clone()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Clone");

            // Cloning goes through the copy constructor, so the clone gets every field that
            // constructor copies, including a separately built AdcStatus.
            return new AmplifierDetailsType(this);
        }

        public override string ToString()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToString");

            return "Number: " + AmplifierNumber.ToString() +
                        ", Status: " + Status.ToString() +
                        ", Signature: " + Signature +
                        ", FwVersion: " + FwVersion +
                        ", FaultDetail: " + FaultDetail.ToString() +
                        ", Attenuation: " + Attenuation.ToString() +
                        ", MuteState: " + MuteState.ToString() +
                        ", AdcChannels: " + AdcChannels.ToString() +
                        ", AdcScaling: " + AdcScaling.ToString() +
                        ", AdcStatus: " + AdcStatus.ToString() +
                        ", GpiChannels: " + GpiChannels.ToString() +
                        ", GpiStatus: " + GpiStatus.ToString() +
                        ", GpoChannels: " + GpoChannels.ToString() +
                        ", GpoValues: " + GpoValues.ToString() +
                        ", MpuTemperature: " + MpuTemperature.ToString() +
                        ", AmpTemperature: " + AmpTemperature.ToString();
        }

        public override bool Equals(GenericAmplifierDetailsType value)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Equals");

            if (value == null)
            {
                return false;
            }

            // The as test makes any other GenericAmplifierDetailsType subtype compare unequal
            // instead of failing on the cast below.
            if (value as AmplifierDetailsType != null)
            {
                return equals(this, (AmplifierDetailsType)value);
            }

            return false;
        }

        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::WriteXml");

            // Base elements are written first, so this class's elements follow them inside
            // whatever element the caller opened.
            base.WriteXml(writer);

            WriteString(writer, XML_AdcChannels, AdcChannels.ToString());
            WriteString(writer, XML_AdcScaling, AdcScaling.ToString());

            // A null AdcStatus causes its wrapper element to be left out entirely rather than
            // written empty.
            if (AdcStatus != null)
            {
                writer.WriteStartElement(XML_AdcStatus);
                AdcStatus.WriteXml(writer);
                writer.WriteEndElement();
            }

            WriteString(writer, XML_GpiChannels, GpiChannels.ToString());
            WriteString(writer, XML_GpiStatus, GpiStatus.ToString());
            WriteString(writer, XML_GpoChannels, GpoChannels.ToString());
            WriteString(writer, XML_GpoValues, GpoValues.ToString());
            WriteString(writer, XML_MpuTemp, MpuTemperature.ToString());
        }

        #endregion

        #region protected methods

        protected override void ParseXml(XmlReader reader)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ParseXml");

            // Every element goes to the base parser first and then to this switch, so names the
            // base handles also reach this switch and end in its default branch.
            base.ParseXml(reader);

            String value = String.Empty;

            switch (reader.Name)
            {
            case XML_AdcChannels:
                value = GetXmlText(reader);
                // UInt16.Parse accepts 0 to 65535; non-numeric text or text outside that range
                // throws.
                AdcChannels = UInt16.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            case XML_AdcScaling:
                value = GetXmlText(reader);
                AdcScaling = UInt16.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            case XML_AdcStatus:
                // A new AdcStatusType replaces any existing one and reads its own nested content
                // from the reader, which is positioned on the AdcStatus element.
                AdcStatus = new AdcStatusType();
                AdcStatus.ReadXml( reader );
                break;
            case XML_GpiChannels:
                value = GetXmlText(reader);
                GpiChannels = UInt16.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            case XML_GpiStatus:
                value = GetXmlText(reader);
                GpiStatus = UInt16.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            case XML_GpoChannels:
                value = GetXmlText(reader);
                GpoChannels = UInt16.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            case XML_GpoValues:
                value = GetXmlText(reader);
                GpoValues = UInt16.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            case XML_MpuTemp:
                value = GetXmlText(reader);
                // SByte.Parse limits the MPU temperature to -128 through 127; e.g. "-5" is
                // accepted and "130" throws OverflowException.
                MpuTemperature = SByte.Parse(value);

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);

                break;
            default:
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::ParseXml: " + reader.Value + ": " + GetXmlText(reader));
                break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToHashtable");

            // Base entries go in first, and Hashtable.Add throws on a duplicate key, so none of
            // these names may match a base key.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_AdcChannels, AdcChannels);
            hashtable.Add(XML_AdcScaling, AdcScaling);
            
            if (AdcStatus != null)
            {
                // AdcStatus is nested as its own hashtable under one key, and FromHashtable
                // expects that nested Hashtable shape back.
                hashtable.Add( XML_AdcStatus, AdcStatus.ToHashtable() );
            }

            hashtable.Add(XML_GpiChannels, GpiChannels);
            hashtable.Add(XML_GpiStatus, GpiStatus);
            hashtable.Add(XML_GpoChannels, GpoChannels);
            hashtable.Add(XML_GpoValues, GpoValues);
            hashtable.Add(XML_MpuTemp, MpuTemperature);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::FromHashtable");

            // Each entry goes to the base handler first and then to this switch, so base keys also
            // fall to the default branch here.
            base.FromHashtable(entry);

            String key = (String)entry.Key;

            switch (key)
            {
            case XML_AdcChannels:
                // The value is unboxed as a double and then narrowed, so a boxed int throws
                // InvalidCastException; for example, 12.0 becomes 12 and 12.9 truncates to 12.
                AdcChannels = (UInt16)((double)entry.Value);
                break;
            case XML_AdcScaling:
                AdcScaling = (UInt16)((double)entry.Value);
                break;
            case XML_AdcStatus:
                // The old AdcStatus is replaced before the type check, so a non-Hashtable value
                // leaves a new default AdcStatus and only a warning.
                AdcStatus = new AdcStatusType();

                if (!(entry.Value is Hashtable))
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::FromHashtable");
                    break;
                }

                AdcStatus.FromHashtable((Hashtable)entry.Value);
                break;
            case XML_GpiChannels:
                GpiChannels = (UInt16)((double)entry.Value);
                break;
            case XML_GpiStatus:
                GpiStatus = (UInt16)((double)entry.Value);
                break;
            case XML_GpoChannels:
                GpoChannels = (UInt16)((double)entry.Value);
                break;
            case XML_GpoValues:
                GpoValues = (UInt16)((double)entry.Value);
                break;
            case XML_MpuTemp:
                // The same double-to-integer narrowing applies to the signed temperature; e.g.
                // -3.0 becomes -3.
                MpuTemperature = (SByte)((double)entry.Value);
                break;
            default:
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::FromHashtable");
                break;
            }
        }

        #endregion

        #region protected virtual methods

        protected override void initializeProperties()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::initializeProperties");

            // Base defaults are set before this class's own fields, and the constructors rely on
            // this to start from a complete default state.
            base.initializeProperties();

            AdcChannels = 0;
            AdcScaling = 0;
            // Starts as an empty AdcStatusType rather than null, so ToString and FaultString,
            // which call AdcStatus.ToString() directly, have an object after default construction.
            AdcStatus = new AdcStatusType();
            GpiChannels = 0;
            GpiStatus = 0;
            GpoChannels = 0;
            GpoValues = 0;
            MpuTemperature = 0;
        }

        #endregion

        #region private methods

        private bool equals( AmplifierDetailsType a, AmplifierDetailsType b )
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::equals");

            // A null on either side compares unequal, in line with the null check in Equals.
            if (a == null || b == null)
            {
                return false;
            }

            // Base fields are compared first, and any difference there returns false before the
            // local fields are checked.
            if (!base.equals(a, b))
            {
                return false;
            }

            if (a.AdcChannels != b.AdcChannels)
            {
                return false;
            }

            if (a.AdcScaling != b.AdcScaling)
            {
                return false;
            }

            if (a.GpiChannels != b.GpiChannels)
            {
                return false;
            }

            if (a.GpiStatus != b.GpiStatus)
            {
                return false;
            }

            if (a.GpoChannels != b.GpoChannels)
            {
                return false;
            }

            if (a.GpoValues != b.GpoValues)
            {
                return false;
            }

            if (a.MpuTemperature != b.MpuTemperature)
            {
                return false;
            }

            // AdcStatus is compared last: a null on this side matches only a null on the other
            // side, and when this side is non-null, AdcStatusType.Equals decides.
            if (a.AdcStatus == null && b.AdcStatus != null)
            {
                return false;
            }

            // Both null counts as a match, and every scalar field has already matched by this
            // point, so the whole comparison succeeds.
            if (a.AdcStatus == null && b.AdcStatus == null)
            {
                return true;
            }

            if (!a.AdcStatus.Equals(b.AdcStatus))
            {
                return false;
            }

            return true;
        }

        #endregion

        #endregion
    }
}
