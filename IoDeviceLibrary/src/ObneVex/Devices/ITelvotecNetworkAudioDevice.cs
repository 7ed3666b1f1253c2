/*
 * Describes a device that plays audio through a composite streamer. It exposes the streamer with
 * Has and Connected flags, three settable port numbers, repeat and listen switches, the stream
 * sources and stream statistics. Its play calls cover an alert tone, the microphone, raw stream
 * data, files, text to speech and an embedded resource.
 */
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.AudioIo;

using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Protocol.Barix;
using CommonLibrary.Utilities;


namespace ObneVex.Devices
{
    [ComVisible(false)]
    public interface ITelvotecNetworkAudioDevice : IAudioStreamPlayer, IAudioPlayer
    {
        IAudioCompositeDevice AudioStreamer { get; }
        bool HasAudioStreamer { get; }
        bool AudioStreamerConnected { get; }

        int AudioStreamerStreamPort { get; set; }
        int AudioStreamerControlPort { get; set; }
        int AudioStreamerWebPagePort { get; set; }

        bool Repeat { get; set; }
        bool Listen { get; set; }
        ReadOnlyCollection<string> StreamSources { get; }
        TerminateAudioStreamOptionsType TerminateAudioStreamOption { get; set; }

        IVpnTranscieverStatistics StreamDataStats { get; }
        bool StreamPlaybackActive { get; }

        void PlayAlertTone(bool setVolume, int volume);
        void PlayMicrophone(bool setVolume = false, int volumePercentage = 0);
        /// <summary>
        /// When name is omitted, it is "audioStream".
        /// </summary>
        void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, bool setVolume, int volumePercentage, bool setRepeat, bool repeat, string name = "audioStream");
        /// <summary>
        /// The new modifier marks this Play as separate from any same-signature Play in the base
        /// interfaces. Its optional defaults apply only when the call is made through this
        /// interface type, because C# takes default values from the static type at compile time.
        /// </summary>
        new void Play(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false);
        void PlayTextToSpeech(string text, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false);
        void PlayEmbeddedResource(bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false);
    }
}
