/*
 * Byte manufacturer identifier for a satellite terminal, where 0 means none.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public enum SatelliteTerminalManufacturerIdType : byte
    {
        none = 0x00,
        Viasat = 0x01,
    }
}
