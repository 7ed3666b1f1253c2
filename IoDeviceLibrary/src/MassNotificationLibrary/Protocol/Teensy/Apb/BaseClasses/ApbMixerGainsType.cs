/*
 * Holds seven byte gain levels (a master, four mixers, a USB input and an analog input) and
 * converts them to and from XML text and a hashtable form by overriding JsonSerializableBase
 * hooks. The constructor zeroes every gain through initializeProperties. WriteXml and ToHashtable
 * emit all seven under the XML_ name constants. ParseXml and FromHashtable each handle one element
 * or entry, set only the gain whose name matches, and trace unknown names. Clone copies each gain
 * into a new instance, and Equals treats two instances as equal when all seven gains match.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;
using MassNotificationLibrary.Protocol.Common;

namespace MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses
{
    /// <summary>
    /// The XmlSerializer root element takes this constant's value, "ApbMixerGains", and each
    /// property's XmlElement attribute reuses one of the name constants below.
    /// </summary>
    [XmlRoot( XML_AmpDetails )]
    [ComVisible(false)]
    public class ApbMixerGainsType : JsonSerializableBase, ITelvotecDto, ICloneable, IEquatable<ITelvotecDto>
    {
//*******************************************************************************
// constants
//*******************************************************************************

#region constants

        #region private constants
        
        private const String className = "ApbMixerGainsType";
        /// <summary>
        /// These names serve as the XML element names in WriteXml and ParseXml and as the keys in
        /// ToHashtable and FromHashtable, so changing one alters both formats at once.
        /// </summary>
        private const string XML_AmpDetails = "ApbMixerGains";
        private const string XML_Master = "Master";
        private const string XML_Mixer1 = "Mixer1";
        private const string XML_Mixer2 = "Mixer2";
        private const string XML_Mixer3 = "Mixer3";
        private const string XML_Mixer4 = "Mixer4";
        private const string XML_UsbInput = "UsbInput";
        private const string XML_AnalogInput = "AnalogInput";

        #endregion

#endregion

//*******************************************************************************
// properties
//*******************************************************************************

#region properties

        #region public properties

        [XmlElement( XML_Master, IsNullable = false )]
        public byte Master
        {
            set;
            get;
        }

        [XmlElement( XML_Mixer1, IsNullable = false )]
        public byte Mixer1
        {
            set;
            get;
        }

        [XmlElement( XML_Mixer2, IsNullable = false )]
        public byte Mixer2
        {
            set;
            get;
        }

        [XmlElement( XML_Mixer3, IsNullable = false )]
        public byte Mixer3
        {
            set;
            get;
        }

        [XmlElement( XML_Mixer4, IsNullable = false )]
        public byte Mixer4
        {
            set;
            get;
        }

        [XmlElement( XML_UsbInput, IsNullable = false )]
        public byte UsbInput
        {
            set;
            get;
        }

        [XmlElement( XML_AnalogInput, IsNullable = false )]
        public byte AnalogInput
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
        public ApbMixerGainsType()
            : base()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ApbMixerGainsType()");
            
            // Zeroes every gain, so a newly built instance starts from a known state before any
            // element or entry sets a value.
            initializeProperties();
        }


        #endregion

        #region public methods

        /// <summary>
        /// The new instance comes from the default constructor, which zeroes everything, and then
        /// each of the seven bytes is assigned from this one; since bytes are values, later changes
        /// to either object do not affect the other.
        /// </summary>
        public ApbMixerGainsType Clone()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Clone");

            return new ApbMixerGainsType()
            {
                Master = Master,
                Mixer1 = Mixer1,
                Mixer2 = Mixer2,
                Mixer3 = Mixer3,
                Mixer4 = Mixer4,
                UsbInput = UsbInput,
                AnalogInput = AnalogInput
            };
        }

        public override string ToString()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToString");

            // Output lists AnalogInput before UsbInput, the reverse of the property order; e.g.
            // all gains at 0 give "Master: 0, Mixer1: 0, Mixer2: 0, Mixer3: 0, Mixer4: 0,
            // AnalogInput: 0, UsbInput: 0".
            return  "Master: " + Master.ToString() +
                    ", Mixer1: " + Mixer1.ToString() +
                    ", Mixer2: " + Mixer2.ToString() +
                    ", Mixer3: " + Mixer3.ToString() +
                    ", Mixer4: " + Mixer4.ToString() +
                    ", AnalogInput: " + AnalogInput.ToString() +
                    ", UsbInput: " + UsbInput.ToString();
        }

        /// <summary>
        /// Explicit ICloneable implementation, so callers holding the interface get the same copy
        /// as the strongly typed Clone, returned as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Null or any other ITelvotecDto type compares unequal; only another ApbMixerGainsType is
        /// compared field by field.
        /// </summary>
        public bool Equals( ITelvotecDto other )
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Equals");

            if (other == null)
            {
                return false;
            }

            ApbMixerGainsType otherMixerGains = other as ApbMixerGainsType;

            if (otherMixerGains == null)
            {
                return false;
            }

            // The static type here is ApbMixerGainsType, so overload resolution picks
            // Equals(ApbMixerGainsType) below rather than re-entering this method.
            return Equals(otherMixerGains);
        }

        public virtual bool Equals(ApbMixerGainsType value)
        {
            // Equal only when all seven gains match byte for byte; a single differing mixer makes
            // the result false.
            return  Master == value.Master &&
                    Mixer1 == value.Mixer1 &&
                    Mixer2 == value.Mixer2 &&
                    Mixer3 == value.Mixer3 &&
                    Mixer4 == value.Mixer4 &&
                    UsbInput == value.UsbInput &&
                    AnalogInput == value.AnalogInput;
        }

        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::WriteXml");

            // Each gain is written as decimal text under its own element, e.g. Master 200 becomes
            // a Master element with text "200", which ParseXml reads back with byte.Parse.
            WriteString(writer, XML_Master, Master.ToString());
            WriteString(writer, XML_Mixer1, Mixer1.ToString());
            WriteString(writer, XML_Mixer2, Mixer2.ToString());
            WriteString(writer, XML_Mixer3, Mixer3.ToString());
            WriteString(writer, XML_Mixer4, Mixer4.ToString());
            WriteString(writer, XML_UsbInput, UsbInput.ToString());
            WriteString(writer, XML_AnalogInput, AnalogInput.ToString()); 
        }

        #endregion

        #region protected methods

        protected override void FromHashtable(DictionaryEntry entry)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::FromHashtable");

            // Entries are matched by string key; the cast throws if a key is not a string.
            string key = (string)entry.Key;
            
            switch( key )
            {
            case XML_Master:
                // Unboxing requires the value to be a boxed byte exactly; a boxed int or double
                // holding the same number throws InvalidCastException here.
                Master = (byte)entry.Value;
                break;
            case XML_Mixer1:
                Mixer1 = (byte)entry.Value;
                break;
            case XML_Mixer2:
                Mixer2 = (byte)entry.Value;
                break;
            case XML_Mixer3:
                Mixer3 = (byte)entry.Value;
                break;
            case XML_Mixer4:
                Mixer4 = (byte)entry.Value;
                break;
            case XML_UsbInput:
                UsbInput = (byte)entry.Value;
                break;
            case XML_AnalogInput:
                AnalogInput = (byte)entry.Value;
                break;
            default:
                // Unknown keys are traced and ignored, leaving the current gain values unchanged.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::FromHashtable: Unknown property: " + key);
                break;
            }
        }

        protected override void ParseXml(XmlReader reader)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ParseXml");

            // The text is read once up front for whichever element the reader is on, then
            // converted only if the element name matches a gain.
            string value = GetXmlText(reader);

            bool parsed = true;

            switch( reader.Name )
            {
            case XML_Master:
                // byte.Parse accepts only 0 to 255, so text such as "256" or "-1" throws
                // OverflowException instead of being clamped.
                Master = byte.Parse( value );
                break;
            case XML_Mixer1:
                Mixer1 = byte.Parse( value );
                break;
            case XML_Mixer2:
                Mixer2 = byte.Parse( value );
                break;
            case XML_Mixer3:
                Mixer3 = byte.Parse( value );
                break;
            case XML_Mixer4:
                Mixer4 = byte.Parse( value );
                break;
            case XML_UsbInput:
                UsbInput = byte.Parse( value );
                break;
            case XML_AnalogInput:
                AnalogInput = byte.Parse( value );
                break;
            default:
                parsed = false;

                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::ParseXml: " + reader.Value + ": " + GetXmlText(reader));
                break;
            }

            // parsed is false only when the default branch ran, so an unknown element also gets an
            // Information trace carrying its name and text.
            if (!parsed)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + value);
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToHashtable");

            // Hashtable.Add throws if a key already exists, so the table passed in must not
            // already hold any of these seven names.
            hashtable.Add(XML_Master, Master);
            hashtable.Add(XML_Mixer1, Mixer1);
            hashtable.Add(XML_Mixer2, Mixer2);
            hashtable.Add(XML_Mixer3, Mixer3);
            hashtable.Add(XML_Mixer4, Mixer4);
            hashtable.Add(XML_AnalogInput, AnalogInput);
            hashtable.Add(XML_UsbInput, UsbInput);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Initializes class objects.
        /// </summary>
        private void initializeProperties()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::initializeProperties");

            // required for deserialization of objects
            ReadXmlEndElementName = className;

            Master = 0;
            Mixer1 = 0;
            Mixer2 = 0;
            Mixer3 = 0;
            Mixer4 = 0;
            UsbInput = 0;
            AnalogInput = 0;
        }

        #endregion

        #endregion
    }
}
