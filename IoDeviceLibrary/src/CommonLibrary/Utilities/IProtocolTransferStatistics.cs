/*
 * Tags single-direction transfer statistics with a settable protocol type.
 */
namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IProtocolTransferStatistics : IDataTransferStatistics
    {
        ProtocolTransferStatistics.ProtocolType Protocol { get; set; }
    }
}
