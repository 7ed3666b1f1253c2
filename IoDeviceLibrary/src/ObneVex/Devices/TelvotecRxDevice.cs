using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using AudioAmplifierLibrary;
using AudioAmplifierLibrary.Devices;
using AudioStreamerLibrary;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Properties;
using AudioStreamerLibrary.Protocol.Barix;
using CameraControllerLibrary;
using CameraControllerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;
using IoDeviceLibrary;
using IoDeviceLibrary.Devices;
using IoDeviceLibrary.Protocol.Lantronix;
using MassNotificationLibrary;
using NAudio.Telvotec.Devices;
using PanTiltLibrary;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using RouterLibrary.Protocol.MikroTik;
using RouterLibrary.Devices;
using SpotlightLibrary.Devices;
using VideoStreamerLibrary;
using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;



namespace ObneVex.Devices
{
    /// <summary>
    /// Contains any and all X-axis TELVOTEC control and monitoring functions.
    /// </summary>
    [XmlRoot("TelvotecRxDevice")]
    [ComVisible(false)]
    public class TelvotecRxDevice : TelvotecPanTiltDevice, ITelvotecRxDevice, ITelvotecDevice, ITelvotecBase,
        CommonLibrary.Devices.INetworkControlDevice, CommonLibrary.Devices.INetworkSocketDevice,
        CommonLibrary.Devices.INetworkDevice, CommonLibrary.Devices.ICommunicationsDevice,
        IXmlSerializable, IDisposable, CommonLibrary.Protocol.JSON.IJsonSerializable, INotifyPropertyChanged,
        CommonLibrary.Devices.IControlDevice, CommonLibrary.Devices.IControlStatistics, CommonLibrary.Devices.ILocationDevice,
        CommonLibrary.BaseTypes.ISpatialCoordinate3d, CommonLibrary.BaseTypes.ISpatialCoordinate,
        NAudio.Telvotec.Devices.IVolumeDevice, NAudio.Telvotec.Devices.IVolumeControl, ITelvotecNetworkAudioDevice,
        AudioStreamerLibrary.AudioIo.IAudioStreamPlayer, NAudio.Telvotec.Devices.IAudioPlayer,
        PanTiltLibrary.Devices.IPanTiltController, PanTiltLibrary.Devices.IPanTilt, CameraControllerLibrary.Devices.ICameraZoom
    {



        /// <summary>
        /// Prefix for every trace message in this class. Each method appends its own ns string, so
        /// a trace reads like TelvotecRxDevice::AddDevice.
        /// </summary>
        public const string className = "TelvotecRxDevice";

        /// <summary>
        /// Element name in the XML form of the tour controller, and its key in the hashtable form.
        /// WriteXml and ToHashtable write under it, and ParseXml and FromHashtable(DictionaryEntry)
        /// match on it. The writers and readers must keep using the same string, or previously
        /// saved tours are no longer recognised when read back.
        /// </summary>
        private const string XML_TelvotecTourController = "Tour";



        /// <summary>
        /// A TELVOTEC_RX unit is always configurable. A Custom unit is configurable when the part
        /// GetDevice(0) returns is a MikroTik router or a Moxa device. Every other type, and a
        /// Custom unit led by another kind of part, falls back to the base rule.
        /// </summary>
        [XmlIgnore]
        public override bool IsConfigurable
        {
            get
            {
                if (this.TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
                {
                    return true;
                }

                // For a Custom unit the concrete type of this lead part decides the answer, so
                // moving parts with SetDeviceIndex, or replacing one through AddDevice (which
                // appends the new part at the end), can change the result.
                CommonLibrary.Devices.ICommunicationsDevice device = this.GetDevice(0);
                if (this.TelvotecType == TelvotecDeviceTypes.Custom &&
                    (device is RouterLibrary.Devices.MikroTikRouterDevice || device is PanTiltLibrary.Devices.MoxaDevice))
                {
                    return true;
                }

                return base.IsConfigurable;
            }
        }



        /// <summary>
        /// Returns True if this TELVOTEC contains a router to use for powering 
        /// the rest of the system OR if this TELVOTEC contains a MikroTikRouterDevice
        /// that was manually started up by docking it in an AC Unit.
        /// </summary>
        [XmlIgnore]
        public override bool HasPowerControl
        {
            // RX and 360X units answer from the router: no router means no power control, an
            // unconnected unit answers true, and a connected unit defers to the router's IsAcUnit
            // flag. A Custom unit answers from the type of the part GetDevice(0) returns. A router
            // lead defers to this.Router.IsAcUnit, and a Barix streamer lead is true only when it
            // runs the TELVOTEC custom firmware. Any other lead, and any other unit type, takes
            // the base answer.
            get
            {
                if (this.TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX || this.TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
                {
                    // Checked before NotConnected so that a unit without a router never claims
                    // power control, even while it is offline.
                    if (!this.HasRouter)
                    {
                        return false;
                    }

                    if (this.NotConnected)
                    {
                        // There is no way to determine if this TELVOTEC contains an AC unit 
                        // if the Router isn't connected so we return true in this instance
                        // so that OCC can apply calculations and delay intervals if needed.
                        return true;
                    }

                    // Reached only with a router present and the unit connected.
                    return Router.IsAcUnit;
                }

                if (this.TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    CommonLibrary.Devices.ICommunicationsDevice device = this.GetDevice(0);
                    if (device is RouterLibrary.Devices.IRouterDevice)
                    {
                        return this.Router.IsAcUnit;
                    }
                    else if (device is AudioStreamerLibrary.Devices.BarixStreamingDevice)
                    {
                        // The firmware type is read from this.AudioStreamer, not from the device
                        // returned by GetDevice(0).
                        return (this.AudioStreamer.ExstreamerFirmware == AudioStreamerLibrary.Devices.ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
                    }
                }

                return base.HasPowerControl;
            }
        }



        [XmlIgnore]
        public override bool HasVolumeControl
        {
            // No volume control while the unit is anything but Connected, including Connecting.
            // With an amplifier present, the answer depends only on whether the amplifier is
            // connected, and the base rule is never consulted.
            get
            {
                // Compared against Connected exactly, so the Connecting state also yields false.
                if (this.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasAudioAmplifier)
                {
                    return this.AudioAmplifierConnected;
                }

                return base.HasVolumeControl;
            }
        }



        [XmlIgnore]
        public override double VolumePercentage
        {
            // With an amplifier, the volume is read from it; otherwise from the base. The getter
            // does not check the connection, so it can return a stale value while offline.
            get
            {
                if (this.HasAudioAmplifier)
                {
                    return this.AudioAmplifier.VolumePercentage;
                }

                return base.VolumePercentage;
            }

            // A value set while the unit is not connected is dropped, not queued: nothing is
            // forwarded and no later connect replays it. Connected units send the value to the
            // amplifier if there is one, otherwise through the base setter.
            set
            {
                if (this.NotConnected)
                {
                    return;
                }

                if (this.HasAudioAmplifier)
                {
                    this.AudioAmplifier.VolumePercentage = value;
                }
                else
                {
                    base.VolumePercentage = value;
                }
            }
        }



        [XmlIgnore]
        public override int VolumePercentageLimit
        {
            // Read from the amplifier when present, otherwise from the base.
            get
            {
                if (this.HasAudioAmplifier)
                {
                    return this.AudioAmplifier.VolumePercentageLimit;
                }
                else
                {
                    return base.VolumePercentageLimit;
                }

            }

            // The limit is written to the amplifier when one is present; failing that, to the
            // audio streamer. With neither part, nothing is written, no base setter runs, and the
            // defaults below stay untouched.
            set
            {
                // Tracks whether the owning part's limit really moved. Setting the value a part
                // already holds does not touch the stored defaults.
                bool changed = false;
                if (this.HasAudioAmplifier)
                {
                    if (this.AudioAmplifier.VolumePercentageLimit != value)
                    {
                        changed = true;
                        this.AudioAmplifier.VolumePercentageLimit = value;
                    }
                }
                else if (this.HasAudioStreamer)
                {
                    if (this.AudioStreamer.VolumePercentageLimit != value)
                    {
                        changed = true;
                        this.AudioStreamer.VolumePercentageLimit = value;
                    }
                }

                // A changed limit becomes the default in all three DataManager singletons. Each
                // one is written and saved only if its own stored default differs. Example: the
                // amplifier holds 80 and the limit is set to 90. The amplifier takes 90, then
                // every manager whose default is not 90 is updated and saved. Setting 90 again
                // changes nothing and saves nothing.
                if (changed)
                {
                    if (AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
                    {
                        AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                        AudioAmplifierLibrary.DataManager.Instance.Save();
                    }

                    if (AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
                    {
                        AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                        AudioStreamerLibrary.DataManager.Instance.Save();
                    }

                    if (MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
                    {
                        MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                        MassNotificationLibrary.DataManager.Instance.Save();
                    }
                }
            }
        }



        /// <summary>
        /// Gets the current TELVOTEC mute setting. A value of true indicates
        /// that the TELVOTEC's audio stream is muted.
        /// </summary>
        [XmlIgnore]
        public override bool Mute
        {
            // The amplifier's mute state wins when an amplifier exists; otherwise the base state
            // is returned.
            get
            {
                if (this.HasAudioAmplifier)
                {
                    return this.AudioAmplifier.Mute;
                }

                return base.Mute;
            }

            // Routed the same way as the getter. Unlike VolumePercentage, this setter applies even
            // while the unit is not connected.
            set
            {
                if (this.HasAudioAmplifier)
                {
                    this.AudioAmplifier.Mute = value;
                }
                else
                {
                    base.Mute = value;
                }
            }
        }



        [XmlIgnore]
        public override bool VolumeControlEnabled
        {
            // Evaluated in order. The unit must be Connected. With an amplifier, the amplifier
            // must be connected. Without one but with a streamer, the streamer must be connected.
            // At least one of the two must be connected. After that, a true PowerState enables
            // control, and so does a unit without a router.
            get
            {
                if (this.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasAudioAmplifier)
                {
                    if (this.AudioAmplifierConnected == false)
                    {
                        return false;
                    }
                }
                else if (this.HasAudioStreamer && this.AudioStreamerConnected == false)
                {
                    return false;
                }

                // This catches units that have neither part: both flags are false, so control is
                // disabled.
                if ((this.AudioAmplifierConnected == false) &&
                    (this.AudioStreamerConnected == false))
                {
                    return false;
                }

                // Example: a connected unit with a connected amplifier, a router and PowerState
                // false passes every earlier check, skips both returns, and gets false from the
                // last line. The same unit without a router gets true.
                if (this.PowerState == true)
                {
                    return true;
                }

                if (this.HasRouter == false)
                {
                    return true;
                }

                return this.PowerState;
            }
        }



        [XmlIgnore]
        public override int SplTargetDistance
        {
            // Read from the amplifier when present, otherwise from the base.
            get
            {
                if (this.HasAudioAmplifier)
                {
                    return this.AudioAmplifier.SplTargetDistance;
                }

                return base.SplTargetDistance;
            }
        }



        [XmlIgnore]
        public override double SplAtOneMeter
        {
            // With a connected amplifier, the value is computed by AudioAmplifierDevice.GetSpl for
            // one meter from the amplifier's gain and a fixed third argument. A present but
            // disconnected amplifier gives 0 rather than falling back to the base. No amplifier
            // means the base value.
            get
            {
                if (this.HasAudioAmplifier)
                {
                    if (this.AudioAmplifierConnected)
                    {
                        return AudioAmplifierLibrary.Devices.AudioAmplifierDevice.GetSpl(1, this.AudioAmplifier.Gain, 151);
                    }
                    else
                    {
                        return 0;
                    }
                }

                return base.SplAtOneMeter;
            }
        }



        /// <summary>
        /// Serialized as a Tour element. Created afresh by InitializeProperties(), and disposed and
        /// set to null by disposeTourController when a type that has no tour is read. Every member
        /// that uses it checks it for null first.
        /// </summary>
        [XmlElement(XML_TelvotecTourController, IsNullable = false)]
        public TelvotecTourController TourController { get; private set; }



        [XmlIgnore]
        public override bool TourIsRunning
        {
            // Reports running when either the tour controller or the base reports running. Without
            // a controller, only the base flag counts.
            get
            {
                if (this.TourController == null)
                {
                    return base.TourIsRunning;
                }

                return (this.TourController.TourIsRunning ||
                        base.TourIsRunning);
            }

            // The base flag is always set, and the controller flag too when a controller exists.
            // Both therefore agree after a set, until one of them changes on its own.
            set
            {
                base.TourIsRunning = value;

                if (this.TourController == null)
                {
                    return;
                }

                this.TourController.TourIsRunning = value;
            }
        }



        /// <summary>
        /// Set only by AddDevice and RemoveDevice for MikroTik_Router. HasRouter is also set
        /// directly by InitializeTelvotecDeviceType and by the XML and hashtable readers, so the
        /// flag and this field can disagree. The connection checks below therefore test both.
        /// </summary>
        [XmlIgnore]
        public MikroTikRouterDevice Router
        {
            get;
            private set;
        }



        /// <summary>
        /// True when the unit type or the loaded data says a router is part of the unit. Many
        /// connection checks in this class also require the router to be connected whenever this
        /// flag is set.
        /// </summary>
        [XmlIgnore]
        public bool HasRouter
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool RouterConnected
        {
            // False when there is no router object, or when the router's state is anything other
            // than Connected, including Connecting.
            get
            {
                if (this.Router == null)
                {
                    return false;
                }

                if (this.Router.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                return true;
            }
        }



        /// <summary>
        /// Pass-through to the router's control port. Reads give 0 without a router, and writes are
        /// silently ignored, so callers cannot tell "no router" from "port 0".
        /// </summary>
        [XmlIgnore]
        public int RouterControlPort
        {
            get
            {
                if (this.Router == null)
                {
                    return 0;
                }

                return this.Router.RemotePort;
            }

            set
            {
                if (this.Router != null)
                {
                    this.Router.RemotePort = value;
                }
            }
        }



        /// <summary>
        /// Router FTP port, with the same 0-when-absent and ignored-write behaviour as the control
        /// port.
        /// </summary>
        [XmlIgnore]
        public int RouterFtpPort
        {
            get
            {
                if (this.Router == null)
                {
                    return 0;
                }

                return this.Router.FtpPort;
            }

            set
            {
                if (this.Router != null)
                {
                    this.Router.FtpPort = value;
                }
            }
        }



        /// <summary>
        /// Router SSH port, with the same 0-when-absent and ignored-write behaviour.
        /// </summary>
        [XmlIgnore]
        public int RouterSshPort
        {
            get
            {
                if (this.Router == null)
                {
                    return 0;
                }

                return this.Router.SshPort;
            }

            set
            {
                if (this.Router != null)
                {
                    this.Router.SshPort = value;
                }
            }
        }



        /// <summary>
        /// Router Telnet port, with the same 0-when-absent and ignored-write behaviour.
        /// </summary>
        [XmlIgnore]
        public int RouterTelnetPort
        {
            get
            {
                if (this.Router == null)
                {
                    return 0;
                }

                return this.Router.TelnetPort;
            }

            set
            {
                if (this.Router != null)
                {
                    this.Router.TelnetPort = value;
                }
            }
        }



        /// <summary>
        /// Router Winbox port, with the same 0-when-absent and ignored-write behaviour.
        /// </summary>
        [XmlIgnore]
        public int RouterWinboxPort
        {
            get
            {
                if (this.Router == null)
                {
                    return 0;
                }

                return this.Router.WinboxPort;
            }

            set
            {
                if (this.Router != null)
                {
                    this.Router.WinboxPort = value;
                }
            }
        }



        /// <summary>
        /// Router web page port, with the same 0-when-absent and ignored-write behaviour. For a
        /// TELVOTEC_RX unit, CreateTelvotecDeviceType copies this value into the unit's own
        /// WebPagePort.
        /// </summary>
        [XmlIgnore]
        public int RouterWebPagePort
        {
            get
            {
                if (this.Router == null)
                {
                    return 0;
                }

                return this.Router.WebPagePort;
            }

            set
            {
                if (this.Router != null)
                {
                    this.Router.WebPagePort = value;
                }
            }
        }



        [XmlIgnore]
        public override bool PanTiltControllerConnected
        {
            // Requires the base to report the pan-tilt controller connected. When HasRouter is
            // set, a missing or not-Connected router also yields false, even if the pan-tilt link
            // itself is up.
            get
            {
                if (base.PanTiltControllerConnected == false)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        /// <summary>
        /// Set only through AddDevice and RemoveDevice for Sony_Visca_Camera_Controller. An Axis
        /// unit gets one from CreateTelvotecDeviceType.
        /// </summary>
        [XmlIgnore]
        public ViscaCameraNetworkDevice CameraController
        {
            get;
            private set;
        }



        /// <summary>
        /// Flag kept next to the field. InitializeTelvotecDeviceType and the readers can change it
        /// without touching the field.
        /// </summary>
        [XmlIgnore]
        public bool HasCameraController
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool CameraControllerConnected
        {
            // Needs the camera object, a Connected camera and, when HasRouter is set, a connected
            // router. Example: camera connected but router Connecting gives false.
            get
            {
                if (this.CameraController == null)
                {
                    return false;
                }

                if (this.CameraController.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        /// <summary>
        /// Camera control port: 0 when there is no camera, and writes ignored when there is none.
        /// </summary>
        [XmlIgnore]
        public int CameraControlPort
        {
            get
            {
                if (this.CameraController == null)
                {
                    return 0;
                }

                return this.CameraController.RemotePort;
            }

            set
            {
                if (this.CameraController != null)
                {
                    this.CameraController.RemotePort = value;
                }
            }
        }



        /// <summary>
        /// Zoom factor of the camera. It reads 0 and ignores writes without a camera. Changes
        /// raised by the camera come back through cameraController_PropertyChanged, which re-raises
        /// them as this unit's own.
        /// </summary>
        [XmlIgnore]
        public int CombinedZoomFactor
        {
            get
            {
                if (this.CameraController == null)
                {
                    return 0;
                }

                return this.CameraController.CombinedZoomFactor;
            }

            set
            {
                if (this.CameraController != null)
                {
                    this.CameraController.CombinedZoomFactor = value;
                }
            }
        }



        /// <summary>
        /// Read-only upper bound for CombinedZoomFactor. It is 0 without a camera, so a caller sees
        /// a 0 to 0 range.
        /// </summary>
        [XmlIgnore]
        public int CombinedZoomFactorMax
        {
            get
            {
                if (this.CameraController == null)
                {
                    return 0;
                }

                return this.CameraController.CombinedZoomFactorMax;
            }
        }



        /// <summary>
        /// Zoom step of the camera, with the same 0-when-absent and ignored-write behaviour as
        /// CombinedZoomFactor.
        /// </summary>
        [XmlIgnore]
        public int CombinedZoomStep
        {
            get
            {
                if (this.CameraController == null)
                {
                    return 0;
                }

                return this.CameraController.CombinedZoomStep;
            }

            set
            {
                if (this.CameraController != null)
                {
                    this.CameraController.CombinedZoomStep = value;
                }
            }
        }



        /// <summary>
        /// Read-only upper bound for CombinedZoomStep, 0 without a camera.
        /// </summary>
        [XmlIgnore]
        public int CombinedZoomStepMax
        {
            get
            {
                if (this.CameraController == null)
                {
                    return 0;
                }

                return this.CameraController.CombinedZoomStepMax;
            }
        }



        [XmlIgnore]
        public override bool AudioStreamerConnected
        {
            // Adds the router rule to the base answer. If the base says the streamer is connected
            // but HasRouter is set and the router is missing or not Connected, the result is
            // false.
            get
            {
                if (base.AudioStreamerConnected == false)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        /// <summary>
        /// Typed as the interface, but AddDevice stores an AudioAmplifierNetworkDevice here. The
        /// port property and the copy constructor cast back to that concrete type.
        /// </summary>
        [XmlIgnore]
        public IAudioAmplifierNetworkDevice AudioAmplifier
        {
            get;
            private set;
        }



        /// <summary>
        /// Set by AddDevice and InitializeTelvotecDeviceType and cleared by RemoveDevice and the
        /// readers. Volume, mute and SPL members switch on this flag rather than on the field.
        /// </summary>
        [XmlIgnore]
        public bool HasAudioAmplifier
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool AudioAmplifierConnected
        {
            // Unlike the other connection checks, this one requires the Has flag as well as the
            // object, and it does not consider the router at all.
            get
            {
                if (this.HasAudioAmplifier == false || this.AudioAmplifier == null)
                {
                    return false;
                }

                if (this.AudioAmplifier.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                return true;
            }
        }



        [XmlIgnore]
        public int AudioAmplifierControlPort
        {
            // Goes through the concrete AudioAmplifierNetworkDevice type. An amplifier of any
            // other implementation reads as 0 and ignores writes, just like a missing one.
            get
            {
                AudioAmplifierNetworkDevice audioAmplifier = this.AudioAmplifier as AudioAmplifierNetworkDevice;
                if (audioAmplifier == null)
                {
                    return 0;
                }

                return audioAmplifier.RemotePort;
            }

            set
            {
                AudioAmplifierNetworkDevice audioAmplifier = this.AudioAmplifier as AudioAmplifierNetworkDevice;
                if (audioAmplifier != null)
                {
                    audioAmplifier.RemotePort = value;
                }
            }
        }



        /// <summary>
        /// Set only by AddDevice and RemoveDevice for Maxa_Beam_Spotlight. The WithoutMaxaBeam
        /// factories skip this slot.
        /// </summary>
        [XmlIgnore]
        public IMaxaBeamNetworkDevice Spotlight
        {
            get;
            private set;
        }



        /// <summary>
        /// Flag kept alongside the field; UpdateCompositeProperties reads the spotlight through
        /// this flag.
        /// </summary>
        [XmlIgnore]
        public bool HasSpotlight
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool SpotlightConnected
        {
            // Needs the spotlight object, a Connected spotlight and, when HasRouter is set, a
            // connected router.
            get
            {
                if (this.Spotlight == null)
                {
                    return false;
                }

                if (this.Spotlight.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        /// <summary>
        /// Spotlight control port: 0 without a spotlight, and writes ignored when there is none.
        /// </summary>
        [XmlIgnore]
        public int SpotlightControlPort
        {
            get
            {
                if (this.Spotlight == null)
                {
                    return 0;
                }

                return this.Spotlight.RemotePort;
            }

            set
            {
                if (this.Spotlight != null)
                {
                    this.Spotlight.RemotePort = value;
                }
            }
        }



        /// <summary>
        /// Holds either a Priletra laser or a TELVOTEC laser. Both DeviceTypes entries replace the
        /// same slot.
        /// </summary>
        [XmlIgnore]
        public ILaserNetworkDevice Laser
        {
            get;
            private set;
        }



        /// <summary>
        /// Shared by both laser kinds. Adding either kind sets it, and removing either kind clears
        /// it.
        /// </summary>
        [XmlIgnore]
        public bool HasLaser
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool LaserConnected
        {
            // Needs the laser object, a Connected laser and, when HasRouter is set, a connected
            // router.
            get
            {
                if (this.Laser == null)
                {
                    return false;
                }

                if (this.Laser.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        [XmlIgnore]
        public int LaserControlPort
        {
            // Laser control port, whichever laser kind fills the slot: 0 when empty, and writes
            // ignored when empty.
            get
            {
                if (this.Laser == null)
                {
                    return 0;
                }

                return this.Laser.RemotePort;
            }

            set
            {
                if (this.Laser != null)
                {
                    this.Laser.RemotePort = value;
                }
            }
        }



        /// <summary>
        /// Set only by AddDevice and RemoveDevice for Lantronix_Serial_Port_Server. The Lantronix
        /// discovery constructor adds one explicitly.
        /// </summary>
        [XmlIgnore]
        public LantronixTelnetDevice SerialPortServer
        {
            get;
            private set;
        }



        /// <summary>
        /// Flag kept alongside the field; InitializeTelvotecDeviceType sets it false for every
        /// listed unit type.
        /// </summary>
        [XmlIgnore]
        public bool HasSerialPortServer
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool SerialPortServerConnected
        {
            // Needs the server object, a Connected server and, when HasRouter is set, a connected
            // router.
            get
            {
                if (this.SerialPortServer == null)
                {
                    return false;
                }

                if (this.SerialPortServer.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        [XmlIgnore]
        public int SerialPortServerControlPort
        {
            // Serial port server control port: 0 when absent, and writes ignored when absent.
            get
            {
                if (this.SerialPortServer == null)
                {
                    return 0;
                }

                return this.SerialPortServer.RemotePort;
            }

            set
            {
                if (this.SerialPortServer != null)
                {
                    this.SerialPortServer.RemotePort = value;
                }
            }
        }



        [XmlIgnore]
        public int SerialPortServerWebAppPort
        {
            // Exposes the server's WebPagePort under a web app name, with the same 0 and
            // ignored-write behaviour.
            get
            {
                if (this.SerialPortServer == null)
                {
                    return 0;
                }

                return this.SerialPortServer.WebPagePort;
            }

            set
            {
                if (this.SerialPortServer != null)
                {
                    this.SerialPortServer.WebPagePort = value;
                }
            }
        }



        /// <summary>
        /// AddDevice fills this slot with an OnvifVideoStreamer, even though the DeviceTypes entry
        /// is named for Axis.
        /// </summary>
        [XmlIgnore]
        public VideoStreamerDevice VideoStreamer
        {
            get;
            private set;
        }



        /// <summary>
        /// Flag kept alongside the field. CreateTelvotecDeviceType for Axis sets it through
        /// AddDevice.
        /// </summary>
        [XmlIgnore]
        public bool HasVideoStreamer
        {
            get;
            private set;
        }



        [XmlIgnore]
        public bool VideoStreamerConnected
        {
            // Needs the streamer object, a Connected streamer and, when HasRouter is set, a
            // connected router.
            get
            {
                if (this.VideoStreamer == null)
                {
                    return false;
                }

                if (this.VideoStreamer.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }

                if (this.HasRouter)
                {
                    if (this.Router == null || this.Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }

                return true;
            }
        }



        [XmlIgnore]
        public int VideoStreamerStreamPort
        {
            // Stream port of the video streamer, kept apart from its control RemotePort; 0 and
            // ignored writes when absent.
            get
            {
                if (this.VideoStreamer == null)
                {
                    return 0;
                }

                return this.VideoStreamer.StreamPort;
            }

            set
            {
                if (this.VideoStreamer != null)
                {
                    this.VideoStreamer.StreamPort = value;
                }
            }
        }



        [XmlIgnore]
        public int VideoStreamerRemotePort
        {
            // Control port of the video streamer. The Axis discovery copy sets it to the
            // discovered stream port.
            get
            {
                if (this.VideoStreamer == null)
                {
                    return 0;
                }

                return this.VideoStreamer.RemotePort;
            }

            set
            {
                if (this.VideoStreamer != null)
                {
                    this.VideoStreamer.RemotePort = value;
                }
            }
        }



        #region TelvotecRxDevice constructors


        /// <summary>
        /// Creates an TELVOTEC_RX TELVOTEC object containing a 
        /// MikroTik Router, Barix Audio Amplifier, Barix
        /// Audio Streamer, MaxaBeam controller and a
        /// Moxa Pan-and-Tilt controller.
        /// </summary>
        public TelvotecRxDevice()
        {
            // A call with no arguments binds to this constructor rather than to the overload whose
            // parameter has a default, because C# prefers the candidate that needs no default
            // arguments. A plain new therefore gives an empty Custom unit, not a TELVOTEC_RX one,
            // and the base runs its parameterless constructor first.
            string ns = "::TelvotecRxDevice()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // CreateTelvotecDeviceType runs before LoadOptionSettings, so that the option pass can
            // reach every part the type just added.
            CreateTelvotecDeviceType(TelvotecDeviceTypes.Custom);

            LoadOptionSettings();
        }



        /// <summary>
        /// Creates an TELVOTEC_RX TELVOTEC object of the type
        /// specified by telvotecDeviceType. This default
        /// TELVOTEC_RX object contains a 
        /// MikroTik Router, Barix Audio Amplifier, Barix
        /// Audio Streamer, MaxaBeam controller and a
        /// Moxa Pan-and-Tilt controller.
        /// </summary>
        /// <param name="telvotecDeviceType">
        /// Specifies the type of TELVOTEC to instantiate.
        /// </param>
        public TelvotecRxDevice(TelvotecDeviceTypes telvotecDeviceType = TelvotecDeviceTypes.TELVOTEC_RX)
            : base(telvotecDeviceType)
        {
            // The type goes to the base constructor, and this constructor calls no
            // CreateTelvotecDeviceType of its own; here only the option pass runs. The factories
            // use this overload with Custom and then add parts by hand.
            string ns = "::TelvotecRxDevice(TelvotecDeviceTypes)";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            LoadOptionSettings();
        }



        /// <summary>
        /// Creates an TELVOTEC object of the type
        /// specified by telvotecDeviceType, and
        /// initializes the object be copying
        /// the values in discoveryResponse.
        /// </summary>
        /// <param name="telvotecDeviceType">
        /// Specifies the type of TELVOTEC to instantiate.
        /// </param>
        /// <param name="discoveryResponse">
        /// Contains values that will be used to initialize
        /// this object.
        /// </param>
        public TelvotecRxDevice(TelvotecDeviceTypes telvotecDeviceType, IDiscoveryResponse discoveryResponse)
            : base(telvotecDeviceType)
        {
            // The static type of discoveryResponse selects the dispatching telvotecFromDiscovery
            // overload. That overload throws NotSupportedException for any response kind it does
            // not list, so the unit is left with only the type and options applied.
            string ns = "::TelvotecRxDevice(TelvotecDeviceTypes, IDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // telvotecFromDiscovery calls LoadOptionSettings itself, so this constructor does not
            // call it separately.
            telvotecFromDiscovery(this, discoveryResponse);
        }



        /// <summary>
        /// Derives the unit type from the MikroTik response itself, creates that type's parts, then
        /// copies the response into the unit and its parts. The base parameterless constructor runs
        /// first.
        /// </summary>
        public TelvotecRxDevice(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
            string ns = "::TelvotecRxDevice(MikroTikDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The type must be created before the copy: the copy only reaches parts whose Has
            // flags are already set.
            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(mikroTikDiscoveryResponse));

            telvotecFromDiscovery(this, mikroTikDiscoveryResponse);
        }



        /// <summary>
        /// Same sequence as the MikroTik constructor, for a Barix response; the stream and control
        /// ports are placed by the Barix copy.
        /// </summary>
        public TelvotecRxDevice(BarixDiscoveryResponse barixDiscoveryResponse)
        {
            string ns = "::TelvotecRxDevice(BarixDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(barixDiscoveryResponse));

            telvotecFromDiscovery(this, barixDiscoveryResponse);
        }



        /// <summary>
        /// Same sequence for an Axis response; an Axis type brings a video streamer and a camera
        /// controller that the copy then fills.
        /// </summary>
        public TelvotecRxDevice(AxisDiscoveryResponse axisDiscoveryResponse)
        {
            string ns = "::TelvotecRxDevice(AxisDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(axisDiscoveryResponse));

            telvotecFromDiscovery(this, axisDiscoveryResponse);
        }



        /// <summary>
        /// Same sequence for a Lantronix response, but unlike the IDiscoveryResponse constructor
        /// this one adds no serial port server, so the server copy runs only if the derived type
        /// already has one.
        /// </summary>
        public TelvotecRxDevice(IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse)
        {
            string ns = "::TelvotecRxDevice(LantronixDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(lantronixDiscoveryResponse));

            telvotecFromDiscovery(this, lantronixDiscoveryResponse);
        }



        /// <summary>
        /// Same sequence for a Moxa response; no pan-tilt part is added here, unlike the
        /// IDiscoveryResponse constructor.
        /// </summary>
        public TelvotecRxDevice(MoxaDiscoveryResponse moxaDiscoveryResponse)
        {
            string ns = "::TelvotecRxDevice(MoxaDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(moxaDiscoveryResponse));

            telvotecFromDiscovery(this, moxaDiscoveryResponse);
        }



        /// <summary>
        /// Creates an TELVOTEC object of the type
        /// given by the discovery response, and
        /// initializes the object be copying
        /// the values in discoveryResponse.
        /// </summary>
        /// <param name="discoveryResponse">
        /// Contains values that will be used to initialize
        /// this object.
        /// </param>
        public TelvotecRxDevice(IDiscoveryResponse discoveryResponse)
        {
            string ns = "::TelvotecRxDevice(IDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Dispatches on the runtime type, most specific first. The plain CommonLibrary
            // DiscoveryResponse test comes last, so if any specific kind derives from it, that
            // kind still reaches its own branch.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                MikroTikDiscoveryResponse mikroTikDiscoveryResponse = discoveryResponse as MikroTikDiscoveryResponse;

                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(mikroTikDiscoveryResponse));

                telvotecFromDiscovery(this, mikroTikDiscoveryResponse);
            }
            else if( discoveryResponse is BarixDiscoveryResponse )
            {
                BarixDiscoveryResponse barixDiscoveryResponse = discoveryResponse as BarixDiscoveryResponse;

                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(barixDiscoveryResponse));

                telvotecFromDiscovery(this, barixDiscoveryResponse);
            }
            else if (discoveryResponse is AxisDiscoveryResponse)
            {
                AxisDiscoveryResponse axisDiscoveryResponse = discoveryResponse as AxisDiscoveryResponse;

                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(axisDiscoveryResponse));

                telvotecFromDiscovery(this, axisDiscoveryResponse);
            }
            else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
            {
                IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse = discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse;

                // A Lantronix response forces a serial port server in after the type is created.
                // If the type already made one, AddDevice disposes it and appends a new one, so
                // either way the copy has a server to fill.
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(lantronixDiscoveryResponse));

                AddDevice(DeviceTypes.Lantronix_Serial_Port_Server);

                telvotecFromDiscovery(this, lantronixDiscoveryResponse);
            }
            else if (discoveryResponse is MoxaDiscoveryResponse)
            {
                MoxaDiscoveryResponse moxaDiscoveryResponse = discoveryResponse as MoxaDiscoveryResponse;

                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(moxaDiscoveryResponse));

                // A Moxa response forces a pan-tilt part in. In this class AddDevice does nothing
                // extra for that type beyond base.AddDevice.
                AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);

                telvotecFromDiscovery(this, moxaDiscoveryResponse);
            }
            else if (discoveryResponse is CommonLibrary.Protocol.DiscoveryResponse)
            {
                // A device entered by hand (the list manager's Add New): a unit of the type the
                // response stands for, at its address.
                CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse));

                telvotecFromDiscovery(this, discoveryResponse as CommonLibrary.Protocol.DiscoveryResponse);
            }
            else
            {
                // Any other response kind ends construction with NotSupportedException after the
                // base parameterless constructor has run.
                throw new NotSupportedException();
            }
        }



        /// <summary>
        /// Creates an TELVOTEC object of the type
        /// given by the discovery response, and
        /// initializes the object be copying
        /// the values in discoveryResponse.
        /// </summary>
        /// <param name="discoveryResponse">
        /// Contains values that will be used to initialize
        /// this object.
        /// </param>
        public TelvotecRxDevice(CommonLibrary.Protocol.DiscoveryResponse discoveryResponse)
        {
            // A caller whose argument is statically typed as this class binds here, since it is
            // more specific than the IDiscoveryResponse overload. The fields are copied inline, in
            // the same way as the private generic telvotecFromDiscovery, after the option pass so
            // that the pass cannot overwrite them.
            string ns = "::TelvotecRxDevice(DiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns + ": creating TELVOTEC from unknown discovery response.");

            CreateTelvotecDeviceType(TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse));
            LoadOptionSettings();
            RemoteIpAddress = discoveryResponse.IpAddress;
            MacAddress = discoveryResponse.MacAddress;
            DeviceName = discoveryResponse.DeviceName;
            RemotePort = discoveryResponse.ControlPort;
        }



        /// <summary>
        /// Creates an TELVOTEC object of the type
        /// specified by ITelvotecBase type.
        /// </summary>
        /// <param name="telvotec">
        /// ITelvotecBase object from which to create an TELVOTEC.
        /// </param>
        public TelvotecRxDevice(ITelvotecBase telvotec)
            : base(telvotec)
        {
            // Builds a unit of the same type as telvotec. The base constructor receives the
            // source, then the type's parts are created and options loaded, and only then are
            // identity fields copied, so the option pass cannot overwrite them. The unit's own
            // address, MAC, name and port are copied last.
            string ns = "::TelvotecRxDevice(ITelvotecBase)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The same type is created again here even though the base constructor was given the
            // source.
            CreateTelvotecDeviceType(telvotec.TelvotecType);
            LoadOptionSettings();

            // An RX-style source can have every kind of part; an MNS source is handled below with
            // only a streamer and a router.
            if (telvotec is ITelvotecRxDevice)
            {
                ITelvotecRxDevice telvotecRxDevice = telvotec as ITelvotecRxDevice;

                // Only a Custom source needs its parts mirrored one by one. Fixed types already
                // got their parts from CreateTelvotecDeviceType.
                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    // Presence in the source decides presence here, one AddDevice per part. The
                    // order of these calls becomes the order of the parts in the list, which fixes
                    // what GetDevice(0) returns for this copy.
                    if (telvotecRxDevice.AudioAmplifier != null)
                    {
                        AddDevice(DeviceTypes.SAM_Audio_Amplifier);
                    }

                    if (telvotecRxDevice.AudioStreamer != null)
                    {
                        AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    }

                    if (telvotecRxDevice.CameraController != null)
                    {
                        AddDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                    }

                    // The laser kind is chosen from the source laser's concrete class. A laser of
                    // neither class adds nothing, so HasLaser stays as the type set it.
                    if (telvotecRxDevice.Laser != null)
                    {
                        if (telvotecRxDevice.Laser is PriletraSystemsDevice)
                        {
                            AddDevice(DeviceTypes.Priletra_Systems_Laser);
                        }
                        else if (telvotecRxDevice.Laser is TelvotecLaserDevice)
                        {
                            AddDevice(DeviceTypes.TELVOTEC_Laser);
                        }
                    }

                    if (telvotecRxDevice.PanTiltController != null)
                    {
                        AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                    }

                    if (telvotecRxDevice.Router != null)
                    {
                        AddDevice(DeviceTypes.MikroTik_Router);
                    }

                    if (telvotecRxDevice.SerialPortServer != null)
                    {
                        AddDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                    }

                    if (telvotecRxDevice.Spotlight != null)
                    {
                        AddDevice(DeviceTypes.Maxa_Beam_Spotlight);
                    }

                    if (telvotecRxDevice.VideoStreamer != null)
                    {
                        AddDevice(DeviceTypes.Axis_Video_Streamer);
                    }
                }

                // Six identity fields are copied from the matching source part: address, port,
                // MAC, name, description and web page port. For the amplifier both sides go
                // through the concrete network class, and a different amplifier implementation
                // here skips the copy.
                if (this.AudioAmplifier != null)
                {
                    AudioAmplifierNetworkDevice telvotecAudioAmplifier = this.AudioAmplifier as AudioAmplifierNetworkDevice;
                    AudioAmplifierNetworkDevice copyAudioAmplifier = telvotecRxDevice.AudioAmplifier as AudioAmplifierNetworkDevice;
                    if (telvotecAudioAmplifier != null)
                    {
                        telvotecAudioAmplifier.RemoteIpAddress = copyAudioAmplifier.RemoteIpAddress;
                        telvotecAudioAmplifier.RemotePort = copyAudioAmplifier.RemotePort;
                        telvotecAudioAmplifier.MacAddress = copyAudioAmplifier.MacAddress;
                        telvotecAudioAmplifier.DeviceName = copyAudioAmplifier.DeviceName;
                        telvotecAudioAmplifier.DeviceDescription = copyAudioAmplifier.DeviceDescription;
                        telvotecAudioAmplifier.WebPagePort = copyAudioAmplifier.WebPagePort;
                    }
                }

                // From here on, each block is guarded by this unit's flag or field but reads the
                // source's part of the same kind.
                if (this.HasAudioStreamer)
                {
                    this.AudioStreamer.RemoteIpAddress = telvotecRxDevice.AudioStreamer.RemoteIpAddress;
                    this.AudioStreamer.RemotePort = telvotecRxDevice.AudioStreamer.RemotePort;
                    this.AudioStreamer.MacAddress = telvotecRxDevice.AudioStreamer.MacAddress;
                    this.AudioStreamer.DeviceName = telvotecRxDevice.AudioStreamer.DeviceName;
                    this.AudioStreamer.DeviceDescription = telvotecRxDevice.AudioStreamer.DeviceDescription;
                    this.AudioStreamer.WebPagePort = telvotecRxDevice.AudioStreamer.WebPagePort;
                }

                // The camera, pan-tilt, serial server, spotlight and video blocks test the field
                // for null; the streamer, laser and router blocks test the Has flag.
                if (this.CameraController != null)
                {
                    this.CameraController.RemoteIpAddress = telvotecRxDevice.CameraController.RemoteIpAddress;
                    this.CameraController.RemotePort = telvotecRxDevice.CameraController.RemotePort;
                    this.CameraController.MacAddress = telvotecRxDevice.CameraController.MacAddress;
                    this.CameraController.DeviceName = telvotecRxDevice.CameraController.DeviceName;
                    this.CameraController.DeviceDescription = telvotecRxDevice.CameraController.DeviceDescription;
                    this.CameraController.WebPagePort = telvotecRxDevice.CameraController.WebPagePort;
                }

                if (this.HasLaser)
                {
                    this.Laser.RemoteIpAddress = telvotecRxDevice.Laser.RemoteIpAddress;
                    this.Laser.RemotePort = telvotecRxDevice.Laser.RemotePort;
                    this.Laser.MacAddress = telvotecRxDevice.Laser.MacAddress;
                    this.Laser.DeviceName = telvotecRxDevice.Laser.DeviceName;
                    this.Laser.DeviceDescription = telvotecRxDevice.Laser.DeviceDescription;
                    this.Laser.WebPagePort = telvotecRxDevice.Laser.WebPagePort;
                }

                if (this.PanTiltController != null)
                {
                    this.PanTiltController.RemoteIpAddress = telvotecRxDevice.PanTiltController.RemoteIpAddress;
                    this.PanTiltController.RemotePort = telvotecRxDevice.PanTiltController.RemotePort;
                    this.PanTiltController.MacAddress = telvotecRxDevice.PanTiltController.MacAddress;
                    this.PanTiltController.DeviceName = telvotecRxDevice.PanTiltController.DeviceName;
                    this.PanTiltController.DeviceDescription = telvotecRxDevice.PanTiltController.DeviceDescription;
                    this.PanTiltController.WebPagePort = telvotecRxDevice.PanTiltController.WebPagePort;
                }

                // Router identity, including its web page port, is copied in full, so the copy
                // reaches the same router as the source.
                if (this.HasRouter)
                {
                    this.Router.RemoteIpAddress = telvotecRxDevice.Router.RemoteIpAddress;
                    this.Router.RemotePort = telvotecRxDevice.Router.RemotePort;
                    this.Router.MacAddress = telvotecRxDevice.Router.MacAddress;
                    this.Router.DeviceName = telvotecRxDevice.Router.DeviceName;
                    this.Router.DeviceDescription = telvotecRxDevice.Router.DeviceDescription;
                    this.Router.WebPagePort = telvotecRxDevice.Router.WebPagePort;
                }

                if (this.SerialPortServer != null)
                {
                    this.SerialPortServer.RemoteIpAddress = telvotecRxDevice.SerialPortServer.RemoteIpAddress;
                    this.SerialPortServer.RemotePort = telvotecRxDevice.SerialPortServer.RemotePort;
                    this.SerialPortServer.MacAddress = telvotecRxDevice.SerialPortServer.MacAddress;
                    this.SerialPortServer.DeviceName = telvotecRxDevice.SerialPortServer.DeviceName;
                    this.SerialPortServer.DeviceDescription = telvotecRxDevice.SerialPortServer.DeviceDescription;
                    this.SerialPortServer.WebPagePort = telvotecRxDevice.SerialPortServer.WebPagePort;
                }

                if (this.Spotlight != null)
                {
                    this.Spotlight.RemoteIpAddress = telvotecRxDevice.Spotlight.RemoteIpAddress;
                    this.Spotlight.RemotePort = telvotecRxDevice.Spotlight.RemotePort;
                    this.Spotlight.MacAddress = telvotecRxDevice.Spotlight.MacAddress;
                    this.Spotlight.DeviceName = telvotecRxDevice.Spotlight.DeviceName;
                    this.Spotlight.DeviceDescription = telvotecRxDevice.Spotlight.DeviceDescription;
                    this.Spotlight.WebPagePort = telvotecRxDevice.Spotlight.WebPagePort;
                }

                if (this.VideoStreamer != null)
                {
                    this.VideoStreamer.RemoteIpAddress = telvotecRxDevice.VideoStreamer.RemoteIpAddress;
                    this.VideoStreamer.RemotePort = telvotecRxDevice.VideoStreamer.RemotePort;
                    this.VideoStreamer.MacAddress = telvotecRxDevice.VideoStreamer.MacAddress;
                    this.VideoStreamer.DeviceName = telvotecRxDevice.VideoStreamer.DeviceName;
                    this.VideoStreamer.DeviceDescription = telvotecRxDevice.VideoStreamer.DeviceDescription;
                    this.VideoStreamer.WebPagePort = telvotecRxDevice.VideoStreamer.WebPagePort;
                }
            }
            else if (telvotec is ITelvotecMnsDevice)
            {
                // An MNS source offers only an audio streamer and a router, so a Custom copy
                // mirrors just those two.
                ITelvotecMnsDevice telvotecMns = telvotec as ITelvotecMnsDevice;

                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    if (telvotecMns.AudioStreamer != null)
                    {
                        AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    }

                    if (telvotecMns.Router != null)
                    {
                        AddDevice(DeviceTypes.MikroTik_Router);
                    }
                }

                // For a fixed type, whatever parts the type created are filled from the MNS
                // source's streamer and router.
                if (this.HasAudioStreamer)
                {
                    this.AudioStreamer.RemoteIpAddress = telvotecMns.AudioStreamer.RemoteIpAddress;
                    this.AudioStreamer.RemotePort = telvotecMns.AudioStreamer.RemotePort;
                    this.AudioStreamer.MacAddress = telvotecMns.AudioStreamer.MacAddress;
                    this.AudioStreamer.DeviceName = telvotecMns.AudioStreamer.DeviceName;
                    this.AudioStreamer.DeviceDescription = telvotecMns.AudioStreamer.DeviceDescription;
                    this.AudioStreamer.WebPagePort = telvotecMns.AudioStreamer.WebPagePort;
                }

                if (this.HasRouter)
                {
                    this.Router.RemoteIpAddress = telvotecMns.Router.RemoteIpAddress;
                    this.Router.RemotePort = telvotecMns.Router.RemotePort;
                    this.Router.MacAddress = telvotecMns.Router.MacAddress;
                    this.Router.DeviceName = telvotecMns.Router.DeviceName;
                    this.Router.DeviceDescription = telvotecMns.Router.DeviceDescription;
                    this.Router.WebPagePort = telvotecMns.Router.WebPagePort;
                }
            }

            // Unit-level identity is copied after all part copies, for RX and MNS sources alike,
            // and also for a source of any other kind, which gets no part copying at all.
            RemoteIpAddress = telvotec.RemoteIpAddress;
            MacAddress = telvotec.MacAddress;
            DeviceName = telvotec.DeviceName;
            RemotePort = telvotec.RemotePort;
        }



        /// <summary>
        /// Builds a Custom unit that has every part in the first seven DeviceTypes values except
        /// the spotlight, with no address set.
        /// </summary>
        public static TelvotecRxDevice CreateTelvotecRxDeviceWithoutMaxaBeam()
        {
            string ns = "::CreateTelvotecRxDeviceWithoutMaxaBeam(String)";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            TelvotecRxDevice retVal = new TelvotecRxDevice(TelvotecDeviceTypes.Custom);

            string[] names = Enum.GetNames(typeof(DeviceTypes));
            // Adds the DeviceTypes values 0 through 6 by number, skipping only the spotlight's
            // value, so the parts created follow the enum's numbering. Each value also passes
            // through base.AddDevice. Values that this class's switch does not handle get nothing
            // more.
            for(int index = 0; 6 >= index; ++index)
            {
                if (index == (int)DeviceTypes.Maxa_Beam_Spotlight)
                {
                    continue;
                }

                retVal.AddDevice((DeviceTypes)index);
            }

            return retVal;
        }



        /// <summary>
        /// Only the unit's own address is set here. Each part took the unit's address when
        /// AddDevice created it, before this assignment.
        /// </summary>
        public static TelvotecRxDevice CreateTelvotecRxDeviceWithoutMaxaBeam(string ipAddress)
        {
            string ns = "::CreateTelvotecRxDeviceWithoutMaxaBeam(String)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            TelvotecRxDevice retVal = CreateTelvotecRxDeviceWithoutMaxaBeam();
            retVal.RemoteIpAddress = ipAddress;
            return retVal;
        }



        /// <summary>
        /// Same part set as the parameterless factory, then the response is copied into the unit
        /// and into every part whose flag the loop set.
        /// </summary>
        public static TelvotecRxDevice CreateTelvotecRxDeviceWithoutMaxaBeam(IDiscoveryResponse discoveryResponse)
        {
            string ns = "::CreateTelvotecRxDeviceWithoutMaxaBeam(IDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            TelvotecRxDevice retVal = new TelvotecRxDevice(TelvotecDeviceTypes.Custom);

            string[] names = Enum.GetNames(typeof(DeviceTypes));
            for (int index = 0; 6 >= index; ++index)
            {
                if (index == (int)DeviceTypes.Maxa_Beam_Spotlight)
                {
                    continue;
                }

                retVal.AddDevice((DeviceTypes)index);
            }

            // The dispatching overload is used, so a plain CommonLibrary DiscoveryResponse, which
            // it does not list, throws NotSupportedException after the parts are already built.
            telvotecFromDiscovery(retVal, discoveryResponse);

            return retVal;
        }



        #endregion



        /// <summary>
        /// Creates or replaces the part for one DeviceTypes value. Each handled case disposes and
        /// unlinks any part already in that slot, builds a new one, sets this unit as its parent,
        /// gives it the unit's current address, hooks its events, applies the unit's positive
        /// socket timeout and send buffer size, appends it to the end of the list, raises
        /// DeviceList and sets the Has flag. Replacing a part therefore moves it to the end of the
        /// list.
        /// </summary>
        public override void AddDevice(DeviceTypes deviceType)
        {
            string ns = "::AddDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Runs first for every type, including those handled below. The streamer and pan-tilt
            // values rely on it entirely, because their cases here just break.
            base.AddDevice(deviceType);

            switch (deviceType)
            {
                case DeviceTypes.Axis_Video_Streamer:
                    // The old streamer is removed from the list and disposed before a new one is
                    // made, so the slot never holds two streamers. Its event handlers are not
                    // detached here.
                    if (this.VideoStreamer != null)
                    {
                        deviceList.Remove(this.VideoStreamer);
                        this.VideoStreamer.Dispose();
                        this.VideoStreamer = null;
                    }

                    // The video slot is always filled with an OnvifVideoStreamer.
                    this.VideoStreamer = new OnvifVideoStreamer();
                    this.VideoStreamer.Parent = this;
                    this.VideoStreamer.RemoteIpAddress = this.RemoteIpAddress;
                    this.VideoStreamer.PropertyChanged += new PropertyChangedEventHandler(videoStreamer_PropertyChanged);
                    this.VideoStreamer.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    // A data stats timer interval of 0 is set for the video streamer, the router,
                    // the camera and the serial server. The spotlight, the amplifier and both
                    // lasers keep whatever interval they start with.
                    this.VideoStreamer.DataStatsTimerInterval = 0;

                    // Only positive unit values are pushed down; 0 or a negative value leaves the
                    // part's own default in place.
                    if (SocketTimeOut > 0)
                    {
                        this.VideoStreamer.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        this.VideoStreamer.SendBufferSize = SendBufferSize;
                    }

                    // Appended at the end of the list, after any parts already present, and
                    // DeviceList is raised so that listeners see the new member.
                    deviceList.Add(this.VideoStreamer);
                    this.HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    this.HasVideoStreamer = true;
                    break;


                // The audio streamer slot is managed by the base, which base.AddDevice already
                // called above.
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    break;
                    
                    
                // Unlike the video streamer, the spotlight also forwards its sent and received
                // messages to the unit's message handlers.
                case DeviceTypes.Maxa_Beam_Spotlight:
                    if( this.Spotlight != null )
                    {
                        deviceList.Remove(this.Spotlight);
                        this.Spotlight.Dispose();
                        this.Spotlight = null;
                    }

                    this.Spotlight = new MaxaBeamNetworkDevice();
                    this.Spotlight.Parent = this;
                    this.Spotlight.RemoteIpAddress = RemoteIpAddress;
                    this.Spotlight.PropertyChanged += new PropertyChangedEventHandler(spotlight_PropertyChanged);
                    this.Spotlight.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    this.Spotlight.MessageReceived += EventHandlerMessageReceived;
                    this.Spotlight.MessageSent += EventHandlerMessageSent;

                    if (SocketTimeOut > 0)
                    {
                        this.Spotlight.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        this.Spotlight.SendBufferSize = SendBufferSize;
                    }

                    deviceList.Add(this.Spotlight);
                    this.HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    this.HasSpotlight = true;
                    break;


                // The router replaces any previous router in the same way. Because it lands at the
                // end of the list, a replacement router is no longer what GetDevice(0) returns if
                // it led the list before.
                case DeviceTypes.MikroTik_Router:
                    if (this.Router != null)
                    {
                        deviceList.Remove(this.Router);
                        this.Router.Dispose();
                        this.Router = null;
                    }

                    this.Router = new MikroTikRouterDevice();
                    this.Router.Parent = this;
                    this.Router.RemoteIpAddress = this.RemoteIpAddress;
                    this.Router.PropertyChanged += new PropertyChangedEventHandler(router_PropertyChanged);
                    this.Router.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    this.Router.MessageReceived += EventHandlerMessageReceived;
                    this.Router.MessageSent += EventHandlerMessageSent;
                    // The router's own stats timer is turned off; its counters still reach
                    // ControlDataStats through router_PropertyChanged.
                    this.Router.DataStatsTimerInterval = 0;

                    if (SocketTimeOut > 0)
                    {
                        this.Router.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        this.Router.SendBufferSize = SendBufferSize;
                    }

                    deviceList.Add(this.Router);
                    this.HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    this.HasRouter = true;
                    break;


                // The pan-tilt slot is managed by the base, which base.AddDevice already called
                // above.
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    break;


                // The existing amplifier is removed through the interface-typed property.
                case DeviceTypes.SAM_Audio_Amplifier:
                    if (this.AudioAmplifier != null)
                    {
                        deviceList.Remove(AudioAmplifier);
                        AudioAmplifier.Dispose();
                        AudioAmplifier = null;
                    }

                    // The concrete amplifier is configured before it is stored, and the parent is
                    // set through the interface afterwards; this is the only case with that order.
                    AudioAmplifierNetworkDevice newNetworkDevice = new AudioAmplifierNetworkDevice();
                    newNetworkDevice.RemoteIpAddress = RemoteIpAddress;
                    newNetworkDevice.PropertyChanged += new PropertyChangedEventHandler(audioAmplifier_PropertyChanged);
                    newNetworkDevice.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    newNetworkDevice.MessageReceived += EventHandlerMessageReceived;
                    newNetworkDevice.MessageSent += EventHandlerMessageSent;

                    if (SocketTimeOut > 0)
                    {
                        newNetworkDevice.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        newNetworkDevice.SendBufferSize = SendBufferSize;
                    }

                    // Storing the amplifier after its handlers are hooked means
                    // audioAmplifier_PropertyChanged can read this.AudioAmplifier only once this
                    // line has run.
                    AudioAmplifier = newNetworkDevice;
                    AudioAmplifier.Parent = this;
                    deviceList.Add(AudioAmplifier);
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    HasAudioAmplifier = true;
                    break;



                // Replaces any camera. The new camera gets message forwarding and a stats timer
                // interval of 0.
                case DeviceTypes.Sony_Visca_Camera_Controller:
                    if (this.CameraController != null)
                    {
                        deviceList.Remove(CameraController);
                        CameraController.Dispose();
                        CameraController = null;
                    }

                    CameraController = new ViscaCameraNetworkDevice();
                    CameraController.Parent = this;
                    CameraController.RemoteIpAddress = RemoteIpAddress;
                    CameraController.PropertyChanged += new PropertyChangedEventHandler(cameraController_PropertyChanged);
                    CameraController.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    CameraController.MessageReceived += EventHandlerMessageReceived;
                    CameraController.MessageSent += EventHandlerMessageSent;
                    CameraController.DataStatsTimerInterval = 0;

                    if (SocketTimeOut > 0)
                    {
                        CameraController.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        CameraController.SendBufferSize = SendBufferSize;
                    }

                    deviceList.Add(CameraController);
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    HasCameraController = true;
                    break;



                // Replaces any serial port server. Like the video streamer, it forwards no sent or
                // received messages to the unit.
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    if (SerialPortServer != null)
                    {
                        deviceList.Remove(SerialPortServer);
                        SerialPortServer.Dispose();
                        SerialPortServer = null;
                    }

                    SerialPortServer = new LantronixTelnetDevice();
                    SerialPortServer.Parent = this;
                    SerialPortServer.RemoteIpAddress = RemoteIpAddress;
                    SerialPortServer.PropertyChanged += new PropertyChangedEventHandler(serialPortServer_PropertyChanged);
                    SerialPortServer.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    // Only communication timeouts and property changes are hooked for the serial
                    // server.
                    SerialPortServer.DataStatsTimerInterval = 0;
                    
                    if (SocketTimeOut > 0)
                    {
                        SerialPortServer.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        SerialPortServer.SendBufferSize = SendBufferSize;
                    }

                    deviceList.Add(SerialPortServer);
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    HasSerialPortServer = true;
                    break;



                // The Priletra laser and the TELVOTEC laser share one slot, so adding either kind
                // disposes whichever laser was there.
                case DeviceTypes.Priletra_Systems_Laser:
                    if (Laser != null)
                    {
                        deviceList.Remove(Laser);
                        Laser.Dispose();
                        Laser = null;
                    }

                    PriletraSystemsNetworkDevice newLaser = new PriletraSystemsNetworkDevice();
                    newLaser.Parent = this;
                    newLaser.RemoteIpAddress = RemoteIpAddress;
                    newLaser.PropertyChanged += new PropertyChangedEventHandler(laser_PropertyChanged);
                    newLaser.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    newLaser.MessageReceived += EventHandlerMessageReceived;
                    newLaser.MessageSent += EventHandlerMessageSent;

                    if (SocketTimeOut > 0)
                    {
                        newLaser.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        newLaser.SendBufferSize = SendBufferSize;
                    }

                    Laser = newLaser;

                    deviceList.Add(Laser);
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    HasLaser = true;
                    break;



                // Same slot as the Priletra case. Both kinds report through laser_PropertyChanged.
                case DeviceTypes.TELVOTEC_Laser:
                    if (Laser != null)
                    {
                        deviceList.Remove(Laser);
                        Laser.Dispose();
                        Laser = null;
                    }

                    TelvotecLaserNetworkDevice newTelvotecLaser = new TelvotecLaserNetworkDevice();
                    newTelvotecLaser.Parent = this;
                    newTelvotecLaser.RemoteIpAddress = RemoteIpAddress;
                    newTelvotecLaser.PropertyChanged += new PropertyChangedEventHandler(laser_PropertyChanged);
                    newTelvotecLaser.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    newTelvotecLaser.MessageReceived += EventHandlerMessageReceived;
                    newTelvotecLaser.MessageSent += EventHandlerMessageSent;

                    if (SocketTimeOut > 0)
                    {
                        newTelvotecLaser.SocketTimeOut = SocketTimeOut;
                    }
                    if (SendBufferSize > 0)
                    {
                        newTelvotecLaser.SendBufferSize = SendBufferSize;
                    }

                    Laser = newTelvotecLaser;

                    deviceList.Add(Laser);
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                    HasLaser = true;
                    break;
            }
        }



        /// <summary>
        /// Unlinks, disposes and clears the part for one DeviceTypes value, and raises DeviceList
        /// only when a part was really removed. The Has flag is cleared even if no part existed.
        /// Types this class does not own go to base.RemoveDevice; the types it does own never reach
        /// the base.
        /// </summary>
        public override void RemoveDevice(DeviceTypes deviceType)
        {
            string ns = "::RemoveDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // A null list is logged as a warning and nothing is removed; no Has flag is cleared in
            // that case.
            if (this.deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns);
                return;
            }

            switch (deviceType)
            {
                case DeviceTypes.Axis_Video_Streamer:
                    // The list entry is removed before the part is disposed, so listeners notified
                    // by DeviceList no longer find the disposed part.
                    if (this.VideoStreamer != null)
                    {
                        this.deviceList.Remove(this.VideoStreamer);
                        this.VideoStreamer.Dispose();
                        this.VideoStreamer = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    // Cleared outside the null test, so a flag set by the type without a matching
                    // part is still reset.
                    this.HasVideoStreamer = false;
                    break;


                case DeviceTypes.Maxa_Beam_Spotlight:
                    if (this.Spotlight != null)
                    {
                        this.deviceList.Remove(this.Spotlight);
                        this.Spotlight.Dispose();
                        this.Spotlight = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    this.HasSpotlight = false;
                    break;


                // Removing the router also changes the connection checks of every other part,
                // since they consult the router only while HasRouter is set.
                case DeviceTypes.MikroTik_Router:
                    if (this.Router != null)
                    {
                        this.deviceList.Remove(this.Router);
                        this.Router.Dispose();
                        this.Router = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    this.HasRouter = false;
                    break;


                case DeviceTypes.SAM_Audio_Amplifier:
                    if (this.AudioAmplifier != null)
                    {
                        deviceList.Remove(AudioAmplifier);
                        AudioAmplifier.Dispose();
                        AudioAmplifier = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    HasAudioAmplifier = false;
                    break;


                case DeviceTypes.Sony_Visca_Camera_Controller:
                    if (CameraController != null)
                    {
                        this.deviceList.Remove(CameraController);
                        this.CameraController.Dispose();
                        this.CameraController = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    this.HasCameraController = false;
                    break;


                case DeviceTypes.Lantronix_Serial_Port_Server:
                    if (SerialPortServer != null)
                    {
                        this.deviceList.Remove(SerialPortServer);
                        this.SerialPortServer.Dispose();
                        this.SerialPortServer = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    this.HasSerialPortServer = false;
                    break;


                // Either laser value empties the single laser slot, whatever kind it holds.
                case DeviceTypes.Priletra_Systems_Laser:
                    if (Laser != null)
                    {
                        this.deviceList.Remove(Laser);
                        this.Laser.Dispose();
                        this.Laser = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    this.HasLaser = false;
                    break;


                case DeviceTypes.TELVOTEC_Laser:
                    if (Laser != null)
                    {
                        this.deviceList.Remove(Laser);
                        this.Laser.Dispose();
                        this.Laser = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }

                    this.HasLaser = false;
                    break;


                // Streamer and pan-tilt values, and any other type, are left to the base.
                default:
                    base.RemoveDevice(deviceType);
                    break;
            }
        }



        /// <summary>
        /// Moves one of this class's parts to a new position in the list, which changes what
        /// GetDevice(0) returns and so which handler mirrors the part's state onto a Custom unit.
        /// Types this class does not own go to base.SetDeviceIndex.
        /// </summary>
        public override void SetDeviceIndex(DeviceTypes deviceType, int index)
        {
            string ns = "::SetDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);


            if (this.deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns);
                return;
            }


            CommonLibrary.Devices.ICommunicationsDevice device = null;

            // Both laser values select the same slot.
            switch (deviceType)
            {
                case DeviceTypes.Axis_Video_Streamer:
                   device =  this.VideoStreamer;
                    break;


                case DeviceTypes.Maxa_Beam_Spotlight:
                    device = this.Spotlight;
                    break;


                case DeviceTypes.MikroTik_Router:
                    device = this.Router;
                    break;


                case DeviceTypes.SAM_Audio_Amplifier:
                    device = AudioAmplifier;
                    break;


                case DeviceTypes.Sony_Visca_Camera_Controller:
                    device = this.CameraController;
                    break;


                case DeviceTypes.Lantronix_Serial_Port_Server:
                    device = this.SerialPortServer;
                    break;


                case DeviceTypes.Priletra_Systems_Laser:
                    device = this.Laser;
                    break;


                case DeviceTypes.TELVOTEC_Laser:
                    device = this.Laser;
                    break;


                default:
                    base.SetDeviceIndex(deviceType, index);
                    return;
            }

            // Moving a part that does not exist is logged and ignored.
            if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns);
                return;
            }

            // The index counts positions after the removal. Example: list [A, B, C], moving A to
            // 2: removal leaves [B, C], and inserting at 2 gives [B, C, A].
            this.deviceList.Remove(device);
            this.deviceList.Insert(index, device);
            HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
        }



        /// <summary>
        /// Applies the stored global options to the unit: data stat logging, ping rate, and
        /// reconnect settings. It then lets each part reload its own options while protecting the
        /// addresses and ports the unit has already set. The constructors call it after the unit
        /// type is created, and every telvotecFromDiscovery copier calls it before copying, so
        /// copied values are written last.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string ns = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            LogDataStats = CommonLibrary.DataManager.Instance.SettingLogDataStats;
            // Ping is stopped before the rate changes and restarted only if it was running and
            // availability tracking is still enabled; if tracking has been turned off, a running
            // ping stays stopped.
            bool wasPinging = this.IsPinging;
            this.StopPing();
            // The stored rate is scaled by 1000 before use, so a setting of 5 becomes 5000.
            this.PingProperties.Rate = CommonLibrary.DataManager.Instance.SettingAvailabilityPingRate * 1000;
            if (wasPinging && CommonLibrary.DataManager.Instance.SettingAvailabilityTrackingEnabled)
            {
                this.StartPing();
            }
            // The unit's reconnect settings are read here. Further down, parts get
            // ReconnectLostConnection false and the unit's delay, and the part handlers call
            // ReconnectInBackground on the unit instead.
            this.ReconnectLostConnection = CommonLibrary.DataManager.Instance.SettingReconnectLostConnection;
            this.ReconnectLostConnectionDelay = CommonLibrary.DataManager.Instance.SettingReconnectLostConnectionDelay;

            // Without a list, only the unit-level options above are applied.
            if (this.deviceList == null)
            {
                return;
            }

            // For a Custom unit, each part's address, control port and, for a Barix streamer, its
            // RTP port are saved before the part reloads its options and written back afterwards.
            // This keeps the values set by discovery, copying or AddDevice.
            if (this.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                foreach (CommonLibrary.Devices.INetworkDevice device in this.deviceList)
                {
                    // Saved before the reload; the restore below is conditioned on the saved
                    // value.
                    int devicePort = device.WebPagePort;
                    string remoteIpAddress = device.RemoteIpAddress;
                    int remotePort = device.RemotePort;
                    int deviceRtpPort = 0;
                    if (device is BarixStreamingDevice)
                    {
                        deviceRtpPort = ((BarixStreamingDevice)device).RtpStreamPort;
                    }

                    // Runs the part's own option load, which can replace the values saved above;
                    // the assignments that follow put the address and port back.
                    device.LoadOptionSettings();

                    device.RemoteIpAddress = remoteIpAddress;
                    device.RemotePort = remotePort;
                    
                    if (device is BarixStreamingDevice)
                    {
                        ((BarixStreamingDevice)device).RtpStreamPort = deviceRtpPort;
                    }
                    
                    if (devicePort == 0)
                    {
                        device.WebPagePort = devicePort;
                    }

                    // Parts that are control devices stop reconnecting by themselves and take the
                    // unit's delay.
                    if (device is CommonLibrary.Devices.IControlDevice)
                    {
                        CommonLibrary.Devices.IControlDevice control = device as CommonLibrary.Devices.IControlDevice;
                        control.ReconnectLostConnection = false;
                        control.ReconnectLostConnectionDelay = this.ReconnectLostConnectionDelay;
                    }
                }
            }
            else if (this.TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                // A Streamer unit protects its audio streamer's address, port and network
                // protocol, and, when a Barix controller exists, that controller's control port
                // and protocol, across the streamer's option reload.
                int devicePort = this.AudioStreamer.WebPagePort;
                string remoteIpAddress = this.AudioStreamer.RemoteIpAddress;
                int remotePort = this.AudioStreamer.RemotePort;
                NetworkProtocolType networkProtocol = this.AudioStreamer.NetworkProtocol;
                int barixControlPort = 0;
                NetworkProtocolType barixControlProtocol = NetworkProtocolType.unknown;
                // The Barix values default to 0 and unknown, but they are written back only when a
                // Barix controller exists, so the defaults are never applied.
                if (this.Barix != null)
                {
                    barixControlPort = this.Barix.ControlPort;
                    barixControlProtocol = this.Barix.ControlNetworkProtocol;
                }

                // Reload of the streamer's own options; the saved values are restored right after.
                this.AudioStreamer.LoadOptionSettings();

                this.AudioStreamer.RemoteIpAddress = remoteIpAddress;
                this.AudioStreamer.RemotePort = remotePort;
                this.AudioStreamer.NetworkProtocol = networkProtocol;
                if (this.Barix != null)
                {
                    this.Barix.ControlPort = barixControlPort;
                    this.Barix.ControlNetworkProtocol = barixControlProtocol;
                }

                if (devicePort == 0)
                {
                    this.AudioStreamer.WebPagePort = devicePort;
                }

                this.AudioStreamer.ReconnectLostConnection = false;
                this.AudioStreamer.ReconnectLostConnectionDelay = this.ReconnectLostConnectionDelay;
            }
            else if (this.TelvotecType == TelvotecDeviceTypes.Axis)
            {
                // An Axis unit protects only its video streamer's address, port and protocol. It
                // leaves the streamer's reconnect setting alone and does not touch the camera.
                int devicePort = this.VideoStreamer.WebPagePort;
                string remoteIpAddress = this.VideoStreamer.RemoteIpAddress;
                int remotePort = this.VideoStreamer.RemotePort;
                NetworkProtocolType networkProtocol = this.VideoStreamer.NetworkProtocol;

                this.VideoStreamer.LoadOptionSettings();

                this.VideoStreamer.RemoteIpAddress = remoteIpAddress;
                this.VideoStreamer.RemotePort = remotePort;
                this.VideoStreamer.NetworkProtocol = networkProtocol;

                if (devicePort == 0)
                {
                    this.VideoStreamer.WebPagePort = devicePort;
                }
            }
            else
            {
                // The remaining fixed types reload each part's options without saving or restoring
                // its address or port.
                foreach (CommonLibrary.Devices.INetworkDevice device in this.deviceList)
                {
                    int devicePort = device.WebPagePort;

                    device.LoadOptionSettings();

                    if (devicePort == 0)
                    {
                        device.WebPagePort = devicePort;
                    }

                    // Same reconnect handover as the Custom loop: parts do not reconnect by
                    // themselves, and they use the unit's delay.
                    if (device is CommonLibrary.Devices.IControlDevice)
                    {
                        CommonLibrary.Devices.IControlDevice control = device as CommonLibrary.Devices.IControlDevice;
                        control.ReconnectLostConnection = false;
                        control.ReconnectLostConnectionDelay = this.ReconnectLostConnectionDelay;
                    }
                }
            }
        }



        public override void Dispose()
        {
            string ns = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // The base disposal runs before the tour controller is stopped and disposed.
            base.Dispose();

            // Ends any running tour and releases the controller; the field becomes null.
            disposeTourController();
        }



        /// <summary>
        /// This function changes the IP Address, subnet mask, etc. in the instance. 
        /// The UpdateConfiguration function will be called on the MikroTik and the TELVOTEC
        /// will be reconnected using the UpdateConfigurationData contained in temporary
        /// storage in this instance of an TELVOTEC.
        /// 
        /// Note: This function can only be called when the MikroTik router is available.
        /// </summary>
        /// <param name="remoteIpAddress"></param>
        /// <param name="subnetMask"></param>
        /// <param name="deviceName"></param>
        /// <param name="ipGatewayAddress"></param>
        /// <param name="dhcpConfiguration"></param>
        public override void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            // A unit with a router sends new network settings to the router and keeps them in
            // UpdateConfigurationData. router_PropertyChanged later applies them to the unit once
            // the router drops its connection. Without a router, the base method handles the
            // change.
            string ns = "::UpdateConfiguration";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // If this TELVOTEC contains a MikroTik Router, configure the Router instead
            // of this TelvotecRx
            if (HasRouter)
            {
                // The router must be Connected, otherwise InvalidOperationException is thrown
                // before any state changes.
                if (this.RouterConnected == false)
                {
                    throw new InvalidOperationException("Router not connected");
                }

                try
                {
                    // The pending settings and the address flag are stored before the router call.
                    // A router disconnect raised during or after the call then finds them in
                    // router_PropertyChanged, which closes the unit, applies the stored values and
                    // reconnects.
                    this.UpdateConfigurationData = new UpdateConfigurationDataType(this.Router, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);

                    // The flag is set only when the address really changes. Changing just the name
                    // or mask keeps the flag false, so the router handler does not run the
                    // reconnect sequence.
                    if (remoteIpAddress != this.Router.RemoteIpAddress)
                    {
                        this.ipAddressUpdated = true;
                    }

                    this.Router.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    // A failed router update leaves no pending change behind: the stored data and
                    // the flag are cleared before the exception is rethrown.
                    this.UpdateConfigurationData = null;
                    this.ipAddressUpdated = false;
                    throw ex;
                }

                return;
            }


            // Units without a router are configured by the base.
            base.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration); 
        }



        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string ns = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            try
            {
                // Every Has flag is cleared before the base reads the XML, so after the read only
                // flags the saved data set are true. The switch below uses that to drop parts a
                // Custom unit did not save.
                HasAudioAmplifier = false;
                HasAudioStreamer = false;
                HasCameraController = false;
                HasLaser = false;
                HasPanTilt = false;
                HasRouter = false;
                HasSerialPortServer = false;
                HasSpotlight = false;
                HasVideoStreamer = false;

                // Parts present after the base read are compared against the flags; the tour
                // element is read by ParseXml during this call.
                base.ReadXml(reader, endElementName);



                // Only Custom units prune parts. 360X and Streamer units drop their tour
                // controller, RX keeps everything, and types without a case, Axis among them, are
                // left as read.
                switch (TelvotecType)
                {
                    case TelvotecDeviceTypes.Custom:
                        if (!HasAudioAmplifier)
                        {
                            RemoveDevice(DeviceTypes.SAM_Audio_Amplifier);
                        }

                        if (!HasAudioStreamer)
                        {
                            RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        }

                        if (!HasCameraController)
                        {
                            RemoveDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                        }

                        // Only the Priletra type is named here, but RemoveDevice clears the one
                        // laser slot for either kind.
                        if (!HasLaser)
                        {
                            RemoveDevice(DeviceTypes.Priletra_Systems_Laser);
                        }

                        if (!HasPanTilt)
                        {
                            RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                        }

                        if (!HasSerialPortServer)
                        {
                            RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        }

                        if (!HasRouter)
                        {
                            RemoveDevice(DeviceTypes.MikroTik_Router);
                        }

                        if (!HasSpotlight)
                        {
                            RemoveDevice(DeviceTypes.Maxa_Beam_Spotlight);
                        }

                        if (!HasVideoStreamer)
                        {
                            RemoveDevice(DeviceTypes.Axis_Video_Streamer);
                        }
                        break;

                    // A 360X unit keeps no tour controller, so a saved tour element has already
                    // been read into a controller that is discarded here.
                    case TelvotecDeviceTypes.TELVOTEC_360X:
                        disposeTourController();
                        break;

                    // An RX unit keeps every part and its tour controller as read.
                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;

                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        disposeTourController();
                        break;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, ex.ToString());
                throw ex;
            }
        }



        public override void WriteXml(XmlWriter writer)
        {
            string ns = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The base writes the unit first; the tour element, when present, is added after it.
            base.WriteXml(writer);

            // Written only when a controller exists. A unit whose controller was disposed saves no
            // Tour element, and ParseXml on such a unit ignores one that appears.
            if (this.TourController != null)
            {
                writer.WriteStartElement(XML_TelvotecTourController);
                this.TourController.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        
        
        
        public override void FromHashtable(Hashtable hashtable)
        {
            string ns = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            try
            {
                // As in ReadXml, every Has flag is cleared before the base reads the table, so
                // only flags set by the table survive into the pruning below.
                HasAudioAmplifier = false;
                HasAudioStreamer = false;
                HasCameraController = false;
                HasLaser = false;
                HasPanTilt = false;
                HasRouter = false;
                HasSerialPortServer = false;
                HasSpotlight = false;
                HasVideoStreamer = false;

                base.FromHashtable(hashtable);

                // Differs from ReadXml in two ways: a Custom unit without a pan-tilt also loses
                // its tour controller, and an Axis unit is cut down to its video streamer and
                // camera controller.
                switch (TelvotecType)
                {
                    case TelvotecDeviceTypes.Custom:
                        if (!HasAudioAmplifier)
                        {
                            RemoveDevice(DeviceTypes.SAM_Audio_Amplifier);
                        }

                        if (!HasAudioStreamer)
                        {
                            RemoveDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        }

                        if (!HasCameraController)
                        {
                            RemoveDevice(DeviceTypes.Sony_Visca_Camera_Controller);
                        }

                        if (!HasLaser)
                        {
                            RemoveDevice(DeviceTypes.Priletra_Systems_Laser);
                        }

                        // Without a pan-tilt part, the tour controller is disposed together with
                        // the pan-tilt slot.
                        if (!HasPanTilt)
                        {
                            RemoveDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                            disposeTourController();
                        }

                        if (!HasSerialPortServer)
                        {
                            RemoveDevice(DeviceTypes.Lantronix_Serial_Port_Server);
                        }

                        if (!HasRouter)
                        {
                            RemoveDevice(DeviceTypes.MikroTik_Router);
                        }

                        if (!HasSpotlight)
                        {
                            RemoveDevice(DeviceTypes.Maxa_Beam_Spotlight);
                        }

                        if (!HasVideoStreamer)
                        {
                            RemoveDevice(DeviceTypes.Axis_Video_Streamer);
                        }
                        break;


                    // Six part types are removed whatever the table held. The camera and the video
                    // streamer are kept, as is the laser slot, and the tour controller goes.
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

                    case TelvotecDeviceTypes.TELVOTEC_RX:
                        break;

                    case TelvotecDeviceTypes.TELVOTEC_Streamer:
                        disposeTourController();
                        break;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, ex.ToString());
                throw ex;
            }
        }



        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public override string[] ToStringArray()
        {
            // Legacy flat format. The order is type, name, address, port, a fixed "0", MAC and
            // description. Custom units then add the part count, followed by each part's type name
            // and its own fields. The tour, if any, comes next, then the RX coordinates.
            // InitializeProperties reads the same order, except that it does not read the leading
            // type.
            string ns = "::ToStringArray";
            // Logged as a warning on every call, so each use shows up in the trace.
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns + ": depricated");

            List<string> retVal = new List<string>();

            retVal.Add(TelvotecType.ToString());
            retVal.Add(DeviceName);
            retVal.Add(RemoteIpAddress);
            retVal.Add(RemotePort.ToString());
            // A fixed 0 fills the slot that InitializeProperties parses as a TCP port.
            retVal.Add("0");
            retVal.Add(MacAddress);
            // A MAC containing five zeros in a row is logged as Critical, but the value is still
            // written unchanged.
            if (MacAddress.Contains("00000"))
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Critical, className + ns);
            }
            retVal.Add(DeviceDescription);

            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // The count tells the reader how many type-and-fields groups follow. Each group is
                // the part's DeviceTypes name followed by whatever that part's own ToStringArray
                // returns, so the reader depends on each part's AddDevice overload consuming
                // exactly those fields.
                retVal.Add(deviceList.Count.ToString());

                foreach (CommonLibrary.Devices.ICommunicationsDevice device in deviceList)
                {
                    // The type name is derived from the part's object through DeviceToDeviceType,
                    // so the order follows the list order.
                    DeviceTypes deviceType = DeviceToDeviceType(device);

                    retVal.Add(deviceType.ToString());
                    string[] properties = device.ToStringArray();

                    retVal.AddRange(properties);
                }
            }

            // The tour entries come after the parts so that the reader meets them in the same
            // place.
            if (this.TourController != null)
            {
                retVal.AddRange(this.TourController.ToStringArray());
            }

            // Only RX units write the two coordinate entries, and only when a pan-tilt controller
            // exists. Each one is whatever the coordinates' ToString produces.
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
            {
                if (PanTiltController != null)
                {
                    retVal.Add(PanTiltController.StowCoordinates.ToString());
                    retVal.Add(PanTiltController.HomeCoordinates.ToString());
                }
            }

            return retVal.ToArray();
        }



        /// <summary>
        /// Populates this TELVOTEC with data members found in the list of strings. 
        /// </summary>
        /// <param name="propertiesList">
        /// Contains the data to be copied to this TELVOTEC.
        /// </param>
        /// <param name="startIndex">
        /// The position in the list from which date copying will begin.
        /// </param>
        /// <returns>
        /// The number of properties that were copied from the array.
        /// </returns>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string ns = "::InitializeProperties";
            // Marked obsolete in favour of ParseJson, and logged as a warning on each call.
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns + ": depricated");
            // startIndex must point at the device name: the leading type written by ToStringArray
            // has already been consumed by the caller. The method returns how many entries it
            // used. Example: a fixed-type unit with no tour and no coordinates uses six entries,
            // from startIndex to startIndex + 5.
            int propertyIndex = startIndex;

            DeviceName = propertiesList[propertyIndex++];
            RemoteIpAddress = propertiesList[propertyIndex++];
            int remotePort;
            // A port that does not parse becomes 0 and is logged; reading continues with the next
            // entry.
            bool success = int.TryParse(propertiesList[propertyIndex++], out remotePort);
            if (!success)
            {
                remotePort = 0;
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns + ": failed to parse int");
            }
            RemotePort = remotePort;

            int tcpPort;
            // The fixed 0 written by ToStringArray lands here. It is parsed and checked, but it is
            // not stored anywhere.
            success = int.TryParse(propertiesList[propertyIndex++], out tcpPort);
            if (!success)
            {
                tcpPort = 0;
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns + ": failed to parse int");
            }
            MacAddress = propertiesList[propertyIndex++];
            DeviceDescription = propertiesList[propertyIndex++];

            // Custom units read a part count and then one type-and-fields group per part. A count
            // that does not parse becomes 0, so no parts are read.
            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                int index = 0;
                int count;
                success = int.TryParse(propertiesList[propertyIndex++], out count);
                if (!success)
                {
                    count = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns + ": failed to parse int");
                }

                while (index < count)
                {
                    // Enum.Parse throws for a type name that is not a DeviceTypes member, which
                    // ends the whole read.
                    DeviceTypes deviceType = (DeviceTypes)Enum.Parse(typeof(DeviceTypes), propertiesList[propertyIndex++]);
                    // The AddDevice overload that takes the list creates the part and returns how
                    // many entries of its fields it used; adding that number steps past them.
                    propertyIndex += AddDevice(deviceType, propertiesList, propertyIndex);
                    ++index;
                }
            }

            // The tour, if any, comes next.
            if (this.TourController != null)
            {
                propertyIndex += this.TourController.InitializeProperties(propertiesList, propertyIndex);
            }

            
            // Only RX units read the two optional coordinate entries, stow and then home, each
            // only if entries remain.
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
            {
                // Add stow coordinates if they exist
                // stow_coordinates(180.0,85.0)
                if (propertyIndex < propertiesList.Count)
                {
                    try
                    {
                        // The entry is split on the comma. The first piece loses its first
                        // character and the second piece loses its last, so an entry like
                        // (180.0,85.0) yields pan 180.0 and tilt 85.0.
                        string properties = propertiesList[propertyIndex];
                        string[] coordinates = properties.Split(new char[] { ',' });
                        if (coordinates != null && coordinates.Length == 2)
                        {
                            // Any parse failure throws into the silent catch below, and the index
                            // is not advanced, so a bad stow entry is then tried as the home
                            // entry.
                            float panDegrees = float.Parse(coordinates[0].Substring(1));
                            float tiltDegrees = float.Parse(coordinates[1].Substring(0, coordinates[1].Length - 1));
                            // Advanced only after both numbers parse, so the returned count
                            // includes only entries that were used.
                            ++propertyIndex;

                            if (PanTiltController != null)
                            {
                                // Without a pan-tilt controller, the values are parsed and counted
                                // but not applied.
                                PanTiltController.SetStowCoordinates(panDegrees, tiltDegrees);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If the stow coordinates don't exist fail silently.
                    }
                }


                // Add home coordinates if they exist
                // home_coordinates(180.0,85.0)
                if (propertyIndex < propertiesList.Count)
                {
                    try
                    {
                        // Same format and same failure handling as the stow entry.
                        string properties = propertiesList[propertyIndex];
                        string[] coordinates = properties.Split(new char[] { ',' });
                        if (coordinates != null && coordinates.Length == 2)
                        {
                            float panDegrees = float.Parse(coordinates[0].Substring(1));
                            float tiltDegrees = float.Parse(coordinates[1].Substring(0, coordinates[1].Length - 1));
                            ++propertyIndex;

                            if (PanTiltController != null)
                            {
                                PanTiltController.SetHomeCoordinates(panDegrees, tiltDegrees);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If the home coordinates don't exist fail silently.
                    }
                }
            }

            // Entries used, measured from startIndex; the caller adds this to its own index.
            return propertyIndex - startIndex;
        }



        protected override void InitializeProperties()
        {
            string ns = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // The base initialisation runs before the tour controller is replaced.
            base.InitializeProperties();

            // Any existing controller is disposed first, so repeated initialisation does not leave
            // an old controller alive.
            if (this.TourController != null)
            {
                this.TourController.Dispose();
                this.TourController = null;
            }

            // Every initialised unit starts with a fresh tour controller bound to itself; the
            // readers later dispose it for types that keep none.
            this.TourController = new TelvotecTourController(this);

            // Set to the same name as the class's XmlRoot element.
            ReadXmlEndElementName = className;
        }



        protected override void OpenConnection()
        {
            // Each open installs a new statistics object before the base opens. The counters that
            // the part handlers copy into ControlDataStats therefore live in a new object on every
            // connection.
            string ns = "::OpenConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // This allows us a to have a transciever stats with custom Rx and Tx stats
            // This class does not route packets but knows all calculation between the
            // dervived devices.

            this.ControlDataStats = new VpnTranscieverStatistics();

            base.OpenConnection();
        }



        protected override void CloseConnection(string reason)
        {
            string ns = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // A running tour is stopped before the connection closes; a tour that is not running
            // is left as it is.
            if (TourController != null && TourController.TourIsRunning)
            {
                TourController.StopTour();
            }

            base.CloseConnection(reason);
        }



        protected override void DeviceConnect(CommonLibrary.Devices.ICommunicationsDevice device)
        {
            string ns = "::DeviceConnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Only adds a trace around the base connect.
            base.DeviceConnect(device);
        }



        protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            string ns = "::CreateTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Adds the parts for fixed types that need them, then lets the base finish the type.
            // 360X, Streamer and Custom add nothing here: a Custom unit gets its parts one by one
            // from its callers.
            switch (telvotecDeviceType)
            {
                case TelvotecDeviceTypes.TELVOTEC_RX:
                    string[] names = Enum.GetNames(typeof(DeviceTypes));
                    // Adds all seven DeviceTypes values from 0 through 6 by number, the spotlight
                    // included, unlike the WithoutMaxaBeam factories.
                    for (int index = 0; 6 >= index; ++index)
                    {
                        AddDevice((DeviceTypes)index);
                    }

                    // Relies on the loop having created the router: the unit takes the router's
                    // web page port and remote endpoint as its own.
                    this.WebPagePort = this.Router.WebPagePort;
                    this.RemoteEndPoint = this.Router.RemoteEndPoint;

                    DeviceDescription = DEFAULT_TELVOTEC_RX_DEVICE_DESCRIPTION;
                    break;


                case TelvotecDeviceTypes.TELVOTEC_360X:
                    break;


                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    break;


                // An Axis unit gets a video streamer and then a camera controller, in that order,
                // so the streamer is listed first.
                case TelvotecDeviceTypes.Axis:
                    AddDevice(DeviceTypes.Axis_Video_Streamer);
                    AddDevice(DeviceTypes.Sony_Visca_Camera_Controller);

                    // The streamer's web page port is forced to 0 and then copied to the unit, so
                    // an Axis unit always starts with web page port 0 and the streamer's endpoint.
                    this.VideoStreamer.WebPagePort = 0;
                    this.WebPagePort = this.VideoStreamer.WebPagePort;
                    this.RemoteEndPoint = this.VideoStreamer.RemoteEndPoint;
                    break;


                // Custom adds nothing; the creators of a Custom unit call AddDevice for each part.
                case TelvotecDeviceTypes.Custom:
                    break;

                // An unknown type is logged as an error and given a placeholder description, and
                // the base call still runs.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns);
                    DeviceDescription = "unknown device";
                    break;
            }

            // Runs after the parts exist, for every type including unknown ones.
            base.CreateTelvotecDeviceType(telvotecDeviceType);
        }



        protected override void InitializeTelvotecDeviceType()
        {
            string ns = "::InitializeTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Sets every Has flag for the current type, plus a default description for three of
            // the types. Only the flags change here; creating or removing the matching parts is
            // left to AddDevice and RemoveDevice.
            switch (TelvotecType)
            {
                // RX claims every part except the laser and the serial port server, which matches
                // the parts added by the values 0 to 6 in CreateTelvotecDeviceType only if those
                // values cover exactly these kinds.
                case TelvotecDeviceTypes.TELVOTEC_RX:
                    HasRouter = true;
                    HasAudioAmplifier = true;
                    HasAudioStreamer = true;
                    HasCameraController = true;
                    HasPanTilt = true;
                    HasSpotlight = true;
                    HasVideoStreamer = true;
                    HasLaser = false;

                    HasSerialPortServer = false;
                    break;


                // 360X and Streamer both claim only an audio streamer; they differ only in
                // description.
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    DeviceDescription = DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION;

                    HasAudioStreamer = true;

                    HasRouter = false;
                    HasAudioAmplifier = false;
                    HasCameraController = false;
                    HasPanTilt = false;
                    HasSpotlight = false;
                    HasVideoStreamer = false;
                    HasLaser = false;
                    HasSerialPortServer = false;
                    break;


                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    DeviceDescription = DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION;

                    HasAudioStreamer = true;

                    HasRouter = false;
                    HasAudioAmplifier = false;
                    HasCameraController = false;
                    HasPanTilt = false;
                    HasSpotlight = false;
                    HasVideoStreamer = false;
                    HasLaser = false;
                    HasSerialPortServer = false;
                    break;


                // Custom starts with every flag false. The flags become true as AddDevice creates
                // parts, or as a reader finds them.
                case TelvotecDeviceTypes.Custom:
                    DeviceDescription = DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION;

                    HasAudioStreamer = false;

                    HasRouter = false;
                    HasAudioAmplifier = false;
                    HasCameraController = false;
                    HasPanTilt = false;
                    HasSpotlight = false;
                    HasVideoStreamer = false;
                    HasLaser = false;
                    HasSerialPortServer = false;
                    break;


                // An unknown type is logged, gets a placeholder description, and keeps whatever
                // flags it already had.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns);
                    DeviceDescription = "unknown device";
                    break;
            }
        }



        protected override void UpdateConfigureConnections()
        {
            string ns = "::UpdateConfigureConnections";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The special path runs only when this unit has a router and the router is what
            // GetDevice(0) returns; every other unit goes to the base.
            CommonLibrary.Devices.ICommunicationsDevice device = this.GetDevice(0);

            if (this.HasRouter && this.Router.Equals(device))
            {
                // Power is assumed on unless a power controller exists and that controller is this
                // router, in which case its PowerState decides.
                bool powerOn = true;
                CommonLibrary.Devices.INetworkControlDevice networkPowerController = this.GetPowerControllerDevice();
                if (networkPowerController != null)
                {
                    if (this.Router.Equals(networkPowerController))
                    {
                        powerOn = networkPowerController.PowerState;
                    }
                }

                // A router that fails to connect is closed with the reason, the configure state is
                // cleared, and a new exception naming the router endpoint is thrown; the original
                // exception is not kept.
                if (this.Router.NotConnected)
                {
                    try
                    {
                        this.Router.Connect();
                    }
                    catch (Exception ex)
                    {
                        this.Router.Close("Failed to connect: " + ex.ToString());
                        this.ConfigureState = false;
                        throw new Exception("Failed to connect to the router at : " + this.Router.RemoteEndPoint.ToString());
                    }
                }

                // Only with power on are the pan-tilt and audio streamer connected. A failure
                // there just closes that part and carries on.
                if (powerOn)
                {
                    if (HasPanTilt && this.PanTiltController.NotConnected)
                    {
                        try
                        {
                            this.PanTiltController.Connect();
                        }
                        catch (Exception ex)
                        {
                            this.PanTiltController.Close("Failed to connect: " + ex.ToString());
                        }
                    }

                    if (this.HasAudioStreamer && this.AudioStreamer.NotConnected)
                    {
                        try
                        {
                            this.AudioStreamer.Connect();
                        }
                        catch (Exception ex)
                        {
                            this.AudioStreamer.Close("Failed to connect: " + ex.ToString());
                        }
                    }
                }

                // Every connected part that cannot be configured over the network is closed, so
                // that only configurable parts stay open during configuration.
                for (int index = 0; index < deviceList.Count; ++index)
                {
                    if (deviceList[index] is CommonLibrary.Devices.IConfigurableNetworkDevice == false)
                    {
                        if (!deviceList[index].NotConnected)
                        {
                            deviceList[index].Close("Configuring the TELVOTEC and " + deviceList[index].DeviceDescription + " does not need to be connected.");
                        }
                    }
                }

                // Returns as soon as one configurable part is connected. Example: a connected
                // router that is configurable returns here, even if the pan-tilt failed.
                foreach (CommonLibrary.Devices.ICommunicationsDevice dev in deviceList)
                {
                    if (dev is CommonLibrary.Devices.IConfigurableNetworkDevice)
                    {
                        if (dev.NotConnected == false)
                        {
                            // At least one connection attempt must be successful to proceed.
                            return;
                        }
                    }
                }

                // No configurable part connected: the configure state is cleared and an exception
                // is thrown.
                this.ConfigureState = false;
                throw new Exception(className + ns + ": failed to connect to any configurable devices");
            }

            // Units without a leading router use the base procedure.
            base.UpdateConfigureConnections();
        }



        /// <summary>
        /// Updates the value of the CompositeStatus and CompositeActivity
        /// properties.
        /// </summary>
        protected override void UpdateCompositeProperties()
        {
            string ns = "::UpdateCompositeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            try
            {
                // The delimiter is a period followed by a space; both lists are joined with it.
                char semi = '.';
                char space = ' ';
                string delimiter = semi.ToString() + space.ToString();

                // A disconnected or connecting unit gets fixed texts and skips every part check.
                // The finally block below still runs on these returns.
                if (NotConnected)
                {
                    Status = "Disconnected";
                    Activity = "none";

                    SatelliteStatus = "Disconnected";

                    return;
                }

                if (ConnectionState == ConnectionStateType.Connecting)
                {
                    Status = "Connecting";
                    Activity = "none";

                    SatelliteStatus = "Disconnected";

                    return;
                }

                // MNS and RX units report Power Off while PowerState is false, with no part
                // detail. Other types go on to the part checks.
                if (!PowerState && (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX))
                {
                    Status = "Power Off";
                    Activity = "none";

                    SatelliteStatus = "Disconnected";

                    return;
                }

                // Problems go to the status list, and normal operation details go to the activity
                // list.
                List<string> statusList = new List<string>();
                List<string> activityList = new List<string>();

                // Each part below follows the same order: reconnecting, then disconnected, then
                // connecting, otherwise the activity details. A part that is reconnecting
                // therefore reports only that.
                if (HasRouter)
                {
                    if (Router.Reconnecting == true)
                    {
                        statusList.Add("Router Reconnecting");
                    }
                    else if (Router.ConnectionState == ConnectionStateType.Not_Connected ||
                                Router.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Router Disconnected");
                    }
                    else if (Router.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Router Connecting");
                    }
                    else
                    {
                        // Only a CPU load above 50 is listed. router_PropertyChanged refreshes
                        // when the load crosses back, so the entry disappears.
                        if (this.Router.SystemResourcePrintFields != null &&
                            this.Router.SystemResourcePrintFields.CpuLoad > 50)
                        {
                            activityList.Add("Router: CPU Load: " + this.Router.SystemResourcePrintFields.CpuLoad.ToString());
                        }
                    }
                }

                // Starts false. It is set from the stream state or, failing that, from the Barix
                // custom firmware status, and it decides below whether the volume is shown.
                bool _audioPlaying = false;
                if (HasAudioStreamer)
                {
                    if (this.AudioStreamer.Reconnecting == true)
                    {
                        statusList.Add("Audio Streamer Reconnecting");
                    }
                    else if (AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected ||
                                AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Audio Streamer Disconnected");
                    }
                    else if (AudioStreamer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Audio Streamer Connecting");
                    }
                    else
                    {
                        // Any state other than Stopped or Paused counts as playing.
                        if (AudioStreamProperties.State != AudioStateType.Stopped && AudioStreamProperties.State != AudioStateType.Paused)
                        {
                            _audioPlaying = true;
                            activityList.Add("Playing Stream");
                        }

                        // The amplifier and A/C checks apply only when the Barix audio controller
                        // runs the custom TELVOTEC firmware interface.
                        if (Barix != null)
                        {
                            AudioStreamerLibrary.Devices.IBarixControllerCustomTelvotecFirmware controller =
                                Barix.AudioController as AudioStreamerLibrary.Devices.IBarixControllerCustomTelvotecFirmware;

                            if (controller != null)
                            {
                                // Because the 360 Wing has five amplifiers
                                // it will have the default TELVOTEC_Custom_Firmware
                                // and should use this logic.
                                if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
                                {
                                    // The 360X reports its amplifiers from PIO17. High adds an
                                    // activity. Low adds a status only when audio is playing or
                                    // the controller is not idle, so an idle unit with its
                                    // amplifiers off raises no status.
                                    if (controller.PIO17 == true)
                                    {
                                        activityList.Add("Amplifiers On");
                                    }
                                    else if (_audioPlaying || controller.Status != AudioStreamerLibrary.Protocol.Barix.Custom.BarixCustomFirmwareStatus.idle)
                                    {
                                        statusList.Add("Amplifiers Off");
                                    }
                                }
                                // The MNS 7U is the same as a Wing AUP in the control unit.
                                // MNS_7U has two amplifiers while the TELVOTEC_Custom_Firmware
                                // type has four.
                                else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
                                {
                                    // The MNS 7U reports PIO11 low as an activity and PIO17 high
                                    // as amplifiers on; neither adds to the status list.
                                    if (controller.PIO11 == false)
                                    {
                                        activityList.Add("A/C Disconnected");
                                    }

                                    if (controller.PIO17 == true)
                                    {
                                        activityList.Add("Amplifiers On");
                                    }
                                }


                                // Consulted only when the stream state did not already mark audio
                                // as playing, so Playing Stream is never listed twice.
                                if (!_audioPlaying)
                                {
                                    if (controller.Status == AudioStreamerLibrary.Protocol.Barix.Custom.BarixCustomFirmwareStatus.playing_live_stream)
                                    {
                                        _audioPlaying = true;
                                        activityList.Add("Playing Stream");
                                    }
                                    else if (controller.Status == AudioStreamerLibrary.Protocol.Barix.Custom.BarixCustomFirmwareStatus.playing_local_file)
                                    {
                                        _audioPlaying = true;
                                        activityList.Add("Playing Local File");
                                    }
                                }
                            }
                        }
                    }
                }

                // The amplifier adds Muted to the activity when connected and muted. The volume
                // itself is appended later from VolumePercentage.
                if (HasAudioAmplifier)
                {
                    if (AudioAmplifier.Reconnecting == true)
                    {
                        statusList.Add("Amplifier Reonnecting");
                    }
                    else if (AudioAmplifier.ConnectionState == ConnectionStateType.Not_Connected ||
                                AudioAmplifier.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Amplifier Disconnected");
                    }
                    else if (AudioAmplifier.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Amplifier Connecting");
                    }
                    else
                    {
                        if (AudioAmplifier.Mute == true)
                        {
                            activityList.Add("Muted");
                        }
                    }
                }

                // The pan-tilt details are joined with commas under one Pan-Tilt entry.
                if (HasPanTilt)
                {
                    if (PanTiltController.Reconnecting == true)
                    {
                        statusList.Add("Pan-tilt Reconnecting");
                    }
                    else if (PanTiltController.ConnectionState == ConnectionStateType.Not_Connected ||
                                PanTiltController.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Pan-tilt Disconnected");
                    }
                    else if (PanTiltController.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Pan-tilt Connecting");
                    }
                    else
                    {
                        // Example: moving plus an error status named A_B gives Pan-Tilt:
                        // moving,error: A B. The trailing comma is cut by the Substring, and with
                        // no details nothing is added.
                        List<string> ptlist = new List<string>();
                        if (PanTiltController.MoveStatus)
                        {
                            ptlist.Add("moving");
                        }

                        if (PanTiltController.ErrorStatus != MoxaDevice.PanTiltErrorStatusType.None)
                        {
                            ptlist.Add("error: " + PanTiltController.ErrorStatus.ToString().Replace('_', ' '));
                        }

                        if (ptlist.Count > 0)
                        {
                            string ptactivity = "Pan-Tilt: ";
                            foreach (string s in ptlist)
                            {
                                ptactivity += s + ",";
                            }
                            activityList.Add(ptactivity.Substring(0, ptactivity.Length-1));
                        }
                    }
                }

                // The camera shows off when powered down, otherwise its zoom.
                if (HasCameraController)
                {
                    if (CameraController.Reconnecting == true)
                    {
                        statusList.Add("Camera Reconnecting");
                    }
                    else if (CameraController.ConnectionState == ConnectionStateType.Not_Connected ||
                                CameraController.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Camera Disconnected");
                    }
                    else if (CameraController.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Camera Connecting");
                    }
                    else
                    {
                        // The list always holds one entry here, so the camera activity reads, for
                        // example, Camera: zoom: 4X or Camera: off.
                        List<string> ptlist = new List<string>();

                        if (!CameraController.PowerState)
                        {
                            ptlist.Add("off");
                        }
                        else
                        {
                            ptlist.Add("zoom: " + CameraController.CombinedZoomFactor.ToString() + "X");
                        }

                        if (ptlist.Count > 0)
                        {
                            string ptactivity = "Camera: ";
                            foreach (string s in ptlist)
                            {
                                ptactivity += s + ",";
                            }
                            activityList.Add(ptactivity.Substring(0, ptactivity.Length - 1));
                        }
                    }
                }

                // The serial server contributes only connection problems and never an activity.
                if (HasSerialPortServer)
                {
                    if (SerialPortServer.Reconnecting == true)
                    {
                        statusList.Add("Serial Port Server Reconnecting");
                    }
                    else if (SerialPortServer.ConnectionState == ConnectionStateType.Not_Connected ||
                                SerialPortServer.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Serial Port Server Disconnected");
                    }
                    else if (SerialPortServer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Serial Port Server Connecting");
                    }
                }


                // The spotlight adds activity only while powered on; a connected but unpowered
                // spotlight adds nothing.
                if (HasSpotlight)
                {
                    if (Spotlight.Reconnecting == true)
                    {
                        statusList.Add("Spotlight Reconnecting");
                    }
                    else if (Spotlight.ConnectionState == ConnectionStateType.Not_Connected ||
                                Spotlight.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Spotlight Disconnected");
                    }
                    else if (Spotlight.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Spotlight Connecting");
                    }
                    else if (Spotlight.PowerState == true)
                    {
                        // The list starts with power on, so it is never empty, and the count test
                        // below always passes. With strobe it reads Spotlight: power on,strobe on.
                        List<string> slList = new List<string>();
                        slList.Add("power on");

                        if (Spotlight.StrobeState != SpotlightLibrary.Protocol.MaxaBeam.StrobeStateType.Off)
                        {
                            slList.Add("strobe on");
                        }

                        if (slList.Count > 0)
                        {
                            string slActivity = "Spotlight: ";
                            foreach (string s in slList)
                            {
                                slActivity += s + ",";
                            }
                            activityList.Add(slActivity.Substring(0, slActivity.Length - 1));
                        }
                    }
                }

                // The video streamer contributes only connection problems.
                if (HasVideoStreamer)
                {
                    if (VideoStreamer.Reconnecting == true)
                    {
                        statusList.Add("Video Streamer Reconnecting");
                    }
                    else if (VideoStreamer.ConnectionState == ConnectionStateType.Not_Connected ||
                                VideoStreamer.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Video Streamer Disconnected");
                    }
                    else if (VideoStreamer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Video Streamer Connecting");
                    }
                }

                // A connected laser with power on adds Laser power on to the activity.
                if (HasLaser)
                {
                    if (Laser.Reconnecting == true)
                    {
                        statusList.Add("Laser Reconnecting");
                    }
                    else if (Laser.ConnectionState == ConnectionStateType.Not_Connected ||
                                Laser.ConnectionState == ConnectionStateType.Not_Connected)
                    {
                        statusList.Add("Laser Disconnected");
                    }
                    else if (Laser.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusList.Add("Laser Connecting");
                    }
                    else if (Laser.PowerState == true)
                    {
                        activityList.Add("Laser power on");
                    }
                }

                // Only a warning. The two values are combined with OR below, so either one shows
                // the volume.
                if (AudioActive != _audioPlaying)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns + ": AudioActive != _audioActive");
                }

                // Every activity is followed by the delimiter, and the trailing one is removed
                // further down.
                string activityString = string.Empty;
                foreach (string activity in activityList)
                {
                    activityString += activity + delimiter;
                }

                // The volume is appended last while audio is active, e.g. a volume of 50 adds 50%.
                if (AudioActive || _audioPlaying)
                {
                    activityString += VolumePercentage.ToString() + "%" + delimiter;
                }

                // An empty activity list with no audio gives none.
                if (string.IsNullOrEmpty(activityString))
                {
                    activityString = "none";
                }
                else
                {
                    // Removes only the final delimiter. Example: Playing Stream. 50%. becomes
                    // Playing Stream. 50%.
                    if (activityString.Contains(delimiter))
                    {
                        activityString = activityString.Remove(activityString.LastIndexOf(delimiter));
                    }

                    if (string.IsNullOrEmpty(activityString))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
                    }
                }

                // Status entries are joined the same way; no entries means OK.
                string statusString = string.Empty;
                foreach (string status in statusList)
                {
                    statusString += status + delimiter;
                }

                // An OK status never carries the activity text.
                if (string.IsNullOrEmpty(statusString))
                {
                    statusString = "OK";
                }
                else
                {
                    // With problems and audio active, the whole activity text is added to the
                    // status. Example: Router Disconnected plus activity Playing Stream. 50% gives
                    // Router Disconnected. Playing Stream. 50%.
                    if (AudioActive || _audioPlaying)
                    {
                        statusString += activityString + delimiter;
                    }

                    if (statusString.Contains(delimiter))
                    {
                        statusString = statusString.Remove(statusString.LastIndexOf(delimiter));
                    }

                    if (string.IsNullOrEmpty(statusString))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
                    }
                }

                // Status and Activity are set only on this full path; the early returns set them
                // earlier.
                Status = statusString;
                Activity = activityString;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure leaves Status and Activity as
                // they were before the call.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns + ": " + ex.Message);
            }
            finally
            {
                // Runs after the early returns and after an exception too, so UpdateStatusActivity
                // and LogConnectionInterval see every refresh.
                UpdateStatusActivity();
                LogConnectionInterval();
            }
        }



        /// <summary>
        /// Beyond the base comparison, both units must be TelvotecRxDevice instances.
        /// </summary>
        protected override bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            string ns = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The base comparison must pass first, and its false result is returned unchanged.
            if (!base.Equals(a, b))
            {
                return false;
            }

            // Reached only after the base has accepted the pair, so two nulls count as equal only
            // if the base agrees first.
            if (a == null && b == null)
            {
                return true;
            }

            // Either side being another ITelvotecBase class, or null while the other is not, makes
            // the pair unequal here.
            if (!(a is TelvotecRxDevice) || !(b is TelvotecRxDevice))
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Compares two ITelvotecDevice references with a CommonLibrary.Protocol.IDiscoveryResponse.
        /// Returns true if all members of both Objects are "Equal". This function will test for the
        /// member variables within this TelvotecRxDevice only. The CommonLibrary.Protocol.IDiscoveryResponse
        /// must be exactly this type and the DeviceType must be DeviceTypes.TELVOTEC_RX. Any difference
        /// outside of the members in this object must be cause for this function to return false.
        /// </summary>
        /// <param name="a">
        /// The ITelvotecRxDevice to be compared.
        /// </param>
        /// <param name="b">
        /// The CommonLibrary.Protocol.IDiscoveryResponse to be compared.
        /// </param>
        /// <returns></returns>
        protected override bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            string ns = "::Equals(ITelvotecDevice, CommonLibrary.Protocol.IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The type and part checks read this object's TelvotecType, HasRouter, Barix and
            // HasVideoStreamer, while the field comparisons read a. The answer therefore combines
            // both objects whenever a is not this.
            if (a == null && b == null)
            {
                return true;
            }

            // A null response, or an a that is not an ITelvotecDevice, is unequal; the only
            // exception is the pair of nulls handled above.
            if (!(a is ITelvotecDevice) || b == null)
            {
                return false;
            }

            // A MikroTik response matches only RX or 360X units with a router, comparing the
            // unit's address, port and MAC and its router's description and name.
            if (b is MikroTikDiscoveryResponse)
            {
                if (TelvotecType != TelvotecDeviceTypes.TELVOTEC_RX && TelvotecType != TelvotecDeviceTypes.TELVOTEC_360X)
                {
                    return false;
                }

                if (!HasRouter)
                {
                    return false;
                }

                // Address and control port are compared against the unit, not the router.
                MikroTikDiscoveryResponse discoveryResponse = b as MikroTikDiscoveryResponse;
                if (a.RemoteIpAddress != discoveryResponse.IpAddress)
                {
                    return false;
                }

                if (a.RemotePort != discoveryResponse.ControlPort)
                {
                    return false;
                }

                if (a.MacAddress != discoveryResponse.MacAddress)
                {
                    return false;
                }

                // Description and name come from a's router, which must exist when a claims a
                // router.
                ITelvotecDevice telvotecDevice = a as ITelvotecDevice;
                if (telvotecDevice.Router.DeviceDescription != discoveryResponse.DeviceDescription)
                {
                    return false;
                }

                if (telvotecDevice.Router.DeviceName != discoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else if (b is BarixDiscoveryResponse)
            {
                // A Barix response matches only Streamer units that have a streamer and a Barix
                // controller.
                if (TelvotecType != TelvotecDeviceTypes.TELVOTEC_Streamer || !this.HasAudioStreamer)
                {
                    return false;
                }

                if (this.Barix == null)
                {
                    return false;
                }

                BarixDiscoveryResponse discoveryResponse = b as BarixDiscoveryResponse;
                if (a.RemoteIpAddress != discoveryResponse.IpAddress)
                {
                    return false;
                }

                ITelvotecDevice telvotecDevice = a as ITelvotecDevice;
                // The control port is compared with this unit's Barix, and the stream port with
                // a's audio streamer port.
                if (this.Barix.RemotePort != discoveryResponse.ControlPort)
                {
                    return false;
                }

                // The discovery copy stores the stream port as the streamer's RemotePort, so an
                // unchanged unit passes this test.
                if (telvotecDevice.AudioStreamer.RemotePort != discoveryResponse.StreamPort)
                {
                    return false;
                }

                if (telvotecDevice.MacAddress != discoveryResponse.MacAddress)
                {
                    return false;
                }

                if (telvotecDevice.AudioStreamer.DeviceDescription != discoveryResponse.DeviceDescription)
                {
                    return false;
                }

                if (telvotecDevice.DeviceName != discoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else if (b is AxisDiscoveryResponse)
            {
                // An Axis response needs an Axis unit with a video streamer, and only address and
                // name are compared.
                if (TelvotecType != TelvotecDeviceTypes.Axis || !this.HasVideoStreamer)
                {
                    return false;
                }

                AxisDiscoveryResponse discoveryResponse = b as AxisDiscoveryResponse;
                if (a.RemoteIpAddress != discoveryResponse.IpAddress)
                {
                    return false;
                }

                ITelvotecDevice telvotecDevice = a as ITelvotecDevice;
                if (telvotecDevice.DeviceName != discoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else
            {
                // Every other response kind, including Lantronix and Moxa, is compared by the
                // base.
                return base.Equals(a, b);
            }

            return true;
        }



        protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::HandlePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // The base handles the change first; the streamer rule below is an extra step on top
            // of it.
            base.HandlePropertyChanged(sender, e);

            // When the audio streamer finishes starting up in a unit with a router, its default
            // volume is applied.
            if( sender == this.AudioStreamer)
            {
                if (e.PropertyName == "StartupComplete")
                {
                    if (HasRouter)
                    {
                        this.AudioStreamer.SetDefaultVolume();
                    }
                }
            }
        }



        protected override void ParseXml(XmlReader reader)
        {
            string ns = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Anything other than an element is logged and skipped.
            if( reader.NodeType != XmlNodeType.Element )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + ns + ": reader.NodeType != XmlNodeType.Element");
                return;
            }

            string readProperty = string.Empty;

            switch (reader.Name)
            {
                // The Tour element replaces the existing tour's content: the controller is cleared
                // and then reads the element. Without a controller the element is not read here.
                case XML_TelvotecTourController:
                    if (this.TourController != null)
                    {
                        this.TourController.Clear();
                        this.TourController.ReadXml(reader);
                    }
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }



        protected override void ToHashtable(Hashtable hashtable)
        {
            string ns = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            base.ToHashtable(hashtable);

            // The tour is written as a nested table under the Tour key, and only when a controller
            // exists.
            if (this.TourController != null)
            {
                hashtable.Add(XML_TelvotecTourController, this.TourController.ToHashtable());
            }
        }



        protected override void FromHashtable(DictionaryEntry entry)
        {
            string ns = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // The key must be a string; the tour key is handled here and all other keys go to the
            // base.
            string hashKey = (string)entry.Key;

            switch (hashKey)
            {
                case XML_TelvotecTourController:
                    if (this.TourController != null)
                    {
                        // The tour is cleared before the value is checked, so a value that is not
                        // a table leaves the tour empty and logs an error.
                        this.TourController.Clear();

                        if (!(entry.Value is Hashtable))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + ns);
                            break;
                        }

                        // A table value is loaded into the cleared controller.
                        TourController.FromHashtable((Hashtable)entry.Value);
                    }
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }



        private void disposeTourController()
        {
            string ns = "::disposeTourController";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // A second call returns at once, because the field is null after the first.
            if (this.TourController == null)
            {
                return;
            }

            // A running tour is stopped before it is disposed.
            if (this.TourController.TourIsRunning)
            {
                this.TourController.StopTour();
            }

            this.TourController.Dispose();
            this.TourController = null;
        }



        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, IDiscoveryResponse discoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // Runtime dispatch to the matching copier, tested in the same order as the
            // IDiscoveryResponse constructor.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                telvotecFromDiscovery(telvotec, discoveryResponse as MikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                telvotecFromDiscovery(telvotec, discoveryResponse as BarixDiscoveryResponse);
            }
            else if (discoveryResponse is AxisDiscoveryResponse)
            {
                telvotecFromDiscovery(telvotec, discoveryResponse as AxisDiscoveryResponse);
            }
            else if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse)
            {
                telvotecFromDiscovery(telvotec, discoveryResponse as IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse);
            }
            else if (discoveryResponse is MoxaDiscoveryResponse)
            {
                telvotecFromDiscovery(telvotec, discoveryResponse as MoxaDiscoveryResponse);
            }
            else
            {
                // There is no branch for the plain CommonLibrary DiscoveryResponse; callers
                // reaching this method with one get NotSupportedException.
                throw new NotSupportedException();
            }
        }



        /// <summary>
        /// A device entered by hand: the unit takes its address, name and control port.
        /// </summary>
        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, CommonLibrary.Protocol.DiscoveryResponse discoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // The option pass runs before the fields are set so that it cannot overwrite them. The
            // parts are left untouched.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = discoveryResponse.IpAddress;
            telvotec.MacAddress = discoveryResponse.MacAddress;
            telvotec.DeviceName = discoveryResponse.DeviceName;
            telvotec.RemotePort = discoveryResponse.ControlPort;
        }



        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Options first, then the copy, so loaded options cannot overwrite the discovered
            // values.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            telvotec.MacAddress = mikroTikDiscoveryResponse.MacAddress;
            telvotec.DeviceName = mikroTikDiscoveryResponse.DeviceName;
            telvotec.RemotePort = mikroTikDiscoveryResponse.ControlPort;

            // The router gets the same four values as the unit, since the unit is addressed
            // through it.
            if (telvotec.HasRouter)
            {
                telvotec.Router.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
                telvotec.Router.DeviceName = mikroTikDiscoveryResponse.DeviceName;
                telvotec.Router.MacAddress = mikroTikDiscoveryResponse.MacAddress;
                telvotec.Router.RemotePort = mikroTikDiscoveryResponse.ControlPort;
            }

            // Every other part the flags claim gets only the discovered address: all parts of a
            // discovered unit share one address. Parts are reached through the Has flags, not
            // through null checks.
            if (telvotec.HasAudioAmplifier)
            {
                telvotec.AudioAmplifier.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasCameraController)
            {
                telvotec.CameraController.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if( telvotec.HasLaser )
            {
                telvotec.Laser.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasPanTilt)
            {
                telvotec.PanTiltController.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSerialPortServer)
            {
                telvotec.SerialPortServer.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSpotlight)
            {
                telvotec.Spotlight.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasVideoStreamer)
            {
                telvotec.VideoStreamer.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }
        }



        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, BarixDiscoveryResponse barixDiscoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Options first, then the copy.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            telvotec.MacAddress = barixDiscoveryResponse.MacAddress;
            telvotec.DeviceName = barixDiscoveryResponse.DeviceName;
            // The unit's RemotePort takes the Barix stream port, not its control port, and the
            // unit's web page port is set to 0.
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

                // A Barix streamer also gets the stream port as its RTP port and the discovered
                // control port.
                BarixStreamingDevice streamer = telvotec.AudioStreamer as BarixStreamingDevice;
                if (streamer != null)
                {
                    streamer.RtpStreamPort = barixDiscoveryResponse.StreamPort;
                    // The actual control port used by the Barix class varies
                    // depending on if the streamer is a custom device.
                    streamer.ControlPort = barixDiscoveryResponse.ControlPort;
                }
            }

            // The remaining parts only share the discovered address.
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



        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, AxisDiscoveryResponse axisDiscoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Options first, then the copy.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            telvotec.MacAddress = axisDiscoveryResponse.MacAddress;
            telvotec.DeviceName = axisDiscoveryResponse.DeviceName;
            // As with Barix, the unit's port is the discovered stream port, and the web page port
            // is 0.
            telvotec.RemotePort = axisDiscoveryResponse.StreamPort;
            telvotec.WebPagePort = 0;

            if (telvotec.HasVideoStreamer)
            {
                telvotec.VideoStreamer.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
                telvotec.VideoStreamer.MacAddress = axisDiscoveryResponse.MacAddress;
                telvotec.VideoStreamer.DeviceName = axisDiscoveryResponse.DeviceName;
                telvotec.VideoStreamer.RemotePort = axisDiscoveryResponse.StreamPort;
                telvotec.VideoStreamer.DeviceDescription = axisDiscoveryResponse.DeviceDescription;
                telvotec.VideoStreamer.WebPagePort = 0;
            }

            // The camera gets the response's control port and the device name and description, but
            // not the MAC, which only the streamer and the unit take.
            if (telvotec.HasCameraController)
            {
                telvotec.CameraController.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
                telvotec.CameraController.DeviceName = axisDiscoveryResponse.DeviceName;
                telvotec.CameraController.RemotePort = axisDiscoveryResponse.ControlPort;
                telvotec.CameraController.DeviceDescription = axisDiscoveryResponse.DeviceDescription;
                telvotec.CameraController.WebPagePort = 0;
            }

            // The remaining parts only share the discovered address.
            if (telvotec.HasAudioAmplifier)
            {
                telvotec.AudioAmplifier.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasLaser)
            {
                telvotec.Laser.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasPanTilt)
            {
                telvotec.PanTiltController.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasRouter)
            {
                telvotec.Router.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSerialPortServer)
            {
                telvotec.SerialPortServer.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSpotlight)
            {
                telvotec.Spotlight.RemoteIpAddress = axisDiscoveryResponse.IpAddress;
            }
        }



        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse lantronixDiscoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Options first, then the copy; the unit port is the control port, with web page port
            // 0.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            telvotec.MacAddress = lantronixDiscoveryResponse.MacAddress;
            telvotec.DeviceName = lantronixDiscoveryResponse.DeviceName;
            telvotec.RemotePort = lantronixDiscoveryResponse.ControlPort;
            telvotec.WebPagePort = 0;

            // The serial server takes the full identity from the response; the other parts get
            // only the address.
            if (telvotec.HasSerialPortServer)
            {
                telvotec.SerialPortServer.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
                telvotec.SerialPortServer.RemotePort = lantronixDiscoveryResponse.ControlPort;
                telvotec.SerialPortServer.MacAddress = lantronixDiscoveryResponse.MacAddress;
                telvotec.SerialPortServer.DeviceName = lantronixDiscoveryResponse.DeviceName;
                telvotec.SerialPortServer.DeviceDescription = lantronixDiscoveryResponse.DeviceDescription;
                telvotec.SerialPortServer.WebPagePort = 0;
            }

            if (telvotec.HasAudioAmplifier)
            {
                telvotec.AudioAmplifier.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasCameraController)
            {
                telvotec.CameraController.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasLaser)
            {
                telvotec.Laser.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasPanTilt)
            {
                telvotec.PanTiltController.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasRouter)
            {
                telvotec.Router.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSpotlight)
            {
                telvotec.Spotlight.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasVideoStreamer)
            {
                telvotec.VideoStreamer.RemoteIpAddress = lantronixDiscoveryResponse.IpAddress;
            }
        }



        private static void telvotecFromDiscovery(TelvotecRxDevice telvotec, MoxaDiscoveryResponse moxaDiscoveryResponse)
        {
            string ns = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Options first, then the copy.
            telvotec.LoadOptionSettings();

            telvotec.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            telvotec.MacAddress = moxaDiscoveryResponse.MacAddress;
            telvotec.DeviceName = moxaDiscoveryResponse.DeviceName;
            telvotec.RemotePort = moxaDiscoveryResponse.ControlPort;
            // Moxa units use web page port 80 for both the unit and the pan-tilt, unlike the other
            // copiers, which set 0.
            telvotec.WebPagePort = 80;

            if (telvotec.HasPanTilt)
            {
                telvotec.PanTiltController.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
                telvotec.PanTiltController.RemotePort = moxaDiscoveryResponse.ControlPort;
                telvotec.PanTiltController.MacAddress = moxaDiscoveryResponse.MacAddress;
                telvotec.PanTiltController.DeviceName = moxaDiscoveryResponse.DeviceName;
                telvotec.PanTiltController.DeviceDescription = moxaDiscoveryResponse.DeviceDescription;
                telvotec.PanTiltController.WebPagePort = 80;
            }

            if (telvotec.HasAudioAmplifier)
            {
                telvotec.AudioAmplifier.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasCameraController)
            {
                telvotec.CameraController.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasLaser)
            {
                telvotec.Laser.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasRouter)
            {
                telvotec.Router.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSerialPortServer)
            {
                telvotec.SerialPortServer.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasSpotlight)
            {
                telvotec.Spotlight.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }

            if (telvotec.HasVideoStreamer)
            {
                telvotec.VideoStreamer.RemoteIpAddress = moxaDiscoveryResponse.IpAddress;
            }
        }



        private void spotlight_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::spotlight_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // A Custom unit whose GetDevice(0) is a MaxaBeamDevice takes its connection state, MAC
            // and name from the spotlight.
            bool isCustomController = false;
            if (this.TelvotecType == TelvotecDeviceTypes.Custom && this.GetDevice(0) is MaxaBeamDevice)
            {
                isCustomController = true;
            }

            if (isCustomController)
            {
                // If the unit counts as connected but the spotlight has dropped, and no reconnect
                // is already running, the unit either reconnects in the background or closes,
                // depending on ReconnectLostConnection.
                if (!NotConnected)
                {
                    if (Spotlight.NotConnected && !Reconnecting)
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
                }


                // The spotlight's state is copied even when the property that changed is not the
                // connection.
                ConnectionState = Spotlight.ConnectionState;

                // MAC and name are taken only after startup has completed.
                if (StartupComplete)
                {
                    MacAddress = Spotlight.MacAddress;
                    DeviceName = Spotlight.DeviceName;
                }
            }

            // The sender is the counter object itself: the Tx block runs only for the Tx counter
            // with a nonzero byte count, and the six Tx figures are copied into ControlDataStats.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if (sender == Spotlight.DataStats.TxData && Spotlight.DataStats.TxData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.Spotlight.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.Spotlight.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.Spotlight.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.Spotlight.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.Spotlight.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.Spotlight.DataStats.TxVpnData.LostBytes;
                }
                else if (sender == Spotlight.DataStats.RxData && Spotlight.DataStats.RxVpnData.Bytes != 0)
                {
                    // The Rx block is taken when the sender is the Rx counter and the Rx VPN byte
                    // count is nonzero; the six Rx figures are then copied.
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.Spotlight.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.Spotlight.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.Spotlight.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.Spotlight.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.Spotlight.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.Spotlight.DataStats.RxVpnData.LostBytes;
                }

                // The unit's statistics are recomputed only after a copy.
                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup changes are forwarded, the unit's own startup flag is rechecked until it
                // turns true, and the composite text is rebuilt.
                this.HandlePropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                // Both branches forward with the spotlight as sender.
                if (isCustomController)
                {
                    HandlePropertyChanged(sender, e);
                }
                else
                {
                    HandlePropertyChanged(sender, e);
                }
                

                // Only power, connection and reconnect changes alter the composite text, so only
                // they trigger a rebuild.
                if (e.PropertyName == "PowerState" ||
                                    e.PropertyName == "ConnectionState" ||
                                    e.PropertyName == "Reconnecting")
                {
                    UpdateCompositeProperties();
                }
            }
        }



        private void router_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::router_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);

            // This may cause double propertyChange events for the TELVOTEC leading to double
            // the consumption of resources.  The reason this was added was to support an TELVOTEC
            // that does not have a centralized AC power supply.
            bool isCustomController = false;
            // Every RX and 360X unit, and a Custom unit whose GetDevice(0) is a MikroTik router,
            // mirrors the router onto the unit.
            if ((this.TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX || this.TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X) ||
                this.GetDevice(0) is MikroTikRouterDevice && this.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                isCustomController = true;
            }
            

            if (isCustomController)
            {
                // A pending address change from UpdateConfiguration is completed once the router
                // has dropped. The unit closes, takes the stored address, name, mask, gateway and
                // DHCP mode, reconnects, and the event goes no further.
                if (this.ipAddressUpdated && this.Router.NotConnected)
                {
                    this.ipAddressUpdated = false;

                    // Read before CloseConnection, so that the reconnect uses the same kind of
                    // connect as before: Connect for an external connect, otherwise
                    // OpenConnection.
                    bool external = this.ExternalConnect;
                    
                    CloseConnection("Network configuration changed");
                    
                    // The new values must be in place before reconnecting, or the unit would
                    // reconnect to the old address.
                    this.RemoteIpAddress = this.UpdateConfigurationData.RemoteIpAddress;
                    this.DeviceName = this.UpdateConfigurationData.DeviceName;
                    this.SubnetMask = this.UpdateConfigurationData.SubnetMask;
                    this.IpGatewayAddress = this.UpdateConfigurationData.IpGatewayAddress;
                    this.DhcpConfiguration = this.UpdateConfigurationData.DhcpConfiguration;
                    
                    if (external)
                    {
                        Connect();
                    }
                    else
                    {
                        this.OpenConnection();
                    }

                    return;
                }

                // Apart from a pending change, a router drop either starts a background reconnect
                // or closes the unit.
                if (!NotConnected)
                {
                    if (Router.NotConnected)
                    {
                        if (ReconnectLostConnection)
                        {
                            ReconnectInBackground();
                        }
                        else
                        {
                            CloseConnection("Router disconnect");
                        }
                    }
                }


                // The unit's connection state, and its MAC and name after startup, follow the
                // router.
                ConnectionState = Router.ConnectionState;

                if (StartupComplete)
                {
                    MacAddress = Router.MacAddress;
                    DeviceName = Router.DeviceName;
                }

                // The unit's power state follows the router's on every router event.
                PowerState = Router.PowerState;
            }

            // The counters are copied as in the other handlers. The Rx copy runs only when the
            // router's Rx VPN byte count is nonzero.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if (sender == this.Router.DataStats.TxData && this.Router.DataStats.TxData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.Router.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.Router.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.Router.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.Router.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.Router.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.Router.DataStats.TxVpnData.LostBytes;
                }
                else if (sender == this.Router.DataStats.RxData && this.Router.DataStats.RxVpnData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.Router.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.Router.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.Router.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.Router.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.Router.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.Router.DataStats.RxVpnData.LostBytes;
                }

                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup is forwarded and rechecked as in the other handlers.
                this.HandlePropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else if (isCustomController)
            {
                switch ( e.PropertyName )
                {
                    // Power and reconnect changes are re-raised with the unit as sender, so that
                    // bindings on the unit see them; connection changes keep the router as sender.
                    case "PowerState":
                        this.HandlePropertyChanged(this, e);
                        UpdateCompositeProperties();
                        break;
                    case "ConnectionState":
                        this.HandlePropertyChanged(sender, e);
                        UpdateCompositeProperties();
                        break;
                    case "Reconnecting":
                        this.HandlePropertyChanged(this, e);
                        UpdateCompositeProperties();
                        break;
                    // FailedConnects is only traced and is not forwarded.
                    case "FailedConnects":
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
                        break;
                    // A load above 50 rebuilds the text to show it. A lower load rebuilds only
                    // while Activity still shows a CPU entry, which clears it. Example: 70 adds
                    // the entry, then 30 rebuilds and removes it, then 20 causes no rebuild.
                    case "SystemResourcePrintFields":
                        this.HandlePropertyChanged(sender, e);
                        if( this.Router.SystemResourcePrintFields.CpuLoad > 50 )
                        {
                            UpdateCompositeProperties();
                        }
                        else if (!String.IsNullOrEmpty(Activity) && Activity.Contains("CPU Load:"))
                        {
                            UpdateCompositeProperties();
                        }
                        break;
                    default:
                        this.HandlePropertyChanged(sender, e);
                        break;
                }
            }
            else
            {
                // For other units, every change is forwarded with the router as sender; the CPU
                // rule is the same.
                switch (e.PropertyName)
                {
                    case "PowerState":
                        this.HandlePropertyChanged(sender, e);
                        UpdateCompositeProperties();
                        break;
                    case "ConnectionState":
                        this.HandlePropertyChanged(sender, e);
                        UpdateCompositeProperties();
                        break;
                    case "Reconnecting":
                        this.HandlePropertyChanged(sender, e);
                        UpdateCompositeProperties();
                        break;
                    case "SystemResourcePrintFields":
                        this.HandlePropertyChanged(sender, e);
                        if (this.Router.SystemResourcePrintFields.CpuLoad > 50)
                        {
                            UpdateCompositeProperties();
                        }
                        else if (!String.IsNullOrEmpty(Activity) && Activity.Contains("CPU Load:"))
                        {
                            UpdateCompositeProperties();
                        }
                        break;
                    default:
                        this.HandlePropertyChanged(sender, e);
                        break;
                }
            }
        }



        protected override void HandlePanTiltPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::HandlePanTiltPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Pan-tilt changes go straight to the base handler.
            base.HandlePanTiltPropertyChanged(sender, e);
            if (this.TourController != null)
            {            	
            }
        }



        private void cameraController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::cameraController_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // A Custom unit whose GetDevice(0) is a ViscaCameraNetworkDevice mirrors the camera
            // onto itself.
            bool isCustomController = false;
            if (this.GetDevice(0) is ViscaCameraNetworkDevice && this.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                isCustomController = true;
            }

            if (isCustomController)
            {

                // A camera drop on a connected unit either starts a background reconnect or closes
                // the unit; there is no check for a reconnect already in progress.
                if (!NotConnected)
                {
                    if (CameraController.NotConnected)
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
                }


                // The unit's state, and its MAC and name after startup, follow the camera.
                ConnectionState = CameraController.ConnectionState;

                if (StartupComplete)
                {
                    MacAddress = CameraController.MacAddress;
                    DeviceName = CameraController.DeviceName;
                }
            }

            // The camera counters are copied into ControlDataStats in the same way as the other
            // parts.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if( sender == this.CameraController.DataStats.TxData && this.CameraController.DataStats.TxData.Bytes != 0 )
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.CameraController.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.CameraController.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.CameraController.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.CameraController.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.CameraController.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.CameraController.DataStats.TxVpnData.LostBytes;
                }
                else if ( sender == this.CameraController.DataStats.RxData && this.CameraController.DataStats.RxVpnData.Bytes != 0 )
                {
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.CameraController.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.CameraController.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.CameraController.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.CameraController.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.CameraController.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.CameraController.DataStats.RxVpnData.LostBytes;
                }

                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup is forwarded and rechecked, then the text is rebuilt.
                this.HandlePropertyChanged(sender, e);
                if(!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (TourController != null)
                {
                }

                if (isCustomController)
                {
                    switch (e.PropertyName)
                    {
                        // Zoom changes are re-raised with the unit as sender in both branches,
                        // because the unit exposes the same zoom properties. The factor also
                        // rebuilds the text, since the camera activity shows the zoom.
                        case "CombinedZoomFactor":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "CombinedZoomFactorMax":
                            this.HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStep":
                            this.HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStepMax":
                            this.HandlePropertyChanged(this, e);
                            break;
                        // Here power, connection and reconnect are raised with the unit as sender;
                        // the other branch keeps the camera as sender.
                        case "PowerState":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "ConnectionState":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    // The same zoom handling applies when the camera does not lead the list.
                    switch (e.PropertyName)
                    {
                        case "CombinedZoomFactor":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "CombinedZoomFactorMax":
                            this.HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStep":
                            this.HandlePropertyChanged(this, e);
                            break;
                        case "CombinedZoomStepMax":
                            this.HandlePropertyChanged(this, e);
                            break;
                        case "PowerState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "ConnectionState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
            }
        }



        private void audioAmplifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::audioAmplifier_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // A Custom unit whose GetDevice(0) is an AudioAmplifierDevice mirrors the amplifier
            // onto itself.
            bool isCustomController = false;
            if (this.GetDevice(0) is AudioAmplifierDevice && this.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                isCustomController = true;
            }

            if (isCustomController)
            {

                // An amplifier drop on a connected unit either starts a background reconnect or
                // closes the unit.
                if (!NotConnected)
                {
                    if (AudioAmplifier.NotConnected)
                    {
                        if (ReconnectLostConnection)
                        {
                            ReconnectInBackground();
                        }
                        else
                        {
                            CloseConnection("Audio Amplifier disconnect");
                        }
                    }
                }


                // The unit's state, and its MAC and name after startup, follow the amplifier.
                ConnectionState = AudioAmplifier.ConnectionState;

                if (StartupComplete)
                {
                    MacAddress = AudioAmplifier.MacAddress;
                    DeviceName = AudioAmplifier.DeviceName;
                }
            }

            // The amplifier counters are copied into ControlDataStats in the same way as the other
            // parts.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if (sender == this.AudioAmplifier.DataStats.TxData && this.AudioAmplifier.DataStats.TxData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.AudioAmplifier.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.AudioAmplifier.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.AudioAmplifier.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.AudioAmplifier.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.AudioAmplifier.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.AudioAmplifier.DataStats.TxVpnData.LostBytes;
                }
                else if (sender == this.AudioAmplifier.DataStats.RxData && this.AudioAmplifier.DataStats.RxVpnData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.AudioAmplifier.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.AudioAmplifier.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.AudioAmplifier.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.AudioAmplifier.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.AudioAmplifier.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.AudioAmplifier.DataStats.RxVpnData.LostBytes;
                }

                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup is forwarded and rechecked, then the text is rebuilt.
                this.HandlePropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (isCustomController)
                {
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        // Volume and mute are re-raised with the unit as sender in both branches,
                        // because the unit's VolumePercentage and Mute read from the amplifier;
                        // the text is rebuilt because the activity shows Muted and the volume.
                        case "VolumePercentage":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Mute":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    // Connection and reconnect keep the amplifier as sender here.
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "VolumePercentage":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Mute":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
            }
        }



        private void videoStreamer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::videoStreamer_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            // Every Axis unit, and a Custom unit whose GetDevice(0) is a VideoStreamerDevice,
            // mirrors the video streamer onto itself.
            bool isCustomController = false;
            if (this.TelvotecType == TelvotecDeviceTypes.Axis || (this.GetDevice(0) is VideoStreamerDevice && this.TelvotecType == TelvotecDeviceTypes.Custom))
            {
                isCustomController = true;
            }

            if (isCustomController)
            {

                // A streamer drop on a connected unit either starts a background reconnect or
                // closes the unit.
                if (!NotConnected)
                {
                    if (VideoStreamer.NotConnected)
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
                }


                // The unit's state, and its MAC and name after startup, follow the video streamer.
                ConnectionState = VideoStreamer.ConnectionState;

                if (StartupComplete)
                {
                    MacAddress = VideoStreamer.MacAddress;
                    DeviceName = VideoStreamer.DeviceName;
                }
            }

            // The streamer counters are copied into ControlDataStats in the same way as the other
            // parts.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if (sender == this.VideoStreamer.DataStats.TxData && this.VideoStreamer.DataStats.TxData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.VideoStreamer.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.VideoStreamer.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.VideoStreamer.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.VideoStreamer.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.VideoStreamer.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.VideoStreamer.DataStats.TxVpnData.LostBytes;
                }
                else if (sender == this.VideoStreamer.DataStats.RxData && this.VideoStreamer.DataStats.RxVpnData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.VideoStreamer.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.VideoStreamer.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.VideoStreamer.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.VideoStreamer.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.VideoStreamer.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.VideoStreamer.DataStats.RxVpnData.LostBytes;
                }

                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup is forwarded and rechecked, then the text is rebuilt.
                this.HandlePropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (isCustomController)
                {
                    // Connection and reconnect changes are raised with the unit as sender in this
                    // branch and with the streamer as sender in the other; both rebuild the text.
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
            }
        }



        private void serialPortServer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::serialPortServer_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            bool isCustomController = false;
            // A Custom unit whose GetDevice(0) is an ISerialPortServerDevice mirrors the server
            // onto itself.
            if (this.GetDevice(0) is ISerialPortServerDevice && this.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                isCustomController = true;
            }

            if (isCustomController)
            {

                // A server drop on a connected unit either starts a background reconnect or closes
                // the unit.
                if (!NotConnected)
                {
                    if (SerialPortServer.NotConnected)
                    {
                        if (ReconnectLostConnection)
                        {
                            ReconnectInBackground();
                        }
                        else
                        {
                            CloseConnection("Serial Port Server disconnect");
                        }
                    }
                }


                // The unit's state, and its MAC and name after startup, follow the serial server.
                ConnectionState = SerialPortServer.ConnectionState;

                if (StartupComplete)
                {
                    MacAddress = SerialPortServer.MacAddress;
                    DeviceName = SerialPortServer.DeviceName;
                }
            }

            // The server counters are copied into ControlDataStats in the same way as the other
            // parts.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if (sender == this.SerialPortServer.DataStats.TxData && this.SerialPortServer.DataStats.TxData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.SerialPortServer.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.SerialPortServer.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.SerialPortServer.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.SerialPortServer.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.SerialPortServer.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.SerialPortServer.DataStats.TxVpnData.LostBytes;
                }
                else if (sender == this.SerialPortServer.DataStats.RxData && this.SerialPortServer.DataStats.RxVpnData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.SerialPortServer.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.SerialPortServer.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.SerialPortServer.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.SerialPortServer.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.SerialPortServer.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.SerialPortServer.DataStats.RxVpnData.LostBytes;
                }

                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup is forwarded and rechecked, then the text is rebuilt.
                this.HandlePropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (isCustomController)
                {
                    // Connection and reconnect are raised with the unit as sender here and with
                    // the server as sender in the other branch.
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
            }
        }



        private void laser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string ns = "::laser_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + ns);
            bool isCustomController = false;
            // A Custom unit whose GetDevice(0) is an ILaserDevice mirrors the laser onto itself,
            // whichever laser kind fills the slot.
            if (this.GetDevice(0) is ILaserDevice && this.TelvotecType == TelvotecDeviceTypes.Custom)
            {
                isCustomController = true;
            }

            if (isCustomController)
            {

                // A laser drop on a connected unit either starts a background reconnect or closes
                // the unit.
                if (!NotConnected)
                {
                    if (Laser.NotConnected)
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
                }


                // The unit's state, and its MAC and name after startup, follow the laser.
                ConnectionState = Laser.ConnectionState;

                if (StartupComplete)
                {
                    MacAddress = Laser.MacAddress;
                    DeviceName = Laser.DeviceName;
                }
            }

            // The laser counters are copied into ControlDataStats in the same way as the other
            // parts.
            if (e.PropertyName == "DataStats")
            {
                bool updateStats = false;
                if (sender == this.Laser.DataStats.TxData && this.Laser.DataStats.TxData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.TxData.Bytes = this.Laser.DataStats.TxData.Bytes;
                    this.ControlDataStats.TxData.LostBytes = this.Laser.DataStats.TxData.LostBytes;
                    this.ControlDataStats.TxProtocolData.Bytes = this.Laser.DataStats.TxProtocolData.Bytes;
                    this.ControlDataStats.TxProtocolData.LostBytes = this.Laser.DataStats.TxProtocolData.LostBytes;
                    this.ControlDataStats.TxVpnData.Bytes = this.Laser.DataStats.TxVpnData.Bytes;
                    this.ControlDataStats.TxVpnData.LostBytes = this.Laser.DataStats.TxVpnData.LostBytes;
                }
                else if (sender == this.Laser.DataStats.RxData && this.Laser.DataStats.RxVpnData.Bytes != 0)
                {
                    updateStats = true;
                    this.ControlDataStats.RxData.Bytes = this.Laser.DataStats.RxData.Bytes;
                    this.ControlDataStats.RxData.LostBytes = this.Laser.DataStats.RxData.LostBytes;
                    this.ControlDataStats.RxProtocolData.Bytes = this.Laser.DataStats.RxProtocolData.Bytes;
                    this.ControlDataStats.RxProtocolData.LostBytes = this.Laser.DataStats.RxProtocolData.LostBytes;
                    this.ControlDataStats.RxVpnData.Bytes = this.Laser.DataStats.RxVpnData.Bytes;
                    this.ControlDataStats.RxVpnData.LostBytes = this.Laser.DataStats.RxVpnData.LostBytes;
                }

                if (updateStats)
                {
                    UpdateDataStats();
                }
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // Startup is forwarded and rechecked, then the text is rebuilt.
                this.HandlePropertyChanged(sender, e);
                if (!StartupComplete)
                {
                    StartupComplete = IsStartupComplete();
                }
                UpdateCompositeProperties();
            }
            else
            {
                if (isCustomController)
                {
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        // Power changes keep the laser as sender in both branches, and the rebuild
                        // adds or drops Laser power on.
                        case "PowerState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    // Connection and reconnect keep the laser as sender here, unlike the branch
                    // above, which raises them with the unit as sender.
                    switch (e.PropertyName)
                    {
                        case "ConnectionState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "Reconnecting":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        case "PowerState":
                            this.HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        default:
                            this.HandlePropertyChanged(sender, e);
                            break;
                    }
                }
            }
        }
    }
}
