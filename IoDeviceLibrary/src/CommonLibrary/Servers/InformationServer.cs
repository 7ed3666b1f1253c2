using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Base of the servers: a running state that Start and Stop change through StartListening and
    /// StopListening, property change notification, and XML/JSON persistence of the settings that
    /// the subclasses add. The constructor calls InitializeProperties, so a subclass sets its
    /// defaults there.
    /// </summary>
    [ComVisible(false)]
    public abstract class InformationServer : JsonSerializableBase, IInformationServer
    {
        private const string className = nameof(InformationServer);

        public event PropertyChangedEventHandler PropertyChanged;

        private bool isRunning;

        /// <summary>
        /// Optional log that the server writes its client and traffic events to.
        /// </summary>
        [XmlIgnore]
        public CommonLibrary.Utilities.IEventLogger EventLogger { get; set; }

        [XmlIgnore]
        public bool IsRunning
        {
            get { return isRunning; }
            protected set
            {
                if (isRunning != value)
                {
                    isRunning = value;
                    OnPropertyChanged(nameof(IsRunning));
                }
            }
        }

        protected InformationServer()
            : base()
        {
            string callSign = "::" + nameof(InformationServer);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            InitializeProperties();
        }

        public virtual void Dispose()
        {
            string callSign = "::" + nameof(Dispose);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            Stop();
        }

        public virtual void Start()
        {
            string callSign = "::" + nameof(Start);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            StartListening();
        }

        public virtual void Stop()
        {
            string callSign = "::" + nameof(Stop);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            StopListening();
        }

        /// <summary>
        /// Reads the server's settings from the option settings file (DataManager's settings
        /// folder, one XML file named after the class); a missing file leaves the defaults.
        /// </summary>
        public virtual void LoadOptionSettings()
        {
            string callSign = "::" + nameof(LoadOptionSettings);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            string fileName = OptionSettingsFileName;
            if (!System.IO.File.Exists(fileName))
            {
                return;
            }
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                reader.MoveToContent();
                ReadXml(reader);
            }
        }

        public virtual void SaveOptionSettings()
        {
            string callSign = "::" + nameof(SaveOptionSettings);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            string fileName = OptionSettingsFileName;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement(ReadXmlEndElementName);
                WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// File the option settings are kept in; settable so that several servers of one class
        /// can keep their own.
        /// </summary>
        [XmlIgnore]
        public string OptionSettingsFileName
        {
            get
            {
                if (string.IsNullOrEmpty(optionSettingsFileName))
                {
                    return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GalteRex", GetType().Name + ".xml");
                }
                return optionSettingsFileName;
            }
            set { optionSettingsFileName = value; }
        }
        private string optionSettingsFileName;

        public override string ToString()
        {
            return GetType().Name + (IsRunning ? ",running" : ",stopped");
        }

        public override void WriteXml(XmlWriter writer)
        {
            string callSign = "::" + nameof(WriteXml);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);
            // The base holds no settings of its own; the subclasses write theirs after this call.
        }

        /// <summary>
        /// Sets the defaults; called by the constructor. The element name of the class ends its XML
        /// section when reading.
        /// </summary>
        protected virtual void InitializeProperties()
        {
            ReadXmlEndElementName = GetType().Name;
            isRunning = false;
        }

        /// <summary>
        /// The subclass opens its sockets and then calls this to mark the server running.
        /// </summary>
        protected virtual void StartListening()
        {
            IsRunning = true;
        }

        /// <summary>
        /// The subclass closes its sockets and then calls this to mark the server stopped.
        /// </summary>
        protected virtual void StopListening()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Traces an event and, when an event logger is set, writes it to the log as well.
        /// </summary>
        protected void WriteLine(TraceEventType eventType, int id, string message, string source)
        {
            Debugging.TRACE_EVENT(eventType, id, source + ": " + message);

            if (EventLogger != null)
            {
                EventLogger.WriteLine(message);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void ParseXml(XmlReader reader)
        {
            string callSign = "::" + nameof(ParseXml);
            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": unknown element: " + reader.Name);
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string callSign = "::" + nameof(FromHashtable);
            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": unknown key: " + entry.Key);
        }
    }
}
