using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Tour
{
    /// <summary>
    /// One row of a tour table: the enabled flag, name and dwell (seconds) every tour point has, in
    /// the columns TourTableBaseColumnsType names. A derived point adds its own columns after these
    /// and reads and writes them in its ReadXml/WriteXml and ToHashtable/FromHashtable overrides.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public abstract class TourPointBase : DataRow, ITourPoint
    {
        internal const string className = "TourPointBase";

        public const string XML_Enabled = "Enabled";
        public const string XML_Name = "Name";
        public const string XML_Dwell = "Dwell";

        protected int EnabledIndex { get; set; }
        protected int NameIndex { get; set; }
        protected int DwellIndex { get; set; }

        /// <summary>Name of the element that closes this point in XML.</summary>
        public string ReadXmlEndElementName { get; set; }

        public bool Enabled
        {
            get { return (bool)base[EnabledIndex]; }
            set { base[EnabledIndex] = value; }
        }

        public string Name
        {
            get { return (string)base[NameIndex]; }
            set { base[NameIndex] = value; }
        }

        public int Dwell
        {
            get { return (int)base[DwellIndex]; }
            set { base[DwellIndex] = value; }
        }

        protected TourPointBase(DataRowBuilder builder)
            : base(builder)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, className + "::TourPointBase");
            InitializeColumnIndexes();
        }

        #region Initialization
        protected virtual void InitializeColumnIndexes()
        {
            EnabledIndex = (int)TourTableBaseColumnsType.Enabled;
            NameIndex = (int)TourTableBaseColumnsType.Name;
            DwellIndex = (int)TourTableBaseColumnsType.Dwell;
        }

        protected virtual void Initialize()
        {
            Enabled = true;
            Name = string.Empty;
            Dwell = 0;
        }

        /// <summary>Sets the default values of a new point (the table calls it once it has the row).</summary>
        internal void InitializePoint()
        {
            Initialize();
        }
        #endregion

        #region XML
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>Reads the base field the reader stands on (an Enabled, Name or Dwell element).</summary>
        public void ReadXml(XmlReader reader)
        {
            switch (reader.Name)
            {
                case XML_Enabled:
                    Enabled = bool.Parse(GetXmlText(reader));
                    break;
                case XML_Name:
                    Name = GetXmlText(reader);
                    break;
                case XML_Dwell:
                    Dwell = int.Parse(GetXmlText(reader));
                    break;
            }
        }

        /// <summary>Reads the point's elements up to the closing element endElementName.</summary>
        public virtual void ReadXml(XmlReader reader, string endElementName)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    ReadXml(reader);
                }
                else if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == endElementName))
                {
                    break;
                }
            }
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            WriteString(writer, XML_Enabled, Enabled.ToString());
            WriteString(writer, XML_Name, Name);
            WriteString(writer, XML_Dwell, Dwell.ToString());
        }

        /// <summary>Returns the text of the element the reader stands on and leaves it on the text node.</summary>
        protected string GetXmlText(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return string.Empty;
            }
            reader.Read();
            return reader.NodeType != XmlNodeType.Text ? string.Empty : reader.Value;
        }

        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }
        #endregion

        #region JSON
        public string Stringify()
        {
            return Json.JsonEncode(ToHashtable());
        }

        public void ParseJson(string json)
        {
            FromHashtable((Hashtable)Json.JsonDecode(json));
        }

        public Hashtable ToHashtable()
        {
            Hashtable hashtable = new Hashtable();
            ToHashtable(hashtable);
            return hashtable;
        }

        public void FromHashtable(Hashtable hashtable)
        {
            foreach (DictionaryEntry entry in hashtable)
            {
                FromHashtable(entry);
            }
        }

        public Type GetPropertyType(string name)
        {
            return GetType().GetProperty(name).PropertyType;
        }

        public object GetPropertyValue(string name)
        {
            return GetType().GetProperty(name).GetValue(this, null);
        }

        protected virtual void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add(XML_Enabled, Enabled);
            hashtable.Add(XML_Name, Name);
            hashtable.Add(XML_Dwell, Dwell);
        }

        /// <summary>Numbers come back from JSON as double.</summary>
        protected virtual void FromHashtable(DictionaryEntry entry)
        {
            switch ((string)entry.Key)
            {
                case XML_Enabled:
                    Enabled = (bool)entry.Value;
                    break;
                case XML_Name:
                    Name = (string)entry.Value;
                    break;
                case XML_Dwell:
                    Dwell = (int)(double)entry.Value;
                    break;
            }
        }
        #endregion
    }
}
