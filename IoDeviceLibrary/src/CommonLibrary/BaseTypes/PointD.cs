using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A point of double coordinates.
    /// </summary>
    [ComVisible(false)]
    public struct PointD
    {
        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>
        /// Chaining to this() zeroes the struct first, so the auto-property setters may run.
        /// </summary>
        public PointD(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }
    }
}
