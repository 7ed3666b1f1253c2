using NAudio.Telvotec.Devices;

namespace NAudioControls.UserControls
{
    /// <summary>
    /// A panel that shows and sets the volume of the device the main window hands it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IVolumeDeviceUserControl
    {
        IVolumeDevice VolumeDevice { get; set; }
    }
}
