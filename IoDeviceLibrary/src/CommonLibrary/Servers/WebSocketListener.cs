using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace CommonLibrary.Servers
{
#if false
    Web Socket Sequence Diagram

    > Client: TCP connect to Server (127.0.0.1:8181)
    > Server: TCP listener accepts client connection
    > Client: HTTP request: Upgrade to web socket
    > Server: HTTP response: Accepting upgrade to web socket
    > Client: Web socket protocol open
    > Server: Web socket protocol confirmed
    > Server: TCP listener send streaming data
    > Client: Web socket read streaming data
    
    This web socket is specifically designed to send streaming data over the Websocket connection
#endif

    [ComVisible(false)]
    public class WebSocketListener : IDisposable
    {
        #region - member variables - 

        // =========================================================================================
        // member variables

        private const string className = "WebSocketListener";

        /// <summary>
        /// Object to listen for client connection(s).
        /// </summary>
        private TcpListener tcpListener = null;

        /// <summary>
        /// List of actual clients.
        /// </summary>
        private List<TcpClient> tcpListenerClientList = null;

        /// <summary>
        /// List of client ip addresses.
        /// </summary>
        private List<string> tcpListenerClients = null;

        /// <summary>
        /// Object list lock.
        /// </summary>
        private object tcpListenerClientListLock = null;

        /// <summary>
        /// Task to process the client websocket connection.
        /// </summary>
        private Task taskTcpListenerStart = null;

        /// <summary>
        /// Cancellation token source.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = null;

        /// <summary>
        /// Cancellation toke to abort task.
        /// </summary>
        private CancellationToken cancellationToken;

        #endregion

        #region - public variables - 

        /// <summary>
        /// Class property changed event handler.
        /// </summary>
        public PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region - properties - 

        // =========================================================================================
        // properties

        /// <summary>
        /// Gets or sets the encoding.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Gets the listening port number.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets whether the web socket listener is listening.
        /// </summary>
        public bool IsListening
        {
            get
            {
                if (taskTcpListenerStart != null)
                {
                    return !taskTcpListenerStart.IsCompleted;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets whether multiple connections from same ip address are allowed.
        /// </summary>
        public bool AllowSameIpMultipleConnections { get; set; }

        /// <summary>
        /// Gets the list of tcp listener clients.
        /// </summary>
        public ReadOnlyCollection<string> TcpListenerClients
        {
            get { return this.tcpListenerClients.AsReadOnly(); }
        }

        #endregion

        #region - constructors - 

        // =========================================================================================
        // constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public WebSocketListener()
        {
            string methodName = "::WebSocketListener";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            this.AllowSameIpMultipleConnections = true;
            this.tcpListenerClients = new List<string>();
            this.tcpListenerClientList = new List<TcpClient>();
            this.tcpListenerClientListLock = new Object();
        }

        #endregion

        #region - methods - 

        // =========================================================================================
        // methods

        /// <summary>
        /// Start the web socket listener.
        /// </summary>
        public void Start()
        {
            string methodName = "::Start";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (this.IsListening)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEventLogMessage.TraceScreen, className + methodName + ": taskStart.IsCompleted == false, return...");
                return;
            }

            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Dispose();
            }

            this.cancellationTokenSource = new CancellationTokenSource();
            this.cancellationToken = this.cancellationTokenSource.Token;

            this.taskTcpListenerStart = Task.Factory.StartNew(() =>
            {
                // ---
                // start tcp listener

                Boolean tcpListenerStarted = false;

                while (!tcpListenerStarted)
                {
                    this.checkForCancellation(this.cancellationToken);

                    try
                    {
                        this.tcpListener = new TcpListener(IPAddress.Any, this.Port);
                        this.tcpListener.Start();

                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEventLogMessage.TraceScreen, className + methodName + ": Server has started on " + this.tcpListener.LocalEndpoint.ToString() + ". Waiting for a connection...");

                        tcpListenerStarted = true;
                        this.OnPropertyChanged("IsListening");
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceEventLogMessage.TraceMessageBox, className + methodName + ": " + ex.Message);

                        Thread.Sleep(10000);
                    }
                }

                while (true)
                {
                    this.checkForCancellation(this.cancellationToken);

                    // ---
                    // wait for clients to connect, create websockets.

                    TcpClient client = null;

                    try
                    {
                        // blocking call
                        client = this.tcpListener.AcceptTcpClient();
                    }
                    catch (SocketException ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEventLogMessage.TraceScreen, className + methodName + ": " + ex.Message);
                        this.cancellationToken.ThrowIfCancellationRequested();
                        return;
                    }

                    try
                    {
                        // ---
                        // create web socket (upgrade) and add to client list

                        this.createWebSocket(client);
                    }
                    catch (OperationCanceledException ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEventLogMessage.TraceScreen, className + methodName + ": " + ex.Message);
                        return;
                    }
                }
            }, this.cancellationToken);
        }

        /// <summary>
        /// Create a web socket.
        /// </summary>
        /// <param name="client"></param>
        private void createWebSocket(TcpClient client)
        {
            string methodName = "::createWebSocket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (client == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventLogMessage.TraceMessageOnly, className + methodName + ": client == null");
                this.cancellationToken.ThrowIfCancellationRequested();
                return;
            }

            this.checkForCancellation(this.cancellationToken);

            Console.WriteLine("A client connected.");

            bool fTcpListenerClientAdded = false;

            NetworkStream stream = client.GetStream();

            bool establishClientConnection = false;
            while (!establishClientConnection)
            {
                this.checkForCancellation(this.cancellationToken);

                int count = 0;
                while (!stream.DataAvailable)
                {
                    if (count > 1000)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventLogMessage.TraceMessageOnly, className + methodName + ": count: " + count.ToString());
                        return;
                    }

                    count++;
                    this.checkForCancellation(this.cancellationToken);

                    Thread.Sleep(10);
                }

                Byte[] bytes = new Byte[client.Available];

                stream.Read(bytes, 0, bytes.Length);

                //translate bytes of request to string
                String data = Encoding.UTF8.GetString(bytes);

                if (new Regex("^GET").IsMatch(data))
                {
                    //WebSocket Spec.  RFC 6455 Section 1.3
                    //For full spec see http://datatracker.ietf.org/doc/rfc6455/?include_text=1

                    const string eol = "\r\n"; // HTTP/1.1 defines the sequence CR LF as the end-of-line marker

                    string webSocketTag = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
                    string websocketKey = new Regex("Sec-WebSocket-Key: (.*)").Match(data).Groups[1].Value.Trim() + webSocketTag;
                    Byte[] response = Encoding.UTF8.GetBytes("HTTP/1.1 101 Switching Protocols" + eol
                        + "Connection: Upgrade" + eol
                        + "Upgrade: websocket" + eol
                        + "Sec-WebSocket-Accept: " + Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(websocketKey))) + eol
                        + eol);

                    stream.Write(response, 0, response.Length);

                    lock (this.tcpListenerClientListLock)
                    {
                        this.updateClientList();

                        if (!this.AllowSameIpMultipleConnections)
                        {
                            for (int i = this.tcpListenerClientList.Count - 1; i >= 0; i--)
                            {
                                IPAddress connectedClientAddress = ((IPEndPoint)(this.tcpListenerClientList[i]).Client.RemoteEndPoint).Address;
                                IPAddress newClientAddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address;

                                if (connectedClientAddress.ToString() == newClientAddress.ToString())
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEventLogMessage.TraceScreen,
                                        className + methodName + ": removing duplicate IP address: " + this.tcpListenerClientList[i].Client.RemoteEndPoint.ToString());

                                    this.tcpListenerClientList.RemoveAt(i);
                                    this.tcpListenerClients.RemoveAt(i);

                                    fTcpListenerClientAdded = true;
                                }
                            }
                        }

                        this.tcpListenerClientList.Add(client);
                        this.tcpListenerClients.Add(((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString());
                        fTcpListenerClientAdded = true;

                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEventLogMessage.TraceScreen,
                            className + methodName + ": adding web socket client: " + client.Client.RemoteEndPoint.ToString());
                    }

                    establishClientConnection = true;
                }
            }

            // update clients & remove remote address
            if (fTcpListenerClientAdded == true)
            {
                OnPropertyChanged("TcpListenerClients");
            }
        }

        /// <summary>
        /// Stop the web socket listener.
        /// </summary>
        public void Stop()
        {
            string methodName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (this.tcpListener == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventLogMessage.TraceMessageOnly, className + methodName);
                return;
            }

            this.tcpListener.Stop();

            while ((!this.taskTcpListenerStart.IsCompleted) && (!this.taskTcpListenerStart.IsCanceled) && (!this.taskTcpListenerStart.IsFaulted))
            {
                this.cancellationTokenSource.Cancel();

                try
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEventLogMessage.TraceScreen,
                        className + methodName + ": taskTcpListenerStart.IsCompleted == false, waiting indefinitely...");

                    this.taskTcpListenerStart.Wait();
                }
                catch (AggregateException ae)
                {
                    foreach (var ex in ae.InnerExceptions)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventLogMessage.TraceMessageOnly,
                            className + methodName + "Caught exception: " + ex.Message);
                    }
                }
            }

            this.OnPropertyChanged("IsListening");

            bool clientListNotEmpty = false;
            lock (this.tcpListenerClientListLock)
            {
                if ((this.tcpListenerClientList != null) && (this.tcpListenerClientList.Count > 0))
                {
                    foreach (TcpClient client in this.tcpListenerClientList)
                    {
                        client.Close();
                    }

                    this.tcpListenerClientList.Clear();

                    clientListNotEmpty = true;
                }

                this.tcpListenerClients.Clear();
            }

            if (clientListNotEmpty == true)
            {
                this.OnPropertyChanged("TcpListenerClients");
            }
        }

        /// <summary>
        /// Send data to web socket.
        /// </summary>
        /// <param name="data"></param>
        public void SendStreamData(string data)
        {
            string methodName = "::SendStreamData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (this.IsListening == false)
            {
                return;
            }

            byte[] dataToSend = this.Encoding.GetBytes(data);
            this.sendStreamData(dataToSend);
        }

        /// <summary>
        /// Load option settings for class.
        /// </summary>
        public virtual void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            try
            {
                this.AllowSameIpMultipleConnections = DataManager.Instance.SettingInformationServerAllowMultipleConnections;
                this.Port = DataManager.Instance.SettingInformationStreamPort;

                // specific

                string encoding = DataManager.Instance.SettingInformationServerEncoding;
                switch (encoding)
                {
                    case "Default":
                    case "System.Text.SBCSCodePageEncoding":
                        this.Encoding = System.Text.Encoding.Default;
                        break;

                    case "ASCII":
                    case "System.Text.ASCIIEncoding":
                        this.Encoding = System.Text.Encoding.ASCII;
                        break;

                    case "BigEndianUnicode":
                    case "System.Text.BigEndianUnicodeEncoding":
                        this.Encoding = System.Text.Encoding.BigEndianUnicode;
                        break;

                    case "Unicode":
                    case "System.Text.UnicodeEncoding":
                        this.Encoding = System.Text.Encoding.Unicode;
                        break;

                    case "UTF32":
                    case "System.Text.UTF32Encoding":
                        this.Encoding = System.Text.Encoding.UTF32;
                        break;

                    case "UTF7":
                    case "System.Text.UTF7Encoding":
                        this.Encoding = System.Text.Encoding.UTF7;
                        break;

                    case "UTF8":
                    case "System.Text.UTF8Encoding":
                        this.Encoding = System.Text.Encoding.UTF8;
                        break;

                    default:
                        this.Encoding = System.Text.Encoding.UTF8;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventLogMessage.TraceMessageOnly, className + methodName + ": Unknown encoding: " + encoding);
                        break;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceEventLogMessage.TraceMessageBox, className + methodName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Save option settings for class.
        /// </summary>
        public virtual void SaveOptionSettings()
        {
            string methodName = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            try
            {
                DataManager.Instance.SettingInformationServerAllowMultipleConnections = this.AllowSameIpMultipleConnections;
                DataManager.Instance.SettingInformationStreamPort = this.Port;

                // specific

                DataManager.Instance.SettingInformationServerEncoding = this.Encoding.ToString();

                DataManager.Instance.Save();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceEventLogMessage.TraceMessageBox, className + methodName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (this.tcpListener != null)
            {
                this.Stop();

                this.tcpListener = null;
            }

            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
            }

            if (this.taskTcpListenerStart != null)
            {
                this.taskTcpListenerStart.Dispose();
                this.taskTcpListenerStart = null;
            }
        }

        /// <summary>
        /// Provide logger friendly string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            string server = string.Empty;
            if ((this.tcpListener != null) && (this.tcpListener.LocalEndpoint != null))
            {
                server = this.tcpListener.LocalEndpoint.ToString();
            }
            else
            {
                server += this.Port.ToString();
            }

            string encode = this.Encoding.ToString();
            if (encode.Contains('.'))
            {
                encode = encode.Substring(encode.LastIndexOf('.') + 1);
            }

            string connect = "multi-connect";
            if (!this.AllowSameIpMultipleConnections)
            {
                connect = "single-connect";
            }

            string clients = string.Empty;
            foreach (string client in this.tcpListenerClients)
            {
                clients += "," + client;
            }

            return server + "," + encode + "," + connect + clients;
        }

        #endregion

        #region - property changed methods - 

        // =========================================================================================
        // property changed methods

        /// <summary>
        /// OnPropertyChanged method.
        /// </summary>
        /// <param name="properyName"></param>
        protected virtual void OnPropertyChanged(string properyName)
        {
            string methodName = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(properyName));
            }
        }

        #endregion

        #region - private threading methods - 

        // =========================================================================================
        // private threading methods

        /// <summary>
        /// Send stream data to the client.
        /// </summary>
        /// <param name="data"></param>
        private void sendStreamData(byte[] data)
        {
            string methodName = "::sendStreamData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            bool fTcpListenerClientRemoved = false;

            lock (this.tcpListenerClientListLock)
            {
                if ((this.tcpListenerClientList == null) || !(this.tcpListenerClientList.Count > 0))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEventLogMessage.TraceScreen, className + methodName);
                    return;
                }

                try
                {
                    byte[] frame = null;
                    int offset = -1;
                    if (data.Length <= 125)
                    {
                        offset = 2;
                        frame = new byte[data.Length + offset];
                        frame[1] = (byte)data.Length;
                    }
                    else if ((data.Length >= 126) && (data.Length <= 65535))
                    {
                        offset = 4;
                        frame = new byte[data.Length + offset];
                        frame[1] = 126;
                        frame[2] = (byte)((data.Length >> 8) & 255);
                        frame[3] = (byte)(data.Length & 255);
                    }
                    else
                    {
                        offset = 10;
                        frame = new byte[data.Length + offset];
                        frame[1] = 127;
                        frame[2] = 0;
                        frame[3] = 0;
                        frame[4] = 0;
                        frame[5] = 0;
                        frame[6] = (byte)((data.Length >> 24) & 255);
                        frame[7] = (byte)((data.Length >> 16) & 255);
                        frame[8] = (byte)((data.Length >> 8) & 255);
                        frame[9] = (byte)(data.Length & 255);
                    }

                    frame[0] = 129;

                    for (int i = 0; i < data.Length; i++)
                    {
                        frame[i + offset] = data[i];
                    }

                    // update client list
                    this.updateClientList();

                    for (int i = (this.tcpListenerClientList.Count - 1); i >= 0; i--)
                    {
                        try
                        {
                            NetworkStream dataStream = this.tcpListenerClientList[i].GetStream();

                            // ---
                            {
                                // support the case where the client drops the connection,
                                // however the server is unaware

                                if (dataStream == null)
                                {
                                    this.tcpListenerClientList.RemoveAt(i);
                                    this.tcpListenerClients.RemoveAt(i);

                                    fTcpListenerClientRemoved = true;
                                }
                            }

                            // this line throws an exception when client disconnects
                            // but the server is not notified
                            dataStream.Write(frame, 0, frame.Length);

                            Thread.Sleep(1);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEventLogMessage.TraceScreen, className + methodName + ": " + ex.Message);

                            // WORKAROUND: couldn't figure out how to close the connection when
                            // client is not disconnected. We'll get an IOException here:
                            // - "Unable to write data to the transport connection: An existing connection 
                            // was forcibly closed by the remote host."

                            // remove client after catching exception:
                            // - prevent continual crash
                            // - workaround to close this end without triggering an event
                            this.tcpListenerClientList.RemoveAt(i);
                            this.tcpListenerClients.RemoveAt(i);

                            // update clients & remove remote address
                            fTcpListenerClientRemoved = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceEventLogMessage.TraceMessageBox, className + methodName);
                    throw ex;
                }
            }

            // update clients & remove remote address
            if (fTcpListenerClientRemoved == true)
            {
                this.OnPropertyChanged("TcpListenerClients");
            }
        }

        /// <summary>
        /// Update client list method.  Callers must lock the tcpListenerClientListLock object.
        /// </summary>
        private void updateClientList()
        {
            string methodName = "::updateClientList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            for (int i = (this.tcpListenerClientList.Count - 1); i >= 0; i--)
            {
                // Find all dead connections.
                // http://msdn.microsoft.com/en-us/library/system.net.sockets.tcpclient.connected(v=vs.100).aspx

                if (!this.tcpListenerClientList[i].Client.Connected)
                {
                    this.tcpListenerClientList.RemoveAt(i);
                    this.tcpListenerClients.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Check for cancellation method.
        /// </summary>
        /// <param name="token"></param>
        private void checkForCancellation(CancellationToken token)
        {
            string methodName = "::checkForCancellation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventLogMessage.TraceInternal, className + methodName);

            if (this.cancellationToken.IsCancellationRequested)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventLogMessage.TraceMessageOnly, className + methodName);
                this.cancellationToken.ThrowIfCancellationRequested();
            }
        }

        #endregion
    }
}
