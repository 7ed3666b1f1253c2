using NAudio.Telvotec.Devices;
using System.Collections.ObjectModel;
using CommonLibrary.BaseTypes;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Devices
{
    [ComVisible(false)]
    public interface ITelvotecMassNotificationNetworkDevice : IMassNotificationDevice,
        IConfigurableNetworkDevice, ILocationDevice, AudioAmplifierLibrary.Devices.IAudioAmplifierNetworkDevice
    {
        #region Observable Properties

        /// <summary>
        /// These statistics use the System.Net.NetworkInformation types, so they are filled by
        /// QueryNetworkGlobalStatistics and QueryNetworkInterfaceStatistics rather than read
        /// directly.
        /// </summary>
        IPGlobalStatistics NetworkGlobalStatistics { get; }
        /// <summary>
        /// Indexed by network interface, matching the nicIndex passed to
        /// QueryNetworkInterfaceStatistics.
        /// </summary>
        ReadOnlyCollection<IPv4InterfaceStatistics> NetworkInterfaceStatistics { get; }
        /// <summary>
        /// Gets the IP address of devices connected to the VPN host.
        /// </summary>
        ReadOnlyCollection<string> Clients { get; }

        /// <summary>
        /// Gets the ping round trip time and number of pings sent.
        /// </summary>
        ReadOnlyCollection<INetworkPingStatistics> NetworkAvailabilityStatistics { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Queues a command to update the an TELVOTEC's IP configuration.
        /// </summary>
        void UpdateConfiguration(UpdateNetworkConfigurationEventArgs e);

        /// <summary>
        /// Queues a command to switch an TELVOTEC to packetized mode and then update the an TELVOTEC's IP configuration.
        /// </summary>
        /// <param name="ucea"></param>
        /// <param name="uncea"></param>
        void UpdateConfiguration(UpdateConfigurationEventArgs ucea, UpdateNetworkConfigurationEventArgs uncea);

        /// <summary>
        /// Queues the appropriate command to query for the device's network global statistics.
        /// </summary>
        void QueryNetworkGlobalStatistics();

        /// <summary>
        /// Queues the appropriate command to query for the statistics of a network interface of the device.
        /// </summary>
        void QueryNetworkInterfaceStatistics(int nicIndex);

        #endregion
    }
}
