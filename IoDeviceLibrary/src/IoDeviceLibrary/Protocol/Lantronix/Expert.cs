/*
 * Turns the text of an expert settings response into four typed settings: TCP keepalive, ARP cache
 * timeout, monitor mode at bootup and HTTP port number. UpdateProperties walks the text once,
 * using one cursor that it shares with the inherited GetPropertyValue and GetPropertyEnabledState
 * helpers. Each key is therefore looked for only after the end of the one before it, so the keys
 * must appear in the order they are read. The two timing setters drop a trailing "s" unit before
 * storing. Equality compares all four settings, and the hash uses the HTTP port alone.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    /// <summary>
    /// The Expert configuration response.
    /// </summary>
    [ComVisible(false)]
    public class Expert : LantronixResponse
    {
        #region Private Class Fields.

        /// <summary>
        /// 
        /// </summary>
        private const string className = "Expert";

        #endregion

        #region Public Class Fields.

        /// <summary>
        /// The expert menu selection.
        /// </summary>
        public const string MENU_SELECTION = "5";

        #endregion

        #region Private Instance Fields.

        /// <summary>
        /// 
        /// </summary>
        private string tcpKeepalive;

        /// <summary>
        /// 
        /// </summary>
        private string arpCacheTimeout;

        #endregion

        #region Public Instance Properties.

        /// <summary>
        /// 
        /// </summary>
        public string TcpKeepalive
        {
            get
            {
                return tcpKeepalive;
            }
            // Precondition: value must not be null, since EndsWith is called on it before any
            // check. For "45s" the last 's' is at index 2, and Remove(2) keeps "45"; a value with
            // no trailing 's', such as "45", is stored unchanged.
            set
            {
                if (value.EndsWith("s"))
                {
                    value = value.Remove(value.LastIndexOf('s'));
                }

                if (tcpKeepalive != value)
                {
                    tcpKeepalive = value;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string ArpCacheTimeout
        {
            get
            {
                return arpCacheTimeout;
            }
            // Same unit stripping as TcpKeepalive: "600s" is stored as "600", and a null value
            // throws at EndsWith.
            set
            {
                if (value.EndsWith("s"))
                {
                    value = value.Remove(value.LastIndexOf('s'));
                }

                if (arpCacheTimeout != value)
                {
                    arpCacheTimeout = value;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool MonitorModeAtBootupEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int HttpPortNumber { get; set; }

        #endregion

        #region Constructors.

        /// <summary>
        /// 
        /// </summary>
        public Expert() : base()
        {
            string methodName = className + "::Expert";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            TcpKeepalive = string.Empty;
            ArpCacheTimeout = string.Empty;
            MonitorModeAtBootupEnabled = false;
            HttpPortNumber = 0;
        }

        /// <summary>
        /// 
        /// </summary>
        public Expert(Expert expert) : base()
        {
            string methodName = className + "::Expert";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // The source must not be null; each value is read through its getter and stored
            // through the matching setter.
            TcpKeepalive = expert.TcpKeepalive;
            ArpCacheTimeout = expert.ArpCacheTimeout;
            MonitorModeAtBootupEnabled = expert.MonitorModeAtBootupEnabled;
            HttpPortNumber = expert.HttpPortNumber;
        }

        /// <summary>
        /// 
        /// </summary>
        public Expert(string data) : base()
        {
            string methodName = className + "::Expert";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // No defaults are set first, because UpdateProperties assigns all four settings, with
            // empty strings, false or 0 for keys it cannot find.
            UpdateProperties(data);
        }

        #endregion

        #region Public Class Methods.

        /// <summary>
        /// 
        /// </summary>
        public void UpdateProperties(string data)
        {
            string methodName = className + "::UpdateProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Shared cursor: each GetPropertyValue call starts its search here and moves the
            // cursor to the end marker of the value it found, so the calls below must stay in this
            // order.
            int startIndex = 0;

            // TCP Keepalive    : 45s
            TcpKeepalive = GetPropertyValue(data, "\nTCP Keepalive    : ", "\n\r", ref startIndex);

            // ARP cache timeout: 600s
            ArpCacheTimeout = GetPropertyValue(data, "ARP cache timeout: ", "\r", ref startIndex);

            // Monitor Mode @ bootup : enabled
            MonitorModeAtBootupEnabled = GetPropertyEnabledState(data, "Monitor Mode @ bootup : ", "\r", ref startIndex);

            // HTTP Port Number : 80
            string httpPortNumber = GetPropertyValue(data, "\nHTTP Port Number : ", "\r", ref startIndex);

            int numericPort = 0;

            // A missing or non-numeric value leaves numericPort at 0, so "80" gives 80 and an
            // absent line gives 0 without throwing.
            int.TryParse(httpPortNumber, out numericPort);

            HttpPortNumber = numericPort;
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any object that is not an Expert, so such objects
            // compare unequal; instances of derived types pass and are compared on these four
            // settings only.
            Expert objAsExpert = obj as Expert;

            if (objAsExpert == null)
            {
                return false;
            }

            return equals(this, objAsExpert);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual bool Equals(Expert value)
        {
            // Typed overload for an argument that is statically an Expert; a null argument is
            // unequal, as in the object overload.
            string methodName = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// 
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = className + "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // HttpPortNumber is one of the fields that equals compares, so equal instances hash alike.
            return HttpPortNumber.GetHashCode();
        }

        #endregion

        #region Private Class Methods.

        /// <summary>
        /// 
        /// </summary>
        private bool equals(Expert a, Expert b)
        {
            string methodName = className + "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Both null counts as equal and one null as unequal. After that the settings are
            // compared one at a time, and the first difference returns false. Strings use value
            // comparison with !=, so two separate "45" strings match.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.ArpCacheTimeout != b.ArpCacheTimeout)
            {
                return false;
            }
            else if (a.HttpPortNumber != b.HttpPortNumber)
            {
                return false;
            }
            else if (a.MonitorModeAtBootupEnabled != b.MonitorModeAtBootupEnabled)
            {
                return false;
            }
            else if (a.TcpKeepalive != b.TcpKeepalive)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
