using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// The <see cref="ITerminalInterfaceDevice"/> interface defines common methods and 
    /// properties for handling interface devices in a common manner. Interface devices 
    /// commonly exist in equipment as serial ports, telnet ports, and socket ports.
    /// </summary>
    [ComVisible(false)]
    public interface ITerminalInterfaceDevice : ICommunicationsDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raise sent and received text for display in a terminal.
        /// </summary>
        event EventHandler<TerminalDataEventArgs> TerminalDataSent;
        event EventHandler<TerminalDataEventArgs> TerminalDataReceived;
        /// <summary>
        /// Number of retries made after a response timeout before the request is treated as failed.
        /// </summary>
        int ResponseTimeoutRetries { get; set; }
        bool StartupComplete { get; }
        bool DeviceResetInProgress { get; }
        /// <summary>
        /// When true the port reconnects after losing its connection, waiting
        /// ReconnectLostConnectionDelay first; the unit of that delay is set by the implementation.
        /// </summary>
        bool ReconnectLostConnection { get; set; }
        int ReconnectLostConnectionDelay { get; set; }
        IVpnTranscieverStatistics DataStats { get; }
        double DataStatsTimerInterval { get; set; }
        /// <summary>
        /// Sends text typed by the user on to the device.
        /// </summary>
        void WriteTerminalData(string terminalData);
    }
}
