using System.Runtime.InteropServices;

using CommonLibrary.Devices;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Discovery of Axis video devices: a multicast DNS (port 5353) question for the
    /// "_axis-video._tcp.local" service, answered by AxisDiscoveryResponse.
    /// </summary>
    [ComVisible(false)]
    public class AxisDeviceDiscovery : NetworkDeviceDiscovery
    {
        public const int AXIS_DISCOVERY_PORT = 5353;

        /// <summary>
        /// DNS header (id 0, standard query, one question) and the question
        /// "_axis-video._tcp.local", type PTR (12), class IN (1).
        /// </summary>
        public static byte[] DISCOVERY_COMMAND_DATA =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            11, (byte)'_', (byte)'a', (byte)'x', (byte)'i', (byte)'s', (byte)'-', (byte)'v', (byte)'i', (byte)'d', (byte)'e', (byte)'o',
            4, (byte)'_', (byte)'t', (byte)'c', (byte)'p',
            5, (byte)'l', (byte)'o', (byte)'c', (byte)'a', (byte)'l',
            0,
            0x00, 0x0C, 0x00, 0x01
        };
    }
}
