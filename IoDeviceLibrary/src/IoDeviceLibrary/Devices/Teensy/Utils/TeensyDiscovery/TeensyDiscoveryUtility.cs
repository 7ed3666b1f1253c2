using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using CommonLibrary;
using CommonLibrary.Devices;
using static IoDeviceLibrary.Devices.Teensy.Apb.Enums;
using System.Runtime.InteropServices;
using System.Timers;

namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyDiscovery
{
    /// <summary>
    /// Teensy Discvery Utility Class - 
    /// This class finds all the teensy boards attached to the computer.
    /// </summary>
    [ComVisible(false)]
    public class TeensyDiscoveryUtility
    {
        private const string className = nameof(TeensyDiscoveryUtility);
        private bool scanFinished = false;
        private ManualResetEvent scanFinishedResetEvent = new ManualResetEvent(false);

        // Constants
        private const int SCAN_TIMEOUT_SECONDS = 3;

        // Internal Data
        private Task taskScan = null;
        private List<TeensySerialDevice> serialDevices = null;
        private List<DeviceInfo> foundDevices = null;
        private System.Timers.Timer scanTimeoutTimer = null;
        private Thread underlyingThread = null;

        // Public Data
        public event EventHandler<ScanProgressEventArgs> ScanProgress;

        public List<DeviceInfo> FoundDevices {
            get { return foundDevices; }
        }
        /// <summary>
        /// True when BeginScan() has been invoked but the last invocation has not completely finished.
        /// The method, BeginScan() is not thread safe.  This flag determines if there are no invocations in progress.  It serves as a mutual exclusion mechanism.
        /// </summary>
        public bool ScanInProgress { get; private set; } = false;


        /// <summary>
        /// Scan for and report found Teensy devices on all serial ports of a computer
        /// </summary>
        public void BeginScan(bool runAsync = true)
        {
           string methodName = className + "::BeginScan";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            // The flag is a plain bool, not a lock, so two threads calling at once can both pass
            // this check.
            if (ScanInProgress) throw new InvalidOperationException("Teensy scan already in progress. Operation is not thread safe");

            ScanInProgress = true;
            try
            {

                // Dispose of the time-out timer of a previous scan
                if (scanTimeoutTimer != null) scanTimeoutTimer.Dispose();
                // Cleared so a stale thread from an earlier scan is never aborted; taskScan_DoWork
                // sets it again once it starts running.
                underlyingThread = null;
                scanFinishedResetEvent.Reset();

                // We need to create this object in order to get a cancellation token to
                // pass to the start new task method.
                CancellationTokenSource cancellationSource = new CancellationTokenSource();
                CancellationToken cancellationToken = cancellationSource.Token;


                // This kicks off the actual scanning for APB
                taskScan = Task.Run(() => taskScan_DoWork(), cancellationToken);

                
                // Run synchronously when requested (e.g. for testing)
                if (! runAsync)
                {
                    // Wait for the scan to finish, if it doesn't finish we have to
                    // forcefully abort the internal task thread.
                    if (!scanFinishedResetEvent.WaitOne(SCAN_TIMEOUT_SECONDS * 1000))
                    {
                        // Task didn't finish in the expected amount of time
                        // Cancel...
                                                                                       //https://stackoverflow.com/questions/8777756/thread-abort-in-net-4-0
                        cancellationSource.Cancel();

                        // Throws a ThreadAbortException in the internal thread executing taskScan_DoWork
                        if (!taskScan.IsCompleted) underlyingThread?.Abort();
                    }
                }
                }
            catch
            {
                // Something must have gone awry, we cannot guarantee that the scan will indicate successful completition, so we just reset the flag.
                ScanInProgress = false;
                // ScanInProgress is cleared only on failure here; on success it stays set until
                // the timeout handler runs.
                throw;
            }
        }




        /// <summary>
        /// Timeout handler function that outs the scan underway if it is taking too long.
        /// </summary>
        private void ScanTimeoutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            string methodName = className + "::ScanTimeoutTimer_Elapsed";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            // Non-null devices are copied out first because disposeDevice removes entries from
            // serialDevices, and removing from a list while iterating it would throw.
            List<TeensySerialDevice> devices = new List<TeensySerialDevice>();

            try
            {
                // Stop the Scan Timeout timer from re-executing this function
                if (scanTimeoutTimer != null) scanTimeoutTimer.Stop();

                // serialDevices is null if the timer fires before any scan has run, and lock(null)
                // throws.
                lock (serialDevices)
                {
                    foreach (TeensySerialDevice device in serialDevices)
                    {
                        if (device != null)
                        {
                            devices.Add(device);
                        }
                    }

                    devices.ForEach(device =>
                    {
                        // Disposing the last remaining device triggers scanCompleted, which sets
                        // scanFinished; the CONNECT_TIMEOUT reports after that point are then
                        // suppressed by OnScanProgress.
                        disposeDevice(device);
                        OnScanProgress(new ScanProgressEventArgs(device.PortName, ScanProgressEventArgs.ScanProgressEventType.CONNECT_TIMEOUT));
                    });
                }
            }
            finally
            {
                // This is the only place a successful scan clears ScanInProgress, so a new
                // BeginScan is refused until about 3 seconds after the connect attempts end.
                ScanInProgress = false;
            }
        }


        private void taskScan_DoWork()
        {
            string methodName = className + "::taskScan_DoWork";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            // Save this current thread so that it can be forcefully aborted due to time-outs...
            underlyingThread = Thread.CurrentThread;

            // Reset these data items
            scanFinished = false;
            // New lists replace the old ones on every scan, so FoundDevices from an earlier scan
            // is not added to.
            serialDevices = new List<TeensySerialDevice>();
            foundDevices = new List<DeviceInfo>();

            // Get all the serial ports on the PC and attempt to find our devices on them.
            List<TeensySerialDevice> tempSerialDevices = new List<TeensySerialDevice>();
            // With no serial ports, the lists stay empty and scanCompleted is called after the
            // connect loop instead of from disposeDevice.
            foreach (string portName in SerialPort.GetPortNames())
            {
                TeensySerialDevice circuit = new TeensySerialDevice();
                circuit.PortName = portName;
                // The port is opened at 921000 baud.
                circuit.BaudRate = 921000;
                // A scan probe must not keep retrying a port that drops, otherwise it would never
                // reach a final state and be disposed.
                circuit.ReconnectLostConnection = false;

                //https://msdn.microsoft.com/en-us/library/vstudio/system.componentmodel.inotifypropertychanged(v=vs.100).aspx
                //https://stackoverflow.com/questions/553600/what-does-the-propertychangedeventargs-property-do
                circuit.PropertyChanged += PropertyChanged_EventHandler;
                // If you use a lambda expression here you cannot ever remove the lambda as an event handler

                lock (serialDevices)
                {
                    serialDevices.Add(circuit);
                    // A separate list is walked for connecting, because handlers fired during
                    // Connect can remove devices from serialDevices.
                    tempSerialDevices.Add(circuit);
                }
            }

            lock (serialDevices)
            {
                foreach (TeensySerialDevice tsds in tempSerialDevices)
                {
                    try
                    {
                        // Connect may raise PropertyChanged synchronously on this thread; the lock
                        // is re-entrant, so disposeDevice can still take it here.
                        tsds.Connect();
                    }
                    catch (Exception comEx)
                    {
                        OnScanProgress(new ScanProgressEventArgs(tsds.PortName, ScanProgressEventArgs.ScanProgressEventType.ERROR_CONNECTING, comEx));
                        disposeDevice(tsds);
                    }
                }
            }

            if (tempSerialDevices.Count == 0) scanCompleted();

            // Start a timer that will trigger and will let us know if the scan is taking too long?
            scanTimeoutTimer = new System.Timers.Timer();
            scanTimeoutTimer.Elapsed += ScanTimeoutTimer_Elapsed;
            scanTimeoutTimer.Interval = SCAN_TIMEOUT_SECONDS * 1000;
            scanTimeoutTimer.Start();
        }

        private void OnScanProgress(ScanProgressEventArgs e)
        {
            string methodName = className + "::taskScan_DoWork";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName + $"TeensySearch -> ScanProgress (ProgressEvent = {e.ProgressEvent.ToString()})");
            // After scanFinished is set, every event except SCAN_FINISHED is dropped, so late
            // per-port reports never reach subscribers.
            if (ScanProgress != null && ((!scanFinished) || (e.ProgressEvent == ScanProgressEventArgs.ScanProgressEventType.SCAN_FINISHED)))
                ScanProgress(this, e);
        }


        /// <summary>
        /// We will receive notification of Teensy connections from our TeensySerialDevice connection
        /// attempts.  This function reports successful connections... or other status messages...
        /// </summary>
        private void PropertyChanged_EventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string methodName = className + "::PropertyChanged_EventHandler";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            TeensySerialDevice teensy = (TeensySerialDevice)sender;
            // Property names are compared in lower case, so a differently cased name still
            // matches.
            switch (e.PropertyName.ToLower())
            {
                #region connectionstate
                case "connectionstate":
                    ConnectionStateType state = teensy.ConnectionState;
                    switch (state)
                    {
                        // These two messages: CONNECTED and CONNECTING refer to a long since defunct notion of connecting to the teensies:
                        // ie. Power-Cycling them.
                        case ConnectionStateType.Connected:
                            OnScanProgress(new ScanProgressEventArgs(teensy.PortName, ScanProgressEventArgs.ScanProgressEventType.CONNECTED, teensy));
                            // A connected probe is disposed at once; the scan only reports the
                            // connection and does not keep the port open.
                            disposeDevice(teensy);
                            break;
                        case ConnectionStateType.Connecting:
                            OnScanProgress(new ScanProgressEventArgs(teensy.PortName, ScanProgressEventArgs.ScanProgressEventType.CONNECTING, teensy));
                            break;
                        case ConnectionStateType.Cannot_Connect:
                            OnScanProgress(new ScanProgressEventArgs(teensy.PortName, ScanProgressEventArgs.ScanProgressEventType.CANNOT_CONNECT, teensy));
                            disposeDevice(teensy);
                            break;
                    }
                    break;
                #endregion

                #region versioninfo
                case "versioninfo":
                    // We can only learn this once we have successfully connected...
                    // so this message is unlikely to be received.
                    TeensyVersionInfo vinfo = teensy.VersionInfo;
                    OnScanProgress(new ScanProgressEventArgs(teensy.PortName, ScanProgressEventArgs.ScanProgressEventType.BOARD_FOUND, teensy, vinfo.Board, vinfo.Position));
                    // foundDevices is a plain list; it is added to here from the device's event
                    // thread without a lock.
                    foundDevices.Add(new DeviceInfo(vinfo.Board, teensy.PortName, vinfo.Pca));
                    disposeDevice(teensy);
                    break;
                #endregion
            }
        }


        private void disposeDevice(TeensySerialDevice device)
        {
            // The device is disposed before it is removed; if it raises events while disposing, it
            // is still in the list.
            device.Dispose();
            lock (serialDevices)
            {
                serialDevices.Remove(device);
                // The predicate tests the captured device, not the element p, so this equals
                // serialDevices.Count.
                int totalDevices = serialDevices.Where(p => device != null).ToList().Count();
                if ( totalDevices == 0)
                {
                    // Runs whenever the count reaches zero, so SCAN_FINISHED can fire more than
                    // once if disposeDevice is called again on an empty list.
                    scanCompleted();
                }
            }
        }


        private void scanCompleted()
        {
            scanFinished = true;
            // scanFinished is set first; SCAN_FINISHED is still allowed through by OnScanProgress.
            OnScanProgress(new ScanProgressEventArgs(ScanProgressEventArgs.ScanProgressEventType.SCAN_FINISHED, this.FoundDevices));
            scanFinishedResetEvent.Set();
        }
    }

    [ComVisible(false)]
    public class DeviceInfo
    {
        public DeviceInfo(string deviceType, string portName, string pca)
        {
            DeviceType = deviceType;
            PortName = portName;
            Pca = pca;
        }

        public string DeviceType { get; private set; }
        public string PortName { get; private set; }
        public string Pca { get; private set; }
    }



    /// <summary>
    /// Progress Event Args
    /// </summary>
    [ComVisible(false)]
    public class ScanProgressEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Scan Finished Result code constructor
        /// </summary>
        public ScanProgressEventArgs(ScanProgressEventType resultCode, List<DeviceInfo> foundDevices)
        {
            FoundDevices = foundDevices;
            ProgressEvent = resultCode;
        }

        /// <summary>
        /// Generic Result code and Exception constructor
        /// </summary>
        public ScanProgressEventArgs(string portName, ScanProgressEventType resultCode, Exception ex = null)
        {
            ProgressEvent = resultCode;
            Exception = ex;
            PortName = portName;
        }

        /// <summary>
        /// Board Found Result code constructor
        /// </summary>
        public ScanProgressEventArgs(string portName, ScanProgressEventType resultCode, TeensyDevice deviceFound)
        {
            ProgressEvent = resultCode;
            DeviceFound = deviceFound;
            PortName = portName;
        }

        /// <summary>
        /// Board Found Result code constructor with a device type string rather than an object reference.
        /// </summary>
        public ScanProgressEventArgs(string portName, ScanProgressEventType resultCode, TeensyDevice deviceFound, string deviceTypeFound)
        {
            ProgressEvent = resultCode;
            DeviceFound = deviceFound;
            PortName = portName;
            DeviceTypeFound = deviceTypeFound;
        }

        /// <summary>
        /// Board Found Result code constructor that also includes the polarity of the board -- For APB Boards.
        /// </summary>
        public ScanProgressEventArgs(string portName, ScanProgressEventType resultCode, TeensyDevice deviceFound, string deviceTypeFound, ApbPositionType position)
        {
            ProgressEvent = resultCode;
            DeviceFound = deviceFound;
            PortName = portName;
            DeviceTypeFound = deviceTypeFound;
            ApbPosition = position;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Result Code Enumeration 
        /// </summary>
        public enum ScanProgressEventType
        {
            CONNECTING,
            CONNECTED,
            BOARD_FOUND,
            BOARD_NOT_FOUND,
            CANNOT_CONNECT,
            ERROR_CONNECTING,
            CONNECT_TIMEOUT,
            SCAN_FINISHED
        }


        /// <summary>
        /// If the device type was found but the device object could not be created and initialized
        /// We still want to transmit the device type result.  This is why the DeviceFound object is not
        /// the only way to identify the device type.
        /// </summary>
        public string DeviceTypeFound { get; private set; }

        /// <summary>
        /// An exception detailing the error when connecting to a board
        /// </summary>
        public Exception Exception { get; private set; } = null;

        /// <summary>
        /// The result code
        /// </summary>
        public ScanProgressEventType ProgressEvent { get; private set; }
        /// <summary>
        /// Board Found - if applicable
        /// </summary>
        public TeensyDevice DeviceFound { get; private set; }

        /// <summary>
        /// List of Found Devices - if applicable
        /// </summary>
        public List<DeviceInfo> FoundDevices { get; set; }

        public string PortName { get; private set; }

        public ApbPositionType ApbPosition { get; private set; }



        /// <summary>
        /// Result Description (Read-Only)
        /// </summary>

        public string ResultDescription{
            get
            {
                switch (ProgressEvent)
                {
                    case ScanProgressEventType.BOARD_FOUND:
                        return "Board Found";
                    case ScanProgressEventType.BOARD_NOT_FOUND:
                        return "Board Not Found";
                    case ScanProgressEventType.CANNOT_CONNECT:
                        // ERROR_CONNECTING, CONNECT_TIMEOUT, SCAN_FINISHED and the other unlisted
                        // codes all return "Unknown result".
                        return "Could not open comport";
                    default:
                        return "Unknown result";
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// Connection Failed Event arguments
    /// </summary>
    [ComVisible(false)]
    public class ConnectionFailedEventArgs : EventArgs
    {
        /// <summary>
        /// The com port that failed to accept the connection
        /// </summary>
        public string PortName { get; private set; }

        public Exception Exception { get; private set; }
        public ConnectionFailedEventArgs(string portName, Exception ex = null)
        {
            PortName = portName;
            Exception = ex;
        }
    }

    /// <summary>
    /// EventArg that is used to transmit device found information to a subscriber
    /// </summary>
    [ComVisible(false)]
    public class DeviceFoundEventArgs : EventArgs
    {
        public DeviceFoundEventArgs(string portName, string deviceType)
        {
            PortName = portName;
            DeviceType = deviceType;
        }
        public string PortName { get; private set; }
        public string DeviceType { get; private set; }
    }


}
