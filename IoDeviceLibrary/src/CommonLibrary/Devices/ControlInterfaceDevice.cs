/*
 * Connects a command-driven device through its control port, runs the startup queries, then polls
 * with a status timer. OpenConnection connects the base port and resets StartupComplete, then runs
 * StartupQuery while the startupQueried gate is closed, and only then starts the status timer.
 * Port events arrive on the port's threads and wait at that gate. Replies that are commands go to
 * ProcessReceivedMessage, and loose bytes are joined to any carried tail and fed to
 * ProcessUnsolicitedResponse in a loop. The retry count the port uses depends on StartupComplete,
 * so applyResponseTimeoutRetries runs whenever the port, either retry count or the startup state
 * changes. Lost connections and elapsed reset timers lead to a reconnect.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device driven by commands over a control port: after connecting it runs StartupQuery and
    /// then a status timer; responses come back through ProcessReceivedMessage, unsolicited bytes
    /// through ProcessUnsolicitedResponse; response timeouts, lost connections and device resets
    /// are counted and handled here.
    /// </summary>
    [XmlRoot("ControlInterfaceDevice")]
    [ComVisible(false)]
    public class ControlInterfaceDevice : InterfaceDevice, IControlInterfaceDevice
    {
        private const string className = "ControlInterfaceDevice";

        /// <summary>Default milliseconds between status queries.</summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 5000.0;
        /// <summary>Default milliseconds to wait for the response of a command.</summary>
        protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000.0;

        /// <summary>
        /// The status timer repeats until it is disabled, while the reset timer fires once; their
        /// Elapsed handlers are attached in InitializeProperties.
        /// </summary>
        private readonly System.Timers.Timer statusTimer = new System.Timers.Timer { AutoReset = true };
        private readonly System.Timers.Timer resetTimer = new System.Timers.Timer { AutoReset = false };
        /// <summary>
        /// Starts signalled, so port events that arrive before any connect do not wait; it is
        /// closed only while StartupQuery runs.
        /// </summary>
        private readonly System.Threading.ManualResetEventSlim startupQueried = new System.Threading.ManualResetEventSlim(true);
        /// <summary>
        /// Kept here as well as on the port, so a port attached later gets the same value in
        /// SubscribeInterfacePortEvents.
        /// </summary>
        private double responseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
        private bool statusTimerDisabled;
        /// <summary>
        /// Starts at 0, so there are no status queries until a positive value is set, by the copy
        /// constructor or a caller.
        /// </summary>
        private double statusTimerInterval;
        private bool startupComplete;
        private bool deviceResetInProgress;
        /// <summary>The power state as last known; derived devices set it without raising a change.</summary>
        protected bool powerState;
        private string deviceVersion;
        /// <summary>
        /// These three counters only grow while connected and go back to 0 only in
        /// ResetConnectionStatistics.
        /// </summary>
        private int disconnects;
        private int failedConnects;
        private int responseTimeouts;
        private int responseTimeoutRetries;
        private int responseTimeoutRetriesDuringStartup;
        /// <summary>
        /// Runs only after RestartStartupQueryStopwatch; it is stopped and traced when
        /// StartupComplete turns true.
        /// </summary>
        private readonly Stopwatch startupQueryStopwatch = new Stopwatch();
        /// <summary>Unsolicited bytes the handler did not use yet; they go in front of the next read.</summary>
        private byte[] unsolicitedTail;

        /// <summary>
        /// Raised for every message the control port reports as sent, after LastMessageSent is
        /// updated.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> MessageSent;
        /// <summary>
        /// The base raises this only for received messages that are not IDeviceCommand; commands go
        /// to ProcessReceivedMessage instead.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> MessageReceived;

        /// <summary>The interface port as a command queue; null for other ports.</summary>
        [XmlIgnore]
        protected IControlPort ControlPort
        {
            // Read again from InterfacePort on every use, so it follows a replaced port and is
            // null while the port is of another kind.
            get { return InterfacePort as IControlPort; }
        }

        /// <summary>Retries of an unanswered command once startup is complete.</summary>
        [XmlIgnore]
        public int ResponseTimeoutRetries
        {
            get { return responseTimeoutRetries; }
            set
            {
                responseTimeoutRetries = value;
                // Pushed to the port at once, but the port only uses this value when
                // StartupComplete is true or the startup count is 0.
                applyResponseTimeoutRetries();
            }
        }

        /// <summary>Retries of an unanswered command until startup is complete; 0 uses ResponseTimeoutRetries.</summary>
        [XmlIgnore]
        public int ResponseTimeoutRetriesDuringStartup
        {
            get { return responseTimeoutRetriesDuringStartup; }
            set
            {
                responseTimeoutRetriesDuringStartup = value;
                applyResponseTimeoutRetries();
            }
        }

        /// <summary>The interface port as a socket; null for other ports.</summary>
        [XmlIgnore]
        protected IInterfaceSocket ControlSocket
        {
            get { return InterfacePort as IInterfaceSocket; }
        }

        /// <summary>The message written last to the control port.</summary>
        [XmlIgnore]
        protected IDeviceMessage LastMessageSent { get; private set; }

        /// <summary>Milliseconds to wait for the response of a command; kept for a port set later.</summary>
        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get { return responseTimeoutTimerInterval; }
            set
            {
                responseTimeoutTimerInterval = value;
                if (ControlPort != null)
                {
                    ControlPort.ResponseTimeoutTimerInterval = value;
                }
            }
        }

        /// <summary>True stops the status queries; false lets StatusTimerInterval run them again.</summary>
        [XmlIgnore]
        public bool StatusTimerDisabled
        {
            get { return statusTimerDisabled; }
            set
            {
                statusTimerDisabled = value;
                // The timer runs only when it is not disabled, the port is connected and the
                // interval is positive; clearing the flag with an interval of 0 leaves it off.
                statusTimer.Enabled = !value && InterfacePortConnected && (statusTimerInterval > 0);
            }
        }

        [XmlIgnore]
        public virtual bool StartupComplete
        {
            get { return startupComplete; }
            protected set
            {
                if (startupComplete != value)
                {
                    startupComplete = value;
                    // Switches the port between the startup and the normal retry count. With 5
                    // during startup and 2 after, the port uses 5 until this turns true and 2 from
                    // then on.
                    applyResponseTimeoutRetries();
                    // Traces a time only when a derived device started the stopwatch with
                    // RestartStartupQueryStopwatch.
                    if (value && startupQueryStopwatch.IsRunning)
                    {
                        startupQueryStopwatch.Stop();
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory, className + "::StartupComplete: " + EndpointDescription + ": " + startupQueryStopwatch.ElapsedMilliseconds + " ms");
                    }
                    OnPropertyChanged(nameof(StartupComplete));
                }
            }
        }

        /// <summary>Milliseconds between status queries; 0 stops them.</summary>
        [XmlIgnore]
        public double StatusTimerInterval
        {
            get { return statusTimerInterval; }
            set
            {
                statusTimerInterval = value;
                // System.Timers.Timer rejects an Interval of 0 or less, so such a value only stops
                // the timer and keeps the old Interval.
                if (value <= 0.0)
                {
                    statusTimer.Enabled = false;
                    return;
                }
                statusTimer.Interval = value;
                // While disconnected only the interval is stored; OpenConnection starts the timer
                // later.
                if (InterfacePortConnected && !statusTimerDisabled)
                {
                    statusTimer.Enabled = true;
                }
            }
        }

        /// <summary>True from a reset command until DeviceResetTimerInterval has passed.</summary>
        [XmlIgnore]
        public bool DeviceResetInProgress
        {
            get { return deviceResetInProgress; }
            protected set
            {
                // Setting the same value again returns here, so a second true does not restart the
                // reset countdown.
                if (deviceResetInProgress == value)
                {
                    return;
                }
                deviceResetInProgress = value;
                // Any pending countdown is stopped first, so setting false cancels a scheduled
                // reconnect. With DeviceResetTimerInterval at 0 the flag stays true until a
                // derived device clears it.
                resetTimer.Enabled = false;
                if (value && (DeviceResetTimerInterval > 0))
                {
                    resetTimer.Interval = DeviceResetTimerInterval;
                    resetTimer.Enabled = true;
                }
                OnPropertyChanged(nameof(DeviceResetInProgress));
            }
        }

        [XmlIgnore]
        public double DeviceResetTimerInterval { get; protected set; }

        [XmlIgnore]
        public string DeviceVersion
        {
            get { return deviceVersion; }
            protected set
            {
                if (deviceVersion != value)
                {
                    deviceVersion = value;
                    OnPropertyChanged(nameof(DeviceVersion));
                }
            }
        }

        [XmlIgnore]
        public virtual bool PowerState
        {
            get { return powerState; }
            set
            {
                if (powerState != value)
                {
                    powerState = value;
                    OnPropertyChanged(nameof(PowerState));
                }
            }
        }

        [XmlIgnore]
        public bool ReconnectLostConnection { get; set; }

        [XmlIgnore]
        public int ReconnectLostConnectionDelay { get; set; }

        [XmlIgnore]
        public int Disconnects { get { return disconnects; } }

        [XmlIgnore]
        public int FailedConnects { get { return failedConnects; } }

        [XmlIgnore]
        public int ResponseTimeouts { get { return responseTimeouts; } }

        [XmlIgnore]
        public IVpnTranscieverStatistics DataStats
        {
            // Both statistics properties fall back to null or 0 while no port is set.
            get { return (InterfacePort == null) ? null : InterfacePort.DataStats; }
        }

        [XmlIgnore]
        public double DataStatsTimerInterval
        {
            get { return (InterfacePort == null) ? 0.0 : InterfacePort.DataStatsTimerInterval; }
            set { if (InterfacePort != null) InterfacePort.DataStatsTimerInterval = value; }
        }

        public ControlInterfaceDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::ControlInterfaceDevice()");
        }

        public ControlInterfaceDevice(IControlDevice device)
            : base(device)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::ControlInterfaceDevice(IControlDevice)");
            // With no device the defaults stay, including a status interval of 0.
            if (device == null)
            {
                return;
            }
            // Goes through the setter so the timer interval is applied; the timer itself cannot
            // start yet because the port is not connected.
            StatusTimerInterval = device.StatusTimerInterval;
            ReconnectLostConnection = device.ReconnectLostConnection;
            ReconnectLostConnectionDelay = device.ReconnectLostConnectionDelay;
        }

        public void ClearTransmitBuffer()
        {
            // Empties both the port's transmit buffer and its queue of pending commands.
            if (ControlPort != null)
            {
                ControlPort.ClearTransmitBuffer();
                ControlPort.ClearTransmitQueue();
            }
        }

        /// <summary>Sends text typed by the user; the base has no command format and refuses.</summary>
        public virtual bool SendCustomCommand(string text)
        {
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::SendCustomCommand: no custom command format for " + EndpointDescription);
            return false;
        }

        public void ResetConnectionStatistics()
        {
            // The local counters are reset before the port's own statistics, and one change is
            // raised for each counter.
            disconnects = 0;
            failedConnects = 0;
            responseTimeouts = 0;
            if (ControlPort != null)
            {
                ControlPort.ResetConnectionStatistics();
            }
            OnPropertyChanged(nameof(Disconnects));
            OnPropertyChanged(nameof(FailedConnects));
            OnPropertyChanged(nameof(ResponseTimeouts));
        }

        public override void Dispose()
        {
            // A second Dispose returns here; the timers are disposed only after the base has been.
            if (Disposed)
            {
                return;
            }
            base.Dispose();
            statusTimer.Dispose();
            resetTimer.Dispose();
        }

        /// <summary>Queues a command on the control port.</summary>
        protected virtual void AddCommandToTransmitQueue(IDeviceCommand command)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddCommandToTransmitQueue");
            if (ControlPort == null)
            {
                // Thrown when the interface port is missing or is not a command queue.
                throw new InvalidOperationException(EndpointDescription + ": the interface port takes no commands");
            }
            ControlPort.AddCommandToTransmitQueue(command);
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            // Removing the handlers before adding them keeps repeated InitializeProperties calls
            // from attaching them twice.
            statusTimer.Elapsed -= statusTimer_Elapsed;
            statusTimer.Elapsed += statusTimer_Elapsed;
            resetTimer.Elapsed -= resetTimer_Elapsed;
            resetTimer.Elapsed += resetTimer_Elapsed;
            base.InitializeProperties();
            // Written to the field, not the property, so no DeviceVersion change is raised here.
            deviceVersion = string.Empty;
            ReadXmlEndElementName = className;
        }

        /// <summary>Connects the port, then asks the device for its startup state.</summary>
        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::OpenConnection");
            try
            {
                base.OpenConnection();
            }
            catch (Exception ex)
            {
                // A failed open is counted and reported as Socket_Open_Failure, then rethrown, so
                // StartupQuery and the status timer are skipped.
                failedConnects++;
                OnPropertyChanged(nameof(FailedConnects));
                OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure, this, ex));
                throw;
            }
            // Puts the port on the startup retry count.
            StartupComplete = false;
            // Also called directly, because the setter does nothing when StartupComplete was
            // already false.
            applyResponseTimeoutRetries();
            // The startup query talks to the device, so the device counts as connected from here.
            if (InterfacePortConnected)
            {
                // Set before StartupQuery, so a derived startup query sees the device as
                // connected.
                ConnectionState = ConnectionStateType.Connected;
            }
            // Replies wait (for up to a response timeout) until the startup query has queued all
            // its commands: the devices take them in that order.
            startupQueried.Reset();
            try
            {
                StartupQuery();
            }
            finally
            {
                // The gate reopens even when StartupQuery throws; otherwise each later port event
                // would wait a full response timeout.
                startupQueried.Set();
            }
            // The status timer starts only after the startup query has queued its commands, and
            // only if StartupQuery did not throw.
            if ((StatusTimerInterval > 0) && !statusTimerDisabled && InterfacePortConnected)
            {
                statusTimer.Enabled = true;
            }
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::CloseConnection: " + reason);
            // The timer is stopped first so no status query runs against a closing port;
            // StartupComplete is cleared after the base close.
            statusTimer.Enabled = false;
            base.CloseConnection(reason);
            StartupComplete = false;
        }

        /// <summary>Starts timing the startup; the time is traced when StartupComplete turns true.</summary>
        protected void RestartStartupQueryStopwatch()
        {
            startupQueryStopwatch.Restart();
        }

        /// <summary>Queries sent right after connecting; the base sends none.</summary>
        protected virtual void StartupQuery()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::StartupQuery");
        }

        /// <summary>Handles the response of a command; the base only reports it.</summary>
        protected virtual void ProcessReceivedMessage(IDeviceCommand command)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::ProcessReceivedMessage");
        }

        /// <summary>
        /// Handles bytes no command waited for, from startIndex up to stopIndex, and returns the
        /// count used; the base uses none.
        /// </summary>
        protected virtual int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            // The trace reports the whole range as unused, because returning 0 makes the caller
            // keep or drop it.
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory, className + "::ProcessUnsolicitedResponse: " + (stopIndex - startIndex) + " bytes unused");
            return 0;
        }

        protected virtual void OnDeviceMessageReceived(IDeviceMessage message)
        {
            MessageReceived?.Invoke(this, new DeviceMessageEventArgs(message));
        }

        protected virtual void OnDeviceMessageSent(IDeviceMessage message)
        {
            MessageSent?.Invoke(this, new DeviceMessageEventArgs(message));
        }

        /// <summary>Counts a command the device did not answer in time.</summary>
        protected virtual void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::HandleControlPortResponseTimeout: " + EndpointDescription);
            // The count grows first, then the timeout is reported as Response_Timeout with the
            // port's exception.
            responseTimeouts++;
            OnPropertyChanged(nameof(ResponseTimeouts));
            OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout, this, e.Exception));
        }

        /// <summary>Runs the periodic status query; the base has none.</summary>
        protected virtual void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
        }

        /// <summary>The device is back from its reset: connect again.</summary>
        protected virtual void HandleResetTimerElapsed(ElapsedEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory, className + "::HandleResetTimerElapsed: " + EndpointDescription);
            // Cleared before Reconnect, since status queries and lost-connection reconnects are
            // held back while the flag is true. Errors are only traced because this runs on a
            // timer thread.
            DeviceResetInProgress = false;
            try
            {
                Reconnect();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::HandleResetTimerElapsed: " + ex.Message);
            }
        }

        /// <summary>Reconnects on a pool thread after ReconnectLostConnectionDelay milliseconds.</summary>
        protected void ReconnectInBackground()
        {
            // Uses the delay set on the device, or copied from the device given to the
            // constructor.
            ReconnectInBackground(ReconnectLostConnectionDelay);
        }

        /// <summary>Drops the commands still waiting in the transmit queue.</summary>
        protected void ClearTransmitQueue()
        {
            if (ControlPort != null)
            {
                ControlPort.ClearTransmitQueue();
            }
        }

        /// <summary>Starts the status interval again from now.</summary>
        protected virtual void StatusTimerReset()
        {
            // Stop then Start begins a full interval from now; a disabled timer is left off.
            if (statusTimer.Enabled)
            {
                statusTimer.Stop();
                statusTimer.Start();
            }
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            base.SubscribeInterfacePortEvents(value);
            IControlPort controlPort = value as IControlPort;
            if (controlPort != null)
            {
                // A newly attached port gets the stored timeout and the retry count for the
                // current startup state before its events are subscribed.
                controlPort.ResponseTimeoutTimerInterval = responseTimeoutTimerInterval;
                applyResponseTimeoutRetries();
                controlPort.DeviceMessageReceived += controlPort_DeviceMessageReceived;
                controlPort.DeviceMessageSent += controlPort_DeviceMessageSent;
                controlPort.ResponseTimeout += controlPort_ResponseTimeout;
                controlPort.UnsolicitedDataReceived += controlPort_UnsolicitedDataReceived;
            }
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            // Removes the same four handlers, so a replaced port no longer calls into this device.
            base.UnsubscribeInterfacePortEvents(value);
            IControlPort controlPort = value as IControlPort;
            if (controlPort != null)
            {
                controlPort.DeviceMessageReceived -= controlPort_DeviceMessageReceived;
                controlPort.DeviceMessageSent -= controlPort_DeviceMessageSent;
                controlPort.ResponseTimeout -= controlPort_ResponseTimeout;
                controlPort.UnsolicitedDataReceived -= controlPort_UnsolicitedDataReceived;
            }
        }

        /// <summary>A port that closes on its own is a lost connection: count it and reconnect if asked.</summary>
        protected override void HandleLostConnection()
        {
            // Status queries stop and StartupComplete is cleared before the loss is counted and
            // reported as Remote_Socket_Connection_Closed.
            statusTimer.Enabled = false;
            StartupComplete = false;
            disconnects++;
            OnPropertyChanged(nameof(Disconnects));
            OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Remote_Socket_Connection_Closed, this, null));
            // No reconnect during a device reset, because the reset timer reconnects then; none
            // after Dispose.
            if (ReconnectLostConnection && !DeviceResetInProgress && !Disposed)
            {
                ReconnectInBackground();
            }
        }

        private void applyResponseTimeoutRetries()
        {
            if (ControlPort == null)
            {
                return;
            }
            // The startup count applies only while startup is incomplete and it is positive. With
            // 0 for startup and 3 normally, the port always uses 3.
            bool duringStartup = !StartupComplete && (responseTimeoutRetriesDuringStartup > 0);
            ControlPort.ResponseTimeoutRetries = duringStartup ? responseTimeoutRetriesDuringStartup : responseTimeoutRetries;
        }

        private void controlPort_DeviceMessageReceived(object sender, DeviceMessageEventArgs e)
        {
            // Waits at most the response timeout, with the fraction cut off (1000.5 becomes 1000
            // ms), and then goes on even if StartupQuery is still running.
            startupQueried.Wait((int)responseTimeoutTimerInterval);
            IDeviceCommand command = e.Message as IDeviceCommand;
            if (command == null)
            {
                OnDeviceMessageReceived(e.Message);
                return;
            }
            try
            {
                // Exceptions are traced and not passed on, so one bad reply does not stop the
                // port's receive events.
                ProcessReceivedMessage(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DefaultCategory, className + "::ProcessReceivedMessage: " + ex.ToString());
            }
        }

        private void controlPort_DeviceMessageSent(object sender, DeviceMessageEventArgs e)
        {
            // Recorded before the event is raised, so MessageSent handlers can read
            // LastMessageSent.
            LastMessageSent = e.Message;
            OnDeviceMessageSent(e.Message);
        }

        private void controlPort_ResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            HandleControlPortResponseTimeout(e);
        }

        private void controlPort_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            // Same gate as for replies, so loose bytes also wait for StartupQuery to finish
            // queuing.
            startupQueried.Wait((int)responseTimeoutTimerInterval);
            byte[] data = e.DataBuffer;
            int index = e.StartIndex;
            int stop = e.StopIndex;
            // The tail of the last read that the handler could not use yet (a message split over
            // two reads) goes in front of this read.
            int carried = 0;
            // With a 3-byte tail and a read from 10 to 20, a 13-byte array is built holding the
            // tail and then the 10 new bytes, with index 0, stop 13 and carried 3.
            if (unsolicitedTail != null)
            {
                carried = unsolicitedTail.Length;
                data = new byte[carried + stop - index];
                Buffer.BlockCopy(unsolicitedTail, 0, data, 0, carried);
                Buffer.BlockCopy(e.DataBuffer, index, data, carried, stop - index);
                index = 0;
                stop = data.Length;
                unsolicitedTail = null;
            }
            // Each call gets what is left of the range and returns how many bytes it used. A reply
            // of 4 bytes then 6 bytes takes two rounds: index 0, then 4, then 10.
            while (index < stop)
            {
                int used;
                try
                {
                    used = ProcessUnsolicitedResponse(data, index, stop);
                }
                catch (Exception ex)
                {
                    // After an exception the rest of this read is dropped and no tail is kept.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DefaultCategory, className + "::ProcessUnsolicitedResponse: " + ex.ToString());
                    return;
                }
                if (used <= 0)
                {
                    // A carried tail that this read did not complete is dropped; the read is
                    // handled on its own. An unused tail of a stream read waits for the next one;
                    // a datagram is whole, so nothing of it waits.
                    if (index < carried)
                    {
                        // With carried 3 and index 0 the handler is tried again from index 3, on
                        // the new bytes alone; the old tail is dropped.
                        index = carried;
                        continue;
                    }
                    IInterfaceSocket socket = sender as IInterfaceSocket;
                    // Ports that are not sockets are handled like TCP streams and keep their tail;
                    // UDP reads keep none.
                    if (socket == null || socket.NetworkProtocol == NetworkProtocolType.TCP)
                    {
                        // Copies the unused end; with index 9 and stop 13 these 4 bytes go in
                        // front of the next read.
                        unsolicitedTail = new byte[stop - index];
                        Buffer.BlockCopy(data, index, unsolicitedTail, 0, stop - index);
                    }
                    return;
                }
                index += used;
            }
        }

        private void statusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // No status query while disconnected or during a device reset; exceptions are traced
            // because this runs on a timer thread.
            if (!InterfacePortConnected || DeviceResetInProgress)
            {
                return;
            }
            try
            {
                HandleStatusTimerElapsed(e);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::HandleStatusTimerElapsed: " + ex.Message);
            }
        }

        private void resetTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The one-shot reset timer fires once per reset, after DeviceResetTimerInterval.
            HandleResetTimerElapsed(e);
        }
    }
}
