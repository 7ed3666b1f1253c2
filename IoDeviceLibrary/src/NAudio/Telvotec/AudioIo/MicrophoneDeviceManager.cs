using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Mixer;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// Compressions a microphone's audio can be streamed with.
    /// </summary>
    [ComVisible(false)]
    public enum CompressionTypesSupportedType
    {
        PCM,
        a_law,
        μ_law
    }

    /// <summary>
    /// Sample rates a microphone can be recorded at; the value is the rate in Hz.
    /// </summary>
    [ComVisible(false)]
    public enum SampleRatesSupportedType
    {
        eightK = 8000,
        twentyfourK = 24000,
        fortyfourK = 44100,
        fortyeightK = 48000
    }

    /// <summary>
    /// One sound card input: its device number, capabilities, and the compression and sample rate
    /// it is recorded with. Two entries are equal when they name the same device.
    /// </summary>
    [ComVisible(false)]
    public class MicrophoneProperties : AudioDeviceProperties
    {
        public WaveInCapabilities WaveInCapabilities { get; private set; }
        public CompressionTypesSupportedType CompressionType { get; private set; }
        public SampleRatesSupportedType SampleRate { get; private set; }

        /// <summary>
        /// The sample rates each compression can be recorded at, indexed by (int)CompressionTypesSupportedType:
        /// PCM at every rate, the G.711 laws at 8 kHz only.
        /// </summary>
        public SampleRatesSupportedType[][] CompressionTypeSampleRates { get; private set; }

        public MicrophoneProperties(int deviceNumber, WaveInCapabilities waveInCapabilities)
        {
            DeviceNumber = deviceNumber;
            WaveInCapabilities = waveInCapabilities;
            ProductName = waveInCapabilities.ProductName;
            CompressionType = CompressionTypesSupportedType.PCM;
            SampleRate = SampleRatesSupportedType.eightK;
            CompressionTypeSampleRates = new SampleRatesSupportedType[][]
            {
                (SampleRatesSupportedType[])Enum.GetValues(typeof(SampleRatesSupportedType)),
                new SampleRatesSupportedType[] { SampleRatesSupportedType.eightK },
                new SampleRatesSupportedType[] { SampleRatesSupportedType.eightK }
            };
        }

        public void UpdateProperties(SampleRatesSupportedType sampleRate)
        {
            UpdateProperties(CompressionType, sampleRate);
        }

        public void UpdateProperties(CompressionTypesSupportedType compressionType, SampleRatesSupportedType sampleRate)
        {
            CompressionType = compressionType;
            SampleRate = sampleRate;
        }

        public override string ToString()
        {
            return ProductName + ", " + CompressionType.ToString() + ", " + ((int)SampleRate).ToString();
        }
    }

    /// <summary>
    /// The sound card inputs of this computer and the one acquired for streaming. The list is
    /// read from the sound card on first use.
    /// </summary>
    [ComVisible(false)]
    public sealed class MicrophoneDeviceManager : IDisposable
    {
        private const string className = "MicrophoneDeviceManager";

        private static readonly object instanceLock = new object();
        private static MicrophoneDeviceManager instance;
        private List<MicrophoneProperties> microphoneList;

        private MicrophoneDeviceManager()
        {
        }

        public static MicrophoneDeviceManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new MicrophoneDeviceManager();
                    }
                    return instance;
                }
            }
        }

        public List<MicrophoneProperties> MicrophoneList
        {
            get
            {
                if (microphoneList == null)
                {
                    List<MicrophoneProperties> list = new List<MicrophoneProperties>();
                    for (int device = 0; device < WaveIn.DeviceCount; device++)
                    {
                        list.Add(new MicrophoneProperties(device, WaveIn.GetCapabilities(device)));
                    }
                    microphoneList = list;
                }
                return microphoneList;
            }
        }

        /// <summary>
        /// Raised when another input is acquired or the acquired input's settings are loaded.
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// The level meters' feed: the maximum of the acquired input's samples, reported every
        /// SAMPLES_PER_MAXIMUM samples.
        /// </summary>
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;

        private const int SAMPLES_PER_MAXIMUM = 800;
        private SampleAggregatorType sampleAggregator;
        private WaveIn waveIn;

        /// <summary>
        /// The input used for streaming, null until one is acquired.
        /// </summary>
        public MicrophoneProperties MicrophoneAcquired { get; private set; }

        /// <summary>
        /// The acquired input's place in MicrophoneList, -1 when none is acquired.
        /// </summary>
        public int MicrophoneAcquiredIndex
        {
            get { return MicrophoneAcquired == null ? -1 : MicrophoneList.IndexOf(MicrophoneAcquired); }
        }

        /// <summary>
        /// Acquires the input and starts metering it: its samples go through the sample aggregator,
        /// whose maximum is handed on as MaximumCalculated.
        /// </summary>
        public void AcquireMicrophone(MicrophoneProperties microphone)
        {
            Debugging.TRACE_EVENT(TraceEventType.Information, className + "::AcquireMicrophone: " + (microphone == null ? "none" : microphone.ToString()));
            StopMetering();
            MicrophoneAcquired = microphone;
            if (microphone != null)
            {
                waveIn = new WaveIn(WaveCallbackInfo.FunctionCallback());
                waveIn.DeviceNumber = microphone.DeviceNumber;
                waveIn.WaveFormat = new WaveFormat((int)microphone.SampleRate, 16, 1);
                waveIn.DataAvailable += waveIn_DataAvailable;
                try
                {
                    waveIn.StartRecording();
                }
                catch (MmException ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, className + "::AcquireMicrophone: " + ex.Message);
                    StopMetering();
                }
            }
            OnPropertyChanged();
        }

        /// <summary>
        /// Releases the acquired microphone (recording stops).
        /// </summary>
        public void Dispose()
        {
            StopMetering();
        }

        private void StopMetering()
        {
            if (waveIn != null)
            {
                waveIn.DataAvailable -= waveIn_DataAvailable;
                waveIn.Dispose();
                waveIn = null;
            }
        }

        private SampleAggregatorType SampleAggregator
        {
            get
            {
                if (sampleAggregator == null)
                {
                    sampleAggregator = new SampleAggregatorType();
                    sampleAggregator.NotificationCount = SAMPLES_PER_MAXIMUM;
                    sampleAggregator.MaximumCalculated += sampleAggregator_MaximumCalculated;
                }
                return sampleAggregator;
            }
        }

        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            for (int index = 0; index + 1 < e.BytesRecorded; index += 2)
            {
                SampleAggregator.Add(BitConverter.ToInt16(e.Buffer, index) / 32768f);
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

        private void OnPropertyChanged()
        {
            EventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The acquired input's recording volume control.
        /// </summary>
        public UnsignedMixerControl GetVolumeControl()
        {
            if (MicrophoneAcquired == null)
            {
                return null;
            }
            return FindVolumeControl(new MixerLine((IntPtr)MicrophoneAcquired.DeviceNumber, 0, MixerFlags.WaveIn).Controls);
        }

        /// <summary>
        /// The recording volume control of the acquired input's mixer source line named xpAudioInput
        /// (the input lines of a Windows XP sound card), the device's own when no line has that name.
        /// </summary>
        public UnsignedMixerControl GetVolumeControl(string xpAudioInput)
        {
            if (MicrophoneAcquired == null)
            {
                return null;
            }
            MixerLine mixerLine = new MixerLine((IntPtr)MicrophoneAcquired.DeviceNumber, 0, MixerFlags.WaveIn);
            foreach (MixerLine source in mixerLine.Sources)
            {
                if (source.Name == xpAudioInput)
                {
                    return FindVolumeControl(source.Controls);
                }
            }
            return FindVolumeControl(mixerLine.Controls);
        }

        private static UnsignedMixerControl FindVolumeControl(IEnumerable<MixerControl> controls)
        {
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
        /// Reads the acquired input's compression and sample rate from the settings.
        /// </summary>
        public void LoadOptionSettings()
        {
            if (MicrophoneAcquired != null)
            {
                CompressionTypesSupportedType compressionType;
                if (!Enum.TryParse(NAudio.DataManager.Instance.SettingMicrophoneCompressionType, out compressionType))
                {
                    compressionType = CompressionTypesSupportedType.PCM;
                }
                MicrophoneAcquired.UpdateProperties(compressionType, (SampleRatesSupportedType)NAudio.DataManager.Instance.SettingMicrophoneSampleRate);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Writes the acquired input's compression and sample rate to the settings.
        /// </summary>
        public void SaveOptionSettings()
        {
            if (MicrophoneAcquired != null)
            {
                NAudio.DataManager.Instance.SettingMicrophoneCompressionType = MicrophoneAcquired.CompressionType.ToString();
                NAudio.DataManager.Instance.SettingMicrophoneSampleRate = (int)MicrophoneAcquired.SampleRate;
                NAudio.DataManager.Instance.Save();
            }
        }
    }
}
