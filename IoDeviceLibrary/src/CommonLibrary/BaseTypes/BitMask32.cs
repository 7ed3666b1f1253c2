using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// 32 bits, bit 0 first; the indexer reads and writes one bit, Mask all of them. As a list
    /// the bits are bools in bit order.
    /// </summary>
    [ComVisible(false)]
    public class BitMask32 : BitMask
    {
        private const string className = "BitMask32";

        public BitFlag32 Mask { get; set; }

        protected override uint Bits
        {
            get { return (uint)Mask; }
            set { Mask = (BitFlag32)value; }
        }

        public BitMask32()
            : this(0)
        {
        }

        public BitMask32(uint mask)
            : base(className, 32)
        {
            Mask = (BitFlag32)mask;
        }

        public static explicit operator BitMask32(uint mask)
        {
            return new BitMask32(mask);
        }

        public static explicit operator uint(BitMask32 bitMask)
        {
            return (uint)bitMask.Mask;
        }

        /// <summary>
        /// Compares the bits with a mask value; a null BitMask equals no value.
        /// </summary>
        public static bool operator ==(BitMask32 bitMask, uint mask)
        {
            return !ReferenceEquals(bitMask, null) && (uint)bitMask.Mask == mask;
        }

        public static bool operator !=(BitMask32 bitMask, uint mask)
        {
            return !(bitMask == mask);
        }

        public override string ToString()
        {
            return "0x" + ((uint)Mask).ToString("X8");
        }

        /// <summary>
        /// The mask formatted like a number, e.g. ToString("X8").
        /// </summary>
        public string ToString(string format)
        {
            return ((uint)Mask).ToString(format);
        }
    }
}
