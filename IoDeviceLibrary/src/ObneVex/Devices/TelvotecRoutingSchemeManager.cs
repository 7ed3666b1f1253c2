/*
 * Keeps a device fleet's audio routing in step with the devices it holds, adds devices from device
 * objects, discovery responses or a type and address, and sends playback requests to them.
 * UpdateMulticastList gathers the stream sources that devices report and pushes them to the
 * Multicaster only when the set has changed. The file, microphone, text-to-speech, raw-stream and
 * tone entry points share one order of steps: validate the input, require Connected, log, run
 * PlaybackInitiating(true), apply volume and repeat, then start the stream. Under Unicast routing
 * that stream goes to the SelectedTelvotec; under any other routing scheme it goes to the
 * AudioUnicaster. Input and connection errors are thrown, while failures while starting a stream
 * are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Lantronix;
using ObneVex.Automation;
using ObneVex.Protocol;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using VideoStreamerLibrary.Protocol.Axis;


namespace ObneVex.Devices
{
    public partial class TelvotecRoutingSchemeManager : RoutingSchemeManager, ITelvotecRoutingSchemeManager, IRemoteAudioPlayer
    {
#region public functions

        /// <summary>
        /// Builds the candidate multicast list from every device's stream sources, then replaces
        /// the Multicaster's list only when the new set differs from the current one. A null
        /// Multicaster leaves everything untouched. An empty device list clears the list straight
        /// away.
        /// </summary>
        public override void UpdateMulticastList()
        {
            const string methodName = className + "::UpdateMulticastList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            if (Multicaster == null)
            {
                //do nothing
            }
            else if (DeviceCount <= 0)
            {
                //clear multicast list for send transmit
                Multicaster.UpdateMulticastList(new List<NetworkDeviceEndPoint>());
            }
            else
            {
                try
                {
                    // Stays true until some device yields a non-empty set of stream sources. If it
                    // is still true after the loop, the Multicaster is not touched at all.
                    bool offline = true;

                    var endPoints = new List<NetworkDeviceEndPoint>();

                    foreach (var device in DeviceList)
                    {
                        // Created fresh for each device, so only the current device's sources are
                        // filtered and merged below.
                        List<string> streamSources = new List<string>();

                        //filter telvotec endpoints

                        if (device is ITelvotecDevice)
                        {
                            //this is the audio streamer endpoint

                            ReadOnlyCollection<string> audioDeviceEndPoints = null;

                            // MNS and RX devices expose the same members through separate
                            // interfaces, so each needs its own branch. A device with no audio
                            // streamer or no sources is skipped with continue and does not clear
                            // the offline flag.
                            if (device is ITelvotecMnsDevice)
                            {
                                var telvotec = device as ITelvotecMnsDevice;

                                if (!telvotec.HasAudioStreamer || telvotec.StreamSources == null || telvotec.StreamSources.Count <= 0)
                                    continue;

                                audioDeviceEndPoints = telvotec.StreamSources;
                            }
                            else if (device is ITelvotecRxDevice)
                            {
                                var telvotec = device as ITelvotecRxDevice;

                                if (!telvotec.HasAudioStreamer || telvotec.StreamSources == null || telvotec.StreamSources.Count <= 0)
                                    continue;

                                audioDeviceEndPoints = telvotec.StreamSources;
                            }

                            // A device that is an ITelvotecDevice but neither MNS nor RX leaves
                            // this null and adds nothing.
                            if (audioDeviceEndPoints == null)
                                continue;

                            // Null or empty entries are dropped here, so they never reach the
                            // parsing and filtering step further down.
                            foreach (var audioDeviceEndPoint in audioDeviceEndPoints)
                            {
                                if (string.IsNullOrEmpty(audioDeviceEndPoint))
                                    continue;

                                streamSources.Add(audioDeviceEndPoint);
                            }
                        }
                        else if (device is BarixStreamingDevice)
                        {
                            // Barix devices contribute their StreamSources the same way, with
                            // empty entries dropped.
                            var track = device as BarixStreamingDevice;
                            if (track == null || track.StreamSources == null ||
                                track.StreamSources.Count <= 0)
                                continue;

                            foreach (var track1 in track.StreamSources)
                            {
                                if (string.IsNullOrEmpty(track1)) continue;

                                streamSources.Add(track1);
                            }
                        }

                        //add each endpoint if it is unique

                        if (streamSources != null && streamSources.Count > 0)
                        {
                            offline = false;

                            foreach (var streamSource in streamSources)
                            {
                                // The unspecified IPv4 address is rejected as a string before any
                                // parsing work is done.
                                if (streamSource == "0.0.0.0")
                                    continue;

                                // A source that does not parse, or that parses to the unspecified
                                // address or to port 0, yields no endpoint and is skipped.
                                var newEndPoint = GetNetworkDeviceEndPoint(streamSource);

                                //do not allow unicast addresses onto multicast list
                                if (newEndPoint == null || newEndPoint.AddressString == "0.0.0.0" || newEndPoint.Port == 0)
                                    continue;

                                //do not allow the primary multicast to be included in the list
                                if (Multicaster.RemoteIpAddress == newEndPoint.AddressString
                                    && Multicaster.RemotePort == newEndPoint.Port)
                                    continue;

                                // Duplicate removal depends on List.Contains, which uses
                                // NetworkDeviceEndPoint's Equals. Two devices that report the same
                                // source add it once, to the extent that Equals compares address
                                // and port.
                                if (!endPoints.Contains(newEndPoint))
                                    endPoints.Add(newEndPoint);
                            }
                        }
                    }
                    // With no device reporting sources, the previous list is left in place rather
                    // than cleared.
                    if (offline == true)
                    {
                        //all devices are offline, so don't touch the list at all
                        return;
                    }

                    // A count difference is enough to replace the list. With equal counts, the two
                    // loops below compare the sets in both directions, and the first mismatch
                    // replaces the whole list and returns. Example: current {A,B} and new {A,C}
                    // both have 2 entries, C fails ContainsEndPoint, so the list becomes {A,C}.
                    if (endPoints.Count != Multicaster.EndPointCount)
                    {
                        Multicaster.UpdateMulticastList(endPoints);
                    } 
                    else
                    {
                        // we are at the same count, see if any of the entries are different

                        foreach (var endPoint in endPoints)
                        {
                            // Checks the first direction: is every new endpoint already held by
                            // the Multicaster?
                            if (Multicaster.ContainsEndPoint(endPoint) != true)
                            {
                                Multicaster.UpdateMulticastList(endPoints);

                                return;
                            }

                        }

                        // Checks the reverse direction with Equals, so every current entry must
                        // also be in the new list. The update is skipped only when both checks
                        // pass.
                        foreach (var device in Multicaster.MulticastEndPoints)
                        {
                            bool containsDevice = false;

                            foreach (var point in endPoints)
                            {
                                if (device.Equals(point))
                                {
                                    containsDevice = true;

                                    break;
                                }
                            }

                            if (containsDevice == false)
                            {
                                Multicaster.UpdateMulticastList(endPoints);

                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the scan or the update is logged as a warning and not
                    // rethrown. The Multicaster keeps whatever state it had when the exception
                    // occurred.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DeviceManagerLogMessage.Warning,
                        methodName + ": Exception: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Sends an empty list to the list-taking UpdateMulticastList overload, not the
        /// parameterless override above, so device stream sources are not consulted.
        /// </summary>
        public override void ClearMulticastList()
        {
            const string methodName = className + "::ClearMulticastList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            UpdateMulticastList(new List<NetworkDeviceEndPoint>());
        }

        /// <summary>
        /// Load DeviceManager settings from Windows Settings and Data Files
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string methodName = className + "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // Base settings load first. The RTP stream listener is then stopped, reconfigured and
            // possibly restarted, and the radar device is initialized last.
            base.LoadOptionSettings();

            // Listening state is captured before StopRtpAudioListener runs, because stopping would
            // otherwise lose it. A null udpAudioStream counts as not listening.
            bool isListening = false;

            if (udpAudioStream != null)
                isListening = udpAudioStream.IsListening;

            // Stopping before the port and timeout are reassigned means a restart picks up the new
            // values.
            StopRtpAudioListener();

            StreamListenerEnabled = DataManager.Instance.SettingtStreamListenerEnabled;
            StreamListenerPort = DataManager.Instance.SettingDefaultStreamListenerPort;
            StreamListenerTimeout = DataManager.Instance.SettingStreamListenerTimeout;
            
            // The new port and timeout are written to the device event log only when a logger
            // exists.
            if (DeviceEventLogger != null)
            {
                WriteLine(TraceEventType.Information, (int)DeviceManagerLogMessage.ReceivedEvent,
                    "StreamPort" + DeviceEventLoggerDelimiter + StreamListenerPort.ToString(), "DeviceManager");

                WriteLine(TraceEventType.Information, (int)DeviceManagerLogMessage.ReceivedEvent,
                    "StreamPortTimeout" + DeviceEventLoggerDelimiter + StreamListenerTimeout.ToString(), "DeviceManager");
            }

            // Restarts only if the listener was running before and is still enabled. Example: if
            // it was listening and the setting is now disabled, it stays stopped. If it was not
            // listening, it is not started here even when enabled.
            if (StreamListenerEnabled && isListening)
                StartRtpAudiotListener();

            initializeRadarDevice();
        }

        public override void LoadAutomationEvents()
        {
            const string methodName = className + "::LoadAutomationEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // The previous AutomationManager is disposed and cleared before a new one is built for
            // this manager, so only one instance is held at a time.
            if (AutomationManager != null)
            {
                AutomationManager.Dispose();
                AutomationManager = null;
            }


            AutomationManager = new AutomationManager(this);

            base.LoadAutomationEvents();

            // Events are armed here only after startup has completed. Before that, the new manager
            // is left unarmed.
            if (StartupComplete)
                AutomationManager.ArmEvents();
        }

        /// <summary>
        /// Loads the saved device list and then the automation events kept with it.
        /// </summary>
        public override void LoadDeviceList()
        {
            const string methodName = className + "::LoadDeviceList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            base.LoadDeviceList();

            // Runs after base.LoadDeviceList, so the AutomationManager rebuilt there is created
            // once the new device list is in place.
            LoadAutomationEvents();
        }

        public override void AddDevice(ICommunicationsDevice device)
        {
            const string methodName = className + "::AddDevice(CommonLibrary.Devices.ICommunicationsDevice)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // Only devices that implement ITelvotecBase are accepted. Anything else throws
            // NotSupportedException before the base list is touched.
            var telvotecDevice = device as ITelvotecBase;

            if (telvotecDevice == null) throw new NotSupportedException("Invalid device type");

            // The GUID check runs on the device before it is handed to the base list.
            VerifyTelvotecGuid(telvotecDevice);
            
            base.AddDevice(device);
        }

        /// <summary>
        /// Wraps a discovery response in a device object according to the type of the response.
        /// Every known response type becomes a TelvotecRxDevice.
        /// </summary>
        public override void AddDevice(IDiscoveryResponse discoveryResponse)
        {
            const string methodName = className + "::AddDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);
            
            ITelvotecBase telvotecDevice = null;

            // The specific response types are tested before the general CommonLibrary
            // DiscoveryResponse. If any of them derive from that type, the earlier branches claim
            // them first.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                telvotecDevice = new TelvotecRxDevice(discoveryResponse as MikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                telvotecDevice = new TelvotecRxDevice(discoveryResponse as BarixDiscoveryResponse);
            }
            else if (discoveryResponse is VideoStreamerLibrary.Protocol.Axis.AxisDiscoveryResponse)
            {
                telvotecDevice = new TelvotecRxDevice(discoveryResponse as VideoStreamerLibrary.Protocol.Axis.AxisDiscoveryResponse);
            }
            else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
            {
                telvotecDevice = new TelvotecRxDevice(discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse);
            }
            else if (discoveryResponse is CommonLibrary.Protocol.DiscoveryResponse)
            {
                telvotecDevice = new TelvotecRxDevice(discoveryResponse as CommonLibrary.Protocol.DiscoveryResponse);
            }
            else
            {
                // An unrecognised response type throws, and nothing is added.
                throw new NotSupportedException("Unknown broadcast response");
            }

            // This path does not call VerifyTelvotecGuid, unlike the other two AddDevice
            // overloads.
            base.AddDevice((ICommunicationsDevice)telvotecDevice);
        }
        
        public void AddDevice(TelvotecDeviceTypes type, string ipAddress)
        {
            const string methodName = className + "::AddDevice(String, TelvotecDeviceTypes)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // Used only to validate the address. IPAddress.Parse throws on a malformed string and
            // on null before any device is created, and its result is discarded.
            IPAddress.Parse(ipAddress);


            ITelvotecBase telvotecDevice = null;

            // Axis, Custom and RX map to an Rx device. 360X, MNS, MNS_7U and Streamer map to an
            // Mns device. Ixvilix_Edge and NXT have their own classes. An unknown type throws
            // ArgumentException.
            switch (type)
            {
                case TelvotecDeviceTypes.Axis:
                    telvotecDevice = new TelvotecRxDevice(TelvotecDeviceTypes.Axis);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.Custom:
                    telvotecDevice = new TelvotecRxDevice(TelvotecDeviceTypes.Custom);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    telvotecDevice = new TelvotecMnsDevice(TelvotecDeviceTypes.TELVOTEC_360X);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                // TELVOTEC_IO creates a TelvotecIoDevice.
                case TelvotecDeviceTypes.TELVOTEC_IO:
                    telvotecDevice = new TelvotecIoDevice(TelvotecDeviceTypes.TELVOTEC_IO);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_MNS:
                    telvotecDevice = new TelvotecMnsDevice(TelvotecDeviceTypes.TELVOTEC_MNS);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_MNS_7U:
                    telvotecDevice = new TelvotecMnsDevice(TelvotecDeviceTypes.TELVOTEC_MNS_7U);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.Ixvilix_Edge:
                    telvotecDevice = new TelvotecMnsDeviceGen2();
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_RX:
                    telvotecDevice = new TelvotecRxDevice(TelvotecDeviceTypes.TELVOTEC_RX);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    telvotecDevice = new TelvotecMnsDevice(TelvotecDeviceTypes.TELVOTEC_Streamer);
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_NXT:
                    telvotecDevice = new TelvotecNxtDevice();
                    telvotecDevice.RemoteIpAddress = ipAddress;
                    break;
                default:
                    throw new ArgumentException("Invalid device type");
            }

            if (telvotecDevice == null)
                throw new NotSupportedException("Invalid device type");

            // Like the device-object overload, the GUID check happens before the device joins the
            // base list.
            VerifyTelvotecGuid(telvotecDevice);


            base.AddDevice((ICommunicationsDevice)telvotecDevice);

            // When already connected, the new device has to be brought into the running state.
            // This refreshes in order: group devices, remote audio files, unicast group
            // connections, the multicaster connection, audio active state, discrete IO properties
            // and pan-tilt properties. The total time taken is traced at Critical level.
            if (Connected)
            {
                var timer = Stopwatch.StartNew();

                updateGroupDevices();
                updateRemoteAudioFiles();
                updateUnicastGroupConnections();
                updateMulticasterConnection();
                updateAudioActiveState();
                initializeDiscreteIoDeviceProperties();
                initializePanTiltProperties();

                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                    methodName + ": elapsed msec: " + timer.ElapsedMilliseconds.ToString());
            }
        }

        /// <summary>
        /// These four overrides only delegate to the base class.
        /// </summary>
        public override int AddEndPoint(MulticastEndPoint endPoint)
        {
            return base.AddEndPoint(endPoint);
        }

        public override void CancelDiscovery()
        {
            base.CancelDiscovery();
        }

        public override void InsertEndPoint(int index, MulticastEndPoint endPoint)
        {
            base.InsertEndPoint(index, endPoint);
        }

        public override void StartDiscovery()
        {
            base.StartDiscovery();
        }

        public void PlaybackInitiating(bool unMute)
        {
            const string methodName = className + "::PlaybackInitiating";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);
           
            // Under Unicast routing only the selected device is prepared. The multicaster delay
            // and preferred NIC are left unchanged, and an unrecognised type is just logged.
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                if (SelectedTelvotec is ITelvotecMnsDevice)
                {
                    playbackInitiating(SelectedTelvotec as ITelvotecMnsDevice, unMute);
                }
                else if (SelectedTelvotec is ITelvotecRxDevice)
                {
                    playbackInitiating(SelectedTelvotec as ITelvotecRxDevice, unMute);
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DeviceManagerLogMessage.Warning,
                        methodName + ": unknown telvotec type");
                }
            }
            else
            {
                // Starts at 0, so if no device has an audio streamer the multicaster delay is set
                // to 0.
                int delay = 0;

                foreach (var device in DeviceList)
                {
                    if (device is ITelvotecMnsDevice)
                    {
                        var telvotec = device as ITelvotecMnsDevice;

                        // A unit built with its notifier alone has no streamer and no delay.
                        if (telvotec.AudioStreamer != null)
                        {
                            // Keeps the largest delay seen. Example: streamer delays of 200 and
                            // 350, plus one unit with no streamer, give 350.
                            delay = Math.Max(delay, telvotec.AudioStreamer.PlaybackDelay);

                            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params,
                                methodName + ": " + telvotec.AudioStreamer.PlaybackDelay.ToString());
                        }
                        
                        playbackInitiating(telvotec, unMute);
                    }
                    else if (device is ITelvotecRxDevice)
                    {
                        var telvotec = device as ITelvotecRxDevice;

                        // A unit with no streamer (a pan-tilt-only unit) has no delay.
                        if (telvotec.AudioStreamer != null)
                        {
                            delay = Math.Max(delay, telvotec.AudioStreamer.PlaybackDelay);

                            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params,
                                methodName + ": " + telvotec.AudioStreamer.PlaybackDelay.ToString());
                        }
                        
                        playbackInitiating(telvotec, unMute);
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DeviceManagerLogMessage.Warning,
                            methodName + ": unknown telvotec type");

                        // Skipping here also skips the unicast group update for that device.
                        continue;
                    }


                    // The group connection is refreshed per device, after that device has been
                    // prepared, and only when unicast groups are enabled.
                    if (UnicastGroupsEnabled) UpdateUnicastGroupConnection(device);

                }

                // Set after the loop so the multicaster waits for the slowest device.
                AudioMulticaster.PlaybackDelay = delay;
                
                UpdatePreferredNic();
            }
        }

        public void PlaybackTerminated()
        {
            const string methodName = className + "::PlaybackTerminated";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            foreach (var device in DeviceList)
            {
                // Unlike PlaybackInitiating, this ignores the routing scheme and visits every
                // connected device. Disconnected devices and unrecognised types are passed over
                // without logging.
                if (device.NotConnected)
                    continue;

                if (device is ITelvotecMnsDevice)
                {
                    playbackTerminated(device as ITelvotecMnsDevice);
                }
                else if (device is ITelvotecRxDevice)
                {
                    playbackTerminated(device as ITelvotecRxDevice);
                }
            }
        }

        public void Play(string fileName)
        {
            const string methodName = className + "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            Play(fileName, false, 0, false, false); //default if not specified via Telvotec
        }

        /// <summary>
        /// Passes true for both setVolume and setRepeat, so this overload always applies the given
        /// volume and repeat.
        /// </summary>
        public void Play(string fileName, int volumePercentage, bool repeat)
        {
            const string methodName = className + "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            Play(fileName, true, volumePercentage, true, repeat);
        }

        public void Play(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false,
            bool repeat = false)
        {
            const string logFunction = "Play";
            const string methodName = className + "::" + logFunction;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // A null or empty file name throws ArgumentNullException, with the method name as the
            // parameter name.
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException(methodName);
            if (!Connected) throw new InvalidOperationException("not connected");

            logPlaybackInitiating(logFunction);

            // Runs before the routing branch, so devices are prepared even when a missing
            // selection or a null AudioUnicaster makes the method return early below.
            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                // A selection that is not an ITelvotecDevice is logged as an error and the method
                // returns without throwing.
                var remoteDevice = SelectedTelvotec as ITelvotecDevice;

                if (remoteDevice == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": Invalid TELVOTEC selected.");

                    return;
                }

                try
                {
                    var param = remoteDevice.EndpointDescription + ": " + "starting audio stream: " + fileName + "," +
                                setVolume.ToString() + "," + volumePercentage.ToString() + "," + setRepeat.ToString() +
                                "," + repeat.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    // Volume and repeat are set as properties first, then Play is called with its
                    // own flags false so they are not applied twice. Example: Play("x", true, 80,
                    // false, false) sets VolumePercentage to 80, leaves Repeat as it was, then
                    // starts "x". If the device does not implement ITelvotecNetworkAudioDevice,
                    // the cast throws InvalidCastException, which the catch below logs.
                    if (setVolume) remoteDevice.VolumePercentage = volumePercentage;
                    if (setRepeat) remoteDevice.Repeat = repeat;

                    ((ITelvotecNetworkAudioDevice)remoteDevice).Play(fileName, false, 0, false, false);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
            else
            {
                // Without an AudioUnicaster, the error is logged and nothing plays.
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                                                                                                        methodName +
                                                                                                        ": Multicaster == null");

                    return;
                }

                try
                {
                    // Unicast group connections are refreshed before the stream starts, so the
                    // unicaster's targets are current.
                    updateUnicastGroupConnections();
                    var param = "AudioUnicaster" + "," + "starting audio stream: " + fileName + "," + setVolume.ToString() + "," +
                                volumePercentage.ToString() + "," + setRepeat.ToString() + "," + repeat.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    // The helpers apply volume and repeat to the unicaster before the stream
                    // starts, mirroring the property setting in the Unicast branch.
                    if (setVolume) setAudioUnicasterVolumePercentage(volumePercentage);
                    if (setRepeat) setAudioUnicasterRepeat(repeat);

                    AudioUnicaster.PlayAudioStream(fileName, false, 0, false, false);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
        }

        public void Play(AudioPresetType preset)
        {
            const string methodName = className + "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // setRepeat is passed as true, so the preset's Repeat value is always applied. A
            // preset with Repeat false turns repeat off.
            Play(preset.FilePath, preset.SetVolume, preset.Volume, true, preset.Repeat);
        }

        public void PlayMicrophone()
        {
            const string methodName = className + "::PlayMicrophone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            PlayMicrophone(false, 0);
        }

        /// <summary>
        /// Follows Play's pattern, but takes no file and no repeat arguments, and checks only
        /// Connected before starting.
        /// </summary>
        public virtual void PlayMicrophone(bool setVolume = false, int volumePercentage = 0)
        {
            const string logFunction = "PlayMicrophone";
            const string methodName = className + "::" + logFunction;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            if (!Connected) throw new InvalidOperationException("not connected");

            logPlaybackInitiating(logFunction);

            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                var remoteDevice = SelectedTelvotec as ITelvotecDevice;

                if (remoteDevice == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": Invalid TELVOTEC selected.");

                    return;
                }

                try
                {
                    var param = remoteDevice.EndpointDescription + ": starting micropone audio stream: " +
                                setVolume.ToString() + "," + volumePercentage.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    // The volume is set first, and PlayMicrophone is then called with false so it
                    // is not reapplied.
                    if (setVolume) remoteDevice.VolumePercentage = volumePercentage;

                    ((ITelvotecNetworkAudioDevice)remoteDevice).PlayMicrophone(false, 0);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
            else
            {
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                                                                                                        methodName +
                                                                                                        ": Multicaster == null");

                    return;
                }

                try
                {
                    updateUnicastGroupConnections();
                    var param = "AudioUnicaster" + "," + "starting micropone audio stream: " + setVolume.ToString() + "," +
                                volumePercentage.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    // Only volume can be set on the unicaster before the microphone stream starts.
                    if (setVolume) setAudioUnicasterVolumePercentage(volumePercentage);

                    AudioUnicaster.PlayMicrophone();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
        }

        public void PlayAlertTone()
        {
            const string methodName = className + "::PlayAlertTone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            PlayAlertTone(false, 0);
        }

        /// <summary>
        /// Uses the file at SettingAlertTonePath when that path is non-empty and exists, otherwise
        /// the built-in AlertTone stream. Both branches pass true for setRepeat and repeat, so the
        /// alert is set to repeat.
        /// </summary>
        public void PlayAlertTone(bool setVolume = false, int volume = 0)
        {
            const string methodName = className + "::PlayAlertTone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            byte[] data = null;

            if (!string.IsNullOrEmpty(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath) &&
                File.Exists(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath))
            {
                using (
                    var fileStream =
                        File.OpenRead(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath))
                {
                    // The buffer is sized to the whole file. A zero-length file gives an empty
                    // array, which makes PlayAudioStream throw ArgumentNullException.
                    data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, data.Length);

                    PlayAudioStream(data, RtpPayloadType.Alert, setVolume, volume, true, true, "CustomAlert");
                }
            }
            else
            {
                // The built-in AlertTone stream is read into a buffer of its own length.
                var file = AudioStreamerLibrary.DataManager.Instance.AlertTone;

                data = new byte[file.Length];

                file.Read(data, 0, data.Length);

                PlayAudioStream(data, RtpPayloadType.Alert, setVolume, volume, true, true, "Alert");
            }
        }


        public void PlayEmbeddedResource()
        {
            const string methodName = className + "::PlayEmbeddedResource";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            PlayEmbeddedResource(false, 0, false, false);
        }

        /// <summary>
        /// Plays the file at SettingTestTonePath as an Alert payload named "TestTone". If that path
        /// is empty or the file is missing, a warning is logged and nothing plays.
        /// </summary>
        public void PlayEmbeddedResource(bool setVolume = false, int volume = 0,
            bool setRepeat = false, bool repeat = false)
        {
            const string methodName = className + "::PlayEmbeddedResource";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);
            byte[] data = null;

            if (string.IsNullOrEmpty(AudioStreamerLibrary.DataManager.Instance.SettingTestTonePath) ||
                !File.Exists(AudioStreamerLibrary.DataManager.Instance.SettingTestTonePath))
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning, (int)DeviceManagerLogMessage.Warning,
                    methodName + ": Test tone path does not exist: " +
                    AudioStreamerLibrary.DataManager.Instance.SettingTestTonePath);
            }
            else
            {
                using (
                    var fileStream =
                        File.OpenRead(AudioStreamerLibrary.DataManager.Instance.SettingTestTonePath))
                {
                    // The buffer is sized to the whole file and handed over while the file stream
                    // is still open inside the using block.
                    data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, data.Length);

                    PlayAudioStream(data, RtpPayloadType.Alert, setVolume, volume, true, true, "TestTone");
                }
            }
        }

        public virtual void PlayTextToSpeech(string text)
        {
            const string methodName = className + "::PlayTextToSpeech";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            PlayTextToSpeech(text, false, 0, false, false);
        }

        /// <summary>
        /// Same sequence as Play(string, ...), but passes the text itself to the device or the
        /// unicaster as a text-to-speech stream.
        /// </summary>
        public virtual void PlayTextToSpeech(string text, bool setVolume = false,
            int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            const string logFunction = "PlayTextToSpeech";
            const string methodName = className + "::" + logFunction;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // Null or empty text throws ArgumentNullException before the connection is checked.
            if (string.IsNullOrEmpty(text)) throw new ArgumentNullException(methodName);
            if (!Connected) throw new InvalidOperationException("not connected");

            logPlaybackInitiating(logFunction);

            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                var remoteDevice = SelectedTelvotec as ITelvotecDevice;

                if (remoteDevice == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": Invalid TELVOTEC selected.");

                    return;
                }

                try
                {
                    var param = remoteDevice.EndpointDescription + ": " + "starting text to speech audio stream: " +
                                text + "," + setVolume.ToString() + "," + volumePercentage.ToString() + "," +
                                setRepeat.ToString() + "," + repeat.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    // Volume and repeat are applied as properties, and PlayTextToSpeech is then
                    // called with false flags so they are not applied twice.
                    if (setVolume) remoteDevice.VolumePercentage = volumePercentage;
                    if (setRepeat) remoteDevice.Repeat = repeat;

                    ((ITelvotecNetworkAudioDevice)remoteDevice).PlayTextToSpeech(text, false, 0, false, false);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
            else
            {
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                                                                                                        methodName +
                                                                                                        ": Multicaster == null");

                    return;
                }

                try
                {
                    // Unicast group connections are refreshed before the unicaster starts
                    // speaking.
                    updateUnicastGroupConnections();
                    var param = "AudioUnicaster" + "," + "starting text to speech audio stream: " + text + "," + setVolume.ToString() + "," +
                                volumePercentage.ToString() + "," + setRepeat.ToString() + "," + repeat.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    if (setVolume) setAudioUnicasterVolumePercentage(volumePercentage);
                    if (setRepeat) setAudioUnicasterRepeat(repeat);

                    AudioUnicaster.PlayTextToSpeechStream(text, false, 0, false, false);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Starts the stream without changing volume or repeat.
        /// </summary>
        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, string name = "audioStream")
        {
            const string methodName = className + "::PlayAudioStream";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            PlayAudioStream(audioData, rtpPayloadType, false, 0, false, false, name);
        }

        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType,
            bool setVolume, int volumePercentage, bool setRepeat, bool repeat, string name = "audioStream")
        {
            const string logFunction = "PlayAudioStream";
            const string methodName = className + "::" + logFunction;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // Null or zero-length data throws ArgumentNullException, before the connection check.
            if (audioData == null || audioData.Length == 0)
                throw new ArgumentNullException(methodName);

            if (!Connected) throw new InvalidOperationException("not connected");

            logPlaybackInitiating(logFunction);

            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                var remoteDevice = SelectedTelvotec as ITelvotecDevice;

                if (remoteDevice == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": Invalid TELVOTEC selected.");

                    return;
                }

                try
                {
                    // The log records "memoryStream" in place of the data, so the buffer's
                    // contents never reach the trace or the device event log.
                    var param = remoteDevice.EndpointDescription + ": " + "starting audio stream: " + "memoryStream,"
                                + setVolume.ToString() + "," + volumePercentage.ToString() + "," + setRepeat.ToString() +
                                "," + repeat.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    // Unlike the file and text paths, the device is reached through
                    // IAudioStreamPlayer. A device that does not implement it throws
                    // InvalidCastException, which the catch below logs.
                    if (setVolume) remoteDevice.VolumePercentage = volumePercentage;
                    if (setRepeat) remoteDevice.Repeat = repeat;

                    ((IAudioStreamPlayer)remoteDevice).PlayAudioStream(audioData, rtpPayloadType, name);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
            else
            {
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                                                                                                        methodName +
                                                                                                        ": Multicaster == null");

                    return;
                }

                try
                {
                    updateUnicastGroupConnections();
                    
                    var param = "AudioUnicaster,starting audio stream: " + "memoryStream" + "," + setVolume.ToString() + "," +
                                volumePercentage.ToString() + "," + setRepeat.ToString() + "," + repeat.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DeviceManagerLogMessage.Info,
                        methodName + ": " + param);

                    WriteLine(param, "DeviceManager");

                    if (setVolume) setAudioUnicasterVolumePercentage(volumePercentage);
                    if (setRepeat) setAudioUnicasterRepeat(repeat);

                    // The payload type and name go to the unicaster unchanged, after its volume
                    // and repeat have been set.
                    AudioUnicaster.PlayAudioStream(audioData, rtpPayloadType, name);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)DeviceManagerLogMessage.Exception,
                        methodName + ": " + ex.Message);
                }
            }
        }

        public void Pause()
        {
            const string methodName = className + "::Pause";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            throw new NotImplementedException(methodName);
        }

        public void Resume()
        {
            const string methodName = className + "::Resume";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            throw new NotImplementedException(methodName);
        }

        #endregion
    }
}
