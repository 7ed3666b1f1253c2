using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.Devices
{
    /// <summary>
    /// Smallest playback contract: a player that reports its changes and can be stopped.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioPlayer : INotifyPropertyChanged
    {
        void Stop();
    }
}
