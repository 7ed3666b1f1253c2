/*
 * Declares a serial device whose port settings use the System.IO.Ports Handshake, Parity and
 * StopBits types, with a connect overload taking port name and baud rate.
 */
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface ISerialDevice : ICommunicationsDevice, IXmlSerializable, System.IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        int BaudRate { get; set; }
        int ConnectTimeout { get; set; }
        int DataBits { get; set; }
        Handshake Handshake { get; set; }
        Parity Parity { get; set; }
        string PortName { get; set; }
        StopBits StopBits { get; set; }
        void Connect(string portName, int baudRate);
    }
}
