/*
 * Holds a named sound and its file path, readable and writable as XML or as a hashtable. When the
 * second constructor gets no path, it looks the name up case-insensitively among the JSON entries
 * in DataManager.Instance.SettingCapPrecursorSounds and takes Name and Path from the first match.
 * Its serialization methods handle only Name and Path and never call the base class. Unknown
 * elements or keys are logged as warnings and ignored.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace ObneVex.Automation
{
    [XmlRoot("PrecursorSound"), System.Runtime.InteropServices.ComVisible(false)]
    public class PrecursorSound : JsonSerializableBase
    {
        /// <summary>
        /// Used in trace messages and as ReadXmlEndElementName, the same text as the XmlRoot name.
        /// </summary>
        private const string className = "PrecursorSound";

        #region XML fields
        private const string XML_Name = "Name";
        private const string XML_Path = "Path";
        #endregion

        #region public XML fields
        [XmlElement(XML_Name, IsNullable = false)]
        public string Name { get; set; }

        [XmlElement(XML_Path, IsNullable = false)]
        public string Path { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public PrecursorSound()
        {
            const string METHOD = "::PrecursorSound";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            ReadXmlEndElementName = className;

            this.Name = string.Empty;
            this.Path = string.Empty;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PrecursorSound(string name = "", string path = "")
        {
            // A call with no arguments binds to the parameterless constructor, so this one runs
            // only when at least one argument is given.
            const string METHOD = "::PrecursorSound(String, String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            ReadXmlEndElementName = className;

            // Path starts empty; the settings lookup runs only when the path argument is null or
            // empty.
            this.Path = string.Empty;
            if (string.IsNullOrEmpty(path))
            {
                // The name is lowercased for the comparison and stays lowercased whether or not a
                // match is found. For example, "Chime" matches a setting named "CHIME", and Name
                // becomes "chime".
                name = name.ToLower();
                foreach (string jsonSetting in DataManager.Instance.SettingCapPrecursorSounds)
                {
                    PrecursorSound tmpPreSound = new PrecursorSound();
                    // Each setting is parsed into a temporary object only to read its name; a null
                    // or empty name is left as it is and cannot match a lowercased non-empty name.
                    tmpPreSound.ParseJson(jsonSetting);
                    if (string.IsNullOrEmpty(tmpPreSound.Name) == false)
                    {
                        tmpPreSound.Name = tmpPreSound.Name.ToLower();
                    }
                    if (tmpPreSound.Name == name)
                    {
                        // The matching JSON is parsed into this object, then Name and Path are set
                        // from the temporary copy, so Name ends up lowercased. Returning at the
                        // first match means later entries with the same name are ignored.
                        this.ParseJson(jsonSetting);
                        this.Name = tmpPreSound.Name;
                        this.Path = tmpPreSound.Path;
                        return;
                    }
                }
            }
            // Reached when a path was given, with the name kept in its original case, or when no
            // setting matched, with the name lowercased and Path empty.
            this.Name = name;
            this.Path = path;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns a descriptive string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            const String METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            return "PreSound: " + Name;
        }

        #region overridden JsonSerializableBase methods
        /// <summary>
        /// writes the XML representation of the object
        /// </summary>
        /// <param name="writer">XML document</param>
        public override void WriteXml(XmlWriter writer)
        {
            const String METHOD = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Only Name and Path are written; no base content follows.
            WriteString(writer, XML_Name, Name);
            WriteString(writer, XML_Path, Path);
        }

        /// <summary>
        /// Reads and parses the XML
        /// </summary>
        /// <param name="reader">XML document</param>
        protected override void ParseXml(XmlReader reader)
        {
            const String METHOD = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            switch (reader.Name)
            {
                case XML_Name:
                    Name = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + Name);
                    break;
                case XML_Path:
                    Path = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + Path);
                    break;
                // Unlike the action classes, unknown elements are not passed to the base parser;
                // they are only logged.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                        className + METHOD + ": unknown: " + reader.Name);
                    break;
            }
        }

        /// <summary>
        /// adds/removes elements to the supplied dictionary
        /// </summary>
        /// <param name="hashtable">dictionary containing XML elements and values</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const String METHOD = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Hashtable.Add throws ArgumentException if the passed table already holds a "Name" or
            // "Path" key.
            hashtable.Add(XML_Name, Name);
            hashtable.Add(XML_Path, Path);
        }

        /// <summary>
        /// populates the object with the dictionary
        /// </summary>
        /// <param name="entry">XML element and value</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String METHOD = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            string jsonEntryKey = (string)entry.Key;
            switch (jsonEntryKey)
            {
                case XML_Name:
                    // Both values are expected as strings; any other type throws
                    // InvalidCastException on the cast.
                    Name = (string)entry.Value;
                    break;
                case XML_Path:
                    Path = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                        className + METHOD + ": unknown: " + jsonEntryKey);
                    break;
            }
        }
        #endregion

        #endregion
    }
}
