/*
 * Models a composite notification device whose main part, an NxtDevice created as the mass
 * notifier, also serves as the pan-tilt controller. Optional camera controller, video streamer,
 * spotlight and laser sub-devices sit beside it in the shared deviceList. A constructor picks a
 * TelvotecDeviceTypes value, CreateTelvotecDeviceType adds that type's sub-devices through
 * AddDevice, and LoadOptionSettings then pushes global settings into the listed sub-devices.
 * Pan-tilt getters throw unless HasPanTilt is set, and pan-tilt commands throw unless
 * PanTiltControllerConnected holds; sub-device PropertyChanged events are re-raised and can
 * trigger UpdateCompositeProperties, which rebuilds the Status and Activity text. XML, hashtable
 * and legacy string-array loading clear the Has flags before the base read, then prune sub-devices
 * the loaded data marks absent and drop the tour controller for some device types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using AudioAmplifierLibrary.Devices;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using CameraControllerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;
using IoDeviceLibrary.Protocol.Lantronix;
using MassNotificationLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;
using DiscoveryResponse = MassNotificationLibrary.Protocol.Telvotec.DiscoveryResponse;
using PanTiltLibrary.Protocol.Telvotec;
using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using SpotlightLibrary.Devices;
using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;

namespace ObneVex.Devices
{
    /// <summary>
    /// Class <c>TelvotecNxtDevice</c> represents the TELVOTEC NXT Mass Notification System device.
    /// </summary>
    [XmlRoot(className)]
    [ComVisible(false)]
    public class TelvotecNxtDevice : TelvotecMnsDeviceGen2, ITelvotecRxDevice
    {
        /// <summary>
        /// The class name.
        /// </summary>
        public const string className = "TelvotecNxtDevice";

        /// <summary>
        /// Each helper puts the class name in front of the text, and callers pass "::MethodName"
        /// strings, so a log entry reads like "TelvotecNxtDevice::AddDevice". The four helpers
        /// differ only in the trace severity they use.
        /// </summary>
        private static void TRACE_EVENT_VERBOSE(string text) { Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.DefaultCategory, className + text); }
        private static void TRACE_EVENT_WARNING(string text) { Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.DefaultCategory, className + text); }
        private static void TRACE_EVENT_ERROR(string text) { Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.DefaultCategory, className + text); }
        private static void TRACE_EVENT_CRITICAL(string text) { Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.DefaultCategory, className + text); }

        /// <summary>
        /// The default device description.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "TELVOTEC NXT device";

        /// <summary>
        /// The default device description for TELVOTEC Video Streamer Device.
        /// </summary>
        public const string DEFAULT_TELVOTEC_VIDEO_STREAMER_DEVICE_DESCRIPTION = "TELVOTEC Video Streamer";

        /// <summary>
        /// The delay in seconds before automatically reconnecting to the power controller.
        /// </summary>
        public const int POWER_ON_CONNECT_DELAY = 20;

        /// <summary>
        /// The minimum speed and acceleration value for the pan tilt machine in degrees per second.
        /// </summary>
        public const int MINIMUM_SPEED_AND_ACCELERATION = 0;

        /// <summary>
        /// The maximum jog value for the machine.
        /// </summary>
        public const int MAXIMUM_MACHINE_JOG = 125;

        /// <summary>
        /// The minimum jog value for the machine.
        /// </summary>
        public const int MINIMUM_MACHINE_JOG = -125;

        /// <summary>
        /// The maximum pan angle for the machine in degrees.
        /// </summary>
        public const float MAXIMUM_PAN_ANGLE = 327.0f;

        /// <summary>
        /// The minimum pan angle for the machine in degrees.
        /// </summary>
        public const float MINIMUM_PAN_ANGLE = -327.0f;

        /// <summary>
        /// The maximum tilt angle for the machine in degrees.
        /// </summary>
        public const float MAXIMUM_TILT_ANGLE = 190.0f;

        /// <summary>
        /// The minimum tilt angle for the machine in degrees.
        /// </summary>
        public const float MINIMUM_TILT_ANGLE = -190.0f;

        #region XML type constants

        /// <summary>
        /// Serves as the XML element name for the tour controller and as its key in the hashtable
        /// form. WriteXml, ParseXml, ToHashtable and FromHashtable(DictionaryEntry) all match on
        /// this one value, so changing it stops data stored under the previous name from being read
        /// back.
        /// </summary>
        private const string XML_TelvotecTourController = "Tour";

        #endregion

        #region public members

        /// <summary>
        /// Gets a value indicating whether this instance is configurable based on feature set.
        /// </summary>
        /// <value><c>true</c> if this instance is configurable; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public override bool IsConfigurable
        {
            // For TELVOTEC_NXT, Custom, TELVOTEC_360X and TELVOTEC_Streamer the answer is always
            // true. For any other type, such as TELVOTEC_RX or Axis, the answer comes from the
            // device that GetDevice(0) returns.
            get
            {
                if (TelvotecType != TelvotecDeviceTypes.TELVOTEC_NXT &&
                    (TelvotecType != TelvotecDeviceTypes.Custom && TelvotecType != TelvotecDeviceTypes.TELVOTEC_360X && TelvotecType != TelvotecDeviceTypes.TELVOTEC_Streamer))
                {
                    // Only this first device decides. An NxtDevice or
                    // TelvotecMassNotificationDevice reports its own IsConfigurable; a
                    // BarixStreamingDevice, MikroTikRouterDevice or MoxaDevice counts as
                    // configurable; any other device gives false.
                    var device = GetDevice(0);

                    if (device is NxtDevice) return ((NxtDevice)device).IsConfigurable;
                    if (device is MassNotificationLibrary.Devices.TelvotecMassNotificationDevice) return ((MassNotificationLibrary.Devices.TelvotecMassNotificationDevice)device).IsConfigurable;
                    if (device is BarixStreamingDevice || device is MikroTikRouterDevice || device is PanTiltLibrary.Devices.MoxaDevice) return true;

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has power control.
        /// </summary>
        /// <value><c>true</c> if this instance has power control; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public override bool HasPowerControl
        {
            get
            {
                // The RX type has power control only with a router. While disconnected this is
                // assumed to be true; once connected it is true only if the router reports an AC
                // unit.
                if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
                {
                    if (!HasRouter) return false;
                    if (NotConnected) return true;

                    return Router.IsAcUnit;
                }

                // The 360X type ties power control to its audio streamer instead. Without a
                // streamer there is none, it is assumed present while disconnected, and once
                // connected it is present only when the streamer reports TELVOTEC_Custom_Firmware.
                if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
                {
                    if (!HasAudioStreamer) return false;
                    if (NotConnected) return true;

                    return AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware;
                }

                // For Custom, the kind of the first device picks the test: a router first uses the
                // router's AC-unit report, and a BarixStreamingDevice first uses the same firmware
                // test as 360X. Any other first device falls through to false, as do TELVOTEC_NXT
                // and every type not named above.
                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    var device = GetDevice(0);
                    if (device is IRouterDevice) return Router.IsAcUnit;
                    if (device is BarixStreamingDevice) return AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the tour controller if loaded.  If not loaded null.
        /// </summary>
        /// <value>The <c>TelvotecTourController</c> if loaded, otherwise null.</value>
        [XmlElement(XML_TelvotecTourController, IsNullable = false)]
        public TelvotecTourController TourController { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tour is running.
        /// </summary>
        /// <value><c>true</c> if tour is running; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool TourIsRunning
        {
            // Without a tour controller no tour can run, so false is reported. The controller is
            // nulled by disposeTourController for TELVOTEC_360X and TELVOTEC_Streamer loads, for
            // Axis hashtable loads and by Dispose.
            get
            {
                if (TourController == null) return false;
                return TourController.TourIsRunning;
            }

            // Writes are dropped without error when there is no tour controller, so setting true
            // on such an instance leaves the getter still returning false.
            set
            {
                if (TourController == null) return;
                TourController.TourIsRunning = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the TELVOTEC has at least one fault condition.
        /// </summary>
        /// <value>
        /// <c>true</c> if the TELVOTEC has at least one fault condition; otherwise, <c>false</c>.
        /// </value>
        public override bool FaultActive
        {
            get
            {
                // Base-class faults are checked first. Only when none is active does the pan-tilt
                // ErrorStatus count, and there any value other than None reports a fault.
                var active = base.FaultActive;
                if (active) return true;

                // AddDevice sets HasPanTilt together with the NxtDevice mass notifier, so this
                // path expects PanTiltController to resolve to that same object.
                if (HasPanTilt)
                {
                    var panTiltStatus = PanTiltController.ErrorStatus;
                    if (panTiltStatus != PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the pan-tilt controller device.
        /// </summary>
        /// <value>The pan-tilt controller device.</value>
        [XmlIgnore]
        public override PanTiltLibrary.Devices.IPanTiltDevice PanTiltController
        {
            // No separate pan-tilt object exists: the mass notifier is viewed as an
            // IPanTiltDevice. The result is null whenever MassNotifier is null or does not
            // implement that interface, and every pan-tilt member below talks to the mass
            // notifier.
            get
            {
                return MassNotifier as PanTiltLibrary.Devices.IPanTiltDevice;
            }
            // Values that are not an ITelvotecMassNotificationNetworkDevice are ignored silently,
            // including null. A plain pan-tilt device therefore can never replace the mass
            // notifier.
            protected set
            {
                // Check if property is valid
                if (!(value is MassNotificationLibrary.Devices.ITelvotecMassNotificationNetworkDevice)) return;

                MassNotifier = value as MassNotificationLibrary.Devices.ITelvotecMassNotificationNetworkDevice;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an pan-tilt controller that controls the TELVOTEC is 
        /// configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if an pan-tilt controller controls the TELVOTEC; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool HasPanTilt { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the device has NXT boards.
        /// </summary>
        /// <value><c>true</c> if this instance has NXT boards; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool HasNxtBoards
        {
            // UpdateCompositeProperties checks this before casting MassNotifier to
            // NxtBoardControlledDevice to read its board details. A null MassNotifier gives false.
            get
            {
                if (MassNotifier != null && MassNotifier is NxtBoardControlledDevice)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a pan and tilt device connections is established.
        /// </summary>
        /// <value>
        /// <c>true</c> if pan and tilt device connections is established and at least one 
        /// configurable device connected; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool PanTiltControllerConnected
        {
            get
            {
                // The pan-tilt commands below call this first. A command therefore throws if the
                // controller object is missing or its state is anything other than Connected,
                // including Connecting.
                if (PanTiltController == null || PanTiltController.ConnectionState != ConnectionStateType.Connected)
                    return false;

                // When a router is configured it must be Connected too, even if the controller
                // itself reports Connected. With HasRouter false, only the controller's state
                // counts. The camera, spotlight, laser and video streamer checks below follow the
                // same two-step rule.
                if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets or sets pan-tilt controller web page port.
        /// </summary>
        /// <value>The pan-tilt controller web page port.</value>
        [XmlIgnore]
        public int PanTiltControllerWebPagePort
        {
            // Reads 0 when there is no controller, so 0 stands for both an unset port and an
            // absent controller.
            get
            {
                if (PanTiltController == null) return 0;
                return PanTiltController.WebPagePort;
            }

            // Assignments are dropped when there is no controller. Nothing keeps the value for a
            // controller created later.
            set
            {
                if (PanTiltController != null)
                {
                    PanTiltController.WebPagePort = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the pan-tilt controller command port.
        /// </summary>
        /// <value>The pan-tilt controller command port.</value>
        [XmlIgnore]
        public int PanTiltControllerCommandPort
        {
            // The command port is the controller's RemotePort, the same value that the copy
            // constructor and the Barix discovery path set on it. It reads back as 0 when no
            // controller exists.
            get
            {
                if (PanTiltController == null) return 0;
                return PanTiltController.RemotePort;
            }

            set
            {
                if (PanTiltController != null)
                {
                    PanTiltController.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Gets the offset coordinates.
        /// </summary>
        /// <value>The offset coordinates.</value>
        [XmlIgnore]
        public CoordinatesFloatType OffsetCoordinates
        {
            // Like the other pan-tilt getters below, this checks only the HasPanTilt flag and
            // throws InvalidOperationException when it is false; otherwise it returns the
            // controller's property directly. This value also heads the Pan-Tilt activity text in
            // UpdateCompositeProperties.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.OffsetCoordinates;
            }
        }

        /// <summary>
        /// Gets the absolute coordinates.
        /// </summary>
        /// <value>The absolute coordinates.</value>
        [XmlIgnore]
        public CoordinatesFloatType AbsoluteCoordinates
        {
            // Absolute coordinates come straight from the controller. The offset counterpart above
            // is the one shown in the activity text.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.AbsoluteCoordinates;
            }
        }

        /// <summary>
        /// Gets the acceleration limits.
        /// </summary>
        /// <value>The acceleration limits.</value>
        [XmlIgnore]
        public AccelerationLimitsType AccelerationLimits
        {
            // Acceleration and deceleration limits share AccelerationLimitsType. They change
            // through SetAccelerationLimits and SetDecelerationLimits, and an "AccelerationLimits"
            // change from the mass notifier is re-raised with this instance as sender.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.AccelerationLimits;
            }
        }

        /// <summary>
        /// Gets the deceleration limits.
        /// </summary>
        /// <value>The deceleration limits.</value>
        [XmlIgnore]
        public AccelerationLimitsType DecelerationLimits
        {
            // Deceleration limits change through SetDecelerationLimits.
            // HandleMassNotifierPropertyChanged re-raises "DecelerationLimits" from the mass
            // notifier under this instance without refreshing the composite text.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.DecelerationLimits;
            }
        }

        /// <summary>
        /// Gets the speed limits.
        /// </summary>
        /// <value>The speed limits.</value>
        [XmlIgnore]
        public SpeedLimitsType SpeedLimits
        {
            // Speed limits can be written with SetSpeedLimits or re-read from the machine with
            // ReadMachineSpeedLimits. Both of those need a connected controller, while this getter
            // needs only the HasPanTilt flag.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.SpeedLimits;
            }
        }

        /// <summary>
        /// Gets the offset angle.
        /// </summary>
        /// <value>The offset angle.</value>
        [XmlIgnore]
        public CoordinatesFloatType OffsetAngle
        {
            // The offset angle is written by SetOffsetAngle. Reading it needs only the HasPanTilt
            // flag, not a live connection.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.OffsetAngle;
            }
        }

        /// <summary>
        /// Gets the home coordinates.
        /// </summary>
        /// <value>The home coordinates.</value>
        [XmlIgnore]
        public CoordinatesFloatType HomeCoordinates
        {
            // Home coordinates are written by SetHomeCoordinates and by the legacy
            // InitializeProperties for RX and Custom types. ToStringArray serializes them after
            // the stow value.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.HomeCoordinates;
            }
        }

        /// <summary>
        /// Gets the stow coordinates.
        /// </summary>
        /// <value>The stow coordinates.</value>
        [XmlIgnore]
        public CoordinatesFloatType StowCoordinates
        {
            // Stow coordinates are written by SetStowCoordinates and by the legacy
            // InitializeProperties, which reads them before the home value. ToStringArray writes
            // them first for a Custom device that has a controller.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.StowCoordinates;
            }
        }

        /// <summary>
        /// Gets the soft limits.
        /// </summary>
        /// <value>The soft limits.</value>
        [XmlIgnore]
        public ReadOnlyCollection<SoftLimitType> SoftLimits
        {
            // The collection is read-only. Soft limits change only through SetSoftLimit,
            // SavePresentPositionAsSoftLimit and ClearAllSoftLimits.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.SoftLimits;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this machine is moving.
        /// </summary>
        /// <value><c>true</c> if this instance is moving; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool MoveStatus
        {
            // A true value adds "moving" to the Pan-Tilt activity text. Each "MoveStatus" change
            // from the mass notifier also refreshes the composite properties.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.MoveStatus;
            }
        }

        /// <summary>
        /// Gets the jog speed.
        /// </summary>
        /// <value>The jog speed.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> JogSpeed
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                // Cast to NxtDevice because it has the deprecated JogSpeed property
                if (PanTiltController is NxtDevice)
                {
                    return ((NxtDevice)PanTiltController).JogSpeed;
                }

                // A pan-tilt controller that is not an NxtDevice gives no JogSpeed, so the getter
                // throws even though HasPanTilt is true.
                throw new InvalidOperationException("Unknown PanTiltController");
            }
        }

        /// <summary>
        /// Gets the jog percent.
        /// </summary>
        /// <value>The jog percent.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> JogPercent
        {
            // Unlike JogSpeed, the jog percent is read through IPanTiltDevice and works with any
            // controller. SetJogPercent writes it.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.JogPercent;
            }
        }

        /// <summary>
        /// Gets the machine status.
        /// </summary>
        /// <value>The machine status.</value>
        [XmlIgnore]
        public MachineStatusType MachineStatus
        {
            // Machine status changes from the mass notifier are re-raised under this instance and
            // also refresh the composite Status and Activity.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.MachineStatus;
            }
        }

        /// <summary>
        /// Gets the pan drive detail status.
        /// </summary>
        /// <value>The pan drive detail status.</value>
        [XmlIgnore]
        public DriveDetailStatusType PanDriveDetailStatus
        {
            // The pan drive detail status is added to the Status text only when the overall
            // ErrorStatus is not None and this status reports HasError.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.PanDriveDetailStatus;
            }
        }

        /// <summary>
        /// Gets the tilt drive detail status.
        /// </summary>
        /// <value>The tilt drive detail status.</value>
        [XmlIgnore]
        public DriveDetailStatusType TiltDriveDetailStatus
        {
            // Follows the same rule as the pan drive: it is added to Status only when ErrorStatus
            // is not None and HasError is true, and it comes after the pan entry.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.TiltDriveDetailStatus;
            }
        }

        /// <summary>
        /// Gets the speed maximum.
        /// </summary>
        /// <value>The speed maximum.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> SpeedMaximum
        {
            // The maximum speed is only read here. SpeedLimits is the related value that
            // SetSpeedLimits writes.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.SpeedMaximum;
            }
        }

        /// <summary>
        /// Gets the acceleration maximum.
        /// </summary>
        /// <value>The acceleration maximum.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> AccelerationMaximum
        {
            // The maximum acceleration is reported by the controller. An "AccelerationMaximum"
            // change is re-raised under this instance without a composite refresh.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.AccelerationMaximum;
            }
        }

        /// <summary>
        /// Gets the deceleration maximum.
        /// </summary>
        /// <value>The deceleration maximum.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> DecelerationMaximum
        {
            // Like AccelerationMaximum, the maximum deceleration is re-raised under this instance
            // on change without touching Status or Activity.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.DecelerationMaximum;
            }
        }

        /// <summary>
        /// Gets the setpoints.
        /// </summary>
        /// <value>The setpoints.</value>
        [XmlIgnore]
        public ReadOnlyCollection<CoordinatesFloatType> Setpoints
        {
            // Gives a read-only view of the stored setpoints. SaveSetpoint,
            // SavePresentPositionToSetpoint and ClearAllSetpoints change them, and MoveToSetpoint
            // moves to one by number.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.Setpoints;
            }
        }

        /// <summary>
        /// Gets the error status.
        /// </summary>
        /// <value>The error status.</value>
        [XmlIgnore]
        public PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType ErrorStatus
        {
            // This getter throws when HasPanTilt is false. FaultActive and
            // UpdateCompositeProperties read the same value only after checking HasPanTilt
            // themselves, so they never reach this exception.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.ErrorStatus;
            }
        }

        /// <summary>
        /// Gets the firmware revision.
        /// </summary>
        /// <value>The firmware revision.</value>
        [XmlIgnore]
        public string FirmwareRevision
        {
            // This is the firmware revision of the pan-tilt view, which is the mass notifier
            // object itself.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.FirmwareRevision;
            }
        }

        /// <summary>
        /// The serial number comes from the pan-tilt controller. Like the other getters, it throws
        /// rather than returning null when HasPanTilt is false.
        /// </summary>
        [XmlIgnore]
        public string SerialNumber
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.SerialNumber;
            }
        }

        /// <summary>
        /// Gets the extended version information.
        /// </summary>
        /// <value>The extended version information.</value>
        [XmlIgnore]
        public ExtendedVersionInformation ExtendedVersionInformation
        {
            // Extended version details come from the same controller object as FirmwareRevision
            // and SerialNumber.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.ExtendedVersionInformation;
            }
        }

        /// <summary>
        /// Gets the pan and tilt servo drive toward axis.
        /// </summary>
        /// <value>The pan and tilt servo drive.</value>
        [XmlIgnore]
        public PanTiltLibrary.Devices.PanTiltServoDriveType PanTiltServoDrive
        {
            // Servo drive data comes straight from the controller. No event handler in this class
            // re-raises changes to it.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.PanTiltServoDrive;
            }
        }

        /// <summary>
        /// Gets the status of the pan tilt machine inversion.
        /// </summary>
        /// <value>The status of the pan tilt machine inversion.</value>
        [XmlIgnore]
        public bool InvertedStatus
        {
            // Reports the inversion state that SetPanAndTiltAxisInversion writes.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.InvertedStatus;
            }
        }

        /// <summary>
        /// Gets the Pelco UDP port for the pan tilt unit.
        /// </summary>
        /// <value>The Pelco UDP port for the pan tilt unit.</value>
        [XmlIgnore]
        public int PelcoPort
        {
            // PelcoPort has only a getter here, unlike the pan-tilt web page and command ports,
            // which have setters.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }

                return PanTiltController.PelcoPort;
            }
        }

        /// <summary>
        /// Gets the Factory origin used to translate user coordinate system to 
        /// unit's internal coordiate system.
        /// </summary>
        /// <value>The Factory origin in degrees. X is Pan and Y is Tilt angle.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> FactoryOrigin
        {
            // Unlike the getters above, this one checks for a missing controller rather than
            // HasPanTilt and never throws. With no controller it reports 0 pan and 0 tilt, which
            // cannot be told apart from a real origin at zero.
            get
            {
                if (PanTiltController == null)
                    return new PanTiltTuple<float, float>(0.0f, 0.0f);
                else
                    return PanTiltController.FactoryOrigin;
            }
        }

        /// <summary>
        /// Gets the camera controller device.
        /// </summary>
        /// <value>The camera controller device.</value>
        [XmlIgnore]
        public override ViscaCameraNetworkDevice CameraController { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether an camera controller that controls the TELVOTEC is 
        /// configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if an camera controller controls the TELVOTEC; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool HasCameraController { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether a camera device connections is established.
        /// </summary>
        /// <value>
        /// <c>true</c> if camera device connections is established and at least one 
        /// configurable device connected; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool CameraControllerConnected
        {
            // Follows the same rule as PanTiltControllerConnected: the camera must be Connected
            // and, if HasRouter is true, the router as well.
            get
            {
                if (CameraController == null || CameraController.ConnectionState != ConnectionStateType.Connected)
                    return false;

                if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the camera control port.
        /// </summary>
        /// <value>The camera control port.</value>
        [XmlIgnore]
        public int CameraControlPort
        {
            // Reads 0 and drops writes when there is no camera, so the value only has meaning
            // after AddDevice has created one.
            get
            {
                if (CameraController == null) return 0;
                return CameraController.RemotePort;
            }

            set
            {
                if (CameraController != null)
                {
                    CameraController.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Gets the combined zoom factor.
        /// </summary>
        /// <value>The combined zoom factor.</value>
        [XmlIgnore]
        public int CombinedZoomFactor
        {
            // Activity shows this value as "zoom: <factor>X", so 4 gives "Camera: zoom: 4X". It
            // reads as 0 when there is no camera.
            get
            {
                if (CameraController == null) return 0;
                return CameraController.CombinedZoomFactor;
            }

            set
            {
                if (CameraController != null)
                {
                    CameraController.CombinedZoomFactor = value;
                }
            }
        }

        /// <summary>
        /// Gets the maximum zoom factor value.
        /// </summary>
        /// <value>The maximum zoom factor value</value>
        [XmlIgnore]
        public int CombinedZoomFactorMax
        {
            // This is the upper bound for CombinedZoomFactor. Like the factor getter, it returns 0
            // when no camera exists.
            get
            {
                if (CameraController == null) return 0;
                return CameraController.CombinedZoomFactorMax;
            }
        }

        /// <summary>
        /// Gets the combined zoom step as an enumerated number from 0 to CombinedZoomStepMax.
        /// </summary>
        /// <value>The combined zoom step.</value>
        [XmlIgnore]
        public int CombinedZoomStep
        {
            // The step runs from 0 to CombinedZoomStepMax. An absent camera also reads as 0, and
            // writes are dropped in that case.
            get
            {
                if (CameraController == null) return 0;
                return CameraController.CombinedZoomStep;
            }

            set
            {
                if (CameraController != null)
                {
                    CameraController.CombinedZoomStep = value;
                }
            }
        }

        /// <summary>
        /// Gets the maximum zoom step value.
        /// </summary>
        /// <value>The maximum zoom step value.</value>
        [XmlIgnore]
        public int CombinedZoomStepMax
        {
            // This is the upper bound for CombinedZoomStep. It reads 0 with no camera, which is
            // also the lowest valid step.
            get
            {
                if (CameraController == null) return 0;
                return CameraController.CombinedZoomStepMax;
            }
        }
        
        /// <summary>
        /// Gets the spotlight device.
        /// </summary>
        /// <value>The spotlight device.</value>
        [XmlIgnore]
        public override IMaxaBeamNetworkDevice Spotlight { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether an spotlight that controls the TELVOTEC is 
        /// configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if an spotlight controls the TELVOTEC; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool HasSpotlight { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether a spotlight device connections is established.
        /// </summary>
        /// <value>
        /// <c>true</c> if spotlight device connections is established and at least one 
        /// configurable device connected; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool SpotlightConnected
        {
            // The spotlight counts as connected only when it is Connected and, with a router
            // configured, the router is Connected too.
            get
            {
                if (Spotlight == null || Spotlight.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the spotlight control port.
        /// </summary>
        /// <value>The spotlight control port.</value>
        [XmlIgnore]
        public int SpotlightControlPort
        {
            // The spotlight's RemotePort serves as its control port. It reads 0 without a
            // spotlight and writes are then discarded, which is the case on instances from
            // CreateTelvotecDeviceWithoutMaxaBeam().
            get
            {
                if (Spotlight == null) return 0;
                return Spotlight.RemotePort;
            }

            set
            {
                if (Spotlight != null)
                {
                    Spotlight.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Gets the laser device.
        /// </summary>
        /// <value>The laser device.</value>
        [XmlIgnore]
        public override ILaserNetworkDevice Laser { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether an laser that controls the TELVOTEC is 
        /// configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if an laser controls the TELVOTEC; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool HasLaser { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether a laser device connections is established.
        /// </summary>
        /// <value>
        /// <c>true</c> if laser device connections is established and at least one 
        /// configurable device connected; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool LaserConnected
        {
            // Both laser kinds use the single Laser slot, so this reports on whichever laser
            // AddDevice created last. The same router rule as the other devices applies.
            get
            {
                if (Laser == null || Laser.ConnectionState != ConnectionStateType.Connected)
                    return false;

                if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the laser control port.
        /// </summary>
        /// <value>The laser control port.</value>
        [XmlIgnore]
        public int LaserControlPort
        {
            // This is the control port of whichever laser is present. It reads 0 and ignores
            // writes when none is.
            get
            {
                if (Laser == null) return 0;
                return Laser.RemotePort;
            }

            set
            {
                if (Laser != null)
                {
                    Laser.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Gets the video streamer device.
        /// </summary>
        /// <value>The video streamer device.</value>
        [XmlIgnore]
        public override VideoStreamerDevice VideoStreamer { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether an video streamer that controls the TELVOTEC is 
        /// configured.
        /// </summary>
        /// <value>
        /// <c>true</c> if an video streamer controls the TELVOTEC; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool HasVideoStreamer { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether a video streamer device connection is established.
        /// </summary>
        /// <value>
        /// <c>true</c> if video streamer device connection is established and at least one 
        /// configurable device connected; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public override bool VideoStreamerConnected
        {
            // Follows the same connected-and-router rule. For the Axis type,
            // videoStreamer_PropertyChanged also makes the whole instance mirror this streamer's
            // connection state.
            get
            {
                if (VideoStreamer == null || VideoStreamer.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the video streamer video stream port.
        /// </summary>
        /// <value>The video streamer video stream port.</value>
        [XmlIgnore]
        public int VideoStreamerStreamPort
        {
            // The stream port is separate from the control port below. It reads 0 when there is no
            // streamer, and writes are then ignored.
            get
            {
                if (VideoStreamer == null) return 0;
                return VideoStreamer.StreamPort;
            }

            set
            {
                if (VideoStreamer != null)
                {
                    VideoStreamer.StreamPort = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the video streamer control port.
        /// </summary>
        /// <value>The video streamer control port.</value>
        [XmlIgnore]
        public int VideoStreamerRemotePort
        {
            // This is the video streamer's control port. For the Axis type, LoadOptionSettings
            // preserves it along with the address and protocol.
            get
            {
                if (VideoStreamer == null) return 0;
                return VideoStreamer.RemotePort;
            }

            set
            {
                if (VideoStreamer != null)
                {
                    VideoStreamer.RemotePort = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TelvotecNxtDevice"/> class.
        /// </summary>
        public TelvotecNxtDevice()
        {
            // Builds the TELVOTEC_NXT layout (mass notifier, camera, video streamer, spotlight)
            // before LoadOptionSettings runs, so the settings reach every sub-device just created.
            var method = "::" + className + "()";
            TRACE_EVENT_VERBOSE(method);

            CreateTelvotecDeviceType(TelvotecDeviceTypes.TELVOTEC_NXT);

            LoadOptionSettings();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TelvotecNxtDevice"/> class.
        /// </summary>
        /// <param name="discoveryResponse">The <see cref="IDiscoveryResponse"/>.</param>
        public TelvotecNxtDevice(IDiscoveryResponse discoveryResponse)
            : this(discoveryResponse as DiscoveryResponse)
        {
            // The chained constructor's body has already run by this point, so its warning is
            // logged before this trace. A response that is not a mass notification
            // DiscoveryResponse arrives there as null, and construction cannot complete once its
            // IpAddress is read.
            var method = "::" + className + "(IDiscoveryResponse)";
            TRACE_EVENT_VERBOSE(method);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TelvotecNxtDevice"/> class from a 
        /// Mass Notification Discovery Response packet.
        /// </summary>
        /// <param name="discoveryResponse">The <see cref="DiscoveryResponse"/>.</param>
        public TelvotecNxtDevice(DiscoveryResponse discoveryResponse)
        {
            var method = "::" + className + "(DiscoveryResponse)";
            // This warning is logged on every construction from a discovery response, whatever the
            // response contains.
            TRACE_EVENT_WARNING(method + ": creating TELVOTEC from unknown discovery response.");

            // GetTelvotecDeviceType below picks the type. Device type codes in its NXT range build
            // the NXT layout, and other codes get whatever the base classification returns.
            CreateTelvotecDeviceType(GetTelvotecDeviceType(discoveryResponse));

            // Settings are applied before the discovered identity, so the address, MAC, name and
            // port assigned next are the final values.
            LoadOptionSettings();

            // RemotePort takes the response's control port, the same field that
            // Equals(ITelvotecBase, IDiscoveryResponse) compares when matching a later response.
            RemoteIpAddress = discoveryResponse.IpAddress;
            MacAddress = discoveryResponse.MacAddress;
            DeviceName = discoveryResponse.DeviceName;
            RemotePort = discoveryResponse.ControlPort;
        }

        #region Methods

        /// <summary>
        /// Returns the TELVOTEC device type of the specified discovery response.
        /// </summary>
        /// <param name="discoveryResponse">The specified discovery response.</param>
        /// <returns>The TELVOTEC device type.</returns>
        public new static TelvotecDeviceTypes GetTelvotecDeviceType(IDiscoveryResponse discoveryResponse)
        {
            // Declared with new, so it hides the base static method, and callers that name
            // TelvotecMnsDeviceGen2 get the base rule without the NXT range. For example, a device
            // type of 165 returns TELVOTEC_NXT here, while 176 is passed to the base method.
            var method = "::GetTelvotecDeviceType";
            TRACE_EVENT_VERBOSE(method);

            if (discoveryResponse is DiscoveryResponse)
            {
                var response = discoveryResponse as DiscoveryResponse;
                // Discovery device type codes 160 to 175 inclusive are classed as TELVOTEC NXT.
                // Any other code, and any response that is not a mass notification
                // DiscoveryResponse, falls through to the base class classification.
                if ((int)response.DeviceType >= 160 && (int)response.DeviceType <= 175)
                {
                    return TelvotecDeviceTypes.TELVOTEC_NXT;
                }
            }

            return TelvotecMnsDeviceGen2.GetTelvotecDeviceType(discoveryResponse);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TelvotecNxtDevice"/> class for device
        /// based on the parameters specified in another device.
        /// </summary>
        /// <param name="telvotec">The telvotec.</param>
        public TelvotecNxtDevice(ITelvotecDevice telvotec)
            : base(telvotec)
        {
            // The base constructor runs first. Then the source's type builds the matching
            // sub-devices, LoadOptionSettings applies global settings, and the addresses, ports,
            // names and descriptions are copied one sub-device at a time so they replace the
            // defaults.
            var method = "::" + className + "(ITelvotecBase)";
            TRACE_EVENT_VERBOSE(method);

            CreateTelvotecDeviceType(telvotec.TelvotecType);

            LoadOptionSettings();

            // The richer interface is tested first. A source that only implements
            // ITelvotecMnsDevice can offer just an audio streamer and a router, which the second
            // branch handles.
            if (telvotec is ITelvotecRxDevice)
            {
                ITelvotecRxDevice telvotecDevice = telvotec as ITelvotecRxDevice;

                // If telvotec from discovery is custom configured
                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    // CreateTelvotecDeviceType(Custom) adds no sub-devices, so these calls mirror
                    // the source. Each sub-device the source has becomes a fresh default instance
                    // here, and the copy blocks below fill it in.
                    if (telvotecDevice.AudioAmplifier != null)
                    {
                        AddDevice(
                            DeviceTypes.SAM_Audio_Amplifier);
                    }
                    if (telvotecDevice.AudioStreamer != null)
                    {
                        AddDevice(
                            DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    }
                    if (telvotecDevice.CameraController != null)
                    {
                        AddDevice(
                            DeviceTypes.Sony_Visca_Camera_Controller);
                    }
                    if (telvotecDevice.Laser != null)
                    {
                        // Two laser kinds share one slot. A source laser that is neither
                        // PriletraSystemsDevice nor TelvotecLaserDevice adds nothing, HasLaser
                        // stays false, and the laser copy below is skipped.
                        if (telvotecDevice.Laser is PriletraSystemsDevice)
                        {
                            AddDevice(
                                DeviceTypes.Priletra_Systems_Laser);
                        }
                        else if (telvotecDevice.Laser is TelvotecLaserDevice)
                        {
                            AddDevice(
                                DeviceTypes.TELVOTEC_Laser);
                        }
                    }
                    // This class's AddDevice switch creates nothing for Moxa_Pan_and_Tilt. The
                    // pan-tilt view exists here only if a mass notifier implementing
                    // IPanTiltDevice is present.
                    if (telvotecDevice.PanTiltController != null)
                    {
                        AddDevice(
                            DeviceTypes.Moxa_Pan_and_Tilt);
                    }
                    if (telvotecDevice.Router != null)
                    {
                        AddDevice(
                            DeviceTypes.MikroTik_Router);
                    }
                    if (telvotecDevice.SerialPortServer != null)
                    {
                        AddDevice(
                            DeviceTypes.Lantronix_Serial_Port_Server);
                    }
                    if (telvotecDevice.Spotlight != null)
                    {
                        AddDevice(
                            DeviceTypes.Maxa_Beam_Spotlight);
                    }
                    if (telvotecDevice.VideoStreamer != null)
                    {
                        AddDevice(
                            DeviceTypes.Axis_Video_Streamer);
                    }
                }

                // Amplifier values are copied only when this instance's amplifier is an
                // AudioAmplifierNetworkDevice. The source's amplifier is read through the same
                // type.
                if (AudioAmplifier != null)
                {
                    AudioAmplifierNetworkDevice ampReceiver = AudioAmplifier as AudioAmplifierNetworkDevice;
                    AudioAmplifierNetworkDevice ampProvider = telvotecDevice.AudioAmplifier as AudioAmplifierNetworkDevice;

                    if (ampReceiver != null)
                    {
                        ampReceiver.RemoteIpAddress = ampProvider.RemoteIpAddress;
                        ampReceiver.RemotePort = ampProvider.RemotePort;
                        ampReceiver.MacAddress = ampProvider.MacAddress;
                        ampReceiver.DeviceName = ampProvider.DeviceName;
                        ampReceiver.DeviceDescription = ampProvider.DeviceDescription;
                        ampReceiver.WebPagePort = ampProvider.WebPagePort;
                    }
                }

                // The source's streamer is read without its own null check. For Custom, the
                // AddDevice calls above create a streamer here only when the source has one, so
                // the two sides line up.
                if (HasAudioStreamer)
                {
                    AudioStreamer.RemoteIpAddress = telvotecDevice.AudioStreamer.RemoteIpAddress;
                    AudioStreamer.RemotePort = telvotecDevice.AudioStreamer.RemotePort;
                    AudioStreamer.MacAddress = telvotecDevice.AudioStreamer.MacAddress;
                    AudioStreamer.DeviceName = telvotecDevice.AudioStreamer.DeviceName;
                    AudioStreamer.DeviceDescription = telvotecDevice.AudioStreamer.DeviceDescription;
                    AudioStreamer.WebPagePort = telvotecDevice.AudioStreamer.WebPagePort;
                }

                if (CameraController != null)
                {
                    CameraController.RemoteIpAddress = telvotecDevice.CameraController.RemoteIpAddress;
                    CameraController.RemotePort = telvotecDevice.CameraController.RemotePort;
                    CameraController.MacAddress = telvotecDevice.CameraController.MacAddress;
                    CameraController.DeviceName = telvotecDevice.CameraController.DeviceName;
                    CameraController.DeviceDescription = telvotecDevice.CameraController.DeviceDescription;
                    CameraController.WebPagePort = telvotecDevice.CameraController.WebPagePort;
                }

                if (HasLaser)
                {
                    Laser.RemoteIpAddress = telvotecDevice.Laser.RemoteIpAddress;
                    Laser.RemotePort = telvotecDevice.Laser.RemotePort;
                    Laser.MacAddress = telvotecDevice.Laser.MacAddress;
                    Laser.DeviceName = telvotecDevice.Laser.DeviceName;
                    Laser.DeviceDescription = telvotecDevice.Laser.DeviceDescription;
                    Laser.WebPagePort = telvotecDevice.Laser.WebPagePort;
                }

                // PanTiltController is the mass notifier, so these writes set the mass notifier's
                // address, port, MAC, name, description and web port.
                if (PanTiltController != null)
                {
                    PanTiltController.RemoteIpAddress = telvotecDevice.PanTiltController.RemoteIpAddress;
                    PanTiltController.RemotePort = telvotecDevice.PanTiltController.RemotePort;
                    PanTiltController.MacAddress = telvotecDevice.PanTiltController.MacAddress;
                    PanTiltController.DeviceName = telvotecDevice.PanTiltController.DeviceName;
                    PanTiltController.DeviceDescription = telvotecDevice.PanTiltController.DeviceDescription;
                    PanTiltController.WebPagePort = telvotecDevice.PanTiltController.WebPagePort;
                }

                if (HasRouter)
                {
                    Router.RemoteIpAddress = telvotecDevice.Router.RemoteIpAddress;
                    Router.RemotePort = telvotecDevice.Router.RemotePort;
                    Router.MacAddress = telvotecDevice.Router.MacAddress;
                    Router.DeviceName = telvotecDevice.Router.DeviceName;
                    Router.DeviceDescription = telvotecDevice.Router.DeviceDescription;
                    Router.WebPagePort = telvotecDevice.Router.WebPagePort;
                }

                if (SerialPortServer != null)
                {
                    SerialPortServer.RemoteIpAddress = telvotecDevice.SerialPortServer.RemoteIpAddress;
                    SerialPortServer.RemotePort = telvotecDevice.SerialPortServer.RemotePort;
                    SerialPortServer.MacAddress = telvotecDevice.SerialPortServer.MacAddress;
                    SerialPortServer.DeviceName = telvotecDevice.SerialPortServer.DeviceName;
                    SerialPortServer.DeviceDescription = telvotecDevice.SerialPortServer.DeviceDescription;
                    SerialPortServer.WebPagePort = telvotecDevice.SerialPortServer.WebPagePort;
                }

                if (Spotlight != null)
                {
                    Spotlight.RemoteIpAddress = telvotecDevice.Spotlight.RemoteIpAddress;
                    Spotlight.RemotePort = telvotecDevice.Spotlight.RemotePort;
                    Spotlight.MacAddress = telvotecDevice.Spotlight.MacAddress;
                    Spotlight.DeviceName = telvotecDevice.Spotlight.DeviceName;
                    Spotlight.DeviceDescription = telvotecDevice.Spotlight.DeviceDescription;
                    Spotlight.WebPagePort = telvotecDevice.Spotlight.WebPagePort;
                }

                if (VideoStreamer != null)
                {
                    VideoStreamer.RemoteIpAddress = telvotecDevice.VideoStreamer.RemoteIpAddress;
                    VideoStreamer.RemotePort = telvotecDevice.VideoStreamer.RemotePort;
                    VideoStreamer.MacAddress = telvotecDevice.VideoStreamer.MacAddress;
                    VideoStreamer.DeviceName = telvotecDevice.VideoStreamer.DeviceName;
                    VideoStreamer.DeviceDescription = telvotecDevice.VideoStreamer.DeviceDescription;
                    VideoStreamer.WebPagePort = telvotecDevice.VideoStreamer.WebPagePort;
                }
            }
            else if (telvotec is ITelvotecMnsDevice)
            {
                // A source limited to ITelvotecMnsDevice carries only an audio streamer and a
                // router, so only those two can be mirrored for Custom and copied afterwards.
                ITelvotecMnsDevice telvotecDevice = telvotec as ITelvotecMnsDevice;

                // If telvotec from discovery is custom configured
                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    if (telvotecDevice.AudioStreamer != null)
                    {
                        AddDevice(
                            DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    }
                    if (telvotecDevice.Router != null)
                    {
                        AddDevice(
                            DeviceTypes.MikroTik_Router);
                    }
                }

                if (HasAudioStreamer)
                {
                    AudioStreamer.RemoteIpAddress = telvotecDevice.AudioStreamer.RemoteIpAddress;
                    AudioStreamer.RemotePort = telvotecDevice.AudioStreamer.RemotePort;
                    AudioStreamer.MacAddress = telvotecDevice.AudioStreamer.MacAddress;
                    AudioStreamer.DeviceName = telvotecDevice.AudioStreamer.DeviceName;
                    AudioStreamer.DeviceDescription = telvotecDevice.AudioStreamer.DeviceDescription;
                    AudioStreamer.WebPagePort = telvotecDevice.AudioStreamer.WebPagePort;
                }

                if (HasRouter)
                {
                    Router.RemoteIpAddress = telvotecDevice.Router.RemoteIpAddress;
                    Router.RemotePort = telvotecDevice.Router.RemotePort;
                    Router.MacAddress = telvotecDevice.Router.MacAddress;
                    Router.DeviceName = telvotecDevice.Router.DeviceName;
                    Router.DeviceDescription = telvotecDevice.Router.DeviceDescription;
                    Router.WebPagePort = telvotecDevice.Router.WebPagePort;
                }
            }

            // The parent's own identity is copied last. WebPagePort is not copied, so it keeps the
            // value CreateTelvotecDeviceType gave it.
            RemoteIpAddress = telvotec.RemoteIpAddress;
            MacAddress = telvotec.MacAddress;
            DeviceName = telvotec.DeviceName;
            RemotePort = telvotec.RemotePort;
        }

        /// <summary>
        /// Creates the TELVOTEC device without the default MaxaBeam.
        /// </summary>
        /// <returns>An initialized TelvotecNxtDevice.</returns>
        public static TelvotecNxtDevice CreateTelvotecDeviceWithoutMaxaBeam()
        {
            var method = "::CreateTelvotecDeviceWithoutMaxaBeam(String)";
            TRACE_EVENT_VERBOSE(method);

            // Starts from the full TELVOTEC_NXT layout, which includes a spotlight, and then
            // removes only the spotlight, so the camera and video streamer remain.
            TelvotecNxtDevice device = new TelvotecNxtDevice();
            device.RemoveDevice(DeviceTypes.Maxa_Beam_Spotlight);

            return device;
        }

        /// <summary>
        /// Creates the TELVOTEC device without the default MaxaBeam.
        /// </summary>
        /// <param name="ipAddress">The IP address of the default Mass Notifier.</param>
        /// <returns>An initialized TelvotecNxtDevice.</returns>
        public static TelvotecNxtDevice CreateTelvotecDeviceWithoutMaxaBeam(string ipAddress)
        {
            var method = "::CreateTelvotecDeviceWithoutMaxaBeam(String)";
            TRACE_EVENT_VERBOSE(method);

            // The address is set on the parent after its sub-devices exist. Each sub-device
            // received the parent's address that was current when AddDevice created it.
            TelvotecNxtDevice device = CreateTelvotecDeviceWithoutMaxaBeam();
            device.RemoteIpAddress = ipAddress;

            return device;
        }

        /// <summary>
        /// Creates the TELVOTEC device without the default MaxaBeam.
        /// </summary>
        /// <param name="discoveryResponse">The <see cref="CommonLibrary.Protocol.IDiscoveryResponse"/> packet.</param>
        /// <returns>An initialized TelvotecNxtDevice.</returns>
        public static TelvotecNxtDevice CreateTelvotecDeviceWithoutMaxaBeam(IDiscoveryResponse discoveryResponse)
        {
            var method = "::CreateTelvotecDeviceWithoutMaxaBeam(IDiscoveryResponse)";
            TRACE_EVENT_VERBOSE(method);

            // The default constructor already built the NXT layout. The loop below calls AddDevice
            // again, and each case that owns a slot disposes the existing instance and creates a
            // new one.
            TelvotecNxtDevice device = new TelvotecNxtDevice();

            string[] names = Enum.GetNames((typeof(DeviceTypes)));
            for (int i = (int)DeviceTypes.Axis_Video_Streamer;
                i <= (int)DeviceTypes.Sony_Visca_Camera_Controller;
                i++)
            {
                // The loop relies on the numeric order of DeviceTypes: every value from
                // Axis_Video_Streamer to Sony_Visca_Camera_Controller inclusive is added except
                // the spotlight. Any enum member placed inside that range would be added as well.
                if (i == (int)DeviceTypes.Maxa_Beam_Spotlight)
                {
                    continue;
                }

                // For types without a case in this class's AddDevice, base.AddDevice runs and the
                // default branch then logs a warning.
                device.AddDevice(
                    (DeviceTypes)i);
            }

            // Update the device based on the discovery response
            telvotecFromDiscovery(device, discoveryResponse);

            return device;
        }

        /// <summary>
        /// Adds the device to the TELVOTEC with default properties.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        public override void AddDevice(DeviceTypes deviceType)
        {
            var method = "::AddDevice";
            TRACE_EVENT_VERBOSE(method);

            // The base class processes the type before this switch runs. Types with a case below
            // are created by this class, and everything else reaches the default branch.
            base.AddDevice(deviceType);

            switch (deviceType)
            {
                case DeviceTypes.TELVOTEC_NXT:
                    // Adding a mass notifier when one exists replaces it: the old one leaves the
                    // list and is disposed before the new NxtDevice is built, so repeated calls
                    // leave a single entry.
                    if (MassNotifier != null)
                    {
                        deviceList.Remove(MassNotifier);
                        MassNotifier.Dispose();
                        MassNotifier = null;
                    }

                    // The new NxtDevice starts with this instance as parent and with the parent's
                    // address as it stands at this moment.
                    MassNotifier = new NxtDevice();
                    MassNotifier.Parent = this;
                    MassNotifier.RemoteIpAddress = RemoteIpAddress;
                    // The mass notifier's response timeout is set to 3000 here, whatever value it
                    // had before.
                    MassNotifier.ResponseTimeoutTimerInterval = 3000;
                    // Property changes go to the mass-notifier handler, while communication
                    // timeouts and sent or received messages go to the shared handlers that the
                    // other sub-devices also use.
                    MassNotifier.PropertyChanged += EventHandlerMassNotifierPropertyChanged;
                    MassNotifier.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    MassNotifier.MessageReceived += EventHandlerMessageReceived;
                    MassNotifier.MessageSent += EventHandlerMessageSent;

                    // The device is appended to the list, and raising "DeviceList" lets bound
                    // views refresh. The mass notifier therefore follows any devices already
                    // listed unless SetDeviceIndex moves it.
                    deviceList.Add(MassNotifier);
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("DeviceList"));

                    HasMassNotifier = true;
                    // The NxtDevice also serves as the pan-tilt controller, so both flags are
                    // raised together. RemoveDevice(Moxa_Pan_and_Tilt) clears only HasPanTilt.
                    HasPanTilt = true;
                    PowerOnConnectDelay = 80; // works for MNS after device reset is sent
                    // The parent's reset interval can only grow here. With 5000 on the parent and
                    // 10000 on the notifier the result is 10000; with 12000 and 10000 it stays
                    // 12000.
                    DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, MassNotifier.DeviceResetTimerInterval);
                    break;
                case DeviceTypes.Axis_Video_Streamer:
                    if (VideoStreamer != null)
                    {
                        deviceList.Remove(VideoStreamer);
                        VideoStreamer.Dispose();
                        VideoStreamer = null;
                    }

                    // The video streamer slot receives an OnvifVideoStreamer. Only its property
                    // changes and communication timeouts are hooked, not its message traffic.
                    VideoStreamer = new OnvifVideoStreamer();
                    VideoStreamer.Parent = this;
                    VideoStreamer.RemoteIpAddress = RemoteIpAddress;
                    VideoStreamer.PropertyChanged += new PropertyChangedEventHandler(videoStreamer_PropertyChanged);
                    VideoStreamer.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    VideoStreamer.DataStatsTimerInterval = 0; // short lived connection
                    // A zero or negative parent value leaves the sub-device's own default, because
                    // only positive socket timeouts and send buffer sizes are pushed down. The
                    // spotlight, camera and laser cases follow the same rule.
                    if (SocketTimeOut > 0) VideoStreamer.SocketTimeOut = SocketTimeOut;
                    if (SendBufferSize > 0) VideoStreamer.SendBufferSize = SendBufferSize;

                    deviceList.Add(VideoStreamer);
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("DeviceList"));

                    HasVideoStreamer = true;
                    break;
                case DeviceTypes.Maxa_Beam_Spotlight:
                    if (Spotlight != null)
                    {
                        deviceList.Remove(Spotlight);
                        Spotlight.Dispose();
                        Spotlight = null;
                    }

                    // The spotlight is replaced the same way as the other slots. It reports
                    // through spotlight_PropertyChanged, which decides whether its state drives
                    // the whole instance.
                    Spotlight = new MaxaBeamNetworkDevice();
                    Spotlight.Parent = this;
                    Spotlight.RemoteIpAddress = RemoteIpAddress;
                    Spotlight.PropertyChanged += new PropertyChangedEventHandler(spotlight_PropertyChanged);
                    Spotlight.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    Spotlight.MessageReceived += EventHandlerMessageReceived;
                    Spotlight.MessageSent += EventHandlerMessageSent;
                    if (SocketTimeOut > 0) Spotlight.SocketTimeOut = SocketTimeOut;
                    if (SendBufferSize > 0) Spotlight.SendBufferSize = SendBufferSize;

                    deviceList.Add(Spotlight);
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("DeviceList"));

                    HasSpotlight = true;
                    break;
                // Nothing is created here. The pan-tilt interface is the mass notifier added for
                // TELVOTEC_NXT.
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    // The pan tilt interface is already created by the call to AddDevice for the massnotifier.
                    break;
                case DeviceTypes.Sony_Visca_Camera_Controller:
                    if (CameraController != null)
                    {
                        deviceList.Remove(CameraController);
                        CameraController.Dispose();
                        CameraController = null;
                    }

                    // The camera reports through cameraController_PropertyChanged and, like the
                    // video streamer, has its data statistics interval set to 0.
                    CameraController = new ViscaCameraNetworkDevice();
                    CameraController.Parent = this;
                    CameraController.RemoteIpAddress = RemoteIpAddress;
                    CameraController.PropertyChanged += new PropertyChangedEventHandler(cameraController_PropertyChanged);
                    CameraController.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    CameraController.MessageReceived += EventHandlerMessageReceived;
                    CameraController.MessageSent += EventHandlerMessageSent;
                    CameraController.DataStatsTimerInterval = 0; // short lived connection
                    if (SocketTimeOut > 0) CameraController.SocketTimeOut = SocketTimeOut;
                    if (SendBufferSize > 0) CameraController.SendBufferSize = SendBufferSize;

                    deviceList.Add(CameraController);
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("DeviceList"));

                    HasCameraController = true;
                    break;
                case DeviceTypes.Priletra_Systems_Laser:
                    if (Laser != null)
                    {
                        deviceList.Remove(Laser);
                        Laser.Dispose();
                        Laser = null;
                    }

                    // The laser is set up through its concrete type and only then stored in the
                    // Laser slot, so it is fully wired before the slot is filled. The
                    // TELVOTEC_Laser case below replaces it, and the reverse also holds.
                    var priletra = new SpotlightLibrary.Devices.PriletraSystemsNetworkDevice();
                    priletra.Parent = this;
                    priletra.RemoteIpAddress = RemoteIpAddress;
                    priletra.PropertyChanged += new PropertyChangedEventHandler(laser_PropertyChanged);
                    priletra.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    priletra.MessageReceived += EventHandlerMessageReceived;
                    priletra.MessageSent += EventHandlerMessageSent;
                    if (SocketTimeOut > 0) priletra.SocketTimeOut = SocketTimeOut;
                    if (SendBufferSize > 0) priletra.SendBufferSize = SendBufferSize;

                    Laser = priletra;

                    deviceList.Add(Laser);
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("DeviceList"));

                    HasLaser = true;
                    break;
                case DeviceTypes.TELVOTEC_Laser:
                    if (Laser != null)
                    {
                        deviceList.Remove(Laser);
                        Laser.Dispose();
                        Laser = null;
                    }

                    // Takes the same steps as the Priletra case with the other laser type. Both
                    // laser types report through laser_PropertyChanged.
                    var telvotec = new SpotlightLibrary.Devices.TelvotecLaserNetworkDevice();
                    telvotec.Parent = this;
                    telvotec.RemoteIpAddress = RemoteIpAddress;
                    telvotec.PropertyChanged += new PropertyChangedEventHandler(laser_PropertyChanged);
                    telvotec.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    telvotec.MessageReceived += EventHandlerMessageReceived;
                    telvotec.MessageSent += EventHandlerMessageSent;
                    if (SocketTimeOut > 0) telvotec.SocketTimeOut = SocketTimeOut;
                    if (SendBufferSize > 0) telvotec.SendBufferSize = SendBufferSize;

                    Laser = telvotec;

                    deviceList.Add(Laser);
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("DeviceList"));

                    HasLaser = true;
                    break;
                // This branch is reached for every type without a case here, even after
                // base.AddDevice has run for it, so the warning alone does not show that nothing
                // was added.
                default:
                    TRACE_EVENT_WARNING(method);
                    break;
            }
        }

        /// <summary>
        /// Removes the specified device.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        public override void RemoveDevice(DeviceTypes deviceType)
        {
            var method = "::RemoveDevice";
            TRACE_EVENT_VERBOSE(method);

            // Without a device list there is nothing to remove. The call returns after logging and
            // leaves every Has flag unchanged.
            if (deviceList == null)
            {
                TRACE_EVENT_WARNING(method);
                return;
            }

            switch (deviceType)
            {
                case DeviceTypes.Axis_Video_Streamer:
                    // The "DeviceList" notification fires only when an instance was actually
                    // removed. The Has flag below is cleared in every case, even when the slot was
                    // already empty.
                    if (VideoStreamer != null)
                    {
                        deviceList.Remove(VideoStreamer);
                        VideoStreamer.Dispose();
                        VideoStreamer = null;

                        HandlePropertyChanged(this,
                            new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasVideoStreamer = false;
                    break;
                case DeviceTypes.Maxa_Beam_Spotlight:
                    if (Spotlight != null)
                    {
                        deviceList.Remove(Spotlight);
                        Spotlight.Dispose();
                        Spotlight = null;

                        HandlePropertyChanged(this,
                            new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasSpotlight = false;
                    break;
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    // PanTiltController is the mass notifier, so this takes the mass notifier out
                    // of the list and disposes it. The null assignment goes through the
                    // PanTiltController setter above.
                    if (PanTiltController != null)
                    {
                        deviceList.Remove(PanTiltController);
                        PanTiltController.Dispose();
                        PanTiltController = null;

                        HandlePropertyChanged(this,
                            new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasPanTilt = false;
                    break;
                case DeviceTypes.Sony_Visca_Camera_Controller:
                    if (CameraController != null)
                    {
                        deviceList.Remove(CameraController);
                        CameraController.Dispose();
                        CameraController = null;

                        HandlePropertyChanged(this,
                            new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasCameraController = false;
                    break;
                // Both laser types clear the one Laser slot, so asking for either removes
                // whichever laser is present. This is why ReadXml's single Priletra_Systems_Laser
                // call removes a TELVOTEC_Laser too.
                case DeviceTypes.Priletra_Systems_Laser:
                    if (Laser != null)
                    {
                        deviceList.Remove(Laser);
                        Laser.Dispose();
                        Laser = null;

                        HandlePropertyChanged(this,
                            new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasLaser = false;
                    break;
                case DeviceTypes.TELVOTEC_Laser:
                    if (Laser != null)
                    {
                        deviceList.Remove(Laser);
                        Laser.Dispose();
                        Laser = null;

                        HandlePropertyChanged(this,
                            new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasLaser = false;
                    break;
                // Any type without a case here, TELVOTEC_NXT included, only logs a warning and
                // changes nothing.
                default:
                    TRACE_EVENT_WARNING(method);
                    break;
            }
        }

        /// <summary>
        /// Sets the index of the specified device.
        /// </summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="index">The index.</param>
        public override void SetDeviceIndex(DeviceTypes deviceType, int index)
        {
            var method = "::SetDeviceIndex";
            TRACE_EVENT_VERBOSE(method);

            if (deviceList == null)
            {
                TRACE_EVENT_WARNING(method);
                return;
            }

            // Maps the type to the instance currently in its slot. Both laser types resolve to the
            // same Laser object.
            ICommunicationsDevice device = null;
            // Check for device type
            switch (deviceType)
            {
                case DeviceTypes.Axis_Video_Streamer:
                    device = VideoStreamer;
                    break;
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    device = AudioStreamer;
                    break;
                case DeviceTypes.Maxa_Beam_Spotlight:
                    device = Spotlight;
                    break;
                case DeviceTypes.MikroTik_Router:
                    device = Router;
                    break;
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    device = PanTiltController;
                    break;
                case DeviceTypes.SAM_Audio_Amplifier:
                    device = AudioAmplifier;
                    break;
                case DeviceTypes.Sony_Visca_Camera_Controller:
                    device = CameraController;
                    break;
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    device = SerialPortServer;
                    break;
                case DeviceTypes.Priletra_Systems_Laser:
                    device = Laser;
                    break;
                case DeviceTypes.TELVOTEC_Laser:
                    device = Laser;
                    break;
                default:
                    TRACE_EVENT_WARNING(method);
                    return;
            }

            // A known type whose slot is empty returns after a warning without reordering, just as
            // an unknown type does above.
            if (device == null)
            {
                TRACE_EVENT_WARNING(method);
                return;
            }

            // The device is removed before it is inserted, so the index counts positions in the
            // shortened list. With [A, B, C], moving C to 0 first gives [A, B] and then [C, A, B];
            // moving A to 2 gives [B, C, A].
            deviceList.Remove(device);
            deviceList.Insert(index, device);
            HandlePropertyChanged(this,
                new PropertyChangedEventArgs("DeviceList"));
        }

        /// <summary>
        /// Loads the applicable settings from the <see cref="CommonLibrary.DataManager"/>.
        /// </summary>
        public override void LoadOptionSettings()
        {
            var method = "::LoadOptionSettings";
            TRACE_EVENT_VERBOSE(method);

            // Parent-level values come from the global DataManager every time this runs, so a
            // reload overwrites any per-instance changes made since.
            LogDataStats = CommonLibrary.DataManager.Instance.SettingLogDataStats;

            // Pinging is stopped before the rate changes. It is restarted only if it was running
            // and tracking is still enabled, so an instance that was not pinging stays idle.
            var tracking = IsPinging;
            StopPing();

            // The setting is multiplied by 1000 before it is stored; for example, 5 becomes 5000.
            PingProperties.Rate = CommonLibrary.DataManager.Instance.SettingAvailabilityPingRate * 1000;

            if (tracking && CommonLibrary.DataManager.Instance.SettingAvailabilityTrackingEnabled)
                StartPing();

            ReconnectLostConnection = CommonLibrary.DataManager.Instance.SettingReconnectLostConnection;
            ReconnectLostConnectionDelay = CommonLibrary.DataManager.Instance.SettingReconnectLostConnectionDelay;
            
            // With no device list, the parent-level settings above still take effect and only the
            // sub-device pass is skipped.
            if (deviceList == null)
            {
                return;
            }

            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                foreach (INetworkDevice device in deviceList)
                {
                    // For Custom, each sub-device's address, control port and, for a
                    // BarixStreamingDevice, RTP stream port are saved and then restored after the
                    // device's own LoadOptionSettings. This keeps per-device connection values
                    // from the loaded configuration.
                    int webPagePort = device.WebPagePort;
                    string ipAddress = device.RemoteIpAddress;
                    int remotePort = device.RemotePort;
                    int rtpPort = 0;
                    if (device is BarixStreamingDevice)
                    {
                        rtpPort = ((BarixStreamingDevice)device).RtpStreamPort;
                    }

                    device.LoadOptionSettings();

                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = remotePort;
                    if (device is BarixStreamingDevice)
                    {
                        ((BarixStreamingDevice)device).RtpStreamPort = rtpPort;
                    }

                    // Only an unset web port is restored: 0 before and 80 after becomes 0 again,
                    // whereas 8080 before and 80 after stays 80.
                    if (webPagePort == 0) // If the WebPagePort was not set previously, keep it unset
                    {
                        device.WebPagePort = webPagePort;
                    }

                    // Sub-devices do not reconnect on their own, because their reconnect flag is
                    // forced off and only the delay is copied. Recovery of a dropped sub-device is
                    // left to this instance, for example through ReconnectInBackground in the
                    // property-change handlers.
                    if (device is IControlDevice)
                    {
                        IControlDevice deviceInterface = device as IControlDevice;
                        deviceInterface.ReconnectLostConnection = false;
                        deviceInterface.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
            }
            // Special case to prevent resetting the RemotePort to incorrect
            // value from LRADUX custom data base file
            else if (TelvotecType == TelvotecDeviceTypes.Axis)
            {
                int webPagePort = VideoStreamer.WebPagePort;
                string ipAddress = VideoStreamer.RemoteIpAddress;
                int remotePort = VideoStreamer.RemotePort;
                // The network protocol is saved and restored as well as the address and control
                // port. This branch touches only the video streamer and leaves every sub-device's
                // reconnect flags as they were.
                NetworkProtocolType protocolType = VideoStreamer.NetworkProtocol;

                VideoStreamer.LoadOptionSettings();

                VideoStreamer.RemoteIpAddress = ipAddress;
                VideoStreamer.RemotePort = remotePort;
                VideoStreamer.NetworkProtocol = protocolType;
                if (webPagePort == 0) // If the WebPagePort was not set previously, keep it unset
                {
                    VideoStreamer.WebPagePort = webPagePort;
                }
            }
            // Normal behavior
            else
            {
                // For the remaining types, addresses and ports are not saved. Whatever each
                // sub-device's LoadOptionSettings sets stands, apart from an unset web port.
                foreach (INetworkDevice device in deviceList)
                {
                    int webPagePort = device.WebPagePort;

                    device.LoadOptionSettings();

                    if (webPagePort == 0) // If the WebPagePort was not set previously, keep it unset
                    {
                        device.WebPagePort = webPagePort;
                    }

                    if (device is IControlDevice)
                    {
                        IControlDevice deviceInterface = device as IControlDevice;
                        deviceInterface.ReconnectLostConnection = false;
                        deviceInterface.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes of this instance and all it's resources.
        /// </summary>
        public override void Dispose()
        {
            var method = "::Dispose";
            TRACE_EVENT_VERBOSE(method);

            // The base teardown runs first, and the tour controller is stopped and disposed after
            // it. disposeTourController returns early on a null controller, so repeated calls pass
            // through that step.
            base.Dispose();

            disposeTourController();
        }

        /// <summary>
        /// Immediately stops all axis' current movement.
        /// </summary>
        public void ImmediateStop()
        {
            var method = "::ImmediateStop";
            TRACE_EVENT_VERBOSE(method);

            // Every pan-tilt command below uses this guard and throws InvalidOperationException
            // unless PanTiltControllerConnected holds. That includes a connected router when one
            // is configured, so even a stop is not sent while the router is down.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.ImmediateStop();
        }

        /// <summary>
        /// Resets the to factory origin.
        /// </summary>
        public void Reset()
        {
            var method = "::Reset";
            TRACE_EVENT_VERBOSE(method);

            // The reset is forwarded once the connection check passes. The method returns as soon
            // as the controller call returns.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.Reset();
        }

        /// <summary>
        /// Moves to home coordinates.
        /// </summary>
        public void MoveToHome()
        {
            var method = "::MoveToHome";
            TRACE_EVENT_VERBOSE(method);

            // Sends the controller to its home position. SetHomeCoordinates changes that position,
            // and HomeCoordinates reads it.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.MoveToHome();
        }

        /// <summary>
        /// Moves to stow coordinates.
        /// </summary>
        public void MoveToStow()
        {
            var method = "::MoveToStow";
            TRACE_EVENT_VERBOSE(method);

            // This is the stow counterpart of MoveToHome. SetStowCoordinates and the legacy
            // InitializeProperties write the stow value.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.MoveToStow();
        }

        /// <summary>
        /// Moves to coordinates.
        /// </summary>
        /// <param name="pan">The pan angle in degrees.</param>
        /// <param name="tilt">The tilt angle in degrees.</param>
        public void MoveToCoordinates(float pan, float tilt)
        {
            var method = "::MoveToCoordinates";
            TRACE_EVENT_VERBOSE(method);

            // The angles are forwarded as given. The pan and tilt angle constants declared above
            // (±327 pan, ±190 tilt) are not consulted in this method.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.MoveToCoordinates(pan, tilt);
        }

        /// <summary>
        /// Moves to gps coordinates.
        /// </summary>
        /// <param name="latitude">The latitude in degrees.</param>
        /// <param name="longitude">The longitude in degrees.</param>
        /// <param name="elevation">The elevation in meters.</param>
        public void MoveToGpsCoordinates(double latitude, double longitude, double elevation = 0.0)
        {
            var method = "::MoveToGpsCoordinates";
            TRACE_EVENT_VERBOSE(method);

            // Elevation defaults to 0.0 when it is omitted. Latitude and longitude are forwarded
            // to the controller without range checks in this method.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.MoveToGpsCoordinates(latitude, longitude, elevation);
        }

        /// <summary>
        /// Moves to setpoint.
        /// </summary>
        /// <param name="number">The setpoint number.</param>
        public void MoveToSetpoint(int number)
        {
            var method = "::SetDecelerationLimits";
            TRACE_EVENT_VERBOSE(method);

            // The setpoint number is forwarded unchanged. Setpoints lists the stored ones.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.MoveToSetpoint(number);
        }

        /// <summary>
        /// Sets the jog percent.
        /// </summary>
        /// <param name="pan">The pan as a percentage of total.</param>
        /// <param name="tilt">The tilt as a percentage of total.</param>              
        public void SetJogPercent(float pan, float tilt)
        {
            var method = "::SetJogPercent(float, float)";
            TRACE_EVENT_VERBOSE(method);

            // The jog is given as a percentage per axis and forwarded as given. JogPercent reads
            // the current value back.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetJogPercent(pan, tilt);
        }

        /// <summary>
        /// Saves the setpoint.
        /// </summary>
        /// <param name="setpointNumber">The setpoint number.</param>
        /// <param name="pan">The pan angle in degrees.</param>
        /// <param name="tilt">The tilt angle in degrees.</param>
        public void SaveSetpoint(int setpointNumber, float pan, float tilt)
        {
            var method = "::SetDecelerationLimits";
            TRACE_EVENT_VERBOSE(method);

            // Stores explicit angles under a setpoint number, whereas
            // SavePresentPositionToSetpoint stores the current position.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SaveSetpoint(setpointNumber, pan, tilt);
        }

        /// <summary>
        /// Sets the soft limit.
        /// </summary>
        /// <param name="axisDirection">The axis direction.</param>
        /// <param name="angle">The angle in degrees.</param>
        public void SetSoftLimit(AxisDirectionType axisDirection, float angle)
        {
            var method = "::SaveEnteredValueToSoftLimit";
            TRACE_EVENT_VERBOSE(method);

            // Sets one soft limit for the given axis and direction. SoftLimits lists the results.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetSoftLimit(axisDirection, angle);
        }

        /// <summary>
        /// Sets the speed limits.
        /// </summary>
        /// <param name="pan">The pan limit degrees/s.</param>
        /// <param name="tilt">The tilt limit degrees/s.</param>
        public void SetSpeedLimits(float pan, float tilt)
        {
            var method = "::SetSpeedLimits";
            TRACE_EVENT_VERBOSE(method);

            // Writes the speed limits in degrees per second. MINIMUM_SPEED_AND_ACCELERATION is not
            // consulted here.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetSpeedLimits(pan, tilt);
        }

        /// <summary>
        /// Reads the speed limits from the machine.
        /// </summary>
        public void ReadMachineSpeedLimits()
        {
            var method = "::ReadMachineSpeedLimits";
            TRACE_EVENT_VERBOSE(method);

            // Unlike SetSpeedLimits, this takes no values and only asks the controller to read the
            // limits from the machine.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.ReadMachineSpeedLimits();
        }

        /// <summary>
        /// Sets the acceleration limits.
        /// </summary>
        /// <param name="pan">The pan degrees/s.</param>
        /// <param name="tilt">The tilt degrees/s.</param>
        public void SetAccelerationLimits(float pan, float tilt)
        {
            var method = "::SetAccelerationLimits";
            TRACE_EVENT_VERBOSE(method);

            // This is the acceleration counterpart of SetSpeedLimits and is forwarded after the
            // same connection guard.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetAccelerationLimits(pan, tilt);
        }

        /// <summary>
        /// Sets the deceleration limits.
        /// </summary>
        /// <param name="pan">The pan angle in degrees/s.</param>
        /// <param name="tilt">The tilt angle in degrees/s.</param>
        public void SetDecelerationLimits(float pan, float tilt)
        {
            var method = "::SetDecelerationLimits";
            TRACE_EVENT_VERBOSE(method);

            // This is the deceleration counterpart of SetAccelerationLimits, and both values are
            // read back as AccelerationLimitsType.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetDecelerationLimits(pan, tilt);
        }

        /// <summary>
        /// Sets the offset angle.
        /// </summary>
        /// <param name="pan">The pan angle in degrees.</param>
        /// <param name="tilt">The tilt in degrees.</param>
        public void SetOffsetAngle(float pan, float tilt)
        {
            var method = "::SetOffsetAngle";
            TRACE_EVENT_VERBOSE(method);

            // Sets the offset angle that OffsetAngle reports, without range checks.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetOffsetAngle(pan, tilt);
        }

        /// <summary>
        /// Saves the present position as offset center.
        /// </summary>
        public void SavePresentPositionAsOffsetCenter()
        {
            var method = "::SavePresentPositionAsOffsetCenter";
            TRACE_EVENT_VERBOSE(method);

            // Takes no arguments; the controller's present position is what gets saved as the
            // offset center.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SavePresentPositionAsOffsetCenter();
        }

        /// <summary>
        /// Offsets the user coordinates origin by angles.
        /// </summary>
        /// <param name="panAngle">The pan angle.</param>
        /// <param name="tiltAngle">The tilt angle.</param>
        public void OffsetUserCoordinatesOriginByAngles(float panAngle, float tiltAngle)
        {
            var method = "::OffsetUserCoordinatesOriginByAngles";
            TRACE_EVENT_VERBOSE(method);

            // Shifts the user coordinate origin by the given angles. FactoryOrigin is a separate
            // value with its own setters below.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.OffsetUserCoordinatesOriginByAngles(panAngle, tiltAngle);
        }

        /// <summary>
        /// Clears the offset center.
        /// </summary>
        public void ClearOffsetCenter()
        {
            var method = "::ClearOffsetCenter";
            TRACE_EVENT_VERBOSE(method);

            // Clears the offset center and needs no values.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.ClearOffsetCenter();
        }

        /// <summary>
        /// Sets the home coordinates.
        /// </summary>
        /// <param name="pan">The pan angle in degrees.</param>
        /// <param name="tilt">The tilt angle in degrees.</param>
        public void SetHomeCoordinates(float pan, float tilt)
        {
            var method = "::SetHomeCoordinates";
            TRACE_EVENT_VERBOSE(method);

            // Writes the home coordinates that HomeCoordinates reads.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetHomeCoordinates(pan, tilt);
        }

        /// <summary>
        /// Sets the stow coordinates.
        /// </summary>
        /// <param name="pan">The pan angle in degrees.</param>
        /// <param name="tilt">The tilt angle in degrees.</param>
        public void SetStowCoordinates(float pan, float tilt)
        {
            var method = "::SetStowCoordinates";
            TRACE_EVENT_VERBOSE(method);

            // Writes the stow coordinates that StowCoordinates reads. The legacy
            // InitializeProperties calls the controller's SetStowCoordinates directly and so does
            // not pass this connection guard.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetStowCoordinates(pan, tilt);
        }

        /// <summary>
        /// Saves the present position as soft limit.
        /// </summary>
        /// <param name="softLimitAxisAndDirection">The soft limit axis.</param>
        public void SavePresentPositionAsSoftLimit(AxisDirectionType softLimitAxisAndDirection)
        {
            var method = "::SavePresentPositionAsSoftLimit";
            TRACE_EVENT_VERBOSE(method);

            // Records the present position as the soft limit for the given axis and direction,
            // where SetSoftLimit takes an explicit angle instead.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SavePresentPositionAsSoftLimit(softLimitAxisAndDirection);
        }

        /// <summary>
        /// Sets the pan and tilt axis inversion.
        /// </summary>
        /// <param name="inverted">If set to <c>true</c> the axis is inverted; otherwise not inverted.</param>
        public void SetPanAndTiltAxisInversion(bool inverted)
        {
            var method = "::SetPanAndTiltAxisInversion";
            TRACE_EVENT_VERBOSE(method);

            // A single flag sets the inversion for both axes together, and InvertedStatus reads
            // the result.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SetPanAndTiltAxisInversion(inverted);
        }

        /// <summary>
        /// Saves the present position to setpoint.
        /// </summary>
        /// <param name="number">The setpoint number.</param>
        public void SavePresentPositionToSetpoint(int number)
        {
            var method = "::SavePresentPositionToSetpoint(int)";
            TRACE_EVENT_VERBOSE(method);

            // Stores the present position under the setpoint number, unlike SaveSetpoint, which
            // takes explicit angles.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.SavePresentPositionToSetpoint(number);
        }

        /// <summary>
        /// Clears all setpoints.
        /// </summary>
        public void ClearAllSetpoints()
        {
            var method = "::ClearAllSetpoints";
            TRACE_EVENT_VERBOSE(method);

            // Clears every stored setpoint at once. This class has no call that clears a single
            // setpoint.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.ClearAllSetpoints();
        }

        /// <summary>
        /// Sets the factory origin to the specified pan and tilt coordinates.
        /// </summary>
        public void SetFactoryOrigin()
        {
            var method = "::SavePresentPositionAsFactoryOrigin";
            TRACE_EVENT_VERBOSE(method);

            // This form passes no angles, so which origin is stored is left to the controller. The
            // overload below passes explicit angles.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            this.PanTiltController.SetFactoryOrigin();
        }

        /// <summary>
        /// Sets the factory origin to the specified pan and tilt coordinates.
        /// </summary>
        /// <param name="panAngle">The pan angle in degrees.</param>
        /// <param name="tiltAngle">The tilt angle in degrees.</param>
        public void SetFactoryOrigin(float panAngle, float tiltAngle)
        {
            var method = "::SetFactoryOrigin(float, float)";
            TRACE_EVENT_VERBOSE(method);

            // This form takes explicit angles, and FactoryOrigin reports the stored result with
            // pan first and tilt second.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            this.PanTiltController.SetFactoryOrigin(panAngle, tiltAngle);
        }

        /// <summary>
        /// Reads the operational factory origin from the machine.
        /// </summary>
        public void ReadFactoryOrigin()
        {
            var method = "::ReadFactoryOrigin";
            TRACE_EVENT_VERBOSE(method);

            // Only asks the controller to read the origin; FactoryOrigin is the getter for the
            // value.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            this.PanTiltController.ReadFactoryOrigin();
        }

        /// <summary>
        /// Restores the default pan and tilt settings to the machine.
        /// </summary>
        public void RestoreDefaults()
        {
            var method = "::RestoreDefaults";
            TRACE_EVENT_VERBOSE(method);

            // Restores the controller's default pan and tilt settings. Nothing on this instance is
            // reset along with them.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.RestoreDefaults();
        }

        /// <summary>
        /// Clears all soft limits.
        /// </summary>
        public void ClearAllSoftLimits()
        {
            var method = "::ClearAllSoftLimits";
            TRACE_EVENT_VERBOSE(method);

            // Clears all soft limits in one call, after which SoftLimits shows the resulting
            // collection.
            if (!PanTiltControllerConnected)
            {
                throw new System.InvalidOperationException("PanTiltControllerConnected == false");
            }

            PanTiltController.ClearAllSoftLimits();
        }
        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Reads properties from the specified XML reader.
        /// </summary>
        /// <param name="reader">The XML reader</param>
        /// <param name="endElementName">The end element name.</param>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            var method = "::ReadXml";
            TRACE_EVENT_VERBOSE(method);

            try
            {
                // Reset has device before reading to allow false settings in derived classes
                HasCameraController = false;
                HasLaser = false;
                HasPanTilt = false;
                HasSpotlight = false;
                HasVideoStreamer = false;

                // The base read runs after the flags are cleared, so any flag the XML does not set
                // stays false for the checks below.
                base.ReadXml(reader, endElementName);

                // TELVOTEC_NXT and Axis have no case here, so nothing is pruned or disposed for
                // them during an XML load.
                switch (TelvotecType)
                {
                    // Custom prunes every sub-device whose flag stayed false after the read.
                    case TelvotecDeviceTypes.Custom:
                        if (HasAudioAmplifier == false) RemoveDevice(DeviceTypes.SAM_Audio_Amplifier);
                        if (HasAudioStreamer == false) RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        if (HasCameraController == false) RemoveDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                        // Only the Priletra_Systems_Laser form is requested, but RemoveDevice
                        // clears the shared Laser slot for either laser type, so a TELVOTEC_Laser
                        // is removed too.
                        if (HasLaser == false) RemoveDevice(DeviceTypes.Priletra_Systems_Laser);
                        if (HasPanTilt == false) RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                        if (HasSerialPortServer == false) RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        if (HasRouter == false) RemoveDevice(DeviceTypes.MikroTik_Router);
                        if (HasSpotlight == false) RemoveDevice(DeviceTypes.Maxa_Beam_Spotlight);
                        if (HasVideoStreamer == false) RemoveDevice(DeviceTypes.Axis_Video_Streamer);
                        break;
                    // These types keep no tour. The controller is stopped if running, then
                    // disposed and nulled, so TourIsRunning reads false and WriteXml omits the
                    // Tour element.
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        disposeTourController();
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        disposeTourController();
                        break;
                }

                // After pruning, a flag that is false while its object still exists is only
                // logged. For example, a TELVOTEC_NXT load whose XML leaves HasCameraController
                // unset keeps its camera.
                if (!HasCameraController && CameraController != null)
                {
                    TRACE_EVENT_WARNING(method +
                        ": (HasCameraController == false && this.CameraController != null");
                }

                if (!HasLaser && Laser != null)
                {
                    TRACE_EVENT_WARNING(method +
                        ": (HasLaser == false && this.Laser != null");
                }

                if (!HasPanTilt && PanTiltController != null)
                {
                    TRACE_EVENT_WARNING(method +
                        ": (HasPanTilt == false && this.PanTiltController != null");
                }

                if (!HasSpotlight && Spotlight != null)
                {
                    TRACE_EVENT_WARNING(method +
                        ": (HasSpotlight == false && this.Spotlight != null");
                }

                if (!HasVideoStreamer && VideoStreamer != null)
                {
                    TRACE_EVENT_WARNING(method +
                        ": (HasVideoStreamer == false && this.VideoStreamer != null");
                }
            }
            catch (Exception exc)
            {
                // Every failure is logged at error level with the full exception text and then
                // thrown on to the caller.
                TRACE_EVENT_ERROR(exc.ToString());
                throw exc;
            }
        }

        /// <summary>
        /// Writes the properties to the specified XML reader.
        /// </summary>
        /// <param name="writer">The XML writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            var method = "::WriteXml";
            TRACE_EVENT_VERBOSE(method);

            // The base writes its own content first. The tour controller's data then goes into a
            // separate Tour element, which ParseXml recognizes when reading.
            base.WriteXml(writer);

            // When the tour controller has been disposed, as for TELVOTEC_360X or
            // TELVOTEC_Streamer, no Tour element is written at all.
            if (TourController != null)
            {
                writer.WriteStartElement(XML_TelvotecTourController);
                TourController.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region Hashtable Methods
        /// <summary>
        /// Populates this instance from a data dictionary.
        /// </summary>
        /// <param name="hashtable">The data dictionary.</param>
        /// <exception cref="System.Exception">
        /// Data migration failure
        /// </exception>
        public override void FromHashtable(Hashtable hashtable)
        {
            var method = "::FromHashtable";
            TRACE_EVENT_VERBOSE(method);

            try
            {
                // Reset has device before reading to allow false settings in derived classes
                HasCameraController = false;
                HasLaser = false;
                HasPanTilt = false;
                HasSpotlight = false;
                HasVideoStreamer = false;

                // As in ReadXml, the flags are cleared first so that only values present in the
                // hashtable turn them back on.
                base.FromHashtable(hashtable);

                // Nullifiy the device based on device type.
                switch (TelvotecType)
                {
                    case TelvotecDeviceTypes.Custom:
                        if (HasAudioAmplifier == false) RemoveDevice(DeviceTypes.SAM_Audio_Amplifier);
                        if (HasAudioStreamer == false) RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        if (HasCameraController == false) RemoveDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                        if (HasLaser == false) RemoveDevice(DeviceTypes.Priletra_Systems_Laser);
                        // Unlike ReadXml, a Custom device without pan-tilt also has its tour
                        // controller disposed here, so afterwards it stores no Tour data.
                        if (HasPanTilt == false)
                        {
                            RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                            disposeTourController();
                        }
                        if (HasSerialPortServer == false) RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        if (HasRouter == false) RemoveDevice(DeviceTypes.MikroTik_Router);
                        if (HasSpotlight == false) RemoveDevice(DeviceTypes.Maxa_Beam_Spotlight);
                        if (HasVideoStreamer == false) RemoveDevice(DeviceTypes.Axis_Video_Streamer);
                        break;
                    // For the Axis type, removal requests go out regardless of the flags for each
                    // type listed, which leaves out the video streamer and camera, and the tour
                    // controller is disposed. ReadXml has no Axis case.
                    case TelvotecDeviceTypes.Axis:
                        RemoveDevice(DeviceTypes.SAM_Audio_Amplifier);
                        RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                        RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        RemoveDevice(DeviceTypes.MikroTik_Router);
                        RemoveDevice(DeviceTypes.Maxa_Beam_Spotlight);

                        disposeTourController();
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        disposeTourController();
                        break;
                    // RX keeps its tour controller in both loaders.
                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        disposeTourController();
                        break;
                }
            }
            catch (Exception exc)
            {
                TRACE_EVENT_ERROR(exc.ToString());
                throw exc;
            }
        }
        #endregion

        #region Obsolete ITelvotecBase Methods
        /// <summary>
        /// Formats this instance into an array of parameter strings using a delimiter string. 
        /// </summary>
        /// <returns>An array of formated properties.</returns>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            var method = "::ToStringArray";
            TRACE_EVENT_WARNING(method + ": depricated");

            // Entries go in this order: type, name, address, port, a fixed "0", MAC and
            // description. For Custom these are followed by a device count and, per device, its
            // type name and its own entries. Then come the tour controller's entries and, for
            // Custom with a pan-tilt controller, the stow and home coordinates.
            List<string> propertiesList = new List<string>();

            propertiesList.Add(TelvotecType.ToString());
            propertiesList.Add(DeviceName);
            propertiesList.Add(RemoteIpAddress);
            propertiesList.Add(RemotePort.ToString());
            propertiesList.Add("0"); // was WebPagePort
            propertiesList.Add(MacAddress);
            // A MAC containing that run of zeros is only logged at critical level; the value is
            // still written unchanged.
            if (MacAddress.Contains("00000")) TRACE_EVENT_CRITICAL(method);
            propertiesList.Add(DeviceDescription);

            // If TELVOTEC is custom
            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // The count written here tells InitializeProperties how many groups of a type name
                // plus parameters follow.
                propertiesList.Add(deviceList.Count.ToString());

                foreach (var device in deviceList)
                {
                    // Get device type
                    var deviceType = DeviceToDeviceType(device);

                    // Add device type as a string
                    propertiesList.Add(deviceType.ToString());

                    // Add all device parameters
                    var parameters = device.ToStringArray();
                    // Each device supplies its own entries. When reading, AddDevice(type, list,
                    // offset) reports how many entries it used, so the writing and reading sides
                    // must stay in step.
                    propertiesList.AddRange(parameters);
                }
            }

            // Get the TelvotecTourController port data.
            if (TourController != null) propertiesList.AddRange(TourController.ToStringArray());

            // Stow is written before home, and InitializeProperties reads them back in that order.
            if (TelvotecType == TelvotecDeviceTypes.Custom && PanTiltController != null)
            {
                propertiesList.Add(PanTiltController.StowCoordinates.ToString());
                propertiesList.Add(PanTiltController.HomeCoordinates.ToString());
            }

            return propertiesList.ToArray();
        }

        /// <summary>
        /// Sets all common properties from a string collection.
        /// </summary>
        /// <param name="propertiesList">The <c>StringCollection</c> of properties.</param>
        /// <param name="startIndex">The start index.</param>
        /// <returns>
        /// The number properties read (size) of the properties list.
        /// </returns>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            var method = "::InitializeProperties";
            TRACE_EVENT_WARNING(method + ": depricated");

            // No type entry is consumed here, because the first value read at startIndex is the
            // device name. A caller must therefore start past the type that ToStringArray writes
            // first.
            int offset = startIndex;
            
            // Get the device name
            DeviceName = propertiesList[offset++];

            // Get the ip address.
            RemoteIpAddress = propertiesList[offset++];

            // Get the RemotePort
            int port;
            // A port that does not parse becomes 0 and is logged, and reading continues with the
            // next entry.
            bool tryParse = int.TryParse(propertiesList[offset++], out port);
            if (!tryParse)
            {
                port = 0;
                TRACE_EVENT_ERROR(method + ": failed to parse int");
            }
            RemotePort = port;

            // Get the WebPagePort
            int webPagePort;
            // This slot is where ToStringArray writes its fixed "0", and it is consumed to keep
            // the offset aligned.
            tryParse = int.TryParse(propertiesList[offset++], out webPagePort);
            if (!tryParse)
            {
                webPagePort = 0;
                TRACE_EVENT_ERROR(method + ": failed to parse int");
            }

            // Get the Mac address
            MacAddress = propertiesList[offset++];

            // Get device description
            DeviceDescription = propertiesList[offset++];

            // Get all devices for a custom TELVOTEC
            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                int i = 0;
                int deviceCount;
                // The device count falls back to 0 when it cannot be parsed, which skips the
                // device loop entirely.
                tryParse = int.TryParse(propertiesList[offset++], out deviceCount);
                if (!tryParse)
                {
                    deviceCount = 0;
                    TRACE_EVENT_ERROR(method + ": failed to parse int");
                }

                // Each pass reads a type name, and Enum.Parse turns it into DeviceTypes or throws
                // for an unknown name. AddDevice then consumes that device's parameters and
                // returns how many it used.
                while (i < deviceCount)
                {
                    // Get the device type from the properties list
                    DeviceTypes deviceType = (DeviceTypes)(Enum.Parse(typeof(DeviceTypes), propertiesList[offset++]));

                    // Add the device
                    offset += AddDevice(deviceType, propertiesList, offset);

                    i++;
                }
            }

            // Get the tour device ports, values, and tour setting
            if (TourController != null) offset += TourController.InitializeProperties(propertiesList, offset);

            // Stow and home are optional trailing entries. They are read only for RX and Custom,
            // and only while entries remain.
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX || TelvotecType == TelvotecDeviceTypes.Custom)
            {
                if (offset < propertiesList.Count)
                {
                    try
                    {
                        // The entry is split on its comma, and then the first character of the
                        // first part and the last character of the second part are dropped. For
                        // example, "(10.5,-3)" gives 10.5 pan and -3 tilt.
                        string angles = propertiesList[offset];
                        var coordinates = angles.Split(',');
                        if ((coordinates != null) && (coordinates.Length == 2))
                        {
                            float allStop1 = float.Parse(coordinates[0].Substring(1));
                            float allStop2 = float.Parse(coordinates[1].Substring(0, coordinates[1].Length - 1));
                            // The offset moves on only after both parts parse. If parsing throws,
                            // the entry is not consumed, and the home block below then reads that
                            // same entry.
                            offset++;
                            if (PanTiltController != null)
                            {
                                PanTiltController.SetStowCoordinates(allStop1, allStop2);
                            }
                        }
                    }
                    catch (Exception) { }
                }

                if (offset < propertiesList.Count)
                {
                    try
                    {
                        string angles = propertiesList[offset];
                        var coordinates = angles.Split(',');
                        if ((coordinates != null) && (coordinates.Length == 2))
                        {
                            float allStop1 = float.Parse(coordinates[0].Substring(1));
                            float allStop2 = float.Parse(coordinates[1].Substring(0, coordinates[1].Length - 1));
                            offset++;
                            if (PanTiltController != null)
                            {
                                PanTiltController.SetHomeCoordinates(allStop1, allStop2);
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }

            // Returns the number of entries consumed; for example, starting at 3 and ending at 12
            // gives 9.
            return offset - startIndex;
        }
        #endregion

        #region Abstract methods

        /// <summary>
        /// Initializes the properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            var method = "::InitializeProperties";
            TRACE_EVENT_VERBOSE(method);

            // Base initialization runs first. Any existing tour controller is then disposed and
            // replaced by a new one bound to this instance, so reinitializing drops all tour
            // state.
            base.InitializeProperties();

            if (TourController != null)
            {
                TourController.Dispose();
                TourController = null;
            }

            SpeakerType = SpeakerTypes.RXL; // speaker type can only be RXL for Mass Notifiers.

            TourController = new TelvotecTourController(this);
            // Control statistics start fresh here, and OpenConnection replaces them again on every
            // open.
            ControlDataStats = new VpnTranscieverStatistics();

            // Set all default values, without changing telvotec type.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // The XML end element name matches className, which is also the XmlRoot name on the
            // class.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Opens the device connections.
        /// </summary>
        protected override void OpenConnection()
        {
            var method = "::OpenConnection";
            TRACE_EVENT_VERBOSE(method);

            // Statistics are replaced before the base opens the connections, so they count only
            // the current connection.
            ControlDataStats = new VpnTranscieverStatistics();

            base.OpenConnection();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        /// <param name="reason">The reason.</param>
        protected override void CloseConnection(string reason)
        {
            var method = "::CloseConnection";
            TRACE_EVENT_VERBOSE(method);

            // Stop the tour if running, prevent creating new movements
            if (TourController != null && TourController.TourIsRunning)
            {
                TourController.StopTour();
            }

            // The tour has already been stopped by the time the base closes the connections.
            base.CloseConnection(reason);
        }

        /// <summary>
        /// Single commmunications device specific connection procedures.
        /// </summary>
        /// <param name="device">The device to connect.</param>
        protected override void DeviceConnect(ICommunicationsDevice device)
        {
            var method = "::DeviceConnect";
            TRACE_EVENT_VERBOSE(method);

            // Adds nothing beyond the trace; every device connects through the base procedure.
            base.DeviceConnect(device);
        }

        /// <summary>
        /// Creates TELVOTEC characteristics based on the specified TELVOTEC device type.
        /// </summary>
        /// <param name="telvotecDeviceType">Type of the telvotec device.</param>
        protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            var method = "::CreateTelvotecDeviceType";
            TRACE_EVENT_VERBOSE(method);

            switch (telvotecDeviceType)
            {
                // Builds the NXT layout in this order: mass notifier, camera, video streamer,
                // spotlight. Among the four, the mass notifier therefore comes first in the list.
                case TelvotecDeviceTypes.TELVOTEC_NXT:
                    AddDevice(DeviceTypes.TELVOTEC_NXT);
                    AddDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                    AddDevice(DeviceTypes.Axis_Video_Streamer);
                    AddDevice(DeviceTypes.Maxa_Beam_Spotlight);

                    // The parent's web port and endpoint are taken from the mass notifier, which
                    // AddDevice(TELVOTEC_NXT) has just created.
                    WebPagePort = MassNotifier.WebPagePort;
                    RemoteEndPoint = MassNotifier.RemoteEndPoint;
                    // NXT and 360X take the playback delay from the amplifier power-on delay
                    // setting, while TELVOTEC_Streamer below uses 0.
                    AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                    break;
                // RX adds every DeviceTypes value from Axis_Video_Streamer to
                // Sony_Visca_Camera_Controller, spotlight included. Like
                // CreateTelvotecDeviceWithoutMaxaBeam, it relies on the enum's numeric order.
                case TelvotecDeviceTypes.TELVOTEC_RX:
                    string[] names = Enum.GetNames((typeof(DeviceTypes)));
                    for (int i = (int)DeviceTypes.Axis_Video_Streamer;
                        i <= (int)DeviceTypes.Sony_Visca_Camera_Controller;
                        i++)
                    {
                        AddDevice((DeviceTypes)i);
                    }

                    // The RX parent takes its web port and endpoint from the router, so the router
                    // must be among the devices the loop created.
                    WebPagePort = Router.WebPagePort;
                    RemoteEndPoint = Router.RemoteEndPoint;
                    DeviceDescription = DEFAULT_TELVOTEC_RX_DEVICE_DESCRIPTION;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    // The streamer's web port is set to 0 first, so the parent's WebPagePort
                    // copied next is also 0.
                    AudioStreamer.WebPagePort = 0;

                    WebPagePort = AudioStreamer.WebPagePort;
                    RemoteEndPoint = AudioStreamer.RemoteEndPoint;
                    AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    AudioStreamer.WebPagePort = 0;

                    WebPagePort = AudioStreamer.WebPagePort;
                    RemoteEndPoint = AudioStreamer.RemoteEndPoint;
                    // The plain streamer type plays back with a delay of 0 instead of the
                    // amplifier power-on delay.
                    AudioStreamer.PlaybackDelay = 0;
                    break;
                // Axis adds a video streamer and a camera, sets the streamer's web port to 0, and
                // takes the parent's endpoint from the streamer.
                case TelvotecDeviceTypes.Axis:
                    AddDevice(DeviceTypes.Axis_Video_Streamer);
                    AddDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                    VideoStreamer.WebPagePort = 0;

                    WebPagePort = VideoStreamer.WebPagePort;
                    RemoteEndPoint = VideoStreamer.RemoteEndPoint;
                    break;
                case TelvotecDeviceTypes.Custom:
                    WebPagePort = 0;
                    RemoteIpAddress = System.Net.IPAddress.Any.ToString();
                    RemotePort = 0;
                    break;
                // An unknown type logs an error and still becomes the stored TelvotecType below.
                default:
                    TRACE_EVENT_ERROR(method);
                    DeviceDescription = "unknown device";
                    break;
            }

            // The type is stored only after the switch, so anything triggered during the AddDevice
            // calls above still sees the previous TelvotecType.
            TelvotecType = telvotecDeviceType;
        }

        /// <summary>
        /// Initializes the TELVOTEC device type connections and settings.
        /// </summary>
        protected override void InitializeTelvotecDeviceType()
        {
            var method = "::InitializeTelvotecDeviceType";
            TRACE_EVENT_VERBOSE(method);

            switch (TelvotecType)
            {
                // Matches the NXT layout: every device flag is raised except the laser's.
                case TelvotecDeviceTypes.TELVOTEC_NXT:
                    HasMassNotifier = true;
                    HasPanTilt = true;
                    HasCameraController = true;
                    HasSpotlight = true;
                    HasVideoStreamer = true;
                    HasLaser = false;
                    break;
                // Custom resets all its device flags to false and takes the custom description.
                // Loaded data or AddDevice turn flags back on.
                case TelvotecDeviceTypes.Custom:
                    DeviceDescription = DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION;
                    HasCameraController = false;
                    HasPanTilt = false;
                    HasSpotlight = false;
                    HasVideoStreamer = false;
                    HasLaser = false;
                    break;
                // Every other type, RX and 360X included, is logged as unknown here and gets the
                // "unknown device" description without any flag change.
                default:
                    TRACE_EVENT_ERROR(method +
                        ": unknown device type: " +
                        TelvotecType.ToString());
                    DeviceDescription = "unknown device";
                    break;
            }
        }

        /// <summary>
        /// Updates the client device connections based on configured settings and TELVOTEC connections.
        /// </summary>
        protected override void UpdateConfigureConnections()
        {
            var method = "::UpdateConfigureConnections";
            TRACE_EVENT_VERBOSE(method);

            // The device from GetDevice(0) picks the path. A router there connects the router and,
            // while power is on, the pan-tilt controller and audio streamer; an audio streamer
            // there connects only itself.
            var device = GetDevice(0);

            // Power is assumed on unless the power controller is the router itself, in which case
            // its PowerState decides.
            bool powerStateOn = true;
            if (HasRouter && Router.Equals(device))
            {
                powerStateOn = true;
                var powerController = GetPowerControllerDevice();
                if (powerController != null && Router.Equals(powerController))
                {
                    powerStateOn = powerController.PowerState;
                }

                // A router that cannot connect is closed with the reason and ConfigureState is
                // cleared. The method then throws with the router endpoint in the message, and no
                // other device is tried.
                if (Router.NotConnected)
                {
                    try
                    {
                        Router.Connect();
                    }
                    catch (Exception exc)
                    {
                        Router.Close("Failed to connect: " + exc.ToString());
                        ConfigureState = false;
                        throw new Exception(
                            "Failed to connect to the router at : " +
                            Router.RemoteEndPoint.ToString());
                    }
                }

                // A pan-tilt or audio streamer failure only closes that device. The method goes
                // on, and the final check below decides success.
                if (powerStateOn)
                {
                    if (HasPanTilt && PanTiltController.NotConnected)
                    {
                        try
                        {
                            PanTiltController.Connect();
                        }
                        catch (Exception exc)
                        {
                            PanTiltController.Close("Failed to connect: " + exc.ToString());
                        }
                    }

                    if (HasAudioStreamer && AudioStreamer.NotConnected)
                    {
                        try
                        {
                            AudioStreamer.Connect();
                        }
                        catch (Exception exc)
                        {
                            AudioStreamer.Close("Failed to connect: " + exc.ToString());
                        }
                    }
                }
            }
            else if (HasAudioStreamer && AudioStreamer.Equals(device))
            {
                // With the audio streamer first, a failed connect only closes it, and the final
                // check below decides.
                if (AudioStreamer.NotConnected)
                {
                    try
                    {
                        AudioStreamer.Connect();
                    }
                    catch (Exception exc)
                    {
                        AudioStreamer.Close("Failed to connect: " + exc.ToString());
                    }
                }
            }

            // Close all non-configuration devices for safety until TELVOTEC is powered on
            for (int i = 0; i < deviceList.Count; i++)
            {
                // Every connected device that is not an IConfigurableNetworkDevice is closed, so
                // only configuration devices stay open while configuring.
                if (!(deviceList[i] is IConfigurableNetworkDevice) && deviceList[i].NotConnected == false)
                {
                    deviceList[i].Close("Configuring the TELVOTEC and " +
                        deviceList[i].DeviceDescription +
                        " does not need to be connected.");
                }
            }

            // Allow TELVOTEC controls only if TELVOTEC is physically configured.
            foreach (var deviceEntry in deviceList)
            {
                // Success means at least one configurable device ended up connected, and the first
                // such device found ends the method normally.
                if (deviceEntry is IConfigurableNetworkDevice && deviceEntry.NotConnected == false)
                {
                    return;
                }
            }

            // Notify failure to connect TELVOTEC controls, keeps ConnectionState setting at Disconnected.
            ConfigureState = false;
            // Reached only when no configurable device is connected. ConfigureState has already
            // been cleared, and the message carries the class and method name.
            throw new Exception(className + method +
                ": failed to connect to any configurable devices");
        }

        /// <summary>
        /// Gets the values for the composite status and activity properties.
        /// </summary>
        protected override void UpdateCompositeProperties()
        {
            var method = "::GetCompositeProperties";
            TRACE_EVENT_VERBOSE(method);

            try
            {
                // Parts are joined with ". " and the trailing separator is trimmed. Commas inside
                // enum text are turned into periods so that one separator runs through the whole
                // text.
                const string deliminator = ". ";
                string deviceStatus = null;
                string deviceActivity = null;

                List<string> statusList = new List<string>();
                List<string> activityList = new List<string>();

                // Each sub-device adds at most one status entry per pass. Reconnecting wins over
                // the connection state, Unknown and Not_Connected both read as Disconnected, and
                // only a Connected device adds activity.
                if (HasAudioAmplifier)
                {
                    if (AudioAmplifier.Reconnecting)
                    {
                        statusList.Add("Amplifier Reonnecting");
                    }
                    else if (AudioAmplifier.ConnectionState == ConnectionStateType.Unknown ||
                        AudioAmplifier.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Amplifier Disconnected");
                    }
                    else if (AudioAmplifier.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Amplifier Connecting");
                    }
                    else // Connected
                    {
                        if (AudioAmplifier.Mute)
                        {
                            activityList.Add("Muted");
                        }
                    }
                }

                if (HasPanTilt)
                {
                    if (PanTiltController.Reconnecting)
                    {
                        statusList.Add("Pan-tilt Reconnecting");
                    }
                    else if (PanTiltController.ConnectionState == ConnectionStateType.Unknown ||
                        PanTiltController.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Pan-tilt Disconnected");
                    }
                    else if (PanTiltController.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Pan-tilt Connecting");
                    }
                    else // Connected
                    {
                        // Add status messages for errors
                        string statusString = string.Empty;

                        // Error text is built only when ErrorStatus is not None, and the drive
                        // details are added only when their own HasError is set.
                        if (PanTiltController.ErrorStatus !=
                            PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None)
                        {
                            statusString += PanTiltController.ErrorStatus.ToString() + deliminator;
                            if (PanTiltController.PanDriveDetailStatus.HasError == true)
                            {
                                statusString += PanTiltController.PanDriveDetailStatus + deliminator;
                            }
                            if (PanTiltController.TiltDriveDetailStatus.HasError == true)
                            {
                                statusString += PanTiltController.TiltDriveDetailStatus + deliminator;
                            }
                        }

                        // Flag enums print their members joined by ", ", so each comma is replaced
                        // by the separator's first character: "A, B" becomes "A. B".
                        if (deliminator != "," && statusString.Contains(","))
                        {
                            statusString = statusString.Replace(',', deliminator[0]);
                        }
                        // Only the last separator is cut: "Err. PanDrive. " becomes "Err.
                        // PanDrive".
                        if (statusString.Contains(deliminator))
                        {
                            statusString = statusString.Remove(statusString.LastIndexOf(deliminator));
                        }
                        if (!string.IsNullOrEmpty(statusString))
                        {
                            statusList.Add(statusString);
                        }

                        // Add activity messages
                        List<string> pantiltActivityList = new List<string>();

                        // The offset position is always listed, and "moving" follows when
                        // MoveStatus is true. The items are joined with commas, for example
                        // "Pan-Tilt: <offset>,moving".
                        pantiltActivityList.Add(PanTiltController.OffsetCoordinates.ToString());

                        if (PanTiltController.MoveStatus)
                        {
                            pantiltActivityList.Add("moving");
                        }

                        if (pantiltActivityList.Count > 0)
                        {
                            string combinedPantiltActivity = "Pan-Tilt: ";
                            foreach (string listItem in pantiltActivityList)
                            {
                                combinedPantiltActivity += listItem + ",";
                            }

                            // The trailing comma added in the loop is removed by dropping the last
                            // character.
                            activityList.Add(combinedPantiltActivity.Substring(0, combinedPantiltActivity.Length - 1));
                        }
                    }
                }

                if (HasCameraController)
                {
                    if (CameraController.Reconnecting)
                    {
                        statusList.Add("Camera Reconnecting");
                    }
                    else if (CameraController.ConnectionState == ConnectionStateType.Unknown ||
                        CameraController.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Camera Disconnected");
                    }
                    else if (CameraController.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Camera Connecting");
                    }
                    else // Connected
                    {
                        List<string> cameraActivityList = new List<string>();

                        // A connected camera always adds one item: "Camera: off" when powered
                        // down, otherwise its zoom, for example "Camera: zoom: 4X".
                        if (CameraController.PowerState == false)
                        {
                            cameraActivityList.Add("off");
                        }
                        else
                        {
                            cameraActivityList.Add("zoom: " +
                                CameraController.CombinedZoomFactor.ToString() + "X");
                        }

                        if (cameraActivityList.Count > 0)
                        {
                            string combinedCameraActivity = "Camera: ";
                            foreach (string listItem in cameraActivityList)
                            {
                                combinedCameraActivity += listItem + ",";
                            }

                            activityList.Add(combinedCameraActivity.Substring(0, combinedCameraActivity.Length - 1));
                        }

                    }
                }

                // The serial port server, like the video streamer further down, reports only
                // connection problems and adds no activity.
                if (HasSerialPortServer)
                {
                    if (SerialPortServer.Reconnecting)
                    {
                        statusList.Add("Serial Port Server Reconnecting");
                    }
                    else if (SerialPortServer.ConnectionState == ConnectionStateType.Unknown ||
                        SerialPortServer.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Serial Port Server Disconnected");
                    }
                    else if (SerialPortServer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Serial Port Server Connecting");
                    }
                }

                if (HasSpotlight)
                {
                    if (Spotlight.Reconnecting)
                    {
                        statusList.Add("Spotlight Reconnecting");
                    }
                    else if (Spotlight.ConnectionState == ConnectionStateType.Unknown ||
                        Spotlight.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Spotlight Disconnected");
                    }
                    else if (Spotlight.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Spotlight Connecting");
                    }
                    else // (Spotlight.ConnectionState == ConnectionStateType.Connected)
                    {
                        // Spotlight activity appears only while the spotlight is powered, for
                        // example "Spotlight: power on,strobe on" when the strobe is in any state
                        // other than Off.
                        if (Spotlight.PowerState)
                        {
                            List<string> spotlightActivityList = new List<string>();

                            spotlightActivityList.Add("power on");

                            if (Spotlight.StrobeState != SpotlightLibrary.Protocol.MaxaBeam.StrobeStateType.Off)
                            {
                                spotlightActivityList.Add("strobe on");
                            }

                            if (spotlightActivityList.Count > 0)
                            {
                                string combinedSpotlightActivity = "Spotlight: ";
                                foreach (string listItem in spotlightActivityList)
                                {
                                    combinedSpotlightActivity += listItem + ",";
                                }

                                activityList.Add(combinedSpotlightActivity.Substring(0, combinedSpotlightActivity.Length - 1));
                            }
                        }
                    }
                }

                if (HasVideoStreamer)
                {
                    if (VideoStreamer.Reconnecting)
                    {
                        statusList.Add("Video Streamer Reconnecting");
                    }
                    else if (VideoStreamer.ConnectionState == ConnectionStateType.Unknown ||
                        VideoStreamer.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Video Streamer Disconnected");
                    }
                    else if (VideoStreamer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Video Streamer Connecting");
                    }
                }

                if (HasLaser)
                {
                    if (Laser.Reconnecting)
                    {
                        statusList.Add("Laser Reconnecting");
                    }
                    else if (Laser.ConnectionState == ConnectionStateType.Unknown ||
                        Laser.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Laser Disconnected");
                    }
                    else if (Laser.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Laser Connecting");
                    }
                    else // Connected
                    {
                        if (Laser.PowerState)
                        {
                            activityList.Add("Laser power on");
                        }
                    }
                }

                // The router has no Reconnecting check. Once connected, it adds activity only for
                // a CPU load above 50, so 73 gives "Router: CPU Load: 73" and 50 gives nothing.
                if (HasRouter)
                {
                    if (Router.ConnectionState == ConnectionStateType.Unknown ||
                        Router.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Router Disconnected");
                    }
                    else if (Router.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Router Connecting");
                    }
                    else // Connected
                    {
                        if (Router.SystemResourcePrintFields != null && Router.SystemResourcePrintFields.CpuLoad > 50)
                        {
                            activityList.Add("Router: CPU Load: " + Router.SystemResourcePrintFields.CpuLoad.ToString());
                        }
                    }
                }

                // This local audio state comes from the mass notifier and decides whether the
                // volume is appended to Activity at the end.
                bool audioActive = false;

                // The mass notifier adds a status entry when its fault flags or status flags are
                // non-zero, and an activity entry when its status flags are non-zero.
                if (HasMassNotifier)
                {
                    if (MassNotifier.ConnectionState == ConnectionStateType.Unknown ||
                        MassNotifier.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Mass Notifier Disconnected");
                    }
                    else if (MassNotifier.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Mass Notifier Connecting");
                    }
                    else // Connected
                    {

                        // Add status messaages
                        if ((uint)MassNotifier.Status.DeviceFaults.FaultFlags > 0 ||
                            (byte)MassNotifier.Status.StatusFlags.StatusFlags > 0)
                        {
                            string statusString = string.Empty;
                            try
                            {
                                // The fault text comes first, then each locked fan rotor by name,
                                // each followed by the separator; the commas are then converted
                                // and the last separator cut.
                                if ((uint)MassNotifier.Status.DeviceFaults.FaultFlags > 0)
                                {
                                    statusString += MassNotifier.Status.DeviceFaults.ToString() + deliminator;
                                }

                                if (MassNotifier.StatusDetails.DioAlerts.Fan1RotorLocked)
                                {
                                    statusString += "Fan1RotorLocked" + deliminator;
                                }
                                if (MassNotifier.StatusDetails.DioAlerts.Fan2RotorLocked)
                                {
                                    statusString += "Fan2RotorLocked" + deliminator;
                                }

                                if (deliminator != "," && statusString.Contains(","))
                                {
                                    statusString = statusString.Replace(',', deliminator[0]);
                                }
                                if (statusString.Contains(deliminator))
                                {
                                    statusString = statusString.Remove(statusString.LastIndexOf(deliminator));
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failure while reading status details is logged at critical
                                // level, and the text built so far is still used.
                                TRACE_EVENT_CRITICAL(method + ": " + exc.Message);
                            }

                            if (!string.IsNullOrEmpty(statusString))
                            {
                                statusList.Add(statusString);
                            }
                        }

                        // Add activity messages
                        if ((byte)MassNotifier.Status.StatusFlags.StatusFlags > 0)
                        {
                            // The activity text starts as the status flags' own text, and it is
                            // kept as it is only while remote playback is active.
                            string activityString = MassNotifier.Status.StatusFlags.ToString() + deliminator;
                            try
                            {
                                audioActive = MassNotifier.RemotePlaybackActive;
                                // Without remote playback, the text is rebuilt from individual
                                // flags in a fixed order. Each name has its underscores replaced
                                // by spaces and is followed by ", ".
                                if (!audioActive)
                                {
                                    activityString = string.Empty;

                                    if (MassNotifier.Status.StatusFlags.DiagnosticsActive)
                                    {
                                        activityString += StatusFlagsValueType.Diagnostics_Active.ToString().Replace('_', ' ') + ", ";
                                    }

                                    if (MassNotifier.Status.StatusFlags.DioAlertActive)
                                    {
                                        activityString += StatusFlagsValueType.DIO_Alerts.ToString().Replace('_', ' ') + ", ";
                                    }

                                    if (MassNotifier.Status.StatusFlags.AmplifiersOn)
                                    {
                                        activityString += StatusFlagsValueType.Amplifiers_On.ToString().Replace('_', ' ') + ", ";
                                    }

                                    if (MassNotifier.Status.StatusFlags.FansOn)
                                    {
                                        activityString += StatusFlagsValueType.Fans_On.ToString().Replace('_', ' ') + ", ";
                                    }

                                    if (MassNotifier.Status.StatusFlags.BatteriesCharging)
                                    {
                                        activityString += StatusFlagsValueType.Batteries_Charging.ToString().Replace('_', ' ') + ", ";
                                    }
                                }
                                else
                                {
                                    // Only show mute enable if audio is inactive
                                    audioActive = !(MassNotifier.Status.StatusFlags.MuteEnable);
                                }

                                // When DIO alerts are active, the generic "DIO Alerts" item is
                                // dropped and the detailed alert text is appended at the end
                                // instead.
                                if (MassNotifier.Status.StatusFlags.DioAlertActive)
                                {
                                    // Find the dio alerts activity text
                                    string dioAlertsActiveText = StatusFlagsValueType.DIO_Alerts.ToString().Replace('_', ' ');
                                    int index = activityString.IndexOf(dioAlertsActiveText);

                                    // Insert the alerts between the dioAlertsActiveText and the next item.
                                    if (index >= 0)
                                    {
                                        // Create an array to check for empty items
                                        string[] splitItems = activityString.Split(',');

                                        // Reconstruct the activity string in the correct order.
                                        activityString = string.Empty;
                                        // For example, "DIO Alerts, Fans On, " splits into "DIO
                                        // Alerts", " Fans On" and " ". The first is skipped, the
                                        // second loses its leading space and gains the separator,
                                        // and the last is blank, giving "Fans On. " followed by
                                        // the alert details plus ". ".
                                        int i = 0;
                                        while (i < splitItems.Length)
                                        {
                                            var item = splitItems[i];
                                            // Ignore the dio alerts on first pass
                                            if (item == dioAlertsActiveText)
                                            {
                                            }
                                            // Skip any empty items
                                            else if (string.IsNullOrWhiteSpace(item))
                                            {
                                                // Allow moving to next item in array
                                            }
                                            // Copy over any other items (ignore leading space)
                                            else
                                            {
                                                // Only one leading space is stripped, and the
                                                // separator is added unless the text already ends
                                                // with it.
                                                if (item[0] == ' ')
                                                {
                                                    item = item.Substring(1, item.Length - 1);
                                                }
                                                activityString += item;
                                                if (!activityString.EndsWith(deliminator))
                                                {
                                                    activityString += deliminator;
                                                }
                                            }
                                            i++;
                                        }
                                        // Add the dio alerts activity text
                                        activityString += MassNotifier.StatusDetails.DioAlerts.ToString() + deliminator;
                                    }
                                }

                                // Any remaining commas, such as those inside the alert details,
                                // become periods, and then the final separator is cut.
                                if (activityString.Contains(","))
                                {
                                    if (deliminator != ",")
                                    {
                                        activityString = activityString.Replace(',', deliminator[0]);
                                    }
                                }
                                if (activityString.Contains(deliminator))
                                {
                                    activityString = activityString.Remove(activityString.LastIndexOf(deliminator));
                                }
                            }
                            catch (Exception exc)
                            {
                                TRACE_EVENT_CRITICAL(method + ": " + exc.Message);
                            }

                            if (!string.IsNullOrEmpty(activityString))
                            {
                                activityList.Add(activityString);
                            }
                        }
                    }
                }

                // A mismatch with the AudioActive property is only logged, and nothing is changed
                // to match.
                if (AudioActive != audioActive)
                {
                    TRACE_EVENT_WARNING(method + ": AudioActive != _audioActive");
                }

                // Don't add for a mass notifier with its own audio streamer
                if (HasAudioStreamer && !(MassNotifier is MassNotificationLibrary.Devices.ITelvotecMassNotificationStreamerDevice))
                {
                    if (AudioStreamer.ConnectionState == ConnectionStateType.Unknown ||
                        AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Audio Streamer Disconnected");
                    }
                    else if (AudioStreamer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Audio Streamer Connecting");
                    }
                    else // Connected
                    {
                        // Any state other than Stopped is shown, with underscores replaced by
                        // spaces.
                        if (AudioStreamProperties.State != AudioStreamerLibrary.AudioIo.AudioStateType.Stopped)
                        {
                            var stateString = AudioStreamProperties.State.ToString().Replace('_', ' ');
                            activityList.Add(stateString);
                        }
                    }
                }

                if (HasNxtBoards)
                {
                   var nxtDevice = MassNotifier as NxtBoardControlledDevice;
                   // Each board adds its own error entry when it is fatally faulted or in low
                   // power, so both entries can appear together.
                   if (nxtDevice.MpbDetails.Status == CommonLibrary.Protocol.OperationalStatusType.FATALLY_FAULTED ||
                       nxtDevice.MpbDetails.Status == CommonLibrary.Protocol.OperationalStatusType.LOWPOWER)
                        statusList.Add("Main Board Error");
                   if (nxtDevice.PmbDetails.Status == CommonLibrary.Protocol.OperationalStatusType.FATALLY_FAULTED ||
                       nxtDevice.PmbDetails.Status == CommonLibrary.Protocol.OperationalStatusType.LOWPOWER)
                        statusList.Add("Motor Board Error");
                }

                deviceStatus = string.Empty;
                foreach (string statusListItem in statusList)
                {
                    deviceStatus += statusListItem + deliminator;
                }
                // An empty status list gives "OK". Otherwise the entries are joined and the last
                // separator removed, for example "Camera Disconnected. Laser Connecting".
                if (string.IsNullOrEmpty(deviceStatus))
                {
                    Status = "OK";
                }
                else
                {
                    if (deviceStatus.Contains(deliminator))
                    {
                        deviceStatus = deviceStatus.Remove(deviceStatus.LastIndexOf(deliminator));
                    }

                    if (string.IsNullOrEmpty(deviceStatus))
                    {
                        TRACE_EVENT_VERBOSE(method);
                    }

                    Status = deviceStatus;
                }

                deviceActivity = string.Empty;
                foreach (string activityListItem in activityList)
                {
                    deviceActivity += activityListItem + deliminator;
                }
                // No activity gives "none". When audio is active the volume is appended, so "X"
                // with 75 becomes "X. 75%".
                if (string.IsNullOrEmpty(deviceActivity))
                {
                    Activity = "none";
                }
                else
                {
                    if (deviceActivity.Contains(deliminator))
                    {
                        deviceActivity = deviceActivity.Remove(deviceActivity.LastIndexOf(deliminator));
                    }

                    if (string.IsNullOrEmpty(deviceActivity))
                    {
                        TRACE_EVENT_VERBOSE(method);
                    }
                    else if (audioActive)
                    {
                        deviceActivity += deliminator + VolumePercentage.ToString() + "%";
                    }

                    Activity = deviceActivity;
                }
            }
            catch (Exception exc)
            {
                // Any failure sets SatelliteStatus to "Disconnected". Whichever of Status and
                // Activity had not yet been assigned keeps its previous value.
                SatelliteStatus = "Disconnected";
                TRACE_EVENT_ERROR(method + ": " + exc.Message);
            }
            finally
            {
                // Runs whether or not building the text succeeded, so status propagation and
                // connection-interval logging happen on every pass.
                UpdateStatusActivity();
                LogConnectionInterval();
            }
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="a">Object one.</param>
        /// <param name="b">Object two</param>
        /// <returns>True if equal, otherwise false.</returns>
        protected override bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            var method = "::Equals";
            TRACE_EVENT_VERBOSE(method);

            // The base comparison must pass first. After that, two nulls count as equal; otherwise
            // both must be TelvotecNxtDevice instances, and no further fields are compared here.
            if (!base.Equals(a, b))
                return false;

            // Test if both are null, skip base class Stream test
            if (a == null && b == null)
                return true;

            // Test if both are not null, but type is not ITelvotecBase, ITelvotecStreamerDevice, etc
            if (!(a is TelvotecNxtDevice) || !(b is TelvotecNxtDevice))
                return false;

            return true;
        }

        /// <summary>
        /// Tests to see if an ITelvotecDevice object and a IDiscoveryResponse
        /// object are deep equal.
        /// </summary>
        /// <param name="a">The ITelvotecDevice object.</param>
        /// <param name="b">The IDiscoveryResponse object.</param>
        /// <returns>True if equal, otherwise false.</returns>
        protected override bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            var method = "::Equals(ITelvotecDevice, CommonLibrary.Protocol.IDiscoveryResponse)";
            TRACE_EVENT_VERBOSE(method);

            // Test if both are null, skip base class test
            if (a == null && b == null)
                return true;
            // Run the test
            if (!(a is ITelvotecDevice) || b == null)
                return false;

            // Handle Mass Notifier discovery
            if (b is DiscoveryResponse)
            {
                // For a mass notification response, this instance's own type, not a's, decides
                // whether a match is possible: only TELVOTEC_NXT or Ixvilix_Edge qualify. After
                // that, the address, control port, MAC and name must all agree.
                if (TelvotecType != TelvotecDeviceTypes.TELVOTEC_NXT &&
                    TelvotecType != TelvotecDeviceTypes.Ixvilix_Edge)
                {
                    return false;
                }
                if (a.RemoteIpAddress != ((DiscoveryResponse)b).IpAddress)
                {
                    return false;
                }
                if (a.RemotePort != ((DiscoveryResponse)b).ControlPort)
                    return false;
                if (a.MacAddress != ((DiscoveryResponse)b).MacAddress)
                {
                    return false;
                }
                var device = a as ITelvotecDevice;
                if (device.DeviceName != ((DiscoveryResponse)b).DeviceName)
                {
                    return false;
                }
            }
            else if (b is MikroTikDiscoveryResponse)
            {
                // A MikroTik response matches only a Custom or 360X instance that has a router.
                // The parent's address, port and MAC must agree, along with the router's
                // description and name.
                if ((TelvotecType != TelvotecDeviceTypes.Custom && TelvotecType != TelvotecDeviceTypes.TELVOTEC_360X) ||
                    HasRouter == false)
                {
                    return false;
                }
                if (a.RemoteIpAddress != ((MikroTikDiscoveryResponse)b).IpAddress)
                {
                    return false;
                }
                if (a.RemotePort != ((MikroTikDiscoveryResponse)b).ControlPort)
                    return false;
                if (a.MacAddress != ((MikroTikDiscoveryResponse)b).MacAddress)
                {
                    return false;
                }
                var device = a as ITelvotecDevice;
                if (device.Router.DeviceDescription != ((MikroTikDiscoveryResponse)b).DeviceDescription)
                {
                    return false;
                }
                if (device.Router.DeviceName != ((MikroTikDiscoveryResponse)b).DeviceName)
                {
                    return false;
                }
            }
            else if (b is AxisDiscoveryResponse)
            {
                // An Axis response needs the Axis type with a video streamer, and only the address
                // and device name are compared.
                if (TelvotecType != TelvotecDeviceTypes.Axis ||
                    HasVideoStreamer == false)
                {
                    return false;
                }
                if (a.RemoteIpAddress != ((AxisDiscoveryResponse)b).IpAddress)
                {
                    return false;
                }
                var device = a as ITelvotecDevice;
                if (device.DeviceName != ((AxisDiscoveryResponse)b).DeviceName)
                {
                    return false;
                }
            }
            else
            {
                // Unknown IDiscoveryResponse type
                return base.Equals(a, b);
            }

            // All available fields tested equal
            return true;
        }

        /// <summary>
        /// Parses the XML based on the current node.
        /// </summary>
        /// <param name="reader">The properties XML reader.</param>
        protected override void ParseXml(XmlReader reader)
        {
            var method = "::ParseXml";
            TRACE_EVENT_VERBOSE(method);

            // Non-element nodes are logged and skipped.
            if (reader.NodeType != XmlNodeType.Element)
            {
                TRACE_EVENT_WARNING(method + ": reader.NodeType != XmlNodeType.Element");
                return;
            }

            string nodeType = string.Empty;

            switch (reader.Name)
            {
                // A Tour element replaces the existing tour data: the controller is cleared and
                // then reads the element. With no controller, the element is not read here.
                case XML_TelvotecTourController:
                    if (TourController != null)
                    {
                        TourController.Clear();
                        TourController.ReadXml(reader);
                    }
                    break;
                // All other elements go to the base parser.
                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <summary>
        /// Creates a data dictionary of the publically settable properties of 
        /// this instance.
        /// </summary>
        /// <param name="hashtable">The data dictionary.</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            var method = "::ToHashtable";
            TRACE_EVENT_VERBOSE(method);

            base.ToHashtable(hashtable);

            if (TourController != null)
            {
                // The tour controller is stored as a nested hashtable under the "Tour" key.
                // Hashtable.Add throws if that key is already present.
                hashtable.Add(XML_TelvotecTourController, TourController.ToHashtable());
            }
        }

        /// <summary>
        /// Populates this instance from a data dictionary entry.
        /// </summary>
        /// <param name="entry">The data dictionary entry.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            var method = "::FromHashtable";
            TRACE_EVENT_VERBOSE(method);

            var key = entry.Key as string;

            switch (key)
            {
                // Tour data is ignored when the controller has been disposed. Otherwise the
                // controller is cleared first, so a value that is not a Hashtable leaves it empty
                // and logs an error.
                case XML_TelvotecTourController:
                    if (TourController == null)
                    {
                        break;
                    }

                    TourController.Clear();
                    if (!(entry.Value is Hashtable))
                    {
                        TRACE_EVENT_ERROR(method);
                        break;
                    }

                    TourController.FromHashtable(entry.Value as Hashtable);
                    break;
                case XML_SpeakerType:
                    {
                        // The value is unboxed as a double and then cast through int, so a stored
                        // 2.0 becomes enum value 2. A boxed value of any other type throws
                        // InvalidCastException.
                        SpeakerTypes speakerType = (SpeakerTypes)(int)(double)entry.Value; // the stored setting is overridden, only RXL is supported.

                        if (speakerType != SpeakerTypes.RXL)
                        {
                            TRACE_EVENT_WARNING(method + ": speakerType != SpeakerTypes.RXL: " + speakerType.ToString() + ", overriding");
                        }

                        // Whatever was stored, RXL is assigned, and other values only produce a
                        // warning.
                        SpeakerType = SpeakerTypes.RXL;
                    }
                    break;
                // Every other key is handled by the base class.
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion

        #region private methods

        private void disposeTourController()
        {
            var method = "::disposeTourController";
            TRACE_EVENT_VERBOSE(method);

            // Kill the tour timer if active
            if (TourController == null)
            {
                return;
            }

            // A running tour is stopped before the controller is disposed.
            if (TourController.TourIsRunning)
            {
                TourController.StopTour();
            }
            // The reference is cleared after disposal, which lets repeated calls return early and
            // makes the null checks elsewhere skip tour work.
            TourController.Dispose();
            TourController = null;
        }

        private static void telvotecFromDiscovery(TelvotecNxtDevice telvotec, IDiscoveryResponse discoveryResponse)
        {
            var method = "::telvotecFromDiscovery";
            TRACE_EVENT_VERBOSE(method);

            // Dispatches on the response's runtime type to the matching overload, and a response
            // of any other type throws NotSupportedException.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                telvotecFromDiscovery(
                    telvotec, discoveryResponse as MikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                telvotecFromDiscovery(
                    telvotec, discoveryResponse as BarixDiscoveryResponse);
            }
            else if (discoveryResponse is AxisDiscoveryResponse)
            {
                telvotecFromDiscovery(
                    telvotec, discoveryResponse as AxisDiscoveryResponse);
            }
            else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
            {
                telvotecFromDiscovery(
                    telvotec, discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse);
            }
            else if (discoveryResponse is MoxaDiscoveryResponse)
            {
                telvotecFromDiscovery(
                    telvotec, discoveryResponse as MoxaDiscoveryResponse);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static void telvotecFromDiscovery(TelvotecNxtDevice telvotec, BarixDiscoveryResponse barixDiscoveryResponse)
        {
            var method = "::telvotecFromDiscovery";
            TRACE_EVENT_VERBOSE(method);

            // Settings are loaded first, so the discovered values written next are the final ones.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            telvotec.MacAddress = barixDiscoveryResponse.MacAddress;
            telvotec.DeviceName = barixDiscoveryResponse.DeviceName;
            // The parent's RemotePort is the stream port, not the control port. The control port
            // goes only to the streamer below.
            telvotec.RemotePort = barixDiscoveryResponse.StreamPort;
            telvotec.WebPagePort = 0; // HTTP not supported for Barix MCU

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
                telvotec.AudioStreamer.MacAddress = barixDiscoveryResponse.MacAddress;
                telvotec.AudioStreamer.DeviceName = barixDiscoveryResponse.DeviceName;
                telvotec.AudioStreamer.RemotePort = barixDiscoveryResponse.StreamPort;
                telvotec.AudioStreamer.DeviceDescription = barixDiscoveryResponse.DeviceDescription;
                telvotec.AudioStreamer.WebPagePort = 0; // HTTP not supported for Barix MCU
                // A BarixStreamingDevice also gets both ports separately: the RTP stream port and
                // the control port.
                if (telvotec.AudioStreamer is BarixStreamingDevice)
                {
                    ((BarixStreamingDevice)telvotec.AudioStreamer).RtpStreamPort = barixDiscoveryResponse.StreamPort;
                    ((BarixStreamingDevice)telvotec.AudioStreamer).ControlPort = barixDiscoveryResponse.ControlPort;
                }
            }

            // Every other sub-device present only gets its address set to the discovered unit's,
            // so all of them target that one address while keeping their own ports.
            if (telvotec.HasAudioAmplifier)
            {
                telvotec.AudioAmplifier.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasCameraController)
            {
                telvotec.CameraController.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasLaser)
            {
                telvotec.Laser.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasPanTilt)
            {
                telvotec.PanTiltController.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasRouter)
            {
                telvotec.Router.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasSerialPortServer)
            {
                telvotec.SerialPortServer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasSpotlight)
            {
                telvotec.Spotlight.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            if (telvotec.HasVideoStreamer)
            {
                telvotec.VideoStreamer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
        }
        #endregion

        #region Device event methods

        /// <summary>
        /// Event that occurs when a bound property is initialized, changed, or read that belongs to 
        /// the <see cref="Spotlight"/> instance. In the case of Read, initialization, or event change
        /// of connection state, it will cause a change in the composite <see cref="Status"/> or 
        /// <see cref="Activity"/> properties to occur.
        /// </summary>
        /// <param name="sender">The event caller.</param>
        /// <param name="e">An object that contains the event data.</param>
        private void spotlight_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var method = "::spotlight_PropertyChanged";
            TRACE_EVENT_VERBOSE(method);

            // The spotlight's state drives the whole instance only for a Custom device whose first
            // device is a MaxaBeamDevice. Otherwise its events are just passed on.
            bool deviceActive = false;
            if (TelvotecType == TelvotecDeviceTypes.Custom &&
                this.GetDevice(0) is SpotlightLibrary.Devices.MaxaBeamDevice)
            {
                deviceActive = true;
            }

            // If the device is active and not disconnected unexpectedly
            if (deviceActive)
            {
                // If the spotlight drops while the instance is connected and not already
                // reconnecting, it starts a background reconnect when allowed and otherwise closes
                // the whole connection.
                if (NotConnected == false && Spotlight.NotConnected == true && Reconnecting == false)
                {
                    if (ReconnectLostConnection)
                    {
                        ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Spotlight disconnect");
                    }
                }

                // In the active case, the instance's connection state mirrors the spotlight's, and
                // after startup the MAC and name follow it too.
                ConnectionState = Spotlight.ConnectionState;
                if (StartupComplete)
                {
                    // Update MacAddress and DeviceName from device.
                    MacAddress = Spotlight.MacAddress;
                    DeviceName = Spotlight.DeviceName;
                }
            }

            // Data statistics updates are dropped. A startup completion is forwarded,
            // StartupComplete is recomputed if still false, and the composite text is refreshed.
            if (e.PropertyName == "DataStats")
            {
                // Do nothing
            }
            else if (e.PropertyName == "StartupComplete")
            {
                HandlePropertyChanged(sender, e);
                if (StartupComplete == false)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (deviceActive)
                {
                    HandlePropertyChanged(sender, e);
                }
                else
                {
                    // Pass through to bubble up above MNS specific events
                    HandlePropertyChanged(sender, e);
                }

                // Only power, connection and reconnecting changes alter the composite text, so
                // only those trigger a refresh.
                if (e.PropertyName == "PowerState" ||
                    e.PropertyName == "ConnectionState" || e.PropertyName == "Reconnecting")
                {
                    UpdateCompositeProperties();
                }
            }
        }

        /// <summary>
        /// Handles the MassNotifier property changed event. Allows towers to reevaluate
        /// when TELVOTEC Mass Notification Device property changes, but does not indicate movement
        /// complete.
        /// </summary>
        /// <param name="sender">The <see cref="MassNotificationLibrary.Devices.TelvotecMassNotificationDevice"/>.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> event arguments.</param>
        protected override void HandleMassNotifierPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var method = "::HandleMassNotifierPropertyChanged";
            TRACE_EVENT_VERBOSE(method);

            // Pan-tilt property names are re-raised with this instance as sender, so listeners on
            // the composite device see them. Names that feed Status or Activity also refresh the
            // composite text, and anything else goes to the base handler.
            switch (e.PropertyName)
            {
                case "OffsetCoordinates":
                    HandlePropertyChanged(this, e);
                    UpdateCompositeProperties();
                    break;
                case "AccelerationLimits":
                    HandlePropertyChanged(this, e);
                    break;
                case "DecelerationLimits":
                    HandlePropertyChanged(this, e);
                    break;
                case "SpeedLimits":
                    HandlePropertyChanged(this, e);
                    break;
                case "StowCoordinates":
                    HandlePropertyChanged(this, e);
                    break;
                case "SoftLimits":
                    HandlePropertyChanged(this, e);
                    break;
                case "MoveStatus":
                    HandlePropertyChanged(this, e);
                    UpdateCompositeProperties();
                    break;
                // Jog and JogSpeed are forwarded with the mass notifier as sender, unlike the
                // other pan-tilt names.
                case "Jog": // obsolete
                    HandlePropertyChanged(sender, e);
                    break;
                case "JogSpeed":
                    HandlePropertyChanged(sender, e);
                    break;
                case "JogPercent":
                    HandlePropertyChanged(this, e);
                    break;
                case "MachineStatus":
                    HandlePropertyChanged(this, e);
                    UpdateCompositeProperties();
                    break;
                case "PanDriveDetailStatus":
                    HandlePropertyChanged(this, e);
                    UpdateCompositeProperties();
                    break;
                case "TiltDriveDetailStatus":
                    HandlePropertyChanged(this, e);
                    UpdateCompositeProperties();
                    break;
                case "SpeedMaximum":
                    HandlePropertyChanged(this, e);
                    break;
                case "AccelerationMaximum":
                    HandlePropertyChanged(this, e);
                    break;
                case "DecelerationMaximum":
                    HandlePropertyChanged(this, e);
                    break;
                case "Setpoints":
                    HandlePropertyChanged(this, e);
                    break;
                case "ErrorStatus":
                    HandlePropertyChanged(this, e);
                    UpdateCompositeProperties();
                    break;
                default:
                    base.HandleMassNotifierPropertyChanged(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Event that occurs when a bound property is initialized, changed, or read that belongs to 
        /// the <see cref="CameraController"/> instance. In the case of Read, initialization, or event change
        /// of connection state, it will cause a change in the composite <see cref="Status"/> or 
        /// <see cref="Activity"/> properties to occur.
        /// </summary>
        /// <param name="sender">The event caller.</param>
        /// <param name="e">An object that contains the event data.</param>
        private void cameraController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var method = "::cameraController_PropertyChanged";
            TRACE_EVENT_VERBOSE(method);

            // The camera drives the instance only for a Custom device whose first device is a
            // ViscaCameraNetworkDevice.
            bool deviceActive = false;
            if (this.GetDevice(0) is CameraControllerLibrary.Devices.ViscaCameraNetworkDevice &&
                TelvotecType == TelvotecDeviceTypes.Custom)
            {
                deviceActive = true;
            }

            // If the device is active and not disconnected unexpectedly
            if (deviceActive)
            {
                // A camera drop while the instance is connected starts a background reconnect when
                // allowed and otherwise closes the whole connection.
                if (NotConnected == false && CameraController.NotConnected == true)
                {
                    if (ReconnectLostConnection)
                    {
                        ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Camera Controller disconnect");
                    }
                }

                ConnectionState = CameraController.ConnectionState;
                if (StartupComplete)
                {
                    // Update MacAddress and DeviceName from device.
                    MacAddress = CameraController.MacAddress;
                    DeviceName = CameraController.DeviceName;
                }
            }

            if (e.PropertyName == "DataStats")
            {
                // Do nothing
            }
            else if (e.PropertyName == "StartupComplete")
            {
                HandlePropertyChanged(sender, e);
                if (StartupComplete == false)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (deviceActive)
                {
                    // Zoom names are re-raised with this instance as sender, matching its own zoom
                    // properties. Power, connection and reconnecting changes keep the camera as
                    // sender and refresh the composite text, and the inactive branch below routes
                    // names the same way.
                    switch (e.PropertyName)
                    {
                        case "CombinedZoomFactor":
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "CombinedZoomFactorMax":
                            HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStep":
                            HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStepMax":
                            HandlePropertyChanged(this, e);
                            break;
                        case "PowerState":
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "ConnectionState":
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    switch (e.PropertyName)
                    {
                        case "CombinedZoomFactor":
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "CombinedZoomFactorMax":
                            HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStep":
                            HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStepMax":
                            HandlePropertyChanged(this, e);
                            break;
                        case "PowerState":
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "ConnectionState":
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            HandlePropertyChanged(sender, e);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Event that occurs when a bound property is initialized, changed, or read that belongs to 
        /// the <see cref="VideoStreamer"/> instance. In the case of Read, initialization, or event change
        /// of connection state, it will cause a change in the composite <see cref="Status"/> or 
        /// <see cref="Activity"/> properties to occur.
        /// </summary>
        /// <param name="sender">The event caller.</param>
        /// <param name="e">An object that contains the event data.</param>
        private void videoStreamer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var method = "::videoStreamer_PropertyChanged";
            TRACE_EVENT_VERBOSE(method);

            // Address changes are traced with the resulting endpoint.
            if (e.PropertyName == "RemoteIpAddress")
            {
                TRACE_EVENT_VERBOSE(method + ": " + VideoStreamer.RemoteEndPoint.ToString());
            }

            // The video streamer drives the instance for the Axis type, or for Custom when the
            // first device is a VideoStreamerDevice.
            bool deviceActive = false;
            if (TelvotecType == TelvotecDeviceTypes.Axis ||
                (GetDevice(0) is VideoStreamerLibrary.Devices.VideoStreamerDevice && TelvotecType == TelvotecDeviceTypes.Custom))
            {
                deviceActive = true;
            }

            // If the device is active and not disconnected unexpectedly
            if (deviceActive)
            {
                // A drop while the instance is connected starts a background reconnect when
                // allowed and otherwise closes the instance.
                if (NotConnected == false && VideoStreamer.NotConnected == true)
                {
                    if (ReconnectLostConnection)
                    {
                        ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Video Streamer disconnect");
                    }
                }

                ConnectionState = VideoStreamer.ConnectionState;
                if (StartupComplete)
                {
                    // Update MacAddress and DeviceName from device.
                    MacAddress = VideoStreamer.MacAddress;
                    DeviceName = VideoStreamer.DeviceName;
                }
            }

            if (e.PropertyName == "DataStats")
            {
                // Do nothing.
            }
            else if (e.PropertyName == "StartupComplete")
            {
                HandlePropertyChanged(sender, e);
                if (StartupComplete == false)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                // Other changes are forwarded with the streamer as sender and do not refresh the
                // composite text.
                if (deviceActive)
                {
                    // Pass through to bubble up above MNS specific events
                    HandlePropertyChanged(sender, e);
                }
                else
                {
                    // Pass through to bubble up above MNS specific events
                    HandlePropertyChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Event that occurs when a bound property is initialized, changed, or read that belongs to 
        /// the <see cref="Laser"/> instance. In the case of Read, initialization, or event change
        /// of connection state, it will cause a change in the composite <see cref="Status"/> or 
        /// <see cref="Activity"/> properties to occur.
        /// </summary>
        /// <param name="sender">The event caller.</param>
        /// <param name="e">An object that contains the event data.</param>
        private void laser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var method = "::laser_PropertyChanged";
            TRACE_EVENT_VERBOSE(method);

            // The laser drives the instance only for a Custom device whose first device implements
            // ILaserDevice.
            bool deviceActive = false;
            if (GetDevice(0) is SpotlightLibrary.Devices.ILaserDevice &&
                    TelvotecType == TelvotecDeviceTypes.Custom)
            {
                deviceActive = true;
            }

            // If the device is active and not disconnected unexpectedly
            if (deviceActive)
            {
                // A laser drop while the instance is connected leads to a background reconnect or
                // a full close, depending on ReconnectLostConnection.
                if (NotConnected == false && Laser.NotConnected == true)
                {
                    if (ReconnectLostConnection)
                    {
                        ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Laser disconnect");
                    }
                }

                ConnectionState = Laser.ConnectionState;
                if (StartupComplete)
                {
                    // Update MacAddress and DeviceName from device.
                    MacAddress = Laser.MacAddress;
                    DeviceName = Laser.DeviceName;
                }
            }

            if (e.PropertyName == "DataStats")
            {
                // Do nothing
            }
            else if (e.PropertyName == "StartupComplete")
            {
                HandlePropertyChanged(sender, e);
                if (StartupComplete == false)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (deviceActive)
                {
                    HandlePropertyChanged(sender, e);
                }
                else
                {
                    // Pass through to bubble up above MNS specific events
                    HandlePropertyChanged(sender, e);
                }

                // Power, connection and reconnecting changes refresh the composite text, which
                // reports "Laser power on" and any laser connection problems.
                if (e.PropertyName == "PowerState" ||
                    e.PropertyName == "ConnectionState" || e.PropertyName == "Reconnecting")
                {
                    UpdateCompositeProperties();
                }
            }
        }
        #endregion
    }
}
