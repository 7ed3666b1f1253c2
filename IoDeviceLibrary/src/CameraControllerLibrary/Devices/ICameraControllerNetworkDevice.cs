using CommonLibrary.Devices;

namespace CameraControllerLibrary.Devices
{
    /// <summary>
    /// A camera controller reached over the network: the camera contract plus the network device contract.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ICameraControllerNetworkDevice : ICameraControllerDevice, INetworkDevice
    {
    }
}
