using System;
using System.Runtime.InteropServices;

using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device that sends raw data and reports the data that arrives from it.
    /// </summary>
    [ComVisible(false)]
    public interface IStreamInterfaceDevice : ICommunicationsDevice
    {
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
        int Send(byte[] dataToSend, int dataLength);
    }
}
