/*
 * Names each bit of a 32-bit unsigned mask, counted from one, for combining with | and testing
 * with &.
 */
using System;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// Flags makes ToString list combined members, so Bit1 | Bit3 prints as "Bit1, Bit3".
    /// </summary>
    [FlagsAttribute]
    public enum BitFlag32 : uint
    {
        None = 0x00000000,
        /// <summary>
        /// BitN equals 1 &lt;&lt; (N - 1): Bit1 is 0x1 and Bit9 is 0x100.
        /// </summary>
        Bit1 = 0x00000001,
        Bit2 = 0x00000002,
        Bit3 = 0x00000004,
        Bit4 = 0x00000008,
        Bit5 = 0x00000010,
        Bit6 = 0x00000020,
        Bit7 = 0x00000040,
        Bit8 = 0x00000080,
        Bit9 = 0x00000100,
        Bit10 = 0x00000200,
        Bit11 = 0x00000400,
        Bit12 = 0x00000800,
        Bit13 = 0x00001000,
        Bit14 = 0x00002000,
        Bit15 = 0x00004000,
        Bit16 = 0x00008000,
        Bit17 = 0x00010000,
        Bit18 = 0x00020000,
        Bit19 = 0x00040000,
        Bit20 = 0x00080000,
        Bit21 = 0x00100000,
        Bit22 = 0x00200000,
        Bit23 = 0x00400000,
        Bit24 = 0x00800000,
        Bit25 = 0x01000000,
        Bit26 = 0x02000000,
        Bit27 = 0x04000000,
        Bit28 = 0x08000000,
        Bit29 = 0x10000000,
        Bit30 = 0x20000000,
        Bit31 = 0x40000000,
        /// <summary>
        /// The top bit, 0x80000000, fits only because the underlying type is uint.
        /// </summary>
        Bit32 = 0x80000000,
        /// <summary>
        /// All has every bit set, while None is zero.
        /// </summary>
        All = 0xFFFFFFFF
    }
}
