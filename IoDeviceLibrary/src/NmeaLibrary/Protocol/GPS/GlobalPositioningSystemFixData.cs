/*
 * Turns the data fields of a GGA position-fix sentence into typed properties, and compares two
 * such records field by field. Both constructors first call initializeProperties, so every
 * property has a default before any parsing. The message constructor then reads DataFields, which
 * comes from the Nmea0183Protocol base, in a fixed order: fields 0 to 11 are required, and fields
 * 12 and 13 are optional. Decimal fields fall back to 0.0 when they can't be parsed, but integer
 * fields throw. Both public Equals overloads hand off to the private equals, which checks all
 * twelve properties.
 */
using System;
using System.Globalization;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.GPS
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class GlobalPositioningSystemFixData : Nmea0183Protocol
    {
        /// <summary>
        /// Prefix for every trace message this class writes, joined with a per-method source
        /// string.
        /// </summary>
        private const string className = "GlobalPositioningSystemFixData";
        public const string SENTENCE_IDENTIFIER = "GGA";

        /// <summary>
        /// Keeps the default DateTime value until a message with enough fields is parsed.
        /// </summary>
        public DateTime UtcTime { get; protected set; }
        public double Latitude { get; protected set; }    // north positive
        public double Longitude { get; protected set; }  // east positive
        public GpsQualityIndicatorType GpsQualityIndicator { get; protected set; }
        public int NumberOfSatellites { get; protected set; }
        public double HorizontalPrecisionDilution { get; protected set; }
        public double Altitude { get; protected set; }
        /// <summary>
        /// Holds the raw unit text from the sentence. It defaults to "M" only when no message is
        /// parsed.
        /// </summary>
        public string AltitudeUnits { get; protected set; }
        public double GeoidalSeparation { get; protected set; }
        public string GeoidalSeparationUnits { get; protected set; }
        public double AgeOfDifferentialGpsData { get; protected set; }
        /// <summary>
        /// Stays empty unless the message carries a fourteenth field.
        /// </summary>
        public string DifferentialReferenceStationID { get; protected set; }

        // constructors
        public GlobalPositioningSystemFixData()
        {
            String strSource = "::GlobalPositioningSystemFixData()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            // This constructor only sets defaults and parses nothing.
            initializeProperties();
        }

        // constructors
        public GlobalPositioningSystemFixData(IDeviceMessage message)
            : base(message)
        {
            String strSource = "::GlobalPositioningSystemFixData(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            // Must run before the length check, so that the early return below still leaves
            // defined values.
            initializeProperties();

            // Too few fields leaves every property at its initialized default rather than
            // throwing.
            if ((DataFields == null) || (DataFields.Count < 12))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                    2,
                    $"{className}{strSource}: DataFields == null || DataFields.Count < 12");

                return;
            }

            // fixed fields - DataFields[0] through DataFields[11] must be present 
            UtcTime = Nmea0183Protocol.ConvertUtcStringToDateTime(DataFields[0]);

            // Latitude is the raw field value, not converted from degrees and minutes. For
            // example, "4807.038" with "S" stores -4807.038.
            Latitude = parseDouble(DataFields[1]);
            // Only an exact "S" negates the value; any other hemisphere text leaves it positive.
            if (DataFields[2] == "S")
            {
                Latitude *= -1.0;
            }

            // Works like latitude: the raw value, negated only for an exact "W". For example,
            // "01131.000" with "W" stores -1131.0.
            Longitude = parseDouble(DataFields[3]);
            if (DataFields[4] == "W")
            {
                Longitude *= -1.0;
            }

            // Int32.Parse throws on an empty or non-numeric field, so this line and the satellite
            // count can abort the constructor, unlike the decimal fields.
            int gpsQualityIndicator = Int32.Parse(DataFields[5]);
            // The integer is cast without range checking, so a value with no named member is still
            // stored.
            GpsQualityIndicator = (GpsQualityIndicatorType)gpsQualityIndicator;

            NumberOfSatellites = Int32.Parse(DataFields[6]);

            // Goes through parseDouble, so an empty field here becomes 0.0 rather than an error.
            HorizontalPrecisionDilution = parseDouble(DataFields[7]);
            Altitude = parseDouble(DataFields[8]);
            // Copied verbatim. An empty field replaces the "M" default with an empty string.
            AltitudeUnits = DataFields[9];
            GeoidalSeparation = parseDouble(DataFields[10]);
            GeoidalSeparationUnits = DataFields[11];
            double ageOfDifferentialGpsData;
            // Age of the differential data is optional. A missing or unparsable value keeps 0.0
            // rather than throwing.
            if ((DataFields.Count > 12) && Double.TryParse(DataFields[12], NumberStyles.Float, CultureInfo.InvariantCulture, out ageOfDifferentialGpsData))
            {
                AgeOfDifferentialGpsData = ageOfDifferentialGpsData;
            }
            // Requires at least fourteen fields. A field that is present but empty stores an empty
            // string.
            if (DataFields.Count > 13)
            {
                DifferentialReferenceStationID = DataFields[13];
            }
        }

        /// <summary>
        /// Returns false for null and for any object that isn't a GlobalPositioningSystemFixData;
        /// otherwise the result comes from the field-by-field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            String strSource = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            if (obj == null)
            {
                return false;
            }

            // The 'as' cast gives null for other types, including other Nmea0183Protocol
            // subclasses.
            GlobalPositioningSystemFixData objAs = obj as GlobalPositioningSystemFixData;

            if (objAs == null)
            {
                return false;
            }

            return this.equals(this, objAs);
        }

        /// <summary>
        /// Typed overload that needs no cast. Null still returns false.
        /// </summary>
        public virtual bool Equals(GlobalPositioningSystemFixData value)
        {
            String strSource = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            if (value == null)
            {
                return false;
            }

            return this.equals(this, value);
        }

        /// <summary>
        /// Returns the base hash, which does not cover any of the fix fields compared in equals.
        /// Equal records therefore hash equally only if the base class guarantees it.
        /// </summary>
        public override int GetHashCode()
        {
            String strSource = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            return base.GetHashCode();
        }

        /// <summary>
        /// Runs before parsing, so any field the constructor does not reach keeps these values.
        /// </summary>
        private void initializeProperties()
        {
            String strSource = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            UtcTime = new DateTime();
            Latitude = 0.0;
            Longitude = 0.0;
            GpsQualityIndicator = GpsQualityIndicatorType.Invalid;
            NumberOfSatellites = 0;
            HorizontalPrecisionDilution = 0.0;
            Altitude = 0.0;
            AltitudeUnits = "M"; // meters
            GeoidalSeparation = 0.0;
            GeoidalSeparationUnits = "M"; // meters
            AgeOfDifferentialGpsData = 0.0;
            DifferentialReferenceStationID = String.Empty;
        }

        // helpers
        private static double parseDouble(string value)
        {
            double result;
            return Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
        }

        /// <summary>
        /// Checks the properties in declaration order and returns false at the first one that
        /// differs.
        /// </summary>
        private bool equals(GlobalPositioningSystemFixData a, GlobalPositioningSystemFixData b)
        {
            String strSource = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            if ((a == null) && (b == null))
            {
                return true;
            }
            else if ((a == null) || (b == null))
            {
                return false;
            }
            else if (!a.UtcTime.Equals(b.UtcTime))
            {
                return false;
            }
            else if (a.Latitude != b.Latitude)
            {
                return false;
            }
            else if (a.Longitude != b.Longitude)
            {
                return false;
            }
            else if (a.GpsQualityIndicator != b.GpsQualityIndicator)
            {
                return false;
            }
            else if (a.NumberOfSatellites != b.NumberOfSatellites)
            {
                return false;
            }
            else if (a.HorizontalPrecisionDilution != b.HorizontalPrecisionDilution)
            {
                return false;
            }
            else if (a.Altitude != b.Altitude)
            {
                return false;
            }
            else if (a.AltitudeUnits != b.AltitudeUnits)
            {
                return false;
            }
            else if (a.GeoidalSeparation != b.GeoidalSeparation)
            {
                return false;
            }
            else if (a.GeoidalSeparationUnits != b.GeoidalSeparationUnits)
            {
                return false;
            }
            else if (a.AgeOfDifferentialGpsData != b.AgeOfDifferentialGpsData)
            {
                return false;
            }
            else if (a.DifferentialReferenceStationID != b.DifferentialReferenceStationID)
            {
                return false;
            }

            // Reached only when all twelve properties match.
            return true;
        }
    }
}
