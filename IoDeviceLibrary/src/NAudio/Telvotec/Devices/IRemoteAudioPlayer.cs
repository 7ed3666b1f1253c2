using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol;
using NAudio.Telvotec.AudioIo;

namespace NAudio.Telvotec.Devices
{
    /// <summary>
    /// A player of the audio files stored on a remote unit: the unit's file list, playback of one
    /// of its files, and the file transfers that add, remove or describe them.
    /// </summary>
    [ComVisible(false)]
    public interface IRemoteAudioPlayer
    {
        ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles { get; }
        bool RemotePlaybackActive { get; }
        FileTransferStatusType FileTransferStatus { get; }

        void PlayRemoteFile(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false);
        void AddRemoteAudioFile(string localFilePath, string description = "");
        void RemoveRemoteAudioFile(string remoteFileName);
        void SetAudioFileDescription(string remoteFileName, string description);
    }
}
