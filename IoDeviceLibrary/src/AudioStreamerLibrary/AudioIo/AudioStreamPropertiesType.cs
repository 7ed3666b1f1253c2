/*
 * Holds one stream's name, state, duration and progress, and carries them through the
 * JsonSerializableBase hooks. WriteXml writes each value as an element's text, and ParseXml reads
 * back the one element the reader is on. ToHashtable and FromHashtable move the same values
 * through a table, one entry per FromHashtable call. Both constructors first run
 * initializeProperties, so any element or entry that is never read keeps the default of an empty
 * name, Stopped and zeros. Equals, GetHashCode and GetDifferences all use the same four values,
 * and every method body starts with a verbose trace.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace AudioStreamerLibrary.AudioIo
{
    /// <summary>
    /// Snapshot of a playing stream's name, state, duration and progress. The properties are
    /// settable only from inside, through the constructors, UpdateProperties and deserialization.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioStreamPropertiesType : JsonSerializableBase
    {
        /// <summary>
        /// Prefixed to each method_tag, so every trace message names this class and then the
        /// method.
        /// </summary>
        private const string className = "AudioStreamPropertiesType";

        /// <summary>
        /// These four names serve both as XML element names in WriteXml and ParseXml and as keys in
        /// ToHashtable, FromHashtable and GetDifferences, so renaming one changes both formats
        /// together.
        /// </summary>
        private const string XML_Name = "Name";
        private const string XML_State = "State";
        private const string XML_Duration = "Duration";
        private const string XML_Progress = "Progress";

        /// <summary>
        /// The stream object returned name.
        /// </summary>
        public string      Name     { get; private set; }

        /// <summary>
        /// The state of the playing process.
        /// </summary>
        public AudioStateType State { get; private set; }

        /// <summary>
        /// The duration of the file in milliseconds.
        /// </summary>
        public double      Duration { get; private set; }

        /// <summary>
        /// How far into the presentation the stream is in milliseconds.
        /// </summary>
        public double      Progress { get; private set; }

        
        /// <summary>
        /// Leaves Name empty, State Stopped and both times at zero through initializeProperties.
        /// </summary>
        public AudioStreamPropertiesType()
        {
            const string method_tag = "::AudioStreamPropertiesType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            initializeProperties();
        }

        /// <summary>
        /// Chains to the parameterless constructor so ReadXml defaults are in place first. Duration
        /// and progress are in milliseconds.
        /// </summary>
        public AudioStreamPropertiesType(string name, double duration, AudioStateType state = AudioStateType.Stopped, double progress = 0)
            : this()
        {
            const string method_tag = "::AudioStreamPropertiesType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            // These assignments replace the defaults that this() has just set.
            Name     = name;
            State    = state;
            Duration = duration;
            Progress = progress;
        }

        /// <summary>
        /// Copies all four values from the other instance. A null argument throws.
        /// </summary>
        public void UpdateProperties(AudioStreamPropertiesType audioStreamProperties)
        {
            const string method_tag = "::UpdateProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            Name = audioStreamProperties.Name;
            State = audioStreamProperties.State;
            Duration = audioStreamProperties.Duration;
            Progress = audioStreamProperties.Progress;
        }

        #region Equatable and GetHashCode<Object>

        public override bool Equals(Object obj)
        {
            const string method_tag = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any other type, so comparing with a string, for example,
            // returns false instead of throwing.
            AudioStreamPropertiesType var = obj as AudioStreamPropertiesType;
            if (var == null)
            {
                return false;
            }

            // equals compares its two arguments, not this instance, so both overloads share one
            // rule.
            return equals(this, var);
        }

        public virtual bool Equals(AudioStreamPropertiesType value)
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
        /// Combines the same four values that equals compares, so equal instances hash alike. The
        /// hash follows the current values and changes after UpdateProperties or parsing.
        /// </summary>
        public override int GetHashCode()
        {
            const string method_tag = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            // unchecked lets the multiplications wrap on overflow instead of throwing if overflow
            // checking is enabled for the build.
            unchecked
            {
                int hash = 17;
                // A null Name adds 0 instead of throwing, so after this step the hash is 17 * 31 =
                // 527.
                hash = hash * 31 + (Name == null ? 0 : Name.GetHashCode());
                hash = hash * 31 + State.GetHashCode();
                hash = hash * 31 + Duration.GetHashCode();
                hash = hash * 31 + Progress.GetHashCode();
                return hash;
            }
        }

        #endregion Equatable and GetHashCode<Object>

        #region Overrides of Object

        /// <summary>
        /// For example, Name "intro", Stopped, duration 1234.567 and progress 0 produce
        /// "intro,Stopped,1234.57,0".
        /// </summary>
        public override string ToString()
        {
            const string method_tag = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            // "0.##" keeps at most two decimals, e.g. 1234.567 is shown as "1234.57" and 5.0 as
            // "5".
            return Name + "," + State.ToString() + "," + Duration.ToString("0.##") + "," + Progress.ToString("0.##");
        }

        #endregion Overrides of Object

        #region Overrides of JsonSerializableBase

        /// <summary>
        /// Writes four elements in the order Name, State, Duration, Progress through the base
        /// WriteString helper, each as the text that ParseXml reads back.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const string method_tag = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            WriteString(writer, XML_Name, Name);
            // Written as the member name, which ParseXml reads with Enum.TryParse.
            WriteString(writer, XML_State, State.ToString());
            WriteString(writer, XML_Duration, Duration.ToString());
            WriteString(writer, XML_Progress, Progress.ToString());
        }

        /// <summary>
        /// Returns only those members that differ from the given instance.
        /// </summary>
        public Hashtable GetDifferences(AudioStreamPropertiesType data)
        {
            const string method_tag = "::GetDifferences";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            // A null argument yields the base ToHashtable() result instead of an empty table.
            if (data == null)
            {
                return ToHashtable();
            }

            // The table holds this instance's values only. For example, if only Progress differs
            // (1500 here against 1000 there), the result has the single entry "Progress" with the
            // value 1500.
            Hashtable differences = new Hashtable();

            // String != compares by value, so equal text in two separate strings is not reported.
            if (Name != data.Name)
            {
                differences.Add(XML_Name, Name);
            }

            if (State != data.State)
            {
                // The enum value is stored here, whereas ToHashtable stores State as an int.
                differences.Add(XML_State, State);
            }

            // Exact double comparison, so even a tiny rounding difference counts as a change.
            if (Duration != data.Duration)
            {
                differences.Add(XML_Duration, Duration);
            }

            if (Progress != data.Progress)
            {
                differences.Add(XML_Progress, Progress);
            }

            return differences;
        }

        /// <summary>
        /// Dispatches on the element the reader is on, so elements may come in any order. An
        /// element that appears twice leaves its last value.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            const string method_tag = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            string text = string.Empty;
            switch (reader.Name)
            {
                case XML_Name:
                    {
                        text = GetXmlText(reader);
                        Name = text;
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_State:
                    {
                        text = GetXmlText(reader);

                        // A state name that does not parse leaves State unchanged and skips the
                        // trace.
                        AudioStateType state;
                        // Enum.TryParse is case-sensitive here and also accepts numeric text, so
                        // "2" yields the member whose value is 2 even if no member is defined with
                        // it.
                        bool success = Enum.TryParse<AudioStateType>(text, out state);
                        if (!success)
                        {
                            break;
                        }

                        State = state;

                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_Progress:
                    {
                        text = GetXmlText(reader);
                        // double.Parse uses the current culture, which is the same culture
                        // WriteXml uses through double.ToString.
                        Progress = double.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                case XML_Duration:
                    {
                        text = GetXmlText(reader);
                        // Unlike State, text that is not a number makes double.Parse throw a
                        // FormatException instead of being skipped.
                        Duration = double.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, System.Diagnostics.TraceEventId.Tracing, className + method_tag + ": " + reader.Name + ": " + text);
                    }
                    break;
                default:
                    {
                        // An unknown element assigns nothing and throws nothing here. Its text is
                        // still read through GetXmlText for the error trace.
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, System.Diagnostics.TraceEventId.InternalError, className + method_tag + ": " + reader.Value + ": " + GetXmlText(reader));
                    }
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException if the given table already has one of these keys,
        /// so it must not hold them beforehand.
        /// </summary>
        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            const string method_tag = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            hashtable.Add(XML_Name, Name);
            // Stored as an int. FromHashtable expects it to come back as a double.
            hashtable.Add(XML_State, (int)State);
            hashtable.Add(XML_Progress, Progress);
            hashtable.Add(XML_Duration, Duration);
        }

        /// <summary>
        /// Receives one entry per call. The keys are the same XML_ constants that ToHashtable
        /// writes.
        /// </summary>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            const string method_tag = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            // A key that is not a string throws InvalidCastException before the switch.
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_Name:
                    // A null value leaves Name null, not empty.
                    Name = (string)entry.Value;
                    break;
                case XML_State:
                    // The value is unboxed as double and converted to the enum, e.g. 2.0 becomes
                    // the member whose value is 2. Values that are not defined are not rejected.
                    State = (AudioStateType)((double)entry.Value);
                    break;
                case XML_Progress:
                    // Unboxing needs a boxed double exactly. A boxed int such as 5 throws
                    // InvalidCastException.
                    Progress = (double)entry.Value;
                    break;
                case XML_Duration:
                    Duration = (double)entry.Value;
                    break;
                default:
                    {
                        // An unknown key changes nothing and is only traced at Error level.
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, System.Diagnostics.TraceEventId.InternalError, className + method_tag);
                    }
                    break;
            }
        }
        #endregion Overrides of JsonSerializableBase

        #region Private Methods

        /// <summary>
        /// Sets the defaults that both constructors rely on, so a deserialized instance starts from
        /// these values.
        /// </summary>
        private void initializeProperties()
        {
            const string method_tag = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            Name = string.Empty;
            State = AudioStateType.Stopped;
            Duration = 0;
            Progress = 0;
        }

        /// <summary>
        /// Duration and Progress are compared with exact double equality.
        /// </summary>
        private bool equals(AudioStreamPropertiesType a, AudioStreamPropertiesType b)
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

            // Checks stop at the first mismatch, and their order does not change the result.
            // Because NaN never equals NaN, an instance whose Duration or Progress is NaN is not
            // equal even to itself.
            if (a.Duration != b.Duration)
            {
                return false;
            }

            // Compares by value, ordinally and case-sensitively, so "Intro" and "intro" differ.
            if (a.Name != b.Name)
            {
                return false;
            }

            if (a.Progress != b.Progress)
            {
                return false;
            }

            if (a.State != b.State)
            {
                return false;
            }

            return true;
        }
        #endregion Private Methods
    }
}
