/*
 * Base for the Barix HTTP configuration clients: it holds validated network settings and sends
 * every request through sendRequest. sendRequest builds the URL from RemoteEndPoint and a page
 * path and runs one GET on a pool thread through HttpWebRequestClient. The body goes to the
 * subclass's ProcessResponse, and a failure raises HttpWebRequestError. Writes go through
 * sendSetup, which sends the subclass-built CGI pairs to setup.cgi and sends nothing when there
 * are none. Close and Dispose abort the newest request, and after Dispose any late body is
 * dropped.
 */
namespace AudioStreamerLibrary.Devices
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Threading;

    using CommonLibrary;
    using CommonLibrary.BaseTypes;
    using CommonLibrary.Devices;

    /// <summary>
    /// Base of the Barix HTTP configuration clients. It reads the firmware's status page, keeps the
    /// network settings parsed from it, and writes changed settings as "name=value&amp;" pairs to the
    /// device's setup CGI. The firmware clients give the status page name, parse the page and
    /// build the CGI pairs.
    /// </summary>
    internal abstract class BarixHttpClientDevice : IBarixHttpClientDevice
    {
        private const string className = "BarixHttpClientDevice";

        /// <summary>
        /// Separator between the pairs of one setting and at the end of each setting.
        /// </summary>
        protected const string SEPARATOR_PARAMETER = "&";
        /// <summary>
        /// Both separators are "&amp;", so every pair ends with "&amp;", the last one included: for
        /// example "I4=value&amp;".
        /// </summary>
        protected const string SEPARATOR_POST = "&";

        /// <summary>
        /// Values that clear a priority stream destination.
        /// </summary>
        protected const string IP_ADDRESS_EMPTY = "0.0.0.0";
        protected const string UDP_PORT_BIT_VALUE_EMPTY = "0";

        /// <summary>
        /// The CGI that takes the settings, and the page the device shows after it applied them.
        /// </summary>
        protected const string HTTP_SETUP_CGI = "setup.cgi";
        protected const string HTTP_RESET_PAGE = "reset.cgi";
        /// <summary>
        /// Default for HttpStatusFileName; the protected setter lets a firmware client point
        /// GetStatusPage at another page.
        /// </summary>
        private const string HTTP_STATUS_FILE_NAME = "status.html";

        /// <summary>
        /// Enforced by AssertDhcpHostName and AssertUrl, which throw for longer strings.
        /// </summary>
        private const int DHCP_HOST_NAME_MAXIMUM_LENGTH = 15;
        private const int URL_MAXIMUM_LENGTH = 97;
        /// <summary>
        /// Milliseconds, used both as the request timeout and as the read/write timeout.
        /// </summary>
        private const int HTTP_REQUEST_TIMEOUT = 5000;

        /// <summary>
        /// Backing fields written only after the property setters' checks pass, so a rejected value
        /// leaves the previous one in place.
        /// </summary>
        private string ownIpAddress;
        private string netmask;
        private string ipGatewayAddress;
        private string dhcpHostName;
        private int webServerPort;
        private string url1;
        private string url2;
        private string url3;
        /// <summary>
        /// Set once by Dispose; the response callback checks it before processing a body.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The request last sent; ProcessResponse reads its address to tell the pages apart.
        /// </summary>
        protected HttpWebRequestClient httpWebRequestClient;

        public event PropertyChangedEventHandler PropertyChanged;

        public event ErrorEventHandler HttpWebRequestError;

        protected BarixHttpClientDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::BarixHttpClientDevice()");

            RemoteEndPoint = new NetworkDeviceEndPoint();
            HttpStatusFileName = HTTP_STATUS_FILE_NAME;
            // Default CGI name of the web server port; used by SetWebServerPort and by the full
            // UpdateConfiguration.
            DynamicNameWebServerPort = "W196";
            DhcpConfiguration = AddressConfigurationType.unknown;
            // Gives the field a value before any real request, so code reading its Uri finds one
            // from the start.
            httpWebRequestClient = new HttpWebRequestClient(new Uri("http://127.0.0.1/"));
        }

        #region Properties

        /// <summary>
        /// Status page that GetStatusPage reads.
        /// </summary>
        protected string HttpStatusFileName { get; set; }

        /// <summary>
        /// CGI name of the web server port setting.
        /// </summary>
        protected string DynamicNameWebServerPort { get; set; }

        protected string EndpointDescription
        {
            // Empty instead of throwing when no endpoint is set.
            get { return RemoteEndPoint == null ? string.Empty : RemoteEndPoint.ToString(); }
        }

        public NetworkDeviceEndPoint RemoteEndPoint { get; set; }

        public AddressConfigurationType DhcpConfiguration { get; protected set; }

        public string DhcpHostName
        {
            get { return dhcpHostName; }
            set { AssertDhcpHostName(value); dhcpHostName = value; }
        }

        public string OwnIpAddress
        {
            get { return ownIpAddress; }
            set { AssertIpAddress(value); ownIpAddress = value; }
        }

        public string IpGatewayAddress
        {
            get { return ipGatewayAddress; }
            set { AssertIpAddress(value); ipGatewayAddress = value; }
        }

        public string Netmask
        {
            get { return netmask; }
            set { AssertIpAddress(value); netmask = value; }
        }

        public int WebServerPort
        {
            get { return webServerPort; }
            set
            {
                // Accepts 0 through 65535; for example -1 or 65536 throw
                // ArgumentOutOfRangeException.
                if (value < 0 || value > IPEndPoint.MaxPort)
                {
                    throw new ArgumentOutOfRangeException("WebServerPort", value.ToString());
                }
                webServerPort = value;
            }
        }

        public string Url1
        {
            get { return url1; }
            // Only null and length are checked, so an empty URL is accepted.
            set { AssertUrl(value); url1 = value; }
        }

        public string Url2
        {
            get { return url2; }
            set { AssertUrl(value); url2 = value; }
        }

        public string Url3
        {
            get { return url3; }
            set { AssertUrl(value); url3 = value; }
        }

        #endregion

        #region Configuration

        public virtual bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::UpdateConfiguration");

            // Returns false and sends nothing when the subclass builds no pairs; the base builders
            // always return empty.
            return sendSetup(BuildCgiCommand(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration));
        }

        public virtual bool UpdateConfiguration(string url1, string url2, string url3)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::UpdateConfiguration");

            return sendSetup(BuildCgiCommand(url1, url2, url3));
        }

        public virtual bool UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort,
                                                string url1, string url2, string url3)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::UpdateConfiguration");

            string command = BuildCgiCommand(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
            // Compared with the port read from the device, so the port pair is added only on a
            // change. For example, with no other changes and 8080 against 80, the command is
            // "W196=8080&" and true is returned.
            if (webServerPort != WebServerPort)
            {
                command += DynamicNameWebServerPort + "=" + webServerPort.ToString() + SEPARATOR_POST;
            }
            // Network pairs come first, then the port pair, then the URL pairs, all joined into
            // one request so one setup call applies them together.
            command += BuildCgiCommand(url1, url2, url3);

            return sendSetup(command);
        }

        /// <summary>
        /// Builds the pairs for the network settings that differ from the ones read from the
        /// device. An empty string means nothing changed.
        /// </summary>
        protected virtual string BuildCgiCommand(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            // Without an override this returns empty, so the caller sends nothing.
            return string.Empty;
        }

        /// <summary>
        /// Builds the pairs for the stream sources that differ from the ones read from the device.
        /// </summary>
        protected virtual string BuildCgiCommand(string url1, string url2, string url3)
        {
            return string.Empty;
        }

        /// <summary>
        /// Handles the body of a page read from the device; httpWebRequestClient.Uri names the
        /// page.
        /// </summary>
        protected abstract void ProcessResponse(string response);

        #endregion

        #region Device Commands

        public void Reset()
        {
            // The reset page's body also reaches ProcessResponse, with httpWebRequestClient naming
            // reset.cgi.
            sendRequest(HTTP_RESET_PAGE);
        }

        public void GetStatusPage()
        {
            sendRequest(HttpStatusFileName);
        }

        public void SetDhcpHostName(string dhcpName)
        {
            AssertDhcpHostName(dhcpName);
            // For example "S98=" + name + "&"; the name is checked first, so null or longer than
            // 15 characters throws before anything is sent.
            sendSetup("S98=" + dhcpName + SEPARATOR_POST);
        }

        public void SetDns1(string dns)
        {
            AssertIpAddress(dns);
            sendSetup("I12=" + dns + SEPARATOR_POST);
        }

        public void SetDns2(string dns)
        {
            AssertIpAddress(dns);
            sendSetup("I16=" + dns + SEPARATOR_POST);
        }

        public void SetGatewayIpAddress(string gatewayIpAddress)
        {
            AssertIpAddress(gatewayIpAddress);
            sendSetup("I4=" + gatewayIpAddress + SEPARATOR_POST);
        }

        public void SetOwnIpAddress(string ipAddress)
        {
            AssertIpAddress(ipAddress);
            sendSetup("I0=" + ipAddress + SEPARATOR_POST);
        }

        public void SetNetmask(string netmask)
        {
            AssertIpAddress(netmask);
            string[] parts = netmask.Split('.');
            sendSetup("N8B0=" + parts[0] + SEPARATOR_PARAMETER + "N8B1=" + parts[1] + SEPARATOR_PARAMETER
                + "N8B2=" + parts[2] + SEPARATOR_PARAMETER + "N8B3=" + parts[3] + SEPARATOR_POST);
        }

        public void SetRtpPriorityPort(int port)
        {
            // The port is not range-checked here.
            sendSetup("W289=" + port.ToString() + SEPARATOR_POST);
        }

        public void SetSerialGatewayDestinationIpAddress(string ipAddress)
        {
            AssertIpAddress(ipAddress);
            sendSetup("I88=" + ipAddress + SEPARATOR_POST);
        }

        public void SetSerialGatewayPort(int port)
        {
            sendSetup("W92=" + port.ToString() + SEPARATOR_POST);
        }

        public void SetSerialPort0BaudRate(string baudRate)
        {
            sendSetup("B81=" + baudRate + SEPARATOR_POST);
        }

        public void SetSerialPort0FlowControl(string flowControl)
        {
            sendSetup("B82=" + flowControl + SEPARATOR_POST);
        }

        public void SetWebServerPort(int port)
        {
            sendSetup(DynamicNameWebServerPort + "=" + port.ToString() + SEPARATOR_POST);
        }

        public void SetUrl1(string url)
        {
            // Passes the current values of the other two URLs, so the builder sees the full set;
            // nothing is sent if it builds no pairs.
            sendSetup(BuildCgiCommand(url, Url2, Url3));
        }

        public void SetUrl2(string url)
        {
            sendSetup(BuildCgiCommand(Url1, url, Url3));
        }

        public void SetUrl3(string url)
        {
            sendSetup(BuildCgiCommand(Url1, Url2, url));
        }

        public void Close()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::Close");

            // Reads the field once, because response callbacks on pool threads reassign it.
            HttpWebRequestClient client = httpWebRequestClient;
            if (client != null)
            {
                client.Abort();
            }
        }

        public void Dispose()
        {
            // A second call returns at once.
            if (disposed)
            {
                return;
            }
            disposed = true;
            Close();
        }

        #endregion

        #region Helpers

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected static void AssertIpAddress(string ipAddress)
        {
            IPAddress address;
            // The split check rejects forms that IPAddress.TryParse alone would accept, such as
            // "10.1" or "::1"; null or empty throws ArgumentException as well.
            if (string.IsNullOrEmpty(ipAddress) || ipAddress.Split('.').Length != 4 || !IPAddress.TryParse(ipAddress, out address))
            {
                throw new ArgumentException("Invalid IP address: " + ipAddress);
            }
        }

        protected static void AssertDhcpHostName(string dhcpHostName)
        {
            if (dhcpHostName == null)
            {
                throw new ArgumentNullException("dhcpHostName");
            }
            if (dhcpHostName.Length > DHCP_HOST_NAME_MAXIMUM_LENGTH)
            {
                throw new ArgumentOutOfRangeException("dhcpHostName", "Longer than " + DHCP_HOST_NAME_MAXIMUM_LENGTH.ToString() + " characters: " + dhcpHostName);
            }
        }

        protected static void AssertUrl(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            if (url.Length > URL_MAXIMUM_LENGTH)
            {
                throw new ArgumentOutOfRangeException("url", "Longer than " + URL_MAXIMUM_LENGTH.ToString() + " characters: " + url);
            }
        }

        /// <summary>
        /// Sends the CGI pairs; returns true when something was sent, after which the device
        /// restarts with the new settings.
        /// </summary>
        private bool sendSetup(string command)
        {
            // Null or empty means no setting differs, so no request is made and false is returned.
            if (string.IsNullOrEmpty(command))
            {
                return false;
            }
            sendRequest(HTTP_SETUP_CGI + "?" + command);
            return true;
        }

        private void sendRequest(string pathAndQuery)
        {
            string methodName = "::sendRequest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName + ": " + pathAndQuery);

            // Rebuilt from RemoteEndPoint on every call; for example the path
            // "setup.cgi?I4=value&" is appended after the address and port.
            Uri uri = new Uri("http://" + RemoteEndPoint.AddressString + ":" + RemoteEndPoint.Port.ToString() + "/" + pathAndQuery);
            HttpWebRequestClient client = new HttpWebRequestClient(uri);
            // Stored before sending, so Close aborts this newest request; requests started earlier
            // are no longer reachable from the field.
            httpWebRequestClient = client;
            client.Send(response =>
            {
                // After Dispose, bodies are discarded, but failures still reach the error path
                // below.
                if (disposed)
                {
                    return;
                }
                // Set again when the body arrives, so ProcessResponse sees the request whose body
                // it is handling even if another request started in the meantime.
                httpWebRequestClient = client;
                ProcessResponse(response);
            },
            error =>
            {
                // The failure is logged and raised once; there is no retry.
                Debugging.TRACE_EVENT(TraceEventType.Warning, className + methodName + ": " + uri.ToString() + ": " + error.Message);
                HttpWebRequestError?.Invoke(this, new ErrorEventArgs(error));
            });
        }

        #endregion

        /// <summary>
        /// One HTTP GET to the device, answered on a pool thread.
        /// </summary>
        protected sealed class HttpWebRequestClient
        {
            /// <summary>
            /// Assigned inside the pool work item, so it stays null until that item starts running.
            /// </summary>
            private HttpWebRequest request;

            public Uri Uri { get; private set; }

            public HttpWebRequestClient(Uri uri)
            {
                Uri = uri;
            }

            public void Send(Action<string> onResponse, Action<Exception> onError)
            {
                // Returns at once; both callbacks run on the pool thread, and an exception thrown
                // by onResponse is caught here and passed to onError.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        request = (HttpWebRequest)WebRequest.Create(Uri);
                        request.Method = "GET";
                        // A null proxy sends the request straight to the device, skipping any
                        // system proxy.
                        request.Proxy = null;
                        request.Timeout = HTTP_REQUEST_TIMEOUT;
                        request.ReadWriteTimeout = HTTP_REQUEST_TIMEOUT;
                        // The response and reader are disposed even when reading fails.
                        using (WebResponse response = request.GetResponse())
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            onResponse(reader.ReadToEnd());
                        }
                    }
                    catch (Exception ex)
                    {
                        onError(ex);
                    }
                });
            }

            public void Abort()
            {
                // An abort before the work item has created the request does nothing; aborting a
                // running request makes GetResponse throw, which goes to onError.
                HttpWebRequest current = request;
                if (current != null)
                {
                    current.Abort();
                }
            }
        }
    }
}
