/*
 * Holds the display settings of a map image together with anchor points that tie image pixels to
 * geographic coordinates. The settings are a name, an image path, a circle count, the circle,
 * crosshair, grid and image toggles, a zoom level and an on-screen location. Each anchor feeds two
 * maps: pixel row to latitude and pixel column to longitude. The methods that add or clear anchors
 * then call updateProperties, which fits degrees-per-pixel rates from those maps and extrapolates
 * the coordinates of pixel (0,0). The settings round-trip through XML (WriteXml and ParseXml),
 * through hashtables for the JSON base (ToHashtable and FromHashtable) and through deprecated flat
 * string lists, and none of these forms carries the derived rates or corner, which readers rebuild
 * from the anchors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace CommonControls.Components
{
	/// <summary>
	/// Anchors are kept in three places: AnchorPoints holds them in insertion order and may hold
	/// several on the same pixel row or column, while the latitudes and longitudes maps keep only
	/// the last value per row and per column.
	/// </summary>
	[ComVisible(false)]
	public class MapProperties : JsonSerializableBase
	{
        #region class variables

		#region public data members

		/// <summary>
		/// Defaults applied by initializeProperties, and so by a new instance, by the copy
		/// constructor before it copies, and by InitializeProperties with a null source.
		/// </summary>
		public const string DEFAULT_MAP_NAME    = "map";

        public const string DEFAULT_IMAGE_PATH  = "";

        public const int DEFAULT_NUMBER_OF_CIRCLES = 5;

		public const bool DEFAULT_SHOW_CIRCLES     = false;
        public const bool DEFAULT_SHOW_CROSSHAIR   = false;
        public const bool DEFAULT_SHOW_GRID        = false;
        public const bool DEFAULT_SHOW_MAP_IMAGE   = false;
        
 
        public const int    DEFAULT_ZOOM_LEVEL = 1;

        /// <summary>
        /// Prefix of every trace message in this class, and the value assigned to
        /// ReadXmlEndElementName in initializeProperties.
        /// </summary>
        public static string className = "MapProperties";

		#endregion

		#region protected data members
		#endregion

		#region private data members

        /// <summary>
        /// Rates used until updateProperties can fit one; a map with fewer than two entries leaves
        /// its rate at whatever value it already has, so these stay until two anchors differ in row
        /// or in column.
        /// </summary>
        private const double   DEFAULT_LATITUDE_DEGREES_PER_PIXEL = 0.000010;
        private const double   DEFAULT_LONGITUDE_DEGREES_PER_PIXEL = 0.000010;

        /// <summary>
        /// These names are both the XML element names and the hashtable keys, so renaming one stops
        /// data written under the old name from being read back into that property.
        /// </summary>
        private const string XML_Name                    = "Name";
        private const string XML_ImagePath               = "Path";
        private const string XML_NumberOfCircles         = "CircleCnt";
        private const string XML_ShowCircles             = "Circles";
        private const string XML_ShowCrosshair           = "Crosshair";
        private const string XML_ShowGrid                = "Grid";
        private const string XML_ShowMapImage            = "ShowMap";
        private const string XML_ZoomLevel               = "Zoom";
        private const string XML_Location                = "Location";
        private const string XML_AnchorPoints            = "Anchors";

        /// <summary>
        /// Longitude per pixel column: the key is the anchor's ImagePoint.X and the value its
        /// Coordinate.Y; a later anchor on the same column replaces the earlier value.
        /// </summary>
        private Dictionary<int, double> longitudes;
        /// <summary>
        /// Latitude per pixel row: the key is the anchor's ImagePoint.Y and the value its
        /// Coordinate.X; as with longitudes, the last anchor on a row wins.
        /// </summary>
        private Dictionary<int, double> latitudes;

		#endregion

        #endregion


        #region class properties

		#region public properties

        /// <summary>
        /// Replaced with a new list only by initializeProperties; the methods here add to it
        /// together with the two maps so that the fit in updateProperties sees the same anchors.
        /// </summary>
        [XmlElement(XML_AnchorPoints, IsNullable = false)]
        public List<MapAnchorType> AnchorPoints
        {
            get;
            private set;
        }

        [XmlElement(XML_ImagePath, IsNullable = false)]
        public string ImagePath
        {
            get;
            set;
        }

        /// <summary>
        /// Signed rate set by updateProperties: its size is the mean absolute slope between anchor
        /// rows, and it is negative when the anchor at the largest y has the smaller latitude.
        /// </summary>
        [XmlIgnore]
        public double LatitudeDegreesPerPixel
        {
            get;
            private set;
        }

        /// <summary>
        /// Longitude counterpart of LatitudeDegreesPerPixel, fitted over pixel columns instead of
        /// rows.
        /// </summary>
        [XmlIgnore]
        public double LongitudeDegreesPerPixel
        {
            get;
            private set;
        }

        [XmlElement(XML_Name, IsNullable = false)]
        public string Name
        {
            get;
            set;
        }

        [XmlElement(XML_NumberOfCircles, IsNullable = false)]
        public int NumberOfCircles
        {
            get;
            set;
        }

        [XmlElement(XML_ShowCircles, IsNullable = false)]
        public bool ShowCircles
        {
            get;
            set;
        }

        [XmlElement(XML_ShowCrosshair, IsNullable = false)]
        public bool ShowCrosshair
        {
            get;
            set;
        }

        [XmlElement(XML_ShowGrid, IsNullable = false)]
        public bool ShowGrid
        {
            get;
            set;
        }

        [XmlElement(XML_ShowMapImage, IsNullable = false)]
        public bool ShowMapImage
        {
            get;
            set;
        }

        /// <summary>
        /// Extrapolated coordinates of pixel (0,0); after updateProperties, a coordinate whose map
        /// has fewer than two entries is 1.
        /// </summary>
        [XmlIgnore]
        public SpatialCoordinatesDataType TopLeftCornerLocation
        {
            get;
            private set;
        }

        [XmlElement(XML_ZoomLevel, IsNullable = false)]
        public int ZoomLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Written to XML and hashtables as the text of Point.ToString and read back through
        /// CommonUtilities.ParsePoint.
        /// </summary>
        [XmlElement(XML_Location, IsNullable = false)]
        public Point Location
        {
            get;
            set;
        }

        #endregion

		#region protected properties
		#endregion

		#region private properties
		#endregion

        #endregion


		#region public event handlers
		#endregion

		#region protected event handlers
		#endregion

		#region private event handlers
		#endregion



        #region external event raising functions


		#endregion


		#region class constructors and destructors

        /// <summary>
        /// Starts with the default settings, no anchors, the default rates and a
        /// default-constructed corner.
        /// </summary>
        public MapProperties()
        {
            string functionName = "::" + className + "()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// Copies the settings and rates of map, then rebuilds its anchors as new MapAnchorType
        /// instances made from each source anchor's ImagePoint and Coordinate. map must not be
        /// null, since the first member access would throw NullReferenceException.
        /// </summary>
        public MapProperties(MapProperties map)
        {
            string functionName = "::" + className + "(MapProperties)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            // This resets everything, including Location, to defaults. Location is copied
            // afterwards.
            initializeProperties();

            // Copied after initializeProperties so the source values overwrite the defaults it
            // just set.
            ImagePath            = map.ImagePath;
            Name                 = map.Name;
            NumberOfCircles      = map.NumberOfCircles;
            ShowCircles          = map.ShowCircles;
            ShowCrosshair        = map.ShowCrosshair;
            ShowGrid             = map.ShowGrid;
            ShowMapImage         = map.ShowMapImage;
            ZoomLevel            = map.ZoomLevel;
            Location             = map.Location;
            LatitudeDegreesPerPixel  = map.LatitudeDegreesPerPixel;
            // The maps are filled along with AnchorPoints below. The per-pixel rates are
            // copied from the source, and TopLeftCornerLocation is recomputed as each anchor
            // is added.
            latitudes            = new Dictionary<int, double>();
            LongitudeDegreesPerPixel = map.LongitudeDegreesPerPixel;
            longitudes           = new Dictionary<int, double>();

            AnchorPoints.Clear();

            foreach(MapAnchorType anchorPoint in map.AnchorPoints)
            {
                // Adding through AddMapAnchorPoint reruns the fit per anchor, so the copied rates
                // are replaced once two distinct rows or columns exist and kept otherwise; a
                // source with no anchors never triggers the fit, leaving a default corner instead
                // of the source's.
                AddMapAnchorPoint(new MapAnchorType(anchorPoint.ImagePoint, anchorPoint.Coordinate));
            }
        }

		#endregion


		#region class methods

        #region event handling functions

		#endregion


        #region public functions

        /// <summary>
        /// Appends one anchor, records it in both maps and refits the rates and corner. A null
        /// anchor is logged as a warning and ignored.
        /// </summary>
        public void AddMapAnchorPoint(MapAnchorType mapAnchorPoint)
        {
            string functionName = "::AddMapAnchorPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            if (mapAnchorPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_UNEXPECTED_VALUE, className + functionName + ": anchorPoint == null");
                return;
            }

            // The list keeps every anchor, including ones on a row or column already present, even
            // though the maps below keep only one value per row and column.
            AnchorPoints.Add(mapAnchorPoint);

            // Dictionary.Add throws ArgumentException for an existing key; the catch removes the
            // old entry and adds again, so the newest latitude for a row wins. Example: anchors at
            // y=50 with latitudes 10.0 and then 10.5 leave latitudes[50] at 10.5.
            try
            {
                latitudes.Add(mapAnchorPoint.ImagePoint.Y, mapAnchorPoint.Coordinate.X);
            }
            catch (ArgumentException)
            {
                latitudes.Remove(mapAnchorPoint.ImagePoint.Y);
                latitudes.Add(mapAnchorPoint.ImagePoint.Y, mapAnchorPoint.Coordinate.X);
            }

            try
            {
                longitudes.Add(mapAnchorPoint.ImagePoint.X, mapAnchorPoint.Coordinate.Y);
            }
            catch (ArgumentException)
            {
                longitudes.Remove(mapAnchorPoint.ImagePoint.X);
                longitudes.Add(mapAnchorPoint.ImagePoint.X, mapAnchorPoint.Coordinate.Y);
            }

            // Runs after both maps are updated so the fit sees the new anchor on both axes.
            updateProperties();
        }

        /// <summary>
        /// Empties the anchor list and both maps and refits; with empty maps updateProperties sets
        /// both corner coordinates to 1 but leaves the rates at their last values. Returns early,
        /// skipping the refit, when the anchor list and the longitude map are both empty.
        /// </summary>
        public void ClearMapAnchorPoints()
        {
            string functionName = "::ClearMapAnchorPoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            if ((AnchorPoints.Count <= 0) && (AnchorPoints.Count <= 0) && (longitudes.Count <= 0))
            {
                return;
            }

            AnchorPoints.Clear();
            latitudes.Clear();
            longitudes.Clear();
            updateProperties();
        }

        /// <summary>
        /// Returns Name and ImagePath joined by a comma and a space, e.g. Name "site" and ImagePath
        /// "site.png" give "site, site.png".
        /// </summary>
        public override System.String ToString()
        {
            string functionName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            return Name + ", " + ImagePath;
        }

        /// <summary>
        /// Returns false for null and for objects that are not MapProperties; otherwise compares
        /// through equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            if (obj == null)
                return (false);
             
            // If parameter cannot be cast to MapProperties return false.
            MapProperties p = obj as MapProperties;
            // Casting to object makes this a plain reference test that no == overload can change.
            if((object)p == null)
            {
                return false;
            }
            else
            {
                return equals(this, p);
            }
        }

        /// <summary>
        /// Typed overload that gives the same result as Equals(object) for a MapProperties
        /// argument.
        /// </summary>
        public virtual bool Equals(MapProperties value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            if (value == null)
            {
                return false;
            }
            else
            {
                return equals(this, value);
            }
        }

        /// <summary>
        /// Overwrites this instance from mapProperties, replacing its anchors. Unlike the copy
        /// constructor, the rates are not copied but refitted once from the anchors at the end, so
        /// with fewer than two rows or columns this instance keeps its own rates. The source
        /// anchors are added as they are, not rebuilt with new MapAnchorType instances.
        /// </summary>
        public virtual void InitializeProperties(MapProperties mapProperties)
        {
            string functionName = "::InitializeProperties(Components.MapProperties)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            // A null source resets everything to the defaults, including new empty anchor
            // collections.
            if (mapProperties == null)
            {
                initializeProperties();
                return;
            }

            Name                = mapProperties.Name;
            ImagePath           = mapProperties.ImagePath;
            NumberOfCircles     = mapProperties.NumberOfCircles;
            ShowCircles         = mapProperties.ShowCircles;
            ShowCrosshair       = mapProperties.ShowCrosshair;
            ShowGrid            = mapProperties.ShowGrid;
            ShowMapImage        = mapProperties.ShowMapImage;
            ZoomLevel           = mapProperties.ZoomLevel;
            Location            = mapProperties.Location;

            // Clearing first makes this a replacement rather than a merge; the maps are then
            // filled directly and updateProperties runs once after the loop instead of once per
            // anchor.
            ClearMapAnchorPoints();

            int i=0;
            while (i < mapProperties.AnchorPoints.Count)
            {
                MapAnchorType anchorPoint = mapProperties.AnchorPoints[i++];
                AnchorPoints.Add(anchorPoint);

                // As in AddMapAnchorPoint, a later anchor on the same row or column replaces the
                // earlier value in the maps.
                latitudes[anchorPoint.ImagePoint.Y] = anchorPoint.Coordinate.X;
                longitudes[anchorPoint.ImagePoint.X] = anchorPoint.Coordinate.Y;
            }

            updateProperties();
        }

        /// <summary>
        /// Flat layout shared with ToStringCollection and read by
        /// InitializeProperties(StringCollection, int): Name, ImagePath, NumberOfCircles,
        /// ShowCircles, ShowCrosshair, ShowGrid, ShowMapImage, ZoomLevel, the anchor count, then
        /// one MapAnchorType.ToString entry per anchor. Location, the rates and the corner are not
        /// included.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public virtual string[] ToStringArray()
        {
            string functionName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            List<string> propertiesList = new List<string>();

            propertiesList.Add(Name);
            propertiesList.Add(ImagePath);
            propertiesList.Add(NumberOfCircles.ToString());
            propertiesList.Add(ShowCircles.ToString());
            propertiesList.Add(ShowCrosshair.ToString());
            propertiesList.Add(ShowGrid.ToString());
            propertiesList.Add(ShowMapImage.ToString());
            propertiesList.Add(ZoomLevel.ToString());
            // The count precedes the anchors so the reader knows how many anchor entries follow.
            propertiesList.Add(AnchorPoints.Count.ToString());

            foreach (MapAnchorType mapAnchorPoint in AnchorPoints)
            {
                propertiesList.Add(mapAnchorPoint.ToString());
            }

            return (propertiesList.ToArray());
        }

        /// <summary>
        /// Same entries in the same order as ToStringArray, returned as a StringCollection.
        /// </summary>
        [Obsolete("ToStringCollection is deprecated, please use Stringify instead.", false)]
        public virtual StringCollection ToStringCollection()
        {
            string functionName = "::ToStringCollection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            StringCollection propertiesList = new StringCollection();

            propertiesList.Add(Name);
            propertiesList.Add(ImagePath);
            propertiesList.Add(NumberOfCircles.ToString());
            propertiesList.Add(ShowCircles.ToString());
            propertiesList.Add(ShowCrosshair.ToString());
            propertiesList.Add(ShowGrid.ToString());
            propertiesList.Add(ShowMapImage.ToString());
            propertiesList.Add(ZoomLevel.ToString());
            propertiesList.Add(AnchorPoints.Count.ToString());

            foreach (MapAnchorType mapAnchorPoint in AnchorPoints)
            {
                propertiesList.Add(mapAnchorPoint.ToString());
            }

            return(propertiesList);
        }

        /// <summary>
        /// Reads the ToStringArray layout from startIndex and returns how many entries it consumed,
        /// so the caller can continue reading after it. Example: two anchors give 9 fixed entries
        /// plus 2, so startIndex 4 ends at index 15 and 11 is returned. Location keeps its current
        /// value.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string functionName = "::InitializeProperties(System.Collections.Specialized.StringCollection, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            int i = startIndex;

            Name = propertiesList[i++];
            ImagePath = propertiesList[i++];

            int         intValue        = 0;
            bool        boolValue       = false;

            // A value that fails TryParse leaves the current setting unchanged; bool.TryParse
            // accepts the "True" and "False" text that bool.ToString writes.
            if (int.TryParse(propertiesList[i++], out intValue))
            {
                NumberOfCircles = intValue;
            }

            if (bool.TryParse(propertiesList[i++], out boolValue))
            {
                ShowCircles = boolValue;
            }
            if (bool.TryParse(propertiesList[i++], out boolValue))
            {
                ShowCrosshair = boolValue;
            }
            if (bool.TryParse(propertiesList[i++], out boolValue))
            {
                ShowGrid = boolValue;
            }
            if (bool.TryParse(propertiesList[i++], out boolValue))
            {
                ShowMapImage = boolValue;
            }

            intValue = 0;

            if (int.TryParse(propertiesList[i++], out intValue))
            {
                ZoomLevel = intValue;
            }

            // Anchors read below replace the current ones rather than adding to them.
            ClearMapAnchorPoints();

            // An unreadable count is treated as zero, so no anchor entries are read and the list
            // stays empty.
            if (!int.TryParse(propertiesList[i++], out intValue))
            {
                intValue = 0;
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_FORMAT_ERROR, className + functionName + ": failed to parse int");
            }

            // Loops until the list holds intValue anchors; an entry that MapAnchorType.Parse turns
            // into null adds nothing, so another entry is read in its place and still counts
            // toward the return value. Reading past the end of propertiesList throws
            // ArgumentOutOfRangeException from the StringCollection indexer.
            while (AnchorPoints.Count < intValue)
            {
                MapAnchorType mapAnchorPoint = MapAnchorType.Parse(propertiesList[i++]);

                if (mapAnchorPoint != null)
                {
                    AnchorPoints.Add(mapAnchorPoint);
                    // Indexer assignment adds or replaces, giving the same last-wins rule as
                    // AddMapAnchorPoint without its try/catch.
                    latitudes[mapAnchorPoint.ImagePoint.Y] = mapAnchorPoint.Coordinate.X;
                    longitudes[mapAnchorPoint.ImagePoint.X] = mapAnchorPoint.Coordinate.Y;
                }
            }

            // One refit after all parsed anchors are in place.
            updateProperties();

            return(i-startIndex);
        }
        
        /// <summary>
        /// Writes each setting as a string element, then one Anchors element per anchor wrapping
        /// that anchor's own XML, so ParseXml meets the Anchors name once for each anchor. Flags
        /// are written by bool.ToString, which Boolean.Parse reads back.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string functionName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            WriteString(writer, XML_Name, Name);
            WriteString(writer, XML_ImagePath, ImagePath);
            WriteString(writer, XML_NumberOfCircles, NumberOfCircles.ToString());
            WriteString(writer, XML_ShowCircles, ShowCircles.ToString());
            WriteString(writer, XML_ShowCrosshair, ShowCrosshair.ToString());
            WriteString(writer, XML_ShowGrid, ShowGrid.ToString());
            WriteString(writer, XML_ShowMapImage, ShowMapImage.ToString());
            WriteString(writer, XML_ZoomLevel, ZoomLevel.ToString());
            WriteString(writer, XML_Location, Location.ToString());

            if ((AnchorPoints != null) && (AnchorPoints.Count > 0))
            {
                foreach (MapAnchorType mapAnchorPoint in AnchorPoints)
                {
                    writer.WriteStartElement(XML_AnchorPoints);
                    mapAnchorPoint.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
        }

        public override int GetHashCode()
        {
            string functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            return base.GetHashCode();
        }

		#endregion


        #region protected functions

        /// <summary>
        /// Handles the single element the reader is positioned on, chosen by its name. Numbers and
        /// flags go through Int32.Parse and Boolean.Parse, so text that does not parse throws
        /// FormatException out of this method, whereas the string-list reader keeps the old value
        /// instead. Unknown names are logged together with their text.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string functionName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            string strValue = string.Empty;

            string name = reader.Name;

            switch (name)
            {
                case XML_Name:
                    Name = GetXmlText(reader);
                    break;
                case XML_ImagePath:
                    ImagePath = GetXmlText(reader);
                    break;
                case XML_NumberOfCircles:
                    strValue = GetXmlText(reader);
                    NumberOfCircles = Int32.Parse(strValue);
                    break;
                case XML_ShowCircles:
                    strValue = GetXmlText(reader);
                    ShowCircles = Boolean.Parse(strValue);
                    break;
                case XML_ShowCrosshair:
                    strValue = GetXmlText(reader);
                    ShowCrosshair = Boolean.Parse(strValue);
                    break;
                case XML_ShowGrid:
                    strValue = GetXmlText(reader);
                    ShowGrid = Boolean.Parse(strValue);
                    break;
                case XML_ShowMapImage:
                    strValue = GetXmlText(reader);
                    ShowMapImage = Boolean.Parse(strValue);
                    break;
                case XML_ZoomLevel:
                    strValue = GetXmlText(reader);
                    ZoomLevel = Int32.Parse(strValue);
                    break;
                case XML_Location:
                    strValue = GetXmlText(reader);
                    // Expects the text that Point.ToString produced in WriteXml.
                    Location = CommonUtilities.ParsePoint(strValue);
                    break;
                case XML_AnchorPoints:
                    // The anchor reads its own content from the reader before it is added.
                    MapAnchorType mapAnchorPoint = new MapAnchorType();
                    mapAnchorPoint.ReadXml(reader);
                    // Anchors are appended without clearing the existing ones, and a repeated
                    // pixel row or column replaces the earlier map value. The corner and rates
                    // are recomputed after each anchor.
                    AddMapAnchorPoint(mapAnchorPoint);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_FORMAT_ERROR, className + functionName + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Fills hashtable for the JSON form: numbers and flags as typed values, Location as text,
        /// and the anchors as an ArrayList of per-anchor hashtables, added only when there is at
        /// least one anchor. The hashtable must not already hold any of these keys, since
        /// Hashtable.Add throws ArgumentException on a duplicate key.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string functionName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            hashtable.Add(XML_Name, Name);
            hashtable.Add(XML_ImagePath, ImagePath);
            hashtable.Add(XML_NumberOfCircles, NumberOfCircles);
            hashtable.Add(XML_ShowCircles, ShowCircles);
            hashtable.Add(XML_ShowCrosshair, ShowCrosshair);
            hashtable.Add(XML_ShowGrid, ShowGrid);
            hashtable.Add(XML_ShowMapImage, ShowMapImage);
            hashtable.Add(XML_ZoomLevel, ZoomLevel);
            hashtable.Add(XML_Location, Location.ToString());

            if ((AnchorPoints != null) && (AnchorPoints.Count > 0))
            {
                ArrayList list = new ArrayList();

                foreach(MapAnchorType mapAnchorPoint in AnchorPoints)
                {
                    list.Add(mapAnchorPoint.ToHashtable());
                }
                hashtable.Add(XML_AnchorPoints, list);
            }
        }

        /// <summary>
        /// Applies one key/value pair per call. Numbers are unboxed as double and truncated to int,
        /// e.g. 5.0 gives 5 and 2.9 gives 2; a value boxed as int would instead throw
        /// InvalidCastException. Flags must be boxed bool and text must be string, or the casts
        /// throw.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string functionName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_Name:
                    Name = (string)entry.Value;
                    break;
                case XML_ImagePath:
                    ImagePath = (string)entry.Value;
                    break;
                case XML_NumberOfCircles:
                    NumberOfCircles = (int)((double)entry.Value);
                    break;
                case XML_ShowCircles:
                    ShowCircles = (bool)entry.Value;
                    break;
                case XML_ShowCrosshair:
                    ShowCrosshair = (bool)entry.Value;
                    break;
                case XML_ShowGrid:
                    ShowGrid = (bool)entry.Value;
                    break;
                case XML_ShowMapImage:
                    ShowMapImage = (bool)entry.Value;
                    break;
                case XML_ZoomLevel:
                    ZoomLevel = (int)((double)entry.Value);
                    break;
                case XML_Location:
                    Location = CommonUtilities.ParsePoint((string)entry.Value);
                    break;
                case XML_AnchorPoints:
                    // A value that is not an ArrayList makes this cast throw; a null value is
                    // logged and the key is skipped.
                    ArrayList list = (ArrayList)entry.Value;
                    if (list == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_FORMAT_ERROR, className + functionName);
                        break;
                    }

                    // Anchors are appended to any already present, so applying this key twice
                    // doubles the list; items that are not hashtables are logged and skipped.
                    foreach(object item in list)
                    {
                        if (!(item is Hashtable))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_FORMAT_ERROR, className + functionName);
                            continue;
                        }

                        MapAnchorType mapAnchorPoint = new MapAnchorType();
                        mapAnchorPoint.FromHashtable((Hashtable)item);
                        AnchorPoints.Add(mapAnchorPoint);
                        // As in ParseXml, a duplicate row or column replaces the earlier value,
                        // and recomputation follows the loop.
                        latitudes[mapAnchorPoint.ImagePoint.Y] = mapAnchorPoint.Coordinate.X;
                        longitudes[mapAnchorPoint.ImagePoint.X] = mapAnchorPoint.Coordinate.Y;
                    }
                    updateProperties();
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_FORMAT_ERROR, className + functionName);
                    break;
            }
        }
		#endregion


        #region private functions

        /// <summary>
        /// Resets every setting to its default and replaces the anchor list and both maps with new
        /// empty instances. The constructors call it first so the collections exist before any
        /// anchor is added. The corner becomes a default SpatialCoordinatesDataType, not the value
        /// 1 per coordinate that updateProperties sets for an axis without a fit.
        /// </summary>
        private void initializeProperties()
        {
            string functionName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            ReadXmlEndElementName   = className;
            ImagePath               = DEFAULT_IMAGE_PATH;
            Name                    = DEFAULT_MAP_NAME;
            NumberOfCircles         = DEFAULT_NUMBER_OF_CIRCLES;
            ShowCircles             = DEFAULT_SHOW_CIRCLES;
            ShowCrosshair           = DEFAULT_SHOW_CROSSHAIR;
            ShowGrid                = DEFAULT_SHOW_GRID;
            ShowMapImage            = DEFAULT_SHOW_MAP_IMAGE;
            ZoomLevel               = DEFAULT_ZOOM_LEVEL;
            Location                = new Point();
            LatitudeDegreesPerPixel = DEFAULT_LATITUDE_DEGREES_PER_PIXEL;
            latitudes               = new Dictionary<int, double>();
            LongitudeDegreesPerPixel = DEFAULT_LONGITUDE_DEGREES_PER_PIXEL;
            longitudes              = new Dictionary<int, double>();
            AnchorPoints            = new List<MapAnchorType>();
            TopLeftCornerLocation   = new SpatialCoordinatesDataType();
        }

        /// <summary>
        /// Refits the rates and the top-left corner from the latitudes and longitudes maps, each
        /// axis on its own. With at least two entries, the rate's size is the mean of the absolute
        /// value difference divided by the pixel difference over every ordered pair of distinct
        /// keys. Each pair appears twice with the same quotient, so this equals the mean over
        /// unordered pairs. An axis with fewer than two entries keeps its rate and contributes 1 to
        /// the corner, and any exception is logged and stops the rest of the update.
        /// </summary>
        private void updateProperties()
        {
            string functionName = "::updateProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            // update the map's top left corner geographic locations

            try
            {
                // calculate the latitude at the top of the map

                double topLatitude = 1;

                if (latitudes.Count > 1)
                {
                    int maxY = latitudes.Keys.Max();
                    int minY = latitudes.Keys.Min();
                    int deltaY = maxY - minY;
                    
                    if (deltaY != 0)
                    {
                        double sum = 0;
                        int count = 0;
                        
                        // get the average of the latitudes per pixel for all of the anchor points

                        foreach (KeyValuePair<int, double> p1 in latitudes)
                        {
                            foreach (KeyValuePair<int, double> p2 in latitudes)
                            {
                                if (p1.Key == p2.Key)
                                {
                                    continue;
                                }

                                // p1.Key differs from p2.Key here, so deltaPixels is never zero.
                                double deltaLat = p1.Value - p2.Value;
                                int    deltaPixels = p1.Key - p2.Key;
                                    
                                sum += Math.Abs(deltaLat/deltaPixels);
                                count++;
                            }
                        }                            

                        if (count > 0)
                        {
                            // Example: rows y=100 at 40.0 and y=300 at 39.998. Both ordered pairs
                            // give 0.002/200 = 0.00001, so the mean is 0.00001. Latitude falls as
                            // y grows, so the rate becomes -0.00001, and topLatitude = 40.0 - 100
                            // * (-0.00001) = 40.001.
                            LatitudeDegreesPerPixel = sum/count;

                            // the lowest point on the image is the smallest latitude value

                            if (latitudes[maxY] < latitudes[minY])
                            {
                                // The sign is flipped when the latitude at the largest y is
                                // smaller, so latitude falls as y grows. The sign therefore
                                // comes from the anchor data's slope.
                                LatitudeDegreesPerPixel = -1 * LatitudeDegreesPerPixel;
                            }
                    
                            // from the lowest y (latitude) value, work backwards

                            topLatitude = latitudes[minY] - minY*LatitudeDegreesPerPixel;
                        }
                        else
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_UNEXPECTED_VALUE, className + functionName + ": count <= 0");
                        }
                    }
                }

                // calculate the longitude at the top of the map

                double leftLongitude = 1;

                if (longitudes.Count > 1)
                {
                    int maxX = longitudes.Keys.Max();
                    int minX = longitudes.Keys.Min();
                    int deltaX = maxX - minX;
                   
                    if (deltaX != 0)
                    {
                        double sum = 0;
                        int count = 0;

                        // get the average of the longitude per pixel for all of the anchor points

                        foreach (KeyValuePair<int, double> p1 in longitudes)
                        {
                            foreach (KeyValuePair<int, double> p2 in longitudes)
                            {
                                if (p1.Key == p2.Key)
                                {
                                    continue;
                                }

                                double deltaLon = p1.Value - p2.Value;
                                int    deltaPixels = p1.Key - p2.Key;
                                    
                                sum += Math.Abs(deltaLon/deltaPixels);
                                count++;
                            }
                        }                            

                        if (count > 0)
                        {
                            // With three or more columns, the size averages all pairs while the
                            // sign comes only from the columns at minX and maxX. Example: x=0 at
                            // 10.0, x=100 at 10.002 and x=200 at 10.003 give slopes 0.00002,
                            // 0.00001 and 0.000015, a mean of 0.000015 that stays positive, and
                            // leftLongitude = 10.0 - 0 * 0.000015 = 10.0.
                            LongitudeDegreesPerPixel = sum/count;

                            // the lowest point on the image is the smallest longitude value

                            if (longitudes[maxX] < longitudes[minX])
                            {
                                // A smaller longitude at the largest x makes the rate negative.
                                // Longitude then decreases as x grows.
                                LongitudeDegreesPerPixel = -1 * LongitudeDegreesPerPixel;
                            }
                    
                            // from the lowest x (longitude) value, work backwards

                            leftLongitude = longitudes[minX] - minX*LongitudeDegreesPerPixel;
                        }
                        else
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_UNEXPECTED_VALUE, className + functionName + ": count <= 0");
                        }
                    }
                }

                // Built even when one or both axes fell back to 1, so after a run without
                // exceptions the corner matches the current maps.
                TopLeftCornerLocation = new SpatialCoordinatesDataType(topLatitude, leftLongitude);

                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_INFORMATIONAL_GENERAL, className + functionName + ": TopLeftCornerLocation=" + TopLeftCornerLocation.ToString() + ", LatitudeDegreesPerPixel="+LatitudeDegreesPerPixel.ToString() + ", LongitudeDegreesPerPixel=" + LongitudeDegreesPerPixel.ToString());
            }
            catch(Exception ex)
            {
                // Only logged; rates assigned before the exception keep their new values, and the
                // corner keeps its old one.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_UNEXPECTED_VALUE, className + functionName + ": " + ex.ToString());
            }
        }
        
        /// <summary>
        /// Exact lookup of the latitude stored for anchor row y, with no interpolation; a row
        /// without an anchor gives 0, because TryGetValue sets the out value to its default on a
        /// miss.
        /// </summary>
        private double getLatitude(int y)
        {
            string functionName = "::getLatitude";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            double latitude = 0;

            latitudes.TryGetValue(y, out latitude);
            
            return(latitude);
        }
        
        /// <summary>
        /// Column counterpart of getLatitude: returns the stored longitude for x, or 0 when no
        /// anchor sits on that column.
        /// </summary>
        private double getLongitude(int x)
        {
            string functionName = "::getLongitude";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            double longitude = 0;

            longitudes.TryGetValue(x, out longitude);

            return(longitude);
        }

        /// <summary>
        /// Compares the circle count, the four toggles, Name, ImagePath and the anchors; ZoomLevel,
        /// Location, the rates and the corner take no part, so maps that differ only there compare
        /// equal. Name and ImagePath use string ==, which compares by value.
        /// </summary>
        private bool equals(MapProperties a, MapProperties b)
        {
            string functionName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ENTERING, className + functionName);

            // If both are null, return true.
            if (a == null && b == null)
            {
                return true;
            }
            // If one is null, but not both, return false.
            else if (a == null || b == null)
            {
                return false;
            }

            if (a.NumberOfCircles != b.NumberOfCircles)
            {
                return false;
            }

            if (a.ShowCircles != b.ShowCircles) 
            {
                return false;
            }

            if (a.ShowCrosshair != b.ShowCrosshair) 
            {
                return false;
            }

            if (a.ShowGrid != b.ShowGrid) 
            {
                return false;
            }

            if (a.ShowMapImage != b.ShowMapImage) 
            {
                return false;
            }

            if (a.Name != b.Name) 
            {
                return false;
            }

            if (a.ImagePath != b.ImagePath) 
            {
                return false;
            }
            
            // Anchor lists must match in length and element by element in list order, each pair
            // tested with MapAnchorType's != operator, so the comparison is order-sensitive.
            if ((a.AnchorPoints != null) && (b.AnchorPoints != null))
            {
                if (a.AnchorPoints.Count != b.AnchorPoints.Count)
                {
                    return false;
                }
                
                for (int i=0; i<a.AnchorPoints.Count; i++)
                {
                    if (a.AnchorPoints[i] != b.AnchorPoints[i])
                    {
                        return false;
                    }
                }
            }
            else if ((a.AnchorPoints != null) || (b.AnchorPoints != null))
            {
                return false;
            }

            return(true);
        }
		#endregion
		#endregion
	}
}
