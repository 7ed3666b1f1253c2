using System;
using System.Net.NetworkInformation;
using CommonLibrary.Utilities;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// Rules of the statistics: transfer counting, interval timing and ping availability.
    /// </summary>
    public class CoreTypesStatisticsTests
    {
        [Fact]
        public void TransfersAddUpPerDirectionAndInTotal()
        {
            VpnTranscieverStatistics statistics = new VpnTranscieverStatistics();
            string changed = null;
            statistics.PropertyChanged += (sender, e) => changed = e.PropertyName;

            statistics.RxData.Bytes = 100;
            Assert.Equal("RxData", changed);
            statistics.RxData.Bytes = 50;
            statistics.TxData.Bytes = 10;
            statistics.TxData.LostBytes = 4;
            statistics.RxVpnData.Bytes = 7;

            Assert.Equal(150, statistics.RxData.TotalBytes);
            Assert.Equal(2, statistics.RxData.TotalPackets);
            Assert.Equal(50, statistics.RxData.Bytes);
            Assert.Equal(160, statistics.TotalBytes);
            Assert.Equal(4, statistics.TotalLostBytes);
            Assert.Equal(1, statistics.TotalLostPackets);
            Assert.Equal(7, statistics.TotalVpnBytes);
            Assert.Equal(0, statistics.TotalProtocolBytes);
        }

        [Fact]
        public void IntervalsAddUpWithLongestAndShortest()
        {
            long start = new DateTime(2026, 1, 1).Ticks;
            IntervalStatistics intervals = new IntervalStatistics();
            intervals.Start(start);
            intervals.Start(start + TimeSpan.TicksPerSecond);     // already running: not counted
            intervals.Stop(start + 10 * TimeSpan.TicksPerSecond);
            intervals.Stop(start + 99 * TimeSpan.TicksPerSecond); // not running: ignored
            intervals.Start(start + 20 * TimeSpan.TicksPerSecond);
            intervals.Stop(start + 24 * TimeSpan.TicksPerSecond);

            Assert.Equal(2, intervals.Count);
            Assert.False(intervals.IsRunning);
            Assert.Equal(TimeSpan.FromSeconds(14), intervals.Time);
            Assert.Equal(TimeSpan.FromSeconds(4), intervals.IntervalTime);
            Assert.Equal(TimeSpan.FromSeconds(10), intervals.MaxIntervalTime);
            Assert.Equal(TimeSpan.FromSeconds(4), intervals.MinIntervalTime);
            Assert.Equal(TimeSpan.FromSeconds(7), intervals.AverageIntervalTime);
        }

        private class RecordedPings : NetworkPingStatistics
        {
            public void Add(IPStatus status, int roundtripTime, long ticks)
            {
                AddPing(status, roundtripTime, 32, 32, ticks);
            }
        }

        [Fact]
        public void PingsSwitchBetweenAvailableAndUnavailable()
        {
            long start = new DateTime(2026, 1, 1).Ticks;
            RecordedPings pings = new RecordedPings();
            pings.Add(IPStatus.Success, 10, start);
            pings.Add(IPStatus.Success, 30, start + 60 * TimeSpan.TicksPerSecond);
            pings.Add(IPStatus.TimedOut, 0, start + 120 * TimeSpan.TicksPerSecond);
            pings.Add(IPStatus.TimedOut, 0, start + 180 * TimeSpan.TicksPerSecond);
            pings.Add(IPStatus.Success, 20, start + 240 * TimeSpan.TicksPerSecond);

            Assert.Equal(5, pings.Count);
            Assert.Equal(60.0, pings.TotalAvailability);
            Assert.Equal(20, pings.AverageRoundtripTime);
            Assert.Equal(10, pings.MinRoundtripTime);
            Assert.Equal(30, pings.MaxRoundtripTime);
            Assert.Equal(IPStatus.TimedOut, pings.MostCommonFailure);
            Assert.Equal(2, pings.AvailabilityStatistics.Count);
            Assert.True(pings.AvailabilityStatistics.IsRunning);
            Assert.Equal(1, pings.UnavailabilityStatistics.Count);
            Assert.Equal(TimeSpan.FromSeconds(120), pings.UnavailabilityStatistics.Time);

            NetworkPingStatistics copy = new NetworkPingStatistics(pings);
            Assert.Equal(pings.TxData.TotalBytes, copy.TxData.TotalBytes);
            Assert.Equal(TimeSpan.FromSeconds(120), copy.UnavailabilityStatistics.Time);
        }
    }
}
