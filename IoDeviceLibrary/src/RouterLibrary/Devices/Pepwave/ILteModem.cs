/*
 * Contract for a cellular modem reached over IP. It raises events for timeouts, exceptions and
 * each message sent or received, polls status on a settable interval, and exposes SIM, LAN
 * profile, WAN, signal and client snapshots. Commands for WAN reset, Wi-Fi and carrier scans,
 * carrier selection and Wi-Fi connect, disconnect and forget return Tasks. Reconnect, Close,
 * LoadOptionSettings and the polling pause and resume calls are synchronous.
 */
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using RouterLibrary.Protocol.Pepwave.DTO.RequestPayloads.cmd_wifi_connect;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.auth.cmd_carrier_scan;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.cmd_wan_cellular;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.cmd_wifi_result;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.cmd_wifi_scan;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_client;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_lan_profile;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_wan_connection;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_wan_connection_signal;

namespace RouterLibrary.Devices.Pepwave
{
    /// <summary>
    /// Handler for a communication timeout, carrying Pepwave-specific event args.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void DeviceCommTimeoutEventHandler(object sender, PepwaveCommTimeoutEventArgs args);

    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void DeviceExceptionEventHandler(object sender, PepwaveExceptionEventArgs args);

    /// <summary>
    /// INotifyPropertyChanged lets bound views react to property updates, and ISpatialCoordinate
    /// adds position.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ILteModem : INotifyPropertyChanged, ISpatialCoordinate
    {
        event DeviceCommTimeoutEventHandler DeviceCommunicationTimeout;

        event DeviceExceptionEventHandler DeviceException;

        event System.EventHandler<DeviceMessageEventArgs> MessageSent;

        event System.EventHandler<DeviceMessageEventArgs> MessageReceived;

        string FirmwareVersion { get; }

        int StatusPollInterval { get; set; }

        ConnectionStateType ConnectionState { get; }

        bool Reconnecting { get; }

        int ReconnectLostConnectionDelay { get; set; }

        string Password { get; set; }

        string UserName { get; set; }

        IPEndPoint ModemIpEndpoint { get; set; }

        bool PollingStatus { get; }

        /// <summary>
        /// The new modifier hides an inherited Altitude and exposes it here as a read-only double.
        /// </summary>
        new double Altitude { get; }

        SimSettings SimSettings { get; }

        StatusLanProfiles StatusLanProfiles { get; }

        WanConnections StatusWanConnections { get; }

        WanConnectionsSignal StatusWanConnectionsSignal { get; }

        StatusClients StatusClients { get; }

        Task Connect();

        void Reconnect();

        void Close(string reason);

        void LoadOptionSettings();

        Task ResetWanConnection(int connId);

        /// <summary>
        /// This is a synchronous pair with ResumeStatusPolling, unlike the Task-returning commands
        /// below.
        /// </summary>
        void PauseStatusPolling();

        void ResumeStatusPolling();

        Task<WifiNetworks> WifiScan(int connId);

        Task RescanCellularNetwork(int connId);

        /// <summary>
        /// Unlike the other commands, this one takes a free-form action string alongside the
        /// connection id.
        /// </summary>
        Task<CarrierScanResults> CellularCarrierScan(int connId, string action);

        /// <summary>
        /// The carrier is chosen by mnc and mcc, together with pcs and a display name.
        /// </summary>
        Task SelectCarrier(int connId, string mnc, string mcc, int pcs, string name);

        Task WifiConnect(CmdWifiConnectRequest connectParams);

        Task WifiDisconnect(int connId, string ssid);

        Task WifiForget(int connId, string ssid, string securityPolicy);

        Task<WifiResult> GetWifiResult(int connId);
    }
}
