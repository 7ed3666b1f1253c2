/*
 * Holds the security settings read from a Lantronix setup menu's text, reached with menu selection
 * "6". An instance starts with every setting off and an empty community name, copies another
 * instance field by field, or is filled from raw menu text by UpdateProperties. UpdateProperties
 * passes each label, a "\r" terminator and one shared position to the inherited lookup helpers, so
 * it can parse the text in a single forward pass. Both Equals overloads turn away null or
 * non-Security arguments and then compare all eight settings through the private equals. Every
 * method logs its name as a Verbose trace event with id 16.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    /// <summary>
    /// 
    /// </summary>
    [ComVisible(false)]
    public class Security : LantronixResponse
    {
        #region Private Class Fields.

        /// <summary>
        /// 
        /// </summary>
        private const string className = "Security";

        #endregion

        #region Public Class Fields.

        /// <summary>
        /// The security menu selection.
        /// </summary>
        public const string MENU_SELECTION = "6";

        #endregion

        #region Public Instance Properties.

        /// <summary>
        /// 
        /// </summary>
        public bool SnmpEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SnmpCommunityName { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool TelnetSetupEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool TftpDownloadEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool Port77FEhEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool WebServerEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool EchoEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool EnhancedPasswordEnabled { get; set; }

        #endregion

        #region Constructors.

        /// <summary>
        /// 
        /// </summary>
        public Security() : base()
        {
            // The method name is only used for the trace event below; it has no effect on the
            // object's state.
            string methodName = className + "::Security";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // With these defaults, two instances built this way compare equal and hash to 0.
            SnmpEnabled = false;
            SnmpCommunityName = string.Empty;
            TelnetSetupEnabled = false;
            TftpDownloadEnabled = false;
            Port77FEhEnabled = false;
            WebServerEnabled = false;
            EchoEnabled = false;
            EnhancedPasswordEnabled = false;
        }

        /// <summary>
        /// 
        /// </summary>
        public Security(Security security) : base()
        {
            string methodName = className + "::Security";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // A null argument makes the first member access throw NullReferenceException. Sharing
            // the community name string is harmless because strings are immutable.
            SnmpEnabled = security.SnmpEnabled;
            SnmpCommunityName = security.SnmpCommunityName;
            TelnetSetupEnabled = security.TelnetSetupEnabled;
            TftpDownloadEnabled = security.TftpDownloadEnabled;
            Port77FEhEnabled = security.Port77FEhEnabled;
            WebServerEnabled = security.WebServerEnabled;
            EchoEnabled = security.EchoEnabled;
            EnhancedPasswordEnabled = security.EnhancedPasswordEnabled;
        }

        /// <summary>
        /// 
        /// </summary>
        public Security(string data) : base()
        {
            string methodName = className + "::Security";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // This constructor sets no defaults first, so every setting comes from what
            // UpdateProperties finds in data.
            UpdateProperties(data);
        }

        #endregion

        #region Public Class Methods.

        /// <summary>
        /// 
        /// </summary>
        public void UpdateProperties(string data)
        {
            // Calling this again on an existing instance overwrites all eight settings from the
            // new text.
            string methodName = className + "::UpdateProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // The labels are searched in menu order from one shared cursor, so reordering these
            // calls can make later lookups miss.
            int startIndex = 0;

            // The padding spaces are part of the label, so the text after it is exactly the state
            // word.
            SnmpEnabled = GetPropertyEnabledState(data, "\nSNMP is              ", "\r", ref startIndex);

            // Unlike the flags, the community name keeps the text between the label and "\r" as it
            // is.
            SnmpCommunityName = GetPropertyValue(data, "\nSNMP Community Name: ", "\r", ref startIndex);

            // Each label starts with "\n", so it matches only at the start of a menu line.
            TelnetSetupEnabled = GetPropertyEnabledState(data, "\nTelnet Setup is      ", "\r", ref startIndex);

            TftpDownloadEnabled = GetPropertyEnabledState(data, "\nTFTP Download is     ", "\r", ref startIndex);

            Port77FEhEnabled = GetPropertyEnabledState(data, "\nPort 77FEh is        ", "\r", ref startIndex);

            WebServerEnabled = GetPropertyEnabledState(data, "\nWeb Server is        ", "\r", ref startIndex);

            EchoEnabled = GetPropertyEnabledState(data, "\nECHO is              ", "\r", ref startIndex);

            // This is the last label in menu order, so the cursor is not used after this call.
            EnhancedPasswordEnabled = GetPropertyEnabledState(data, "\nEnhanced Password is ", "\r", ref startIndex);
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

            // The as-cast gives null for any other type, so comparing with an unrelated object
            // returns false instead of throwing.
            Security objAsSecurity = obj as Security;

            if (objAsSecurity == null)
            {
                return false;
            }

            // Compares parsed settings only.
            return equals(this, objAsSecurity);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual bool Equals(Security value)
        {
            string methodName = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if (value == null)
            {
                return false;
            }

            // This overload skips the cast because the argument already has the right type. Both
            // overloads reach the same field compare.
            return equals(this, value);
        }

        /// <summary>
        ///
        /// </summary>
        public override int GetHashCode()
        {
            // The result is between 0 and 7. For example, SNMP and web server on with Telnet off
            // gives 1 | 4 = 5. Instances that differ only in the other five settings get the same
            // hash, which still holds because equal instances always hash alike.
            string methodName = className + "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Built from fields that equals compares, so equal instances hash alike.
            return (SnmpEnabled ? 1 : 0) | (TelnetSetupEnabled ? 2 : 0) | (WebServerEnabled ? 4 : 0);
        }

        #endregion

        #region Private Class Methods.

        /// <summary>
        /// 
        /// </summary>
        private bool equals(Security a, Security b)
        {
            string methodName = className + "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // The community name is compared with ordinal string equality, so case differences
            // count.
            if (a == null && b == null)
            {
                // Both callers pass this as a, so from them only the b == null branch can apply.
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.EchoEnabled != b.EchoEnabled)
            {
                // The order of the checks only decides which mismatch returns first; the result is
                // the same in any order.
                return false;
            }
            else if (a.EnhancedPasswordEnabled != b.EnhancedPasswordEnabled)
            {
                return false;
            }
            else if (a.Port77FEhEnabled != b.Port77FEhEnabled)
            {
                return false;
            }
            else if (a.SnmpCommunityName != b.SnmpCommunityName)
            {
                return false;
            }
            else if (a.SnmpEnabled != b.SnmpEnabled)
            {
                return false;
            }
            else if (a.TelnetSetupEnabled != b.TelnetSetupEnabled)
            {
                return false;
            }
            else if (a.TftpDownloadEnabled != b.TftpDownloadEnabled)
            {
                return false;
            }
            else if (a.WebServerEnabled != b.WebServerEnabled)
            {
                return false;
            }

            // Reached only when all eight settings match.
            return true;
        }

        #endregion
    }
}
