/*
 * Controller contract for streaming-client firmware that exposes config, extension and device info
 * data, plus commands to query device info and config.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Protocol.Barix;


namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public interface IBarixControllerStreamingClient : IAudioControllerDevice
    {
        ConfigType Config { get; }
        TelvotecExtensionsType Extensions { get; }
        DeviceInfoType DeviceInfo { get; }


        #region Device Commands

        void QueryDeviceInfo();
        void QueryConfig();

        #endregion
    }
}
