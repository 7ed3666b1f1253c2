/*
 * Adds an unsolicited-data event, DTR and RTS line control, and raw byte sending to a serial
 * device.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface ISerialStreamListenerInterfaceDevice : ISerialDevice
    {
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
        bool DtrEnable { get; set; }
        bool RtsEnable { get; set; }
        int Send(byte[] dataToSend, int dataLength);
        bool Equals(ISerialStreamListenerInterfaceDevice value);
    }
}
