/*
 * Holds the constants, backing fields and bindable properties of a pan-tilt device class that is
 * declared partial and derives from NxtBoardControlledDevice. Nearly every property follows one
 * path: a private setter compares the incoming value with its backing field, stores it only when
 * it differs, and then calls OnPropertyChanged with the property's name, so bound views refresh
 * only on real changes. Several setters also write a Critical-level trace through
 * Debugging.TRACE_EVENT. JogSpeed and JogPercent have no fields of their own and are recomputed
 * from jog and SpeedLimits on every read, which is why the Jog setter raises their notifications
 * too. XmlIgnore marks runtime state, while Stow, Home and StowOnClose carry XmlElement names
 * taken from the XML_ constants.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Microsoft.Win32;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;


namespace ObneVex.Devices
{
    [ComVisible(false)]
    public partial class NxtDevice : NxtBoardControlledDevice
    {
        #region Constants
        public const string className = "NxtDevice";
        public const string DEFAULT_DEVICE_DESCRIPTION = "NXT Pan-Tilt MNS Device";

        /// <summary>
        /// Only the web app and command ports are public; the FTP and Telnet port numbers stay
        /// private to this class.
        /// </summary>
        public const int MOXA_WEB_APP_PORT = 8060;                  // TCP 8060
        public const int MOXA_PAN_TILT_COMMAND_PORT = 10100;        // TCP 10100 for interactive messages
        private const int MOXA_FTP_PORT = 21;
        private const int MOXA_TELNET_PORT = 23;

        /// <summary>
        /// The two hex constants are 750 and 1500. That makes the moving interval eight times and
        /// the resetting interval four times shorter than the 6000 default.
        /// </summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 6000;
        private const double MOXA_STATUSTIMER_INTERVAL_WHILE_MOVING = 0x2EE;
        private const double MOXA_STATUSTIMER_INTERVAL_WHILE_RESETING = 0x5DC;

        /// <summary>
        /// Jog is bounded to plus or minus 125. JogPercent divides by MAXIMUM_MACHINE_JOG, so a jog
        /// at either bound maps to +100 or -100.
        /// </summary>
        public const int MAXIMUM_MACHINE_JOG = 125;                 // percent
        public const int MINIMUM_MACHINE_JOG = -125;                // percent

        /// <summary>
        /// One range, 0 to 250, serves both speed and acceleration values.
        /// </summary>
        public const int MAXIMUM_MACHINE_SPEED_AND_ACCELERATION = 250;
        public const int MINIMUM_SPEED_AND_ACCELERATION = 0;

        /// <summary>
        /// Pan may range over plus or minus 327, a span of 654 degrees, more than one full turn
        /// overall. Tilt is limited to plus or minus 190. Default pan speed and acceleration are 60
        /// and 120, while tilt's are 60 and 60.
        /// </summary>
        public const float MAXIMUM_PAN_ANGLE = 327f;
        public const float MINIMUM_PAN_ANGLE = -327f;
        public const float DEFAULT_MAXIMUM_PAN_SPEED = 60f;
        public const float DEFAULT_MAXIMUM_PAN_ACCELERATION = 120f;

        public const float MAXIMUM_TILT_ANGLE = 190f;
        public const float MINIMUM_TILT_ANGLE = -190f;
        public const float DEFAULT_MAXIMUM_TILT_SPEED = 60f;
        public const float DEFAULT_MAXIMUM_TILT_ACCELERATION = 60f;

        /// <summary>
        /// The default stow pose is pan 0 and tilt -90, given here as integers although
        /// StowCoordinates holds floats.
        /// </summary>
        public const int DEFAULT_PAN_STOW = 0;
        public const int DEFAULT_TILT_STOW = -90;

        public const string ANGLE_UNITS = "°";

        public const int SETPOINT_COUNT = 32;
        private const int MOXA_RESET_TIME = 5000;           // Time to reset the Moxa App, milliseconds (5.0 seconds)

        private const int MOXA_BOOTUP_TIME = 25000;         // Time for Moxa device to reboot, then become ready for communications on TCP ports (enabling FTP) [milliseconds]

        private const int MOXA_STARTUP_TIME = 3000;         // Time for Moxa App to start up, then start listening for TCP connections [milliseconds]
        private const int MOXA_FTP_TIME = 25000;            // some amount of time it takes for Moxa to upload to a.flash over FTP (and possibly reboot)

        /// <summary>
        /// These come to 53 seconds for a firmware update and 29 seconds for a file delete.
        /// </summary>
        private const int DEFAULT_UPDATE_DURATION = 53000;          // default firmware update time (in milliseconds)
        private const int DEFAULT_FILE_DELETE_DURATION = 29000;     // default time to delete the .did data file (milliseconds)

        // Firmware
        protected const string ELMO_OPEN_FILE_DIALOG_FILE = "atcd";
        protected const string AMC_OPEN_FILE_DIALOG_FILE = "rxd";

        /// <summary>
        /// Each filter is a "description |pattern" pair, and the patterns match names beginning
        /// with atcd or rxd. These are the same stems as ELMO_OPEN_FILE_DIALOG_FILE and
        /// AMC_OPEN_FILE_DIALOG_FILE. The supported-files entry lists both patterns, separated by a
        /// semicolon.
        /// </summary>
        private const string FILTER_SUPPORTED_FILES = "All supported firmware files |atcd*;rxd*";
        private const string FILTER_ELMO = "Elmo drive firmware files |atcd*";
        private const string FILTER_AMC = "AMC drive firmware files |rxd*";
        private const string FILTER_ALL_FILES = "All files |*";

        /// <summary>
        /// Joining the four pairs with "|" gives the alternating description and pattern string a
        /// file dialog filter expects. The order is supported files, FILTER_ELMO, FILTER_AMC, then
        /// all files.
        /// </summary>
        protected const string DEFAULT_OPEN_FILE_DIALOG_FILTER = FILTER_SUPPORTED_FILES + "|" + FILTER_ELMO + "|" + FILTER_AMC + "|" + FILTER_ALL_FILES;

        /// <summary>
        /// These indexes count from one, as a file dialog FilterIndex does, so 2 selects
        /// FILTER_ELMO and 3 selects FILTER_AMC within DEFAULT_OPEN_FILE_DIALOG_FILTER. Reordering
        /// that string means changing these indexes too.
        /// </summary>
        protected const int ELMO_OPEN_FILE_DIALOG_FILTER_INDEX = 2;
        protected const int AMC_OPEN_FILE_DIALOG_FILTER_INDEX = 3;
        public const int SERIAL_NUMBER_LENGTH = 8;


        // Factory offset boundary used to detect special units.
        // These units have this magic number for firmware.
        public const float MAGIC_FIRMWARE_NUMBER = 151.8f;
        public const int FACTORY_ORIGIN_BOUNDARY = 2000;

        // AMC drive debug codes
        private const string AMC_DRIVE_CURRENT = "01100301";
        /// <summary>
        /// These codes are stored as eight-character strings rather than integers, which keeps
        /// their leading zero.
        /// </summary>
        private const string AMC_FEEDBACK_HARDWARE_DIAGNOSTICS = "01270004";
        private const string AMC_DRIVE_STATUS = "01020007";
        private const string AMC_DRIVE_STATUS_HISTORY = "01030007";
        private const string AMC_INTERFACE_INPUT_REGISTERS = "01450004";

        /// <summary>
        /// Sound level bounds in dB at one meter run from 93 to 151.
        /// </summary>
        public const int MINIMUM_NXT_SPL_AT_1_METER_DB = 93;
        public const int MAXIMUM_NXT_SPL_AT_1_METER_DB = 151;

        /// <summary>
        /// The XML_ names feed the XmlElement attributes further down. As a result, the serialized
        /// elements are called Stow, Home, StowOnClose, Username and Password rather than taking
        /// the property names.
        /// </summary>
        private const string XML_FtpPort = "Ftp";
        private const string XML_TelnetPort = "Telnet";

        private const string XML_LoginUsername = "Username";
        private const string XML_LoginPassword = "Password";
        /// <summary>
        /// This text is also reused as the PropertyChanged name inside StowOnClose, so it must keep
        /// matching that property's name.
        /// </summary>
        private const string XML_StowOnClose = "StowOnClose";
        private const string XML_MovingStatusTimerInterval = "MovingTimer";
        private const string XML_StowCoordinates = "Stow";
        private const string XML_HomeCoordinates = "Home";
        #endregion

        #region Private data members

        /// <summary>
        /// Message texts and DateTime stamps are kept in two separate queues. If both are enqueued
        /// and dequeued in step, the Nth stamp belongs to the Nth message.
        /// </summary>
        private Queue<string> statusMessageLog = new Queue<string>();
        private Queue<DateTime> statusTimeStampLog = new Queue<DateTime>();

        private bool waitForOneMoreGetPositionAndMoveStatusResponse;

        /// <summary>
        /// This flag is used to indicate we are actively restoring defaults.  Used by the TelvotecDeviceControl view 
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

        private System.Timers.Timer limitSwitchTestTimer;

        private List<SoftLimitType> softLimits;
        private List<SoftLimitType> limitSwitches;
        private List<CoordinatesFloatType> setpoints;

        /// <summary>
        /// Raw soft-limit and offset bounds, and later speed, acceleration and deceleration maxima,
        /// are kept in one set per suffix: 1000RX, 500RX and NXT. Each set holds a pan and a tilt
        /// value, with both a maximum and a minimum for the raw bounds. The PanTiltTuple properties
        /// further on expose a single pan-tilt pair per quantity.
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

        private int softlimitRawPanMaximumNXT;
        private int softlimitRawPanMinimumNXT;
        private int softlimitRawTiltMaximumNXT;
        private int softlimitRawTiltMinimumNXT;

        private int offsetRawPanMaximumNXT;
        private int offsetRawPanMinimumNXT;
        private int offsetRawTiltMaximumNXT;
        private int offsetRawTiltMinimumNXT;

        private float speedPanMaximumNXT;
        private float speedTiltMaximumNXT;

        private float accelerationPanMaximumNXT;
        private float accelerationTiltMaximumNXT;

        private float decelerationPanMaximumNXT;
        private float decelerationTiltMaximumNXT;

        private float lastPanAbsoluteValue;
        private float lastTiltAbsoluteValue;

        private float lastPanSpeedLimitsValue;
        private float lastTiltSpeedLimitsValue;

        /// <summary>
        /// These back the XML-serialized Stow and Home properties. Their setters call Equals on the
        /// current field, so the field has to hold a value before the first assignment through the
        /// property.
        /// </summary>
        private CoordinatesFloatType stowCoordinates;
        private CoordinatesFloatType homeCoordinates;

        private JogType jog;

        private CoordinatesFloatType offsetCoordinates;
        private CoordinatesRawType offsetCoordinatesRaw;

        private CoordinatesFloatType absoluteCoordinates;

        private CoordinatesFloatType offsetAngle;
        private CoordinatesRawType offsetAngleRaw;

        private bool invertedStatus;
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
        private string errorText;

        private PanTiltServoDriveType panTiltServoDrive;

        private bool tourIsRunning;

        // On WPF Close, do we stow the device first?
        private bool stowOnClose;

        private LimitSwitchTestStatusType limitsTestStatus;

        private string lastRawResponse;

        private int pelcoPort;

        private ExtendedVersionInformation extendedVersionInformation;

        /// <summary>
        /// These tuple fields back the Raw and Maximum properties. Their setters read .Pan and
        /// .Tilt of the current field, so each field must be initialized before its setter first
        /// runs.
        /// </summary>
        private PanTiltTuple<int, int> softlimitMaximumRaw;
        private PanTiltTuple<int, int> softlimitMinimumRaw;

        private PanTiltTuple<int, int> offsetMaximumRaw;
        private PanTiltTuple<int, int> offsetMinimumRaw;

        private PanTiltTuple<float, float> speedMaximum;
        private PanTiltTuple<float, float> accelerationMaximum;
        private PanTiltTuple<float, float> decelerationMaximum;

        /// <summary>
        /// Pan and tilt each get a flag and a reading for both current and health. Only the
        /// pan-current flag has a property in this part of the class.
        /// </summary>
        private bool monitorPanDriveCurrent;
        private double panDriveCurrent;

        private bool monitorTiltDriveCurrent;
        private double tiltDriveCurrent;

        private bool monitorPanDriveHealth;
        private double panDriveHealth;

        private bool monitorTiltDriveHealth;
        private double tiltDriveHealth;

        /// <summary>
        /// The factory origin is kept in two forms, as raw coordinates and as a float pan-tilt
        /// pair.
        /// </summary>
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
            private set
            {
                // Equals is called on the current jog, so an equal value raises nothing. A change
                // raises three notifications, because JogSpeed and JogPercent are computed from
                // jog and have no setters to announce themselves.
                if (!jog.Equals(value))
                {
                    jog = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": Jog: " + jog);
                    OnPropertyChanged("Jog");
                    OnPropertyChanged("JogSpeed");
                    OnPropertyChanged("JogPercent");
                }
            }
        }

        /// <summary>
        /// JogSpeed is the current jog commanded as a speed of a scale of -SpeedLimits to +SpeedLimits (10ths of a degree/s).
        /// Calculated from Jog and SpeedLimits.
        /// </summary>
        [XmlIgnore]
        public PanTiltTuple<float, float> JogSpeed
        {
            get
            {
                // When jog or SpeedLimits is missing, the getter returns a fresh 0,0 tuple, so a
                // read before either is set yields zeros rather than an exception.
                if (jog == null || SpeedLimits == null)
                {
                    return new PanTiltTuple<float, float>(0.0f, 0.0f);
                }
                // Scales the raw jog by the axis speed, then divides by half of SpeedLimits.Pan,
                // with the halving done in integer arithmetic. Example: jog 37, PanSpeed 60 and
                // Pan 250 give 2220 / 125 = 17.76. If (int)SpeedLimits.Pan is 0 or 1 the divisor
                // is 0; because the dividend is a double, the result is infinity or NaN rather
                // than an exception.
                double panValue = (double)(jog.Pan.Value * (int)SpeedLimits.PanSpeed) / ((int)SpeedLimits.Pan / 2);
                double tiltValue = (double)(jog.Tilt.Value * (int)SpeedLimits.TiltSpeed) / ((int)SpeedLimits.Tilt / 2);

                // Multiplying by 10, truncating through (int) and dividing by 10 keeps one decimal
                // and drops the rest toward zero. For example, 17.76 becomes 177.6, then 177, then
                // 17.7, and -17.76 becomes -17.7, not -17.8.
                panValue *= 10;
                tiltValue *= 10;
                panValue = (int)panValue;
                tiltValue = (int)tiltValue;

                PanTiltTuple<float, float> result = new PanTiltTuple<float, float>((float) panValue / 10.0f, (float) tiltValue / 10.0f);

                // The getter traces its result on every read, so each binding refresh adds a
                // Critical trace entry.
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": JogSpeed: " + result);
                return result;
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

                // Converts the raw jog to a percentage of MAXIMUM_MACHINE_JOG rather than a
                // fraction. Jog 125 gives 100 and jog -62 gives -49.6, and dividing by a float
                // keeps the decimals. A jog outside plus or minus 125 would give a value beyond
                // plus or minus 100.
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
            get { return offsetCoordinates; }
            private set
            {
                // This uses the same compare, store and notify steps as Jog. Whether a new
                // instance with the same coordinates raises OffsetCoordinates depends on how
                // CoordinatesFloatType.Equals decides equality.
                if (!offsetCoordinates.Equals(value))
                {
                    offsetCoordinates = value;
                    OnPropertyChanged("OffsetCoordinates");
                }
            }
        }


        /// <summary>
        /// This is the raw counterpart of OffsetCoordinates. The two are set separately, and
        /// nothing in these setters keeps them consistent with each other.
        /// </summary>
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

        /// <summary>
        /// AsReadOnly wraps the live list without copying it. Callers therefore see later changes
        /// to setpoints but cannot add, remove or replace items. A new wrapper is made on each
        /// read, and setpoints must be assigned before the first read.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<CoordinatesFloatType> Setpoints { get { return setpoints.AsReadOnly(); } }

        /// <summary>
        /// The same wrapping applies to softLimits here and limitSwitches below; both lists must
        /// exist before these getters are used.
        /// </summary>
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
                // Bool values are compared with ==, so only a real flip raises InvertedStatus.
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
            get { return moveStatus; }
            private set
            {
                if (!(moveStatus == value))
                {
                    moveStatus = value;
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
        
        public string SerialNumber
        {
            get { return serialNumber; }
            private set
            {
                // String inequality compares text, so assigning the same characters in a new
                // string raises nothing. Null and empty count as different values and do raise a
                // notification.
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
                    // The trace is written before OnPropertyChanged, so the log shows the new
                    // limits ahead of any handler's reaction.
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": Speed limits: " + speedLimits.ToLongString());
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
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": Acceleration limits: " + accelerationLimits.ToLongString());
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
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": Deceleration limits: " + decelerationLimits.ToLongString());
                    OnPropertyChanged("DecelerationLimits");
                }
            }
        }

        /// <summary>
        /// These three auto-properties raise no PropertyChanged, unlike the bindable limits above,
        /// so views bound to them will not refresh when they change.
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
        /// Physical firmware error decoded into a human readable string.
        /// </summary>
        [XmlIgnore]
        public string ErrorText
        {
            get { return errorText; }
            private set
            {
                if (errorText != value)
                {
                    errorText = value;
                    OnPropertyChanged("ErrorText");
                }
            }
        }

        [XmlElement(XML_LoginUsername, IsNullable = true)]
        public string MoxaLoginUsername
        {
            get { throw new NotImplementedException("MoxaLoginUsername"); }
            set { throw new NotImplementedException("MoxaLoginUsername"); }
        }

        [XmlElement(XML_LoginPassword, IsNullable = true)]
        public string MoxaLoginPassword
        {
            get { throw new NotImplementedException("MoxaLoginPassword"); }
            set { throw new NotImplementedException("MoxaLoginPassword"); }
        }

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
            // This setter is public, unlike most here, so code outside the class can set the tour
            // flag. It still notifies only on a real change.
            set
            {
                if (!(tourIsRunning == value))
                {
                    tourIsRunning = value;
                    OnPropertyChanged("TourIsRunning");
                }
            }
        }

        /// <summary>
        /// Serialized as the Stow element. The protected setter limits changes to this class and
        /// derived ones. The trace reads back through the property after the field is stored, so it
        /// logs the new value.
        /// </summary>
        [XmlElement(XML_StowCoordinates, IsNullable = true)]
        public CoordinatesFloatType StowCoordinates
        {
            get { return stowCoordinates; }
            protected set
            {
                if (!stowCoordinates.Equals(value))
                {
                    stowCoordinates = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": StowCoordinates: " + StowCoordinates);
                    OnPropertyChanged("StowCoordinates");
                }
            }
        }

        /// <summary>
        /// Serialized as the Home element; it follows the same storage, trace and notification
        /// order as StowCoordinates.
        /// </summary>
        [XmlElement(XML_HomeCoordinates, IsNullable = true)]
        public CoordinatesFloatType HomeCoordinates
        {
            get { return homeCoordinates; }
            protected set
            {
                if (!homeCoordinates.Equals(value))
                {
                    homeCoordinates = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TelvotecEvent.PropertyValueChanged, EndpointDescription + ": HomeCoordinates: " + HomeCoordinates);
                    OnPropertyChanged("HomeCoordinates");
                }
            }
        }

        [XmlElement(XML_StowOnClose, IsNullable = true)]
        public bool StowOnClose
        {
            get { return stowOnClose; }
            set
            {
                if (!(stowOnClose == value))
                {
                    stowOnClose = value;
                    // The notification name comes from XML_StowOnClose, whose text equals the
                    // property name. Renaming either one alone would stop bindings on StowOnClose
                    // from updating.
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
                // A null value is treated as 0,0. Clearing the limit therefore stores zeros, and
                // the getter does not return null after a set completes.
                if (value == null)
                {
                    value = new PanTiltTuple<int, int>(0, 0);
                }

                // The comparison is by the Pan and Tilt components, not by reference, and a new
                // tuple is stored instead of the caller's. Example: with current 100,-50, a value
                // of 100,-50 raises nothing, while 0,0 or null stores 0,0 and raises
                // SoftlimitMaximumRaw.
                if (!(softlimitMaximumRaw.Pan == value.Pan && softlimitMaximumRaw.Tilt == value.Tilt))
                {
                    softlimitMaximumRaw = new PanTiltTuple<int, int>(value.Pan, value.Tilt);
                    OnPropertyChanged("SoftlimitMaximumRaw");
                }
            }
        }

        [XmlIgnore]
        public PanTiltTuple<int, int> SoftlimitMinimumRaw
        {
            get { return softlimitMinimumRaw; }
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<int, int>(0, 0);
                }

                // This uses the same null-to-zero substitution and component comparison as
                // SoftlimitMaximumRaw, as do the offset tuple setters that follow.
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

        [XmlIgnore]
        public PanTiltTuple<float, float> SpeedMaximum
        {
            get { return speedMaximum; }
            private set
            {
                if (value == null)
                {
                    value = new PanTiltTuple<float, float>(0, 0);
                }

                // Float components are compared with exact ==, so a value differing only in its
                // last bits still counts as changed and notifies.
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

        // It's critical that we start to monitor the drive current very soon after
        // initializing, or it may be too late to detect damaging high current.
        [XmlIgnore]
        public bool MonitorPanDriveCurrent
        {
            get { return monitorPanDriveCurrent; }
            // The public setter only stores the flag and notifies. Any monitoring of the current
            // happens in code that reacts to or reads this flag.
            set
            {
                if (!(monitorPanDriveCurrent == value))
                {
                    monitorPanDriveCurrent = value;
                    OnPropertyChanged("MonitorPanDriveCurrent");
                }
            }
        }

        #endregion
        #endregion
    }
}
