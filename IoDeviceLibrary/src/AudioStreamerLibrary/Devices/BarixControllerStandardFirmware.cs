/*
 * Drives a Barix audio device that runs standard firmware by turning property assignments and
 * method calls into Barix commands, which are queued with AddCommandToTransmitQueue. Most commands
 * are queued only while ExstreamerFirmware is Standard_Firmware. Within this class, that value is
 * set only when a Discover response reports a firmware version and a type other than the three
 * named ones. Device replies come back through ProcessReceivedMessage, which routes them to two
 * private handlers that update the cached tone, feedback and volume fields and raise
 * property-change notifications. Unsolicited program-feedback lines arrive through
 * ProcessUnsolicitedResponse. InitializeProperties sets defaults, and StartupQuery resets the
 * caches and asks for the volume, whose reply marks startup complete.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using NAudio.Telvotec.Devices;

using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Commands;
using AudioStreamerLibrary.Protocol.Barix.Responses;
using AudioStreamerLibrary.Protocol.Barix.Standard.Commands;
using AudioStreamerLibrary.Protocol.Barix.Standard.Responses;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// XML-serialized controller whose root element name matches className; InitializeProperties
    /// stores that same string as ReadXmlEndElementName. Public setters queue commands and leave
    /// most cached state unchanged, while the response handlers write the backing fields directly.
    /// Code that runs during response processing must therefore assign the fields and not the
    /// properties, or it would send a new command back to the device.
    /// </summary>
    [XmlRoot("BarixStandardFirmwareController")]
    internal sealed class BarixControllerStandardFirmware : BarixControlDevice, IBarixControllerStandardFirmware
    {
        /// <summary>
        /// Used as the prefix of every trace message in this class and as the XML end element name
        /// assigned in InitializeProperties.
        /// </summary>
        internal const String className = "BarixStandardFirmwareController";

        /// <summary>
        /// Assigned to DeviceDescription after base.InitializeProperties, so it replaces any
        /// description the base sets.
        /// </summary>
        public const String DEFAULT_DEVICE_DESCRIPTION = "Barix Standard Firmware Audio Control Device";
        /// <summary>
        /// Barix volume step used at initialization; the matching percentage is this step count
        /// times BARIX_PERCENT_INCREMENTS_PER_STEP.
        /// </summary>
        private const int DEFAULT_BARIX_VOLUME = 15;
        private const int DEFAULT_VOLUME_LIMIT = 100;
        private const int BARIX_BOOT_TIME = 10000; // milliseconds
        /// <summary>
        /// Assigned to StatusTimerInterval before base.InitializeProperties runs, so the base
        /// initialization already sees this interval.
        /// </summary>
        private const double DEFAULT_STATUS_TIMER_INTERVAL = 5000.0; // milliseconds

        /// <summary>
        /// Each tone group below gives a default, which InitializeProperties and StartupQuery write
        /// into the cache, and public bounds for callers. The setters in this class pass values to
        /// the device commands without comparing them to these bounds.
        /// </summary>
        private const int BALANCE_DEFAULT = 0;
        public const int BALANCE_MAXIMUM = 10;
        public const int BALANCE_MINIMUM = -10;
        private const string BALANCE_UNITS = "";

        private const int BASS_DEFAULT = 0;
        public const int BASS_MAXIMUM = 10;  // BASS range is -10 to 10
        public const int BASS_MINIMUM = -10;
        private const string BASS_UNITS = "";

        private const int LOUDNESS_DEFAULT = 0;
        public const int LOUDNESS_MAXIMUM = 20;
        public const int LOUDNESS_MINIMUM = 0;
        private const string LOUDNESS_UNITS = "";

        private const int PITCH_DEFAULT = 0;
        public const int PITCH_MAXIMUM = 100;  // PITCH range is -70 to 100
        public const int PITCH_MINIMUM = -70;
        private const string PITCH_UNITS = "";

        private const int TREBLE_DEFAULT = 0;
        public const int TREBLE_MAXIMUM = 10;  // TREBLE range is -10 to 10
        public const int TREBLE_MINIMUM = -10;
        private const string TREBLE_UNITS = "";

        #region Constructors

        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs in order to create the
        /// object during deserialization; it only traces.
        /// </summary>
        public BarixControllerStandardFirmware()
        {
            String methodName = "::BarixStandardFirmwareController()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
        }

        /// <summary>
        /// Hands the owning audio controller to the base class; property defaults are set later by
        /// InitializeProperties, not here.
        /// </summary>
        public BarixControllerStandardFirmware(IAudioControllerDevice audioController) : base(audioController)
        {
            String methodName = "::BarixStandardFirmwareController(IAudioControllerDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
        }

        #endregion

        #region Indexers
        #endregion

        #region Destructors
        #endregion

        #region Fields

        // Used to track changes in device property values.

        private int balance;      // device property
        /// <summary>
        /// The cached fields are written directly by the response handlers and by StartupQuery.
        /// Writing them there avoids the public setters, which would queue a command instead of
        /// recording state.
        /// </summary>
        private int bass;         // device property
        /// <summary>
        /// Latest program-feedback byte count, from either an unsolicited BYTE line or a
        /// FEEDBACK_IN_BYTES_ACK reply.
        /// </summary>
        private int feedbackInBytes; // device property
        /// <summary>
        /// Baseline byte count that FeedbackInBytesDelta subtracts. It is taken from the first
        /// unsolicited BYTE report that arrives while the baseline is still zero, or from the
        /// current count in resetFeedback.
        /// </summary>
        private int feedbackInBytesDelta; // device property
        private int feedbackInSeconds; // device property
        /// <summary>
        /// Starts true. setFeedback updates it as soon as the commands are queued, and the
        /// PrgFeedback response handlers set it again when replies arrive.
        /// </summary>
        private bool feedback;    // device property
        /// <summary>
        /// On/off loudness flag, changed only by LoudnessOn and LoudnessOff replies; loudnessLevel
        /// holds the separate numeric level.
        /// </summary>
        private bool loudness;    // device property
        private int loudnessLevel; // device property
        private int pitch;        // device property
        /// <summary>
        /// Changed only by a RANDOM_ACK reply handled in the GetDynFile switch.
        /// </summary>
        private bool random;      // device property
        /// <summary>
        /// Changed by RepeatResponse replies, either to a Repeat command or to a REPEAT_ACK query.
        /// </summary>
        private AudioStreamerLibrary.Protocol.Barix.RepeatState repeat; // device property
        private int treble;       // device property

        #endregion

        #region Properties

        [XmlIgnore]
        internal override int Volume
        {
            get
            {
                return base.Volume;
            }
            set
            {
                // base.Volume is not changed here. It follows the reply to the queued Volume
                // command, so reading Volume right after setting it still returns the old level
                // until that reply is processed.
                if (base.Volume != value)
                {
                    setVolume(value);
                }
                // If the volume is the same, there's nothing to do.  The Barix volume
                // doesn't get queried that often but if you do, then the updated volume
                // is returned in the response and the volume is automatically updated
                // during response processing.  This also means the that Volume property
                // can't be called from within the response processing routine because
                // doing so would cause the device to reset itself to whatever it was
                // when this routine was called.
            }
        }

        [XmlIgnore]
        public override double VolumePercentage
        {
            get
            {
                return base.VolumePercentage;
            }
            set
            {
                // VolumePercentage is assumed to be in range [ 0, VolumeLimitPercentage ].
                // If not, clamp VolumePercentage to that range.
                if (value > VolumePercentageLimit)
                {
                    // The upper clamp uses VolumePercentageLimit only. A negative value passes
                    // through to setVolumePercentage, which throws ArgumentOutOfRangeException, as
                    // it also does for any value above 100.
                    value = VolumePercentageLimit;
                }
                // VolumePercentage is assumed to be in range [ 0, 100 ], but
                // actual volume setting is in range [ 0, VOLUME_MAXIMUM ].
                if (base.VolumePercentage != value)
                {
                    // setVolumePercentage snaps the value to a whole Barix step and may find no
                    // change to make even though the two doubles differ here.
                    setVolumePercentage(value);
                }
                // If the volumePercentage is the same, there's nothing to do.  The Barix volume
                // doesn't get queried that often but if you do, then the updated volume
                // is returned in the response and the volume is automatically updated
                // during response processing.  This also means the that VolumePercentage property
                // can't be called from within the response processing routine because
                // doing so would cause the device to reset itself to whatever it was
                // when this routine was called.
            }
        }

        [XmlIgnore]
        public override bool Mute
        {
            get
            {
                return base.Mute;
            }
            set
            {
                // setMute changes base.Mute at once and queues the same parameterless Mute command
                // for both true and false.
                if (base.Mute != value)
                {
                    setMute(value);
                }
            }
        }

        [XmlIgnore]
        public int Balance
        {
            get
            {
                return balance;
            }
            set
            {
                if (balance != value)
                {
                    // No notification is raised here; the Balance notification comes from the
                    // handler when a BalanceResponse with a different value arrives.
                    setBalance(value);
                }
                // If the balance is the same, there's nothing to do.  The Barix balance
                // doesn't get queried that often but if you do, then the updated balance
                // is returned in the response and the balance is automatically updated
                // during response processing.  This also means the that Balance property
                // can't be called from within the response processing routine because
                // doing so would cause the device to reset itself to whatever it was
                // when this routine was called.
            }
        }

        [XmlIgnore]
        public int Bass
        {
            get
            {
                return bass;
            }
            set
            {
                if (bass != value)
                {
                    setBass(value);
                    // The notification is raised when the request is queued, while bass itself
                    // changes only when the BassResponse is processed. A listener that reads Bass
                    // in this event still sees the previous value.
                    OnPropertyChanged("Bass");
                }
            }
        }

        [XmlIgnore]
        public int FeedbackInBytes
        {
            get
            {
                return feedbackInBytes;
            }
            // Raises a notification only on a real change, so repeated feedback lines with the
            // same count stay silent.
            private set
            {
                if (feedbackInBytes != value)
                {
                    feedbackInBytes = value;
                    OnPropertyChanged("FeedbackInBytes");
                }
            }
        }

        [XmlIgnore]
        public int FeedbackInBytesDelta
        {
            get
            {
                // Bytes reported since the baseline in the feedbackInBytesDelta field. For
                // example, a baseline of 4000 and a current count of 6500 give 2500.
                return FeedbackInBytes - feedbackInBytesDelta;
            }
            private set
            {
                if (feedbackInBytesDelta != value)
                {
                    feedbackInBytesDelta = value;
                    OnPropertyChanged("FeedbackInBytesDelta");
                }
            }
        }

        /// <summary>
        /// Written from unsolicited SEC lines and FEEDBACK_IN_SECONDS_ACK replies.
        /// </summary>
        [XmlIgnore]
        public int FeedbackInSeconds
        {
            get
            {
                return feedbackInSeconds;
            }
            private set
            {
                if (feedbackInSeconds != value)
                {
                    feedbackInSeconds = value;
                    OnPropertyChanged("FeedbackInSeconds");
                }
            }
        }

        [XmlIgnore]
        public bool Feedback
        {
            get
            {
                return feedback;
            }
            set
            {
                if (feedback != value)
                {
                    // When the firmware is not Standard_Firmware, setFeedback returns without
                    // sending or changing feedback, but the notification below is still raised.
                    setFeedback(value);
                    OnPropertyChanged("Feedback");
                }
            }
        }

        [XmlIgnore]
        public bool Loudness
        {
            get
            {
                return loudness;
            }
            set
            {
                if (loudness != value)
                {
                    // loudness is not changed here; the LoudnessOn or LoudnessOff reply flips it
                    // and raises its own notification as well.
                    setLoudness(value);
                    OnPropertyChanged("Loudness");
                }
            }
        }

        [XmlIgnore]
        public int LoudnessLevel
        {
            get
            {
                return loudnessLevel;
            }
            set
            {
                if (loudnessLevel != value)
                {
                    // Sends a Loudness command with the numeric level. The LoudnessResponse then
                    // updates loudnessLevel, not the on/off loudness flag.
                    setLoudnessLevel(value);
                    OnPropertyChanged("LoudnessLevel");
                }
            }
        }

        [XmlIgnore]
        public int Pitch
        {
            get
            {
                return pitch;
            }
            set
            {
                if (pitch != value)
                {
                    // The value is sent as given; PITCH_MINIMUM and PITCH_MAXIMUM are not applied
                    // here.
                    setPitch(value);
                    OnPropertyChanged("Pitch");
                }
            }
        }

        /// <summary>
        /// Reflects only the last RANDOM_ACK reply; assigning this property sends nothing.
        /// </summary>
        [XmlIgnore]
        public bool Random
        {
            get
            {
                return random;
            }
            set
            {
            }
        }

        [XmlIgnore]
        public RepeatState Repeat
        {
            get
            {
                return repeat;
            }
            set
            {
                if (repeat != value)
                {
                    // setRepeat throws NotImplementedException for any RepeatState other than off,
                    // song or playlist, and the notification below is then skipped.
                    setRepeat(value);
                    OnPropertyChanged("Repeat");
                }
            }
        }

        [XmlIgnore]
        public int Treble
        {
            get
            {
                return treble;
            }
            set
            {
                if (treble != value)
                {
                    // As with Bass, the notification comes before the device reply, so treble
                    // still holds the old value when listeners are called.
                    setTreble(value);
                    OnPropertyChanged("Treble");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Queues Play only once discovery has set Standard_Firmware; otherwise it logs a warning
        /// and returns. The reply is checked for ACK or OK in the standard-command handler, where a
        /// failure is only traced.
        /// </summary>
        public void Play()
        {
            String methodName = "::Play";
            Debugging.TRACE_EVENT(TraceEventType.Start,
                Debugging.TRACE_EXTERNAL_CALL, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Play();
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Gated on Standard_Firmware like Play; the queued Stop command has no dedicated branch in
        /// either response handler.
        /// </summary>
        public void Stop()
        {
            String methodName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Stop,
                Debugging.TRACE_DLL_EXIT, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Stop();
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Unlike Play and Stop, Pause has no firmware check and is queued whatever
        /// ExstreamerFirmware holds.
        /// </summary>
        public void Pause()
        {
            String methodName = "::Pause";
            Debugging.TRACE_EVENT(TraceEventType.Suspend,
                Debugging.TRACE_DLL_ENTRY, className + methodName);

            BarixCommand barixCommand = new Pause();
            AddCommandToTransmitQueue(barixCommand);
        }

        public override void DeviceReset()
        {
            String methodName = "::DeviceReset";
            Debugging.TRACE_EVENT(TraceEventType.Suspend,
                Debugging.TRACE_DLL_ENTRY, className + methodName);

            BarixCommand barixCommand = new DeviceReset();
            AddCommandToTransmitQueue(barixCommand);
            // The flag is set after queueing and cleared by ProcessReceivedMessage on the next
            // reply to any non-user command. That reply need not be the one for this reset.
            DeviceResetInProgress = true;
        }

        /// <summary>
        /// Gated on Standard_Firmware; the FlushBuf reply is only traced by the standard-command
        /// handler.
        /// </summary>
        public void FlushStreamingBuffer()
        {
            String methodName = "::FlushStreamingBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new FlushBuf();
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Has no firmware gate, so StartupQuery can use it before discovery completes. Its
        /// VolumeResponse reply is what sets StartupComplete.
        /// </summary>
        public override void QueryVolume()
        {
            String methodName = "::QueryVolume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            BarixCommand barixCommand = new GetDynFile( GetDynFile.VOLUME_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// The reply is routed by its BalanceResponse type in the GetDynFile branch, not by the
        /// requested file name.
        /// </summary>
        public void QueryBalance()
        {
            String methodName = "::QueryBalance";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile( GetDynFile.BALANCE_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        public void QueryBass()
        {
            String methodName = "::QueryBass";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile( GetDynFile.BASS_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// The LoudnessResponse reply updates loudnessLevel only; the loudness flag is left as it
        /// is.
        /// </summary>
        public void QueryLoudness()
        {
            String methodName = "::QueryLoudness";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile( GetDynFile.LOUDNESS_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        public void QueryPitch()
        {
            String methodName = "::QueryPitch";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile( GetDynFile.PITCH_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// No response-type branch matches this reply, so it reaches the file-name switch, where
        /// RANDOM_ACK builds a RandomResponse.
        /// </summary>
        public void QueryRandom()
        {
            String methodName = "::QueryRandom";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile( GetDynFile.RANDOM_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Handled like QueryRandom: the REPEAT_ACK file name in the switch builds a RepeatResponse
        /// from the raw reply.
        /// </summary>
        public void QueryRepeat()
        {
            String methodName = "::QueryRepeat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile( GetDynFile.REPEAT_ACK );
            AddCommandToTransmitQueue(barixCommand);
        }

        public void QueryTreble()
        {
            String methodName = "::QueryTreble";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName +
                    ": Command not supported by the following firmware: " +
                    ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new GetDynFile(GetDynFile.TREBLE_ACK);
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Called by the base class to set defaults. The order matters: firmware type and status
        /// interval are set before the base call, and the description, timeout and HTTP client
        /// after it, so those replace the base values.
        /// </summary>
        protected override void InitializeProperties()
        {
            String methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // Every firmware-gated command is refused until a Discover reply raises this to
            // Standard_Firmware.
            ExstreamerFirmware = ExstreamerFirmwareType.Unknown;
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
            // Installs the HTTP client variant for standard firmware.
            BarixHttpClient = new BarixHttpClientStandardFirmware();

            // set default values
            balance = BALANCE_DEFAULT;
            // These go straight to the fields, so no command is queued and no notification is
            // raised while the object is being set up.
            bass = BASS_DEFAULT;
            feedbackInBytes = 0;
            feedbackInBytesDelta = 0;
            feedbackInSeconds = 0;
            feedback = true;
            loudnessLevel = LOUDNESS_DEFAULT;
            pitch = PITCH_DEFAULT;
            random = false;
            repeat = RepeatState.off;
            treble = TREBLE_DEFAULT;

            // Writes through base to skip this class's Volume and VolumePercentage setters, which
            // would queue commands. With 15 steps the percentage becomes 15 times
            // BARIX_PERCENT_INCREMENTS_PER_STEP.
            base.Volume = DEFAULT_BARIX_VOLUME;
            base.VolumePercentage = Volume * BarixStandardCommand.BARIX_PERCENT_INCREMENTS_PER_STEP;
            // The TCP control port here also makes setFeedback choose the TCP feedback commands
            // over the UDP ones.
            RemotePort = BARIX_DEFAULT_TCP_CONTROL_PORT;
            // Same string as the XmlRoot name.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Before the base closes the connection, this discards pending commands and asks the
        /// device to stop program feedback.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            String methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // The queue is cleared first, so no queued command is sent after the close begins.
            ClearTransmitBuffer();
            BarixCommand barixCommand = new PrgFeedbackOff();
            // PrgFeedbackOff is written straight to the socket, bypassing the cleared queue, and
            // only while the socket still reports connected; otherwise the close goes ahead
            // without it.
            if(ControlSocket != null && ControlSocket.Connected)
            {
                ControlSocket.Write(barixCommand.Data, 0, barixCommand.DataLength);
            }
            base.CloseConnection(reason);
        }

        /// <summary>
        /// Runs the base startup queries first, then resets the local caches to defaults and asks
        /// for the volume.
        /// </summary>
        protected override void StartupQuery()
        {
            String methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            base.StartupQuery();

            // set default values for known discrepancies
            balance = BALANCE_DEFAULT;
            // These defaults are written to the fields without notifications. Only volume is
            // queried afterwards, so the other values stay at their defaults until their own
            // queries or commands return.
            bass = BASS_DEFAULT;
            feedbackInBytes = 0;
            feedbackInBytesDelta = 0;
            feedbackInSeconds = 0;
            feedback = true;
            loudnessLevel = LOUDNESS_DEFAULT;
            pitch = PITCH_DEFAULT;
            random = false;
            repeat = RepeatState.off;
            treble = TREBLE_DEFAULT;

            // The reply to this query goes through the GetDynFile VolumeResponse branch, which
            // sets StartupComplete.
            QueryVolume();
        }

        /// <summary>
        /// Consumes one unsolicited line from dataBuffer and returns the number of bytes used, or 0
        /// when none were.
        /// </summary>
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            String methodName = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // Two scans mark one line: first a run of bytes at or above 31 (the text), then a run
            // of bytes at or below 31 (the line ending). Both scans stop at stopIndex.
            int currentIndex = startIndex;

            while (dataBuffer[currentIndex] >= 31 && currentIndex < stopIndex)
            {
                currentIndex++;
            }

            while (dataBuffer[currentIndex] <= 31 && currentIndex < stopIndex)
            {
                currentIndex++;
            }

            // The length covers the text and its trailing control bytes, so the caller can advance
            // past the whole line.
            int responseLength = currentIndex - startIndex;

            if (responseLength <= 0)
                return 0;

            // create a barixResponse from data
            BarixResponse barixResponse = new BarixResponse(dataBuffer, startIndex, responseLength);

            // If the message contains "BYTE", it is a ProgramFeedback in bytes.
            if (barixResponse.Message.Contains("BYTE"))
            {
                // BYTE is tested before SEC, so a message containing both is treated as a byte
                // count.
                FeedbackInBytesResponse feedbackInBytesResponse = new FeedbackInBytesResponse(barixResponse);
                // A zero baseline takes the first report as its start. For example, reports of
                // 1000 then 1500 leave a baseline of 1000 and a FeedbackInBytesDelta of 500. A
                // first report of 0 keeps the baseline at zero, so the next report is captured.
                if (feedbackInBytesDelta == 0)
                {
                    feedbackInBytesDelta = feedbackInBytesResponse.FeedbackInBytes;
                }
                // Goes through the private setter so that a notification is raised only when the
                // count changes.
                FeedbackInBytes = feedbackInBytesResponse.FeedbackInBytes;
            }
            else if (barixResponse.Message.Contains("SEC"))
            {
                FeedbackInSecondsResponse feedbackInSecondsResponse = new FeedbackInSecondsResponse(barixResponse);
                FeedbackInSeconds = feedbackInSecondsResponse.FeedbackInSeconds;
            }
            else
            {
                String debugMessage = ": " + barixResponse.Message;
                Debugging.TRACE_EVENT(TraceEventType.Verbose,
                    Debugging.TRACE_ID, className + methodName + debugMessage);

                // Other lines go to the base handler. Its return value is ignored, and this method
                // still reports its own scanned length.
                base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
            }

            // Returns the scanned length for every message kind, including lines handed to the
            // base.
            return currentIndex - startIndex;
        }

        /// <summary>
        /// Entry point for every reply matched to a queued command. It raises the message event,
        /// filters out non-Barix and user commands, clears the reset flag and then picks the
        /// handler.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            String methodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // Listeners get every reply, including user commands and non-Barix commands that are
            // dropped below.
            OnDeviceMessageReceived(command.Response);

            BarixCommand barixCommand = command as BarixCommand;
            if (barixCommand == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": barixCommand == null");
                return;
            }

            // handle user commands separately from auto commands
            if(command.IsUserCommand)
            {
                // Replies to user commands change no cached state and leave DeviceResetInProgress
                // as it is.
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    Debugging.TRACE_XML, className + methodName + ": custom user command response received.");
                return;
            }

            // Any reply to an internal command counts as the device responding again after a
            // reset.
            DeviceResetInProgress = false;

            // process common commands first
            if (command is BarixStandardCommand)
            {
                // Standard commands are tested first so that they reach the overload that knows
                // their replies; every other BarixCommand goes to the general handler.
                processReceivedMessage(command as BarixStandardCommand);
            }
            else if(command is BarixCommand)
            {
                processReceivedMessage( barixCommand );
            }
            else
            {
                String debugMessage = ": Response not handled: " + command.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
            }
        }

        // BarixCommands
        private void processReceivedMessage( BarixCommand command )
        {
            // Handles replies to general Barix commands: an error leads to a reconnect, and a
            // Discover reply decides the firmware type. Any other command is only traced.
            String methodName = "::processReceivedMessage(BarixCommand)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName );

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": command == null");
                return;
            }

            if (command.Error)
            {
                String debugMessage = ": Error received in response to " +
                    command.Message + " command... Reconnecting.";
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
                // An error reply makes the whole connection reconnect, and the reply is not
                // processed further.
                Reconnect();
                return;
            }

            // Common Command behaviors
            DeviceMessage response = command.Response;

            {
                String debugMessage = ": Response = " + response.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    Debugging.TRACE_EXIT, className + methodName + debugMessage);
            }

            // Discover
            if (command is Protocol.Barix.Commands.Discover)
            {
                // Discovery is replaced only when the reply has the Discover type. Otherwise the
                // previous Discovery stays and is checked below.
                Protocol.Barix.Responses.Discover discover = response as Protocol.Barix.Responses.Discover;
                if (discover != null)
                {
                    Discovery = discover.Discovery;
                }
                else
                {
                    String debugMessage = ": discover == null";
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
                }

                if (Discovery == null || String.IsNullOrEmpty(Discovery.FirmwareVersion) == true)
                {
                    String debugMessage = ": Discovery == null || String.IsNullOrEmpty(Discovery.FirmwareVersion) == true: response = " + response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
                    // Without a firmware version the type is reset to Unknown, so gated commands
                    // are refused, and the pending commands are dropped.
                    ExstreamerFirmware = ExstreamerFirmwareType.Unknown;
                    ClearTransmitBuffer();
                }
                else if (Discovery.FirmwareType == DiscoverType.FIRMWARE_TYPE_BARIX_STREAMING_CLIENT)
                {
                    // These three firmware types are only logged. ExstreamerFirmware keeps its
                    // previous value, so a device earlier marked Standard_Firmware stays marked.
                    String debugMessage = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_BARIX_STREAMING_CLIENT";
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
                }
                else if (Discovery.FirmwareType == DiscoverType.FIRMWARE_TYPE_TELVOTEC_CUSTOM)
                {
                    String debugMessage = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_TELVOTEC_CUSTOM";
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
                }
                else if (Discovery.FirmwareType == DiscoverType.FIRMWARE_TYPE_TELVOTEC_STREAMING_CLIENT)
                {
                    String debugMessage = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_TELVOTEC_STREAMING_CLIENT";
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
                }
                else
                {
                    // standard firmware
                    if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
                    {
                        // The only place in this class that enables the firmware-gated commands.
                        ExstreamerFirmware = ExstreamerFirmwareType.Standard_Firmware;
                    }
                }
                return;
            }

            // unknown response encoding
            {
                String debugMessage = ": Response not handled: " + command.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
            }
        }

        // BarixStandardCommands
		private void processReceivedMessage(BarixStandardCommand command)
		{
            // Handles replies to standard-firmware commands. It first checks the BarixCommand_c
            // family, then GetDynFile queries, then the individual setting commands, and in each
            // case copies the reply into the cached fields.
            String methodName = "::processReceivedMessage(BarixStandardCommand)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName );

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": command == null");
                return;
            }

			// Each branch below returns, so a command matches at most one of them; anything in
			// this family that matches none is traced as not handled.
			if ( command as BarixCommand_c != null )
			{
				if ( command as Play != null )
				{
					// A reply containing neither ACK nor OK is only traced; no retry or state
					// change follows.
					if (!(command.Response.Message.Contains(DeviceMessage.ACK) ||
						command.Response.Message.Contains(DeviceMessage.OK)))
					{
                        String debugMessage = ": Play command failed: " + command.Response.Message;
                        Debugging.TRACE_EVENT(TraceEventType.Warning,
                            Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
					}
					return;
				}
				else if ( command as LoudnessOff != null )
				{
					// The flag and its notification change only on a real transition, so repeated
					// replies raise no extra events.
					if (loudness == true)
					{
						loudness = false;
						OnPropertyChanged("Loudness");
					}
					return;
				}
				else if ( command as LoudnessOn != null )
				{
					if (loudness == false)
					{
						loudness = true;
						OnPropertyChanged("Loudness");
					}
					return;
				}
				else if ( command as PrgFeedbackOff != null )
				{
					String debugMessage = " - PrgFeedbackOff";
					Debugging.TRACE_EVENT(TraceEventType.Information,
						Debugging.TRACE_EXIT, className + methodName + debugMessage);

					// feedback may already be false because setFeedback sets it when the command
					// is queued; in that case no second notification is raised.
					if (feedback == true)
					{
						feedback = false;
						OnPropertyChanged("Feedback");
					}

					return;
				}
				else if ( command as PrgFeedbackTcpCommandInBytes != null )
				{
					// All four feedback-on variants, TCP or UDP and bytes or seconds, set the same
					// feedback flag.
					String debugMessage = " - PrgFeedbackOn";
					Debugging.TRACE_EVENT(TraceEventType.Information,
						Debugging.TRACE_EXIT, className + methodName + debugMessage);

					if (feedback == false)
					{
						feedback = true;
						OnPropertyChanged("Feedback");
					}
					return;
				}
				else if ( command as PrgFeedbackTcpCommandInSeconds != null )
				{
					String debugMessage = " - PrgFeedbackTcpCommandInSeconds";
					Debugging.TRACE_EVENT(TraceEventType.Information,
						Debugging.TRACE_EXIT, className + methodName + debugMessage);

					if (feedback == false)
					{
						feedback = true;
						OnPropertyChanged("Feedback");
					}
					return;
				}
				else if ( command as PrgFeedbackUdpInBytes != null )
				{
					String debugMessage = " - PrgFeedbackUdpInBytes";
					Debugging.TRACE_EVENT(TraceEventType.Information,
						Debugging.TRACE_EXIT, className + methodName + debugMessage);

					if (feedback == false)
					{
						feedback = true;
						OnPropertyChanged("Feedback");
					}
					return;
				}
				else if ( command as PrgFeedbackUdpInSeconds != null )
				{
					String debugMessage = " - PrgFeedbackUdpInSeconds";
					Debugging.TRACE_EVENT(TraceEventType.Information,
						Debugging.TRACE_EXIT, className + methodName + debugMessage);

					if (feedback == false)
					{
						feedback = true;
						OnPropertyChanged("Feedback");
					}
					return;
				}
				else if ( command as FlushBuf != null )
				{
					String debugMessage = " - FlushBuf";
					Debugging.TRACE_EVENT(TraceEventType.Information,
						Debugging.TRACE_EXIT, className + methodName + debugMessage);
					return;
				}

				{
					String debugMessage = ": Response not handled: " + command.Message;
					Debugging.TRACE_EVENT(TraceEventType.Warning,
						Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
				}
				return;
			}
			else if ( command as GetDynFile != null )
			{
                // Inside GetDynFile, replies are matched by response type first; the file-name
                // switch below is reached only when none of these types match.
                if (command.Response as VolumeResponse != null)
                {
                    // The first volume reply after StartupQuery marks startup complete.
                    if (StartupComplete == false)
                    {
                        StartupComplete = true;
                    }
                    // The reported volume is not taken while muted, or when the reply text is
                    // exactly <ACK/>. Mute handling thus keeps the stored level, and a bare
                    // acknowledgement has no value to take.
                    if (!Mute && command.Response.Message != "<ACK/>")
                    {
                        base.Volume = (command.Response as VolumeResponse).Volume;
                        // The percentage is recomputed from the step count, so it always lies on a
                        // step boundary after a device reply.
                        base.VolumePercentage = Volume * BarixStandardCommand.BARIX_PERCENT_INCREMENTS_PER_STEP;
                    }
                    return;
                }
                else if (command.Response as Protocol.Barix.Responses.Discover != null)
                {
                    // Discovery is replaced here without the firmware-type checks done in the
                    // general handler, so ExstreamerFirmware is unchanged.
                    Protocol.Barix.Responses.Discover discover = command.Response as Protocol.Barix.Responses.Discover;
                    Discovery = discover.Discovery;
                    return;
                }
                else if (command.Response as BalanceResponse != null)
                {
                    // Like the other tone replies below, this updates the field and raises a
                    // notification only when the value differs.
                    BalanceResponse br = command.Response as BalanceResponse;
                    if (balance != br.Balance)
                    {
                        balance = br.Balance;
                        OnPropertyChanged("Balance");
                    }
                    return;
                }
                else if (command.Response as BassResponse != null)
                {
                    BassResponse cb = command.Response as BassResponse;
                    if (bass != cb.Bass)
                    {
                        bass = cb.Bass;
                        OnPropertyChanged("Bass");
                    }
                    return;
                }
                else if (command.Response as TrebleResponse != null)
                {
                    TrebleResponse tr = command.Response as TrebleResponse;
                    if (treble != tr.Treble)
                    {
                        treble = tr.Treble;
                        OnPropertyChanged("Treble");
                    }
					return;
				}
				else if (command.Response as LoudnessResponse != null)
				{
					LoudnessResponse lr = command.Response as LoudnessResponse;
					if (loudnessLevel != lr.Loudness)
					{
						loudnessLevel = lr.Loudness;
						OnPropertyChanged("LoudnessLevel");
					}
					return;
				}
				else if (command.Response as PitchResponse != null)
				{
					PitchResponse pr = command.Response as PitchResponse;
					if (pitch != pr.Pitch)
					{
						pitch = pr.Pitch;
                        OnPropertyChanged("Pitch");
					}
					return;
				}
				
				// The cast cannot fail here, because this branch is entered only for GetDynFile
				// commands.
				GetDynFile getDynFile = command as GetDynFile;
				String commandFileName = getDynFile.FileName;

				switch ( commandFileName )
				{
				// Random and repeat replies are parsed from the raw response because no typed
				// response matched above.
				case GetDynFile.RANDOM_ACK:
					RandomResponse randomResponse = new RandomResponse( command.Response );
					if (random != randomResponse.Random)
					{
						random = randomResponse.Random;
                        OnPropertyChanged("Random");
					}
					break;

				case GetDynFile.REPEAT_ACK:
					RepeatResponse repeatResponse = new RepeatResponse( command.Response );
					if (repeat != repeatResponse.Repeat)
					{
						repeat = repeatResponse.Repeat;
                        OnPropertyChanged("Repeat");
					}
					break;

				// These arrive as query replies rather than unsolicited lines, so the byte
				// baseline is not touched here.
				case GetDynFile.FEEDBACK_IN_BYTES_ACK:
                    FeedbackInBytesResponse feedbackInBytesResponse = new FeedbackInBytesResponse(command.Response);
					FeedbackInBytes = feedbackInBytesResponse.FeedbackInBytes;
					break;

				case GetDynFile.FEEDBACK_IN_SECONDS_ACK:
					FeedbackInSecondsResponse feedbackInSecondsResponse = new FeedbackInSecondsResponse(command.Response);
					FeedbackInSeconds = feedbackInSecondsResponse.FeedbackInSeconds;
					break;

				// GETACTPLAYLIST_ACK and NOSUPPORT_ACK are accepted and ignored.
				case GetDynFile.GETACTPLAYLIST_ACK:
					break;

				case GetDynFile.GETACTPLAYLISTNAME_ACK:
					// The remaining file names throw NotImplementedException, which leaves this
					// handler and ProcessReceivedMessage and goes to their caller.
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETCONFIG_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETCTS_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETLASTCTS_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETLASTIR_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETLASTPIO_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETPIO_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETPLAYLISTS_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETSONG_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETSONGPATH_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETSTATE_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.GETVIEWPLAYLIST_ACK:
					throw new NotImplementedException(getDynFile.FileName);

				case GetDynFile.NOSUPPORT_ACK:
					break;

				default:
					// unknown
					throw new NotImplementedException(getDynFile.FileName);
                }
                return;
			}
			else if( command as Volume != null )
			{
				// A reply to a Volume set command updates the cache only while not muted; unlike
				// the GetDynFile path, it does not set StartupComplete.
				VolumeResponse volumeResponse = command.Response as VolumeResponse;
				if (!Mute)
				{
					base.Volume = volumeResponse.Volume;
					base.VolumePercentage = Volume * BarixStandardCommand.BARIX_PERCENT_INCREMENTS_PER_STEP;
				}
				return;
			}
			else if( command as AudioStreamerLibrary.Protocol.Barix.Standard.Commands.Balance != null )
			{
				// Each setting command takes its reply's value as the device state, which is how
				// the property setters' requests end up in the fields.
				BalanceResponse balanceResponse = command.Response as BalanceResponse;
				if (balance != balanceResponse.Balance)
				{
					balance = balanceResponse.Balance;
                    OnPropertyChanged("Balance");
				}
				return;
			}
			else if( command as AudioStreamerLibrary.Protocol.Barix.Standard.Commands.Bass != null )
			{
				BassResponse bassResponse = command.Response as BassResponse;
				if (bass != bassResponse.Bass)
				{
					bass = bassResponse.Bass;
                    OnPropertyChanged("Bass");
				}
				return;
			}
			else if( command as AudioStreamerLibrary.Protocol.Barix.Standard.Commands.Loudness != null )
			{
				LoudnessResponse loudnessResponse = command.Response as LoudnessResponse;
				if (loudnessLevel != loudnessResponse.Loudness)
				{
					loudnessLevel = loudnessResponse.Loudness;
                    OnPropertyChanged("LoudnessLevel");
				}
				return;
			}
			else if( command as AudioStreamerLibrary.Protocol.Barix.Standard.Commands.Pitch != null )
			{
				PitchResponse pitchResponse = command.Response as PitchResponse;
				if (pitch != pitchResponse.Pitch)
				{
					pitch = pitchResponse.Pitch;
                    OnPropertyChanged("Pitch");
				}
				return;
			}
			else if( command as AudioStreamerLibrary.Protocol.Barix.Standard.Commands.Repeat != null )
			{
				RepeatResponse repeatResponse = command.Response as RepeatResponse;
				if (repeat != repeatResponse.Repeat)
				{
					repeat = repeatResponse.Repeat;
                    OnPropertyChanged("Repeat");
				}
				return;
			}
			else if( command as AudioStreamerLibrary.Protocol.Barix.Standard.Commands.Treble != null )
			{
				TrebleResponse trebleResponse = command.Response as TrebleResponse;
				if (treble != trebleResponse.Treble)
				{
					treble = trebleResponse.Treble;
                    OnPropertyChanged("Treble");
				}
				return;
			}

			{
				// Standard commands with no branch above end here and are only traced.
				String debugMessage = ": Response not handled: " + command.Response.Message;
				Debugging.TRACE_EVENT(TraceEventType.Warning,
					Debugging.TRACE_EXCEPTION, className + methodName + debugMessage);
			}
		}

        // Clears the old bytesInFeedback variable and 
        // performs a soft reset on the FeedBack Query
        private void resetFeedback()
        {
            // Rebases the byte counter and restarts feedback by queueing off and then on commands;
            // it does nothing unless feedback is on and the firmware is standard.
            String methodName = "::resetFeedback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }
            if (Feedback)
            {
                // After this, FeedbackInBytesDelta reads 0 until new byte reports arrive.
                feedbackInBytesDelta = FeedbackInBytes;
                // The off command is queued before the on commands, so the device receives them in
                // that order.
                setFeedback(false);
                setFeedback(true);
            }
        }

        /// <summary>
        /// Queues the commands that turn program feedback off or on and records the new state at
        /// once, without waiting for the reply.
        /// </summary>
        private void setFeedback(bool value)
        {
            String methodName = "::setFeedback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }
            if (!value)
            {
                BarixCommand barixCommand = new PrgFeedbackOff();
                AddCommandToTransmitQueue(barixCommand);
            }
            else
            {
                BarixCommand barixCommand;
                // The transport follows the control port: the default TCP port selects the TCP
                // commands, and any other port selects the UDP ones. Both cases queue the bytes
                // variant before the seconds variant.
                if (RemotePort == BARIX_DEFAULT_TCP_CONTROL_PORT)
                {
                    barixCommand = new PrgFeedbackTcpCommandInBytes();
                    AddCommandToTransmitQueue(barixCommand);
                    barixCommand = new PrgFeedbackTcpCommandInSeconds();
                    AddCommandToTransmitQueue(barixCommand);
                }
                else
                {
                    barixCommand = new PrgFeedbackUdpInBytes();
                    AddCommandToTransmitQueue(barixCommand);
                    barixCommand = new PrgFeedbackUdpInSeconds();
                    AddCommandToTransmitQueue(barixCommand);
                }
            }
            // Reached only when the firmware gate passes, so a refused call leaves feedback
            // unchanged.
            feedback = value;
        }

        /// <summary>
        /// Queues a Balance command with the value as given. The cache changes only when the
        /// BalanceResponse is handled.
        /// </summary>
        private void setBalance(int value)
        {
            String methodName = "::SetBalance";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Balance(value);
            AddCommandToTransmitQueue(barixCommand);
        }

        private void setBass(int value)
        {
            String methodName = "::SetBass";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Bass(value);
            AddCommandToTransmitQueue(barixCommand);
        }

        private void setLoudness(bool value)
        {
            String methodName = "::SetLoudness";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand;
            // True selects LoudnessOn and false LoudnessOff; the reply sets the loudness flag.
            if (value)
            {
                barixCommand = new LoudnessOn();
            }
            else
            {
                barixCommand = new LoudnessOff();
            }
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Queues the numeric Loudness command; its LoudnessResponse updates loudnessLevel.
        /// </summary>
        private void setLoudnessLevel(int value)
        {
            String methodName = "::SetLoudness";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Loudness(value);
            AddCommandToTransmitQueue(barixCommand);
        }

        private void setPitch(int value)
        {
            String methodName = "::SetPitch";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Pitch(value);
            AddCommandToTransmitQueue(barixCommand);
        }

        private void setRandom(bool value)
        {
            String methodName = "::SetRandom";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            throw new NotImplementedException(className + methodName);
        }

        private void setRepeat(Protocol.Barix.RepeatState value)
        {
            String methodName = "::SetRepeat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand;
            // Three RepeatState values map to their own commands; any other value throws before
            // anything is queued.
            if (value == RepeatState.off)
            {
                barixCommand = new RepeatOff();
            }
            else if (value == RepeatState.song)
            {
                barixCommand = new RepeatSong();
            }
            else if (value == RepeatState.playlist)
            {
                barixCommand = new RepeatPlayList();
            }
            else
            {
                throw new NotImplementedException(value.ToString());
            }
            AddCommandToTransmitQueue(barixCommand);
        }

        private void setTreble(int value)
        {
            String methodName = "::SetTreble";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);
            // Command not supported by the following firmware: StandardFirmware
            if (ExstreamerFirmware != ExstreamerFirmwareType.Standard_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRACE_EXCEPTION, className + methodName + ": Command not supported by the following firmware: " + ExstreamerFirmware.ToString() );
                return;
            }

            BarixCommand barixCommand = new Treble(value);
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Sends a raw Barix step count with no firmware gate and no range check. base.Volume is
        /// updated later from the reply.
        /// </summary>
        private void setVolume( int value )
        {
            String methodName = "::setVolume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // The trace is written before queueing, so the log shows the requested step even if
            // the reply later differs.
            BarixCommand barixCommand = new Volume(value);
            {
                String debugMessage = ": barix volume = " + value.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    Debugging.TRACE_EXIT, className + methodName + debugMessage);
            }
            AddCommandToTransmitQueue(barixCommand);
        }

        /// <summary>
        /// Converts a percentage into whole Barix steps and either queues a Volume command or,
        /// while muted, stores the result locally.
        /// </summary>
        private void setVolumePercentage(double value)
        {
            String methodName = "::SetVolumePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // VolumePercentage is assumed to be in range [ 0, 100 ].
            if (value < 0.0 || value > 100.0)
            {
                throw new ArgumentOutOfRangeException(className + methodName + ": volumePercentage=" + value.ToString());
            }

            // calculate possible Barix Volume setting = round down to nearest 5% interval.
            int volume = (int)(value / BarixStandardCommand.BARIX_PERCENT_INCREMENTS_PER_STEP);

            // set new values
            if (volume == Volume)
            {
                // Percentages that truncate to the current step count do nothing, even if they
                // differ from the stored percentage.
                return; // no change
            }

            // The percentage is snapped to the step boundary. For example, with a step of 5, an
            // input of 47.5 gives 9 steps and a stored 45.
            value = volume * BarixStandardCommand.BARIX_PERCENT_INCREMENTS_PER_STEP;

            // While muted, no command is sent and the new level is only cached; the device is not
            // told about it here.
            if (Mute == true)
            {
                // While muted no command is sent, so the state settings
                // are stored directly here.
                base.VolumePercentage = value;
                // The percentage is written before the step count, and both go through base so
                // that this class's setters do not queue commands.
                base.Volume = volume;
            }
            else
                setVolume(volume);
        }
        #endregion

        #region Event Handlers
        #endregion

        #region Delegates
        #endregion

        #region Enumerations
        #endregion

        #region System.Xml.Serialization.IXmlSerializable Methods

        /// <summary>
        /// Called by the Mute setter only when the value changes.
        /// </summary>
        private void setMute(bool value)
        {
            String methodName = "::setMute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                Debugging.TRACE_ID, className + methodName);

            // The cached mute state changes before the command is queued, so volume replies
            // processed from now on already see the new state.
            base.Mute = value;

            // The same command is used for both muting and unmuting; the requested direction is
            // kept only in base.Mute.
            BarixCommand barixCommand = new Mute();
            AddCommandToTransmitQueue(barixCommand);
        }
        #endregion
    }
}
