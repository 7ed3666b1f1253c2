/*
 * Contract for a camera controller that is both a zoomable camera and a connectable control
 * device. It exposes image flips, freeze, focus, infrared, zoom, exposure and shutter settings as
 * properties. The angle of view, the focus readings and the zoom maxima are read-only.
 */
using CameraControllerLibrary.Protocol.Visca;
using CommonLibrary.Devices;
using System.Xml.Serialization;

namespace CameraControllerLibrary.Devices
{
    public interface ICameraControllerDevice : ICameraZoom, IControlDevice
    {
        /// <summary>
        /// The version is read-only and typed by the VISCA version type.
        /// </summary>
        ViscaVersion CameraVersion { get; }
        bool FlipHorizontal { get; set; }
        bool FlipVertical { get; set; }
        bool FreezePicture { get; set; }
        bool AutoFocus { get; set; }
        bool AutoStable { get; set; }
        bool Infrared { get; set; }
        bool AutoInfrared { get; set; }
        int FocusInMillimeters { get; }
        double FocusInMeters { get; }
        int FocusFactor { get; set; }
        int OpticalZoomFactor { get; set; }
        int DigitalZoomFactor { get; set; }
        bool DigitalZoomState { get; set; }
        bool DigitalZoomCsMode { get; set; }
        double HorizontalAngleOfViewWideEnd { get; }
        double HorizontalAngleOfViewTeleEnd { get; }

        /// <summary>
        /// The exposure mode takes one of the byte-coded values in AutoExposureTypes.
        /// </summary>
        AutoExposureTypes AutoExposure { get; set; }
        
        int ShutterPosition { get; set; }
        double ShutterSpeed { get; set; }

        int OpticalZoomFactorMax { get; }
        int DigitalSeparateZoomCountMax { get; }
        int DigitalCombineZoomFactorMax { get; }
    }

}
