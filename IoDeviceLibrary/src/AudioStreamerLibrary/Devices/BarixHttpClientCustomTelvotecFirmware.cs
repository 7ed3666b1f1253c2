/*
 * Adapts an HTTP device client to one firmware's status page and configuration key names. The
 * constructor points the base class at this firmware's status file and web-server-port key.
 * ProcessResponse picks out replies to that file by the request URI, reads the network settings
 * table from the HTML text, and copies any differing values into the base class properties before
 * raising a property-change notification. BuildCgiCommand goes the other way, turning the three
 * stream URLs into key=value pairs, but only for URLs that differ from the stored ones. The
 * UpdateConfiguration overloads add tracing and otherwise leave all work to the base class.
 */
using System;
using CommonLibrary;
using CommonLibrary.Devices;
using System.Diagnostics;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// Holds no state of its own beyond constants; every value it reads or writes (Url1..Url3,
    /// OwnIpAddress, WebServerPort and the rest) lives in the base class.
    /// </summary>
    internal sealed class BarixHttpClientCustomTelvotecFirmware: BarixHttpClientDevice
    {
        #region Private Parameters

        /// <summary>
        /// Prefix for every trace message from this class; each method appends its own name to it.
        /// </summary>
        private const string className = "BarixHttpClientCustomTelvotecFirmware";

        #region Serial Port

        /// <summary>
        /// Configuration key names are used verbatim as the left side of key=value pairs; their
        /// text must match what the device expects, so they are not to be renamed or reformatted.
        /// </summary>
        private const string DYNAMIC_NAME_SERIAL_PORT_1_BAUD_RATE = "B81";
        private const string DYNAMIC_NAME_SERIAL_PORT_1_DATA_BITS = "80";
        private const string DYNAMIC_NAME_SERIAL_PORT_1_PARITY = "80";
        private const string DYNAMIC_NAME_SERIAL_PORT_1_STOP_BIT = "80";
        private const string DYNAMIC_NAME_SERIAL_PORT_1_FLOW_CONTROL = "82";

        #endregion

        private const string DYNAMIC_NAME_SYSLOG_ADDRESS = "I200";
        private const string DYNAMIC_NAME_DHCP_HOST_NAME = "S98";
        private const string DYNAMIC_NAME_WEB_SERVER_PORT = "W196";

        #region SNMP settings

        private const string DYNAMIC_NAME_SNMP_SYSTEM_NAME = "S205";
        private const string DYNAMIC_NAME_SNMP_SYSTEM_LOCATION = "S223";
        private const string DYNAMIC_NAME_SNMP_SYSTEM_CONTACT = "S241";

        #endregion

        private const string DYNAMIC_NAME_USE_SONIC_IP = "B198";
        private const string DYNAMIC_NAME_VOLUME = "B500";
        private const string DYNAMIC_NAME_AD_GAIN = "B501";
        private const string DYNAMIC_NAME_LOCAL_TCP_COMMAND_PORT = "W620";

        #region RTP settings

        /// <summary>
        /// Of all the keys in this class, only the six stream address and port keys below and the
        /// web server port key are referenced in this class.
        /// </summary>
        private const string DYNAMIC_NAME_INACTIVITY_TIMEOUT = "W523";
        private const string DYNAMIC_NAME_AUDIO_BUFFER_DELAY = "W525";
        private const string DYNAMIC_NAME_RTP_MODE = "B529";
        /// <summary>
        /// These three address/port pairs map one to one onto url1, url2 and url3 in
        /// BuildCgiCommand.
        /// </summary>
        private const string DYNAMIC_NAME_IP_ADDRESS_FOR_HIGH_PRIORITY_AUDIO = "I540";
        private const string DYNAMIC_NAME_UDP_PORT_FOR_HIGH_PRIORITY_AUDIO = "W544";
        private const string DYNAMIC_NAME_IP_ADDRESS_FOR_MEDIUM_PRIORITY_AUDIO = "I546";
        private const string DYNAMIC_NAME_UDP_PORT_FOR_MEDIUM_PRIORITY_AUDIO = "W550";
        private const string DYNAMIC_NAME_IP_ADDRESS_FOR_LOW_PRIORITY_AUDIO = "I552";
        private const string DYNAMIC_NAME_UDP_PORT_FOR_LOW_PRIORITY_AUDIO = "W556";
        private const string DYNAMIC_NAME_SERIAL_GATEWAY_TCP_LISTEN_PORT = "W608";

        #endregion

        #region FTP settings

        private const string DYNAMIC_NAME_FTP_SERVER_NAME = "S800";
        private const string DYNAMIC_NAME_FTP_LOGIN = "S850";
        private const string DYNAMIC_NAME_FTP_PASSWORD = "S870";
        private const string DYNAMIC_NAME_FTP_AUDIO_DIRECTORY = "S890";

        #endregion

        private const string DYNAMIC_NAME_TCP_CONTROL_INACTIVIY_TIMEOUT = "W958";

        /// <summary>
        /// ProcessResponse treats a reply as a status page only when the request URI contains this
        /// name, so it must match the page the base class actually requests.
        /// </summary>
        private const string BARIX_FILE_STATUS = "lradx_cfgstate.html";

        #endregion

        /// <summary>
        /// Sets the two firmware-specific names in the base class before any request is made, so
        /// they must be assigned here rather than later.
        /// </summary>
        public BarixHttpClientCustomTelvotecFirmware()
        {
            #region Debugging

            string MethodName = "::BarixHttpClientCustomTelvotecFirmware()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdNumber.TraceEventCallStack, className + MethodName);

            #endregion

            // ProcessResponse compares the request URI against this value to decide whether to
            // parse the reply.
            HttpStatusFileName = BARIX_FILE_STATUS;

            #region Emulate Exstreamer D

            // Gives the base class this firmware's key name for the web server port instead of its
            // default.
            DynamicNameWebServerPort = DYNAMIC_NAME_WEB_SERVER_PORT;
            
            #endregion
        }

        #region Base Class Override

        /// <summary>
        /// All three UpdateConfiguration overloads only trace the call and return whatever the
        /// matching base overload returns, so their behaviour is the base class behaviour.
        /// </summary>
        public override bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            #region Debugging

            string MethodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdNumber.TraceEventCallStack, className + MethodName);

            #endregion

            return base.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
        }

        public override bool UpdateConfiguration(string url1, string url2, string url3)
        {
            #region Debugging

            string MethodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdNumber.TraceEventCallStack, className + MethodName);

            #endregion

            return base.UpdateConfiguration(url1, url2, url3);
        }

        public override bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, string url1, string url2, string url3)
        {
            #region Debugging

            string MethodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdNumber.TraceEventCallStack, className + MethodName);

            #endregion

            return base.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration, webServerPort, url1, url2, url3);
        }

        /// <summary>
        /// Reads the network table from a status page reply. The fields are searched in a fixed
        /// order, each after the end of the previous match, and the first missing field logs a
        /// warning and stops, leaving every property unchanged. Only when all five fields are found
        /// are the properties compared, updated and signalled.
        /// </summary>
        protected override void ProcessResponse(string response)
        {
            #region Debugging

            string MethodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdNumber.TraceEventCallStack, className + MethodName);

            #endregion

            // The request URI, not the response body, decides whether this reply belongs to the
            // status page; replies to any other request are ignored by this override.
            string s = httpWebRequestClient.Uri.ToString();

            bool status =
            //server is present and ready to get a command
                s.Contains(HttpStatusFileName);
            if (status)
            {
                #region Debugging

                Debugging.TRACE_EVENT(TraceEventType.Critical, EventIdNumber.TraceEvent_StatusFileReceived, className + MethodName + ":" + Environment.NewLine + response);

                #endregion

                #region Variables

                string string_search_cycle;
                int start_index_search_cycle;

                #region Network

                string str_own_ip_address = string.Empty;
                string str_netmask = string.Empty;
                string str_gateway_ip_address = string.Empty;
                string str_dhcp_host_name = string.Empty;
                
                // Stays 0 when the port text is not a valid integer, because TryParse writes 0 on
                // failure.
                int num_web_srever_port = 0;

                #endregion

                #endregion

                // A reply under 100 characters is logged and skipped; the log shows the whole
                // short reply, since Math.Min caps the substring at its length.
                if (response.Length < 100)
                {
                    #region Debugging

                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": response.Length < 100: " + response.Substring(0, Math.Min(100, response.Length)));

                    #endregion
                }
                else
                {
                    #region Network Settings

                    //network settings should appear after network settings string in response

                    string_search_cycle = "NETWORK SETTINGS";
                    // IndexOf returns -1 when the marker is absent, so the result is then one less
                    // than the marker length. For "NETWORK SETTINGS" (16 characters) a miss gives
                    // -1 + 16 = 15, while a match at index 0 gives 16; the test below relies on
                    // this.
                    start_index_search_cycle = response.IndexOf(string_search_cycle) + string_search_cycle.Length;
                    // The same less-than-marker-length test is used after every search below to
                    // tell a miss from a hit.
                    if (start_index_search_cycle < string_search_cycle.Length)
                    {
                        #region Debugging

                        Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": can't find Network Settings field: " + response.Substring(0, Math.Min(100, response.Length)));

                        #endregion
                    }
                    else
                    {
                        // Markers include the exact CR LF and two tabs before the cell tag, so any
                        // change to the page's whitespace makes the field unfindable.
                        string_search_cycle = "IP Address\r\n\t\t<td>";
                        start_index_search_cycle = response.IndexOf(string_search_cycle, start_index_search_cycle) + string_search_cycle.Length;
                        if (start_index_search_cycle < string_search_cycle.Length)
                        {
                            #region Debugging

                            Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": can't find IP Address field: " + response.Substring(0, Math.Min(100, response.Length)));

                            #endregion
                        }
                        else
                        {
                            string_search_cycle = "\r\n";
                            int length = response.IndexOf(string_search_cycle, start_index_search_cycle) - start_index_search_cycle;
                            str_own_ip_address = response.Substring(start_index_search_cycle, length);

                            string_search_cycle = "Netmask\r\n\t\t<td>";
                            start_index_search_cycle = response.IndexOf(string_search_cycle, start_index_search_cycle) + string_search_cycle.Length;
                            if (start_index_search_cycle < string_search_cycle.Length)
                            {
                                #region Debugging

                                Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": can't find Netmask field: " + response.Substring(0, Math.Min(100, response.Length)));

                                #endregion
                            }
                            else
                            {
                                string_search_cycle = "\r\n";
                                length = response.IndexOf(string_search_cycle, start_index_search_cycle) - start_index_search_cycle;
                                str_netmask = response.Substring(start_index_search_cycle, length);

                                string_search_cycle = "Gateway IP Address\r\n\t\t<td>";
                                start_index_search_cycle = response.IndexOf(string_search_cycle, start_index_search_cycle) + string_search_cycle.Length;
                                if (start_index_search_cycle < string_search_cycle.Length)
                                {
                                    #region Debugging

                                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": can't find Gateway field: " + response.Substring(0, Math.Min(100, response.Length)));

                                    #endregion
                                }
                                else
                                {
                                    // Gateway and host name values end at a tab followed by CR LF,
                                    // unlike the other fields, which end at a bare CR LF.
                                    string_search_cycle = "\t\r\n";
                                    length = response.IndexOf(string_search_cycle, start_index_search_cycle) - start_index_search_cycle;
                                    str_gateway_ip_address = response.Substring(start_index_search_cycle, length);

                                    // This marker has a space inside the cell tag, so it matches
                                    // only that exact spelling.
                                    string_search_cycle = "DHCP Host Name\r\n\t\t<td >";
                                    start_index_search_cycle = response.IndexOf(string_search_cycle, start_index_search_cycle) + string_search_cycle.Length;
                                    if (start_index_search_cycle < string_search_cycle.Length)
                                    {
                                        #region Debugging

                                        Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": can't find DHCP Host Name field: " + response.Substring(0, Math.Min(100, response.Length)));

                                        #endregion
                                    }
                                    else
                                    {
                                        string_search_cycle = "\t\r\n";
                                        length = response.IndexOf(string_search_cycle, start_index_search_cycle) - start_index_search_cycle;
                                        str_dhcp_host_name = response.Substring(start_index_search_cycle, length);

                                        string_search_cycle = "Web Server Port\r\n\t\t<td>";
                                        // Unlike the earlier searches, this one has no start index
                                        // and scans the whole response from the beginning, so the
                                        // first web server port marker anywhere in the page is
                                        // used.
                                        start_index_search_cycle = response.IndexOf(string_search_cycle) + string_search_cycle.Length;
                                        if (start_index_search_cycle < string_search_cycle.Length)
                                        {
                                            #region Debugging

                                            Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": can't find Web Server Port field: " + response.Substring(0, Math.Min(100, response.Length)));

                                            #endregion
                                        }
                                        else
                                        {
                                            string_search_cycle = "\r\n";
                                            length = response.IndexOf(string_search_cycle, start_index_search_cycle) - start_index_search_cycle;
                                            // The parse result is ignored; a non-numeric value
                                            // leaves the port at 0, which is then compared and
                                            // stored like any other value.
                                            Int32.TryParse(response.Substring(start_index_search_cycle, length), out num_web_srever_port);

                                            #region Check Changes

                                            // Set only by assignments that complete without
                                            // throwing, so it reports whether at least one
                                            // property actually took a new value.
                                            bool observableChanged = false;

                                            #region Network

                                            // Each property is compared and assigned separately,
                                            // so an unchanged value is not rewritten and a failure
                                            // in one setter does not stop the others.
                                            if (OwnIpAddress != str_own_ip_address)
                                            {
                                                // An exception from a setter is logged as a warning
                                                // and the loop of checks moves on; observableChanged
                                                // stays unchanged for that property.
                                                try
                                                {
                                                    OwnIpAddress = str_own_ip_address;

                                                    observableChanged = true;
                                                }
                                                catch (Exception error)
                                                {
                                                    #region Debugging

                                                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": " + error.Message);

                                                    #endregion
                                                }
                                            }
                                            if (Netmask != str_netmask)
                                            {
                                                try
                                                {
                                                    Netmask    = str_netmask;

                                                    observableChanged = true;
                                                }
                                                catch (Exception error)
                                                {
                                                    #region Debugging

                                                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": " + error.Message);

                                                    #endregion
                                                }
                                            }
                                            if (IpGatewayAddress != str_gateway_ip_address)
                                            {
                                                try
                                                {
                                                    IpGatewayAddress = str_gateway_ip_address;

                                                    observableChanged = true;
                                                }
                                                catch (Exception error)
                                                {
                                                    #region Debugging

                                                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": " + error.Message);

                                                    #endregion
                                                }
                                            }
                                            if (DhcpHostName != str_dhcp_host_name)
                                            {
                                                try
                                                {
                                                    DhcpHostName = str_dhcp_host_name;

                                                    observableChanged = true;
                                                }
                                                catch (Exception error)
                                                {
                                                    #region Debugging

                                                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": " + error.Message);

                                                    #endregion
                                                }
                                            }
                                            if (WebServerPort != num_web_srever_port)
                                            {
                                                try
                                                {
                                                    WebServerPort = num_web_srever_port;

                                                    observableChanged = true;
                                                }
                                                catch (Exception error)
                                                {
                                                    #region Debugging

                                                    Debugging.TRACE_EVENT(TraceEventType.Warning, EventIdNumber.TraceEventWarning, EndpointDescription + ": " + className + MethodName + ": " + error.Message);

                                                    #endregion
                                                }
                                            }

                                            #endregion

                                            // The trace lists all current values, including the
                                            // three URLs, which this method does not change.
                                            if (observableChanged)
                                            {
                                                #region Debugging

                                                Debugging.TRACE_EVENT(TraceEventType.Critical, EventIdNumber.TraceEvent_ObservableChanged, EndpointDescription + ": " + className + MethodName +
                                                    ": OwnIpAddress=" + OwnIpAddress + ", Netmask=" + Netmask + ", IpGatewayAddress=" + IpGatewayAddress + ", DhcpHostName=" + DhcpHostName + ", WebServerPort=" + WebServerPort.ToString() + 
                                                    ", Url1=" + Url1 + ", Url2=" + Url2 + ", Url3=" + Url3);

                                                #endregion
                                            }

                                            #endregion

                                            // new values should always be signalled
                                            // since webserver page is refreshed only on
                                            // connection-wide variables change
                                            OnPropertyChanged(null);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    #endregion
                }
            }
        }

        /// <summary>
        /// Builds the request text for changing stream URLs. Each URL is compared with the stored
        /// one, and only changed URLs add text, so unchanged input yields an empty string. A
        /// changed URL of the form host:port adds an address pair and a port pair, each ended by
        /// SEPARATOR_POST. An empty URL adds the empty-value constants instead.
        /// </summary>
        protected override string BuildCgiCommand(string url1, string url2, string url3)
        {
            #region Debugging

            string MethodName = "::BuildCgiCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIdNumber.TraceEventCallStack, className + MethodName);

            #endregion

            // All three URLs go through AssertUrl before any of them is compared or split.
            AssertUrl(url1);
            AssertUrl(url2);
            AssertUrl(url3);

            // Grows by one address/port group per changed URL, in the order url1, url2, url3.
            string command = string.Empty;

            // Url1 is the currently stored value; an equal url1 contributes nothing to the
            // command.
            if (Url1 != url1)
            {
                string[] temp = url1.Split(new char[] { ':' });
                if ((temp != null) && (temp.Length == 2))
                {
                    command += DYNAMIC_NAME_IP_ADDRESS_FOR_HIGH_PRIORITY_AUDIO + "=" + temp[0] + SEPARATOR_PARAMETER + DYNAMIC_NAME_UDP_PORT_FOR_HIGH_PRIORITY_AUDIO + "=" + temp[1] + SEPARATOR_POST;
                }
                else
                    if (url1 == string.Empty)
                    {
                        // An empty URL clears the stream by sending the base class's empty address
                        // and empty port values rather than omitting the pair.
                        command += DYNAMIC_NAME_IP_ADDRESS_FOR_HIGH_PRIORITY_AUDIO + "=" + IP_ADDRESS_EMPTY + SEPARATOR_PARAMETER + DYNAMIC_NAME_UDP_PORT_FOR_HIGH_PRIORITY_AUDIO + "=" + UDP_PORT_BIT_VALUE_EMPTY + SEPARATOR_POST;
                    }
                    else
                    {
                        #region Debugging

                        // A changed URL that is neither host:port nor empty is logged and skipped,
                        // so the other URLs still produce their parts.
                        Debugging.TRACE_EVENT(TraceEventType.Error, EventIdNumber.TraceEventError, EndpointDescription + ": " + className + MethodName + ": temp == null || temp.Length != 2");

                        #endregion
                    }
            }

            // Same rules as url1, applied to the second address and port keys.
            if (Url2 != url2)
            {
                string[] temp = url2.Split(new char[] { ':' });
                if ((temp != null) && (temp.Length == 2))
                {
                    command += DYNAMIC_NAME_IP_ADDRESS_FOR_MEDIUM_PRIORITY_AUDIO + "=" + temp[0] + SEPARATOR_PARAMETER + DYNAMIC_NAME_UDP_PORT_FOR_MEDIUM_PRIORITY_AUDIO + "=" + temp[1] + SEPARATOR_POST;
                }
                else
                    if (url2 == string.Empty)
                    {
                        command += DYNAMIC_NAME_IP_ADDRESS_FOR_MEDIUM_PRIORITY_AUDIO + "=" + IP_ADDRESS_EMPTY + SEPARATOR_PARAMETER + DYNAMIC_NAME_UDP_PORT_FOR_MEDIUM_PRIORITY_AUDIO + "=" + UDP_PORT_BIT_VALUE_EMPTY + SEPARATOR_POST;
                    }
                    else
                    {
                        #region Debugging

                        Debugging.TRACE_EVENT(TraceEventType.Error, EventIdNumber.TraceEventError, EndpointDescription + ": " + className + MethodName + ": temp == null || temp.Length != 2");

                        #endregion
                    }
            }

            // Same rules as url1, applied to the third address and port keys.
            if (Url3 != url3)
            {
                string[] temp = url3.Split(new char[] { ':' });
                if ((temp != null) && (temp.Length == 2))
                {
                    command += DYNAMIC_NAME_IP_ADDRESS_FOR_LOW_PRIORITY_AUDIO + "=" + temp[0] + SEPARATOR_PARAMETER + DYNAMIC_NAME_UDP_PORT_FOR_LOW_PRIORITY_AUDIO + "=" + temp[1] + SEPARATOR_POST;
                }
                else
                    if (url3 == string.Empty)
                    {
                        command += DYNAMIC_NAME_IP_ADDRESS_FOR_LOW_PRIORITY_AUDIO + "=" + IP_ADDRESS_EMPTY + SEPARATOR_PARAMETER + DYNAMIC_NAME_UDP_PORT_FOR_LOW_PRIORITY_AUDIO + "=" + UDP_PORT_BIT_VALUE_EMPTY + SEPARATOR_POST;
                    }
                    else
                    {
                        #region Debugging

                        Debugging.TRACE_EVENT(TraceEventType.Error, EventIdNumber.TraceEventError, EndpointDescription + ": " + className + MethodName + ": temp == null || temp.Length != 2");

                        #endregion
                    }
            }

            // May be empty when no URL changed or every changed URL was malformed.
            return command;
        }

        #endregion
    }
}
