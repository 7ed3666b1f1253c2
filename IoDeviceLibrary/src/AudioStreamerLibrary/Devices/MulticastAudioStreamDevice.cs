/*
 * Streams audio from an AudioStreamProcess out to a list of multicast or broadcast endpoints,
 * using the socket handling inherited from MulticastStreamDevice. InitializeProperties creates the
 * process and wires its events. Play, pause and stop calls go to the process. The process raises
 * SendAudioPacket for each packet, and the handler pushes the packet through Send to the endpoint
 * sockets. Property changes from the process come back through OnPropertyChanged, which also
 * applies multicast list updates that were put off while audio was playing. Endpoint edits pause a
 * running stream and resume it afterwards. The endpoint list is loaded from DataManager settings
 * stored as XML, JSON or positional strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using NAudio;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace AudioStreamerLibrary.Devices
{
    [XmlRoot("MulticastAudioStreamDevice")]
    [ComVisible(false)]
    public class MulticastAudioStreamDevice : MulticastStreamDevice, IMulticastAudioStreamDevice
    {
        #region Private Attributes

        // Constant containing this class's name,
        // it is used by the debugging functions.
        private const string className = "MulticastAudioStreamDevice";
        public const string DEFAULT_DEVICE_DESCRIPTION = "Audio Multicast Streamer";
        public const string DEFAULT_DEVICE_NAME = "Broadcast Group";

        public const string DEFAULT_BROADCAST_SOCKET_DESCRIPTION = "Barix Audio Streamer Broadcast Socket";
        public const NetworkProtocolType BARIX_DEFAULT_MP3_STREAMING_PROTOCOL = NetworkProtocolType.RTP;
        public const int BARIX_DEFAULT_UDP_STREAMING_PORT = 3030;
        public const int BARIX_DEFAULT_RTP_STREAMING_PORT = 3030;
        public const int BARIX_DEFAULT_BROADCAST_PORT = 3030;
        public const int BARIX_DEFAULT_WEB_APP_PORT = 3030;
        private const int USER_INTERFACE_UPDATE_RATE = 250; // milliseconds between updates
        private const int RESET_CONNECT_RETRY_DELAY = 4000; // milliseconds
        private const int DEFAULT_VOLUME_LIMIT = 100;
        private const string DEFAULT_SUBNET_MASK = "255.255.255.0";
        /// <summary>
        /// Last file-progress snapshot shown to listeners. It is reset to an empty status when the
        /// stream stops and rebuilt on every AudioStreamProperties change.
        /// </summary>
        private AudioFilePlaybackStatusType audioFilePlaybackStatus;
        /// <summary>
        /// Set by UpdateMulticastList when a new list arrives while audio is not Stopped.
        /// OnPropertyChanged checks it on each AudioStreamState change and then applies
        /// multicastListCopy.
        /// </summary>
        private bool updatePending;
        /// <summary>
        /// Holds new NetworkDeviceEndPoint objects built from the address and port of each entry in
        /// the list given to UpdateMulticastList. Later edits to the caller's list therefore do not
        /// change the update waiting to be applied.
        /// </summary>
        private List<NetworkDeviceEndPoint> multicastListCopy;
        private bool mute;
        private double _volumePercentage;
        private int volumePercentageLimit;
        private AudioStreamProcess audioStreamProcess;
        /// <summary>
        /// Guards the single retry in OpenConnection. While it is true, a second
        /// "InterfacePort.Connected == true" failure is rethrown instead of retried again, so the
        /// retry cannot recurse without end.
        /// </summary>
        private bool reopeningConnection;
        #endregion

        #region Public Properties

        /// <summary>
        /// Read-only alias of RemotePort. It is excluded from XML so the port is not written twice.
        /// </summary>
        [XmlIgnore]
        public int StreamPort
        {
            get { return RemotePort; }
        }

        [XmlIgnore]
        public float AggregateMaxSample
        {
            // Like the other wrappers below, this returns a fixed fallback (here 0.0f) when
            // audioStreamProcess is null, for example after Dispose. It logs a warning rather than
            // throwing.
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AggregateMaxSample.get: audioStreamProcess == null");
                    return 0.0f;
                }

                return audioStreamProcess.AggregateMaxSample;
            }
        }

        [XmlIgnore]
        public CompandingType AudioCompanding
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return CompandingType.none;
                }

                return audioStreamProcess.AudioCompanding;
            }

            // With no audioStreamProcess the assigned value is dropped without a trace, so the
            // setting does not survive until a process exists.
            set
            {
                if (audioStreamProcess == null)
                {
                }
                else
                {
                    audioStreamProcess.AudioCompanding = value;
                }
            }
        }

        [XmlIgnore]
        public string AudioFilePath
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioFilePath.get: audioStreamProcess == null");
                    return string.Empty;
                }

                return audioStreamProcess.AudioFilePath;
            }
        }

        [XmlIgnore]
        public RtpPayloadType AudioFileType
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioFileType.get: audioStreamProcess == null");
                    return RtpPayloadType.unknown;
                }

                return audioStreamProcess.AudioFileType;
            }
        }

        [XmlIgnore]
        public AudioStreamPropertiesType AudioStreamProperties
        {
            get
            {
                // Returns null when there is no process. Callers such as
                // audioStreamProcess_PropertyChanged dereference this result, so they depend on
                // the process being present.
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioStreamProperties.get: audioStreamProcess == null");
                    return null;
                }

                return audioStreamProcess.AudioStreamProperties;
            }
        }

        [XmlIgnore]
        public AudioStateType AudioStreamState
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioStreamState.get: audioStreamProcess == null");
                    return AudioStateType.Stopped;
                }

                return audioStreamProcess.AudioStreamState;
            }
        }

        [XmlIgnore]
        public AudioStreamThreadStateType ThreadState
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ThreadState.get: audioStreamProcess == null");
                    return AudioStreamThreadStateType.S_STOP;
                }

                return audioStreamProcess.ThreadState;
            }
        }

        [XmlIgnore]
        public AudioStreamStatisticsType AudioStreamStatistics
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioStreamStatistics.get: audioStreamProcess == null");
                    return null;
                }

                return audioStreamProcess.AudioStreamStatistics;
            }
        }

        [XmlIgnore]
        public bool Listen
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return false;
                }

                return audioStreamProcess.Listen;
            }

            // Ignored without a process, the same as the other pass-through setters that have an
            // empty branch.
            set
            {
                if (audioStreamProcess == null)
                {
                }
                else
                {
                    audioStreamProcess.Listen = value;
                }
            }
        }

        [XmlIgnore]
        public bool MP3
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return false;
                }

                return audioStreamProcess.MP3;
            }
        }

        [XmlIgnore]
        public NetworkProtocolType OutputStreamNetworkProtocol
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return NetworkProtocolType.unknown;
                }

                return audioStreamProcess.OutputStreamNetworkProtocol;
            }
        }

        /// <summary>
        /// Unlike its neighbours this property has no XmlIgnore, so it takes part in XML
        /// serialization of the device.
        /// </summary>
        public int PlaybackDelay
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return 0;
                }

                return audioStreamProcess.PlaybackDelay;
            }

            set
            {
                // Negative delays and assignments made while there is no process are both ignored
                // without a trace; only values of zero or more reach the process.
                if (audioStreamProcess == null || value < 0)
                {
                }
                else
                {
                    audioStreamProcess.PlaybackDelay = value;
                }
            }
        }

        [XmlIgnore]
        public bool Record
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return false;
                }

                return audioStreamProcess.Record;
            }

            set
            {
                if (audioStreamProcess == null)
                {
                }
                else
                {
                    audioStreamProcess.Record = value;
                }
            }
        }

        [XmlIgnore]
        public string RecordPath
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return string.Empty;
                }

                return audioStreamProcess.RecordPath;
            }

            set
            {
                // Skips the assignment when the path is unchanged, so the process is not touched
                // for a value it already holds.
                if (audioStreamProcess == null || audioStreamProcess.RecordPath == value)
                {
                }
                else
                {
                    audioStreamProcess.RecordPath = value;
                }
            }
        }

        [XmlIgnore]
        public bool Repeat
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Repeat.get: audioStreamProcess == null");
                    return false;
                }

                return audioStreamProcess.Repeat;
            }

            set
            {
                // Unlike the silent setters above, this setter logs a warning when the value is
                // dropped because there is no process.
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Repeat.set: audioStreamProcess == null");
                }
                else
                {
                    audioStreamProcess.Repeat = value;
                }
            }
        }

        [XmlIgnore]
        public string TextToSpeech
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return string.Empty;
                }

                return audioStreamProcess.TextToSpeech;
            }
        }

        [XmlIgnore]
        public bool WaitingToPlay
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return false;
                }

                return audioStreamProcess.WaitingToPlay;
            }
        }

        public bool Mute
        {
            get { return mute; }

            // The field is written through UpdateMute and PropertyChanged fires only on a real
            // change. Assigning the current value again raises no event. UpdateMute on its own
            // changes the field without notifying anyone.
            set
            {
                if (this.mute != value)
                {
                    UpdateMute(value);
                    this.OnPropertyChanged("Mute");
                }
            }
        }
        public double VolumePercentage
        {
            get { return _volumePercentage; }

            // Compares doubles exactly, so any different value, even a tiny one, counts as a
            // change. The value is only stored here; no volume is sent to the process from this
            // setter.
            set
            {
                if (this._volumePercentage != value)
                {
                    UpdateVolumePercentage(value);
                    this.OnPropertyChanged("VolumePercentage");
                }
            }
        }

        public int VolumePercentageLimit
        {
            get { return volumePercentageLimit; }

            // Stores the limit through UpdateVolumePercentageLimit and notifies on change. No
            // clamping of VolumePercentage against the limit takes place in this class.
            set
            {
                if (this.volumePercentageLimit != value)
                {
                    UpdateVolumePercentageLimit(value);
                    this.OnPropertyChanged("VolumePercentageLimit");
                }
            }
        }
        [XmlIgnore]
        public bool VolumeControlEnabled
        {
            // True only while the inherited ConnectionState is Connected. Any other state,
            // including transitional ones, disables volume control.
            get { return ConnectionState == ConnectionStateType.Connected; }
        }

        public CommonLibrary.Utilities.IVpnTranscieverStatistics StreamDataStats
        {
            get { return this.DataStats; }
        }
        /// <summary>
        /// Created in InitializeProperties. It is reset on every successful OpenConnection and
        /// started or stopped from audioStreamProcess_PropertyChanged as the stream state changes.
        /// </summary>
        public AudioPlaybackStatistics AudioPlaybackStatistics
        {
            get;
            private set;
        }

        [XmlIgnore]
        public AudioFilePlaybackStatusType AudioFilePlaybackStatus
        {
            get { return audioFilePlaybackStatus; }

            // Uses Equals so that assigning an equal status raises nothing. The notification goes
            // out under the name "PlaybackStatus", so listeners must watch that name rather than
            // the property's own name.
            set
            {
                if (!this.audioFilePlaybackStatus.Equals(value))
                {
                    this.setAudioFilePlaybackStatus(value);
                    this.OnPropertyChanged("PlaybackStatus");
                }
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Only traces here; all field setup happens in the InitializeProperties override.
        /// </summary>
        public MulticastAudioStreamDevice()
            : base()
        {
            // Setup debugging for this class.
            String ModuleName = "::" + "MulticastAudioStreamDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + ModuleName);
        }

        /// <summary>
        /// The first string decides the format: text starting with '&lt;' is read as one XML
        /// document, text starting with '{' is read as one JSON object per entry, and anything else
        /// is parsed by position through InitializeProperties. An open connection is closed first
        /// and reopened at the end, so the sockets are rebuilt for the newly loaded endpoints.
        /// </summary>
        public override void LoadMulticastList()
        {
            string moduleName = "::LoadMulticastList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);
            bool open = false;

            // Remembers whether the device was connected so the same state can be restored after
            // the reload.
            if (NotConnected == false)
            {
                open = true;
                CloseConnection(className + moduleName);
            }

            StringCollection multicastList = DataManager.Instance.SettingMulticastList;

            if (multicastList == null || multicastList.Count < 1)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": multicastList == null || multicastList.Count < 1");
            }
            else
            {
                // Only the first entry is read in the XML case. The whole document is expected to
                // sit in that single string.
                if (multicastList[0][0] == '<')
                {
                    try
                    {
                        StringReader sr = new StringReader(multicastList[0]);

                        using (XmlReader reader = XmlReader.Create(sr))
                        {
                            ReadXml(reader);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, ex.ToString());
                        throw ex;
                    }
                }
                else if (multicastList[0][0] == '{')
                {
                    // Empty entries and entries that fail to decode are skipped with a warning. A
                    // decoded entry with no content is logged as an error. Exceptions thrown while
                    // applying a decoded entry are rethrown and end the load.
                    foreach (string multicastString in multicastList)
                    {
                        if (string.IsNullOrEmpty(multicastString))
                        {
                            continue;
                        }

                        Hashtable hashtable = null;

                        try
                        {
                            hashtable = (Hashtable)Json.JsonDecode(multicastString);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                            continue;
                        }

                        if (hashtable == null || hashtable.Count <= 0)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + moduleName);
                        }
                        else
                        {
                            try
                            {
                                // Each JSON object is expected to hold the device under a key
                                // equal to ReadXmlEndElementName, which InitializeProperties sets
                                // to the class name.
                                this.FromHashtable((Hashtable)hashtable[ReadXmlEndElementName]);
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, ex.ToString());
                                throw ex;
                            }
                        }
                    }
                }
                else
                {
                    int index = 0;
                    // InitializeProperties returns the index after the last string it used. A
                    // count that differs from the number of strings means some entries were
                    // ignored, and this is only logged.
                    index = InitializeProperties(multicastList, index);

                    if (multicastList.Count != index)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": multicastList.Count != index");
                    }
                }
            }

            // The process description is rebuilt from the reloaded endpoints before the
            // list-changed notification and the reopen run.
            this.updateAudioStreamProcessEndpointDescription();

            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, this.EndpointDescription + ": " + this.GetMulticastEndpointList());

            OnListChanged(null);

            if (open)
            {
                OpenConnection();
            }
        }

        /// <summary>
        /// First prunes the endpoint list under EndPointLock. It removes any endpoint equal to this
        /// device's own RemoteIpAddress and RemotePort, and for each duplicate pair it removes the
        /// copy with the higher index. Example: [A, B, A] walks down from i = 2, finds A again at j
        /// = 0, removes index 2 and breaks, leaving [A, B]. The list is then stored as a single
        /// serialized string.
        /// </summary>
        public override void SaveMulticastList()
        {
            string moduleName = "::SaveMulticastList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            bool changed = false;

            lock (EndPointLock)
            {
                // Walks backwards so that removing index i or a higher index j does not shift the
                // entries still to be visited.
                for (int i = EndPointCount - 1; i >= 0; i--)
                {
                    if (MulticastEndPoints[i].AddressString == this.RemoteIpAddress && MulticastEndPoints[i].Port == this.RemotePort)
                    {
                        changed = true;
                        EndPointList.RemoveAt(i);
                        continue;
                    }

                    for (int j = EndPointCount - 1; j >= 0; j--)
                    {
                        if (i == j)
                        {
                            continue;
                        }

                        if (MulticastEndPoints[i].AddressString == MulticastEndPoints[j].AddressString && MulticastEndPoints[i].Port == MulticastEndPoints[j].Port)
                        {
                            changed = true;
                            // Removing the larger index keeps the earlier copy. When j is below i,
                            // entry i itself is gone, so the inner loop breaks. When j is above i,
                            // the scan goes on with smaller j.
                            EndPointList.RemoveAt(Math.Max(i, j));

                            if (j < i)
                            {
                                break;
                            }
                        }
                    }
                }
                // Create a StringCollection to be stored in settings.
                StringCollection multicastList = new StringCollection();
                string multicastString = Stringify();

                // An empty serialization stores an empty collection, which LoadMulticastList later
                // treats as "no list" and only logs.
                if (!string.IsNullOrEmpty(multicastString))
                {
                    multicastList.Add(multicastString);
                }

                DataManager.Instance.SettingMulticastList = multicastList;
                DataManager.Instance.Save();
            }

            // Listeners are told only when pruning removed something; a save with no removals
            // raises no event.
            if (changed)
            {
                OnListChanged(null);
            }
        }

        public void Connect(string ipAddress, int streamPort, NetworkProtocolType streamNetworkProtocolType)
        {
            string moduleName = "::Connect(String, int, NetworkConnectionType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposing twice is a no-op. After the process is set to null, the guarded properties
        /// return their fallbacks, while methods that call audioStreamProcess directly need a live
        /// instance.
        /// </summary>
        public override void Dispose()
        {
            string moduleName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (Disposed)
            {
                return;
            }

            base.Dispose();

            audioStreamProcess.Dispose();
            audioStreamProcess = null;
        }

        /// <summary>
        /// Hides any inherited static of the same name with "new". The check itself is left to
        /// AudioStreamProcess.
        /// </summary>
        public static new void AssertAudioFilePath(string path)
        {
            string moduleName = "::AssertAudioFilePath";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            AudioStreamProcess.AssertAudioFilePath(path);
        }

        public void FlushBuffer()
        {
            string moduleName = "::FlushBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.FlushBuffer();
        }

        public void Play()
        {
            string moduleName = "::Play()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.Play();
        }

        public void Play(string audioFilePath)
        {
            string moduleName = "::Play(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.Play(audioFilePath);
        }

        /// <summary>
        /// Clears mute and sets VolumePercentage first, so listeners see the new volume through
        /// PropertyChanged. The same volume and repeat flag are also passed to the process.
        /// </summary>
        public void Play(string audioFilePath, int volumePercentage, bool repeat)
        {
            string moduleName = "::PlayAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            this.Mute = false;

            this.VolumePercentage = volumePercentage;

            audioStreamProcess.Play(audioFilePath, volumePercentage, repeat);
        }

        public void Play(AudioPresetType preset)
        {
            string moduleName = "::PlayAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            // A null preset is rejected before any volume state changes.
            if (preset == null)
            {
                throw new ArgumentNullException(className + moduleName);
            }

            // Volume and mute are changed only when the preset asks for it. Otherwise the current
            // VolumePercentage and Mute remain.
            if (preset.SetVolume)
            {
                this.Mute = false;

                this.VolumePercentage = preset.Volume;
            }

            audioStreamProcess.Play(preset);
        }

        public void PlayAlertTone()
        {
            string moduleName = "::PlayAlertTone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayAlertTone();
        }

        public void PlayEmbeddedResource()
        {
            string moduleName = "::PlayEmbeddedResource";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);
            audioStreamProcess.PlayEmbeddedResource();
        }

        /// <summary>
        /// Plays last recorded wav file.
        /// </summary>
        public void PlayLastRecorded()
        {
            string moduleName = "::PlayLastRecorded";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayLastRecorded();
        }

        /// <summary>
        /// This method starts a microphone capture.
        /// </summary>
        public void PlayMicrophone()
        {
            string moduleName = "::PlayMicrophone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayMicrophone();
        }

        /// <summary>
        /// This method starts a microphone capture.
        /// </summary>
        /// <param name="setVolume">True to explicitely set the volume.</param>
        /// <param name="volumePercentage">The value to set the volume control</param>
        public void PlayMicrophone(bool setVolume = false, int volumePercentage = 0)
        {
            string moduleName = "::PlayMicrophone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            // Unlike Play(string, int, bool), this path sets the volume without clearing Mute.
            if (setVolume)
            {
                this.VolumePercentage = volumePercentage;
            }

            PlayMicrophone();
        }

        public void PlayTextToSpeech(string textToSpeech)
        {
            string moduleName = "::PlayTextToSpeech";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayTextToSpeech(textToSpeech);
        }

        public void PlayTextToSpeechStream(string text, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            string moduleName = "::PlayTextToSpeechStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (setVolume)
            {
                this.VolumePercentage = volumePercentage;
            }

            // Repeat is changed only when setRepeat is true, so the default call leaves the
            // process's current repeat setting in place.
            if (setRepeat)
            {
                this.Repeat = repeat;
            }

            PlayTextToSpeech(text);
        }

        /// <summary>
        /// File-name counterpart of PlayTextToSpeechStream. The optional volume and repeat are
        /// applied before Play(string) starts the file.
        /// </summary>
        public void PlayAudioStream(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            string moduleName = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (setVolume)
            {
                this.VolumePercentage = volumePercentage;
            }

            if (setRepeat)
            {
                this.Repeat = repeat;
            }

            Play(fileName);
        }

        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, string name = "audioStream")
        {
            string moduleName = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayAudioStream(audioData, rtpPayloadType, name);
        }

        public void PlayNetworkStream(string url)
        {
            string moduleName = "::PlayNetworkStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayNetworkStream(url);
        }

        /// <summary>
        /// Downloads audio file from network to the local file system then attempts to play...
        /// </summary>
        /// <param name="url">The resource to download</param>
        /// <param name="rtpPayloadType">The type of audio to decode</param>
        public void PlayNetworkDownload(string url, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown)
        {
            string moduleName = "::PlayNetworkDownload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayNetworkDownload(url, rtpPayloadType);
        }

        public void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound = false)
        {
            string moduleName = "::PlayIpawsAudio";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        public void PlaySineWave(float frequency, int duration)
        {
            string moduleName = "::PlaySineWave";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + moduleName);
            audioStreamProcess.PlaySineWave(frequency, duration);
        }

        /// <summary>
        /// Raises PropertyChanged with a null name after pausing so listeners refresh every
        /// property. Resume does not do this and relies on the process's own state events.
        /// </summary>
        public void Pause()
        {
            string moduleName = "::Pause";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.Pause();
            OnPropertyChanged(null);
        }

        public void Resume()
        {
            string moduleName = "::Resume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            audioStreamProcess.Resume();
        }

        /// <summary>
        /// Stopping the process alone does not free the multicast stream; it is closed here only
        /// when MulticastConnected reports it open.
        /// </summary>
        public void Stop()
        {
            string moduleName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);
            audioStreamProcess.Stop();

            if (MulticastConnected)
            {
                CloseMulticastStream();
            }
        }

        public override int Send(byte[] dataToSend, int dataLength)
        {
            string moduleName = "::Send";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            // Any non-MP3 stream is refused unless the device protocol is RTP. MP3 data may go out
            // over any protocol the base Send supports.
            if (audioStreamProcess.MP3 == false && NetworkProtocol != NetworkProtocolType.RTP)
            {
                throw new NotSupportedException("Network protocol must be RTP when streaming WAV audio");
            }

            return base.Send(dataToSend, dataLength);
        }

        /// <summary>
        /// Builds a comma-separated row: name, remote IP, a literal N/A, port, state, MAC,
        /// description and web page port. The state has its underscores turned into spaces, a null
        /// name becomes empty, and a port of 0 becomes N/A. Example: port 3030 and state
        /// Not_Connected give "...,3030,Not Connected,...".
        /// </summary>
        public override string ToString()
        {
            string moduleName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            ConnectionStateType state = ConnectionState;
            string connectionState = state.ToString().Replace('_', ' ');
            string id = DeviceName;

            if (id == null)
            {
                id = string.Empty;
            }

            string port = RemotePort.ToString();

            if (port == "0")
            {
                port = "N/A";
            }

            return string.Concat(id, ",", RemoteIpAddress, ",N/A,", port, ",", connectionState, ",", MacAddress, ",", DeviceDescription, ",", WebPagePort.ToString());
        }

        /// <summary>
        /// Base settings load first, then the stored stream port, buffer size, time-out and web
        /// port replace the current values. Any exception is logged and swallowed, which leaves the
        /// values that were set before the failing step.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string moduleName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            try
            {
                base.LoadOptionSettings();

                RemotePort = DataManager.Instance.SettingDefaultStreamPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                audioStreamProcess.LoadOptionSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + moduleName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the four connection values into DataManager. When a process exists its
        /// SaveOptionSettings is called; otherwise DataManager.Save is called here directly. The
        /// base save runs last. Errors are logged and not rethrown.
        /// </summary>
        public override void SaveOptionSettings()
        {
            string moduleName = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            try
            {
                DataManager.Instance.SettingDefaultStreamPort = RemotePort;
                DataManager.Instance.SettingDefaultSendBufferSize = SendBufferSize;
                DataManager.Instance.SettingDefaultSocketTimeout = SocketTimeOut;
                DataManager.Instance.SettingDefaultWebPagePort = WebPagePort;

                if (audioStreamProcess != null)
                {
                    audioStreamProcess.SaveOptionSettings();
                }
                else
                {
                    DataManager.Instance.Save();
                }

                base.SaveOptionSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + moduleName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reloads only the process's settings and leaves the device's ports and buffer values as
        /// they are. Failures are logged only.
        /// </summary>
        public void LoadAudioStreamProcessOptionSettings()
        {
            string moduleName = "::LoadAudioStreamProcessOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            try
            {
                audioStreamProcess.LoadOptionSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + moduleName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// The clone is a fresh instance filled from the saved multicast list setting. It does not
        /// take this object's current endpoints or state, so unsaved changes are not carried over.
        /// </summary>
        public override IMulticastStreamDevice Clone()
        {
            string moduleName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            MulticastAudioStreamDevice dev = new MulticastAudioStreamDevice();
            dev.LoadMulticastList();

            return dev;
        }

        /// <summary>
        /// Sets the field without the change check and without PropertyChanged, unlike the Mute
        /// setter. The same holds for the two Update methods that follow.
        /// </summary>
        public void UpdateMute(bool value)
        {
            string moduleName = "::UpdateMute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            mute = value;
        }

        public void UpdateVolumePercentage(double value)
        {
            string moduleName = "::UpdateVolumePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            _volumePercentage = value;
        }

        public void UpdateVolumePercentageLimit(int value)
        {
            string moduleName = "::UpdateVolumePercentageLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            volumePercentageLimit = value;
        }

        public void QueryVolume()
        {
            throw new NotImplementedException();
        }

        public void SetDefaultVolume()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// While audio is not Stopped, the full update is put off. The new list is kept in
        /// multicastListCopy, and sockets whose endpoint is absent from it are closed at once, so
        /// removed receivers stop getting audio immediately. Added endpoints wait until
        /// OnPropertyChanged sees a Stopped state and calls this method again. When stopped, the
        /// base class applies the list directly.
        /// </summary>
        public override void UpdateMulticastList(List<NetworkDeviceEndPoint> multicastList)
        {
            string moduleName = "::UpdateMulticastList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                updatePending = true;
                multicastListCopy = new List<NetworkDeviceEndPoint>();

                foreach (NetworkDeviceEndPoint endPoint in multicastList)
                {
                    NetworkDeviceEndPoint copy = new NetworkDeviceEndPoint(endPoint.Address, endPoint.Port);
                    multicastListCopy.Add(copy);
                }

                foreach (NetworkDeviceEndPoint endPoint in this.EndPointList)
                {
                    bool close = true;

                    foreach (NetworkDeviceEndPoint dev in multicastList)
                    {
                        // Endpoints are matched on address string and port, the same test
                        // SaveMulticastList uses for duplicates.
                        if (endPoint.AddressString == dev.AddressString && endPoint.Port == dev.Port)
                        {
                            close = false;
                            break;
                        }
                    }

                    if (close)
                    {
                        CloseEndPointConnection(endPoint, "multicast list update");
                    }
                }
            }
            else
            {
                base.UpdateMulticastList(multicastList);
            }
        }

        /// <summary>
        /// Does nothing while the whole device is not connected. Otherwise it finds the socket
        /// whose RemoteEndPoint text equals the endpoint's text and connects it only if that socket
        /// is currently closed. A socket that throws while being compared is closed and the search
        /// goes on.
        /// </summary>
        public virtual void OpenEndPointConnection(NetworkDeviceEndPoint endPoint)
        {
            string moduleName = "::OpenEndPointConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (NotConnected)
            {
                return;
            }

            INetworkStreamInterfaceDevice found = null;
            lock (EndPointLock)
            {
                foreach (INetworkStreamInterfaceDevice device in this.MulticastSocketList)
                {
                    try
                    {
                        if (device.RemoteEndPoint.ToString() == endPoint.ToString())
                        {
                            found = device;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                        // A socket whose RemoteEndPoint cannot be read is closed on the spot, so a
                        // later search skips past it rather than failing on it again.
                        device.Close(ex.Message);
                    }
                }
            }

            // Opened outside EndPointLock, which Send takes for each packet: a datagram socket's
            // open waits out its socket time-out under Mono, and the stream stalled meanwhile.
            if (found != null && found.NotConnected)
            {
                try
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className + moduleName + ": " + endPoint.ToString());
                    ((ICommunicationsDevice)found).Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                    // A failed connect closes that socket with the error text. The exception does
                    // not reach the caller, so other endpoints keep streaming.
                    found.Close(ex.Message);
                }
            }
        }

        /// <summary>
        /// Closes only the first socket whose RemoteEndPoint text matches and returns, even if that
        /// socket was already closed. Per-socket exceptions are logged and the search continues.
        /// </summary>
        public virtual void CloseEndPointConnection(NetworkDeviceEndPoint endPoint, string reason)
        {
            string moduleName = "::CloseEndPointConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (NotConnected)
            {
                return;
            }

            lock (EndPointLock)
            {
                foreach (INetworkStreamInterfaceDevice device in this.MulticastSocketList)
                {
                    try
                    {
                        if (device.RemoteEndPoint.ToString() == endPoint.ToString())
                        {
                            if (!device.NotConnected)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className + moduleName + ": " + endPoint.ToString());
                                device.Close(reason);
                            }

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// An active stream (neither Stopped nor Paused) is paused around the base change and
        /// resumed after it. A stream the user had paused stays paused. The same pattern guards the
        /// insert, remove and endpoint edit overrides below.
        /// </summary>
        public override int AddEndPoint(MulticastEndPoint endPoint)
        {
            string moduleName = "::AddEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            bool stop = false;

            if (this.AudioStreamState != AudioStateType.Stopped && this.AudioStreamState != AudioStateType.Paused)
            {
                stop = true;
                Pause();
            }

            int ret = base.AddEndPoint(endPoint);

            if (stop)
            {
                Resume();
            }

            return ret;
        }

        public override void InsertEndPoint(int index, MulticastEndPoint endPoint)
        {
            string moduleName = "::InsertEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            bool stop = false;

            if (this.AudioStreamState != AudioStateType.Stopped && this.AudioStreamState != AudioStateType.Paused)
            {
                stop = true;
                Pause();
            }

            base.InsertEndPoint(index, endPoint);

            if (stop)
            {
                Resume();
            }
        }

        public override void RemoveEndPoint(int index)
        {
            string moduleName = "::RemoveEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            bool stop = false;

            if (this.AudioStreamState != AudioStateType.Stopped && this.AudioStreamState != AudioStateType.Paused)
            {
                stop = true;
                Pause();
            }

            base.RemoveEndPoint(index);

            if (stop)
            {
                Resume();
            }
        }

        /// <summary>
        /// Finds the first endpoint with the same address string and port and removes it by index,
        /// so the pause and resume wrapping applies. When nothing matches, the loop leaves index
        /// equal to the count, and the guard below returns with a warning.
        /// </summary>
        public override void RemoveEndPoint(NetworkDeviceEndPoint endPoint)
        {
            string moduleName = "::RemoveEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (EndPointCount <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": EndPointCount <= 0");
                return;
            }

            int index = 0;

            foreach (MulticastEndPoint dev in this.MulticastEndPoints)
            {
                if (dev.AddressString == endPoint.AddressString && dev.Port == endPoint.Port)
                {
                    RemoveEndPoint(index);
                    return;
                }

                index++;
            }
            if (index >= EndPointCount)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": index >= EndPointCount");
                return;
            }

            RemoveEndPoint(index);
        }

        public override void SetEndPointIpAddress(int index, string value)
        {
            string moduleName = "::SetEndPointIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            bool stop = false;

            if (this.AudioStreamState != AudioStateType.Stopped && this.AudioStreamState != AudioStateType.Paused)
            {
                stop = true;
                Pause();
            }

            base.SetEndPointIpAddress(index, value);

            if (stop)
            {
                Resume();
            }
        }

        public override void SetEndPointPort(int index, int value)
        {
            string moduleName = "::SetEndPointPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            bool stop = false;

            if (this.AudioStreamState != AudioStateType.Stopped && this.AudioStreamState != AudioStateType.Paused)
            {
                stop = true;
                Pause();
            }

            base.SetEndPointPort(index, value);

            if (stop)
            {
                Resume();
            }
        }

        /// <summary>
        /// The base writes the device state first. The process then writes its own XML inside an
        /// element named after its runtime type, which ParseXml reads back under
        /// "AudioStreamProcess".
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string moduleName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            base.WriteXml(writer);

            if (this.audioStreamProcess != null)
            {
                writer.WriteStartElement(audioStreamProcess.GetType().Name);
                audioStreamProcess.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The order matters. The process and its event handlers are in place before
        /// base.InitializeProperties and before LoadOptionSettings, because LoadOptionSettings
        /// calls the process. The fixed defaults set after the base call are then partly replaced
        /// by the stored settings in LoadOptionSettings, for example RemotePort and WebPagePort.
        /// </summary>
        protected override void InitializeProperties()
        {
            string moduleName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            this.audioFilePlaybackStatus = new AudioFilePlaybackStatusType();
            this.AudioPlaybackStatistics = new AudioPlaybackStatistics();
            this.multicastListCopy = new List<NetworkDeviceEndPoint>();
            this.updatePending = false;
            audioStreamProcess = new AudioStreamProcess();
            audioStreamProcess.PropertyChanged += new PropertyChangedEventHandler(this.audioStreamProcess_PropertyChanged);
            audioStreamProcess.SendAudioPacket += new SendAudioPacketHandler(this.audioStreamProcess_SendAudioPacket);
            audioStreamProcess.AudioStreamProcessError += new AudioStreamProcessErrorHandler(this.audioStreamProcess_AudioStreamProcessError);

            // An existing description is kept; only an empty one gets the default. DeviceName, by
            // contrast, is always overwritten after the base call.
            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            base.InitializeProperties();

            DeviceName = DEFAULT_DEVICE_NAME;
            NetworkProtocol = NetworkProtocolType.RTP;
            RemotePort = BARIX_DEFAULT_RTP_STREAMING_PORT;
            RtpStreamPort = BARIX_DEFAULT_RTP_STREAMING_PORT;
            UdpStreamPort = BARIX_DEFAULT_UDP_STREAMING_PORT;
            WebPagePort = BARIX_DEFAULT_WEB_APP_PORT;
            // Also serves as the key under which LoadMulticastList looks up each JSON device
            // object.
            ReadXmlEndElementName = className;
            LoadOptionSettings();
            this.updateAudioStreamProcessEndpointDescription();
        }

        /// <summary>
        /// Rejects None or unknown protocols before anything starts. It gives the process the
        /// current endpoint description, starts its thread, opens the base sockets and resets
        /// playback statistics. A thread that is not in S_SHUTDOWN is only warned about, and
        /// StartThread is still called.
        /// </summary>
        protected override void OpenConnection()
        {
            string moduleName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (NetworkProtocol == NetworkProtocolType.None || NetworkProtocol == NetworkProtocolType.unknown)
            {
                throw new ArgumentException("Invalid NetworkProtocol: " + NetworkProtocol.ToString());
            }

            try
            {
                audioStreamProcess.EndpointDescription = EndpointDescription;

                if (audioStreamProcess.ThreadState != AudioStreamThreadStateType.S_SHUTDOWN)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": audioStreamProcess already running.");
                }

                audioStreamProcess.StartThread();

                base.OpenConnection();

                this.AudioPlaybackStatistics.Reset();
            }
            catch (InvalidOperationException ex)
            {
                // The one failure treated as recoverable is a base open that reports the port as
                // already connected. The device is closed and opened once more, and
                // reopeningConnection makes a repeat of the same failure take the rethrow branch
                // below.
                if (ex.Message.Contains("InterfacePort.Connected == true") && !reopeningConnection)
                {
                    reopeningConnection = true;

                    try
                    {
                        Close(ex.Message);
                        OpenConnection();
                    }
                    catch (Exception ex2)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex2.Message);
                        throw ex2;
                    }
                    finally
                    {
                        reopeningConnection = false;
                    }
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                    throw ex;
                }
            }
            catch (TimeoutException ex)
            {
                // Time-outs and all other failures close the connection with a reason that
                // includes the device description, then rethrow. The caller never receives a
                // half-open device.
                CloseConnection(this.DeviceDescription + ": " + ex.Message);
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                CloseConnection(this.DeviceDescription + ": " + ex.Message);
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName + ": " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// After Dispose the process is null, so the early return also avoids calling Close on it.
        /// The process is closed before the base sockets so it stops producing packets first.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string moduleName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (Disposed)
            {
                return;
            }

            audioStreamProcess.Close();

            base.CloseConnection(reason);
        }

        /// <summary>
        /// Gives "Broadcast,&lt;remote end point&gt;" when broadcast is enabled, else
        /// "Multicast,&lt;endpoint list&gt;". The update method adds the output protocol, for
        /// example "Multicast,&lt;list&gt;,RTP".
        /// </summary>
        protected virtual string GetAudioStreamProcessEndpointDescription()
        {
            string moduleName = "::GetAudioStreamProcessEndpointDescription";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (this.BroadcastEnabled)
            {
                return "Broadcast," + this.RemoteEndPoint.ToString();
            }
            else
            {
                return "Multicast," + this.GetMulticastEndpointList();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            string moduleName = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            // Each AudioStreamState change retries a deferred list update. The flag is cleared
            // before the call so that, if audio is still not Stopped, UpdateMulticastList can set
            // it again and keep the update waiting.
            if (propertyName == "AudioStreamState")
            {
                if (this.updatePending)
                {
                    if (this.AudioStreamState != AudioStateType.Stopped)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);
                    }

                    this.updatePending = false;
                    UpdateMulticastList(multicastListCopy);
                }
            }
            else if (propertyName == "BroadcastEnabled")
            {
                // The process's endpoint description is rebuilt whenever broadcast mode changes,
                // because that mode selects the Broadcast or Multicast form.
                updateAudioStreamProcessEndpointDescription();
            }
            base.OnPropertyChanged(propertyName);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string moduleName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            // Only the "AudioStreamProcess" element is handled here, by passing the reader to the
            // process. Every other element goes to the base parser.
            switch (reader.Name)
            {
                case "AudioStreamProcess":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + moduleName + ": " + reader.Name);

                    if (audioStreamProcess != null)
                    {
                        audioStreamProcess.ReadXml(reader);
                    }

                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }
        /// <summary>
        /// Adds the process state under its runtime type name next to the base entries, matching
        /// the "AudioStreamProcess" key that FromHashtable handles.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string moduleName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            base.ToHashtable(hashtable);

            if (this.audioStreamProcess != null)
            {
                hashtable.Add(audioStreamProcess.GetType().Name, audioStreamProcess.ToHashtable());
            }
        }

        /// <summary>
        /// The key names the section. The process entry is applied only when a process exists, and
        /// every other key is left to the base class.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string moduleName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            string type = (string)entry.Key;

            switch (type)
            {
                case "AudioStreamProcess":
                    if (audioStreamProcess != null)
                    {
                        audioStreamProcess.FromHashtable((Hashtable)entry.Value);
                    }

                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns without doing anything until a process exists, since LoadMulticastList and
        /// property changes may call it before or after the process's lifetime.
        /// </summary>
        private void updateAudioStreamProcessEndpointDescription()
        {
            string moduleName = "::updateAudioStreamProcessEndpointDescription";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (this.audioStreamProcess == null)
            {
                return;
            }

            this.audioStreamProcess.EndpointDescription = GetAudioStreamProcessEndpointDescription() + "," + this.audioStreamProcess.OutputStreamNetworkProtocol.ToString();
        }

        /// <summary>
        /// Events with no property name are logged and dropped. Every other name is first re-raised
        /// through OnPropertyChanged, which also drives any deferred multicast list update, before
        /// the statistics and status work below.
        /// </summary>
        private void audioStreamProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string moduleName = "::audioStreamProcess_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (e == null || string.IsNullOrEmpty(e.PropertyName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + moduleName);
                return;
            }

            this.OnPropertyChanged(e.PropertyName);

            if (e.PropertyName == "AudioStreamState")
            {
                DateTime time = DateTime.Now;
                long ticks = time.Ticks;

                // Stopped ends the statistics run and clears the file status. Any state other than
                // Stopped or Paused starts a run labelled with the current stream properties.
                // Paused changes neither, so the run is not restarted on resume from pause.
                if (audioStreamProcess.AudioStreamState == AudioStateType.Stopped)
                {
                    this.AudioPlaybackStatistics.Stop(ticks);
                    this.AudioFilePlaybackStatus = new AudioFilePlaybackStatusType(new AudioFileInfoType(string.Empty, string.Empty, string.Empty), 0, 0);
                }
                else if (audioStreamProcess.AudioStreamState != AudioStateType.Paused)
                {
                    this.AudioPlaybackStatistics.Start(ticks, this.AudioStreamProperties.ToString());
                }
                this.OnPropertyChanged("AudioPlaybackStatistics");
            }
            else if (e.PropertyName == "AudioStreamProperties")
            {
                string filename = string.Empty;

                // Only a path that exists on disk yields a file name; other sources leave the name
                // empty.
                if (File.Exists(AudioFilePath))
                {
                    filename = Path.GetFileName(AudioFilePath);
                }

                // Adding 0.5 before the int cast rounds a non-negative result to the nearest whole
                // number. For example, Progress 4995 with Duration 10 gives 4995 / 100 = 49.95,
                // plus 0.5 is 50.45, which becomes 50.
                double progress = (AudioStreamProperties.Progress / (10d * AudioStreamProperties.Duration)) + 0.5d;
                AudioFileInfoType path = new AudioFileInfoType(string.Empty, filename, string.Empty);

                this.AudioFilePlaybackStatus = new AudioFilePlaybackStatusType(path, (int)progress, (int)AudioStreamProperties.Duration);
            }
        }

        /// <summary>
        /// Called for each packet the process produces. Only SocketException is caught. It stops
        /// the process thread and shows a modal OK/Cancel box; OK reconnects every closed endpoint
        /// socket, and Cancel leaves streaming stopped. Any other exception from Send goes back to
        /// the process.
        /// </summary>
        private void audioStreamProcess_SendAudioPacket(byte[] dataToSend, int dataLength)
        {
            string moduleName = "::audioStreamProcess_SendAudioPacket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            int returnCode = 0;

            try
            {
                returnCode = Send(dataToSend, dataLength);
            }
            catch (SocketException ex)
            {
                audioStreamProcess.StopThread();

                string message = "SocketException occurred during socket write:" + Environment.NewLine +
                    ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + moduleName + ": " + message);

                string caption = "SocketException";
                message += " Press Ok to reconnect or Cancel to quit.";

                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

                DialogResult result = MessageBox.Show(message, caption, buttons, icon);

                if (result == DialogResult.OK)
                {
                    foreach (INetworkStreamInterfaceDevice device in this.MulticastSocketList)
                    {
                        if (device.NotConnected)
                        {
                            ((ICommunicationsDevice)device).Connect();
                        }
                    }
                }

                // Runs after either choice so that bound views re-read every property, including
                // the stopped thread state.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Only MmException is handled. The message names the acquired microphone's compression
        /// type, or "unknown" when no microphone is acquired. Cancel stops playback; OK does
        /// nothing more in this handler. Other exception types are ignored here.
        /// </summary>
        private void audioStreamProcess_AudioStreamProcessError(Exception e)
        {
            string moduleName = "::audioStreamProcess_AudioStreamProcessError";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (e is MmException)
            {
                string type = "unknown";

                if (MicrophoneDeviceManager.Instance.MicrophoneAcquired != null)
                {
                    type = MicrophoneDeviceManager.Instance.MicrophoneAcquired.CompressionType.ToString();
                }

                string caption = "Compression type not supported";
                string message = "The following compression type is not supported: " + type + Environment.NewLine;
                message += "Press Ok to use " + CompressionTypesSupportedType.PCM.ToString() + " or cancel to abort.";
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
                DialogResult result = MessageBox.Show(message, caption, buttons, icon);

                if (result == DialogResult.Cancel)
                {
                    audioStreamProcess.Stop();
                }
            }
        }

        /// <summary>
        /// Stores a new AudioFilePlaybackStatusType built from value instead of keeping the
        /// caller's instance, and logs it. The Equals check repeats the one in the property setter,
        /// so direct calls also skip unchanged values.
        /// </summary>
        private void setAudioFilePlaybackStatus(AudioFilePlaybackStatusType value)
        {
            string moduleName = "::setAudioFilePlaybackStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + moduleName);

            if (!this.audioFilePlaybackStatus.Equals(value))
            {
                this.audioFilePlaybackStatus = new AudioFilePlaybackStatusType(value);
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, "AudioFilePlaybackStatusType: " + this.audioFilePlaybackStatus.ToString());
            }
        }

        /// <summary>
        /// Explicit interface implementation that routes INetworkDevice.LocalEndPoint to the
        /// LocalEndPoint property visible in this class.
        /// </summary>
        EndPoint INetworkDevice.LocalEndPoint => LocalEndPoint;

        #endregion
    }
}
