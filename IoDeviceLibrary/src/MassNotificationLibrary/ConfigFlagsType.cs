/*
 * Keeps a 16-bit word of flags in one ushort field and exposes it three ways: as a raw number, as
 * a ConfigFlagsValueType cast, and as eight bool properties, each tied to one of the low eight
 * bits. XML writing, XML parsing, hashtable export and import, and difference listing all read or
 * change the flags only through those bool properties. Each of those paths pairs property
 * ReservedN with the N-th element name constant, which serves as both the XML element name and the
 * hashtable key. Equality and hashing look only at the raw word. Every constructor zeroes the word
 * through initializeProperties before it applies any argument.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using MassNotificationLibrary.Protocol;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CommonLibrary.Protocol.JSON;

using CommonLibrary;

namespace MassNotificationLibrary
{
    namespace Protocol
    {
        namespace Telvotec
        {
        /// <summary>
        /// Config Flags
        ///CommandPayload.ParameterData Field: ParameterData Type
        ///This may be used to pass any flags.
        ///An 16-bit field made up of a series of 1-bit flags. The possible values are:
        /// Bit 0       = 1     Audio on, = 0 audio off
        /// Bit 1       = 1     Mute on, = 0 mute off
        /// Bit 2       = 1     Repeat on, = 0 repeat off
        /// Bit 3       = 1     Diag on, = 0 diag off
        /// Bit 4       = 1     Dio on, = 0 dio off
        /// Bit 5       = 1     Amps on, = 0 amps off
        /// Bit 6       = 1     Fans on, = 0 fans off
        /// Bit 7       = 1     Bat charging on, = 0 bat charging off<br></br>
        /// </summary>
        [XmlRoot("ConfigFlags"), ComVisible(false)]
        public class ConfigFlagsType : JsonSerializableBase
        {
            /// <summary>
            /// Prefix for every trace message in this class; each method adds its own methodName to
            /// it.
            /// </summary>
            const string className = "ConfigFlagsType"; // for tracing

            #region member fields

            /// <summary>
            /// Public, and the same text as the XmlRoot name, so other code can refer to the root
            /// element of this type.
            /// </summary>
            public const string XML_ConfigFlags = "ConfigFlags";
            /// <summary>
            /// These element names are also the hashtable keys used by GetDifferences, ToHashtable
            /// and FromHashtable, so renaming one changes both the XML and the hashtable output.
            /// </summary>
            const string XML_AudioOn = "AudioOn";
            const string XML_MuteOn = "MuteOn";
            const string XML_RepeatOn = "RepeatOn";
            const string XML_DiagOn = "DiagOn";
            const string XML_DioOn = "DioOn";
            const string XML_AmpsOn = "AmpsOn";
            const string XML_FansOn = "FansOn";
            const string XML_BatCharging = "BatCharging";

            /// <summary>
            /// The only state the object has. All sixteen bits are kept, but only the low eight
            /// have bool properties, and their setters leave the upper byte untouched.
            /// </summary>
            ushort configFlags;

            #endregion

            #region member properties
            /// <summary>
            /// Reads and writes the whole word with no masking, so any ushort, upper byte included,
            /// is accepted as is.
            /// </summary>
            [XmlIgnore]
            public ushort ConfigFlagsRaw
            {
                get
                {
                    return configFlags;
                }
                set
                {
                    configFlags = value;
                }
            }

            /// <summary>
            /// A plain cast in both directions with no validation, so a value that matches no enum
            /// name still converts and is stored.
            /// </summary>
            [XmlIgnore]
            public ConfigFlagsValueType ConfigFlags{get{ return (ConfigFlagsValueType)configFlags; }set{ configFlags =(ushort)value; } }

            /// <summary>Audio on.</summary>
            [XmlElement(XML_AudioOn, IsNullable = false)]
            public bool Reserved0
            {
                get
                {
                    // The getter tests the enum member's bits, while the setter below uses a
                    // literal mask, so a change to either side must keep the two matched.
                    return (ConfigFlags & ConfigFlagsValueType.Reserved0) == ConfigFlagsValueType.Reserved0;
                }
                set
                {
                    // Example: with configFlags 0x0102, setting true ORs in 1 to give 0x0103;
                    // setting false ANDs with 0xfffe, which clears only bit 0 and gives back
                    // 0x0102.
                    if (value == true)
                        configFlags |= 1;
                    else
                        configFlags &= 0xfffe;
                }
            }
            /// <summary>Mute on.</summary>
            [XmlElement(XML_MuteOn, IsNullable = false)]
            public bool Reserved1
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved1) == ConfigFlagsValueType.Reserved1;
                }
                set
                {
                    // Each mask here is the 16-bit complement of the bit being cleared, so 0x0103
                    // & 0xfffd gives 0x0101 and the other fifteen bits stay as they were.
                    if (value == true)
                        configFlags |= 2;
                    else
                        configFlags &= 0xfffd;
                }
            }
            /// <summary>Repeat on.</summary>
            [XmlElement(XML_RepeatOn, IsNullable = false)]
            public bool Reserved2
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved2) == ConfigFlagsValueType.Reserved2;
                }
                set
                {
                    // Bit 2 uses the value 4; the mask 0xfffb clears it alone.
                    if (value == true)
                        configFlags |= 4;
                    else
                        configFlags &= 0xfffb;
                }
            }
            /// <summary>Diag on.</summary>
            [XmlElement(XML_DiagOn, IsNullable = false)]
            public bool Reserved3
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved3) == ConfigFlagsValueType.Reserved3;
                }
                set
                {
                    // Bit 3 uses the value 8; the mask 0xfff7 clears it alone.
                    if (value == true)
                        configFlags |= 8;
                    else
                        configFlags &= 0xfff7;
                }
            }
            /// <summary>DIO on.</summary>
            [XmlElement(XML_DioOn, IsNullable = false)]
            public bool Reserved4
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved4) == ConfigFlagsValueType.Reserved4;
                }
                set
                {
                    // Bit 4 uses the value 0x10; the mask 0xffef clears it alone.
                    if (value == true)
                        configFlags |= 0x10;
                    else
                        configFlags &= 0xffef;
                }
            }
            /// <summary>Amps on.</summary>
            [XmlElement(XML_AmpsOn, IsNullable = false)]
            public bool Reserved5
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved5) == ConfigFlagsValueType.Reserved5;
                }
                set
                {
                    // Bit 5 uses the value 0x20; the mask 0xffdf clears it alone.
                    if (value == true)
                        configFlags |= 0x20;
                    else
                        configFlags &= 0xffdf;
                }
            }
            /// <summary>Fans on.</summary>
            [XmlElement(XML_FansOn, IsNullable = false)]
            public bool Reserved6
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved6) == ConfigFlagsValueType.Reserved6;
                }
                set
                {
                    // Bit 6 uses the value 0x40; the mask 0xffbf clears it alone.
                    if (value == true)
                        configFlags |= 0x40;
                    else
                        configFlags &= 0xffbf;
                }
            }
            /// <summary>Bat charging on.</summary>
            [XmlElement(XML_BatCharging, IsNullable = false)]
            public bool Reserved7
            {
                get
                {
                    return (ConfigFlags & ConfigFlagsValueType.Reserved7) == ConfigFlagsValueType.Reserved7;
                }
                set
                {
                    // 0x80 is bit 7, the highest bit that has a property; 0xff7f clears it and
                    // keeps bits 8 to 15.
                    if (value == true)
                        configFlags |= 0x80;
                    else
                        configFlags &= 0xff7f;
                }
            }

            #endregion

            #region constructor methods
            /// <summary>
            /// The word starts at 0, so all eight bool properties read false.
            /// </summary>
            public ConfigFlagsType()
            {
                const string methodName = "::ConfigFlagsType()";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                this.initializeProperties();
            }

            /// <summary>
            /// Stores the argument as given after zeroing, so upper-byte bits that no bool property
            /// covers are kept.
            /// </summary>
            public ConfigFlagsType(ushort flags)
            {
                const string methodName = "::ConfigFlagsType(ushort)";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                this.initializeProperties();

                this.configFlags = flags;
            }

            /// <summary>
            /// A null source is allowed and leaves the word at 0. Otherwise the full raw word is
            /// copied, upper byte included.
            /// </summary>
            public ConfigFlagsType(ConfigFlagsType configFlags)
            {
                const string methodName = "::ConfigFlagsType(ConfigFlagsType)";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                this.initializeProperties();

                if (configFlags != null)
                {
                    this.configFlags = configFlags.ConfigFlagsRaw;
                }
            }
            #endregion

            #region public methods
            /// <summary>
            /// Builds a new, separate object through the copy constructor, so later changes to
            /// either object don't affect the other.
            /// </summary>
            public ConfigFlagsType Clone()
            {
                const string methodName = "::Clone";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                return new ConfigFlagsType(this);
            }

            public override string ToString()
            {
                const string methodName = "::ToString";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                // The text comes from ConfigFlagsValueType's own ToString, with every underscore
                // made a space, so the output depends on that enum's member names.
                return ConfigFlags.ToString().Replace('_', ' ');
            }

            /// <summary>
            /// Returns false for null and for any object that isn't a ConfigFlagsType, since the as
            /// cast gives null for those. Any other object is compared by raw word.
            /// </summary>
            public override bool Equals(object obj)
            {
                const string methodName = "::Equals";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                if(obj == null)
                {
                    return false;
                }

                ConfigFlagsType value = obj as ConfigFlagsType;
                if (value == null)
                {
                    return false;
                }

                return equals(this, value);
            }

            /// <summary>
            /// Typed overload that skips the cast. Passing null returns false rather than throwing.
            /// </summary>
            public virtual bool Equals(ConfigFlagsType value)
            {
                const string methodName = "::Equals";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                if (value == null)
                {
                    return false;
                }

                return equals(this, value);
            }

            public override int GetHashCode()
            {
                const string methodName = "::GetHashCode";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                // Hashes the same raw word that equals compares, so objects that compare equal
                // always give the same hash code.
                return ConfigFlagsRaw.GetHashCode();
            }

            /// <summary>
            /// Writes eight elements in bit order 0 to 7, each as bool.ToString's "True" or
            /// "False", which ParseXml reads back. Bits 8 to 15 aren't written, so a trip through
            /// XML and back leaves them at 0.
            /// </summary>
            public override void WriteXml(XmlWriter writer)
            {
                const string methodName = "::WriteXml";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                WriteString(writer, XML_AudioOn, Reserved0.ToString());
                WriteString(writer, XML_MuteOn, Reserved1.ToString());
                WriteString(writer, XML_RepeatOn, Reserved2.ToString());
                WriteString(writer, XML_DiagOn, Reserved3.ToString());
                WriteString(writer, XML_DioOn, Reserved4.ToString());
                WriteString(writer, XML_AmpsOn, Reserved5.ToString());
                WriteString(writer, XML_FansOn, Reserved6.ToString());
                WriteString(writer, XML_BatCharging, Reserved7.ToString());
            }

            /// <summary>
            /// Returns only the flags whose value differs from data, keyed by element name and
            /// holding this object's value. Example: this word 0x05 against data 0x04 gives the
            /// single entry AudioOn = true. A null data falls back to ToHashtable().
            /// </summary>
            public Hashtable GetDifferences(ConfigFlagsType data)
            {
                const string methodName = "::GetDifferences";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                if(data == null)
                {
                    return ToHashtable();
                }

                Hashtable fields = new Hashtable();

                if (Reserved0 != data.Reserved0)
                    fields.Add(XML_AudioOn, Reserved0);

                if (Reserved1 != data.Reserved1)
                    fields.Add(XML_MuteOn, Reserved1);

                if (Reserved2 != data.Reserved2)
                    fields.Add(XML_RepeatOn, Reserved2);

                if (Reserved3 != data.Reserved3)
                    fields.Add(XML_DiagOn, Reserved3);

                if (Reserved4 != data.Reserved4)
                    fields.Add(XML_DioOn, Reserved4);

                if (Reserved5 != data.Reserved5)
                    fields.Add(XML_AmpsOn, Reserved5);

                if (Reserved6 != data.Reserved6)
                    fields.Add(XML_FansOn, Reserved6);

                if (Reserved7 != data.Reserved7)
                    fields.Add(XML_BatCharging, Reserved7);

                return fields;
            }

            /// <summary>
            /// Called with the reader positioned on one element, whose name chooses the bit to set.
            /// bool.Parse accepts "True" or "False" in any case, with surrounding whitespace, and
            /// throws FormatException for any other text.
            /// </summary>
            protected override void ParseXml(XmlReader reader)
            {
                const string methodName = "::ParseXml";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                string text = string.Empty;

                switch (reader.Name)
                {
                    case XML_AudioOn:
                        text = GetXmlText(reader);
                        Reserved0 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_MuteOn:
                        text = GetXmlText(reader);
                        Reserved1 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_RepeatOn:
                        text = GetXmlText(reader);
                        Reserved2 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_DiagOn:
                        text = GetXmlText(reader);
                        Reserved3 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_DioOn:
                        text = GetXmlText(reader);
                        Reserved4 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_AmpsOn:
                        text = GetXmlText(reader);
                        Reserved5 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_FansOn:
                        text = GetXmlText(reader);
                        Reserved6 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    case XML_BatCharging:
                        text = GetXmlText(reader);
                        Reserved7 = bool.Parse(text);
                        Debugging.TRACE_EVENT(TraceEventType.Information, LibraryTraceId.PrivaRix, className + methodName + ": " + reader.Name + ": " + text);
                        break;

                    default:
                        // An element with an unknown name changes no flag; its value and text are
                        // only logged at Error level.
                        Debugging.TRACE_EVENT(TraceEventType.Error, LibraryTraceId.Error, className + methodName + ": " + reader.Value + ": " + GetXmlText(reader));
                        break;
                }
            }

            /// <summary>
            /// Adds all eight entries in bit order. Hashtable.Add throws ArgumentException if a key
            /// is already present, so the table passed in must not hold any of these names yet.
            /// </summary>
            protected override void ToHashtable(Hashtable hashtable)
            {
                const string methodName = "::ToHashtable";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                hashtable.Add(XML_AudioOn, Reserved0);
                hashtable.Add(XML_MuteOn, Reserved1);
                hashtable.Add(XML_RepeatOn, Reserved2);
                hashtable.Add(XML_DiagOn, Reserved3);
                hashtable.Add(XML_DioOn, Reserved4);
                hashtable.Add(XML_AmpsOn, Reserved5);
                hashtable.Add(XML_FansOn, Reserved6);
                hashtable.Add(XML_BatCharging, Reserved7);
            }

            /// <summary>
            /// Applies a single entry. The key cast throws if the key isn't a string, and the value
            /// must be a boxed bool: a null value throws NullReferenceException and any other type
            /// throws InvalidCastException. Unknown keys are only traced.
            /// </summary>
            protected override void FromHashtable(DictionaryEntry entry)
            {
                const string methodName = "::FromHashtable";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                switch ((string)entry.Key)
                {
                    case XML_AudioOn:
                        Reserved0 = (bool)entry.Value;
                        break;
                    case XML_MuteOn:
                        Reserved1 = (bool)entry.Value;
                        break;
                    case XML_RepeatOn:
                        Reserved2 = (bool)entry.Value;
                        break;
                    case XML_DiagOn:
                        Reserved3 = (bool)entry.Value;
                        break;
                    case XML_DioOn:
                        Reserved4 = (bool)entry.Value;
                        break;
                    case XML_AmpsOn:
                        Reserved5 = (bool)entry.Value;
                        break;
                    case XML_FansOn:
                        Reserved6 = (bool)entry.Value;
                        break;
                    case XML_BatCharging:
                        Reserved7 = (bool)entry.Value;
                        break;
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Error, LibraryTraceId.Error, className + methodName);
                        break;
                }
                }
            #endregion

            #region private methods

            /// <summary>
            /// Every constructor calls this first and only then applies its argument. Calling it
            /// afterwards would wipe the flags that were just set.
            /// </summary>
            private void initializeProperties()
            {
                const string methodName = "::initializeProperties";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                this.configFlags = 0;
            }

            /// <summary>
            /// Both null counts as equal and one null as unequal; otherwise the raw words decide.
            /// The public Equals methods pass this as a, so a is not null when called from them.
            /// </summary>
            private bool equals(ConfigFlagsType a, ConfigFlagsType b)
            {
                const string methodName = "::equals";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, LibraryTraceId.PrivaRix, className + methodName);

                if (a == null && b == null)
                {
                    return true;
                }
                
                if(a == null || b == null)
                {
                    return false;
                }

                // Compares all sixteen bits, so two objects whose eight bool properties match but
                // whose upper bytes differ are not equal.
                if (a.ConfigFlagsRaw != b.ConfigFlagsRaw)
                {
                    return false;
                }

                return true;
            }
            #endregion
        }
        }
    }
}
