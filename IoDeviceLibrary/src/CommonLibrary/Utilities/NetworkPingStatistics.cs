using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Results of pinging one address: counts, round-trip times (msec) of the successful pings,
    /// the recent reply statuses, and the intervals in which the address answered (availability)
    /// or not (unavailability). TotalAvailability is the percentage of pings that succeeded.
    /// The ping bytes are counted as transmitted and received data.
    /// </summary>
    [ComVisible(false)]
    public class NetworkPingStatistics : VpnTranscieverStatistics, INetworkPingStatistics
    {
        #region Constants
        /// <summary>
        /// Number of reply statuses kept in ReplyStatus.
        /// </summary>
        public const int REPLY_STATUS_HISTORY = 100;
        #endregion

        #region Private data
        protected readonly object pingLock = new object();
        private readonly List<int> replyStatus = new List<int>();
        #endregion

        #region Construction
        public NetworkPingStatistics()
        {
            LastStatus = IPStatus.Unknown;
            AvailabilityStatistics = new IntervalStatistics();
            UnavailabilityStatistics = new IntervalStatistics();
        }

        /// <summary>
        /// Statistics counted elsewhere (e.g. by a device that pings).
        /// </summary>
        public NetworkPingStatistics(int lastStatus, long bytesSent, long bytesReceived, long totalRoundtripTime,
            int maxRoundtripTime, int minRoundtripTime, int pingsSucceeded, IntervalStatistics availabilityStatistics,
            int pingsFailed, IntervalStatistics unavailabilityStatistics)
        {
            LastStatus = (IPStatus)lastStatus;
            TxData.SetTotals(bytesSent, pingsSucceeded + pingsFailed, 0, 0);
            RxData.SetTotals(bytesReceived, pingsSucceeded, 0, 0);
            TotalRoundtripTime = totalRoundtripTime;
            MaxRoundtripTime = maxRoundtripTime;
            MinRoundtripTime = minRoundtripTime;
            PingsSucceeded = pingsSucceeded;
            PingsFailed = pingsFailed;
            AvailabilityStatistics = availabilityStatistics ?? new IntervalStatistics();
            UnavailabilityStatistics = unavailabilityStatistics ?? new IntervalStatistics();
        }

        /// <summary>
        /// A copy of the statistics as they are now.
        /// </summary>
        public NetworkPingStatistics(INetworkPingStatistics statistics)
        {
            if (statistics == null)
            {
                throw new ArgumentNullException("statistics");
            }
            IpAddress = statistics.IpAddress;
            LastStatus = statistics.LastStatus;
            TxData.SetTotals(statistics.TxData.TotalBytes, statistics.TxData.TotalPackets, statistics.TxData.TotalLostBytes, statistics.TxData.TotalLostPackets);
            RxData.SetTotals(statistics.RxData.TotalBytes, statistics.RxData.TotalPackets, statistics.RxData.TotalLostBytes, statistics.RxData.TotalLostPackets);
            RoundtripTime = statistics.RoundtripTime;
            TotalRoundtripTime = statistics.TotalRoundtripTime;
            MaxRoundtripTime = statistics.MaxRoundtripTime;
            MinRoundtripTime = statistics.MinRoundtripTime;
            PingsSucceeded = statistics.PingsSucceeded;
            PingsFailed = statistics.PingsFailed;
            replyStatus.AddRange(statistics.ReplyStatus);
            IntervalTicks = statistics.IntervalTicks;
            StartTicks = statistics.StartTicks;
            StopTicks = statistics.StopTicks;
            AvailabilityStatistics = new IntervalStatistics(statistics.AvailabilityStatistics);
            UnavailabilityStatistics = new IntervalStatistics(statistics.UnavailabilityStatistics);
        }
        #endregion

        #region Public properties
        public string IpAddress { get; set; }
        /// <summary>
        /// Pings sent.
        /// </summary>
        public int Count { get { return PingsSucceeded + PingsFailed; } }
        public int PingsSucceeded { get; protected set; }
        public int PingsFailed { get; protected set; }
        /// <summary>
        /// Round-trip time of the last successful ping.
        /// </summary>
        public int RoundtripTime { get; protected set; }
        public int MaxRoundtripTime { get; protected set; }
        public int MinRoundtripTime { get; protected set; }
        public long TotalRoundtripTime { get; protected set; }
        public int AverageRoundtripTime
        {
            get { return (PingsSucceeded > 0) ? (int)(TotalRoundtripTime / PingsSucceeded) : 0; }
        }
        public IPStatus LastStatus { get; protected set; }
        public double TotalAvailability
        {
            get { return (Count > 0) ? (PingsSucceeded * 100.0 / Count) : 0.0; }
        }
        public ReadOnlyCollection<int> ReplyStatus
        {
            get
            {
                lock (pingLock)
                {
                    return new List<int>(replyStatus).AsReadOnly();
                }
            }
        }
        /// <summary>
        /// The failure status seen most often in ReplyStatus; Success when there is none.
        /// </summary>
        public IPStatus MostCommonFailure
        {
            get
            {
                lock (pingLock)
                {
                    var failures = replyStatus.Where(status => status != (int)IPStatus.Success)
                        .GroupBy(status => status).OrderByDescending(group => group.Count()).ToList();
                    return (failures.Count == 0) ? IPStatus.Success : (IPStatus)failures[0].Key;
                }
            }
        }
        /// <summary>
        /// Time between pings.
        /// </summary>
        public long IntervalTicks { get; protected set; }
        /// <summary>
        /// Time of the first ping.
        /// </summary>
        public long StartTicks { get; protected set; }
        /// <summary>
        /// Time of the last ping.
        /// </summary>
        public long StopTicks { get; protected set; }
        public IntervalStatistics AvailabilityStatistics { get; protected set; }
        public IntervalStatistics UnavailabilityStatistics { get; protected set; }
        #endregion

        #region Protected methods
        /// <summary>
        /// Records one ping at nowTicks: its status, round-trip time (msec) and the bytes sent and
        /// received. A success ends a running unavailability interval and starts an availability
        /// interval (and the other way round for a failure).
        /// </summary>
        protected void AddPing(IPStatus status, int roundtripTime, int bytesSent, int bytesReceived, long nowTicks)
        {
            lock (pingLock)
            {
                if (Count == 0)
                {
                    StartTicks = nowTicks;
                }
                StopTicks = nowTicks;
                LastStatus = status;
                replyStatus.Add((int)status);
                if (replyStatus.Count > REPLY_STATUS_HISTORY)
                {
                    replyStatus.RemoveAt(0);
                }
                TxData.Bytes = bytesSent;
                if (status == IPStatus.Success)
                {
                    RxData.Bytes = bytesReceived;
                    RoundtripTime = roundtripTime;
                    MaxRoundtripTime = (PingsSucceeded == 0) ? roundtripTime : Math.Max(MaxRoundtripTime, roundtripTime);
                    MinRoundtripTime = (PingsSucceeded == 0) ? roundtripTime : Math.Min(MinRoundtripTime, roundtripTime);
                    TotalRoundtripTime += roundtripTime;
                    PingsSucceeded++;
                    UnavailabilityStatistics.Stop(nowTicks);
                    AvailabilityStatistics.Start(nowTicks);
                }
                else
                {
                    PingsFailed++;
                    AvailabilityStatistics.Stop(nowTicks);
                    UnavailabilityStatistics.Start(nowTicks);
                }
            }
            OnPropertyChanged("NetworkPingStatistics");
        }
        #endregion
    }
}
