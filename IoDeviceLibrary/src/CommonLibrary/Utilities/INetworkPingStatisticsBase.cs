/*
 * Adds round-trip timing to the VPN transfer statistics, namely the latest, maximum and minimum
 * values and a long running total, plus the failure count, the last IPStatus and overall
 * availability.
 */
using System.Net.NetworkInformation;

namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface INetworkPingStatisticsBase : IVpnTranscieverStatistics
    {
        int Count { get; }
        int RoundtripTime { get; }
        int MaxRoundtripTime { get; }
        int MinRoundtripTime { get; }
        long TotalRoundtripTime { get; }
        int PingsFailed { get; }
        IPStatus LastStatus { get; }
        double TotalAvailability { get; }
    }
}
