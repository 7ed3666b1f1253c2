using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Diagnostics;
using System.Text;

using AudioStreamerLibrary.AudioIo;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using NAudio.Telvotec.AudioIo;
using ObneVex.Protocol.Athoc;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    /// <summary>
    /// The routing scheme manager as the program and the web information server use it: the same
    /// group of TELVOTEC devices, with the playback, output and pan-tilt commands aimed at the
    /// devices chosen by index or by UID (a null list means every device).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecGroupManager : TelvotecRoutingSchemeManager, ITelvotecGroupManager
    {
        private const string groupClassName = "TelvotecGroupManager";

        public TelvotecGroupManager()
            : base()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, groupClassName + "::TelvotecGroupManager");

            AthocIimDevice = new AthocIimDevice();
            AthocIimDevice.UnsolicitedDataReceived += handleAthocIimDataReceived;
            AthocIimDevice.ActivateAlert += handleAthocIimActivateAlert;
        }

        /// <summary>The AtHoc IIM alert receiver whose state the web information server reports.</summary>
        public AthocIimDevice AthocIimDevice { get; private set; }

        private List<CommonLibrary.Protocol.XML.CAP.Alert> alerts = new List<CommonLibrary.Protocol.XML.CAP.Alert>();

        /// <summary>
        /// The CAP alerts the group holds; setting the list raises PropertyChanged "Alerts", on
        /// which the automation manager runs its CAP message events.
        /// </summary>
        public List<CommonLibrary.Protocol.XML.CAP.Alert> Alerts
        {
            get { return alerts; }
            set
            {
                alerts = value;
                OnPropertyChanged("Alerts");
            }
        }

        /// <summary>The group's combined fault state: true while any of its devices reports a fault.</summary>
        public bool FaultActive
        {
            get
            {
                foreach (ICommunicationsDevice device in DeviceList)
                {
                    ITelvotecDevice telvotecDevice = device as ITelvotecDevice;
                    if ((telvotecDevice != null) && telvotecDevice.FaultActive)
                        return true;
                }
                return false;
            }
        }

        #region AtHoc IIM alerts

        /// <summary>Opens the AtHoc IIM device with the group's devices when its saved settings enable it.</summary>
        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, groupClassName + "::OpenConnection");
            base.OpenConnection();
            if (!AthocIimDevice.Enabled || (AthocIimDevice.ConnectionState == ConnectionStateType.Connected))
                return;
            try
            {
                AthocIimDevice.Connect();
            }
            catch (Exception ex)
            {
                WriteLine(TraceEventType.Warning, 4, groupClassName + "::OpenConnection: AthocIimDevice connection failed: " + ex.Message, "DeviceManager");
            }
        }

        protected override void CloseConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, groupClassName + "::CloseConnection");
            base.CloseConnection();
            AthocIimDevice.Close(groupClassName + "::CloseConnection");
        }

        /// <summary>The CAP alert of the last complete frame that the AtHoc device received.</summary>
        private CommonLibrary.Protocol.XML.CAP.Alert athocIimAlert;

        /// <summary>Reads the alert of a received frame, with the device's key, before the device checks it.</summary>
        private void handleAthocIimDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            try
            {
                athocIimAlert = new SerialFrame(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex, Encoding.ASCII.GetBytes(AthocIimDevice.Key)).Alert;
            }
            catch (Exception)
            {
                // The frame is not complete yet, and the device waits for more data too.
            }
        }

        /// <summary>
        /// The AtHoc device activates the alert of the frame it received: the group holds it in
        /// Alerts, on which the automation manager runs its CAP message events.
        /// </summary>
        private void handleAthocIimActivateAlert(object sender, ActivateAlertEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.METHOD_ENTRY, groupClassName + "::handleAthocIimActivateAlert");
            AddAlert(athocIimAlert);
        }

        /// <summary>
        /// Holds a received CAP alert (a CAP post to the web information server, an AtHoc IIM
        /// alert) in Alerts, on which the automation manager runs its CAP message events.
        /// </summary>
        public void AddAlert(CommonLibrary.Protocol.XML.CAP.Alert alert)
        {
            Alerts = new List<CommonLibrary.Protocol.XML.CAP.Alert>(Alerts) { alert };
        }

        #endregion

        #region Group selection

        /// <summary>
        /// Aims the unicast group streamer at the audio streamers of the listed devices (at every
        /// device for a null list).
        /// </summary>
        public void SetArbitraryGroup(List<string> deviceUids)
        {
            selectGroup(deviceUids == null ? null : GetDeviceIndices(deviceUids));
        }

        private void selectGroup(List<int> deviceIndices)
        {
            if (AudioUnicaster == null)
                return;
            List<NetworkDeviceEndPoint> endPoints = new List<NetworkDeviceEndPoint>();
            if (deviceIndices != null)
            {
                foreach (int index in deviceIndices)
                {
                    ITelvotecDevice device = ((index >= 0) && (index < DeviceCount)) ? DeviceList[index] as ITelvotecDevice : null;
                    if (device != null)
                        endPoints.Add(new NetworkDeviceEndPoint(device.RemoteIpAddress, device.AudioStreamerStreamPort));
                }
            }
            AudioUnicaster.ArbitraryGroup = endPoints;
        }

        #endregion

        #region Playback

        public void Play(List<int> deviceIndices, string fileName, bool setVolume, int volumePercentage, bool setRepeat, bool repeat)
        {
            selectGroup(deviceIndices);
            Play(fileName, setVolume, volumePercentage, setRepeat, repeat);
        }

        public void Play(List<string> deviceUids, string fileName, bool setVolume, int volumePercentage, bool setRepeat, bool repeat)
        {
            Play(deviceUids == null ? null : GetDeviceIndices(deviceUids), fileName, setVolume, volumePercentage, setRepeat, repeat);
        }

        public void PlayMicrophone(List<int> deviceIndices, bool setVolume, int volumePercentage)
        {
            selectGroup(deviceIndices);
            PlayMicrophone(setVolume, volumePercentage);
        }

        public void PlayAlertTone(List<int> deviceIndices, bool setVolume, int volumePercentage)
        {
            selectGroup(deviceIndices);
            PlayAlertTone(setVolume, volumePercentage);
        }

        public void PlayTextToSpeech(List<int> deviceIndices, string text, bool setVolume, int volumePercentage, bool setRepeat, bool repeat)
        {
            selectGroup(deviceIndices);
            PlayTextToSpeech(text, setVolume, volumePercentage, setRepeat, repeat);
        }

        public void PlayAudioStream(List<int> deviceIndices, byte[] audioData, RtpPayloadType rtpPayloadType, bool setVolume, int volumePercentage, bool setRepeat, bool repeat, string name)
        {
            selectGroup(deviceIndices);
            PlayAudioStream(audioData, rtpPayloadType, setVolume, volumePercentage, setRepeat, repeat, name);
        }

        public void PlayIpawsAudio(List<int> deviceIndices, byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound)
        {
            selectGroup(deviceIndices);
            PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        public void PlayNetworkStream(List<int> deviceIndices, string url, bool setVolume, int volumePercentage)
        {
            selectGroup(deviceIndices);
            PlayNetworkStream(url, setVolume, volumePercentage);
        }

        public void PlayNetworkDownload(List<int> deviceIndices, string url, RtpPayloadType rtpPayloadType, bool setVolume, int volumePercentage, bool setRepeat, bool repeat)
        {
            selectGroup(deviceIndices);
            PlayNetworkDownload(url, rtpPayloadType, setVolume, volumePercentage, setRepeat, repeat);
        }

        public void PlayRemoteFile(List<int> deviceIndices, string fileName, bool setVolume, int volumePercentage, bool setRepeat, bool repeat)
        {
            selectGroup(deviceIndices);
            PlayRemoteFile(fileName, setVolume, volumePercentage, setRepeat, repeat);
        }

        /// <summary>Stops the playback of the whole group (null list) or of the listed devices.</summary>
        public void Stop(List<string> deviceUids)
        {
            Stop(deviceUids == null ? null : GetDeviceIndices(deviceUids));
        }

        #endregion

        #region Outputs

        /// <summary>
        /// The relay (CCO) states of the connected IO devices whose UID is listed (of every one for
        /// a null list): one {"Uid", "Ccos": [{"Cco": number from 1, "Value"}]} entry per device.
        /// </summary>
        public ArrayList GetRelays(List<string> deviceUids)
        {
            ArrayList relayList = new ArrayList();
            foreach (ICommunicationsDevice device in DeviceList)
            {
                ITelvotecIoDevice io = device as ITelvotecIoDevice;
                if ((io == null) || !io.IoDeviceConnected)
                    continue;
                if ((deviceUids != null) && !deviceUids.Contains(io.Guid.ToString()))
                    continue;
                ArrayList ccos = new ArrayList();
                for (int index = 0; index < io.IoDevice.RelayCount; index++)
                {
                    Hashtable cco = new Hashtable();
                    cco["Cco"] = index + 1;
                    cco["Value"] = io.IoDevice.Relays[index];
                    ccos.Add(cco);
                }
                Hashtable entry = new Hashtable();
                entry["Uid"] = io.Guid.ToString();
                entry["Ccos"] = ccos;
                relayList.Add(entry);
            }
            return relayList;
        }

        #endregion

        #region Audio stream files (the audio file list setting)

        public ReadOnlyCollection<AudioFileInfoType> AudioStreamFiles
        {
            get { return GetAudioStreamFiles().AsReadOnly(); }
        }

        /// <summary>The files of the audio file list: key and name are the file name, the description its path.</summary>
        public List<AudioFileInfoType> GetAudioStreamFiles()
        {
            List<AudioFileInfoType> files = new List<AudioFileInfoType>();
            foreach (string path in AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles)
            {
                if (!string.IsNullOrEmpty(path))
                    files.Add(new AudioFileInfoType(Path.GetFileName(path), Path.GetFileName(path), path));
            }
            return files;
        }

        /// <summary>Adds an existing file to the audio file list (once).</summary>
        public void AddAudioStreamFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");
            if (!File.Exists(filePath))
                throw new FileNotFoundException(groupClassName + "::AddAudioStreamFile", filePath);
            StringCollection files = AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles;
            if (!files.Contains(filePath))
            {
                files.Add(filePath);
                AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles = files;
            }
        }

        /// <summary>
        /// Removes the file (by name or path) from the audio file list, and from the disk when
        /// deleteFile is set.
        /// </summary>
        public void DeleteAudioStreamFile(string fileName, bool deleteFile)
        {
            StringCollection files = AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles;
            string path = null;
            foreach (string file in files)
            {
                if ((file == fileName) || (Path.GetFileName(file) == fileName))
                {
                    path = file;
                    break;
                }
            }
            if (path == null)
                throw new FileNotFoundException(groupClassName + "::DeleteAudioStreamFile", fileName);
            files.Remove(path);
            AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles = files;
            if (deleteFile && File.Exists(path))
                File.Delete(path);
        }

        /// <summary>Converts received audio of this MIME type into the form the devices play.</summary>
        public byte[] CreateAudioData(byte[] data, string mimeType)
        {
            RtpPayloadType rtpPayloadType;
            return IpawsAudioConverter.ConvertAudio(data, mimeType, out rtpPayloadType);
        }

        #endregion

        #region Pan-tilt

        public void ImmediateStop(List<int> deviceIndices) { forEachPanTilt(deviceIndices, rx => rx.ImmediateStop()); }
        public void ImmediateStop(List<string> deviceUids) { ImmediateStop(indicesOf(deviceUids)); }
        public void Reset(List<int> deviceIndices) { forEachPanTilt(deviceIndices, rx => rx.Reset()); }
        public void Reset(List<string> deviceUids) { Reset(indicesOf(deviceUids)); }
        public void MoveToHome(List<int> deviceIndices) { forEachPanTilt(deviceIndices, rx => rx.MoveToHome()); }
        public void MoveToHome(List<string> deviceUids) { MoveToHome(indicesOf(deviceUids)); }
        public void MoveToStow(List<int> deviceIndices) { forEachPanTilt(deviceIndices, rx => rx.MoveToStow()); }
        public void MoveToStow(List<string> deviceUids) { MoveToStow(indicesOf(deviceUids)); }
        public void MoveToCoordinates(List<int> deviceIndices, float pan, float tilt) { forEachPanTilt(deviceIndices, rx => rx.MoveToCoordinates(pan, tilt)); }
        public void MoveToCoordinates(List<string> deviceUids, float pan, float tilt) { MoveToCoordinates(indicesOf(deviceUids), pan, tilt); }
        public void MoveToSetpoint(List<int> deviceIndices, int number) { forEachPanTilt(deviceIndices, rx => rx.MoveToSetpoint(number)); }
        public void MoveToSetpoint(List<string> deviceUids, int number) { MoveToSetpoint(indicesOf(deviceUids), number); }
        public void SetJogPercent(List<int> deviceIndices, float pan, float tilt) { forEachPanTilt(deviceIndices, rx => rx.SetJogPercent(pan, tilt)); }
        public void SetJogPercent(List<string> deviceUids, float pan, float tilt) { SetJogPercent(indicesOf(deviceUids), pan, tilt); }
        public void SaveSetpoint(List<int> deviceIndices, int setpointNumber, float pan, float tilt) { forEachPanTilt(deviceIndices, rx => rx.SaveSetpoint(setpointNumber, pan, tilt)); }
        public void SaveSetpoint(List<string> deviceUids, int setpointNumber, float pan, float tilt) { SaveSetpoint(indicesOf(deviceUids), setpointNumber, pan, tilt); }
        public void SetSoftLimit(List<int> deviceIndices, AxisDirectionType softLimitAxisAndDirection, float angle) { forEachPanTilt(deviceIndices, rx => rx.SetSoftLimit(softLimitAxisAndDirection, angle)); }
        public void SetSoftLimit(List<string> deviceUids, AxisDirectionType softLimitAxisAndDirection, float angle) { SetSoftLimit(indicesOf(deviceUids), softLimitAxisAndDirection, angle); }
        public void SetSpeedLimits(List<int> deviceIndices, float pan, float tilt) { forEachPanTilt(deviceIndices, rx => rx.SetSpeedLimits(pan, tilt)); }
        public void SetSpeedLimits(List<string> deviceUids, float pan, float tilt) { SetSpeedLimits(indicesOf(deviceUids), pan, tilt); }
        public void SetAccelerationLimits(List<int> deviceIndices, float pan, float tilt) { forEachPanTilt(deviceIndices, rx => rx.SetAccelerationLimits(pan, tilt)); }
        public void SetAccelerationLimits(List<string> deviceUids, float pan, float tilt) { SetAccelerationLimits(indicesOf(deviceUids), pan, tilt); }
        public void SetDecelerationLimits(List<int> deviceIndices, float pan, float tilt) { forEachPanTilt(deviceIndices, rx => rx.SetDecelerationLimits(pan, tilt)); }
        public void SetDecelerationLimits(List<string> deviceUids, float pan, float tilt) { SetDecelerationLimits(indicesOf(deviceUids), pan, tilt); }

        /// <summary>Indices of the listed UIDs; a null list stays null (every device).</summary>
        private List<int> indicesOf(List<string> deviceUids)
        {
            return deviceUids == null ? null : GetDeviceIndices(deviceUids);
        }

        #endregion
    }
}
