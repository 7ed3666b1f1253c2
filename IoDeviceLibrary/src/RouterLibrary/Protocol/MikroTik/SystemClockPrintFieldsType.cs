/*
 * Reads the field lines of a router clock report into string properties, then combines the date,
 * time and GMT offset into one DateTimeOffset. The parsing constructor walks the lines from
 * startIndex up to, but not including, stopIndex. It stores known fields by name, hands any other
 * name to the base type's ParseResponse, and appends each accepted line to
 * MikroTikResponseMessage. The offset is worked out when its line is read, but the combined value
 * is built only after the loop, so the order of the field lines does not matter. Equals and
 * GetDifferences compare the same seven properties: Time, TimeZoneName, Comment, DstActive, Id,
 * GmtOffset and Date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    //  /system/clock print
    //  time: 17:09:11
    //  date: Feb/07/2013
    //  time-zone-name: US/Pacific
    //  gmt-offset: 28800
    //  dst-active: yes
    //  time-zone-autodetect: no
    [ComVisible(false)]
    public class SystemClockPrintFieldsType : ResponseFieldsType
    {
        //  class name for debugging
        private const string className = "SystemClockPrintFieldsType";

        //  Field name constants
        private const string TIME_FIELD = "time";
        /// <summary>
        /// Each name here is matched against the second part of a split line in the parsing
        /// constructor's switch; any name not listed falls to the default case.
        /// </summary>
        private const string DATE_FIELD = "date";
        private const string TIME_ZONE_NAME_FIELD = "time-zone-name";
        private const string GMT_OFFSET_FIELD = "gmt-offset";
        private const string DST_ACTIVE_FIELD = "dst-active";
        private const string TIME_ZONE_AUTODETECT_FIELD = "time-zone-autodetect";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        public string Time { get; private set; }

        public string Date { get; private set; }

        public string TimeZoneName { get; private set; }

        public string GmtOffset { get; private set; }

        public string DstActive { get; private set; }

        /// <summary>
        /// Holds DateTimeOffset.MinValue until both Time and Date split into three parts; for
        /// example, date Feb/07/2013, time 17:09:11 and gmt-offset 28800 give 2013-02-07 17:09:11
        /// +08:00.
        /// </summary>
        public DateTimeOffset DateTimeOffset { get; private set; }

        /// <summary>
        /// Set while the gmt-offset line is read and used only after the loop; it is zero when the
        /// value is empty or fails to parse.
        /// </summary>
        public TimeSpan OffsetTimeSpan { get; private set; }

        public string TimeZoneAutodetect { get; private set; }

        /// <summary>
        /// Gives an instance with every property at its initial value; GetDifferences uses one as
        /// the baseline when it is passed null.
        /// </summary>
        public SystemClockPrintFieldsType()
        {
            string functionName = "::SystemClockPrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// An exception from an index outside the list, or from a failed number parse outside the
        /// offset handlers, reaches the outer catch and is traced. Properties already set keep
        /// their values, and the rest keep their defaults.
        /// </summary>
        public SystemClockPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string functionName = "::SystemClockPrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            initializeProperties();

            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    //  Some responses may come back with an '=' sign embedded within the data.
                    //  This is an artifact of the MikroTik router report formatting.
                    string[] responseParts = mikroTikResponseMessage[i].Split(new char[] { '=' }, StringSplitOptions.None);

                    // A line counts as a field only when it splits into exactly three parts, with
                    // the name second and the value third; for example, =date=Feb/07/2013 gives an
                    // empty part, date and Feb/07/2013. Because Split has no count here, a value
                    // that holds another '=' gives more parts and also arrives in this branch.
                    if (responseParts.Length != 3)
                    {
                        // Lines whose first part equals RESPONSE_DONE or RESPONSE_START are
                        // skipped and are not appended. Any other malformed line stops parsing at
                        // once, so the combined DateTimeOffset is never built.
                        if ((responseParts.Length >= 1) &&
                            ((responseParts[0] == RESPONSE_DONE) ||
                             (responseParts[0] == RESPONSE_START)))
                        {
                            continue;
                        }

                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": invalid split");
                        return;
                    }

                    switch (responseParts[1])
                    {
                        case TIME_FIELD:
                            Time = responseParts[2];
                            // Only the time line sets IsValidResponse; a report without one never
                            // sets it here.
                            IsValidResponse = true;
                            break;
                        case DATE_FIELD:
                            Date = responseParts[2];
                            break;
                        case TIME_ZONE_NAME_FIELD:
                            TimeZoneName = responseParts[2];
                            break;
                        case GMT_OFFSET_FIELD:
                            GmtOffset = responseParts[2];
                            // An empty value gives a zero span.
                            if (string.IsNullOrEmpty(GmtOffset))
                            {
                                OffsetTimeSpan = new TimeSpan();
                            }
                            //  GMT Offset might be hh:mm or seconds
                            else if (GmtOffset.Contains(':'))
                            {
                                try
                                {
                                    string[] offset = GmtOffset.Split(':');
                                    // The sign of the hours is copied onto the minutes so both
                                    // parts point the same way; for example, -08:30 gives -8 hours
                                    // and -30 minutes, a span of -8:30. Because the sign is read
                                    // from the text, -00:30 still gives -0:30. Any seconds after a
                                    // second colon are ignored.
                                    OffsetTimeSpan = new TimeSpan(int.Parse(offset[0]), (offset[0].Trim().StartsWith("-") ? -1 : 1) * int.Parse(offset[1]), 0);
                                }
                                catch (Exception ex)
                                {
                                    // A part that int.Parse rejects, such as the empty minutes of
                                    // 8:, resets the offset to zero without stopping the loop.
                                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": " + ex.ToString());
                                    OffsetTimeSpan = new TimeSpan();
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The value is seconds. For example, 28800 gives 8 hours.
                                    // Taking the value through hex text and back returns the same
                                    // number for any value up to int.MaxValue. Negative values are
                                    // cut to their low 32 bits first. Values too large for 32 bits
                                    // throw and reset the offset to zero.
                                    long longValue = long.Parse(GmtOffset);
                                    // For a negative value such as -3600, the mask gives hex
                                    // FFFFF1F0, and parsing that as an int returns -3600, so
                                    // negative values within 32 bits keep their value.
                                    string hexValue = (longValue < 0 ? longValue & 0xFFFFFFFF : longValue).ToString("X");
                                    int value = int.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
                                    OffsetTimeSpan = new TimeSpan(0, 0, value);
                                }
                                catch (Exception ex)
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": " + ex.ToString());
                                    OffsetTimeSpan = new TimeSpan();
                                }
                            }
                            break;
                        case DST_ACTIVE_FIELD:
                            DstActive = responseParts[2];
                            break;
                        case TIME_ZONE_AUTODETECT_FIELD:
                            TimeZoneAutodetect = responseParts[2];
                            break;
                        default:
                            ParseResponse(responseParts[1], responseParts[2]);
                            break;
                    }
                    // Accepted lines are appended with no separator between them.
                    MikroTikResponseMessage += mikroTikResponseMessage[i];
                }

                // Time and Date start as empty strings, so a report missing either one splits into
                // a single part and takes the warning branch instead of throwing.
                string[] responseTime = Time.Split(':');
                string[] responseDate = Date.Split('/');
                if ((responseTime != null) && (responseTime.Length >= 3) &&
                    (responseDate != null) && (responseDate.Length >= 3))
                {
                    // Date is read as month/day/year and time as hours:minutes:seconds. The
                    // constructor throws when the offset is not a whole number of minutes (for
                    // example, 28830 seconds) or is outside fourteen hours either way, or when a
                    // day or month is out of range. The outer catch then leaves the property at
                    // MinValue.
                    DateTimeOffset = new DateTimeOffset(int.Parse(responseDate[2]),
                        getMonth(responseDate[0]),
                        int.Parse(responseDate[1]),
                        int.Parse(responseTime[0]),
                        int.Parse(responseTime[1]),
                        int.Parse(responseTime[2]), OffsetTimeSpan);
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.WarningError,
                        className + functionName + ": invalid date-time format");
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

            // Returns false for null or for an object that is not this type; otherwise the
            // property-by-property helper decides.
            if (obj == null)
                return (false);

            SystemClockPrintFieldsType sourceObject = obj as SystemClockPrintFieldsType;
            if (sourceObject == null)
                return false;

            return (equals(this, sourceObject));
        }

        public virtual bool Equals(SystemClockPrintFieldsType value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Skips the type check; a null argument returns false, and anything else goes to the
            // same helper as the object overload.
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
        public Hashtable GetDifferences(SystemClockPrintFieldsType fields)
        {
            string functionName = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            Hashtable table = new Hashtable();

            // With a null argument, the comparison is against a fresh default instance, so any
            // property that is not empty, such as a set Time, is reported.
            if (fields == null)
                fields = new SystemClockPrintFieldsType();

            // Each entry holds this instance's value, not the argument's, under the property's
            // name; the keys are all distinct, so Hashtable.Add never meets a duplicate.
            if (Time != fields.Time)
                table.Add("Time", Time);

            if (TimeZoneName != fields.TimeZoneName)
                table.Add("TimeZoneName", TimeZoneName.ToString());

            if (Comment != fields.Comment)
                table.Add("Comment", Comment);

            if (DstActive != fields.DstActive)
                table.Add("DstActive", DstActive);

            if (Id != fields.Id)
                table.Add("Id", Id);

            if (GmtOffset != fields.GmtOffset)
                table.Add("GmtOffset", GmtOffset.ToString());

            if (Date != fields.Date)
                table.Add("Date", Date.ToString());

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

            // Strings start empty rather than null, which keeps the Time.Split and Date.Split
            // after the parsing loop from throwing when a report lacks those lines.
            Time = string.Empty;
            Date = string.Empty;
            TimeZoneName = string.Empty;
            GmtOffset = string.Empty;
            DstActive = string.Empty;
            // MinValue stands for a combined date and time that has not been built.
            DateTimeOffset = DateTimeOffset.MinValue;
            OffsetTimeSpan = new TimeSpan();
            TimeZoneAutodetect = string.Empty;
        }

        /// <summary>
        /// Maps a three-letter month name, with case ignored, to a number from 1 to 12; for
        /// example, Feb gives 2. Null or any other text gives 1, so an unknown month yields January
        /// rather than an exception.
        /// </summary>
        private int getMonth(string month)
        {
            string functionName = "::getMonth";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            switch (month == null ? null : month.ToLower())
            {
                case "jan":
                    return 1;
                case "feb":
                    return 2;
                case "mar":
                    return 3;
                case "apr":
                    return 4;
                case "may":
                    return 5;
                case "jun":
                    return 6;
                case "jul":
                    return 7;
                case "aug":
                    return 8;
                case "sep":
                    return 9;
                case "oct":
                    return 10;
                case "nov":
                    return 11;
                case "dec":
                    return 12;
            }
            return 1;
        }

        private bool equals(SystemClockPrintFieldsType a, SystemClockPrintFieldsType b)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Two nulls count as equal. The public Equals methods never pass null, so in practice
            // both values are present.
            if ((a == null) && (b == null))
                return (true);
            if ((a == null) || (b == null))
                return (false);

            // Strings are compared by value in a fixed order, and the method returns at the first
            // property that differs.
            if (a.Time != b.Time)
                return (false);

            if (a.TimeZoneName != b.TimeZoneName)
                return (false);

            if (a.Comment != b.Comment)
                return (false);

            if (a.DstActive != b.DstActive)
                return (false);

            if (a.Id != b.Id)
                return (false);

            if (a.GmtOffset != b.GmtOffset)
                return (false);

            if (a.Date != b.Date)
                return (false);

            return (true);
        }

        #endregion  //  Helpers
    }
}
