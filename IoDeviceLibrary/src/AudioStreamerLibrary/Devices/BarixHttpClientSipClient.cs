/*
 * Gives SIP client firmware its own behaviour on top of BarixHttpClientDevice by overriding its
 * update, response and CGI-building methods. The three UpdateConfiguration overloads write a trace
 * event and then throw NotImplementedException, so nothing is written through them. The two
 * BuildCgiCommand overloads compare the requested values with cached properties this class does
 * not declare (DhcpHostName, Netmask, IpGatewayAddress, DhcpConfiguration, OwnIpAddress, Url1 to
 * Url3). They emit name=value pairs only for values that differ. ProcessResponse checks the URI of
 * the request client to spot status page replies, but it changes no state.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using System;
using System.Diagnostics;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// HTTP configuration client for SIP client firmware. It reads settings but does not write
    /// them: every UpdateConfiguration overload throws.
    /// </summary>
    internal sealed class BarixHttpClientSipClient : BarixHttpClientDevice
    {
        #region Constructors

        /// <summary>
        /// Does no work beyond the base constructor and a verbose trace event.
        /// </summary>
        public BarixHttpClientSipClient()
            : base()
        {
            // The method tag is joined to className so the trace reads as
            // "BarixHttpClientSipClient::BarixHttpClientSipClient()".
            string m = "::BarixHttpClientSipClient()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);
        }

        #endregion

        #region Class Constants

        /// <summary>
        /// Used as the prefix of every trace message and exception message in this class, so it
        /// must match the class name for logs to be searchable.
        /// </summary>
        private const string className = "BarixHttpClientSipClient";

        /// <summary>
        /// Field names used in the form queries that this device reads and writes. Within this
        /// class only DYNAMIC_NAME_DHCP_HOST_NAME and the three URL names are referenced. The
        /// literals are sent as they stand and must not be changed.
        /// </summary>
        private const string DYNAMIC_NAME_IFMODE0 = "B80";
        private const string DYNAMIC_NAME_BAUDRATE0 = "B81";
        private const string DYNAMIC_NAME_FLOWCONTROL0 = "B82";
        private const string DYNAMIC_NAME_GATEWAYDSTIP = "I88";
        private const string DYNAMIC_NAME_GATEWAYPORT = "W92";
        private const string DYNAMIC_NAME_BOOTTARGET = "W94";
        private const string DYNAMIC_NAME_SECURITY_SETTINGS = "B97";
        private const string DYNAMIC_NAME_DHCP_HOST_NAME = "S98";
        private const string DYNAMIC_NAME_VERSION_MAJOR = "B116";
        private const string DYNAMIC_NAME_VERSION_MINOR = "B117";
        private const string DYNAMIC_NAME_SETUPEX_LENGTH = "W120";
        private const string DYNAMIC_NAME_PASSWORD_LEVEL_0 = "S122";
        private const string DYNAMIC_NAME_PASSWORD_LEVEL_1 = "S130";
        private const string DYNAMIC_NAME_PASSWORD_LEVEL_2 = "S138";
        private const string DYNAMIC_NAME_PASSWORD_LEVEL_3 = "S146";
        private const string DYNAMIC_NAME_PASSWORD_LEVEL_4 = "S154";
        private const string DYNAMIC_NAME_PASSWORD_LEVEL_5 = "S163";
        private const string DYNAMIC_NAME_PRIORITY_VOLUME_CONTROL = "B240";
        private const string DYNAMIC_NAME_MINIMUM_VOLUME = "B241";
        private const string DYNAMIC_NAME_MAXIMUM_VOLUME = "B242";
        private const string DYNAMIC_NAME_PRIORITY_VOLUME = "B243";
        private const string DYNAMIC_NAME_VOLUME = "B244";
        private const string DYNAMIC_NAME_BALANCE = "B245";
        private const string DYNAMIC_NAME_BASS = "B246";
        private const string DYNAMIC_NAME_TREBLE = "B247";
        private const string DYNAMIC_NAME_A_D_GAIN = "B249";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_01 = "B252";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_02 = "B253";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_03 = "B254";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_04 = "B255";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_05 = "B256";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_06 = "B257";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_07 = "B258";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_08 = "B259";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_09 = "B260";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_10 = "B261";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_11 = "B262";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_12 = "B263";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_13 = "B264";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_14 = "B265";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_15 = "B266";
        private const string DYNAMIC_NAME_RELAY_FUNCTION_16 = "B267";
        private const string DYNAMIC_NAME_RESET_BUTTON_FUNCTION = "B276";
        private const string DYNAMIC_NAME_MEDIA_CONFIGURATION = "B277";
        private const string DYNAMIC_NAME_REMOTE_UPDATE_FILE_VERSION = "W278";
        private const string DYNAMIC_NAME_USB_SERIAL_NUMBER = "W285";
        private const string DYNAMIC_NAME_RTP_PRIORITY_PORT = "W289";
        private const string DYNAMIC_NAME_PRIORITY_BUFFER_LEVEL = "W291";
        private const string DYNAMIC_NAME_CHANNEL_NUMBER = "W293";
        private const string DYNAMIC_NAME_URL1_PLAYLIST_POSITION = "W295";
        private const string DYNAMIC_NAME_URL2_PLAYLIST_POSITION = "W297";
        private const string DYNAMIC_NAME_URL3_PLAYLIST_POSITION = "W299";
        private const string DYNAMIC_NAME_URL1_FLAGS = "B301";
        private const string DYNAMIC_NAME_URL2_FLAGS = "B302";
        private const string DYNAMIC_NAME_URL3_FLAGS = "B303";
        private const string DYNAMIC_NAME_IR_SOURCE = "B497";
        private const string DYNAMIC_NAME_SERIAL_PORT_USAGE = "B498";
        private const string DYNAMIC_NAME_UDP_COMMAND_PORT = "W503";
        private const string DYNAMIC_NAME_TCP_COMMAND_PORT = "W505";
        private const string DYNAMIC_NAME_TCP_COMMAND_PORT_TIMEOUT = "W507";
        private const string DYNAMIC_NAME_RTP_LATENCY = "W509";
        private const string DYNAMIC_NAME_PRESET = "W515";
        private const string DYNAMIC_NAME_USER_AGENT = "S517";
        private const string DYNAMIC_NAME_TRIGGERED_PLAYLIST = "S570";
        private const string DYNAMIC_NAME_VOLUME_OFFSET = "B677";
        private const string DYNAMIC_NAME_DECODING_SPEED_CORRECTION = "i680";
        private const string DYNAMIC_NAME_MAXIMUM_BITRATE = "W682";
        private const string DYNAMIC_NAME_UDP_REPORTING_PORT = "W684";
        private const string DYNAMIC_NAME_SNMP_TARGET_TRAP_IP_ADDRESS = "I686";
        private const string DYNAMIC_NAME_UPDATE_PERIOD = "W690";
        private const string DYNAMIC_NAME_BARIMON_PERIOD = "W692";
        private const string DYNAMIC_NAME_STREAM_CHECK_PERIOD = "W694";
        private const string DYNAMIC_NAME_STREAM_MAX_CHECK_PERIOD = "W696";
        /// <summary>
        /// The three URL fields are used by the URL overload of BuildCgiCommand, each paired with
        /// the matching cached Url1, Url2 or Url3 property.
        /// </summary>
        private const string DYNAMIC_NAME_URL1 = "S700";
        private const string DYNAMIC_NAME_URL2 = "S800";
        private const string DYNAMIC_NAME_URL3 = "S900";
        private const string DYNAMIC_NAME_HTTP_PROXY_URL = "S1000";
        private const string DYNAMIC_NAME_UPDATE_URL = "S1100";
        private const string DYNAMIC_NAME_BARIMON_URL = "S1200";

        #endregion // Class Constants

        #region Methods

        /// <summary>
        /// Not supported for this firmware. The method always throws.
        /// </summary>
        public override bool UpdateConfiguration(string url1, string url2, string url3)
        {
            // The same tag is shared by all three overloads, so traces and exception messages do
            // not show which overload was called.
            string m = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // The throw comes right after tracing, so the bool return is never reached. Callers
            // must catch NotImplementedException rather than test a false result.
            throw new NotImplementedException(className + m);
        }

        /// <summary>
        /// Not supported for this firmware. The method always throws.
        /// </summary>
        public override bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            string m = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // Nothing is validated before the throw, so even invalid addresses produce
            // NotImplementedException rather than an assertion failure.
            throw new NotImplementedException(className + m);
        }

        /// <summary>
        /// Not supported for this firmware. The method always throws.
        /// </summary>
        public override bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration,
            int webServerPort, string url1, string url2, string url3)
        {
            string m = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // webServerPort and the URLs are ignored as well. This overload fails in the same way
            // as the other two.
            throw new NotImplementedException(className + m);
        }

        #endregion // Methods

        #region Internal

        /// <summary>
        /// Status page responses are recognised by the request URI. Their contents are not parsed,
        /// so the cached settings are not refreshed from them.
        /// </summary>
        protected override void ProcessResponse(string response)
        {
            string m = "::ProcessResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // The response text does not say which page it came from, so the URI of the request
            // that produced it is used to identify the page.
            string uri = httpWebRequestClient.Uri.ToString();
            // A plain substring test, so any URI containing HttpStatusFileName anywhere, including
            // in a query string, takes this branch.
            if (uri.Contains(HttpStatusFileName))
            {
            }
        }

        #endregion // Internal

        #region Private

        /// <summary>
        /// Builds a CGI query from only the fields that differ from the cached values. Each pair
        /// ends with '&amp;', and an empty string means nothing changed. The assertions run before
        /// any comparison.
        /// </summary>
        protected override string BuildCgiCommand(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            string m = "::getCgiCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // The asserts run before any comparison, so invalid input is rejected even when it
            // equals the cached value.
            AssertIpAddress(remoteIpAddress);
            AssertIpAddress(subnetMask);
            AssertDhcpHostName(deviceName);
            AssertIpAddress(ipGatewayAddress);

            // Pairs are appended in a fixed order: host name, netmask, gateway, then own address.
            // Each pair keeps its trailing '&', and callers receive the string unchanged.
            string cgiCommand = String.Empty;
            
            // This is an ordinal string comparison, so a name that differs only in letter case
            // still counts as a change.
            if (DhcpHostName != deviceName)
                cgiCommand += DYNAMIC_NAME_DHCP_HOST_NAME + "=" + deviceName + "&";

            if (Netmask != subnetMask)
            {
                string[] subnetComponents = subnetMask.Split('.');
                cgiCommand += "N8B0=" + subnetComponents[0] + "&";
                cgiCommand += "N8B1=" + subnetComponents[1] + "&";
                cgiCommand += "N8B2=" + subnetComponents[2] + "&";
                cgiCommand += "N8B3=" + subnetComponents[3] + "&";
            }

            // The gateway is sent whole as one I4 pair, not split into octets like the netmask.
            if (IpGatewayAddress != ipGatewayAddress)
                cgiCommand += "I4=" + ipGatewayAddress + "&";

            // When the addressing mode changes, the own-address pair is decided by the new mode
            // alone, even if remoteIpAddress already equals OwnIpAddress.
            if (DhcpConfiguration != dhcpConfiguration)
            {
                if (dhcpConfiguration == AddressConfigurationType.DHCP)
                    cgiCommand += "I0=0.0.0.0&";
                else if (dhcpConfiguration == AddressConfigurationType.Static)
                    cgiCommand += "I0=" + remoteIpAddress + "&";
            }
            else
            {
                // No change
                if (dhcpConfiguration == AddressConfigurationType.Static)
                    if (OwnIpAddress != remoteIpAddress)
                        cgiCommand += "I0=" + remoteIpAddress + "&";
            }

            return cgiCommand;
        }

        /// <summary>
        /// Only changed URLs are included. Values are URL-encoded before they are appended.
        /// </summary>
        protected override string BuildCgiCommand(string url1, string url2, string url3)
        {
            string m = "::getCgiCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // All three URLs are asserted before any comparison, so one invalid URL rejects the
            // whole request even if the other two changed.
            AssertUrl(url1);
            AssertUrl(url2);
            AssertUrl(url3);

            string cgiCommand = String.Empty;
            
            // The comparison uses the raw string while the appended value is escaped, so the
            // cached Url1 is assumed to hold unescaped text.
            if (Url1 != url1)
                cgiCommand += DYNAMIC_NAME_URL1 + "=" + Uri.EscapeDataString(url1) + "&";

            if (Url2 != url2)
                cgiCommand += DYNAMIC_NAME_URL2 + "=" + Uri.EscapeDataString(url2) + "&";

            if (Url3 != url3)
                cgiCommand += DYNAMIC_NAME_URL3 + "=" + Uri.EscapeDataString(url3) + "&";

            // Contains between zero and three pairs, in URL1, URL2, URL3 order, each ending in
            // '&'. An unchanged set returns an empty string.
            return cgiCommand;
        }

        #endregion // Private
    }
}
