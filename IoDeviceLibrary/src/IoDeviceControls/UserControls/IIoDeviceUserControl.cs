/*
 * Declares device-typed contracts for user controls, each exposing one settable device property.
 * Most derive from IIoDeviceUserControl or IDeviceUserControl, but the discrete one derives from
 * IUserControlBase and the FTDI one has no base interface.
 */
using CommonControls.UserControls;
using IoDeviceLibrary.Devices;

namespace IoDeviceControls.UserControls
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IBarionetUserControl : IIoDeviceUserControl
    {
        /// <summary>
        /// IBarionetIoDevice derives from IIoDevice, so an implementer exposes both this property
        /// and IoDevice; nothing here requires the two to hold the same object.
        /// </summary>
        IBarionetIoDevice Barionet { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IBatteryChargerUserControl : IIoDeviceUserControl
    {
        IBatteryCharger BatteryCharger { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IDiscreteIoDeviceUserControl : IUserControlBase
    {
        IDiscreteIoDevice Barionet { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IFtdiDeviceUserControl
    {
        IFtdiDevice FtdiDevice { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IIoDeviceUserControl : IDeviceUserControl
    {
        IIoDevice IoDevice { get; set; }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface ISerialPortServerUserControl : IDeviceUserControl
    {
        ISerialPortServerDevice SerialPortServer { get; set; }
    }
}
