/*
 * Turns blocks of MikroTik API reply lines into typed objects for two queries: NTP client settings
 * and system resource readings. Each class has a parsing constructor that walks a half-open range
 * [startIndex, stopIndex) of the reply list. It splits each line on '=' into name and value,
 * copies known names into properties, and hands unknown names to the inherited ParseResponse. Both
 * classes start by resetting their properties through initializeProperties, so absent fields keep
 * a fixed default. Equals and GetDifferences compare the same subset of properties, and
 * GetDifferences treats a null argument as a default instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RouterLibrary.Protocol.MikroTik
{
    /// <summary>
    /// Holds one parsed NTP client reply. Properties have private setters, so values come only from
    /// the parsing constructor or from initializeProperties.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SystemNtpClientPrintFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Prefix for every trace message in this class, and the value returned by ClassName.
        /// </summary>
        private const string className = nameof(SystemNtpClientPrintFieldsType);

        /// <summary>
        /// Reply field names, matched exactly and case-sensitively against the middle segment of
        /// each split line.
        /// </summary>
        private const string ENABLED_FIELD = "enabled";
        private const string MODE_FIELD = "mode";
        private const string PRIMARY_NTP_FIELD = "primary-ntp";
        private const string SECONDARY_NTP_FIELD = "secondary-ntp";
        private const string POLL_INTERVAL_FIELD = "poll-interval";
        private const string ACTIVE_SERVER_FIELD = "active-server";
        private const string LAST_UPDATE_FROM_FIELD = "last-update-from";
        private const string LAST_UPDATE_BEFORE_FIELD = "last-update-before";
        private const string LAST_ADJUSTMENT_FIELD = "last-adjustment";
        private const string LAST_BAD_PACKET_FROM_FIELD = "last-bad-packet-from";
        private const string LAST_BAD_PACKET_BEFORE_FIELD = "last-bad-packet-before";
        private const string LAST_BAD_PACKET_REASON_FIELD = "last-bad-packet-reason";
        private const string DYNAMIC_SERVERS_FIELD = "dynamic-servers";
        private const string STATUS_FIELD = "status";
        /// <summary>
        /// Returns this class's own name, so inherited code can label its output with it.
        /// </summary>
        protected override string ClassName { get { return className; } }

        /// <summary>
        /// Starts false. It changes only when the reply carries a recognised boolean or yes/no
        /// value.
        /// </summary>
        public bool Enabled
        {
            get;
            private set;
        }
        public string Mode
        {
            get;
            private set;
        }
        public string PrimaryNtp
        {
            get;
            private set;
        }
        public string SecondaryNtp
        {
            get;
            private set;
        }
        public string PollInterval
        {
            get;
            private set;
        }
        public string ActiveServer
        {
            get;
            private set;
        }
        public string LastUpdateFrom
        {
            get;
            private set;
        }
        public string LastUpdateBefore
        {
            get;
            private set;
        }
        public string LastAdjustment
        {
            get;
            private set;
        }
        public string LastBadPacketFrom
        {
            get;
            private set;
        }
        public string LastBadPacketBefore
        {
            get;
            private set;
        }
        public string LastBadPacketReason
        {
            get;
            private set;
        }
        public string DynamicServers
        {
            get;
            private set;
        }
        public string Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Leaves every property at its initializeProperties default. GetDifferences also uses such
        /// an instance as the baseline when it is handed null.
        /// </summary>
        public SystemNtpClientPrintFieldsType() : base()
        {
            string methodName = "::" + nameof(SystemNtpClientPrintFieldsType);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            initializeProperties();
        }

        /// <summary>
        /// Fills the properties from mikroTikResponseMessage[startIndex] up to, but not including,
        /// mikroTikResponseMessage[stopIndex]. Parsing stops at the first malformed line, and any
        /// exception is traced and swallowed, so a caller always gets an object back, possibly only
        /// partly filled. IsValidResponse is the signal to check.
        /// </summary>
        public SystemNtpClientPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
            : base()
        {
            string methodName = "::" + nameof(SystemNtpClientPrintFieldsType);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            // Defaults must be in place before the loop, because fields missing from the reply are
            // never assigned there.
            initializeProperties();

            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    // An attribute line such as "=mode=unicast" splits into "", "mode" and
                    // "unicast", so strings[1] is the name and strings[2] is the value. A value
                    // that itself contains '=' gives more than three parts and lands in the branch
                    // below.
                    string[] strings = mikroTikResponseMessage[i].Split(new char[] { '=' });
                    // A line that is not name and value is accepted only as one of the two
                    // inherited marker words; anything else ends parsing.
                    if (strings.Length != 3)
                    {
                        if (strings.Length >= 1)
                        {
                            if (strings[0] == RESPONSE_DONE)
                            {
                                continue;
                            }
                            if (strings[0] == RESPONSE_START)
                            {
                                continue;
                            }
                        }
                        // Parsing ends here without an exception. Properties set from earlier
                        // lines are kept, and later lines in the range are ignored.
                        CommonLibrary.Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        (int)System.Diagnostics.TraceEventType.Error,
                        className + methodName + ": invalid split");
                        return;
                    }

                    // Each known name overwrites its property, so if a name repeats in the range,
                    // the last occurrence wins.
                    switch(strings[1])
                    {
                        case ENABLED_FIELD:
                            bool enabled;
                            // bool.TryParse accepts "true" or "false" in any letter case. "yes"
                            // and "no" must match exactly. Any other text leaves Enabled at its
                            // current value.
                            if(bool.TryParse(strings[2], out enabled))
                            {
                                this.Enabled = enabled;
                            }
                            else if(strings[2] == "yes")
                            {
                                this.Enabled = true;
                            }
                            else if(strings[2] == "no")
                            {
                                this.Enabled = false;
                            }
                            break;
                        case MODE_FIELD:
                            this.Mode = strings[2]; 
                            break;
                        case PRIMARY_NTP_FIELD:
                            this.PrimaryNtp = strings[2];
                            // IsValidResponse becomes true only when a primary-ntp field is seen.
                            // A reply without that field stays invalid even if every other field
                            // parsed.
                            this.IsValidResponse = true;
                            break;
                        case SECONDARY_NTP_FIELD:
                            this.SecondaryNtp = strings[2];
                            break;
                        case POLL_INTERVAL_FIELD:
                            this.PollInterval = strings[2];
                            break;
                        case ACTIVE_SERVER_FIELD:
                            this.ActiveServer = strings[2];
                            break;
                        case LAST_UPDATE_FROM_FIELD:
                            this.LastUpdateFrom = strings[2];
                            break;
                        case LAST_UPDATE_BEFORE_FIELD:
                            this.LastUpdateBefore = strings[2];
                            break;
                        case LAST_ADJUSTMENT_FIELD:
                            this.LastAdjustment = strings[2];
                            break;
                        case LAST_BAD_PACKET_FROM_FIELD:
                            this.LastBadPacketFrom = strings[2];
                            break;
                        case LAST_BAD_PACKET_BEFORE_FIELD:
                            this.LastBadPacketBefore = strings[2];
                            break;
                        case LAST_BAD_PACKET_REASON_FIELD:
                            this.LastBadPacketReason = strings[2];
                            break;
                        case DYNAMIC_SERVERS_FIELD:
                            this.DynamicServers = strings[2];
                            break;
                        case STATUS_FIELD:
                            this.Status = strings[2];
                            break;
                        default:
                            // Unrecognised names are passed on to the inherited handler. The
                            // inherited Comment and Id, which Equals compares, can only be filled
                            // there.
                            this.ParseResponse(strings[1], strings[2]);
                            break;
                    }

                    // Only lines that reach the switch are appended, with no separator between
                    // them. Marker lines and the malformed line that stops parsing are left out of
                    // MikroTikResponseMessage.
                    this.MikroTikResponseMessage += mikroTikResponseMessage[i];
                }
            }
            catch (Exception ex)
            {
                // Any exception is traced with its full text and then dropped, so the constructor
                // never throws to its caller.
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Error,
                    (int)System.Diagnostics.TraceEventType.Error,
                    className + methodName + ": " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false for null or for any object that is not this type or a subclass. Otherwise
        /// it defers to the shared field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::" + nameof(Equals);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            if (obj == null)
            {
                return false;
            }
            var c = obj as SystemNtpClientPrintFieldsType;
            if (c == null)
            {
                return false;
            }

            return this.equals(this, c);
        }

        /// <summary>
        /// Typed overload. It performs the same null check and comparison without a cast.
        /// </summary>
        public virtual bool Equals(SystemNtpClientPrintFieldsType value)
        {
            string methodName = "::" + nameof(Equals);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            if (value == null)
            {
                return false;
            }

            return this.equals(this, value);
        }

        /// <summary>
        /// Defers to the inherited hash, which is computed independently of the fields compared in
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::" + nameof(GetHashCode);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a table keyed by property name that holds this instance's value for each
        /// compared property that differs from the argument. For example, if Mode is "unicast" here
        /// and "" in fields, the table gets the key "Mode" with the value "unicast". An empty table
        /// means the same seven properties that Equals checks all match.
        /// </summary>
        public Hashtable GetDifferences(SystemNtpClientPrintFieldsType fields)
        {
            string methodName = "::" + nameof(GetDifferences);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            Hashtable list = new Hashtable();

            // Comparing with a fresh default instance makes every property that differs from its
            // initial value show up as a difference.
            if (fields == null)
            {
                fields = new SystemNtpClientPrintFieldsType();
            }

            if (this.Enabled != fields.Enabled)
            {
                // Enabled goes in as a boxed bool. Comment and Id are added as they are, and the
                // other entries are strings.
                list.Add(nameof(Enabled), this.Enabled);
            }
            if (this.PrimaryNtp != fields.PrimaryNtp)
            {
                // PrimaryNtp, SecondaryNtp and Mode are never null once initializeProperties has
                // run, because parsing assigns only split segments, which are non-null.
                list.Add(nameof(PrimaryNtp), this.PrimaryNtp.ToString());
            }
            if (this.Comment != fields.Comment)
            {
                list.Add(nameof(Comment), this.Comment);
            }
            if (this.PollInterval != fields.PollInterval)
            {
                list.Add(nameof(PollInterval), this.PollInterval);
            }
            if (this.Id != fields.Id)
            {
                list.Add(nameof(Id), this.Id);
            }
            if (this.SecondaryNtp != fields.SecondaryNtp)
            {
                list.Add(nameof(SecondaryNtp), this.SecondaryNtp.ToString());
            }
            if (this.Mode != fields.Mode)
            {
                list.Add(nameof(Mode), this.Mode.ToString());
            }

            return list;
        }

        /// <summary>
        /// Resets every NTP property declared in this class. MikroTikResponseMessage and the other
        /// inherited members are left as the base constructor set them.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::" + nameof(initializeProperties);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            this.Enabled = false;
            this.Mode = string.Empty;
            this.PrimaryNtp = string.Empty;
            this.SecondaryNtp = string.Empty;
            this.PollInterval = string.Empty;
            this.ActiveServer = string.Empty;
            this.LastUpdateFrom = string.Empty;
            this.LastUpdateBefore = string.Empty;
            this.LastAdjustment = string.Empty;
            this.LastBadPacketFrom = string.Empty;
            this.LastBadPacketBefore = string.Empty;
            this.LastBadPacketReason = string.Empty;
            this.DynamicServers = string.Empty;
            this.Status = string.Empty;
        }

        /// <summary>
        /// Compares Enabled, PrimaryNtp, Comment, PollInterval, Id, SecondaryNtp and Mode, and
        /// stops at the first mismatch. ActiveServer, Status, DynamicServers, the last-update and
        /// bad-packet fields are not compared. Two replies that differ only in those properties
        /// count as equal.
        /// </summary>
        private bool equals(SystemNtpClientPrintFieldsType a, SystemNtpClientPrintFieldsType b)
        {
            string methodName = "::" + nameof(Equals);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            // Both public callers pass this as a, so a is non-null on those paths. Only b decides
            // these two branches there.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.Enabled != b.Enabled)
            {
                return false;
            }
            else if (a.PrimaryNtp != b.PrimaryNtp)
            {
                return false;
            }
            else if (a.Comment != b.Comment)
            {
                return false;
            }
            else if (a.PollInterval != b.PollInterval)
            {
                return false;
            }
            else if (a.Id != b.Id)
            {
                return false;
            }
            else if (a.SecondaryNtp != b.SecondaryNtp)
            {
                return false;
            }
            else if (a.Mode != b.Mode)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Holds one parsed system resource reply, with numeric readings converted to int, long or
    /// float. Text readings such as uptime and build time are kept as text.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SystemResourcePrintFieldsType : ResponseFieldsType
    {
        /// <summary>
        /// Trace prefix and ClassName value for this class.
        /// </summary>
        private const string className = nameof(SystemResourcePrintFieldsType);

        /// <summary>
        /// Exact, case-sensitive names matched against the middle segment of each split line.
        /// </summary>
        private const string UPTIME_FIELD = "uptime";
        private const string VERSION_FIELD = "version";
        private const string FREEMEMORY_FIELD = "free-memory";
        private const string TOTALMEMORY_FIELD = "total-memory";
        private const string CPU_FIELD = "cpu";
        private const string CPUCOUNT_FIELD = "cpu-count";
        private const string CPUFREQUENCY_FIELD = "cpu-frequency";
        private const string CPULOAD_FIELD = "cpu-load";
        private const string FREEHDDSPACE_FIELD = "free-hdd-space";
        private const string TOTALHDDSPACE_FIELD = "total-hdd-space";
        private const string WRITESECTSINCEREBOOT_FIELD = "write-sect-since-reboot";
        private const string WRITESECTTOTAL_FIELD = "write-sect-total";
        private const string BADBLOCKS_FIELD = "bad-blocks";
        private const string ARCHITECTURENAME_FIELD = "architecture-name";
        private const string BOARDNAME_FIELD = "board-name";
        private const string PLATFORM_FIELD = "platform";
        private const string BUILDTIME_FIELD = "build-time";
        private const string ADDRESS_FIELD = "address";
        private const string NETWORK_FIELD = "network";
        private const string INTERFACE_FIELD = "interface";
        private const string ACTUALINTERFACE_FIELD = "actual-interface";
        private const string INVALID_FIELD = "invalid";
        private const string DYNAMIC_FIELD = "dynamic";
        private const string DISABLED_FIELD = "disabled";
        private const string FACTORYSOFTWARE_FIELD = "factory-software";
        protected override string ClassName { get { return className; } }

        public string Uptime
        {
            get;
            private set;
        }
        /// <summary>
        /// Major.minor number derived from the version text. It is 0 when the text is missing or
        /// cannot be parsed.
        /// </summary>
        public float Version
        {
            get;
            private set;
        }
        /// <summary>
        /// The raw version text. It is not reset in initializeProperties, so it stays null when the
        /// reply has no version field.
        /// </summary>
        public string VersionString
        {
            get;
            private set;
        }
        public long FreeMemory
        {
            get;
            private set;
        }
        public long TotalMemory
        {
            get;
            private set;
        }
        public string Cpu
        {
            get;
            private set;
        }
        /// <summary>
        /// Int properties hold 0 when parsing fails. That includes a value outside the Int32 range,
        /// for example 3000000000.
        /// </summary>
        public int CpuCount
        {
            get;
            private set;
        }
        public int CpuFrequency
        {
            get;
            private set;
        }
        public int CpuLoad
        {
            get;
            private set;
        }
        public long FreeHddSpace
        {
            get;
            private set;
        }
        public long TotalHddSpace
        {
            get;
            private set;
        }
        public int WriteSectSinceReboot
        {
            get;
            private set;
        }
        public int WriteSectTotal
        {
            get;
            private set;
        }
        public int BadBlocks
        {
            get;
            private set;
        }
        public string ArchitectureName
        {
            get;
            private set;
        }
        public string BoardName
        {
            get;
            private set;
        }
        public string Platform
        {
            get;
            private set;
        }
        public string BuildTime
        {
            get;
            private set;
        }
        public string FactorySoftware
        {
            get;
            private set;
        }

        public SystemResourcePrintFieldsType() : base()
        {
            string methodName = "::" + nameof(SystemResourcePrintFieldsType);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            initializeProperties();
        }

        /// <summary>
        /// Fills the properties from the half-open range [startIndex, stopIndex) of the reply
        /// lines, following the same split and stop rules as the NTP parser. Parse errors and
        /// exceptions are traced rather than thrown, and IsValidResponse shows whether an uptime
        /// field was seen.
        /// </summary>
        public SystemResourcePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
            : base()
        {
            string methodName = "::" + nameof(SystemResourcePrintFieldsType);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            initializeProperties();

            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    // The line is appended before it is checked, so marker lines and the malformed
                    // line that ends parsing are also kept in MikroTikResponseMessage.
                    this.MikroTikResponseMessage += mikroTikResponseMessage[i];
                    string[] strings = mikroTikResponseMessage[i].Split(new char[] { '=' });
                    if (strings.Length != 3)
                    {
                        if (strings.Length >= 1)
                        {
                            if (strings[0] == RESPONSE_DONE)
                            {
                                continue;
                            }
                            if (strings[0] == RESPONSE_START)
                            {
                                continue;
                            }
                        }
                        CommonLibrary.Debugging.TRACE_EVENT(
                        System.Diagnostics.TraceEventType.Error,
                        (int)System.Diagnostics.TraceEventType.Error,
                        className + methodName + ": invalid split");
                        return;
                    }

                    switch (strings[1])
                    {
                        case UPTIME_FIELD:
                            this.Uptime = strings[2];
                            // Seeing uptime is the only thing that marks this reply valid.
                            this.IsValidResponse = true;
                            break;
                        // Example: "6.48.6 (stable)" is cut at the first space to "6.48.6". Only
                        // the first two dot-separated parts are kept, giving "6.48", which parses
                        // to 6.48f. "7" has no dot and parses to 7. Because the result is a float,
                        // "7.10" and "7.1" both give 7.1.
                        case VERSION_FIELD:
                            this.VersionString = strings[2];
                            if(!string.IsNullOrEmpty(this.VersionString))
                            {
                                string v = this.VersionString;
                                if(v.Contains(' '))
                                {
                                    string[] vs = v.Split(' ');
                                    v = vs[0];
                                }
                                if(v.Contains('.'))
                                {
                                    string[] vs = v.Split('.');
                                    v = vs[0] + '.' + vs[1];
                                }
                                float fValue;
                                // The invariant culture makes '.' the decimal separator whatever
                                // the machine's locale. On failure, fValue is 0 and that is
                                // stored.
                                float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fValue);
                                this.Version = fValue;
                            }
                            else
                            {
                                this.Version = 0f;
                            }
                            break;
                        case FREEMEMORY_FIELD:
                            long tempFreeMemory;
                            // A failed parse leaves the out value at 0. So "unparseable" and a real 0
                            // cannot be told apart. The same applies to each number field below.
                            long.TryParse(strings[2], out tempFreeMemory);
                            this.FreeMemory = tempFreeMemory;
                            break;
                        case TOTALMEMORY_FIELD:
                            long tempTotalMemory;
                            long.TryParse(strings[2], out tempTotalMemory);
                            this.TotalMemory = tempTotalMemory;
                            break;
                        case CPU_FIELD:
                            this.Cpu = strings[2];
                            break;
                        case CPUCOUNT_FIELD:
                            // Int fields overflow differently from the long fields, which accept
                            // far larger values before failing.
                            int tempCpuCount;
                            int.TryParse(strings[2], out tempCpuCount);
                            this.CpuCount = tempCpuCount;
                            break;
                        case CPUFREQUENCY_FIELD:
                            int tempCpuFrequency;
                            int.TryParse(strings[2], out tempCpuFrequency);
                            this.CpuFrequency = tempCpuFrequency;
                            break;
                        case CPULOAD_FIELD:
                            int tempCpuLoad;
                            int.TryParse(strings[2], out tempCpuLoad);
                            this.CpuLoad = tempCpuLoad;
                            break;
                        case FREEHDDSPACE_FIELD:
                            long tempFreeHddSpace;
                            long.TryParse(strings[2], out tempFreeHddSpace);
                            this.FreeHddSpace = tempFreeHddSpace;
                            break;
                        case TOTALHDDSPACE_FIELD:
                            long tempTotalHddSpace;
                            long.TryParse(strings[2], out tempTotalHddSpace);
                            this.TotalHddSpace = tempTotalHddSpace;
                            break;
                        case WRITESECTSINCEREBOOT_FIELD:
                            int tempWriteSectSinceReboot;
                            int.TryParse(strings[2], out tempWriteSectSinceReboot);
                            this.WriteSectSinceReboot = tempWriteSectSinceReboot;
                            break;
                        case WRITESECTTOTAL_FIELD:
                            int tempWriteSectTotal;
                            int.TryParse(strings[2], out tempWriteSectTotal);
                            this.WriteSectTotal = tempWriteSectTotal;
                            break;
                        case BADBLOCKS_FIELD:
                            int tempBadBlocks;
                            int.TryParse(strings[2], out tempBadBlocks);
                            this.BadBlocks = tempBadBlocks;
                            break;
                        case ARCHITECTURENAME_FIELD:
                            this.ArchitectureName = strings[2];
                            break;
                        case BOARDNAME_FIELD:
                            this.BoardName = strings[2];
                            break;
                        case PLATFORM_FIELD:
                            this.Platform = strings[2];
                            break;
                        case BUILDTIME_FIELD:
                            this.BuildTime = strings[2];
                            break;
                        case FACTORYSOFTWARE_FIELD:
                            this.FactorySoftware = strings[2];
                            break;
                        // Names not matched above, for example address, network or disabled, go to
                        // the inherited handler even though constants exist for them here.
                        default:
                            this.ParseResponse(strings[1], strings[2]);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as an out-of-range index end parsing. They are only traced, and
                // fields set before the failure remain.
                CommonLibrary.Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Error,
                    (int)System.Diagnostics.TraceEventType.Error,
                    className + methodName + ": " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false for null or for an object of another type. Otherwise it compares fields
        /// through the private helper.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::" + nameof(Equals);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            if (obj == null)
            {
                return false;
            }
            var c = obj as SystemResourcePrintFieldsType;
            if (c == null)
            {
                return false;
            }

            return this.equals(this, c);
        }

        /// <summary>
        /// Typed overload with the same result as the object overload for non-null input.
        /// </summary>
        public virtual bool Equals(SystemResourcePrintFieldsType value)
        {
            string methodName = "::" + nameof(Equals);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            if (value == null)
            {
                return false;
            }

            return this.equals(this, value);
        }

        /// <summary>
        /// Uses the inherited hash rather than one built from the compared fields.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::" + nameof(GetHashCode);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            return base.GetHashCode();
        }

        /// <summary>
        /// Builds a name-to-value table of the compared properties that differ from fields, with
        /// numbers and Version converted to text using the current culture. VersionString and
        /// FactorySoftware are never listed. Since Uptime is included, two readings of the same
        /// device taken at different times usually differ there.
        /// </summary>
        public Hashtable GetDifferences(SystemResourcePrintFieldsType fields)
        {
            string methodName = "::" + nameof(GetDifferences);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            Hashtable list = new Hashtable();

            // A null argument becomes a default instance, so every reading that is non-zero or
            // non-empty is reported.
            if (fields == null)
            {
                fields = new SystemResourcePrintFieldsType();
            }

            if (this.Uptime != fields.Uptime)
            {
                list.Add(nameof(Uptime), this.Uptime);
            }
            if (this.TotalHddSpace != fields.TotalHddSpace)
            {
                list.Add(nameof(TotalHddSpace), this.TotalHddSpace.ToString());
            }
            if (this.WriteSectSinceReboot != fields.WriteSectSinceReboot)
            {
                list.Add(nameof(WriteSectSinceReboot), this.WriteSectSinceReboot.ToString());
            }
            if (this.WriteSectTotal != fields.WriteSectTotal)
            {
                list.Add(nameof(WriteSectTotal), this.WriteSectTotal.ToString());
            }
            if (this.CpuLoad != fields.CpuLoad)
            {
                list.Add(nameof(CpuLoad), this.CpuLoad.ToString());
            }
            if (this.FreeHddSpace != fields.FreeHddSpace)
            {
                list.Add(nameof(FreeHddSpace), this.FreeHddSpace.ToString());
            }
            if (this.FreeMemory != fields.FreeMemory)
            {
                list.Add(nameof(FreeMemory), this.FreeMemory.ToString());
            }
            if (this.ArchitectureName != fields.ArchitectureName)
            {
                list.Add(nameof(ArchitectureName), this.ArchitectureName);
            }
            if (this.BadBlocks != fields.BadBlocks)
            {
                list.Add(nameof(BadBlocks), this.BadBlocks.ToString());
            }
            if (this.BoardName != fields.BoardName)
            {
                list.Add(nameof(BoardName), this.BoardName);
            }
            if (this.BuildTime != fields.BuildTime)
            {
                list.Add(nameof(BuildTime), this.BuildTime);
            }
            if (this.Comment != fields.Comment)
            {
                list.Add(nameof(Comment), this.Comment);
            }
            if (this.Cpu != fields.Cpu)
            {
                list.Add(nameof(Cpu), this.Cpu);
            }
            if (this.CpuCount != fields.CpuCount)
            {
                list.Add(nameof(CpuCount), this.CpuCount.ToString());
            }
            if (this.CpuFrequency != fields.CpuFrequency)
            {
                list.Add(nameof(CpuFrequency), this.CpuFrequency.ToString());
            }
            if (this.Id != fields.Id)
            {
                list.Add(nameof(Id), this.Id);
            }
            if (this.Platform != fields.Platform)
            {
                list.Add(nameof(Platform), this.Platform);
            }
            if (this.TotalMemory != fields.TotalMemory)
            {
                list.Add(nameof(TotalMemory), this.TotalMemory.ToString());
            }
            if (this.Version != fields.Version)
            {
                // Version is formatted with the current culture, so the decimal separator in the
                // text depends on the machine, unlike the invariant parse above.
                list.Add(nameof(Version), this.Version.ToString());
            }

            return list;
        }

        /// <summary>
        /// Resets the inherited MikroTikResponseMessage as well as every reading here, so appending
        /// in the parsing constructor starts from empty text. VersionString is not reset.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::" + nameof(initializeProperties);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            // Must be cleared before the parsing loop starts concatenating lines onto it.
            this.MikroTikResponseMessage = string.Empty;
            this.Uptime = string.Empty;
            this.Version = 0f;
            this.FreeMemory = 0;
            this.TotalMemory = 0;
            this.Cpu = string.Empty;
            this.CpuCount = 0;
            this.CpuFrequency = 0;
            this.CpuLoad = 0;
            this.FreeHddSpace = 0;
            this.TotalHddSpace = 0;
            this.WriteSectSinceReboot = 0;
            this.WriteSectTotal = 0;
            this.BadBlocks = 0;
            this.ArchitectureName = string.Empty;
            this.BoardName = string.Empty;
            this.Platform = string.Empty;
            this.BuildTime = string.Empty;
            this.FactorySoftware = string.Empty;
        }

        /// <summary>
        /// Stops at the first differing property among the readings, Comment, Id and Version.
        /// VersionString and FactorySoftware do not take part, so replies that differ only there
        /// compare equal.
        /// </summary>
        private bool equals(SystemResourcePrintFieldsType a, SystemResourcePrintFieldsType b)
        {
            string methodName = "::" + nameof(Equals);

            CommonLibrary.Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                (int)System.Diagnostics.TraceEventType.Verbose,
                className + methodName);

            // On the public paths, a is always this and so non-null. The null branches matter only
            // for b.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.Uptime != b.Uptime)
            {
                return false;
            }
            else if (a.TotalHddSpace != b.TotalHddSpace)
            {
                return false;
            }
            else if (a.WriteSectSinceReboot != b.WriteSectSinceReboot)
            {
                return false;
            }
            else if (a.WriteSectTotal != b.WriteSectTotal)
            {
                return false;
            }
            else if (a.CpuLoad != b.CpuLoad)
            {
                return false;
            }
            else if (a.FreeHddSpace != b.FreeHddSpace)
            {
                return false;
            }
            else if (a.FreeMemory != b.FreeMemory)
            {
                return false;
            }
            else if (a.ArchitectureName != b.ArchitectureName)
            {
                return false;
            }
            else if (a.BadBlocks != b.BadBlocks)
            {
                return false;
            }
            else if (a.BoardName != b.BoardName)
            {
                return false;
            }
            else if (a.BuildTime != b.BuildTime)
            {
                return false;
            }
            else if (a.Comment != b.Comment)
            {
                return false;
            }
            else if (a.Cpu != b.Cpu)
            {
                return false;
            }
            else if (a.CpuCount != b.CpuCount)
            {
                return false;
            }
            else if (a.CpuFrequency != b.CpuFrequency)
            {
                return false;
            }
            else if (a.Id != b.Id)
            {
                return false;
            }
            else if (a.Platform != b.Platform)
            {
                return false;
            }
            else if (a.TotalMemory != b.TotalMemory)
            {
                return false;
            }
            else if (a.Version != b.Version)
            {
                // Version is compared as a float, so version texts that reduce to the same
                // major.minor value, such as "6.48.6" and "6.48.1", compare equal.
                return false;
            }

            return true;
        }
    }
}
