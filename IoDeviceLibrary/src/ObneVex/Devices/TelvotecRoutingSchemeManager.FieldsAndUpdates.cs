/*
 * Sets up the manager's starting state and event wiring, and holds the private helpers that find
 * devices in DeviceList and recompute state derived from it. initializeProperties must run before
 * the update helpers, because they rely on the collections and the Multicaster it creates. Each
 * update helper rescans DeviceList on every call and writes its result back to a property or
 * field: the end point to unit GUID groups sent to AudioUnicaster, the multicaster connection and
 * preferred NIC, the audio stream properties and peak sample, the audio-active flag, and the
 * merged remote audio file list. The lookup helpers return -1 or null rather than throwing when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

using AudioStreamerLibrary;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Servers;
using PanTiltLibrary.Protocol.Telvotec;
using PanTiltLibrary.Devices;
using ObneVex.Automation;
using NAudio.Telvotec.Devices;
using NAudio.Telvotec.AudioIo;

using VideoStreamerLibrary;

namespace ObneVex.Devices
{
    public partial class TelvotecRoutingSchemeManager:
        RoutingSchemeManager,
        ITelvotecRoutingSchemeManager
    {
        /// <summary>
        /// Gives every field a starting value so later helpers never meet a null collection, then
        /// subscribes this instance to the UDP audio server and to the shared DataManager
        /// singletons. Each call adds those handlers again, so each handler runs once per call that
        /// has been made.
        /// </summary>
        private void initializeProperties()
        {
            String sMethod = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            // Change-tracking state starts cleared, with empty lists for changed property names
            // and their senders.
            maxCount = 0;
            devicePropertyChanged = false;
            devicePropertiesChangedArgs = new List<string>();
            devicePropertiesChangedSenders = new List<object>();

            #region Device Discovery

            Discovery = new TelvotecDeviceDiscovery();

            #endregion Device Discovery

            #region Audio

            Multicaster = new UnicastGroupStreamDevice();
            // Both flags start false, so the first qualifying call to updateMulticasterConnection
            // opens the connection and the first connected call updates the preferred NIC.
            multicasterConnecting = false;
            preferredNicUpdated = false;

            #endregion Audio

            #region Automation

            AutomationManager = new AutomationManager(this);

            #endregion Automation

            #region Client/Server

            WebInformationServer = new WebInformationServer(this);

            #endregion Client/Server

            #region Private

            // Starts empty, so the first updateGroupDevices call always sees a change. Its new map
            // always holds at least the multicaster's own end point, so 1 entry is compared
            // against 0 and the groups are sent.
            groupDevices = new Dictionary<NetworkDeviceEndPoint, List<Guid>>();

            #endregion Private

            #region TelvotecRoutingSchemeManager

            remoteAudioFiles = new List<AudioFileInfoType>();
            lastAudioThreadState = AudioStreamThreadStateType.S_FLUSH_BUFFERS;
            IpawsAudioConverter = new IpawsAudioConverter();
            groupDevices = new Dictionary<NetworkDeviceEndPoint, List<Guid>>();

            #endregion TelvotecRoutingSchemeManager

            #region PanTiltManager

            offsetCoordinates = new CoordinatesFloatType();
            offsetAngle = new CoordinatesFloatType();
            jogPercent = new PanTiltTuple<float, float>(0.0f, 0.0f);
            speedLimits = new SpeedLimitsType();
            accelerationLimits = new AccelerationLimitsType();
            decelerationLimits = new AccelerationLimitsType();
            // Soft limits start with all four values at zero.
            softLimits = MoxaDevice.CreateSoftLimits(0, 0, 0, 0);
            stowCoordinates = new CoordinatesFloatType();
            homeCoordinates = new CoordinatesFloatType();
            setpoints = new List<CoordinatesFloatType>();

            // The bound is inclusive, so 32 setpoints are created and indexes 0 through 31 are
            // valid.
            for (int i = 0; i <= 31; ++i)
                setpoints.Add(new CoordinatesFloatType());

            moveStatus = false;
            machineStatus = new MachineStatusType();
            panDriveDetailStatus = new DriveDetailStatusType();
            tiltDriveDetailStatus = new DriveDetailStatusType();
            errorStatus = MoxaDevice.PanTiltErrorStatusType.None;

            // Pan/tilt maxima start at zero for both axes until real values are stored.
            speedMaximum = new PanTiltTuple<float, float>(0.0f, 0.0f);
            accelerationMaximum = new PanTiltTuple<float, float>(0.0f, 0.0f);
            decelerationMaximum = new PanTiltTuple<float, float>(0.0f, 0.0f);

            #endregion PanTiltManager

            #region MeasurementControlManager

            AnalogInputCount = 0;
            // Threshold arrays are sized by the constant, while the matching counts stay zero
            // until devices report their channels.
            digitalInputsActiveThreshold = new int[DEFAULT_DIGITAL_ACTIVE_THRESHOLD_SIZE];
            DigitalInputCount = 0;
            AnalogOutputCount = 0;
            digitalOutputsActiveThreshold = new int[DEFAULT_DIGITAL_ACTIVE_THRESHOLD_SIZE];
            DigitalOutputCount = 0;
            IrOutputCount = 0;
            relaysActiveThreshold = new int[DEFAULT_DIGITAL_ACTIVE_THRESHOLD_SIZE];
            RelayCount = 0;
            TemperatureSensorCount = 0;
            #endregion MeasurementControlManager

            #region Server

            // The stream server is fixed to UDP before its handlers are attached.
            udpAudioStream = new NetworkDeviceServer();
            udpAudioStream.NetworkProtocol = NetworkProtocolType.UDP;

            // The delegates are kept in fields so the exact instances that were subscribed are
            // available for later removal with -=.
            eventHandlerUdpAudioStreamPropertyChanged = new PropertyChangedEventHandler(udpAudioStream_PropertyChanged);
            eventHandlerUdpAudioStreamClientDataReceived = new EventHandler<ClientDataReceivedEventArgs>(udpAudioStream_ClientDataReceived);

            udpAudioStream.PropertyChanged += eventHandlerUdpAudioStreamPropertyChanged;
            udpAudioStream.ClientDataReceived += eventHandlerUdpAudioStreamClientDataReceived;
            #endregion Server

            #region Timers
            InitializeAmpsOffTimer(10000);
            #endregion Timers

            #region Properties

            _filename = string.Empty;
            StreamListenerEnabled = false;

            #endregion Properties

            #region Performance Counter
            AudioPlaybackStatistics = new AudioPlaybackStatistics();
            #endregion Performance Counter

            #region Handlers

            // One handler method serves all eleven library DataManager singletons, so it can only
            // tell the sources apart by sender or by property name.
            AudioAmplifierLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            AudioStreamerLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            CameraControllerLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            IoDeviceLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            ObneVex.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            MassNotificationLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            NAudio.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            PanTiltLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            RouterLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            SpotlightLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;
            VideoStreamerLibrary.DataManager.Instance.PropertyChanged += DataManagerPropertyChanged;

            #endregion Handlers
        }

        #region Private Methods

        /// <summary>
        /// Returns the DeviceList position of sender, or -1 when the list is empty or null or
        /// sender is not found. A sender that is not itself an ITelvotecBase may be a sub-device,
        /// so each Telvotec entry's own DeviceList is also searched, and the index of the owning
        /// entry is returned.
        /// </summary>
        private int getDeviceIndex(ICommunicationsDevice sender)
        {
            String sMethod = "::getDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            // DeviceList is read once into a local so the empty check and the scan work on the
            // same collection instance.
            ReadOnlyCollection<ICommunicationsDevice> deviceList = DeviceList;

            if (deviceList == null || deviceList.Count <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": deviceList == null || deviceList.Count <= 0");
                return -1;
            }

            int index = 0;
            bool deviceFound = false;

            // An ITelvotecBase sender is compared only against top-level entries; its sub-lists
            // are not searched.
            if (sender is ITelvotecBase)
            {
                while (index < deviceList.Count)
                {
                    if (deviceList[index].Equals(sender))
                        return index;

                    ++index;
                }
            }
            else
            {
                while (index < deviceList.Count && !deviceFound)
                {
                    ITelvotecBase telvotecDevice = deviceList[index] as ITelvotecBase;

                    // Non-Telvotec entries can only match the sender directly.
                    if (telvotecDevice == null)
                    {
                        if (deviceList[index].Equals(sender))
                            return index;
                    }
                    else
                    {
                        // A sub-device match returns the owning entry's index. For example, a
                        // sender held in the DeviceList of entry 2 returns 2, not its position
                        // inside that sub-list.
                        foreach (ICommunicationsDevice telvotecDeviceItem in telvotecDevice.DeviceList)
                        {
                            if (telvotecDeviceItem.Equals(sender))
                                return index;
                        }
                    }
                    ++index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Matches by Guid only among ITelvotecBase entries. Other entries are never returned, and
        /// the first match wins if Guids repeat.
        /// </summary>
        private int getDeviceIndex(Guid guid)
        {
            String sMethod = "::getDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            ReadOnlyCollection<ICommunicationsDevice> deviceList = DeviceList;

            if (deviceList == null || deviceList.Count <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": deviceList == null || deviceList.Count <= 0");
                return -1;
            }

            int index = 0;

            // A linear scan in list order, where entries that are not ITelvotecBase are passed
            // over by the null check.
            while (index < deviceList.Count)
            {
                ITelvotecBase telvotecDevice = deviceList[index] as ITelvotecBase;

                if (telvotecDevice != null && telvotecDevice.Guid == guid)
                    return index;

                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Resolves a GUID through getDeviceIndex(Guid), so only ITelvotecBase entries can be found
        /// and the first one with that GUID wins. The index is then applied to this method's own
        /// copy of DeviceList.
        /// </summary>
        private ITelvotecDevice getDevice(Guid guid)
        {
            #region Sanity Checks

            String sMethod = "::getDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            ReadOnlyCollection<ICommunicationsDevice> deviceList = DeviceList;

            if (deviceList == null || deviceList.Count <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": deviceList == null || deviceList.Count <= 0");
                return null;
            }

            #endregion Sanity Checks

            int index = getDeviceIndex(guid);

            if (index < 0)
                return null;

            // Returns null when the entry at that index is an ITelvotecBase but not an
            // ITelvotecDevice.
            return deviceList[index] as ITelvotecDevice;
        }

        /// <summary>
        /// Returns false as soon as any entry shares telvotec's Guid, so a unit that is already in
        /// the list reports itself as not unique. An empty list gives true. The typed foreach casts
        /// every entry to ITelvotecBase, so the list must hold only such entries here.
        /// </summary>
        private bool isTelvotecGuidUnique(ITelvotecBase telvotec)
        {
            String sMethod = "::IsTelvotecGuidUnique";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            foreach (ITelvotecBase item in DeviceList)
            {
                if (item.Guid == telvotec.Guid)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the map from stream end point to unit GUIDs and pushes the matching unicast end
        /// points to AudioUnicaster when the map has changed. Only ITelvotecDevice units take part.
        /// </summary>
        private void updateGroupDevices()
        {
            String sMethod = "::updateGroupDevices";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            // multicastGroup is the freshly computed map, and groupDevices holds the previous one;
            // the two are compared further down to decide whether anything is sent.
            Dictionary<NetworkDeviceEndPoint, List<Guid>> multicastGroup = new Dictionary<NetworkDeviceEndPoint, List<Guid>>();

            Dictionary<Guid, List<string>> allTelvotecStreamSources = new Dictionary<Guid, List<string>>();

            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecDevice deviceItem = device as ITelvotecDevice;
                if (deviceItem == null)
                {
                    continue;
                }

                List<string> telvotecStreamSources = new List<string>();
                // A unit with no stream sources still gets an empty entry, so it is known but can
                // never match an end point. Dictionary.Add throws if two ITelvotecDevice entries
                // share a Guid.
                if (deviceItem.StreamSources == null || deviceItem.StreamSources.Count <= 0)
                {
                    allTelvotecStreamSources.Add(deviceItem.Guid, telvotecStreamSources);
                    continue;
                }
                else
                {
                    foreach (string streamSource in deviceItem.StreamSources)
                    {
                        // Null or empty source strings are dropped, so they can never equal an end
                        // point's text.
                        if (String.IsNullOrEmpty(streamSource))
                            continue;

                        telvotecStreamSources.Add(streamSource);
                    }
                    allTelvotecStreamSources.Add(deviceItem.Guid, telvotecStreamSources);
                }
            }

            // put TELVOTEC control devices in multicast group
            //
            List<Guid> telvotecGuids = new List<Guid>();
            NetworkDeviceEndPoint ipEndPoint = Multicaster.RemoteEndPoint;
            // When the multicaster's end point text starts with "255.255", membership is decided
            // by port instead of by stream source. For example, with the end point on port 5000,
            // units whose StreamPort is 5000 join and a unit on 5001 does not.
            if (ipEndPoint.ToString().StartsWith("255.255"))
            {
                foreach (ICommunicationsDevice device in DeviceList)
                {
                    ITelvotecDevice telvotecDevice = device as ITelvotecDevice;
                    if (telvotecDevice == null)
                        continue;

                    if (!telvotecDevice.HasAudioStreamer)
                        continue;

                    int port = telvotecDevice.AudioStreamer.StreamPort;
                    if (port != ipEndPoint.Port)
                        continue;

                    telvotecGuids.Add(telvotecDevice.Guid);
                }
            }
            else
            {
                // Otherwise a unit joins when one of its stream source strings equals the end
                // point's ToString() exactly. The break adds each unit at most once.
                foreach (KeyValuePair<Guid, List<string>> pair in allTelvotecStreamSources)
                {
                    foreach (string item in pair.Value)
                    {
                        if (item == ipEndPoint.ToString())
                        {
                            telvotecGuids.Add(pair.Key);
                            break; // switch to next Telvotec device
                        }
                    }
                }
            }
            // The multicaster's own end point is always added, even with an empty GUID list, so
            // multicastGroup never has zero entries.
            multicastGroup.Add(ipEndPoint, telvotecGuids);

            // put TELVOTEC control devices in unicast groups
            //
            foreach (MulticastEndPoint ep in Multicaster.MulticastEndPoints)
            {
                List<Guid> telvotecGuids2 = new List<Guid>();
                foreach (KeyValuePair<Guid, List<string>> pair in allTelvotecStreamSources)
                {
                    foreach (string item in pair.Value)
                    {
                        if (item == ep.ToString())
                        {
                            telvotecGuids2.Add(pair.Key);
                            break; // switch to next Telvotec device
                        }
                    }
                }

                if (telvotecGuids2 == null || telvotecGuids2.Count <= 0)
                    continue;

                multicastGroup.Add(ep, telvotecGuids2);
            }

            // determine if group device list changed, update to unicaster
            //
            bool replaceGroupDevices = false;
            // A change is any difference in key count, a missing key, a different list length, or
            // a GUID missing from the old list. GUID order is ignored, so old {A: [g1, g2]}
            // against new {A: [g2, g1]} counts as unchanged and nothing is sent.
            if (multicastGroup.Count != groupDevices.Count)
                replaceGroupDevices = true;
            else
            {
                foreach (KeyValuePair<NetworkDeviceEndPoint, List<Guid>> pair in multicastGroup)
                {
                    if (!groupDevices.ContainsKey(pair.Key))
                    {
                        replaceGroupDevices = true;
                        break;
                    }

                    if (groupDevices[pair.Key].Count != pair.Value.Count)
                    {
                        replaceGroupDevices = true;
                        break;
                    }

                    foreach (Guid guid in pair.Value)
                    {
                        if (!groupDevices[pair.Key].Contains(guid))
                        {
                            replaceGroupDevices = true;
                            break;
                        }
                    }
                }
            }

            if (replaceGroupDevices)
            {
                StringBuilder deviceGroupMembership = new StringBuilder();
                Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>> groupMulticastEndpoints = new Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>>();

                // groupDevices is refilled from multicastGroup with the full GUID lists, including
                // GUIDs whose units had no audio streamer and so produced no end point.
                groupDevices.Clear();

                foreach (KeyValuePair<NetworkDeviceEndPoint, List<Guid>> pair in multicastGroup)
                {
                    List<NetworkDeviceEndPoint> epList = new List<NetworkDeviceEndPoint>();
                    foreach (Guid guid in pair.Value)
                    {
                        // Each GUID is turned into the unit's streamer address, RemoteIpAddress
                        // plus StreamPort, and a unit that cannot be resolved is logged and
                        // skipped.
                        ITelvotecDevice telvotecDevice = getDevice(guid);
                        if (telvotecDevice == null || !telvotecDevice.HasAudioStreamer)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": no audio streamer for TELVOTEC: " + guid.ToString());
                            continue;
                        }

                        int remotePort = telvotecDevice.AudioStreamer.StreamPort;
                        NetworkDeviceEndPoint ipEp = new NetworkDeviceEndPoint(telvotecDevice.AudioStreamer.RemoteIpAddress, remotePort);
                        epList.Add(ipEp);
                    }

                    if (groupDevices.ContainsKey(pair.Key))
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": duplicate multicast key: " + pair.Key.ToString());
                    else
                    {
                        // A group whose units all failed to resolve is still recorded, and sent
                        // with an empty end point list; it is only logged.
                        if (epList == null || epList.Count <= 0)
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": no devices associated w/ group: " + pair.Key.ToString());

                        // log changes for debug
                        //
                        groupDevices.Add(pair.Key, pair.Value);

                        deviceGroupMembership.Append(pair.Key.ToString() + ": ");
                        foreach (Guid guid in pair.Value)
                            deviceGroupMembership.Append(guid.ToString() + ",");
                        
                        if (groupMulticastEndpoints.ContainsKey(pair.Key))
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": duplicate unicast key: " + pair.Key.ToString()); 
                        else
                            groupMulticastEndpoints.Add(pair.Key, new List<NetworkDeviceEndPoint>(epList.ToArray()));
                    }
                }

                // Remove drops the trailing comma, so "A: g1,g2," is logged as "A: g1,g2". Entries
                // for different keys follow each other with no separator.
                if(deviceGroupMembership != null && deviceGroupMembership.Length > 0)
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LOG_FLAG_DEBUG, className + sMethod + ": " + deviceGroupMembership.Remove(deviceGroupMembership.Length-1, 1).ToString());
                
                // send update to unicaster
                if(AudioUnicaster != null)
                    AudioUnicaster.UpdateUnicastGroups(groupMulticastEndpoints);
            }
        } // updateGroupDevices()

        /// <summary>
        /// Does nothing unless unicast groups are enabled and AudioUnicaster exists. Otherwise
        /// every DeviceList entry, Telvotec or not, is passed to UpdateUnicastGroupConnection.
        /// </summary>
        private void updateUnicastGroupConnections()
        {
            String sMethod = "::updateUnicastGroupConnections";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            #region Sanity Checks

            if (!UnicastGroupsEnabled)
                return;

            if (AudioUnicaster == null)
                return;

            #endregion Sanity Checks

            foreach (ICommunicationsDevice item in DeviceList)
            {
                UpdateUnicastGroupConnection(item);
            }
        }

        private void updateMulticasterConnection()
        {
            String sMethod = "::updateMulticasterConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            #region Sanity Checks

            // An external close returns before any flag is touched, so the connection state is
            // left as it was.
            if (ExternalClose)
                return;

            if (Multicaster == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_FLAG_WARN, className + sMethod + ": Multicaster == null");
                return;
            }

            #endregion Sanity Checks

            bool reconnecting = IsDeviceReconnecting();

            // The connection is wanted once startup is complete, or while a device is reconnecting
            // with unicast groups disabled; in every other state it is closed.
            if (StartupComplete || (reconnecting && !UnicastGroupsEnabled))
            {
                // multicasterConnecting stops a second open from being issued while one is under
                // way. It is reset only when the close path runs.
                if (Multicaster.NotConnected && !multicasterConnecting)
                {
                    multicasterConnecting = true;
                    OpenMulticasterConnection("Device connected");
                }

                // preferredNicUpdated makes UpdatePreferredNic run once per connected period.
                // Clearing it while no device is connected lets the next connection run it again.
                if (!IsDeviceConnected())
                    preferredNicUpdated = false;

                else if (!preferredNicUpdated)
                {
                    preferredNicUpdated = true;
                    UpdatePreferredNic();
                }
            }
            else
            {
                // Closing happens only when the multicaster is connected, while
                // preferredNicUpdated is cleared on this path in every case.
                if (!Multicaster.NotConnected)
                {
                    CloseMulticasterConnection("No devices connected");
                    multicasterConnecting = false;
                }

                preferredNicUpdated = false;
            }
        }

        /// <summary>
        /// Picks the stream properties by priority: a running AudioMulticaster first, then the
        /// first MNS or Rx unit in DeviceList order with StreamPlaybackActive, and otherwise a new
        /// default value. A device that implements both interfaces is treated as MNS, because that
        /// test comes first.
        /// </summary>
        private void updateAudioStreamProperties()
        {
            String sMethod = "::updateAudioStreamProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            if (AudioMulticaster != null && AudioMulticaster.AudioStreamState != AudioStreamerLibrary.AudioIo.AudioStateType.Stopped)
            {
                AudioStreamProperties = AudioMulticaster.AudioStreamProperties;
                return;
            }

            foreach (ICommunicationsDevice device in DeviceList)
            {
                if (device is ITelvotecMnsDevice)
                {
                    ITelvotecMnsDevice mnsDevice = device as ITelvotecMnsDevice;
                    if (mnsDevice.StreamPlaybackActive)
                    {
                        AudioStreamProperties = mnsDevice.AudioStreamProperties;
                        return;
                    }
                }
                else if (device is ITelvotecRxDevice)
                {
                    ITelvotecRxDevice rxDevice = device as ITelvotecRxDevice;
                    if (rxDevice.StreamPlaybackActive)
                    {
                        AudioStreamProperties = rxDevice.AudioStreamProperties;
                        return;
                    }
                }
            }

            AudioStreamProperties = new AudioStreamPropertiesType();
        }

        /// <summary>
        /// Uses the same priority as updateAudioStreamProperties, so the peak value comes from the
        /// same source as the stream properties, or is 0.0 when nothing is playing.
        /// </summary>
        private float getAggregateMaxSample()
        {
            String sMethod = "::getAggregateMaxSample";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            if (AudioMulticaster != null && AudioMulticaster.AudioStreamState != AudioStateType.Stopped)
            {
                return AudioMulticaster.AggregateMaxSample;
            }

            foreach (ICommunicationsDevice device in DeviceList)
            {
                if (device is ITelvotecMnsDevice)
                {
                    ITelvotecMnsDevice mnsDevice = device as ITelvotecMnsDevice;
                    if (mnsDevice.StreamPlaybackActive)
                    {
                        return mnsDevice.AggregateMaxSample;
                    }
                }
                else if (device is ITelvotecRxDevice)
                {
                    ITelvotecRxDevice rxDevice = device as ITelvotecRxDevice;
                    if (rxDevice.StreamPlaybackActive)
                    {
                        return rxDevice.AggregateMaxSample;
                    }
                }
            }

            return 0.0f;
        }

        /// <summary>
        /// Audio counts as active when local stream or remote playback is active, or when any
        /// Telvotec unit reports audio. It is false only when none of these hold.
        /// </summary>
        private void updateAudioActiveState()
        {
            String sMethod = "::updateAudioActiveState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            // Stream properties are refreshed first, on every call, whatever the active state
            // turns out to be.
            updateAudioStreamProperties();

            if (StreamPlaybackActive)
            {
                AudioActive = true;
                return;
            }

            if (RemotePlaybackActive)
            {
                AudioActive = true;
                return;
            }

            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecDevice telvotecDevice = device as ITelvotecDevice;
                if (telvotecDevice == null)
                    continue;

                if (telvotecDevice.AudioActive)
                {
                    AudioActive = true;
                    return;
                }
            }

            AudioActive = false;
        }

        /// <summary>
        /// Merges remote audio files across MNS units by Name, where the first unit listing a name
        /// wins and later duplicates are dropped. The names are compared with string ==, so the
        /// comparison is case-sensitive. The stored list is replaced only when the merge differs
        /// from it.
        /// </summary>
        private void updateRemoteAudioFiles()
        {
            String sMethod = "::updateRemoteAudioFiles";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            // merge audio files
            List<AudioFileInfoType> updatedAudioFiles = new List<AudioFileInfoType>();
            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecMnsDevice mnsDevice = device as ITelvotecMnsDevice;
                if (mnsDevice == null)
                    continue;

                foreach (AudioFileInfoType fileItem in mnsDevice.RemoteAudioFiles)
                {
                    bool add = true;
                    foreach (AudioFileInfoType updatedItem in updatedAudioFiles)
                    {
                        if (updatedItem.Name == fileItem.Name)
                        {
                            add = false;
                            break;
                        }
                    }
                    if (add)
                        updatedAudioFiles.Add(fileItem.Clone());
                }
            }

            #region Determine Change

            // if counts different, audio files changed
            //
            if (remoteAudioFiles.Count != updatedAudioFiles.Count)
            {
                updateRemoteAudioFiles(updatedAudioFiles);
                return;
            }

            // The sort is by Name, and both Except calls use AudioFileInfoType's default equality
            // comparer. The check runs in both directions so that an entry present on only one
            // side is caught either way.
            updatedAudioFiles.Sort((file1, file2) => file1.Name.CompareTo(file2.Name));
            List<AudioFileInfoType> firstStop = remoteAudioFiles.Except(updatedAudioFiles).ToList();
            if (firstStop.Any())
            {
                updateRemoteAudioFiles(updatedAudioFiles);
                return;
            }
            // When neither direction finds a difference, remoteAudioFiles is left untouched and no
            // change notification is raised.
            List<AudioFileInfoType> secondStop = updatedAudioFiles.Except(remoteAudioFiles).ToList();
            if (secondStop.Any())
            {
                updateRemoteAudioFiles(updatedAudioFiles);
                return;
            }

            #endregion Determine Change
        }

        /// <summary>
        /// Replaces the contents of the existing list instance rather than assigning a new list,
        /// then raises "RemoteAudioFiles". A null argument is ignored and raises nothing.
        /// </summary>
        private void updateRemoteAudioFiles(List<AudioFileInfoType> audioFiles)
        {
            String sMethod = "::updateRemoteAudioFiles";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_FLAG_DEBUG, className + sMethod);

            if (audioFiles == null)
                return;

            if (remoteAudioFiles == null)
                remoteAudioFiles = new List<AudioFileInfoType>();

            remoteAudioFiles.Clear();
            remoteAudioFiles.AddRange(audioFiles.ToArray());

            OnPropertyChanged("RemoteAudioFiles");
        }

        #endregion Private Methods

    }

}
