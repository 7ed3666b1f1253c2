/*
 * Adds an unsolicited-data event to the streaming network interface device.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkStreamListenerInterfaceDevice : INetworkStreamInterfaceDevice
    {
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
    }
}
