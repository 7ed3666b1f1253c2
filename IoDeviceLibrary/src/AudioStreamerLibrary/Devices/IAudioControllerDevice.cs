/*
 * Declares the firmware variants an audio controller may report and the audio controller device
 * contract, which combines the network stream control and volume interfaces. It exposes a reset
 * timer event, configuration, DHCP and discovery data, the detected firmware type, a fast-start
 * flag and data statistics. It also offers two UpdateConfiguration overloads and DeviceReset.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using AudioStreamerLibrary.Protocol.Barix;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;
using NAudio.Telvotec.Devices;

namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public enum ExstreamerFirmwareType
    {
        /// <summary>
        /// Unknown is -1, outside the 0 to 4 range of the named firmware kinds.
        /// </summary>
        Unknown = -1,
        Standard_Firmware = 0,
        Streaming_Client_Firmware = 1,
        TELVOTEC_Streaming_Client_Firmware = 2,
        TELVOTEC_Custom_Firmware = 3,
        SIP_Client_Firmware = 4
    }

    /// <summary>
    /// This is an audio playback interface to the Barix and Digigram IP Audio Controllers used in the TELVOTEC applications.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioControllerDevice : INetworkStreamControlDevice, IVolumeDevice
    {
        event System.Timers.ElapsedEventHandler ResetTimerEvent;

        ConfigureDataType ConfigureData { get; }
        AddressConfigurationType DhcpConfiguration { get; }
        DiscoverType Discovery { get; }
        ExstreamerFirmwareType ExstreamerFirmware { get; }
        bool FastStart { get; set; }


        IVpnTranscieverStatistics DataStats { get; }


        #region Config Commands

        void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration);
        /// <summary>
        /// Superset of the five-argument overload that adds the web server port and three URLs.
        /// </summary>
        void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, string url1, string url2, string url3);

        #endregion

        void DeviceReset();
    }

}
