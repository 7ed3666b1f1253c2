/*
 * Models one area element: a description, an optional polygon and circle, any number of geocodes,
 * and altitude and ceiling text. It converts the area to and from XML and a Hashtable form, and
 * compares it with other areas. Geocodes are not stored directly as they are read. ParseXml and
 * FromHashtable collect them in the private geocodeList buffer, and the buffer becomes the Geocode
 * array only after a read. Equals is a strict field-by-field match. IsSimilar and GetDifferences
 * apply the same looser, one-sided checks; one returns a bool and the other the names of the
 * fields that fail.
 */
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    [XmlRoot("area", IsNullable = false)]
    [ComVisible(false)]
    public class Area : JsonSerializableBase
    {
        #region Constants

        private const string className = "Area";
        /// <summary>
        /// These names are both the XML element names and the Hashtable keys, so changing one
        /// changes both the XML and the Hashtable format.
        /// </summary>
        public const string XML_area = "area";
        private const string XML_areaDesc = "areaDesc";
        private const string XML_polygon = "polygon";
        private const string XML_circle = "circle";
        private const string XML_geocode = "geocode";
        private const string XML_altitude = "altitude";
        private const string XML_ceiling = "ceiling";

        #endregion

        #region Properties

        /// <summary>
        /// The constructor sets this to an empty string rather than null. WriteXml therefore writes
        /// an areaDesc element, and ToHashtable adds an areaDesc key, unless a caller sets it to
        /// null.
        /// </summary>
        [XmlElement("areaDesc", IsNullable = true)]
        public string AreaDesc { get; set; }

        [XmlElement("polygon", IsNullable = true)]
        public Polygon Polygon { get; set; }

        [XmlElement("circle", IsNullable = false)]
        public Circle Circle { get; set; }

        /// <summary>
        /// Null until geocodes are read. WriteXml and ToHashtable skip both a null array and an
        /// empty one.
        /// </summary>
        [XmlElement("geocode", IsNullable = false)]
        public Geocode[] Geocode { get; set; }

        /// <summary>
        /// Altitude and Ceiling stay as raw text and are compared by exact string equality, so null
        /// and "" count as different.
        /// </summary>
        [XmlElement("altitude", IsNullable = false)]
        public string Altitude { get; set; }

        [XmlElement("ceiling", IsNullable = false)]
        public string Ceiling { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// initializeProperties also creates the geocodeList buffer, which ReadXml, ParseXml and
        /// FromHashtable need, so instances must come through this constructor.
        /// </summary>
        public Area()
        {
            const string TAG = "::Area";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            initializeProperties();
        }

        #endregion

        #region Methods

        #region XML

        /// <summary>
        /// The buffer is cleared first so geocodes from an earlier read or FromHashtable call are
        /// not mixed in. If the read yields no geocode, Geocode keeps whatever value it had before
        /// the call; it is not reset to null.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            const string TAG = "::ReadXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            geocodeList.Clear();

            base.ReadXml(reader, endElementName);

            if (geocodeList.Count > 0)
            {
                Geocode = geocodeList.ToArray();
            }
        }

        /// <summary>
        /// Scratch list shared by ReadXml, ParseXml and FromHashtable. Its contents only matter
        /// between a clear and the copy into Geocode.
        /// </summary>
        List<Geocode> geocodeList;

        /// <summary>
        /// Child elements are written in a fixed order: areaDesc, polygon, circle, each geocode,
        /// altitude, ceiling. Null parts are left out, except AreaDesc.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const string TAG = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            writer.WriteStartElement(XML_area);
            WriteString(writer, XML_areaDesc, AreaDesc);
            if (Polygon != null)
                Polygon.WriteXml(writer);
            if (Circle != null)
                Circle.WriteXml(writer);
            if (Geocode != null && Geocode.Length > 0)
            {
                foreach (var g in Geocode)
                    g.WriteXml(writer);
            }
            if (Altitude != null)
                WriteString(writer, XML_altitude, Altitude);
            if (Ceiling != null)
                WriteString(writer, XML_ceiling, Ceiling);
            writer.WriteEndElement();
        }

        #endregion

        #region Equalitable

        /// <summary>
        /// Any non-Area object, including a subclass seen through a different type test, fails here
        /// before the field comparison in equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string TAG = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (obj == null)
                return false;
            var value = obj as Area;
            if (value == null)
                return false;

            return equals(this, value);
        }

        public virtual bool Equals(Area value)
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

            // The hash uses only the string parts that Equals compares, so equal areas give the
            // same value.
            int hash = AreaDesc == null ? 0 : AreaDesc.GetHashCode();
            // With AreaDesc "X" and both other strings null, the hash is hash("X")*31*31. Polygon,
            // circle and geocodes are not hashed, so areas that differ only there share a hash,
            // which Equals still tells apart.
            hash = hash * 31 + (Altitude == null ? 0 : Altitude.GetHashCode());
            return hash * 31 + (Ceiling == null ? 0 : Ceiling.GetHashCode());
        }

        #endregion

        /// <summary>
        /// The check is one-sided: only parts set on this area constrain the other area, so
        /// a.IsSimilar(b) can be true while b.IsSimilar(a) is false. Altitude and Ceiling must
        /// match exactly. A polygon or circle present here must be similar to the other's. At least
        /// one geocode pair must be similar.
        /// </summary>
        public bool IsSimilar(Area area)
        {
            const string TAG = "::IsSimilar";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (area == null)
                return false;

            // An empty or null AreaDesc here accepts any description on the other area.
            if (!string.IsNullOrEmpty(AreaDesc))
            {
                if (string.IsNullOrEmpty(area.AreaDesc))
                    return false;
                if (AreaDesc.Contains(',')) // multiple area
                {
                    bool cont = false;
                    // Pieces are not trimmed. For "A, B" the pieces are "A" and " B", so the
                    // second matches only where the other text has the leading space. One piece
                    // found anywhere in the other text is enough.
                    string[] descArray = AreaDesc.Split(',');
                    foreach (string d in descArray)
                    {
                        if (area.AreaDesc.Contains(d))
                        {
                            cont = true;
                            break;
                        }
                    }
                    if (!cont)
                    {
                        return false;
                    }
                }
                else if (!area.AreaDesc.Contains(AreaDesc)) // single area
                {
                    return false;
                }
            }

            if (Altitude != area.Altitude)
                return false;
            if (Ceiling != area.Ceiling)
                return false;

            // A polygon on the other area alone does not fail the test; only this side's polygon
            // is checked.
            if (Polygon != null)
            {
                if (area.Polygon == null)
                    return false;
                if (!Polygon.IsSimilar(area.Polygon))
                    return false;
            }

            if (Circle != null)
            {
                if (area.Circle == null)
                    return false;
                if (!Circle.IsSimilar(area.Circle))
                    return false;
            }

            // Every pair of this area's and the other area's geocodes is tried, and a single
            // similar pair passes. If the other array is empty but not null, the loops never run
            // and the check fails.
            if (Geocode != null && Geocode.Length > 0)
            {
                if (area.Geocode == null)
                    return false;
                bool geoSimilar = false;
                for (int i = 0; i < area.Geocode.Length; i++)
                {
                    for (int x = 0; x < Geocode.Length; x++)
                    {
                        if (Geocode[x].IsSimilar(area.Geocode[i]))
                        {
                            geoSimilar = true;
                            // Once a match is found, geoSimilar cannot go back to false. The outer
                            // loop still runs to its end, but it only adds more tries.
                            x = Geocode.Length;
                            break;
                        }
                    }
                }
                if (!geoSimilar)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the same checks in the same order as IsSimilar, so it returns an empty string
        /// exactly when IsSimilar would return true. Otherwise it returns a comma-separated list of
        /// the failing field names.
        /// </summary>
        public string GetDifferences(Area area)
        {
            const string TAG = "::GetDifferences";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            // A null argument returns this area's string form, not a list of field names.
            if (area == null)
                return this.ToString();

            string differences = string.Empty;
            if (!string.IsNullOrEmpty(AreaDesc))
            {
                if (string.IsNullOrEmpty(area.AreaDesc))
                    differences += "AreaDesc,";
                else
                {
                    if (AreaDesc.Contains(',')) // multiple area
                    {
                        bool cont = false;
                        string[] descArray = AreaDesc.Split(',');
                        foreach (string d in descArray)
                        {
                            if (area.AreaDesc.Contains(d))
                            {
                                cont = true;
                                break;
                            }
                        }
                        if (!cont)
                        {
                            differences += "AreaDesc,";
                        }
                    }
                    else if (!area.AreaDesc.Contains(AreaDesc)) // single area
                    {
                        differences += "AreaDesc,";
                    }
                }
            }
            if (Altitude != area.Altitude)
                differences += "Altitude,";
            if (Ceiling != area.Ceiling)
                differences += "Ceiling,";
            if (Polygon != null)
            {
                if (area.Polygon == null)
                    differences += "Polygon,";
                else if (!Polygon.IsSimilar(area.Polygon))
                    differences += "Polygon,";
            }
            if (Circle != null)
            {
                if (area.Circle == null)
                    differences += "Circle,";
                else if (!Circle.IsSimilar(area.Circle))
                    differences += "Circle,";
            }

            if (Geocode != null && Geocode.Length > 0)
            {
                if (area.Geocode == null)
                    differences += "Geocode,";
                else
                {
                    bool geoSimilar = false;
                    for (int i = 0; i < area.Geocode.Length; i++)
                    {
                        for (int x = 0; x < Geocode.Length; x++)
                        {
                            if (Geocode[x].IsSimilar(area.Geocode[i]))
                            {
                                geoSimilar = true;
                                x = Geocode.Length;
                                break;
                            }
                        }
                    }
                    if (!geoSimilar)
                    {
                        // Each side's geocode values are joined with commas and the trailing comma
                        // is dropped. For values 1 and 2 against 3, the entry is
                        // "Geocode(1,2;3),".
                        string geocode1 = string.Empty;
                        for (int i = 0; i < Geocode.Length; i++)
                        {
                            geocode1 += Geocode[i].Value + ",";
                        }
                        if (geocode1.LastIndexOf(',') == geocode1.Length - 1)
                        {
                            geocode1 = geocode1.Substring(0, geocode1.LastIndexOf(','));
                        }
                        string geocode2 = string.Empty;
                        for (int i = 0; i < area.Geocode.Length; i++)
                        {
                            geocode2 += area.Geocode[i].Value + ",";
                        }
                        if (geocode2.LastIndexOf(',') == geocode2.Length - 1)
                        {
                            geocode2 = geocode2.Substring(0, geocode2.LastIndexOf(','));
                        }
                        differences += "Geocode(" + geocode1 + ";" + geocode2 + "),";
                    }
                }
            }

            // Each name is added with a trailing comma that is removed here. If Altitude and
            // Ceiling differ, "Altitude,Ceiling," becomes "Altitude,Ceiling".
            if (string.IsNullOrEmpty(differences))
                return string.Empty;
            if (differences.LastIndexOf(',') == differences.Length - 1)
            {
                return differences.Substring(0, differences.LastIndexOf(','));
            }
            return differences;
        }

        #region XmlIO

        /// <summary>
        /// Maps one element, chosen by the reader's current name, onto the matching property.
        /// Polygon and circle are replaced by fresh instances that read their own content from the
        /// reader.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            const string TAG = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            var nodeName = reader.Name;
            switch (nodeName)
            {
                case XML_area:
                    // The wrapping area element carries no data here and is only traced.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":" + XML_area + ' ' + reader.Value);
                    break;
                case XML_areaDesc:
                    AreaDesc = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":AreaDesc " + AreaDesc);
                    break;
                case XML_polygon:
                    Polygon = new Polygon();
                    Polygon.ReadXml(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Polygon " + Polygon.ToString());
                    break;
                case XML_circle:
                    Circle = new Circle();
                    Circle.ReadXml(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Circle " + Circle.ToString());
                    break;
                // Geocodes go into the buffer, not into Geocode. ReadXml copies the buffer once
                // reading is complete, so several geocode elements collect into one array.
                case XML_geocode:
                    var geocode = new Geocode();
                    geocode.ReadXml(reader);
                    geocodeList.Add(geocode);
                    break;
                case XML_altitude:
                    Altitude = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Altitude " + Altitude);
                    break;
                case XML_ceiling:
                    Ceiling = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Ceiling " + Ceiling);
                    break;
                // Unknown element names are logged as errors and otherwise ignored; they do not
                // stop the read.
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, className + TAG + ": " + reader.Name);
                    break;
            }
        }

        #endregion

        #region Hashtable

        /// <summary>
        /// Uses the same keys as the XML names. Hashtable.Add throws if a key is already present,
        /// so the table passed in must not already hold these keys.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string TAG = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (AreaDesc != null)
                hashtable.Add(XML_areaDesc, AreaDesc);
            if (Polygon != null)
            {
                hashtable.Add(XML_polygon, Polygon.ToHashtable());
            }
            if (Circle != null)
            {
                hashtable.Add(XML_circle, Circle.ToHashtable());
            }
            // Geocodes become an ArrayList of per-geocode Hashtables, which is the shape
            // FromHashtable expects back.
            if (Geocode != null && Geocode.Length > 0)
            {
                var list = new ArrayList();
                foreach (var g in Geocode)
                {
                    list.Add(g.ToHashtable());
                }
                hashtable.Add(XML_geocode, list);
            }
            if (Altitude != null)
                hashtable.Add(XML_altitude, Altitude);
            if (Ceiling != null)
                hashtable.Add(XML_ceiling, Ceiling);
        }

        /// <summary>
        /// Handles one key per call. The casts assume the shapes ToHashtable produces: strings for
        /// text fields, a Hashtable for polygon and circle, and an ArrayList of Hashtables for
        /// geocode. Any other non-null type throws InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string TAG = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            var key = (string)entry.Key;
            switch (key)
            {
                case XML_area:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":" + XML_area + ' ' + (string)entry.Value);
                    break;
                case XML_areaDesc:
                    AreaDesc = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":AreaDesc " + AreaDesc);
                    break;
                case XML_polygon:
                    Polygon = new Polygon();
                    Polygon.FromHashtable((Hashtable)entry.Value);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Polygon " + Polygon.ToString());
                    break;
                case XML_circle:
                    Circle = new Circle();
                    Circle.FromHashtable((Hashtable)entry.Value);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Circle " + Circle.ToString());
                    break;
                case XML_geocode:
                    // This local shadows the field, which is why the field is reached through
                    // this.geocodeList below.
                    var geocodeList = (ArrayList)entry.Value;
                    // A null list logs an error and leaves Geocode unchanged.
                    if (geocodeList == null)
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, className + TAG);
                        break;
                    }
                    this.geocodeList.Clear();
                    foreach (var o in geocodeList)
                    {
                        var h = o as Hashtable;
                        // Items that are not Hashtables are skipped individually, so one bad item
                        // does not drop the rest.
                        if (h == null)
                        {
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, className + TAG);
                            continue;
                        }

                        var geocode = new Geocode();
                        geocode.FromHashtable(h);
                        // The buffered list is copied into Geocode once the loop is done.
                        this.geocodeList.Add(geocode);
                    }
                    // If every item was skipped, Geocode becomes an empty array rather than null;
                    // WriteXml and ToHashtable then skip it.
                    Geocode = this.geocodeList.ToArray();
                    break;
                case XML_altitude:
                    Altitude = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Altitude " + Altitude);
                    break;
                case XML_ceiling:
                    Ceiling = (string)entry.Value;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.VERBOSE_ALL, className + TAG + ":Ceiling " + Ceiling);
                    break;
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, className + TAG + ": " + key);
                    break;
            }

        }

        #endregion

        #region -

        /// <summary>
        /// Sets the defaults the rest of the class relies on: a fresh geocode buffer, an empty
        /// AreaDesc, and null for every optional part.
        /// </summary>
        private void initializeProperties()
        {
            const string TAG = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            geocodeList = new List<Geocode>();
            // Uses the same name for the base's ReadXmlEndElementName that WriteXml uses for the
            // wrapping element.
            ReadXmlEndElementName = XML_area;
            AreaDesc = string.Empty;
            Polygon = null;
            Circle = null;
            Geocode = null;
            Altitude = null;
            Ceiling = null;
        }

        /// <summary>
        /// Strict comparison: strings must be identical, and each part must be null on both sides
        /// or equal on both sides.
        /// </summary>
        bool equals(Area a, Area b)
        {
            const string TAG = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE_ALL, className + TAG);

            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;
            if (a.AreaDesc != b.AreaDesc)
                return false;
            if (a.Altitude != b.Altitude)
                return false;
            if (a.Ceiling != b.Ceiling)
                return false;

            if (a.Polygon == null && b.Polygon != null)
                return false;
            if (a.Polygon != null && b.Polygon == null)
                return false;
            if ((a.Polygon != null) && (b.Polygon != null))
            {
                if (!(a.Polygon.Equals(b.Polygon)))
                    return false;
            }

            if (a.Circle == null && b.Circle != null)
                return false;
            if (a.Circle != null && b.Circle == null)
                return false;
            if ((a.Circle != null) && (b.Circle != null))
            {
                if (!(a.Circle.Equals(b.Circle)))
                    return false;
            }

            if (a.Geocode == null && b.Geocode != null)
                return false;
            if (a.Geocode != null && b.Geocode == null)
                return false;
            if ((a.Geocode != null) && (b.Geocode != null))
            {
                // Geocodes are compared by position, so [1,2] and [2,1] are not equal even though
                // IsSimilar would accept them.
                if (a.Geocode.Length != b.Geocode.Length)
                    return false;
                for (int index = 0; index < a.Geocode.Length; index++)
                {
                    if (!a.Geocode[index].Equals(b.Geocode[index]))
                        return false;
                }
            }

            return true;
        }

        #endregion

        #endregion
    }

    // http://stackoverflow.com/questions/1520280/unit-testing-xml-serialization
    [ComVisible(false)]
    public class AreaTest
    {
        /// <summary>
        /// Deserializes a sample area with XmlSerializer, serializes it back and logs the timing of
        /// both steps and the resulting XML. Any exception is logged instead of being thrown from
        /// the constructor.
        /// </summary>
        public AreaTest()
        {
            try
            {
                Type type = typeof(Area);
                string temp = "<area><areaDesc>EXTREME NORTH CENTRAL TUOLUMNE COUNTY IN CALIFORNIA, EXTREME NORTHEASTERN CALAVERAS COUNTY IN CALIFORNIA, SOUTHWESTERN ALPINE COUNTY IN CALIFORNIA</areaDesc><polygon>38.47,-120.14 38.34,-119.95 38.52,-119.74 38.62,-119.89 38.47,-120.14</polygon><geocode><valueName>SAME</valueName><value>006109</value></geocode><geocode><valueName>SAME</valueName><value>006009</value></geocode><geocode><valueName>SAME</valueName><value>006003</value></geocode></area>";

                XmlSerializer xmlSerializer = new XmlSerializer(type);

                StringReader stringReader = new StringReader(temp);

                Stopwatch sw = new Stopwatch();
                sw.Start();
                Area area = xmlSerializer.Deserialize(stringReader) as Area;
                // The stopwatch is read after deserializing and restarted before serializing, so
                // the two times are measured separately.
                long te = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.CRITICAL_ALL, "Area deserialize: " + te.ToString());

                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                // Omitting the XML declaration and mapping the empty prefix to the empty namespace
                // keep the output to the bare area element, without xmlns attributes.
                settings.OmitXmlDeclaration = true;
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", "");
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    sw.Restart();
                    xmlSerializer.Serialize(writer, area, ns);
                }
                te = sw.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.CRITICAL_ALL, "Area serialize: " + te.ToString());

                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.VERBOSE_ALL, sb.ToString());
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR_ALL, ex.ToString());
            }
        }
    }
}
