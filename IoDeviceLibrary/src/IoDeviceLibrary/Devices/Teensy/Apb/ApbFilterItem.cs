namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    using System;
    using System.Runtime.InteropServices;

    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Summary description for <see cref="ApbFilterItem"/>
    /// </summary>
    [ComVisible(false)]
    public class ApbFilterItem : IEquatable<ApbFilterItem>
    {
        /// <summary>
        /// Gets the name of the already made param file.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the checksum used to verify the file is correct
        /// </summary>
        public int Crc { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ApbFilterItem"/> class.
        /// </summary>
        /// <param name="name">The name of the parameter file</param>
        /// <param name="crc">The crc used by firmware to verify the param file</param>
        public ApbFilterItem(string name, int crc)
        {
            // Both values are set once here and have private setters, so an item never changes
            // after construction.
            Name = name;
            Crc = crc;
        }

        /// <summary>
        /// Name is compared ordinally, so case and culture matter, and Crc must match exactly; a
        /// null other is never equal.
        /// </summary>
        public bool Equals(ApbFilterItem other)
        {
            if (other == null) return false;        

            // Two items with null names compare equal when their checksums match, because an
            // ordinal compare of two nulls returns zero.
            return String.Compare(Name, other.Name, StringComparison.Ordinal) == 0 && Crc == other.Crc;
        }
    }
}
