using AudioStreamerLibrary.AudioIo;
using ObneVex;
using NAudio.Telvotec.Devices;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Devices;

namespace ObneVex.Devices
{
    /// <summary>
    /// Represents an TELVOTEC receive device capable of being controlled through USB, serial, and/or IP protocols.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecRxDevice :
        ITelvotecDevice,
        CommonLibrary.Devices.INetworkControlDevice,
        IVolumeDevice,
        ITelvotecNetworkAudioDevice,
        IAudioStreamPlayer,
        PanTiltLibrary.Devices.IPanTiltController,
        CameraControllerLibrary.Devices.ICameraZoom
    {
        /// <summary>
        /// Exposes the tour controller alongside the pan-tilt and zoom contracts this interface
        /// inherits.
        /// </summary>
        TelvotecTourController TourController { get; }
    }
}
