using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// A device's answer to a discovery broadcast. Subclasses decode their protocol's answer and
    /// set their defaults in InitializeProperties. Params lists the properties in the order of
    /// DiscoveryResponsePropertiesType.
    /// </summary>
    [ComVisible(false)]
    public class DiscoveryResponse : IDiscoveryResponse
    {
        #region Constants
        protected const string className = "DiscoveryResponse";
        #endregion

        #region Construction
        public DiscoveryResponse()
        {
            InitializeProperties();
        }

        public DiscoveryResponse(IPAddress ipAddress)
        {
            InitializeProperties();
            if (ipAddress != null)
            {
                IpAddress = ipAddress.ToString();
            }
        }

        public DiscoveryResponse(string ipAddress, string deviceName, string macAddress)
        {
            InitializeProperties();
            IpAddress = ipAddress;
            DeviceName = deviceName;
            MacAddress = macAddress;
        }
        #endregion

        #region Public properties
        public string DeviceName { get; set; }
        public string IpAddress { get; set; }
        public int ControlPort { get; set; }
        public int StreamPort { get; set; }
        public ConnectionStateType ConnectionState { get; set; }
        public string MacAddress { get; protected set; }
        public string DeviceDescription { get; protected set; }
        /// <summary>
        /// The text of the answer (for tracing).
        /// </summary>
        public string Message { get; protected set; }

        /// <summary>
        /// Device name, IP address, control port, stream port, connection state, MAC address and
        /// device description, in the order of DiscoveryResponsePropertiesType.
        /// </summary>
        public string[] Params
        {
            get
            {
                string[] values = new string[Enum.GetValues(typeof(DiscoveryResponsePropertiesType)).Length];
                values[(int)DiscoveryResponsePropertiesType.Device_Name] = DeviceName;
                values[(int)DiscoveryResponsePropertiesType.IP_Address] = IpAddress;
                values[(int)DiscoveryResponsePropertiesType.Control_Port] = ControlPort.ToString();
                values[(int)DiscoveryResponsePropertiesType.Stream_Port] = StreamPort.ToString();
                values[(int)DiscoveryResponsePropertiesType.Status] = ConnectionState.ToString();
                values[(int)DiscoveryResponsePropertiesType.MAC_Address] = MacAddress;
                values[(int)DiscoveryResponsePropertiesType.Device_Type] = DeviceDescription;
                return values;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The device answered: same IP address and control port.
        /// </summary>
        public virtual bool Equals(INetworkDevice value)
        {
            if (value == null)
            {
                return false;
            }
            return string.Equals(IpAddress, value.RemoteIpAddress) && (ControlPort == value.RemotePort);
        }

        /// <summary>
        /// The same device answered: same IP address, control port and MAC address.
        /// </summary>
        public virtual bool Equals(IDiscoveryResponse value)
        {
            if (value == null)
            {
                return false;
            }
            return string.Equals(IpAddress, value.IpAddress) && (ControlPort == value.ControlPort)
                && string.Equals(MacAddress, value.MacAddress, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj is IDiscoveryResponse)
            {
                return Equals((IDiscoveryResponse)obj);
            }
            if (obj is INetworkDevice)
            {
                return Equals((INetworkDevice)obj);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (IpAddress ?? string.Empty).GetHashCode() ^ ControlPort;
        }

        public override string ToString()
        {
            return DeviceName + " (" + IpAddress + ":" + ControlPort.ToString() + ")";
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Sets the defaults: empty texts, no ports, not connected.
        /// </summary>
        protected internal virtual void InitializeProperties()
        {
            DeviceName = string.Empty;
            IpAddress = string.Empty;
            ControlPort = 0;
            StreamPort = 0;
            ConnectionState = ConnectionStateType.Not_Connected;
            MacAddress = string.Empty;
            DeviceDescription = string.Empty;
            Message = string.Empty;
        }
        #endregion
    }
}
