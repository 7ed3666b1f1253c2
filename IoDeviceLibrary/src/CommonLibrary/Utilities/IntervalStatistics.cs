using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Times a series of intervals (e.g. of availability): Count intervals started, the total
    /// Time of all of them (a running interval counts up to now), the current or last interval,
    /// and the longest and shortest finished interval. Ticks are DateTime ticks. A caller starts
    /// an interval by counting it and setting StartTicks before Start (see Start(long)).
    /// </summary>
    [ComVisible(false)]
    public class IntervalStatistics
    {
        #region Private data
        private readonly object statisticsLock = new object();
        private long totalTicks;
        private long intervalTicks;
        private long maxIntervalTicks;
        private long minIntervalTicks;
        private int finishedCount;
        #endregion

        #region Construction
        public IntervalStatistics()
        {
            Reset();
        }

        /// <summary>
        /// Statistics of intervals timed elsewhere (in whole seconds); none is running.
        /// </summary>
        public IntervalStatistics(int intervalCount, int totalSeconds, int currentIntervalSeconds, int maxIntervalSeconds, int minIntervalSeconds)
        {
            Count = intervalCount;
            finishedCount = intervalCount;
            totalTicks = TimeSpan.FromSeconds(totalSeconds).Ticks;
            intervalTicks = TimeSpan.FromSeconds(currentIntervalSeconds).Ticks;
            maxIntervalTicks = TimeSpan.FromSeconds(maxIntervalSeconds).Ticks;
            minIntervalTicks = TimeSpan.FromSeconds(minIntervalSeconds).Ticks;
            IsRunning = false;
        }

        /// <summary>
        /// A copy of the statistics as they are now.
        /// </summary>
        public IntervalStatistics(IntervalStatistics statistics)
        {
            if (statistics == null)
            {
                throw new ArgumentNullException("statistics");
            }
            lock (statistics.statisticsLock)
            {
                Count = statistics.Count;
                StartTicks = statistics.StartTicks;
                IsRunning = statistics.IsRunning;
                totalTicks = statistics.totalTicks;
                intervalTicks = statistics.intervalTicks;
                maxIntervalTicks = statistics.maxIntervalTicks;
                minIntervalTicks = statistics.minIntervalTicks;
                finishedCount = statistics.finishedCount;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Number of intervals started.
        /// </summary>
        public int Count { get; protected set; }
        /// <summary>
        /// Start of the current (or last) interval.
        /// </summary>
        public long StartTicks { get; protected set; }
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// The running interval up to now, or else the last finished one.
        /// </summary>
        public TimeSpan IntervalTime
        {
            get
            {
                lock (statisticsLock)
                {
                    return new TimeSpan(IsRunning ? runningTicks() : intervalTicks);
                }
            }
        }
        /// <summary>
        /// All intervals together, the running one up to now.
        /// </summary>
        public TimeSpan Time
        {
            get
            {
                lock (statisticsLock)
                {
                    return new TimeSpan(totalTicks + (IsRunning ? runningTicks() : 0));
                }
            }
        }
        public TimeSpan MaxIntervalTime { get { return new TimeSpan(maxIntervalTicks); } }
        public TimeSpan MinIntervalTime { get { return new TimeSpan(minIntervalTicks); } }
        /// <summary>
        /// Time divided by Count (zero without intervals).
        /// </summary>
        public TimeSpan AverageIntervalTime
        {
            get
            {
                int count = Count;
                return (count > 0) ? new TimeSpan(Time.Ticks / count) : TimeSpan.Zero;
            }
        }

        public string IntervalTimeString { get { return DataTransferStatistics.FormatTime(IntervalTime); } }
        public string TimeString { get { return DataTransferStatistics.FormatTime(Time); } }
        public string MaxIntervalTimeString { get { return DataTransferStatistics.FormatTime(MaxIntervalTime); } }
        public string MinIntervalTimeString { get { return DataTransferStatistics.FormatTime(MinIntervalTime); } }
        public string AverageIntervalTimeString { get { return DataTransferStatistics.FormatTime(AverageIntervalTime); } }
        #endregion

        #region Public methods
        /// <summary>
        /// Marks the interval that starts at StartTicks as running.
        /// </summary>
        public virtual void Start()
        {
            IsRunning = true;
        }

        /// <summary>
        /// Counts a new interval starting at startTicks, unless one is running.
        /// </summary>
        public virtual void Start(long startTicks)
        {
            lock (statisticsLock)
            {
                if (IsRunning)
                {
                    return;
                }
                Count++;
                StartTicks = startTicks;
                Start();
            }
        }

        /// <summary>
        /// Ends the running interval at stopTicks and adds it to the totals; nothing when none runs.
        /// </summary>
        public virtual void Stop(long stopTicks)
        {
            lock (statisticsLock)
            {
                if (!IsRunning)
                {
                    return;
                }
                long interval = Math.Max(0, stopTicks - StartTicks);
                intervalTicks = interval;
                totalTicks += interval;
                maxIntervalTicks = (finishedCount == 0) ? interval : Math.Max(maxIntervalTicks, interval);
                minIntervalTicks = (finishedCount == 0) ? interval : Math.Min(minIntervalTicks, interval);
                finishedCount++;
                IsRunning = false;
            }
        }

        public virtual void Reset()
        {
            lock (statisticsLock)
            {
                Count = 0;
                StartTicks = 0;
                IsRunning = false;
                totalTicks = 0;
                intervalTicks = 0;
                maxIntervalTicks = 0;
                minIntervalTicks = 0;
                finishedCount = 0;
            }
        }

        /// <summary>
        /// Count,Time,IntervalTime,MaxIntervalTime,MinIntervalTime.
        /// </summary>
        public override string ToString()
        {
            return Count.ToString() + "," + TimeString + "," + IntervalTimeString + ","
                + MaxIntervalTimeString + "," + MinIntervalTimeString;
        }
        #endregion

        private long runningTicks()
        {
            return Math.Max(0, DateTime.Now.Ticks - StartTicks);
        }
    }
}
