/*
 * Reads a streaming device's HTML status page and writes network and stream-URL changes back to it
 * as CGI name=value fragments. ProcessResponse acts only on responses whose request URI names the
 * status file. It scans the page for labelled fields in a fixed order and copies each value that
 * differs into inherited properties, then raises a property change. The two BuildCgiCommand
 * overloads go the other way: they compare requested settings with the same cached properties that
 * ProcessResponse fills and emit pairs only for values that differ. State is shared through
 * base-class properties and the inherited httpWebRequestClient field.
 */
namespace AudioStreamerLibrary.Devices
{
    using System;
    using System.Diagnostics;
    using System.Drawing.Design;
    using System.Linq;

    using CommonLibrary;
    using CommonLibrary.Devices;


    internal sealed class BarixHttpClientStreamingClient : BarixHttpClientDevice
    {
        /// <summary>
        /// Prefixes the verbose trace messages; the warning messages use EndpointDescription and a
        /// literal class name instead.
        /// </summary>
        private const string className = "BarixHttpClientStreamingClient";

        /// <summary>
        /// Form-field names for device settings. Wherever one is referenced below, it is the text
        /// placed before '=' in a CGI pair.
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
        private const string DYNAMIC_NAME_URL1 = "S700";
        private const string DYNAMIC_NAME_URL2 = "S800";
        private const string DYNAMIC_NAME_URL3 = "S900";
        private const string DYNAMIC_NAME_HTTP_PROXY_URL = "S1000";
        private const string DYNAMIC_NAME_UPDATE_URL = "S1100";
        private const string DYNAMIC_NAME_BARIMON_URL = "S1200";

        // Constructors

        public BarixHttpClientStreamingClient()
        {
            // The constructor only records a trace event; all device state comes from the base
            // class.
            string methodBase = "::BarixHttpClientStreamingClient()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.CONSTRUCTOR_HIGHEST_TRACE, className + methodBase);
        }

        protected override void ProcessResponse(string response)
        {
            string methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.PROCESSING_HIGHEST_TRACE, className + methodName);
            // Takes the URI of the request that produced this response, so the method can tell
            // which page it is handling; responses for any other URI fall through with no effect.
            string uri = httpWebRequestClient.Uri.ToString();
            if (uri.Contains(HttpStatusFileName))
            {
                // A body shorter than 100 characters is treated as an incomplete page. Because it
                // is that short, the Substring in the warning logs the whole body.
                if (response.Length < 100)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": response.Length < 100: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                string reFormed = "Network Settings:";
                // IndexOf returns -1 when the label is missing, so index becomes the label length
                // minus one. For example, 17 - 1 = 16 is less than 17, and the next test catches
                // that. The same pattern guards every later label.
                int index = response.IndexOf(reFormed) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find Network Settings field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "IP Address: ";
                // Searching from the end of the previous label forces the fields into page order:
                // IP Address must appear after Network Settings.
                index = response.IndexOf(reFormed, index) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find IP Address field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                int length = response.IndexOf(reFormed, index) - index;
                string ownIpAddress = response.Substring(index, length);
                reFormed = "Netmask: ";
                // The search resumes from the start of the IP value, so Netmask, Gateway and DHCP
                // Host Name must follow in that order.
                index = response.IndexOf(reFormed, index) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find Netmask field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                string netmask = response.Substring(index, length);
                reFormed = "Gateway: ";
                index = response.IndexOf(reFormed, index) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find Gateway field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                string ipGatewayAddress = response.Substring(index, length);
                reFormed = "DHCP Host Name: ";
                index = response.IndexOf(reFormed, index) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find DHCP Host Name field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                string dhcpHostName = response.Substring(index, length);
                reFormed = "Web Server Port: ";
                // This search starts at the beginning of the response, not at the previous field.
                // Web Server Port can therefore sit anywhere on the page.
                index = response.IndexOf(reFormed) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find Web Server Port field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                int webServerPort = 0;
                // TryParse's result is ignored. A port that does not parse leaves webServerPort at
                // 0, which the test before the WebServerPort assignment then rejects.
                Int32.TryParse(response.Substring(index, length), out webServerPort);
                reFormed = "URL 1: ";
                // URL 1 is also searched from the start of the page. URL 2 and URL 3 are then
                // searched from the start of the URL 1 value, so they must come after it.
                index = response.IndexOf(reFormed) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find URL 1 field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                string url1 = response.Substring(index, length);
                reFormed = "URL 2: ";
                index = response.IndexOf(reFormed, index) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find URL 2 field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                string url2 = response.Substring(index, length);
                reFormed = "URL 3: ";
                index = response.IndexOf(reFormed, index) + reFormed.Length;
                if (index < reFormed.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": can't find URL 3 field: " + response.Substring(0, Math.Min(100, response.Length)));
                    return;
                }
                reFormed = "<";
                length = response.IndexOf(reFormed, index) - index;
                string url3 = response.Substring(index, length);

                // Set only when a setter actually succeeds. A setter that throws is logged, leaves
                // its property unchanged and does not count, and the remaining properties are
                // still applied.
                bool changed = false;
                // These are string comparisons by value, so an identical reading leaves the
                // property alone and does not mark a change.
                if (OwnIpAddress != ownIpAddress) { try { OwnIpAddress = ownIpAddress; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                if (Netmask != netmask) { try { Netmask = netmask; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                if (IpGatewayAddress != ipGatewayAddress) { try { IpGatewayAddress = ipGatewayAddress; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                if (DhcpHostName != dhcpHostName) { try { DhcpHostName = dhcpHostName; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                // WebServerPort is replaced only when it differs, the parsed value is nonzero,
                // and the parsed value is not 80. A parsed 0 from an unreadable port field fails
                // this test and is not stored.
                if ((WebServerPort != webServerPort) && (webServerPort != 0) && (webServerPort != 80)) { try { WebServerPort = webServerPort; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                if (Url1 != url1) { try { Url1 = url1; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                if (Url2 != url2) { try { Url2 = url2; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }
                if (Url3 != url3) { try { Url3 = url3; changed = true; } catch (Exception ex) { Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.PROCESSING_WARNING, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + ex.Message); } }

                if (changed)
                {
                    // Logged at Critical level. The message shows the values after the updates, so
                    // any property whose setter threw still appears with its old value.
                    Debugging.TRACE_EVENT(TraceEventType.Critical, TraceEventId.PROCESSING_PRESSING_RESTART, EndpointDescription + ": BarixHttpClientStreamingClient" + methodName + ": " + "OwnIpAddress=" + OwnIpAddress + ", Netmask=" + Netmask + ", IpGatewayAddress=" + IpGatewayAddress + ", DhcpHostName=" + DhcpHostName + ", WebServerPort=" + WebServerPort.ToString() + ", Url1=" + Url1 + ", Url2=" + Url2 + ", Url3=" + Url3);
                }

                // Raised with no property name after every fully parsed status page, even when
                // nothing changed. The early returns above skip it.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Builds the network part of a CGI query from requested settings. A pair is added only
        /// where the request differs from the cached property, so an unchanged configuration yields
        /// an empty string.
        /// </summary>
        protected override string BuildCgiCommand(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, CommonLibrary.Devices.AddressConfigurationType dhcpConfiguration)
        {
            string methodName = "::BuildCgiCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.PROCESSING_HIGHEST_TRACE, className + methodName);
            // All four arguments are asserted before any cached value is compared or any pair is
            // built.
            AssertIpAddress(remoteIpAddress);
            AssertIpAddress(subnetMask);
            AssertDhcpHostName(deviceName);
            AssertIpAddress(ipGatewayAddress);
            string cgiCommand = string.Empty;
            // The device name is inserted as given, unlike the URLs in the other overload, which
            // are escaped.
            if (DhcpHostName != deviceName)
            {
                cgiCommand += DYNAMIC_NAME_DHCP_HOST_NAME + "=" + deviceName + "&";
            }
            if (Netmask != subnetMask)
            {
                string[] values = subnetMask.Split('.');
                cgiCommand += "N8B0=" + values[0] + "&";
                cgiCommand += "N8B1=" + values[1] + "&";
                cgiCommand += "N8B2=" + values[2] + "&";
                cgiCommand += "N8B3=" + values[3] + "&";
            }
            if (IpGatewayAddress != ipGatewayAddress)
            {
                // The gateway goes out as a single dotted value under I4, not split into octets.
                cgiCommand += "I4=" + ipGatewayAddress + "&";
            }
            if (DhcpConfiguration != dhcpConfiguration)
            {
                if (dhcpConfiguration == CommonLibrary.Devices.AddressConfigurationType.DHCP)
                {
                    cgiCommand += "I0=0.0.0.0&";
                }
                else if (dhcpConfiguration == CommonLibrary.Devices.AddressConfigurationType.Static)
                {
                    cgiCommand += "I0=" + remoteIpAddress + "&";
                }
            }
            else
            {
                // When the mode is unchanged, I0 is sent only under Static and only if the address
                // differs. Under unchanged DHCP, remoteIpAddress is not sent even when it differs
                // from OwnIpAddress.
                if (dhcpConfiguration == CommonLibrary.Devices.AddressConfigurationType.Static)
                {
                    if (OwnIpAddress != remoteIpAddress)
                    {
                        cgiCommand += "I0=" + remoteIpAddress + "&";
                    }
                }
            }
            // Every pair ends with '&', so a non-empty result carries a trailing '&'.
            return cgiCommand;
        }

        /// <summary>
        /// Builds a fragment with an S700/S800/S900 pair for each URL that differs from the cached
        /// one. An empty string means no change. Values are URL-encoded before they are
        /// concatenated.
        /// </summary>
        protected override string BuildCgiCommand(string url1, string url2, string url3)
        {
            string methodName = "::BuildCgiCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.PROCESSING_HIGHEST_TRACE, className + methodName);
            // All three URLs are asserted before any of them is compared with the cached values.
            AssertUrl(url1);
            AssertUrl(url2);
            AssertUrl(url3);
            string cgiCommand = string.Empty;
            if (Url1 != url1)
            {
                cgiCommand += DYNAMIC_NAME_URL1 + "=" + Uri.EscapeDataString(url1) + "&";
            }
            if (Url2 != url2)
            {
                cgiCommand += DYNAMIC_NAME_URL2 + "=" + Uri.EscapeDataString(url2) + "&";
            }
            if (Url3 != url3)
            {
                cgiCommand += DYNAMIC_NAME_URL3 + "=" + Uri.EscapeDataString(url3) + "&";
            }
            // As in the network overload, the fragment keeps a trailing '&' whenever at least one
            // URL changed.
            return cgiCommand;
        }
    }
}
