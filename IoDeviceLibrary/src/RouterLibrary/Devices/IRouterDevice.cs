/*
 * Base router contract over network control and socket devices: subnet, gateway and address mode,
 * plus commands to switch to DHCP or static addressing and to restore factory defaults.
 */
using CommonLibrary.Devices;

namespace RouterLibrary.Devices
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public interface IRouterDevice : INetworkControlDevice, INetworkSocketDevice
    {
        string SubnetMask { get; set; }

        AddressConfigurationType DhcpConfiguration { get; set; }

        string IpGatewayAddress { get; set; }

        void SetAddressConfigurationTypeToDhcp();

        void SetAddressConfigurationTypeToStatic(string newIpAddress, string newSubnetMask);

        void RestoreFactoryDefaults();
    }
}
