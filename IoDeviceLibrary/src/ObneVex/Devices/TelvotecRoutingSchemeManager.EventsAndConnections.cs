/*
 * Reacts to the routing scheme manager's own events and to events from its audio unicaster. A
 * watchdog check compares the send, receive and property-changed elapsed times against three times
 * the largest status poll interval of the listed TELVOTEC devices and their control children, and
 * raises a watchdog timeout only when all three are stale. Startup completion and device list
 * changes both rerun one refresh sequence for groups, audio files, unicast and multicast
 * connections, audio state, discrete I/O and pan-tilt properties. Opening and closing a connection
 * also connect or close the radar device, and the UID helpers map device GUID strings to positions
 * in DeviceList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;

namespace ObneVex.Devices
{
    public partial class TelvotecRoutingSchemeManager : RoutingSchemeManager, ITelvotecRoutingSchemeManager
    {
        //----------------------------------------------------------------------//
        //
        // Protected methods.
        //
        /// <summary>
        /// Check the send, receive as well as the property changed timeouts.
        /// </summary>
        protected override void HandleWatchdogTimerElapsed()
        {
            const string funcName = "::HandleWatchdogTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            if (WatchdogTimer == null) return;
            // The timer is stopped while the check runs, and each path that keeps monitoring
            // restarts it. The timeout path and the not-connected path return without restarting
            // it.
            WatchdogTimer.Stop();
            // While disconnected the watchdog stays stopped, so no timeout can be raised for a
            // manager that has no connection.
            if (!Connected) return;
            //
            // The send and receive delta times must be larger than the watchdog timeout 
            // before the send, receive and optionally the property changed delta times are checked.
            //
            if (SendElapsedMilliseconds < 15000
                || ReceiveElapsedMilliseconds < 15000)
            {
                // Either side was active within the last 15000 ms, so the link counts as alive and
                // the device intervals are not consulted.
                WatchdogTimer.Start(); return;
            }
            // Any property change within the last 1500 ms also counts as activity, even when sends
            // and receives are both older than 15000 ms.
            if (PropertyChangedElapsedMilliseconds < 1500)
            {
                WatchdogTimer.Start(); return;
            }
            //
            // Find the maximum status poll timeout for all 
            // discovered TELVOTEC and GPIO devices.
            //
            double statusTimerTimeoutInterval = 0;
            // With no TELVOTEC devices in the list the interval stays 0. Then any send and receive
            // time past the 15000 ms floor exceeds the limit.
            foreach (var e in DeviceList)
            {
                // Entries that are not TELVOTEC devices add nothing to the interval.
                ITelvotecDevice telvotecDevice = e as ITelvotecDevice;
                if (telvotecDevice == null) continue;
                //
                // The TELVOTEC device's status timer interval 
                // may be defined in terms of its child GPIO device.
                //
                statusTimerTimeoutInterval = Math.Max(statusTimerTimeoutInterval, telvotecDevice.StatusTimerInterval);
                // Child entries that are not control devices are skipped. Only TELVOTEC devices
                // and their GPIO children set the limit.
                foreach (var f in telvotecDevice.DeviceList)
                {
                    IControlDevice ioDevice = f as IControlDevice;
                    if (ioDevice == null) continue;
                    statusTimerTimeoutInterval = Math.Max(statusTimerTimeoutInterval, ioDevice.StatusTimerInterval);
                }
            }
            //
            // By definition it is assumed that all devices send and receive on the same nominal
            // timeout period. Thus the watchdog timeout period is set to three times the 
            // maximum timeout period employed by any device.
            //
            statusTimerTimeoutInterval *= 3;
            //
            // Check both send and receive watchdogs since the sender 
            // may be operational but the receiver may be dead.
            //
            if (SendElapsedMilliseconds > statusTimerTimeoutInterval
                && ReceiveElapsedMilliseconds > statusTimerTimeoutInterval)
            {
                // Both sides are stale, so the smaller elapsed time is the most recent activity.
                // Example: if the largest device interval is 5000 the limit is 15000. Send 20000
                // and receive 18000 both exceed it, and the trace reports 18000.
                var minTimeout = Math.Min(SendElapsedMilliseconds, ReceiveElapsedMilliseconds);
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + funcName + ": send/receive timeout: " + minTimeout + ", send: " + SendCount + ", receive: " + ReceiveCount);
                // A timeout is declared only when property changes are stale too. With send and
                // receive stale but a property change 2000 ms ago against a 15000 limit, control
                // falls through to the critical trace instead.
                if (PropertyChangedElapsedMilliseconds > statusTimerTimeoutInterval)
                {
                    minTimeout = Math.Min(minTimeout, PropertyChangedElapsedMilliseconds);
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + funcName + ": min timeout: " + minTimeout);
                    //
                    // Notify clients.
                    //
                    OnWatchdogTimeout(this, new EventArgs());
                    // The timer is left stopped after the timeout event, so no further timeouts
                    // fire from this check until something starts the timer again.
                    return;
                }
                // Sends and receives are stale but property changes are still arriving, so the
                // condition is logged at critical level and monitoring continues.
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, 
                    className + funcName + ": PropertyChangedElapsedMilliseconds: " + 
                    PropertyChangedElapsedMilliseconds + ", count: " + PropertyChangedCount);
            }
            // Reached when neither side exceeds the computed limit, or only property changes are
            // recent. The watchdog resumes with its existing interval.
            WatchdogTimer.Start();
        }
        protected override void OnPropertyChanged(string propertyName)
        {
            const string funcName = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // The base handler runs first, so listeners see the change before the refresh work
            // below.
            base.OnPropertyChanged(propertyName);
            string str = String.Empty;
            // Every I/O trace case below logs at information level with the same event id.
            var traceEventType = TraceEventType.Information;
            switch (propertyName)
            {
                case "State":
                    //
                    // Make sure the (multicast and group) devices are updated once disconnected.
                    //
                    if (State == DeviceManagerStateType.Not_Connected)
                    {
                        // These three refreshes run on disconnect so group and multicast
                        // connections and the audio active flag reflect the lost connection.
                        updateUnicastGroupConnections();
                        updateMulticasterConnection();
                        updateAudioActiveState();
                    }
                    break;
                case "StartupComplete":
                    if (StartupComplete)
                    {
                        // The stopwatch times the whole refresh sequence for the critical-level
                        // trace that follows it.
                        var stopwatch = Stopwatch.StartNew();
                        // The same refresh sequence, in the same order, runs from
                        // OnDeviceListChanged once startup is complete.
                        updateGroupDevices();
                        updateRemoteAudioFiles();
                        updateUnicastGroupConnections();
                        updateMulticasterConnection();
                        updateAudioActiveState();
                        initializeDiscreteIoDeviceProperties();
                        initializePanTiltProperties();
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, 
                            className + funcName + ": elapsed msec: " + stopwatch.ElapsedMilliseconds);
                        //
                        // Set backed properties and fire off the 
                        // property changed events.
                        //
                        if (Repeat) OnPropertyChanged("Repeat");
                        // Repeat and Listen have no case in this switch, so re-raising them
                        // through this method reaches only the base handler and cannot recurse
                        // into this sequence.
                        if (Listen) OnPropertyChanged("Listen");
                        //
                        // The loaded automation events are armed once the devices are started.
                        //
                        if (AutomationManager != null) AutomationManager.ArmEvents();
                    }
                    break;
                // Each array trace loops up to its Count property rather than the array length, so
                // the backing array must hold at least that many entries. Values a, b and c
                // produce "a,b,c," with a trailing comma.
                case "AnalogInputs":
                    str = ": AnalogInputs: ";
                    for (int i = 0; i < AnalogInputCount; i++)
                    {
                        str += analogInputs[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "AnalogInputCount":
                    str = ": AnalogInputCount: " + AnalogInputCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "DigitalInputs":
                    str = ": DigitalInputs: ";
                    for (int i = 0; i < DigitalInputCount; i++)
                    {
                        str += digitalInputs[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "DigitalInputCount":
                    str = ": DigitalInputCount: " + DigitalInputCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                // The active flags are bounded by DigitalInputCount, the same count used for the
                // input values.
                case "DigitalInputsActive":
                    str = ": DigitalInputsActive: ";
                    for (int i = 0; i < DigitalInputCount; i++)
                    {
                        str += digitalInputsActive[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "AnalogOutputs":
                    str = ": AnalogOutputs: ";
                    for (int i = 0; i < AnalogOutputCount; i++)
                    {
                        str += analogOutputs[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "AnalogOutputCount":
                    str = ": AnalogOutputCount: " + AnalogOutputCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "DigitalOutputs":
                    str = ": DigitalOutputs: ";
                    for (int i = 0; i < DigitalOutputCount; i++)
                    {
                        str += digitalOutputs[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "DigitalOutputCount":
                    str = ": DigitalOutputCount: " + DigitalOutputCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                // The active flags are bounded by DigitalOutputCount, the same count used for the
                // output values.
                case "DigitalOutputsActive":
                    str = ": DigitalOutputsActive: ";
                    for (int i = 0; i < DigitalOutputCount; i++)
                    {
                        str += digitalOutputsActive[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "IrOutputs":
                    str = ": IrOutputs: ";
                    for (int i = 0; i < IrOutputCount; i++)
                    {
                        str += irOutputs[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "IrOutputCount":
                    str = ": IrOutputCount: " + IrOutputCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "Relays":
                    str = ": Relays: ";
                    for (int i = 0; i < RelayCount; i++)
                    {
                        str += relays[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "RelayCount":
                    str = ": RelayCount: " + RelayCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                // The active flags are bounded by RelayCount, the same count used for the relay
                // values.
                case "RelaysActive":
                    str = ": RelaysActive: ";
                    for (int i = 0; i < RelayCount; i++)
                    {
                        str += relaysActive[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "TemperatureSensors":
                    str = ": TemperatureSensors: ";
                    for (int i = 0; i < TemperatureSensorCount; i++)
                    {
                        str += temperatureSensors[i] + ",";
                    }
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
                case "TemperatureSensorCount":
                    str = ": TemperatureSensorCount: " + TemperatureSensorCount;
                    Debugging.TRACE_EVENT(traceEventType, 8, className + funcName + str);
                    break;
            };
        }
        protected override void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            const string funcName = "::OnDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // No handling is added here beyond the verbose trace; the base class decides what a
            // communication timeout does.
            base.OnDeviceCommunicationTimeout(e);
        }
        protected override void OnDeviceListChanged(EventArgs e)
        {
            const string funcName = "::OnDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OnDeviceListChanged(e);
            // Before startup completes, the StartupComplete case in OnPropertyChanged performs
            // this refresh instead, so list changes during startup are not processed twice.
            if (StartupComplete)
            {
                var stopwatch = Stopwatch.StartNew();
                updateGroupDevices();
                updateRemoteAudioFiles();
                updateUnicastGroupConnections();
                updateMulticasterConnection();
                updateAudioActiveState();
                initializeDiscreteIoDeviceProperties();
                initializePanTiltProperties();
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, 
                    className + funcName + ": elapsed msec: " + stopwatch.ElapsedMilliseconds);
            }
        }
        protected override void OnMulticasterPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            const string funcName = "::OnMulticastPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OnMulticasterPropertyChanged(sender, e);
            // Each guard returns after logging, so an incomplete or foreign event never reaches
            // the switch.
            if (sender == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + funcName + ": sender == null");
                return;
            }
            if (e == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + funcName + ": e == null");
                return;
            }
            string propertyName = string.Empty;
            if (e != null) propertyName = e.PropertyName;
            if (String.IsNullOrEmpty(propertyName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + funcName + ": propertyName == null");
                return;
            }
            if (AudioUnicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, 
                    className + funcName + ": AudioUnicaster == null");
                return;
            }
            // Only events raised by AudioUnicaster are processed, even though some cases read
            // Multicaster or AudioMulticaster state.
            if (sender != AudioUnicaster)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, 
                    className + funcName + ": sender != AudioUnicaster");
                return;
            }
            switch (propertyName)
            {
                // multicasterConnecting is cleared for every state except Connecting, and
                // preferredNicUpdated for every state except Connected. Both flags are therefore
                // false again before the next connection attempt.
                case "ConnectionState":
                    //
                    // Allow multiple connection changed events.
                    //
                    if (Multicaster.ConnectionState != ConnectionStateType.Connecting)
                        multicasterConnecting = false;
                    if (Multicaster.ConnectionState != ConnectionStateType.Connected)
                        preferredNicUpdated = false;
                    break;
                // A nonzero stream state forces AudioActive to true. A zero state only triggers a
                // re-evaluation when audio was marked active, so an idle unicaster causes no work.
                case "AudioStreamProperties":
                    //
                    // Update audio stream properties only if an audio stream state is set.
                    //
                    if (AudioUnicaster.AudioStreamState != 0)
                    {
                        AudioActive = true;
                        updateAudioStreamProperties();
                    }
                    else if (AudioActive)
                    {
                        updateAudioActiveState();
                    }
                    break;
                case "AudioStreamState":
                    //
                    // Update audio stream properties only if an audio stream state is set.
                    //
                    if (AudioUnicaster.AudioStreamState != 0)
                    {
                        AudioActive = true;
                        updateAudioStreamProperties();
                        // Beyond the stream properties, a state change also pushes the playback
                        // status, passed as the result of Clone rather than as the unicaster's
                        // live object.
                        onMulticasterAudioFilePlaybackStatusChanged(AudioUnicaster.AudioFilePlaybackStatus.Clone());
                    }
                    else if (AudioActive)
                    {
                        updateAudioActiveState();
                    }
                    break;
                case "PlaybackStatus":
                    onMulticasterAudioFilePlaybackStatusChanged(AudioUnicaster.AudioFilePlaybackStatus.Clone());
                    break;
                // Listen is relayed unchanged as this manager's own property change, which reaches
                // only the base handler.
                case "Listen":
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "Repeat":
                    // The new Repeat value is forwarded to the handler before listeners are told
                    // of the change. Mute, VolumePercentage and VolumePercentageLimit below follow
                    // the same order.
                    onMulticasterRepeatChanged(AudioUnicaster.Repeat);
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "AggregateMaxSample":
                    // The aggregate value is recomputed by getAggregateMaxSample rather than read
                    // from the sender.
                    AggregateMaxSample = getAggregateMaxSample();
                    break;
                case "Mute":
                    onMulticasterMuteChanged(AudioUnicaster.Mute);
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "VolumePercentage":
                    onMulticasterVolumePercentageChanged(AudioUnicaster.VolumePercentage);
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "VolumePercentageLimit":
                    onMulticasterVolumePercentageLimitChanged(AudioUnicaster.VolumePercentageLimit);
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "AudioActive":
                    // This case never sets AudioActive to false directly. Clearing it is left to
                    // updateAudioActiveState.
                    if (AudioUnicaster.AudioStreamState != 0)
                    {
                        AudioActive = true;
                    }
                    else if (AudioActive)
                    {
                        updateAudioActiveState();
                    }
                    break;
                case "ThreadState":
                    // lastAudioThreadState suppresses repeated notifications of the same thread
                    // state, so PlaybackTerminated runs once per change into either stop state.
                    if (lastAudioThreadState != AudioMulticaster.ThreadState)
                    {
                        lastAudioThreadState = AudioMulticaster.ThreadState;
                        if (AudioMulticaster.ThreadState == AudioStreamThreadStateType.S_IMMEDIATE_WAIT_TO_STOP ||
                            AudioMulticaster.ThreadState == AudioStreamThreadStateType.S_STOP)
                            PlaybackTerminated();
                    }
                    break;
                case "UnicastGroupsEnabled":
                    OnPropertyChanged(e.PropertyName);
                    break;
                case "MulticastEndPoints":
                    // Changes to the endpoints rebuild the group devices only after startup, since
                    // startup performs its own rebuild.
                    if (StartupComplete)
                        updateGroupDevices();
                    break;
            }
        }
        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            const string funcName = "::OnProgressChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // Pass-through to the base class, with only a verbose trace added; OnProgressCompleted
            // below does the same.
            base.OnProgressChanged(e);
        }
        protected override void OnProgressCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            const string funcName = "::OnProgressCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OnProgressCompleted(sender, e);
        }
        protected override void OnRoutingSchemeChanged(EventArgs e)
        {
            const string funcName = "::OnRoutingSchemeChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OnRoutingSchemeChanged(e);
            // Two delays come from separate settings: one for alert tones and one for audio
            // streams. Which one applies depends on the routing scheme.
            var amplifierPowerOnDelayAlertTone = MassNotificationLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
            var amplifierPowerOnDelayAudioStream = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
            // In unicast mode only TELVOTEC MNS devices with an audio streamer and no mass
            // notifier get the audio stream delay. Devices with a mass notifier keep whatever
            // delay they already had.
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                foreach (var entry in DeviceList)
                {
                    ITelvotecDevice device = entry as ITelvotecDevice;
                    if (device == null) continue;
                    if (device.TelvotecType != TelvotecDeviceTypes.TELVOTEC_MNS) continue;
                    // Every device reporting TELVOTEC_MNS must be a TelvotecMnsDevice, because the
                    // result of this cast is used without a null check.
                    TelvotecMnsDevice telvotecMns = device as TelvotecMnsDevice;
                    if (!telvotecMns.HasMassNotifier && telvotecMns.HasAudioStreamer)
                    {
                        //
                        // Each unicast mode routing group device is assumed to have AudioStreamer.
                        //
                        telvotecMns.AudioStreamer.PlaybackDelay = amplifierPowerOnDelayAudioStream;
                    }
                }
            }
            else
            {
                // Every scheme other than unicast gives each MNS device with an audio streamer the
                // alert tone delay, whether or not it has a mass notifier.
                foreach (var entry in DeviceList)
                {
                    TelvotecMnsDevice telvotecMns = entry as TelvotecMnsDevice;
                    if (telvotecMns == null) continue;
                    if (telvotecMns.HasAudioStreamer)
                    {
                        //
                        // Multicast mode uses the alert tone power-on delay
                        // so that the alert tone is played as soon as possible.
                        //
                        telvotecMns.AudioStreamer.PlaybackDelay = amplifierPowerOnDelayAlertTone;
                    }
                }
            }
        }
        protected override void OnSelectedDeviceChanged(EventArgs e)
        {
            const string funcName = "::OnSelectedDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OnSelectedDeviceChanged(e);
        }
        protected override void OnStateChanged(EventArgs e)
        {
            const string funcName = "::OnStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OnStateChanged(e);
        }
        protected override void OpenConnection()
        {
            const string funcName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.OpenConnection();
            // Playback statistics restart with each new connection.
            AudioPlaybackStatistics.Reset();
            // With radar disabled in the NMEA settings, the radar device is neither created nor
            // connected.
            if (!NmeaLibrary.DataManager.Instance.SettingRadarEnabled)
                return;
            if (RadarDevice == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + funcName + ": RadarDevice == null");
                // The radar device is created on first need. Creation is expected to set
                // RadarDevice, since it is used right after.
                initializeRadarDevice();
            }
            try
            {
                // Automatic reconnection is enabled before the first Connect, so a later loss is
                // handled by the device itself.
                RadarDevice.ReconnectLostConnection = true;
                RadarDevice.Connect();
            }
            catch (Exception ex)
            {
                try
                {
                    // After a failed Connect a reconnect is requested with StatusTimerInterval
                    // divided by 1000 and truncated, e.g. 5000 gives 5 and 1500 gives 1.
                    WriteLine(TraceEventType.Warning, 4, className + funcName + ": RadarDevice connection failed: " + ex.Message, "DeviceManager");
                    ((ICommunicationsDevice)RadarDevice).Reconnect((int)(RadarDevice.StatusTimerInterval / 1000));
                }
                catch (Exception e)
                {
                    // A failing reconnect is only logged, so OpenConnection never throws because
                    // of the radar device.
                    WriteLine(TraceEventType.Warning, 4, className + funcName + ": RadarDevice error: " + e.Message, "DeviceManager");
                }
            }
        }
        protected override void CloseConnection()
        {
            const string funcName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // The base connection closes first. A failure while clearing the remote file list is
            // logged and does not stop the radar from closing.
            base.CloseConnection();
            try
            {
                if (remoteAudioFiles != null) remoteAudioFiles.Clear();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, 
                    className + funcName + ": " + ex.Message);
            }
            // The caller name is passed to Close so the radar device can record who closed it.
            if (RadarDevice != null) RadarDevice.Close(className + funcName);
        }
        /// <summary>
        /// Replaces the device's GUID with fresh ones until isTelvotecGuidUnique accepts it. A GUID
        /// that is already unique is left unchanged.
        /// </summary>
        protected void VerifyTelvotecGuid(ITelvotecBase telvotec)
        {
            const string funcName = "::VerifyTelvotecGuid";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            //
            // Guarantee that device GUID is unique by checking if exists in the device list.
            //
            while (!isTelvotecGuidUnique(telvotec))
            {
                telvotec.Guid = Guid.NewGuid();
            }
        }
        /// <summary>
        /// Returns indices in the order of the first occurrence of each UID. Empty, unknown and
        /// repeated UIDs are skipped with a warning. Example: ["a", "", "b", "a"], with "a" at
        /// index 2 and "b" at 0, yields [2, 0].
        /// </summary>
        public List<Int32> GetDeviceIndices(List<string> deviceUids)
        {
            const string funcName = "::GetDeviceIndices";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            List<Int32> deviceIndicies = new List<int>();
            foreach (string uid in deviceUids)
            {
                if (String.IsNullOrEmpty(uid))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + funcName + ": i/o device index not found: " + uid);
                    continue;
                }
                int index = GetDeviceIndex(uid);
                if (index < 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + funcName + ": UID not found: " + uid);
                    continue;
                }
                if (deviceIndicies.Contains(index))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                        className + funcName + ": UID already found: " + uid);
                    continue;
                }
                deviceIndicies.Add(index);
            }
            return deviceIndicies;
        }
        /// <summary>
        /// Scans DeviceList and returns the first TELVOTEC entry whose Guid.ToString() equals uid
        /// exactly. That gives the lowercase hyphenated form, so an uppercase or braced GUID string
        /// will not match.
        /// </summary>
        public int GetDeviceIndex(string uid)
        {
            const string funcName = "::GetDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            for (int i = 0; i < DeviceCount; i++)
            {
                ITelvotecBase telvotecBase = DeviceList[i] as ITelvotecBase;
                if (telvotecBase == null) continue;
                if (telvotecBase.Guid.ToString() == uid)
                {
                    return i;
                }
            }
            // -1 means no TELVOTEC device has this UID.
            return -1;
        }
        public List<string> GetDeviceUids()
        {
            const string funcName = "::GetDeviceUids";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // UIDs use the same Guid.ToString() form that GetDeviceIndex compares against, so
            // every returned UID maps back to its device.
            List<string> deviceUids = new List<string>();
            for (int i = 0; i < DeviceCount; i++)
            {
                // Entries that are not TELVOTEC devices are skipped, so positions in this list
                // need not equal device indices. Use GetDeviceIndex to map a UID back.
                ITelvotecBase telvotecBase = DeviceList[i] as ITelvotecBase;
                if (telvotecBase == null) continue;
                deviceUids.Add(telvotecBase.Guid.ToString());
            }
            return deviceUids;
        }
        //
        // Protected device list methods
        //
        protected void UpdateUnicastGroupConnection(ICommunicationsDevice device)
        {
            const string funcName = "::UpdateUnicastGroupConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // Without a unicaster there is nothing to open or close, so the device is ignored.
            if (AudioUnicaster == null) return;
            NetworkDeviceEndPoint endpoint = null;
            var successful = true;
            // The Gen2 test comes first, so a Gen2 device uses its own remote address and
            // connection state even if it would also match the interface cases below.
            if (device is TelvotecMnsDeviceGen2)
            {
                var telvotecMns = device as TelvotecMnsDeviceGen2;
                //
                // Add/remove endpoints defined in terms of audio
                // stream device IP address and port since this is how the 
                // server (audio stream device) place the group device 
                // in its device list. Note that the remote IP 
                // address of the TELVOTEC MNS device must be used.
                //
                endpoint = new NetworkDeviceEndPoint(telvotecMns.RemoteIpAddress, telvotecMns.AudioStreamer.StreamPort);
                // successful is true when the device is not connected, which leads to the endpoint
                // being closed. A connected device has its endpoint opened.
                successful = telvotecMns.NotConnected;
            }
            else if (device is ITelvotecMnsDevice)
            {
                var audioStreamer = ((ITelvotecMnsDevice)device).AudioStreamer;
                //
                // Add/remove endpoints defined in terms of audio
                // stream device IP address and port since this is how the 
                // server (audio stream device) place the group device 
                // in its device list. Note that the remote IP 
                // address of the TELVOTEC MNS device must be used.
                //
                endpoint = new NetworkDeviceEndPoint(audioStreamer.RemoteIpAddress, audioStreamer.StreamPort);
                successful = audioStreamer.NotConnected;
            }
            else if (device is ITelvotecRxDevice)
            {
                var audioStreamer = ((ITelvotecRxDevice)device).AudioStreamer;
                //
                // Add/remove endpoints defined in terms of audio
                // stream device IP address and port since this is how the 
                // server (audio stream device) place the group device 
                // in its device list. Note that the remote IP 
                // address of the TELVOTEC MNS device must be used.
                //
                endpoint = new NetworkDeviceEndPoint(audioStreamer.RemoteIpAddress, audioStreamer.StreamPort);
                successful = audioStreamer.NotConnected;
            }
            // Devices of any other kind produce no endpoint and leave the unicaster unchanged.
            if (endpoint == null) return;
            if (successful)
            {
                AudioUnicaster.CloseEndPointConnection(endpoint, "unicast device disconnected");
            }
            else
            {
                AudioUnicaster.OpenEndPointConnection(endpoint);
            }
        }
        //
        // Protected timer methods.
        //
        protected void InitializeAmpsOffTimer(double interval = 10000)
        {
            const string funcName = "::InitializeAmpsOffTimer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // A second call does nothing while a timer exists, so the interval given then is
            // ignored.
            if (timerAmpsOff != null) return;
            timerAmpsOff = new System.Timers.Timer(interval);
            // The timer is created disabled with a default interval of 10000 ms, and it does not
            // run until something enables it.
            timerAmpsOff.Enabled = false;
            timerAmpsOff.Elapsed += new ElapsedEventHandler(timerAmpsOff_Elapsed);
        }
        protected void DisposeAmpsOffTimer()
        {
            const string funcName = "::DisposeAmpsOffTimer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            if (timerAmpsOff == null) return;
            timerAmpsOff.Dispose();
            // Clearing the field lets InitializeAmpsOffTimer create a new timer later.
            timerAmpsOff = null;
        }
        protected override void HandleDataManagerPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            const string funcName = "::HandleDataManagerPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            base.HandleDataManagerPropertyChanged(sender, e);
            // A change to the audio file setting is republished as AudioStreamFiles, which has no
            // case in OnPropertyChanged and reaches only the base handler.
            switch (e.PropertyName)
            {
                case "SettingAudioFiles":
                    OnPropertyChanged("AudioStreamFiles");
                    break;
            }
        }
    }
}
