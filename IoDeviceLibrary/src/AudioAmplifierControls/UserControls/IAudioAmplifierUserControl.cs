/*
 * Extends the device user control contract with a settable audio amplifier device property.
 */
using System.Runtime.InteropServices;
using AudioAmplifierLibrary.Devices;
using CommonControls.UserControls;

namespace AudioAmplifierControls.UserControls
{
    [ComVisible(false)]
    public interface IAudioAmplifierUserControl : IDeviceUserControl
    {
        IAudioAmplifierDevice AudioAmplifier { get; set; }
    }
}
