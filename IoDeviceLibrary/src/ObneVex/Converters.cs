using System;
using System.Runtime.InteropServices;

namespace ObneVex
{
    /// <summary>
    /// Value conversions the ObneVex devices use in their traces.
    /// </summary>
    [ComVisible(false)]
    public static class Converters
    {
        /// <summary>
        /// The number of an enumeration value (e.g. a trace event id).
        /// </summary>
        public static int ToInt32(Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
