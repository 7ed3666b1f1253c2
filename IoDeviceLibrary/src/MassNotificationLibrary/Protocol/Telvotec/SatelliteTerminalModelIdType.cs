/*
 * Byte model identifier for a satellite terminal; 0 means unknown.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public enum SatelliteTerminalModelIdType : byte
    {
        unknown = 0x00,
        FT_2225 = 0x01
    }
}
