/*
 * Extends the protocol transceiver statistics with two separate VPN counters, one per direction,
 * and sums them into totals and averages. Each counter's PropertyChanged is forwarded as a change
 * named RxVpnData or TxVpnData, so a listener on this object hears about VPN updates without
 * subscribing to the counters.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Protocol transceiver statistics plus the VPN bytes of each direction.
    /// </summary>
    [ComVisible(false)]
    public class VpnTranscieverStatistics : ProtocolTranscieverStatistics, IVpnTranscieverStatistics
    {
        public ProtocolTransferStatistics RxVpnData { get; private set; }
        public ProtocolTransferStatistics TxVpnData { get; private set; }

        public VpnTranscieverStatistics()
        {
            RxVpnData = new ProtocolTransferStatistics();
            TxVpnData = new ProtocolTransferStatistics();
            RxVpnData.PropertyChanged += (sender, e) => OnPropertyChanged("RxVpnData");
            TxVpnData.PropertyChanged += (sender, e) => OnPropertyChanged("TxVpnData");
        }

        public long TotalVpnBytes { get { return RxVpnData.TotalBytes + TxVpnData.TotalBytes; } }
        public long LostVpnBytes { get { return RxVpnData.TotalLostBytes + TxVpnData.TotalLostBytes; } }
        public double AverageVpnBytesPerSecond
        {
            get { return DataTransferStatistics.AveragePerSecond(TotalVpnBytes, Time); }
        }
        public double AverageVpnBytesPerDay
        {
            // A day has 86400 seconds; for example, 10 bytes per second averages 864,000 bytes per
            // day.
            get { return AverageVpnBytesPerSecond * 86400.0; }
        }
    }
}
