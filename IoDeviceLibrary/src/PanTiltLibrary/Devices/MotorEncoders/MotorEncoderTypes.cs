/*
 * Names the two motor encoder interface kinds, HIPERFACE and EnDat.
 */
namespace PanTiltLibrary.Devices.MotorEncoders
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public enum MotorEncoderTypes
    {
        HIPERFACE = 0,
        EnDat = 1
    }
}
