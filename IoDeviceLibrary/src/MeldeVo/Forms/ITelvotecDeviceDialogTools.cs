/*
 * Declares the contract of a device dialog built on the Telvotec user control. It exposes the
 * audio streamer, the Barionet I/O device and the remote player it works with, the selected audio
 * file, and three events. It also has form-like members such as Owner, Visible, Show and
 * FormClosed, plus calls that reload the audio file and preset lists.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;


using AudioStreamerLibrary.Devices;
using IoDeviceLibrary.Devices;

using ObneVex;
using ObneVex.Devices;

using NAudio.Telvotec.AudioIo;
using CommonLibrary.LocalizedStrings;


namespace MeldeVo.Forms
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ITelvotecDeviceDialogTools : MeldeVo.UserControls.ITelvotecUserControl, IDisposable
    {
        event EventHandler SelectedAudioFileChanged;
        event EventHandler AudioFileListChanged;
        event EventHandler PlayAudio;

        IAudioStreamerDevice AudioStreamer { get; set; }
        string SelectedAudioFile { get; set; }
        IDiscreteIoDevice Barionet { get; set; }
        NAudio.Telvotec.Devices.IRemoteAudioPlayer RemotePlayer { get; set; }
        bool IsDisposed { get; }
        Form Owner { get; set; }
        bool Visible { get; set; }


        new void Show();
        new void BringToFront();

        event FormClosedEventHandler FormClosed;

        void LoadAudioFileList();
        void LoadAudioPresetList();
    }
}
