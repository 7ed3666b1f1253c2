/*
 * HTTP client contract for a networked device that raises property-change notifications and can be
 * disposed. It holds the remote endpoint and network settings: DHCP mode and host name, own
 * address, gateway, netmask, web server port and three URLs. It reports request failures through
 * HttpWebRequestError. Its UpdateConfiguration overloads return a success flag, and it also offers
 * individual set commands, status page retrieval, Reset and Close.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public interface IBarixHttpClientDevice : INotifyPropertyChanged, IDisposable
    {
        event System.IO.ErrorEventHandler HttpWebRequestError;
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        /// <summary>
        /// Read-only here, unlike the other settings; the two longer UpdateConfiguration overloads
        /// take it as an argument.
        /// </summary>
        AddressConfigurationType DhcpConfiguration { get; }
        string DhcpHostName { get; set; }        
        string OwnIpAddress { get; set; }
        string IpGatewayAddress { get; set; }
        string Netmask { get; set; }
        int WebServerPort { get; set; }
        string Url1 { get; set; }
        string Url2 { get; set; }
        string Url3 { get; set; }

        void Reset();
        bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration);
        /// <summary>
        /// Takes only the three URLs, with no address or DHCP arguments.
        /// </summary>
        bool UpdateConfiguration(string url1, string url2, string url3);
        bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, 
                                 string url1, string url2, string url3);

        #region Device Commands

        void GetStatusPage();
        void SetDhcpHostName(string dhcpName);
        void SetDns1(string dns);
        void SetDns2(string dns);
        void SetGatewayIpAddress(string gatewayIpAddress);
        void SetOwnIpAddress(string ipAddress);
        void SetNetmask(string netmask);
        void SetRtpPriorityPort(int port);
        void SetSerialGatewayDestinationIpAddress(string ipAddress);
        void SetSerialGatewayPort(int port);
        void SetSerialPort0BaudRate(string baudRate);
        void SetSerialPort0FlowControl(string flowControl);
        void SetWebServerPort(int port);
        void SetUrl1(string url);
        void SetUrl2(string url);
        void SetUrl3(string url);
        void Close();

        #endregion

    }
}
