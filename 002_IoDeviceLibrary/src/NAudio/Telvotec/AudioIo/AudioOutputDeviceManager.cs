using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The sound card outputs of this computer, the one acquired for playback and the format it
    /// plays.
    /// </summary>
    [ComVisible(false)]
    public sealed class AudioOutputDeviceManager : IAudioDeviceManager
    {
        private const string className = "AudioOutputDeviceManager";

        private static readonly object instanceLock = new object();
        private static AudioOutputDeviceManager instance;

        private List<IAudioDeviceProperties> audioDeviceList;
        private IAudioDeviceProperties audioDeviceAcquired;
        private CompressionTypesSupportedType compressionType;
        private SampleRatesSupportedType sampleRate;

        public event PropertyChangedEventHandler PropertyChanged;

        private AudioOutputDeviceManager()
        {
            compressionType = CompressionTypesSupportedType.PCM;
            sampleRate = SampleRatesSupportedType.twentyfourK;
        }

        public static AudioOutputDeviceManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new AudioOutputDeviceManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The sound card's outputs, read on first use.
        /// </summary>
        public List<IAudioDeviceProperties> AudioDeviceList
        {
            get
            {
                if (audioDeviceList == null)
                {
                    List<IAudioDeviceProperties> list = new List<IAudioDeviceProperties>();
                    for (int device = 0; device < WaveOut.DeviceCount; device++)
                    {
                        list.Add(new AudioOutputProperties(device, WaveOut.GetCapabilities(device)));
                    }
                    audioDeviceList = list;
                }
                return audioDeviceList;
            }
        }

        public IAudioDeviceProperties AudioDeviceAcquired
        {
            get { return audioDeviceAcquired; }
        }

        public int AudioDeviceAcquiredIndex
        {
            get { return audioDeviceAcquired == null ? -1 : AudioDeviceList.IndexOf(audioDeviceAcquired); }
        }

        public CompressionTypesSupportedType CompressionType
        {
            get { return compressionType; }
            set
            {
                if (compressionType != value)
                {
                    compressionType = value;
                    OnPropertyChanged("CompressionType");
                }
            }
        }

        public SampleRatesSupportedType SampleRate
        {
            get { return sampleRate; }
            set
            {
                if (sampleRate != value)
                {
                    sampleRate = value;
                    OnPropertyChanged("SampleRate");
                }
            }
        }

        public void Acquire(IAudioDeviceProperties audioDevice)
        {
            Debugging.TRACE_EVENT(TraceEventType.Information, className + "::Acquire: " + (audioDevice == null ? "none" : audioDevice.ToString()));
            if (!object.Equals(audioDeviceAcquired, audioDevice))
            {
                audioDeviceAcquired = audioDevice;
                OnPropertyChanged("AudioDeviceAcquired");
            }
        }

        /// <summary>
        /// Acquires the output named in the settings (when the sound card has it) and takes its
        /// compression and sample rate from them.
        /// </summary>
        public void LoadOptionSettings()
        {
            CompressionTypesSupportedType compression;
            if (Enum.TryParse(NAudio.DataManager.Instance.SettingAudioOutputCompressionType, out compression))
            {
                CompressionType = compression;
            }
            SampleRate = (SampleRatesSupportedType)NAudio.DataManager.Instance.SettingAudioOutputSampleRate;
            foreach (IAudioDeviceProperties audioDevice in AudioDeviceList)
            {
                if (audioDevice.ProductName == NAudio.DataManager.Instance.SettingAudioOutputDevice)
                {
                    Acquire(audioDevice);
                    break;
                }
            }
        }

        public void SaveOptionSettings()
        {
            NAudio.DataManager.Instance.SettingAudioOutputDevice = audioDeviceAcquired == null ? string.Empty : audioDeviceAcquired.ProductName;
            NAudio.DataManager.Instance.SettingAudioOutputCompressionType = CompressionType.ToString();
            NAudio.DataManager.Instance.SettingAudioOutputSampleRate = (int)SampleRate;
            NAudio.DataManager.Instance.Save();
        }

        public void Dispose()
        {
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
