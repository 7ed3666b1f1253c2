using System;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// The basic Control port interface, including all properties, methods, and events an
    /// application might require in order to communicate with a device using interface ports.
    /// </summary>
    [ComVisible(false)]
    public interface IControlPort : IInterfacePort
    {
        /// <summary>
        /// Adds a queued command-and-response layer on top of the basic port.
        /// </summary>
        event EventHandler<DeviceMessageEventArgs> DeviceMessageReceived;
        event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;
        event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        /// <summary>
        /// Raised when the queue drains, which is the point at which the next batch of commands can
        /// be queued.
        /// </summary>
        event EventHandler TransmitQueueEmpty;
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
        /// <summary>
        /// Raised when a command is sent again after a response timeout, within
        /// ResponseTimeoutRetries.
        /// </summary>
        event EventHandler<DeviceMessageEventArgs> ResendCommand;
        double ResponseTimeoutTimerInterval { get; set; }
        int ResponseTimeoutRetries { get; set; }
        /// <summary>
        /// Read-only count of response timeouts; ResetConnectionStatistics is the member that
        /// clears such counters.
        /// </summary>
        int ResponseTimeoutCount { get; }
        /// <summary>
        /// When true a command already in the queue is not queued a second time.
        /// </summary>
        bool DiscardDuplicateCommands { get; set; }
        int TransmitQueueCount { get; }
        void AddCommandToTransmitQueue(IDeviceCommand deviceCommand);
        /// <summary>
        /// ClearTransmitBuffer, ClearTransmitQueue and ClearReceiveBuffer empty separate stores;
        /// clearing one leaves the others as they were.
        /// </summary>
        void ClearTransmitBuffer();
        void ClearTransmitQueue();
        void ClearReceiveBuffer();
        void ResetConnectionStatistics();
    }
}
