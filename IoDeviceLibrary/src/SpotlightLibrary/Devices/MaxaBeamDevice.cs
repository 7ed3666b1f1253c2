/*
 * Drives a Maxa-Beam spotlight or laser through the command queue of the ControlInterfaceDevice
 * base class, and keeps a local mirror of beam, strobe, zoom, temperature and version state for
 * property binding. Public properties and command methods build MaxaBeamCommand objects and queue
 * them, and most then queue a feedback query, so the unit's reply rather than the request updates
 * the mirrored fields. Replies come back through ProcessReceivedMessage into
 * processWriteFeedbackResponse, which stores values and raises change notifications. A connection
 * starts with StartupQuery sending a version query. The version reply decides laser or spotlight,
 * gates the strobe queries and triggers QueryStatus, which the status timer then repeats.
 * PowerOffOnClose is the one setting this class adds to XML and hashtable persistence.
 */
#region Using Directives

using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using SpotlightLibrary.Protocol.MaxaBeam;

using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using TraceEventType = System.Diagnostics.TraceEventType;

#endregion using Directives

#pragma warning disable 1591

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// Maxa-Beam Device class.
    /// </summary>
    [XmlRoot("MaxaBeamDevice")]
    [ComVisibleAttribute(false)]
    public class MaxaBeamDevice : CommonLibrary.Devices.ControlInterfaceDevice, IMaxaBeamDevice
    {
        #region Fields

        /// <summary>
        /// Prefix joined to each method name to build the function label that every method passes
        /// to Debugging.TRACE_EVENT and puts into its exception messages, so traces read like
        /// "MaxaBeamDevice::ZoomIn".
        /// </summary>
        private const string className = "MaxaBeamDevice::";

        #region Constants

        /// <summary>
        /// Set by InitializeProperties when the description is empty. LoadOptionSettings treats a
        /// description equal to this text as not chosen by the user and replaces it with the
        /// configured default.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "Maxa Beam Spotlight";
        /// <summary>
        /// Becomes the device description when the version reply reports a laser. A spotlight keeps
        /// whatever description it already had.
        /// </summary>
        public const string DEVICE_DESCRIPTION_LASER = "TELVOTEC Laser";

        /// <summary>
        /// Inclusive bounds for the strobe percentage, enforced by setStrobePercentage and
        /// StrobeOnAtPercentageXX. The reset value that InitializeProperties and StartupQuery store
        /// equals this minimum.
        /// </summary>
        public const int    STROBE_PERCENTAGE_MINIMUM = 3;
        public const int    STROBE_PERCENTAGE_MAXIMUM = 63;
        public const string STROBE_PERCENTAGE_UNITS = " %";

        /// <summary>
        /// Inclusive bounds enforced by setStrobeRate and StrobeOnAtRateXX. The fixed-rate methods
        /// pass their own rate to updateStrobeRate without this check, so the stored rate can hold
        /// a value such as 49.
        /// </summary>
        public const int    STROBE_RATE_MINIMUM = 1;
        public const int    STROBE_RATE_MAXIMUM = 31;
        public const string STROBE_RATE_UNITS = " Hz";

        /// <summary>
        /// Inclusive bounds checked by setZoomPosition and GoToPositionXX. Zoom position replies
        /// are clamped to the same range before they are stored.
        /// </summary>
        public const int    ZOOM_POSITION_MINIMUM = 0;
        public const int    ZOOM_POSITION_MAXIMUM = 99;
        public const string ZOOM_UNITS = " %";

        /// <summary>
        /// Compared with versionNumber. Below it the strobe queries are skipped and locally sent
        /// strobe values are stored as they are. Because versionNumber is 0 until the version reply
        /// arrives, a unit counts as older than this until then.
        /// </summary>
        private const float MINIMUM_DEVICE_VERSION = 3.0f;

        // Default constructor property values
        public const bool DEFAULT_POWER_OFF_ON_CLOSE = true;

        // XML element properties
        private const string XML_PowerOffOnClose = "PowerOffOnClose";
        #endregion Constants

        #region Local instance fields

        /// <summary>
        /// Set true only by setBeamLevel when it switches the beam on from off, and read and
        /// cleared by updateSpotlightProperties on the next lit beam reply. It lets the stored
        /// strobe settings be pushed once per power on.
        /// </summary>
        private bool                setSpotlightProperties  = false;

        /// <summary>
        /// Last state reported by a beam level reply. The SpotlightState setter in
        /// processWriteFeedbackResponse changes it, and StartupQuery resets it directly without a
        /// notification.
        /// </summary>
        private SpotlightStateType  spotlightState          = SpotlightStateType.Off;

        /// <summary>
        /// Display text built from temperature replies. It is null until InitializeProperties or
        /// StartupQuery sets it to an empty string.
        /// </summary>
        private string              temperature             = null;

        /// <summary>
        /// The stored beam level. While the beam is off it is the level that setPowerState applies
        /// at power on. While the beam is on it changes only when a lit beam reply arrives.
        /// </summary>
        private BeamLevelType       beamLevel               = BeamLevelType.Low;
        private StrobeStateType     strobeState             = StrobeStateType.Off;
        /// <summary>
        /// strobeRate and strobePercentage have no initializer, so they hold 0 until
        /// InitializeProperties or StartupQuery sets them to 1 and 3.
        /// </summary>
        private int                 strobeRate;
        private int                 strobePercentage;
        private int                 zoomPosition            = 0;

        /// <summary>
        /// Taken from the version reply. When true, QueryStatus stops after beam level and
        /// temperature, power on uses BeamOnNormal instead of the stored level, and no stored
        /// strobe settings are pushed.
        /// </summary>
        private bool                isLaser                 = false;

        // read/write properties
        private bool                powerOffOnClose;

        /// <summary>
        /// Unit firmware version from the version reply, 0 until then. It is compared with
        /// MINIMUM_DEVICE_VERSION in several places, and updateStrobeState also checks it for
        /// exactly 3.5f.
        /// </summary>
        private float versionNumber = 0f;

        #endregion Local instance fields

        #endregion Fields

        #region Properties

        #region Read/write properties

        /// <summary>
        /// Setting power sends a command; the stored power flag only changes later, when a beam
        /// level reply arrives.
        /// </summary>
        [XmlIgnore()]
        public override bool PowerState
        {
            get
            {
                return base.PowerState;
            }
            set
            {
                // Assigning the value already held sends nothing. Only a real change reaches
                // setPowerState, which queues a beam command and a beam level query.
                if (base.PowerState != value)
                {
                    setPowerState(value);
                }
            }       
        }

        [XmlIgnore()]
        public SpotlightStateType SpotlightState
        {
            get
            {
                return spotlightState;
            }
            private set
            {
                // Only replies set this, through processWriteFeedbackResponse. The notification
                // fires only on an actual change, so repeated identical status polls stay quiet.
                if (this.spotlightState != value)
                {
                    this.spotlightState = value;
                    OnPropertyChanged("SpotlightState");
                }
            }
        }

        [XmlIgnore()]
        public string Temperature
        {
            get
            {
                return temperature;
            }
            private set
            {
                // Compared as strings, so a poll that returns the same reading produces the same
                // text and raises no notification.
                if (this.temperature != value)
                {
                    this.temperature = value;
                    OnPropertyChanged("Temperature");
                }
            }
        }

        [XmlIgnore()]
        public BeamLevelType BeamLevel
        {
            get
            {
                return beamLevel;
            }
            // While the beam is off only the stored level changes, to be applied at power on;
            // while it is on the level is sent to the unit and the stored value follows the reply.
            set
            {
                // An equal value is ignored, so choosing the current level again while powered
                // sends no command. In the powered branch the field itself is not touched here;
                // the later beam reply sets it.
                if (this.beamLevel != value)
                {
                    if (this.PowerState == false)
                    {
                        this.beamLevel = value;
                        OnPropertyChanged("BeamLevel");
                    }
                    else
                    {
                        setBeamLevel(value);
                    }
                }
            }
        }

        [XmlIgnore()]
        public StrobeStateType StrobeState
        {
            get
            {
                return strobeState;
            }
            set
            {
                // setStrobeState both sends any command and updates the field and notification, so
                // this setter only filters out unchanged values.
                if (this.strobeState != value)
                {
                    setStrobeState(value);
                }
            }
        }

        [XmlIgnore()]
        public int StrobeRate
        {
            get
            {
                return strobeRate;
            }
            set
            {
                // The equality test runs before the range check in setStrobeRate, so assigning the
                // value already stored never throws, even when that value lies outside the rate
                // range.
                if (this.strobeRate != value)
                {
                    setStrobeRate(value);
                }
            }
        }

        [XmlIgnore()]
        public int StrobePercentage
        {
            get
            {
                return strobePercentage;
            }
            set
            {
                // As with StrobeRate, the equality test runs first, and the range check happens in
                // setStrobePercentage only for a new value.
                if (this.strobePercentage != value)
                {
                    setStrobePercentage(value);
                }
            }
        }

        [XmlIgnore()]
        public int ZoomPosition
        {
            get
            {
                return zoomPosition;
            }
            set
            {
                // setZoomPosition checks the range first, and GoToPositionXX then checks the
                // connection. An out-of-range value therefore gives ArgumentOutOfRangeException
                // and an in-range value while disconnected gives InvalidOperationException.
                if (this.zoomPosition != value)
                {
                    setZoomPosition(value);
                }
            }
        }

        [XmlIgnore()]
        public bool IsLaser
        {
            get
            {
                return this.isLaser;
            }
            private set
            {
                if (this.isLaser != value)
                {
                    // Written only by the version reply and by the reset paths. StartupQuery
                    // writes the field directly and so raises no notification.
                    this.isLaser = value;
                    OnPropertyChanged("IsLaser");
                }
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(XML_PowerOffOnClose, IsNullable = false)]
        public bool PowerOffOnClose
        {
            get { return powerOffOnClose; }
            set
            {
                if (powerOffOnClose != value)
                {
                    powerOffOnClose = value;
                    // The XML element constant also serves as the property name in the
                    // notification. Both are PowerOffOnClose, so renaming the constant changes the
                    // notification name as well.
                    OnPropertyChanged(XML_PowerOffOnClose);
                }
            }
        }

        #endregion Read/write properties

        #endregion Properties

        #region Constructors and Destructors

        public MaxaBeamDevice() : base()
        {
            // The body only traces. Field defaults come from the initializers and from the
            // InitializeProperties and StartupQuery overrides.
            string function = className + "MaxaBeamDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);
        }

        #endregion Constructors and Destructors

        #region Local instance methods

        public override bool SendCustomCommand(string text)
        {
            string function = className + "SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // The true argument marks this as a user command, whose reply ProcessReceivedMessage
            // passes on without acting on it.
            MaxaBeamCommand userCommand = new MaxaBeamCommand(text, true);
            AddCommandToTransmitQueue(userCommand);

            // Returns the command's WaitingForResponse flag as it stands straight after
            // AddCommandToTransmitQueue returns, not a value read after a reply.
            return (userCommand.WaitingForResponse);
        }

        public override void LoadOptionSettings()
        {
            string function = className + "LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevel.LEVEL_3, function);

            // Base option settings load first, so the assignments below overwrite whatever the
            // base set for the same properties.
            try
            {
                // Set user identified option settings
                base.LoadOptionSettings();

                // Option values from the shared DataManager replace the serialized values; the
                // description is replaced only when it is empty or still the built-in default.
                if (String.IsNullOrEmpty(this.DeviceName))
                {
                    this.DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                if (String.IsNullOrEmpty(this.DeviceDescription) ||
                    (this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    this.DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                this.ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                this.ResponseTimeoutRetries       = DataManager.Instance.SettingDefaultRetryAttempts;

                this.StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;

                // PowerOffOnClose is overwritten from DataManager too, so a value that ParseXml or
                // FromHashtable read earlier does not survive a call to this method.
                this.PowerOffOnClose = DataManager.Instance.SettingDefaultPowerOffOnClose;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Assignments made before the failure stay
                // in place and the ones after it are skipped, so the device can end up with a mix
                // of old and new settings.
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevel.LEVEL_0, function +
                    ": Error loading option settings: " + e.ToString());
            }
        }

        public override string ToString()
        {
            string function = className + "ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Adds only a trace; the text comes entirely from the base class.
            return base.ToString();
        }

        #region User commands

        /// <summary>
        /// Steps down through BeamLevelType, wrapping from the first value to the last; this
        /// assumes the enum values run from 0 with no gaps.
        /// </summary>
        public void DecrementBeamLevel()
        {
            string function = className + "DecrementBeamLevel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            int i = (int)this.beamLevel;

            i--;
            if (i < 0)
            {
                String[] names = Enum.GetNames(typeof(BeamLevelType));
                i = names.Length - 1;
            }
            // The new value goes through the BeamLevel setter, so it is only stored while the beam
            // is off and sent to the unit while it is on. Stepping down from 0 gives index
            // names.Length - 1.
            this.BeamLevel = (BeamLevelType)i;
        }

        /// <summary>
        /// Steps up through BeamLevelType, wrapping from the last value back to 0, with the same
        /// assumption about the enum values.
        /// </summary>
        public void IncrementBeamLevel()
        {
            string function = className + "IncrementBeamLevel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            int i = (int)this.beamLevel;

            ++i;
            String[] names = Enum.GetNames(typeof(BeamLevelType));
            if (i >= names.Length)
            {
                i = 0;
            }
            // As with DecrementBeamLevel, the BeamLevel setter decides between storing the value
            // and sending a beam command.
            this.BeamLevel = (BeamLevelType)i;
        }

        public void IncrementBeamLevelCommand()
        {
            string function = className + "IncrementBeamLevelCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Unlike IncrementBeamLevel, this sends the unit's own increment command and changes
            // no local field; the beam level reply that follows updates beamLevel. It requires
            // power and throws otherwise.
            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamIntensityIncrement);
            AddCommandToTransmitQueue(command);

            QueryBeamLevel();
        }

        public void BeamLevelStore()
        {
            string function = className + "BeamLevelStore";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            // Requires power like the other beam commands. Local state is not changed here; the
            // query that follows lets the reply set the spotlight state and beam level.
            MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOffStore);
            AddCommandToTransmitQueue(command);

            QueryBeamLevel();
        }

        public void BeamLevelRecall()
        {
            string function = className + "BeamLevelRecall";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            // The recalled level is unknown locally, so only the beam level reply brings the
            // stored fields in line with the unit.
            MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnFromStore);
            AddCommandToTransmitQueue(command);

            QueryBeamLevel();
        }

        public void ZoomIn()
        {
            string function = className + "ZoomIn";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Zoom commands check only the connection, not PowerState, so they can be sent while
            // the beam is off.
            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new ZoomCommand(ZoomCommand.ZoomCommandType.ZoomIn);
            AddCommandToTransmitQueue(command);

            // The unit reports no position here, so the local zoom is set to the end of travel the
            // command moves toward.
            if (this.zoomPosition != 100)
            {
                this.zoomPosition = 100;
                OnPropertyChanged("ZoomPosition");
            }
        }

        public void ZoomOut()
        {
            string function = className + "ZoomOut";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new ZoomCommand(ZoomCommand.ZoomCommandType.ZoomOut);
            AddCommandToTransmitQueue(command);

            // Mirrors ZoomIn: the local position is set to the other end of travel, 0, without a
            // query.
            if (this.zoomPosition != 0)
            {
                this.zoomPosition = 0;
                OnPropertyChanged("ZoomPosition");
            }
        }

        public void ZoomRateDecreases()
        {
            string function = className + "ZoomRateDecreases";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new ZoomCommand(ZoomCommand.ZoomCommandType.ZoomRateDecreases);
            AddCommandToTransmitQueue(command);

            // The command gives no position of its own, so the position query that follows lets
            // the clamped zoom reply update zoomPosition.
            QueryZoomPosition();
        }

        public void ZoomRateIncreases()
        {
            string function = className + "ZoomRateIncreases";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new ZoomCommand(ZoomCommand.ZoomCommandType.ZoomRateIncreases);
            AddCommandToTransmitQueue(command);

            QueryZoomPosition();
        }

        public void ZoomStop()
        {
            string function = className + "ZoomStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new ZoomCommand(ZoomCommand.ZoomCommandType.ZoomStop);
            AddCommandToTransmitQueue(command);

            // Stopping leaves the lens at an unknown point, so the position is read back from the
            // unit instead of guessed.
            QueryZoomPosition();
        }

        public void ZoomStopAndStore()
        {
            string function = className + "ZoomStopAndStore";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new ZoomCommand(ZoomCommand.ZoomCommandType.ZoomStopAndStore);
            AddCommandToTransmitQueue(command);

            QueryZoomPosition();
        }

        public void GoToFullProgrammedSpotPosition()
        {
            string function = className + "GoToFullProgrammedSpotPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new GoToZoomPositionsCommand(GoToZoomPositionsCommand.GotoZoomPositionsCommandType.GotoFullProgrammedSpotPosition);
            AddCommandToTransmitQueue(command);

            // Treated like ZoomIn: the local position is set to 100 with a notification, and no
            // query is queued.
            if (this.zoomPosition != 100)
            {
                this.zoomPosition = 100;
                OnPropertyChanged("ZoomPosition");
            }
        }

        public void GoToFullProgrammedFloodPosition()
        {
            string function = className + "GoToFullProgrammedFloodPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new GoToZoomPositionsCommand(GoToZoomPositionsCommand.GotoZoomPositionsCommandType.GotoFullProgrammedFloodPosition);
            AddCommandToTransmitQueue(command);

            if (this.zoomPosition != 0)
            {
                this.zoomPosition = 0;
                OnPropertyChanged("ZoomPosition");
            }
        }

        /// <summary>
        /// The target position is unknown, so the local zoom is left as it is until the next zoom
        /// query.
        /// </summary>
        public void GoToProgrammedInitailPosition()
        {
            string function = className + "GoToProgrammedInitailPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            MaxaBeamCommand command = new GoToZoomPositionsCommand(GoToZoomPositionsCommand.GotoZoomPositionsCommandType.GotoProgrammedInitialPosition);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Accepts 0..ZOOM_POSITION_MAXIMUM; the stored position is updated only from a later query
        /// reply, and that query is skipped when the target equals the stored value.
        /// </summary>
        public void GoToPositionXX(int percentOfTravel)
        {
            string function = className + "GoToPositionXX";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.NotConnected)
            {
                throw new System.InvalidOperationException(function + ": NotConnected == true");
            }

            if (percentOfTravel < 0)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Percent of travel out of range: " + percentOfTravel + ", min: " + 0);
            }
            if (percentOfTravel > ZOOM_POSITION_MAXIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Percent of travel out of range: " + percentOfTravel + ", max: " + ZOOM_POSITION_MAXIMUM);
            }

            MaxaBeamCommand command = new GoToZoomPositionsCommand(GoToZoomPositionsCommand.GotoZoomPositionsCommandType.GotoPositionXX, percentOfTravel);
            AddCommandToTransmitQueue(command);

            // When the target equals the stored value no query follows, so the stored value is
            // taken as already correct.
            if (this.zoomPosition != percentOfTravel)
            {
                QueryZoomPosition();
            }
        }

        /// <summary>
        /// Wraps within strobe states 0 to 4, so states above 4 are never reached by stepping.
        /// </summary>
        public void DecrementStrobeState()
        {
            string function = className + "DecrementStrobeState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            int i = (int)this.strobeState;

            --i;
            if (i < 0) { i = 4; }
            // The value goes through the StrobeState property, so a powered unit gets the matching
            // strobe command and an unpowered one only has its stored state changed. Stepping down
            // from 0 gives 4.
            this.StrobeState = (StrobeStateType)i;
        }

        public void IncrementStrobeState()
        {
            string function = className + "IncrementStrobeState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            int i = (int)this.strobeState;

            ++i;
            // From 4 the next step is 0. Any state numbered above 4 also becomes 0, because its
            // incremented value exceeds 4 as well.
            if (i > 4) { i = 0; }
            this.StrobeState = (StrobeStateType)i;
        }

        public void StrobeOnAtRateXX(int rate)
        {
            string function = className + "StrobeOnAtRateXX";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Power is checked before the rate range here, the reverse of StrobeOnAtPercentageXX,
            // so with the beam off an invalid rate gives InvalidOperationException.
            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }
            if (rate < STROBE_RATE_MINIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe rate out of range: " + rate + ", min: " + STROBE_RATE_MINIMUM);
            }
            if (rate > STROBE_RATE_MAXIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe rate out of range: " + rate + ", max: " + STROBE_RATE_MAXIMUM);
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAtRateXX, rate);
            AddCommandToTransmitQueue(command);

            // The rate is updated before the state, so listeners see a StrobeRate change before
            // the StrobeState change. On newer units the rate stays as it was until the query
            // reply.
            updateStrobeRate(rate);

            if (this.strobeState != StrobeStateType.OnAtRateXX)
            {
                this.strobeState = StrobeStateType.OnAtRateXX;
                OnPropertyChanged("StrobeState");
            }
        }

        public void StrobeOnAtStroredFrequencyAndDuration()
        {
            string function = className + "StrobeOnAtStroredFrequencyAndDuration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            // Only the command is queued. StrobeState is not changed here; it follows later, when
            // a Strobe beam reply makes updateStrobeState derive it from the last known rate.
            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAtStroredFrequencyAndDuration);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeOff()
        {
            string function = className + "StrobeOff";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOff);
            AddCommandToTransmitQueue(command);

            // The state is cleared without a change notification, so listeners learn of it only
            // through later replies.
            this.strobeState = StrobeStateType.Off;

            // The beam level query lets the reply restore the lit state. A lit reply while powered
            // also forces strobe Off through updateStrobeState, which raises the notification that
            // was skipped above.
            QueryBeamLevel();
        }

        public void StrobeOnAt5Hz()
        {
            string function = className + "StrobeOnAt5Hz";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAt5Hz);
            AddCommandToTransmitQueue(command);

            // updateStrobeRate stores 5 directly on units below MINIMUM_DEVICE_VERSION and queries
            // the unit otherwise. It may also queue a beam level query when the stored level is
            // not Normal.
            updateStrobeRate(5);

            if (this.strobeState != StrobeStateType.OnAt5Hz)
            {
                this.strobeState = StrobeStateType.OnAt5Hz;
                OnPropertyChanged("StrobeState");
            }
        }

        public void StrobeOnAt10Hz()
        {
            string function = className + "StrobeOnAt10Hz";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAt10Hz);
            AddCommandToTransmitQueue(command);

            // Same sequence as StrobeOnAt5Hz with a rate of 10: the command is queued, the rate is
            // updated or queried, then the state is set with a notification if it changed.
            updateStrobeRate(10);

            if (this.strobeState != StrobeStateType.OnAt10Hz)
            {
                this.strobeState = StrobeStateType.OnAt10Hz;
                OnPropertyChanged("StrobeState");
            }
        }

        public void StrobeOnAt25Hz()
        {
            string function = className + "StrobeOnAt25Hz";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAt25Hz);
            AddCommandToTransmitQueue(command);

            updateStrobeRate(25);

            if (this.strobeState != StrobeStateType.OnAt25Hz)
            {
                this.strobeState = StrobeStateType.OnAt25Hz;
                OnPropertyChanged("StrobeState");
            }
        }

        public void StrobeOnAt49Hz()
        {
            string function = className + "StrobeOnAt49Hz";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAt49Hz);
            AddCommandToTransmitQueue(command);

            // 49 lies above STROBE_RATE_MAXIMUM but is handed to updateStrobeRate without the
            // range check that StrobeOnAtRateXX applies.
            updateStrobeRate(49);

            if (this.strobeState != StrobeStateType.OnAt49Hz)
            {
                this.strobeState = StrobeStateType.OnAt49Hz;
                OnPropertyChanged("StrobeState");
            }
        }

        public void StrobeOnAtPercentageXX(int percentage)
        {
            string function = className + "StrobeOnAtPercentageXX";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // The range is checked before power, so an out-of-range value throws
            // ArgumentOutOfRangeException even while the beam is off.
            if (percentage < STROBE_PERCENTAGE_MINIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe percentage out of range: " + percentage + ", min: " + STROBE_PERCENTAGE_MINIMUM);
            }
            if (percentage > STROBE_PERCENTAGE_MAXIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe percentage out of range: " + percentage + ", max: " + STROBE_PERCENTAGE_MAXIMUM);
            }
            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeOnAtPercentageXX, percentage);
            AddCommandToTransmitQueue(command);

            Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + ": value = " + percentage);

            // Unlike the rate-based methods, only the percentage is recorded here, and strobeRate
            // keeps its previous value.
            updateStrobePercentage(percentage);

            if(this.strobeState != StrobeStateType.OnAtPercentageXX)
            {
                this.strobeState = StrobeStateType.OnAtPercentageXX;
                OnPropertyChanged("StrobeState");
            }
        }

        /// <summary>
        /// This and the following store and step strobe methods only queue a command. None changes
        /// local fields or queries the unit, so local values can differ from the unit until a
        /// status poll or a beam reply updates them.
        /// </summary>
        public void StrobeStoreCurrentRate()
        {
            string function = className + "StrobeStoreCurrentRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeStoreCurrentRate);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeStoreCurrentPercentage()
        {
            string function = className + "StrobeStoreCurrentPercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeStoreCurrentPercentage);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeFrequencyIncreases()
        {
            string function = className + "StrobeFrequencyIncreases";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeFrequencyIncreases);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeFrequencyDecreases()
        {
            string function = className + "StrobeFrequencyDecreases";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeFrequencyDecreases);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeFrequencyStopAndStore()
        {
            string function = className + "StrobeFrequencyStopAndStore";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeFrequencyStopAndStore);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeDurationIncreases()
        {
            string function = className + "StrobeDurationIncreases";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeDurationIncreases);
            AddCommandToTransmitQueue(command);
        }

        public void StrobeDurationDecreases()
        {
            string function = className + "StrobeDurationDecreases";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (!this.PowerState)
            {
                throw new System.InvalidOperationException(function + ": PowerState == false");
            }

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeDurationDecreases);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Unlike the other strobe methods, there is no PowerState check, so this can be queued
        /// while the beam is off.
        /// </summary>
        public void StrobeDurationStopAndStore()
        {
            string function = className + "StrobeDurationStopAndStore";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new StrobeCommand(StrobeCommand.StrobeCommandType.StrobeDurationStopAndStore);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Program commands carry no power or connection check and queue no query.
        /// ProcessReceivedMessage logs ProgramResponse replies as unknown and changes no state from
        /// them.
        /// </summary>
        public void ZoomInOverridingStoredSpotLimit()
        {
            string function = className + "ZoomInOverridingStoredSpotLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.ZoomInOverridingStoredSpotLimit);
            AddCommandToTransmitQueue(command);
        }

        public void ZoomOutOverridingStoredSpotLimit()
        {
            string function = className + "ZoomOutOverridingStoredSpotLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.ZoomOutOverridingStoredSpotLimit);
            AddCommandToTransmitQueue(command);
        }

        public void ZoomStop_PZS()
        {
            string function = className + "ZoomStop_PZS";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.ZoomStop);
            AddCommandToTransmitQueue(command);
        }

        public void StoreZoomInMaximum()
        {
            string function = className + "StoreZoomInMaximum";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.StoreZoomInMaximum);
            AddCommandToTransmitQueue(command);
        }

        public void StoreZoomOutMaximum()
        {
            string function = className + "StoreZoomOutMaximum";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.StoreZoomOutMaximum);
            AddCommandToTransmitQueue(command);
        }

        public void StoreInitialPosition()
        {
            string function = className + "StoreInitialPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.StoreInitialPosition);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// No local field is reset here. Only the values that later status polls query get
        /// refreshed from the unit.
        /// </summary>
        public void RestoreFactorySettings()
        {
            string function = className + "RestoreFactorySettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new ProgramCommand(ProgramCommand.ProgramCommandType.RestoreFactorySettings);
            AddCommandToTransmitQueue(command);
        }

        #endregion User commands

        #region Status commands

        /// <summary>
        /// The reply goes to the beam level branch of processWriteFeedbackResponse, the only path
        /// in this class that sets the power flag true.
        /// </summary>
        public void QueryBeamLevel()
        {
            string function = className + "QueryBeamLevel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.BeamLevel);
            AddCommandToTransmitQueue(command);
        }

        public void QueryStrobePercentage()
        {
            string function = className + "QueryStrobePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Units below MINIMUM_DEVICE_VERSION do not support this query, so it is skipped with
            // a warning instead of being sent.
            if (this.versionNumber < MINIMUM_DEVICE_VERSION)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function +
                    ": versionNumber < MINIMUM_DEVICE_VERSION: command not supported");
                return;
            }

            MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.StrobePercentage);
            AddCommandToTransmitQueue(command);
        }

        public void QueryStrobeRate()
        {
            string function = className + "QueryStrobeRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.versionNumber < MINIMUM_DEVICE_VERSION)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function +
                    ": versionNumber < MINIMUM_DEVICE_VERSION: command not supported");
                return;
            }

            MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.StrobeRate);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// The reply is turned into display text with a Celsius suffix and stored through the
        /// Temperature property.
        /// </summary>
        public void QueryTemperature()
        {
            string function = className + "QueryTemperature";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.Temperature);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// The reply sets versionNumber, IsLaser and StartupComplete and then calls QueryStatus, so
        /// this query starts the whole startup chain.
        /// </summary>
        public void QueryVersion()
        {
            string function = className + "QueryVersion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.Version);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Any reply to this query marks StartupComplete true, which limits later polls while the
        /// beam is off.
        /// </summary>
        public void QueryZoomPosition()
        {
            string function = className + "QueryZoomPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand command = new WriteFeedbackCommand(WriteFeedbackCommand.WriteFeedbackCommandType.ZoomPosition);
            AddCommandToTransmitQueue(command);
        }

        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            string function = className + "WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            base.WriteXml(writer);

            // bool.ToString writes "True" or "False", which Boolean.Parse in ParseXml reads back
            // without regard to case.
            WriteString(writer, XML_PowerOffOnClose, this.PowerOffOnClose.ToString());
        }
        #endregion Status commands

        #endregion Local instance methods

        #region Local class helper methods

        /// <summary>
        /// StatusTimerInterval is set before the base initialisation, and the other defaults after
        /// it, so these values replace whatever the base sets.
        /// </summary>
        protected override void InitializeProperties()
        {
            string function = className + "InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            this.StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            // The device type string is the enum member name, for example "Maxa_Beam".
            InterfaceDeviceType = SpotlightDeviceTypes.Maxa_Beam.ToString();

            if (String.IsNullOrEmpty(this.DeviceDescription))
            {
                this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // The response timeout also returns to its class default, replacing any value
            // LoadOptionSettings applied earlier.
            this.ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // local interface values
            this.SpotlightState = SpotlightStateType.Off;
            // Fields are set directly here so a reset does not send commands to the unit; the
            // setters would send beam or strobe commands.
            this.beamLevel = BeamLevelType.Low;
            this.strobeState = StrobeStateType.Off;
            this.strobeRate = 1;
            this.strobePercentage = 3;
            this.zoomPosition = 0;
            // Temperature, IsLaser and PowerOffOnClose go through their setters, which only store
            // a value and notify. Going from null to an empty string therefore raises a
            // Temperature notification.
            this.Temperature = String.Empty;

            // The base flag is set directly, since the PowerState setter would send a beam
            // command.
            base.PowerState = false;
            this.IsLaser = false;

            // With version 0 the unit counts as older than MINIMUM_DEVICE_VERSION, so strobe
            // queries stay off until the version reply.
            this.versionNumber = 0f;

            // default constructor
            this.PowerOffOnClose      = DEFAULT_POWER_OFF_ON_CLOSE;

            // Clearing the flag keeps a power-on request made before the reset from pushing strobe
            // settings after it.
            this.setSpotlightProperties = false;
        }

        /// <summary>
        /// When PowerOffOnClose is false or the port is not connected, only the base close runs and
        /// the power flag keeps its current value.
        /// </summary>
        protected override void CloseConnection(String reason)
        {
            string function = className + "CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // PowerOff must execute before the connection is closed
            if ((this.PowerOffOnClose == true) &&
                (this.InterfacePortConnected == true))
            {
                // The beam off command is queued before the base close, and power is marked off
                // locally without waiting for a reply.
                MaxaBeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOff);
                AddCommandToTransmitQueue(command);

                base.PowerState = false;
            }
            base.CloseConnection(reason);
        }

        /// <summary>
        /// Local fields are reset directly so no change notifications fire while a new connection
        /// starts; only a version query is sent, and its reply drives the rest of startup.
        /// </summary>
        protected override void StartupQuery()
        {
            string function = className + "StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // The base startup runs first, and the local fields are reset after it.
            base.StartupQuery();

            // do not change BeamState property
            InterfaceDeviceType = SpotlightDeviceTypes.Maxa_Beam.ToString();

            this.spotlightState = SpotlightStateType.Off;
            this.beamLevel = BeamLevelType.Low;
            this.strobeState = StrobeStateType.Off;
            this.strobeRate = 1;
            this.strobePercentage = 3;
            this.zoomPosition = 0;

            this.temperature = String.Empty;
            this.isLaser = false;
            // Writes the inherited power field directly, bypassing the PowerState property and any
            // notification it would raise.
            this.powerState = false;
            this.versionNumber = 0f;
            this.setSpotlightProperties = false;

            // The version query goes last, so its reply finds the reset fields, with versionNumber
            // 0 and setSpotlightProperties false.
            QueryVersion();
        }

        /// <summary>
        /// Beam level and temperature are always polled; a laser gets nothing more. A spotlight's
        /// zoom is polled only while it is on or still starting up, and strobe values only from
        /// MINIMUM_DEVICE_VERSION upward.
        /// </summary>
        protected void QueryStatus()
        {
            string function = className + "QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            QueryBeamLevel();
            QueryTemperature();

            if (this.IsLaser == true)
            {
                return;
            }

            // query spot lights only while powered on or during startup
            if ((this.PowerState == true) || (this.StartupComplete == false))
            {
                // While StartupComplete is false the zoom is queried even with the beam off. The
                // zoom reply ends startup, after which this only happens while powered.
                QueryZoomPosition();

                if (this.versionNumber < MINIMUM_DEVICE_VERSION)
                {
                    return;
                }

                // Each of these queries checks the version again on its own, so reaching them here
                // only means the check has already passed once.
                QueryStrobePercentage();
                QueryStrobeRate();
            }
        }
        #endregion Local class helper methods

        #region Local event handler methods

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string function = className + "ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            MaxaBeamCommand maxaBeamCommand;

            try
            {
                maxaBeamCommand = command as MaxaBeamCommand;
                // The reply goes to listeners before any local handling, so they see it even when
                // the processing below throws. The argument is null if the command is not a
                // MaxaBeamCommand.
                OnDeviceMessageReceived(maxaBeamCommand);

                // Replies to user custom commands are only passed on through
                // OnDeviceMessageReceived and never change local state, so the user-command branch
                // further down is reached only if this return is removed.
                if (command.IsUserCommand == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevel.LEVEL_3, function + ": custom command response received.");
                    return;
                }

                // A command that is not a MaxaBeamCommand gives a null here, so the dereference
                // throws and the outer catch logs it.
                String eventMessage = ": Received - " + maxaBeamCommand.Response.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevel.LEVEL_3, function + eventMessage);

                // Strobe and program replies change no state. Strobe state only follows from beam
                // level and strobe rate feedback.
                if (maxaBeamCommand.Response is StrobeResponse)
                {
                    eventMessage = ": Unknown response - " + maxaBeamCommand.Response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + eventMessage);
                }
                else if (maxaBeamCommand.Response is ProgramResponse)
                {
                    eventMessage = ": Unknown response - " + maxaBeamCommand.Response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + eventMessage);
                }
                else if (maxaBeamCommand.Response is WriteFeedbackResponse)
                {
                    // The as cast cannot give null here because the is test has already passed.
                    processWriteFeedbackResponse(maxaBeamCommand.Response as WriteFeedbackResponse);
                }
                else
                {
                    if (command.IsUserCommand == true)
                    {
                        // The message and response are checked before any character indexing, so
                        // empty input is logged and dropped rather than thrown.
                        if ((String.IsNullOrEmpty(command.Message) || (command.Message.Length < 1) ||
                             (maxaBeamCommand.Response == null)    || String.IsNullOrEmpty(maxaBeamCommand.Response.Message)))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + ": invalid user command or response");
                            return;
                        }

                        // Replies starting with either prefix are logged as invalid and dropped
                        // without changing state.
                        if (maxaBeamCommand.Response.Message.StartsWith("Invalid") ||
                            maxaBeamCommand.Response.Message.StartsWith("nvalid"))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + ": invalid user response");
                            return;
                        }

                        // For a custom command the first letter picks the command family and the
                        // next two letters pick the feedback type, so the message must be at least
                        // three characters long or indexing throws into the catch.
                        switch (command.Message[0])
                        {
                            // beam response?
                            case 'B':
                                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + eventMessage);
                                return;

                            // write feedback response?
                            case 'W':
                                {
                                    // Builds a two-character code from the second and third
                                    // characters, so a message "WXY..." gives "XY", and compares
                                    // it with the feedback command codes.
                                    String match = String.Empty + command.Message[1] + command.Message[2];

                                    // The codes come from the WriteFeedbackCommands table, indexed
                                    // by WriteFeedbackCommandType. The temperature case compares
                                    // with the literal "TM" instead.
                                    if (match == WriteFeedbackCommand.WriteFeedbackCommands[(int)WriteFeedbackCommand.WriteFeedbackCommandType.BeamLevel])
                                    {
                                        // The raw response is wrapped in the matching typed
                                        // response, so a custom query's reply updates state
                                        // through the same path as a built-in query.
                                        processWriteFeedbackResponse(new WriteFeedbackBeamLevelResponse(command.Response));
                                        return;
                                    }
                                    else if (match == WriteFeedbackCommand.WriteFeedbackCommands[(int)WriteFeedbackCommand.WriteFeedbackCommandType.StrobePercentage])
                                    {
                                        processWriteFeedbackResponse(new WriteFeedbackStrobePercentageResponse(command.Response));
                                        return;
                                    }
                                    else if (match == WriteFeedbackCommand.WriteFeedbackCommands[(int)WriteFeedbackCommand.WriteFeedbackCommandType.StrobeRate])
                                    {
                                        processWriteFeedbackResponse(new WriteFeedbackStrobeRateResponse(command.Response));
                                        return;
                                    }
                                    else if (match == "TM")
                                    {
                                        processWriteFeedbackResponse(new WriteFeedbackTemperatureResponse(command.Response));
                                        return;
                                    }
                                    else if (match == WriteFeedbackCommand.WriteFeedbackCommands[(int)WriteFeedbackCommand.WriteFeedbackCommandType.Version])
                                    {
                                        processWriteFeedbackResponse(new WriteFeedbackVersionResponse(command.Response));
                                        return;
                                    }
                                    else if (match == WriteFeedbackCommand.WriteFeedbackCommands[(int)WriteFeedbackCommand.WriteFeedbackCommandType.ZoomPosition])
                                    {
                                        processWriteFeedbackResponse(new WriteFeedbackZoomPositionResponse(command.Response));
                                        return;
                                    }
                                    break;
                                }

                            default:
                                break;
                        }
                    }

                    // Reached by any response type not handled above, and by user messages whose
                    // first letter or code matched nothing.
                    eventMessage = ": Unknown response - ";
                    if (maxaBeamCommand != null && maxaBeamCommand.Response != null)
                    {
                        eventMessage += maxaBeamCommand.Response.Message;
                    }
                    else
                    {
                        eventMessage += "<null>";
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + eventMessage);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so one bad reply does not stop the
                // handling of later ones.
                String eventMessage = ": Exception caught - " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevel.LEVEL_0, function + eventMessage);
            }
        }

        private void processWriteFeedbackResponse(WriteFeedbackResponse response)
        {
            string function = className + "processWriteFeedbackResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // A null here is a reply that is not a write-feedback response, which the caller's
            // catch logs.
            if (response == null)
            {
                throw new ArgumentException("response is not WriteFeedbackResponse");
            }

            try
            {
                // read response messages
                if (response is WriteFeedbackBeamLevelResponse)
                {
                    try
                    {
                        WriteFeedbackBeamLevelResponse beamResponse = (WriteFeedbackBeamLevelResponse)response;

                        // The state is stored first, so the switch below and later rate replies
                        // see the newly reported state.
                        this.SpotlightState = beamResponse.BeamLevel;

                        switch (this.SpotlightState)
                        {
                            // High, Low and Normal all mean the beam is lit. Strobe is forced off
                            // only if the beam was already powered; otherwise
                            // updateSpotlightProperties marks power on and may resend the stored
                            // strobe settings.
                            case SpotlightStateType.High:
                                if (this.PowerState)
                                {
                                    updateStrobeState(StrobeStateType.Off);
                                }
                                // Example: with the beam off, setting BeamLevel to High sets
                                // setSpotlightProperties and queues BeamOnHigh. The High reply
                                // skips the strobe reset because power is still false.
                                // updateSpotlightProperties then sets power on and may resend the
                                // stored strobe, and beamLevel becomes High with a notification.
                                updateSpotlightProperties();
                                if (this.beamLevel != BeamLevelType.High)
                                {
                                    this.beamLevel = BeamLevelType.High;
                                    OnPropertyChanged("BeamLevel");
                                }
                                break;

                            case SpotlightStateType.Low:
                                if (this.PowerState)
                                {
                                    updateStrobeState(StrobeStateType.Off);
                                }
                                updateSpotlightProperties();
                                if (this.beamLevel != BeamLevelType.Low)
                                {
                                    this.beamLevel = BeamLevelType.Low;
                                    OnPropertyChanged("BeamLevel");
                                }
                                break;

                            case SpotlightStateType.Normal:
                                if (this.PowerState)
                                {
                                    updateStrobeState(StrobeStateType.Off);
                                }
                                updateSpotlightProperties();
                                if (this.beamLevel != BeamLevelType.Normal)
                                {
                                    this.beamLevel = BeamLevelType.Normal;
                                    OnPropertyChanged("BeamLevel");
                                }
                                break;

                            // Off and OffLowVoltage only clear the base power flag, so beam level,
                            // strobe and zoom keep their last values for the next power on.
                            case SpotlightStateType.Off:
                                base.PowerState = false;
                                break;

                            case SpotlightStateType.OffLowVoltage:
                                base.PowerState = false;
                                break;

                            // During strobe the beam level is shown as Normal, and the strobe
                            // state is worked out from the last strobe rate.
                            case SpotlightStateType.Strobe:
                                // The strobe state comes from strobeRate alone. For example, a
                                // rate of 10 gives OnAt10Hz and a rate of 7 gives OnAtRateXX.
                                updateStrobeState();
                                updateSpotlightProperties();
                                if (this.beamLevel != BeamLevelType.Normal)
                                {
                                    this.beamLevel = BeamLevelType.Normal;
                                    OnPropertyChanged("BeamLevel");
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    catch (System.ArgumentOutOfRangeException)
                    {
                        // panic and clear the serial port.
                        recoverFromCrash();
                        // An ArgumentOutOfRangeException from this branch resets all local state,
                        // clears the transmit buffer and restarts with a version query. One source
                        // is the range checks in StrobeOnAtRateXX or StrobeOnAtPercentageXX,
                        // reached when stored strobe settings are resent.
                        String eventMessage = ": Error processing WriteFeedbackBeamLevelResponse - send another WriteFeedbackBeamLevelResponse";
                        Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + eventMessage);
                    }
                }
                else if (response is WriteFeedbackStrobePercentageResponse)
                {
                    WriteFeedbackStrobePercentageResponse percentageResponse = (WriteFeedbackStrobePercentageResponse)response;

                    // The percentage reply is stored as reported, with no clamping, unlike zoom
                    // position replies.
                    if (this.strobePercentage != percentageResponse.StrobePercentage)
                    {
                        this.strobePercentage = percentageResponse.StrobePercentage;
                        OnPropertyChanged("StrobePercentage");
                    }
                }
                else if (response is WriteFeedbackStrobeRateResponse)
                {
                    WriteFeedbackStrobeRateResponse rateResponse = (WriteFeedbackStrobeRateResponse)response;

                    // The rate reply is stored as reported, so a value outside
                    // STROBE_RATE_MINIMUM..STROBE_RATE_MAXIMUM can be kept.
                    if (this.strobeRate != rateResponse.StrobeRate)
                    {
                        this.strobeRate = rateResponse.StrobeRate;
                        OnPropertyChanged("StrobeRate");
                    }

                    // The rate reply only changes the strobe state while the unit reports strobe;
                    // while the beam is steady the strobe state is left alone.
                    if (this.SpotlightState == SpotlightStateType.Strobe)
                    {
                        updateStrobeState();
                    }
                }
                else if (response is WriteFeedbackTemperatureResponse)
                {
                    WriteFeedbackTemperatureResponse temperatureResponse = (WriteFeedbackTemperatureResponse)response;

                    // The temperature is kept as display text with a Celsius suffix, for example a
                    // reading of 41 becomes "41˚ C".
                    this.Temperature = temperatureResponse.Temperature.ToString() + "˚ C";
                }
                else if (response is WriteFeedbackVersionResponse)
                {
                    WriteFeedbackVersionResponse versionResponse = (WriteFeedbackVersionResponse)response;

                    // The version gates the strobe percentage and rate queries; until this reply
                    // arrives versionNumber stays 0 and those queries are skipped.
                    this.versionNumber = versionResponse.Version;
                    // DeviceVersion holds the float as text, so a version of 3.5f becomes "3.5".
                    this.DeviceVersion = this.versionNumber.ToString();

                    this.IsLaser = versionResponse.IsLaser;

                    if (this.IsLaser)
                    {
                        this.DeviceDescription = DEVICE_DESCRIPTION_LASER;
                    }
                    // Startup ends at the version reply only for a laser; a spotlight stays in
                    // startup until a zoom position reply arrives, which is what sets
                    // StartupComplete true further down.
                    this.StartupComplete = this.IsLaser;    // true for laser, false for spotlight (continue startup)
                    // Status is polled straight away rather than on the next timer tick. For a
                    // laser this queries only beam level and temperature.
                    QueryStatus();
                }
                else if (response is WriteFeedbackZoomPositionResponse)
                {
                    // Any zoom position reply completes startup, so QueryStatus stops issuing zoom
                    // and strobe queries while the beam is off once this has run.
                    this.StartupComplete = true;

                    WriteFeedbackZoomPositionResponse zoomPositionResponse = (WriteFeedbackZoomPositionResponse)response;
                    int newPosition = zoomPositionResponse.ZoomPosition;
                    // The reported position is clamped to 0..ZOOM_POSITION_MAXIMUM before it is
                    // stored, so a reply of 120 is kept as 99 and a reply of -3 as 0.
                    if (newPosition < 0)
                    {
                        newPosition = 0;
                    }
                    else if (newPosition > ZOOM_POSITION_MAXIMUM)
                    {
                        newPosition = ZOOM_POSITION_MAXIMUM;
                    }

                    if (this.zoomPosition != newPosition)
                    {
                        this.zoomPosition = newPosition;
                        OnPropertyChanged("ZoomPosition");
                    }
                }
                else
                {
                    String eventMessage = ": Unknown response - " + response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceLevel.LEVEL_2, function + eventMessage);
                }
            }
            catch (Exception e)
            {
                // Exceptions from any branch other than the beam level recovery are logged here
                // and not rethrown, so ProcessReceivedMessage's own catch never sees them.
                String eventMessage = ": Exception caught - " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceLevel.LEVEL_0, function + eventMessage);
            }
        }

        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        {
            string function = className + "HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Each tick polls through QueryStatus. The interval comes from InitializeProperties or
            // LoadOptionSettings, whichever ran last.
            QueryStatus();
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string function = className + "OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Adds only a trace before the base raises the event; ProcessReceivedMessage calls
            // this for every reply.
            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string function = className + "OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            base.OnDeviceMessageSent(message);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string function = className + "ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            String value = String.Empty;

            // Only the PowerOffOnClose element is handled here; every other element name goes to
            // the base parser.
            switch (reader.Name)
            {
                case XML_PowerOffOnClose:
                    value = GetXmlText(reader);
                    // Boolean.Parse throws on any text other than true or false, regardless of
                    // case.
                    this.PowerOffOnClose = Boolean.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceLevel.LEVEL_6, function + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string function = className + "ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws ArgumentException if the key is already present, for example if
            // the base has added the same key.
            hashtable.Add(XML_PowerOffOnClose, this.PowerOffOnClose);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string function = className + "FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // The key is cast to string, so an entry with a key of another type throws
            // InvalidCastException.
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_PowerOffOnClose:
                    // The cast throws if the entry value is not a boxed bool.
                    this.PowerOffOnClose = (Boolean)entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion Local event handler methods
        #region private local methods

        private void recoverFromCrash()
        {
            string function = className + "recoverFromCrash";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // The order matters: fields are reset first, queued commands are dropped next, then
            // startup is rerun. The timer and timeout intervals return to class defaults and
            // PowerOffOnClose to DEFAULT_POWER_OFF_ON_CLOSE, replacing any loaded option values.
            InitializeProperties();
            ClearTransmitBuffer();
            StartupQuery();
        }

        private void setBeamLevel(BeamLevelType value)
        {
            string function = className + "setBeamLevel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // setSpotlightProperties is set only when this call turns the beam on from off, so the
            // next lit beam reply can push the stored strobe settings to the unit once.
            this.setSpotlightProperties = !this.PowerState;

            BeamCommand command = null;

            switch (value)
            {
                case BeamLevelType.Low:
                    command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnLow);
                    break;

                case BeamLevelType.Normal:
                    command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnNormal);
                    break;

                case BeamLevelType.High:
                    command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnHigh);
                    break;

                // An unsupported level clears the flag before throwing, so a later beam reply does
                // not push strobe settings.
                default:
                    this.setSpotlightProperties = false;
                    throw new System.NotImplementedException(value.ToString());
            }
            // beamLevel is not changed here. The query that follows lets the beam reply set it
            // along with the power flag.
            AddCommandToTransmitQueue(command);

            QueryBeamLevel();

            // Units older than MINIMUM_DEVICE_VERSION cannot be queried for strobe, so the local
            // strobe state is resent whenever the beam level changes.
            if ((this.versionNumber < MINIMUM_DEVICE_VERSION) && (value != this.beamLevel))
            {
                // Example: a unit below MINIMUM_DEVICE_VERSION strobing at OnAt10Hz, with the
                // level changed from Low to High, gets StrobeOnAt10Hz queued again. At power on
                // setPowerState passes the stored level, so value equals beamLevel and nothing is
                // resent here.
                setStrobeState(this.strobeState);
            }
        }

        private void powerBeamOff()
        {
            string function = className + "powerOff";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            BeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOff);
            // The power flag is not cleared here; the Off reply to the query that follows clears
            // it.
            AddCommandToTransmitQueue(command);

            QueryBeamLevel();
        }

        private void powerBeamOn()
        {
            string function = className + "powerBeamOn";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Used only for lasers by setPowerState. It does not set setSpotlightProperties, so
            // the lit reply pushes no strobe settings.
            BeamCommand command = new BeamCommand(BeamCommand.BeamCommandType.BeamOnNormal);
            AddCommandToTransmitQueue(command);

            QueryBeamLevel();
        }

        private void setStrobeState(StrobeStateType value)
        {
            string function = className + "setStrobeState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // While powered off, only the local value and UI change; the unit is sent nothing
            // until power on.
            if (this.PowerState == false)
            {
                if (this.strobeState != value)
                {
                    this.strobeState = value;
                    OnPropertyChanged("StrobeState");
                }
                return;
            }

            // Each case calls the matching public command method, which repeats the power check
            // and records the new strobeState itself, with StrobeOff doing so without a
            // notification.
            switch (value)
            {
                case StrobeStateType.Off:
                    StrobeOff();
                    break;

                case StrobeStateType.OnAt10Hz:
                    StrobeOnAt10Hz();
                    break;

                case StrobeStateType.OnAt25Hz:
                    StrobeOnAt25Hz();
                    break;

                case StrobeStateType.OnAt49Hz:
                    StrobeOnAt49Hz();
                    break;

                case StrobeStateType.OnAt5Hz:
                    StrobeOnAt5Hz();
                    break;

                case StrobeStateType.OnAtPercentageXX:
                    // The stored percentage and rate are resent as they are. The called methods
                    // range-check them and throw ArgumentOutOfRangeException if they fall outside.
                    StrobeOnAtPercentageXX(this.StrobePercentage);
                    break;

                case StrobeStateType.OnAtRateXX:
                    StrobeOnAtRateXX(this.StrobeRate);
                    break;

                default:
                    throw new System.NotImplementedException(value.ToString());
            }

            // After a state change the percentage and rate are queried again, which is a no-op on
            // units below MINIMUM_DEVICE_VERSION.
            if (this.strobeState != value)
            {
                QueryStrobePercentage();
                QueryStrobeRate();

                this.strobeState = value;
                OnPropertyChanged("StrobeState");
            }
        }

        private void setStrobeRate(int value)
        {
            string function = className + "setStrobeRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // The range check runs before the power test, so an invalid rate throws whether the
            // beam is on or off.
            if (value < STROBE_RATE_MINIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe rate out of range: " + value + ", min: " + STROBE_RATE_MINIMUM);
            }
            if (value > STROBE_RATE_MAXIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe rate out of range: " + value + ", max: " + STROBE_RATE_MAXIMUM);
            }

            // Store the property if laser is Off, while updating the laser's, and
            // updating the UI when the laser is On.  The UI will be the last update,
            // and assume that the laser has been updated successful.
            if (this.PowerState == false)
            {
                if (this.strobeRate != value)
                {
                    this.strobeRate = value;
                    OnPropertyChanged("StrobeRate");
                }
                return;
            }

            // While powered, a new rate is sent through StrobeOnAtRateXX, which also switches the
            // strobe state to OnAtRateXX. Setting StrobeRate therefore starts the strobe at that
            // rate.
            StrobeOnAtRateXX(value);
        }

        private void setStrobePercentage(int value)
        {
            string function = className + "setStrobePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (value < STROBE_PERCENTAGE_MINIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe percentage out of range: " + value + ", min: " + STROBE_PERCENTAGE_MINIMUM);
            }
            if (value > STROBE_PERCENTAGE_MAXIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Strobe percentage out of range: " + value + ", max: " + STROBE_PERCENTAGE_MAXIMUM);
            }

            // Store the property if laser is Off, while updating the laser's, and
            // updating the UI when the laser is On.  The UI will be the last update,
            // and assume that the laser has been updated successful.
            if (this.PowerState == false)
            {
                if (this.strobePercentage != value)
                {
                    this.strobePercentage = value;
                    OnPropertyChanged("StrobePercentage");
                }
                return;
            }

            // As with the rate, setting the percentage while powered switches the strobe state to
            // OnAtPercentageXX.
            StrobeOnAtPercentageXX(value);
        }

        private void setZoomPosition(int value)
        {
            string function = className + "setZoomPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (value < ZOOM_POSITION_MINIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Zoom position out of range: " + value + ", min: " + ZOOM_POSITION_MINIMUM);
            }
            if (value > ZOOM_POSITION_MAXIMUM)
            {
                throw new System.ArgumentOutOfRangeException(function + ": Zoom position out of range: " + value + ", max: " + ZOOM_POSITION_MAXIMUM);
            }

            // GoToPositionXX repeats the same bounds check and adds the connection check before it
            // queues the command.
            GoToPositionXX(value);
        }

        /// <summary>
        /// Power on restores the stored beam level on a spotlight but always uses Normal on a
        /// laser.
        /// </summary>
        private void setPowerState(bool value)
        {
            string function = className + "setPowerState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (value == false)
            {
                // Power off is only requested here; the base flag changes when the Off reply to
                // the queued beam level query arrives.
                powerBeamOff();
            }
            else
            {
                if (this.IsLaser == true)
                {
                    powerBeamOn();
                }
                else
                {
                    // PowerState is still false at this point, so setBeamLevel sets
                    // setSpotlightProperties and the lit reply may push the stored strobe
                    // settings.
                    setBeamLevel(this.beamLevel);
                }
            }
        }

        /// <summary>
        /// Runs on each lit beam reply; it only acts on the off-to-on change, sets the base power
        /// flag without sending a command, and clears setSpotlightProperties in every path so the
        /// stored strobe is pushed at most once.
        /// </summary>
        private void updateSpotlightProperties()
        {
            string function = className + "updateSpotlightProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            if (this.PowerState == true)
            {
                return;
            }

            // The base flag is set directly, avoiding the PowerState setter, which would call
            // setPowerState and queue another beam command.
            base.PowerState = true;

            if ((this.IsLaser == false) &&
                this.setSpotlightProperties &&
                DataManager.Instance.SettingUpdateSpotlightValues)
            {
                this.setSpotlightProperties = false;

                // The strobe settings are pushed only for a spotlight that was switched on by this
                // code and only when the global setting allows it.
                Debugging.TRACE_EVENT(TraceEventType.Critical, TraceLevel.LEVEL_6, function);

                setStrobeState(this.strobeState);
            }
            else
            {
                this.setSpotlightProperties = false;
            }
        }

        /// <summary>
        /// Older units cannot report the rate, so the value sent is trusted and stored; newer units
        /// are queried and their reply stores the real rate.
        /// </summary>
        private void updateStrobeRate(int rate)
        {
            string function = className + "updateStrobeRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // update local value
            if (this.strobeRate != rate)
            {
                if (this.versionNumber < MINIMUM_DEVICE_VERSION)
                {
                    this.strobeRate = rate;
                    OnPropertyChanged("StrobeRate");
                }
                else
                {
                    // On newer units the local rate stays at its old value until the rate reply
                    // arrives, so StrobeRate can show the previous value for a short time.
                    QueryStrobeRate();
                }
            }

            // On MaxaBeam version 3.5, we want to keep the beam level zero
            // when the strobe is active.  Otherwise the beam level will
            // revert back to one, and the strobe rate will change from 2 Hz
            // to 23 Hz.
            if (this.beamLevel != BeamLevelType.Normal)
            {
                if (this.versionNumber >= MINIMUM_DEVICE_VERSION)
                {
                    QueryBeamLevel();
                }
            }
        }

        /// <summary>
        /// Older units cannot report the percentage, so the value sent is trusted and stored; newer
        /// units are queried and their reply stores the real percentage.
        /// </summary>
        private void updateStrobePercentage(int percentage)
        {
            string function = className + "updateStrobePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // update local value
            if (this.strobePercentage != percentage)
            {
                if (this.versionNumber < MINIMUM_DEVICE_VERSION)
                {
                    this.strobePercentage = percentage;
                    OnPropertyChanged("StrobePercentage");
                }
                else
                {
                    // As with the rate, newer units keep the old percentage until the percentage
                    // reply updates it.
                    QueryStrobePercentage();
                }
            }

            // As after a rate change, newer units are asked for the beam level the strobe left.
            if (this.beamLevel != BeamLevelType.Normal)
            {
                if (this.versionNumber >= MINIMUM_DEVICE_VERSION)
                {
                    QueryBeamLevel();
                }
            }
        }

        /// <summary>
        /// Called for Strobe beam replies and for rate replies while strobing. For example, rate 25
        /// gives OnAt25Hz and rate 12 gives OnAtRateXX.
        /// </summary>
        private void updateStrobeState()
        {
            string function = className + "updateStrobeState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // A rate of 0 means strobe off, and 5, 10, 25 and 49 match the fixed strobe commands;
            // any other rate is shown as a user-chosen rate.
            switch (this.strobeRate)
            {
                case 0:
                    updateStrobeState(StrobeStateType.Off);
                    break;

                case 5:
                    updateStrobeState(StrobeStateType.OnAt5Hz);
                    break;

                case 10:
                    updateStrobeState(StrobeStateType.OnAt10Hz);
                    break;

                case 25:
                    updateStrobeState(StrobeStateType.OnAt25Hz);
                    break;

                case 49:
                    updateStrobeState(StrobeStateType.OnAt49Hz);
                    break;

                default:
                    // A reported 23 Hz on version 3.5 is treated as the 49 Hz setting, as the
                    // comment below explains.
                    if ((this.strobeRate == 23) && (this.versionNumber == 3.5f))
                    {
                        // version 3.5 bug: beam level to 1 changes the strobe rate to 23 Hz
                        updateStrobeState(StrobeStateType.OnAt49Hz);
                    }
                    else
                    updateStrobeState(StrobeStateType.OnAtRateXX);
                    break;
            }
        }

        private void updateStrobeState(StrobeStateType state)
        {
            string function = className + "updateStrobeState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceLevel.LEVEL_6, function);

            // Only stores and notifies, and sends nothing to the unit, unlike setStrobeState. This
            // makes it the path used when a reply reports the state.
            if (this.strobeState != state)
            {
                this.strobeState = state;
                OnPropertyChanged("StrobeState");
            }
        }

        #endregion private local methods
    }
}
#pragma warning restore 1591
