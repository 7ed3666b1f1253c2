using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// The network side of a mass notification unit reached over TCP, shared by
    /// TelvotecMassNotificationNetworkDevice and TelvotecMassNotificationIoNetworkDevice: its IP
    /// configuration, network statistics, VPN clients and their availability, taken from the
    /// unit's replies, and the FTP transfer of audio files onto the unit.
    /// </summary>
    internal sealed class TelvotecMassNotificationNetworkState
    {
        private const string className = "TelvotecMassNotificationNetworkState";

        /// <summary>
        /// Longest device name the unit stores.
        /// </summary>
        public const int DEVICE_NAME_MAX_LENGTH = 32;

        private readonly Action<string> onPropertyChanged;
        private readonly List<IPv4InterfaceStatistics> interfaceStatistics = new List<IPv4InterfaceStatistics>();
        private readonly List<string> clients = new List<string>();
        private readonly List<INetworkPingStatistics> availabilityStatistics = new List<INetworkPingStatistics>();

        public TelvotecMassNotificationNetworkState(Action<string> onPropertyChanged)
        {
            this.onPropertyChanged = onPropertyChanged;
            InternalIpAddress = string.Empty;
            SubnetMask = string.Empty;
            IpGatewayAddress = string.Empty;
            DhcpConfiguration = AddressConfigurationType.Static;
        }

        public string InternalIpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string IpGatewayAddress { get; set; }
        public AddressConfigurationType DhcpConfiguration { get; set; }
        public IPGlobalStatistics NetworkGlobalStatistics { get; private set; }

        public ReadOnlyCollection<IPv4InterfaceStatistics> NetworkInterfaceStatistics
        {
            get { lock (interfaceStatistics) return new List<IPv4InterfaceStatistics>(interfaceStatistics).AsReadOnly(); }
        }

        public ReadOnlyCollection<string> Clients
        {
            get { lock (clients) return new List<string>(clients).AsReadOnly(); }
        }

        public ReadOnlyCollection<INetworkPingStatistics> NetworkAvailabilityStatistics
        {
            get { lock (availabilityStatistics) return new List<INetworkPingStatistics>(availabilityStatistics).AsReadOnly(); }
        }

        /// <summary>
        /// Applies a reply to one of the network queries. Returns false for any other reply, which
        /// the device then handles itself. The MAC address of a network configuration reply is
        /// handed back through macAddress.
        /// </summary>
        public bool Process(MassNotificationResponse response, ref string macAddress)
        {
            string methodName = "::Process";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            if (response.IsNak)
            {
                return false;
            }

            switch (response.CommandCode)
            {
                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION:
                    GetNetworkConfiguration configuration = new GetNetworkConfiguration(response);
                    List<string> segments = new List<string>();
                    foreach (byte segment in configuration.MacAddress)
                    {
                        segments.Add(segment.ToString("X02"));
                    }
                    macAddress = string.Join(":", segments);
                    DhcpConfiguration = configuration.DhcpEnabled ? AddressConfigurationType.DHCP : AddressConfigurationType.Static;
                    InternalIpAddress = configuration.IpAddress.ToString();
                    SubnetMask = configuration.SubnetMask.ToString();
                    IpGatewayAddress = configuration.IpGatewayAddress.ToString();
                    onPropertyChanged("MacAddress");
                    onPropertyChanged("DhcpConfiguration");
                    onPropertyChanged("InternalIpAddress");
                    onPropertyChanged("SubnetMask");
                    onPropertyChanged("IpGatewayAddress");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_GLOBAL_STATISTICS:
                    NetworkGlobalStatistics = new GetNetworkGlobalStatistics(response).NetworkGlobalStatistics;
                    onPropertyChanged("NetworkGlobalStatistics");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_INTERFACE_STATISTICS:
                    GetNetworkInterfaceStatistics getInterfaceStatistics = new GetNetworkInterfaceStatistics(response);
                    lock (interfaceStatistics)
                    {
                        while (interfaceStatistics.Count <= getInterfaceStatistics.NicIndex)
                        {
                            interfaceStatistics.Add(null);
                        }
                        interfaceStatistics[getInterfaceStatistics.NicIndex] = getInterfaceStatistics.NetworkInterfaceStatistics;
                    }
                    onPropertyChanged("NetworkInterfaceStatistics");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_CLIENT_LIST:
                    ReadOnlyCollection<string> clientList = new GetClientList(response).CientIpAddresses;
                    lock (clients)
                    {
                        clients.Clear();
                        clients.AddRange(clientList);
                    }
                    onPropertyChanged("Clients");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_AVAILABILITY_STATISTICS:
                    GetAvailabilityStatistics getAvailability = new GetAvailabilityStatistics(response);
                    lock (availabilityStatistics)
                    {
                        while (availabilityStatistics.Count <= getAvailability.ClientIndex)
                        {
                            availabilityStatistics.Add(null);
                        }
                        availabilityStatistics[getAvailability.ClientIndex] = getAvailability.NetworkPingStatistics;
                    }
                    onPropertyChanged("NetworkAvailabilityStatistics");
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Uploads the file to the unit's FTP server.
        /// </summary>
        public static void Upload(string localFilePath, string remoteIpAddress, int ftpPort, string userName, string password, string remoteFileName)
        {
            string methodName = "::Upload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName + ": " + localFilePath);

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp", remoteIpAddress, ftpPort, remoteFileName).Uri);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(userName, password);
            request.UseBinary = true;
            using (Stream requestStream = request.GetRequestStream())
            using (FileStream fileStream = File.OpenRead(localFilePath))
            {
                fileStream.CopyTo(requestStream);
            }
            using (FtpWebResponse ftpResponse = (FtpWebResponse)request.GetResponse())
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.Command, className + methodName + ": " + ftpResponse.StatusDescription);
            }
        }
    }
}
