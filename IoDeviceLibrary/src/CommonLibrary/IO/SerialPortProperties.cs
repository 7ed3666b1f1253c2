using System;
using System.IO.Ports;

namespace CommonLibrary.IO
{
    /// <summary>
    /// The line settings of a serial port, kept together so a device's port can be saved in and
    /// restored from settings. The defaults are those of a new System.IO.Ports.SerialPort.
    /// </summary>
    [Serializable]
    public class SerialPortProperties
    {
        public string PortName { get; set; } = "COM1";
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        public Handshake FlowControl { get; set; } = Handshake.None;
        public StopBits StopBits { get; set; } = StopBits.One;
        public Parity Parity { get; set; } = Parity.None;
    }
}
