/*
 * Declares a serial interface port with the usual SerialPort settings and the SerialPort error and
 * pin-change event delegate types.
 */
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IInterfaceSerial : IInterfacePort
    {
        event SerialErrorReceivedEventHandler ErrorReceived;
        event SerialPinChangedEventHandler PinChanged;
        int BaudRate { get; set; }
        int ConnectTimeout { get; set; }
        int DataBits { get; set; }
        Handshake Handshake { get; set; }
        Parity Parity { get; set; }
        string PortName { get; set; }
        StopBits StopBits { get; set; }
        bool DtrEnable { get; set; }
        bool RtsEnable { get; set; }
        void Connect(string portName, int baudRate);
    }
}
