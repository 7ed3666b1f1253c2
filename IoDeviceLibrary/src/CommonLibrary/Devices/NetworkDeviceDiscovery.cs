/*
 * A BackgroundWorker built in the constructor runs worker_DoWork with a copy of the ports that
 * InitializeDiscoveryPortList built. The worker binds a UDP socket per port and calls
 * SendDiscoveryCommand on each. It then polls them with Select for DISCOVERY_SEARCH_TIME, dropping
 * echoes through IsEcho and passing copies of the other datagrams to ProcessDiscoveryResponse.
 * Overrides are meant to fill the locked response list through AddDiscoveryResponseToList. State
 * goes from Stopped to Waiting_For_Port, then Searching, and back to Stopped in the completion
 * handler. The base has no ports, so its search only waits out the time while reporting progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Finds devices on the local network: a UDP socket is opened on each discovery port, the
    /// derived class broadcasts its discovery command on it, and every datagram that is not the
    /// own broadcast coming back is handed to ProcessDiscoveryResponse until the search time ends.
    /// The search runs on a background worker and reports progress and completion.
    /// </summary>
    [ComVisible(false)]
    public class NetworkDeviceDiscovery : INetworkDeviceDiscovery
    {
        private const string className = "NetworkDeviceDiscovery";
        /// <summary>How long, in milliseconds, responses are collected after the broadcast.</summary>
        private const int DISCOVERY_SEARCH_TIME = 3000;
        /// <summary>
        /// Serves both as the Select timeout and as the sleep when no socket is bound, so
        /// cancellation is seen within about this many milliseconds.
        /// </summary>
        private const int RECEIVE_POLL_TIME = 100;
        /// <summary>
        /// Receive buffer reused for every datagram; each response is copied out before it is
        /// handed on.
        /// </summary>
        private const int RECEIVE_BUFFER_SIZE = 2048;

        /// <summary>
        /// Guards discoveryResponseList, which the worker thread writes while other threads read
        /// it.
        /// </summary>
        private readonly object listLock = new object();
        /// <summary>
        /// Filled on the caller's thread in StartDiscovery; the worker only gets an array copy.
        /// </summary>
        private readonly List<int> discoveryPorts = new List<int>();
        private readonly List<IDiscoveryResponse> discoveryResponseList = new List<IDiscoveryResponse>();
        private BackgroundWorker worker;
        /// <summary>
        /// Stopped until StartDiscovery, Waiting_For_Port while sockets are bound, Searching from
        /// the sends on, and Stopped again on completion.
        /// </summary>
        private NetworkDeviceDiscoveryStateType state = NetworkDeviceDiscoveryStateType.Stopped;

        public event ProgressChangedEventHandler DiscoveryProgressChanged;
        public event RunWorkerCompletedEventHandler DiscoveryCompleted;
        public event EventHandler<DiscoveryPortAccessErrorEventArgs> PortAccessErrorEvent;

        public List<IDiscoveryResponse> DiscoveryResponseList
        {
            // Returns a copy, so callers can enumerate it while the worker keeps adding.
            get { lock (listLock) { return new List<IDiscoveryResponse>(discoveryResponseList); } }
        }

        public bool IsBusy
        {
            get { return (worker != null) && worker.IsBusy; }
        }

        public NetworkDeviceDiscoveryStateType State
        {
            get { return state; }
        }

        public NetworkDeviceDiscovery()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::NetworkDeviceDiscovery()");
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += worker_DoWork;
            // Re-raised with this object as sender.
            worker.ProgressChanged += (sender, e) => DiscoveryProgressChanged?.Invoke(this, e);
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        /// <summary>Starts a search unless one is running; earlier responses are dropped.</summary>
        public void StartDiscovery()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::StartDiscovery");
            // A running search is neither restarted nor cleared; the call returns quietly.
            if (IsBusy)
            {
                return;
            }
            lock (listLock)
            {
                discoveryResponseList.Clear();
            }
            // The port list is rebuilt on each start, so changed settings take effect on the next
            // search.
            InitializeDiscoveryPortList();
            state = NetworkDeviceDiscoveryStateType.Waiting_For_Port;
            // ToArray gives the worker its own snapshot, independent of later changes to
            // discoveryPorts.
            worker.RunWorkerAsync(discoveryPorts.ToArray());
        }

        public void CancelDiscovery()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::CancelDiscovery");
            if (IsBusy)
            {
                // Only a request; the worker loop sees it at its next check and closes its sockets
                // in the finally block.
                worker.CancelAsync();
            }
        }

        /// <summary>Reads the discovery settings; the base has none.</summary>
        public virtual void LoadOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::LoadOptionSettings");
        }

        /// <summary>Stores the discovery settings; the base has none.</summary>
        public virtual void SaveOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::SaveOptionSettings");
        }

        public void Dispose()
        {
            // Cancellation is only requested here; the worker finishes its current poll on its
            // own.
            CancelDiscovery();
            worker.Dispose();
        }

        /// <summary>Fills the list of UDP ports to search on; the base starts it empty.</summary>
        protected virtual void InitializeDiscoveryPortList()
        {
            discoveryPorts.Clear();
        }

        protected void AddDiscoveryPort(int port)
        {
            // Duplicates are ignored, so each port gets one socket.
            if (!discoveryPorts.Contains(port))
            {
                discoveryPorts.Add(port);
            }
        }

        /// <summary>Adds a response once; a second response equal to a listed one is dropped.</summary>
        protected void AddDiscoveryResponseToList(IDiscoveryResponse discoveryResponse)
        {
            if (discoveryResponse == null)
            {
                return;
            }
            lock (listLock)
            {
                foreach (IDiscoveryResponse listed in discoveryResponseList)
                {
                    // Uses the response type's own Equals, so what counts as the same device is up
                    // to that type.
                    if (listed.Equals(discoveryResponse))
                    {
                        return;
                    }
                }
                discoveryResponseList.Add(discoveryResponse);
            }
        }

        /// <summary>Sends the discovery command on the socket bound to one discovery port.</summary>
        protected virtual void SendDiscoveryCommand(Socket discoverySocket)
        {
        }

        protected virtual void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte[] responseData, int responseLength)
        {
        }

        /// <summary>True when the datagram is the own discovery command heard back.</summary>
        protected virtual bool IsEcho(int port, byte[] dataBuffer, int dataLength)
        {
            // The base treats no datagram as an echo.
            return false;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            const string methodName = "::worker_DoWork";
            int[] ports = (int[])e.Argument;
            List<Socket> sockets = new List<Socket>();
            try
            {
                foreach (int port in ports)
                {
                    // IPv4 only.
                    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, port);
                    try
                    {
                        // ReuseAddress is set before Bind, so the port can be shared with other
                        // sockets on the host. EnableBroadcast lets SendDiscoveryCommand send to a
                        // broadcast address.
                        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                        socket.EnableBroadcast = true;
                        socket.Bind(localEndPoint);
                    }
                    catch (SocketException ex)
                    {
                        // A port that cannot be bound is skipped and the search goes on with the
                        // rest. PortAccessErrorEvent is raised directly on the worker thread.
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + methodName + ": port " + port + ": " + ex.Message);
                        socket.Close();
                        PortAccessErrorEvent?.Invoke(this, new DiscoveryPortAccessErrorEventArgs(localEndPoint));
                        continue;
                    }
                    sockets.Add(socket);
                }

                // Set even when no socket was bound.
                state = NetworkDeviceDiscoveryStateType.Searching;
                foreach (Socket socket in sockets)
                {
                    try
                    {
                        // A failed send is traced and that socket still listens; the other sockets
                        // still send.
                        SendDiscoveryCommand(socket);
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + methodName + ": send: " + ex.Message);
                    }
                }

                byte[] buffer = new byte[RECEIVE_BUFFER_SIZE];
                Stopwatch stopwatch = Stopwatch.StartNew();
                int lastPercent = -1;
                // The loop ends by elapsed time, not by the number of responses.
                while (stopwatch.ElapsedMilliseconds < DISCOVERY_SEARCH_TIME)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // For example, 1500 ms elapsed gives 100 * 1500 / 3000 = 50; a report is made
                    // only when the whole percent changes.
                    int percent = (int)(100 * stopwatch.ElapsedMilliseconds / DISCOVERY_SEARCH_TIME);
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        worker.ReportProgress(percent);
                    }
                    // Socket.Select throws on empty lists, so with no bound socket the loop only
                    // sleeps until the time runs out.
                    if (sockets.Count == 0)
                    {
                        System.Threading.Thread.Sleep(RECEIVE_POLL_TIME);
                        continue;
                    }
                    // Select removes the sockets that are not readable from the list it gets, so
                    // it receives a copy; its timeout is in microseconds (100 * 1000 = 100 ms).
                    List<Socket> readable = new List<Socket>(sockets);
                    Socket.Select(readable, null, null, RECEIVE_POLL_TIME * 1000);
                    foreach (Socket socket in readable)
                    {
                        // Placeholder that ReceiveFrom replaces with the sender's address.
                        EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                        int length;
                        try
                        {
                            length = socket.ReceiveFrom(buffer, ref remote);
                        }
                        catch (SocketException ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + methodName + ": receive: " + ex.Message);
                            // A failed receive skips only this socket for this round.
                            continue;
                        }
                        IPEndPoint localEndPoint = (IPEndPoint)socket.LocalEndPoint;
                        // Empty datagrams and echoes are dropped. IsEcho gets the local port, so
                        // an override can compare against what it sent on that port.
                        if ((length <= 0) || IsEcho(localEndPoint.Port, buffer, length))
                        {
                            continue;
                        }
                        // Copies exactly length bytes, because the shared buffer is overwritten by
                        // the next receive.
                        byte[] data = new byte[length];
                        Array.Copy(buffer, data, length);
                        try
                        {
                            // Exceptions from the override are traced and do not end the search.
                            ProcessDiscoveryResponse(localEndPoint, (IPEndPoint)remote, data, length);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + methodName + ": response from " + remote + ": " + ex.Message);
                        }
                    }
                }
                // The loop can end below 100 percent, e.g. at 97, so the final value is sent
                // explicitly.
                worker.ReportProgress(100);
                // Not reached on cancellation; RunWorkerCompletedEventArgs.Result then throws, so
                // handlers read DiscoveryResponseList instead.
                e.Result = DiscoveryResponseList;
            }
            finally
            {
                // Closes every bound socket on a normal end, on cancellation or on an exception;
                // sockets that failed to bind were already closed.
                foreach (Socket socket in sockets)
                {
                    socket.Close();
                }
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reset before the event is raised, so handlers see Stopped whether the search ended,
            // was cancelled or failed.
            state = NetworkDeviceDiscoveryStateType.Stopped;
            DiscoveryCompleted?.Invoke(this, e);
        }
    }
}
