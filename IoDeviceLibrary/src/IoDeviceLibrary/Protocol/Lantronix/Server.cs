/*
 * Turns the text of a device configuration menu reply into hardware, IP address, addressing mode,
 * gateway and netmask properties. UpdateProperties walks the reply with one cursor that is passed
 * by reference to the base class's GetPropertyValue, and the string constructor runs it directly.
 * The parameterless and copy constructors fill the same properties without parsing. Equals, the
 * private equals and GetHashCode work over the same seven properties, so instances compare by
 * content.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    /// <summary>
    /// Excluded from COM interop; instances compare by content, not by reference, through the
    /// Equals overloads below.
    /// </summary>
    [ComVisible(false)]
    public class Server : LantronixResponse
    {
        #region Private Class Fields.

        /// <summary>
        /// 
        /// </summary>
        private const string className = "Server";

        #endregion

        #region Public Class Fields.

        /// <summary>
        /// 
        /// </summary>
        public const string MENU_SELECTION = "0";

        #endregion

        #region Public Instance Properties.

        /// <summary>
        /// 
        /// </summary>
        public string Hardware { get; set; } 

        /// <summary>
        /// 
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public CommonLibrary.Devices.AddressConfigurationType DhcpConfiguration { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Gateway { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Netmask { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string DhcpDeviceName { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string TelnetConfigPassword { get; set; }

        #endregion

        #region Constructors.

        /// <summary>
        /// 
        /// </summary>
        public Server() : base()
        {
            string methodName = className + "::Server";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // String properties start empty rather than null, and DhcpConfiguration starts as
            // unknown until a reply is parsed.
            Hardware = string.Empty;
            IpAddress = string.Empty;
            DhcpConfiguration = CommonLibrary.Devices.AddressConfigurationType.unknown;
            Gateway = string.Empty;
            DhcpDeviceName = string.Empty;
            Netmask = string.Empty;
            TelnetConfigPassword = string.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        public Server(Server server) : base()
        {
            string methodName = className + "::Server";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Copies property by property; strings are immutable, so sharing the references is
            // enough. A null argument throws at the first read.
            Hardware = server.Hardware;
            IpAddress = server.IpAddress;
            DhcpConfiguration = server.DhcpConfiguration;
            Gateway = server.Gateway;
            DhcpDeviceName = server.DhcpDeviceName;
            Netmask = server.Netmask;
            TelnetConfigPassword = server.TelnetConfigPassword;
        }

        /// <summary>
        /// 
        /// </summary>
        public Server(string data) : base()
        {
            string methodName = className + "::Server";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Nothing is set beforehand, so DhcpDeviceName and TelnetConfigPassword, which parsing
            // does not touch, stay null here. Server() sets them empty, and equals treats null and
            // empty as different, so this instance never equals one built with Server() and then
            // updated from the same reply.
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

            int startIndex = 0;

            // Hardware: Rev. B
            Hardware = GetPropertyValue(data, "Hardware: ", "\r", ref startIndex);

            // The check covers the whole reply, not just the text past the cursor. In the DHCP
            // case the address lookup is skipped, so the later gateway and netmask lookups search
            // from just after the hardware line.
            if (data.Contains("0.0.0.0/DHCP"))
            {
                IpAddress = "DHCP";
                DhcpConfiguration = CommonLibrary.Devices.AddressConfigurationType.DHCP;
            }
            else
            {
                // IP addr 10.0.0.254/255.255.255.0, no gateway set
                IpAddress = GetPropertyValue(data, "\nIP addr ", ", ", ref startIndex);
                DhcpConfiguration = CommonLibrary.Devices.AddressConfigurationType.Static;
            }

            // Checks the whole reply; otherwise the gateway is read from after the address.
            if (data.Contains("no gateway set"))
            {
                // The reply's own phrase is stored, and the cursor does not move in this branch.
                Gateway = "no gateway set";
            }
            else
            {
                // The value runs from " gateway " to the next comma, searched past the address
                // when it is static.
                Gateway = GetPropertyValue(data, " gateway ", ",", ref startIndex);
            }

            // Reads whatever follows "netmask " after the cursor; when absent the netmask is
            // empty.
            Netmask = GetPropertyValue(data, "netmask ", "\r", ref startIndex);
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

            // The as cast yields null for any object that is neither a Server nor derived from
            // one, and such an object compares unequal.
            Server objAsServer = obj as Server;

            if (objAsServer == null)
            {
                return false;
            }

            return equals(this, objAsServer);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual bool Equals(Server value)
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

            // Combines the same fields that equals compares.
            unchecked
            {
                // Starts at 17 and, for each field, multiplies by 31 and adds. Unchecked lets the
                // sum wrap on overflow instead of throwing, and null strings add 0.
                int hash = 17;
                hash = hash * 31 + DhcpConfiguration.GetHashCode();
                hash = hash * 31 + (DhcpDeviceName == null ? 0 : DhcpDeviceName.GetHashCode());
                hash = hash * 31 + (Gateway == null ? 0 : Gateway.GetHashCode());
                hash = hash * 31 + (Hardware == null ? 0 : Hardware.GetHashCode());
                hash = hash * 31 + (IpAddress == null ? 0 : IpAddress.GetHashCode());
                hash = hash * 31 + (Netmask == null ? 0 : Netmask.GetHashCode());
                hash = hash * 31 + (TelnetConfigPassword == null ? 0 : TelnetConfigPassword.GetHashCode());
                return hash;
            }
        }

        #endregion

        #region Private Class Methods.

        /// <summary>
        /// 
        /// </summary>
        private bool equals(Server a, Server b)
        {
            string methodName = className + "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // DhcpDeviceName and TelnetConfigPassword are compared too, though parsing never sets
            // them.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.DhcpConfiguration != b.DhcpConfiguration)
            {
                return false;
            }
            else if (a.DhcpDeviceName != b.DhcpDeviceName)
            {
                // Strings are compared with !=, which in C# compares text ordinally, not
                // references; the first difference returns false without checking the rest.
                return false;
            }
            else if (a.Gateway != b.Gateway)
            {
                return false;
            }
            else if (a.Hardware != b.Hardware)
            {
                return false;
            }
            else if (a.IpAddress != b.IpAddress)
            {
                return false;
            }
            else if (a.Netmask != b.Netmask)
            {
                return false;
            }
            else if (a.TelnetConfigPassword != b.TelnetConfigPassword)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
