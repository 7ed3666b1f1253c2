/*
 * Supplies the playback side of the audio device manager base. A single instance, created on first
 * use, lists each WaveOut device as an AudioOutputProperties entry. It maps the base's device,
 * compression and sample rate settings onto the output fields of the shared DataManager settings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The sound card outputs of this computer, the one acquired for playback and the format it
    /// plays.
    /// </summary>
    [ComVisible(false)]
    public sealed class AudioOutputDeviceManager : AudioDeviceManagerBase
    {
        private const string className = "AudioOutputDeviceManager";

        /// <summary>
        /// Guards the first-use creation in Instance, so threads that read Instance at the same
        /// moment still get one shared object.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static AudioOutputDeviceManager instance;

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager.
        /// </summary>
        private AudioOutputDeviceManager()
            : base(className)
        {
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

        protected override List<IAudioDeviceProperties> ReadAudioDeviceList()
        {
            List<IAudioDeviceProperties> list = new List<IAudioDeviceProperties>();
            // Device numbers run from 0 to DeviceCount - 1, so each entry's index in the list
            // equals its WaveOut device number; with no output devices the list is empty.
            for (int device = 0; device < WaveOut.DeviceCount; device++)
            {
                list.Add(new AudioOutputProperties(device, WaveOut.GetCapabilities(device)));
            }
            return list;
        }

        protected override string SettingAudioDevice
        {
            get { return NAudio.DataManager.Instance.SettingAudioOutputDevice; }
            set { NAudio.DataManager.Instance.SettingAudioOutputDevice = value; }
        }

        protected override string SettingCompressionType
        {
            get { return NAudio.DataManager.Instance.SettingAudioOutputCompressionType; }
            set { NAudio.DataManager.Instance.SettingAudioOutputCompressionType = value; }
        }

        protected override int SettingSampleRate
        {
            get { return NAudio.DataManager.Instance.SettingAudioOutputSampleRate; }
            set { NAudio.DataManager.Instance.SettingAudioOutputSampleRate = value; }
        }
    }
}
