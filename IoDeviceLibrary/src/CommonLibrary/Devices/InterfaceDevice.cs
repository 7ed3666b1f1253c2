/*
 * Holds a device's interface port, name, description and connection state, and runs opening and
 * closing that port. Connect moves the state through Connecting to Connected or Cannot_Connect by
 * way of the overridable OpenConnection. Close marks the close as external, calls CloseConnection
 * and leaves the state Not_Connected, and Reconnect chains the two with an optional sleep. The
 * device listens to the port's PropertyChanged: a change of Connected that the device did not
 * cause either drops the state and calls HandleLostConnection or brings the state back to
 * Connected, and any other port change is raised again as the device's own. Name, description and
 * port settings are read and written through XML and hashtables.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Base class of the devices that talk through an interface port. It owns the port (and its
    /// event subscriptions), the connection state, the device name and description, and the
    /// open/close sequence; derived devices choose the port and add their protocol.
    /// </summary>
    [XmlRoot("InterfaceDevice")]
    [ComVisible(false)]
    public class InterfaceDevice : JsonSerializableBase, ICommunicationsDevice
    {
        #region Private and protected members

        /// <summary>
        /// Prefix of every trace line of this class, and the default ReadXmlEndElementName.
        /// </summary>
        private const string className = "InterfaceDevice";

        /// <summary>
        /// These names serve three uses: XML element names, keys in ToHashtable and FromHashtable,
        /// and the property names that the DeviceName and DeviceDescription setters raise. Renaming
        /// one changes all three.
        /// </summary>
        protected const string XML_DeviceName = "DeviceName";
        protected const string XML_DeviceDescription = "DeviceDescription";
        protected const string XML_InterfacePort = "InterfacePort";

        private IInterfacePort interfacePort;
        private ConnectionStateType connectionState;
        private string deviceName;
        private string deviceDescription;
        /// <summary>
        /// Set only while Reconnect(int) runs; its finally block clears it even when Connect
        /// throws.
        /// </summary>
        private bool reconnecting;
        /// <summary>True while the device closes its own port, which is no lost connection.</summary>
        private bool closingConnection;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        #endregion

        #region Properties

        /// <summary>The port the device talks through; setting it moves the event subscriptions.</summary>
        [XmlIgnore]
        public IInterfacePort InterfacePort
        {
            get { return interfacePort; }
            set
            {
                // Assigning the same port again does nothing, so there is no unsubscribe and
                // resubscribe and no change event.
                if (interfacePort == value)
                {
                    return;
                }
                // The old port is only unsubscribed here, not closed or disposed, so its events
                // stop reaching this device while it stays open.
                if (interfacePort != null)
                {
                    UnsubscribeInterfacePortEvents(interfacePort);
                }
                interfacePort = value;
                if (interfacePort != null)
                {
                    // Parent is set before subscribing, so the port knows its device before any of
                    // its events are handled.
                    interfacePort.Parent = this;
                    SubscribeInterfacePortEvents(interfacePort);
                }
                OnPropertyChanged(nameof(InterfacePort));
            }
        }

        /// <summary>The kind of port the device uses, as saved in the settings.</summary>
        [XmlIgnore]
        public InterfacePortTypes InterfacePortType { get; set; }

        /// <summary>Name of the kind of device, as the device families list them.</summary>
        [XmlIgnore]
        public string InterfaceDeviceType { get; set; }

        [XmlIgnore]
        public bool InterfacePortConnected
        {
            // False when there is no port or the port is disposed; Disposed is checked before
            // Connected, so a disposed port is never asked for its Connected value.
            get { return (interfacePort != null) && !interfacePort.Disposed && interfacePort.Connected; }
        }

        [XmlIgnore]
        public virtual ConnectionStateType ConnectionState
        {
            get { return connectionState; }
            protected set
            {
                // A change event is raised only when the value really changes, so setting
                // Connecting twice raises it once.
                if (connectionState != value)
                {
                    connectionState = value;
                    OnPropertyChanged(nameof(ConnectionState));
                }
            }
        }

        [XmlIgnore]
        public bool NotConnected
        {
            // True for every state other than Connected, including Connecting and Cannot_Connect.
            get { return ConnectionState != ConnectionStateType.Connected; }
        }

        [XmlIgnore]
        public bool Reconnecting
        {
            get { return reconnecting; }
        }

        [XmlElement(XML_DeviceName)]
        public virtual string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (deviceName != value)
                {
                    deviceName = value;
                    OnPropertyChanged(XML_DeviceName);
                }
            }
        }

        [XmlElement(XML_DeviceDescription)]
        public virtual string DeviceDescription
        {
            get { return deviceDescription; }
            set
            {
                if (deviceDescription != value)
                {
                    deviceDescription = value;
                    OnPropertyChanged(XML_DeviceDescription);
                }
            }
        }

        /// <summary>Text naming the device and where it is reached, for traces and messages.</summary>
        [XmlIgnore]
        public virtual string EndpointDescription
        {
            get
            {
                // Uses the description when the name is null or empty. Example: name "",
                // description "Amp", and a port whose ToString is "port-1" give "Amp (port-1)".
                string name = string.IsNullOrEmpty(DeviceName) ? DeviceDescription : DeviceName;
                return (interfacePort == null) ? name : name + " (" + interfacePort.ToString() + ")";
            }
        }

        [XmlIgnore]
        public ICommunicationsDevice Parent { get; set; }

        /// <summary>True after a caller closed the device, until it connects again.</summary>
        [XmlIgnore]
        public bool ExternalClose { get; protected set; }

        [XmlIgnore]
        public bool Disposed { get; private set; }

        #endregion

        #region Constructors

        public InterfaceDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InterfaceDevice()");
            InitializeProperties();
        }

        public InterfaceDevice(ICommunicationsDevice device)
            : this()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InterfaceDevice(ICommunicationsDevice)");
            // A null source leaves the defaults that this() set.
            if (device == null)
            {
                return;
            }
            // Copies only the name, description and Parent; the port and the connection state are
            // not taken from the source.
            DeviceName = device.DeviceName;
            DeviceDescription = device.DeviceDescription;
            Parent = device.Parent;
        }

        #endregion

        #region Public methods

        /// <summary>Opens the connection: Connecting, then Connected or Cannot_Connect.</summary>
        public virtual void Connect()
        {
            const string methodName = "::Connect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + methodName);
            // Once Dispose has run, every Connect throws ObjectDisposedException before any state
            // changes.
            if (Disposed)
            {
                throw new ObjectDisposedException(className + methodName + ": " + DeviceDescription);
            }
            // Clearing ExternalClose lets HandleInterfacePortPropertyChanged follow the port back
            // up and lets ReconnectInBackground run again.
            ExternalClose = false;
            ConnectionState = ConnectionStateType.Connecting;
            try
            {
                OpenConnection();
                // The result comes from the port after OpenConnection returns. An open that does
                // not throw but leaves the port unconnected still ends in Cannot_Connect.
                ConnectionState = InterfacePortConnected ? ConnectionStateType.Connected : ConnectionStateType.Cannot_Connect;
            }
            catch (Exception)
            {
                // The state is set before the rethrow, so listeners see Cannot_Connect and the
                // caller still receives the exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw;
            }
        }

        public virtual void Reconnect()
        {
            Reconnect(0);
        }

        /// <summary>Closes, waits delayBetweenAttempts milliseconds and connects again.</summary>
        public virtual void Reconnect(int delayBetweenAttempts)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::Reconnect(int)");
            reconnecting = true;
            try
            {
                // Close sets ExternalClose and the following Connect clears it. Example:
                // Reconnect(500) closes, sleeps 500 ms on the calling thread, then connects; if
                // Connect throws, the exception reaches the caller and the finally block still
                // clears reconnecting.
                Close("reconnect");
                // A delay of zero or less skips the sleep.
                if (delayBetweenAttempts > 0)
                {
                    Thread.Sleep(delayBetweenAttempts);
                }
                Connect();
            }
            finally
            {
                reconnecting = false;
            }
        }

        public virtual void Close(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::Close: " + reason);
            // Set before the port is closed, so a port that reports itself open again is not
            // followed back up, and ReconnectInBackground refuses to start until the next Connect.
            ExternalClose = true;
            CloseConnection(reason);
            // Reached only when CloseConnection does not throw; the state becomes Not_Connected
            // even when there is no port.
            ConnectionState = ConnectionStateType.Not_Connected;
        }

        public virtual void Dispose()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::Dispose");
            // A second Dispose returns at once.
            if (Disposed)
            {
                return;
            }
            try
            {
                // A failing close is only traced, so dispose still marks the device disposed and
                // releases the port.
                Close("dispose");
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::Dispose: " + ex.Message);
            }
            Disposed = true;
            if (interfacePort != null)
            {
                // Unsubscribing before the port is disposed keeps events that the port raises
                // while disposing from reaching this device.
                UnsubscribeInterfacePortEvents(interfacePort);
                interfacePort.Dispose();
            }
        }

        /// <summary>Reads the option settings of the device; the base has none.</summary>
        public virtual void LoadOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::LoadOptionSettings");
        }

        public override string ToString()
        {
            // The runtime type name; for example, a NetworkControlInterfaceDevice instance gives
            // "NetworkControlInterfaceDevice".
            return GetType().Name;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an ICommunicationsDevice becomes null through the as cast, so
            // the result is false.
            return Equals(this, obj as ICommunicationsDevice);
        }

        public virtual bool Equals(ICommunicationsDevice value)
        {
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            // The XOR of the name and description hashes, with null treated as empty. Devices that
            // Equals finds equal have the same name and description, and so the same hash.
            return (DeviceName ?? string.Empty).GetHashCode() ^ (DeviceDescription ?? string.Empty).GetHashCode();
        }

        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public virtual string[] ToStringArray()
        {
            return new string[] { DeviceName, DeviceDescription };
        }

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            // Reads two consecutive entries starting at startIndex and returns 2, the number of
            // entries consumed, so that callers can move their index on. The StringCollection
            // indexer throws ArgumentOutOfRangeException when fewer than two entries remain.
            DeviceName = propertiesList[startIndex];
            DeviceDescription = propertiesList[startIndex + 1];
            return 2;
        }

        public override void WriteXml(XmlWriter writer)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::WriteXml");
            // Writes the name, then the description, then the port. The port's own XML is wrapped
            // in an InterfacePort element only when a port exists, and ParseXml reads those same
            // element names.
            WriteString(writer, XML_DeviceName, DeviceName);
            WriteString(writer, XML_DeviceDescription, DeviceDescription);
            if (interfacePort != null)
            {
                writer.WriteStartElement(XML_InterfacePort);
                interfacePort.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion

        #region Protected methods

        /// <summary>Sets the defaults; called by the constructor.</summary>
        protected virtual void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            // Written to the field, not the property, so no change event is raised during
            // construction. A name or description that is already set is kept; a null one becomes
            // empty.
            connectionState = ConnectionStateType.Not_Connected;
            if (deviceName == null)
            {
                deviceName = string.Empty;
            }
            if (deviceDescription == null)
            {
                deviceDescription = string.Empty;
            }
            // Derived overrides call this first and then set their own end element name, which
            // replaces this one.
            ReadXmlEndElementName = className;
        }

        protected virtual void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::OpenConnection");
            // With no port, the InvalidOperationException passes through Connect, which records
            // Cannot_Connect and rethrows.
            if (interfacePort == null)
            {
                throw new InvalidOperationException(className + "::OpenConnection: no interface port");
            }
            interfacePort.Connect();
        }

        protected virtual void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::CloseConnection: " + reason);
            // A missing or disposed port is skipped, so Close still ends in Not_Connected.
            if ((interfacePort != null) && !interfacePort.Disposed)
            {
                // While the port closes, its Connected change is not reported as a lost
                // connection. The finally block clears the flag even if the port's Close throws.
                closingConnection = true;
                try
                {
                    interfacePort.Close(reason);
                }
                finally
                {
                    closingConnection = false;
                }
            }
        }

        /// <summary>Throws when the port cannot send or receive.</summary>
        protected virtual void AssertConnection()
        {
            // Checks the port alone, not ConnectionState, so a port that is up counts as connected
            // even during Connecting.
            if ((interfacePort == null) || !interfacePort.Connected)
            {
                throw new System.IO.IOException(EndpointDescription + ": not connected");
            }
        }

        protected virtual void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            // Called by the InterfacePort setter for the new port, and the unsubscribe method for
            // the old one; overrides that add handlers keep the two sides matched.
            value.PropertyChanged += HandleInterfacePortPropertyChanged;
        }

        protected virtual void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            value.PropertyChanged -= HandleInterfacePortPropertyChanged;
        }

        /// <summary>
        /// Follows the port's connection: a port that closes on its own leaves the device
        /// Not_Connected and is handed to HandleLostConnection; other port properties are raised
        /// again as device properties.
        /// </summary>
        protected virtual void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name, which can mean that every property changed, is
            // ignored and not passed on.
            if ((e == null) || string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }
            // Connected is handled entirely here and never raised again as a device property.
            if (e.PropertyName == "Connected")
            {
                // Only a drop while the state is Connected counts. A drop during Connecting is
                // left for Connect to settle. Trace: the state is Connected, the port reports
                // itself closed and closingConnection is false, so the state becomes Not_Connected
                // and HandleLostConnection runs; during the device's own close, only the state
                // changes.
                if (!InterfacePortConnected && (ConnectionState == ConnectionStateType.Connected))
                {
                    ConnectionState = ConnectionStateType.Not_Connected;
                    if (!InterfacePortConnected && !closingConnection)
                    {
                        HandleLostConnection();
                    }
                }
                else if (InterfacePortConnected && (ConnectionState == ConnectionStateType.Not_Connected) && !ExternalClose)
                {
                    // The port opened again on its own (e.g. a streamer's socket reopened on a new
                    // adapter): the device follows it back up.
                    ConnectionState = ConnectionStateType.Connected;
                }
                return;
            }
            // Other port changes are raised again with this device as the sender.
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// The port closed on its own while the device was connected (the device did not close
        /// it); the base does nothing more.
        /// </summary>
        protected virtual void HandleLostConnection()
        {
        }

        /// <summary>
        /// Reconnects on a pool thread after delayBetweenAttempts milliseconds; not while the
        /// device is being closed (Close sets ExternalClose): a part that goes down then is no
        /// lost link.
        /// </summary>
        protected void ReconnectInBackground(int delayBetweenAttempts)
        {
            // ExternalClose is checked once, when the reconnect is queued.
            if (ExternalClose)
            {
                return;
            }
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory, className + "::ReconnectInBackground: " + EndpointDescription);
            // Exceptions are caught inside the work item, because an unhandled exception on a pool
            // thread ends the process.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    Reconnect(delayBetweenAttempts);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::ReconnectInBackground: " + EndpointDescription + ": " + ex.Message);
                }
            });
        }

        /// <summary>Reports a failed open, an unanswered command or a lost connection.</summary>
        protected virtual void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            // e must not be null, because the trace line reads its CommunicationTimeoutType before
            // any handler runs.
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::OnDeviceCommunicationTimeout: " + EndpointDescription + ": " + e.CommunicationTimeoutType);
            DeviceCommunicationTimeout?.Invoke(this, e);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling member's name when no name is passed; the
            // setters in this class pass their names explicitly.
            OnPropertyChanged(this, propertyName);
        }

        /// <summary>Raises a change with its sender: a unit passes on a change of a part as the part's.</summary>
        protected void OnPropertyChanged(object sender, string propertyName)
        {
            // Copying the handler to a local keeps an unsubscribe on another thread from nulling
            // it between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>Two devices are equal when their name and description are.</summary>
        protected virtual bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            // The same reference, and so also two nulls, counts as equal.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            // Compares only the name and description, with ordinal, case-sensitive string
            // equality; the port and the state are ignored.
            return (a.DeviceName == b.DeviceName) && (a.DeviceDescription == b.DeviceDescription);
        }

        protected override void ParseXml(XmlReader reader)
        {
            // Element names not listed here are ignored at this level.
            switch (reader.Name)
            {
                case XML_DeviceName:
                    DeviceName = GetXmlText(reader);
                    break;
                case XML_DeviceDescription:
                    DeviceDescription = GetXmlText(reader);
                    break;
                case XML_InterfacePort:
                    // Port settings are read only when a port exists, is an XmlSerializableBase,
                    // and the element is not empty; no port is created from the XML.
                    XmlSerializableBase port = interfacePort as XmlSerializableBase;
                    if ((port != null) && !reader.IsEmptyElement)
                    {
                        port.ReadXml(reader, XML_InterfacePort);
                    }
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            // Hashtable.Add throws ArgumentException on a key that is already present, so derived
            // overrides have to use keys of their own.
            hashtable.Add(XML_DeviceName, DeviceName);
            hashtable.Add(XML_DeviceDescription, DeviceDescription);
            if (interfacePort != null)
            {
                hashtable.Add(XML_InterfacePort, interfacePort.ToHashtable());
            }
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            // The key is cast to string; a key of another type throws InvalidCastException.
            switch ((string)entry.Key)
            {
                case XML_DeviceName:
                    DeviceName = (string)entry.Value;
                    break;
                case XML_DeviceDescription:
                    DeviceDescription = (string)entry.Value;
                    break;
                case XML_InterfacePort:
                    // Applied only to an existing port and only when the value is a Hashtable; no
                    // port is created from the data.
                    if ((interfacePort != null) && (entry.Value is Hashtable))
                    {
                        interfacePort.FromHashtable((Hashtable)entry.Value);
                    }
                    break;
            }
        }

        #endregion
    }
}
