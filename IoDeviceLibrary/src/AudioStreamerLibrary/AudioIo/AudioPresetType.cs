/*
 * Holds one audio preset (file path, name, index, volume, repeat, button and image visibility,
 * hotkey and set-volume flag) and converts it to and from XML elements and hashtable entries by
 * overriding JsonSerializableBase members. Every constructor first calls initailizeProperties, so
 * all defaults are in place before any argument or copied value overwrites them. The volume
 * default comes from DataManager's current setting. WriteXml and ToHashtable emit all ten fields
 * under the XML_ name constants. ParseXml and FromHashtable each handle a single element or entry
 * and set only the matching property, leaving the rest untouched. Equality compares all ten
 * fields, while the hash uses FilePath and falls back to Name.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace AudioStreamerLibrary.AudioIo
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioPresetType : JsonSerializableBase 
    {
        #region Constants

        /// <summary>
        /// Used as the prefix of every trace message and also assigned to ReadXmlEndElementName in
        /// initailizeProperties.
        /// </summary>
        private const string className = "AudioPresetType";

        private const bool DEFAULT_SET_VOLUME_STATE = true;
        private const bool DEFAULT_SHOW_IMAGE_STATE = true;
        
        private const string DEFAULT_HOT_KEY = "";

        /// <summary>
        /// -1 lies outside any array index. FromHashtable clamps negative indexes to 0, but the
        /// constructors and ParseXml keep whatever value they are given.
        /// </summary>
        private const int DEFAULT_AUDIO_PRESET_INDEX = -1;
        private const string DEFAULT_AUDIO_PRESET_NAME = "";
        private const string DEFAULT_IMAGE_NAME = "";
        
        /// <summary>
        /// A newly constructed preset's FilePath holds this text, not an empty string, until a
        /// value is assigned.
        /// </summary>
        public const string DEFAULT_AUDIO_PRESET_FILE_PATH = "Enter Text";

        /// <summary>
        /// Matches the six slots that ToStringArray fills: Name, FilePath, Volume, Repeat,
        /// ShowButton and Index. The four later properties are not part of that array.
        /// </summary>
        public const int TO_STRING_ARRAY_SIZE = 6;

        /// <summary>
        /// These names serve both as XML element names in WriteXml/ParseXml and as hashtable keys
        /// in ToHashtable/FromHashtable, so renaming one changes both formats.
        /// </summary>
        private const string XML_FilePath = "File";
        private const string XML_Index = "Index";
        private const string XML_Name = "Name";
        private const string XML_Repeat = "Repeat";
        private const string XML_ShowButton = "Show";
        private const string XML_Volume = "Volume";
        private const string XML_ImageName = "Image";
        private const string XML_ShowImage = "ShowImage";
        private const string XML_Hotkey = "Hotkey";
        private const string XML_SetVolume = "SetVolume";

        #endregion

        #region Public Properties

        // This is the path to the audio file to send to the stream.
        [XmlElement("File", IsNullable = false)]
        public string FilePath { get; set; }

        // When collecting the audio presets into an array, provide the index into the array.
        [XmlElement("Index", IsNullable = false)]
        public int Index { get; set; }

        // The name of the presets that will be associated with a control button.
        [XmlElement("Name", IsNullable = false)]
        public string Name { get; set; }

        // Indicates that the audio file is to be repeated.
        [XmlElement("Repeat", IsNullable = false)]
        public bool Repeat { get; set; }

        // Indicates that the audio preset is a candiate button in the preset control grid
        // and therefore should be shown.
        [XmlElement("Show", IsNullable = false)]
        public bool ShowButton { get; set; }

        // The volume specific for this preset.
        [XmlElement("Volume", IsNullable = false)]
        public int Volume { get; set; }

        [XmlElement("Image", IsNullable = false)]
        public string ImageName { get; set; }

        [XmlElement("ShowImage", IsNullable = false)]
        public bool ShowImage { get; set; }

        [XmlElement("Hotkey", IsNullable = false)]
        public string Hotkey { get; set; }

        [XmlElement("ShowImage", IsNullable = false)]
        public bool SetVolume { get; set; }

        #endregion Public Properties

        #region Constructor(s)
        /// <summary>
        /// Produces a preset holding only the defaults from initailizeProperties, including Index
        /// -1 and the placeholder FilePath.
        /// </summary>
        public AudioPresetType()
        {
            const string method_tag = "::AudioPresetType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            initailizeProperties();

            return;
        }

        /// <summary>
        /// The optional parameters default to the same constants initailizeProperties uses, so
        /// omitting them gives the same values a parameterless construction would. Only Volume
        /// always comes from the argument rather than from DataManager.
        /// </summary>
        public AudioPresetType(string name, string filePath, int volume, bool repeat, bool showButton, int index, bool showImage = DEFAULT_SHOW_IMAGE_STATE, string hotkey = DEFAULT_HOT_KEY, bool setVolume = DEFAULT_SET_VOLUME_STATE, string imageName = DEFAULT_IMAGE_NAME)
        {
            const string method_tag = "::AudioPresetType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            initailizeProperties();
            
            Name = name;
            FilePath = filePath;
            Volume = volume;
            Repeat = repeat;
            ShowButton = showButton;
            Index = index;
            ShowImage = showImage;
            Hotkey = hotkey;
            SetVolume = setVolume;
            ImageName = imageName;

            return;
        }

        /// <summary>
        /// Copies all ten properties from preset after defaults are set. A null preset throws
        /// NullReferenceException on the first copy, after initailizeProperties has already run.
        /// </summary>
        public AudioPresetType(AudioPresetType preset)
        {
            const string method_tag = "::AudioPresetType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            initailizeProperties();

            Name = preset.Name;
            FilePath = preset.FilePath;
            Volume = preset.Volume;
            Repeat = preset.Repeat;
            ShowButton = preset.ShowButton;
            Index = preset.Index;
            ShowImage = preset.ShowImage;
            Hotkey = preset.Hotkey;
            SetVolume = preset.SetVolume;
            ImageName = preset.ImageName;

            return;
        }
        #endregion Constructor(s)


        #region Public Methods

        /// <summary>
        /// Joins nine fields with ", ", leaving out ImageName; null strings concatenate as empty
        /// text. For example, a preset named Intro for a.wav at volume 50 gives "Intro, a.wav, 50,
        /// False, True, 2, True, , True" when Hotkey is empty.
        /// </summary>
        public override string ToString()
        {
            const string method_tag = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            string output = Name + ", " +
                            FilePath + ", " +
                            Volume.ToString() + ", " +
                            Repeat.ToString() + ", " +
                            ShowButton.ToString() + ", " +
                            Index.ToString() + ", " +
                            ShowImage.ToString() + ", " +
                            Hotkey + ", " +
                            SetVolume.ToString();

            return output;
        }
        /// <summary>
        /// Returns TO_STRING_ARRAY_SIZE entries in fixed order; numbers and booleans are converted
        /// with their default ToString, so Repeat appears as "True" or "False".
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public string[] ToStringArray()
        {
            const string method_tag = "::ToStringArray";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            string[] stringArray = new string[TO_STRING_ARRAY_SIZE];

            stringArray[0] = Name;
            stringArray[1] = FilePath;
            stringArray[2] = Volume.ToString();
            stringArray[3] = Repeat.ToString();
            stringArray[4] = ShowButton.ToString();
            stringArray[5] = Index.ToString();

            return stringArray;
        }

        /// <summary>
        /// A null argument, or any object that is not an AudioPresetType, compares unequal;
        /// otherwise the field-by-field equals decides.
        /// </summary>
        public override bool Equals(Object obj)
        {
            const string method_tag = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            if (obj == null)
            {
                return false;
            }

            AudioPresetType var = obj as AudioPresetType;
            if (var == null)
            {
                return false;
            }

            return equals(this, var);
        }

        /// <summary>
        /// Typed overload that skips the cast; like the object overload, it treats null as unequal.
        /// </summary>
        public virtual bool Equals(AudioPresetType value)
        {
            const string method_tag = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Hashes FilePath if present, else Name, else returns 0. Equal presets share FilePath, or
        /// both have null FilePath and equal Name, so they always hash alike. Two presets for the
        /// same file with different volumes hash alike but are unequal.
        /// </summary>
        public override int GetHashCode()
        {
            const string method_tag = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            int hashCode = 0;

            if (FilePath != null)
            {
                hashCode = FilePath.GetHashCode();
            }
            else if (Name != null)
            {
                hashCode = Name.GetHashCode();
            }

            return hashCode;
        }


        #endregion Public Methods

        #region Overrides of JsonSerializableBase

        /// <summary>
        /// Writes ten elements in a fixed order. Booleans are written as "True"/"False" and
        /// integers through int.ToString, which ParseXml reads back with Boolean.Parse and
        /// int.Parse.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const string method_tag = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            WriteString(writer, XML_FilePath, FilePath);
            WriteString(writer, XML_Index, Index.ToString());
            WriteString(writer, XML_Name, Name);
            WriteString(writer, XML_Repeat, Repeat.ToString());
            WriteString(writer, XML_ShowButton, ShowButton.ToString());
            WriteString(writer, XML_Volume, Volume.ToString());
            WriteString(writer, XML_ImageName, ImageName);
            WriteString(writer, XML_ShowImage, ShowImage.ToString());
            WriteString(writer, XML_Hotkey, Hotkey);
            WriteString(writer, XML_SetVolume, SetVolume.ToString());

            return;
        }

        /// <summary>
        /// Handles the single element the reader is positioned on, chosen by its name. Properties
        /// whose elements never appear keep their constructor defaults.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            const string method_tag = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            string text = string.Empty;

            switch (reader.Name)
            {
                case XML_FilePath:
                    {
                        FilePath = GetXmlText(reader);

                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + FilePath);
                    }
                    break;
                case XML_Index:
                    {
                        text = GetXmlText(reader);

                        // int.Parse throws FormatException on non-numeric text and
                        // OverflowException beyond the int range, so a malformed Index aborts
                        // parsing.
                        Index = int.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_Name:
                    {
                        Name = GetXmlText(reader);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + Name);
                    }
                    break;
                case XML_Repeat:
                    {
                        text = GetXmlText(reader);

                        // Boolean.Parse accepts "True"/"False" in any letter case, matching what
                        // WriteXml produces, and throws FormatException on anything else.
                        Repeat = Boolean.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_ShowButton:
                    {
                        text = GetXmlText(reader);
                        ShowButton = Boolean.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_Volume:
                    {
                        text = GetXmlText(reader);

                        Volume = int.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_ImageName:
                    {
                        ImageName = GetXmlText(reader);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + ImageName);
                    }
                    break;
                case XML_ShowImage:
                    {
                        text = GetXmlText(reader);
                        ShowImage = Boolean.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_Hotkey:
                    {
                        Hotkey = GetXmlText(reader);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + Hotkey);
                    }
                    break;
                case XML_SetVolume:
                    {
                        text = GetXmlText(reader);
                        SetVolume = Boolean.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                // Unrecognised elements change no property; their text is only fetched for the
                // trace message.
                default:
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + GetXmlText(reader));
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds all ten fields with Hashtable.Add, which throws ArgumentException if a key is
        /// already present, so the table passed in must not already hold these names. Numbers are
        /// stored boxed as int here.
        /// </summary>
        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            const string method_tag = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            hashtable.Add(XML_FilePath, FilePath);
            hashtable.Add(XML_Index,    Index);
            hashtable.Add(XML_Name,     Name);
            hashtable.Add(XML_Repeat,   Repeat);
            hashtable.Add(XML_ShowButton,  ShowButton);
            hashtable.Add(XML_Volume,   Volume);
            hashtable.Add(XML_ImageName, ImageName);
            hashtable.Add(XML_ShowImage, ShowImage);
            hashtable.Add(XML_Hotkey,   Hotkey);
            hashtable.Add(XML_SetVolume, SetVolume);

            return;
        }

        /// <summary>
        /// Sets at most one property per call, chosen by the entry's key.
        /// </summary>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            const string method_tag = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            // A key that is not a string throws InvalidCastException here.
            string key = (string)entry.Key;

            switch (key)
            {
                case XML_FilePath:
                    FilePath = (string)entry.Value;
                    break;
                case XML_Index:
                    // The value must be a boxed double; any other boxed type throws
                    // InvalidCastException. The int cast truncates toward zero, so 3.9 becomes 3.
                    // A value of -2.0 becomes -2 and is then reset to 0 below.
                    Index = (int)((double)entry.Value);
                    if (Index < 0)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, System.Diagnostics.TraceEventId.Adding, className + method_tag + ": index out of bounds (setting to zero): " + Index.ToString());
                        Index = 0;
                    }
                    break;
                case XML_Name:
                    Name = (string)entry.Value;
                    break;
                case XML_Repeat:
                    Repeat = (bool)entry.Value;
                    break;
                case XML_ShowButton:
                    ShowButton = (bool)entry.Value;
                    break;
                case XML_Volume:
                    // Same double-to-int conversion as Index, but without clamping: -5.0 stays -5.
                    Volume = (int)((double)entry.Value);
                    break;
                case XML_ImageName:
                    ImageName = (string)entry.Value;
                    break;
                case XML_ShowImage:
                    ShowImage = (bool)entry.Value;
                    break;
                case XML_Hotkey:
                    Hotkey = (string)entry.Value;
                    break;
                case XML_SetVolume:
                    SetVolume = (bool)entry.Value;
                    break;
                // An unknown key is logged as an error and no property changes.
                default:
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, System.Diagnostics.TraceEventId.InternalError, className + method_tag);
                    }
                    break;
            }

            return;
        }

        #endregion Overrides of JsonSerializableBase


        #region Private Methods

        /// <summary>
        /// Assigns every property plus ReadXmlEndElementName. Because every constructor calls this
        /// first, each field has a defined value even when only some are overwritten afterwards.
        /// </summary>
        private void initailizeProperties()
        {
            const string method_tag = "::initailizeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            Name = DEFAULT_AUDIO_PRESET_NAME;
            FilePath = DEFAULT_AUDIO_PRESET_FILE_PATH;
            // Read at construction time, so a later change to this setting does not alter presets
            // that already exist.
            Volume = DataManager.Instance.SettingDefaultAudioPresetVolume;
            Repeat = false;
            ShowButton = false;
            Index = DEFAULT_AUDIO_PRESET_INDEX;
            ImageName = DEFAULT_IMAGE_NAME;
            ShowImage = DEFAULT_SHOW_IMAGE_STATE;
            Hotkey = DEFAULT_HOT_KEY;
            SetVolume = DEFAULT_SET_VOLUME_STATE;
            ReadXmlEndElementName = className;

            return;
        }

        /// <summary>
        /// Both null counts as equal, and exactly one null as unequal. String properties are
        /// compared with ==, which compares text, so null and "" differ. The first mismatch returns
        /// false.
        /// </summary>
        private bool equals(AudioPresetType a, AudioPresetType b)
        {
            const string method_tag = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.FilePath != b.FilePath)
            {
                return false;
            }

            if (a.Name != b.Name)
            {
                return false;
            }

            if (a.Repeat != b.Repeat)
            {
                return false;
            }

            if (a.ShowButton != b.ShowButton)
            {
                return false;
            }

            if (a.Volume != b.Volume)
            {
                return false;
            }

            if (a.Index != b.Index)
            {
                return false;
            }

            if (a.ImageName != b.ImageName)
            {
                return false;
            }

            if (a.ShowImage != b.ShowImage)
            {
                return false;
            }

            if (a.Hotkey != b.Hotkey)
            {
                return false;
            }

            if (a.SetVolume != b.SetVolume)
            {
                return false;
            }
            
            return true;
        }

        #endregion Private Methods
    }
}
