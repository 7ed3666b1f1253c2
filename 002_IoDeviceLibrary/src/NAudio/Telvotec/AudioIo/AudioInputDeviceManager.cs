using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Dsp;
using NAudio.Mixer;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The sound card inputs of this computer, the one acquired and its recording: the recorded
    /// buffers are handed on as DataAvailable and analysed into the level meters' maximum
    /// (MaximumCalculated, every tenth of a second) and FftLength-sample spectra (FftCalculated).
    /// </summary>
    [ComVisible(false)]
    public sealed class AudioInputDeviceManager : IAudioDeviceManager
    {
        private const string className = "AudioInputDeviceManager";

        private const int DEFAULT_FFT_LENGTH = 256;

        private static readonly object instanceLock = new object();
        private static AudioInputDeviceManager instance;

        private List<IAudioDeviceProperties> audioDeviceList;
        private IAudioDeviceProperties audioDeviceAcquired;
        private CompressionTypesSupportedType compressionType;
        private SampleRatesSupportedType sampleRate;
        private int fftLength;
        private WaveIn waveIn;
        private SampleAggregatorType sampleAggregator;
        private Complex[] fftBuffer;
        private int fftPosition;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<WaveInEventArgs> DataAvailable;
        public event EventHandler<StoppedEventArgs> RecordingStopped;
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;
        public event EventHandler<FftEventArgs> FftCalculated;

        private AudioInputDeviceManager()
        {
            compressionType = CompressionTypesSupportedType.PCM;
            sampleRate = SampleRatesSupportedType.twentyfourK;
            fftLength = DEFAULT_FFT_LENGTH;
        }

        public static AudioInputDeviceManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new AudioInputDeviceManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The sound card's inputs, read on first use.
        /// </summary>
        public List<IAudioDeviceProperties> AudioDeviceList
        {
            get
            {
                if (audioDeviceList == null)
                {
                    List<IAudioDeviceProperties> list = new List<IAudioDeviceProperties>();
                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                    {
                        list.Add(new AudioInputProperties(device, WaveIn.GetCapabilities(device)));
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

        /// <summary>
        /// The rate the acquired input is recorded at; it takes effect at the next StartRecording.
        /// </summary>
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

        /// <summary>
        /// Samples per spectrum, a power of two.
        /// </summary>
        public int FftLength
        {
            get { return fftLength; }
            set
            {
                if (fftLength != value)
                {
                    fftLength = value;
                    fftBuffer = null;
                    OnPropertyChanged("FftLength");
                }
            }
        }

        public bool IsRecording
        {
            get { return waveIn != null; }
        }

        public void Acquire(IAudioDeviceProperties audioDevice)
        {
            Debugging.TRACE_EVENT(TraceEventType.Information, className + "::Acquire: " + (audioDevice == null ? "none" : audioDevice.ToString()));
            if (object.Equals(audioDeviceAcquired, audioDevice))
            {
                return;
            }
            bool recording = IsRecording;
            StopRecording();
            audioDeviceAcquired = audioDevice;
            OnPropertyChanged("AudioDeviceAcquired");
            if (recording)
            {
                StartRecording();
            }
        }

        /// <summary>
        /// Records the acquired input at SampleRate, 16 bits mono. Without an acquired input, or
        /// when the sound card refuses it, nothing is recorded (traced).
        /// </summary>
        public void StartRecording()
        {
            if (waveIn != null || audioDeviceAcquired == null)
            {
                return;
            }
            fftBuffer = null;
            waveIn = new WaveIn(WaveCallbackInfo.FunctionCallback());
            waveIn.DeviceNumber = audioDeviceAcquired.DeviceNumber;
            waveIn.WaveFormat = new WaveFormat((int)sampleRate, 16, 1);
            waveIn.DataAvailable += waveIn_DataAvailable;
            waveIn.RecordingStopped += waveIn_RecordingStopped;
            try
            {
                waveIn.StartRecording();
            }
            catch (MmException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, className + "::StartRecording: " + ex.Message);
                StopRecording();
            }
        }

        public void StopRecording()
        {
            if (waveIn != null)
            {
                waveIn.DataAvailable -= waveIn_DataAvailable;
                waveIn.RecordingStopped -= waveIn_RecordingStopped;
                waveIn.Dispose();
                waveIn = null;
            }
        }

        /// <summary>
        /// The recording volume control of the acquired input's mixer source line named
        /// xpAudioInput (a Windows XP sound card's input lines), the input's own when the name is
        /// empty or no line has it; null without an acquired input.
        /// </summary>
        public UnsignedMixerControl GetVolumeControl(string xpAudioInput)
        {
            if (audioDeviceAcquired == null)
            {
                return null;
            }
            MixerLine mixerLine = new MixerLine((IntPtr)audioDeviceAcquired.DeviceNumber, 0, MixerFlags.WaveIn);
            IEnumerable<MixerControl> controls = mixerLine.Controls;
            if (!string.IsNullOrEmpty(xpAudioInput))
            {
                foreach (MixerLine source in mixerLine.Sources)
                {
                    if (source.Name == xpAudioInput)
                    {
                        controls = source.Controls;
                    }
                }
            }
            foreach (MixerControl control in controls)
            {
                if (control.ControlType == MixerControlType.Volume)
                {
                    return control as UnsignedMixerControl;
                }
            }
            return null;
        }

        /// <summary>
        /// Acquires the input named in the settings (when the sound card has it) and takes its
        /// compression and sample rate from them.
        /// </summary>
        public void LoadOptionSettings()
        {
            CompressionTypesSupportedType compression;
            if (Enum.TryParse(NAudio.DataManager.Instance.SettingAudioInputCompressionType, out compression))
            {
                CompressionType = compression;
            }
            SampleRate = (SampleRatesSupportedType)NAudio.DataManager.Instance.SettingAudioInputSampleRate;
            foreach (IAudioDeviceProperties audioDevice in AudioDeviceList)
            {
                if (audioDevice.ProductName == NAudio.DataManager.Instance.SettingAudioInputDevice)
                {
                    Acquire(audioDevice);
                    break;
                }
            }
        }

        public void SaveOptionSettings()
        {
            NAudio.DataManager.Instance.SettingAudioInputDevice = audioDeviceAcquired == null ? string.Empty : audioDeviceAcquired.ProductName;
            NAudio.DataManager.Instance.SettingAudioInputCompressionType = CompressionType.ToString();
            NAudio.DataManager.Instance.SettingAudioInputSampleRate = (int)SampleRate;
            NAudio.DataManager.Instance.Save();
        }

        public void Dispose()
        {
            StopRecording();
        }

        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            EventHandler<WaveInEventArgs> handler = DataAvailable;
            if (handler != null)
            {
                handler(this, e);
            }
            if (sampleAggregator == null)
            {
                sampleAggregator = new SampleAggregatorType();
                sampleAggregator.MaximumCalculated += sampleAggregator_MaximumCalculated;
            }
            sampleAggregator.NotificationCount = (int)sampleRate / 10;
            if (fftBuffer == null)
            {
                fftBuffer = new Complex[fftLength];
                fftPosition = 0;
            }
            for (int index = 0; index + 1 < e.BytesRecorded; index += 2)
            {
                float sample = BitConverter.ToInt16(e.Buffer, index) / 32768f;
                sampleAggregator.Add(sample);
                fftBuffer[fftPosition].X = (float)(sample * FastFourierTransform.HammingWindow(fftPosition, fftLength));
                fftBuffer[fftPosition].Y = 0;
                fftPosition++;
                if (fftPosition >= fftLength)
                {
                    fftPosition = 0;
                    FastFourierTransform.FFT(true, (int)Math.Log(fftLength, 2.0), fftBuffer);
                    EventHandler<FftEventArgs> fftHandler = FftCalculated;
                    if (fftHandler != null)
                    {
                        fftHandler(this, new FftEventArgs(fftBuffer));
                    }
                    fftBuffer = new Complex[fftLength];
                }
            }
        }

        private void waveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            EventHandler<StoppedEventArgs> handler = RecordingStopped;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void sampleAggregator_MaximumCalculated(object sender, MaxSampleEventArgs e)
        {
            EventHandler<MaxSampleEventArgs> handler = MaximumCalculated;
            if (handler != null)
            {
                handler(this, e);
            }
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
