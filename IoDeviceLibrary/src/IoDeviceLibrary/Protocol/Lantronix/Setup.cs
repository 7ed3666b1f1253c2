/*
 * Pulls the identification header of a configuration reply (device name, serial number, MAC
 * address and software version) into string properties. UpdateProperties reads the four values in
 * reply order from one cursor passed by reference to the base class's GetPropertyValue, and the
 * string constructor calls it directly. Equals and the private equals compare all four properties,
 * while GetHashCode uses only the MAC address.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    /// <summary>
    /// Excluded from COM interop; unlike Server, there is no copy constructor or menu selection
    /// constant.
    /// </summary>
    [ComVisible(false)]
    public class Setup : LantronixResponse
    {
        #region Private Class Fields.

        /// <summary>
        /// 
        /// </summary>
        private const string className = "Setup";

        #endregion

        #region Public Instance Properties.

        /// <summary>
        /// 
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SoftwareVersion { get; set; }

        #endregion

        #region Constructors.

        /// <summary>
        /// 
        /// </summary>
        public Setup() : base()
        {
            string methodName = className + "::Setup";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Starting empty rather than null lets two fresh instances compare equal and hash
            // through the non-null branch.
            DeviceName = string.Empty;
            SerialNumber = string.Empty;
            MacAddress = string.Empty;
            SoftwareVersion = string.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        public Setup(string data) : base()
        {
            string methodName = className + "::Setup";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // UpdateProperties assigns all four properties, so no defaults are set first.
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

            // The device name is the text between the opening and closing star markers. The serial
            // number stops at the first space after its marker, so a serial containing a space
            // would be cut there. The MAC address stops at a newline-return pair, and the software
            // version runs to the carriage return, so the bracketed text after the version number
            // stays in the value.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Lookups share one cursor and must stay in reply order.
            int startIndex = 0;
            // *** Dolphin PPP Modem ***
            DeviceName = GetPropertyValue(data, "*** ", " ***", ref startIndex);

            // Serial Number 1219065-63155071
            SerialNumber = GetPropertyValue(data, "Serial Number ", " ", ref startIndex);

            // MAC address 00204A975FFB
            MacAddress = GetPropertyValue(data, "MAC address ", "\n\r", ref startIndex);

            // Software version V6.9.0.2 (051206)
            SoftwareVersion = GetPropertyValue(data, "Software version ", "\r", ref startIndex);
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

            // The as cast yields null for any object that is neither a Setup nor derived from one,
            // and such an object compares unequal.
            Setup objAsSetup = obj as Setup;

            if (objAsSetup == null)
            {
                return false;
            }

            return equals(this, objAsSetup);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual bool Equals(Setup value)
        {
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

            // MacAddress is one of the fields that equals compares, so equal instances hash alike.
            return MacAddress == null ? 0 : MacAddress.GetHashCode();
        }

        #endregion

        #region Private Class Methods.

        /// <summary>
        /// 
        /// </summary>
        private bool equals(Setup a, Setup b)
        {
            string methodName = className + "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.DeviceName != b.DeviceName)
            {
                // Properties are compared as text with ordinal !=, and the first difference
                // returns false without checking the rest.
                return false;
            }
            else if (a.MacAddress != b.MacAddress)
            {
                return false;
            }
            else if (a.SerialNumber != b.SerialNumber)
            {
                return false;
            }
            else if (a.SoftwareVersion != b.SoftwareVersion)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
