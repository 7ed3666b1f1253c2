/*
 * Declares a listener port that queues outgoing messages and raises unsolicited-data events.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IListenerPort : IInterfacePort
    {
        event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;
        event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
        double ResponseTimeoutTimerInterval { get; set; }
        /// <summary>
        /// Takes a plain IDeviceMessage, which carries no Response, unlike IControlPort's
        /// AddCommandToTransmitQueue, which takes an IDeviceCommand.
        /// </summary>
        void AddMessageToTransmitQueue(IDeviceMessage deviceCommand);
    }
}
