/*
 * Joins serial port settings with listener behaviour and consuming received unsolicited data.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IInterfaceSerialListener : IInterfaceSerial, IListenerPort
    {
        void ConsumeUnsolicitedData();
        void ConsumeUnsolicitedData(int bytesProcessed);
    }
}
