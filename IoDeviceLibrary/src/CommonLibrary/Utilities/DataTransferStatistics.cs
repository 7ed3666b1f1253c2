using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Counts the transfers of one direction. Setting Bytes records one transfer (it adds to
    /// TotalBytes and counts a packet); setting LostBytes records one lost packet. The averages are
    /// taken over the time since the statistics were created.
    /// </summary>
    [ComVisible(false)]
    public class DataTransferStatistics : IDataTransferStatistics, INotifyPropertyChanged
    {
        #region Private data
        private readonly object statisticsLock = new object();
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private int bytes;
        private long totalBytes;
        private int totalPackets;
        private int lostBytes;
        private long totalLostBytes;
        private int totalLostPackets;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public properties
        /// <summary>
        /// Bytes of the last transfer; setting it records a transfer.
        /// </summary>
        public int Bytes
        {
            get { return bytes; }
            set
            {
                lock (statisticsLock)
                {
                    bytes = value;
                    totalBytes += value;
                    totalPackets++;
                }
                OnPropertyChanged("Bytes");
            }
        }
        public long TotalBytes { get { return totalBytes; } }
        public int TotalPackets { get { return totalPackets; } }

        /// <summary>
        /// Bytes of the last lost packet; setting it records a lost packet.
        /// </summary>
        public int LostBytes
        {
            get { return lostBytes; }
            set
            {
                lock (statisticsLock)
                {
                    lostBytes = value;
                    totalLostBytes += value;
                    totalLostPackets++;
                }
                OnPropertyChanged("LostBytes");
            }
        }
        public long TotalLostBytes { get { return totalLostBytes; } }
        public int TotalLostPackets { get { return totalLostPackets; } }

        public long Ticks { get { return stopwatch.Elapsed.Ticks; } }
        public TimeSpan Time { get { return new TimeSpan(Ticks); } }
        public string TimeString { get { return FormatTime(Time); } }

        public double AverageBytesPerSecond
        {
            get { return AveragePerSecond(TotalBytes, Time); }
        }
        public double AverageBytesPerDay
        {
            get { return AverageBytesPerSecond * 86400.0; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Takes over totals counted elsewhere (e.g. received from a device).
        /// </summary>
        internal void SetTotals(long totalBytes, int totalPackets, long totalLostBytes, int totalLostPackets)
        {
            lock (statisticsLock)
            {
                this.totalBytes = totalBytes;
                this.totalPackets = totalPackets;
                this.totalLostBytes = totalLostBytes;
                this.totalLostPackets = totalLostPackets;
            }
        }

        /// <summary>
        /// Time as days.hours:minutes:seconds.
        /// </summary>
        public static string FormatTime(TimeSpan time)
        {
            return time.ToString(@"d\.hh\:mm\:ss");
        }

        /// <summary>
        /// count per second of time; 0 when no time has passed.
        /// </summary>
        public static double AveragePerSecond(long count, TimeSpan time)
        {
            return (time.TotalSeconds > 0.0) ? (count / time.TotalSeconds) : 0.0;
        }
        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
