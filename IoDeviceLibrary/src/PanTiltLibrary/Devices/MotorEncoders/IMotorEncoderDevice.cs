using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace PanTiltLibrary.Devices.MotorEncoders
{
    /// <summary>
    /// Common contract of the motor encoder devices (HIPERFACE, EnDat): a control-interface device.
    /// </summary>
    [ComVisible(false)]
    public interface IMotorEncoderDevice : IControlInterfaceDevice
    {
    }
}
