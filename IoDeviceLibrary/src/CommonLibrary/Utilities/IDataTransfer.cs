/*
 * Defines byte and packet counters; the byte totals are typed long, so they can go past
 * int.MaxValue (2,147,483,647).
 */
namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IDataTransfer
    {
        int Bytes { get; }
        long TotalBytes { get; }
        int TotalPackets { get; }
        int LostBytes { get; }
        long TotalLostBytes { get; }
        int TotalLostPackets { get; }
    }
}
