using System;
using System.Linq;

using static IoDeviceLibrary.Devices.Teensy.Apb.Enums;

namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    /// <summary>
    /// Version info class
    /// Version string format is major.minor.bugfix
    /// EepromUid is the value returned by the Teensy_GetEepromUid() API call
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TeensyVersionInfo : IEquatable<TeensyVersionInfo>
    {

        public const string MPB1_PCA = "119330-02";
        public const string MPB2_PCA = "120703-02";
        public const string PMB3_PCA = "120060-02";
        public const string PMB4_PCA = "120550-02";

        private string _version = "";

        public string RawVersionInfo
        {
            // Concatenation without separators means different field splits can give the same
            // text; Equals therefore also compares each field.
            get { return _version + EepromUid + ManufacturerId + DateCompiled + Board; }
            set {}
        }

        public string EepromUid { get; set; } = "";
        public string ManufacturerId { get; set; } = "";        // Early MPBs have manin pba and manufacturer pba
        public string DateCompiled { get; set; } = "";

        public TeensyVersionInfo()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public TeensyVersionInfo(TeensyVersionInfo other)
        {
            // Copies everything but Pca, which stays null in the copy.
            Version = other.Version;
            EepromUid = other.EepromUid;
            ManufacturerId = other.ManufacturerId;
            DateCompiled = other.DateCompiled;
            Board = other.Board;
            Position = other.Position;
        }

        /// <summary>
        /// Returns a null version info object
        /// </summary>
        /// <returns></returns>
        public static TeensyVersionInfo NullVersion()
        {
            // Board and Pca are set to empty strings here, unlike the default constructor, which
            // leaves them null.
            var ver = new TeensyVersionInfo
            {
                Version = "",
                EepromUid = "",
                ManufacturerId = "",
                DateCompiled = "",
                Board = "",
                Position = ApbPositionType.APBPOS_UNKNOWN,
                Pca = ""
            };

            return ver;
        }
        public string Version
        {
            get
            {
                // A leading "v" or "V" is dropped, so "v1.2.3" reads as "1.2.3". The raw text with
                // the prefix is still used by RawVersionInfo.
                if ((_version.Length > 0) && (_version.Substring(0, 1).ToLower() == "v"))
                    return _version.Substring(1);
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        public override string ToString()
        {
            return (Version);
        }

        public string Board { get; set; }  // PMB Only
        public ApbPositionType Position { get; set; }  // PMB Only
        public string Pca { get; set; }

        /// <summary>
        /// Checks for value equality.
        /// </summary>
        /// <param name="otherVersion">Other version info with which to compare this one.</param>
        /// <returns></returns>
        public virtual bool Equals(TeensyVersionInfo otherVersion)

        {
            // A null argument is never equal, even when this object holds only empty strings.
            if (otherVersion == null)
                return false;
            // Position and Pca take no part in equality, so reports from different positions can
            // compare equal.
            return (RawVersionInfo == otherVersion.RawVersionInfo) &&
            (Version == otherVersion.Version) &&
            (EepromUid == otherVersion.EepromUid) &&
            (ManufacturerId == otherVersion.ManufacturerId) &&
            (DateCompiled == otherVersion.DateCompiled) && 
            (Board == otherVersion.Board);
        }

        /// <summary>
        /// Checks if this version corresponds to versionstring.
        /// Returns false if this version is null or empty.
        /// </summary>
        /// <param name="otherVersion">Version string to compare against.
        /// Version string is of the form major.minor.bugfix</param>
        /// <returns></returns>
        public bool Equals(string otherVersion)
        {
            // An empty version never equals any string, including an empty one.
            if (string.IsNullOrEmpty(Version))
                return false;

            // Version has already removed any leading "v", so this only matters when the stored
            // text began with two of them.
            var thisVersion = Version.StartsWith("v") ? Version.Remove(0, 1) : Version;


            return thisVersion == otherVersion;
        }


        /// <summary>
        /// Compares versions and returns true if this version is older than the
        /// input version.
        /// </summary>
        /// <param name="otherVersion">Format major.minor.bugfix</param>
        /// <returns></returns>
        public bool IsOlderThan(string otherVersion)
        {
            if (string.IsNullOrEmpty(Version)) // Null version can't be older.
                return false;

            var thisVersion = Version.StartsWith("v") ? Version.Remove(0, 1) : Version;

            // Runs before the null check on otherVersion; string.Equals with null returns false
            // here, so null still falls through to the next check.
            if (thisVersion.Equals(otherVersion)) // Can't be older if they are the same.
                return false;

            if (string.IsNullOrEmpty(otherVersion)) // Other version is null so this can't be older.
                return false;

            var thisNums = thisVersion.Split('.');
            var thatNums = otherVersion.Split('.');

            // Compares part by part as integers, so "1.10.0" is newer than "1.9.5". A part that
            // fails to parse on either side stops the comparison with false rather than guessing.
            for (var i=0; i < thisNums.Count(); i++)
            {
                // If this version has more parts than the other and all shared parts match, e.g.
                // "1.2.3" against "1.2", it is not reported as older.
                if (i > thatNums.GetUpperBound(0))
                    return false;   // All numbers compared and this is still greater than.

                int thisMajMinBf;
                var parsed = int.TryParse(thisNums[i], out thisMajMinBf);

                if (!parsed)
                    return false;

                int thatMajMinBf;
                parsed = int.TryParse(thatNums[i], out thatMajMinBf);

                if (!parsed)
                    return false;

                if (thisMajMinBf > thatMajMinBf)
                    return false;

                if (thisMajMinBf < thatMajMinBf)
                    return true;

                // Otherwise they are the same and we move to the next comparison.
            }

            // Reached when every part of this version matches the leading parts of the other, e.g.
            // "1.2" against "1.2.1", which is reported as not older.
            return false;
        }
    }
}
