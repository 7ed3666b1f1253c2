/*
 * Board fault bits; CommErrorD2Backplane is 0x0001 here but 0x0002 in the amplifier fault flags.
 */
using System;
using System.Runtime.InteropServices;

namespace ObneVex.Protocol.Teensy.BaseClasses
{
    [ComVisible(false)]
    [Flags]
    public enum NxtBoardFaultFlagsValueType : ushort
    {
        none = 0x0000,
        CommErrorD2Backplane = 0x0001,
        VoltageLevelError = 0x0002
    }
}
