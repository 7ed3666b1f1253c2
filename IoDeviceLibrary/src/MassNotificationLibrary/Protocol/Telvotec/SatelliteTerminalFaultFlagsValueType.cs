/*
 * Sixteen-bit satellite terminal fault bits that combine; for example, 0x000C is Offline with
 * Gps_Not_Locked. Only bits 0 to 5 are named faults, bits 6 to 15 are reserved, and none (0) means
 * no fault.
 */
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    [Flags]
    public enum SatelliteTerminalFaultFlagsValueType : ushort
    {
        none = 0x0000,
        Over_Temp = 0x0001,
        Comm = 0x0002,
        Offline = 0x0004,
        Gps_Not_Locked = 0x0008,
        Low_Signal = 0x0010,
        Tx_Inhibit = 0x0020,
        Reserved6 = 0x0040,
        Reserved7 = 0x0080,
        Reserved8 = 0x0100,
        Reserved9 = 0x0200,
        Reserved10 = 0x0400,
        Reserved11 = 0x0800,
        Reserved12 = 0x1000,
        Reserved13 = 0x2000,
        Reserved14 = 0x4000,
        Reserved15 = 0x8000
    }
}
