using System.Runtime.InteropServices;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.Shared;

// Response bodies of the Pepwave REST API calls that ILteModem names; each lives in the namespace
// of its API path.

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.cmd_wan_cellular
{
    /// <summary>Response body of cmd.wan.cellular: the SIM settings of a cellular WAN.</summary>
    [ComVisible(false)]
    public class SimSettings : IPepwaveResponsePayload
    {
    }
}

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.cmd_wifi_result
{
    /// <summary>Response body of cmd.wifi.result: the outcome of a Wi-Fi WAN connect.</summary>
    [ComVisible(false)]
    public class WifiResult : IPepwaveResponsePayload
    {
    }
}

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.cmd_wifi_scan
{
    /// <summary>Response body of cmd.wifi.scan: the Wi-Fi networks found.</summary>
    [ComVisible(false)]
    public class WifiNetworks : IPepwaveResponsePayload
    {
    }
}

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_client
{
    /// <summary>Response body of status.client: the LAN clients.</summary>
    [ComVisible(false)]
    public class StatusClients : IPepwaveResponsePayload
    {
    }
}

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_lan_profile
{
    /// <summary>Response body of status.lan.profile: the LAN profiles.</summary>
    [ComVisible(false)]
    public class StatusLanProfiles : IPepwaveResponsePayload
    {
    }
}

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_wan_connection
{
    /// <summary>Response body of status.wan.connection: the WAN connections.</summary>
    [ComVisible(false)]
    public class WanConnections : IPepwaveResponsePayload
    {
    }
}

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.status_wan_connection_signal
{
    /// <summary>Response body of status.wan.connection signal: the WAN signal levels.</summary>
    [ComVisible(false)]
    public class WanConnectionsSignal : IPepwaveResponsePayload
    {
    }
}
