/*
 * Gathers six base interfaces into the contract of one networked audio unit. It adds the unit's
 * audio and fault state, its volume and power abilities, and read-only access to eight
 * sub-devices. Callers test the matching Has flag before using a sub-device and its Connected flag
 * before relying on it. The members declared here are properties only; no methods are added.
 */
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.LocalizedStrings;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using IoDeviceLibrary.Devices;


using ObneVex.Devices;
using AudioAmplifierLibrary.Devices;
using CameraControllerLibrary.Devices;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;
using RouterLibrary.Devices;
using SpotlightLibrary.Devices;
using VideoStreamerLibrary.Devices;
using AudioStreamerLibrary;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.AudioIo;
using ObneVex.Automation;
using NAudio.Telvotec.AudioIo;


namespace ObneVex.Devices
{
    /// <summary>
    /// Composes the network audio features with the optional sub-devices; each one comes with a Has
    /// flag and a Connected flag.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ITelvotecDevice : ITelvotecBase, INetworkControlDevice, ITelvotecNetworkDevice,
                                   IVolumeDevice, ITelvotecNetworkAudioDevice, IAudioStreamPlayer
    {
        bool AudioActive { get; }

        bool HasVolumeControl { get; }
        bool HasPowerControl { get; }
        double SplAtOneMeter { get; }
        /// <summary>
        /// Together with AudioFilePlaybackStatus, this is the only member declared here with a
        /// setter.
        /// </summary>
        int PowerOnConnectDelay { get; set; }
        bool FaultActive { get; }
        AudioFilePlaybackStatusType AudioFilePlaybackStatus { get; set; }

        // Base Devices
        MikroTikRouterDevice Router { get; }
        bool HasRouter { get; }
        bool RouterConnected { get; }

        /// <summary>
        /// Four sub-devices are typed by interfaces and four by concrete classes, so code using
        /// Router, CameraController, SerialPortServer or VideoStreamer is tied to those classes.
        /// </summary>
        IPanTiltDevice PanTiltController { get; }
        bool HasPanTilt { get; }
        bool PanTiltControllerConnected { get; }

        ViscaCameraNetworkDevice CameraController { get; }
        bool HasCameraController { get; }
        bool CameraControllerConnected { get; }

        IAudioAmplifierNetworkDevice AudioAmplifier { get; }
        bool HasAudioAmplifier { get; }
        bool AudioAmplifierConnected { get; }

        IMaxaBeamNetworkDevice Spotlight { get; }
        bool HasSpotlight { get; }
        bool SpotlightConnected { get; }

        ILaserNetworkDevice Laser { get; }
        bool HasLaser { get; }
        bool LaserConnected { get; }

        LantronixTelnetDevice SerialPortServer { get; }
        bool HasSerialPortServer { get; }
        bool SerialPortServerConnected { get; }

        VideoStreamerDevice VideoStreamer { get; }
        bool HasVideoStreamer { get; }
        bool VideoStreamerConnected { get; }
    }
}
