/*
 * Adds VPN byte totals, lost VPN bytes, average VPN rates and a statistics object for each
 * direction, reusing the protocol statistics type for both directions.
 */
namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IVpnTranscieverStatistics : IProtocolTranscieverStatistics
    {
        long TotalVpnBytes { get; }
        long LostVpnBytes { get; }
        double AverageVpnBytesPerSecond { get; }
        double AverageVpnBytesPerDay { get; }
        ProtocolTransferStatistics RxVpnData { get; }
        ProtocolTransferStatistics TxVpnData { get; }
    }
}
