using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Reads an open serial port on its own thread and hands each block of bytes on. A thread is
    /// used rather than SerialPort.DataReceived, which Mono does not raise.
    /// </summary>
    internal sealed class SerialPortReader
    {
        private const string className = "SerialPortReader";
        private const int READ_BUFFER_SIZE = 4096;

        private readonly SerialPort serialPort;
        private readonly Action<byte[], int> received;
        private readonly Thread thread;
        private volatile bool running;

        public SerialPortReader(SerialPort serialPort, Action<byte[], int> received)
        {
            this.serialPort = serialPort;
            this.received = received;
            running = true;
            thread = new Thread(readLoop);
            thread.IsBackground = true;
            thread.Name = className + " " + serialPort.PortName;
            thread.Start();
        }

        /// <summary>Ends the loop; the blocked read returns when the port closes.</summary>
        public void Stop()
        {
            running = false;
        }

        private void readLoop()
        {
            byte[] buffer = new byte[READ_BUFFER_SIZE];
            while (running && serialPort.IsOpen)
            {
                int count;
                try
                {
                    count = serialPort.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    if (running)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::readLoop: " + ex.Message);
                    }
                    return;
                }
                if (running && (count > 0))
                {
                    received(buffer, count);
                }
            }
        }
    }
}
