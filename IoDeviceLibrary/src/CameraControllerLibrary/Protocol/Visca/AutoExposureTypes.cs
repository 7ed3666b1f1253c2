/*
 * Byte-backed exposure modes whose explicit values are not consecutive and cast straight to one
 * byte.
 */
namespace CameraControllerLibrary.Protocol.Visca
{
    public enum AutoExposureTypes : byte
    {
        Full_Auto = 0x00,
        Manual = 0x03,
        Shutter_Priority = 0x0A,
        Iris_Priority = 0x0B,
        Bright = 0x0D
    }

}
