/*
 * Models a camera driven by VISCA command and inquiry packets, and keeps a local cache of its
 * settings: zoom, focus, flips, freeze, stabilizer, infrared, shutter and exposure. The
 * command-backed property setters never write their own backing fields. Each one builds a command
 * packet and puts it on the transmit queue inherited from ControlInterfaceDevice, and the cached
 * field changes only when ProcessReceivedMessage handles the reply and raises a change
 * notification. The Query methods queue inquiry packets, and their replies go through the same
 * handler. StartupQuery resets the cache and queues a full round of inquiries, while the status
 * timer queues a shorter zoom-and-flip round. The version reply selects per-model zoom tables and
 * angle-of-view limits through updateCameraSpecificProperties.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Timers;

using CommonLibrary;
using CommonLibrary.Devices;

using CameraControllerLibrary.Protocol.Visca;

namespace CameraControllerLibrary.Devices
{
    /// <summary>
    /// The class is abstract, so it is used through a subclass. Most camera-state properties below
    /// carry XmlIgnore, but ShutterPosition, ShutterSpeed, AutoSlowShutter, AutoExposure,
    /// IsHdCamera and the two digital maximum getters do not.
    /// </summary>
    [XmlRoot("ViscaCameraDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class ViscaCameraDevice : CommonLibrary.Devices.ControlInterfaceDevice, ICameraControllerDevice
    {
        /// <summary>
        /// Used as the prefix of every trace message in this class and as ReadXmlEndElementName,
        /// which matches the XmlRoot name above.
        /// </summary>
        private const string className = "ViscaCameraDevice";

        #region constants
        /// <summary>
        /// LoadOptionSettings compares DeviceDescription with this text, so a description still
        /// equal to it is treated as unset and replaced by the configured default.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "VISCA Camera Controller";
        private const int MAX_VISCA_PACKET_LENGTH = 99;
        private const int THREAD_SLEEP_MS = 50;
        private const int ZOOM_STEP_DELAY = 200; // ms
        private const int FOCUS_STEP_WAIT = 100; // ms

        // ZOOM FACTOR and UNITS applies to ViscaCameraDevice.ZoomFactor
        public const int ZOOM_FACTOR_OPTICAL_MAXIMUM = 30;
        public const int ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM = 12;
        /// <summary>
        /// The combined maximum is the product 30 × 12 = 360, which updateCameraSpecificProperties
        /// uses as CombinedZoomFactorMax for the two HD model IDs. The count is the sum 30 + 12 =
        /// 42.
        /// </summary>
        public const int ZOOM_FACTOR_COMBINE_MAXIMUM = ZOOM_FACTOR_OPTICAL_MAXIMUM * ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM;
        public const int ZOOM_FACTOR_COMBINE_MAXIMUM_COUNT = ZOOM_FACTOR_OPTICAL_MAXIMUM + ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM;
        public const int ZOOM_FACTOR_DIGITAL_SEPARATE_COUNT = 5;
        public const int ZOOM_FACTOR_MINIMUM = 1;
        public const string ZOOM_UNITS = " X";

        // FOCUS FACTOR and UNITS applies to ViscaCameraDevice.FocusFactor
        public const int FOCUS_FACTOR_MAXIMUM = 12;
        public const int FOCUS_FACTOR_MINIMUM = 1;

        // FOCUS DISTANCE and UNITS applies to ViscaCameraDevice.FocusInMillimeters and ViscaCameraDevice.FocusInMeters
        public const int FOCUS_IN_MILLIMETERS_MAXIMUM = 40000;
        public const int FOCUS_IN_MILLIMETERS_MINIMUM = 10;
        /// <summary>
        /// The metre limits are derived from the millimetre limits: 40000 / 1000.0 = 40.0 and 10 /
        /// 1000.0 = 0.01. The 1000.0 literal forces floating-point division, so the minimum does
        /// not truncate to 0.
        /// </summary>
        public const double FOCUS_IN_METERS_MAXIMUM = FOCUS_IN_MILLIMETERS_MAXIMUM / 1000.0;
        public const double FOCUS_IN_METERS_MINIMUM = FOCUS_IN_MILLIMETERS_MINIMUM / 1000.0;
        public const string FOCUS_UNITS = "";

        // Horizontal Angle of View: values in degrees
        private const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP = 48.0;
        /// <summary>
        /// Wide-end and tele-end horizontal angles, in degrees, per model family.
        /// updateCameraSpecificProperties picks a pair and publishes it through
        /// HorizontalAngleOfViewWideEnd and HorizontalAngleOfViewTeleEnd. The public DEFAULT
        /// wide-end value equals the private 42.0 that InitializeProperties and the fallback case
        /// use.
        /// </summary>
        private const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP = 2.8;
        private const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP = 42.0;
        private const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP = 1.6;
        private const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980_P = 54.2;
        private const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980_P = 2.2;
        public const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520 = 66.0;
        /// <summary>
        /// Used in place of the plain 66.0 wide-end value when AutoStable is on, so the wide end
        /// narrows to 54.5 degrees with the stabilizer active.
        /// </summary>
        public const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520_AUTOSTABLE = 54.5;
        public const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EV7520 = 2.3;
        public const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_DEFAULT = 42.0;

        // SHUTTER POSITION constants
        public const int SHUTTER_POSITION_MAXIMUM = 21;
        /// <summary>
        /// A shutter position is an index into
        /// ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS. setShutterPosition rejects
        /// anything outside 0..21, and position 5 is the value restored by InitializeProperties and
        /// StartupQuery.
        /// </summary>
        public const int SHUTTER_POSITION_MINIMUM = 0;
        public const int SHUTTER_POSITION_DEFAULT = 5;
        
        // SHUTTER SPEED and UNITS applies to ViscaCameraDevice.ShutterSpeed
        public const double SHUTTER_SPEED_MILLISECONDS_MAXIMUM = 1000;
        /// <summary>
        /// The double literals keep this from becoming integer division: 1.0 / 10.0 = 0.1 ms,
        /// whereas 1 / 10 would give 0.
        /// </summary>
        public const double SHUTTER_SPEED_MILLISECONDS_MINIMUM = 1.0 / 10.0; // 100 µs
        #endregion constants

        #region  Visca Camera Properties
        // CameraVersion Properties
        private ViscaVersion cameraVersion;
        /// <summary>
        /// Written only privately: with an empty ViscaVersion in InitializeProperties, and from the
        /// version inquiry reply. Its model ID drives updateCameraSpecificProperties. StartupQuery
        /// writes the field directly, so that reset raises no notification.
        /// </summary>
        [XmlIgnore]
        public ViscaVersion CameraVersion
        {
            get
            {
                return cameraVersion;
            }
            private set
            {
                if (cameraVersion != value)
                {
                    cameraVersion = value;
                    OnPropertyChanged("CameraVersion");
                }
            }
        }

        // PowerState Properties
        [XmlIgnore]
        public override bool PowerState
        {
            get
            {
                return base.PowerState;
            }
            // Setting this only queues a power command. base.PowerState itself changes later, when
            // that command completes or a power inquiry reply arrives. Asking for the state
            // already cached sends nothing.
            set
            {
                if (base.PowerState != value)
                {
                    setPowerState(value);
                }
            }
        }

        // FlipHorizontal Properties
        private bool flipHorizontal;
        [XmlIgnore]
        public bool FlipHorizontal
        {
            get
            {
                return flipHorizontal;
            }
            // This is the pattern every command-backed setter here follows. The setter compares
            // with the cached field, queues a command if the value differs, and leaves the field
            // untouched until the reply updates it. Because the field is unchanged in between,
            // setting true twice before the reply arrives queues two commands.
            set
            {
                if (flipHorizontal != value)
                {
                    setFlipHorizontal(value);
                }
            }
        }

        // FlipVertical Properties
        private bool flipVertical;
        [XmlIgnore]
        public bool FlipVertical
        {
            get
            {
                return flipVertical;
            }
            // The status timer polls both flips, so a change made on the camera itself reaches
            // this cache within one status interval.
            set
            {
                if (flipVertical != value)
                {
                    setFlipVertical(value);
                }
            }
        }

        // FreezePicture Properties
        private bool freezePicture;
        [XmlIgnore]
        public bool FreezePicture
        {
            get
            {
                return freezePicture;
            }
            // freezePicture changes only on a completed freeze command or a freeze inquiry reply.
            // The status timer does not poll it, so a freeze set on the camera itself shows up
            // only after StartupQuery or QueryFreeze.
            set
            {
                if (freezePicture != value)
                {
                    setFreezePicture(value);
                }
            }
        }

        // AutoFocus Properties
        private bool autoFocus;
        [XmlIgnore]
        public bool AutoFocus
        {
            get
            {
                return autoFocus;
            }
            // setAutoFocus queues the mode command and then a focus mode inquiry. The cached value
            // can therefore be refreshed twice: once on the command completion and once on the
            // inquiry reply.
            set
            {
                if (autoFocus != value)
                {
                    setAutoFocus(value);
                }
            }
        }

        // AutoStable Properties
        private bool autoStable;
        [XmlIgnore]
        public bool AutoStable
        {
            get
            {
                return autoStable;
            }
            // When the stabilizer reply arrives, updateCameraSpecificProperties runs again,
            // because the wide-end angle for the two HD model IDs depends on this setting.
            set
            {
                if (autoStable != value)
                {
                    setAutoStable(value);
                }
            }
        }

        // Infrared Properties
        private bool infrared;
        [XmlIgnore]
        public bool Infrared
        {
            get
            {
                return infrared;
            }
            // Neither infrared setting is polled by the status timer. Both are refreshed only by
            // StartupQuery, QueryIcrMode, QueryAutoIcrMode or their own command completions.
            set
            {
                if (infrared != value)
                {
                    setInfrared(value);
                }
            }
        }

        // AutoInfrared Properties
        private bool autoInfrared;
        [XmlIgnore]
        public bool AutoInfrared
        {
            get
            {
                return autoInfrared;
            }
            set
            {
                if (autoInfrared != value)
                {
                    setAutoInfrared(value);
                }
            }
        }

        // Focus Properties
        private int focusInMillimeters;
        /// <summary>
        /// The setter is private. It is called by InitializeProperties and by both focus reply
        /// handlers, so each change raises a notification. In the reply handlers FocusInMeters is
        /// recomputed from the same millimetre value right after this.
        /// </summary>
        [XmlIgnore]
        public int FocusInMillimeters
        {
            get
            {
                return focusInMillimeters;
            }
            private set
            {
                if (focusInMillimeters != value)
                {
                    focusInMillimeters = value;
                    OnPropertyChanged("FocusInMillimeters");
                }
            }
        }
        /// <summary>
        /// Kept in step with FocusInMillimeters. For example, 2500 mm becomes 2500 / 1000.0 = 2.5
        /// m. The change check uses exact double equality.
        /// </summary>
        private double focusInMeters;
        [XmlIgnore]
        public double FocusInMeters
        {
            get
            {
                return focusInMeters;
            }
            private set
            {
                if (focusInMeters != value)
                {
                    focusInMeters = value;
                    OnPropertyChanged("FocusInMeters");
                }
            }
        }
        private int focusFactor;
        [XmlIgnore]
        public int FocusFactor
        {
            get
            {
                return focusFactor;
            }
            // setFocusFactor accepts 1..12 and sends a direct focus command. The distance
            // properties follow when that command completes, taken from the command object's
            // FocusInMillimeters.
            set
            {
                if (focusFactor != value)
                {
                    setFocusFactor(value);
                }
            }
        }

        // CombinedZoomFactor Properties
        private int combinedZoomFactor;
        [XmlIgnore]
        public int CombinedZoomFactor
        {
            get
            {
                return combinedZoomFactor;
            }
            // In digital combine mode this holds an absolute magnification up to
            // CombinedZoomFactorMax, for example 78 = 3 × 26. In other modes it tracks the optical
            // factor. The setter forwards to setCombinedZoomFactor, which chooses between an
            // optical command and a combined command.
            set
            {
                if (combinedZoomFactor != value)
                {
                    setCombinedZoomFactor(value);
                }
            }
        }
        /// <summary>
        /// Set by InitializeProperties and updateCameraSpecificProperties: 312 (12 × 26) by default
        /// and 360 for the two HD model IDs. It is the upper clamp in CombinedZoomStep.set and the
        /// range limit in setCombinedZoomFactor.
        /// </summary>
        [XmlIgnore]
        public int CombinedZoomFactorMax { get; protected set; }
        /// <summary>
        /// Maps the combined factor onto a contiguous step scale. Optical factors
        /// 1..OpticalZoomFactorMax stay as they are, and in combine mode each further digital
        /// multiple of the optical max counts as one more step.
        /// </summary>
        [XmlIgnore]
        public int CombinedZoomStep
        {
            get
            {
                int max = CombinedZoomStepMax;
                int min = ZOOM_FACTOR_MINIMUM;
                int value = CombinedZoomFactor;

                // With OpticalZoomFactorMax 26 in combine mode, factor 78 becomes 78 − 26 = 52,
                // then 52 / 26 = 2, then 2 + 26 = 28. Integer division drops any remainder, so
                // factor 80 also maps to step 28. Factors at or below the optical max pass through
                // unchanged.
                if (DigitalZoomState && (DigitalZoomCsMode == false))
                {
                    // Convert from CombinedZoomFactor to CombinedZoomStep
                    if (value > OpticalZoomFactorMax)
                    {
                        value -= OpticalZoomFactorMax;  // Remove the Optical zoom
                        value /= OpticalZoomFactorMax;  // Remove the magnitude of the Optical zoom factor (i.e. 30X), revealing the Digital value 1,2,3...
                        value += OpticalZoomFactorMax;  // Add back in the Optical zoom factor so the step is correct at the low end
                    }
                }

                // Out-of-range results are clamped and traced rather than thrown, so the getter
                // always returns a value between 1 and CombinedZoomStepMax.
                if (value < min)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::CombinedZoomStep.get: value < minimum: " + value.ToString());
                    return min;
                }
                else if (value > max)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::CombinedZoomStep.get: value > maximum: " + value.ToString());
                    return max;
                }
                return value;
            }
            set
            {
                int max = CombinedZoomFactorMax;
                int min = ZOOM_FACTOR_MINIMUM;

                // This is the inverse of the getter. Step 28 becomes 28 − 26 = 2, then 2 × 26 =
                // 52, then 52 + 26 = 78. The top step, 37, gives 11 × 26 + 26 = 312, which is
                // exactly the default CombinedZoomFactorMax.
                if (DigitalZoomState && !DigitalZoomCsMode)
                {
                    // Convert from CombinedZoomStep to CombinedZoomFactor
                    if (value > OpticalZoomFactorMax)
                    {
                        value -= OpticalZoomFactorMax;  // Remove the magnitude of the Optical zoom factor (i.e. 30X), revealing the Digital value 1,2,3...
                        value *= OpticalZoomFactorMax;  // Return it to absolute magnitude: 30,60...
                        value += OpticalZoomFactorMax;  // Add back in the Optical zoom factor so the step is correct at the low end
                    }
                }
                // Clamping here uses CombinedZoomFactorMax rather than CombinedZoomStepMax,
                // because the value is already back in factor units. The final assignment goes
                // through the CombinedZoomFactor setter, so nothing is sent when the clamped
                // factor equals the cached one.
                if (value < min)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::CombinedZoomStep.set: value < minimum: " + value.ToString());
                    value = min;
                }
                if (value > max)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::CombinedZoomStep.set: value > maximum: " + value.ToString());
                    value = max;
                }
                CombinedZoomFactor = value;
            }
        }
        [XmlIgnore]
        public int CombinedZoomStepMax
        {
            get
            {
                // In combine mode the step range is the optical max plus the digital multiples
                // beyond 1: 26 + (12 − 1) = 37, or 30 + 11 = 41 for an optical max of 30. In
                // optical-only or separate mode it is just the optical max.
                if (DigitalZoomState && !DigitalZoomCsMode)
                {
                    return (OpticalZoomFactorMax + (DigitalCombineZoomFactorMax-1));
                }
                else
                {
                    return (OpticalZoomFactorMax);
                }
            }
        }

        // OpticalZoomFactor Properties
        private int opticalZoomFactor;
        [XmlIgnore]
        public int OpticalZoomFactor
        {
            get
            {
                return opticalZoomFactor;
            }
            // The request is forwarded to setOpticalZoomFactor only when it differs from
            // opticalZoomFactor. A request equal to the current optical factor therefore sends
            // nothing, even if the combined factor differs.
            set
            {
                if (opticalZoomFactor != value)
                {
                    setOpticalZoomFactor(value);
                }
            }
        }
        /// <summary>
        /// 26 by default and 30 for the two HD model IDs. It caps optical requests, and in combine
        /// mode it is also the unit of each digital step.
        /// </summary>
        [XmlIgnore]
        public int OpticalZoomFactorMax { get; protected set; }

        // DigitalZoomFactor Properties      
        public int DigitalSeparateZoomCountMax
        {
            get { return ZOOM_FACTOR_DIGITAL_SEPARATE_COUNT; }
        }
        /// <summary>
        /// Returns 12 and feeds CombinedZoomStepMax. The separate-mode count above returns 5.
        /// Neither value depends on the camera model.
        /// </summary>
        public int DigitalCombineZoomFactorMax
        {
            get { return ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM; }
        }
        private int digitalZoomFactor;
        [XmlIgnore]
        public int DigitalZoomFactor
        {
            get
            {
                return digitalZoomFactor;
            }
            // setDigitalZoomFactor refuses the request while digital zoom is off. Otherwise it
            // sends a separate-mode or a combine-mode command, chosen by DigitalZoomCsMode.
            set
            {
                if (digitalZoomFactor != value)
                {
                    setDigitalZoomFactor(value);
                }
            }
        }

        // DigitalZoomState Properties
        private bool digitalZoomState;
        [XmlIgnore]
        public bool DigitalZoomState
        {
            get
            {
                return digitalZoomState;
            }
            // Turning digital zoom on or off changes how zoom replies are decoded, so
            // setDigitalZoomState queues both zoom inquiries after the mode command.
            set
            {
                if (digitalZoomState != value)
                {
                    setDigitalZoomState(value);
                }
            }
        }

        // DigitalZoomCsMode Properties
        private bool digitalZoomCsMode;
        [XmlIgnore]
        public bool DigitalZoomCsMode
        {
            get
            {
                return digitalZoomCsMode;
            }
            // True selects separate mode and false selects combine mode, as the trace text in
            // ProcessReceivedMessage spells out. Only combine mode folds digital steps into
            // CombinedZoomFactor.
            set
            {
                if (digitalZoomCsMode != value)
                {
                    setDigitalZoomCsMode(value);
                }
            }
        }

        // HorizontalAngleOfView Properties
        private double horizontalAngleOfViewWideEnd;
        /// <summary>
        /// Both angle properties have private setters. Their values come only from the angle
        /// constants, via InitializeProperties and updateCameraSpecificProperties, so a model or
        /// stabilizer change raises notifications here.
        /// </summary>
        [XmlIgnore]
        public double HorizontalAngleOfViewWideEnd
        {
            get
            {
                return horizontalAngleOfViewWideEnd;
            }
            private set
            {
                if (horizontalAngleOfViewWideEnd != value)
                {
                    horizontalAngleOfViewWideEnd = value;
                    OnPropertyChanged("HorizontalAngleOfViewWideEnd");
                }
            }
        }
        private double horizontalAngleOfViewTeleEnd;
        [XmlIgnore]
        public double HorizontalAngleOfViewTeleEnd
        {
            get
            {
                return horizontalAngleOfViewTeleEnd;
            }
            private set
            {
                if (horizontalAngleOfViewTeleEnd != value)
                {
                    horizontalAngleOfViewTeleEnd = value;
                    OnPropertyChanged("HorizontalAngleOfViewTeleEnd");
                }
            }
        }

        // ShutterSpeed Properties
        public int ShutterPosition
        {
            get
            {
                return shutterPosition;
            }
            // The position is an index into SHUTTER_SPEED_IN_MILLISECONDS. The setter queues a
            // direct shutter command, and the field updates when that command completes or a
            // shutter position inquiry reply arrives.
            set
            {
                if (shutterPosition != value)
                {
                    setShutterPosition(value);
                }
            }
        }
        /// <summary>
        /// Derived, not stored. The getter looks up the current position in
        /// SHUTTER_SPEED_IN_MILLISECONDS. The setter searches that table for the given speed and
        /// writes the matching index to ShutterPosition.
        /// </summary>
        public double ShutterSpeed
        {
            get
            {
                return ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS[shutterPosition];
            }
            set
            {
                // The match must be exact for doubles. A speed between two entries matches
                // nothing, so only a warning is traced and no command is sent. A match that equals
                // the current position is also dropped by the ShutterPosition setter.
                for (int i = 0; i < ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS.Length; i++)
                {
                    if (value == ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS[i])
                    {
                        ShutterPosition = i;
                        return;
                    }
                }
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ShutterSpeed.set: value not found: " + value.ToString());
            }
        }
        /// <summary>
        /// Defaults to 5. The reply handlers store the camera's number as received, and the
        /// ShutterSpeed getter uses it directly as a table index.
        /// </summary>
        private int shutterPosition;

        // AutoSlowShutter Properties
        public bool AutoSlowShutter
        {
            get
            {
                return autoSlowShutter;
            }
            set
            {
                if (autoSlowShutter != value)
                {
                    setAutoSlowShutter(value);
                }
            }
        }
        /// <summary>
        /// Starts as true in both InitializeProperties and StartupQuery. It is refreshed by
        /// QuerySlowShutterMode and by completed slow shutter commands.
        /// </summary>
        private bool autoSlowShutter;

        // AutoExposure Properties
        public AutoExposureTypes AutoExposure
        {
            get
            {
                return autoExposure;
            }
            // setAutoExposure follows the mode command with a shutter position inquiry, so the
            // cached shutter position is re-read after every exposure mode request.
            set
            {
                if (autoExposure != value)
                {
                    setAutoExposure(value);
                }
            }
        }
        /// <summary>
        /// Starts as Full_Auto in both InitializeProperties and StartupQuery.
        /// </summary>
        private AutoExposureTypes autoExposure;

        /// <summary>
        /// Set true by updateCameraSpecificProperties for the two HD model IDs. It selects
        /// RAW_ZOOM_OPTICAL_HD instead of RAW_ZOOM_OPTICAL, both when encoding optical zoom
        /// commands and when decoding zoom replies, so encoding and decoding use the same table.
        /// </summary>
        public bool IsHdCamera { get; protected set; }

        // Raw zoom data that applies to all cameras
        private ushort[] rawDigitalZoomCombine;
        /// <summary>
        /// These are per-model raw position tables. In the combine table, index i holds the raw
        /// zoom value for digital multiple i + 1. The separate table lines up index by index with
        /// SEPARATE_MODE_DIGITAL_ZOOM_FACTORS. Both start on default tables and are replaced when
        /// the version reply arrives.
        /// </summary>
        private ushort[] rawDigitalZoomSeparate;
        #endregion  Visca Camera Properties

        #region Query Status members
        /// <summary>
        /// Stamped with local time each time the status timer starts a round.
        /// </summary>
        private System.DateTime statusQueryStartTime;
        /// <summary>
        /// Set by HandleStatusTimerElapsed. While it is true, every digital zoom position reply
        /// calls statusQueryFinished, which only writes a trace.
        /// </summary>
        private bool statusQueryInProgress = false;
        #endregion Query Status members

        #region Public Methods

        #region Constructors
        /// <summary>
        /// Only writes a trace. Property defaults are assigned in the InitializeProperties
        /// override.
        /// </summary>
        public ViscaCameraDevice() : base()
    {
        string methodName = "::ViscaCameraDevice()";
        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
    }
        #endregion Constructors
        /// <summary>
        /// Overlays application-wide defaults from DataManager.Instance onto the base settings.
        /// Name and description are replaced only when empty, or, for the description, when it
        /// still equals the built-in default. Response timeout, retry count and status interval are
        /// replaced unconditionally. Any exception is traced and swallowed, so settings assigned
        /// before the failure stay in place.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName);

            try
            {
                base.LoadOptionSettings();

                if (String.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }
                // Checking for DEFAULT_DEVICE_DESCRIPTION lets a configured default replace the
                // text that InitializeProperties assigns, while a description that has been
                // changed from it is kept.
                if (String.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;

                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className 
                    + methodName + ": Error loading option settings: " + e.ToString());
            }

        }

        /// <summary>
        /// Only writes a trace before returning the base text.
        /// </summary>
        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return base.ToString();
        }

        /// <summary>
        /// Wraps raw user text in a ViscaTransmitMessage and queues it. The bool returned is the
        /// message's WaitingForResponse flag, read right after queueing. If the reply is flagged
        /// IsUserCommand, ProcessReceivedMessage stops after OnDeviceMessageReceived, and the cache
        /// is left untouched.
        /// </summary>
        public override bool SendCustomCommand(string text)
        {
            string methodName = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaTransmitMessage message = new ViscaTransmitMessage(text);
            AddCommandToTransmitQueue(message);
            return message.WaitingForResponse;
        }

        /// <summary>
        /// Works like the text overload, but sends the first length bytes of data starting at
        /// offset 0. Neither argument is checked here.
        /// </summary>
        public bool SendCustomCommand(byte[] data, int length)
        {
            string methodName = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaTransmitMessage message = new ViscaTransmitMessage(data, 0, length);

            AddCommandToTransmitQueue(message);
            return message.WaitingForResponse;
        }

        /// <summary>
        /// The reply sets CameraVersion and DeviceVersion and selects the per-model tables. Zoom
        /// replies handled before it arrives are decoded with the default tables from
        /// InitializeProperties.
        /// </summary>
        public void QueryVersion()
        {
            string methodName = "::QueryVersion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaVersionInquiry message = new ViscaVersionInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// The reply updates FocusInMillimeters, FocusInMeters and FocusFactor together.
        /// </summary>
        public void QueryFocus()
        {
            string methodName = "::QueryFocus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaFocusPositionInquiry message = new ViscaFocusPositionInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryAutofocus()
        {
            string methodName = "::QueryAutofocus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaFocusModeInquiry message = new ViscaFocusModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// The reply is decoded against the cached DigitalZoomState and DigitalZoomCsMode.
        /// StartupQuery and the status timer therefore queue those two mode inquiries ahead of this
        /// one.
        /// </summary>
        public void QueryZoom()
        {
            string methodName = "::QueryZoom";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaZoomPositionInquiry message = new ViscaZoomPositionInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// The reply sets digitalZoomState, which decides whether zoom replies are searched in the
        /// digital combine table.
        /// </summary>
        public void QueryDigitalZoomMode()
        {
            string methodName = "::QueryDigitalZoomMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaDZoomModeInquiry message = new ViscaDZoomModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// The reply sets digitalZoomCsMode: true means separate mode and false means combine mode.
        /// </summary>
        public void QueryDigitalZoomCSMode()
        {
            string methodName = "::QueryDigitalZoomCSMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaDZoomCSModeInquiry message = new ViscaDZoomCSModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// The reply is mapped through the separate-mode table. When statusQueryInProgress is set,
        /// the same reply also marks the end of a status round.
        /// </summary>
        public void QueryDigitalZoom()
        {
            string methodName = "::QueryDigitalZoom";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaDZoomPosInquiry message = new ViscaDZoomPosInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// The reply also reruns updateCameraSpecificProperties when the stabilizer state changes.
        /// </summary>
        public void QueryStabilizer()
        {
            string methodName = "::QueryStabilizer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaStabilizerModeInquiry message = new ViscaStabilizerModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryFreeze()
        {
            string methodName = "::QueryFreeze";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaFreezeModeInquiry message = new ViscaFreezeModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryFlipVertical()
        {
            string methodName = "::QueryFlipVertical";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaPictureFlipModeInquiry message = new ViscaPictureFlipModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryFlipHorizontal()
        {
            string methodName = "::QueryFlipHorizontal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaLeftRightReverseModeInquiry message = new ViscaLeftRightReverseModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryPower()
        {
            string methodName = "::QueryPower";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaPowerInquiry message = new ViscaPowerInquiry();

            AddCommandToTransmitQueue(message);
        }

        /// <summary>
        /// Also queued by setAutoExposure after every exposure mode request.
        /// </summary>
        public void QueryShutterPosition()
        {
            string methodName = "::QueryShutterPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaShutterPositionInquiry message = new ViscaShutterPositionInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QuerySlowShutterMode()
        {
            string methodName = "::QuerySlowShutterMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaSlowShutterModeInquiry message = new ViscaSlowShutterModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryAutoExposureMode()
        {
            string methodName = "::QueryAutoExposureMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaAeModeInquiry message = new ViscaAeModeInquiry();

            AddCommandToTransmitQueue(message);
        }

        public void QueryIcrMode()
        {
            string methodName = "::QueryIcrMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaIcrModeInquiry message = new ViscaIcrModeInquiry();

            AddCommandToTransmitQueue(message);
        }
        public void QueryAutoIcrMode()
        {
            string methodName = "::QueryAutoIcrMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ViscaAutoIcrModeInquiry message = new ViscaAutoIcrModeInquiry();

            AddCommandToTransmitQueue(message);
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Order matters. StatusTimerInterval is set before base.InitializeProperties;
        /// DeviceDescription and the 1000 ms response timeout are set after it, so they replace
        /// anything the base assigned. LoadOptionSettings runs last, so its DataManager values then
        /// override both the timeout and the default description.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            StatusTimerInterval = ControlInterfaceDevice.DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            ResponseTimeoutTimerInterval = 1000.0;

            // ViscaCameraDevice Properties
            CameraVersion = new ViscaVersion();
            // Most fields are reset directly, which raises no notifications. CameraVersion, the
            // two focus distances and the two angle-of-view values go through their setters
            // instead, so those can notify.
            flipHorizontal = false;
            flipVertical = false;
            freezePicture = false;
            autoFocus = false;
            autoStable = false;
            infrared = false;
            autoInfrared = false;
            shutterPosition = SHUTTER_POSITION_DEFAULT;
            autoSlowShutter = true;
            autoExposure = AutoExposureTypes.Full_Auto;
            FocusInMillimeters = FOCUS_IN_MILLIMETERS_MINIMUM;
            FocusInMeters = FOCUS_IN_METERS_MINIMUM;
            focusFactor = FOCUS_FACTOR_MINIMUM;
            combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
            opticalZoomFactor = ZOOM_FACTOR_MINIMUM;  // 1, 2, 3...26
            digitalZoomFactor = ZOOM_FACTOR_MINIMUM;  // 1, 2, 3...12
            // These defaults match the else branch of updateCameraSpecificProperties (12 × 26 =
            // 312, optical 26) and the fallback tables of its default case. A camera whose version
            // is never read is therefore handled like that default model.
            CombinedZoomFactorMax = 312; // Default EX980S 26x optical
            OpticalZoomFactorMax = 26; // Default EX980S

            rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
            rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;

            // Horizontal
            HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
            HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;

            // Matches the XmlRoot name on the class.
            ReadXmlEndElementName = className;

            IsHdCamera = false;

            LoadOptionSettings();
        }

        /// <summary>
        /// Only writes a trace and then hands the shutdown to the base class, which per the inline
        /// note must run last.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.CloseConnection(reason);  // call last when shutting down!
        }
        #endregion Protected Methods

        #region Protected Virtual Methods

        /// <summary>
        /// This is the single handler for every reply. It reports the command through
        /// OnDeviceMessageReceived and returns early for user commands. Otherwise it branches on
        /// the concrete inquiry or command type and copies the decoded value into the matching
        /// backing field. Most branches notify only when the value differs, but shutter, slow
        /// shutter, exposure and the infrared inquiries notify unconditionally. Every exception is
        /// traced and swallowed.
        /// </summary>
        protected override void ProcessReceivedMessage(CommonLibrary.Protocol.IDeviceCommand command)
        {
            string methodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            CommonLibrary.Protocol.DeviceCommand deviceCommand;
            string message;

            try
            {
                // The as cast yields null when the command is not a DeviceCommand. In that case
                // none of the type tests below match and control reaches the final else.
                deviceCommand = command as CommonLibrary.Protocol.DeviceCommand;
                OnDeviceMessageReceived(deviceCommand);

                if (command.IsUserCommand == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName
                        + ": custom command response received.");
                    return;
                }

                // Visca camera responses are encapsulated in a TransmitMessage
                if (deviceCommand is ViscaInquiry)
                {
                    message = ": ViscaInquiry response received";
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);

                    // Inquiry replies carry values read from the camera, so they can overwrite the
                    // cache with settings that were changed outside this program.
                    ViscaInquiry viscaInquiry = deviceCommand as ViscaInquiry;

                    if (viscaInquiry is ViscaFocusModeInquiry)
                    {
                        if (autoFocus != ((ViscaFocusModeInquiry)viscaInquiry).Mode)
                        {
                            autoFocus = ((ViscaFocusModeInquiry)viscaInquiry).Mode;
                            OnPropertyChanged("AutoFocus");
                        }
                    }
                    else if (viscaInquiry is ViscaPowerInquiry)
                    {
                        // Assigned on the base property, bypassing this class's override, so no
                        // power command is sent back. Whether a notification is raised is up to
                        // the base class.
                        base.PowerState = ((ViscaPowerInquiry)viscaInquiry).Mode;
                    }
                    else if (viscaInquiry is ViscaLeftRightReverseModeInquiry)
                    {
                        if (flipHorizontal != ((ViscaLeftRightReverseModeInquiry)viscaInquiry).Mode)
                        {
                            flipHorizontal = ((ViscaLeftRightReverseModeInquiry)viscaInquiry).Mode;
                            // A true flip is traced at Critical level with the raw message.
                            // OnPropertyChanged then traces the flip again at the same level.
                            if (flipHorizontal == true)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": flipHorizontal == true: " 
                                    + viscaInquiry.Message);
                            }

                            OnPropertyChanged("FlipHorizontal");
                        }
                    }
                    else if (viscaInquiry is ViscaPictureFlipModeInquiry)
                    {
                        if (flipVertical != ((ViscaPictureFlipModeInquiry)viscaInquiry).Mode)
                        {
                            flipVertical = ((ViscaPictureFlipModeInquiry)viscaInquiry).Mode;
                            if (flipVertical == true)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": flipVertical == true: " 
                                    + viscaInquiry.Message);
                            }
                            OnPropertyChanged("FlipVertical");
                        }
                    }
                    else if (viscaInquiry is ViscaFreezeModeInquiry)
                    {
                        if (freezePicture != ((ViscaFreezeModeInquiry)viscaInquiry).Mode)
                        {
                            freezePicture = ((ViscaFreezeModeInquiry)viscaInquiry).Mode;
                            OnPropertyChanged("FreezePicture");
                        }
                    }
                    else if (viscaInquiry is ViscaStabilizerModeInquiry)
                    {
                        if (autoStable != ((ViscaStabilizerModeInquiry)viscaInquiry).Mode)
                        {
                            autoStable = ((ViscaStabilizerModeInquiry)viscaInquiry).Mode;
                            OnPropertyChanged("AutoStable");
                            // autoStable is stored before this call, so the two HD model IDs pick
                            // the wide-end angle for the new stabilizer state.
                            updateCameraSpecificProperties();  // HFOV is changed slightly by this setting
                        }
                    }
                    else if (viscaInquiry is ViscaFocusPositionInquiry)
                    {
                        // Goes through the property setters, so each distance property raises its
                        // own notification. The metre value is derived; for example, 1200 mm gives
                        // 1.2 m.
                        FocusInMillimeters = ((ViscaFocusPositionInquiry)viscaInquiry).FocusInMillimeters;
                        FocusInMeters = ((double)FocusInMillimeters) / 1000.0;
                        if (focusFactor != ((ViscaFocusPositionInquiry)viscaInquiry).FocusFactor)
                        {
                            focusFactor = ((ViscaFocusPositionInquiry)viscaInquiry).FocusFactor;
                            OnPropertyChanged("FocusFactor");
                        }
                    }
                    else if (viscaInquiry is ViscaZoomPositionInquiry)
                    {
                        ushort zoomRaw = ((ViscaZoomPositionInquiry)viscaInquiry).ZoomRaw;
                        // 0xFFFF is the parse-failure marker. Returning here also skips
                        // StartupComplete, so a failed zoom reply does not count toward startup.
                        if (zoomRaw == (ushort)0xFFFF)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                + "No valid zoomRaw was parsed. ViscaZoomPositionInquiry response will not be processed.");
                            return;
                        }

                        // The optical table is chosen by IsHdCamera exactly as
                        // setOpticalZoomFactor chooses it, so a factor that was sent decodes back
                        // to the same index.
                        ushort[] rawZoomOptical = ZoomConstants.RAW_ZOOM_OPTICAL;
                        if (IsHdCamera == true)
                        {
                            rawZoomOptical = ZoomConstants.RAW_ZOOM_OPTICAL_HD;
                        }
                        bool optionChanged = false;

                        // Change if optical zoom == max and Digital zoom is on.
                        if (DigitalZoomState && !DigitalZoomCsMode)
                        {
                            // Combine mode searches the optical table first and then the digital
                            // combine table. The first match wins and returns early.
                            int i;
                            for (i = 0; i < rawZoomOptical.Length; i++)
                            {
                                // Accepts the raw value itself or either neighbour, and traces a
                                // one-count miss as a warning. Indexes are tried in order, so a
                                // raw value next to an earlier entry matches that earlier index
                                // before a later exact entry is reached.
                                if ((rawZoomOptical[i] == zoomRaw) 
                                    || ((rawZoomOptical[i] + 1) == zoomRaw)
                                    || ((rawZoomOptical[i] - 1) == zoomRaw))
                                {
                                    if (((rawZoomOptical[i] + 1) == zoomRaw) || ((rawZoomOptical[i] - 1) == zoomRaw))
                                    {
                                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                            + ": ((RAW_ZOOM_OPTICAL[index] + 1) == zoomRaw) || ((RAW_ZOOM_OPTICAL[index] - 1) == zoomRaw): " 
                                            + zoomRaw.ToString());
                                    }
                                    int oldCombinedZoomFactor = combinedZoomFactor;
                                    // Table index i means factor i + 1, so a match at index 9
                                    // means 10×. The optical factor is set to the same value,
                                    // because a position in the optical table involves no digital
                                    // zoom.
                                    combinedZoomFactor = (i + 1);
                                    if (combinedZoomFactor < ZOOM_FACTOR_MINIMUM)
                                    {
                                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                            + ": zoomFactor < ZOOM_FACTOR_MINIMUM");
                                        combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
                                    }
                                    if (oldCombinedZoomFactor != combinedZoomFactor)
                                    {
                                        if (combinedZoomFactor == 1)
                                        {
                                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                                + ": combinedZoomFactor == 1: " + zoomRaw.ToString());
                                        }
                                        OnPropertyChanged("CombinedZoomFactor");
                                        optionChanged = true;
                                    }
                                    if (opticalZoomFactor != combinedZoomFactor)
                                    {
                                        opticalZoomFactor = combinedZoomFactor;
                                        OnPropertyChanged("OpticalZoomFactor");
                                        optionChanged = true;
                                    }
                                    if (optionChanged == true)OnPropertyChanged("CombinedZoomStep");

                                    // StartupComplete is set on every successfully decoded zoom
                                    // reply, not only during startup.
                                    StartupComplete = true;
                                    return;  // found it in the Optical Zoom array
                                }
                            }

                            // Not found in Optical, search the Digital ranges.
                            i = 0;
                            // Digital combine index i means digital multiple i + 1 on top of full
                            // optical zoom. With OpticalZoomFactorMax 26, index 0 gives 26 and
                            // index 2 gives 26 + 2 × 26 = 78. This search matches exact values
                            // only.
                            while (i < rawDigitalZoomCombine.Length)
                            {
                                if (rawDigitalZoomCombine[i] == zoomRaw)
                                {
                                    // Add the optical maximum for the first digital step, e.g. 12 * 26 + 26 == 338
                                    int oldCombinedZoomFactor = combinedZoomFactor;
                                    combinedZoomFactor = OpticalZoomFactorMax + (i * OpticalZoomFactorMax);
                                    if (combinedZoomFactor < ZOOM_FACTOR_MINIMUM)
                                    {
                                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                            + ": zoomFactor < ZOOM_FACTOR_MINIMUM");
                                        combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
                                    }
                                    if (oldCombinedZoomFactor != combinedZoomFactor)
                                    {
                                        if (combinedZoomFactor == 1)
                                        {
                                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                                + ": combinedZoomFactor == 1: " + zoomRaw.ToString());
                                        }
                                        OnPropertyChanged("CombinedZoomFactor");
                                        optionChanged = true;
                                    }
                                    // Any digital step implies the lens is at full optical zoom,
                                    // so the optical factor is pinned to OpticalZoomFactorMax.
                                    if (opticalZoomFactor != OpticalZoomFactorMax)
                                    {
                                        opticalZoomFactor = OpticalZoomFactorMax;
                                        OnPropertyChanged("OpticalZoomFactor");
                                        optionChanged = true;
                                    }
                                    if (optionChanged == true)OnPropertyChanged("CombinedZoomStep");

                                    StartupComplete = true;
                                    return;
                                }
                                i++;
                            }

                            // check zero steps
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                + ": could not find raw zoom value");
                            // When neither table matches, both factors fall back to 1. Control
                            // then continues to the shared checks below instead of returning, and
                            // StartupComplete is still set.
                            if (combinedZoomFactor != 1)
                            {
                                combinedZoomFactor = 1;
                                OnPropertyChanged("CombinedZoomFactor");
                                optionChanged = true;
                            }
                            if (opticalZoomFactor != 1)
                            {
                                opticalZoomFactor = 1;
                                OnPropertyChanged("OpticalZoomFactor");
                                optionChanged = true;
                            }
                        }
                        else
                        {
                            // getting zoom in Optical only mode
                            for (int index = 0; index < rawZoomOptical.Length; index++)
                            {
                                // Optical-only and separate modes match exact values only, with no
                                // one-count tolerance. An unmatched raw value leaves
                                // combinedZoomFactor unchanged, and the optical factor is synced
                                // to it below.
                                if (rawZoomOptical[index] == zoomRaw)
                                {
                                    if (combinedZoomFactor != index + 1)
                                    {
                                        combinedZoomFactor = index + 1;
                                        if (combinedZoomFactor == 1)
                                        {
                                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                                + ": combinedZoomFactor == 1: " + zoomRaw.ToString());
                                        }
                                        OnPropertyChanged("CombinedZoomFactor");
                                        optionChanged = true;
                                    }
                                    break;
                                }
                            }
                        }

                        // check all for zero values
                        if (combinedZoomFactor < ZOOM_FACTOR_MINIMUM)
                        {
                            // Guards against a zero or negative factor from either branch above.
                            // Inside this check the factor cannot already be 1, so it is always
                            // reset and notified.
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                + ": zoomFactor < ZOOM_FACTOR_MINIMUM");
                            if (combinedZoomFactor != 1)
                            {
                                combinedZoomFactor = 1;
                                OnPropertyChanged("CombinedZoomFactor");
                                optionChanged = true;
                            }
                        }
                        // After the combine-mode fall-through both factors are already 1. This
                        // step therefore matters for the optical-only branch, where it copies the
                        // decoded factor into opticalZoomFactor.
                        if (opticalZoomFactor != combinedZoomFactor)
                        {
                            opticalZoomFactor = combinedZoomFactor;
                            OnPropertyChanged("OpticalZoomFactor");
                            optionChanged = true;
                        }
                        if(optionChanged == true)OnPropertyChanged("CombinedZoomStep");

                        StartupComplete = true;
                    }
                    else if (viscaInquiry is ViscaDZoomPosInquiry)
                    {
                        // This is the last query in the status query
                        if(statusQueryInProgress) statusQueryFinished();

                        // statusQueryFinished has already run by this point, even if the value
                        // turns out invalid. The raw value is looked up in the separate-mode table
                        // whatever the current CS mode. The factor at the same index of
                        // SEPARATE_MODE_DIGITAL_ZOOM_FACTORS becomes digitalZoomFactor, and an
                        // unmatched raw value changes nothing.
                        ushort zoomRaw = ((ViscaDZoomPosInquiry)viscaInquiry).ZoomRaw;
                        if (zoomRaw != (ushort)0xFFFF)  // 0xFFFF value used for invalid parse result
                        {
                            for (int index = 0; index < rawDigitalZoomSeparate.Length; index++)
                            {
                                if (rawDigitalZoomSeparate[index] == zoomRaw)
                                {
                                    if (digitalZoomFactor != ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS[index])
                                    {
                                        digitalZoomFactor = ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS[index];
                                        OnPropertyChanged("DigitalZoomFactor");
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (viscaInquiry is ViscaDZoomModeInquiry)
                    {
                        if (digitalZoomState != ((ViscaDZoomModeInquiry)viscaInquiry).Mode)
                        {
                            digitalZoomState = ((ViscaDZoomModeInquiry)viscaInquiry).Mode;
                            OnPropertyChanged("DigitalZoomState");
                        }
                    }
                    else if (viscaInquiry is ViscaDZoomCSModeInquiry)
                    {
                        if (digitalZoomCsMode != ((ViscaDZoomCSModeInquiry)viscaInquiry).Mode)
                        {
                            digitalZoomCsMode = ((ViscaDZoomCSModeInquiry)viscaInquiry).Mode;
                            OnPropertyChanged("DigitalZoomCsMode");
                        }
                    }
                    else if (viscaInquiry is ViscaVersionInquiry)
                    {
                        // DeviceVersion mirrors the version's text form.
                        // updateCameraSpecificProperties returns false for an unlisted model but
                        // has still loaded the fallback tables, so only a warning is traced.
                        CameraVersion = ((ViscaVersionInquiry)viscaInquiry).CameraVersion;
                        DeviceVersion = CameraVersion.ToString();
                        if (!updateCameraSpecificProperties())
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                                + ": camera type not supported: " + viscaInquiry.Message);
                        }
                    }
                    else if (viscaInquiry is ViscaShutterPositionInquiry)
                    {
                        // The int is compared with 0xFFFF widened to 65535, the parse-failure
                        // marker. Any other value is stored and notified, even when it equals the
                        // cached position.
                        int shutterPositionRaw = ((ViscaShutterPositionInquiry)viscaInquiry).ShutterPosition;
                        if (shutterPositionRaw == (ushort)0xFFFF)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                + "No valid shutterPositionRaw was parsed. ViscaShutterPositionInquiry response will not be processed.");
                            return;
                        }

                        shutterPosition = ((ViscaShutterPositionInquiry)viscaInquiry).ShutterPosition;
                        OnPropertyChanged("ShutterPosition");
                    }
                    else if (viscaInquiry is ViscaSlowShutterModeInquiry)
                    {
                        // The slow shutter, exposure and both infrared replies store and notify
                        // unconditionally, unlike the flip and focus branches above.
                        autoSlowShutter = ((ViscaSlowShutterModeInquiry)viscaInquiry).Mode;
                        OnPropertyChanged("AutoSlowShutter");
                    }
                    else if (viscaInquiry is ViscaAeModeInquiry)
                    {
                        autoExposure = ((ViscaAeModeInquiry)viscaInquiry).Mode;
                        OnPropertyChanged("AutoExposure");
                    }
                    else if (viscaInquiry is ViscaIcrModeInquiry)
                    {
                        infrared = ((ViscaIcrModeInquiry)viscaInquiry).Mode;
                        OnPropertyChanged("Infrared");

                    }
                    else if (viscaInquiry is ViscaAutoIcrModeInquiry)
                    {
                        autoInfrared = ((ViscaAutoIcrModeInquiry)viscaInquiry).Mode;
                        OnPropertyChanged("AutoInfrared");
                    }
                    else
                    {
                        message = ": ViscaInquiry response not handled - " + viscaInquiry.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);
                    }
                }
                else if (deviceCommand is ViscaCommand)
                {
                    message = ": ViscaCommand response received";
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);

                    // A command reply is only an acknowledgement. On completion the cache takes
                    // the values the command object was built with, meaning what was requested
                    // rather than a reading from the camera.
                    ViscaCommand viscaCommand = (ViscaCommand)deviceCommand;

                    // Error replies and any other non-completion reply are traced at Critical
                    // level and change nothing, so each property keeps its previous value.
                    if (!viscaCommand.ViscaResponsePacket.IsCompletion)
                    {
                        if (viscaCommand.ViscaResponsePacket.IsError)
                        {
                            message = ": Visca error packet: " + viscaCommand.ViscaResponsePacket.ErrorString
                                + " ViscaResponsePacket: " + viscaCommand.ViscaResponsePacket.Message;
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + message);
                        }
                        else
                        {
                            message = ": viscaCommand.ViscaResponsePacket.IsCompletion == false: ViscaResponsePacket: " 
                                + viscaCommand.ViscaResponsePacket.Message;
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + message);
                        }

                        return;
                    }

                    if (viscaCommand is ViscaZoomPositionCommand)
                    {
                        int oldCombinedZoomFactor = combinedZoomFactor;
                        // With OpticalZoomFactorMax 26, a combined command for 78 sets
                        // combinedZoomFactor to 78, caps opticalZoomFactor at 26, and takes
                        // digitalZoomFactor 3 from the command. A command whose DigitalZoomFactor
                        // is 0 or less leaves the digital factor unchanged.
                        combinedZoomFactor = ((ViscaZoomPositionCommand)viscaCommand).CombinedZoomFactor;

                        int oldOpticalZoomFactor = opticalZoomFactor;
                        opticalZoomFactor = combinedZoomFactor;
                        if (opticalZoomFactor > OpticalZoomFactorMax)
                        {
                            opticalZoomFactor = OpticalZoomFactorMax;  // Digital has to equal zero, so optical cap is OpticalZoomFactorMax
                        }

                        int oldDigitalZoomFactor = digitalZoomFactor;
                        if (((ViscaZoomPositionCommand)viscaCommand).DigitalZoomFactor > 0)
                        {
                            digitalZoomFactor = ((ViscaZoomPositionCommand)viscaCommand).DigitalZoomFactor;
                        }

                        bool optionChanged = false;

                        if (oldCombinedZoomFactor != combinedZoomFactor)
                        {
                            OnPropertyChanged("CombinedZoomFactor");
                            optionChanged = true;
                        }
                        if (oldOpticalZoomFactor != opticalZoomFactor)
                        {
                            OnPropertyChanged("OpticalZoomFactor");
                            optionChanged = true;
                        }
                        if (oldDigitalZoomFactor != digitalZoomFactor)
                        {
                            OnPropertyChanged("DigitalZoomFactor");
                            optionChanged = true;
                        }
                        if (optionChanged == true)OnPropertyChanged("CombinedZoomStep");
                    }
                    else if (viscaCommand is ViscaPowerCommand)
                    {
                        // Like the power inquiry branch, this writes the base property directly,
                        // so no new power command is queued.
                        base.PowerState = ((ViscaPowerCommand)viscaCommand).Mode;
                    }
                    else if (viscaCommand is ViscaLrReverseCommand)
                    {
                        if (flipHorizontal != ((ViscaLrReverseCommand)viscaCommand).Mode)
                        {
                            flipHorizontal = ((ViscaLrReverseCommand)viscaCommand).Mode;
                            OnPropertyChanged("FlipHorizontal");
                        }
                    }
                    else if (viscaCommand is ViscaPictureFlipCommand)
                    {
                        if (flipVertical != ((ViscaPictureFlipCommand)viscaCommand).Mode)
                        {
                            flipVertical = ((ViscaPictureFlipCommand)viscaCommand).Mode;
                            OnPropertyChanged("FlipVertical");
                        }
                    }
                    else if (viscaCommand is ViscaFreezeCommand)
                    {
                        if (freezePicture != ((ViscaFreezeCommand)viscaCommand).Mode)
                        {
                            freezePicture = ((ViscaFreezeCommand)viscaCommand).Mode;
                            OnPropertyChanged("FreezePicture");
                        }
                    }
                    else if (viscaCommand is ViscaFocusModeCommand)
                    {
                        if (autoFocus != ((ViscaFocusModeCommand)viscaCommand).Mode)
                        {
                            autoFocus = ((ViscaFocusModeCommand)viscaCommand).Mode;
                            OnPropertyChanged("AutoFocus");
                        }
                    }
                    else if (viscaCommand is ViscaFocusDirectCommand)
                    {
                        // The millimetre value comes from the command object, because
                        // setFocusFactor passes only a factor when building the command.
                        FocusInMillimeters = ((ViscaFocusDirectCommand)viscaCommand).FocusInMillimeters;
                        FocusInMeters = ((double)FocusInMillimeters) / 1000.0;
                        if (focusFactor != ((ViscaFocusDirectCommand)viscaCommand).FocusFactor)
                        {
                            focusFactor = ((ViscaFocusDirectCommand)viscaCommand).FocusFactor;
                            OnPropertyChanged("FocusFactor");
                        }
                    }
                    else if (viscaCommand is ViscaIcrCommand)
                    {
                        if (infrared != ((ViscaIcrCommand)viscaCommand).Mode)
                        {
                            infrared = ((ViscaIcrCommand)viscaCommand).Mode;
                            OnPropertyChanged("Infrared");
                        }
                    }
                    else if (viscaCommand is ViscaAutoIcrCommand)
                    {
                        if (autoInfrared != ((ViscaAutoIcrCommand)viscaCommand).Mode)
                        {
                            autoInfrared = ((ViscaAutoIcrCommand)viscaCommand).Mode;
                            OnPropertyChanged("AutoInfrared");
                        }
                    }
                    else if (viscaCommand is ViscaStabilizerCommand)
                    {
                        if (autoStable != ((ViscaStabilizerCommand)viscaCommand).Mode)
                        {
                            autoStable = ((ViscaStabilizerCommand)viscaCommand).Mode;
                            OnPropertyChanged("AutoStable");
                            updateCameraSpecificProperties();  // HFOV is changed slightly by this setting
                        }
                    }
                    else if (viscaCommand is ViscaDZoomPositionCommand)
                    {
                        // In separate mode, setDigitalZoomFactor sets ZoomFactor on the command to
                        // the requested factor, so the cache takes the factor that was asked for.
                        if (digitalZoomFactor != ((ViscaDZoomPositionCommand)viscaCommand).ZoomFactor)
                        {
                            digitalZoomFactor = ((ViscaDZoomPositionCommand)viscaCommand).ZoomFactor;
                            OnPropertyChanged("DigitalZoomFactor");

                            message = ": ViscaDZoomPositionCommand response: digitalZoomFactor: " + digitalZoomFactor.ToString();
                            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);
                        }
                    }
                    else if (viscaCommand is ViscaDZoomModeCommand)
                    {
                        if (digitalZoomState != ((ViscaDZoomModeCommand)viscaCommand).Mode)
                        {
                            digitalZoomState = ((ViscaDZoomModeCommand)viscaCommand).Mode;
                            OnPropertyChanged("DigitalZoomState");
                        }
                    }
                    else if (viscaCommand is ViscaDZoomCSModeCommand)
                    {
                        if (digitalZoomCsMode != ((ViscaDZoomCSModeCommand)viscaCommand).Mode)
                        {
                            digitalZoomCsMode = ((ViscaDZoomCSModeCommand)viscaCommand).Mode;
                            OnPropertyChanged("DigitalZoomCsMode");
                            string modeString;
                            if (digitalZoomCsMode == true)
                            {
                                modeString = "Separate Mode";
                            }
                            else
                            {
                                modeString = "Combine Mode";
                            }
                            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName
                                + ": Mode: " + modeString);
                        }
                    }
                    else if (viscaCommand is ViscaShutterPositionDirectCommand)
                    {
                        // Uses the same 65535 failure check as the shutter inquiry branch. A valid
                        // position is stored and notified unconditionally, then traced.
                        int shutterPositionRaw = ((ViscaShutterPositionDirectCommand)viscaCommand).ShutterPosition;
                        if (shutterPositionRaw == (ushort)0xFFFF)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                                + "No valid PositionRaw was parsed. ViscaShutterPositionDirectCommand response will not be processed.");
                            return;
                        }
                        shutterPosition = shutterPositionRaw;
                        OnPropertyChanged("ShutterPosition");

                        message = ": ViscaShutterPositionDirectCommand response: shutterPosition: " + shutterPosition.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);
                    }
                    else if (viscaCommand is ViscaSlowShutterCommand)
                    {
                        autoSlowShutter = ((ViscaSlowShutterCommand)viscaCommand).Mode;
                        OnPropertyChanged("AutoSlowShutter");

                        message = ": ViscaSlowShutterCommand response: autoSlowShutter: " + autoSlowShutter.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);
                    }
                    else if (viscaCommand is ViscaAutoExposureModeCommand)
                    {
                        autoExposure = ((ViscaAutoExposureModeCommand)viscaCommand).Mode;
                        OnPropertyChanged("AutoExposure");

                        message = ": ViscaAutoExposureModeCommand response: autoExposure: " + autoExposure.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + message);
                    }
                    else
                    {
                        message = ": ViscaCommand response not handled - " + viscaCommand.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + message);
                    }
                }
                else
                {
                    // Replies that are neither inquiries nor commands are traced and otherwise
                    // ignored.
                    message = ": ViscaTransmitMessage response not handled - " + deviceCommand.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + message);
                }
            }
            catch (Exception e)
            {
                message = ": Exception caught - " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + message);
            }
        }

        /// <summary>
        /// Runs base.StartupQuery, resets the cached fields directly with no notifications, then
        /// queues a full round of inquiries. The zoom fields are not reset here; they are rebuilt
        /// from the zoom replies. The version inquiry goes early, so the per-model tables are
        /// requested ahead of the zoom inquiries. setPowerState(true) is queued once, after the
        /// power inquiry.
        /// </summary>
        protected override void StartupQuery()
        {
            string methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.StartupQuery();

            // ViscaCameraDevice Properties
            cameraVersion = new ViscaVersion();
            flipHorizontal = false;
            flipVertical = false;
            freezePicture = false;
            autoFocus = false;
            autoStable = false;
            infrared = false;
            autoInfrared = false;
            shutterPosition = SHUTTER_POSITION_DEFAULT;
            autoSlowShutter = true;
            autoExposure = AutoExposureTypes.Full_Auto;
            focusInMillimeters = FOCUS_IN_MILLIMETERS_MINIMUM;
            focusInMeters = FOCUS_IN_METERS_MINIMUM;
            focusFactor = FOCUS_FACTOR_MINIMUM;

            QueryFocus();
            QueryVersion();
            QueryAutofocus();

            QueryFlipHorizontal();
            QueryFlipVertical();
            QueryFreeze();
            QueryPower();
            setPowerState(true);  // auto startup, but only try once
            QueryStabilizer();
            // Both digital zoom mode inquiries are queued ahead of QueryZoom, because the zoom
            // reply is decoded against these modes.
            QueryDigitalZoomMode();
            QueryDigitalZoomCSMode();
            QueryZoom();
            QueryDigitalZoom();
            QuerySlowShutterMode();
            QueryAutoExposureMode();
            QueryShutterPosition();
            QueryIcrMode();
            QueryAutoIcrMode();
        }

        /// <summary>
        /// Each timer tick queues a short polling round. The digital zoom mode and CS mode
        /// inquiries come before the zoom inquiry so the zoom reply is decoded against current
        /// modes, then both flips follow. The digital zoom inquiry goes last so its reply can mark
        /// the round finished. Power, focus, freeze, exposure, shutter and infrared are not polled.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string methodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Mark the start of a status query
            statusQueryInProgress = true;
            statusQueryStartTime = System.DateTime.Now;

            QueryDigitalZoomMode();
            QueryDigitalZoomCSMode();
            QueryZoom();
            QueryFlipHorizontal();
            QueryFlipVertical();
            QueryDigitalZoom(); // Must be last query in chain

        }

        /// <summary>
        /// Every notification in this class passes through here. Flip changes are also traced at
        /// Critical level with the property's current value before the base raises the event. The
        /// getters read the backing fields, so the trace shows the new value.
        /// </summary>
        protected override void OnPropertyChanged(String propertyName)
        {
            string methodName = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            switch (propertyName)
            {
            case "FlipHorizontal":
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": FlipHorizontal: " 
                    + FlipHorizontal.ToString());
                break;
            case "FlipVertical":
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": FlipVertical: " 
                    + FlipVertical.ToString());
                break;
            }

            base.OnPropertyChanged(propertyName);
        }

        #endregion Protected Virtual Methods

        #region Private Methods

        /// <summary>
        /// Called when a digital zoom reply arrives during a status round. It only writes a trace.
        /// </summary>
        private void statusQueryFinished()
        {
            string methodName = "::statusQueryFinished";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// The set* helpers below share this shape: build a command, queue it, and trace instead of
        /// throwing if building or queueing fails. Nothing is written locally; the reply handler
        /// updates base.PowerState.
        /// </summary>
        private void setPowerState(bool value)
        {
            string methodName = "::setPower";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaPowerCommand message = new ViscaPowerCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set power state - " + e.Message);
            }
        }

        /// <summary>
        /// The completed reply updates flipHorizontal and raises FlipHorizontal through
        /// OnPropertyChanged.
        /// </summary>
        private void setFlipHorizontal(bool value)
        {
            string methodName = "::setFlipHorizontal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaLrReverseCommand message = new ViscaLrReverseCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set horizontal flip state - " + e.Message);
            }
        }

        private void setFlipVertical(bool value)
        {
            string methodName = "::setFlipVertical";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaPictureFlipCommand message = new ViscaPictureFlipCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set vertical flip state - " + e.Message);
            }
        }

        private void setFreezePicture(bool value)
        {
            string methodName = "::setFreezePicture";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaFreezeCommand message = new ViscaFreezeCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set freeze picture state - " + e.Message);
            }
        }

        /// <summary>
        /// The focus mode inquiry queued after the command reads back the mode the camera actually
        /// holds.
        /// </summary>
        private void setAutoFocus(bool value)
        {
            string methodName = "::setAutoFocus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaFocusModeCommand message = new ViscaFocusModeCommand(value);

                AddCommandToTransmitQueue(message);

                QueryAutofocus();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set auto focus state - " + e.Message);
            }
        }

        /// <summary>
        /// The completed reply also reruns updateCameraSpecificProperties, because the wide-end
        /// angle depends on the stabilizer state.
        /// </summary>
        private void setAutoStable(bool value)
        {
            string methodName = "::setAutoStable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaStabilizerCommand message = new ViscaStabilizerCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set auto stable state - " + e.Message);
            }
        }

        private void setInfrared(bool value)
        {
            string methodName = "::setInfrared";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaIcrCommand message = new ViscaIcrCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                    + ": Failed to set infrared state - " + e.Message);
            }
        }

        private void setAutoInfrared(bool value)
        {
            string methodName = "::setAutoInfrared";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaAutoIcrCommand message = new ViscaAutoIcrCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set auto infrared state - " + e.Message);
            }
        }
        /// <summary>
        /// Factors outside 1..12 are rejected with an error trace, and nothing is sent. A valid
        /// factor becomes a direct focus command, and the distance values arrive on its completion.
        /// </summary>
        private void setFocusFactor(int value)
        {
            string methodName = "::setFocusFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if ((value < FOCUS_FACTOR_MINIMUM) || (value > FOCUS_FACTOR_MAXIMUM))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": value < FOCUS_FACTOR_MINIMUM " +
                    "|| value > FOCUS_FACTOR_MAXIMUM");
            }
            else
            {
                try
                {
                    ViscaFocusDirectCommand message = new ViscaFocusDirectCommand(value);

                    AddCommandToTransmitQueue(message);
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                        + ": Failed to set focus position - " + e.Message);
                }
            }
        }
        /// <summary>
        /// In combine mode there are three paths. An out-of-range value is rejected with an error
        /// trace. A value below the optical max goes through OpticalZoomFactor as an optical
        /// command. Anything from the optical max up is sent as a raw combine-mode position.
        /// Outside combine mode the value is treated as an optical factor, whose setter rejects
        /// anything above OpticalZoomFactorMax.
        /// </summary>
        private void setCombinedZoomFactor(int value)
        {
            string methodName = "::setCombinedZoomFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                if (DigitalZoomState && (DigitalZoomCsMode == false))
                {
                    if ((value < ZOOM_FACTOR_MINIMUM) || (value > CombinedZoomFactorMax))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": value < ZOOM_FACTOR_MINIMUM " +
                            "|| value > CombinedZoomFactorMax");
                    }
                    else if (value < OpticalZoomFactorMax)
                    {
                        OpticalZoomFactor = value;  // will use separate command to set optical values
                        // Only the field is reset, with no notification. When the optical command
                        // completes, the reply handler updates the other zoom properties.
                        digitalZoomFactor = ZOOM_FACTOR_MINIMUM;
                    }
                    else
                    {
                        // Integer division picks the digital multiple. With max 26, values 26..51
                        // give i = 1 (combine table index 0), 78 gives i = 3 (index 2), and 312
                        // gives i = 12 (index 11). The command keeps the unrounded value, so a
                        // request of 80 records CombinedZoomFactor 80 while sending the raw value
                        // for the third multiple.
                        int i = value / OpticalZoomFactorMax;
                        ViscaZoomPositionCommand message = new ViscaZoomPositionCommand(rawDigitalZoomCombine[i - 1]);
                        message.CombinedZoomFactor = value;
                        message.DigitalZoomFactor = i;
                        AddCommandToTransmitQueue(message);
                    }
                }
                else
                {
                    OpticalZoomFactor = value;  // This range is limited
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set combined zoom position - " + e.Message);
            }
        }

        /// <summary>
        /// Values outside 1..OpticalZoomFactorMax are rejected with an error trace. Otherwise the
        /// command is built from the factor and the optical table chosen by IsHdCamera, the same
        /// choice the zoom reply decoder makes.
        /// </summary>
        private void setOpticalZoomFactor(int value)
        {
            string methodName = "::setOpticalZoomFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                if ((value < ZOOM_FACTOR_MINIMUM) || (value > OpticalZoomFactorMax))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": value < ZOOM_FACTOR_MINIMUM " +
                        "|| value > OpticalZoomFactorMax");
                }
                else
                {
                    if (IsHdCamera == true)
                    {
                        ViscaZoomPositionCommand message = new ViscaZoomPositionCommand(value, ZoomConstants.RAW_ZOOM_OPTICAL_HD);

                        AddCommandToTransmitQueue(message);
                    }
                    else
                    {
                        ViscaZoomPositionCommand message = new ViscaZoomPositionCommand(value, ZoomConstants.RAW_ZOOM_OPTICAL);

                        AddCommandToTransmitQueue(message);
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set optical zoom position - " + e.Message);
            }
        }

        /// <summary>
        /// Refuses the request while digital zoom is off. In separate mode it looks up the raw
        /// value for a listed factor. In combine mode it takes the combine-table entry at value − 1
        /// and records the resulting combined factor on the command.
        /// </summary>
        private void setDigitalZoomFactor(int value)
        {
            string methodName = "::setDigitalZoomFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (digitalZoomState == false)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Cannot set digital zoom position when digitalZoomState == false");
                return;
            }
            try
            {
                if (DigitalZoomCsMode == true)
                {
                    // Separate Mode
                    if (rawDigitalZoomSeparate == null)
                    {
                        throw new System.ArgumentNullException("UInt16 [] rawDigitalZoomSeparate cannot be null");
                    }

                    ushort rawDigitalZoomSeparateFactor = 0;  // Zero is not a valid value, identifies as non-existant
                    int index = 0;
                    // A linear search for the requested factor in
                    // SEPARATE_MODE_DIGITAL_ZOOM_FACTORS; the raw value comes from the same index
                    // of the model's separate table. If the factor is not listed, the loop ends
                    // with no match and the command is queued with raw value 0.
                    while (index < ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS.Length)
                    {
                        if (ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS[index] == value)
                        {
                            rawDigitalZoomSeparateFactor = rawDigitalZoomSeparate[index];
                            break;
                        }
                        index++;
                    }

                    ViscaDZoomPositionCommand message = new ViscaDZoomPositionCommand(rawDigitalZoomSeparateFactor);
                    message.ZoomFactor = value;

                    AddCommandToTransmitQueue(message);
                }
                else
                {
                    // Combine Mode
                    if (rawDigitalZoomCombine == null)
                    {
                        throw new System.ArgumentNullException("UInt16 [] rawDigitalZoomCombine cannot be null");
                    }

                    // Values above the table length are clamped to the last entry. A value below 1
                    // gives a negative index, which throws, and the catch below traces it.
                    if (value > rawDigitalZoomCombine.Length)
                    {
                        value = rawDigitalZoomCombine.Length;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                            + ": value > rawDigitalZoomCombine.Length");
                    }

                    ushort rawDigitalZoomCombineFactor = rawDigitalZoomCombine[value - 1];
                    ViscaZoomPositionCommand message = new ViscaZoomPositionCommand(rawDigitalZoomCombineFactor);
                    // The recorded combined factor is value × OpticalZoomFactorMax, for example 3
                    // × 26 = 78. The completion handler copies this into combinedZoomFactor.
                    message.CombinedZoomFactor = value * OpticalZoomFactorMax;
                    message.DigitalZoomFactor = value;

                    AddCommandToTransmitQueue(message);
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set digital zoom position - " + e.Message);
            }
        }

        /// <summary>
        /// After the mode command, both zoom inquiries are queued, so the digital and optical
        /// factors are re-read under the new mode.
        /// </summary>
        private void setDigitalZoomState(bool value)
        {
            string methodName = "::setDigitalZoomState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaDZoomModeCommand message = new ViscaDZoomModeCommand(value);

                AddCommandToTransmitQueue(message);

                // Update Digital zoom factor
                QueryDigitalZoom();

                // Update Optical zoom factor
                QueryZoom();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName
                    + ": Failed to set digital zoom state - " + e.Message);
            }
        }

        /// <summary>
        /// Like setDigitalZoomState, this follows the mode command with both zoom inquiries,
        /// because switching between separate and combine mode changes how zoom replies are
        /// decoded.
        /// </summary>
        private void setDigitalZoomCsMode(bool value)
        {
            string methodName = "::setDigitalZoomCsMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaDZoomCSModeCommand message = new ViscaDZoomCSModeCommand(value);

                AddCommandToTransmitQueue(message);

                // This change might require a change in the CombinedZoomFactor, so emit an update of Digital Zoom
                QueryDigitalZoom();

                QueryZoom();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set digital zoom mode - " + e.Message);
            }
        }

        /// <summary>
        /// Positions outside 0..21 are rejected with an error trace and nothing is sent. The field
        /// changes only when the direct shutter command completes.
        /// </summary>
        private void setShutterPosition(int value)
        {
            String methodName = "::setShutterPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if ((value < SHUTTER_POSITION_MINIMUM) || (value > SHUTTER_POSITION_MAXIMUM))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": value < SHUTTER_SPEED_MINIMUM " +
                    "|| value > SHUTTER_SPEED_MAXIMUM");
                return;
            }
            try
            {
                ViscaShutterPositionDirectCommand message = new ViscaShutterPositionDirectCommand(value);
                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set shutter position - " + e.Message);
            }
        }

        private void setAutoSlowShutter(bool value)
        {
            String methodName = "::setSlowShutter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaSlowShutterCommand message = new ViscaSlowShutterCommand(value);

                AddCommandToTransmitQueue(message);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set auto-slow-shutter state - " + e.Message);
            }
        }

        /// <summary>
        /// The shutter position inquiry is queued after the mode command, so the cached position is
        /// re-read under the new exposure mode.
        /// </summary>
        private void setAutoExposure(AutoExposureTypes value)
        {
            String methodName = "::setAutoExposure";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            try
            {
                ViscaAutoExposureModeCommand message = new ViscaAutoExposureModeCommand(value);

                AddCommandToTransmitQueue(message);

                QueryShutterPosition();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                    + ": Failed to set camera auto-exposure state - " + e.Message);
            }
        }

        /// <summary>
        /// Sets the zoom limits and IsHdCamera from the model ID, then the per-model raw digital
        /// tables and angle-of-view limits. Returns true only for the model IDs listed in the
        /// switch. Any other ID returns false after loading the fallback tables and angles. A null
        /// CameraVersion returns false with nothing changed.
        /// </summary>
        private bool updateCameraSpecificProperties()
        {
            string methodName = "::updateCameraSpecificProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            bool returnValue = false;
            if (CameraVersion == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName);
                return returnValue;
            }

            // Set default values for all zoom ranges
            if ((CameraVersion.SonyModelId == ViscaVersion.SonyModelIdType.EV7520)
                || (CameraVersion.SonyModelId == ViscaVersion.SonyModelIdType.EV7520A))
            {
                // The two HD IDs get an optical max of 30 and a combined max of 30 × 12 = 360.
                // Every other ID, listed or not, gets 26 and 312. These auto-properties raise no
                // notifications.
                IsHdCamera = true;
                CombinedZoomFactorMax = ZOOM_FACTOR_COMBINE_MAXIMUM;
                OpticalZoomFactorMax = ZOOM_FACTOR_OPTICAL_MAXIMUM;
            }
            else
            {
                IsHdCamera = false;
                CombinedZoomFactorMax = 12 * 26; // 312
                OpticalZoomFactorMax = 26; // EX980S and EX980P = 26
            }

            switch (CameraVersion.SonyModelId)
            {
                // Each listed case loads the combine and separate tables and the wide-end and
                // tele-end angles for its family. Several IDs share the same constants.
                case (ViscaVersion.SonyModelIdType.EX480C):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
                    break;
                }
                case (ViscaVersion.SonyModelIdType.EX480CP):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
                    break;
                }
                case (ViscaVersion.SonyModelIdType.EX48C):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
                    break;
                }
                case (ViscaVersion.SonyModelIdType.EX48CP):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
                    break;
                }
                case (ViscaVersion.SonyModelIdType.EX980SP):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;
                    break;
                }

                case (ViscaVersion.SonyModelIdType.EX980S):
                    {
                        returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;
                break;
                    }

                case (ViscaVersion.SonyModelIdType.EX980):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980_P;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980_P;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980_P;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980_P;
                    break;
                }

                case (ViscaVersion.SonyModelIdType.EV7520):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EV7520;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EV7520;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EV7520;
                    // With the stabilizer on, the wide end narrows from 66.0 to 54.5 degrees,
                    // which is why stabilizer changes rerun this method. The same choice is made
                    // for the other HD ID below.
                    if (AutoStable == true)
                    {
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520_AUTOSTABLE;
                    }
                    else
                    {
                        HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520;
                    }
                    break;
                }

                case (ViscaVersion.SonyModelIdType.EV7520A):
                {
                    returnValue = true;
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EV7520;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EV7520;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EV7520;
                    if (AutoStable == true)
                    {
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520_AUTOSTABLE;
                    }
                    else
                    {
                        HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EV7520;
                    }
                    break;
                }

                // Unlisted IDs fall back to the same tables and angles as InitializeProperties, so
                // zoom decoding keeps working, and the false return lets the version handler trace
                // a warning.
                default:
                {
                    returnValue = false;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName 
                        + ": " + CameraVersion.SonyModelId.ToString() + " camera type not supported. Defaulting to EX980");
                    // use default values for EX980S
                    rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
                    rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;
                    HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
                    HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;
                    break;
                }
            }
            return returnValue;
        }

        #endregion Private Methods

    }

}
