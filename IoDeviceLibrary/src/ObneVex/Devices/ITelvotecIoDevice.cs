/*
 * Adds three base devices to the Telvotec contract: a router, a serial port server and an I/O
 * device. Each is exposed as a getter with its own Has and Connected flags.
 */
using AudioAmplifierLibrary.Devices;
using AudioStreamerLibrary.Devices;
using CameraControllerLibrary.Devices;
using IoDeviceLibrary.Devices;
using PanTiltLibrary.Devices;
using RouterLibrary.Devices;
using SpotlightLibrary.Devices;
using System.Runtime.InteropServices;
using VideoStreamerLibrary.Devices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public interface ITelvotecIoDevice : ITelvotecBase
    {
        // Base Devices
        MikroTikRouterDevice Router { get; }
        /// <summary>
        /// Presence and connection are separate members from Router itself, so a caller reads each
        /// one apart.
        /// </summary>
        bool HasRouter { get; }
        bool RouterConnected { get; }
        LantronixTelnetDevice SerialPortServer { get; }
        bool HasSerialPortServer { get; }
        bool SerialPortServerConnected { get; }
        IBarionetIoDevice IoDevice { get; }
        bool HasIoDevice { get; }
        bool IoDeviceConnected { get; }
    }
}
