using CommonLibrary.Devices;
using CommonLibrary.Utilities;
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    /// <summary>
    /// Represents an TELVOTEC device that uses the IP protocol for communication.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecNetworkDevice :
        ITelvotecBase,
        CommonLibrary.Devices.INetworkControlDevice
    {
        /// <summary>
        /// Holds the address configuration mode; the two UpdateConfiguration overloads take it
        /// together with the address, mask and gateway rather than as a separate call.
        /// </summary>
        AddressConfigurationType DhcpConfiguration { get; set; }
        string SubnetMask { get; set; }
        string IpGatewayAddress { get; set; }
        /// <summary>
        /// Read-only statistics; callers observe them and cannot assign them through this
        /// interface.
        /// </summary>
        INetworkPingStatistics NetworkPingStatistics { get; }
        /// <summary>
        /// Control traffic and audio stream traffic are counted separately, so a fault in one path
        /// shows up without being masked by the other.
        /// </summary>
        IVpnTranscieverStatistics ControlDataStats { get; }
        IVpnTranscieverStatistics StreamDataStats { get; }

        /// <summary>
        /// Method to update the configuration of the device.
        /// </summary>
        /// <param name="remoteIpAddress">IP address of the device.</param>
        /// <param name="subnetMask">Subnet mask of the device.</param>
        /// <param name="deviceName">Name to be assigned to the device.</param>
        /// <param name="ipGatewayAddress">IP address of the device's IP Gateway.</param>
        /// <param name="dhcpConfiguration">Address configuration mode of the device.</param>
        void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration);

        /// <summary>
        /// Method to update the configuration of the device.
        /// </summary>
        /// <param name="remoteIpAddress">IP address of the device.</param>
        /// <param name="subnetMask">Subnet mask of the device.</param>
        /// <param name="deviceName">Name to be assigned to the device.</param>
        /// <param name="ipGatewayAddress">IP address of the device's IP Gateway.</param>
        /// <param name="dhcpConfiguration">Address configuration mode of the device.</param>
        /// <param name="webServerPort">Port on which the web server is expected.</param>
        /// <param name="url1">First URL to be assigned to the device.</param>
        /// <param name="url2">Second URL to be assigned to the device.</param>
        /// <param name="url3">Third URL to be assigned to the device.</param>
        void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, string url1, string url2, string url3);
    }
}
