/*
 * Adds a second pair of direction counters for protocol-level data beside the inherited raw pair.
 * Changes in either protocol direction are relayed as notifications named after that direction.
 * The protocol totals are sums of the two directions. The protocol rate is computed against the
 * inherited raw time.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Raw receive/transmit data plus the protocol-level bytes of each direction; Protocol is
    /// kept on both protocol directions.
    /// </summary>
    [ComVisible(false)]
    public class ProtocolTranscieverStatistics : DataTranscieverStatistics, IProtocolTranscieverStatistics
    {
        public ProtocolTransferStatistics RxProtocolData { get; private set; }
        public ProtocolTransferStatistics TxProtocolData { get; private set; }

        public ProtocolTranscieverStatistics()
        {
            RxProtocolData = new ProtocolTransferStatistics();
            TxProtocolData = new ProtocolTransferStatistics();
            RxProtocolData.PropertyChanged += (sender, e) => OnPropertyChanged("RxProtocolData");
            TxProtocolData.PropertyChanged += (sender, e) => OnPropertyChanged("TxProtocolData");
        }

        public ProtocolTransferStatistics.ProtocolType Protocol
        {
            get { return RxProtocolData.Protocol; }
            // Writes both directions, so they stay equal when set through here; the getter reads
            // only the receive side.
            set
            {
                RxProtocolData.Protocol = value;
                TxProtocolData.Protocol = value;
            }
        }

        public long TotalProtocolBytes { get { return RxProtocolData.TotalBytes + TxProtocolData.TotalBytes; } }
        public long LostProtocolBytes { get { return RxProtocolData.TotalLostBytes + TxProtocolData.TotalLostBytes; } }
        public double AverageProtocolBytesPerSecond
        {
            // Divides by the inherited Time, the larger of the two raw stopwatches, not by any
            // time of the protocol objects.
            get { return DataTransferStatistics.AveragePerSecond(TotalProtocolBytes, Time); }
        }
        public double AverageProtocolBytesPerDay
        {
            get { return AverageProtocolBytesPerSecond * 86400.0; }
        }
    }
}
