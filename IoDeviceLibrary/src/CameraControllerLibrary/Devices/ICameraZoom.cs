/*
 * Zoom contract that can be set by step or by factor, each with a get-only maximum.
 */
using System.Xml.Serialization;

namespace CameraControllerLibrary.Devices
{
    public interface ICameraZoom
    {
        int CombinedZoomStep { get; set; }
        int CombinedZoomFactor { get; set; }
        int CombinedZoomFactorMax { get; }
        int CombinedZoomStepMax { get; }
    }
}
