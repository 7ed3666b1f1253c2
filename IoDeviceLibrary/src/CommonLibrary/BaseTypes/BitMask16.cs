using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// 16 bits, bit 0 first; the indexer reads and writes one bit, Mask all of them. As a list
    /// the bits are bools in bit order.
    /// </summary>
    [ComVisible(false)]
    public class BitMask16 : BitMask
    {
        private const string className = "BitMask16";

        public BitFlag16 Mask { get; set; }

        protected override uint Bits
        {
            get { return (ushort)Mask; }
            set { Mask = (BitFlag16)value; }
        }

        public BitMask16()
            : this(0)
        {
        }

        public BitMask16(ushort mask)
            : base(className, 16)
        {
            Mask = (BitFlag16)mask;
        }

        public static explicit operator BitMask16(ushort mask)
        {
            return new BitMask16(mask);
        }

        public static explicit operator ushort(BitMask16 bitMask)
        {
            return (ushort)bitMask.Mask;
        }

        /// <summary>
        /// Compares the bits with a mask value; a null BitMask equals no value.
        /// </summary>
        public static bool operator ==(BitMask16 bitMask, ushort mask)
        {
            return !ReferenceEquals(bitMask, null) && (ushort)bitMask.Mask == mask;
        }

        public static bool operator !=(BitMask16 bitMask, ushort mask)
        {
            return !(bitMask == mask);
        }

        public override string ToString()
        {
            return "0x" + ((ushort)Mask).ToString("X4");
        }

        /// <summary>
        /// The mask formatted like a number, e.g. ToString("X4").
        /// </summary>
        public string ToString(string format)
        {
            return ((ushort)Mask).ToString(format);
        }
    }
}
