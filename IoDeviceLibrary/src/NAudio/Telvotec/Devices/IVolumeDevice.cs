using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.Devices
{
    /// <summary>
    /// A device whose output volume can be read, limited, muted and set to its default.
    /// </summary>
    [ComVisible(false)]
    public interface IVolumeDevice : INotifyPropertyChanged
    {
        double VolumePercentage { get; set; }
        int VolumePercentageLimit { get; set; }
        bool Mute { get; set; }
        bool VolumeControlEnabled { get; }

        void QueryVolume();
        void SetDefaultVolume();
    }
}
