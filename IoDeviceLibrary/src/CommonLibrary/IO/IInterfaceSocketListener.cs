using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// A socket port that receives unsolicited data, which the caller must then consume.
    /// </summary>
    [ComVisible(false)]
    public interface IInterfaceSocketListener : IInterfaceSocket, IListenerPort
    {
        new int DelayBetweenTransmits { get; set; }
        void ConsumeUnsolicitedData();
        void ConsumeUnsolicitedData(int bytesProcessed);
    }
}
