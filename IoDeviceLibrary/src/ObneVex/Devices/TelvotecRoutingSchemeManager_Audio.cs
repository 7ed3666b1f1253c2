/*
 * Handles the audio side of the routing scheme manager. It averages pan-tilt setpoints across RX
 * devices and powers, unmutes and stops MNS and RX devices around playback. It relays live UDP
 * audio datagrams to AudioUnicaster and closes the playback statistics through an amps-off timer
 * once datagrams stop. It pushes multicaster playback status, mute, repeat, volume and
 * volume-limit values to the devices selected by RoutingScheme. It also creates and disposes the
 * radar device from NmeaLibrary settings. The shared state is DeviceList, RoutingScheme,
 * AudioUnicaster, AudioMulticaster, timerAmpsOff, AudioPlaybackStatistics and the setpoints list.
 */
namespace ObneVex.Devices
{
    using AudioStreamerLibrary.Devices;
    using CommonLibrary.Devices;
    using NAudio.Telvotec.AudioIo;
    using NAudio.Telvotec.Devices;
    using PanTiltLibrary.Protocol.Telvotec;
    using System;
    using System.Diagnostics;
    using System.Linq;

    #region TelvotecRoutingSchemeManager Class

    /// <summary>
    /// Multi-threaded class that handles sending streaming and file audio playback requests to the selected RoutingScheme.
    /// Provides the audio streaming engine for TELVOTEC systems. Supports broadcast, multicast, and unicast streaming.
    /// Audio source is supplied by the MulticastAudioStreamDevice and relayed via the UnicastGroupStreamDevice.
    /// </summary>
    public partial class TelvotecRoutingSchemeManager
    {
        /// <summary>
        /// This averages Pan and Tilt over the first 32 setpoints of every RX device that has a
        /// pan-tilt controller connected. Property change is raised only when some entry differs
        /// from the stored setpoints.
        /// </summary>
        private void updateSetpoints(string propertyName = "Setpoints")
        {
            var error = "::updateSetpoints";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // Counts the RX devices that contribute, and serves as the divisor of the running mean
            // below.
            var numPointsAveraged = 0;
            // Holds 32 fresh entries. The first contributing device overwrites them completely,
            // because its divisor is 1: value += (x - value) / 1 gives x.
            var newPoints = new System.Collections.Generic.List<CoordinatesFloatType>();
            for (int i = 0; i < 32; i++)
            {
                newPoints.Add(new CoordinatesFloatType());
            }

            foreach (var beam in DeviceList)
            {
                // Only RX devices with a connected pan-tilt controller take part. Any other entry
                // in DeviceList is skipped and does not raise the count.
                if (!(beam is ITelvotecRxDevice))
                {
                    continue;
                }

                var rx = beam as ITelvotecRxDevice;
                if (!rx.PanTiltControllerConnected)
                {
                    continue;
                }

                // Each contributing RX device must expose at least 32 setpoints. A running mean:
                // each value moves 1/n of the way to this device's, so it stays in the angle range.
                numPointsAveraged++;
                for (int i = 0; i < 32; i++)
                {
                    // Worked example for one index: device 1 with pan 10 gives 0 + (10 - 0) / 1 =
                    // 10. Device 2 with pan 20 then gives 10 + (20 - 10) / 2 = 15, the mean of
                    // both.
                    newPoints[i].Pan.Value += (rx.Setpoints[i].Pan.Value - newPoints[i].Pan.Value) / numPointsAveraged;
                    newPoints[i].Tilt.Value += (rx.Setpoints[i].Tilt.Value - newPoints[i].Tilt.Value) / numPointsAveraged;
                }
            }

            // The stored setpoints list must also hold at least 32 entries. The first index that
            // compares unequal replaces the whole list with newPoints and raises one notification,
            // and the break stops any further checks.
            if (numPointsAveraged > 0)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (setpoints[i] != newPoints[i])
                    {
                        setpoints = newPoints;
                        OnPropertyChanged(propertyName);
                        break;
                    }
                }
            }
            else
            {
                // With no contributor, newPoints still holds the 32 fresh entries. The stored
                // setpoints fall back to them whenever they compare unequal.
                for (int i = 0; i < 32; i++)
                {
                    if (setpoints[i] != newPoints[i])
                    {
                        setpoints = newPoints;
                        OnPropertyChanged(propertyName);
                        break;
                    }
                }
            }
        }

        //**********************************************************************
        // Event Handlers - Audio Streaming
        #region Events - Audio Streaming

        /// <summary>
        /// Handle start of audio streaming. This is an appropriate place to perform startup/turn-on operations such as powering-up or unmuting devices.
        /// </summary>
        /// <param name="mns"></param>
        /// <param name="unMute"></param>
        private void playbackInitiating(ITelvotecMnsDevice mns, bool unMute)
        {
            var error = "::playbackInitiating";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // A null MNS device returns quietly here, while playbackTerminated traces a warning
            // for the same case.
            if (mns == null)
            {
                return;
            }

            // Unmuting happens before the streamer check, so a device that is skipped below still
            // ends up unmuted.
            if (unMute)
            {
                mns.Mute = false;
            }

            // A device without a connected streamer is reported to both the trace and the
            // DeviceManager log. It gets no power change.
            if ((!mns.AudioStreamerConnected) || (mns.AudioStreamer == null))
            {
                string warningMessage = className + DeviceEventLoggerDelimiter + "playbackInitiating" + DeviceEventLoggerDelimiter + mns.EndpointDescription + ": skipping device: audio streamer not connected";
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": " + warningMessage);
                WriteLine(warningMessage, "DeviceManager");
                return;
            }

            // Handle MNS device dependencies
            if (mns.MassNotifierConnected && (mns.AudioStreamer.PlaybackDelay > 0))
            {
                // A connected mass notifier with a positive playback delay gets every output bit
                // powered through BitFlag16.All. The MNS PowerState itself is left unchanged.
                mns.MassNotifier.SetDevicePower(CommonLibrary.BaseTypes.BitFlag16.All);
            }
            else
            {
                // A device that has a mass notifier, but one that is disconnected or has zero
                // playback delay, is left unpowered.
                if (mns.HasMassNotifier)
                {
                    return;
                }

                // Only an MNS device without a mass notifier is powered through its own
                // PowerState.
                mns.PowerState = true;
            }
        }

        /// <summary>
        /// Handle start of audio streaming. This is an appropriate place to perform startup/turn-on operations such as powering-up or unmuting devices.
        /// </summary>
        /// <param name="rx"></param>
        /// <param name="unMute"></param>
        private void playbackInitiating(ITelvotecRxDevice rx, bool unMute)
        {
            var error = "::playbackInitiating";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);
            if (rx == null)
            {
                return;
            }

            // A missing amplifier only produces a warning. Unmuting still proceeds below.
            if ((!rx.AudioAmplifierConnected) || (rx.AudioAmplifier == null))
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": rx.AudioAmplifierConnected: " + rx.RemoteIpAddress);
            }

            // Handle Amplifier Device dependencies
            if (unMute)
            {
                // Mute is cleared whatever the amplifier and streamer state is. For RX devices,
                // this method powers or starts nothing else.
                rx.Mute = false;
            }

            // Handle Audio streamer device dependencies
            if ((!rx.AudioStreamerConnected) || (rx.AudioStreamer == null))
            {
                // A missing streamer is likewise only traced. The method then returns normally.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": rx.AudioStreamerConnected: " + rx.RemoteIpAddress);
            }
        }

        /// <summary>
        /// Handle end of audio streaming
        /// </summary>
        /// <param name="mns"></param>
        private void playbackTerminated(ITelvotecMnsDevice mns)
        {
            var error = "::playbackTerminated";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // A null device is traced as a warning, unlike in playbackInitiating.
            if (mns == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": mns == null");
                return;
            }

            // Handle Audio streamer device dependencies
            if ((!mns.AudioStreamerConnected) || (mns.AudioStreamer == null))
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": mns.AudioStreamerConnected: " + mns.RemoteIpAddress);
                return;
            }
            // Stop is reached only when the streamer is connected. Power handling below is also
            // skipped when the streamer is missing.
            mns.Stop();

            // Handle MNS device dependencies
            if (mns.MassNotifierConnected && (mns.AudioStreamer.PlaybackDelay > 0))
            {
                // Mirrors playbackInitiating by clearing every mass-notifier output bit through
                // BitFlag16.None under the same connected-and-delay condition.
                mns.MassNotifier.SetDevicePower(CommonLibrary.BaseTypes.BitFlag16.None);
            }
            else
            {
                // A present but disconnected or zero-delay mass notifier means nothing is powered
                // down, matching the start path.
                if (mns.HasMassNotifier)
                {
                    return;
                }

                // Only a device without a mass notifier has its own PowerState turned off.
                mns.PowerState = false;
            }
        }

        /// <summary>
        /// Handle end of audio streaming
        /// </summary>
        /// <param name="rx"></param>
        private void playbackTerminated(ITelvotecRxDevice rx)
        {
            var error = "::playbackTerminated";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (rx == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": rx == null");
                return;
            }

            // Handle Audio streamer device dependencies
            if ((!rx.AudioStreamerConnected) || (rx.AudioStreamer == null))
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": rx.AudioStreamerConnected: " + rx.RemoteIpAddress);
                return;
            }
            // The RX device is stopped only when its streamer is connected. RX devices get no
            // power change on termination.
            rx.Stop();
        }

        /// <summary>
        /// Handler for events triggered by a property change of the AudioMulticaster (MulticastAudioStreamDevice) object.
        /// Propagates change notices and values to the TelvotecRoutingSchemeManager object containing the Multicaster.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void udpAudioStream_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var error = "::udpAudioStream_PropertyChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // A null argument or an empty property name is ignored.
            if ((e == null) || string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                // Only the multicaster's Port change is forwarded, re-raised as StreamPort on this
                // manager. Every other property name is dropped.
                case "Port":
                    OnPropertyChanged("StreamPort");
                    break;
            }
        }

        /// <summary>
        /// Responds to datagrams being sent from the multimedia player to
        /// the multicaster class containing this subscriber's udp server object. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void udpAudioStream_ClientDataReceived(object sender, CommonLibrary.Servers.ClientDataReceivedEventArgs e)
        {
            var error = "::udpAudioStream_ClientDataReceived";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // A datagram that arrives without a usable unicaster is dropped after a log line. It
            // does not start statistics, change the scheme or extend the amps-off timer.
            if ((AudioUnicaster == null) || AudioUnicaster.NotConnected)
            {
                WriteLine("AudioUnicaster.NotConnected == true", "DeviceManager");
                return;
            }

            // The first datagram after statistics stopped starts a new session. The label is the
            // sender's IP endpoint, or "unknown" when the sender is not an IPEndPoint.
            if (!AudioPlaybackStatistics.IsRunning)
            {
                string ep = "unknown";
                var remote_ep = e.Sender as System.Net.IPEndPoint;
                if (remote_ep != null)
                {
                    ep = remote_ep.ToString();
                }
                // The start time is taken from DateTime.Now in ticks. timerAmpsOff_Elapsed stops
                // the session on the same tick scale.
                AudioPlaybackStatistics.Start(DateTime.Now.Ticks, "client: " + ep);
                WriteLine(TraceEventType.Start, 256, "Live Audio Server," + AudioPlaybackStatistics.ToString(), "DeviceManager");
                OnPropertyChanged("AudioPlaybackStatistics");
            }

            // Live audio forces the broadcast scheme. The switch is logged only when the scheme
            // actually differs, so later datagrams pass straight through.
            if (RoutingScheme != RoutingSchemeType.Broadcast)
            {
                WriteLine(TraceEventType.Critical, 8, "Live Audio Server, switching to broadcast mode", "DeviceManager");
                RoutingScheme = RoutingSchemeType.Broadcast;
            }

            // forward the file data from Unicaster Group
            AudioUnicaster.Send(e.Data, e.Length);

            // Restarting the timer on each non-empty datagram makes it fire one Interval after the
            // last one. Empty datagrams are forwarded but do not extend it.
            if ((e.Length > 0) && (timerAmpsOff != null))
            {
                timerAmpsOff.Stop();
                timerAmpsOff.Start();
            }
        }

        /// <summary>
        /// Executed at the end of the amp off timer that is extended every time 
        /// an audio datagram is sent to the multicaster.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerAmpsOff_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var error = "::timerAmpsOff_Elapsed";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // Stopping the timer keeps it from firing again until the next datagram restarts it.
            if (timerAmpsOff != null)
            {
                timerAmpsOff.Stop();
            }

            // Clears the current file name so no file is reported as playing after the live stream
            // ends.
            _filename = string.Empty;

            // The stop time is moved back by one timer interval, because the timer fires one
            // Interval after the last datagram. With a 5000 ms interval, the recorded end lands 5
            // s before the elapsed moment.
            AudioPlaybackStatistics.Stop(DateTime.Now.Ticks - TimeSpan.FromMilliseconds(timerAmpsOff.Interval).Ticks);
            WriteLine(TraceEventType.Stop, 512, "Live Audio Server," + AudioPlaybackStatistics.ToString(), "DeviceManager");
            OnPropertyChanged("AudioPlaybackStatistics");
        }

        private void logPlaybackInitiating(string methodName)
        {
            var error = "::logPlaybackInitiating";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // Joins the scheme, the fixed tag AudioPlaybackState, the caller's name, the start
            // text and the target list with DeviceEventLoggerDelimiter. The same message goes to
            // the trace and to the DeviceManager log.
            var message = RoutingScheme.ToString() + DeviceEventLoggerDelimiter + "AudioPlaybackState" + DeviceEventLoggerDelimiter + methodName + DeviceEventLoggerDelimiter + "Starting audio playback" + DeviceEventLoggerDelimiter + getDeviceTargetsString();
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "TelvotecRoutingSchemeManager::" + methodName + ": " + message);
            WriteLine(message, "DeviceManager");
        }

        /// <summary>
        /// Returns a delimiter expandable list of target device IP addresses.
        /// </summary>
        /// <returns></returns>
        private string getDeviceTargetsString()
        {
            var error = "::getDeviceTargetsString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // Unicast targets only the selected device, so the result is a single address or the
            // text "invalid device".
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                var device = SelectedTelvotec as ITelvotecDevice;
                if (device == null)
                {
                    return "invalid device";
                }
                return device.RemoteIpAddress;
            }

            // Broadcast and multicast both need Multicaster. Without it, a fixed text is returned
            // instead of addresses.
            if (Multicaster == null)
            {
                return "muliticaster null";
            }

            var targets = string.Empty;
            // Broadcast lists every Telvotec device that has a non-null StreamSources, whether or
            // not its sources are enabled.
            if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    if ((device == null) || (device.StreamSources == null))
                    {
                        continue;
                    }
                    targets = targets + device.RemoteIpAddress + DeviceEventLoggerDelimiter;
                }
            }
            else if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                // Multicast lists a device only if at least one of its stream sources is enabled
                // on AudioMulticaster.
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    if ((device == null) || (device.StreamSources == null))
                    {
                        continue;
                    }
                    // Verify Selected Audio Stream is being consumed by device
                    // Abstract method for checking source comparison by device type
                    foreach (var s in device.StreamSources)
                    {
                        if (!AudioMulticaster.GetEndPointEnableState(s))
                        {
                            continue;
                        }

                        // The break appends each device at most once, even when several of its
                        // sources are enabled.
                        targets += device.RemoteIpAddress + DeviceEventLoggerDelimiter;
                        break;
                    }
                }
            }
            else
            {
                // Any other scheme is traced as an error and yields an empty target list.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + error + ": Invalid routing scheme: " + RoutingScheme.ToString());
            }

            // When at least one address was appended, Substring cuts the final character, where
            // the delimiter after the last address was added. An empty list is returned as is.
            return targets.Contains(DeviceEventLoggerDelimiter) ? targets.Substring(0, targets.Length - 1) : targets;
        }

        #endregion

        //**********************************************************************
        // Methods - Audio Streaming
        #region Methods - Audio Streaming

        /// <summary>
        /// Handles the playback status
        /// </summary>
        /// <param name="value"></param>
        private void onMulticasterAudioFilePlaybackStatusChanged(AudioFilePlaybackStatusType value)
        {
            var error = "::onMulticasterAudioFilePlaybackStatusChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // Broadcast with unicast groups updates only devices matched to group endpoints.
            // Without groups, it updates every volume-controlled device. After either case the
            // method returns, so the multicast block is not reached.
            if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                // Groups count only when enabled, non-null and non-empty. An empty group falls
                // back to the all-devices branch.
                if (UnicastGroupsEnabled && (AudioUnicaster.ArbitraryGroup != null) && (AudioUnicaster.ArbitraryGroup.Count > 0))
                {
                    foreach (var groupEndpoint in AudioUnicaster.ArbitraryGroup)
                    {
                        foreach (var d in DeviceList)
                        {
                            var device = d as ITelvotecDevice;
                            if (device == null)
                            {
                                continue;
                            }

                            // A device matches a group endpoint only when both the address string
                            // and the streamer port are equal. The break below gives each endpoint
                            // at most its first matching device.
                            if (groupEndpoint.AddressString != device.RemoteIpAddress || groupEndpoint.Port != device.AudioStreamerStreamPort)
                            {
                                continue;
                            }

                            // Detach the handler for thread safety.
                            device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                            // The assignment runs while the manager's handler is detached. Any
                            // PropertyChanged the setter raises is not routed back through
                            // EventHandlerDevicePropertyChanged, and the handler is re-attached
                            // right after.
                            device.AudioFilePlaybackStatus = value;
                            device.PropertyChanged += EventHandlerDevicePropertyChanged;
                            break;
                        }
                    }
                }
                else
                {
                    // Without groups, only Telvotec devices with volume control enabled receive
                    // the status.
                    foreach (var d in DeviceList)
                    {
                        var device = d as ITelvotecDevice;
                        if ((device == null) || !device.VolumeControlEnabled)
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.AudioFilePlaybackStatus = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                    }
                }
                return;
            }

            // Multicast reaches only volume-controlled devices that consume a stream enabled on
            // AudioMulticaster. Unicast, or any other scheme, changes nothing here.
            if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    if ((device == null) || !device.VolumeControlEnabled || (device.StreamSources == null))
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + error);
                        continue;
                    }
                    // Verify Selected Audio Stream is being consumed by device
                    // Abstract method for checking source comparison by device type
                    foreach (var s in device.StreamSources)
                    {
                        // Disabled sources are skipped. The first enabled source sets the status
                        // once, and the break prevents repeated writes for the same device.
                        if (!AudioMulticaster.GetEndPointEnableState(s))
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.AudioFilePlaybackStatus = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the logic around muting devices when the value goes to true.
        /// </summary>
        /// <param name="value"></param>
        private void onMulticasterMuteChanged(bool value)
        {
            var error = "::onMulticasterMuteChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                // Follows the same selection as the playback status handler: group endpoints
                // first, then all devices, then multicast filtering by enabled streams.
                if (UnicastGroupsEnabled && (AudioUnicaster.ArbitraryGroup != null) && (AudioUnicaster.ArbitraryGroup.Count > 0))
                {
                    foreach (var groupEndpoint in AudioUnicaster.ArbitraryGroup)
                    {
                        foreach (var d in DeviceList)
                        {
                            var device = d as ITelvotecDevice;
                            if (device == null)
                            {
                                continue;
                            }

                            // The address and streamer port must both equal the group endpoint.
                            // Only the first matching device per endpoint is muted or unmuted.
                            if (groupEndpoint.AddressString != device.RemoteIpAddress || groupEndpoint.Port != device.AudioStreamerStreamPort)
                            {
                                continue;
                            }

                            // Detach the handler for thread safety.
                            device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                            device.Mute = value;
                            device.PropertyChanged += EventHandlerDevicePropertyChanged;
                            break;
                        }
                    }
                }
                else
                {
                    // Without unicast groups, this branch casts to IVolumeDevice rather than
                    // ITelvotecDevice. Any volume device with control enabled is muted.
                    foreach (var d in DeviceList)
                    {
                        var device = d as IVolumeDevice;
                        if ((device == null) || !device.VolumeControlEnabled)
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.Mute = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                    }
                }

                return;
            }

            // In multicast, devices without volume control or without StreamSources are traced and
            // skipped. The others are changed only if one of their sources is enabled.
            if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    if ((device == null) || !device.VolumeControlEnabled || (device.StreamSources == null))
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + error);
                        continue;
                    }
                    // Verify Selected Audio Stream is being consumed by device
                    // Abstract method for checking source comparison by device type
                    foreach (var s in device.StreamSources)
                    {
                        if (!AudioMulticaster.GetEndPointEnableState(s))
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.Mute = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the logic around turning off the mutes when values go to false for audio repeat.
        /// </summary>
        /// <param name="value"></param>
        private void onMulticasterRepeatChanged(bool value)
        {
            var error = "::onMulticasterRepeatChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                // Broadcast with non-empty enabled groups sets repeat only on devices whose
                // address and streamer port match a group endpoint.
                if (UnicastGroupsEnabled && (AudioUnicaster.ArbitraryGroup != null) && (AudioUnicaster.ArbitraryGroup.Count > 0))
                {
                    foreach (var groupEndpoint in AudioUnicaster.ArbitraryGroup)
                    {
                        foreach (var d in DeviceList)
                        {
                            var device = d as ITelvotecDevice;
                            if (device == null)
                            {
                                continue;
                            }

                            if (groupEndpoint.AddressString != device.RemoteIpAddress || groupEndpoint.Port != device.AudioStreamerStreamPort)
                            {
                                continue;
                            }

                            // Detach the handler for thread safety.
                            device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                            device.Repeat = value;
                            device.PropertyChanged += EventHandlerDevicePropertyChanged;
                            break;
                        }
                    }
                }
                else
                {
                    // Without unicast groups, repeat goes to every ITelvotecDevice.
                    // VolumeControlEnabled is not checked here, unlike for mute and volume.
                    foreach (var d in DeviceList)
                    {
                        var device = d as ITelvotecDevice;
                        if (device == null)
                        {
                            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + error);
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.Repeat = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                    }
                }

                return;
            }

            if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    // The multicast branch also ignores VolumeControlEnabled. It needs only
                    // non-null StreamSources with at least one source enabled on AudioMulticaster.
                    if ((device == null) || (device.StreamSources == null))
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + error);
                        continue;
                    }
                    // Verify Selected Audio Stream is being consumed by device
                    // Abstract method for checking source comparison by device type
                    foreach (var s in device.StreamSources)
                    {
                        if (!AudioMulticaster.GetEndPointEnableState(s))
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.Repeat = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the logic around changes to the volume percentages.
        /// </summary>
        /// <param name="value"></param>
        private void onMulticasterVolumePercentageChanged(double value)
        {
            var error = "::onMulticasterVolumePercentageChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                // Volume follows the mute handler's selection, including the use of IVolumeDevice
                // in the broadcast branch without groups.
                if (UnicastGroupsEnabled && (AudioUnicaster.ArbitraryGroup != null) && (AudioUnicaster.ArbitraryGroup.Count > 0))
                {
                    foreach (var groupEndpoint in AudioUnicaster.ArbitraryGroup)
                    {
                        foreach (var d in DeviceList)
                        {
                            var device = d as ITelvotecDevice;
                            if (device == null)
                            {
                                continue;
                            }

                            if (groupEndpoint.AddressString != device.RemoteIpAddress || groupEndpoint.Port != device.AudioStreamerStreamPort)
                            {
                                continue;
                            }

                            // Detach the handler for thread safety.
                            device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                            device.VolumePercentage = value;
                            device.PropertyChanged += EventHandlerDevicePropertyChanged;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var d in DeviceList)
                    {
                        // This branch casts to IVolumeDevice, so any volume device with control
                        // enabled takes the new percentage, not only Telvotec devices.
                        var device = d as IVolumeDevice;
                        if ((device == null) || !device.VolumeControlEnabled)
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.VolumePercentage = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                    }
                }

                return;
            }

            if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    // Multicast needs a Telvotec device with volume control and StreamSources,
                    // plus at least one source enabled on AudioMulticaster.
                    if ((device == null) || !device.VolumeControlEnabled || (device.StreamSources == null))
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + error);
                        continue;
                    }
                    // Verify Selected Audio Stream is being consumed by device
                    // Abstract method for checking source comparison by device type
                    foreach (var s in device.StreamSources)
                    {
                        if (!AudioMulticaster.GetEndPointEnableState(s))
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.VolumePercentage = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the logic around changes to the volume percentage limits.
        /// </summary>
        /// <param name="value"></param>
        private void onMulticasterVolumePercentageLimitChanged(int value)
        {
            var error = "::onMulticasterVolumePercentageLimitChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // The limit uses the same three-way selection as volume: matched group endpoints, all
            // volume devices, or multicast devices with an enabled stream.
            if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                if (UnicastGroupsEnabled && (AudioUnicaster.ArbitraryGroup != null) && (AudioUnicaster.ArbitraryGroup.Count > 0))
                {
                    foreach (var groupEndpoint in AudioUnicaster.ArbitraryGroup)
                    {
                        foreach (var d in DeviceList)
                        {
                            var device = d as ITelvotecDevice;
                            if (device == null)
                            {
                                continue;
                            }

                            if (groupEndpoint.AddressString != device.RemoteIpAddress || groupEndpoint.Port != device.AudioStreamerStreamPort)
                            {
                                continue;
                            }

                            // Detach the handler for thread safety.
                            device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                            device.VolumePercentageLimit = value;
                            device.PropertyChanged += EventHandlerDevicePropertyChanged;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var d in DeviceList)
                    {
                        // As with volume, any IVolumeDevice with control enabled receives the
                        // limit when no unicast groups apply.
                        var device = d as IVolumeDevice;
                        if ((device == null) || !device.VolumeControlEnabled)
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.VolumePercentageLimit = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                    }
                }

                return;
            }

            if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                foreach (var d in DeviceList)
                {
                    var device = d as ITelvotecDevice;
                    // Devices that fail the filter are traced at Information level and left at
                    // their previous limit.
                    if ((device == null) || !device.VolumeControlEnabled || (device.StreamSources == null))
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + error);
                        continue;
                    }
                    // Verify Selected Audio Stream is being consumed by device
                    // Abstract method for checking source comparison by device type
                    foreach (var s in device.StreamSources)
                    {
                        if (!AudioMulticaster.GetEndPointEnableState(s))
                        {
                            continue;
                        }

                        // Detach the handler for thread safety.
                        device.PropertyChanged -= EventHandlerDevicePropertyChanged;
                        device.VolumePercentageLimit = value;
                        device.PropertyChanged += EventHandlerDevicePropertyChanged;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Private Methods - Audio Streaming

        /// <summary>
        /// Sends a volume percentage change to the UniCaster Group Device
        /// </summary>
        /// <param name="value"></param>
        private void setAudioUnicasterVolumePercentage(double value)
        {
            var error = "::setAudioUnicasterVolumePercentage";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (AudioMulticaster == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": AudioMulticaster == null");
                return;
            }

            // An equal value is pushed to the devices directly through the matching handler before
            // the assignment, so a repeated request still reaches them even if the unicaster
            // raises nothing for an unchanged value.
            if (AudioUnicaster.VolumePercentage == value)
            {
                onMulticasterVolumePercentageChanged(value);
            }

            // The unicaster is assigned in every case that passed the null check, whether or not
            // the value changed.
            AudioUnicaster.VolumePercentage = value;
        }

        /// <summary>
        /// Sends a volume percentage limit change to the UniCaster Group Device
        /// </summary>
        /// <param name="value"></param>
        private void setAudioUnicasterVolumePercentageLimit(int value)
        {
            var error = "::setAudioUnicasterVolumePercentageLimit";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (AudioMulticaster == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": AudioMulticaster == null");
                return;
            }

            // Same pattern as volume: an unchanged limit is sent to the devices here, then written
            // to the unicaster.
            if (AudioUnicaster.VolumePercentageLimit == value)
            {
                onMulticasterVolumePercentageLimitChanged(value);
            }

            AudioUnicaster.VolumePercentageLimit = value;
        }

        /// <summary>
        /// Sends a mute status change to the UniCaster Group Device
        /// </summary>
        /// <param name="value"></param>
        private void setAudioUnicasterMute(bool value)
        {
            var error = "::setAudioUnicasterMute";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (AudioMulticaster == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": AudioMulticaster == null");
                return;
            }

            // An unchanged mute value is still distributed through onMulticasterMuteChanged before
            // being written to the unicaster.
            if (AudioUnicaster.Mute == value)
            {
                onMulticasterMuteChanged(value);
            }

            AudioUnicaster.Mute = value;
        }

        /// <summary>
        /// Sends a repeat status change to the UniCaster Group Device
        /// </summary>
        /// <param name="value"></param>
        private void setAudioUnicasterRepeat(bool value)
        {
            var error = "::setAudioUnicasterRepeat";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (AudioMulticaster == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + error + ": AudioMulticaster == null");
                return;
            }

            // An unchanged repeat value is distributed through onMulticasterRepeatChanged, then
            // assigned to the unicaster.
            if (AudioUnicaster.Repeat == value)
            {
                onMulticasterRepeatChanged(value);
            }

            AudioUnicaster.Repeat = value;
        }

        /// <summary>
        /// Initialize Radar System
        /// </summary>
        private void initializeRadarDevice()
        {
            var error = "::initializeRadarDevice";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            // Any existing radar device is closed and released first, so calling this again
            // replaces the device, and a disabled setting leaves none.
            disposeRadarDevice();

            // When radar is disabled, RadarDevice stays null after the disposal above.
            if (!NmeaLibrary.DataManager.Instance.SettingRadarEnabled)
            {
                return;
            }

            NmeaLibrary.Devices.INmeaRadar device = null;
            // The socket interface needs a parsable default IP address. The parse result is used
            // only for validation, and the endpoint is built from the setting string and the
            // default port.
            if (NmeaLibrary.DataManager.Instance.SettingRadarCommunicationInterfaceType == CommonLibrary.IO.InterfacePortTypes.socket_interface)
            {
                System.Net.IPAddress ipAddress;
                // An unparsable address is traced as an error, and no device is created.
                if (!System.Net.IPAddress.TryParse(NmeaLibrary.DataManager.Instance.SettingDefaultIpAddress, out ipAddress))
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + error + ": IpAddress: " + NmeaLibrary.DataManager.Instance.SettingDefaultIpAddress);
                    return;
                }

                device = new NmeaLibrary.Devices.NmeaRadarNetworkDevice()
                {
                    RemoteEndPoint = new CommonLibrary.BaseTypes.NetworkDeviceEndPoint(NmeaLibrary.DataManager.Instance.SettingDefaultIpAddress, NmeaLibrary.DataManager.Instance.SettingDefaultPort)
                };
            }
            else if (NmeaLibrary.DataManager.Instance.SettingRadarCommunicationInterfaceType == CommonLibrary.IO.InterfacePortTypes.serial_interface)
            {
                // The serial interface takes its port properties from the default serial port
                // setting.
                device = new NmeaLibrary.Devices.NmeaRadarSerialDevice()
                {
                    SerialPortProperties = NmeaLibrary.DataManager.Instance.SettingDefaultSerialPort
                };
            }

            // Any interface type other than socket or serial leaves the device null, and that is
            // reported here.
            if (device == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + error + ": failed to create radar device.");
                return;
            }

            // RadarDevice is assigned only after a device was built. This method does not open it.
            RadarDevice = device;
        }

        /// <summary>
        /// Close and dispose the radar device.
        /// </summary>
        private void disposeRadarDevice()
        {
            var error = "::disposeRadarDevice";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + error);

            if (RadarDevice == null)
            {
                return;
            }

            // Close runs before Dispose, and the property is cleared afterwards, so a later call
            // sees null and returns early.
            RadarDevice.Close("Disposing");
            RadarDevice.Dispose();
            RadarDevice = null;
        }

        #endregion
    }
    
    #endregion
}
