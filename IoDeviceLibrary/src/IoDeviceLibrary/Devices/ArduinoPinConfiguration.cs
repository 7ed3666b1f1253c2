/*
 * Holds one Arduino pin's number, mode and option text, and carries them through two formats: XML,
 * where WriteXml emits three elements and ParseXml fills the matching property from each element
 * by name, and a Hashtable form, where ToHashtable adds three keyed entries and FromHashtable sets
 * one property per entry. Equals, GetHashCode and ToString all work from the same three
 * properties. Every member logs a verbose trace event with the class and method name before doing
 * its work.
 */
using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    [ComVisible(false)]
    public class ArduinoPinConfiguration : JsonSerializableBase
    {
        /// <summary>
        /// The numeric values are what WriteXml stores for Mode and what ParseXml and FromHashtable
        /// cast back, so renumbering a member changes the meaning of saved data; NONE (-1) marks an
        /// unset mode.
        /// </summary>
        public enum PinMode
        {
            INPUT = 0,
            OUTPUT = 1,
            ANALOG = 2,
            PWM = 3,
            SERVO = 4,
            NONE = -1
        }

        public const string className = nameof(ArduinoPinConfiguration);
        /// <summary>
        /// These three names serve both as XML element names and as Hashtable keys, so the two
        /// formats share them.
        /// </summary>
        private const string XML_Number = "Number";
        private const string XML_Mode = "Mode";
        private const string XML_Option = "Option";

        /*********************************************************************
         * Property Number
         * ******************************************************************/
        [XmlElement(XML_Number, IsNullable = false)]
        public int Number
        { get; set; }

        /*********************************************************************
         * Property Mode
         * ******************************************************************/
        [XmlElement(XML_Mode, IsNullable = false)]
        public PinMode Mode
        { get; set; }

        /*********************************************************************
         * Property Option
         * ******************************************************************/
        [XmlElement(XML_Option, IsNullable = false)]
        public string Option
        { get; set; }

        /*********************************************************************
         * ArduinoPinConfiguration
         * ******************************************************************/
        public ArduinoPinConfiguration()
        {
            string methodName = $"::{nameof(ArduinoPinConfiguration)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Number -1 and Mode NONE mark a pin not yet configured; ToString on this object gives
            // "ArduinoPinConfiguration: -1,NONE,".
            Number = -1;
            Mode = PinMode.NONE;
            Option = String.Empty;
            ReadXmlEndElementName = className;
        }

        /*********************************************************************
         * ArduinoPinConfiguration
         * ******************************************************************/
        public ArduinoPinConfiguration(int pinNumber, PinMode configuration, string option)
        {
            string methodName = $"::{nameof(ArduinoPinConfiguration)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Values are stored as given with no range check; a null option stays null, which
            // Equals treats as equal only to another null Option.
            Number = pinNumber;
            Mode = configuration;
            Option = option;
            ReadXmlEndElementName = className;
        }

        /*********************************************************************
         * Equals
         * ******************************************************************/
        /// <summary>
        /// Similar To
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = $"::{nameof(Equals)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any other type, so comparing against an unrelated object
            // returns false rather than throwing.
            ArduinoPinConfiguration other = obj as ArduinoPinConfiguration;

            if (other == null)
            {
                return false;
            }

            // String inequality compares characters ordinally and case-sensitively, so options "a"
            // and "A" differ.
            if(other.Option != this.Option)
            {
                return false;
            }

            if (other.Mode != this.Mode)
            {
                return false;
            }

            if (other.Number != this.Number)
            {
                return false;
            }

            return true;
        }

        /*********************************************************************
         * GetHashCode
         * ******************************************************************/
        public override int GetHashCode()
        {
            // For Number 13, Mode OUTPUT and a null Option the result is (13*31+1)*31+0 = 12524;
            // unchecked lets large Numbers wrap instead of throwing in a checked build.
            string methodName = $"::{nameof(GetHashCode)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Built from Number, Mode and Option, the same fields Equals compares.
            return unchecked(((Number * 31) + (int)Mode) * 31 + (Option?.GetHashCode() ?? 0));
        }
        /*********************************************************************
         * ToString
         * ******************************************************************/
        public override string ToString()
        {
            string methodName = $"::{nameof(ToString)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Mode prints by enum name, so pin 9 in PWM mode with option "x" gives
            // "ArduinoPinConfiguration: 9,PWM,x".
            return ("ArduinoPinConfiguration: " + Number.ToString() + "," + this.Mode.ToString() + "," + this.Option);
        }

        /*********************************************************************
         * Serializer
         * ******************************************************************/
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = $"::{nameof(WriteXml)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            WriteString(writer, XML_Number, this.Number.ToString());
            // Mode is written as its number, not its name, so PWM becomes "3", matching the
            // Int32.Parse in ParseXml.
            WriteString(writer, XML_Mode, ((int)this.Mode).ToString());
            WriteString(writer, XML_Option, this.Option);
        }

        /*********************************************************************
         * ParseXml
         * ******************************************************************/
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = $"::{nameof(ParseXml)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string xmlString = string.Empty;

            // Dispatch is on the current element's name; elements other than the three known ones
            // are ignored and leave the properties unchanged.
            switch (reader.Name)
            {
                case XML_Number:
                    xmlString = GetXmlText(reader);
                    // Int32.Parse throws FormatException on non-numeric text and OverflowException
                    // beyond the int range.
                    this.Number = Int32.Parse(xmlString);

                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + xmlString);
                    break;

                case XML_Mode:
                    xmlString = GetXmlText(reader);
                    // The cast does not check the value, so text such as "7" yields a PinMode with
                    // no named member instead of an error.
                    this.Mode = (PinMode)Int32.Parse(xmlString);

                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + xmlString);
                    break;

                case XML_Option:
                    this.Option = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + this.Option);
                    break;

                default:
                    break;
            }
        }

        /*********************************************************************
         * ToHashtable
         * ******************************************************************/
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = $"::{nameof(ToHashtable)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Hashtable.Add throws ArgumentException if a key is already present, so the table
            // passed in must not hold these keys yet; Mode goes in as the enum value itself.
            hashtable.Add(XML_Number, this.Number);
            hashtable.Add(XML_Mode, this.Mode);
            hashtable.Add(XML_Option, this.Option);
        }

        /*********************************************************************
         * FromHashtable
         * ******************************************************************/
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = $"::{nameof(FromHashtable)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // One entry is handled per call; a non-string key makes this cast throw
            // InvalidCastException.
            string key = (string)entry.Key;

            switch (key)
            {
                case XML_Number:
                    // The boxed value must be a double, since unboxing it straight to int, or from
                    // another type, throws InvalidCastException; the int conversion truncates
                    // toward zero, so 3.0 gives 3 and 2.7 gives 2.
                    this.Number = (int)(double)entry.Value;
                    break;

                case XML_Mode:
                    // A value of 4.0 becomes 4 and so SERVO; numbers outside the enum convert
                    // without error.
                    this.Mode = (PinMode)((int)(double)entry.Value);
                    break;

                case XML_Option:
                    this.Option = (string)entry.Value;
                    break;

                default:
                    break;
            }
        }
    }
}
