/*
 * Controls a VISCA camera through the base simulator device's transmit queue and keeps a local
 * mirror of the camera's state. Public property setters and the private set helpers build protocol
 * command or inquiry objects and queue them. ProcessReceivedData parses incoming bytes, and
 * ProcessReceivedMessage dispatches each reply on its runtime type, writing the cached fields and
 * raising property change notifications. The zoom code shares state that depends on the camera
 * model: the version reply sets IsHdCamera, the optical and combined maximums, the raw digital
 * tables and the view angles, and later zoom commands and zoom replies both read them.
 * InitializeProperties assigns defaults and then loads stored settings, StartupQuery queues the
 * first round of inquiries in a fixed order, and each status timer tick repeats only the
 * zoom-related inquiries.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CameraControllerLibrary.Protocol.Visca;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CameraControllerLibrary.Simulators
{
    using Devices;

    /// <summary>
    /// This is the simulated camera controller. Property setters only queue protocol commands. The
    /// cached fields change only when the matching reply is processed in ProcessReceivedMessage, so
    /// a getter shows the old value until that reply arrives.
    /// </summary>
    [XmlRootAttribute("ViscaCameraSimulator")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class ViscaCameraSimulator : CommonLibrary.Simulators.SimulatorDevice,
        ICameraControllerDevice, ICameraZoom
    {
        /// <summary>
        /// Prefix for every trace message written by this class. InitializeProperties also assigns
        /// it as ReadXmlEndElementName, so it must match the XmlRoot name on the class.
        /// </summary>
        private const String className = "ViscaCameraSimulator";

        #region Public constants

        /// <summary>
        /// InitializeProperties assigns this description, and LoadOptionSettings treats it the same
        /// as an empty description, replacing it with the configured default.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "VISCA Camera Controller Simulator";

        private const int MAX_VISCA_PACKET_LENGTH = 99;
        private const int THREAD_SLEEP_MS = 50;
        private const int ZOOM_STEP_DELAY = 200;
        private const int FOCUS_STEP_WAIT = 100;

        /// <summary>
        /// Optical maximum for the HD models only. The version reply uses it for
        /// OpticalZoomFactorMax and, multiplied by the digital combine maximum, for
        /// CombinedZoomFactorMax. Non-HD models use the literal 26 instead.
        /// </summary>
        public const int ZOOM_FACTOR_OPTICAL_MAXIMUM        =   30;
        /// <summary>
        /// Highest digital multiple in combine mode. DigitalCombineZoomFactorMax exposes it, and
        /// CombinedZoomStepMax adds it minus one to the optical range, giving the 11 extra steps.
        /// </summary>
        public const int ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM =   12;
        /// <summary>
        /// 30 * 12 = 360, which is the combined maximum used for the HD models.
        /// </summary>
        public const int ZOOM_FACTOR_COMBINE_MAXIMUM        =  (ZOOM_FACTOR_OPTICAL_MAXIMUM * ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM);
        public const int ZOOM_FACTOR_COMBINE_MAXIMUM_COUNT  =   42;
        /// <summary>
        /// Exposed unchanged through DigitalSeparateZoomCountMax. It does not depend on the
        /// detected model.
        /// </summary>
        public const int ZOOM_FACTOR_DIGITAL_SEPARATE_COUNT =    5;
        /// <summary>
        /// Lower bound for every zoom factor. It is also the value the raw-zoom decoder falls back
        /// to when a reply matches no table entry in combine mode.
        /// </summary>
        public const int ZOOM_FACTOR_MINIMUM                =    1;
        public const string ZOOM_UNITS                      = " X";

        /// <summary>
        /// setFocusFactor rejects any factor outside this 1..12 range and queues nothing for it.
        /// </summary>
        public const int FOCUS_FACTOR_MAXIMUM               =   12;
        public const int FOCUS_FACTOR_MINIMUM               =    1;
        /// <summary>
        /// Only the millimeter minimum is used as a starting value. The maximum feeds the derived
        /// meter constant below.
        /// </summary>
        public const int FOCUS_IN_MILLIMETERS_MAXIMUM       = 40000;
        public const int FOCUS_IN_MILLIMETERS_MINIMUM       =   10;
        /// <summary>
        /// This is integer division. 40000 / 1000 is exactly 40, so the value is 40.0.
        /// </summary>
        public const double FOCUS_IN_METERS_MAXIMUM         =    FOCUS_IN_MILLIMETERS_MAXIMUM / 1000;
        /// <summary>
        /// Here the division uses 1000.0, giving 0.01 rather than 0.
        /// </summary>
        public const double FOCUS_IN_METERS_MINIMUM         =    FOCUS_IN_MILLIMETERS_MINIMUM / 1000.0;
        public const string FOCUS_UNITS                     = "";

        /// <summary>
        /// Each model family has a wide-end and tele-end pair, and the version reply copies one
        /// pair into the public angle properties. The EV7520 family is handled separately with
        /// literal angles.
        /// </summary>
        private const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP = 48.0;
        private const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP = 2.8;

        private const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP                   = 42.0;
        private const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP                   = 1.6;

        private const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980_P                     = 54.2;
        private const double HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980_P                     = 2.2;

        /// <summary>
        /// Until a version reply selects a model, the default wide end is the EX980S/SP value.
        /// </summary>
        public const double HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_DEFAULT                      = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
        #endregion

        #region Private fields

        /// <summary>
        /// Cached focus distance. It is written through the private FocusInMillimeters setter, from
        /// focus position inquiry replies and from focus direct command completions.
        /// </summary>
        private int focusInMillimeters;
        private double focusInMeters;
        /// <summary>
        /// Starts at the default wide end. The version reply changes it per model, and for the
        /// EV7520 family the stabilizer replies set it again.
        /// </summary>
        private double horizontalAngleOfViewWideEnd;
        private double horizontalAngleOfViewTeleEnd;
        private Boolean flipHorizontal;
        private Boolean flipVertical;
        private Boolean freezePicture;
        private Boolean autoFocus;
        private Boolean autoStable;
        private Boolean infrared;
        private Boolean autoInfrared;
        /// <summary>
        /// Cached focus factor. It is changed only by focus replies, never by the public setter
        /// itself.
        /// </summary>
        private int focusFactor;
        /// <summary>
        /// Used directly as an index into ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS by
        /// the ShutterSpeed getter. Both the shutter inquiry and the direct command reply overwrite
        /// it without any range check.
        /// </summary>
        private int shutterPosition;
        private Boolean autoSlowShutter;
        private AutoExposureTypes autoExposure;
        /// <summary>
        /// Combined factor in the units of optical maximum times digital multiple. In combine mode
        /// with an optical maximum of 26, a reply matching the third digital entry stores 78 here.
        /// </summary>
        private int combinedZoomFactor;
        /// <summary>
        /// Follows combinedZoomFactor. Zoom inquiry replies copy the combined factor or pin it at
        /// OpticalZoomFactorMax, and command replies cap it at that maximum.
        /// </summary>
        private int opticalZoomFactor;
        /// <summary>
        /// Holds either a separate-mode factor from the separate table or a combine-mode multiple
        /// carried on a zoom position command, depending on which reply last set it.
        /// </summary>
        private int digitalZoomFactor;
        /// <summary>
        /// digitalZoomState and digitalZoomCsMode together choose the zoom decoding. Combine mode
        /// means the state is true and the CS flag is false. Every other pairing decodes only the
        /// optical table.
        /// </summary>
        private Boolean digitalZoomState;
        private Boolean digitalZoomCsMode;
        /// <summary>
        /// Raw zoom values for the combine mode of the current model. Entry i stands for combined
        /// factor (i + 1) times the optical maximum, so index 0 is the optical tele end.
        /// </summary>
        private UInt16[] rawDigitalZoomCombine;
        /// <summary>
        /// Raw digital zoom values for separate mode. They are matched by index against
        /// ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS, so the two arrays must have the same
        /// order.
        /// </summary>
        private UInt16[] rawDigitalZoomSeparate;

        #endregion

        #region Public properties

        //-------------------------------------------------------

        [XmlIgnore()]
        public ViscaVersion CameraVersion
        {
            get { return cameraVersion; }
            // Only the version reply and InitializeProperties call this setter. The change
            // notification fires only when the new object compares unequal to the current one
            // under !=.
            private set
            {
                if (cameraVersion != value)
                {
                    cameraVersion = value;
                    OnPropertyChanged("CameraVersion");
                }
            }
        }
        /// <summary>
        /// Backing store for CameraVersion. Every model check in this class reads its SonyModelId,
        /// so the model checks see the default object's id until a version reply replaces it.
        /// </summary>
        private ViscaVersion cameraVersion;

        /// <summary>
        /// Reads come from the base class. The reply handlers write base.PowerState directly,
        /// bypassing this override, so a reply never queues another power command.
        /// </summary>
        [XmlIgnore()]
        public override Boolean PowerState
        {
            get { return base.PowerState; }
            // Setting power only queues a command when the value differs. The cached state changes
            // on the reply.
            set
            {
                if (base.PowerState != value)
                {
                    setPowerState(value);
                }
            }
        }

        [XmlIgnore()]
        public Boolean FlipHorizontal
        {
            get { return flipHorizontal; }
            // This follows the same pattern as every writable camera property. A differing value
            // queues a command, and the field is updated only from the reply.
            set
            {
                if (flipHorizontal != value)
                {
                    setFlipHorizontal(value);
                }
            }
        }

        [XmlIgnore()]
        public Boolean FlipVertical
        {
            get { return flipVertical; }
            set
            {
                if (flipVertical != value)
                {
                    setFlipVertical(value);
                }
            }
        }

        [XmlIgnore()]
        public Boolean FreezePicture
        {
            get { return freezePicture; }
            set
            {
                if (freezePicture != value)
                {
                    setFreezePicture(value);
                }
            }
        }

        /// <summary>
        /// Besides queuing the mode command, setAutoFocus also queues a focus mode inquiry, so two
        /// replies follow one change.
        /// </summary>
        [XmlIgnore()]
        public Boolean AutoFocus
        {
            get { return autoFocus; }
            set
            {
                if (autoFocus != value)
                {
                    setAutoFocus(value);
                }
            }
        }

        [XmlIgnore()]
        public Boolean AutoStable
        {
            get { return autoStable; }
            set
            {
                if (autoStable != value)
                {
                    setAutoStable(value);
                }
            }
        }

        /// <summary>
        /// There is no inquiry for this mode here, so the cached value changes only when an ICR
        /// command completion arrives.
        /// </summary>
        [XmlIgnore()]
        public Boolean Infrared
        {
            get { return infrared; }
            set
            {
                if (infrared != value)
                {
                    setInfrared(value);
                }
            }
        }

        /// <summary>
        /// As with Infrared, only the auto ICR command completion updates this cached value. No
        /// startup or status query refreshes it.
        /// </summary>
        [XmlIgnore()]
        public Boolean AutoInfrared
        {
            get { return autoInfrared; }
            set
            {
                if (autoInfrared != value)
                {
                    setAutoInfrared(value);
                }
            }
        }

        /// <summary>
        /// Read-only to callers. Replies write it through the private setter, which raises
        /// FocusInMillimeters only on an actual change.
        /// </summary>
        [XmlIgnore()]
        public int FocusInMillimeters
        {
            get { return focusInMillimeters; }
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
        /// Private setter with the same change-only notification. It is assigned right after
        /// FocusInMillimeters in both focus reply branches.
        /// </summary>
        [XmlIgnore()]
        public double FocusInMeters
        {
            get { return focusInMeters; }
            private set
            {
                if (focusInMeters != value)
                {
                    focusInMeters = value;
                    OnPropertyChanged("FocusInMeters");
                }
            }
        }

        /// <summary>
        /// A value equal to the cached factor sends nothing. Out-of-range values reach
        /// setFocusFactor, which logs them and sends nothing.
        /// </summary>
        [XmlIgnore()]
        public int FocusFactor
        {
            get { return focusFactor; }
            set
            {
                if (focusFactor != value)
                {
                    setFocusFactor(value);
                }
            }
        }

        //-------------------------------------------------------

        /// <summary>
        /// If digital zoom is enabled, then the values below CombinedZoomStepMax are for digital zoom only,
        /// and the values above OpticalZoomFactorMax are for digital zoom
        /// </summary>
        [XmlIgnore()]
        public int CombinedZoomStep
        {
            get
            {
                // Maximum here is the step range, not the factor range. For example, it is 37 in
                // combine mode on a non-HD model and 26 with digital zoom off.
                int maximum = CombinedZoomStepMax;
                int minimum = 1;

                // The step is derived from the cached factor, so it shows the last replied
                // position and not a value just requested.
                int value = this.CombinedZoomFactor;
								// In combine mode, factors above the optical maximum come only in
								// whole multiples of it. Each multiple is compressed to one step.
								// With an optical maximum of 26, factor 78 becomes (78 - 26) / 26
								// + 26 = 28. Factors between multiples round down because of
								// integer division.
								if (DigitalZoomState && !DigitalZoomCsMode)
                {
                    if (value > OpticalZoomFactorMax)
                    {
                        value -= OpticalZoomFactorMax;
                        value /= OpticalZoomFactorMax;
                        value += OpticalZoomFactorMax;
                    }
                }

		

                // Clamping covers a cached factor left over from another mode. If combine mode is
                // turned off while 78 is cached, 78 exceeds the step maximum of 26, so 26 is
                // returned with a warning.
                if (value < minimum)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "ViscaCameraSimulator::CombinedZoomStep.get: value < minimum: " + value.ToString());
                    return minimum;
                }
                else if (value > maximum)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "ViscaCameraSimulator::CombinedZoomStep.get: value > maximum: " + value.ToString());
                    return maximum;
                }
                else
                    return value;
            }
            set
            {
                // The clamp uses the factor range, not the step range, because the step has
                // already been converted to a factor above.
                int maximum = CombinedZoomFactorMax;
                // The step maximum and the factor maximum differ in combine mode (37 against 312),
                // so the clamp must run after the step is mapped back to a factor.
                int minimum = 1;

                // this set function converts the combined zoom factor to the raw combined zoom value
                if (DigitalZoomState && !DigitalZoomCsMode)
                {
                    // This is the inverse of the getter mapping. Step 28 becomes (28 - 26) * 26 +
                    // 26 = 78, and step 37 becomes 11 * 26 + 26 = 312.
                    if (value > OpticalZoomFactorMax)
                    {
                        value -= OpticalZoomFactorMax;
                        value *= OpticalZoomFactorMax;
                        value += OpticalZoomFactorMax;
                    }
                }

                // Clamping example on a non-HD camera in combine mode: step 40 maps to (40 - 26) *
                // 26 + 26 = 390, which is above 312, so 312 is sent.
                if (value < minimum)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "ViscaCameraSimulator::CombinedZoomStep.set: value < minimum: " + value.ToString());
                    value = minimum;
                }

                if (value > maximum)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "ViscaCameraSimulator::CombinedZoomStep.set: value > maximum: " + value.ToString());
                    value = maximum;
                }

                // Assigning through the property means a factor equal to the cached one queues
                // nothing. Otherwise setCombinedZoomFactor chooses between an optical and a
                // combined command.
                CombinedZoomFactor = value;
            }
        }

        /// <summary>
        /// returns the total range (optical + digital) 
        /// </summary>
        [XmlIgnore()]
        public int CombinedZoomStepMax
        {
            get
            {
                // if digital zoom is on, then the total range is the sum of the optical and digital ranges
                if (DigitalZoomState && !DigitalZoomCsMode)
                {
                    // The digital range adds one step per digital multiple beyond 1x. With an
                    // optical maximum of 26 and a digital maximum of 12, that is 26 + 11 = 37
                    // steps. On the HD model it is 30 + 11 = 41 steps.
                    return OpticalZoomFactorMax + (DigitalCombineZoomFactorMax - 1);
                }
                // With digital zoom off or in separate mode, steps and factors coincide, ranging
                // from 1 to the optical maximum.
                return OpticalZoomFactorMax;
            }
        }

        [XmlIgnore()]
        public int CombinedZoomFactor
        {
            get { return combinedZoomFactor; }
            set
            {
                if (combinedZoomFactor != value)
                {
                    setCombinedZoomFactor(value);
                }
            }
        }

        /// <summary>
        /// Set to 312 at initialization and rewritten by every version reply: 360 for the two HD
        /// model ids and 312 for all other models.
        /// </summary>
        [XmlIgnore()]
        public int CombinedZoomFactorMax { get; protected set; }

        [XmlIgnore()]
        public int OpticalZoomFactor
        {
            get { return opticalZoomFactor; }
            set
            {
                if (opticalZoomFactor != value)
                {
                    setOpticalZoomFactor(value);
                }
            }
        }

        /// <summary>
        /// Set to 26 at initialization. The version reply sets it to 30 for the HD models or back
        /// to 26 for all other models. The step mapping, the decoder and the optical range check
        /// all divide or compare by it.
        /// </summary>
        [XmlIgnore()]
        public int OpticalZoomFactorMax { get; protected set; }

        public int DigitalSeparateZoomCountMax
        {
            // This value is fixed and does not follow the detected model.
            get { return ZOOM_FACTOR_DIGITAL_SEPARATE_COUNT; }
        }

        public int DigitalCombineZoomFactorMax
        {
            // This value is also fixed, independent of the model. CombinedZoomStepMax and the HD
            // combined maximum are built from it.
            get { return ZOOM_FACTOR_DIGITAL_COMBINE_MAXIMUM; }
        }

        [XmlIgnore()]
        public int DigitalZoomFactor
        {
            // A set request is refused inside setDigitalZoomFactor while digital zoom is off, so
            // the cached factor stays as it is.
            get { return digitalZoomFactor; }
            set
            {
                if (digitalZoomFactor != value)
                {
                    setDigitalZoomFactor(value);
                }
            }
        }

        [XmlIgnore()]
        public Boolean DigitalZoomState
        {
            get { return digitalZoomState; }
            set
            {
                if (digitalZoomState != value)
                {
                    setDigitalZoomState(value);
                }
            }
        }

        /// <summary>
        /// True means separate mode and false means combine mode, as the log text in the CS mode
        /// reply branch shows.
        /// </summary>
        [XmlIgnore()]
        public Boolean DigitalZoomCsMode
        {
            get { return digitalZoomCsMode; }
            set
            {
                if (digitalZoomCsMode != value)
                {
                    setDigitalZoomCsMode(value);
                }
            }
        }

        //-------------------------------------------------------

        [XmlIgnore()]
        public double HorizontalAngleOfViewWideEnd
        {
            // This property is read-only for callers. Only InitializeProperties, the version reply
            // and updateStabilizedWideEndAngle write it, and a notification is raised only when
            // the value differs.
            get { return horizontalAngleOfViewWideEnd; }
            private set
            {
                if (horizontalAngleOfViewWideEnd != value)
                {
                    horizontalAngleOfViewWideEnd = value;
                    OnPropertyChanged("HorizontalAngleOfViewWideEnd");
                }
            }
        }

        [XmlIgnore()]
        public double HorizontalAngleOfViewTeleEnd
        {
            // This property is written only by InitializeProperties and the version reply. No
            // stabilizer logic touches the tele end.
            get { return horizontalAngleOfViewTeleEnd; }
            private set
            {
                if (horizontalAngleOfViewTeleEnd != value)
                {
                    horizontalAngleOfViewTeleEnd = value;
                    OnPropertyChanged("HorizontalAngleOfViewTeleEnd");
                }
            }
        }

        //-------------------------------------------------------

        public int ShutterPosition
        {
            // A value equal to the cached position queues nothing. setShutterPosition accepts only
            // 0..21.
            get { return shutterPosition; }
            set
            {
                if (shutterPosition != value)
                {
                    setShutterPosition(value);
                }
            }
        }

        public double ShutterSpeed
        {
            get
            {
                // shutterPosition is used directly as an index. A reply outside the table range
                // makes this getter throw.
                return ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS[shutterPosition];
            }
            set
            {
                // Only an exact double match in the speed table is accepted. Any other value is
                // logged and ignored.
                for (int i = 0; i < ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS.Length; i++)
                {
                    // The comparison uses exact double equality, so a speed must be passed exactly
                    // as it appears in the table. A value with rounding differences is logged as
                    // not found.
                    if (value == ShutterPositionConstants.SHUTTER_SPEED_IN_MILLISECONDS[i])
                    {
                        // This goes through the ShutterPosition property, so a speed whose index
                        // equals the cached position sends no command.
                        this.ShutterPosition = i;
                        return;
                    }
                }
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, "ViscaCameraSimulator::ShutterSpeed.set: value not found: " + value.ToString());
            }
        }

        public Boolean AutoSlowShutter
        {
            get { return autoSlowShutter; }
            set
            {
                if (autoSlowShutter != value)
                {
                    setAutoSlowShutter(value);
                }
            }
        }

        public AutoExposureTypes AutoExposure
        {
            // setAutoExposure queues a shutter position inquiry after the mode command, so the
            // shutter cache is refreshed from the camera as well.
            get { return autoExposure; }
            set
            {
                if (autoExposure != value)
                {
                    setAutoExposure(value);
                }
            }
        }
		
				//-------------------------------------------------------

				public bool IsHdCamera { get; protected set; }

        #endregion

        #region Constructors
        public ViscaCameraSimulator()
        {
            // The constructor only traces. All field defaults are assigned in
            // InitializeProperties.
            String mn = "::ViscaCameraSimulator()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

        }
        #endregion constructors

        public override void LoadOptionSettings()
        {
            // The name and description are replaced only when they are empty, or when the
            // description is the built-in default. The three timing values are overwritten every
            // time from DataManager settings.
            String mn = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn);

            try
            {
                if (string.IsNullOrEmpty(this.DeviceName))
                    this.DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                // The built-in default description is treated as unset and replaced from the
                // settings.
                if (string.IsNullOrEmpty(this.DeviceDescription) || this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                    this.DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                // These unconditional assignments replace the timeout values set earlier in
                // InitializeProperties. Those defaults survive only if an exception stops this
                // method before it reaches them.
                this.ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                this.ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                this.StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so every assignment made before the
                // failure stays in effect.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + ": Error loading option settings: " + ex.ToString());
            }
        }

        #region Public methods
        //-------------------------------------------------------

        public override String ToString()
        {
            // Traces and defers to the base class text.
            String mn = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            return base.ToString();
        }

        //-------------------------------------------------------

        public override Boolean SendCustomCommand(String text)
        {
            // Raw text is wrapped as a transmit message and queued. Its reply reaches
            // ProcessReceivedMessage as a user command and is only logged, so no cached field is
            // changed by it.
            String mn = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaTransmitMessage transmitMessage = new ViscaTransmitMessage(text);
            AddCommandToTransmitQueue(transmitMessage);
            // The returned flag is read immediately after queuing, so it reflects the message's
            // state at that moment.
            return transmitMessage.WaitingForResponse;
        }        //-------------------------------------------------------

        public void QueryVersion()
        {
            // Each Query method only builds one inquiry and queues it. The cached state changes
            // later, when ProcessReceivedMessage handles the reply. The version reply chooses
            // IsHdCamera, the zoom maximums, the raw tables and the angles.
            String mn = "::QueryVersion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaVersionInquiry command = new ViscaVersionInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryFocus()
        {
            // The reply updates the focus millimeters, focus meters and focus factor together.
            String mn = "::QueryFocus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaFocusPositionInquiry command = new ViscaFocusPositionInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryAutofocus()
        {
            String mn = "::QueryAutofocus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaFocusModeInquiry command = new ViscaFocusModeInquiry();
            AddCommandToTransmitQueue(command);
        }
        //-------------------------------------------------------

        public void QueryZoom()
        {
            // The reply carries a raw zoom value. ProcessReceivedMessage decodes it against the
            // optical table and, in combine mode, the combine table, so the mode flags should be
            // current before it arrives.
            String mn = "::QueryZoom";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaZoomPositionInquiry command = new ViscaZoomPositionInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryDigitalZoomMode()
        {
            // The reply updates digitalZoomState, one of the two flags that decide how raw zoom
            // replies are decoded.
            String mn = "::QueryDigitalZoomMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaDZoomModeInquiry command = new ViscaDZoomModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryDigitalZoomCSMode()
        {
            // The reply updates digitalZoomCsMode, which separates combine-mode decoding from
            // optical-only decoding.
            String mn = "::QueryDigitalZoomCSMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaDZoomCSModeInquiry command = new ViscaDZoomCSModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryDigitalZoom()
        {
            // The reply raw value is matched only against the separate-mode table. A value that is
            // not found leaves digitalZoomFactor unchanged.
            String mn = "::QueryDigitalZoom";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaDZoomPosInquiry command = new ViscaDZoomPosInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryStabilizer()
        {
            // On EV7520 models, a changed stabilizer reply also recomputes the wide-end angle.
            String mn = "::QueryStabilizer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaStabilizerModeInquiry command = new ViscaStabilizerModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryFreeze()
        {
            String mn = "::QueryFreeze";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaFreezeModeInquiry command = new ViscaFreezeModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryFlipVertical()
        {
            // Vertical flip is read with the picture flip inquiry, whose reply updates
            // flipVertical.
            String mn = "::QueryFlipVertical";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaPictureFlipModeInquiry command = new ViscaPictureFlipModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryFlipHorizontal()
        {
            // Horizontal flip is read with the left-right reverse inquiry, whose reply updates
            // flipHorizontal.
            String mn = "::QueryFlipHorizontal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaLeftRightReverseModeInquiry command = new ViscaLeftRightReverseModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryPower()
        {
            // The reply is written to base.PowerState, so it cannot loop back into a power
            // command.
            String mn = "::QueryPower";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaPowerInquiry command = new ViscaPowerInquiry();
            AddCommandToTransmitQueue(command);

        }

        //-------------------------------------------------------

        public void QueryShutterPosition()
        {
            // The reply overwrites shutterPosition and always raises ShutterPosition, even when
            // the value is unchanged.
            String mn = "::QueryShutterPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaShutterPositionInquiry command = new ViscaShutterPositionInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QuerySlowShutterMode()
        {
            String mn = "::QuerySlowShutterMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaSlowShutterModeInquiry command = new ViscaSlowShutterModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        //-------------------------------------------------------

        public void QueryAutoExposureMode()
        {
            // The reply sets autoExposure and raises AutoExposure unconditionally.
            String mn = "::QueryAutoExposureMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            ViscaAeModeInquiry command = new ViscaAeModeInquiry();
            AddCommandToTransmitQueue(command);
        }

        #endregion Public methods
        #region Protected methods

        //=============================================================================
        override protected void InitializeProperties()
        {
            // Sets every cached value to a known default before any reply arrives. The zoom setup
            // assumes a non-HD camera with the EX980S/SP NTSC tables until a version reply says
            // otherwise.
            String mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // The status timer interval is set before the base initialization, which may use it.
            this.StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
            base.InitializeProperties();

            // LoadOptionSettings, called at the end of this method, replaces this description with
            // the configured default.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // A fresh version object means every model check compares against its default model id
            // until the first version reply.
            this.CameraVersion = new ViscaVersion();

            // These boolean defaults are written to the fields directly, so no change
            // notifications are raised for them.
            this.flipHorizontal = false;
            this.flipVertical = false;
            this.freezePicture = false;

            this.autoFocus = false;
            this.autoStable = false;
            this.infrared = false;
            this.autoInfrared = false;
            // The default shutter position must be a valid index into the speed table, or
            // ShutterSpeed would throw before the first shutter reply.
            this.shutterPosition = ShutterPositionConstants.DEFAULT_SHUTTER_POSITION;
            this.autoSlowShutter = true;
            this.autoExposure = AutoExposureTypes.Full_Auto;

            // The focus values go through the private setters, which raise notifications only if
            // they differ from the current field values.
            FocusInMillimeters = FOCUS_IN_MILLIMETERS_MINIMUM;
            FocusInMeters = FOCUS_IN_METERS_MINIMUM;
            focusFactor = FOCUS_FACTOR_MINIMUM;

            // All three zoom factors start at the 1x minimum, which is also the lowest value the
            // setters accept.
            this.combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
            this.opticalZoomFactor = ZOOM_FACTOR_MINIMUM;
            this.digitalZoomFactor = ZOOM_FACTOR_MINIMUM;

            // These are the maximums for the non-HD models, 26 * 12 = 312. A version reply may
            // later replace them.
            this.CombinedZoomFactorMax = 312;
            this.OpticalZoomFactorMax = 26;

            // These tables match the default angles below. They stay in use until a version reply
            // picks the tables for the detected model.
            this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
            this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;

            this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_DEFAULT;
            this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;

            // Reading XML stops at an end element with this name, matching the XmlRoot attribute
            // on the class.
            this.ReadXmlEndElementName = className;
						// While this flag is false, zoom commands and zoom decoding use
						// RAW_ZOOM_OPTICAL. Only a version reply for an HD model switches them to
						// RAW_ZOOM_OPTICAL_HD.
						this.IsHdCamera = false;

            // Stored option settings override the defaults assigned above, so this call must come
            // last.
            LoadOptionSettings();
        }

        //=============================================================================
        protected override void CloseConnection(String reason)
        {
            String mn = "::CloseConnection";
            // This override adds only a trace before the base close.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            base.CloseConnection(reason);
        }

        //=============================================================================
        protected override int ProcessReceivedData(Byte[] dataBuffer, int startIndex, int stopIndex)
        {
            String mn = "::ProcessReceivedData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // The variable is declared outside the try so that the catch block can include the
            // command text and message in its log entry.
            ViscaCommand viscaCommand = null;
            try
            {
                // The parsed command's DataLength is returned as the number of bytes consumed.
                // Returning 0 means nothing was consumed, either for an empty parse or when an
                // exception is logged.
                viscaCommand = new ViscaCommand(dataBuffer, startIndex, stopIndex);
                if (viscaCommand == null || viscaCommand.DataLength < 1)
                {
                    return 0;
                }
                // Listeners are notified with the parsed command, and then the command is
                // dispatched by its runtime type in ProcessReceivedMessage.
                OnDeviceMessageReceived(viscaCommand);
                ProcessReceivedMessage(viscaCommand);

                // The parsed length tells the caller how far to advance. For example, a 3-byte
                // packet at startIndex returns 3.
                return viscaCommand.DataLength;
            }
            catch (Exception ex)
            {
                // These defaults name the failure when the parse itself threw and no command
                // object exists.
                String CommandName = "unknown command";
                string msg = "unknown message";
                if (viscaCommand != null)
                {
                    CommandName = viscaCommand.ToString();
                    msg = viscaCommand.Message;
                }

                String message = ": An exception was thrown while processing the response to the following command: "
                    + CommandName + ": " + msg;

                message += Environment.NewLine + "Exception: " + ex.ToString();
                message += Environment.NewLine + "Stack trace: " + ex.StackTrace;

                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + message);
            }

            // This return is reached only after an exception has been logged, so nothing is
            // reported as consumed.
            return 0;
        }//=============================================================================
        protected override int GetMinimumMessageLength()
        {
            String mn = "::GetMinimumMessageLength";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // A message needs at least 3 bytes before it is parsed.
            return ViscaConstants.PACKET_MIN_LENGTH; // command 
        }//=============================================================================

        public override Boolean IsStartOfMessage(Byte data)
        {
            // Used for framing. Bytes before a start byte are not treated as the beginning of a
            // message.
            String mn = "::IsStartOfMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // Only this header byte starts a message. Any other byte is not treated as a start.
            if (0x88 == data)
                return true;
            return false;
        }//=============================================================================

        //=============================================================================
        //process inquiries and other commands
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            // This is the single place where cached camera state changes. Inquiry replies and
            // completed command replies are matched on their runtime type, and each branch updates
            // one group of fields.
            String mn = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            DeviceCommand deviceCommand;
            String s;
            try
            {
                // Replies arrive as the command object that was sent, with the response attached.
                // The type of that command decides which cached field is updated.
                deviceCommand = command as DeviceCommand;

                // The attached response is reported to listeners first. If command is not a
                // DeviceCommand, the cast gives null, this line throws, and the catch at the end
                // logs the exception.
                OnDeviceMessageReceived(deviceCommand.Response);

                // Replies to custom text commands are only reported, never decoded into state.
                if (command.IsUserCommand)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + ": custom command response received.");
                    return;
                }
                else if (deviceCommand is ViscaInquiry)
                {
                    s = ": ViscaInquiry response received";
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);

                    // Each branch below compares before assigning, so a notification fires only on
                    // a real change. The shutter, slow-shutter and exposure branches are the
                    // exceptions.
                    ViscaInquiry viscaInquiry = deviceCommand as ViscaInquiry;

                    // Focus mode reply: Mode is true when autofocus is on, and the value is copied
                    // into autoFocus.
                    if (viscaInquiry is ViscaFocusModeInquiry)
                    {
                        if (autoFocus != (viscaInquiry as ViscaFocusModeInquiry).Mode)
                        {
                            autoFocus = (viscaInquiry as ViscaFocusModeInquiry).Mode;

                            OnPropertyChanged("AutoFocus");
                        }
                    }
                    else if (viscaInquiry is ViscaPowerInquiry)
                    {
                        // The base property is written directly so that a status reply never
                        // triggers a power command.
                        base.PowerState = (viscaInquiry as ViscaPowerInquiry).Mode;
                    }
                    else if (viscaInquiry is ViscaLeftRightReverseModeInquiry)
                    {
                        // The left-right reverse reply maps to the horizontal flip field.
                        if (flipHorizontal != (viscaInquiry as ViscaLeftRightReverseModeInquiry).Mode)
                        {
                            flipHorizontal = (viscaInquiry as ViscaLeftRightReverseModeInquiry).Mode;

                            OnPropertyChanged("FlipHorizontal");
                        }
                    }

                    else if (viscaInquiry is ViscaPictureFlipModeInquiry)
                    {
                        // The picture flip reply maps to the vertical flip field.
                        if (flipVertical != (viscaInquiry as ViscaPictureFlipModeInquiry).Mode)
                        {
                            flipVertical = (viscaInquiry as ViscaPictureFlipModeInquiry).Mode;

                            OnPropertyChanged("FlipVertical");
                        }
                    }
                    else if (viscaInquiry is ViscaFreezeModeInquiry)
                    {
                        if (freezePicture != (viscaInquiry as ViscaFreezeModeInquiry).Mode)
                        {
                            freezePicture = (viscaInquiry as ViscaFreezeModeInquiry).Mode;

                            OnPropertyChanged("FreezePicture");
                        }
                    }
                    else if (viscaInquiry is ViscaStabilizerModeInquiry)
                    {
                        // The stabilizer state is stored before the angle update, because
                        // updateStabilizedWideEndAngle reads autoStable.
                        if (autoStable != (viscaInquiry as ViscaStabilizerModeInquiry).Mode)
                        {
                            autoStable = (viscaInquiry as ViscaStabilizerModeInquiry).Mode;

                            OnPropertyChanged("AutoStable");

                            updateStabilizedWideEndAngle();
                        }
                    }
                    else if (viscaInquiry is ViscaFocusPositionInquiry)
                    {
                        // The private setter raises FocusInMillimeters only when the reported
                        // distance differs.
                        FocusInMillimeters = (viscaInquiry as ViscaFocusPositionInquiry).FocusInMillimeters;
                        FocusInMeters = FocusInMillimeters / DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

                        {
                            // The focus factor is updated separately and notifies only when it
                            // changes.
                            if (focusFactor != (viscaInquiry as ViscaFocusPositionInquiry).FocusFactor)
                            {
                                focusFactor = (viscaInquiry as ViscaFocusPositionInquiry).FocusFactor;
                                OnPropertyChanged("FocusFactor");                                
                            }
                        }
                    }
                    else if (viscaInquiry is ViscaZoomPositionInquiry)
                    {
                        // The raw position is compared entry by entry against the lookup tables. A
                        // factor is only known through its index in one of them.
                        UInt16 lastZoomRaw = (viscaInquiry as ViscaZoomPositionInquiry).ZoomRaw;

                        // The HD flag from the last version reply picks the optical table, so a
                        // zoom reply decoded before any version reply uses the non-HD table.
                        UInt16[] rawZoomOptical = ZoomConstants.RAW_ZOOM_OPTICAL;
						if (IsHdCamera)
						{
                            rawZoomOptical = ZoomConstants.RAW_ZOOM_OPTICAL_HD;
						}

                        // A raw zoom reply can only be decoded against the current digital mode
                        // and CS mode. Those are queried before the zoom position, both at startup
                        // and on every status tick.
                        if (DigitalZoomState && !DigitalZoomCsMode)
                        {
                            // check to see if this is on the optical range
                            for (int i = 0; i < rawZoomOptical.Length; i++)
                            {
                                // An optical match at index i means factor i + 1. For example,
                                // index 9 gives factor 10, and the optical factor is set to the
                                // same value.
                                if (rawZoomOptical[i] == lastZoomRaw)
                                {
                                    int lastCombinedZoomFactor = combinedZoomFactor;
                                    combinedZoomFactor = i + 1;

                                    if (combinedZoomFactor < ZOOM_FACTOR_MINIMUM)
                                    {
                                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": zoomFactor < ZOOM_FACTOR_MINIMUM");
                                        combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
                                    }
                                    if (lastCombinedZoomFactor != combinedZoomFactor)
                                    {
                                        OnPropertyChanged("CombinedZoomFactor");
                                    }
                                    if (opticalZoomFactor != combinedZoomFactor)
                                    {
                                        opticalZoomFactor = combinedZoomFactor;
                                        OnPropertyChanged("OpticalZoomFactor");
                                    }

                                    // A match returns here, so the shared tail code after the else
                                    // branch runs only for the not-found case or the optical-only
                                    // path.
                                    StartupComplete = true;
                                    return;
                                }
                            }

                            // check to see if this is on the digital combine range
                            for (int i = 0; i < rawDigitalZoomCombine.Length; i++)
                            {
                                // A combine-table match at index i gives OpticalZoomFactorMax + i
                                // * OpticalZoomFactorMax. With a maximum of 26, index 0 gives 26
                                // and index 11 gives 312.
                                if (rawDigitalZoomCombine[i] == lastZoomRaw)
                                {
                                    int lastCombinedZoomFactor = combinedZoomFactor;

                                    // The result is never below 1 while OpticalZoomFactorMax is
                                    // positive, so the following clamp only matters if that
                                    // maximum has not been set.
                                    combinedZoomFactor = OpticalZoomFactorMax + i * OpticalZoomFactorMax;

                                    if (combinedZoomFactor < ZOOM_FACTOR_MINIMUM)
                                    {
                                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": zoomFactor < ZOOM_FACTOR_MINIMUM");
                                        combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
                                    }

                                    if (combinedZoomFactor != lastCombinedZoomFactor)
                                    {
                                        OnPropertyChanged("CombinedZoomFactor");
                                    }
                                    // In the digital range the optics sit at their tele end, so
                                    // the optical factor is pinned to the maximum rather than
                                    // copied from the combined factor.
                                    if (opticalZoomFactor != OpticalZoomFactorMax)
                                    {
                                        opticalZoomFactor = OpticalZoomFactorMax;
                                        OnPropertyChanged("OpticalZoomFactor");
                                    }

                                    StartupComplete = true;
                                    return;
                                }
                            }

                            // A raw value found in neither table resets the zoom to 1x rather than
                            // keeping a stale factor.
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": could not find raw zoom value");
                            // Both factors are reset to 1x together, each notifying only if it
                            // actually changes.
                            if (combinedZoomFactor != ZOOM_FACTOR_MINIMUM)
                            {
                                combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
                                OnPropertyChanged("CombinedZoomFactor");
                            }
                            if (opticalZoomFactor != ZOOM_FACTOR_MINIMUM)
                            {
                                opticalZoomFactor = ZOOM_FACTOR_MINIMUM;
                                OnPropertyChanged("OpticalZoomFactor");
                            }
                        }
                        else
                        {
                            // When combine zoom is inactive, only the optical table is used. A raw
                            // value that is not found leaves the previous combined factor
                            // unchanged, and the optical factor is then synced to it.
                            for (int i = 0; i < rawZoomOptical.Length; i++)
                            {
                                // Optical-only decoding: index i gives factor i + 1, and the loop
                                // stops at the first match.
                                if (rawZoomOptical[i] == lastZoomRaw)
                                {
                                    if (combinedZoomFactor != (i + 1))
                                    {
                                        combinedZoomFactor = i + 1;
                                        OnPropertyChanged("CombinedZoomFactor");
                                    }
                                    break;
                                }
                            }

                        }

                        // Both decoding paths meet here. The guard keeps the combined factor at or
                        // above the 1x minimum.
                        if (combinedZoomFactor < ZOOM_FACTOR_MINIMUM)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": zoomFactor < ZOOM_FACTOR_MINIMUM");
                            if (combinedZoomFactor != ZOOM_FACTOR_MINIMUM)
                            {
                                combinedZoomFactor = ZOOM_FACTOR_MINIMUM;
                                OnPropertyChanged("CombinedZoomFactor");
                            }
                        }

                        // The optical factor is synced to the combined factor after the
                        // optical-only path or the not-found reset.
                        if (opticalZoomFactor != combinedZoomFactor)
                        {
                            opticalZoomFactor = combinedZoomFactor;
                            OnPropertyChanged("OpticalZoomFactor");
                        }
                        // StartupComplete is set by any decoded zoom reply, including the
                        // not-found path.
                        StartupComplete = true;
                    }
                    else if (viscaInquiry is ViscaDZoomPosInquiry)
                    {
                        // A separate-mode position is found by scanning the model's separate
                        // table. The matching index then selects the factor from
                        // SEPARATE_MODE_DIGITAL_ZOOM_FACTORS.
                        UInt16 lastZoomRaw = (viscaInquiry as ViscaDZoomPosInquiry).ZoomRaw;

                        for (int i = 0; i < rawDigitalZoomSeparate.Length; i++)
                        {
                            if (rawDigitalZoomSeparate[i] == lastZoomRaw)
                            {
                                // The index of the raw match selects the factor, so the raw and
                                // factor tables must align.
                                if (digitalZoomFactor != ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS[i])
                                {
                                    digitalZoomFactor = ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS[i];

                                    OnPropertyChanged("DigitalZoomFactor");
                                }
                                break;
                            }
                        }
                    }
                    else if (viscaInquiry is ViscaDZoomModeInquiry)
                    {
                        // Digital zoom on or off. A change affects how later zoom replies are
                        // decoded and how zoom requests are routed.
                        if (digitalZoomState != (viscaInquiry as ViscaDZoomModeInquiry).Mode)
                        {
                            digitalZoomState = (viscaInquiry as ViscaDZoomModeInquiry).Mode;

                            OnPropertyChanged("DigitalZoomState");
                        }
                    }
                    else if (viscaInquiry is ViscaDZoomCSModeInquiry)
                    {
                        // Separate or combine mode. A change affects CombinedZoomStep,
                        // CombinedZoomStepMax and the zoom decoder.
                        if (digitalZoomCsMode != (viscaInquiry as ViscaDZoomCSModeInquiry).Mode)
                        {
                            digitalZoomCsMode = (viscaInquiry as ViscaDZoomCSModeInquiry).Mode;
                            OnPropertyChanged("DigitalZoomCsMode");
                        }
                    }
                    else if (viscaInquiry is ViscaVersionInquiry)
                    {
                        // Replacing the version object raises a change notification only when it
                        // differs.
                        CameraVersion = (viscaInquiry as ViscaVersionInquiry).CameraVersion;

                        // The device version string is refreshed from the new version object on
                        // every version reply, changed or not.
                        DeviceVersion = CameraVersion.ToString();

                        // The model decides the zoom ranges. Only the EV7520 and EV7520A use the
                        // 30x optical table and a combined maximum of 30 * 12 = 360. Every other
                        // model gets 26 and 312.
                        if(CameraVersion.SonyModelId == ViscaVersion.SonyModelIdType.EV7520 ||
                           CameraVersion.SonyModelId == ViscaVersion.SonyModelIdType.EV7520A)
                        {
													// The two HD model ids switch the optical table and
													// the limits. The combined maximum is 30 * 12 = 360.
													IsHdCamera = true;
                                                    CombinedZoomFactorMax = ZOOM_FACTOR_OPTICAL_MAXIMUM * DigitalCombineZoomFactorMax;
                                                    OpticalZoomFactorMax = ZOOM_FACTOR_OPTICAL_MAXIMUM;
                        }
                        else
                        {
													// Every other model, including unknown ones, gets
													// the non-HD limits of 26 optical and 26 * 12 = 312
													// combined.
													IsHdCamera = false;
                                                    CombinedZoomFactorMax = 312;
                                                    OpticalZoomFactorMax = 26;
                        }

                        // The model also selects the digital raw tables and viewing angles. Until
                        // a version reply arrives, the EX980S/SP defaults from
                        // InitializeProperties stay in effect.
                        switch (CameraVersion.SonyModelId)
                        {
                            #region SD zoom options
                            // The four EX48x model ids share one pair of raw tables and one pair
                            // of angles.
                            case ViscaVersion.SonyModelIdType.EX480C:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
								break;

                            case ViscaVersion.SonyModelIdType.EX480CP:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
								break;

                            case ViscaVersion.SonyModelIdType.EX48C:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
								break;

                            case ViscaVersion.SonyModelIdType.EX48CP:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX480C_EX480CP_EX48C_EX48CP;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX480C_EX480CP_EX48C_EX48CP;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX480C_EX480CP_EX48C_EX48CP;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX480C_EX480CP_EX48C_EX48CP;
								break;
                            #endregion

                            #region HD zoom options
                            // EX980SP and EX980S both use the EX980S/SP NTSC tables and angles,
                            // which are the same as the startup defaults.
                            case ViscaVersion.SonyModelIdType.EX980SP:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;
								break;

                            case ViscaVersion.SonyModelIdType.EX980S:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;
								break;

                            // EX980 uses its own raw tables and angle pair.
                            case ViscaVersion.SonyModelIdType.EX980:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980_P;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980_P;

								this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980_P;
								this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980_P;
								break;

                            case ViscaVersion.SonyModelIdType.EV7520:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EV7520;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EV7520;

								// For EV7520 models, the wide-end angle depends on the stabilizer
								// state at the moment the version reply is handled. A later
								// stabilizer reply sets it again.
								this.HorizontalAngleOfViewTeleEnd = 2.3;
								if (AutoStable)
								{
									this.HorizontalAngleOfViewWideEnd = 54.5;
								}
								else
								{
									this.HorizontalAngleOfViewWideEnd = 66.0;
								}
                                break;

                            // EV7520A shares the EV7520 raw tables, the 2.3 tele end and the
                            // stabilizer-dependent wide end.
                            case ViscaVersion.SonyModelIdType.EV7520A:
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EV7520;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EV7520;

								this.HorizontalAngleOfViewTeleEnd = 2.3;
								if(AutoStable)
								{
									this.HorizontalAngleOfViewWideEnd = 54.5;
								}
								else
								{
									this.HorizontalAngleOfViewWideEnd = 66.0;
								}
                                break;
                            #endregion

                            // Unknown models fall back to the EX980S/SP tables and angles. The HD
                            // flag and maximums set just above still apply.
                            default:
                                // An unknown model id is logged by name before the fallback tables
                                // are applied.
                                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": " + CameraVersion.SonyModelId.ToString() + " camera type not supported. Defaulting to EX980");

                                // default to EX980
                                this.rawDigitalZoomCombine = ZoomConstants.RAW_ZOOM_DIGITAL_COMBINE_MODE_EX980S_SP_NTSC;
                                this.rawDigitalZoomSeparate = ZoomConstants.RAW_ZOOM_DIGITAL_SEPARATE_MODE_EX980S_SP_NTSC;

						        this.HorizontalAngleOfViewWideEnd = HORIZONTAL_ANGLE_OF_VIEW_WIDE_END_EX980S_SP;
						        this.HorizontalAngleOfViewTeleEnd = HORIZONTAL_ANGLE_OF_VIEW_TELE_END_EX980S_SP;
						        break;
                        }
                    }
                    else if (viscaInquiry is ViscaShutterPositionInquiry)
                    {
                        // The shutter, slow-shutter and exposure replies always notify, even if
                        // the value is unchanged.
                        shutterPosition = (viscaInquiry as ViscaShutterPositionInquiry).ShutterPosition;

                        // This branch notifies even if the value is unchanged, so listeners hear
                        // about every shutter reply.
                        OnPropertyChanged("ShutterPosition");
                    }
                    else if (viscaInquiry is ViscaSlowShutterModeInquiry)
                    {
                        // The slow-shutter mode is copied from the reply and always notified.
                        autoSlowShutter = (viscaInquiry as ViscaSlowShutterModeInquiry).Mode;

                        OnPropertyChanged("AutoSlowShutter");
                    }
                    else if (viscaInquiry is ViscaAeModeInquiry)
                    {
                        // The exposure mode is copied from the reply and always notified.
                        autoExposure = (viscaInquiry as ViscaAeModeInquiry).Mode;

                        OnPropertyChanged("AutoExposure");
                    }
                    else
                    {
                        // Any other inquiry type is logged by name and changes no cached state.
                        s = ": ViscaInquiry response not handled - " + viscaInquiry.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);
                    }
                }

                else if (deviceCommand is ViscaCommand)
                {
                    // Command replies carry the values that were put on the command when it was
                    // built, so the cached state is copied from the command object, not decoded
                    // from raw bytes.
                    s = ": ViscaCommand response received";
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);

                    // Only completion replies update cached state. Error replies and other
                    // non-completion replies are logged, and the method returns with nothing
                    // changed.
                    ViscaCommand viscaCommand = (ViscaCommand)deviceCommand;

                    // Only a completion reply applies the command's values. An error or any other
                    // reply returns here with nothing changed.
                    if (!viscaCommand.ViscaResponsePacket.IsCompletion)
                    {
                        if (viscaCommand.ViscaResponsePacket.IsError)
                        {
                            s = ": Visca error packet: " + viscaCommand.ViscaResponsePacket.ErrorString + " ViscaResponsePacket: " + viscaCommand.ViscaResponsePacket.Message;
                            // Both non-completion cases are traced with the Critical type but the
                            // Information event id.
                            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + mn + s);
                        }
                        else
                        {
                            s = ": viscaCommand.ViscaResponsePacket.IsCompletion == false: ViscaResponsePacket: " + viscaCommand.ViscaResponsePacket.Message;
                            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + mn + s);
                        }
                        return;
                    }

                    // The combined factor comes from the value carried on the command. The optical
                    // factor is that value capped at the optical maximum, so 78 with a maximum of
                    // 26 gives optical 26.
                    if (viscaCommand is ViscaZoomPositionCommand)
                    {
                        // The previous values are saved so that each of the three notifications
                        // below fires only for a factor that actually changed.
                        int lastCombinedZoomFactor = combinedZoomFactor;
                        int lastOpticalZoomFactor = opticalZoomFactor;
                        int lastDigitalZoomFactor = digitalZoomFactor;

                        // This is the combined factor stored on the command by the set helpers.
                        // For example, 80 requested in combine mode stays 80 here, even though the
                        // raw value sent was for 78.
                        combinedZoomFactor = (viscaCommand as ViscaZoomPositionCommand).CombinedZoomFactor;
                        opticalZoomFactor = combinedZoomFactor;
                        if (opticalZoomFactor > OpticalZoomFactorMax)
                        {
                            opticalZoomFactor = OpticalZoomFactorMax;
                        }
                        // Optical-only zoom commands carry no digital factor (0). In that case the
                        // previous digital factor is kept.
                        if ((viscaCommand as ViscaZoomPositionCommand).DigitalZoomFactor > 0)
                        {
                            digitalZoomFactor = (viscaCommand as ViscaZoomPositionCommand).DigitalZoomFactor;
                        }

                        if (lastCombinedZoomFactor != combinedZoomFactor)
                        {
                            OnPropertyChanged("CombinedZoomFactor");
                        }
                        if (lastOpticalZoomFactor != opticalZoomFactor)
                        {
                            OnPropertyChanged("OpticalZoomFactor");
                        }
                        if (lastDigitalZoomFactor != digitalZoomFactor)
                        {
                            OnPropertyChanged("DigitalZoomFactor");
                        }
                    }
                    else if (viscaCommand is ViscaPowerCommand)
                    {
                        // The base property is written directly so that the reply does not queue
                        // another power command through the overridden setter.
                        base.PowerState = (viscaCommand as ViscaPowerCommand).Mode;
                    }
                    else if (viscaCommand is ViscaLrReverseCommand)
                    {
                        // The left-right reverse command completion maps to horizontal flip, the
                        // same as its inquiry.
                        if (flipHorizontal != (viscaCommand as ViscaLrReverseCommand).Mode)
                        {
                            flipHorizontal = (viscaCommand as ViscaLrReverseCommand).Mode;

                            OnPropertyChanged("FlipHorizontal");
                        }
                    }

                    else if (viscaCommand is ViscaPictureFlipCommand)
                    {
                        if (flipVertical != (viscaCommand as ViscaPictureFlipCommand).Mode)
                        {
                            flipVertical = (viscaCommand as ViscaPictureFlipCommand).Mode;

                            OnPropertyChanged("FlipVertical");
                        }
                    }
                    else if (viscaCommand is ViscaFreezeCommand)
                    {
                        if (freezePicture != (viscaCommand as ViscaFreezeCommand).Mode)
                        {
                            freezePicture = (viscaCommand as ViscaFreezeCommand).Mode;

                            OnPropertyChanged("FreezePicture");
                        }
                    }
                    else if (viscaCommand is ViscaFocusModeCommand)
                    {
                        if (autoFocus != (viscaCommand as ViscaFocusModeCommand).Mode)
                        {
                            autoFocus = (viscaCommand as ViscaFocusModeCommand).Mode;
                            OnPropertyChanged("AutoFocus");
                        }
                    }
                    else if (viscaCommand is ViscaFocusDirectCommand)
                    {
                        // The focus millimeters come from the command object and are written
                        // through the private setter, which notifies only on change.
                        FocusInMillimeters = (viscaCommand as ViscaFocusDirectCommand).FocusInMillimeters;
                        FocusInMeters = FocusInMillimeters / DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

                        {
                            // The focus factor carried on the direct command replaces the cache
                            // only if it differs.
                            if (focusFactor != (viscaCommand as ViscaFocusDirectCommand).FocusFactor)
                            {
                                focusFactor = (viscaCommand as ViscaFocusDirectCommand).FocusFactor;
                                OnPropertyChanged("FocusFactor");
                            }
                        }

                    }
                    else if (viscaCommand is ViscaIcrCommand)
                    {
                        // This is the only place the infrared cache changes, since no infrared
                        // inquiry exists in this class.
                        if (infrared != (viscaCommand as ViscaIcrCommand).Mode)
                        {
                            infrared = (viscaCommand as ViscaIcrCommand).Mode;

                            OnPropertyChanged("Infrared");
                        }
                    }
                    else if (viscaCommand is ViscaAutoIcrCommand)
                    {
                        // The auto infrared cache likewise changes only on this completion.
                        if (autoInfrared != (viscaCommand as ViscaAutoIcrCommand).Mode)
                        {
                            autoInfrared = (viscaCommand as ViscaAutoIcrCommand).Mode;

                            OnPropertyChanged("AutoInfrared");
                        }
                    }
                    else if (viscaCommand is ViscaStabilizerCommand)
                    {
                        // As in the inquiry branch, the wide-end angle is recomputed only when the
                        // stabilizer state actually changes.
                        if (autoStable != (viscaCommand as ViscaStabilizerCommand).Mode)
                        {
                            autoStable = (viscaCommand as ViscaStabilizerCommand).Mode;

                            OnPropertyChanged("AutoStable");

                            updateStabilizedWideEndAngle();
                        }
                    }

                    else if (viscaCommand is ViscaDZoomPositionCommand)
                    {
                        // ZoomFactor is the requested separate-mode factor that
                        // setDigitalZoomFactor stored on the command.
                        if (digitalZoomFactor != (viscaCommand as ViscaDZoomPositionCommand).ZoomFactor)
                        {
                            digitalZoomFactor = (viscaCommand as ViscaDZoomPositionCommand).ZoomFactor;

                            OnPropertyChanged("DigitalZoomFactor");

                            s = ": ViscaDZoomPositionCommand response: digitalZoomFactor: " + digitalZoomFactor.ToString();
                            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);
                        }
                    }
                    else if (viscaCommand is ViscaDZoomModeCommand)
                    {
                        // Completion of a digital zoom on/off command. setDigitalZoomState has
                        // already queued follow-up zoom inquiries.
                        if (digitalZoomState != (viscaCommand as ViscaDZoomModeCommand).Mode)
                        {
                            digitalZoomState = (viscaCommand as ViscaDZoomModeCommand).Mode;
                            OnPropertyChanged("DigitalZoomState");
                        }
                    }
                    else if (viscaCommand is ViscaDZoomCSModeCommand)
                    {
                        if (digitalZoomCsMode != (viscaCommand as ViscaDZoomCSModeCommand).Mode)
                        {
                            digitalZoomCsMode = (viscaCommand as ViscaDZoomCSModeCommand).Mode;

                            OnPropertyChanged("DigitalZoomCsMode");

                            // The mode name is only for the trace: true logs Separate Mode and
                            // false logs Combine Mode.
                            string modeString;
                            if (digitalZoomCsMode == true)
                                modeString = "Separate Mode";
                            else modeString = "Combine Mode";
                            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + ": Mode: " + modeString);
                        }
                    }
                    else if (viscaCommand is ViscaShutterPositionDirectCommand)
                    {
                        // The position from the command is stored without a range check.
                        // setShutterPosition has already limited commands it builds to 0..21.
                        shutterPosition = (viscaCommand as ViscaShutterPositionDirectCommand).ShutterPosition;

                        OnPropertyChanged("ShutterPosition");

                        s = ": ViscaShutterPositionDirectCommand response: shutterPosition: " + shutterPosition.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);
                    }
                    else if (viscaCommand is ViscaSlowShutterCommand)
                    {
                        // The slow-shutter command completion always notifies and traces the new
                        // state.
                        autoSlowShutter = (viscaCommand as ViscaSlowShutterCommand).Mode;

                        OnPropertyChanged("AutoSlowShutter");

                        s = ": ViscaSlowShutterCommand response: autoSlowShutter: " + autoSlowShutter.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);
                    }
                    else if (viscaCommand is ViscaAutoExposureModeCommand)
                    {
                        // The exposure mode completion always notifies. The shutter inquiry queued
                        // by setAutoExposure refreshes the shutter afterwards.
                        autoExposure = (viscaCommand as ViscaAutoExposureModeCommand).Mode;

                        OnPropertyChanged("AutoExposure");

                        s = ": ViscaAutoExposureModeCommand response: autoExposure: " + autoExposure.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);
                    }
                    else
                    {
                        // Command types without a branch are logged as warnings and change no
                        // state.
                        s = ": ViscaCommand response not handled - " + viscaCommand.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + s);
                    }
                }
                else
                {
                    // This is reached for commands that are neither user commands, inquiries nor
                    // VISCA commands.
                    s = ": ViscaTransmitMessage response not handled - " + deviceCommand.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + mn + s);
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the dispatch is logged here and not rethrown, so a bad
                // reply leaves the remaining cached state as it was.
                s = ": Exception caught - " + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + s);
            }
        }// end ProcessReceivedMessage 

        /// <summary>
        /// The order matters. The version is queried before the zoom so the model's tables are in
        /// place. The digital mode and CS mode are queried before the zoom position so the raw zoom
        /// can be decoded in the right mode.
        /// </summary>
        protected override void StartupQuery()
        {
            String mn = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // The base startup runs first, then the camera inquiries are queued in the order
            // listed.
            base.StartupQuery();

            // The focus is queried before the version, so its reply does not depend on the model
            // tables.
            QueryFocus();
            QueryVersion();
            QueryAutofocus();
            QueryFlipHorizontal();
            QueryFlipVertical();
            QueryFreeze();
            QueryPower();
            // Power-on is queued after the power query, so the first reply reflects the prior
            // state.
            setPowerState(true);
            // The stabilizer is queried after the version, so the EV7520 wide-end angle can be
            // adjusted by this reply.
            QueryStabilizer();
            QueryDigitalZoomMode();
            QueryDigitalZoomCSMode();
            QueryZoom();
            QueryDigitalZoom();

            // The exposure-related inquiries come last. They depend on no model tables.
            QuerySlowShutterMode();
            QueryAutoExposureMode();
            QueryShutterPosition();
        }

        //=============================================================================
        //called when the status timer has elapsed; this gives a tick for repeating commands if
        //needed and to check on connection, button and indicator states
        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        {
            // Each tick repeats only the four zoom-related inquiries. Focus, flips, power, shutter
            // and other settings are refreshed only at startup or after a set.
            String mn = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // Mode and CS mode come first because the zoom reply is decoded against them.
            QueryDigitalZoomMode();
            QueryDigitalZoomCSMode();
            QueryZoom();
            QueryDigitalZoom();
        }//=============================================================================

        #endregion protected methods
        #region Private methods

        //=============================================================================
        private void setPowerState(Boolean value)
        {
            // Queues the power command without touching the cached state. The PowerState override
            // calls it only on a change, while StartupQuery calls it unconditionally.
            String mn = "::setPower";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // A failure to build or queue the command is logged as a warning and not rethrown,
                // a pattern shared by every set helper below.
                ViscaPowerCommand command = new ViscaPowerCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera power state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setFlipHorizontal(Boolean value)
        {
            String mn = "::setFlipHorizontal";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The horizontal flip is sent as the left-right reverse command, and its
                // completion updates flipHorizontal.
                ViscaLrReverseCommand command = new ViscaLrReverseCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera horizontal flip state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setFlipVertical(Boolean value)
        {
            String mn = "::setFlipVertical";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The vertical flip is sent as the picture flip command.
                ViscaPictureFlipCommand command = new ViscaPictureFlipCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera auto focus state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setFreezePicture(Boolean value)
        {
            String mn = "::setFreezePicture";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The freeze command's completion sets freezePicture.
                ViscaFreezeCommand command = new ViscaFreezeCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera vertical flip state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setAutoFocus(Boolean value)
        {
            String mn = "::setAutoFocus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The mode command and then the mode inquiry are queued back to back, so both
                // replies report the new state.
                ViscaFocusModeCommand command = new ViscaFocusModeCommand(value);
                AddCommandToTransmitQueue(command);
                // The mode is queried right after the set so the cached value is confirmed from
                // the camera.
                QueryAutofocus();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera auto focus state - " + ex.Message);
            }
        }

        //=============================================================================
        // The EV7520 wide-end angle depends on the stabilizer state, so a stabilizer reply sets it
        // again after the version reply.
        private void updateStabilizedWideEndAngle()
        {
            // Only the EV7520 and EV7520A ids have a stabilizer-dependent wide end. Every other
            // model keeps its angle from the version reply.
            if (CameraVersion.SonyModelId == ViscaVersion.SonyModelIdType.EV7520 ||
                CameraVersion.SonyModelId == ViscaVersion.SonyModelIdType.EV7520A)
            {
                // The wide end is 54.5 with the stabilizer on and 66.0 with it off. The property
                // setter notifies only if the angle changes.
                this.HorizontalAngleOfViewWideEnd = autoStable ? 54.5 : 66.0;
            }
        }

        //=============================================================================
        private void setAutoStable(Boolean value)
        {
            String mn = "::setAutoStable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The stabilizer command's completion updates autoStable and, on EV7520 models,
                // the wide-end angle.
                ViscaStabilizerCommand command = new ViscaStabilizerCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera auto focus state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setInfrared(Boolean value)
        {
            String mn = "::setInfrared";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // Infrared has no inquiry, so the completion of this command is the only source of
                // its cached state.
                ViscaIcrCommand command = new ViscaIcrCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera auto focus state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setAutoInfrared(Boolean value)
        {
            String mn = "::setAutoInfrared";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                ViscaAutoIcrCommand command = new ViscaAutoIcrCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera auto focus state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setFocusFactor(int value)
        {
            // Validates the factor against the 1..12 range before building a direct focus command.
            // Only the reply changes the cached factor.
            String mn = "::setFocusFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // Factors outside 1..12 are logged and no command is sent.
            if (value < FOCUS_FACTOR_MINIMUM || value > FOCUS_FACTOR_MAXIMUM)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + ": value < FOCUS_FACTOR_MINIMUM || value > FOCUS_FACTOR_MAXIMUM");
            }
            else
            {
                try
                {
                    // The command is built from the factor alone. Its completion supplies the
                    // focus millimeters and factor that the reply branch stores.
                    ViscaFocusDirectCommand command = new ViscaFocusDirectCommand(value);
                    AddCommandToTransmitQueue(command);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set focus position - " + ex.Message);
                }
            }

        }
        //=============================================================================
        private void setCombinedZoomFactor(int value)
        {

            // Routes a combined factor either to an optical zoom command or to a combine-table
            // zoom command. The choice depends on the digital mode flags, read from the fields,
            // and on OpticalZoomFactorMax.
            String mn = "::setCombinedZoomFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                if (digitalZoomState && !digitalZoomCsMode)
                {
                    // The range is checked against CombinedZoomFactorMax before the division
                    // below. This keeps difference - 1 inside 0..11 for the standard 26 x 12 = 312
                    // range.
                    if (value < ZOOM_FACTOR_MINIMUM || value > CombinedZoomFactorMax)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + ": value < ZOOM_FACTOR_MINIMUM || value > CombinedZoomFactorMax");
                        return;
                    }

                    // Below the optical maximum, the request is routed through the optical setter.
                    // That setter checks the range and queues an optical zoom command. The digital
                    // field is set directly and raises no change notification.
                    if (value < OpticalZoomFactorMax)
                    {
                        // Values from 1 up to one less than the optical maximum take the optical
                        // path. The optical maximum itself goes to the combine table's first entry
                        // instead.
                        OpticalZoomFactor = value;
                        // digitalZoomFactor is set to 1 here with no notification, while the later
                        // command reply leaves it alone because optical commands carry no digital
                        // factor.
                        digitalZoomFactor = 1;
                    }
                    else
                    {
                        // Above the optical end, the combined factor is converted to a whole
                        // digital multiple of the optical maximum, rounding down. With an optical
                        // maximum of 26, value 26 gives 1 and entry [0]; 80 gives 3 and entry [2];
                        // 312 gives 12 and entry [11]. This matches the inquiry decoding, where
                        // entry i means 26 + i * 26.
                        int difference = value / OpticalZoomFactorMax;

                        // With the HD maximum of 30, value 30 gives entry [0] and 360 gives entry
                        // [11]. Both fall inside a 12-entry combine table.
                        ViscaZoomPositionCommand command = new ViscaZoomPositionCommand(rawDigitalZoomCombine[difference - 1]);
                        // The target factors travel on the command so that the completion reply
                        // can update the cached state. Nothing is stored here.
                        command.CombinedZoomFactor = value;
                        command.DigitalZoomFactor = difference;

                        AddCommandToTransmitQueue(command);
                    }
                }
                else                
                {
                    // Outside combine mode the whole request goes to the optical setter, which
                    // rejects anything above OpticalZoomFactorMax.
                    OpticalZoomFactor = value;
                }

            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set zoom position - " + ex.Message);
            }
        }

        //=============================================================================
        private void setOpticalZoomFactor(int value)
        {
            // Builds an optical zoom position command for a factor within 1..OpticalZoomFactorMax.
            // Only its completion reply changes the cached factors.
            String mn = "::setOpticalZoomFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // Values outside 1..OpticalZoomFactorMax are rejected. The HD flag chooses which
                // raw table the command uses, so it must be set from the version reply first.
                if (value < ZOOM_FACTOR_MINIMUM || value > OpticalZoomFactorMax)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + ": value < ZOOM_FACTOR_MINIMUM || value > OpticalZoomFactorMax");
                    return;
                }
			
				// On the HD model the HD optical table is passed to the command. Otherwise the
				// standard optical table is passed. The factor itself is passed unchanged.
				if(IsHdCamera)
				{
					ViscaZoomPositionCommand command = new ViscaZoomPositionCommand(value, ZoomConstants.RAW_ZOOM_OPTICAL_HD);
					AddCommandToTransmitQueue(command);
				}
				else
				{
					ViscaZoomPositionCommand command = new ViscaZoomPositionCommand(value, ZoomConstants.RAW_ZOOM_OPTICAL);
					AddCommandToTransmitQueue(command);
				}
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set zoom position - " + ex.Message);
            }
        }

        //=============================================================================
        private void setDigitalZoomFactor(int value)
        {
            // Sends a digital zoom request in one of two forms, depending on CS mode: a separate
            // digital position command, or a combined zoom position command whose reply also moves
            // the combined factor.
            String mn = "::setDigitalZoomFactor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // Digital zoom requests are refused outright while digital zoom is off. Nothing is
            // queued, so the cached factor is not changed either.
            if (!digitalZoomState)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Cannot set digital zoom position when digitalZoomState == false");
                return;
            }
            try
            {
                // In separate (CS) mode the digital factor is its own command, independent of
                // optical zoom. In combine mode the digital zoom is reached through the combined
                // zoom position command instead.
                if (digitalZoomCsMode)
                {
                    // A null table is turned into an exception that the catch below logs.
                    if (rawDigitalZoomSeparate == null)
                    {
                        throw new ArgumentNullException("UInt16 [] rawDigitalZoomSeparate cannot be null");
                    }

                    // The raw value stays 0 unless the factor is found in the separate factor
                    // table.
                    UInt16 rawZoom            = 0;

                    // This is a linear search for the requested factor in the separate-mode factor
                    // table. The matching index selects the raw value from the model's separate
                    // table, so both tables must have the same order and length. If the factor is
                    // not in the table, rawZoom stays 0 and is sent as is.
                    for (int i = 0; i < ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS.Length; i++)
                    {
                        if (ZoomConstants.SEPARATE_MODE_DIGITAL_ZOOM_FACTORS[i] == value)
                        {
                            rawZoom            = rawDigitalZoomSeparate[i];
                            break;
                        }
                    }

                    // The requested factor is stored on the command, so the completion reply can
                    // set digitalZoomFactor to it.
                    ViscaDZoomPositionCommand command = new ViscaDZoomPositionCommand(rawZoom);
                    command.ZoomFactor                = value;
                    AddCommandToTransmitQueue(command);
                }
                else
                {
                    // Combine-mode requests need the model's combine table, and a null table is
                    // reported through the catch below.
                    if (rawDigitalZoomCombine == null)
                    {
                        throw new ArgumentNullException("UInt16 [] rawDigitalZoomCombine cannot be null");
                    }

                    // A digital factor above the combine table length is clamped to the last
                    // entry. A value of 0 or less is not clamped. It indexes at -1, throws, and is
                    // only logged by the catch below.
                    if(value > rawDigitalZoomCombine.Length)
                    {
                        value = rawDigitalZoomCombine.Length;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": value > rawDigitalZoomCombine.Length");
                    }

                    // Combine tables are indexed from factor 1. Digital factor 3 uses entry [2]
                    // and is reported as combined factor 3 * OpticalZoomFactorMax, which is 78
                    // when the optical maximum is 26.
                    UInt16 rawZoom = rawDigitalZoomCombine[value - 1];

                    // In combine mode the digital request becomes a full zoom position command, so
                    // its completion also updates the combined and optical factors.
                    ViscaZoomPositionCommand command = new ViscaZoomPositionCommand(rawZoom);
                    // With the HD optical maximum of 30, digital factor 12 is carried as combined
                    // factor 360. The reply branch then caps the optical factor at 30.
                    command.CombinedZoomFactor = value * OpticalZoomFactorMax;
                    command.DigitalZoomFactor  = value;
                    AddCommandToTransmitQueue(command);
                }

            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set digital zoom position - " + ex.Message);
            }
        }

        //=============================================================================
        private void setDigitalZoomState(Boolean value)
        {
            // Queues the digital zoom on/off command and then both zoom inquiries. Their replies
            // are decoded with whatever mode is cached when they arrive.
            String mn = "::setDigitalZoomState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The command is queued before the inquiries. The inquiries follow it in the
                // queue, not ahead of it.
                ViscaDZoomModeCommand command = new ViscaDZoomModeCommand(value);
                AddCommandToTransmitQueue(command);
                // Changing digital mode changes how the zoom position must be decoded, so both
                // positions are re-queried after the command.
                QueryDigitalZoom();
                QueryZoom();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set digital zoom mode - " + ex.Message);
            }
        }

        //=============================================================================
        private void setDigitalZoomCsMode(Boolean value)
        {
            // Queues the CS mode command and then both zoom inquiries, in the same order as
            // setDigitalZoomState.
            String mn = "::setDigitalZoomCsMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                ViscaDZoomCSModeCommand command = new ViscaDZoomCSModeCommand(value);
                AddCommandToTransmitQueue(command);
                // CS mode switches between separate and combine decoding, so both zoom positions
                // are re-queried.
                QueryDigitalZoom();
                QueryZoom();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set digital zoom mode - " + ex.Message);
            }
        }

        //=============================================================================
        private void setShutterPosition(int value)
        {
            // Validates the position against 0..21 before building a direct shutter command. The
            // cache changes only on its completion.
            String mn = "::setShutterPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // Positions outside 0..21 are logged and no command is sent.
            if (value < 0 || value > 21)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + ": value < SHUTTER_SPEED_MINIMUM || value > SHUTTER_SPEED_MAXIMUM");
            }
            else
            {
                try
                {
                    // The position is sent as is. The completion reply stores it and notifies
                    // unconditionally.
                    ViscaShutterPositionDirectCommand command = new ViscaShutterPositionDirectCommand(value);
                    AddCommandToTransmitQueue(command);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set shutter position - " + ex.Message);
                }
            }

        }

        //=============================================================================
        private void setAutoSlowShutter(Boolean value)
        {
            // The slow-shutter command is queued without changing the cache. The reply branch sets
            // autoSlowShutter.
            String mn = "::setSlowShutter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                ViscaSlowShutterCommand command = new ViscaSlowShutterCommand(value);
                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set auto-slow-shutter state - " + ex.Message);
            }
        }

        //=============================================================================
        private void setAutoExposure(AutoExposureTypes value)
        {
            // Queues the exposure mode command and then a shutter inquiry, so the shutter cache is
            // refreshed after the mode changes.
            String mn = "::setAutoExposure";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            try
            {
                // The exposure mode value is passed straight to the command. Its completion reply
                // sets autoExposure and always notifies.
                ViscaAutoExposureModeCommand command = new ViscaAutoExposureModeCommand(value);

                AddCommandToTransmitQueue(command);
                // Changing exposure mode can change the shutter, so the shutter position is
                // re-queried.
                QueryShutterPosition();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Failed to set camera auto-exposure state - " + ex.Message);
            }
        }

        #endregion private methods
    }//end class
}//end namespace
