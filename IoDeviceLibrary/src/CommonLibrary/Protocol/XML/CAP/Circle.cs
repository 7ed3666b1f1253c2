/*
 * Holds a circle as a center point and an integer radius, read from and written as text of the
 * form "x,y radius". TryParse carries the parsing, and ReadXml and FromHashtable call it after
 * resetting both fields, so text that fails to parse leaves the zero defaults. ToString produces
 * the text that WriteXml and ToHashtable emit. Equality and similarity are the same test: equal
 * radius and equal center.
 */
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    [XmlRoot("circle", IsNullable = false)]
    [ComVisible(false)]
    public class Circle : JsonSerializableBase
    {
        #region Constants

        const string XML_circle = "circle";
        const string className = "Circle";

        #endregion

        #region Properties

        /// <summary>
        /// Private setters mean Center and Radius change only through ReadXml, FromHashtable and
        /// initializeProperties. XmlIgnore keeps the serializer from treating them as separate
        /// members.
        /// </summary>
        [XmlIgnore]
        public PointD Center { get; private set; }

        [XmlIgnore]
        public int Radius { get; private set; }

        #endregion

        #region Construction

        public Circle()
        {
            const string TAG = "::Circle";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            initializeProperties();
        }

        #endregion

        #region Methods

        #region XML

        /// <summary>
        /// Reads the whole element text, then advances the reader to the matching end element, so
        /// the caller resumes after this circle.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            const string TAG = "::ReadXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // Resets first so that a parse failure gives a zero center and radius instead of
            // values from an earlier read.
            initializeProperties();

            reader.MoveToContent();

            // <circle>38.47,-120.14 3500</circle>
            string value = GetXmlText(reader);
            PointD center;
            center = new PointD();
            int radius = 0;
            if (TryParse(value, out center, out radius))
            {
                Center = center;
                Radius = radius;
            }

            // Text or nested nodes after the value are skipped. If the end element never appears,
            // the loop ends when Read returns false at the end of the input.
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

            // The element text comes from ToString, so a circle centered at 0,0 is written with
            // empty text.
            WriteString(writer, XML_circle, ToString());
        }

        public override string ToString()
        {
            // A center of exactly 0,0 counts as unset and gives an empty string, whatever the
            // radius.
            if ((Center.X == 0.0f) && (Center.Y == 0.0f))
                return string.Empty;
            // The numbers use the invariant culture, so 38.47 always comes out as "38.47" and the
            // comma only separates the two coordinates.
            return Center.X.ToString(CultureInfo.InvariantCulture) + ',' + Center.Y.ToString(CultureInfo.InvariantCulture) + ' ' + Radius.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns false, with zero outputs, on null, empty or unparsable text, and logs the
        /// exception instead of throwing it. The center text is adapted to the current culture's
        /// decimal separator before double.Parse, which uses that culture.
        /// </summary>
        public static bool TryParse(string value, out PointD center, out int radius)
        {
            const string TAG = "::TryParse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // 38.47,-120.14 3500
            center = new PointD();
            radius = 0;

            if (string.IsNullOrEmpty(value))
                return false;
            // The radius must follow a single space. With two spaces, splitValue[1] is empty,
            // int.Parse fails and the result is false.
            string[] splitValue = value.Split(' ');
            try
            {
                // With a "." culture the text is parsed as is. With a "," culture, "1.5,2.5" first
                // becomes "1,5,2,5", which the branches below split back into two numbers.
                string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (decimalSeparator != ".")
                {
                    splitValue[0] = splitValue[0].Replace(".", decimalSeparator);
                }

                var values = splitValue[0].Split(',');
                // splitValue[0] holds no spaces, so this second split also yields one part, and a
                // center without a comma fails.
                if (values.Length < 2)
                {
                    values = splitValue[0].Split(' ');
                    if (values.Length < 2)
                    {
                        throw new FormatException(className + TAG + ": " + splitValue[0]);
                    }
                }
                else if (values.Length > 2)
                {
                    // all right - use next decimal separator
                    var rawValues = value.Split(' ')[0].Split(',');
                    // For "1.5,2.5" under a "," culture, rawValues is ["1.5","2.5"]. Each is
                    // converted separately, giving "1,5" and "2,5".
                    if (rawValues.Length == 2)
                    {
                        values = new string[] { rawValues[0].Replace(".", decimalSeparator), rawValues[1].Replace(".", decimalSeparator) };
                    }
                    else if (values.Length == 4)
                    {
                        // Reached when the raw text already uses commas as decimal marks.
                        // "38,47,-120,14" becomes x "38"+sep+"47" and y "-120"+sep+"14", with sep
                        // the culture's separator.
                        values[0] = values[0] + decimalSeparator + values[1];
                        values[1] = values[2] + decimalSeparator + values[3];
                    }
                    else
                        throw new InvalidOperationException(className + TAG + ": " + splitValue[0]);
                }
                double x = double.Parse(values[0]);
                double y = double.Parse(values[1]);
                center = new PointD(x, y);
                // The radius must be an integer. Text such as "3500.5", or a missing radius,
                // throws here and is reported as false.
                radius = int.Parse(splitValue[1]);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.WARNING_ALL, className + TAG + ": " + ex.ToString());
                return false;
            }

            return true;
        }

        #endregion

        #region Equalitable

        public override bool Equals(object obj)
        {
            const string TAG = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (obj == null)
                return false;
            var value = obj as Circle;
            if (value == null)
                return false;

            return equals(this, value);
        }

        public virtual bool Equals(Circle value)
        {
            const string TAG = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (value == null)
                return false;

            return equals(this, value);
        }

        public override int GetHashCode()
        {
            const string TAG = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // Only the radius is hashed. Equal circles always share a radius, so the hash stays
            // consistent with Equals.
            return Radius.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Uses the same test as equals: the radius must match and the centers must be equal by
        /// PointD.Equals.
        /// </summary>
        public bool IsSimilar(Circle circle)
        {
            const string TAG = "::IsSimilar";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (circle == null)
                return false;

            if (Radius != circle.Radius)
                return false;
            if (!(Center.Equals(circle.Center)))
                return false;
            return true;
        }

        #region XmlIO

        /// <summary>
        /// ReadXml is overridden and reads the text itself without calling this method, which only
        /// logs a warning.
        /// </summary>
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

            // Stores the same text as the XML element under the single key circle, so a 0,0 center
            // is stored as an empty string.
            hashtable.Add(XML_circle, this.ToString());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string TAG = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // case sensitive lowercase
            var key = (string)entry.Key;
            switch (key)
            {
                // The fields are reset before parsing, as in ReadXml, so a bad string leaves a
                // zero center and radius. The cast throws InvalidCastException if the value is not
                // a string.
                case XML_circle:
                    // <circle>38.47,-120.14 3500</circle>
                    Center = new PointD();
                    Radius = 0;
                    string value = (string)entry.Value;
                    PointD center;
                    center = new PointD();
                    int radius = 0;
                    if (TryParse(value, out center, out radius))
                    {
                        Center = center;
                        Radius = radius;
                    }
                    break;
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, className + TAG + ": " + key);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// ReadXmlEndElementName is set to circle, the same element name that ReadXml scans for to
        /// find its end.
        /// </summary>
        void initializeProperties()
        {
            const string TAG = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            ReadXmlEndElementName = XML_circle;
            Center = new PointD();
            Radius = 0;
        }

        /// <summary>
        /// Two null references compare equal. Otherwise the same radius and center test as
        /// IsSimilar applies.
        /// </summary>
        bool equals(Circle a, Circle b)
        {
            const string TAG = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;
            if (a.Radius != b.Radius)
                return false;
            if (!(a.Center.Equals(b.Center)))
                return false;
            return true;
        }

        #endregion
    }
}
