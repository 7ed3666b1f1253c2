using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// The bits of BitMask16 and BitMask32, bit 0 first; the indexer reads and writes one bit. As
    /// a list the bits are bools in bit order. The derived class keeps the bits in its Mask.
    /// </summary>
    [ComVisible(false)]
    public abstract class BitMask
    {
        private readonly string className;
        private readonly int count;

        /// <summary>
        /// Number of bits.
        /// </summary>
        public int Count
        {
            get { return count; }
        }

        public bool this[int index]
        {
            get
            {
                checkIndex(index);
                return ((Bits >> index) & 1) != 0;
            }
            set
            {
                checkIndex(index);
                uint bit = 1U << index;
                Bits = value ? (Bits | bit) : (Bits & ~bit);
            }
        }

        /// <summary>
        /// The Mask of the derived class as a number.
        /// </summary>
        protected abstract uint Bits { get; set; }

        /// <param name="className">Name of the derived class, for its messages.</param>
        /// <param name="count">Number of bits.</param>
        protected BitMask(string className, int count)
        {
            this.className = className;
            this.count = count;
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

        private void checkIndex(int index)
        {
            if ((index < 0) || (index >= Count))
            {
                throw new ArgumentOutOfRangeException("index", className + ": bit " + index.ToString());
            }
        }
    }
}
