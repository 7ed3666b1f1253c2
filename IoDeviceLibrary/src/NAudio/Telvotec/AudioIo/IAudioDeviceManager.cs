using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The sound card devices of one kind (inputs or outputs), the one acquired and the format it
    /// is used with; PropertyChanged tells of another device acquired or the format changed.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioDeviceManager : INotifyPropertyChanged, IDisposable
    {
        List<IAudioDeviceProperties> AudioDeviceList { get; }
        IAudioDeviceProperties AudioDeviceAcquired { get; }
        int AudioDeviceAcquiredIndex { get; }
        CompressionTypesSupportedType CompressionType { get; set; }
        SampleRatesSupportedType SampleRate { get; set; }

        void Acquire(IAudioDeviceProperties audioDevice);
        void LoadOptionSettings();
        void SaveOptionSettings();
    }
}
