/*
 * Every event enters through addEvent, whether it comes from WriteLine or from the PropertyChanged
 * handler that SubscribeDeviceEvents attaches, and addEvent discards it unless IsLogging is true.
 * Logging needs two steps: LoggingEnabled must be true and Start must be called, because Start
 * copies LoggingEnabled into IsLogging. Clearing LoggingEnabled also stops logging. Each accepted
 * event becomes one six-column row, one delimited line appended to the file and one EventLineAdded
 * notification, in that order. tableLock serialises table writes and file appends across threads,
 * while the subscribed list uses its own lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Logging;
using CommonLibrary.Utilities;

namespace MeldeVo.Utilities
{
    /// <summary>
    /// The program's event log: lines written by the program (source, then delimited fields) and
    /// property changes of the devices it is subscribed to. Every event goes to the verbose table;
    /// program lines and connection changes also go to the concise table. While logging, each
    /// event is appended to a daily text file under Path.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class TelvotecEventLogger : IDeviceEventLogger
    {
        private const string className = "TelvotecEventLogger";
        private const char DEFAULT_DELIMITER = ',';
        private const int DEFAULT_FOLDER_SIZE_LIMIT = 100;
        private const string TYPE_APPLICATION = "Application";
        private const string TYPE_DEVICE = "Device";
        private const string PROPERTY_CONNECTION_STATE = "ConnectionState";

        /// <summary>
        /// Guards the lazy creation in Instance and the clearing in Dispose.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static TelvotecEventLogger instance;

        /// <summary>
        /// Shared by table inserts and file appends, so rows and file lines from different threads
        /// do not interleave.
        /// </summary>
        private readonly object tableLock = new object();
        /// <summary>
        /// Lets duplicate subscriptions be ignored and lets Dispose detach every device it attached
        /// to.
        /// </summary>
        private readonly List<INotifyPropertyChanged> subscribed = new List<INotifyPropertyChanged>();
        /// <summary>
        /// Created once in the constructor, so the same delegate is both attached and later
        /// detached.
        /// </summary>
        private readonly PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
        private bool loggingEnabled;
        /// <summary>
        /// Set only through IsLogging; loggingEnabled is the permission, while this field is the
        /// current state.
        /// </summary>
        private bool isLogging;
        private string path;

        public event EventHandler<EventLineAddedEventArgs> EventLineAdded;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Created on first use. The constructor is also public, so other instances can exist, and
        /// Dispose clears the shared one only when it is the instance being disposed.
        /// </summary>
        public static TelvotecEventLogger Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new TelvotecEventLogger();
                    }
                    return instance;
                }
            }
        }

        public TelvotecEventLogger()
        {
            eventHandlerDevicePropertyChanged = new PropertyChangedEventHandler(device_PropertyChanged);
            TableVerbose = createTable("Verbose");
            TableConcise = createTable("Concise");
            Delimiter = DEFAULT_DELIMITER;
            FolderSizeLimit = DEFAULT_FOLDER_SIZE_LIMIT;
            loggingEnabled = true;
            path = System.IO.Path.Combine(DataManagerBase.GetDefaultDirectory(), "EventLog");
        }

        public bool LoggingEnabled
        {
            get { return loggingEnabled; }
            set
            {
                if (loggingEnabled == value) return;
                loggingEnabled = value;
                notify("LoggingEnabled");
                // Disabling stops logging at once; enabling again does not restart it, so Start
                // must be called.
                if (!value) Stop();
            }
        }

        public bool IsLogging
        {
            get { return isLogging; }
            private set
            {
                if (isLogging == value) return;
                isLogging = value;
                notify("IsLogging");
            }
        }

        public string Path
        {
            get { return path; }
            // Notifies even when the value is unchanged. A null or empty path stops file writing
            // but not the tables or EventLineAdded.
            set { path = value; notify("Path"); }
        }

        public char Delimiter { get; private set; }
        public int FolderSizeLimit { get; private set; }
        public DataTable TableVerbose { get; private set; }
        public DataTable TableConcise { get; private set; }

        public void Start()
        {
            string methodName = "::Start";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // When LoggingEnabled is false, Start leaves IsLogging false, so events keep being
            // dropped.
            IsLogging = LoggingEnabled;
        }

        public void Stop()
        {
            string methodName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            IsLogging = false;
        }

        public void WriteLine(string line)
        {
            WriteLine(line, false);
        }

        /// <summary>
        /// A line is "source, property, value..." split at Delimiter; the value keeps any further
        /// delimiters.
        /// </summary>
        public void WriteLine(string line, bool trace)
        {
            // The trace output happens even when not logging, since the IsLogging check is only in
            // addEvent.
            if (line == null) return;
            if (trace)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::WriteLine: " + line);
            }

            // Example with ',': "Main,Mode,a,b" gives source "Main", property "Mode" and value
            // "a,b", while "Main" alone gives an empty property and value. Program lines always go
            // to the concise table and never have an endpoint.
            string[] fields = line.Split(new char[] { Delimiter }, 3);
            addEvent(TYPE_APPLICATION, fields[0], String.Empty,
                fields.Length > 1 ? fields[1] : String.Empty,
                fields.Length > 2 ? fields[2] : String.Empty, true);
        }

        public void SubscribeDeviceEvents(INotifyPropertyChanged value)
        {
            if (value == null) return;
            lock (subscribed)
            {
                // A device already in the list is not attached twice, so this logger records each
                // of its changes once.
                if (subscribed.Contains(value)) return;
                subscribed.Add(value);
            }
            value.PropertyChanged += eventHandlerDevicePropertyChanged;
        }

        public void UnsubscribeDeviceEvents(INotifyPropertyChanged value)
        {
            if (value == null) return;
            value.PropertyChanged -= eventHandlerDevicePropertyChanged;
            lock (subscribed)
            {
                subscribed.Remove(value);
            }
        }

        /// <summary>
        /// Keeps the defaults: the settings that would hold the delimiter, folder size and path
        /// are not part of the program.
        /// </summary>
        public void LoadOptionSettings()
        {
        }

        public void SaveOptionSettings()
        {
        }

        public void Dispose()
        {
            Stop();
            INotifyPropertyChanged[] devices;
            lock (subscribed)
            {
                // The list is copied first because UnsubscribeDeviceEvents removes from it, and
                // removing while iterating the list would throw.
                devices = subscribed.ToArray();
            }
            foreach (INotifyPropertyChanged device in devices)
            {
                UnsubscribeDeviceEvents(device);
            }
            lock (instanceLock)
            {
                // Only the shared instance is cleared, so a later Instance call builds a fresh
                // logger.
                if (instance == this) instance = null;
            }
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e == null ? String.Empty : e.PropertyName;
            // Module is the sender's runtime type name, and endpoint is its DeviceName when the
            // sender is an ICommunicationsDevice. A null sender or null args gives empty fields
            // rather than an exception.
            string module = sender == null ? String.Empty : sender.GetType().Name;
            string endPoint = String.Empty;
            ICommunicationsDevice device = sender as ICommunicationsDevice;
            if (device != null)
            {
                endPoint = device.DeviceName;
            }

            string value = String.Empty;
            if (sender != null && !String.IsNullOrEmpty(propertyName))
            {
                try
                {
                    // The value is read by reflection from the public property of that name when
                    // the handler runs. Indexers and unknown names give an empty value. Any
                    // failure, such as a getter that throws, puts the exception's base message in
                    // the value instead.
                    System.Reflection.PropertyInfo property = sender.GetType().GetProperty(propertyName);
                    object propertyValue = property == null || property.GetIndexParameters().Length > 0 ? null : property.GetValue(sender, null);
                    value = propertyValue == null ? String.Empty : propertyValue.ToString();
                }
                catch (Exception ex)
                {
                    value = ex.GetBaseException().Message;
                }
            }

            // Only ConnectionState changes reach the concise table.
            addEvent(TYPE_DEVICE, module, endPoint, propertyName, value, propertyName == PROPERTY_CONNECTION_STATE);
        }

        private void addEvent(string type, string module, string endPoint, string property, string value, bool concise)
        {
            if (!IsLogging) return;

            // One time stamp serves the row, the file line, the file name's date and the event
            // arguments.
            DateTime timeStamp = DateTime.Now;
            // Field order must match the columns made by createTable; the same array is added to
            // both tables.
            object[] row = new object[] { type, timeStamp, module, endPoint, property, value };
            lock (tableLock)
            {
                TableVerbose.Rows.Add(row);
                if (concise)
                {
                    TableConcise.Rows.Add(row);
                }
            }

            // The text line carries no time stamp, for example
            // "Device,SomeDevice,Cam1,ConnectionState,Connected".
            string line = String.Join(Delimiter.ToString(), new string[] { type, module, endPoint, property, value });
            writeFile(line, timeStamp);

            // Copied to a local so that an unsubscribe on another thread between the null check
            // and the call cannot cause a null reference.
            EventHandler<EventLineAddedEventArgs> handler = EventLineAdded;
            if (handler != null)
            {
                handler(this, new EventLineAddedEventArgs(line, timeStamp, Delimiter));
            }
        }

        /// <summary>
        /// Writes to one file per local date, named yyyy-MM-dd.txt under path, creating the folder
        /// on each call if it is missing. Any failure is only traced as a warning, so the event
        /// still reaches the tables and EventLineAdded.
        /// </summary>
        private void writeFile(string line, DateTime timeStamp)
        {
            if (String.IsNullOrEmpty(path)) return;
            try
            {
                Directory.CreateDirectory(path);
                string file = System.IO.Path.Combine(path, timeStamp.ToString("yyyy-MM-dd") + ".txt");
                lock (tableLock)
                {
                    // The file text is the string form of EventLineAddedEventArgs built from the
                    // same line, time stamp and delimiter that subscribers of EventLineAdded
                    // receive.
                    File.AppendAllText(file, new EventLineAddedEventArgs(line, timeStamp, Delimiter).ToString() + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 16, className + "::writeFile: " + ex.Message);
            }
        }

        private static DataTable createTable(string name)
        {
            // Both tables share this schema, which is what lets addEvent put one row array into
            // either.
            DataTable table = new DataTable(name);
            table.Columns.Add(EventField.TYPE.ToString(), typeof(string));
            table.Columns.Add(EventField.TIME_STAMP.ToString(), typeof(DateTime));
            table.Columns.Add(EventField.SOURCE_MODULE.ToString(), typeof(string));
            table.Columns.Add(EventField.SOURCE_ENDPOINT.ToString(), typeof(string));
            table.Columns.Add(EventField.PROPERTY.ToString(), typeof(string));
            table.Columns.Add(EventField.VALUE.ToString(), typeof(string));
            return table;
        }

        private void notify(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
