/*
 * Controller contract for custom-firmware devices, extending the audio controller device. It
 * exposes read-only pin states, status, the USB connection state, extra status text and FTP server
 * details. Its commands cover file update, playback start and stop, USB erase, status display,
 * inactivity timeout, FTP server setup, a stream source with priority, source listing, digital
 * I/O, UDP logout and amplifier reset.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Protocol.Barix.Custom;

namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public interface IBarixControllerCustomTelvotecFirmware : IAudioControllerDevice
    {
        bool PIO11 { get; }
        bool PIO17 { get; }
        bool PIO29 { get; }
        bool PIO30 { get; }
        BarixCustomFirmwareStatus Status { get; }
        bool UsbDeviceConnected { get; }
        string AdditionalStatus { get; }
        BarixFtpServerType BarixFtpServer { get; }


        #region Barix FTP Commands

        void Update(string file);
        void StopPlayback(string file);
        void StartPlayback(string file);
        void EraseUsbContents(string file);

        void ShowStatus();
        void InactivityTimeout(int timeout);
        void SetFtpServer(string url, string userName, string password, string folder);
        void SetAudioStreamSource(string sourceAddress, int port, BarixCustomFirmwareStreamPriority priority);
        void ListAudioSources();
        void GetDigitalOutput(BarixCustomFirmwareDigitalOutput outputNumber);
        void GetDigitalInput(BarixCustomFirmwareDigitalInput inputNumber);
        /// <summary>
        /// Only outputs have a set command; digital inputs are read only through GetDigitalInput.
        /// </summary>
        void SetDigitalOutput(BarixCustomFirmwareDigitalOutput outputNumber, bool value);
        void UdpControlInterfaceLogout();
        void ResetAmplifier();

        #endregion
    }
}
