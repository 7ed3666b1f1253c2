/*
 * Holds an FTP server's address, login and folder as four strings that are set only at
 * construction, and compares instances by value. Both Equals overloads reject null, then defer to
 * the private field-by-field equals, and GetHashCode mixes the same four strings so that equal
 * instances hash alike. GetDifferences reports which strings differ from another instance,
 * treating a null argument as an all-empty instance.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;

namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public class BarixFtpServerType
    {
        #region fields

        /// <summary>
        /// Prefixed to each method name in the verbose trace events.
        /// </summary>
        private const String className = "BarixFtpServerType";

        #endregion

        #region properties

        public String Url
        {
            get;
            private set;
        }

        public String UserName
        {
            get;
            private set;
        }

        public String Password
        {
            get;
            private set;
        }

        public String Folder
        {
            get;
            private set;
        }

        #endregion

        #region constructors

        /// <summary>
        /// Starts every property as String.Empty, not null, so an unset instance differs from one
        /// built with null arguments.
        /// </summary>
        public BarixFtpServerType()
        {
            initializeProperties();
        }

        /// <summary>
        /// Stores the arguments as given, nulls included, so null and empty stay distinct for
        /// equality and for GetDifferences.
        /// </summary>
        public BarixFtpServerType(String url, String userName, String password, String folder)
        {
            Url = url;
            UserName = userName;
            Password = password;
            Folder = folder;
        }

        #endregion

        #region methods

        #region equals

        public override Boolean Equals(Object obj)
        {
            const String methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceSourceID.AudioStreamerLibrary, className + methodName);

            if (obj == null)
            {
                return false;
            }
            else
            {
                BarixFtpServerType other = obj as BarixFtpServerType;

                if (other == null)
                {
                    return false;
                }
                else
                    return equals(this, other);
            }
        }

        public virtual Boolean Equals(BarixFtpServerType value)
        {
            const String methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceSourceID.AudioStreamerLibrary, className + methodName);

            if (value == null)
            {
                return false;
            }
            else
                return equals(this, value);
        }

        public override int GetHashCode()
        {
            const String methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceSourceID.AudioStreamerLibrary, className + methodName);

            // Starts at 17 and, for each field, multiplies by 31 and adds that string's hash, with
            // null adding 0; unchecked lets the product wrap instead of throwing. With all four
            // null the result is 17 * 31^4 = 15699857.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (Url == null ? 0 : Url.GetHashCode());
                hash = hash * 31 + (UserName == null ? 0 : UserName.GetHashCode());
                hash = hash * 31 + (Password == null ? 0 : Password.GetHashCode());
                hash = hash * 31 + (Folder == null ? 0 : Folder.GetHashCode());
                return hash;
            }
        }

        #endregion

        #region differences

        /// <summary>
        /// Returns one entry per differing property, keyed by property name and holding this
        /// instance's value, not the argument's; an empty table means all four match. Example: Url
        /// "a" here against "b" in data yields {"Url": "a"}.
        /// </summary>
        public Hashtable GetDifferences(BarixFtpServerType data)
        {
            const String methodName = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceSourceID.AudioStreamerLibrary, className + methodName);

            Hashtable difference = new Hashtable();

            if (data == null)
            {
                data = new BarixFtpServerType();
            }

            // String != compares by value, so null against "" counts as a difference.
            if (Url != data.Url) difference.Add("Url", Url);
            if (UserName != data.UserName) difference.Add("UserName", UserName);
            if (Password != data.Password) difference.Add("Password", Password);
            if (Folder != data.Folder) difference.Add("Folder", Folder);

            return difference;
        }

        #endregion

        #region private

        private void initializeProperties()
        {
            const String methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceSourceID.AudioStreamerLibrary, className + methodName);

            Url = String.Empty;
            UserName = String.Empty;
            Password = String.Empty;
            Folder = String.Empty;
        }

        /// <summary>
        /// Called only with this as first and a non-null second from the public overloads, so the
        /// null branches matter only if it is called differently.
        /// </summary>
        private Boolean equals(BarixFtpServerType first, BarixFtpServerType second)
        {
            const String methodName = "::Equals";
            // Traces under "::Equals", the same name the public overloads use.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceSourceID.AudioStreamerLibrary, className + methodName);

            if (first == null && second == null)
                return true;
            else if (first == null || second == null)
                return false;
            else if (first.Url != second.Url)
                return false;
            else if (first.UserName != second.UserName)
                return false;
            else if (first.Password != second.Password)
                return false;
            else if (first.Folder != second.Folder)
                return false;
            else
                return true;
        }

        #endregion

        #endregion
    }
}
