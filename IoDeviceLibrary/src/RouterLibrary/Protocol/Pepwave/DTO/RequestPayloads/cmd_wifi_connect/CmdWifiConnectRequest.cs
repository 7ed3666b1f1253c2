/*
 * Parameters for a Wi-Fi connect command: the connection id, SSID, security policy, key or login
 * credentials, EAP settings and a preferred BSSID. There are no JsonProperty attributes, so key
 * names come from the serializer's settings.
 */
using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Pepwave.DTO.RequestPayloads.cmd_wifi_connect
{
    [ComVisible(false)]
    public class CmdWifiConnectRequest
    {
        public int ConnId { get; set; }
        public string Ssid { get; set; }
        public string SecurityPolicy { get; set; }
        public string Key { get; set; }
        public string LoginId { get; set; }
        public string Password { get; set; }
        public string EapMethod { get; set; }
        public string EapPhase2 { get; set; }
        public string EapAuthenticationId { get; set; }
        public string PreferredBssid { get; set; }
    }
}
