using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// 16 bits, bit 0 first; the indexer reads and writes one bit, Mask all of them. As a list
    /// the bits are bools in bit order.
    /// </summary>
    [ComVisible(false)]
    public class BitMask16
    {
        private const string className = "BitMask16";

        public BitFlag16 Mask { get; set; }

        /// <summary>
        /// Number of bits.
        /// </summary>
        public int Count
        {
            get { return 16; }
        }

        public bool this[int index]
        {
            get
            {
                checkIndex(index);
                return (((ushort)Mask >> index) & 1) != 0;
            }
            set
            {
                checkIndex(index);
                ushort bit = (ushort)(1U << index);
                Mask = (BitFlag16)(value ? ((ushort)Mask | bit) : ((ushort)Mask & ~bit));
            }
        }

        public BitMask16()
            : this(0)
        {
        }

        public BitMask16(ushort mask)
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
            return "0x" + ((ushort)Mask).ToString("X4");
        }

        /// <summary>
        /// The mask formatted like a number, e.g. ToString("X4").
        /// </summary>
        public string ToString(string format)
        {
            return ((ushort)Mask).ToString(format);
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
