/*
 * Adds elapsed time to the transfer counters, as ticks, as a TimeSpan and as a display string,
 * along with average byte rates per second and per day.
 */
using System;

namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IDataTransferStatistics : IDataTransfer
    {
        long Ticks { get; }
        TimeSpan Time { get; }
        string TimeString { get; }
        double AverageBytesPerSecond { get; }
        double AverageBytesPerDay { get; }
    }
}
