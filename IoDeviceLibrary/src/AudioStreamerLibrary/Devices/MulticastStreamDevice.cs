namespace AudioStreamerLibrary.Devices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;

    using CommonLibrary;
    using CommonLibrary.BaseTypes;
    using CommonLibrary.Devices;
    using CommonLibrary.IO;

    /// <summary>
    /// A stream device that sends each packet to a list of end points (multicast groups or
    /// speakers), one socket per end point, or, with BroadcastEnabled, only to its own remote end
    /// point. The list is kept in MulticastEndPoints and written with the device's XML and JSON.
    /// </summary>
    [ComVisible(false)]
    public abstract class MulticastStreamDevice : NetworkStreamInterfaceDevice, IMulticastStreamDevice
    {
        private const string className = "MulticastStreamDevice";

        private const string XML_BroadcastEnabled = "BroadcastEnabled";
        private const string XML_MulticastEndPoints = "MulticastEndPoints";
        private const string XML_MulticastEndPoint = "MulticastEndPoint";

        private readonly object endPointLock = new object();
        private readonly List<MulticastEndPoint> endPointList = new List<MulticastEndPoint>();
        private readonly List<INetworkStreamInterfaceDevice> multicastSocketList = new List<INetworkStreamInterfaceDevice>();
        private bool broadcastEnabled;
        private int rtpStreamPort;
        private int udpStreamPort;

        protected MulticastStreamDevice()
            : base()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::MulticastStreamDevice");
        }

        #region Properties

        public object EndPointLock
        {
            get { return endPointLock; }
        }

        public ReadOnlyCollection<MulticastEndPoint> MulticastEndPoints
        {
            get
            {
                lock (endPointLock)
                {
                    return new List<MulticastEndPoint>(endPointList).AsReadOnly();
                }
            }
        }

        public int EndPointCount
        {
            get { return endPointList.Count; }
        }

        /// <summary>
        /// Sends to the device's own remote end point instead of the end point list.
        /// </summary>
        public bool BroadcastEnabled
        {
            get { return broadcastEnabled; }
            set
            {
                if (broadcastEnabled != value)
                {
                    broadcastEnabled = value;
                    OnPropertyChanged(XML_BroadcastEnabled);
                }
            }
        }

        /// <summary>
        /// Port the stream goes to over RTP; RemotePort follows it while NetworkProtocol is RTP.
        /// </summary>
        public int RtpStreamPort
        {
            get { return rtpStreamPort; }
            set
            {
                rtpStreamPort = value;
                if (NetworkProtocol == NetworkProtocolType.RTP)
                {
                    RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Port the stream goes to over plain UDP; RemotePort follows it while NetworkProtocol is
        /// UDP.
        /// </summary>
        public int UdpStreamPort
        {
            get { return udpStreamPort; }
            set
            {
                udpStreamPort = value;
                if (NetworkProtocol == NetworkProtocolType.UDP)
                {
                    RemotePort = value;
                }
            }
        }

        /// <summary>
        /// True while a socket to one of the end points is open.
        /// </summary>
        public bool MulticastConnected
        {
            get
            {
                lock (endPointLock)
                {
                    return multicastSocketList.Any(socket => !socket.NotConnected);
                }
            }
        }

        /// <summary>
        /// The end point list itself; callers lock EndPointLock.
        /// </summary>
        protected List<MulticastEndPoint> EndPointList
        {
            get { return endPointList; }
        }

        /// <summary>
        /// One socket per end point, in the order of the end point list.
        /// </summary>
        protected List<INetworkStreamInterfaceDevice> MulticastSocketList
        {
            get { return multicastSocketList; }
        }

        #endregion

        #region IMulticaster

        public abstract IMulticastStreamDevice Clone();

        public abstract void LoadMulticastList();

        public abstract void SaveMulticastList();

        /// <summary>
        /// Settings of this level are the end point list, which LoadMulticastList and
        /// SaveMulticastList keep.
        /// </summary>
        public override void LoadOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::LoadOptionSettings");
        }

        public virtual void SaveOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::SaveOptionSettings");
        }

        public virtual void UpdateMulticastList(List<NetworkDeviceEndPoint> mulicastList)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::UpdateMulticastList");

            ClearMulticastList();
            foreach (NetworkDeviceEndPoint endPoint in mulicastList)
            {
                AddEndPoint(endPoint);
            }
        }

        public virtual void ClearMulticastList()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::ClearMulticastList");

            lock (endPointLock)
            {
                foreach (INetworkStreamInterfaceDevice socket in multicastSocketList)
                {
                    socket.Dispose();
                }
                multicastSocketList.Clear();
                endPointList.Clear();
            }
            OnListChanged(null);
        }

        public virtual int AddEndPoint(MulticastEndPoint endPoint)
        {
            lock (endPointLock)
            {
                InsertEndPoint(endPointList.Count, endPoint);
                return endPointList.Count - 1;
            }
        }

        public int AddEndPoint(NetworkDeviceEndPoint endPoint)
        {
            return AddEndPoint(new MulticastEndPoint(true, string.Empty, endPoint.AddressString, endPoint.Port));
        }

        public virtual void InsertEndPoint(int index, MulticastEndPoint endPoint)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::InsertEndPoint: " + endPoint.ToString());

            lock (endPointLock)
            {
                NetworkStreamInterfaceDevice socket = new NetworkStreamInterfaceDevice(endPoint.AddressString, endPoint.Port, NetworkProtocol)
                {
                    MulticastAdapterIndex = MulticastAdapterIndex,
                    MulticastTimeToLive = MulticastTimeToLive,
                    SocketTimeOut = SocketTimeOut,
                    SendBufferSize = SendBufferSize
                };
                endPointList.Insert(index, endPoint);
                multicastSocketList.Insert(index, socket);
                if (!NotConnected && !BroadcastEnabled && endPoint.Enabled)
                {
                    openSocket(socket);
                }
            }
            OnListChanged(null);
        }

        public void InsertEndPoint(int index, NetworkDeviceEndPoint endPoint)
        {
            InsertEndPoint(index, new MulticastEndPoint(true, string.Empty, endPoint.AddressString, endPoint.Port));
        }

        public virtual void RemoveEndPoint(int index)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::RemoveEndPoint: " + index.ToString());

            lock (endPointLock)
            {
                multicastSocketList[index].Dispose();
                multicastSocketList.RemoveAt(index);
                endPointList.RemoveAt(index);
            }
            OnListChanged(null);
        }

        public virtual void RemoveEndPoint(NetworkDeviceEndPoint endPoint)
        {
            lock (endPointLock)
            {
                int index = indexOf(endPoint);
                if (index >= 0)
                {
                    RemoveEndPoint(index);
                }
            }
        }

        /// <summary>
        /// The index of the end point with endPoint's address and port; -1 when there is none.
        /// </summary>
        private int indexOf(NetworkDeviceEndPoint endPoint)
        {
            return endPointList.FindIndex(item => item.AddressString == endPoint.AddressString && item.Port == endPoint.Port);
        }

        public bool GetEndPointEnableState(int index)
        {
            return endPointList[index].Enabled;
        }

        public void SetEndPointEnableState(int index, bool value)
        {
            lock (endPointLock)
            {
                endPointList[index].Enabled = value;
                INetworkStreamInterfaceDevice socket = multicastSocketList[index];
                if (!value && !socket.NotConnected)
                {
                    socket.Close("end point disabled");
                }
                else if (value && !NotConnected && !BroadcastEnabled)
                {
                    openSocket(socket);
                }
            }
            OnListChanged(null);
        }

        /// <summary>
        /// The enable state of the end point that prints as endPoint (address:port); false when
        /// there is none.
        /// </summary>
        public bool GetEndPointEnableState(string endPoint)
        {
            int index = endPointList.FindIndex(item => item.ToString() == endPoint);
            return index >= 0 && GetEndPointEnableState(index);
        }

        public bool GetEndPointEnableState(NetworkDeviceEndPoint endPoint)
        {
            return GetEndPointEnableState(endPoint.ToString());
        }

        public void SetEndPointEnableState(NetworkDeviceEndPoint endPoint, bool value)
        {
            int index = indexOf(endPoint);
            if (index >= 0)
            {
                SetEndPointEnableState(index, value);
            }
        }

        public string GetEndPointGroupName(int index)
        {
            return endPointList[index].GroupName;
        }

        public void SetEndPointGroupName(int index, string value)
        {
            endPointList[index].GroupName = value;
            OnListChanged(null);
        }

        public string GetEndPointIpAddress(int index)
        {
            return endPointList[index].AddressString;
        }

        public virtual void SetEndPointIpAddress(int index, string value)
        {
            lock (endPointLock)
            {
                MulticastEndPoint endPoint = endPointList[index];
                RemoveEndPoint(index);
                InsertEndPoint(index, new MulticastEndPoint(endPoint.Enabled, endPoint.GroupName, value, endPoint.Port));
            }
        }

        public int GetEndPointPort(int index)
        {
            return endPointList[index].Port;
        }

        public virtual void SetEndPointPort(int index, int value)
        {
            lock (endPointLock)
            {
                MulticastEndPoint endPoint = endPointList[index];
                RemoveEndPoint(index);
                InsertEndPoint(index, new MulticastEndPoint(endPoint.Enabled, endPoint.GroupName, endPoint.AddressString, value));
            }
        }

        public bool ContainsEndPoint(NetworkDeviceEndPoint endPoint)
        {
            lock (endPointLock)
            {
                return endPointList.Any(item => item.AddressString == endPoint.AddressString && item.Port == endPoint.Port);
            }
        }

        /// <summary>
        /// The end points as "address:port" items joined by ',', disabled ones left out.
        /// </summary>
        public string GetMulticastEndpointList()
        {
            lock (endPointLock)
            {
                return string.Join(",", endPointList.Where(item => item.Enabled).Select(item => item.AddressString + ":" + item.Port.ToString()));
            }
        }

        #endregion

        #region Streaming

        /// <summary>
        /// Sends to the own remote end point when broadcasting, else to every enabled end point
        /// that is open (the end points open with the device, never on the packet path, so a
        /// device that could not open sends nothing). Returns the bytes written to the last socket.
        /// </summary>
        public override int Send(byte[] dataToSend, int dataLength)
        {
            if (BroadcastEnabled)
            {
                return base.Send(dataToSend, dataLength);
            }

            int written = 0;
            lock (endPointLock)
            {
                for (int index = 0; index < multicastSocketList.Count; index++)
                {
                    INetworkStreamInterfaceDevice socket = multicastSocketList[index];
                    if (!endPointList[index].Enabled)
                    {
                        continue;
                    }
                    if (!socket.NotConnected)
                    {
                        written = socket.Send(dataToSend, dataLength);
                    }
                }
            }
            return written;
        }

        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::OpenConnection: " + EndpointDescription);

            base.OpenConnection();
        }

        /// <summary>
        /// Opens the device, then its enabled end points: once the device is open, so that an end
        /// point added while it opened is opened as well, and every end point is open before the
        /// first packet. A device that cannot open opens none.
        /// </summary>
        public override void Connect()
        {
            base.Connect();

            if (BroadcastEnabled || NotConnected)
            {
                return;
            }
            lock (endPointLock)
            {
                for (int index = 0; index < multicastSocketList.Count; index++)
                {
                    if (endPointList[index].Enabled)
                    {
                        openSocket(multicastSocketList[index]);
                    }
                }
            }
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::CloseConnection: " + reason);

            lock (endPointLock)
            {
                foreach (INetworkStreamInterfaceDevice socket in multicastSocketList)
                {
                    if (!socket.NotConnected)
                    {
                        socket.Close(reason);
                    }
                }
            }
            base.CloseConnection(reason);
        }

        /// <summary>
        /// Ends the stream to the end points; the device itself stays connected. The end point
        /// sockets are datagram sockets that keep no stream, so they stay open: reopening one
        /// waits out its socket time-out under Mono, which held the next playback back that long
        /// for each end point.
        /// </summary>
        public void CloseMulticastStream()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::CloseMulticastStream: " + EndpointDescription);
        }

        public override void Dispose()
        {
            lock (endPointLock)
            {
                foreach (INetworkStreamInterfaceDevice socket in multicastSocketList)
                {
                    socket.Dispose();
                }
                multicastSocketList.Clear();
            }
            base.Dispose();
        }

        /// <summary>
        /// Raised when the end point list changed; listeners see it as a MulticastEndPoints
        /// property change.
        /// </summary>
        protected virtual void OnListChanged(ListChangedEventArgs e)
        {
            OnPropertyChanged("MulticastEndPoints");
        }

        private void openSocket(INetworkStreamInterfaceDevice socket)
        {
            if (!socket.NotConnected)
            {
                return;
            }
            try
            {
                socket.Connect();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, className + "::openSocket: " + socket.RemoteEndPoint.ToString() + ": " + ex.Message);
            }
        }

        #endregion

        #region Serialization

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            writer.WriteElementString(XML_BroadcastEnabled, BroadcastEnabled.ToString());
            writer.WriteStartElement(XML_MulticastEndPoints);
            foreach (MulticastEndPoint endPoint in MulticastEndPoints)
            {
                writer.WriteStartElement(XML_MulticastEndPoint);
                endPoint.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        protected override void ParseXml(XmlReader reader)
        {
            switch (reader.Name)
            {
                case XML_BroadcastEnabled:
                    BroadcastEnabled = bool.Parse(GetXmlText(reader));
                    break;
                case XML_MulticastEndPoints:
                    break;
                case XML_MulticastEndPoint:
                    MulticastEndPoint endPoint = new MulticastEndPoint();
                    endPoint.ReadXml(reader);
                    AddEndPoint(endPoint);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            base.ToHashtable(hashtable);
            hashtable.Add(XML_BroadcastEnabled, BroadcastEnabled);
            ArrayList endPoints = new ArrayList();
            foreach (MulticastEndPoint endPoint in MulticastEndPoints)
            {
                endPoints.Add(endPoint.ToHashtable());
            }
            hashtable.Add(XML_MulticastEndPoints, endPoints);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            switch ((string)entry.Key)
            {
                case XML_BroadcastEnabled:
                    BroadcastEnabled = Convert.ToBoolean(entry.Value);
                    break;
                case XML_MulticastEndPoints:
                    ClearMulticastList();
                    foreach (object item in (IEnumerable)entry.Value)
                    {
                        MulticastEndPoint endPoint = new MulticastEndPoint();
                        endPoint.FromHashtable(item as Hashtable);
                        AddEndPoint(endPoint);
                    }
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion
    }
}
