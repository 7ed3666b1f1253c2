using System;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Each member sets a single bit, so members combine with |. All = 0xFFFF sets every bit,
    /// and None = 0 sets none.
    /// </summary>
    [FlagsAttribute]
    public enum BitFlag16 : ushort
    {
        None = 0x0000,
        Bit1 = 0x0001,
        Bit2 = 0x0002,
        Bit3 = 0x0004,
        Bit4 = 0x0008,
        Bit5 = 0x0010,
        Bit6 = 0x0020,
        Bit7 = 0x0040,
        Bit8 = 0x0080,
        Bit9 = 0x0100,
        Bit10 = 0x0200,
        Bit11 = 0x0400,
        Bit12 = 0x0800,
        Bit13 = 0x1000,
        Bit14 = 0x2000,
        Bit15 = 0x4000,
        Bit16 = 0x8000,
        All = 0xFFFF
    }
}
