/*
 * Holds the terminal's answers to its AT commands as typed reports. Each report keeps the raw
 * answer text as its identity: equality, hash and ToString all use that text. The GPS and Wi-Fi
 * reports only carry the text, while the statistics report also parses its "_VZSTAT:" line into
 * typed properties once, in its constructor. The properties stay at their defaults when the answer
 * has no such line.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Viasat
{
    /// <summary>
    /// A report of the terminal as its AT command answered it; two reports are equal when their
    /// text is. The empty report stands for "not read yet".
    /// </summary>
    [ComVisible(false)]
    public abstract class TerminalReportType
    {
        /// <summary>
        /// Never null, because the constructor replaces null with the empty string, so Equals,
        /// GetHashCode and ToString need no null checks.
        /// </summary>
        private readonly string text;

        protected TerminalReportType(string text)
        {
            this.text = text ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            TerminalReportType other = obj as TerminalReportType;
            // The exact runtime type must match as well, so a GPS report and a Wi-Fi report with
            // the same text are not equal.
            return (other != null) && (other.GetType() == GetType()) && (other.text == text);
        }

        /// <summary>
        /// Hashes the same text Equals compares, so equal reports always give equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>The terminal's GPS location report (AT_VGPS).</summary>
    [ComVisible(false)]
    public class GpsLocationInformationType : TerminalReportType
    {
        public GpsLocationInformationType() : base(string.Empty) { }
        public GpsLocationInformationType(string payload) : base(payload) { }
        /// <summary>
        /// Copies another report through its text; a null source gives the empty, not-yet-read
        /// report.
        /// </summary>
        public GpsLocationInformationType(GpsLocationInformationType value) : base((value == null) ? string.Empty : value.ToString()) { }
    }

    /// <summary>
    /// The terminal's statistics report (AT_VZSTAT): "_VZSTAT: " and comma-separated
    /// name=value pairs, the names as the properties here (e.g. "Esn0=11.5,GpsLock=1").
    /// </summary>
    [ComVisible(false)]
    public class TerminalStatisticsType : TerminalReportType
    {
        public double Esn0 { get; private set; }
        public int ForwardLinkFrequencyOffset { get; private set; }
        public int ForwardLinkDropped { get; private set; }
        public double GpsAltitude { get; private set; }
        public double GpsLatitude { get; private set; }
        public double GpsLongitude { get; private set; }
        public bool GpsLock { get; private set; }
        public LoginStateType LoginState { get; private set; }
        public double ReturnLinkTransmitBackoff { get; private set; }
        public int SymRateOffset { get; private set; }
        /// <summary>Time of the report, UTC, from its seconds since 1970.</summary>
        public DateTime Timestamp { get; private set; }

        public TerminalStatisticsType() : this(string.Empty) { }
        /// <summary>
        /// The copy parses the source's text again, so it gets the same property values as the
        /// source.
        /// </summary>
        public TerminalStatisticsType(TerminalStatisticsType value) : this((value == null) ? string.Empty : value.ToString()) { }

        /// <summary>
        /// Parsing starts from fixed defaults (Offline, the 1970 epoch, zero and false), and any
        /// name missing from the answer keeps its default.
        /// </summary>
        public TerminalStatisticsType(string message) : base(message)
        {
            LoginState = LoginStateType.Offline;
            Timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string report = string.Empty;
            // Only the first line that starts with "_VZSTAT:" after trimming is used; the trim
            // also drops a trailing carriage return. With null input or no such line, report stays
            // empty and no property is set.
            foreach (string rawLine in (message ?? string.Empty).Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("_VZSTAT:"))
                {
                    report = line.Substring("_VZSTAT:".Length);
                    break;
                }
            }
            foreach (string pair in report.Split(','))
            {
                // A pair without exactly one '=' is skipped: "Esn0" gives one part and "a=b=c"
                // gives three.
                string[] parts = pair.Split('=');
                if (parts.Length != 2)
                {
                    continue;
                }
                string value = parts[1].Trim();
                // Names are matched case-sensitively after trimming, and unknown names are
                // ignored. The numeric cases use invariant-culture Parse, which throws
                // FormatException on a malformed value and so aborts the whole constructor.
                switch (parts[0].Trim())
                {
                    case "Esn0": Esn0 = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "ForwardLinkFrequencyOffset": ForwardLinkFrequencyOffset = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "ForwardLinkDropped": ForwardLinkDropped = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "GpsAltitude": GpsAltitude = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "GpsLatitude": GpsLatitude = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "GpsLongitude": GpsLongitude = double.Parse(value, CultureInfo.InvariantCulture); break;
                    // True only for the exact text "1"; "true" or "01" give false.
                    case "GpsLock": GpsLock = (value == "1"); break;
                    // The cast does not check the number, so a value that is not a LoginStateType
                    // member is kept as it is.
                    case "LoginState": LoginState = (LoginStateType)int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "ReturnLinkTransmitBackoff": ReturnLinkTransmitBackoff = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "SymRateOffset": SymRateOffset = int.Parse(value, CultureInfo.InvariantCulture); break;
                    // Adds to the value already held instead of replacing it: "Timestamp=86400"
                    // gives one day after the epoch, and a second Timestamp pair would add its
                    // seconds on top.
                    case "Timestamp": Timestamp = Timestamp.AddSeconds(long.Parse(value, CultureInfo.InvariantCulture)); break;
                }
            }
        }
    }

    /// <summary>The terminal's Wi-Fi configuration report (AT_VWIFI).</summary>
    [ComVisible(false)]
    public class WifiConfigurationType : TerminalReportType
    {
        public WifiConfigurationType() : base(string.Empty) { }
        public WifiConfigurationType(string payload) : base(payload) { }
        public WifiConfigurationType(WifiConfigurationType value) : base((value == null) ? string.Empty : value.ToString()) { }
    }
}
