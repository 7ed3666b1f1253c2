/*
 * Declares the full contract for a mass notification device. It combines the device-neutral
 * notifier state with the audio amplifier and remote audio player contracts, then adds connection
 * settings, fault and firmware-update state, and the commands a client sends. The Query methods
 * return nothing, so any result has to reach the caller some other way, such as the observable
 * properties declared here and in the inherited interfaces.
 */
using AudioAmplifierLibrary.Devices;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;
using IoDeviceLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;

namespace MassNotificationLibrary.Devices
{
    [ComVisible(false)]
    public interface IMassNotificationDevice : IMassNotifier, IAudioAmplifierDevice, IRemoteAudioPlayer
    {
        #region Properties

        bool IsConfigurable { get; }
        double RapidStatusTimerInterval { get; set; }
        int FtpPort { get; set; }
        int TelnetPort { get; set; }
        string Username { get; set; }
        string Password { get; set; }

        #endregion

        #region Observable Properties

        bool FaultActive { get; }
        ReadOnlyCollection<string> StatusQueries { get; }
        ReadOnlyCollection<string> DetailedStatusQueries { get; }
        /// <summary>
        /// DriversFaulted is a 32-bit mask and AmpsFaulted a 16-bit one, so the driver set and the
        /// amplifier set use different widths.
        /// </summary>
        BitMask32 DriversFaulted { get; }
        BitMask16 AmpsFaulted { get; }
        bool UpdatingFirmware { get; }
        string UpdatingFirmwarePath { get; }
        string UpdatingFirmwareVersion { get; }

        #endregion

        #region Methods

        // API methods
        void PlayRemoteAudioFileByName(string fileName);
        void PlayTone(ushort frequency);
        void PlayRemoteAudioFileByKey(string fileKey);
        void Stop();
        void Reset();
        /// <summary>
        /// RunDeviceDiagnostic takes a DeviceIndicatorType, whose AllDevices value covers every
        /// unit at once, while SetDevicePower takes a raw 16-bit flag.
        /// </summary>
        void RunDeviceDiagnostic(DeviceIndicatorType device);
        void SetDevicePower(BitFlag16 device);
        void QueryConfiguration();
        void QueryStatus();
        void QueryStatusDetails();
        void QueryFileInfo(string fileKey);
        void QueryAllFileInfo();
        void QueryFreespace();
        void QueryAmplifierDetails(int amplifierNumber);
        void QueryPowerModuleDetailedStatus();
        void QueryCpuDetailedStatus();
        void QuerySatelliteTerminalDetailedStatus();
        void UpdateConfiguration(UpdateConfigurationEventArgs e);
        void UpdateSerialNumber(string serialNumber);
        void UpdateFirmware(string path);
        void DeleteConfigFile();
        bool IsAmplifierOn(Byte ampIndex);

        #endregion
    }
}
