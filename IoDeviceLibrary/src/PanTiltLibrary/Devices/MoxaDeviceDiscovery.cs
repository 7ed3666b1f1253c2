using System.Runtime.InteropServices;

using CommonLibrary.Devices;

namespace PanTiltLibrary.Devices
{
    /// <summary>
    /// Discovery of Moxa serial servers (UDP port 4800); the answers are MoxaDiscoveryResponse
    /// (opcode 0x81, length in byte 3).
    /// </summary>
    [ComVisible(false)]
    public class MoxaDeviceDiscovery : NetworkDeviceDiscovery
    {
        public const int MOXA_DISCOVERY_PORT = 4800;

        /// <summary>Search request: opcode 0x01, total length 8 in byte 3.</summary>
        public static byte[] DISCOVERY_COMMAND_DATA = { 0x01, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x00 };
    }
}
