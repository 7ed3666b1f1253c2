/*
 * Turns the comma-separated fields of a TTM radar tracked-target sentence into typed target
 * properties on top of TargetSentence. InitializeProperties resets every value this class and its
 * base declare to an empty default. InitializeDataFields then fills them from DataFields by fixed
 * position. Equality checks the TargetSentence state first and then the TTM-specific values. Clone
 * copies through the IDeviceMessage constructor, so a copy is re-parsed from the message rather
 * than copied property by property.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;

namespace NmeaLibrary.Protocol.Radar
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class TrackedTargetMessageSentence : TargetSentence
    {
        private const string className = "TrackedTargetMessageSentence";
        /// <summary>
        /// Sentence identifier this class handles, the three letters after the talker ID.
        /// </summary>
        public const string SENTENCE_IDENTIFIER = "TTM";

        public SpeedAndDistanceDataType TargetDistance { get; protected set; }
        public BearingAndCourseDataType BearingFromOwnShip { get; protected set; }
        public SpeedAndDistanceDataType TargetSpeed { get; protected set; }
        public BearingAndCourseDataType TargetCourse { get; protected set; }
        public SpeedAndDistanceDataType DistanceOfCpa { get; protected set; }
        /// <summary>
        /// Kept as the raw field text, so comparisons are textual: "5.0" and "05.0" count as
        /// different.
        /// </summary>
        public string TimeUntilCpa { get; protected set; }
        public TargetAcquisitionDataType TypeOfAquisition { get; protected set; }

        public TrackedTargetMessageSentence()
        {
            String strSource = "::TrackedTargetMessageSentence()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");
        }

        /// <summary>
        /// The message is handed to TargetSentence, which holds the raw sentence and its
        /// DataFields.
        /// </summary>
        public TrackedTargetMessageSentence(IDeviceMessage message)
            : base(message)
        {
            String strSource = "::TrackedTargetMessageSentence(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");
        }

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

            // The `as` cast also accepts subclasses, so a derived instance can compare equal to a
            // plain one when the shared fields match.
            TrackedTargetMessageSentence objAs = obj as TrackedTargetMessageSentence;

            if (objAs == null)
            {
                return false;
            }

            return this.equals(this, objAs);
        }

        public virtual bool Equals(TrackedTargetMessageSentence value)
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
        /// Defers wholly to TargetSentence, so none of the TTM-only values affect the hash.
        /// </summary>
        public override int GetHashCode()
        {
            String strSource = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            return base.GetHashCode();
        }

        public override IRadarTargetData Clone()
        {
            String strSource = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            // Passes this instance as the IDeviceMessage source of a new sentence.
            return new TrackedTargetMessageSentence(this);
        }

        protected override void InitializeProperties()
        {
            String strSource = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            // Base defaults are set first, and TargetNumber, TargetName, TargetStatus and UtcTime
            // from the base are then overridden with TTM defaults.
            base.InitializeProperties();

            TargetNumber = 0;
            TargetDistance = new SpeedAndDistanceDataType();
            BearingFromOwnShip = new BearingAndCourseDataType();
            TargetSpeed = new SpeedAndDistanceDataType();
            TargetCourse = new BearingAndCourseDataType();
            DistanceOfCpa = new SpeedAndDistanceDataType();
            TimeUntilCpa = String.Empty;

            TargetName = String.Empty;
            // Lost is the default status, so a sentence with an unrecognised status letter keeps
            // reporting Lost.
            TargetStatus = TargetStatusDataType.Lost;
            UtcTime = new DateTime();
        }

        protected override void InitializeDataFields()
        {
            String strSource = "::InitializeDataFields";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            base.InitializeDataFields();

            // Fields 0 through 12 are mandatory. With fewer, every property keeps its value from
            // before this call.
            if ((DataFields == null) || (DataFields.Count < 13))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                    2,
                    $"{className}{strSource}: DataFields == null || DataFields.Count < 13");

                return;
            }

            int i = 0;
            // TryParse sets i to 0 on failure, so a non-numeric target number is stored as 0.
            bool bResult = Int32.TryParse(DataFields[0], out i);

            // A parseable value outside 0..99 is only logged. For example, "150" still ends up in
            // TargetNumber as 150.
            if ((!bResult) || (i < 0) || (i > 99))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                    4,
                    $"{className}{strSource}: invalid TargetNumber: {DataFields[0]}");

                // do not return
            }

            TargetNumber = i;

            // Field 9 holds the units letter shared by distance, speed and CPA distance, so it is
            // passed with each of those three values.
            TargetDistance = new SpeedAndDistanceDataType(DataFields[1], DataFields[9]);
            // Fields 2 and 3 are the bearing value and its reference. Fields 5 and 6 below are the
            // course value and its reference.
            BearingFromOwnShip = new BearingAndCourseDataType(DataFields[2], DataFields[3]);
            TargetSpeed = new SpeedAndDistanceDataType(DataFields[4], DataFields[9]);
            TargetCourse = new BearingAndCourseDataType(DataFields[5], DataFields[6]);
            DistanceOfCpa = new SpeedAndDistanceDataType(DataFields[7], DataFields[9]);
            TimeUntilCpa = DataFields[8];
            TargetName = DataFields[10];

            // Only the exact strings "T", "Q" and "L" are recognised. Anything else, including an
            // empty field, leaves TargetStatus unchanged.
            if (DataFields[11] == "T")
            {
                TargetStatus = TargetStatusDataType.Tracking;
            }
            else if (DataFields[11] == "Q")
            {
                TargetStatus = TargetStatusDataType.Query;
            }
            else if (DataFields[11] == "L")
            {
                TargetStatus = TargetStatusDataType.Lost;
            }
            else
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                    4,
                    $"{className}{strSource}: unknown TargetStatus: {DataFields[11]}");

                // do not return
            }

            // The length check comes first so that an empty field reads as not a reference target
            // instead of indexing past the end.
            if ((DataFields[12].Length > 0) && (DataFields[12][0] == 'R'))
            {
                IsReferenceTarget = true;
            }
            else
            {
                IsReferenceTarget = false;
            }

            // Field 13 (UTC time) and field 14 (acquisition type) are optional trailing fields, so
            // shorter sentences are still accepted.
            if (DataFields.Count < 14)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                    4,
                    $"{className}{strSource}: UtcTime not present");

                // this field is not required according to the spec
            }
            else
            {
                UtcTime = Nmea0183Protocol.ConvertUtcStringToDateTime(DataFields[13]);

                // Without field 14, TypeOfAquisition is left as it was.
                if (DataFields.Count < 15)
                {
                    // this field is not required according to the spec
                    return;
                }

                // Only the first character is checked, 'A' for automatic or 'M' for manual. An
                // empty or unknown value is logged and leaves the property unchanged.
                if (DataFields[14].Length <= 0)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                        4,
                        $"{className}{strSource}: invalid TypeOfAquisition");
                }
                else if (DataFields[14][0] == 'A')
                {
                    TypeOfAquisition = TargetAcquisitionDataType.Automatic;
                }
                else if (DataFields[14][0] == 'M')
                {
                    TypeOfAquisition = TargetAcquisitionDataType.Manual;
                }
                else
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                        4,
                        $"{className}{strSource}: unknown TypeOfAquisition: {DataFields[14][0]}");
                }
            }

        }

        /// <summary>
        /// Both public Equals overloads end here. Two nulls count as equal and a single null as
        /// unequal.
        /// </summary>
        private bool equals(TrackedTargetMessageSentence a, TrackedTargetMessageSentence b)
        {
            String strSource = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16,
                $"{className}{strSource}");

            // Checks run in order: the base TargetSentence state through its two-argument Equals,
            // then the CPA time string and acquisition type, then each measured value through its
            // own Equals. The first mismatch returns false.
            if ((a == null) && (b == null))
            {
                return true;
            }
            else if ((a == null) || (b == null))
            {
                return false;
            }
            else if (!base.Equals((TargetSentence)a, (TargetSentence)b))
            {
                return false;
            }
            else if (a.TimeUntilCpa != b.TimeUntilCpa)
            {
                return false;
            }
            else if (a.TypeOfAquisition != b.TypeOfAquisition)
            {
                return false;
            }
            else if (!a.TargetDistance.Equals(b.TargetDistance))
            {
                return false;
            }
            else if (!a.BearingFromOwnShip.Equals(b.BearingFromOwnShip))
            {
                return false;
            }
            else if (!a.TargetSpeed.Equals(b.TargetSpeed))
            {
                return false;
            }
            else if (!a.TargetCourse.Equals(b.TargetCourse))
            {
                return false;
            }
            else if (!a.DistanceOfCpa.Equals(b.DistanceOfCpa))
            {
                return false;
            }

            return true;
        }
    }
}
