/*
 * Holds one audio-file entry as three strings and carries it in three forms: XML through WriteXml
 * and ParseXml, a hashtable through ToHashtable and FromHashtable, and zero-terminated bytes
 * through GetData. Every property setter goes through setProperty, which raises PropertyChanged
 * only on a real change. The constructors turn null into an empty string, but the setters pass
 * null through, which is why GetData treats a null field as empty. Equals and GetHashCode read the
 * same three fields, so equal entries always hash alike.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// One audio file known to a device: its key on the device, its file name and a description.
    /// Two entries are equal when all three values are equal.
    /// </summary>
    [XmlRoot(XML_AudioFileInfo)]
    [ComVisible(false)]
    public class AudioFileInfoType : JsonSerializableBase, INotifyPropertyChanged
    {
        private const string className = "AudioFileInfoType";

        /// <summary>
        /// Each name serves as the XML element name, the hashtable key and the PropertyChanged
        /// property name; the last three equal the property names, so bindings on Key, Name and
        /// Description see their changes.
        /// </summary>
        public const string XML_AudioFileInfo = "AudioFile";
        private const string XML_Key = "Key";
        private const string XML_Name = "Name";
        private const string XML_Description = "Description";

        private string key;
        private string name;
        private string description;

        public event PropertyChangedEventHandler PropertyChanged;

        [XmlElement(XML_Key)]
        public string Key
        {
            get { return key; }
            set { setProperty(ref key, value, XML_Key); }
        }

        [XmlElement(XML_Name)]
        public string Name
        {
            get { return name; }
            set { setProperty(ref name, value, XML_Name); }
        }

        [XmlElement(XML_Description)]
        public string Description
        {
            get { return description; }
            set { setProperty(ref description, value, XML_Description); }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one starts with three empty
        /// strings.
        /// </summary>
        public AudioFileInfoType()
            : this(string.Empty, string.Empty, string.Empty)
        {
        }

        public AudioFileInfoType(string key, string name, string description)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO, className + "::AudioFileInfoType");

            // The base is given the same element name that XmlRoot gives this type.
            ReadXmlEndElementName = XML_AudioFileInfo;
            // Fields are set directly rather than through the properties, so no PropertyChanged is
            // raised while constructing.
            this.key = key ?? string.Empty;
            this.name = name ?? string.Empty;
            this.description = description ?? string.Empty;
        }

        /// <summary>
        /// audioFileInfo must not be null: its properties are read before any check.
        /// </summary>
        public AudioFileInfoType(AudioFileInfoType audioFileInfo)
            : this(audioFileInfo.Key, audioFileInfo.Name, audioFileInfo.Description)
        {
        }

        public AudioFileInfoType Clone()
        {
            // The copy has no PropertyChanged subscribers, and because strings are immutable,
            // later changes to either entry don't reach the other.
            return new AudioFileInfoType(this);
        }

        /// <summary>
        /// Key, name and description, each followed by a separator: as long as the fields with
        /// their terminators in the unit's file messages.
        /// </summary>
        public override string ToString()
        {
            // Example: key "3", name "a.wav" and an empty description give "3,a.wav,," of 9 chars,
            // just as GetData(false) gives 9 bytes.
            return Key + "," + Name + "," + Description + ",";
        }

        /// <summary>
        /// Key and name, each followed by a separator: as long as their fields with terminators.
        /// </summary>
        public string ToStringSuppressDescription()
        {
            return Key + "," + Name + ",";
        }

        /// <summary>
        /// The key, name and (unless suppressed) description bytes, each followed by a 0, as the
        /// unit's file messages carry them.
        /// </summary>
        public byte[] GetData(bool suppressDescription)
        {
            System.Collections.Generic.List<byte> data = new System.Collections.Generic.List<byte>();
            string[] fields = suppressDescription
                ? new string[] { Key, Name }
                : new string[] { Key, Name, Description };
            foreach (string field in fields)
            {
                // A null field, possible after a setter, counts as empty and still gets its
                // terminator.
                foreach (char c in (field ?? string.Empty))
                {
                    // One byte per char, taken from its low 8 bits: 'A' (0x41) gives 0x41.
                    data.Add((byte)c);
                }
                // Every field ends with a 0, even when empty: key "7" and name "x" with the
                // description suppressed give 37 00 78 00, four bytes.
                data.Add(0);
            }
            return data.ToArray();
        }

        public override bool Equals(object obj)
        {
            AudioFileInfoType other = obj as AudioFileInfoType;
            if (other == null)
            {
                return false;
            }
            // Comparison is ordinal, so null and empty count as different.
            return (Key == other.Key) && (Name == other.Name) && (Description == other.Description);
        }

        public override int GetHashCode()
        {
            // Unequal entries may collide, for example key "a,b" with name "c" and key "a" with
            // name "b,c" when their descriptions match.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// The values that differ from data, all of them when data is null.
        /// </summary>
        public Hashtable GetDifferences(AudioFileInfoType data)
        {
            // With nothing to compare against, every value counts as different.
            if (data == null)
            {
                return ToHashtable();
            }
            Hashtable table = new Hashtable();
            // The values taken are this entry's, not data's.
            if (Key != data.Key) table.Add(XML_Key, Key);
            if (Name != data.Name) table.Add(XML_Name, Name);
            if (Description != data.Description) table.Add(XML_Description, Description);
            return table;
        }

        #region Xml Serialization functions
        public override void WriteXml(XmlWriter writer)
        {
            // Only the three child elements are written here, in the order Key, Name, Description.
            WriteString(writer, XML_Key, Key);
            WriteString(writer, XML_Name, Name);
            WriteString(writer, XML_Description, Description);
        }

        protected override void ParseXml(XmlReader reader)
        {
            // Dispatches on the current element's name, and values go through the setters, so each
            // change raises PropertyChanged. An unknown element is only traced.
            switch (reader.Name)
            {
                case XML_Key:
                    Key = GetXmlText(reader);
                    break;
                case XML_Name:
                    Name = GetXmlText(reader);
                    break;
                case XML_Description:
                    Description = GetXmlText(reader);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_Levels.TRACE_ERROR, className + "::ParseXml: " + reader.Name);
                    break;
            }
        }
        #endregion

        #region JSON Serialization functions
        protected override void ToHashtable(Hashtable hashtable)
        {
            // Hashtable.Add throws ArgumentException on a key already present, so the table passed
            // in must not hold these three keys yet.
            hashtable.Add(XML_Key, Key);
            hashtable.Add(XML_Name, Name);
            hashtable.Add(XML_Description, Description);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            // A key that isn't a string throws InvalidCastException, and a null value stays null,
            // unlike in the constructors.
            switch ((string)entry.Key)
            {
                case XML_Key:
                    Key = (string)entry.Value;
                    break;
                case XML_Name:
                    Name = (string)entry.Value;
                    break;
                case XML_Description:
                    Description = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_Levels.TRACE_ERROR, className + "::FromHashtable: " + entry.Key);
                    break;
            }
        }
        #endregion

        private void setProperty(ref string field, string value, string propertyName)
        {
            // Comparison is ordinal; an equal value means no change and no notice.
            if (field == value)
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
