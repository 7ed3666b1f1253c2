/*
 * Wraps a networked audio device that may also carry a pan-tilt controller, and makes the pair
 * look like one device. The controller lives in PanTiltController and is paired with the
 * HasPanTilt flag. AddDevice creates and wires the controller, and RemoveDevice disposes of it.
 * Controller state is exposed through guarded pass-through properties, and motion and setup
 * commands are forwarded only while the controller is connected. Property changes from the
 * controller come in through panTilt_PropertyChanged and HandlePanTiltPropertyChanged, are
 * re-raised to clients, and rebuild the Status and Activity text in UpdateCompositeProperties.
 * Several constructors and the telvotecFromDiscovery overloads build an instance from different
 * kinds of discovery response.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Linq;

using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;

using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;

using IoDeviceLibrary.Devices;
using IoDeviceLibrary.Protocol.Lantronix;

using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObneVex.Devices
{
    /// <summary>
    /// Abstract base that adds an optional pan-tilt subordinate to TelvotecNetworkAudioDevice. The
    /// XML root name matches className, which InitializeProperties also uses as the end element for
    /// reading. Most pan-tilt members are marked XmlIgnore, so only what the base class writes is
    /// serialized.
    /// </summary>
    [XmlRoot("TelvotecPanTiltDevice")]
    [ComVisible(false)]
    public abstract class TelvotecPanTiltDevice : TelvotecNetworkAudioDevice, ITelvotecPanTiltDevice
    {
        #region Fields (1)
        
        /// <summary>
        /// Prefixed to every trace message in this class and used as ReadXmlEndElementName, so it
        /// must stay equal to the XmlRoot name above.
        /// </summary>
        public const string className = "TelvotecPanTiltDevice";

        public const string DEFAULT_TELVOTEC_VIDEO_STREAMER_DEVICE_DESCRIPTION = "TELVOTEC Video Streamer";

        public const int MINIMUM_SPEED_AND_ACCELERATION = 0;

        public const int MAXIMUM_MACHINE_JOG = 125;

        /// <summary>
        /// Paired with MAXIMUM_MACHINE_JOG, this gives a symmetric jog range of -125 to 125;
        /// nothing in this class clamps values to it.
        /// </summary>
        public const int MINIMUM_MACHINE_JOG = -125;

        /// <summary>
        /// This is the machine limit of pan in degrees
        /// </summary>
        public const float MAXIMUM_PAN_ANGLE = 327.00f;

        /// <summary>
        /// This is the machine limit of pan in degrees
        /// </summary>
        public const float MINIMUM_PAN_ANGLE = -327.00f;

        /// <summary>
        /// This is the machine limit of tilt in degrees
        /// </summary>
        public const float MAXIMUM_TILT_ANGLE = 190.00f;

        /// <summary>
        /// This is the machine limit of tilt in degrees
        /// </summary>
        public const float MINIMUM_TILT_ANGLE = -190.00f;

        private const string XML_TelvotecTourController = "Tour";

        #endregion Fields
        #region Public Properties (14)

        /// <summary>
        /// Not serialized. Without a controller the getter reports false and the setter does
        /// nothing, so writing true while no controller exists is silently lost.
        /// </summary>
        [XmlIgnore]
        public virtual bool TourIsRunning
        {
            get
            {
                if (PanTiltController == null)
                {
                    return false;
                }
                return PanTiltController.TourIsRunning;
            }
            set
            {
                if (PanTiltController == null)
                {
                    return;
                }
                PanTiltController.TourIsRunning = value;
            }
        }

        /// <summary>
        /// Property: FaultActive is true if any of the subordinate devices
        /// are not connected or have attained a fault state.
        /// </summary>
        public bool FaultActive
        {
            // Any subordinate in DeviceList that is not Connected makes this true at once, before
            // pan-tilt is looked at. With an empty DeviceList and HasPanTilt false the result is
            // false.
            get
            {
                // First loop through the subordinate devices checking for faults
                foreach (ICommunicationsDevice device in DeviceList)
                {
                    if (device.ConnectionState != ConnectionStateType.Connected)
                    {
                        return true;
                    }
                }

                // Check Pan-Tilt fault
                if (HasPanTilt == true)
                {
                    // Reads PanTiltController directly, so it relies on a controller being present
                    // whenever HasPanTilt is true. AddDevice sets both together. Every ErrorStatus
                    // value other than None counts as a fault.
                    switch (PanTiltController.ErrorStatus)
                    {
                        case PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None:
                            break;
                        default:
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Null both when there is no controller and when the controller is another IPanTiltDevice
        /// such as NxtDevice. The FTP and Telnet port properties go through this, so they report 0
        /// for controllers that are not MoxaDevice.
        /// </summary>
        [XmlIgnore]
        protected PanTiltLibrary.Devices.MoxaDevice MoxaDevice
        {
            get
            {
                return PanTiltController as PanTiltLibrary.Devices.MoxaDevice;
            }
        }

        /// <summary>
        /// Reference to Pan Tilt device, if device does not have one the property is null.
        /// </summary>
        [XmlIgnore]
        public PanTiltLibrary.Devices.IPanTiltDevice PanTiltController { get; protected set; }

        /// <summary>
        /// This property is true when the TELVOTEC device supports pan and tilt.
        /// This property is read-only, use the add device or remove device
        /// methods to access pan and tilt.
        /// </summary>
        [XmlIgnore]
        public bool HasPanTilt { get; protected set; }

        /// <summary>
        /// PanTiltControllerConnected
        /// this is true if a PanTiltController exists and is connected.
        /// </summary>
        [XmlIgnore]
        public virtual bool PanTiltControllerConnected
        {
            // Every command method below checks this first and throws if it is false. A controller
            // that exists but is still connecting therefore rejects commands.
            get
            {
                if ((PanTiltController == null) || (PanTiltController.ConnectionState != ConnectionStateType.Connected))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// PanTiltControllerWebPagePort
        /// returns 0 if no PanTiltController exists
        /// </summary>
        [XmlIgnore]
        public int PanTiltControllerWebPagePort
        {
            // Returns 0 when there is no controller, so a caller cannot tell a missing controller
            // from a port that really is 0.
            get
            {
                if (PanTiltController == null)
                {
                    return 0;
                }
                return PanTiltController.WebPagePort;
            }
            // Ignored when no controller exists; set it after AddDevice if the value must stick.
            set
            {
                if (PanTiltController != null)
                {
                    PanTiltController.WebPagePort = value;
                }
            }
        }

        /// <summary>
        /// PanTiltControllerFtpPort
        /// returns 0 if no PanTiltController exists
        /// </summary>
        [XmlIgnore]
        public int PanTiltControllerFtpPort
        {
            // Returns 0 without a controller and also when the controller exists but is not a
            // MoxaDevice.
            get
            {
                if (MoxaDevice == null)
                {
                    return 0;
                }
                return MoxaDevice.FtpPort;
            }
            set
            {
                if (MoxaDevice != null)
                {
                    MoxaDevice.FtpPort = value;
                }
            }
        }

        /// <summary>
        /// PanTiltControllerTelnetPort
        /// returns 0 if no PanTiltController exists
        /// </summary>
        [XmlIgnore]
        public int PanTiltControllerTelnetPort
        {
            get
            {
                if (MoxaDevice == null)
                {
                    return 0;
                }
                return MoxaDevice.TelnetPort;
            }
            set
            {
                if (MoxaDevice != null)
                {
                    MoxaDevice.TelnetPort = value;
                }
            }
        }

        /// <summary>
        /// PanTiltControllerCommandPort
        /// returns 0 if no PanTiltController exists
        /// </summary>
        [XmlIgnore]
        public int PanTiltControllerCommandPort
        {
            // Maps onto the controller's RemotePort. The Moxa discovery path fills that port from
            // the response's ControlPort.
            get
            {
                if (PanTiltController == null)
                {
                    return 0;
                }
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

        [XmlIgnore]
        public PanTiltTuple<float, float> FactoryOrigin
        {
            // Unlike the properties that follow, this one returns an origin of (0, 0) instead of
            // throwing when there is no controller. A real factory origin at 0, 0 looks the same.
            get
            {
                if (PanTiltController == null)
                {
                    return new PanTiltTuple<float, float>(0.0f, 0.0f);
                }
                return PanTiltController.FactoryOrigin;
            }
        }

        [XmlIgnore]
        public CoordinatesFloatType OffsetCoordinates
        {
            // From here on, each getter throws InvalidOperationException when HasPanTilt is false
            // and otherwise returns the controller's value. They test HasPanTilt rather than the
            // connection, so they can be read while the controller is disconnected.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.OffsetCoordinates;
            }
        }

        [XmlIgnore]
        public CoordinatesFloatType AbsoluteCoordinates
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.AbsoluteCoordinates;
            }
        }

        [XmlIgnore]
        public AccelerationLimitsType AccelerationLimits
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.AccelerationLimits;
            }
        }

        [XmlIgnore]
        public AccelerationLimitsType DecelerationLimits
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.DecelerationLimits;
            }
        }

        [XmlIgnore]
        public SpeedLimitsType SpeedLimits
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.SpeedLimits;
            }
        }

        [XmlIgnore]
        public CoordinatesFloatType OffsetAngle
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.OffsetAngle;
            }
        }

        [XmlIgnore]
        public CoordinatesFloatType HomeCoordinates
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.HomeCoordinates;
            }
        }

        [XmlIgnore]
        public CoordinatesFloatType StowCoordinates
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.StowCoordinates;
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<SoftLimitType> SoftLimits
        {
            // The controller hands out a read-only view; soft limits are changed only through
            // SetSoftLimit, SavePresentPositionAsSoftLimit and ClearAllSoftLimits.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.SoftLimits;
            }
        }

        [XmlIgnore]
        public bool MoveStatus
        {
            // Besides callers, UpdateCompositeProperties reads the controller's MoveStatus to add
            // "moving" to the Activity text.
            get
            {
                if (HasPanTilt == false)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.MoveStatus;
            }
        }

        [XmlIgnore]
        public PanTiltTuple<float, float> JogSpeed
        {
            // Read through the concrete controller type, MoxaDevice first and then NxtDevice. Any
            // other IPanTiltDevice implementation throws "Unknown pan-tilt", so a new controller
            // type needs its own branch here.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                if (PanTiltController is PanTiltLibrary.Devices.MoxaDevice)
                {
                    return ((PanTiltLibrary.Devices.MoxaDevice)PanTiltController).JogSpeed;
                }
                else if (PanTiltController is NxtDevice)
                {
                    return ((NxtDevice)PanTiltController).JogSpeed;
                }
                throw new InvalidOperationException("Unknown pan-tilt");
            }
        }
        [XmlIgnore]
        public PanTiltTuple<float, float> JogPercent
        {
            // This reports the jog as percentages; SetJogPercent writes it on the controller, and
            // changes come back through the "JogPercent" property event.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.JogPercent;
            }
        }

        [XmlIgnore]
        public MachineStatusType MachineStatus
        {
            // A "MachineStatus" change from the controller is re-raised from this device and also
            // rebuilds Status and Activity.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.MachineStatus;
            }
        }

        [XmlIgnore]
        public DriveDetailStatusType PanDriveDetailStatus
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");

                }
                return PanTiltController.PanDriveDetailStatus;
            }
        }

        [XmlIgnore]
        public DriveDetailStatusType TiltDriveDetailStatus
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.TiltDriveDetailStatus;
            }
        }

        [XmlIgnore]
        public PanTiltTuple<float, float> SpeedMaximum
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.SpeedMaximum;
            }
        }

        [XmlIgnore]
        public PanTiltTuple<float, float> AccelerationMaximum
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.AccelerationMaximum;
            }
        }

        [XmlIgnore]
        public PanTiltTuple<float, float> DecelerationMaximum
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.DecelerationMaximum;
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<CoordinatesFloatType> Setpoints
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.Setpoints;
            }
        }

        [XmlIgnore]
        public PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType ErrorStatus
        {
            // The enum is nested in MoxaDevice but is read through the general IPanTiltDevice
            // interface. Any value other than None is treated as a fault by FaultActive and
            // UpdateCompositeProperties.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.ErrorStatus;
            }
        }

        [XmlIgnore]
        public bool InvertedStatus
        {
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.InvertedStatus;
            }
        }

        [XmlIgnore]
        public String FirmwareRevision
        {
            get
            {
                if (HasPanTilt == false)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.FirmwareRevision;
            }
        }

        [XmlIgnore]
        public ExtendedVersionInformation ExtendedVersionInformation
        {
            get
            {
                if (HasPanTilt == false)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.ExtendedVersionInformation;
            }
        }

        [XmlIgnore]
        public PanTiltServoDriveType PanTiltServoDrive
        {
            get
            {
                if (HasPanTilt == false)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.PanTiltServoDrive;
            }
        }

        [XmlIgnore]
        public int PelcoPort
        {
            // Passes through the controller's PelcoPort; like the other getters here it needs
            // HasPanTilt but not a live connection.
            get
            {
                if (!HasPanTilt)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.PelcoPort;
            }
        }

        [XmlIgnore]
        public String SerialNumber
        {
            get
            {
                if (HasPanTilt == false)
                {
                    throw new InvalidOperationException("HasPanTilt == false");
                }
                return PanTiltController.SerialNumber;
            }
        }
        #endregion Public Properties
        #region Constructors (11)

        /// <summary>
        /// Starts as a Custom type, which CreateTelvotecDeviceType resets to address IPAddress.Any
        /// with ports 0, and then loads the global option settings.
        /// </summary>
        public TelvotecPanTiltDevice()
            : base()
        {
            string methodName = "::TelvotecPanTiltDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);

            CreateTelvotecDeviceType(TelvotecDeviceTypes.Custom);

            LoadOptionSettings();
        }
        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, not to this one,
        /// because C# prefers the overload that omits no optional parameters. The TELVOTEC_RX
        /// default applies only through named or reflective calls. The base constructor receives
        /// the type, and option settings are loaded afterwards.
        /// </summary>
        public TelvotecPanTiltDevice(TelvotecDeviceTypes telvotecDeviceType = TelvotecDeviceTypes.TELVOTEC_RX)
            : base(telvotecDeviceType)
        {
            string methodName = "::TelvotecPanTiltDevice(TelvotecDeviceTypes)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);
            LoadOptionSettings();
        }
        //-----------------------------------------------------------------------
        public TelvotecPanTiltDevice(TelvotecDeviceTypes telvotecDeviceType, IDiscoveryResponse discoveryResponse)
            : base(telvotecDeviceType)
        {
            // Passes the response as IDiscoveryResponse, so overload resolution picks the
            // dispatching telvotecFromDiscovery. That overload chooses the specific handler by
            // runtime type and throws NotSupportedException for unknown kinds.
            string methodName = "::TelvotecPanTiltDevice(TelvotecDeviceTypes, IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);

            // Take settings from discovery response
            TelvotecPanTiltDevice.telvotecFromDiscovery(this, discoveryResponse);
        }
        /// <summary>
        /// Runs the parameterless base constructor, derives the type from the response, then copies
        /// the response fields. Because the static type is MikroTikDiscoveryResponse, the MikroTik
        /// overload is called directly.
        /// </summary>
        public TelvotecPanTiltDevice(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
            string methodName = "::TelvotecPanTiltDevice(MikroTikDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);

            // Initial adaption from MikroTik to TELVOTEC device
            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(mikroTikDiscoveryResponse));
            TelvotecPanTiltDevice.telvotecFromDiscovery(this, mikroTikDiscoveryResponse);

            return;
        }
        /// <summary>
        /// Same sequence as the MikroTik constructor: derive the type from the Axis response, then
        /// copy its fields through the Axis overload.
        /// </summary>
        public TelvotecPanTiltDevice(AxisDiscoveryResponse axisDiscoveryResponse)
        {
            string methodName = "::TelvotecPanTiltDevice(AxisDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);

            // Initial adaption from Axis to TELVOTEC device
            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(axisDiscoveryResponse));
            TelvotecPanTiltDevice.telvotecFromDiscovery(this, axisDiscoveryResponse);

            return;
        }
        /// <summary>
        /// Derives the type and copies fields, but unlike the IDiscoveryResponse constructor it
        /// does not call AddDevice. The Moxa overload therefore fills PanTiltController only if the
        /// type setup has already produced a controller.
        /// </summary>
        public TelvotecPanTiltDevice(MoxaDiscoveryResponse moxaDiscoveryResponse)
        {
            string methodName = "::TelvotecPanTiltDevice(MoxaDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);

            // Initial adaption from Moxa to TELVOTEC device
            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(moxaDiscoveryResponse));
            TelvotecPanTiltDevice.telvotecFromDiscovery(this, moxaDiscoveryResponse);

            return;
        }
        /// <summary>
        /// Chooses a branch by the response's runtime type. For the Lantronix and Moxa kinds it
        /// also adds the matching subordinate device before copying fields. A
        /// BarixDiscoveryResponse is accepted here but has no dedicated constructor. Any other kind
        /// throws NotSupportedException.
        /// </summary>
        public TelvotecPanTiltDevice(IDiscoveryResponse discoveryResponse)
        {
            string methodName = "::TelvotecPanTiltDevice(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                MikroTikDiscoveryResponse mikroTikDiscoveryResponse = discoveryResponse as MikroTikDiscoveryResponse;

                // Initial adaption from MikroTik to TELVOTEC device
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(mikroTikDiscoveryResponse));

                TelvotecPanTiltDevice.telvotecFromDiscovery(this, mikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                BarixDiscoveryResponse barixDiscoveryResponse = discoveryResponse as BarixDiscoveryResponse;

                // Initial adaption from Barix to TELVOTEC device
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(barixDiscoveryResponse));

                TelvotecPanTiltDevice.telvotecFromDiscovery(this, barixDiscoveryResponse);
            }
            else if (discoveryResponse is AxisDiscoveryResponse)
            {
                AxisDiscoveryResponse axisDiscoveryResponse = discoveryResponse as AxisDiscoveryResponse;

                // Initial adaption from Axis to TELVOTEC device
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(axisDiscoveryResponse));

                TelvotecPanTiltDevice.telvotecFromDiscovery(this, axisDiscoveryResponse);
            }
            else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
            {
                IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse =
                    discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse;

                // Initial adaption from Lantronix to TELVOTEC device
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(lantronixDiscoveryResponse));
                // The serial server subordinate is added before the field copy, so the copy can
                // reach it through DeviceList.
                AddDevice(DeviceTypes.Lantronix_Serial_Port_Server);

                TelvotecPanTiltDevice.telvotecFromDiscovery(this, lantronixDiscoveryResponse);

                return;
            }
            else if (discoveryResponse is MoxaDiscoveryResponse)
            {
                MoxaDiscoveryResponse moxaDiscoveryResponse = discoveryResponse as MoxaDiscoveryResponse;

                // Initial adaption from Moxa to TELVOTEC device
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(moxaDiscoveryResponse));
                // AddDevice must come before the copy: it sets HasPanTilt, and the Moxa overload
                // writes address, port, MAC, name and description into PanTiltController only when
                // HasPanTilt is true.
                AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);

                TelvotecPanTiltDevice.telvotecFromDiscovery(this, moxaDiscoveryResponse);

                return;
            }
            else
            {
                throw new NotSupportedException();
            }
            return;
        }
        /// <summary>
        /// Fallback for a plain DiscoveryResponse; it logs a warning instead of a verbose trace.
        /// Option settings load first, so the four discovered fields assigned afterwards win.
        /// Subordinate devices are not updated.
        /// </summary>
        public TelvotecPanTiltDevice(CommonLibrary.Protocol.DiscoveryResponse discoveryResponse)
        {
            string methodName = "::TelvotecPanTiltDevice(DiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                TelvotecPanTiltDevice.className + methodName +
                ": creating TELVOTEC from unknown discovery response.");

            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse));
            LoadOptionSettings();
            RemoteIpAddress = discoveryResponse.IpAddress;
            MacAddress = discoveryResponse.MacAddress;
            DeviceName = discoveryResponse.DeviceName;
            RemotePort = discoveryResponse.ControlPort;
        }
        /// <summary>
        /// Copies from another device entirely in the base constructor; this class adds only a
        /// trace.
        /// </summary>
        public TelvotecPanTiltDevice(ITelvotecBase telvotec)
            : base(telvotec)
        {
            string methodName = "::TelvotecPanTiltDevice(ITelvotecBase)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);
        }

        #endregion Constructors
        #region Public Methods (32)

        /// <summary>
        /// The base class handles its own device kinds first; only Moxa_Pan_and_Tilt is handled
        /// here, and every other type does nothing more. Calling this again for a pan-tilt replaces
        /// the controller: the old one is taken out of the list and disposed before a new one is
        /// built.
        /// </summary>
        public override void AddDevice(DeviceTypes deviceType)
        {
            string methodName = "::AddDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.Constructor,
                TelvotecPanTiltDevice.className + methodName);
            base.AddDevice(deviceType);

            switch (deviceType)
            {
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    if (PanTiltController != null)
                    {
                        deviceList.Remove(PanTiltController);
                        PanTiltController.Dispose();
                        PanTiltController = null;
                    }
                    // The new controller gets this device as Parent and inherits only the current
                    // RemoteIpAddress. Ports and identity come later from discovery or settings.
                    PanTiltController = new PanTiltLibrary.Devices.MoxaDevice();
                    PanTiltController.Parent = this;
                    PanTiltController.RemoteIpAddress = RemoteIpAddress;
                    // Property changes go through the private panTilt_PropertyChanged relay to the
                    // virtual HandlePanTiltPropertyChanged, so subclasses can change the handling
                    // without re-subscribing.
                    PanTiltController.PropertyChanged += new PropertyChangedEventHandler(panTilt_PropertyChanged);
                    PanTiltController.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    PanTiltController.MessageReceived += EventHandlerMessageReceived;
                    PanTiltController.MessageSent += EventHandlerMessageSent;
                    // Per the inline note, an interval of 0 disables the controller's own stats
                    // timer. DataStats events are still copied up in HandlePanTiltPropertyChanged.
                    PanTiltController.DataStatsTimerInterval = 0; // Disable

                    // Set socket transport parameters
                    if (SocketTimeOut > 0)
                    {
                        // Transport settings are copied only when positive, so a 0 here leaves the
                        // controller's own default in place.
                        PanTiltController.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        PanTiltController.SendBufferSize = SendBufferSize;
                    }

                    // Manage the DeviceList
                    deviceList.Add(PanTiltController);

                    // Notify clients of DeviceList Property changed
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    // The flag is set last, after the controller is wired and listed. Getters that
                    // test HasPanTilt never see a half-built controller.
                    HasPanTilt = true;
                    break;
                default:
                    break;
            }
        }
        //-----------------------------------------------------------------------
        public override void RemoveDevice(DeviceTypes deviceType)
        {
            // With no list yet it logs a warning and returns. For the audio streamer and pan-tilt
            // kinds it disposes of the subordinate and clears its Has flag; the flag is cleared
            // even when no object existed. DeviceList change is raised only when something was
            // actually removed. Other kinds only log a warning and are not passed to the base
            // class.
            string methodName = "::RemoveDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                    TelvotecPanTiltDevice.className + methodName);
                return;
            }

            switch (deviceType)
            {
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    if (AudioStreamer != null)
                    {
                        deviceList.Remove(AudioStreamer);
                        AudioStreamer.Dispose();
                        AudioStreamer = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasAudioStreamer = false;
                    break;
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    if (PanTiltController != null)
                    {
                        deviceList.Remove(PanTiltController);
                        PanTiltController.Dispose();
                        PanTiltController = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasPanTilt = false;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                        TelvotecPanTiltDevice.className + methodName);
                    break;
            }
        }
        //-----------------------------------------------------------------------
        public override void SetDeviceIndex(DeviceTypes deviceType, int index)
        {
            // Moves an existing audio streamer or pan-tilt controller to a new position in the
            // device list. The index applies to the list after removal: with [A, P, B], moving P
            // to 0 gives [P, A, B]. Other kinds, or a subordinate that does not exist, log a
            // warning and change nothing.
            string methodName = "::SetDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                    TelvotecPanTiltDevice.className + methodName);
                return;
            }

            ICommunicationsDevice device = null;
            switch (deviceType)
            {
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    device = AudioStreamer;
                    break;
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    device = PanTiltController;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                        TelvotecPanTiltDevice.className + methodName);
                    return;
            }

            if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                    TelvotecPanTiltDevice.className + methodName);
                return;
            }
            deviceList.Remove(device);
            deviceList.Insert(index, device);
            HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
        }
        //-----------------------------------------------------------------------
        public override void LoadOptionSettings()
        {
            // Reloads global settings from DataManager.Instance into this device and then into its
            // subordinates. How the subordinates are refreshed depends on TelvotecType.
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Data without a time base
            //  Obtain data rate settings
            LogDataStats = DataManager.Instance.SettingLogDataStats;

            // Remembers whether pinging was active so the ping can be stopped, given the new rate,
            // and restarted. It restarts only if it was running before and availability tracking
            // is still enabled.
            bool _pinging = IsPinging;
            StopPing();
            // The setting is multiplied by 1000 before it is stored as the rate; a setting of 5
            // gives a Rate of 5000.
            PingProperties.Rate = DataManager.Instance.SettingAvailabilityPingRate * 1000;
            if(_pinging && DataManager.Instance.SettingAvailabilityTrackingEnabled)
            {
                StartPing();
            }

            ReconnectLostConnection = DataManager.Instance.SettingReconnectLostConnection;
            ReconnectLostConnectionDelay = DataManager.Instance.SettingReconnectLostConnectionDelay;

            // Constructors call this before the base class may have built the device list; in that
            // case only the composite's own settings are refreshed.
            if (deviceList == null)
            {
                return;
            }
            else if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // There is no "default" TELVOTEC device
                // The current IP Address and command port need to be preserved
                foreach (INetworkDevice device in deviceList)
                {
                    int webPagePort = device.WebPagePort;
                    string ipAddress = device.RemoteIpAddress;
                    int commandPort = device.RemotePort;
                    int streamPort = 0;
                    if(device is BarixStreamingDevice)
                    {
                        streamPort = ((BarixStreamingDevice)device).RtpStreamPort;
                    }
                    device.LoadOptionSettings();
                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = commandPort;
                    if (device is BarixStreamingDevice)
                    {
                        ((BarixStreamingDevice)device).RtpStreamPort = streamPort;
                    }
                    if (webPagePort == 0)
                    {
                        device.WebPagePort = webPagePort;
                    }
                    // Subordinates never reconnect on their own. The delay is copied down, but
                    // reconnecting is decided by the composite's own ReconnectLostConnection, as
                    // in HandlePanTiltPropertyChanged.
                    if (device is IControlDevice)
                    {
                        IControlDevice controlDevice = device as IControlDevice;
                        controlDevice.ReconnectLostConnection = false;
                        controlDevice.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
            }
            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                // This type of device has no control device
                // The current IP Address and stream port need to be preserved

                // Save current settings
                int webPagePort = AudioStreamer.WebPagePort;
                // The Streamer branch assumes AudioStreamer is present. It saves the streamer's
                // address, stream port and protocol, and the Barix control port and protocol when
                // a Barix object exists, then restores them after the reload.
                string ipAddress = AudioStreamer.RemoteIpAddress;
                int streamPort = AudioStreamer.RemotePort;
                CommonLibrary.IO.NetworkProtocolType streamNetworkProtocol = AudioStreamer.NetworkProtocol;

                // Not all TELVOTEC Streamers support Barix Device
                int controlPort = 0;
                NetworkProtocolType controlNetworkProtocol = NetworkProtocolType.unknown;
                if (Barix != null)
                {
                    controlPort = Barix.ControlPort;
                    controlNetworkProtocol = Barix.ControlNetworkProtocol;
                }

                AudioStreamer.LoadOptionSettings();

                // Restore some settings
                AudioStreamer.RemoteIpAddress = ipAddress;
                AudioStreamer.RemotePort = streamPort;
                AudioStreamer.NetworkProtocol = streamNetworkProtocol;
                if (Barix != null)
                {
                    Barix.ControlPort = controlPort;
                    Barix.ControlNetworkProtocol = controlNetworkProtocol;
                }
                if (webPagePort == 0)
                {
                    AudioStreamer.WebPagePort = webPagePort;
                }

                // Common settings
                AudioStreamer.ReconnectLostConnection = false;
                AudioStreamer.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
            }
            else
            {
                // For named device types the subordinates take their option defaults in full,
                // including addresses and ports; only the reconnect settings are adjusted
                // afterwards.
                foreach (INetworkDevice device in deviceList)
                {
                    int webPagePort = device.WebPagePort;
                    device.LoadOptionSettings();
                    if (webPagePort == 0)
                    {
                        device.WebPagePort = webPagePort;
                    }

                    // Common settings
                    if (device is IControlDevice)
                    {
                        IControlDevice controlDevice = device as IControlDevice;
                        controlDevice.ReconnectLostConnection = false;
                        controlDevice.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
            }
        }
        //-----------------------------------------------------------------------
        public override void Dispose()
        {
            // Adds only a trace; all releasing of resources happens in the base class.
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            base.Dispose();
            return;
        }
        //-----------------------------------------------------------------------
        public void ImmediateStop()
        {
            // Like every command below, this throws InvalidOperationException unless a controller
            // exists and is Connected, and otherwise forwards the call unchanged. Checks against
            // range or soft limits are left to the controller.
            string methodName = "::ImmediateStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.ImmediateStop();
        }
        //-----------------------------------------------------------------------        
        public void Reset()
        {
            string methodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Forwarded as is; any state the controller changes comes back through its property
            // events.
            PanTiltController.Reset();
        }
        //-----------------------------------------------------------------------        
        public void MoveToHome()
        {
            string methodName = "::MoveToHome";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Moves to the point that SetHomeCoordinates stores and HomeCoordinates reports.
            PanTiltController.MoveToHome();
        }
        //-----------------------------------------------------------------------        
        public void MoveToStow()
        {
            string methodName = "::MoveToStow";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Moves to the point that SetStowCoordinates stores and StowCoordinates reports.
            PanTiltController.MoveToStow();
        }
        //-----------------------------------------------------------------------        
        public void MoveToCoordinates(float pan, float tilt)
        {
            string methodName = "::MoveToCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Pan and tilt are passed through unchanged. The MAXIMUM and MINIMUM angle constants
            // in this class are not applied here.
            PanTiltController.MoveToCoordinates(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void MoveToSetpoint(int number)
        {
            string methodName = "::SetDecelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // The setpoint number goes to the controller unchecked, and the controller decides
            // which numbers are valid.
            PanTiltController.MoveToSetpoint(number);
        }
        //-----------------------------------------------------------------------        
        public void MoveToGpsCoordinates(double latitude, double longitude, double elevation = 0)
        {
            string methodName = "::MoveToGpsCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Elevation defaults to 0 when the caller gives only latitude and longitude.
            PanTiltController.MoveToGpsCoordinates(latitude, longitude, elevation);
        }
        //-----------------------------------------------------------------------        
        public void SetJogPercent(float pan, float tilt)
        {
            string methodName = "::SetJogPercent(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // The percentages go to the controller unchanged; the result can be read back through
            // JogPercent.
            PanTiltController.SetJogPercent(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void SaveSetpoint(int setpointNumber, float pan, float tilt)
        {
            string methodName = "::SetDecelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Stores explicit angles under a setpoint number; SavePresentPositionToSetpoint stores
            // the current position instead.
            PanTiltController.SaveSetpoint(setpointNumber, pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void SetSoftLimit(AxisDirectionType axisDirection, float angle)
        {
            string methodName = "::SaveEnteredValueToSoftLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Sets one soft limit by axis and direction to an explicit angle;
            // SavePresentPositionAsSoftLimit uses the present position.
            PanTiltController.SetSoftLimit(axisDirection, angle);
        }
        //-----------------------------------------------------------------------        
        public void SetSpeedLimits(float pan, float tilt)
        {
            string methodName = "::SetSpeedLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SetSpeedLimits(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void ReadMachineSpeedLimits()
        {
            string methodName = "::ReadMachineSpeedLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Asks the controller to refresh its limits; new values arrive through "SpeedLimits"
            // or "SpeedMaximum" events rather than a return value.
            PanTiltController.ReadMachineSpeedLimits();
        }
        //-----------------------------------------------------------------------        
        public void SetAccelerationLimits(float pan, float tilt)
        {
            string methodName = "::SetAccelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SetAccelerationLimits(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void SetDecelerationLimits(float pan, float tilt)
        {
            string methodName = "::SetDecelerationLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SetDecelerationLimits(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void SetOffsetAngle(float pan, float tilt)
        {
            string methodName = "::SetOffsetAngle";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // The offset it sets is reported back by OffsetAngle and shows up in
            // OffsetCoordinates.
            PanTiltController.SetOffsetAngle(pan, tilt);
        }
        
        //-----------------------------------------------------------------------        
        public void SavePresentPositionAsOffsetCenter()
        {
            string methodName = "::SavePresentPositionAsOffsetCenter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Uses the present position as the offset centre; ClearOffsetCenter removes it.
            PanTiltController.SavePresentPositionAsOffsetCenter();
        }
        //-----------------------------------------------------------------------        
        public void OffsetUserCoordinatesOriginByAngles(float panAngle, float tiltAngle)
        {
            string methodName = "::OffsetUserCoordinatesOriginByAngles";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Shifts the user coordinate origin by the given angles instead of using the present
            // position.
            PanTiltController.OffsetUserCoordinatesOriginByAngles(panAngle, tiltAngle);
        }

        //-----------------------------------------------------------------------        
        public void ClearOffsetCenter()
        {
            string methodName = "::ClearOffsetCenter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.ClearOffsetCenter();
        }
        //-----------------------------------------------------------------------        
        public void SetHomeCoordinates(float pan, float tilt)
        {
            string methodName = "::SetHomeCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SetHomeCoordinates(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void SetStowCoordinates(float pan, float tilt)
        {
            string methodName = "::SetStowCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SetStowCoordinates(pan, tilt);
        }
        //-----------------------------------------------------------------------        
        public void SavePresentPositionAsSoftLimit(AxisDirectionType softLimitAxisAndDirection)
        {
            string methodName = "::SavePresentPositionAsSoftLimit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SavePresentPositionAsSoftLimit(softLimitAxisAndDirection);
        }
        //-----------------------------------------------------------------------        
        public void SetPanAndTiltAxisInversion(bool inverted)
        {
            string methodName = "::SetPanAndTiltAxisInversion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // One flag inverts both axes together; the state is reported back through
            // InvertedStatus.
            PanTiltController.SetPanAndTiltAxisInversion(inverted);
        }
        //-----------------------------------------------------------------------        
        public void SavePresentPositionToSetpoint(int number)
        {
            string methodName = "::SavePresentPositionToSetpoint(int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.SavePresentPositionToSetpoint(number);
        }
        //-----------------------------------------------------------------------        
        public void ClearAllSetpoints()
        {
            string methodName = "::ClearAllSetpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Clears every stored setpoint at once; the controller reports the new list through
            // the "Setpoints" event.
            PanTiltController.ClearAllSetpoints();
        }
        //-----------------------------------------------------------------------        
        public void SetFactoryOrigin()
        {
            string methodName = "::SavePresentPositionAsFactoryOrigin";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // The factory origin calls go through IPanTiltController, so a controller that does
            // not implement that interface raises InvalidCastException after the connection check
            // has passed.
            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            ((IPanTiltController)PanTiltController).SetFactoryOrigin();
        }
        //-----------------------------------------------------------------------        
        public void SetFactoryOrigin(float panAngle, float tiltAngle)
        {
            string methodName = "::SetFactoryOrigin(float, float)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            ((IPanTiltController)PanTiltController).SetFactoryOrigin(panAngle, tiltAngle);
        }
        //-----------------------------------------------------------------------        
        public void ReadFactoryOrigin()
        {
            string methodName = "::ReadFactoryOrigin";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            ((IPanTiltController)PanTiltController).ReadFactoryOrigin();
        }
        //-----------------------------------------------------------------------        
        public void RestoreDefaults()
        {
            string methodName = "::RestoreDefaults";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            PanTiltController.RestoreDefaults();
        }
        //-----------------------------------------------------------------------        
        public void ClearAllSoftLimits()
        {
            string methodName = "::ClearAllSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!PanTiltControllerConnected)
            {
                throw new InvalidOperationException("PanTiltControllerConnected == false");
            }
            // Clears all soft limits; SoftLimits reflects the change after the controller raises
            // "SoftLimits".
            PanTiltController.ClearAllSoftLimits();
        }

        //-----------------------------------------------------------------------
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            // Both Has flags are cleared before the base class parses, so only subordinates that
            // the XML enables come out true. For a Custom device, any subordinate whose flag
            // stayed false is then removed. Named types keep whatever the base class built.
            // Exceptions are traced and thrown again.
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            try
            {
                HasAudioStreamer = false;
                HasPanTilt = false;

                base.ReadXml(reader, endElementName);

                switch (TelvotecType)
                {
                    case TelvotecDeviceTypes.Custom:
                        if (!HasAudioStreamer)
                        {
                            RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        }
                        if (!HasPanTilt)
                        {
                            RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                        }
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdTypes.Error,
                    ex.ToString());
                throw ex;
            }
        }        //-----------------------------------------------------------------------
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Writing is entirely left to the base class; the XmlIgnore properties here are not
            // written.
            base.WriteXml(writer);
        }


        //-----------------------------------------------------------------------
        public override void FromHashtable(Hashtable hashtable)
        {
            // Same sequence as ReadXml but for hashtable input: clear the flags, let the base
            // class load, then remove disabled subordinates for Custom devices only.
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);
            try
            {
                HasAudioStreamer = false;
                HasPanTilt = false;

                base.FromHashtable(hashtable);

                switch (TelvotecType)
                {
                    case TelvotecDeviceTypes.Custom:
                        if (!HasAudioStreamer)
                        {
                            RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        }
                        if (!HasPanTilt)
                        {
                            RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                        }
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        break;
                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdTypes.Error,
                    ex.ToString());
                throw ex;
            }
        }
        //-----------------------------------------------------------------------
        #endregion Public Methods
        #region Protected Methods (21)
        
        protected override void InitializeProperties()
        {
            // Sets the end element name after the base class has initialized, so XML reading stops
            // at this class's own closing element.
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            base.InitializeProperties();
            ReadXmlEndElementName = TelvotecPanTiltDevice.className;
        }
        //-----------------------------------------------------------------------
        protected override void OpenConnection()
        {
            // Each connection gets a new statistics object before the base class connects.
            // HandlePanTiltPropertyChanged copies controller counters into it, so it must exist
            // before DataStats events arrive.
            string methodName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Setup stats for this class
            ControlDataStats = new VpnTranscieverStatistics();

            // Main work for this class
            base.OpenConnection();
        }
        //-----------------------------------------------------------------------
        protected override void CloseConnection(string reason)
        {
            // Adds only a trace; the reason is passed through to the base class.
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Execute Base Class close connection
            base.CloseConnection(reason);
        }
        //-----------------------------------------------------------------------
        protected override void DeviceConnect(ICommunicationsDevice device)
        {
            // Adds only a trace; connecting each subordinate is done by the base class.
            string methodName = "::DeviceConnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            base.DeviceConnect(device);
        }
        //-----------------------------------------------------------------------
        protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            // Only Custom is handled here: web page port 0, address IPAddress.Any and remote port
            // 0. The base class sets up every other type. TelvotecType is set after the switch, so
            // base work still sees the previous type.
            string methodName = "::CreateTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);
            switch (telvotecDeviceType)
            {
                case TelvotecDeviceTypes.Custom:
                    WebPagePort = 0;
                    RemoteIpAddress = IPAddress.Any.ToString();
                    RemotePort = 0;
                    break;
                default:
                    base.CreateTelvotecDeviceType(telvotecDeviceType);
                    break;
            }
            TelvotecType = telvotecDeviceType;
        }
        //-----------------------------------------------------------------------
        protected override void InitializeTelvotecDeviceType()
        {
            // Sets the Has flags and description for each type. RX gets both flags and keeps its
            // description, and Custom clears only HasPanTilt, leaving HasAudioStreamer as it was.
            // An unknown type logs an error and is described as "unknown device". The base class
            // implementation is not called.
            string methodName = "::InitializeTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            switch (TelvotecType)
            {
                case TelvotecDeviceTypes.TELVOTEC_RX:
                    HasAudioStreamer = true;
                    HasPanTilt = true;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    DeviceDescription = DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION;
                    HasAudioStreamer = true;
                    HasPanTilt = false;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    DeviceDescription = DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION;
                    HasAudioStreamer = true;
                    HasPanTilt = false;
                    break;
                case TelvotecDeviceTypes.Custom:
                    DeviceDescription = DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION;
                    HasPanTilt = false;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdTypes.Error,
                        TelvotecPanTiltDevice.className + methodName);
                    DeviceDescription = "unknown device";
                    break;
            }

        }
        //-----------------------------------------------------------------------
        protected override void UpdateCompositeProperties()
        {
            string methodName = "::UpdateCompositeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Parts are joined with ". "; the trailing separator is cut off at the end of each
            // build.
            char separatorChar = '.';
            String separator = separatorChar.ToString() + " ";

            // The early exits for not connected, connecting, and powered-off MNS or RX devices set
            // fixed texts and still log the connection interval. SatelliteStatus is written only
            // on these paths.
            if (NotConnected)
            {			
                Status = "Disconnected";
                Activity = "none";
                SatelliteStatus = "Disconnected";
                LogConnectionInterval();
                return;
            }

            if (ConnectionState == ConnectionStateType.Connecting)
            {			
                Status = "Connecting";
                Activity = "none";
                SatelliteStatus = "Disconnected";
                LogConnectionInterval();
                return;
			}
            if ((PowerState == false) && ((TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS) || (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)))
            {			
                Status = "Power Off";
                Activity = "none";
                SatelliteStatus = "Disconnected";
                LogConnectionInterval();
                return;
			}

            // statusBuild holds problems and activityBuild holds what is happening. Both can be
            // added to by the audio part and the pan-tilt part, and they are joined further below.
            List<string> statusBuild = new List<string>();
            List<string> activityBuild = new List<string>();
            Boolean playing = false; // need to correlate with audio active

            if (HasAudioStreamer)
            {
                if (AudioStreamer.Reconnecting)
                {
                    statusBuild.Add("Audio Streamer Reconnecting");
                }
                else if ((AudioStreamer.ConnectionState == ConnectionStateType.unknown) || 
                         (AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected))
                {
                    statusBuild.Add("Audio Streamer Disconnected");
                }
                else if (AudioStreamer.ConnectionState == ConnectionStateType.Connecting)
                {
                    statusBuild.Add("Audio Streamer Connecting");
                }
                else
                {
                    // Any stream state other than Stopped or Paused counts as playing, for example
                    // a buffering state.
                    if ((AudioStreamProperties.State != AudioStreamerLibrary.AudioIo.AudioStateType.Stopped) &&
                        (AudioStreamProperties.State != AudioStreamerLibrary.AudioIo.AudioStateType.Paused))
                    {
                        playing = true;
                        activityBuild.Add("Playing Stream");
                    }

                    if (Barix != null)
                    {
                        // Only an audio controller that implements
                        // IBarixControllerCustomTelvotecFirmware supplies PIO and firmware status.
                        var barixCustomGalteRex = Barix.AudioController as IBarixControllerCustomTelvotecFirmware;
                        if (barixCustomGalteRex != null)
                        {
                            // For 360X, PIO17 set adds "Amplifiers On" to activity. Otherwise
                            // "Amplifiers Off" goes into status, but only while playing or while
                            // the firmware is not idle, so an idle device with amplifiers off
                            // shows no problem.
                            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
                            {
                                if (barixCustomGalteRex.PIO17)
                                {
                                    activityBuild.Add("Amplifiers On");
                                }
                                else if (playing || (barixCustomGalteRex.Status != AudioStreamerLibrary.Protocol.Barix.Custom.BarixCustomFirmwareStatus.idle))
                                {
                                    statusBuild.Add("Amplifiers Off");
                                }
                            }
                            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
                            {
                                if (barixCustomGalteRex.PIO11 == false)
                                {
                                    activityBuild.Add("A/C Disconnected");
                                }
                                if (barixCustomGalteRex.PIO17)
                                {
                                    activityBuild.Add("Amplifiers On");
                                }
                            }

                            // If the stream state did not show playing, the firmware status can
                            // still mark playback, from a live stream or from a local file.
                            if (!playing)
                            {
                                if (barixCustomGalteRex.Status == AudioStreamerLibrary.Protocol.Barix.Custom.BarixCustomFirmwareStatus.playing_live_stream)
                                {
                                    playing = true;
                                    activityBuild.Add("Playing Stream");
                                }
                                else if (barixCustomGalteRex.Status == AudioStreamerLibrary.Protocol.Barix.Custom.BarixCustomFirmwareStatus.playing_local_file)
                                {
                                    playing = true;
                                    activityBuild.Add("Playing Local File");
                                }
                            }
                        }
                    }
                }
            }
 
            if (HasPanTilt)
            {
                if (PanTiltController.Reconnecting)
                {
                    statusBuild.Add("Pan-tilt Reconnecting");
                }
                else if ((PanTiltController.ConnectionState == ConnectionStateType.unknown) ||
                        (PanTiltController.ConnectionState == ConnectionStateType.Not_Connected))
                {                
                    statusBuild.Add("Pan-tilt Disconnected");
                }
                else if (PanTiltController.ConnectionState == ConnectionStateType.Connecting)
                {
                    statusBuild.Add("Pan-tilt Connecting");
                }
                else
                {
                    // Fault text is built only when ErrorStatus is not None. Drive details are
                    // added only when they report HasError.
                    String fault = String.Empty;
                    if (PanTiltController.ErrorStatus != PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None)
                    {
                        fault += PanTiltController.ErrorStatus.ToString() + separator;

                        if (PanTiltController.PanDriveDetailStatus.HasError)
                        {
                            fault += PanTiltController.PanDriveDetailStatus.ToString() + separator;
                        }
                        if (PanTiltController.TiltDriveDetailStatus.HasError)
                        {
                            fault += PanTiltController.TiltDriveDetailStatus.ToString() + separator;
                        }                            
                    }

                    // separatorChar is '.', so commas inside detail text become dots. For example
                    // "X. " plus "a,b. " becomes "X. a.b. ", and trimming at the last ". " leaves
                    // "X. a.b".
                    if ((separatorChar != ',') && fault.Contains(','))
                    {
                        fault = fault.Replace(',', separatorChar);
                    }

                    if(fault.Contains(separator))
                    {
                        fault = fault.Remove(fault.LastIndexOf(separator));
                    }
                    if (String.IsNullOrEmpty(fault) == false)
                    {
                        statusBuild.Add(fault);
                    }

                    // The coordinates are always added, so this list is never empty. The result
                    // reads like "Pan-Tilt: <coords>,moving,error: X Y", with underscores in the
                    // error name turned into spaces and the final comma dropped.
                    List<string> moveStatusBuild = new List<string>();
                    moveStatusBuild.Add(PanTiltController.OffsetCoordinates.ToString());
                    if (PanTiltController.MoveStatus)
                    {
                        moveStatusBuild.Add("moving");
                    }
                    if (PanTiltController.ErrorStatus != PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None)
                    {
                        moveStatusBuild.Add("error: " + PanTiltController.ErrorStatus.ToString().Replace('_',' '));
                    }
                    if (moveStatusBuild.Count > 0)
                    {
                        string pan_tilt = "Pan-Tilt: ";
                        foreach (string str in moveStatusBuild)
                        {
                            pan_tilt += str + ",";
                        }
                        activityBuild.Add(pan_tilt.Substring(0, pan_tilt.Length - 1));
                    }
                }
            }

            // Only logged; the value found here, not AudioActive, decides whether volume is shown
            // below.
            if (AudioActive != playing)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning, 
                    TelvotecPanTiltDevice.className + methodName + ": AudioActive != _audioActive");
            }

            String activity = String.Empty;
            foreach (String str in activityBuild)
            {
                activity += str + separator;
            }

            // The volume is shown when either flag says audio is active. Activity ["Playing
            // Stream"] with volume 75 gives "Playing Stream. 75%".
            if (AudioActive || playing)
            {
                activity += VolumePercentage.ToString() + "%" + separator;
            }

            if (String.IsNullOrEmpty(activity)) 
            {
                activity = "none";
            }
            else
            {
                if (activity.Contains(separator))
                {
                    activity = activity.Remove(activity.LastIndexOf(separator));
                }

                if (String.IsNullOrEmpty(activity))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.BugHunt,
                        TelvotecPanTiltDevice.className + methodName);
                }
            }

            String status = String.Empty;
            foreach (string str in statusBuild)
            {
                status += str + separator;
            }

            // No problems gives "OK" with no activity appended. Otherwise, while audio is active,
            // the activity text is appended, for example "Pan-tilt Connecting. Playing Stream.
            // 75%".
            if (String.IsNullOrEmpty(status)) 
            {
                status = "OK";
            }
            else
            {
                if (AudioActive || playing)
                {
                    status += activity + separator;
                }
                if (status.Contains(separator))
                {
                    status = status.Remove(status.LastIndexOf(separator));
                }

                if (String.IsNullOrEmpty(status))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.BugHunt,
                        TelvotecPanTiltDevice.className + methodName);
                }
            }

            Status = status;
            Activity = activity;
            LogConnectionInterval();
        }
        //-----------------------------------------------------------------------

        protected virtual void HandlePanTiltPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handles every property change from the controller. It first mirrors connection state
            // when the pan-tilt stands alone, then re-raises the change and refreshes the
            // composite text for properties that affect it.
            string methodName = "::HandlePanTiltPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            Boolean standalonePanTilt = false;
            // The pan-tilt is treated as standalone only when it is the first device in the list
            // and the type is Custom. Otherwise the controller's connection does not drive this
            // device's state.
            if (this.GetDevice(0) is PanTiltLibrary.Devices.IPanTiltDevice)
            {
                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    standalonePanTilt = true;
                }
            }
            if (standalonePanTilt)
            {

                // Standalone Pan-Tilt
                if ((NotConnected == false) && (PanTiltController.NotConnected))
                {
                    // A controller that drops while this device counts as connected triggers
                    // either a background reconnect or a full close, depending on this device's
                    // own ReconnectLostConnection.
                    if (ReconnectLostConnection)
                    {
                        ReconnectInBackground();
                    }
                    else
                    {
                        this.CloseConnection("Pan-Tilt disconnect");
                    }
                }
                // The composite's state follows the controller's after any reconnect or close has
                // been started. MAC and name are copied only after startup, since before that they
                // may be incomplete.
                ConnectionState = PanTiltController.ConnectionState;
                if (StartupComplete)
                {
                    MacAddress = PanTiltController.MacAddress;
                    DeviceName = PanTiltController.DeviceName;
                }
            }

            switch (e.PropertyName)
            {
                case "StartupComplete":
                    // StartupComplete, ConnectionState, Reconnecting, Jog, JogSpeed and the
                    // default case keep the controller as sender. The other cases re-raise with
                    // this device as sender.
                    HandlePropertyChanged(sender, e);
                    if (!StartupComplete)
                    {
                        // Once startup is marked complete it is not checked again; until then each
                        // controller startup event re-evaluates it.
                        StartupComplete = IsStartupComplete();
                    }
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
                case "Jog":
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
                case "DataStats":
                    Boolean forwardUp = false;
                    // Counters are copied only when the DataStats sender is the controller's own
                    // Tx or Rx statistics object and the checked byte count is nonzero.
                    // UpdateDataStats then runs once per copy.
                    if (sender == PanTiltController.DataStats.TxData)
                    {
                        if (PanTiltController.DataStats.TxData.Bytes != 0)
                        {
                            forwardUp = true;
                            ControlDataStats.TxData.Bytes = PanTiltController.DataStats.TxData.Bytes;
                            ControlDataStats.TxData.LostBytes = PanTiltController.DataStats.TxData.LostBytes;
                            ControlDataStats.TxProtocolData.Bytes = PanTiltController.DataStats.TxProtocolData.Bytes;
                            ControlDataStats.TxProtocolData.LostBytes = PanTiltController.DataStats.TxProtocolData.LostBytes;
                            ControlDataStats.TxVpnData.Bytes = PanTiltController.DataStats.TxVpnData.Bytes;
                            ControlDataStats.TxVpnData.LostBytes = PanTiltController.DataStats.TxVpnData.LostBytes;
                        }
                    }
                    else if (sender == PanTiltController.DataStats.RxData)
                    {
                        if (PanTiltController.DataStats.RxVpnData.Bytes != 0)
                        {
                            forwardUp = true;
                            ControlDataStats.RxData.Bytes = PanTiltController.DataStats.RxData.Bytes;
                            ControlDataStats.RxData.LostBytes = PanTiltController.DataStats.RxData.LostBytes;
                            ControlDataStats.RxProtocolData.Bytes = PanTiltController.DataStats.RxProtocolData.Bytes;
                            ControlDataStats.RxProtocolData.LostBytes = PanTiltController.DataStats.RxProtocolData.LostBytes;
                            ControlDataStats.RxVpnData.Bytes = PanTiltController.DataStats.RxVpnData.Bytes;
                            ControlDataStats.RxVpnData.LostBytes = PanTiltController.DataStats.RxVpnData.LostBytes;
                        }
                    }
                    if (forwardUp)
                    {
                        UpdateDataStats();
                    }
                    break;
                // Any property not listed is still forwarded with the original sender, but Status
                // and Activity are not rebuilt.
                default:
                    HandlePropertyChanged(sender, e);
                    break;
            }
        }

        protected override bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            // The base comparison must pass first. After that, two nulls are equal and both
            // objects must be TelvotecPanTiltDevice. This class adds no field comparisons of its
            // own.
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (!base.Equals(a, b))
            {
                return false;
            }

            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a is TelvotecPanTiltDevice == false) ||
                (b is TelvotecPanTiltDevice == false))
            {
                return false;                
            }

            // Nothing left to compare

            return true;
        }
        //-----------------------------------------------------------------------
        protected override bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            // Matches a device against a discovery response; only Barix responses are compared
            // here and every other kind is passed to the base class.
            string methodName = "::Equals(ITelvotecDevice, CommonLibrary.Protocol.IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Two nulls are equal, and a single null is not. A device that is not an
            // ITelvotecDevice never matches a response.
            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a is ITelvotecDevice == false) ||
                (b == null))
            {
                return false;
            }

            if (b is BarixDiscoveryResponse)
            {
                // The type, HasAudioStreamer and Barix control port checks read this instance.
                // Address, stream port, MAC, description and name are read from a. A match needs
                // all of them equal.
                if ((TelvotecType != TelvotecDeviceTypes.TELVOTEC_Streamer) ||
                    !HasAudioStreamer || 
                    this.Barix == null)
                {
                    return false;
                }

                BarixDiscoveryResponse barixDiscoveryResponse = b as BarixDiscoveryResponse;
                if (a.RemoteIpAddress != barixDiscoveryResponse.IpAddress)
                {
                    return false;
                }
                ITelvotecDevice telvotec = a as ITelvotecDevice;
                if (Barix.RemotePort != barixDiscoveryResponse.ControlPort)
                {
                    return false;
                }
                if (telvotec.AudioStreamer.RemotePort != barixDiscoveryResponse.StreamPort)
                {
                    return false;
                }
                if (telvotec.MacAddress != barixDiscoveryResponse.MacAddress)
                {
                    return false;
                }
                if (telvotec.AudioStreamer.DeviceDescription != barixDiscoveryResponse.DeviceDescription)
                {
                    return false;
                }
                if (telvotec.DeviceName != barixDiscoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else
            {
                return base.Equals(a, b);                
            }

            // Nothing left to compare
            return true;
        }
        //-----------------------------------------------------------------------

        protected override void ParseXml(XmlReader reader)
        {
            // Non-element nodes are skipped with a warning and do not reach the base parser.
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart, 
                TelvotecPanTiltDevice.className + methodName);

            if (reader.NodeType != XmlNodeType.Element)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdTypes.Warning,
                    TelvotecPanTiltDevice.className + methodName + ": reader.NodeType != XmlNodeType.Element");
                return;
            }

            base.ParseXml(reader);
        }
        //-----------------------------------------------------------------------
        protected override void ToHashtable(Hashtable hashtable)
        {
            // Adds only a trace; every entry is written by the base class.
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            base.ToHashtable(hashtable);
        }
        //-----------------------------------------------------------------------
        protected override void FromHashtable(DictionaryEntry entry)
        {
            // Each entry is passed unchanged to the base class.
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            base.FromHashtable(entry);
        }
        //-----------------------------------------------------------------------
        #endregion Protected Methods
        #region Private Methods (5)
        private static void telvotecFromDiscovery(TelvotecPanTiltDevice telvotec, IDiscoveryResponse discoveryResponse)
        {
            // Picks the specific overload from the runtime type, checked in the order MikroTik,
            // Barix, Axis, Lantronix, Moxa. The as-cast gives each call a static type that selects
            // that overload. Any other kind throws NotSupportedException.
            string methodName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                TelvotecPanTiltDevice.telvotecFromDiscovery(telvotec, discoveryResponse as MikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                TelvotecPanTiltDevice.telvotecFromDiscovery(telvotec, discoveryResponse as BarixDiscoveryResponse);
            }
            else if (discoveryResponse is AxisDiscoveryResponse)
            {
                TelvotecPanTiltDevice.telvotecFromDiscovery(telvotec, discoveryResponse as AxisDiscoveryResponse);
            }
            else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
            {
                TelvotecPanTiltDevice.telvotecFromDiscovery(telvotec, discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse);
            }
            else if (discoveryResponse is MoxaDiscoveryResponse)
            {
                TelvotecPanTiltDevice.telvotecFromDiscovery(telvotec, discoveryResponse as MoxaDiscoveryResponse);
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        //------------------------------------------------------------------------
        private static void telvotecFromDiscovery(TelvotecPanTiltDevice telvotec, BarixDiscoveryResponse barixDiscoveryResponse)
        {
            string methodName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Settings are loaded first so that the discovered values assigned afterwards override
            // them. The composite's RemotePort takes the stream port, not the control port, and
            // its web page port is set to 0.
            telvotec.LoadOptionSettings();
            telvotec.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            telvotec.MacAddress = barixDiscoveryResponse.MacAddress;
            telvotec.DeviceName = barixDiscoveryResponse.DeviceName;
            telvotec.RemotePort = barixDiscoveryResponse.StreamPort;
            telvotec.WebPagePort = 0;

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
                telvotec.AudioStreamer.MacAddress = barixDiscoveryResponse.MacAddress;
                telvotec.AudioStreamer.DeviceName = barixDiscoveryResponse.DeviceName;
                telvotec.AudioStreamer.RemotePort = barixDiscoveryResponse.StreamPort;
                telvotec.AudioStreamer.DeviceDescription = barixDiscoveryResponse.DeviceDescription;
                telvotec.AudioStreamer.WebPagePort = 0;

                // Only a BarixStreamingDevice takes the RTP stream port and the control port;
                // other audio streamer types get just the common fields.
                BarixStreamingDevice barixStreamingDevice = telvotec.AudioStreamer as BarixStreamingDevice;
                if (barixStreamingDevice != null)
                {
                    barixStreamingDevice.RtpStreamPort = barixDiscoveryResponse.StreamPort;
                    barixStreamingDevice.ControlPort = barixDiscoveryResponse.ControlPort;
                }
            }

            // Update any relevant subordinate services
            foreach(ICommunicationsDevice device in telvotec.DeviceList)
            {
                // Every subordinate that is an INetworkDevice, the pan-tilt controller included,
                // is pointed at the discovered address. Others are skipped.
                INetworkDevice networkDevice = device as INetworkDevice;
                if (networkDevice == null)
                {
                    continue;
                }
                networkDevice.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
            return;
        }
        //-----------------------------------------------------------------------
        private static void telvotecFromDiscovery(TelvotecPanTiltDevice telvotec, MoxaDiscoveryResponse moxaDiscoveryResponse)
        {
            string methodName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            // Loads settings first, then applies the discovered address, MAC, name and control
            // port to the composite, with its web page port set to 80.
            telvotec.LoadOptionSettings();
            telvotec.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            telvotec.MacAddress = moxaDiscoveryResponse.MacAddress;
            telvotec.DeviceName = moxaDiscoveryResponse.DeviceName;
            telvotec.RemotePort = moxaDiscoveryResponse.ControlPort;
            telvotec.WebPagePort = 80;

            // The controller is filled only when HasPanTilt is true. The IDiscoveryResponse
            // constructor ensures this by calling AddDevice first.
            if (telvotec.HasPanTilt)
            {
                telvotec.PanTiltController.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
                telvotec.PanTiltController.RemotePort = moxaDiscoveryResponse.ControlPort;
                telvotec.PanTiltController.MacAddress = moxaDiscoveryResponse.MacAddress;
                telvotec.PanTiltController.DeviceName = moxaDiscoveryResponse.DeviceName;
                telvotec.PanTiltController.DeviceDescription = moxaDiscoveryResponse.DeviceDescription;
                telvotec.PanTiltController.WebPagePort = 80;
            }

            // Update any relevant subordinate services
            foreach (ICommunicationsDevice device in telvotec.DeviceList)
            {
                // Every INetworkDevice in the list takes the discovered address, including the
                // controller just filled above.
                INetworkDevice networkDevice = device as INetworkDevice;
                if (networkDevice == null)
                {
                    continue;
                }
                networkDevice.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }
            return;
        }
        //-----------------------------------------------------------------------
        private void panTilt_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Subscribed in AddDevice. It only forwards to the virtual handler, so subclasses
            // change behaviour by overriding HandlePanTiltPropertyChanged.
            string methodName = "::panTilt_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdTypes.MethodStart,
                TelvotecPanTiltDevice.className + methodName);

            HandlePanTiltPropertyChanged(sender, e);
        }
        //-----------------------------------------------------------------------
        #endregion Private Methods
    }
}
