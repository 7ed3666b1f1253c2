/*
 * Declares a telnet-style network device that logs in, writes and reads text or bytes, reboots,
 * and raises a communication-timeout event.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkTelnetDevice : INetworkDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        event EventHandler<DeviceCommunicationTimeoutEventArgs> CommunicationTimeout;

        /// <summary>
        /// Read-only here, unlike StatusTimerInterval below, which callers may set.
        /// </summary>
        double DeviceResetTimerInterval { get; }
        AddressConfigurationType DhcpConfiguration { get; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
        double StatusTimerInterval { get; set; }

        string Login(string Username, string Password);
        void WriteLine(string data);
        void Write(string data);
        void Write(byte[] buffer);
        void WriteByte(byte value);
        string Read();
        int ReadByte();
        void Reboot();
    }
}
