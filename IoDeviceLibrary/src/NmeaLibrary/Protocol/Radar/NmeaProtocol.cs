using System;
using System.Diagnostics;
using System.Globalization;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
    /// <summary>
    /// Own Ship Data (OSD) NMEA 0183 sentence.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class OwnShipDataSentence : Nmea0183Protocol
    {

        #region Properties

        /// <summary>
        /// Vessel's heading
        /// </summary>
        public BearingAndCourseDataType Heading { get; protected set; }
        /// <summary>
        /// Status A = Data Valid, V = Invalid: OSD should not be used for navigation
        /// </summary>
        public bool IsDataValid { get; protected set; }
        /// <summary>
        /// Vessel's course
        /// </summary>
        public BearingAndCourseDataType VesselCourse { get; protected set; }
        /// <summary>
        /// Reference System for Vessel Course, B = Bottom Track Log, M = Manually Entered, W = Water Referenced, R = RADAR Track (Heading), P = Positioning System Ground Reference
        /// </summary>
        public ReferenceSystemDataType CourseReference { get; protected set; }
        /// <summary>
        /// Vessel's [VesselSpeed]
        /// </summary>
        public SpeedAndDistanceDataType VesselSpeed { get; protected set; }
        /// <summary>
        /// Reference System for Vessel Speed, B = Bottom Tracking Log, M = Manually Entered, W = Water Referenced, R = RADAR Tracking
        /// </summary>
        public ReferenceSystemDataType SpeedReference { get; protected set; }
        /// <summary>
        /// Vessel's [VesselSet]
        /// </summary>
        public BearingAndCourseDataType VesselSet { get; protected set; }
        /// <summary>
        /// Vessel's [VesselDrift]
        /// </summary>
        public SpeedAndDistanceDataType VesselDrift { get; protected set; }

        /// <summary>
        /// The sentence code that identifies an Own Ship Data sentence, compared with
        /// SentenceIdentifier.
        /// </summary>
        public const string SENTENCE_IDENTIFIER = "OSD"; // 3 character ID found in the NMEA sentence for OwnShipData

        #endregion Properties


        #region Public methods

        /// <summary>
        /// Own Ship Data
        /// 
        /// Examble Setence: $RAOSD,000.0,A,180.0,T,B,,,,K*4B
        ///                         o,q,q,g,q,v,g,h,c,x*cc
        ///
        /// Fields:
        ///   $ =   NMEA Data Start
        ///  RA =   Talker Identifier (RADAR and/or ARPA)
        /// OSD =   Sentence Identifier (Own Ship Data)
        ///   o = q = 000.0    Heading
        ///   q =     A        Status (Data Valid)
        ///   g = q = 180.0    Vessel Course
        ///   h =     B        Reference System for Vessel Course (Bottom Track Log)
        ///   ? =               
        ///   ? =               
        ///   v =   K       Reference System for Vessel Speed (Kilometers)
        ///   g =             Speed
        ///   h =             Set
        ///   c =             Drift
        ///   x =   K       Units (Kilometers)
        ///   cc =  4B       Checksum
        /// </summary>
        public OwnShipDataSentence()
        {
            const string methodName = "::OwnShipDataSentence()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // Defaults are set first so that an object that is never parsed still has every value
            // assigned.
            initializeProperties();
        }
        /// <summary>
        /// Own Ship Data
        /// 
        /// Examble Setence: $RAOSD,000.0,A,180.0,T,B,,,,K*4B
        ///                         o,q,q,g,q,v,g,h,c,x*cc
        ///
        /// Fields:
        ///   $ =   NMEA Data Start
        ///  RA =   Talker Identifier (RADAR and/or ARPA)
        /// OSD =   Sentence Identifier (Own Ship Data)
        ///   o = q = 000.0    Heading
        ///   q =     A        Status (Data Valid)
        ///   g = q = 180.0    Vessel Course
        ///   h =     B        Reference System for Vessel Course (Bottom Track Log)
        ///   ? =               
        ///   ? =               
        ///   v =   K       Reference System for Vessel Speed (Kilometers)
        ///   g =             Speed
        ///   h =             Set
        ///   c =             Drift
        ///   x =   K       Units (Kilometers)
        ///   cc =  4B       Checksum
        /// </summary>
        /// <param name="message"></param>
        public OwnShipDataSentence(IDeviceMessage message)
            :
            base(message)
        {
            const string methodName = "::OwnShipDataSentence(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // Runs after the base parse. Any early return below therefore leaves these defaults,
            // with IsDataValid false.
            this.initializeProperties();

            // Indexes 0 to 6 are read unconditionally below, so fewer than 7 fields leaves every
            // value at its default.
            if (    (   this.DataFields == null   ) ||
                    ( this.DataFields.Count < 7 ) )
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Exception, className + methodName + ": DataFields == null || DataFields.Count < 7");
                return;
            }

            // The one-argument BearingAndCourseDataType constructor uses float.Parse. An empty
            // heading field throws out of this constructor, and the values after it are not set.
            this.Heading = new BearingAndCourseDataType(this.DataFields[0]);

            // Only an exact upper-case "A" marks the data valid. Lowercase, empty or any other
            // status counts as invalid.
            if (this.DataFields[1] == "A")
            {
                this.IsDataValid = true;
            }
            else // "V" == invalid
            {
                this.IsDataValid = false;
            }

            this.VesselCourse = new BearingAndCourseDataType(this.DataFields[2]);

            // Field 3 is the course reference and field 5 the speed reference. Letters outside B,
            // M, W, R and P map to unknown.
            this.CourseReference = this.getReferenceSystemDataType(this.DataFields[3]);
            this.SpeedReference = this.getReferenceSystemDataType(this.DataFields[5]);

            // Field 8 supplies the units for both speed and drift. When it is missing or empty,
            // speed and drift keep their zero defaults and only a warning is traced.
            if ((this.DataFields.Count >= 9) &&
                 (this.DataFields[8].Length > 0))
            {
                // Only the first character of the units field is used, so "KM" reads as "K".
                char temp = this.DataFields[8][0];
                string tempString = temp.ToString();

                // Speed comes from field 4 and drift from field 7. An empty value keeps its
                // default.
                if (this.DataFields[4].Length > 0)
                {
                    this.VesselSpeed = new SpeedAndDistanceDataType(this.DataFields[4], tempString);
                }
                if (this.DataFields[7].Length > 0)
                {
                    this.VesselDrift = new SpeedAndDistanceDataType(this.DataFields[7], tempString);
                }
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName + ": unknown speedUnits");
            }

            // Parsed last, so any exception above leaves the set at its default, as does an empty
            // set field.
            if (this.DataFields[6].Length > 0)
            {
                this.VesselSet = new BearingAndCourseDataType(this.DataFields[6]);
            }
        }

        //
        // Summary:
        //     See: this{Object}
        public override bool Equals(object obj)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            OwnShipDataSentence temp = obj as OwnShipDataSentence;
            if (temp == null)
            {
                return false;
            }

            // Equality for this type compares all eight decoded values, not the talker, sentence
            // code or checksum.
            return equals(this, temp);
        }
        //
        // Summary:
        //     Returns true if all own ship data values are equal.
        //
        // Parameters:
        //   [value]:
        //     The [value] to test.
        //
        // Returns:
        //     True if the own ship data values are equal otherwise false.
        public virtual bool Equals(OwnShipDataSentence value)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(value, null))
            {
                return false;
            }

            return equals(this, value);
        }
        //
        // Summary:
        //     See: this{Object}
        public override int GetHashCode()
        {
            const string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            return base.GetHashCode();
        }

        #endregion Public methods

        #region Private Methods

        /// <summary>
        /// Zero values with Bottom_tracking_log references are the state for a sentence that could
        /// not be decoded.
        /// </summary>
        private void initializeProperties()
        {
            const string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // Own Ship Data
            this.Heading = new BearingAndCourseDataType();
            this.IsDataValid = false;
            this.VesselCourse = new BearingAndCourseDataType();
            this.CourseReference = ReferenceSystemDataType.Bottom_tracking_log;
            this.VesselSpeed = new SpeedAndDistanceDataType();
            this.SpeedReference = ReferenceSystemDataType.Bottom_tracking_log;
            this.VesselSet = new BearingAndCourseDataType();
            this.VesselDrift = new SpeedAndDistanceDataType();

        }
        private ReferenceSystemDataType getReferenceSystemDataType(string value)
        {
            const string methodName = "::getReferenceSystemDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // Upper-casing lets lowercase letters match. A null field throws here.
            value = value.ToUpper();
            if (value == "B")
            {
                return ReferenceSystemDataType.Bottom_tracking_log;
            }
            else if (value == "M")
            {
                return ReferenceSystemDataType.Manually_entered;
            }
            else if (value == "W")
            {
                return ReferenceSystemDataType.Water_referenced;
            }
            else if (value == "R")
            {
                return ReferenceSystemDataType.RADAR_tracking;
            }
            else if (value == "P")
            {
                return ReferenceSystemDataType.Positioning_system_ground_reference;
            }
            else
            {
                return ReferenceSystemDataType.unknown;
            }
        }

        /// <summary>
        /// Two nulls are equal and one null is not. The struct comparisons below use exact float
        /// equality.
        /// </summary>
        private bool equals(OwnShipDataSentence a, OwnShipDataSentence b)
        {
            const string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (!a.CourseReference.Equals(b.CourseReference))
            {
                return false;
            }

            if (!a.Heading.Equals(b.Heading))
            {
                return false;
            }

            if (!a.IsDataValid.Equals(b.IsDataValid))
            {
                return false;
            }

            if (!a.SpeedReference.Equals(b.SpeedReference))
            {
                return false;
            }

            if (!a.VesselCourse.Equals(b.VesselCourse))
            {
                return false;
            }

            if (!a.VesselDrift.Equals(b.VesselDrift))
            {
                return false;
            }

            if (!a.VesselSet.Equals(b.VesselSet))
            {
                return false;
            }

            if (!a.VesselSpeed.Equals(b.VesselSpeed))
            {
                return false;
            }

            return true;
        }

        #endregion Methods
        #region Internal variables and structures

        private const string className = "OwnShipDataSentence";

        #endregion Internal variables and structures

    }

    /// <summary>
    /// Data identifier used for handling bearing systems and course direction.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct BearingAndCourseDataType
    {
        #region Public methods

        /// <summary>
        /// Value
        /// </summary>
        public float Value { get; set; }
        /// <summary>
        /// Units
        /// </summary>
        public BearingAndCourseUnitsDataType Units { get; set; }

        /// <summary>
        /// Data identifier used for handling bearing systems and course direction.
        /// </summary>
        /// <param name="value"></param>
        public BearingAndCourseDataType(string value)
            :
            this()
        {
            const string methodName = "::BearingAndCourseDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            this.Value = float.Parse(value, CultureInfo.InvariantCulture);
            this.Units = BearingAndCourseUnitsDataType.True;
        }
        /// <summary>
        /// Data identifier used for handling bearing systems and course direction.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="units"></param>
        public BearingAndCourseDataType(string value, string units)
            :
            this()
        {
            const string methodName = "::BearingAndCourseDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            this.Value = float.Parse(value, CultureInfo.InvariantCulture);

            units = units.ToUpper();
            if (units == "T")
			{
				this.Units = BearingAndCourseUnitsDataType.True;
			}
			else if (units == "R")
			{
				this.Units = BearingAndCourseUnitsDataType.Relative;
			}
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName + ": unknown units: " + units);
            }
        }


        /// <summary>
        /// Useful for debugging and/or displaying to a GUI interface.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            const string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // An angle of 180.0 with True units gives "180° True".
            return (this.Value.ToString() + "° " + this.Units.ToString());
        }

        //
        // Summary:
        //     See: this{Object}
        public override bool Equals(object obj)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (!(obj is BearingAndCourseDataType))
            {
                return false;
            }

            BearingAndCourseDataType temp = (BearingAndCourseDataType)obj;
            if (Object.ReferenceEquals(temp, null))
            {
                return false;
            }

            return equals(this, temp);
        }
        //
        // Summary:
        //     Returns true if the values and units are equal.
        //
        // Parameters:
        //   [value]:
        //     The [value] to test.
        //
        // Returns:
        //     True if values and units are equal otherwise false.
        public bool Equals(BearingAndCourseDataType value)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(value, null))
            {
                return false;
            }

            return equals(this, value);
        }
        //
        // Summary:
        //     See: this{Object}
        public override int GetHashCode()
        {
            const string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            return base.GetHashCode();
        }

        #endregion


        #region Internal variables and structures

        private const string className = "BearingAndCourseDataType";

        #endregion



        private bool equals(BearingAndCourseDataType a, BearingAndCourseDataType b)
        {
            const string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (a.Value != b.Value)
            {
                return false;
            }

            if (!a.Units.Equals(b.Units))
            {
                return false;
            }

            return true;
        }

    }

    /// <summary>
    /// Data identifier for use with speed units and distance.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct SpeedAndDistanceDataType
    {
        #region Public methods

        /// <summary>
        /// Value 
        /// </summary>
        public float Value { get; set; }
        /// <summary>
        /// Units
        /// </summary>
        public SpeedAndDistanceUnitsDataType Units { get; set; }

        /// <summary>
        /// Data identifier for use with speed units and distance.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="units"></param>
        public SpeedAndDistanceDataType(string value, string units)
            :
            this()
        {
            const string methodName = "::SpeedAndDistanceDataType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            try 
            {
                this.Value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Exception, className + methodName);
                throw;
            }

            // Only K, N and S are recognised, in either case. Any other letter is traced, and
            // Units keeps its default value.
            units = units.ToUpper();
            if (units == "K")
            {
                this.Units = SpeedAndDistanceUnitsDataType.Kilometers;
            }
            else if (units == "N")
            {
                this.Units = SpeedAndDistanceUnitsDataType.Knots;
            }
            else if (units == "S")
            {
                this.Units = SpeedAndDistanceUnitsDataType.Statute_Miles;
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName + ": unknown Units: " + units);
            }
        }


        /// <summary>
        /// Useful for debugging and/or displaying to a GUI interface
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            const string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // A value of 12.5 in Knots gives "12.5 Knots".
            return (this.Value.ToString() + " " + this.Units.ToString());
        }

        //
        // Summary:
        //     See: this{Object}
        public override bool Equals(object obj)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (!(obj is SpeedAndDistanceDataType))
            {
                return false;
            }

            SpeedAndDistanceDataType temp = (SpeedAndDistanceDataType)obj;
            if (Object.ReferenceEquals(temp, null))
            {
                return false;
            }

            return equals(this, temp);
        }
        //
        // Summary:
        //     Returns true if the values and units are equal.
        //
        // Parameters:
        //   [value]:
        //     The [value] to test.
        //
        // Returns:
        //     True if values and units are equal otherwise false.
        public bool Equals(SpeedAndDistanceDataType value)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(value, null))
            {
                return false;
            }

            return equals(this, value);
        }
        //
        // Summary:
        //     See: this{Object}
        public override int GetHashCode()
        {
            const string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            return base.GetHashCode();
        }

        #endregion


        #region Internal variables and structures

        private const string className = "SpeedAndDistanceDataType";

        #endregion

        /// <summary>
        /// Values must be exactly equal as floats and units must match. A NaN value never compares
        /// equal.
        /// </summary>
        private bool equals(SpeedAndDistanceDataType a, SpeedAndDistanceDataType b)
        {
            const string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (a.Value != b.Value)
            {
                return false;
            }

            if (!a.Units.Equals(b.Units))
            {
                return false;
            }

            return true;
        }

    }
}
