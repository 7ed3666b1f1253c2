/*
 * Parses an NMEA 0183 sentence held in the base message's Message text into a talker code, a
 * three-letter sentence identifier, a list of field strings and a two-character checksum. It also
 * offers a helper that turns an hhmmss time field into a DateTime. The constructors that take a
 * message or a byte range first run the base constructor, then call the virtual
 * InitializeDataFields. That method fills these properties, recomputes the XOR checksum for a
 * logged comparison, and may shorten the base's DataLength. Equality looks only at checksum,
 * talker and sentence identifier, while derived sentence classes such as OwnShipDataSentence read
 * DataFields by position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol
{
    /// <summary>
    /// Base for typed sentences: the four public properties are filled once during construction by
    /// InitializeDataFields, and their protected setters let derived classes overwrite them. A last
    /// token without '*' makes that parse throw DataMisalignedException out of the constructor, so
    /// no object is produced for such input.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Nmea0183Protocol : DeviceMessage
    {

    #region Public properties

        //
        // Summary:
        //     Gets all the data fields in this message. Note that the [DataFields] property is
        //     just a list of all the data fields found in the message. Refer to the [TalkerIdentifier],
        //     [SentenceIdentifier] properties and any specific parsing within the derived class
        //     for more information about the specific content of the message.
        //
        // Returns:
        //     The list of message datafields, no datafields at all or an
        //     empty list.
        public List<String> DataFields { get; protected set; }
        //
        // Summary:
        //     Gets the message [TalkerIdentifier].
        //
        // Returns:
        //     The message talker identifier code.
        public TalkerIdentifierCodesType TalkerIdentifier { get; protected set; }
        //
        // Summary:
        //     Gets the message [SentenceIdentifier].
        //
        // Returns:
        //     The message sentence identifier string (3 character).
        public string SentenceIdentifier { get; protected set; }
        //
        // Summary:
        //     Gets the message [Checksum].
        //
        // Returns:
        //     The messages checksum value.
        public string Checksum { get; protected set; }

    #endregion //Public properties


    #region Public methods

        /// <summary>
        /// Parses nothing: DataFields stays null and TalkerIdentifier stays AG, the enum's zero
        /// value, which is why derived classes test DataFields for null before indexing it.
        /// </summary>
        public Nmea0183Protocol()
        {
            const string methodName = "::Nmea0183Protocol()";
            // Every method here logs its entry at Verbose level with the private className prefix,
            // so derived classes, which declare their own className, log under their own name.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);
        }
        public Nmea0183Protocol(IDeviceMessage message)
            :
            base(message)
        {
            const string methodName = "::Nmea0183Protocol(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);
            // InitializeDataFields is virtual and called from this constructor, so an override in
            // a derived class runs before that derived class's constructor body and cannot rely on
            // anything set there.
            InitializeDataFields();
        }
        public Nmea0183Protocol(byte[] data, int startIndex, int length)
            :
            base(data, startIndex, length)
        {
            const string methodName = "::Nmea0183Protocol(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);
            // Same parse as the message constructor, run after the base constructor has handled
            // the byte range; any exception from the parse escapes to the caller.
            InitializeDataFields();
        }

        /// <summary>
        /// Convert a UTC string in hhmmss.ss format (or any other parsable time format) to a DateTime object.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime ConvertUtcStringToDateTime(string value)
        {
            const string methodName = "::ConvertUtcStringToDateTime";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName );

            // value must not be null, since temp.Length below would throw NullReferenceException;
            // an empty string skips the rewrite and simply fails TryParse.
            string temp = value;
            // An hhmmss value, with or without a '.' fraction, gets colons inserted, e.g. "123519"
            // becomes "12:35:19" and "123519.50" becomes "12:35:19.50". Any other form goes to
            // TryParse unchanged.
            if (temp.Length == 6 || (temp.Length > 6 && temp[6] == '.')) // hhmmss[.s...] needs its colons to be parsed
            {
                // Keeps two characters, a colon, two more, a colon and the rest: "123519.50"
                // becomes "12:35:19.50". "12:35:19" is left alone, because its length is 8 and
                // character 6 is '1', not '.'.
                temp = temp[0].ToString() + temp[1].ToString() + ":" + temp[2].ToString() + temp[3].ToString() +
                        ":" + temp.Substring(4);
            }

            DateTime time;
            // TryParse uses the current culture, and a time-only string such as "12:35:19" yields
            // the current date at that time of day.
            bool result = DateTime.TryParse(temp, out time);
            if( false == result )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, 
                                        className + methodName + ": unknown UTC format: " + value);
            }

            // On a failed parse time holds default(DateTime), DateTime.MinValue, so callers get
            // that value after a warning rather than an exception.
            return time;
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

            // The as-cast accepts any derived sentence as well, so this overload compares a
            // subclass instance only by the three header properties.
            Nmea0183Protocol temp = obj as Nmea0183Protocol;
            if (temp == null)
            {
                return false;
            }

            // Delegates to the protected two-argument overload; DataFields is never compared, so
            // two sentences with the same header and checksum but different field text are equal.
            return Equals(this, temp);
        }
        //
        // Summary:
        //     Returns true if the checksums, talker identifiers and sentence identifiers are equal.
        //
        // Parameters:
        //   [value]:
        //     The [value] to test.
        //
        // Returns:
        //     True if the messages are equal otherwise false.
        public virtual bool Equals(Nmea0183Protocol value)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(value, null))
            {
                return false;
            }

            // Virtual so a derived sentence can widen the comparison; the null check makes
            // x.Equals(null) false even though the two-argument overload treats two nulls as
            // equal.
            return Equals(this, value);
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
        //
        // Summary:
        //     Returns the message text.
        //
        // Returns:
        //     The message string.
        public override string ToString()
        {
            const string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // Returns the base's Message text unchanged, including the '$' header and the '*'
            // checksum.
            return this.Message;
        }

    #endregion //Public methods


    #region Public variables and internal structures

        /// <summary>
        /// Parsed by name from the two characters after '$'; declaration order fixes the numeric
        /// values, so AG is 0 and is what TalkerIdentifier holds when no code has been parsed.
        /// </summary>
        public enum TalkerIdentifierCodesType
        {
            AG,       // Autopilot - General 
            AP,       // Autopilot - Magnetic 
            CD,       // Communications – Digital Selective Calling (DSC) 
            CR,       // Communications – Receiver / Beacon Receiver 
            CS,       // Communications – Satellite 
            CT,       // Communications – Radio-Telephone (MF/HF) 
            CV,       // Communications – Radio-Telephone (VHF) 
            CX,       // Communications – Scanning Receiver 
            DF,       // Direction Finder 
            EC,       // Electronic Chart Display & Information System (ECDIS) 
            EP,       // Emergency Position Indicating Beacon (EPIRB) 
            ER,       // Engine Room Monitoring Systems 
            GP,       // Global Positioning System (GPS) 
            HC,       // Heading – Magnetic Compass 
            HE,       // Heading – North Seeking Gyro 
            HN,       // Heading – Non North Seeking Gyro 
            II,       // Integrated Instrumentation 
            IN,       // Integrated Navigation 
            LC,       // Loran C 
            P,        // Proprietary Code 
            RA,       // RADAR and/or ARPA 
            SD,       // Sounder, Depth 
            SN,       // Electronic Positioning System, other/general 
            SS,       // Sounder, Scanning 
            TI,       // Turn Rate Indicator 
            VD,       // Velocity Sensor, Doppler, other/general 
            DM,       // Velocity Sensor, Speed Log, Water, Magnetic 
            VW,       // Velocity Sensor, Speed Log, Water, Mechanical 
            WI,       // Weather Instruments 
            YX,       // Transducer 
            ZA,       // Timekeeper – Atomic Clock 
            ZC,       // Timekeeper – Chronometer 
            ZQ,       // Timekeeper – Quartz 
            ZV,        // Timekeeper – Radio Update, WWV or WWVH
        };

    #endregion //Public variables and internal structures


    #region Protected and private Methods

        /// <summary>
        /// Resets only SentenceIdentifier and Checksum to empty after the base's own reset;
        /// TalkerIdentifier and DataFields are not touched here.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            base.InitializeProperties();
            this.SentenceIdentifier = string.Empty;
            this.Checksum = string.Empty;
        }

        /// <summary>
        /// Splits Message on commas: token 0 is the "$TTSSS" header, the middle tokens are fields,
        /// and the last token carries the final field, '*', and the checksum.
        /// </summary>
        protected virtual void InitializeDataFields()
        {
            const string methodName = "::InitializeDataFields";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            // A fresh list on each call keeps fields from an earlier parse out, and the early
            // returns below leave it empty rather than null.
            this.DataFields = new List<string>();

            //remove the comma delimeters
            string[] temp = this.Message.Split(new Char[] { ',' });

            if (temp.Length == 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName + ": temp.Length <= 0");
                return;
            }

            // A header like "$RAOSD" has 6 characters; one with fewer than 5 ends the parse with
            // no fields, no checksum and no talker code.
            if (temp[0].Length < 5)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName + ": temp[0].Length < 5");
                return;
            }

            //process talker identifier code (IIssss)
            try
            {
                // Substring(1, 2) skips the '$': "$RAOSD" gives "RA". Enum.Parse is case-sensitive
                // here, so "ra" or an unlisted code throws, is logged below, and parsing continues
                // with TalkerIdentifier unchanged.
                this.TalkerIdentifier = (TalkerIdentifierCodesType)Enum.Parse( typeof(TalkerIdentifierCodesType),   temp[0].Substring(1, 2) );
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Exception, className + methodName + ": " + e.Message);
            }

            //process sentence identifier (iissss)
            this.SentenceIdentifier = temp[0].Substring(3, 3);

            //process datafields (not first or last)
            for (int i = 1; i < temp.Length - 1; i++ )
            {
                // For "$RAOSD,000.0,A,180.0,T,B,,,,K*4B" the split gives 10 tokens; indices 1 to 8
                // add "000.0", "A", "180.0", "T", "B" and three empty strings, and the "K" from
                // the last token makes 9 fields.
                this.DataFields.Add(temp[i] ?? String.Empty);
            }

            //process datafield and checksum (last)
            string temp2 = temp[temp.Length - 1];  // last message is field+"*"+checksum
            // This branch applies when the final field is not empty. "K*4B" leaves "K" (and
            // "12.5*4B" leaves "12.5") in the token array and "*4B" in temp2. On this path the final
            // field is appended to DataFields.
            if (temp2.IndexOf('*') > 0) //then checksum is in the same string as the last datafield
            {
                // Writes the stripped value back into the array, so the same slot holds "K" rather
                // than "K*4B" when it is added.
                temp[temp.Length - 1] = temp[temp.Length - 1].Substring(0, temp[temp.Length - 1].IndexOf('*'));
                this.DataFields.Add(temp[temp.Length - 1]);

                int z = temp2.IndexOf('*');

                // Keeps the '*' and what follows, so temp2 goes from "K*4B" to "*4B" and the check
                // below passes.
                temp2 = temp2.Substring(z, temp2.Length - z); // remove the datafield
            }

            // check for checksum
            if (temp2[0] != '*')
            {
                // Reached only when the last token has no '*' at all, for example "K4B"; the token
                // is added as a field before the throw, but the exception leaves the constructor,
                // so the list is not seen by callers.
                this.DataFields.Add(temp[temp.Length - 1]);

                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName + ": checksum not found: " + this.Message);

                throw (new DataMisalignedException(className + methodName));
            }

            // Takes the two characters right after '*': "*4B" gives "4B", kept exactly as
            // received, including its letter case.
            this.Checksum = temp2.Substring(1, 2);

            //Debug:
            int checkedSum = 0;
            // Single cursor shared by both loops: the first moves it past '$', the second
            // continues from there.
            int i1 = 0;
            // Without any '$' this loop runs to the end of Message, the second loop never runs,
            // and the computed sum stays 0, which formats as "00".
            while (i1 < this.Message.Length)
            {
                char debugChar = this.Message[i1++];
                if ('$' == debugChar)
                {
                    break;
                }
            }
            // XORs every character strictly between '$' and '*'. For "$AB*", 'A' (0x41) XOR 'B'
            // (0x42) is 0x03, formatted as "03". Each operand is cast to a byte, so the sum stays
            // within 0 to 255 and X2 always gives two digits.
            while (i1 < this.Message.Length )
            {
                char debugChar = this.Message[i1++];
                if ('*' == debugChar)
                {
                    // After this break i1 points at the first checksum digit, just past '*'.
                    break;
                }
                checkedSum ^= (byte)(debugChar);
            }
            //NOTE: DataLength >= i1 + 4.
            if (DataLength > i1 + 4)
            {
                // i1 + 4 leaves room for the two checksum digits and a two-character line ending.
                // For "$AB*03\r\n" the '*' is at index 3, so i1 is 4 and i1 + 4 is 8, the full
                // length.
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName +
                    ": DataLength mismatch: " + (i1+4).ToString() + " > " + DataLength.ToString());
                // Only shortens DataLength, dropping bytes after the sentence's end from the
                // base's count; a DataLength already at or below i1 + 4 is left as it is.
                DataLength = i1+4;
            }
            // X2 gives uppercase hex, so a received "4b" fails this ordinal string comparison even
            // when the value matches; a mismatch is only logged, and the object is still built
            // with the received checksum.
            if (checkedSum.ToString("X2") != this.Checksum)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEvents.Internal, className + methodName +
                    ": checksum failed: " + checkedSum.ToString("X2") + " != " + this.Checksum);
            }
        }

        /// <summary>
        /// Two nulls are equal, one null is not; otherwise Checksum, TalkerIdentifier and
        /// SentenceIdentifier must all match, with the strings compared ordinally and
        /// case-sensitively through the string != operator.
        /// </summary>
        protected bool Equals(Nmea0183Protocol a, Nmea0183Protocol b)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Enter, className + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (a.Checksum != b.Checksum)
            {
                return false;
            }

            if (!a.TalkerIdentifier.Equals(b.TalkerIdentifier))
            {
                return false;
            }

            if (a.SentenceIdentifier != b.SentenceIdentifier)
            {
                return false;
            }

            return true;
        }


    #endregion //Methods


    #region Private variables

        /// <summary>
        /// Prefix for every trace message written by this class's methods.
        /// </summary>
        private const string className = "Nmea0183Protocol";

        /// <summary>
        /// The same two-character codes as the TalkerIdentifierCodesType member names, as protected
        /// strings for derived classes to compare against raw header text.
        /// </summary>
        protected const string TALKER_IDENTIFIER_CODE_AUTOPILOT_GENERAL                       = "AG";
        protected const string TALKER_IDENTIFIER_CODE_AUTOPILOT_MAGNETIC                      = "AP";
        protected const string TALKER_IDENTIFIER_CODE_COMMUNICATIONS_DSC                      = "CD";
        protected const string TALKER_IDENTIFIER_CODE_COMMUNICATIONS_RECEIVER                 = "CR";
        protected const string TALKER_IDENTIFIER_CODE_COMMUNICATIONS_SATALLITE                = "CS";
        protected const string TALKER_IDENTIFIER_CODE_COMMUNICATIONS_MF_HF                    = "CT";
        protected const string TALKER_IDENTIFIER_CODE_COMMUNICATIONS_VHF                      = "CV";
        protected const string TALKER_IDENTIFIER_CODE_COMMUNICATIONS_SCANNING_RECEIVER        = "CX";
        protected const string TALKER_IDENTIFIER_CODE_DIRECTION_FINDER                        = "DF";
        protected const string TALKER_IDENTIFIER_CODE_ECDIS                                   = "EC";
        protected const string TALKER_IDENTIFIER_CODE_EPIRB                                   = "EP";
        protected const string TALKER_IDENTIFIER_CODE_ENGINE_ROOM_MONITORING_SYSTEMS         = "ER";
        protected const string TALKER_IDENTIFIER_CODE_GPS                                     = "GP";
        protected const string TALKER_IDENTIFIER_CODE_HEADING_MAGNETIC_COMPASS                = "HC";
        protected const string TALKER_IDENTIFIER_CODE_HEADING_NORTH_SEEKING_GYRO              = "HE";
        protected const string TALKER_IDENTIFIER_CODE_HEADING_NON_NORTH_SEEKING_GYRO          = "HN";
        protected const string TALKER_IDENTIFIER_CODE_INTEGRATED_INSTRUMENTATION              = "II";
        protected const string TALKER_IDENTIFIER_CODE_INTEGRATED_NAVIGATION                   = "IN";
        protected const string TALKER_IDENTIFIER_CODE_LORAN_C                                 = "LC";
        protected const string TALKER_IDENTIFIER_CODE_PROPRIETARY_CODE                        = "P";
        protected const string TALKER_IDENTIFIER_CODE_RADAR_AND_OR_ARPA                       = "RA";
        protected const string TALKER_IDENTIFIER_CODE_SOUNDER_DEPTH                           = "SD";
        protected const string TALKER_IDENTIFIER_CODE_ELECTRONIC_POSITIONING_SYSTEM_OTHER    = "SN";
        protected const string TALKER_IDENTIFIER_CODE_SOUNDER_SCANNING                        = "SS";
        protected const string TALKER_IDENTIFIER_CODE_TURN_RATE_INDICATOR                     = "TI";
        protected const string TALKER_IDENTIFIER_CODE_VELOCITY_SENSOR_DOPPLER                 = "VD";
        protected const string TALKER_IDENTIFIER_CODE_VELOCITY_SENSOR_SPEED_LOG_WATER_MAGNETIC = "DM";
        protected const string TALKER_IDENTIFIER_CODE_VELOCITY_SENSOR_SPEED_LOG_WATER_MECHANICAL = "VW";
        protected const string TALKER_IDENTIFIER_CODE_WEATHER_INSTRUMENTS                     = "WI";
        protected const string TALKER_IDENTIFIER_CODE_TRANSDUCER                              = "YX";
        protected const string TALKER_IDENTIFIER_CODE_TIMEKEEPER_ATOMIC_CLOCK                 = "ZA";
        protected const string TALKER_IDENTIFIER_CODE_TIMEKEEPER_CHRONOMETER                  = "ZC";
        protected const string TALKER_IDENTIFIER_CODE_TIMEKEEPER_QUARTZ                       = "ZQ";
        protected const string TALKER_IDENTIFIER_CODE_TIMEKEEPER_RADIO_UPDATE                 = "ZV";

        /// <summary>
        /// Display texts paired one-to-one with the code constants above, in the same order.
        /// </summary>
        protected const string TALKER_IDENTIFIER_DESCRIPTION_AUTOPILOT_GENERAL                       = "Autopilot - General";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_AUTOPILOT_MAGNETIC                      = "Autopilot - Magnetic";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_COMMUNICATIONS_DSC                      = "Communications – Digital Selective Calling (DSC)";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_COMMUNICATIONS_RECEIVER                 = "Communications – Receiver / Beacon Receiver";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_COMMUNICATIONS_SATALLITE                = "Communications – Satellite";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_COMMUNICATIONS_MF_HF                    = "Communications – Radio-Telephone (MF/HF)";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_COMMUNICATIONS_VHF                      = "Communications – Radio-Telephone (VHF)";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_COMMUNICATIONS_SCANNING_RECEIVER        = "Communications – Scanning Receiver";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_DIRECTION_FINDER                        = "Direction Finder";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_ECDIS                                   = "Electronic Chart Display & Information System (ECDIS)";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_EPIRB                                   = "mergency Position Indicating Beacon (EPIRB)";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_ENGINE_ROOM_MONITORING_SYSTEMS         = "Engine Room Monitoring Systems";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_GPS                                     = "Global Positioning System (GPS)";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_HEADING_MAGNETIC_COMPASS                = "Heading – Magnetic Compass";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_HEADING_NORTH_SEEKING_GYRO              = "Heading – North Seeking Gyro";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_HEADING_NON_NORTH_SEEKING_GYRO          = "Heading – Non North Seeking Gyro";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_INTEGRATED_INSTRUMENTATION              = "Integrated Instrumentation";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_INTEGRATED_NAVIGATION                   = "Integrated Navigation";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_LORAN_C                                 = "Loran C";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_PROPRIETARY_CODE                        = "Proprietary Code";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_RADAR_AND_OR_ARPA                       = "RADAR and/or ARPA";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_SOUNDER_DEPTH                           = "Sounder, Depth";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_ELECTRONIC_POSITIONING_SYSTEM_OTHER    = "Electronic Positioning System, other/general";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_SOUNDER_SCANNING                        = "Sounder, Scanning";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_TURN_RATE_INDICATOR                     = "Turn Rate Indicator";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_VELOCITY_SENSOR_DOPPLER                 = "Velocity Sensor, Doppler, other/general";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_VELOCITY_SENSOR_SPEED_LOG_WATER_MAGNETIC = "Velocity Sensor, Speed Log, Water, Magnetic";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_VELOCITY_SENSOR_SPEED_LOG_WATER_MECHANICAL = "Velocity Sensor, Speed Log, Water, Mechanical";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_WEATHER_INSTRUMENTS                     = "Weather Instruments";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_TRANSDUCER                              = "Transducer";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_TIMEKEEPER_ATOMIC_CLOCK                 = "Timekeeper – Atomic Clock";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_TIMEKEEPER_CHRONOMETER                  = "Timekeeper – Chronometer";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_TIMEKEEPER_QUARTZ                       = "Timekeeper – Quartz";
        protected const string TALKER_IDENTIFIER_DESCRIPTION_TIMEKEEPER_RADIO_UPDATE                 = "Timekeeper – Radio Update, WWV or WWVH";

    #endregion
    }
}
