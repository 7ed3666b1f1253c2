/*
 * Holds one playback status snapshot: an audio file description, a progress value and a duration.
 * It converts that snapshot to and from XML and to and from a hashtable through the
 * JsonSerializableBase overrides. Every constructor first calls initializeProperties, so
 * AudioFileInfo starts as a new AudioFileInfoType and both numbers start at zero before any
 * argument is applied. Both Equals overloads go through the private equals helper, which compares
 * the nested file info and then the two integers. GetDifferences returns only the fields that
 * differ, carrying this instance's values, with nested file info differences as a sub-table.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using NAudio.Telvotec.Devices;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The root element name is the same text as XML_AudioFilePlaybackStatus, so changing one
    /// without the other makes the attribute and the constant disagree.
    /// </summary>
    [XmlRoot("PlaybackStatus")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioFilePlaybackStatusType : JsonSerializableBase
    {
        /// <summary>
        /// Prefixes every trace message so the log shows which method of this class ran.
        /// </summary>
        private const string className = "AudioFilePlaybackStatusType";

        // This is the root tag for this type when generating XML.
        public const string XML_AudioFilePlaybackStatus = "PlaybackStatus";

        // These are the class members
        private const string XML_AudioFileInfo = "AudioFile";
        /// <summary>
        /// These names are also the hashtable keys used by ToHashtable, FromHashtable and
        /// GetDifferences, so renaming one changes both the XML and the hashtable formats.
        /// </summary>
        private const string XML_Progress = "Progress";
        private const string XML_Duration = "Duration";

        #region properties
        [XmlElement(XML_AudioFileInfo, IsNullable = false)]
        public AudioFileInfoType AudioFileInfo { get; set; }

        [XmlElement(XML_Progress, IsNullable = false)]
        public int Progress { get; set; }

        [XmlElement(XML_Duration, IsNullable = false)]
        public int Duration { get; set; }
        #endregion properties

        public AudioFilePlaybackStatusType()
        {
            string ASSEMBLYINFO = className + "::AudioFilePlaybackStatusType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // Makes AudioFileInfo non-null even for a default instance, which matters because
            // ToString and GetDifferences dereference it without checking.
            initializeProperties();
        }

        public AudioFilePlaybackStatusType(AudioFileInfoType audioFileInfo, int progress, int duration)
        {
            string ASSEMBLYINFO = className + "::AudioFilePlaybackStatusType(String, int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            initializeProperties();

            // A null argument keeps the empty AudioFileInfoType created by initializeProperties
            // instead of storing null.
            if (audioFileInfo != null)
                AudioFileInfo = audioFileInfo;

            Progress = progress;
            Duration = duration;
        }

        // allow cloning of this object by passing in an instance of this object
        //  to be used as a copy constructor
        public AudioFilePlaybackStatusType(AudioFilePlaybackStatusType status)
        {
            string ASSEMBLYINFO = className + "::AudioFilePlaybackStatusType(AudioFilePlaybackStatusType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            initializeProperties();

            // A null source yields a default instance with empty file info and zeros, rather than
            // throwing.
            if (status == null)
                return;

            // Only the reference is assigned, so the copy and the source share one
            // AudioFileInfoType object, and a change made through either one is seen by both.
            AudioFileInfo = status.AudioFileInfo;
            Progress = status.Progress;
            Duration = status.Duration;
        }

        public AudioFilePlaybackStatusType Clone()
        {
            string ASSEMBLYINFO = className + "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // The clone is as shallow as the copy constructor: the two numbers are copied, but the
            // file info object is shared.
            return new AudioFilePlaybackStatusType(this);
        }

        public override string ToString()
        {
            string ASSEMBLYINFO = className + "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // Produces "fileinfo,progress,duration". For example, progress 30 and duration 120 end
            // in ",30,120" after the file info text.
            return this.AudioFileInfo.ToString() + "," +
                this.Progress.ToString() + "," +
                this.Duration.ToString();
        }

        public override bool Equals(Object obj)
        {
            string ASSEMBLYINFO = className + "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // If parameter is null return false.
            if (obj == null)
                return false;

            // If parameter cannot be cast to AudioFilePlaybackStatusType return false.
            AudioFilePlaybackStatusType p = obj as AudioFilePlaybackStatusType;
            // Casting to Object forces a plain reference null check, bypassing any overloaded ==
            // operator.
            if ((Object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return equals(this, p);
        }

        /// <summary>
        /// Typed callers skip the cast done by the Object overload, but still get false for null.
        /// </summary>
        public virtual bool Equals(AudioFilePlaybackStatusType value)
        {
            string ASSEMBLYINFO = className + "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // If value is null return false.
            if (value == null)
                return false;

            // Return true if the fields match:
            return equals(this, value);
        }

        public override int GetHashCode()
        {
            string ASSEMBLYINFO = className + "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            return (base.GetHashCode() + 1);
        }

        #region Xml Serialization functions
        override public void WriteXml(XmlWriter writer)
        {
            string ASSEMBLYINFO = className + "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // The file info element is written only when it is non-null, while progress and
            // duration are always written as integer text.
            if (AudioFileInfo != null) {
                writer.WriteStartElement(XML_AudioFileInfo);
                AudioFileInfo.WriteXml(writer);
                writer.WriteEndElement();
            }
            WriteString(writer, XML_Progress, Progress.ToString());
            WriteString(writer, XML_Duration, Duration.ToString());
        }

        public Hashtable GetDifferences(AudioFilePlaybackStatusType data)
        {
            string ASSEMBLYINFO = className + "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // A null comparison target returns the full hashtable, so every field counts as
            // changed.
            if (data == null)
                return ToHashtable();

            Hashtable table = new Hashtable();

            // Manage the simple first-level types that are contained within the object
            if (Progress != data.Progress)
                table.Add(XML_Progress, Progress);
            // For example, if this Progress is 40, data.Progress is 25 and the durations match,
            // the table holds only the Progress key with value 40.
            if (Duration != data.Duration)
                table.Add(XML_Duration, Duration);

            // Manage the complex subclasses that are contained within this class
            if (!AudioFileInfo.Equals(data.AudioFileInfo))
            {
                // The nested difference table is added under the AudioFile key only when the
                // nested GetDifferences returns non-null.
                Hashtable current = AudioFileInfo.GetDifferences(data.AudioFileInfo);
                if (current != null)
                    table.Add(XML_AudioFileInfo, current);
            }

            return table;
        }

        protected override void ParseXml(XmlReader reader)
        {
            string ASSEMBLYINFO = className + "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            string readerValue = string.Empty;

            // Dispatches on the current element name, and each recognised element sets one
            // property.
            switch (reader.Name)
            {
                case XML_AudioFileInfo:
                    // A fresh instance replaces any existing file info, so values parsed earlier
                    // are not merged into the new ones.
                    AudioFileInfo = new AudioFileInfoType();
                    AudioFileInfo.ReadXml(reader);
                    break;
                case XML_Progress:
                    readerValue = GetXmlText(reader);
                    // int.Parse throws on text that is not a whole number in int range, such as
                    // "12.5", and that exception leaves this method.
                    Progress = int.Parse(readerValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_Levels.TRACE_AUDIO,
                        ASSEMBLYINFO + ": " + reader.Name + ": " + readerValue);
                    break;
                case XML_Duration:
                    readerValue = GetXmlText(reader);
                    Duration = int.Parse(readerValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_Levels.TRACE_AUDIO,
                        ASSEMBLYINFO + ": " + reader.Name + ": " + readerValue);
                    break;
                // Unknown elements are logged at error level with their text and otherwise
                // ignored, and parsing continues.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_Levels.TRACE_ERROR,
                        ASSEMBLYINFO + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }
        #endregion xmlserialization

        #region JSON Serialization functions
        protected override void ToHashtable(Hashtable hashtable)
        {
            string ASSEMBLYINFO = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // Hashtable.Add throws if a key is already present, so the passed table must not
            // already hold these keys.
            hashtable.Add(XML_Progress, Progress);
            hashtable.Add(XML_Duration, Duration);
            // The file info key is omitted when it is null, matching WriteXml.
            if (AudioFileInfo != null)
                hashtable.Add(XML_AudioFileInfo, AudioFileInfo.ToHashtable());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string ASSEMBLYINFO = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_AudioFileInfo:
                    AudioFileInfo = new AudioFileInfoType();
                    // If the value is not a Hashtable, the property is left as a new, empty
                    // AudioFileInfoType.
                    if (entry.Value is Hashtable)
                        AudioFileInfo.FromHashtable((Hashtable)entry.Value);
                    break;
                case XML_Progress:
                    // The value is expected as a boxed double, which is unboxed and then truncated
                    // toward zero, so 12.9 becomes 12. A boxed int here would throw
                    // InvalidCastException.
                    Progress = (int)(double)entry.Value;
                    break;
                case XML_Duration:
                    Duration = (int)(double)entry.Value;
                    break;
                // Unrecognised keys are logged and otherwise ignored.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_Levels.TRACE_ERROR,
                        ASSEMBLYINFO);
                    break;
            }
        }
        #endregion jsonserialization

        #region private functions
        private void initializeProperties()
        {
            string ASSEMBLYINFO = className + "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // These defaults are the state seen by every constructor before it applies its
            // arguments.
            AudioFileInfo = new AudioFileInfoType();
            Progress = 0;
            Duration = 0;
        }

        private Boolean equals(AudioFilePlaybackStatusType a, AudioFilePlaybackStatusType b)
        {
            string ASSEMBLYINFO = className + "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_Levels.TRACE_AUDIO,
                ASSEMBLYINFO);

            // If both are null, return true.
            if (((Object)a == null) && ((Object)b == null))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((Object)a == null) || ((Object)b == null))
            {
                return false;
            }

            #region check extended members
            // Two null file infos count as equal, while exactly one null makes the objects
            // unequal.
            if (a.AudioFileInfo == null || b.AudioFileInfo == null)
            {
                if (a.AudioFileInfo != null || b.AudioFileInfo != null)
                    return false;
            }
            else if (!a.AudioFileInfo.Equals(b.AudioFileInfo))
                return false;
            #endregion check extended members

            // Return true if the fields match:
            if (a.Progress != b.Progress)
                return false;
            // Progress and duration must match exactly, and only then are the two objects equal.
            if (a.Duration != b.Duration)
                return false;

            return true;
        }

        #endregion private functions
    }
}
