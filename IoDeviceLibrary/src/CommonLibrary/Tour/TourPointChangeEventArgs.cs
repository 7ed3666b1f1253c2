using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.Tour
{
    /// <summary>
    /// The current tour point changes (or changed) to the point at TourPointIndex.
    /// </summary>
    [ComVisible(false)]
    public class TourPointChangeEventArgs : EventArgs
    {
        public int TourPointIndex { get; private set; }

        public TourPointChangeEventArgs(int tourPointIndex)
        {
            TourPointIndex = tourPointIndex;
        }
    }
}
