/*
 * Reads the field lines of a router GPS monitor report into typed properties. It converts
 * degree-minute-second coordinates and numbers with unit marks into doubles, and other values into
 * ints, a bool and a DateTime. The parsing constructor walks the lines from startIndex up to
 * stopIndex, switches on each field name, keeps the raw text of the date and coordinates beside
 * the parsed values, and passes unknown names to the base type's ParseResponse. Most values go
 * through TryParse, so unreadable text becomes zero; among the field values, only date-and-time
 * uses a parse that throws, and a throw ends the loop. Equals and GetDifferences compare the same
 * fourteen properties and leave out the raw strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    //  /system/gps/monitor  print
    //  date-and-time: Apr/20/2014 19:08:28
    //  latitude: N 47 42 41
    //  longitude: W 122 20 0
    //  altitude: 153m
    //  speed: 0.0kph
    //  destination-bearing: 0d0'0"
    //  true-bearing: 0d0'0"
    //  magnetic-bearing: 0d0'0"
    //  valid: true
    //  satellites: 10/12
    //  fix-quality: no-fix
    //  horizontal-dilution: unknown
    [ComVisible(false)]
    public class SystemGpsMonitorFieldsType : ResponseFieldsType
    {
        //  class name for debugging
        private const string className = "SystemGpsMonitorFieldsType";

        //  Field name constants
        private const string DATE_AND_TIME_FIELD = "date-and-time";
        /// <summary>
        /// These names are matched against the second part of each split line; a name not listed
        /// goes to ParseResponse.
        /// </summary>
        private const string LATITUDE_FIELD = "latitude";
        private const string LONGITUDE_FIELD = "longitude";
        private const string ALTITUDE_FIELD = "altitude";
        private const string SPEED_FIELD = "speed";
        private const string DESTINATION_BEARING_FIELD = "destination-bearing";
        private const string TRUE_BEARING_FIELD = "true-bearing";
        private const string MAGNETIC_BEARING_FIELD = "magnetic-bearing";
        private const string VALID_FIELD = "valid";
        private const string SATELLITES_FIELD = "satellites";
        private const string FIX_QUALITY_FIELD = "fix-quality";
        private const string HORIZONTAL_DILUTION_FIELD = "horizontal-dilution";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        /// <summary>
        /// Stays at the default DateTime until a date-and-time line parses.
        /// </summary>
        public DateTime DateAndTime { get; private set; }

        public string DateAndTimeString { get; private set; }

        /// <summary>
        /// Decimal degrees, negative only when the hemisphere letter is exactly S, and zero when
        /// the text has fewer than four space-separated parts.
        /// </summary>
        public double Latitude { get; private set; }

        public string LatitudeString { get; private set; }

        /// <summary>
        /// Decimal degrees, negative only when the hemisphere letter is exactly W.
        /// </summary>
        public double Longitude { get; private set; }

        public string LongitudeString { get; private set; }

        /// <summary>
        /// The value with its last character, taken as the unit, removed before parsing.
        /// </summary>
        public double Altitude { get; private set; }

        public double Speed { get; private set; }

        public double DestinationBearing { get; private set; }

        public double TrueBearing { get; private set; }

        public double MagneticBearing { get; private set; }

        public bool Valid { get; private set; }

        /// <summary>
        /// Parsed from the whole value as an int, so a value like 10/12 gives 0.
        /// </summary>
        public int Satellites { get; private set; }

        /// <summary>
        /// Stores a plain integer only; a word such as no-fix gives 0.
        /// </summary>
        public int FixQuality { get; private set; }

        /// <summary>
        /// A value such as unknown gives 0.
        /// </summary>
        public float HorizontalDilution { get; private set; }

        /// <summary>
        /// Gives the baseline instance that GetDifferences compares against when it is passed null.
        /// </summary>
        public SystemGpsMonitorFieldsType()
        {
            string functionName = "::SystemGpsMonitorFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// Chains to the default constructor, which has already set the defaults, and then parses
        /// lines startIndex through stopIndex minus one.
        /// </summary>
        public SystemGpsMonitorFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
            : this()
        {
            string functionName = "::SystemGpsMonitorFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            initializeProperties();

            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    //  Some responses may come back with an '=' sign embedded within the data.
                    //  This is an artifact of the MikroTik router report formatting.
                    string[] responseParts = mikroTikResponseMessage[i].Split(new char[] { '=' }, StringSplitOptions.None);

                    // A field line must split into exactly three parts, with the name second and
                    // the value third. A value that holds another '=' gives more parts and ends up
                    // here.
                    if (responseParts.Length != 3)
                    {
                        // Marker lines equal to RESPONSE_DONE or RESPONSE_START are skipped
                        // without being appended. Any other malformed line abandons the rest of
                        // the report, leaving the properties parsed so far.
                        if ((responseParts.Length >= 1) &&
                            ((responseParts[0] == RESPONSE_DONE) ||
                             (responseParts[0] == RESPONSE_START)))
                        {
                            continue;
                        }

                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": invalid split");
                        return;
                    }

                    // The same array is reassigned in each case that splits its value, before it
                    // is read.
                    string[] partition = null;
                    switch (responseParts[1])
                    {
                        case DATE_AND_TIME_FIELD:
                            DateAndTimeString = responseParts[2];
                            // DateTime.Parse reads with the current culture. A value it rejects
                            // throws to the outer catch, which skips every later line, and
                            // IsValidResponse is not set by this line.
                            DateAndTime = DateTime.Parse(DateAndTimeString);
                            IsValidResponse = true;
                            break;
                        case LATITUDE_FIELD:
                            LatitudeString = responseParts[2];
                            // Text like N 47 42 41 splits into the hemisphere, degrees, minutes
                            // and seconds.
                            partition = LatitudeString.Split(' ');
                            double latitude = 0;
                            if (partition.Length > 3)
                            {
                                double degreeValue = 0;
                                // A part that fails TryParse adds 0 instead of stopping the
                                // conversion.
                                double.TryParse(partition[1].Substring(0, partition[1].Length), out degreeValue);

                                double minTime = 0;
                                // Any trailing unit marks are removed from the minutes and seconds
                                // before parsing, so values with or without them are read.
                                double.TryParse(trimUnits(partition[2]), out minTime);

                                double secTime = 0;
                                double.TryParse(trimUnits(partition[3]), out secTime);

                                //  Convert to decimal degrees
                                latitude = degreeValue + (minTime / 60.0) + (secTime / 3600.0);
                                //  south is negative
                                if (partition[0] == "S")
                                {
                                    latitude *= -1.0;
                                }
                            }
                            // For N 47 42 41, this stores 47 + 42/60 + 41/3600 = 47 + 0.7 +
                            // 0.01139 = 47.71139. A lowercase s, or any other letter, leaves the
                            // value positive.
                            Latitude = latitude;
                            break;
                        case LONGITUDE_FIELD:
                            LongitudeString = responseParts[2];
                            partition = LongitudeString.Split(' ');
                            double longitude = 0;
                            // Follows the same steps as latitude, with W as the only letter that
                            // makes the value negative.
                            if (partition.Length > 3)
                            {
                                double degreeValue = 0;
                                double.TryParse(partition[1].Substring(0, partition[1].Length), out degreeValue);

                                double minTime = 0;
                                double.TryParse(trimUnits(partition[2]), out minTime);

                                double secTime = 0;
                                double.TryParse(trimUnits(partition[3]), out secTime);

                                //  Convert to decimal degrees
                                longitude = degreeValue + (minTime / 60.0) + (secTime / 3600.0);
                                //  west is negative
                                if (partition[0] == "W")
                                {
                                    longitude *= -1.0;
                                }
                            }
                            // For W 122 20 0, this stores -(122 + 20/60) = -122.33333.
                            Longitude = longitude;
                            break;
                        case ALTITUDE_FIELD:
                            double altitude = 0;
                            // The last character is taken as the unit and dropped, so 153m gives
                            // 153. An empty or one-character value leaves 0, and a two-letter unit
                            // such as 153ft leaves 153f, which fails to parse and gives 0.
                            if (!string.IsNullOrEmpty(responseParts[2]) &&
                                ((responseParts[2]).Length > 1))
                            {
                                double.TryParse(responseParts[2].Substring(0, (responseParts[2].Length - 1)), out altitude);
                            }
                            Altitude = altitude;
                            break;
                        // Only the text before the first space is parsed, with any trailing unit
                        // removed. For example, "0.0kph" becomes 0.0.
                        case SPEED_FIELD:
                            partition = responseParts[2].Split(' ');
                            double speed = 0;
                            if (partition.Length > 0)
                            {
                                double.TryParse(trimUnits(partition[0]), out speed);
                            }
                            Speed = speed;
                            break;
                        // The three bearings parse only the text before the first space. A value
                        // with no space, such as 0d0'0", does not parse and becomes 0.
                        case DESTINATION_BEARING_FIELD:
                            partition = responseParts[2].Split(' ');
                            double destinationBearing = 0;
                            if (partition.Length > 0)
                            {
                                double.TryParse(partition[0], out destinationBearing);
                            }
                            DestinationBearing = destinationBearing;
                            break;
                        case TRUE_BEARING_FIELD:
                            partition = responseParts[2].Split(' ');
                            double trueBearing = 0;
                            if (partition.Length > 0)
                            {
                                double.TryParse(partition[0], out trueBearing);
                            }
                            TrueBearing = trueBearing;
                            break;
                        case MAGNETIC_BEARING_FIELD:
                            partition = responseParts[2].Split(' ');
                            double magneticBearing = 0;
                            if (partition.Length > 0)
                            {
                                double.TryParse(partition[0], out magneticBearing);
                            }
                            MagneticBearing = magneticBearing;
                            break;
                        case VALID_FIELD:
                            bool valid = false;
                            // TryParse accepts true or false in any case; anything else leaves
                            // Valid false.
                            bool.TryParse(responseParts[2], out valid);
                            Valid = valid;
                            break;
                        case SATELLITES_FIELD:
                            int satellites = 0;
                            // A value such as 10/12 is not a plain integer, so TryParse leaves 0.
                            int.TryParse(responseParts[2], out satellites);
                            Satellites = satellites;
                            break;
                        case FIX_QUALITY_FIELD:
                            int fixQuality = 0;
                            int.TryParse(responseParts[2], out fixQuality);
                            FixQuality = fixQuality;
                            break;
                        case HORIZONTAL_DILUTION_FIELD:
                            float horizontalDilution = 0;
                            // Text that is not a number, such as unknown, gives 0.
                            float.TryParse(responseParts[2], out horizontalDilution);
                            HorizontalDilution = horizontalDilution;
                            break;
                        default:
                            // Names not handled above go to the base type's ParseResponse as a
                            // name and a value.
                            ParseResponse(responseParts[1],
                                responseParts[2]);
                            break;
                    }
                    // Each accepted line is appended with no separator; skipped marker lines are
                    // left out.
                    MikroTikResponseMessage += mikroTikResponseMessage[i];
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": " + ex.ToString());
            }
        }

        #region Method overrides
        //  System.Object Method Overrides
        public override bool Equals(object obj)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Returns false for null or for an object that is not this type; otherwise the helper
            // compares the properties.
            if (obj == null)
                return (false);

            SystemGpsMonitorFieldsType sourceObject = obj as SystemGpsMonitorFieldsType;
            if (sourceObject == null)
                return false;

            return (equals(this, sourceObject));
        }

        public virtual bool Equals(SystemGpsMonitorFieldsType value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // A null argument returns false; anything else goes to the same helper.
            if (value == null)
                return (false);

            return (equals(this, value));
        }


        //  GetHashCode
        public override int GetHashCode()
        {
            string functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            return base.GetHashCode();
        }

        #endregion  //  Method overrides

        #region Methods
        //  Public Methods
        //
        //  GetDifferences
        //
        //  This method returns the values that are different
        //
        //  params
        //      fields  - fields to compare against
        //  returns
        //      a Hashtable that contains the differences - the collection element name
        //      is the item that has been compared and the value is the new value
        public Hashtable GetDifferences(SystemGpsMonitorFieldsType fields)
        {
            string functionName = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            Hashtable table = new Hashtable();

            // A null argument is compared against a fresh default instance, so every property away
            // from its default, such as a nonzero Latitude, is reported.
            if (fields == null)
                fields = new SystemGpsMonitorFieldsType();

            // DateAndTime and Speed go into the table as boxed values, while the other numeric and
            // bool properties go in as ToString text, so readers of the table must handle both
            // kinds.
            if (DateAndTime != fields.DateAndTime)
                table.Add("DateAndTime", DateAndTime);

            if (Satellites != fields.Satellites)
                table.Add("Satellites", Satellites.ToString());

            if (FixQuality != fields.FixQuality)
                table.Add("FixQuality", FixQuality.ToString());

            if (HorizontalDilution != fields.HorizontalDilution)
                table.Add("HorizontalDilution", HorizontalDilution.ToString());

            if (MagneticBearing != fields.MagneticBearing)
                table.Add("MagneticBearing", MagneticBearing.ToString());

            if (Valid != fields.Valid)
                table.Add("Valid", Valid.ToString());

            if (Latitude != fields.Latitude)
                table.Add("Latitude", Latitude.ToString());

            if (Longitude != fields.Longitude)
                table.Add("Longitude", Longitude.ToString());

            if (Comment != fields.Comment)
                table.Add("Comment", Comment);

            if (Speed != fields.Speed)
                table.Add("Speed", Speed);

            if (DestinationBearing != fields.DestinationBearing)
                table.Add("DestinationBearing", DestinationBearing.ToString());

            if (TrueBearing != fields.TrueBearing)
                table.Add("TrueBearing", TrueBearing.ToString());

            if (Id != fields.Id)
                table.Add("Id", Id);

            if (Altitude != fields.Altitude)
                table.Add("Altitude", Altitude.ToString());

            return (table);
        }

        #endregion  //  Methods

        #region Helpers
        //  private helpers

        //  initializeProperties
        //
        //  This method initializes the properties
        //
        //  params
        //      none
        //  returns
        //      nothing
        private void initializeProperties()
        {
            string functionName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // new DateTime() equals DateTime.MinValue, which is the value a report with no
            // date-and-time line leaves.
            DateAndTime = new DateTime();
            DateAndTimeString = string.Empty;
            Longitude = 0;
            LongitudeString = string.Empty;
            Latitude = 0;
            LatitudeString = string.Empty;
            Altitude = 0;
            Speed = 0;
            DestinationBearing = 0;
            TrueBearing = 0;
            MagneticBearing = 0;
            Valid = false;
            Satellites = 0;
            FixQuality = 0;
            HorizontalDilution = 0;
        }

        //  Removes trailing non-digit characters such as unit marks
        private static string trimUnits(string value)
        {
            // Walks back from the end while the last character is not a digit; for example, 42'
            // gives 42 and 0.0kph gives 0.0. Text with no digits gives an empty string, which
            // TryParse turns into 0, and a null value throws.
            int end = value.Length;
            while ((end > 0) && !char.IsDigit(value[end - 1]))
                end--;
            return value.Substring(0, end);
        }

        private bool equals(SystemGpsMonitorFieldsType a, SystemGpsMonitorFieldsType b)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Two nulls count as equal. The public Equals methods never pass null, so in practice
            // both values are present.
            if ((a == null) && (b == null))
                return (true);
            if ((a == null) || (b == null))
                return (false);

            // Doubles and the float are compared with exact equality, and the method returns at
            // the first property that differs.
            if (a.DateAndTime != b.DateAndTime)
                return (false);

            if (a.Satellites != b.Satellites)
                return (false);

            if (a.FixQuality != b.FixQuality)
                return (false);

            if (a.HorizontalDilution != b.HorizontalDilution)
                return (false);

            if (a.MagneticBearing != b.MagneticBearing)
                return (false);

            if (a.Valid != b.Valid)
                return (false);

            if (a.Latitude != b.Latitude)
                return (false);

            if (a.Longitude != b.Longitude)
                return (false);

            if (a.Comment != b.Comment)
                return (false);

            if (a.Speed != b.Speed)
                return (false);

            if (a.DestinationBearing != b.DestinationBearing)
                return (false);

            if (a.TrueBearing != b.TrueBearing)
                return (false);

            if (a.Id != b.Id)
                return (false);

            if (a.Altitude != b.Altitude)
                return (false);


            return (true);
        }

        #endregion  //  Helpers
    }
}
