/*
 * Adds a selectable protocol on top of the receive and transmit statistics, with protocol byte
 * totals, lost protocol bytes, average protocol rates and a protocol statistics object for each
 * direction.
 */
namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IProtocolTranscieverStatistics : IDataTranscieverStatistics
    {
        ProtocolTransferStatistics.ProtocolType Protocol { get; set; }
        long TotalProtocolBytes { get; }
        long LostProtocolBytes { get; }
        double AverageProtocolBytesPerSecond { get; }
        double AverageProtocolBytesPerDay { get; }
        ProtocolTransferStatistics RxProtocolData { get; }
        ProtocolTransferStatistics TxProtocolData { get; }
    }
}
