/*
 * Extends single-direction transfer statistics with separate receive and transmit statistics
 * objects.
 */
namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IDataTranscieverStatistics : IDataTransferStatistics
    {
        DataTransferStatistics RxData { get; }
        DataTransferStatistics TxData { get; }
    }
}
