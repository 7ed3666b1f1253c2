/*
 * Holds what every interface port shares. A Connect/Close/Dispose sequence calls the derived
 * OpenConnection and CloseConnection, and raises PropertyChanged for Connected only when the state
 * actually flips. Byte counters feed a VpnTranscieverStatistics object, and a repeating timer
 * announces DataStats changes. Description, DelayBetweenTransmits and DataStatsTimerInterval are
 * read and written in XML and hashtable forms under the same names. The constructor calls
 * InitializeProperties, so overrides of it run before the derived constructor's body.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Base class of the interface ports (serial, socket, ...). It owns the open/close sequence, the
    /// disposal state, the data statistics and the common XML/JSON settings; the derived ports open,
    /// close, check and write their own connection.
    /// </summary>
    [ComVisible(false)]
    public abstract class InterfacePort : JsonSerializableBase, IInterfacePort
    {
        #region Private, protected members

        private const string className = "InterfacePort";

        protected const string XML_Description = "Description";
        protected const string XML_DelayBetweenTransmits = "DelayBetweenTransmits";
        protected const string XML_DataStatsTimerInterval = "DataStatsTimerInterval";

        private string description;
        private int delayBetweenTransmits;
        private VpnTranscieverStatistics dataStats;
        /// <summary>
        /// Created once in InitializeProperties and set to null by Dispose; the
        /// DataStatsTimerInterval accessors check for null.
        /// </summary>
        private Timer dataStatsTimer;
        private int txBytes;
        private int rxBytes;
        /// <summary>
        /// Running total, compared with each new value to find the bytes newly lost.
        /// </summary>
        private int txLostBytes;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<InterfaceTimeoutEventArgs> UnknownTimeout;

        #endregion

        #region Properties

        [XmlIgnore]
        public abstract bool Connected { get; }

        [XmlIgnore]
        public bool Disposed { get; private set; }

        [XmlElement(XML_Description)]
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged(XML_Description);
                }
            }
        }

        [XmlIgnore]
        public ICommunicationsDevice Parent { get; set; }

        [XmlIgnore]
        public IVpnTranscieverStatistics DataStats
        {
            get { return dataStats; }
        }

        /// <summary>
        /// Interval in milliseconds at which a DataStats property change is raised; 0 stops it.
        /// </summary>
        [XmlElement(XML_DataStatsTimerInterval)]
        public double DataStatsTimerInterval
        {
            // Reads 0 whenever the timer is off, even if an older Interval is still stored, so a
            // copied or saved setting of a stopped timer stays stopped.
            get { return (dataStatsTimer != null && dataStatsTimer.Enabled) ? dataStatsTimer.Interval : 0.0; }
            set
            {
                // After Dispose the timer is gone and the value is ignored.
                if (dataStatsTimer == null)
                {
                    return;
                }
                // Timer intervals must be above 0, so 0 or less is taken as the stop signal.
                if (value <= 0.0)
                {
                    dataStatsTimer.Enabled = false;
                }
                else
                {
                    dataStatsTimer.Interval = value;
                    dataStatsTimer.Enabled = true;
                }
                // Raised on every set, even when nothing changed.
                OnPropertyChanged(XML_DataStatsTimerInterval);
            }
        }

        /// <summary>Pause in milliseconds between two writes from the transmit queue.</summary>
        [XmlElement(XML_DelayBetweenTransmits)]
        public int DelayBetweenTransmits
        {
            get { return delayBetweenTransmits; }
            set
            {
                if (delayBetweenTransmits != value)
                {
                    delayBetweenTransmits = value;
                    OnPropertyChanged(XML_DelayBetweenTransmits);
                }
            }
        }

        /// <summary>Size of the latest send; each value set is counted in the statistics.</summary>
        [XmlIgnore]
        protected int TxBytes
        {
            get { return txBytes; }
            set
            {
                txBytes = value;
                // Only positive sizes reach the statistics; 0 or a negative value is stored but
                // not reported. TxData and TxProtocolData get the same size.
                if (value > 0)
                {
                    dataStats.TxData.Bytes = value;
                    dataStats.TxProtocolData.Bytes = value;
                }
            }
        }

        /// <summary>Size of the latest receive; each value set is counted in the statistics.</summary>
        [XmlIgnore]
        protected int RxBytes
        {
            get { return rxBytes; }
            set
            {
                rxBytes = value;
                if (value > 0)
                {
                    dataStats.RxData.Bytes = value;
                    dataStats.RxProtocolData.Bytes = value;
                }
            }
        }

        /// <summary>Running count of bytes that could not be sent; each increase is counted as lost.</summary>
        [XmlIgnore]
        protected int TxLostBytes
        {
            get { return txLostBytes; }
            set
            {
                // Only the increase is reported: e.g. 100 then 150 reports 50. Setting 0 reports
                // nothing and restarts the running total from 0.
                int lost = value - txLostBytes;
                txLostBytes = value;
                if (lost > 0)
                {
                    dataStats.TxData.LostBytes = lost;
                    dataStats.TxProtocolData.LostBytes = lost;
                }
            }
        }

        #endregion

        #region Constructors

        protected InterfacePort()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfacePort()");
            // Virtual call from the constructor: an override runs before its own class's
            // constructor body.
            InitializeProperties();
        }

        protected InterfacePort(IInterfacePort interfacePort)
            : this()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfacePort(IInterfacePort)");
            // Null leaves the defaults. Otherwise only the settings and Parent are copied, not the
            // connection or the statistics.
            if (interfacePort == null)
            {
                return;
            }
            Description = interfacePort.Description;
            DelayBetweenTransmits = interfacePort.DelayBetweenTransmits;
            DataStatsTimerInterval = interfacePort.DataStatsTimerInterval;
            Parent = interfacePort.Parent;
        }

        #endregion

        #region Public methods

        /// <summary>Opens the connection; the derived port does the work in OpenConnection.</summary>
        public virtual void Connect()
        {
            const string methodName = "::Connect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + methodName);
            // Checked before any open, so a disposed port never reaches OpenConnection.
            if (Disposed)
            {
                throw new ObjectDisposedException(className + methodName + ": " + Description);
            }
            // Connected is sampled around the open, so the change is raised only on a real
            // transition, not when an open port is opened again.
            bool wasConnected = Connected;
            OpenConnection();
            if (wasConnected != Connected)
            {
                OnPropertyChanged(nameof(Connected));
            }
        }

        public virtual void Reconnect()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Reconnect");
            // Close runs first; if it throws, Connect is not tried.
            Close(className + "::Reconnect");
            Connect();
        }

        /// <summary>Closes the connection, telling why; closing a closed port does nothing.</summary>
        public virtual void Close(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Close: " + reason);
            // Same before-and-after check as Connect. There is no Disposed check here, so Dispose
            // can use it.
            bool wasConnected = Connected;
            CloseConnection(reason);
            if (wasConnected != Connected)
            {
                OnPropertyChanged(nameof(Connected));
            }
        }

        public virtual void Dispose()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Dispose");
            if (Disposed)
            {
                return;
            }
            try
            {
                // A failing close is traced and swallowed, so the timer is still released and
                // Disposed is still set.
                Close(className + "::Dispose");
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::Dispose: " + ex.Message);
            }
            if (dataStatsTimer != null)
            {
                dataStatsTimer.Dispose();
                dataStatsTimer = null;
            }
            // Set only after the cleanup above, so from here on Connect throws.
            Disposed = true;
            GC.SuppressFinalize(this);
        }

        public abstract int Write(byte[] buffer, int offset, int length);

        /// <summary>Reads the description, the first entry of the list.</summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties(StringCollection, int)");
            // Returns 1, the number of list entries read.
            Description = propertiesList[startIndex];
            return 1;
        }

        public override void WriteXml(XmlWriter writer)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::WriteXml");
            // Numbers are written with the current culture, matching the int.Parse and
            // double.Parse in ParseXml. A stopped statistics timer is written as 0.
            WriteString(writer, XML_Description, Description);
            WriteString(writer, XML_DelayBetweenTransmits, DelayBetweenTransmits.ToString());
            WriteString(writer, XML_DataStatsTimerInterval, DataStatsTimerInterval.ToString());
        }

        #endregion

        #region Protected methods

        /// <summary>Sets the defaults; called by the constructor before any derived constructor runs.</summary>
        protected virtual void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            // A description set before this call is kept; when called from the constructor the
            // field is still null here.
            if (description == null)
            {
                description = string.Empty;
            }
            delayBetweenTransmits = 0;
            // Each call starts fresh statistics, dropping anything counted before.
            dataStats = new VpnTranscieverStatistics();
            // The timer and its Elapsed handler are created only once, so a repeat call does not
            // attach the handler twice. The new timer starts disabled.
            if (dataStatsTimer == null)
            {
                dataStatsTimer = new Timer();
                dataStatsTimer.AutoReset = true;
                dataStatsTimer.Elapsed += dataStatsTimer_Elapsed;
            }
            ReadXmlEndElementName = className;
        }

        protected abstract void OpenConnection();

        protected abstract void CloseConnection(string reason);

        /// <summary>Throws when the port cannot send or receive.</summary>
        protected abstract void AssertConnection();

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local, so a handler removed on another thread between the check and the
            // call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void OnUnknownTimeout(InterfaceTimeoutEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::OnUnknownTimeout: " + Description);
            EventHandler<InterfaceTimeoutEventArgs> handler = UnknownTimeout;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void ParseXml(XmlReader reader)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::ParseXml: " + reader.Name);
            // Element names other than the three settings are ignored here.
            switch (reader.Name)
            {
                case XML_Description:
                    Description = GetXmlText(reader);
                    break;
                case XML_DelayBetweenTransmits:
                    DelayBetweenTransmits = int.Parse(GetXmlText(reader));
                    break;
                case XML_DataStatsTimerInterval:
                    DataStatsTimerInterval = double.Parse(GetXmlText(reader));
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::ToHashtable");
            // Keys match the XML element names, so FromHashtable reads back what this writes.
            hashtable.Add(XML_Description, Description);
            hashtable.Add(XML_DelayBetweenTransmits, DelayBetweenTransmits);
            hashtable.Add(XML_DataStatsTimerInterval, DataStatsTimerInterval);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::FromHashtable");
            switch ((string)entry.Key)
            {
                case XML_Description:
                    Description = (string)entry.Value;
                    break;
                case XML_DelayBetweenTransmits:
                    // The value must be boxed as a double (the unboxing cast throws otherwise) and
                    // is truncated, e.g. 250.7 becomes 250.
                    DelayBetweenTransmits = (int)(double)entry.Value;
                    break;
                case XML_DataStatsTimerInterval:
                    DataStatsTimerInterval = (double)entry.Value;
                    break;
            }
        }

        #endregion

        private void dataStatsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Raised on the timer's thread once per Interval, telling listeners to re-read
            // DataStats.
            OnPropertyChanged(nameof(DataStats));
        }
    }
}
