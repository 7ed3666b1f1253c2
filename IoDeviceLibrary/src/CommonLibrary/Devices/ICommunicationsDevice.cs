/*
 * Device contracts layered on one another. ICommunicationsDevice gives connection state, naming, a
 * parent link, connect, reconnect and close, and XML and JSON serialization. IControlDevice adds
 * message and timeout events, response retry and timer settings, power and reconnect options, and
 * the counters from IControlStatistics. IConfigurableNetworkDevice reports its network addressing
 * and changes it through UpdateConfiguration.
 */
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace CommonLibrary.Devices
{
    public interface ICommunicationsDevice : IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        ConnectionStateType ConnectionState { get; }
        bool NotConnected { get; }
        bool Reconnecting { get; }

        string DeviceName { get; set; }
        string DeviceDescription { get; set; }
        ICommunicationsDevice Parent { get; set; }

        void Connect();
        void Reconnect();
        void Reconnect(int delayBetweenAttempts);
        void Close(string reason);
        /// <summary>
        /// These are redeclared with new so that they appear on the interface itself. A class still
        /// satisfies them through its public overrides of the object members.
        /// </summary>
        new string ToString();
        new bool Equals(object obj);
        new int GetHashCode();
        string[] ToStringArray();

        /// <summary>
        /// Obsolete, so calls compile with a warning that points to ParseJson.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        int InitializeProperties(StringCollection propertiesList, int startIndex);

        void LoadOptionSettings();
    }

    public interface IConfigurableNetworkDevice : INetworkControlDevice
    {
        string InternalIpAddress { get; }
        string SubnetMask { get; }
        int DeviceNameMaxLength { get; }
        string IpGatewayAddress { get; }
        AddressConfigurationType DhcpConfiguration { get; }
        /// <summary>
        /// The matching properties are get-only, so through this interface all five settings change
        /// only by this call.
        /// </summary>
        void UpdateConfiguration(string internalIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration);
    }

    

  
    public interface IControlDevice : ICommunicationsDevice, IControlStatistics
    {
        event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;
        event EventHandler<Protocol.DeviceMessageEventArgs> MessageSent;
        event EventHandler<Protocol.DeviceMessageEventArgs> MessageReceived;

        int ResponseTimeoutRetries { get; set; }
        double ResponseTimeoutTimerInterval { get; set; }
        bool StartupComplete { get; }
        double StatusTimerInterval { get; set; }
        bool DeviceResetInProgress { get; }
        double DeviceResetTimerInterval { get; }
        string DeviceVersion { get; }
        bool PowerState { get; set; }
        bool ReconnectLostConnection { get; set; }
        int ReconnectLostConnectionDelay { get; set; }

        void ClearTransmitBuffer();
        bool SendCustomCommand(string text);
    }


    public interface IControlStatistics
    {
        int Disconnects { get; }

        int FailedConnects { get; }

        int ResponseTimeouts { get; }

        Utilities.IVpnTranscieverStatistics DataStats { get; }

        double DataStatsTimerInterval { get; set; }

        void ResetConnectionStatistics();
 
    }

}
