using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// An angle in degrees, minutes and seconds (of the absolute angle).
    /// </summary>
    [ComVisible(false)]
    public struct SexagesimalDataType
    {
        public int Degrees { get; private set; }
        public int Minutes { get; private set; }
        public double Seconds { get; private set; }

        /// <summary>
        /// The sign is dropped. -12.5125 gives 12 degrees, 30 minutes and 45 seconds, so callers
        /// keep the hemisphere themselves.
        /// </summary>
        public SexagesimalDataType(double fractionalDegrees)
            : this()
        {
            double angle = Math.Abs(fractionalDegrees);
            Degrees = (int)Math.Floor(angle);
            double minutes = (angle - Degrees) * 60.0;
            Minutes = (int)Math.Floor(minutes);
            // Seconds carry the floating remainder and may read 44.9999… instead of 45.
            Seconds = (minutes - Minutes) * 60.0;
        }
    }
}
