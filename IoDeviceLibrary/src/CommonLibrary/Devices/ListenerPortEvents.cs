using System;

using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// The events a device follows on a listener port (IListenerPort): the unsolicited bytes that
    /// arrive and the messages sent. Ports that are no listener are left alone.
    /// </summary>
    internal static class ListenerPortEvents
    {
        internal static void Subscribe(IInterfacePort port, EventHandler<UnsolicitedDataReceivedEventArgs> unsolicitedDataReceived, EventHandler<DeviceMessageEventArgs> deviceMessageSent)
        {
            IListenerPort listenerPort = port as IListenerPort;
            if (listenerPort != null)
            {
                listenerPort.UnsolicitedDataReceived += unsolicitedDataReceived;
                listenerPort.DeviceMessageSent += deviceMessageSent;
            }
        }

        internal static void Unsubscribe(IInterfacePort port, EventHandler<UnsolicitedDataReceivedEventArgs> unsolicitedDataReceived, EventHandler<DeviceMessageEventArgs> deviceMessageSent)
        {
            IListenerPort listenerPort = port as IListenerPort;
            if (listenerPort != null)
            {
                listenerPort.UnsolicitedDataReceived -= unsolicitedDataReceived;
                listenerPort.DeviceMessageSent -= deviceMessageSent;
            }
        }
    }
}
