/*
 * Holds the constants, per-model limit fields, XML element names and change-notifying properties
 * of the pan-tilt device, plus one command that refuses GPS moves. Every property whose setter
 * writes a backing field compares the new value with the stored one. Only when they differ does it
 * store the value and raise OnPropertyChanged, so listeners see each real change once and
 * assigning an equal value stays silent. The field is set before the event is raised, so handlers
 * read the new value. A jog change also raises JogSpeed and JogPercent, because both are computed
 * from the jog field. Properties marked XmlElement take their element names from the XML_
 * constants.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;

using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    /// <summary>
    /// Constants, XML keys, backing fields and the first properties of the MOXA pan-tilt device
    /// (the block the other MoxaDevice pieces build on).
    /// </summary>
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
    {
        #region Constants
        /// <summary>
        /// Prefix of trace and exception texts; for example, the MoveToGpsCoordinates message
        /// starts with MoxaDevice::MoveToGpsCoordinates.
        /// </summary>
        public const string className = "MoxaDevice";
        public const string DEFAULT_DEVICE_DESCRIPTION = "MOXA Pan-Tilt Device";

        /// <summary>
        /// Port numbers of the unit; DataManager's port settings use the same four values as
        /// fallbacks, so the two should be changed together.
        /// </summary>
        public const int MOXA_WEB_APP_PORT = 8060;                  // TCP 8060
        public const int MOXA_PAN_TILT_COMMAND_PORT = 10100;        // TCP 10100 for interactive messages
        private const int MOXA_FTP_PORT = 21;
        private const int MOXA_TELNET_PORT = 23;

        /// <summary>
        /// Same 6000 as the fallback of DataManager's SettingDefaultStatusTimerInterval.
        /// </summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 6000;
        private const double MOXA_STATUSTIMER_INTERVAL_WHILE_MOVING = 0x2EE;
        private const double MOXA_STATUSTIMER_INTERVAL_WHILE_RESETING = 0x5DC;

        /// <summary>
        /// Raw jog magnitude that counts as full speed: JogSpeed and JogPercent both divide by it,
        /// so a raw jog of 125 gives SpeedMaximum and 100 percent.
        /// </summary>
        public const int MAXIMUM_MACHINE_JOG = 125;                 // percent
        public const float DEFAULT_MAXIMUM_PAN_ACCELERATION = 120f;

        public const int SETPOINT_COUNT = 32;

        /// <summary>
        /// Raw soft limit ranges (hundredths of a degree) of the 1000RX and 500RX machines.
        /// </summary>
        private const int DEFAULT_MACHINE_SOFTLIMIT_PAN_MAXIMUM = SoftLimitType.DEFAULT_RAW_PAN_MAXIMUM;
        /// <summary>
        /// The first model's ranges come from SoftLimitType's raw defaults, so changing those
        /// defaults changes these constants too.
        /// </summary>
        private const int DEFAULT_MACHINE_SOFTLIMIT_PAN_MINIMUM = SoftLimitType.DEFAULT_RAW_PAN_MINIMUM;
        private const int DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM = SoftLimitType.DEFAULT_RAW_TILT_MAXIMUM;
        private const int DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM = SoftLimitType.DEFAULT_RAW_TILT_MINIMUM;
        /// <summary>
        /// The second model's ranges are literals in hundredths of a degree: 18000 is 180 degrees,
        /// so pan spans -180 to +180 degrees and tilt spans -90 to +45 degrees.
        /// </summary>
        private const int DEFAULT_MACHINE_SOFTLIMIT_PAN_MAXIMUM_500RX = 18000;
        private const int DEFAULT_MACHINE_SOFTLIMIT_PAN_MINIMUM_500RX = -18000;
        private const int DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM_500RX = 4500;
        private const int DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM_500RX = -9000;

        // Firmware
        protected const string ELMO_OPEN_FILE_DIALOG_FILE = "atcd";
        /// <summary>
        /// File name prefixes of the two drive firmware kinds; the filters below match files whose
        /// names start with them.
        /// </summary>
        protected const string AMC_OPEN_FILE_DIALOG_FILE = "rxd";

        private const string FILTER_SUPPORTED_FILES = "All supported firmware files |atcd*;rxd*";
        private const string FILTER_ELMO = "Elmo drive firmware files |atcd*";
        private const string FILTER_AMC = "AMC drive firmware files |rxd*";
        private const string FILTER_ALL_FILES = "All files |*";

        /// <summary>
        /// A FileDialog filter string of description|pattern pairs joined by |. The first pair
        /// lists both prefixes separated by ;, so with the default filter index of 1 the dialog
        /// shows both firmware kinds. The last pair shows every file.
        /// </summary>
        protected const string DEFAULT_OPEN_FILE_DIALOG_FILTER = FILTER_SUPPORTED_FILES + "|" + FILTER_ELMO + "|" + FILTER_AMC + "|" + FILTER_ALL_FILES;
        public const int FACTORY_ORIGIN_BOUNDARY = 2000;

        // AMC drive debug codes
        private const string AMC_DRIVE_CURRENT = "01100301";
        private const string AMC_FEEDBACK_HARDWARE_DIAGNOSTICS = "01270004";
        private const string AMC_DRIVE_STATUS = "01020007";
        private const string AMC_DRIVE_STATUS_HISTORY = "01030007";
        private const string AMC_INTERFACE_INPUT_REGISTERS = "01450004";

        /// <summary>
        /// XML element names used by the XmlElement attributes below; changing a string changes the
        /// name XmlSerializer writes and looks for, so a value saved under the old name is no
        /// longer read back.
        /// </summary>
        private const string XML_FtpPort = "Ftp";
        private const string XML_TelnetPort = "Telnet";

        private const string XML_LoginUsername = "Username";
        private const string XML_LoginPassword = "Password";
        private const string XML_StowOnClose = "StowOnClose";
        private const string XML_MovingStatusTimerInterval = "MovingTimer";
        private const string XML_StowCoordinates = "Stow";
        private const string XML_HomeCoordinates = "Home";
        #endregion

        #region Private data members

        private Queue<string> statusMessageLog = new Queue<string>();
        private Queue<DateTime> statusTimeStampLog = new Queue<DateTime>();

        private bool waitForOneMoreGetPositionAndMoveStatusResponse;

        /// <summary>
        /// This flag is used to indicate we are actively restoring defaults.  Used by the device views 
        /// to disable some context menu items temporarily.
        /// </summary>
        private bool restoringDefaults = false;

        private double moxaStatusTimerInterval;
        private double moxaStatusTimerIntervalWhileMoving;
        private double moxaStatusTimerIntervalWhileReseting;

        private PhysicsLimitType desiredSpeedLimits;

        private BackgroundWorker backgroundWorkerFirmwareUpdate;

        private BackgroundWorker backgroundWorkerFileDelete;

        private MoxaFirmwareUpdateResultType firmwareUpdateResult;

        /// <summary>
        /// A System.Timers.Timer, so unless a SynchronizingObject is set, its Elapsed handler runs
        /// on a thread-pool thread rather than on the UI thread.
        /// </summary>
        private System.Timers.Timer limitSwitchTestTimer;

        /// <summary>
        /// Backing lists of the read-only Setpoints, SoftLimits and LimitSwitches properties. Those
        /// properties return AsReadOnly wrappers over these same lists, so a caller sees later
        /// changes made here but cannot add or remove items.
        /// </summary>
        private List<SoftLimitType> softLimits;
        private List<SoftLimitType> limitSwitches;
        private List<CoordinatesFloatType> setpoints;

        /// <summary>
        /// Per-model limit values, one set for each model suffix: raw soft limits and offsets as
        /// ints, and speed, acceleration and deceleration maxima as floats.
        /// </summary>
        private int softlimitRawPanMaximum1000RX;
        private int softlimitRawPanMinimum1000RX;
        private int softlimitRawTiltMaximum1000RX;
        private int softlimitRawTiltMinimum1000RX;

        private int softlimitRawPanMaximum500RX;
        private int softlimitRawPanMinimum500RX;
        private int softlimitRawTiltMaximum500RX;
        private int softlimitRawTiltMinimum500RX;

        private int offsetRawPanMaximum1000RX;
        private int offsetRawPanMinimum1000RX;
        private int offsetRawTiltMaximum1000RX;
        private int offsetRawTiltMinimum1000RX;

        private int offsetRawPanMaximum500RX;
        private int offsetRawPanMinimum500RX;
        private int offsetRawTiltMaximum500RX;
        private int offsetRawTiltMinimum500RX;

        private float speedPanMaximum1000RX;
        private float speedTiltMaximum1000RX;
        private float speedPanMaximum500RX;
        private float speedTiltMaximum500RX;

        private float accelerationPanMaximum1000RX;
        private float accelerationTiltMaximum1000RX;
        private float accelerationPanMaximum500RX;
        private float accelerationTiltMaximum500RX;

        private float decelerationPanMaximum1000RX;
        private float decelerationTiltMaximum1000RX;
        private float decelerationPanMaximum500RX;
        private float decelerationTiltMaximum500RX;

        private float lastPanAbsoluteValue;
        private float lastTiltAbsoluteValue;

        private float lastPanSpeedLimitsValue;
        private float lastTiltSpeedLimitsValue;

        private CoordinatesFloatType stowCoordinates;
        private CoordinatesFloatType homeCoordinates;

        /// <summary>
        /// Null until a jog value is set; JogSpeed and JogPercent check for null and report zero on
        /// both axes until then.
        /// </summary>
        private JogType jog;

        /// <summary>
        /// Each position is kept both as a float pair and as a raw pair; the raw properties notify
        /// under their own names, so a binding on one form sees no event from the other.
        /// </summary>
        private CoordinatesFloatType offsetCoordinates;
        private CoordinatesRawType offsetCoordinatesRaw;

        private CoordinatesFloatType absoluteCoordinates;

        private CoordinatesFloatType offsetAngle;
        private CoordinatesRawType offsetAngleRaw;

        private bool invertedStatus;
        /// <summary>
        /// Read by the tour form through MoveStatus: a point counts as reached only while this is
        /// false.
        /// </summary>
        private bool moveStatus;
        private MachineStatusType machineStatus;

        private string serialNumber;
        private string firmwareRevision;
        private string machineName;

        private DriveDetailStatusType panDriveDetailStatus;
        private DriveDetailStatusType tiltDriveDetailStatus;

        private SpeedLimitsType speedLimits;
        private AccelerationLimitsType accelerationLimits;
        private AccelerationLimitsType decelerationLimits;

        private bool internalIpPortPingResponseIsValid;

        private MoxaDevice.PanTiltErrorStatusType errorStatus;

        private PanTiltServoDriveType panTiltServoDrive;

        /// <summary>
        /// Backs TourIsRunning, the one runtime flag here with a public setter; the tour form sets
        /// it when a tour starts and clears it when the tour stops.
        /// </summary>
        private bool tourIsRunning;

        // On WPF Close, do we stow the device first?
        private bool stowOnClose;

        private LimitSwitchTestStatusType limitsTestStatus;

        private string lastRawResponse;

        private int pelcoPort;

        private ExtendedVersionInformation extendedVersionInformation;

        /// <summary>
        /// Backing tuples of the raw and float maxima properties; their setters never store the
        /// caller's tuple but a new one built from its Pan and Tilt.
        /// </summary>
        private PanTiltTuple<int, int> softlimitMaximumRaw;
        private PanTiltTuple<int, int> softlimitMinimumRaw;

        private PanTiltTuple<int, int> offsetMaximumRaw;
        private PanTiltTuple<int, int> offsetMinimumRaw;

        private PanTiltTuple<float, float> speedMaximum;
        private PanTiltTuple<float, float> accelerationMaximum;
        private PanTiltTuple<float, float> decelerationMaximum;

        /// <summary>
        /// Each monitored drive value pairs a flag with its latest reading, one pair per axis for
        /// current and one for health.
        /// </summary>
        private bool monitorPanDriveCurrent;
        private double panDriveCurrent;

        private bool monitorTiltDriveCurrent;
        private double tiltDriveCurrent;

        private bool monitorPanDriveHealth;
        private double panDriveHealth;

        private bool monitorTiltDriveHealth;
        private double tiltDriveHealth;

        private CoordinatesRawType factoryOriginRaw;
        private PanTiltTuple<float, float> factoryOrigin;

        #endregion

        #region Public members

        #region Public read-only properties

        /// <summary>
        /// Jog is the current jog speed command being sent to the MNS device.  Reported as 2 byte signed (raw).
        /// </summary>
        [XmlIgnore]
        public JogType Jog
        {
            get { return jog; }
            // Jog changes come only from inside the device, since this setter is private. Three
            // notifications are raised because JogSpeed and JogPercent are computed from jog and
            // have no setters of their own to raise them. Each change is also traced at Critical
            // level with its new value.
            private set
            {
                if (!jog.Equals(value))
                {
                    jog = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": Jog: " + jog);
                    OnPropertyChanged("Jog");
                    OnPropertyChanged("JogSpeed");
                    OnPropertyChanged("JogPercent");
                }
            }
        }

        /// <summary>
        /// Jog speed is the jog in the units of SpeedMaximum (the inverse of SetJogSpeed's scaling).
        /// </summary>
        [XmlIgnore]
        public PanTiltTuple<float, float> JogSpeed
        {
            get
            {
                if (jog == null)
                {
                    return new PanTiltTuple<float, float>(0.0f, 0.0f);
                }
                // Scales each raw axis by SpeedMaximum over MAXIMUM_MACHINE_JOG; for example, a
                // raw pan of -25 with a SpeedMaximum.Pan of 60 gives -25 * 60 / 125 = -12.
                return new PanTiltTuple<float, float>(jog.Pan.Value * (float)SpeedMaximum.Pan / MAXIMUM_MACHINE_JOG, jog.Tilt.Value * (float)SpeedMaximum.Tilt / MAXIMUM_MACHINE_JOG);
            }
        }

        /// <summary>
        /// Jog percent is the jog scaled as a signed float.  Expressed as a real number with a range of -1.0 to 1.0.
        /// Calculated from Jog.
        /// </summary>
        [XmlIgnore]
        public PanTiltTuple<float, float> JogPercent
        {
            get
            {
                if (jog == null)
                {
                    return new PanTiltTuple<float, float>(0.0f, 0.0f);
                }

                // Dividing by the float constant makes the result a float percent: raw 125 gives
                // 100, raw -50 gives -40 and raw 1 gives 0.8.
                float panValue = 100 * jog.Pan.Value / (float)MAXIMUM_MACHINE_JOG;
                float tiltValue = 100 * jog.Tilt.Value / (float)MAXIMUM_MACHINE_JOG;

                return new PanTiltTuple<float, float>(panValue, tiltValue);
            }
        }

        /// <summary>
        /// This is the coordinate of the offset, so that setting this 
        /// command makes the absolute position equal to this declared coordinate.
        /// </summary>
        [XmlIgnore]
        public CoordinatesFloatType OffsetCoordinates
        {
            // The tour form compares these values, within its arrival tolerance, with each tour
            // point's pan and tilt angles, so tour angles are taken in these offset coordinates
            // rather than in AbsoluteCoordinates.
            get { return offsetCoordinates; }
            private set
            {
                // The value changes only when Equals reports a difference, so assigning an equal
                // offset raises no event.
                if (!offsetCoordinates.Equals(value))
                {
                    offsetCoordinates = value;
                    OnPropertyChanged("OffsetCoordinates");
                }
            }
        }


        [XmlIgnore]
        public CoordinatesRawType OffsetCoordinatesRaw
        {
            get { return offsetCoordinatesRaw; }
            private set
            {
                if (!offsetCoordinatesRaw.Equals(value))
                {
                    offsetCoordinatesRaw = value;
                    OnPropertyChanged("OffsetCoordinatesRaw");
                }
            }
        }

        /// <summary>
        /// The current absolute position of the pan and tilt.
        /// </summary>
        [XmlIgnore]
        public CoordinatesFloatType AbsoluteCoordinates
        {
            get { return absoluteCoordinates; }
            private set
            {
                if (!absoluteCoordinates.Equals(value))
                {
                    absoluteCoordinates = value;
                    OnPropertyChanged("AbsoluteCoordinates");
                }
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<CoordinatesFloatType> Setpoints { get { return setpoints.AsReadOnly(); } }

        [XmlIgnore]
        public ReadOnlyCollection<SoftLimitType> SoftLimits { get { return softLimits.AsReadOnly(); } }

        [XmlIgnore]
        public ReadOnlyCollection<SoftLimitType> LimitSwitches { get { return limitSwitches.AsReadOnly(); } }

        /// <summary>
        /// This is the angle of the offset being applied to actual machine angles.
        /// </summary>
        [XmlIgnore]
        public CoordinatesFloatType OffsetAngle
        {
            get { return offsetAngle; }
            private set
            {
                if (!offsetAngle.Equals(value))
                {
                    offsetAngle = value;
                    OnPropertyChanged("OffsetAngle");
                }
            }
        }

        [XmlIgnore]
        public CoordinatesRawType OffsetAngleRaw
        {
            get { return offsetAngleRaw;}
            private set
            {
                if (!offsetAngleRaw.Equals(value))
                {
                    offsetAngleRaw = value;
                    OnPropertyChanged("OffsetAngleRaw");
                }
            }
        }

        [XmlIgnore]
        public bool InvertedStatus
        {
            get { return invertedStatus; }
            private set
            {
                // Bool properties compare with == rather than Equals; the effect is the same
                // change-only notification.
                if (!(invertedStatus == value))
                {
                    invertedStatus = value;
                    OnPropertyChanged("InvertedStatus");
                }
            }
        }

        [XmlIgnore]
        public bool MoveStatus
        {
            // The tour form waits for this to be false, together with both angles being within
            // tolerance, before it starts a point's dwell.
            get { return moveStatus; }
            private set
            {
                if (!(moveStatus == value))
                {
                    moveStatus = value;
                    // Raised only when the state changes, so listeners see one event when motion
                    // stops, not one for each assignment of false.
                    OnPropertyChanged("MoveStatus");
                }
            }
        }
        
        [XmlIgnore]
        public MachineStatusType MachineStatus
        {
            get { return machineStatus; }
            private set
            {
                if (!machineStatus.Equals(value))
                {
                    machineStatus = value;
                    OnPropertyChanged("MachineStatus");
                }
            }
        }
        
        /// <summary>
        /// Unlike its neighbours, this property carries no XmlIgnore, but because its setter is
        /// private, XmlSerializer leaves it out all the same.
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            private set
            {
                // String != compares contents, so assigning an identical serial number raises no
                // event.
                if (serialNumber != value)
                {
                    serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }

        [XmlIgnore]
        public string FirmwareRevision
        {
            get { return firmwareRevision; }
            private set
            {
                if (firmwareRevision != value)
                {
                    firmwareRevision = value;
                    OnPropertyChanged("FirmwareRevision");
                }
            }
        }

        [XmlIgnore]
        public string MachineName
        {
            get { return machineName; }
            private set
            {
                if (machineName != value)
                {
                    machineName = value;
                    OnPropertyChanged("MachineName");
                }
            }
        }

        [XmlIgnore]
        public DriveDetailStatusType PanDriveDetailStatus
        {
            get { return panDriveDetailStatus; }
            private set
            {
                if (!panDriveDetailStatus.Equals(value))
                {
                    panDriveDetailStatus = value;
                    OnPropertyChanged("PanDriveDetailStatus");
                }
            }
        }

        [XmlIgnore]
        public DriveDetailStatusType TiltDriveDetailStatus
        {
            get { return tiltDriveDetailStatus; }
            private set
            {
                if (!tiltDriveDetailStatus.Equals(value))
                {
                    tiltDriveDetailStatus = value;
                    OnPropertyChanged("TiltDriveDetailStatus");
                }
            }
        }

        [XmlIgnore]
        public SpeedLimitsType SpeedLimits
        {
            get { return speedLimits; }
            private set
            {
                if (!speedLimits.Equals(value))
                {
                    speedLimits = value;
                    // Speed, acceleration and deceleration limit changes are each traced at
                    // Critical level with ToLongString of the new value.
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": Speed limits: " + speedLimits.ToLongString());
                    OnPropertyChanged("SpeedLimits");
                }
            }
        }

        [XmlIgnore]
        public AccelerationLimitsType AccelerationLimits
        {
            get { return accelerationLimits; }
            private set
            {
                if (!accelerationLimits.Equals(value))
                {
                    accelerationLimits = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": Acceleration limits: " + accelerationLimits.ToLongString());
                    OnPropertyChanged("AccelerationLimits");
                }
            }
        }

        [XmlIgnore]
        public AccelerationLimitsType DecelerationLimits
        {
            get { return decelerationLimits; }
            private set
            {
                if (!decelerationLimits.Equals(value))
                {
                    decelerationLimits = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": Deceleration limits: " + decelerationLimits.ToLongString());
                    OnPropertyChanged("DecelerationLimits");
                }
            }
        }

        /// <summary>
        /// These are auto-properties, so unlike the properties above they raise no change
        /// notification when set.
        /// </summary>
        [XmlIgnore]
        protected PhysicsLimitType MachineSpeedLimits { get; private set; }

        /// <summary>
        /// This is the acceleration for both the pan and tilt axis.
        /// </summary>
        [XmlIgnore]
        protected PhysicsLimitType MachineAccelerationLimits { get; private set; }

        /// <summary>
        /// This is the deceleration for both the pan and tilt axis.
        /// </summary>
        [XmlIgnore]
        protected PhysicsLimitType MachineDecelerationLimits { get; private set; }

        [XmlIgnore]
        public bool InternalIpPortPingResponseIsValid
        {
            get { return internalIpPortPingResponseIsValid; }
            private set
            {
                if (!(internalIpPortPingResponseIsValid == value))
                {
                    internalIpPortPingResponseIsValid = value;
                    OnPropertyChanged("InternalIpPortPingResponseIsValid");
                }
            }
        }

        [XmlIgnore]
        public MoxaDevice.PanTiltErrorStatusType ErrorStatus
        {
            get { return errorStatus; }
            private set
            {
                if (!(errorStatus == value))
                {
                    errorStatus = value;
                    OnPropertyChanged("ErrorStatus");
                }
            }
        }

        /// <summary>
        /// IsNullable = true makes XmlSerializer write a null name as an element marked xsi:nil
        /// instead of leaving the element out; the same holds for the password below.
        /// </summary>
        [XmlElement(XML_LoginUsername, IsNullable = true)]
        public string MoxaLoginUsername { get; set; }

        [XmlElement(XML_LoginPassword, IsNullable = true)]
        public string MoxaLoginPassword { get; set; }

        /// <summary>
        /// FTP and Telnet ports of the unit, used for firmware updates.
        /// </summary>
        [XmlElement(XML_FtpPort)]
        public int FtpPort { get; set; }

        [XmlElement(XML_TelnetPort)]
        public int TelnetPort { get; set; }

        [XmlIgnore]
        public PanTiltServoDriveType PanTiltServoDrive
        {
            get { return panTiltServoDrive; }
            private set
            {
                if (!(panTiltServoDrive == value))
                {
                    panTiltServoDrive = value;
                    OnPropertyChanged("PanTiltServoDrive");
                }
            }
        }

        [XmlIgnore]
        public bool TourIsRunning
        {
            get { return tourIsRunning; }
            // Public so that the tour form can set it: true before its first move and false when
            // the tour is stopped. The form calls ImmediateStop only if this was true, and an
            // equal value raises nothing, so repeated stops notify once.
            set
            {
                if (!(tourIsRunning == value))
                {
                    tourIsRunning = value;
                    OnPropertyChanged("TourIsRunning");
                }
            }
        }

        [XmlElement(XML_StowCoordinates, IsNullable = true)]
        public CoordinatesFloatType StowCoordinates
        {
            get { return stowCoordinates; }
            // Protected, so only this class and its subclasses move the stow point; each change is
            // traced with the new value read back through the property.
            protected set
            {
                if (!stowCoordinates.Equals(value))
                {
                    stowCoordinates = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": StowCoordinates: " + StowCoordinates);
                    OnPropertyChanged("StowCoordinates");
                }
            }
        }

        [XmlElement(XML_HomeCoordinates, IsNullable = true)]
        public CoordinatesFloatType HomeCoordinates
        {
            get { return homeCoordinates; }
            // Protected like StowCoordinates, with the same trace on every change.
            protected set
            {
                if (!homeCoordinates.Equals(value))
                {
                    homeCoordinates = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, EndpointDescription + ": HomeCoordinates: " + HomeCoordinates);
                    OnPropertyChanged("HomeCoordinates");
                }
            }
        }

        [XmlElement(XML_StowOnClose, IsNullable = true)]
        public bool StowOnClose
        {
            get { return stowOnClose; }
            // The notification name is the XML key constant, whose text StowOnClose equals the
            // property name, so bindings on StowOnClose still see the event; changing the constant
            // would change both the XML element name and the event name.
            set
            {
                if (!(stowOnClose == value))
                {
                    stowOnClose = value;
                    OnPropertyChanged(XML_StowOnClose);
                }
            }
        }

        [XmlIgnore]
        public LimitSwitchTestStatusType LimitsTestStatus
        {
            get { return limitsTestStatus; }
            private set
            {
                if (!(limitsTestStatus == value))
                {
                    limitsTestStatus = value;
                    OnPropertyChanged("LimitsTestStatus");
                }
            }
        }

        [XmlIgnore]
        public string LastRawResponse
        {
            get { return lastRawResponse; }
            private set
            {
                if (lastRawResponse != value)
                {
                    lastRawResponse = value;
                    OnPropertyChanged("LastRawResponse");
                }
            }
        }

        /// <summary>
        /// Private setter and XmlIgnore, unlike the FTP and Telnet ports, which have public setters
        /// and XmlElement names.
        /// </summary>
        [XmlIgnore]
        public int PelcoPort
        {
            get { return pelcoPort; }
            private set
            {
                if (!(pelcoPort == value))
                {
                    pelcoPort = value;
                    OnPropertyChanged("PelcoPort");
                }
            }
        }

        [XmlIgnore]
        public ExtendedVersionInformation ExtendedVersionInformation
        {
            get { return extendedVersionInformation; }
            private set
            {
                if (!extendedVersionInformation.Equals(value))
                {
                    extendedVersionInformation = value;
                    OnPropertyChanged("ExtendedVersionInformation");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<int, int> SoftlimitMaximumRaw
        {
            get { return softlimitMaximumRaw; }
            private set
            {
                // A null value is replaced by (0, 0), so this setter never stores null. Equality
                // is checked on Pan and Tilt, so assigning an equal tuple raises no event.
                if (value == null)
                {
                    value = new PanTiltTuple<int, int>(0, 0);
                }

                if (!(softlimitMaximumRaw.Pan == value.Pan && softlimitMaximumRaw.Tilt == value.Tilt))
                {
                    // The new tuple is stored before the event is raised, so a handler that reads
                    // SoftlimitMaximumRaw already sees the new value.
                    softlimitMaximumRaw = new PanTiltTuple<int, int>(value.Pan, value.Tilt);
                    OnPropertyChanged("SoftlimitMaximumRaw");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<int, int> SoftlimitMinimumRaw
        {
            get { return softlimitMinimumRaw; }
            // Follows the same rules as SoftlimitMaximumRaw: null becomes (0, 0) and a copy is
            // stored.
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<int, int>(0, 0);
                }

                if (!(softlimitMinimumRaw.Pan == value.Pan && softlimitMinimumRaw.Tilt == value.Tilt))
                {
                    softlimitMinimumRaw = new PanTiltTuple<int, int>(value.Pan, value.Tilt);
                    OnPropertyChanged("SoftlimitMinimumRaw");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<int, int> OffsetMaximumRaw
        {
            get { return offsetMaximumRaw; }
            // The offset limits follow the same rules: null becomes (0, 0) and the stored tuple is
            // a fresh copy.
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<int, int>(0, 0);
                }

                if (!(offsetMaximumRaw.Pan == value.Pan && offsetMaximumRaw.Tilt == value.Tilt))
                {
                    offsetMaximumRaw = new PanTiltTuple<int, int>(value.Pan, value.Tilt);
                    OnPropertyChanged("OffsetMaximumRaw");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<int, int> OffsetMinimumRaw
        {
            get { return offsetMinimumRaw; }
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<int, int>(0, 0);
                }

                if (!(offsetMinimumRaw.Pan == value.Pan && offsetMinimumRaw.Tilt == value.Tilt))
                {
                    offsetMinimumRaw = new PanTiltTuple<int, int>(value.Pan, value.Tilt);
                    OnPropertyChanged("OffsetMinimumRaw");
                }
            }
        }

        /// <summary>
        /// The tour form sets each point's speed limits as this maximum times the point's Speed
        /// over 100: a Speed of 50 with a pan maximum of 40 gives 20.
        /// </summary>
        [XmlIgnore]
        public PanTiltTuple<float, float> SpeedMaximum
        {
            get { return speedMaximum; }
            private set
            {
                // Float components are compared with ==, so only an exact change raises
                // SpeedMaximum; a value that differs only in its last bit still counts as a
                // change.
                if (value == null)
                {
                    value = new PanTiltTuple<float, float>(0, 0);
                }

                if (!(speedMaximum.Pan == value.Pan && speedMaximum.Tilt == value.Tilt))
                {
                    speedMaximum = new PanTiltTuple<float, float>(value.Pan, value.Tilt);
                    OnPropertyChanged("SpeedMaximum");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<float, float> AccelerationMaximum
        {
            get { return accelerationMaximum; }
            // The acceleration and deceleration maxima follow the same null, copy and
            // exact-comparison rules as SpeedMaximum.
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<float, float>(0, 0);
                }

                if (!(accelerationMaximum.Pan == value.Pan && accelerationMaximum.Tilt == value.Tilt))
                {
                    accelerationMaximum = new PanTiltTuple<float, float>(value.Pan, value.Tilt);
                    OnPropertyChanged("AccelerationMaximum");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<float, float> DecelerationMaximum
        {
            get { return decelerationMaximum; }
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<float, float>(0, 0);
                }

                if (!(decelerationMaximum.Pan == value.Pan && decelerationMaximum.Tilt == value.Tilt))
                {
                    decelerationMaximum = new PanTiltTuple<float, float>(value.Pan, value.Tilt);
                    OnPropertyChanged("DecelerationMaximum");
                }
            }
        }

        #endregion
        #endregion

        #region Commands

        /// <summary>
        /// The MOXA head knows no position of its own, so a GPS target cannot be turned into pan and
        /// tilt angles here; callers with a known location compute the angles and use
        /// MoveToCoordinates.
        /// </summary>
        public void MoveToGpsCoordinates(double latitude, double longitude, double elevation)
        {
            // The trace runs before the throw, so every call leaves a trace entry even though the
            // method always fails with NotSupportedException; the exception message starts with
            // className.
            const String MethodName = "::MoveToGpsCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);

            throw new NotSupportedException(className + MethodName + ": the pan-tilt head has no location of its own");
        }

        #endregion
    }
}
