/*
 * Drives a device through a text terminal port, an InterfaceTelnet by default. Received text flows
 * from the port's TerminalDataReceived through ProcessReceivedTerminalData to this device's
 * TerminalDataReceived; sent text and response timeouts are likewise re-raised from the device. A
 * repeating status timer calls HandleStatusTimerElapsed only while the port is connected.
 * OpenConnection starts it when StatusTimerInterval is positive, and CloseConnection and
 * HandleLostConnection stop it and clear StartupComplete. The response timeout settings are kept
 * on the device and pushed to each terminal port as it is subscribed, so they survive a change of
 * port.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device driven through a text terminal (a telnet menu): text is written with
    /// WriteTerminalData, text received goes to ProcessReceivedTerminalData, a status timer runs
    /// HandleStatusTimerElapsed while connected, and a lost connection is reconnected when asked.
    /// </summary>
    [XmlRoot("TerminalInterfaceDevice")]
    [ComVisible(false)]
    public class TerminalInterfaceDevice : InterfaceDevice, ITerminalInterfaceDevice
    {
        private const string className = "TerminalInterfaceDevice";

        /// <summary>Default milliseconds between status runs.</summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 5000.0;
        /// <summary>Default milliseconds to wait for an answer to written text.</summary>
        protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000.0;

        /// <summary>
        /// Repeats until disabled. Its Elapsed handler is attached in InitializeProperties, and the
        /// timer is disposed in Dispose.
        /// </summary>
        private readonly System.Timers.Timer statusTimer = new System.Timers.Timer { AutoReset = true };
        /// <summary>
        /// 0 by default, so no status runs happen until StatusTimerInterval is set above 0.
        /// </summary>
        private double statusTimerInterval;
        /// <summary>
        /// Stored here as well as on the port, so SubscribeInterfacePortEvents can copy them to a
        /// port attached later.
        /// </summary>
        private double responseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
        private int responseTimeoutRetries;
        private bool startupComplete;

        public event EventHandler<TerminalDataEventArgs> TerminalDataSent;
        public event EventHandler<TerminalDataEventArgs> TerminalDataReceived;

        /// <summary>The interface port as a terminal; null for other ports.</summary>
        [XmlIgnore]
        protected IInterfaceTerminal TerminalPort
        {
            get { return InterfacePort as IInterfaceTerminal; }
        }

        [XmlIgnore]
        public int ResponseTimeoutRetries
        {
            get { return responseTimeoutRetries; }
            set
            {
                responseTimeoutRetries = value;
                // A port that is not a terminal leaves the value stored only on the device.
                if (TerminalPort != null) TerminalPort.ResponseTimeoutRetries = value;
            }
        }

        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get { return responseTimeoutTimerInterval; }
            set
            {
                responseTimeoutTimerInterval = value;
                if (TerminalPort != null) TerminalPort.ResponseTimeoutTimerInterval = value;
            }
        }

        [XmlIgnore]
        public virtual bool StartupComplete
        {
            get { return startupComplete; }
            protected set
            {
                // PropertyChanged is raised only on a real change, so clearing the flag on every
                // close stays quiet when it is already false.
                if (startupComplete != value)
                {
                    startupComplete = value;
                    OnPropertyChanged(nameof(StartupComplete));
                }
            }
        }

        [XmlIgnore]
        public bool DeviceResetInProgress { get; protected set; }

        [XmlIgnore]
        public bool ReconnectLostConnection { get; set; }

        [XmlIgnore]
        public int ReconnectLostConnectionDelay { get; set; }

        /// <summary>Milliseconds between status runs; 0 stops them.</summary>
        [XmlIgnore]
        public double StatusTimerInterval
        {
            get { return statusTimerInterval; }
            set
            {
                statusTimerInterval = value;
                // System.Timers.Timer rejects an Interval of 0 or less, so such values only stop
                // the timer; the stored value remains for the getter.
                if (value <= 0.0)
                {
                    statusTimer.Enabled = false;
                    return;
                }
                statusTimer.Interval = value;
                // Runs only while connected. A value set while disconnected, e.g. 2000, waits for
                // OpenConnection to start the timer.
                statusTimer.Enabled = InterfacePortConnected;
            }
        }

        [XmlIgnore]
        public IVpnTranscieverStatistics DataStats
        {
            // Pass-throughs to the port's statistics; they read null and 0.0 with no port, and a
            // set is then dropped.
            get { return (InterfacePort == null) ? null : InterfacePort.DataStats; }
        }

        [XmlIgnore]
        public double DataStatsTimerInterval
        {
            get { return (InterfacePort == null) ? 0.0 : InterfacePort.DataStatsTimerInterval; }
            set { if (InterfacePort != null) InterfacePort.DataStatsTimerInterval = value; }
        }

        public TerminalInterfaceDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::TerminalInterfaceDevice()");
        }

        /// <summary>Writes text to the terminal as it is, without a line end.</summary>
        public void WriteTerminalData(string terminalData)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::WriteTerminalData");
            // Text goes out unchanged; a port that is not a terminal throws rather than silently
            // writing nothing.
            if (TerminalPort == null)
            {
                throw new InvalidOperationException(EndpointDescription + ": no terminal port");
            }
            TerminalPort.Write(terminalData);
        }

        public override void Dispose()
        {
            // A second Dispose returns before the base or the timer is touched.
            if (Disposed)
            {
                return;
            }
            base.Dispose();
            statusTimer.Dispose();
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            // Detaching first keeps the handler attached only once, even if InitializeProperties
            // runs again.
            statusTimer.Elapsed -= statusTimer_Elapsed;
            statusTimer.Elapsed += statusTimer_Elapsed;
            base.InitializeProperties();
            // Only a missing or disposed port is replaced, so a configured port is kept.
            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceTelnet();
            }
            InterfacePortType = InterfacePortTypes.telnet_interface;
            ReadXmlEndElementName = className;
        }

        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::OpenConnection");
            base.OpenConnection();
            // Checked after the base open, so an open that leaves the port disconnected leaves the
            // timer off.
            if ((statusTimerInterval > 0) && InterfacePortConnected)
            {
                statusTimer.Enabled = true;
            }
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::CloseConnection: " + reason);
            // Stopped before the base closes the port, so no status run starts against a closing
            // connection; StartupComplete is cleared after the close.
            statusTimer.Enabled = false;
            base.CloseConnection(reason);
            StartupComplete = false;
        }

        /// <summary>Handles text from the terminal; the base passes it on to the listeners.</summary>
        protected virtual void ProcessReceivedTerminalData(string terminalData)
        {
            // An override that parses the text needs to call this base as well, or the device's
            // TerminalDataReceived listeners get nothing.
            OnTerminalDataReceived(terminalData);
        }

        protected virtual void OnTerminalDataReceived(string terminalData)
        {
            TerminalDataReceived?.Invoke(this, new TerminalDataEventArgs(terminalData));
        }

        protected virtual void OnTerminalDataSent(string terminalData)
        {
            TerminalDataSent?.Invoke(this, new TerminalDataEventArgs(terminalData));
        }

        /// <summary>Runs the periodic status work; the base has none.</summary>
        protected virtual void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            base.SubscribeInterfacePortEvents(value);
            IInterfaceTerminal terminal = value as IInterfaceTerminal;
            if (terminal != null)
            {
                // Copied before subscribing, so a newly attached terminal uses the device's
                // timeout and retry settings, e.g. the default 1000 ms and 0 retries.
                terminal.ResponseTimeoutTimerInterval = responseTimeoutTimerInterval;
                terminal.ResponseTimeoutRetries = responseTimeoutRetries;
                terminal.TerminalDataReceived += terminal_TerminalDataReceived;
                terminal.TerminalDataSent += terminal_TerminalDataSent;
                terminal.ResponseTimeout += terminal_ResponseTimeout;
            }
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            // Removes exactly the three handlers SubscribeInterfacePortEvents adds.
            base.UnsubscribeInterfacePortEvents(value);
            IInterfaceTerminal terminal = value as IInterfaceTerminal;
            if (terminal != null)
            {
                terminal.TerminalDataReceived -= terminal_TerminalDataReceived;
                terminal.TerminalDataSent -= terminal_TerminalDataSent;
                terminal.ResponseTimeout -= terminal_ResponseTimeout;
            }
        }

        /// <summary>A terminal that closes on its own is reconnected when ReconnectLostConnection is set.</summary>
        protected override void HandleLostConnection()
        {
            // Stops status runs and clears StartupComplete before reporting, so listeners of the
            // timeout already see the closed state.
            statusTimer.Enabled = false;
            StartupComplete = false;
            OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Remote_Socket_Connection_Closed, this, null));
            // No reconnect is scheduled while a reset is under way, after Dispose, or when
            // ReconnectLostConnection is off. The delay is handed to ReconnectInBackground as set.
            if (ReconnectLostConnection && !DeviceResetInProgress && !Disposed)
            {
                ReconnectInBackground(ReconnectLostConnectionDelay);
            }
        }

        private void terminal_TerminalDataReceived(object sender, TerminalDataEventArgs e)
        {
            // Exceptions from a derived parser are traced as errors here and not passed back into
            // the port's event raise.
            try
            {
                ProcessReceivedTerminalData(e.Data);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DefaultCategory, className + "::ProcessReceivedTerminalData: " + ex.ToString());
            }
        }

        private void terminal_TerminalDataSent(object sender, TerminalDataEventArgs e)
        {
            OnTerminalDataSent(e.Data);
        }

        private void terminal_ResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            // Port response timeouts become device timeouts of type Response_Timeout, keeping the
            // port's exception.
            OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout, this, e.Exception));
        }

        private void statusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A tick can still arrive after a disconnect, so nothing runs unless the port is
            // connected.
            if (!InterfacePortConnected)
            {
                return;
            }
            // Failures are traced as warnings with the message only, and the timer keeps
            // repeating.
            try
            {
                HandleStatusTimerElapsed(e);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::HandleStatusTimerElapsed: " + ex.Message);
            }
        }
    }
}
