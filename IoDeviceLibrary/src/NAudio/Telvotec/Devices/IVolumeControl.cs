using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.Devices
{
    /// <summary>
    /// Marks a volume-controlling source (a device or the routing scheme manager) whose
    /// "VolumePercentage" changes come through PropertyChanged. Its implementers share no
    /// other volume member.
    /// </summary>
    [ComVisible(false)]
    public interface IVolumeControl : INotifyPropertyChanged
    {
    }
}
