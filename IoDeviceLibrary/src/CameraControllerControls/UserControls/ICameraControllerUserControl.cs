/*
 * Device user control that also holds a settable camera controller, beside its inherited Device.
 */
using CameraControllerLibrary.Devices;
using CommonControls.UserControls;

namespace CameraControllerControls.UserControls
{
   public  interface ICameraControllerUserControl : IDeviceUserControl
    {
        ICameraControllerDevice CameraController { get; set; }
    }
}
