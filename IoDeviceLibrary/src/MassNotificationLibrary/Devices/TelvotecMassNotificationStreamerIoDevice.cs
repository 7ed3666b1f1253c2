/*
 * Drives a networked mass-notification unit that takes protocol commands over an inherited control
 * connection and also plays audio pushed to it as a stream. Playback calls check the control
 * connection, may adjust mute and volume on the unit, and then hand off to an AudioStreamProcess.
 * That process raises SendAudioPacket, and each packet is written through Send to a
 * NetworkStreamInterfaceDevice aimed at the same remote address. Replies from the unit update the
 * stream endpoint list and the network settings, and change notifications from both members are
 * re-raised as this device's own. Both members are created in InitializeProperties and rebuilt in
 * FromHashtable, each time with their handlers attached, and the stream socket connects only in
 * OpenConnection.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Utilities;

using AudioAmplifierLibrary.Devices;

using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Protocol.Barix.Custom.Commands;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Devices;

using IoDeviceLibrary.Devices;
using IoDeviceLibrary.Protocol;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// Combines the inherited control-protocol device with an audio pipeline and implements
    /// IAudioCompositeDevice on top of it. Most audio-related members here forward to the stream
    /// process or the stream socket device, and each falls back to a fixed default when that member
    /// is null.
    /// </summary>
    [ComVisible(false)]
    public class TelvotecMassNotificationStreamerIoDevice : TelvotecMassNotificationIoNetworkDevice, ITelvotecMassNotificationStreamerIoDevice, NAudio.Telvotec.Devices.IAudioCompositeDevice
    {
        #region Public Constants

        /// <summary>
        /// Used as the prefix of every trace message in this class and also assigned to
        /// ReadXmlEndElementName in InitializeProperties.
        /// </summary>
        public const string className = "TelvotecMassNotificationStreamerIoDevice";

        /// <summary>
        /// Assigned to StreamPort in InitializeProperties, after the stream socket device exists.
        /// Until a configuration is set, this is the port the socket targets.
        /// </summary>
        public const int DEFAULT_RTP_STREAMING_PORT = 4040;

        /// <summary>
        /// A gain of -15 is named for 85 percent. -100 is the floor assigned to GainMinimum.
        /// </summary>
        public const int GAIN_EIGHTFIVE_PERCENT = -15;
        public const int GAIN_MINIMUM = -100;

        #endregion Public Constants

        #region Private Members

        /// <summary>
        /// Endpoint strings shown through StreamSources. Every update assigns a new list to this
        /// field and never edits the current list in place, so a read-only view taken earlier keeps
        /// showing the list it wrapped.
        /// </summary>
        private List<string> audioStreamEndpoints;

        /// <summary>
        /// The stream state seen on the previous AudioStreamState notification.
        /// audioStreamProcess_PropertyChanged uses it to tell a fresh start from Stopped apart from
        /// a resume.
        /// </summary>
        private AudioStateType lastAudioState;
        /// <summary>
        /// One-shot flag. It is set when playback leaves Stopped and cleared by the packet-send
        /// handler, which issues a single QueryStatus at that point.
        /// </summary>
        private bool getStatus;

        /// <summary>
        /// Socket device that carries the audio packets. Its RemotePort backs StreamPort, and
        /// OpenConnection copies the control connection's RemoteIpAddress into it before
        /// connecting.
        /// </summary>
        private NetworkStreamInterfaceDevice networkStreamInterfaceDevice;
        /// <summary>
        /// Source of the audio packets and of the playback state. It stays null until
        /// InitializeProperties or FromHashtable creates it, and Dispose sets it back to null.
        /// </summary>
        private AudioStreamProcess audioStreamProcess;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Only traces. Every field stays null or default until InitializeProperties assigns it.
        /// </summary>
        public TelvotecMassNotificationStreamerIoDevice() 
        {
            string message = "::TelvotecMassNotificationStreamerIoDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);
        }

        #endregion Constructors

        #region Public Events

        /// <summary>
        /// Raised only from OnResetTimerEvent, which passes the timer's sender and elapsed
        /// arguments through unchanged.
        /// </summary>
        public event System.Timers.ElapsedEventHandler ResetTimerEvent;

        #endregion Public Events

        #region Public Properties

        #endregion Public Properties

        #region Properties

        /// <summary>
        /// Reads go straight to the base. The setter also moves StreamPort, but StreamPort ignores
        /// writes while the socket device is null, so a configuration set before
        /// InitializeProperties leaves the port unchanged.
        /// </summary>
        [XmlIgnore]
        public override ConfigurationType Configuration
        {
            get
            {
                return base.Configuration;
            }
            protected set
            {
                base.Configuration = value;
                if (base.Configuration != null)
                {
                    // The stream port follows the configuration. Without a configuration it falls
                    // back to the default RTP port, 4040.
                    StreamPort = base.Configuration.StreamPort;                    
                }
                else
                {
                    StreamPort = DEFAULT_RTP_STREAMING_PORT;
                }
            }
        }

        public ConfigureDataType ConfigureData { get; }

        public DiscoverType Discovery { get; }

        public ExstreamerFirmwareType ExstreamerFirmware { get; }

        /// <summary>
        /// Builds a new read-only view over the current list on every read. It needs
        /// InitializeProperties to have created the list first, because AsReadOnly is called on the
        /// field directly.
        /// </summary>
        public ReadOnlyCollection<string> StreamSources
        {
            get { return audioStreamEndpoints.AsReadOnly(); }
        }

        public int MaximumStreamSourceCount { get; }

        public bool VolumeControlEnabled { get; }

        /// <summary>
        /// Not stored here. Reads and writes go to the socket device's RemotePort. When that device
        /// reports a RemotePort change, networkStreamInterfaceDevice_PropertyChanged rewrites the
        /// first endpoint entry from this value.
        /// </summary>
        [XmlIgnore]
        public int StreamPort
        {
            get 
            {
                // Returns -1 when there is no stream device; a set is silently ignored in that
                // case.
                if (networkStreamInterfaceDevice == null)
                {
                    return -1;
                }
                return networkStreamInterfaceDevice.RemotePort;
            }
            set 
            {
                if (networkStreamInterfaceDevice == null)
                {
                    return;
                }
                networkStreamInterfaceDevice.RemotePort = value;
            }
        }

        /// <summary>
        /// Like most properties below, it forwards to the stream process. With no process, reads
        /// log a warning and return a neutral value and writes are dropped. Here that value is 0.
        /// </summary>
        [XmlIgnore]
        public int UserInterfaceUpdateRate
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::UserInterfaceUpdateRate.get: audioStreamProcess == null");
                    return 0;
                }
                return audioStreamProcess.UserInterfaceUpdateRate;
            }
            set
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::UserInterfaceUpdateRate.set: audioStreamProcess == null");
                    return;
                }
                audioStreamProcess.UserInterfaceUpdateRate = value;
            }
        }

        /// <summary>
        /// Read-only. With no process it returns 0 after a warning trace.
        /// </summary>
        [XmlIgnore]
        public float AggregateMaxSample
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::AggregateMaxSample.get: audioStreamProcess == null");
                    return 0;
                }
                return audioStreamProcess.AggregateMaxSample;
            }
        }

        /// <summary>
        /// With no process, reads give CompandingType.none and writes are dropped without any
        /// trace, unlike the logged fallbacks around it.
        /// </summary>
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
            set 
            {
                if (audioStreamProcess == null)
                {
                    return;
                }
                audioStreamProcess.AudioCompanding = value;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no process. The AudioStreamProperties branch of
        /// audioStreamProcess_PropertyChanged passes this path to File.Exists, which returns false
        /// for an empty string.
        /// </summary>
        [XmlIgnore]
        public string AudioFilePath
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::AudioFilePath.get: audioStreamProcess == null");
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
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::AudioFileType.get: audioStreamProcess == null");
                    return RtpPayloadType.unknown;
                }
                return audioStreamProcess.AudioFileType;
            }
        }

        /// <summary>
        /// Null when there is no process. The progress calculation in
        /// audioStreamProcess_PropertyChanged reads Progress and Duration from this value.
        /// </summary>
        [XmlIgnore]
        public AudioStreamPropertiesType AudioStreamProperties
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::AudioStreamProperties.get: audioStreamProcess == null");
                    return null;
                }
                return audioStreamProcess.AudioStreamProperties;
            }
        }

        /// <summary>
        /// A missing process reads as Stopped. Because of this, Pause returns early and Resume does
        /// nothing when there is no process.
        /// </summary>
        [XmlIgnore]
        public AudioStateType AudioStreamState
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::AudioStreamState.get: audioStreamProcess == null");
                    return AudioStateType.Stopped;
                }
                return audioStreamProcess.AudioStreamState;
            }
        }

        /// <summary>
        /// Reports S_STOP when there is no process, matching the Stopped fallback of
        /// AudioStreamState.
        /// </summary>
        [XmlIgnore]
        public AudioStreamThreadStateType ThreadState
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::ThreadState.get: audioStreamProcess == null");
                    return AudioStreamThreadStateType.S_STOP;
                }
                return audioStreamProcess.ThreadState;
            }
        }

        /// <summary>
        /// Null when there is no process, after a warning trace.
        /// </summary>
        [XmlIgnore]
        public AudioStreamStatisticsType AudioStreamStatistics
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::AudioStreamStatistics.get: audioStreamProcess == null");
                    return null;
                }
                return audioStreamProcess.AudioStreamStatistics;
            }
        }

        /// <summary>
        /// Forwards to the process. With no process, reads give false and writes are dropped
        /// silently.
        /// </summary>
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
            set
            {
                if (audioStreamProcess == null)
                {
                    return;
                }
                audioStreamProcess.Listen = value;
            }
        }

        /// <summary>
        /// Read-only flag taken from the process, false without one.
        /// </summary>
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

        /// <summary>
        /// Reports NetworkProtocolType.unknown when there is no process.
        /// </summary>
        [XmlIgnore]
        public CommonLibrary.IO.NetworkProtocolType OutputStreamNetworkProtocol
        {
            get
            {
                if (audioStreamProcess == null)
                {
                    return CommonLibrary.IO.NetworkProtocolType.unknown;
                }
                return audioStreamProcess.OutputStreamNetworkProtocol;
            }
        }

        /// <summary>
        /// Unlike most neighbouring properties, this one has no XmlIgnore attribute.
        /// LoadAudioStreamProcessOptionSettings assigns it from the amplifier power-on delay
        /// setting.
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
                // Negative delays are ignored, which keeps the previous value.
                if (audioStreamProcess == null || value < 0)
                {
                    return;
                }
                audioStreamProcess.PlaybackDelay = value;
            }
        }

        /// <summary>
        /// Forwards to the process. With no process, reads give false and writes are dropped.
        /// </summary>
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
                    return;
                }
                audioStreamProcess.Record = value;
            }
        }

        /// <summary>
        /// Reads give an empty string without a process. The comparison in the setter uses string
        /// equality, which is ordinal and case-sensitive.
        /// </summary>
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
                // Assigning the same path again is skipped, so the process is not updated without
                // need.
                if (audioStreamProcess == null || audioStreamProcess.RecordPath == value)
                {
                    return;
                }
                audioStreamProcess.RecordPath = value;
            }
        }

        /// <summary>
        /// Passes straight through to the base. Whenever a Repeat change notification reaches
        /// OnPropertyChanged(string), the value is copied into the stream process.
        /// </summary>
        [XmlIgnore]
        public override bool Repeat
        {
            get
            {
                return base.Repeat;
            }
            set
            {
                base.Repeat = value;
            }
        }

        /// <summary>
        /// Read-only view of the process's current text, empty without a process.
        /// </summary>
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

        /// <summary>
        /// False when there is no process.
        /// </summary>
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

        /// <summary>
        /// Socket-level transfer statistics. networkStreamInterfaceDevice_PropertyChanged re-raises
        /// the socket's DataStats change under this property's name.
        /// </summary>
        public IVpnTranscieverStatistics StreamDataStats
        {
            get
            {
                if (networkStreamInterfaceDevice == null)
                {
                    return null;
                }
                return networkStreamInterfaceDevice.DataStats;
            }
        }

        /// <summary>
        /// Plain auto-property. InitializeProperties resets it to false.
        /// </summary>
        public bool FastStart
        {
            get;
            set;
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// The Disposed check makes a second call return at once. The base is disposed first, then
        /// the process and then the socket device.
        /// </summary>
        public override void Dispose()
        {
            string message = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (Disposed)
            {
                return;
            }

            //dispose of managed resources
            base.Dispose();

            // Setting each member to null after disposing it makes the guarded properties and
            // CloseConnection take their null branches instead of touching a disposed object.
            if (audioStreamProcess != null)
            {
                audioStreamProcess.Dispose();
                audioStreamProcess = null;
            }

            if (networkStreamInterfaceDevice != null)
            {
                networkStreamInterfaceDevice.Dispose();
                networkStreamInterfaceDevice = null;
            }
        }

        /// <summary>
        /// Unlike the play methods, this one does not check NotConnected and calls the process
        /// directly.
        /// </summary>
        public void FlushBuffer()
        {
            string message = "::FlushBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            audioStreamProcess.FlushBuffer();
        }

        public void Play()
        {
            string message = "::Play()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // Every playback command throws when the control connection is down, and the stream is
            // not started in that case.
            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.Play();
        }
        public void Play(string audioFilePath)
        {
            string message = "::Play(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.Play(audioFilePath);
        }

        /// <summary>
        /// The repeat argument goes straight to the process and leaves the device's Repeat property
        /// unchanged.
        /// </summary>
        public void Play(string audioFilePath, int volumePercentage, bool repeat)
        {
            string message = "::PlayAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            Mute = false;

            // The input is not range-checked here. 120 with a limit of 90 gives 108.0 and is
            // stored as 108. Because the int cast truncates toward zero, -10 with a limit of 90
            // gives -9 + 0.5 = -8.5, which becomes -8.
            double volumePercentageLimit = VolumePercentageLimit;
            double percent = (double)volumePercentage;
            // Scales the caller's percentage into the unit's allowed range. Example:
            // volumePercentage 80 with VolumePercentageLimit 90 gives 80 * 90 / 100 = 72.0, and
            // adding 0.5 before truncation rounds to 72.
            double encoding = percent * volumePercentageLimit / 100.0d;

            VolumePercentage = (int)(encoding + 0.5);

            // The volume is applied to the device above, and the process receives a default int of
            // 0 in place of the percentage.
            audioStreamProcess.Play(audioFilePath, new int(), repeat);
        }

        /// <summary>
        /// The connection is checked before the argument, so a null preset on a disconnected device
        /// throws InvalidOperationException instead of ArgumentNullException.
        /// </summary>
        public void Play(AudioPresetType preset)
        {
            string message = "::PlayAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            if (preset == null)
            {
                throw new ArgumentNullException(className + message);
            }

            // When the preset does not carry a volume, the unit keeps its current volume and mute
            // state.
            if (preset.SetVolume)
            {
                // Mute is cleared before the volume is set, so a preset that carries a volume is
                // never played into a muted unit.
                Mute = false;
                double volumePercentageLimit = VolumePercentageLimit;
                double percent = (double)preset.Volume;
                // Same scaling as the file overload: preset.Volume 50 with a limit of 75 gives
                // 37.5, which rounds to 38.
                double encoding = percent * volumePercentageLimit / 100.0d;

                VolumePercentage = (int)(encoding + 0.5);
            }

            audioStreamProcess.Play(preset);
        }

        /// <summary>
        /// Like each play method below, it only guards the connection and delegates. The process
        /// decides what is sent and when.
        /// </summary>
        public void PlayAlertTone()
        {
            string message = "::PlayAlertTone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayAlertTone();
        }

        public void PlayEmbeddedResource()
        {
            string message = "::PlayEmbeddedResource";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayEmbeddedResource();
        }

        public void PlayLastRecorded()
        {
            string message = "::PlayLastRecorded";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayLastRecorded();
        }

        public void PlayMicrophone()
        {
            string message = "::PlayMicrophone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayMicrophone();
        }

        /// <summary>
        /// The text is passed unchanged. The TextToSpeech property later reads it back from the
        /// process.
        /// </summary>
        public void PlayTextToSpeech(string textToSpeech)
        {
            string message = "::PlayTextToSpeech";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayTextToSpeech(textToSpeech);
        }

        /// <summary>
        /// audioData is handed over with its payload type. The name defaults to "audioStream" when
        /// the caller leaves it out.
        /// </summary>
        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, string name = "audioStream")
        {
            string message = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayAudioStream(audioData, rtpPayloadType, name);
        }

        public void PlayNetworkStream(string url)
        {
            string message = "::PlayNetworkStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayNetworkStream(url);
        }

        /// <summary>
        /// The payload type defaults to unknown and is forwarded unchanged to the process.
        /// </summary>
        public void PlayNetworkDownload(string url, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown)
        {
            string message = "::PlayNetworkDownload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayNetworkDownload(url, rtpPayloadType);
        }

        /// <summary>
        /// All six arguments are forwarded unchanged. The precursor sound plays once unless
        /// repeatPrecursorSound is true.
        /// </summary>
        public void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound = false) 
        {
            string message = "::PlayIpawsAudio";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        /// <summary>
        /// This method traces at Information level under MEASURE, where the other play methods
        /// trace at Verbose level.
        /// </summary>
        public void PlaySineWave(float frequency, int duration) 
        {
            string message = "::PlaySineWave";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MEASURE, className + message);
            
            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            audioStreamProcess.PlaySineWave(frequency, duration);
        }

        public void Pause()
        {
            string message = "::Pause";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            // Pausing a stream that is already paused or stopped does nothing. Resume acts only
            // from Paused.
            if (AudioStreamState == AudioStateType.Paused || AudioStreamState == AudioStateType.Stopped || audioStreamProcess == null)
            {
                return;
            }

            audioStreamProcess.Pause();
        }

        /// <summary>
        /// Only a Paused stream resumes, and Playing or Stopped returns with no change. The
        /// connection check comes first, so a disconnected device throws even when there is nothing
        /// to resume.
        /// </summary>
        public void Resume()
        {
            string message = "::Resume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            if (AudioStreamState != AudioStateType.Paused || audioStreamProcess == null)
            {
                return;
            }

            audioStreamProcess.Resume();
        }

        /// <summary>
        /// There is no connection check, so Stop also works while disconnected. The base stops
        /// first, then the process if one exists.
        /// </summary>
        public override void Stop()
        {
            string message = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            base.Stop();

            if (audioStreamProcess != null)
            {
                audioStreamProcess.Stop();
            }
        }

        public int Send(byte[] dataToSend, int dataLength)
        {
            string message = "::Send";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            int rVal = 0;

            // Throws both when the socket device is missing and when it is not connected.
            // audioStreamProcess_SendAudioPacket catches only SocketException, so these exceptions
            // propagate from it.
            if (networkStreamInterfaceDevice == null)
            {
                throw new InvalidOperationException();
            }

            if (networkStreamInterfaceDevice.NotConnected)
            {
                throw new InvalidOperationException();
            }

            // Returns whatever byte count the socket device reports.
            // audioStreamProcess_SendAudioPacket treats 0 or less as a failed write.
            rVal = networkStreamInterfaceDevice.Send(dataToSend, dataLength);

            return rVal;
        }

        /// <summary>
        /// Goes through SetAudioStreamEndpoints, so the firmware gate and the change comparison
        /// apply. Three URLs that already match StreamSources position by position send nothing.
        /// </summary>
        public void UpdateStreamSourceList(string url1, string url2, string url3)
        {
            string message = "::UpdateStreamSourceList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // Exactly three entries are always sent; null or empty URLs are passed on unchanged.
            List<string> list = new List<string>() { url1, url2, url3 };

            SetAudioStreamEndpoints(list.AsReadOnly());
        }

        public void QueryVolume()
        {
            string message = "::QueryVolume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // Volume is read as part of the general status query.
            QueryStatus();
        }

        public void SetDefaultVolume()
        {
        }

        /// <summary>
        /// If the base step throws, the process settings are skipped as well. A failure inside the
        /// process settings is caught and logged by LoadAudioStreamProcessOptionSettings itself.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string message = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MEASURE, className + message);
            // Failures are logged and not rethrown, so a bad setting does not stop device loading.
            try
            {
                base.LoadOptionSettings();
                LoadAudioStreamProcessOptionSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// If the process's LoadOptionSettings throws, PlaybackDelay keeps its old value. A
        /// negative power-on delay is also dropped by the PlaybackDelay setter.
        /// </summary>
        public void LoadAudioStreamProcessOptionSettings()
        {
            string message = "::LoadAudioStreamProcessOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);
            try
            {
                audioStreamProcess.LoadOptionSettings();
                // The playback delay uses the amplifier power-on delay so that audio is held back
                // until the amplifier is up.
                PlaybackDelay = DataManager.Instance.SettingAmplifierPowerOnDelay;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + ": Error loading option settings: " + ex.ToString());
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected override void InitializeProperties()
        {
            string message = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // Reset here together with the tracking fields, so each initialisation starts with no
            // fast start, an empty endpoint list, Stopped as the previous state and no pending
            // status query.
            FastStart = false;
            //initialize custom properties
            audioStreamEndpoints = new List<string>();

            // Starting from Stopped means the first playback start is treated as a start from
            // Stopped and sets getStatus.
            lastAudioState = AudioStateType.Stopped;
            getStatus = false;

            // The network stream device must exist and be subscribed before StreamPort is
            // assigned. The port setter does nothing while that device is null, and the RemotePort
            // handler seeds the endpoint list.
            networkStreamInterfaceDevice = new NetworkStreamInterfaceDevice();
            networkStreamInterfaceDevice.PropertyChanged += new PropertyChangedEventHandler(networkStreamInterfaceDevice_PropertyChanged);

            StreamPort = DEFAULT_RTP_STREAMING_PORT;

            // The same three subscriptions are repeated in FromHashtable. A handler added here
            // must also be added there, or it is lost after a hashtable restore.
            audioStreamProcess = new AudioStreamProcess();
            audioStreamProcess.PropertyChanged += new PropertyChangedEventHandler(audioStreamProcess_PropertyChanged);
            audioStreamProcess.SendAudioPacket += new SendAudioPacketHandler(audioStreamProcess_SendAudioPacket);
            audioStreamProcess.AudioStreamProcessError += new AudioStreamProcessErrorHandler(audioStreamProcess_AudioStreamProcessError);

            // The base initialisation runs after this class's members are created. Inherited
            // values set below override any defaults the base assigns.
            base.InitializeProperties();

            //initialize inherited properties
            GainMinimum = GAIN_MINIMUM;
            Username = "telvotec";
            Password = "DEVICE_PASSWORD_PLACEHOLDER";

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Only Repeat gets extra handling. The null check covers notifications raised before the
        /// process exists or after Dispose has set it to null.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            switch(propertyName)
            {
                // Keeps the stream process's Repeat in step with the device's inherited Repeat
                // property.
                case "Repeat":
                    if (audioStreamProcess != null)
                    {
                        audioStreamProcess.Repeat = Repeat;
                    }
                    break;
            }            
        }

        protected override void OpenConnection()
        {
            string message = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            try
            {
                // Order matters here. The control connection opens first, then the stream socket
                // is pointed at the same remote address, and only then does the audio thread
                // start.
                base.OpenConnection();

                networkStreamInterfaceDevice.RemoteIpAddress = RemoteIpAddress;
                networkStreamInterfaceDevice.Connect();

                // Copied from the device each time a connection opens, before the process thread
                // starts.
                audioStreamProcess.EndpointDescription = EndpointDescription;
                audioStreamProcess.StartThread();
            }
            catch (Exception ex)
            {
                networkStreamInterfaceDevice.Close(ex.Message);
                audioStreamProcess.Stop();
                throw ex;
            }
        }

        protected override void CloseConnection(string reason)
        {
            string message = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // After disposal the members may already be null or disposed, so nothing is closed
            // twice.
            if (Disposed)
            {
                return;
            }

            // Audio is closed before its socket, and both are closed before the base connection,
            // so no packet is sent on a closed socket.
            if (audioStreamProcess != null)
            {
                audioStreamProcess.Close();
            }

            if (networkStreamInterfaceDevice != null)
            {
                networkStreamInterfaceDevice.Close(reason);
            }

            base.CloseConnection(reason);
        }

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string message = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // Custom commands are handled here and all other command types go to the base. An
            // exception while handling a custom command is logged and not passed to the caller.
            if (command is BarixCustomCommand)
            {
                BarixCustomCommand barixCommand = command as BarixCustomCommand;

                if (barixCommand == null)
                {
                    throw new Exception(className + message + ": barixCommand == null");
                }

                try
                {
                    OnDeviceMessageReceived(barixCommand);

                    // User-issued custom commands are reported through OnDeviceMessageReceived
                    // only. Other custom commands are checked for errors.
                    if (barixCommand.IsUserCommand)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MEASURE, className + message + ": custom command response received.");
                        return;
                    }
                    processReceivedMessage(barixCommand);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + ": Exception caught - " + ex.ToString());
                }
            }
            else
            {
                base.ProcessReceivedMessage(command);
            }
        }

        protected override void ProcessReceivedMessage(MassNotificationCommand command)
        {
            string message = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // A reply whose Response is not a MassNotificationResponse is logged together with the
            // command text and dropped, and nothing else is updated.
            MassNotificationResponse massNotificationResponse = command.Response as MassNotificationResponse;

            if (massNotificationResponse == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, EndpointDescription + ": massNotificationResponse == null, Command: " + command.Message);
                return;
            }

            // NAK responses are handed to the base without any command-specific parsing.
            if (massNotificationResponse.IsNak)
            {
                base.ProcessReceivedMessage(command);
                return;
            }

            // Three command codes are handled here. Every other code, including the configuration
            // replies, goes to the base.
            switch (massNotificationResponse.CommandCode)
            {
                case (byte)MassNotificationCommandCodeType.GetNetworkConfiguration:
                    MassNotificationLibrary.Protocol.Telvotec.Responses.GetNetworkConfiguration configuration = new MassNotificationLibrary.Protocol.Telvotec.Responses.GetNetworkConfiguration(massNotificationResponse);
                    if (configuration != null)
                    {
                        string macAddress = string.Empty;
                        // Builds a colon-separated hex MAC. For example, bytes 00 1A 2B give
                        // "00:1A:2B:", and the trailing colon is removed below. An empty address
                        // stays an empty string.
                        foreach (byte segment in configuration.MacAddress)
                        {
                            // The X02 format writes each byte as two upper-case hex digits, so 10
                            // becomes "0A".
                            macAddress += segment.ToString("X02") + ":";
                        }

                        if (macAddress.Contains(":"))
                        {
                            macAddress = macAddress.Remove(macAddress.LastIndexOf(':'));
                        }

                        MacAddress = macAddress;

                        // Any reply with DHCP disabled is recorded as a static configuration.
                        if (configuration.DhcpEnabled)
                        {
                            DhcpConfiguration = AddressConfigurationType.DHCP;
                        }
                        else
                        {
                            DhcpConfiguration = AddressConfigurationType.Static;
                        }
                        // The address, mask and gateway are stored as their ToString forms.
                        InternalIpAddress = configuration.IpAddress.ToString();
                        SubnetMask = configuration.SubnetMask.ToString();
                        IpGatewayAddress = configuration.IpGatewayAddress.ToString();

                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.MEASURE, className + message + ": " + configuration.IpAddress.ToString() + "," + configuration.SubnetMask.ToString() + "," + configuration.IpGatewayAddress.ToString() + "," + macAddress);
                    }
                    break;
                case (byte)MassNotificationCommandCodeType.GetAudioStreamEndpoints:
                    // The typed reply is parsed from the raw response.
                    MassNotificationLibrary.Protocol.Telvotec.Responses.GetAudioStreamEndpoints getAudioStreamsResponse = new MassNotificationLibrary.Protocol.Telvotec.Responses.GetAudioStreamEndpoints(massNotificationResponse);
                    if(getAudioStreamsResponse == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + ": getAudioStreamEndpoints == null");
                        return;
                    }

                    // The endpoint list is replaced by a new instance, filled before it replaces
                    // the old one: a ReadOnlyCollection handed out earlier keeps the old contents,
                    // and one handed out meanwhile (the group enumerates it) is never filled under it.
                    List<string> endpoints = new List<string>();

                    foreach (NetworkDeviceEndPoint endpoint in getAudioStreamsResponse.AudioStreamEndpoints)
                    {                        
                        endpoints.Add(endpoint.ToString());
                    }
                    audioStreamEndpoints = endpoints;

                    // Raised only after the new list is in place, so handlers that read
                    // StreamSources see the unit's reported endpoints.
                    OnPropertyChanged("StreamSources");
                    break;
                case (byte)MassNotificationCommandCodeType.SetAudioStreamSources:
                    // The list is emptied before the cast is checked. If the command is not a
                    // SetAudioStreamEndpoints, StreamSources stays empty and no change
                    // notification is raised.
                    audioStreamEndpoints = new List<string>();

                    // For a set command, the stored list is taken from the command that was sent,
                    // because the device reply does not carry the endpoints.
                    MassNotificationLibrary.Protocol.Telvotec.Commands.SetAudioStreamEndpoints setAudioStreamsResponse = command as MassNotificationLibrary.Protocol.Telvotec.Commands.SetAudioStreamEndpoints;

                    if (setAudioStreamsResponse == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + ": setAudioStreamEndpoints == null");
                        return;
                    }

                    List<string> sentEndpoints = new List<string>();

                    foreach (NetworkDeviceEndPoint endpoint in setAudioStreamsResponse.AudioStreamEndpoints)
                    {
                        sentEndpoints.Add(endpoint.ToString());
                    }
                    audioStreamEndpoints = sentEndpoints;

                    // From here on, StreamSources holds what was sent. SetAudioStreamEndpoints
                    // compares against this list.
                    OnPropertyChanged("StreamSources");
                    break;
                default:
                    base.ProcessReceivedMessage(command);
                    break;
            }
            
        }

        internal override void ProcessGetConfigurationResponse(MassNotificationLibrary.Protocol.Telvotec.Responses.GetConfiguration getConfiguration)
        {
            string message = "::ProcessGetConfigurationResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            base.ProcessGetConfigurationResponse(getConfiguration);

            // Stream endpoints are only queried on firmware from 1.6 on, or on a 1.x build 5 with
            // a nonzero revision. With a debugger attached the query is always sent, whatever the
            // version.
            if (Major > 1 ||
                    (Major == 1 && Minor >= 6) ||
                    (Major == 1 && Build == 5 && Revision > 0) ||
                    Debugger.IsAttached)
            {
                // Examples for the test above: 2.0 and 1.6 query the unit, and so does 1.5 build 5
                // revision 1. 1.5 build 5 revision 0 and 1.5 build 6 do not, unless a debugger is
                // attached.
                QueryAudioStreamEndpoints();
            }
        }

        /// <summary>
        /// Only queues the request. The reply arrives through ProcessReceivedMessage, where the
        /// GetAudioStreamEndpoints case replaces StreamSources and raises its change. Failures
        /// while building or queueing the command are logged as warnings and not rethrown.
        /// </summary>
        public void QueryAudioStreamEndpoints()
        {
            string message = "::QueryAudioStreamEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            try
            {
                // Endpoints are always queried for network interface index 0.
                MassNotificationLibrary.Protocol.Telvotec.Commands.GetAudioStreamEndpoints getAudioStreamEndpoints = new MassNotificationLibrary.Protocol.Telvotec.Commands.GetAudioStreamEndpoints(0);
                AddCommandToTransmitQueue(getAudioStreamEndpoints);                
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + message + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Inside this method the parameter hides the field of the same name, so
        /// audioStreamEndpoints means the caller's list and StreamSources means the stored one. The
        /// stored list does not change here.
        /// </summary>
        public void SetAudioStreamEndpoints(ReadOnlyCollection<string> audioStreamEndpoints, int nicIndex = 0)
        {
            string message = "::SetAudioStreamEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // This test only rejects a version when major, minor and build are all at or below 1,
            // 5 and 6. It does not mirror the test in ProcessGetConfigurationResponse, so the two
            // firmware gates can disagree.
            if ((Major <= 1 && Minor <= 5 && Build <= 6))
            {
                // Examples: 1.5.6 and 1.4.2 are rejected. 1.4.7 passes because its build is above
                // 6, 1.6.0 passes because its minor is above 5, and 2.0.0 passes because its major
                // is above 1.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + message + ": not supported by this firmware version");
                return;
            }

            /// Check if sources need to be updated.
            bool sourcesChanged = false;
            // The command is sent only when the new list differs from StreamSources in count or in
            // any entry, compared by position. An equal list returns without transmitting.
            if (audioStreamEndpoints.Count != StreamSources.Count)
            {
                sourcesChanged = true;
            }
            else
            {
                for (int i = 0; i < audioStreamEndpoints.Count; i++)
                {
                    // String comparison with != is ordinal and case-sensitive, so URLs that differ
                    // only in letter case count as a change.
                    if (audioStreamEndpoints[i] != StreamSources[i])
                    {
                        sourcesChanged = true;
                        break;
                    }
                }
            }

            if (!sourcesChanged)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.MEASURE, className + message + ": StreamSources not modified");
                return;
            }

            // The nicIndex parameter is not passed on; the command is always built with index 0.
            MassNotificationLibrary.Protocol.Telvotec.Commands.SetAudioStreamEndpoints audioStreams = new MassNotificationLibrary.Protocol.Telvotec.Commands.SetAudioStreamEndpoints(audioStreamEndpoints, 0);
            // StreamSources is updated only when this command comes back through
            // ProcessReceivedMessage. Until then, calling again with the same list queues the
            // command again.
            AddCommandToTransmitQueue(audioStreams);                
        }

        /// <summary>
        /// Its signature matches ElapsedEventHandler, so it can be attached to a timer's Elapsed
        /// event. With no subscribers the null check makes it do nothing.
        /// </summary>
        protected void OnResetTimerEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            string message = "::OnResetTimerEvent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (ResetTimerEvent != null)
            {
                ResetTimerEvent(sender, e);
            }
        }

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            string message = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            base.OnPropertyChanged(sender, propertyName);

            // After startup completes, a Repeat flag restored into the stream process is copied
            // back to the device. Through OnPropertyChanged("Repeat") it is then pushed to the
            // process again.
            if (propertyName == "StartupComplete" && audioStreamProcess != null && audioStreamProcess.Repeat)
            {
                Repeat = true;
            }
        }

        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            string message = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (!base.Equals(a, b))
            {
                return false;
            }

            TelvotecMassNotificationStreamerIoDevice first = a as TelvotecMassNotificationStreamerIoDevice;
            TelvotecMassNotificationStreamerIoDevice second = b as TelvotecMassNotificationStreamerIoDevice;

            // Beyond the base comparison, both objects must be of this type; no streamer-specific
            // fields are compared.
            if (first == null || second == null)
            {
                return false;
            }

            return true;
        }
                
        /// <summary>
        /// Only the AudioStreamProcess element is handled here, and it is read into the current
        /// process instance. FromHashtable builds a new instance instead.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string message = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            string value = string.Empty;

            switch(reader.Name)
            {
                case "AudioStreamProcess":
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.INFORMATIONAL, className + message + ": " + reader.Name);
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

        protected override void ToHashtable(Hashtable hashtable)
        {
            string message = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            base.ToHashtable(hashtable);

            if (audioStreamProcess != null)
            {
                // Entries are keyed by runtime type name, and these names must match the cases in
                // FromHashtable. A hashtable that already holds the key makes Add throw.
                hashtable.Add(audioStreamProcess.GetType().Name, audioStreamProcess.ToHashtable());
            }

            if (networkStreamInterfaceDevice != null)
            {
                hashtable.Add(networkStreamInterfaceDevice.GetType().Name, networkStreamInterfaceDevice.ToHashtable());
            }
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string message = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            string key = (string)entry.Key;

            // The keys must equal the GetType().Name values that ToHashtable writes. They match
            // only while the runtime types are exactly AudioStreamProcess and
            // NetworkStreamInterfaceDevice.
            switch (key)
            {
                case "AudioStreamProcess":
                    // Restoring from the hashtable replaces the process with a new instance and
                    // rewires all three event handlers. Without this, events from the new instance
                    // would not reach this device.
                    if (audioStreamProcess != null)
                    {
                        // The old instance is disposed before the new one is created, so only one
                        // process is left attached to this device.
                        audioStreamProcess.Dispose();
                        audioStreamProcess = null;
                    }
                    audioStreamProcess = new AudioStreamProcess();
                    audioStreamProcess.PropertyChanged += new PropertyChangedEventHandler(audioStreamProcess_PropertyChanged);
                    audioStreamProcess.SendAudioPacket += new SendAudioPacketHandler(audioStreamProcess_SendAudioPacket);
                    audioStreamProcess.AudioStreamProcessError += new AudioStreamProcessErrorHandler(audioStreamProcess_AudioStreamProcessError);

                    audioStreamProcess.FromHashtable((Hashtable)entry.Value);

                    break;
                case "NetworkStreamInterfaceDevice":
                    if (networkStreamInterfaceDevice != null)
                    {
                        networkStreamInterfaceDevice.Dispose();
                        networkStreamInterfaceDevice = null;
                    }
                    // The replacement socket device is subscribed again so that port and
                    // statistics changes are still forwarded.
                    networkStreamInterfaceDevice = new NetworkStreamInterfaceDevice();
                    networkStreamInterfaceDevice.PropertyChanged += new PropertyChangedEventHandler(networkStreamInterfaceDevice_PropertyChanged);

                    // The new socket device starts bare. Its remote address comes from the
                    // hashtable contents or from the next OpenConnection.
                    networkStreamInterfaceDevice.FromHashtable((Hashtable)entry.Value);
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }        

        #endregion Protected Methods

        #region Private Methods

        private void audioStreamProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string message = "::audioStreamProcess_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            // A notification without a property name is logged and not forwarded.
            if (e == null || string.IsNullOrEmpty(e.PropertyName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + message);
                return;
            }

            switch(e.PropertyName)
            {
                case "AudioStreamState":
                    {
                        DateTime now = DateTime.Now;
                        long ticks = now.Ticks;
                        // Stopping clears the playback status to empty file info with 0 percent
                        // and 0 duration. Paused leaves both the status and the statistics source
                        // unchanged.
                        if (audioStreamProcess.AudioStreamState == AudioStateType.Stopped)
                        {
                            AudioFilePlaybackStatus = new AudioFilePlaybackStatusType(new AudioFileInfoType(String.Empty, String.Empty, String.Empty), 0, 0);
                        }
                        else if (audioStreamProcess.AudioStreamState != AudioStateType.Paused)
                        {
                            // Set for every state other than Stopped and Paused, using the
                            // process's AudioStreamProperties text as the source label.
                            AudioPlaybackStatisticsSource = audioStreamProcess.AudioStreamProperties.ToString();
                            // A status refresh is requested only when playback starts from
                            // Stopped. It is not requested on resume from Paused.
                            if (lastAudioState == AudioStateType.Stopped)
                            {
                                getStatus = true;
                            }
                        }
                        // Updated on every state change, Paused included. So Stopped to Playing
                        // sets getStatus, while Playing to Paused to Playing does not.
                        lastAudioState = audioStreamProcess.AudioStreamState;
                        break;
                    }
                case "Repeat":
                    {
                        // A Repeat change is forwarded through the sender overload and returns
                        // early, so the plain OnPropertyChanged below is not raised twice for it.
                        OnPropertyChanged(sender, e.PropertyName);  //sends up the event
                        return;
                    }
                case "AudioStreamProperties":
                    {
                        string fileName = String.Empty;
                        // A missing file or an empty path leaves the reported file name empty.
                        if (File.Exists(AudioFilePath))
                        {
                            fileName = Path.GetFileName(AudioFilePath);
                        }

                        // Progress is divided by Duration*10, so Progress is taken in milliseconds
                        // and Duration in seconds. Example: Duration 120 s, Progress 60000 ms
                        // gives 60000 / 1200 = 50, plus 0.5 rounds to 50 percent. A zero Duration
                        // divides by zero and yields infinity or NaN before the int cast.
                        int percentComplete = (int)((AudioStreamProperties.Progress / (1000.0 / 100.0 * AudioStreamProperties.Duration)) + 0.5);

                        // The duration is truncated by the int cast, so 90.7 s is reported as 90.
                        // The first and third file-info fields are always empty here.
                        AudioFilePlaybackStatus = new AudioFilePlaybackStatusType(new AudioFileInfoType("",fileName, ""), percentComplete, (int)AudioStreamProperties.Duration);
                        break;
                    }
            }

            // Every named change except Repeat reaches this point, so subscribers of this device
            // see the process's property names unchanged.
            OnPropertyChanged(e.PropertyName);
        }

        private void audioStreamProcess_SendAudioPacket(byte[] dataToSend, int dataLength)
        {
            string message = "::audioStreamProcess_SendAudioPacket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            int qtyBytesSent = 0;
            try
            {
                qtyBytesSent = Send(dataToSend, dataLength);
                // getStatus is set on the first transition out of Stopped. The status query then
                // runs once, after the first packet has been sent successfully, and not before.
                if(getStatus)
                {
                    getStatus = false;
                    QueryStatus();
                }
            }
            catch (SocketException)
            {
                // A socket error stops only the process thread, where the zero-byte path calls
                // Stop. The return skips the byte-count check below.
                audioStreamProcess.StopThread();
                string e = "SocketException occurred during socket write.";
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + ": " + e);

                // A null name is passed on. By the INotifyPropertyChanged convention, a null name
                // signals that any property may have changed.
                OnPropertyChanged(null);
                return;
            }

            // A send that reports zero bytes, or fewer, stops playback. No exception is raised.
            if (qtyBytesSent <= 0)
            {
                string e = ": No bytes sent during socket write";
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EXCEPTION, className + message + e);
                audioStreamProcess.Stop();
            }
        }

        private void audioStreamProcess_AudioStreamProcessError(Exception e)
        {
            string messageOut = "::audioStreamProcess_AudioStreamProcessError";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + messageOut);

            // Any other exception type gets only the entry trace.
            if (e is NAudio.MmException)
            {
                string compressionType = "unknown";
                if (MicrophoneDeviceManager.Instance.MicrophoneAcquired != null)
                {
                    compressionType = MicrophoneDeviceManager.Instance.MicrophoneAcquired.CompressionType.ToString();
                }
            }
        }
                
        /// <summary>
        /// Differs from the override above only by letter case. It changes no state and only logs
        /// custom-command replies that report an error.
        /// </summary>
        private void processReceivedMessage(BarixCustomCommand command)
        {
            string message = "::processReceivedMessage(BarixCustomCommand)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + message + ": command == null");
                return;
            }

            if (command.Error)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + message + ": " + RemoteIpAddress + ": " + "command error: " + command.Message);
            }
        }

        private void networkStreamInterfaceDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string message = "::networkStreamInterfaceDevice_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.INFORMATIONAL, className + message);

            if(e == null)
            {
                return;
            }

            switch(e.PropertyName)
            {
                case "RemotePort":
                    // The handler can run while InitializeProperties assigns StreamPort, so the
                    // list is created here if it does not exist yet. A filled list is copied and
                    // the copy replaces it, as in the GetAudioStreamSources reply, so a group that
                    // enumerates StreamSources meanwhile is not changed under it.
                    List<string> portEndpoints = audioStreamEndpoints == null ? new List<string>() : new List<string>(audioStreamEndpoints);

                    string endpointDescription = "255.255.255.255:" + StreamPort.ToString();
                    if (portEndpoints.Count <= 0)
                    {
                        portEndpoints.Add(endpointDescription);
                    }
                    else
                    {
                        portEndpoints[0] = endpointDescription;
                    }
                    // No StreamSources change notification is raised for this update, unlike the
                    // reply-driven updates in ProcessReceivedMessage.
                    audioStreamEndpoints = portEndpoints;
                    break;
                case "DataStats":
                    // Re-raised under this device's property name, so subscribers of this device
                    // see socket statistics change without listening to the socket device.
                    OnPropertyChanged(@"StreamDataStats");
                    break;
            }            
        }

        #endregion Private Methods
    }
}
