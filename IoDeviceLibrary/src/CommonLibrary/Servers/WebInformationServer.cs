/*
 * Hosts an HTTP listener and a WebSocket data stream for a device manager, and keeps their
 * settings. StartListening builds each enabled listener from the current properties before calling
 * the base, and StopListening unhooks, disposes and clears them, so PostWebListenerClientResponse
 * and SendStreamData reach a listener only between those two calls. Each HTTP request first raises
 * WebListenerClientRequestReceived and then goes to the overridable
 * HandleWebListenerServerRequest, which answers through PostWebListenerClientResponse. Device
 * manager events subscribed in the public constructor are forwarded to empty virtual Handle*
 * methods and unsubscribed in Dispose. Settings get defaults in InitializeProperties and
 * round-trip through XML and a Hashtable under the same key names.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Devices;
using CommonLibrary.IO;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Information server of a device manager: an HTTP listener (WebListenerServer) whose
    /// requests a subclass answers in HandleWebListenerServerRequest through
    /// PostWebListenerClientResponse, and a WebSocket data stream (WebSocketListener) that
    /// SendStreamData writes to every connected client. The device manager's property, device,
    /// multicaster and progress events are handed to the Handle* methods.
    /// </summary>
    [ComVisible(false)]
    public class WebInformationServer : InformationServer, IWebInformationServer
    {
        /// <summary>
        /// Prefix for trace messages and the source name passed on by WriteLine.
        /// </summary>
        private const string className = nameof(WebInformationServer);

        /// <summary>
        /// Each of these names is both the XML element name and the Hashtable key for one setting,
        /// so renaming one stops previously saved settings from being read back.
        /// </summary>
        private const string XML_WebListenerScheme = "WebScheme";
        private const string XML_WebListenerHost = "WebHost";
        private const string XML_WebListenerPath = "WebPath";
        private const string XML_WebListenerPort = "WebPort";
        private const string XML_StreamHost = "StreamHost";
        private const string XML_StreamPort = "StreamPort";
        private const string XML_WebServerEnabled = "WebOn";
        private const string XML_StreamEnabled = "StreamOn";
        private const string XML_AllowSameIpMultipleConnections = "AllowSameIpMultiple";
        private const string XML_HeartBeatCount = "HeartBeat";
        private const string XML_Encoding = "Encoding";

        /// <summary>
        /// Raised with this server as sender whenever the HTTP listener reports an error.
        /// </summary>
        public event ErrorEventHandler WebListenerClientRequestError;
        /// <summary>
        /// Raised for each HTTP request before the subclass handler answers it, so subscribers see
        /// the request but do not send the response.
        /// </summary>
        public event ClientRequestReceivedEventHandler WebListenerClientRequestReceived;

        /// <summary>
        /// Both listeners are null until StartListening creates the enabled ones, and are set back
        /// to null by StopListening.
        /// </summary>
        private WebListenerServer webListener;
        private WebSocketListener streamServer;
        private IDeviceManager deviceManager;

        #region Construction

        /// <summary>
        /// Hooks the manager's events so that they reach the virtual Handle* methods; the
        /// multicaster event is hooked only when the manager also implements IRoutingSchemeManager.
        /// A null manager is accepted and leaves the server with no subscriptions.
        /// </summary>
        public WebInformationServer(IDeviceManager deviceManager)
            : base()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::WebInformationServer(IDeviceManager)");

            this.deviceManager = deviceManager;
            if (deviceManager != null)
            {
                deviceManager.PropertyChanged += handleDeviceManagerPropertyChanged;
                deviceManager.ProgressCompleted += HandleDeviceManagerProgressCompleted;
                deviceManager.DevicePropertyChanged += HandleDevicePropertyChanged;
                IRoutingSchemeManager routingSchemeManager = deviceManager as IRoutingSchemeManager;
                if (routingSchemeManager != null)
                {
                    routingSchemeManager.MulticasterPropertyChanged += handleMulticasterPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Leaves deviceManager null, so DeviceList is null, DeviceCount is 0 and Dispose has
        /// nothing to unsubscribe.
        /// </summary>
        protected WebInformationServer()
            : base()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::WebInformationServer");
        }

        #endregion

        #region Properties

        /// <summary>The device manager whose devices this server reports on.</summary>
        [XmlIgnore]
        public IDeviceManager DeviceManager { get { return deviceManager; } }

        /// <summary>
        /// Null rather than empty when there is no device manager.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<ICommunicationsDevice> DeviceList { get { return deviceManager == null ? null : deviceManager.DeviceList; } }

        [XmlIgnore]
        public int DeviceCount { get { return deviceManager == null ? 0 : deviceManager.DeviceCount; } }

        public string WebListenerScheme { get; set; }
        public string WebListenerHost { get; set; }
        public string WebListenerPath { get; set; }
        /// <summary>
        /// Kept as text because it is only joined into the listener prefix.
        /// </summary>
        public string WebListenerPort { get; set; }
        public Encoding Encoding { get; set; }
        public string StreamHost { get; set; }
        public int StreamPort { get; set; }
        public bool WebServerEnabled { get; set; }
        public bool StreamEnabled { get; set; }
        public bool AllowSameIpMultipleConnections { get; set; }

        /// <summary>Quiet periods (of the subclass's timer) after which a heartbeat is sent; 0 is off.</summary>
        public int HeartBeatCount { get; set; }

        /// <summary>The prefix the HTTP listener serves, e.g. "http://+:8080/".</summary>
        [XmlIgnore]
        public string WebListenerPrefix
        {
            get
            {
                string path = string.IsNullOrEmpty(WebListenerPath) ? "/" : WebListenerPath;
                if (!path.StartsWith("/")) path = "/" + path;
                if (!path.EndsWith("/")) path += "/";
                return WebListenerScheme + "://" + WebListenerHost + ":" + WebListenerPort + path;
            }
        }

        #endregion

        #region Start, stop, answer, stream

        protected override void StartListening()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::StartListening");

            // A second start while running would create duplicate listeners on the same endpoints,
            // so it returns early.
            if (IsRunning)
            {
                return;
            }
            if (WebServerEnabled)
            {
                // A new listener is built on each start, so settings changed while stopped take
                // effect on the next start.
                webListener = new WebListenerServer();
                webListener.ClientRequestReceived += handleWebListenerClientRequestReceived;
                webListener.ClientRequestError += handleWebListenerClientRequestError;
                webListener.StartListening(new string[] { WebListenerPrefix });
            }
            if (StreamEnabled)
            {
                // Port, encoding and the same-IP rule are copied here at start time; changing the
                // properties later does not affect a running stream.
                streamServer = new WebSocketListener();
                streamServer.Port = StreamPort;
                streamServer.Encoding = Encoding;
                streamServer.AllowSameIpMultipleConnections = AllowSameIpMultipleConnections;
                streamServer.Start();
            }
            // The base is started only after the listeners are up, and IsRunning is left to the
            // base.
            base.StartListening();
        }

        protected override void StopListening()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::StopListening");

            // Handlers are removed before stopping so that no request callback arrives during or
            // after disposal. Stopping when nothing was started is harmless because of the null
            // checks.
            if (webListener != null)
            {
                webListener.ClientRequestReceived -= handleWebListenerClientRequestReceived;
                webListener.ClientRequestError -= handleWebListenerClientRequestError;
                webListener.StopListening();
                webListener.Dispose();
                // Clearing the field makes PostWebListenerClientResponse throw and lets
                // StartListening build a fresh listener.
                webListener = null;
            }
            if (streamServer != null)
            {
                streamServer.Dispose();
                streamServer = null;
            }
            base.StopListening();
        }

        /// <summary>Answers the request being handled.</summary>
        public void PostWebListenerClientResponse(int statusCode, string statusDescription, string data)
        {
            // Throws when the web server was disabled, never started or has been stopped. The
            // response is encoded with the same Encoding the stream uses.
            if (webListener == null)
            {
                throw new InvalidOperationException(className + "::PostWebListenerClientResponse: web server not running");
            }
            webListener.PostResponse(statusCode, statusDescription, data, Encoding);
        }

        /// <summary>Sends the text to every client of the data stream.</summary>
        public void SendStreamData(string data)
        {
            // With the stream disabled or stopped, the data is dropped without error.
            if (streamServer != null)
            {
                streamServer.SendStreamData(data);
            }
        }

        /// <summary>Reads the resource at the URI (a file, or an HTTP or FTP address) into memory.</summary>
        protected MemoryStream GetMemoryStreamFromUri(Uri uri)
        {
            // The whole resource is read into a byte array before the stream is built, so large
            // resources are held entirely in memory; download failures propagate to the caller.
            // The WebClient is disposed once the bytes are read.
            using (WebClient client = new WebClient())
            {
                return new MemoryStream(client.DownloadData(uri));
            }
        }

        /// <summary>Traces a line and writes it to the event log, when one is set.</summary>
        protected void WriteLine(string line, TraceEventType eventType, int id)
        {
            // Reorders the arguments for the base overload and names this class as the source.
            WriteLine(eventType, id, line, className);
        }

        public override void Dispose()
        {
            // The base is disposed first; afterwards the manager's events are unhooked so the
            // manager no longer holds a reference to this server or calls its handlers.
            base.Dispose();
            if (deviceManager != null)
            {
                deviceManager.PropertyChanged -= handleDeviceManagerPropertyChanged;
                deviceManager.ProgressCompleted -= HandleDeviceManagerProgressCompleted;
                deviceManager.DevicePropertyChanged -= HandleDevicePropertyChanged;
                IRoutingSchemeManager routingSchemeManager = deviceManager as IRoutingSchemeManager;
                if (routingSchemeManager != null)
                {
                    routingSchemeManager.MulticasterPropertyChanged -= handleMulticasterPropertyChanged;
                }
            }
        }

        #endregion

        #region Handlers for the subclass

        /// <summary>Answers a request; the base serves nothing and answers 404.</summary>
        protected virtual void HandleWebListenerServerRequest(HttpListenerRequest request, string rawRequestString)
        {
            // Answers 404 with an empty body; overrides that serve content must answer through
            // PostWebListenerClientResponse themselves.
            PostWebListenerClientResponse((int)HttpStatusCode.NotFound, "Not Found", string.Empty);
        }

        protected virtual void HandleDeviceManagerPropertyChanged(string propertyName)
        {
        }

        protected virtual void HandleDeviceManagerProgressCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        protected virtual void HandleDevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
        {
        }

        protected virtual void HandleMulticasterPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Converts the PropertyChanged arguments to the bare property name the virtual method
        /// takes; the multicaster handler below does the same.
        /// </summary>
        private void handleDeviceManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleDeviceManagerPropertyChanged(e.PropertyName);
        }

        private void handleMulticasterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleMulticasterPropertyChanged(e.PropertyName);
        }

        private void handleWebListenerClientRequestReceived(object sender, HttpListenerRequest request, string requestString)
        {
            // The delegate is copied to a local so that an unsubscription between the null check
            // and the call cannot cause a null call.
            ClientRequestReceivedEventHandler handler = WebListenerClientRequestReceived;
            if (handler != null)
            {
                handler(this, request, requestString);
            }
            // Runs after the event, so subscribers see the request before the subclass answers it.
            HandleWebListenerServerRequest(request, requestString);
        }

        private void handleWebListenerClientRequestError(object sender, ErrorEventArgs e)
        {
            ErrorEventHandler handler = WebListenerClientRequestError;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Settings

        /// <summary>Defaults from the common settings; the option settings file may override them.</summary>
        protected override void InitializeProperties()
        {
            base.InitializeProperties();
            WebListenerScheme = Uri.UriSchemeHttp;
            WebListenerHost = "+";
            WebListenerPath = "/";
            WebListenerPort = "8080";
            StreamHost = IPAddress.Any.ToString();
            // Port, the same-IP rule and the encoding come from the shared DataManager settings
            // rather than fixed values.
            StreamPort = DataManager.Instance.SettingInformationStreamPort;
            AllowSameIpMultipleConnections = DataManager.Instance.SettingInformationServerAllowMultipleConnections;
            Encoding = encodingFromName(DataManager.Instance.SettingInformationServerEncoding);
            WebServerEnabled = true;
            StreamEnabled = true;
            HeartBeatCount = 0;
        }

        /// <summary>
        /// An empty name gives UTF-8. A name that resolves to a type deriving from Encoding is
        /// created through its parameterless constructor; any other name goes to
        /// Encoding.GetEncoding, which throws for names it does not know.
        /// </summary>
        private static Encoding encodingFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Encoding.UTF8;
            }
            Type type = Type.GetType(name);
            if (type != null && typeof(Encoding).IsAssignableFrom(type))
            {
                return (Encoding)Activator.CreateInstance(type);
            }
            return Encoding.GetEncoding(name);
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            WriteString(writer, XML_WebListenerScheme, WebListenerScheme);
            WriteString(writer, XML_WebListenerHost, WebListenerHost);
            WriteString(writer, XML_WebListenerPath, WebListenerPath);
            WriteString(writer, XML_WebListenerPort, WebListenerPort);
            WriteString(writer, XML_StreamHost, StreamHost);
            WriteString(writer, XML_StreamPort, StreamPort.ToString());
            WriteString(writer, XML_WebServerEnabled, WebServerEnabled.ToString());
            WriteString(writer, XML_StreamEnabled, StreamEnabled.ToString());
            WriteString(writer, XML_AllowSameIpMultipleConnections, AllowSameIpMultipleConnections.ToString());
            WriteString(writer, XML_HeartBeatCount, HeartBeatCount.ToString());
            // Saved as the web name, for example "utf-8", so a setting given as a type name comes
            // back through GetEncoding by that web name.
            WriteString(writer, XML_Encoding, Encoding.WebName);
        }

        /// <summary>
        /// Handles only this class's elements and passes every other element to the base. int.Parse
        /// and bool.Parse throw on malformed text; bool.Parse accepts the "True" and "False" that
        /// WriteXml writes.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            switch (reader.Name)
            {
                case XML_WebListenerScheme: WebListenerScheme = GetXmlText(reader); break;
                case XML_WebListenerHost: WebListenerHost = GetXmlText(reader); break;
                case XML_WebListenerPath: WebListenerPath = GetXmlText(reader); break;
                case XML_WebListenerPort: WebListenerPort = GetXmlText(reader); break;
                case XML_StreamHost: StreamHost = GetXmlText(reader); break;
                case XML_StreamPort: StreamPort = int.Parse(GetXmlText(reader)); break;
                case XML_WebServerEnabled: WebServerEnabled = bool.Parse(GetXmlText(reader)); break;
                case XML_StreamEnabled: StreamEnabled = bool.Parse(GetXmlText(reader)); break;
                case XML_AllowSameIpMultipleConnections: AllowSameIpMultipleConnections = bool.Parse(GetXmlText(reader)); break;
                case XML_HeartBeatCount: HeartBeatCount = int.Parse(GetXmlText(reader)); break;
                case XML_Encoding: Encoding = Encoding.GetEncoding(GetXmlText(reader)); break;
                default: base.ParseXml(reader); break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws if the base has already added one of these keys. The port, flags
        /// and heartbeat are stored boxed as int and bool, and the encoding as its web name.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            base.ToHashtable(hashtable);
            hashtable.Add(XML_WebListenerScheme, WebListenerScheme);
            hashtable.Add(XML_WebListenerHost, WebListenerHost);
            hashtable.Add(XML_WebListenerPath, WebListenerPath);
            hashtable.Add(XML_WebListenerPort, WebListenerPort);
            hashtable.Add(XML_StreamHost, StreamHost);
            hashtable.Add(XML_StreamPort, StreamPort);
            hashtable.Add(XML_WebServerEnabled, WebServerEnabled);
            hashtable.Add(XML_StreamEnabled, StreamEnabled);
            hashtable.Add(XML_AllowSameIpMultipleConnections, AllowSameIpMultipleConnections);
            hashtable.Add(XML_HeartBeatCount, HeartBeatCount);
            hashtable.Add(XML_Encoding, Encoding.WebName);
        }

        /// <summary>
        /// The flags are cast with (bool), so they must be boxed booleans as ToHashtable stores
        /// them, while Convert.ToInt32 accepts a number or numeric text for the port and heartbeat.
        /// Unknown keys go to the base.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            switch ((string)entry.Key)
            {
                case XML_WebListenerScheme: WebListenerScheme = (string)entry.Value; break;
                case XML_WebListenerHost: WebListenerHost = (string)entry.Value; break;
                case XML_WebListenerPath: WebListenerPath = (string)entry.Value; break;
                case XML_WebListenerPort: WebListenerPort = (string)entry.Value; break;
                case XML_StreamHost: StreamHost = (string)entry.Value; break;
                case XML_StreamPort: StreamPort = Convert.ToInt32(entry.Value); break;
                case XML_WebServerEnabled: WebServerEnabled = (bool)entry.Value; break;
                case XML_StreamEnabled: StreamEnabled = (bool)entry.Value; break;
                case XML_AllowSameIpMultipleConnections: AllowSameIpMultipleConnections = (bool)entry.Value; break;
                case XML_HeartBeatCount: HeartBeatCount = Convert.ToInt32(entry.Value); break;
                case XML_Encoding: Encoding = Encoding.GetEncoding((string)entry.Value); break;
                default: base.FromHashtable(entry); break;
            }
        }

        #endregion
    }
}
