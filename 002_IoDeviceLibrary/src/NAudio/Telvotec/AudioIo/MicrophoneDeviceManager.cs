using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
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
    public class MicrophoneProperties
    {
        public int DeviceNumber { get; private set; }
        public WaveInCapabilities WaveInCapabilities { get; private set; }
        public string ProductName { get { return WaveInCapabilities.ProductName; } }
        public CompressionTypesSupportedType CompressionType { get; private set; }
        public SampleRatesSupportedType SampleRate { get; private set; }

        public MicrophoneProperties(int deviceNumber, WaveInCapabilities waveInCapabilities)
        {
            DeviceNumber = deviceNumber;
            WaveInCapabilities = waveInCapabilities;
            CompressionType = CompressionTypesSupportedType.PCM;
            SampleRate = SampleRatesSupportedType.eightK;
        }

        public void UpdateProperties(CompressionTypesSupportedType compressionType, SampleRatesSupportedType sampleRate)
        {
            CompressionType = compressionType;
            SampleRate = sampleRate;
        }

        public override bool Equals(object obj)
        {
            MicrophoneProperties other = obj as MicrophoneProperties;
            return (other != null) && (other.DeviceNumber == DeviceNumber) && (other.ProductName == ProductName);
        }

        public override int GetHashCode()
        {
            return DeviceNumber;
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
    public sealed class MicrophoneDeviceManager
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
        /// The input used for streaming, null until one is acquired.
        /// </summary>
        public MicrophoneProperties MicrophoneAcquired { get; private set; }

        public void AcquireMicrophone(MicrophoneProperties microphone)
        {
            Debugging.TRACE_EVENT(TraceEventType.Information, className + "::AcquireMicrophone: " + (microphone == null ? "none" : microphone.ToString()));
            MicrophoneAcquired = microphone;
        }
    }
}
