/*
 * Combines a receive counter and a transmit counter into one view. Every figure is recomputed on
 * each read by adding the two directions, so nothing is cached here. The elapsed time is the
 * larger of the two directions' times. A change in either direction is passed on as a notification
 * named after that direction, and listeners must then re-read the sums.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Receive and transmit statistics; the inherited figures are their sums. A change of either
    /// direction is raised as PropertyChanged ("RxData" or "TxData").
    /// </summary>
    [ComVisible(false)]
    public class DataTranscieverStatistics : IDataTranscieverStatistics, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DataTransferStatistics RxData { get; private set; }
        public DataTransferStatistics TxData { get; private set; }

        public DataTranscieverStatistics()
        {
            RxData = new DataTransferStatistics();
            TxData = new DataTransferStatistics();
            // The handlers ignore which property changed inside the direction object and always
            // report the direction's own property name.
            RxData.PropertyChanged += (sender, e) => OnPropertyChanged("RxData");
            TxData.PropertyChanged += (sender, e) => OnPropertyChanged("TxData");
        }

        /// <summary>
        /// Bytes of the last transfer in either direction.
        /// </summary>
        public int Bytes { get { return RxData.Bytes + TxData.Bytes; } }
        public long TotalBytes { get { return RxData.TotalBytes + TxData.TotalBytes; } }
        public int TotalPackets { get { return RxData.TotalPackets + TxData.TotalPackets; } }
        public int LostBytes { get { return RxData.LostBytes + TxData.LostBytes; } }
        public long TotalLostBytes { get { return RxData.TotalLostBytes + TxData.TotalLostBytes; } }
        public int TotalLostPackets { get { return RxData.TotalLostPackets + TxData.TotalLostPackets; } }
        /// <summary>
        /// Takes the larger time rather than the sum, because both counters are created together in
        /// the constructor and time the same span. Adding them would double it; for example, 10 s
        /// and 10.001 s give 10.001 s.
        /// </summary>
        public long Ticks { get { return Math.Max(RxData.Ticks, TxData.Ticks); } }
        public TimeSpan Time { get { return new TimeSpan(Ticks); } }
        public string TimeString { get { return DataTransferStatistics.FormatTime(Time); } }
        public double AverageBytesPerSecond
        {
            // Summed bytes over the shared time: 3000 received plus 1000 sent over 20 s gives 200
            // bytes/s, and a zero time gives 0.
            get { return DataTransferStatistics.AveragePerSecond(TotalBytes, Time); }
        }
        public double AverageBytesPerDay
        {
            // 86400 is the number of seconds in a day, so 200 bytes/s becomes 17,280,000
            // bytes/day.
            get { return AverageBytesPerSecond * 86400.0; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
