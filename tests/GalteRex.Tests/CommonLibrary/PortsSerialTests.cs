using System;
using System.IO;
using System.IO.Ports;
using CommonLibrary.IO;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The serial ports without a serial device: settings, the open failure on a missing port and
    /// the checks before opening.
    /// </summary>
    public class PortsSerialTests
    {
        private const string MissingPort = "/dev/ttyGalteRexMissing0";

        [Fact]
        public void OpeningAMissingPortFailsAndLeavesThePortClosed()
        {
            using (InterfaceSerialControl port = new InterfaceSerialControl())
            {
                Exception ex = Record.Exception(() => port.Connect(MissingPort, 19200));
                Assert.True(ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException, ex?.ToString());
                Assert.False(port.Connected);
                Assert.Equal(MissingPort, port.PortName);
                Assert.Equal(19200, port.BaudRate);
                // Commands are refused while the port is closed.
                Assert.Throws<IOException>(() => port.AddCommandToTransmitQueue(new global::CommonLibrary.Protocol.DeviceCommand("X", false)));
                // A write on a closed port reports nothing written instead of throwing.
                Assert.Equal(0, port.Write(new byte[] { 1, 2 }, 0, 2));
            }
        }

        [Fact]
        public void ConnectChecksNameAndBaudRateAndDisposal()
        {
            InterfaceSerialListener port = new InterfaceSerialListener();
            Assert.Throws<ArgumentNullException>(() => port.Connect("", 9600));
            Assert.Throws<ArgumentOutOfRangeException>(() => port.Connect(MissingPort, 0));
            port.Dispose();
            Assert.True(port.Disposed);
            Assert.Throws<ObjectDisposedException>(() => port.Connect());
        }
    }
}
