/*
 * Builds the URL-encoded key=value strings that change a streaming device's network address
 * settings and its three stream URLs over HTTP. Each BuildCgiCommand overload first checks its
 * inputs with the base class's Assert helpers. It then compares every requested value with the
 * value the base class currently holds (DhcpHostName, Netmask, Url1 and so on). A "key=value&"
 * pair is appended only for values that differ, so an empty result means the device needs no
 * change. The key names are string constants, some declared below and some written inline.
 */
namespace AudioStreamerLibrary.Devices
{
    using CommonLibrary;
    using System;
    using System.Diagnostics;
    using System.Web;

    internal sealed class BarixHttpClientStandardFirmware : BarixHttpClientDevice
    {
        /// <summary>
        /// Prefix for the trace messages, joined with each method's qualifiedMethodName.
        /// </summary>
        const string className = "BarixHttpClientStandardFirmware";

        //
        // Fields
        const string DYNAMIC_NAME_IFMODE0                     = "B80";
        const string DYNAMIC_NAME_BAUDRATE0                   = "B81";
        const string DYNAMIC_NAME_FLOWCONTROL0                = "B82";
        const string DYNAMIC_NAME_GATEWAYDSTIP                = "I88";
        const string DYNAMIC_NAME_GATEWAYPORT                 = "W92";
        const string DYNAMIC_NAME_BOOTTARGET                  = "W94";
        const string DYNAMIC_NAME_SECURITY_SETTINGS           = "B97";
        /// <summary>
        /// The only key in this table that the network overload reads by name; that overload writes
        /// its other keys (N8B0 to N8B3, I4, I0) as literals.
        /// </summary>
        const string DYNAMIC_NAME_DHCP_HOST_NAME              = "S98";
        const string DYNAMIC_NAME_VERSION_MAJOR               = "B116";
        const string DYNAMIC_NAME_VERSION_MINOR               = "B117";
        const string DYNAMIC_NAME_SETUPEX_LENGTH              = "W120";
        const string DYNAMIC_NAME_PASSWORD_LEVEL_0            = "S122";
        const string DYNAMIC_NAME_PASSWORD_LEVEL_1            = "S130";
        const string DYNAMIC_NAME_PASSWORD_LEVEL_2            = "S138";
        const string DYNAMIC_NAME_PASSWORD_LEVEL_3            = "S146";
        const string DYNAMIC_NAME_PASSWORD_LEVEL_4            = "S154";
        const string DYNAMIC_NAME_PASSWORD_LEVEL_5            = "S163";
        const string DYNAMIC_NAME_PRIORITY_VOLUME_CONTROL     = "B240";
        const string DYNAMIC_NAME_MINIMUM_VOLUME              = "B241";
        const string DYNAMIC_NAME_MAXIMUM_VOLUME              = "B242";
        const string DYNAMIC_NAME_PRIORITY_VOLUME             = "B243";
        const string DYNAMIC_NAME_VOLUME                      = "B244";
        const string DYNAMIC_NAME_BALANCE                     = "B245";
        const string DYNAMIC_NAME_BASS                        = "B246";
        const string DYNAMIC_NAME_TREBLE                      = "B247";
        const string DYNAMIC_NAME_A_D_GAIN                    = "B249";
        const string DYNAMIC_NAME_RELAY_FUNCTION_01           = "B252";
        const string DYNAMIC_NAME_RELAY_FUNCTION_02           = "B253";
        const string DYNAMIC_NAME_RELAY_FUNCTION_03           = "B254";
        const string DYNAMIC_NAME_RELAY_FUNCTION_04           = "B255";
        const string DYNAMIC_NAME_RELAY_FUNCTION_05           = "B256";
        const string DYNAMIC_NAME_RELAY_FUNCTION_06           = "B257";
        const string DYNAMIC_NAME_RELAY_FUNCTION_07           = "B258";
        const string DYNAMIC_NAME_RELAY_FUNCTION_08           = "B259";
        const string DYNAMIC_NAME_RELAY_FUNCTION_09           = "B260";
        const string DYNAMIC_NAME_RELAY_FUNCTION_10           = "B261";
        const string DYNAMIC_NAME_RELAY_FUNCTION_11           = "B262";
        const string DYNAMIC_NAME_RELAY_FUNCTION_12           = "B263";
        const string DYNAMIC_NAME_RELAY_FUNCTION_13           = "B264";
        const string DYNAMIC_NAME_RELAY_FUNCTION_14           = "B265";
        const string DYNAMIC_NAME_RELAY_FUNCTION_15           = "B266";
        const string DYNAMIC_NAME_RELAY_FUNCTION_16           = "B267";
        const string DYNAMIC_NAME_RESET_BUTTON_FUNCTION       = "B276";
        const string DYNAMIC_NAME_MEDIA_CONFIGURATION         = "B277";
        const string DYNAMIC_NAME_REMOTE_UPDATE_FILE_VERSION  = "W278";
        const string DYNAMIC_NAME_USB_SERIAL_NUMBER           = "W285";
        const string DYNAMIC_NAME_RTP_PRIORITY_PORT           = "W289";
        const string DYNAMIC_NAME_PRIORITY_BUFFER_LEVEL       = "W291";
        const string DYNAMIC_NAME_CHANNEL_NUMBER              = "W293";
        const string DYNAMIC_NAME_URL1_PLAYLIST_POSITION      = "W295";
        const string DYNAMIC_NAME_URL2_PLAYLIST_POSITION      = "W297";
        const string DYNAMIC_NAME_URL3_PLAYLIST_POSITION      = "W299";
        const string DYNAMIC_NAME_URL1_FLAGS                  = "B301";
        const string DYNAMIC_NAME_URL2_FLAGS                  = "B302";
        const string DYNAMIC_NAME_URL3_FLAGS                  = "B303";
        const string DYNAMIC_NAME_IR_SOURCE                   = "B497";
        const string DYNAMIC_NAME_SERIAL_PORT_USAGE           = "B498";
        const string DYNAMIC_NAME_UDP_COMMAND_PORT            = "W503";
        const string DYNAMIC_NAME_TCP_COMMAND_PORT            = "W505";
        const string DYNAMIC_NAME_TCP_COMMAND_PORT_TIMEOUT    = "W507";
        const string DYNAMIC_NAME_RTP_LATENCY                 = "W509";
        const string DYNAMIC_NAME_PRESET                      = "W515";
        const string DYNAMIC_NAME_USER_AGENT                  = "S517";
        const string DYNAMIC_NAME_TRIGGERED_PLAYLIST          = "S570";
        const string DYNAMIC_NAME_VOLUME_OFFSET               = "B677";
        const string DYNAMIC_NAME_DECODING_SPEED_CORRECTION   = "i680";
        const string DYNAMIC_NAME_MAXIMUM_BITRATE             = "W682";
        const string DYNAMIC_NAME_UDP_REPORTING_PORT          = "W684";
        const string DYNAMIC_NAME_SNMP_TARGET_TRAP_IP_ADDRESS = "I686";
        const string DYNAMIC_NAME_UPDATE_PERIOD               = "W690";
        const string DYNAMIC_NAME_BARIMON_PERIOD              = "W692";
        const string DYNAMIC_NAME_STREAM_CHECK_PERIOD         = "W694";
        const string DYNAMIC_NAME_STREAM_MAX_CHECK_PERIOD     = "W696";
        /// <summary>
        /// These three keys match the literals the URL overload writes for Url1, Url2 and Url3.
        /// </summary>
        const string DYNAMIC_NAME_URL1                        = "S700";
        const string DYNAMIC_NAME_URL2                        = "S800";
        const string DYNAMIC_NAME_URL3                        = "S900";
        const string DYNAMIC_NAME_HTTP_PROXY_URL              = "S1000";
        const string DYNAMIC_NAME_UPDATE_URL                  = "S1100";
        const string DYNAMIC_NAME_BARIMON_URL                 = "S1200";

        //
        // Constructors
        public BarixHttpClientStandardFirmware()
        {
            string qualifiedMethodName = "::BarixHttpClientStandardFirmware()";

            // Writes a Verbose trace naming the constructor; the constructor does nothing else.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + qualifiedMethodName);
        }

        //
        // Methods
        protected override void ProcessResponse(string response)
        {
            string qualifiedMethodName = "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + qualifiedMethodName);

            string uri = httpWebRequestClient.Uri.ToString();

            if (uri.Contains(HttpStatusFileName))
            {
            }
        }

        protected override string BuildCgiCommand(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, CommonLibrary.Devices.AddressConfigurationType dhcpConfiguration)
        {
            // Both overloads trace under this same label, so a log line does not show which
            // overload ran.
            string qualifiedMethodName = "::getCgiCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + qualifiedMethodName);

            // All four string inputs go through these checks before any text is appended.
            // dhcpConfiguration is not checked.
            AssertIpAddress(remoteIpAddress);

            AssertIpAddress(subnetMask);

            AssertDhcpHostName(deviceName);

            AssertIpAddress(ipGatewayAddress);

            // Collects "key=value&" pairs. It stays empty when every requested value already
            // matches the current one.
            string result = string.Empty;

            // S98 = Barix DHCP host name
            if (DhcpHostName != deviceName)
            {
                // The string != comparison is ordinal and case-sensitive, so "Host" against "host"
                // counts as a change and is sent.
                result += DYNAMIC_NAME_DHCP_HOST_NAME + "=" + deviceName + "&";
            }

            // h8B0 = Barix Subnetz Mask [4 Elements]
            if (Netmask != subnetMask)
            {
                string[] parts = subnetMask.Split('.');
                result += "N8B0=" + parts[0] + "&";
                result += "N8B1=" + parts[1] + "&";
                result += "N8B2=" + parts[2] + "&";
                result += "N8B3=" + parts[3] + "&";
            }

            // I4 = Router Gateway IP address
            if (IpGatewayAddress != ipGatewayAddress)
            {
                // The gateway is sent as one dotted string, unlike the mask, which is sent as one
                // key per part.
                result += "I4=" + ipGatewayAddress + "&";
            }

            // I0 = 0.0.0.0 = DHCP
            if (DhcpConfiguration != dhcpConfiguration)
            {
                // The mode is changing: DHCP writes the zero address, Static writes the requested
                // address. Any other enum value adds nothing for I0.
                if (dhcpConfiguration == CommonLibrary.Devices.AddressConfigurationType.DHCP)
                {
                    result += "I0=0.0.0.0&";
                }
                else if (dhcpConfiguration == CommonLibrary.Devices.AddressConfigurationType.Static)
                {
                    result += "I0=" + remoteIpAddress + "&";
                }
            }
            else
            {
                if ( dhcpConfiguration == CommonLibrary.Devices.AddressConfigurationType.Static )
                {
                    if (OwnIpAddress != remoteIpAddress)
                    {
                        result += "I0=" + remoteIpAddress + "&";
                    }
                }
            }

            // A non-empty result always ends with '&'. The order is host name, mask, gateway, then
            // address, each included only when it changed.
            return result;
        }

        protected override string BuildCgiCommand(string url1, string url2, string url3)
        {
            // This is the same trace label as the network overload, so log entries from the two
            // cannot be told apart.
            string qualifiedMethodName = "::getCgiCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + qualifiedMethodName);

            // Each URL is checked before anything is compared or encoded.
            AssertUrl(url1);

            AssertUrl(url2);

            AssertUrl(url3);

            // Each URL is compared in its raw form with the current value, but sent in encoded
            // form.
            string result = string.Empty;

            // S700
            if (Url1 != url1)
            {
                // The URL is encoded, so a '&' or '=' inside it stays part of the value.
                result += "S700=" + HttpUtility.UrlEncode(url1) + "&";
            }

            // S800
            if (Url2 != url2)
            {
                // HttpUtility.UrlEncode turns reserved characters into lowercase %xx escapes, and
                // spaces into '+'. For example, "a?x=1&y=2" becomes "a%3fx%3d1%26y%3d2".
                result += "S800=" + HttpUtility.UrlEncode(url2) + "&";
            }

            // S900
            if (Url3 != url3)
            {
                // The third URL follows the same rule; each URL is sent on its own, so a call that
                // changes only Url3 gives just "S900=...&".
                result += "S900=" + HttpUtility.UrlEncode(url3) + "&";
            }

            // An empty result means all three URLs already match. Otherwise the pairs appear in
            // the order S700, S800, S900, each ending with '&'.
            return result;
        }
    }
}
