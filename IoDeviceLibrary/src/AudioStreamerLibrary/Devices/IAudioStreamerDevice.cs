using System.Runtime.InteropServices;
using System.Xml.Serialization;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;
using NAudio.Telvotec.AudioIo;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// This is an audio playback interface to the Barix and Digigram IP Audio Controllers used in the PortableSpeaker applications.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioStreamerDevice : INetworkStreamDevice, IAudioStreamProcess
    {
        /// <summary>
        /// Network port the audio stream is sent on.
        /// </summary>
        int StreamPort { get; }
        IVpnTranscieverStatistics StreamDataStats { get; }
        AudioFilePlaybackStatusType AudioFilePlaybackStatus { get; set; }

        #region Digigram Methods
        /// <summary>
        /// Loads the option settings used by the audio stream process.
        /// </summary>
        void LoadAudioStreamProcessOptionSettings();
        #endregion
    }
}
