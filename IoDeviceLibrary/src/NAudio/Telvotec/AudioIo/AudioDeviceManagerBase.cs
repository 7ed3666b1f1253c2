using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// What the input and the output device managers share: the sound card's devices of their
    /// kind, the one acquired, the compression and sample rate, and these kept in the settings
    /// the subclass names.
    /// </summary>
    [ComVisible(false)]
    public abstract class AudioDeviceManagerBase : IAudioDeviceManager
    {
        private readonly string className;

        private List<IAudioDeviceProperties> audioDeviceList;
        private IAudioDeviceProperties audioDeviceAcquired;
        private CompressionTypesSupportedType compressionType;
        private SampleRatesSupportedType sampleRate;

        public event PropertyChangedEventHandler PropertyChanged;

        protected AudioDeviceManagerBase(string className)
        {
            this.className = className;
            compressionType = CompressionTypesSupportedType.PCM;
            sampleRate = SampleRatesSupportedType.twentyfourK;
        }

        /// <summary>
        /// The sound card's devices of this kind, read on first use.
        /// </summary>
        public List<IAudioDeviceProperties> AudioDeviceList
        {
            get
            {
                if (audioDeviceList == null)
                {
                    audioDeviceList = ReadAudioDeviceList();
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
                OnAcquire(audioDevice);
            }
        }

        /// <summary>
        /// Acquires the device named in the settings (when the sound card has it) and takes the
        /// compression and sample rate from them.
        /// </summary>
        public void LoadOptionSettings()
        {
            CompressionTypesSupportedType compression;
            if (Enum.TryParse(SettingCompressionType, out compression))
            {
                CompressionType = compression;
            }
            SampleRate = (SampleRatesSupportedType)SettingSampleRate;
            foreach (IAudioDeviceProperties audioDevice in AudioDeviceList)
            {
                if (audioDevice.ProductName == SettingAudioDevice)
                {
                    Acquire(audioDevice);
                    break;
                }
            }
        }

        public void SaveOptionSettings()
        {
            SettingAudioDevice = audioDeviceAcquired == null ? string.Empty : audioDeviceAcquired.ProductName;
            SettingCompressionType = CompressionType.ToString();
            SettingSampleRate = (int)SampleRate;
            NAudio.DataManager.Instance.Save();
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The sound card's devices of this kind.
        /// </summary>
        protected abstract List<IAudioDeviceProperties> ReadAudioDeviceList();

        /// <summary>
        /// The settings the acquired device's product name, the compression and the sample rate
        /// are kept in.
        /// </summary>
        protected abstract string SettingAudioDevice { get; set; }
        protected abstract string SettingCompressionType { get; set; }
        protected abstract int SettingSampleRate { get; set; }

        /// <summary>
        /// Takes another device as the acquired one and tells so.
        /// </summary>
        protected virtual void OnAcquire(IAudioDeviceProperties audioDevice)
        {
            audioDeviceAcquired = audioDevice;
            OnPropertyChanged("AudioDeviceAcquired");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
