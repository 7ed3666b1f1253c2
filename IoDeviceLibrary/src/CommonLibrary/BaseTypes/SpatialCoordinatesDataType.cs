using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A position in decimal degrees (north and east positive) with the course at that position,
    /// in degrees. Two positions are equal when their latitude, longitude and course are.
    /// </summary>
    [ComVisible(false)]
    public class SpatialCoordinatesDataType : ISpatialCoordinate
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Course { get; set; }

        public SpatialCoordinatesDataType()
        {
        }

        public SpatialCoordinatesDataType(double latitude, double longitude)
            : this(latitude, longitude, 0.0)
        {
        }

        public SpatialCoordinatesDataType(double latitude, double longitude, double course)
        {
            Latitude = latitude;
            Longitude = longitude;
            Course = course;
        }

        /// <summary>
        /// A position as NMEA 0183 sentences give it: latitude ddmm.mmm with N or S, longitude
        /// dddmm.mmm with E or W. An empty field reads as 0.
        /// </summary>
        public SpatialCoordinatesDataType(string latitude, string northSouth, string longitude, string eastWest)
        {
            // "4807.038" with "N" gives 48 + 7.038/60 = 48.1173. Any text other than "S" or "W",
            // including lowercase, counts as positive. Course stays 0.
            Latitude = fromDegreesAndMinutes(latitude) * (northSouth == "S" ? -1.0 : 1.0);
            Longitude = fromDegreesAndMinutes(longitude) * (eastWest == "W" ? -1.0 : 1.0);
        }

        public bool Equals(ISpatialCoordinate value)
        {
            if (ReferenceEquals(value, null))
            {
                return false;
            }
            SpatialCoordinatesDataType other = value as SpatialCoordinatesDataType;
            // Course is compared only when the other object is also this type. Other
            // ISpatialCoordinate types match on latitude and longitude alone.
            return (Latitude == value.Latitude) && (Longitude == value.Longitude)
                && ((other == null) || (Course == other.Course));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ISpatialCoordinate);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode() ^ Course.GetHashCode();
        }

        public static bool operator ==(SpatialCoordinatesDataType a, SpatialCoordinatesDataType b)
        {
            // Two nulls are equal. A null b reaches Equals(ISpatialCoordinate) and yields false.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals((ISpatialCoordinate)b);
        }

        public static bool operator !=(SpatialCoordinatesDataType a, SpatialCoordinatesDataType b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal mark, so it cannot clash with the comma
            // separators. Example: "48.117300,11.516667,0.00".
            return Latitude.ToString("f06", CultureInfo.InvariantCulture) + "," +
                Longitude.ToString("f06", CultureInfo.InvariantCulture) + "," +
                Course.ToString("f02", CultureInfo.InvariantCulture);
        }

        private static double fromDegreesAndMinutes(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return 0.0;
            }
            // Non-numeric text throws FormatException.
            double degreesAndMinutes = Double.Parse(value, CultureInfo.InvariantCulture);
            // ddmm.mmm splits at the hundreds: 4807.038 gives 48 degrees and 7.038 minutes.
            double degrees = Math.Floor(degreesAndMinutes / 100.0);
            return degrees + (degreesAndMinutes - degrees * 100.0) / 60.0;
        }
    }
}
