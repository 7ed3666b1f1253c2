/*
 * Sits at the top of the statistics chain and adds per-address ping results: the target IpAddress,
 * success count, average round trip, reply status history, the most frequent failure as an
 * IPStatus, start, stop and interval ticks, and separate statistics for available and unavailable
 * intervals.
 */
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface INetworkPingStatistics : INetworkPingStatisticsBase, IVpnTranscieverStatistics
    {
        string IpAddress { get; set; }
        int AverageRoundtripTime { get; }
        int PingsSucceeded { get; }
        ReadOnlyCollection<int> ReplyStatus { get; }
        IPStatus MostCommonFailure { get; }
        long IntervalTicks { get; }
        long StartTicks { get; }
        long StopTicks { get; }
        IntervalStatistics AvailabilityStatistics { get; }
        IntervalStatistics UnavailabilityStatistics { get; }
    }
}
