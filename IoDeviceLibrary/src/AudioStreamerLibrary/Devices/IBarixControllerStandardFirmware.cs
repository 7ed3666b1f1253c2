using System.Runtime.InteropServices;
using AudioStreamerLibrary.Protocol.Barix;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using NAudio.Telvotec.AudioIo;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// This is an audio playback interface to the Barix and Digigram IP Audio Exstreamer Audio Streamer controllers.
    /// </summary>
    [ComVisible(false)]
    public interface IBarixControllerStandardFirmware : IAudioControllerDevice
    {
        /// <summary>
        /// Controller contract for the standard firmware, adding tone, feedback and playback
        /// controls.
        /// </summary>
        int Balance { get; set; }
        int Bass { get; set; }
        int FeedbackInBytes { get; }
        /// <summary>
        /// Change in FeedbackInBytes, as distinct from its absolute value.
        /// </summary>
        int FeedbackInBytesDelta { get; }
        int FeedbackInSeconds { get; }
        bool Feedback { get; set; }
        bool Loudness { get; set; }
        int LoudnessLevel { get; set; }
        int Pitch { get; set; }
        bool Random { get; set; }
        RepeatState Repeat { get; set; }
        int Treble { get; set; }

        void Play();
        void Stop();
        void Pause();
        void FlushStreamingBuffer();

    }
}
