/*
 * Holds one anchor that ties a pixel of a map image to a latitude and longitude, and moves it
 * between three forms: the semicolon text of ToString and Parse, XML elements through WriteXml and
 * ParseXml, and a hashtable through ToHashtable and FromHashtable. All three write numbers with
 * the invariant culture, so a saved anchor reads back the same on any machine; each XML or
 * hashtable read handles one key and sets only its own part of ImagePoint or Coordinate.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace CommonControls.Components
{
    /// <summary>
    /// One anchor of a map image: a pixel of the image (ImagePoint) and the place it shows
    /// (Coordinate: X the latitude, Y the longitude, in degrees). The text form is
    /// "x;y;latitude;longitude".
    /// </summary>
    public class MapAnchorType : JsonSerializableBase
    {
        private const string className = "MapAnchorType";
        private const string XML_ElementName = "Anchors";
        private const string XML_ImagePoint = "Point";
        private const string XML_Latitude = "Lat";
        private const string XML_Longitude = "Lon";
        private const char SEPARATOR = ';';

        /// <summary>
        /// The inherited ReadXmlEndElementName is set to "Anchors" on every construction, since the
        /// two-argument constructor chains here.
        /// </summary>
        public MapAnchorType()
        {
            ReadXmlEndElementName = XML_ElementName;
        }

        public MapAnchorType(Point imagePoint, PointD coordinate)
            : this()
        {
            ImagePoint = imagePoint;
            Coordinate = coordinate;
        }

        public Point ImagePoint { get; set; }

        public PointD Coordinate { get; set; }

        public override string ToString()
        {
            // The "R" format writes each double so it parses back to the same value; for example
            // point (10, 20) at 47.5, 8.25 gives "10;20;47.5;8.25".
            return string.Join(SEPARATOR.ToString(), ImagePoint.X.ToString(CultureInfo.InvariantCulture), ImagePoint.Y.ToString(CultureInfo.InvariantCulture),
                Coordinate.X.ToString("R", CultureInfo.InvariantCulture), Coordinate.Y.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads the text form; null when the text is not an anchor.
        /// </summary>
        public static MapAnchorType Parse(string text)
        {
            // Null becomes an empty string, which splits into a single part and so fails the count
            // check below instead of throwing.
            string[] parts = (text ?? string.Empty).Split(SEPARATOR);
            int x, y;
            double latitude, longitude;
            // Exactly four parts are needed: two integers (a sign and surrounding spaces allowed),
            // then two floating-point numbers that may carry a decimal point or exponent but no
            // thousands separators; the first failing test ends the chain.
            if (parts.Length != 4
                || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x)
                || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y)
                || !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                || !double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
            {
                // Bad text is traced as a warning and the caller gets null rather than an
                // exception.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_FORMAT_ERROR, className + "::Parse: " + text);
                return null;
            }
            return new MapAnchorType(new Point(x, y), new PointD(latitude, longitude));
        }

        public override void WriteXml(XmlWriter writer)
        {
            // The pixel goes into one element as "x,y", while latitude and longitude get an
            // element each.
            WriteString(writer, XML_ImagePoint, ImagePoint.X.ToString(CultureInfo.InvariantCulture) + "," + ImagePoint.Y.ToString(CultureInfo.InvariantCulture));
            WriteString(writer, XML_Latitude, Coordinate.X.ToString("R", CultureInfo.InvariantCulture));
            WriteString(writer, XML_Longitude, Coordinate.Y.ToString("R", CultureInfo.InvariantCulture));
        }

        protected override void ParseXml(XmlReader reader)
        {
            switch (reader.Name)
            {
                case XML_ImagePoint:
                    ImagePoint = CommonUtilities.ParsePoint(GetXmlText(reader));
                    break;
                case XML_Latitude:
                    // Each coordinate element replaces only its own half and keeps the other, so
                    // Lat and Lon may come in either order; double.Parse throws on text that is no
                    // number.
                    Coordinate = new PointD(double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture), Coordinate.Y);
                    break;
                case XML_Longitude:
                    Coordinate = new PointD(Coordinate.X, double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture));
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add(XML_ImagePoint, ImagePoint.X.ToString(CultureInfo.InvariantCulture) + "," + ImagePoint.Y.ToString(CultureInfo.InvariantCulture));
            hashtable.Add(XML_Latitude, Coordinate.X);
            hashtable.Add(XML_Longitude, Coordinate.Y);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            switch ((string)entry.Key)
            {
                case XML_ImagePoint:
                    ImagePoint = CommonUtilities.ParsePoint((string)entry.Value);
                    break;
                case XML_Latitude:
                    Coordinate = new PointD(Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture), Coordinate.Y);
                    break;
                case XML_Longitude:
                    Coordinate = new PointD(Coordinate.X, Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture));
                    break;
            }
        }
    }
}
