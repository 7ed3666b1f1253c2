/*
 * Holds one ADC status reading as nine display strings, each a raw channel value turned into
 * volts, plus the raw array and the scaling bitmask that chose how each channel was converted. The
 * array constructor does the conversion once; after that the strings are the object's state.
 * WriteXml/ParseXml and ToHashtable/FromHashtable move AdcScaling and eight of the strings, but
 * not Temp or the raw array. Equals compares all nine strings, the mask and the raw array, while
 * GetHashCode hashes only VIn. Clone goes through the copy constructor, and every constructor
 * calls initializeProperties first so that no property starts null.
 */
namespace MassNotificationLibrary.Protocol.Telvotec
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The XML root element name is the same constant that ParseXml and WriteXml sit beside, so the
    /// root is "AdcStatus".
    /// </summary>
    [XmlRootAttribute(XML_AdcStatus), ComVisible(false)]
    public class AdcStatusType : CommonLibrary.Protocol.JSON.JsonSerializableBase
    {
        /// <summary>
        /// Prefixed to every trace message so log lines can be traced back to this type.
        /// </summary>
        const string className = "AdcStatusType";
        /// <summary>
        /// Size of the zero-filled raw array that initializeProperties creates, so a default or
        /// hashtable-built object has ten raw words even though none were ever received.
        /// </summary>
        public const int ADC_STATUS_LENGTH = 10;

        /// <summary>
        /// One bit per raw channel, in array order: bit n governs AdcStatus[n] in the array
        /// constructor. When a channel's bit is set, its raw value is doubled before the divide by
        /// 1000. Bits 9 to 15 are not checked anywhere.
        /// </summary>
        [Flags]
        public enum AdcScalingType : uint
        {
            VIn = 1 << 0,//0x00000001
            V5 = 1 << 1,//0x00000002
            V12 = 1 << 2,//0x00000004
            VAmp = 1 << 3,//0x00000008
            Temp = 1 << 4,//0x00000010
            AudioL = 1 << 5,//0x00000020
            Aref = 1 << 6,//0x00000040
            Amp1C = 1 << 7,//0x00000080
            Amp2C = 1 << 8,//0x00000100
            Reserved10 = 1 << 9,//0x00000200
            Reserved11 = 1 << 10,//0x00000400
            Reserved12 = 1 << 11,//0x00000800
            Reserved13 = 1 << 12,//0x00001000
            Reserved14 = 1 << 13,//0x00002000
            Reserved15 = 1 << 14,//0x00004000
            Reserved16 = 1 << 15,//0x00008000
        };

        /// <summary>
        /// Raw words as given to the array constructor; they are kept out of XML and hashtable
        /// output, so a deserialized object has only the zero-filled default array.
        /// </summary>
        [XmlIgnore]
        public UInt16[] AdcStatus { get; private set; }

        public const string XML_AdcStatus = "AdcStatus";
        private const string XML_AdcScaling = "AdcScaling";
        private const string XML_VIn = "VIn";
        private const string XML_V5 = "V5";
        private const string XML_V12 = "V12";
        private const string XML_VAmp = "VAmp";
        private const string XML_AudioL = "AudioL";
        private const string XML_Aref = "Aref";
        private const string XML_Amp1C = "Amp1C";
        private const string XML_Amp2C = "Amp2C";

        /// <summary>
        /// Bitmask of AdcScalingType values, stored as UInt16; only the low sixteen enum bits fit.
        /// </summary>
        [XmlElement(XML_AdcScaling, IsNullable = false)]
        public UInt16 AdcScaling { get; private set; }

        [XmlElement(XML_VIn, IsNullable = false)]
        public String VIn { get; private set; }

        [XmlElement(XML_V5, IsNullable = false)]
        public String V5 { get; private set; }

        [XmlElement(XML_V12, IsNullable = false)]
        public String V12 { get; private set; }

        [XmlElement(XML_VAmp, IsNullable = false)]
        public String VAmp { get; private set; }

        /// <summary>
        /// Filled by the array and copy constructors and compared in equals, but not written to or
        /// read from XML or the hashtable, so it is empty after any deserialization.
        /// </summary>
        [XmlIgnore]
        public String Temp { get; private set; }

        [XmlElement(XML_AudioL, IsNullable = false)]
        public String AudioL { get; private set; }

        [XmlElement(XML_Aref, IsNullable = false)]
        public String Aref { get; private set; }

        [XmlElement(XML_Amp1C, IsNullable = false)]
        public String Amp1C { get; private set; }

        [XmlElement(XML_Amp2C, IsNullable = false)]
        public String Amp2C { get; private set; }


        /// <summary>
        /// Leaves every string empty, AdcScaling 0 and a ten-word zero array; this is the state
        /// ParseXml and FromHashtable fill in.
        /// </summary>
        public AdcStatusType()
        {
            const String methodName = "::AdcStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            initializeProperties();
        }

        /// <summary>
        /// The raw array must hold at least nine words, because indexes 0 to 8 are read with no
        /// length check; a shorter array throws IndexOutOfRangeException. Any extra words, such as
        /// index 9 of a ten-word array, are copied but feed no string.
        /// </summary>
        public AdcStatusType(UInt16[] adcStatus, UInt16 adcScaling)
        {
            const String methodName = "::AdcStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            initializeProperties();

            // The array takes the caller's length and the values are copied, so later changes to
            // the caller's array do not reach this object.
            AdcStatus = new UInt16[adcStatus.Length];

            AdcScaling = adcScaling;
            Array.Copy(adcStatus, AdcStatus, AdcStatus.Length);

            // Each channel below uses the same rule: raw / 1000, or raw * 2 / 1000 when its
            // AdcScalingType bit is set in AdcScaling. Example: raw 6000 gives 6 without the bit
            // and 12 with it.
            Double temp = 0;

            if ((AdcScaling & (UInt16)AdcScalingType.VIn) == (UInt16)AdcScalingType.VIn)
            {
                temp = AdcStatus[0] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[0] / 1000.0;
            }

            // The "0.## V" format keeps at most two decimals, drops trailing zeros and adds a
            // literal " V". Example: 3300 gives "3.3 V", 1234 gives "1.23 V", 0 gives "0 V". The
            // current culture's decimal separator is used.
            VIn = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.V5) == (UInt16)AdcScalingType.V5)
            {
                temp = AdcStatus[1] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[1] / 1000.0;
            }

            V5 = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.V12) == (UInt16)AdcScalingType.V12)
            {
                temp = AdcStatus[2] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[2] / 1000.0;
            }

            V12 = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.VAmp) == (UInt16)AdcScalingType.VAmp)
            {
                temp = AdcStatus[3] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[3] / 1000.0;
            }

            VAmp = temp.ToString("0.## V");

            // Temp goes through the same voltage formula and " V" suffix as the other channels.
            if ((AdcScaling & (UInt16)AdcScalingType.Temp) == (UInt16)AdcScalingType.Temp)
            {
                temp = AdcStatus[4] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[4] / 1000.0;
            }

            Temp = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.AudioL) == (UInt16)AdcScalingType.AudioL)
            {
                temp = AdcStatus[5] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[5] / 1000.0;
            }

            AudioL = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.Aref) == (UInt16)AdcScalingType.Aref)
            {
                temp = AdcStatus[6] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[6] / 1000.0;
            }

            Aref = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.Amp1C) == (UInt16)AdcScalingType.Amp1C)
            {
                temp = AdcStatus[7] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[7] / 1000.0;
            }

            Amp1C = temp.ToString("0.## V");

            if ((AdcScaling & (UInt16)AdcScalingType.Amp2C) == (UInt16)AdcScalingType.Amp2C)
            {
                temp = AdcStatus[8] * 2.0 / 1000.0;
            }
            else
            {
                temp = AdcStatus[8] / 1000.0;
            }

            Amp2C = temp.ToString("0.## V");
        }

        /// <summary>
        /// A null source leaves the defaults from initializeProperties. Otherwise the raw array is
        /// copied element by element, and every other field is assigned directly.
        /// </summary>
        public AdcStatusType(AdcStatusType adcStatus)
        {
            const String methodName = "::AdcStatusType(AdcStatusType)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            initializeProperties();

            if (adcStatus != null)
            {
                AdcStatus = new UInt16[adcStatus.AdcStatus.Length];

                Array.Copy(adcStatus.AdcStatus, AdcStatus, AdcStatus.Length);

                AdcScaling = adcStatus.AdcScaling;

                VIn = adcStatus.VIn;

                V5 = adcStatus.V5;

                V12 = adcStatus.V12;

                VAmp = adcStatus.VAmp;

                Temp = adcStatus.Temp;

                AudioL = adcStatus.AudioL;

                Aref = adcStatus.Aref;

                Amp1C = adcStatus.Amp1C;

                Amp2C = adcStatus.Amp2C;
            }
        }

        /// <summary>
        /// Returns an independent copy, because the copy constructor makes a new raw array; strings
        /// are immutable, so sharing them is harmless.
        /// </summary>
        public AdcStatusType Clone()
        {
            const String methodName = "::Clone";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            return new AdcStatusType(this);
        }

        /// <summary>
        /// Concatenates each raw word as four uppercase hex digits. Example: {0x1A2B, 0x0005} gives
        /// "1A2B0005". A default object gives forty zeros. The converted strings are not part of
        /// the output.
        /// </summary>
        public override String ToString()
        {
            const String methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            String result = String.Empty;
            for (Int32 i = 0; i < AdcStatus.Length; i++)
            {
                result += AdcStatus[i].ToString("X04");
            }
            return result;
        }

        /// <summary>
        /// Objects that are not AdcStatusType, including subclasses seen through a base reference
        /// that fails the cast, return false before any field comparison.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            const String methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            if (obj == null)
            {
                return false;
            }

            AdcStatusType other = obj as AdcStatusType;

            if (other == null)
            {
                return false;
            }

            return equals(this, other);
        }

        public virtual Boolean Equals(AdcStatusType value)
        {
            const String methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Uses VIn only, which stays consistent with equals because equal objects must have equal
        /// VIn strings. Objects that differ only in other channels share a hash code.
        /// </summary>
        public override Int32 GetHashCode()
        {
            const String methodName = "::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            return (VIn == null) ? 0 : VIn.GetHashCode();
        }

        /// <summary>
        /// Writes AdcScaling as its decimal number and then eight channel strings in a fixed order.
        /// Temp and the raw array are not written, so reading the XML back cannot restore them.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const String methodName = "::WriteXml";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            WriteString(writer, XML_AdcScaling, AdcScaling.ToString());
            WriteString(writer, XML_VIn, VIn);
            WriteString(writer, XML_V5, V5);
            WriteString(writer, XML_V12, V12);
            WriteString(writer, XML_VAmp, VAmp);
            WriteString(writer, XML_AudioL, AudioL);
            WriteString(writer, XML_Aref, Aref);
            WriteString(writer, XML_Amp1C, Amp1C);
            WriteString(writer, XML_Amp2C, Amp2C);
        }

        /// <summary>
        /// Called per element; reader.Name picks which property gets the element text, so element
        /// order does not matter.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            const String methodName = "::ParseXml";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            String tempValue = String.Empty;

            switch (reader.Name)
            {
                case XML_AdcScaling:
                    tempValue = GetXmlText(reader);
                    // UInt16.Parse throws on text that is not a whole number from 0 to 65535, and
                    // the exception is not caught here.
                    AdcScaling = UInt16.Parse(tempValue);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                            CommonLibrary.Debugging.LogMask.Information,
                            className + methodName + ": " + reader.Name + ": " + tempValue);
                    break;

                case XML_VIn:
                    VIn = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + VIn);
                    break;

                case XML_V5:
                    V5 = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + V5);
                    break;

                case XML_V12:
                    V12 = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + V12);
                    break;

                case XML_VAmp:
                    VAmp = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + VAmp);
                    break;

                case XML_AudioL:
                    AudioL = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + AudioL);
                    break;

                case XML_Aref:
                    Aref = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + Aref);
                    break;

                case XML_Amp1C:
                    Amp1C = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                        CommonLibrary.Debugging.LogMask.Information,
                        className + methodName + ": " + reader.Name + ": " + Amp1C);
                    break;

                case XML_Amp2C:
                    Amp2C = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information,
                            CommonLibrary.Debugging.LogMask.Information,
                            className + methodName + ": " + reader.Name + ": " + Amp2C);
                    break;

                // Unknown elements are logged at error level and skipped. The text is still read
                // so it shows up in the message, which uses reader.Value rather than the element
                // name.
                default:
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error,
                        CommonLibrary.Debugging.LogMask.Error,
                        className + methodName + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException if the table already holds any of these keys, so
        /// the table passed in must not already contain them. AdcScaling is added as a boxed
        /// UInt16, not as a string.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const String methodName = "::ToHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            hashtable.Add(XML_AdcScaling, AdcScaling);
            hashtable.Add(XML_VIn, VIn);
            hashtable.Add(XML_V5, V5);
            hashtable.Add(XML_V12, V12);
            hashtable.Add(XML_VAmp, VAmp);
            hashtable.Add(XML_AudioL, AudioL);
            hashtable.Add(XML_Aref, Aref);
            hashtable.Add(XML_Amp1C, Amp1C);
            hashtable.Add(XML_Amp2C, Amp2C);
        }

        /// <summary>
        /// Reverses ToHashtable one entry at a time. The key must be a string, or the cast throws.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String methodName = "::FromHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            var key = (String)entry.Key;

            switch(key)
            {
                case XML_AdcScaling:
                    // The value must be a boxed Double, since unboxing to Double needs that exact
                    // type; a boxed UInt16 like the one ToHashtable adds would throw
                    // InvalidCastException here. The double is then truncated to UInt16.
                    AdcScaling = (UInt16)(Double)entry.Value;
                    break;

                case XML_VIn:
                    VIn = (String)entry.Value;
                    break;

                case XML_V5:
                    V5 = (String)entry.Value;
                    break;

                case XML_V12:
                    V12 = (String)entry.Value;
                    break;

                case XML_VAmp:
                    VAmp = (String)entry.Value;
                    break;

                case XML_AudioL:
                    AudioL = (String)entry.Value;
                    break;

                case XML_Aref:
                    Aref = (String)entry.Value;
                    break;

                case XML_Amp1C:
                    Amp1C = (String)entry.Value;
                    break;

                case XML_Amp2C:
                    Amp2C = (String)entry.Value;
                    break;

                // Unknown keys are logged without their name or value and otherwise ignored.
                default:
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error,
                        CommonLibrary.Debugging.LogMask.Error,
                        className + methodName);
                    break;
            }
        }

        /// <summary>
        /// Resets every property; constructors call it first, so fields the later code does not set
        /// keep these defaults.
        /// </summary>
        private void initializeProperties()
        {
            const String methodName = "::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            AdcStatus = new UInt16[ADC_STATUS_LENGTH];
            AdcScaling = 0;
            VIn = String.Empty;
            V5 = String.Empty;
            V12 = String.Empty;
            VAmp = String.Empty;
            Temp = String.Empty;
            AudioL = String.Empty;
            Aref = String.Empty;
            Amp1C = String.Empty;
            Amp2C = String.Empty;
        }

        /// <summary>
        /// Static in effect: it compares only its two arguments and not this. Both null counts as
        /// equal, and exactly one null as unequal.
        /// </summary>
        private Boolean equals(AdcStatusType a, AdcStatusType b)
        {
            const String methodName = "::equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                CommonLibrary.Debugging.LogMask.Verbose,
                className + methodName);

            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return true;
            }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            // String != compares values, so two separately built objects from the same raw input
            // are equal.
            if (a.VIn != b.VIn)
            {
                return false;
            }

            if (a.V5 != b.V5)
            {
                return false;
            }

            if (a.V12 != b.V12)
            {
                return false;
            }

            if (a.VAmp != b.VAmp)
            {
                return false;
            }

            if (a.Temp != b.Temp)
            {
                return false;
            }

            if (a.AudioL != b.AudioL)
            {
                return false;
            }

            if (a.Aref != b.Aref)
            {
                return false;
            }

            if (a.Amp1C != b.Amp1C)
            {
                return false;
            }

            if (a.Amp2C != b.Amp2C)
            {
                return false;
            }

            if (a.AdcScaling != b.AdcScaling)
            {
                return false;
            }

            // The raw arrays are compared only when at least one is non-null: one null makes them
            // unequal, and otherwise length and each word must match. Two null arrays are treated
            // as equal.
            if (!ReferenceEquals(a.AdcStatus, null) || !ReferenceEquals(b.AdcStatus, null))
            {
                if (ReferenceEquals(a.AdcStatus, null) || ReferenceEquals(b.AdcStatus, null))
                {
                    return false;
                }

                if (a.AdcStatus.Length != b.AdcStatus.Length)
                {
                    return false;
                }

                for (Int32 i = 0; i < a.AdcStatus.Length; i++)
                {
                    if (a.AdcStatus[i] != b.AdcStatus[i])
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
