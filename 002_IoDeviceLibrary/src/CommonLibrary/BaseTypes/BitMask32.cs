using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// 32 bits, bit 0 first; the indexer reads and writes one bit, Mask all of them. As a list
    /// the bits are bools in bit order.
    /// </summary>
    [ComVisible(false)]
    public class BitMask32
    {
        private const string className = "BitMask32";

        public BitFlag32 Mask { get; set; }

        /// <summary>
        /// Number of bits.
        /// </summary>
        public int Count
        {
            get { return 32; }
        }

        public bool this[int index]
        {
            get
            {
                checkIndex(index);
                return (((uint)Mask >> index) & 1) != 0;
            }
            set
            {
                checkIndex(index);
                uint bit = (uint)(1U << index);
                Mask = (BitFlag32)(value ? ((uint)Mask | bit) : ((uint)Mask & ~bit));
            }
        }

        public BitMask32()
            : this(0)
        {
        }

        public BitMask32(uint mask)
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

        /// <summary>
        /// The first count bits as bools (count is limited to Count).
        /// </summary>
        public ArrayList ToArrayList(int count)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; (i < count) && (i < Count); i++)
            {
                list.Add(this[i]);
            }
            return list;
        }

        /// <summary>
        /// Sets bit i from the i-th item of the list; items that are not bools, and items past
        /// Count, leave the bits as they are.
        /// </summary>
        public void FromArrayList(ArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list", className + "::FromArrayList");
            }
            for (int i = 0; (i < list.Count) && (i < Count); i++)
            {
                if (list[i] is bool)
                {
                    this[i] = (bool)list[i];
                }
            }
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

        private void checkIndex(int index)
        {
            if ((index < 0) || (index >= Count))
            {
                throw new ArgumentOutOfRangeException("index", className + ": bit " + index.ToString());
            }
        }
    }
}
