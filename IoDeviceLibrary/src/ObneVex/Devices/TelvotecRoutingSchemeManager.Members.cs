/*
 * Holds the state of a routing scheme manager for a group of TELVOTEC devices and the members that
 * act on the whole group. Device property changes are queued under a lock and handled in arrival
 * order by a single background thread, while a "ThreadState" change is handled on the caller's
 * thread. Pan-tilt commands go to every RX device with a connected pan-tilt controller, and the
 * group's pan-tilt properties copy the first such device, raising a change only when a value
 * differs. IO commands go to connected IO devices, optionally filtered by the Guids of a multicast
 * group or by parsed UID strings, and temperature readings are averaged per sensor index. Playback
 * control goes to the selected device in unicast mode and to the multicaster otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using AudioStreamerLibrary;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Servers;
using IoDeviceLibrary.Devices;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    /// <summary>
    /// The fields, properties and construction of the routing scheme manager that its other pieces
    /// use, and the members of its interfaces that act on every device of the group.
    /// </summary>
    public partial class TelvotecRoutingSchemeManager
    {
        #region Constants

        /// <summary>
        /// Prefix for trace messages and for the name of the change-handling thread.
        /// </summary>
        private const string className = "TelvotecRoutingSchemeManager";

        private const int DEFAULT_DIGITAL_ACTIVE_THRESHOLD_SIZE = 32;

        #endregion

        #region Fields

        /// <summary>
        /// Highest length the change queue has reached; it only ever grows, since it is set through
        /// Math.Max.
        /// </summary>
        private int maxCount;
        /// <summary>
        /// True while a drain thread runs. It is set and cleared only under the lock on
        /// devicePropertiesChangedArgs, so at most one drain thread exists at a time.
        /// </summary>
        private bool devicePropertyChanged;
        /// <summary>
        /// Parallel to devicePropertiesChangedSenders: the same index pairs a property name with
        /// its sender, so both lists are added to and removed from together under one lock.
        /// </summary>
        private List<string> devicePropertiesChangedArgs;
        private List<object> devicePropertiesChangedSenders;
        private bool multicasterConnecting;
        private bool preferredNicUpdated;
        /// <summary>
        /// Maps a multicast end point to the Guids of the devices it reaches; groupOf reads it to
        /// filter IO commands.
        /// </summary>
        private Dictionary<NetworkDeviceEndPoint, List<Guid>> groupDevices;
        private List<AudioFileInfoType> remoteAudioFiles;
        private AudioStreamThreadStateType lastAudioThreadState;
        private string _filename;

        private CoordinatesFloatType offsetCoordinates;
        private CoordinatesFloatType offsetAngle;
        private PanTiltTuple<float, float> jogPercent;
        private SpeedLimitsType speedLimits;
        private AccelerationLimitsType accelerationLimits;
        private AccelerationLimitsType decelerationLimits;
        private List<SoftLimitType> softLimits;
        private CoordinatesFloatType stowCoordinates;
        private CoordinatesFloatType homeCoordinates;
        private List<CoordinatesFloatType> setpoints;
        private bool moveStatus;
        private MachineStatusType machineStatus;
        private DriveDetailStatusType panDriveDetailStatus;
        private DriveDetailStatusType tiltDriveDetailStatus;
        private MoxaDevice.PanTiltErrorStatusType errorStatus;
        private PanTiltTuple<float, float> speedMaximum;
        private PanTiltTuple<float, float> accelerationMaximum;
        private PanTiltTuple<float, float> decelerationMaximum;

        /// <summary>
        /// These arrays start empty rather than null, so the read-only properties and the Count
        /// getters give zero-length results before any device reports. The Count setters replace
        /// them with new zeroed arrays.
        /// </summary>
        private int[] analogInputs = new int[0];
        private int[] analogOutputs = new int[0];
        private bool[] digitalInputs = new bool[0];
        private int[] digitalInputsActive = new int[0];
        private bool[] digitalOutputs = new bool[0];
        private int[] digitalOutputsActive = new int[0];
        private int[] irOutputs = new int[0];
        private bool[] relays = new bool[0];
        private int[] relaysActive = new int[0];
        private int[] temperatureSensors = new int[0];
        /// <summary>
        /// Per-index percentages used to combine the group's digital inputs, outputs and relays.
        /// grow copies from the current array, so it must not be null when a Set…ActiveThreshold
        /// call first grows it.
        /// </summary>
        private int[] digitalInputsActiveThreshold;
        private int[] digitalOutputsActiveThreshold;
        private int[] relaysActiveThreshold;

        /// <summary>
        /// RTP audio listener. When it is null, Listen is false and the start and stop methods do
        /// nothing.
        /// </summary>
        private NetworkDeviceServer udpAudioStream;
        private PropertyChangedEventHandler eventHandlerUdpAudioStreamPropertyChanged;
        private EventHandler<ClientDataReceivedEventArgs> eventHandlerUdpAudioStreamClientDataReceived;
        private System.Timers.Timer timerAmpsOff;

        #endregion

        #region Construction

        public TelvotecRoutingSchemeManager()
            : base()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, className + "::TelvotecRoutingSchemeManager");

            initializeProperties();
        }

        #endregion

        #region Device changes

        /// <summary>
        /// A device's change is queued for handleDevicePropertyChanged, which one thread of its own
        /// runs in the order the changes came (its network work holds no pool thread), and is
        /// raised to the listeners. An audio thread state is handled at once: the handler reads
        /// the state, and a stop lasts only until the thread idles.
        /// </summary>
        protected override void OnDevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
        {
            // Returning here keeps a ThreadState change out of the queue, so it is not handled a
            // second time by the drain thread.
            if (e.PropertyName == "ThreadState")
            {
                handleDevicePropertyChanged(sender, e.PropertyName);
                base.OnDevicePropertyChanged(sender, e);
                return;
            }
            // This one lock guards both lists and the devicePropertyChanged flag; the drain thread
            // takes the same lock.
            lock (devicePropertiesChangedArgs)
            {
                devicePropertiesChangedSenders.Add(sender);
                devicePropertiesChangedArgs.Add(e.PropertyName);
                maxCount = Math.Max(maxCount, devicePropertiesChangedArgs.Count);
                // A drain thread starts only when none is running. A change that arrives while one
                // runs is appended and picked up by that thread's loop. Because the thread clears
                // the flag inside the same lock in which it finds the queue empty, a change that
                // comes after that check starts a new thread and is not lost.
                if (!devicePropertyChanged)
                {
                    devicePropertyChanged = true;
                    // A background thread does not keep the process alive on exit.
                    new System.Threading.Thread(handleQueuedDevicePropertyChanges) { IsBackground = true, Name = className + " device changes" }.Start();
                }
            }
            // Listeners are raised right after queuing, so they may hear of a change before
            // handleDevicePropertyChanged has run for it.
            base.OnDevicePropertyChanged(sender, e);
        }

        /// <summary>
        /// Takes the oldest sender and name pair under the lock and handles it outside the lock, so
        /// devices adding changes are not blocked while one is handled. For example, a queue of
        /// (A,"X"),(B,"Y") handles X, then Y, then clears the flag and ends the thread.
        /// </summary>
        private void handleQueuedDevicePropertyChanges()
        {
            while (true)
            {
                object sender;
                string propertyName;
                lock (devicePropertiesChangedArgs)
                {
                    if (devicePropertiesChangedArgs.Count == 0)
                    {
                        // The flag is cleared in the same lock as the empty check, which keeps
                        // OnDevicePropertyChanged from seeing true while this thread is about to
                        // exit.
                        devicePropertyChanged = false;
                        return;
                    }
                    sender = devicePropertiesChangedSenders[0];
                    propertyName = devicePropertiesChangedArgs[0];
                    devicePropertiesChangedSenders.RemoveAt(0);
                    devicePropertiesChangedArgs.RemoveAt(0);
                }
                handleDevicePropertyChanged(sender, propertyName);
            }
        }

        #endregion

        #region Properties

        public IpawsAudioConverter IpawsAudioConverter { get; private set; }

        public AudioPlaybackStatistics AudioPlaybackStatistics { get; private set; }

        /// <summary>The multicaster as the unicast group streamer it is created as.</summary>
        public UnicastGroupStreamDevice AudioUnicaster
        {
            // Null when there is no multicaster or it is not a UnicastGroupStreamDevice, so
            // callers test it before use.
            get { return Multicaster as UnicastGroupStreamDevice; }
        }

        /// <summary>The selected device as a TELVOTEC device (null for any other device).</summary>
        public ITelvotecBase SelectedTelvotec
        {
            get { return SelectedDevice as ITelvotecBase; }
        }

        private bool audioActive;

        /// <summary>True while any device of the group, or the multicaster, plays audio.</summary>
        public bool AudioActive
        {
            get { return audioActive; }
            private set
            {
                // Raises a change only on a real change; AggregateMaxSample works the same way,
                // with an exact float comparison.
                if (audioActive != value)
                {
                    audioActive = value;
                    OnPropertyChanged("AudioActive");
                }
            }
        }

        private float aggregateMaxSample;

        /// <summary>The largest sample level the devices report (see getAggregateMaxSample).</summary>
        public float AggregateMaxSample
        {
            get { return aggregateMaxSample; }
            private set
            {
                if (aggregateMaxSample != value)
                {
                    aggregateMaxSample = value;
                    OnPropertyChanged("AggregateMaxSample");
                }
            }
        }

        private AudioStreamPropertiesType audioStreamProperties = new AudioStreamPropertiesType();

        public AudioStreamPropertiesType AudioStreamProperties
        {
            get { return audioStreamProperties; }
            // Unlike the other setters, this one raises a change on every assignment, even when
            // the value is unchanged.
            private set
            {
                audioStreamProperties = value;
                OnPropertyChanged("AudioStreamProperties");
            }
        }

        /// <summary>The multicaster as the multicast audio stream device it is created as.</summary>
        public MulticastAudioStreamDevice AudioMulticaster
        {
            get { return Multicaster as MulticastAudioStreamDevice; }
        }

        /// <summary>
        /// Stops the playback: in unicast mode on the selected device, otherwise on the
        /// multicaster.
        /// </summary>
        public void Stop()
        {
            const string methodName = className + "::Stop";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DeviceManagerLogMessage.Params, methodName);

            // In unicast mode only the selected device is stopped, and only when it is an
            // ITelvotecDevice. With any other selection the call does nothing.
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                ITelvotecDevice remoteDevice = SelectedTelvotec as ITelvotecDevice;
                if (remoteDevice != null)
                    remoteDevice.Stop();
            }
            else if (AudioUnicaster != null)
            {
                AudioUnicaster.Stop();
            }
        }

        /// <summary>
        /// Stops the playback of the whole group (null list: the selected device or the
        /// multicaster, and every device that plays) or of the listed devices. The UID form is
        /// TelvotecGroupManager's, so a null argument there means every device.
        /// </summary>
        public void Stop(List<int> deviceIndices)
        {
            // A null list first stops the selected device or multicaster, then collects the index
            // of each ITelvotecDevice that reports AudioActive, and those are stopped below.
            if (deviceIndices == null)
            {
                Stop();
                deviceIndices = new List<int>();
                for (int index = 0; index < DeviceCount; index++)
                {
                    ITelvotecDevice device = DeviceList[index] as ITelvotecDevice;
                    if ((device != null) && device.AudioActive)
                        deviceIndices.Add(index);
                }
            }
            foreach (int index in deviceIndices)
            {
                // Out-of-range indexes are skipped rather than thrown on. For example, with 3
                // devices the list [1,5,-1] stops only device 1, and only if it is connected. A
                // repeated index stops its device twice.
                ITelvotecDevice device = ((index >= 0) && (index < DeviceCount)) ? DeviceList[index] as ITelvotecDevice : null;
                if ((device != null) && !device.NotConnected)
                    device.Stop();
            }
        }

        /// <summary>The volume of the multicaster that streams to the group.</summary>
        public int VolumePercentage
        {
            // Reads 0 when there is no unicaster; the cast to int drops any fraction of the
            // multicaster's value.
            get { return (AudioUnicaster == null) ? 0 : (int)AudioUnicaster.VolumePercentage; }
            set { setAudioUnicasterVolumePercentage(value); }
        }

        #region IPanTilt (commands go to every RX device with a connected pan-tilt)

        public CoordinatesFloatType OffsetCoordinates { get { return offsetCoordinates; } }
        public CoordinatesFloatType OffsetAngle { get { return offsetAngle; } }
        public PanTiltTuple<float, float> JogPercent { get { return jogPercent; } }
        public SpeedLimitsType SpeedLimits { get { return speedLimits; } }
        public AccelerationLimitsType AccelerationLimits { get { return accelerationLimits; } }
        public AccelerationLimitsType DecelerationLimits { get { return decelerationLimits; } }
        /// <summary>
        /// updateSoftLimits replaces this list instead of changing it, so a wrapper fetched before
        /// an update keeps the earlier entries. The same holds for Setpoints.
        /// </summary>
        public ReadOnlyCollection<SoftLimitType> SoftLimits { get { return softLimits.AsReadOnly(); } }
        public CoordinatesFloatType StowCoordinates { get { return stowCoordinates; } }
        public CoordinatesFloatType HomeCoordinates { get { return homeCoordinates; } }
        public ReadOnlyCollection<CoordinatesFloatType> Setpoints { get { return setpoints.AsReadOnly(); } }
        public bool MoveStatus { get { return moveStatus; } }
        public MachineStatusType MachineStatus { get { return machineStatus; } }
        public DriveDetailStatusType PanDriveDetailStatus { get { return panDriveDetailStatus; } }
        public DriveDetailStatusType TiltDriveDetailStatus { get { return tiltDriveDetailStatus; } }
        public MoxaDevice.PanTiltErrorStatusType ErrorStatus { get { return errorStatus; } }
        public PanTiltTuple<float, float> SpeedMaximum { get { return speedMaximum; } }
        public PanTiltTuple<float, float> AccelerationMaximum { get { return accelerationMaximum; } }
        public PanTiltTuple<float, float> DecelerationMaximum { get { return decelerationMaximum; } }

        /// <summary>
        /// Each command passes a null index list, so every RX device with a connected pan-tilt gets
        /// it. With no such device the command does nothing and reports nothing.
        /// </summary>
        public void ImmediateStop() { forEachPanTilt(null, rx => rx.ImmediateStop()); }
        public void Reset() { forEachPanTilt(null, rx => rx.Reset()); }
        public void MoveToHome() { forEachPanTilt(null, rx => rx.MoveToHome()); }
        public void MoveToStow() { forEachPanTilt(null, rx => rx.MoveToStow()); }
        public void MoveToCoordinates(float pan, float tilt) { forEachPanTilt(null, rx => rx.MoveToCoordinates(pan, tilt)); }
        public void MoveToGpsCoordinates(double latitude, double longitude, double elevation) { forEachPanTilt(null, rx => rx.MoveToGpsCoordinates(latitude, longitude, elevation)); }
        public void MoveToSetpoint(int number) { forEachPanTilt(null, rx => rx.MoveToSetpoint(number)); }
        public void SetJogPercent(float pan, float tilt) { forEachPanTilt(null, rx => rx.SetJogPercent(pan, tilt)); }
        public void SaveSetpoint(int setpointNumber, float panAngle, float tiltAngle) { forEachPanTilt(null, rx => rx.SaveSetpoint(setpointNumber, panAngle, tiltAngle)); }
        public void SetSoftLimit(AxisDirectionType softLimitAxisAndDirection, float angle) { forEachPanTilt(null, rx => rx.SetSoftLimit(softLimitAxisAndDirection, angle)); }
        public void SetSpeedLimits(float pan, float tilt) { forEachPanTilt(null, rx => rx.SetSpeedLimits(pan, tilt)); }
        public void ReadMachineSpeedLimits() { forEachPanTilt(null, rx => rx.ReadMachineSpeedLimits()); }
        public void SetAccelerationLimits(float pan, float tilt) { forEachPanTilt(null, rx => rx.SetAccelerationLimits(pan, tilt)); }
        public void SetDecelerationLimits(float pan, float tilt) { forEachPanTilt(null, rx => rx.SetDecelerationLimits(pan, tilt)); }
        public void SetPanAndTiltAxisInversion(bool inverted) { forEachPanTilt(null, rx => rx.SetPanAndTiltAxisInversion(inverted)); }

        /// <summary>Runs the command on each RX device with a connected pan-tilt, or only on those listed by index.</summary>
        protected void forEachPanTilt(List<int> deviceIndices, Action<ITelvotecRxDevice> action)
        {
            // Iterating by index lets deviceIndices refer to positions in DeviceList.
            for (int index = 0; index < DeviceCount; index++)
            {
                ITelvotecRxDevice rx = DeviceList[index] as ITelvotecRxDevice;
                if ((rx == null) || !rx.PanTiltControllerConnected)
                    continue;
                // The connection check comes first, so a listed index whose device has no
                // connected pan-tilt is skipped quietly. For example, indices [0,2] where device 2
                // has none runs the action on device 0 only.
                if ((deviceIndices != null) && !deviceIndices.Contains(index))
                    continue;
                action(rx);
            }
        }

        /// <summary>The first RX device with a connected pan-tilt: its values stand for the group's.</summary>
        private ITelvotecRxDevice firstPanTilt()
        {
            // DeviceList order decides which device speaks for the group. A null result makes each
            // update use its default value.
            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecRxDevice rx = device as ITelvotecRxDevice;
                if ((rx != null) && rx.PanTiltControllerConnected)
                    return rx;
            }
            return null;
        }

        /// <summary>Takes the group's pan-tilt values anew once an MNS device has started up.</summary>
        private void initializePanTiltProperties()
        {
            // Each update raises its own change event. Soft limits and setpoints take the property
            // name to raise as an argument.
            updateOffsetCoordinates();
            updateOffsetAngle();
            updateAccelerationLimits();
            updateDecelerationLimits();
            updateSpeedLimits();
            updateStowCoordinates();
            updateHomeCoordinates();
            updateMoveStatus();
            updateJogPercent();
            updateMachineStatus();
            updatePanDriveDetailStatus();
            updateTiltDriveDetailStatus();
            updateSpeedMaximum();
            updateAccelerationMaximum();
            updateDecelerationMaximum();
            updateErrorStatus();
            updateSoftLimits("SoftLimits");
            updateSetpoints("Setpoints");
        }

        /// <summary>Stores the first pan-tilt's value (the default without one); raises the change when it differs.</summary>
        private void updatePanTiltValue<T>(ref T field, Func<ITelvotecRxDevice, T> read, T none, string propertyName)
        {
            // Looks up the first pan-tilt anew on each call, so the group's value follows
            // whichever device is currently first and connected.
            ITelvotecRxDevice rx = firstPanTilt();
            T value = (rx == null) ? none : read(rx);
            // Static Object.Equals is true for the same reference or two nulls; otherwise the
            // type's own Equals decides. Whether a rebuilt but equal value raises a change
            // therefore depends on that type.
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The third argument is the value stored when no RX device has a connected pan-tilt.
        /// </summary>
        private void updateOffsetCoordinates() { updatePanTiltValue(ref offsetCoordinates, rx => rx.OffsetCoordinates, new CoordinatesFloatType(), "OffsetCoordinates"); }
        private void updateOffsetAngle() { updatePanTiltValue(ref offsetAngle, rx => rx.OffsetAngle, new CoordinatesFloatType(), "OffsetAngle"); }
        private void updateAccelerationLimits() { updatePanTiltValue(ref accelerationLimits, rx => rx.AccelerationLimits, new AccelerationLimitsType(), "AccelerationLimits"); }
        private void updateDecelerationLimits() { updatePanTiltValue(ref decelerationLimits, rx => rx.DecelerationLimits, new AccelerationLimitsType(), "DecelerationLimits"); }
        private void updateSpeedLimits() { updatePanTiltValue(ref speedLimits, rx => rx.SpeedLimits, new SpeedLimitsType(), "SpeedLimits"); }
        private void updateStowCoordinates() { updatePanTiltValue(ref stowCoordinates, rx => rx.StowCoordinates, new CoordinatesFloatType(), "StowCoordinates"); }
        private void updateHomeCoordinates() { updatePanTiltValue(ref homeCoordinates, rx => rx.HomeCoordinates, new CoordinatesFloatType(), "HomeCoordinates"); }
        private void updateMoveStatus() { updatePanTiltValue(ref moveStatus, rx => rx.MoveStatus, false, "MoveStatus"); }
        private void updateJogPercent() { updatePanTiltValue(ref jogPercent, rx => rx.JogPercent, new PanTiltTuple<float, float>(0.0f, 0.0f), "JogPercent"); }
        private void updateMachineStatus() { updatePanTiltValue(ref machineStatus, rx => rx.MachineStatus, new MachineStatusType(), "MachineStatus"); }
        private void updatePanDriveDetailStatus() { updatePanTiltValue(ref panDriveDetailStatus, rx => rx.PanDriveDetailStatus, new DriveDetailStatusType(), "PanDriveDetailStatus"); }
        private void updateTiltDriveDetailStatus() { updatePanTiltValue(ref tiltDriveDetailStatus, rx => rx.TiltDriveDetailStatus, new DriveDetailStatusType(), "TiltDriveDetailStatus"); }
        private void updateSpeedMaximum() { updatePanTiltValue(ref speedMaximum, rx => rx.SpeedMaximum, new PanTiltTuple<float, float>(0.0f, 0.0f), "SpeedMaximum"); }
        private void updateAccelerationMaximum() { updatePanTiltValue(ref accelerationMaximum, rx => rx.AccelerationMaximum, new PanTiltTuple<float, float>(0.0f, 0.0f), "AccelerationMaximum"); }
        private void updateDecelerationMaximum() { updatePanTiltValue(ref decelerationMaximum, rx => rx.DecelerationMaximum, new PanTiltTuple<float, float>(0.0f, 0.0f), "DecelerationMaximum"); }
        private void updateErrorStatus() { updatePanTiltValue(ref errorStatus, rx => rx.ErrorStatus, MoxaDevice.PanTiltErrorStatusType.None, "ErrorStatus"); }

        private void updateSoftLimits(string propertyName)
        {
            ITelvotecRxDevice rx = firstPanTilt();
            // Without a pan-tilt the default comes from CreateSoftLimits(0,0,0,0). Otherwise the
            // device's limits are copied into a new list, which is what the stored field then
            // holds.
            List<SoftLimitType> value = (rx == null) ? MoxaDevice.CreateSoftLimits(0, 0, 0, 0) : new List<SoftLimitType>(rx.SoftLimits);
            // The count test short-circuits before SequenceEqual, which compares elements with
            // their default equality. softLimits must already be non-null here.
            if ((value.Count != softLimits.Count) || !value.SequenceEqual(softLimits))
            {
                softLimits = value;
                OnPropertyChanged(propertyName);
            }
        }

        #endregion

        /// <summary>The NMEA radar opened with the devices when the radar setting is on (null otherwise).</summary>
        public NmeaLibrary.Devices.INmeaRadar RadarDevice { get; private set; }

        /// <summary>Whether the multicaster repeats the file it plays.</summary>
        public bool Repeat
        {
            get { return (AudioUnicaster != null) && AudioUnicaster.Repeat; }
        }

        /// <summary>Whether the RTP audio listener (stream listener) is listening.</summary>
        public bool Listen
        {
            get { return (udpAudioStream != null) && udpAudioStream.IsListening; }
        }

        /// <summary>True while the multicaster streams audio.</summary>
        public bool StreamPlaybackActive
        {
            // Any state other than Stopped, paused included, counts as streaming.
            get { return (AudioMulticaster != null) && (AudioMulticaster.AudioStreamState != AudioStateType.Stopped); }
        }

        /// <summary>True when the multicaster that streams to the group is connected.</summary>
        public bool AudioStreamerConnected
        {
            get { return (Multicaster != null) && !Multicaster.NotConnected; }
        }

        /// <summary>Connected while any listed device is connected, reconnecting while one reconnects.</summary>
        protected void UpdateState()
        {
            // While the manager is searching, its state is left as it is.
            if (State == DeviceManagerStateType.Searching)
                return;
            // Connected takes precedence: one connected device makes the group Connected even when
            // others are reconnecting.
            if (IsDeviceConnected())
                State = DeviceManagerStateType.Connected;
            else if (IsDeviceReconnecting())
                State = DeviceManagerStateType.Connecting;
            else
                State = DeviceManagerStateType.Not_Connected;
        }

        /// <summary>Starts the UDP listener for RTP audio on the stream listener port.</summary>
        protected void StartRtpAudiotListener()
        {
            // Does nothing, and raises no Listen change, when there is no listener or it already
            // listens.
            if ((udpAudioStream == null) || udpAudioStream.IsListening)
                return;
            // The port is set only here, so a change of StreamListenerPort takes effect on the
            // next start from a stopped listener.
            udpAudioStream.Port = StreamListenerPort;
            udpAudioStream.Start();
            OnPropertyChanged("Listen");
        }

        protected void StopRtpAudioListener()
        {
            // Mirrors the start method: no listener or not listening means no call and no event.
            if ((udpAudioStream == null) || !udpAudioStream.IsListening)
                return;
            udpAudioStream.Stop();
            OnPropertyChanged("Listen");
        }

        /// <summary>Same averaging rules as the analog inputs, applied to the temperature sensors.</summary>
        private void updateTemperatureSensors()
        {
            // The first pass finds the largest sensor count among connected IO devices, so the
            // array is wide enough for every device, and devices with fewer sensors still add to
            // the lower indexes.
            int maxSensors = 0;
            foreach (ICommunicationsDevice communicationsDevice in DeviceList)
            {
                ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                if ((ioDevice != null) && ioDevice.IoDeviceConnected && (maxSensors < ioDevice.IoDevice.TemperatureSensorCount))
                    maxSensors = ioDevice.IoDevice.TemperatureSensorCount;
            }
            // When not connected or with no sensors, the count becomes 0 without raising a change,
            // and the last temperature array is kept as it was.
            if (!Connected || (maxSensors == 0))
            {
                TemperatureSensorCount = 0;
                return;
            }
            bool countChanged = TemperatureSensorCount != maxSensors;
            int[] aggregates = new int[maxSensors];
            int[] counts = new int[maxSensors];
            foreach (ICommunicationsDevice communicationsDevice in DeviceList)
            {
                ITelvotecIoDevice ioDevice = communicationsDevice as ITelvotecIoDevice;
                if ((ioDevice == null) || !ioDevice.IoDeviceConnected)
                    continue;
                for (int index = 0; index < ioDevice.IoDevice.TemperatureSensorCount; ++index)
                {
                    // counts tracks, per index, only the devices that have that sensor, so each
                    // average divides by the devices that actually reported it.
                    ++counts[index];
                    aggregates[index] += ioDevice.IoDevice.TemperatureSensors[index];
                }
            }
            int[] values = new int[maxSensors];
            for (int index = 0; index < maxSensors; ++index)
                values[index] = (counts[index] == 0) ? 0 : (int)(((double)aggregates[index] / (double)counts[index]) + 0.5);
            // When the count changes, the values count as changed only if any is nonzero. For
            // example, going from 0 to 2 sensors that read [0,0] raises only
            // TemperatureSensorCount.
            bool valuesChanged = countChanged ? values.Any(v => v != 0) : !values.SequenceEqual(temperatureSensors);
            temperatureSensors = values;
            // Unlike the other counts, this one is stored on its own and is not taken from the
            // array length.
            TemperatureSensorCount = maxSensors;
            if (countChanged)
                OnPropertyChanged("TemperatureSensorCount");
            if (valuesChanged)
                OnPropertyChanged("TemperatureSensors");
        }

        #region IRemoteAudioPlayer

        public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
        {
            get { return remoteAudioFiles.AsReadOnly(); }
        }

        /// <summary>True while any connected MNS device plays one of its own files.</summary>
        public bool RemotePlaybackActive
        {
            // Stops at the first connected MNS device that plays, so the result does not depend on
            // how many play.
            get
            {
                foreach (ICommunicationsDevice device in DeviceList)
                {
                    ITelvotecMnsDevice mns = device as ITelvotecMnsDevice;
                    if ((mns != null) && !device.NotConnected && mns.RemotePlaybackActive)
                        return true;
                }
                return false;
            }
        }

        /// <summary>The file transfer of the selected MNS device (an idle status for any other).</summary>
        public FileTransferStatusType FileTransferStatus
        {
            get
            {
                ITelvotecMnsDevice mns = SelectedDevice as ITelvotecMnsDevice;
                // Any selection other than an MNS device, null included, gets a new default status
                // object.
                return (mns == null) ? new FileTransferStatusType() : mns.FileTransferStatus;
            }
        }

        public void AddRemoteAudioFile(string localFilePath, string description = "")
        {
            // The same local path and description go to each connected MNS device in turn. Devices
            // that are not connected at that moment do not receive the file.
            forEachConnectedMns(mns => mns.AddRemoteAudioFile(localFilePath, description));
        }

        public void RemoveRemoteAudioFile(string remoteFileName)
        {
            forEachConnectedMns(mns => mns.RemoveRemoteAudioFile(remoteFileName));
        }

        public void SetAudioFileDescription(string remoteFileName, string description)
        {
            forEachConnectedMns(mns => mns.SetAudioFileDescription(remoteFileName, description));
        }

        private void forEachConnectedMns(Action<ITelvotecMnsDevice> action)
        {
            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecMnsDevice mns = device as ITelvotecMnsDevice;
                // Connection is checked through ICommunicationsDevice.NotConnected, not through an
                // IO flag as forEachConnectedIo does.
                if ((mns != null) && !device.NotConnected)
                    action(mns);
            }
        }

        #endregion

        #region IDiscreteIoDevice (combined over the connected IO devices)

        public ReadOnlyCollection<int> AnalogInputs { get { return Array.AsReadOnly(analogInputs); } }
        public ReadOnlyCollection<bool> DigitalInputs { get { return Array.AsReadOnly(digitalInputs); } }
        public ReadOnlyCollection<int> AnalogOutputs { get { return Array.AsReadOnly(analogOutputs); } }
        public ReadOnlyCollection<bool> DigitalOutputs { get { return Array.AsReadOnly(digitalOutputs); } }
        public ReadOnlyCollection<int> IrOutputs { get { return Array.AsReadOnly(irOutputs); } }
        public ReadOnlyCollection<bool> Relays { get { return Array.AsReadOnly(relays); } }
        public ReadOnlyCollection<int> TemperatureSensors { get { return Array.AsReadOnly(temperatureSensors); } }

        public void SetDigitalOutput(int outputNumber, bool value)
        {
            // A null Guid list means every connected IO device.
            forEachConnectedIo(null, io => io.IoDevice.SetDigitalOutput(outputNumber, value));
        }

        public void SetRelay(int relayNumber, bool value)
        {
            forEachConnectedIo(null, io => io.IoDevice.SetRelay(relayNumber, value));
        }

        /// <summary>Sets the output on the connected IO devices of the group that this end point reaches.</summary>
        public void SetDigitalOutput(NetworkDeviceEndPoint multicastEndpoint, int outputNumber, bool value)
        {
            forEachConnectedIo(groupOf(multicastEndpoint), io => io.IoDevice.SetDigitalOutput(outputNumber, value));
        }

        public void SetRelay(NetworkDeviceEndPoint multicastEndpoint, int relayNumber, bool value)
        {
            forEachConnectedIo(groupOf(multicastEndpoint), io => io.IoDevice.SetRelay(relayNumber, value));
        }

        private List<Guid> groupOf(NetworkDeviceEndPoint multicastEndpoint)
        {
            List<Guid> guids;
            // A null or unknown end point gives an empty list, which reaches no device at all,
            // unlike the null list that reaches every device. A known end point returns the
            // dictionary's own list.
            if ((multicastEndpoint == null) || !groupDevices.TryGetValue(multicastEndpoint, out guids))
                return new List<Guid>();
            return guids;
        }

        /// <summary>Runs the action on each connected IO device, or only on those whose Guid is listed.</summary>
        private void forEachConnectedIo(List<Guid> guids, Action<ITelvotecIoDevice> action)
        {
            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecIoDevice io = device as ITelvotecIoDevice;
                if ((io == null) || !io.IoDeviceConnected)
                    continue;
                // A null list reaches every connected IO device; an empty list reaches none.
                if ((guids != null) && !guids.Contains(io.Guid))
                    continue;
                action(io);
            }
        }

        /// <summary>Percentage of the IO devices that must show the input on for the group's input to be on.</summary>
        public void SetDigitalInputsActiveThreshold(int inputNumber, int value)
        {
            // The array grows to inputNumber + 1 and keeps the thresholds set so far. For example,
            // length 32 and input 40 gives length 41, with entries 32 to 39 at zero. A negative
            // number throws when indexed, and the value itself is not range-checked before the
            // group's inputs are computed again.
            if (inputNumber >= digitalInputsActiveThreshold.Length)
                initializeDigitalInputsActiveThreshold(inputNumber + 1);
            digitalInputsActiveThreshold[inputNumber] = value;
            updateDigitalInputs();
        }

        public void SetDigitalOutputsActiveThreshold(int outputNumber, int value)
        {
            if (outputNumber >= digitalOutputsActiveThreshold.Length)
                initializeDigitalOutputsActiveThreshold(outputNumber + 1);
            digitalOutputsActiveThreshold[outputNumber] = value;
            updateDigitalOutputs();
        }

        public void SetRelaysActiveThreshold(int relayNumber, int value)
        {
            if (relayNumber >= relaysActiveThreshold.Length)
                initializeRelaysActiveThreshold(relayNumber + 1);
            relaysActiveThreshold[relayNumber] = value;
            updateRelays();
        }

        /// <summary>Sets the output on the connected IO devices whose UID is listed.</summary>
        public void SetDigitalOutput(List<string> deviceUids, int outputNumber, bool value)
        {
            // Through toGuids, a null or entirely unparseable UID list becomes empty, so the
            // output changes on no device at all.
            forEachConnectedIo(toGuids(deviceUids), io => io.IoDevice.SetDigitalOutput(outputNumber, value));
        }

        public void SetRelay(List<string> deviceUids, int relayNumber, bool value)
        {
            forEachConnectedIo(toGuids(deviceUids), io => io.IoDevice.SetRelay(relayNumber, value));
        }

        private static List<Guid> toGuids(List<string> deviceUids)
        {
            List<Guid> guids = new List<Guid>();
            Guid guid;
            // A null list is treated as empty, and UIDs that do not parse as a Guid are dropped
            // without notice.
            foreach (string uid in deviceUids ?? new List<string>())
                if (Guid.TryParse(uid, out guid))
                    guids.Add(guid);
            return guids;
        }

        private void initializeDigitalInputsActiveThreshold(int size)
        {
            digitalInputsActiveThreshold = grow(digitalInputsActiveThreshold, size);
        }

        private void initializeDigitalOutputsActiveThreshold(int size)
        {
            digitalOutputsActiveThreshold = grow(digitalOutputsActiveThreshold, size);
        }

        private void initializeRelaysActiveThreshold(int size)
        {
            relaysActiveThreshold = grow(relaysActiveThreshold, size);
        }

        /// <summary>A threshold array of the new size that keeps the thresholds set so far (new ones 0).</summary>
        private static int[] grow(int[] thresholds, int size)
        {
            int[] result = new int[size];
            // Math.Min keeps the copy within both arrays. The callers only ever grow, because they
            // call this with index + 1 only when that exceeds the current length.
            Array.Copy(thresholds, result, Math.Min(thresholds.Length, size));
            return result;
        }

        #endregion

        /// <summary>
        /// Setting any of these counts allocates a new zeroed array, even for the same count, so
        /// earlier values are discarded and previously fetched read-only wrappers still show the
        /// old array.
        /// </summary>
        public int AnalogInputCount { get { return analogInputs.Length; } private set { analogInputs = new int[value]; } }
        public int DigitalInputCount { get { return digitalInputs.Length; } private set { digitalInputs = new bool[value]; } }
        public int AnalogOutputCount { get { return analogOutputs.Length; } private set { analogOutputs = new int[value]; } }
        public int DigitalOutputCount { get { return digitalOutputs.Length; } private set { digitalOutputs = new bool[value]; } }
        public int IrOutputCount { get { return irOutputs.Length; } private set { irOutputs = new int[value]; } }
        public int RelayCount { get { return relays.Length; } private set { relays = new bool[value]; } }
        public int TemperatureSensorCount { get; private set; }

        #endregion
    }
}
