/*
 * Holds a CAP polygon as an ordered list of points and converts it to and from space separated
 * "x,y" text. ReadXml and FromHashtable both parse through TryParse and end with an empty polygon
 * on bad text, never a partly filled one. ToString builds the text that WriteXml, ToHashtable and
 * GetHashCode reuse, so Stringify gives {"Polygon":{"polygon":"38.47,-120.14 ..."}}. Equality is
 * an exact, ordered match of each point.
 */
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// A CAP polygon: space separated "lat,lon" pairs, the first pair repeated as the last, e.g.
    /// &lt;polygon&gt;38.47,-120.14 38.34,-119.95 38.52,-119.74 38.47,-120.14&lt;/polygon&gt;.
    /// </summary>
    [XmlRoot("polygon", IsNullable = false)]
    [ComVisible(false)]
    public class Polygon : JsonSerializableBase
    {
        #region Constants

        const string XML_polygon = "polygon";
        const string className = "Polygon";

        #endregion

        #region Properties

        /// <summary>
        /// The constructor, ReadXml and FromHashtable each put a fresh list here, and TryParse
        /// hands back a list even on failure, so this is not null.
        /// </summary>
        private List<PointD> points;

        /// <summary>
        /// Callers get a read-only view of the current list; a later ReadXml or FromHashtable swaps
        /// in a new list that a view taken earlier does not see.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<PointD> Points { get { return points.AsReadOnly(); } }

        #endregion

        #region Construction

        public Polygon()
        {
            const string TAG = "::Polygon";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            initializeProperties();
        }

        #endregion

        #region Methods

        #region XML

        /// <summary>
        /// Reads a single text element; a value that cannot be parsed leaves the polygon empty.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            const string TAG = "::ReadXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // Clearing first means text that fails to parse leaves the polygon empty, not holding
            // points from an earlier read.
            initializeProperties();

            reader.MoveToContent();

            // Taken while the reader is still on the start element; a self-closing polygon has no
            // end tag, so the loop below would read past it.
            bool empty = reader.IsEmptyElement;
            List<PointD> value;
            if (TryParse(GetXmlText(reader), out value))
            {
                points = value;
            }

            if (empty)
            {
                return;
            }
            // Skips any remaining nodes up to the matching end tag; if none comes, Read returns
            // false at the end of input and the method returns.
            while (reader.Read())
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == endElementName))
                {
                    return;
                }
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            const string TAG = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            WriteString(writer, XML_polygon, ToString());
        }

        public override string ToString()
        {
            List<string> pairs = new List<string>();
            foreach (PointD point in points)
            {
                // Invariant culture keeps a decimal point, which a culture's decimal comma would
                // clash with; points (38.47,-120.14) and (38.34,-119.95) give "38.47,-120.14
                // 38.34,-119.95", and no points give "".
                pairs.Add(point.X.ToString(CultureInfo.InvariantCulture) + ',' + point.Y.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(" ", pairs);
        }

        /// <summary>
        /// Parses "lat,lon lat,lon ..." (decimal point, whatever the culture). Returns false with
        /// an empty list on null, empty or malformed input, and never throws.
        /// </summary>
        public static bool TryParse(string value, out List<PointD> points)
        {
            const string TAG = "::TryParse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            points = new List<PointD>();
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (string pair in value.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = pair.Split(',');
                double x;
                double y;
                // A pair needs exactly two comma separated numbers, so "38.4,-120.1,0" fails;
                // NumberStyles.Float allows a sign, a decimal point and an exponent but no
                // thousands separator.
                if (values.Length != 2
                    || !double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.WARNING_ALL, className + TAG + ": " + pair);
                    // The list is replaced, not trimmed: for "1,2 3,x" the point (1,2) is dropped
                    // along with the bad pair.
                    points = new List<PointD>();
                    return false;
                }
                points.Add(new PointD(x, y));
            }
            // Text made only of whitespace yields no pairs, so it returns false.
            return points.Count > 0;
        }

        #endregion

        #region Equalitable

        public override bool Equals(object obj)
        {
            var value = obj as Polygon;
            if (value == null)
                return false;

            return IsSimilar(value);
        }

        public override int GetHashCode()
        {
            // Polygons whose points have the same X and Y values in the same order produce the
            // same text and so the same hash.
            return ToString().GetHashCode();
        }

        #endregion

        /// <summary>
        /// Same points in the same order, compared by exact value.
        /// </summary>
        public bool IsSimilar(Polygon polygon)
        {
            const string TAG = "::IsSimilar";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // Counts must match first, and order counts, so the same ring listed from another
            // start point is not similar.
            if (polygon == null || polygon.points.Count != points.Count)
                return false;
            for (int i = 0; i < points.Count; i++)
            {
                if (!points[i].Equals(polygon.points[i]))
                    return false;
            }
            return true;
        }

        #region XmlIO

        protected override void ParseXml(XmlReader reader)
        {
            const string TAG = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.WARNING_ALL, className + TAG + ": not implemented");
        }

        #endregion

        #region Hashtable

        protected override void ToHashtable(Hashtable hashtable)
        {
            const string TAG = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            hashtable.Add(XML_polygon, this.ToString());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string TAG = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            var key = (string)entry.Key;
            switch (key)
            {
                case XML_polygon:
                    List<PointD> value;
                    // TryParse always supplies a list, so a malformed value empties the polygon
                    // instead of keeping the old points.
                    TryParse((string)entry.Value, out value);
                    points = value;
                    break;
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, className + TAG + ": " + key);
                    break;
            }
        }

        #endregion

        void initializeProperties()
        {
            ReadXmlEndElementName = XML_polygon;
            points = new List<PointD>();
        }

        #endregion
    }
}
