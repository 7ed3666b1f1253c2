/*
 * Tests for DTMF device classes that connect out over TCP to 127.0.0.1. A loopback listener bound
 * to port 0 gets a port from the OS, and the device connects to that port. The test accepts the
 * peer socket and reads back the bytes written through the device's InterfacePort, looping because
 * one TCP read may return fewer bytes. A further test connects to a port with no listener and
 * expects an exception and the Cannot_Connect state.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CommonLibrary.Devices;
using NAudio.Telvotec.Devices;
using Xunit;

namespace GalteRex.Tests.NAudio
{
    public class DtmfInterfaceTests
    {
        [Fact]
        public void DtmfDeviceCarriesDigitsOverItsInterfaceTo127001()
        {
            // Port 0 asks the OS for any free port; the real number is read from LocalEndpoint
            // once Start has bound the socket.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            DtmfControlInterfaceDevice device = new DtmfControlInterfaceDevice();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // Connect can return before AcceptTcpClient runs because the listener's backlog
                // completes the TCP handshake, so Connected is already checked here.
                device.Connect("127.0.0.1", port);
                Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);

                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    // With a 3000 ms receive timeout, Read throws instead of blocking forever if
                    // the written digits never arrive.
                    peer.ReceiveTimeout = 3000;
                    byte[] digits = Encoding.ASCII.GetBytes("123*#");
                    // Write returns the number of bytes it sent, which must be all five.
                    Assert.Equal(digits.Length, device.InterfacePort.Write(digits, 0, digits.Length));

                    byte[] received = new byte[digits.Length];
                    int total = 0;
                    NetworkStream stream = peer.GetStream();
                    // A NetworkStream read may return only part of the data, so reads continue at
                    // the offset total until the buffer is full. A read of 0 means the peer
                    // closed; the loop then stops, and the string check fails on the shorter text.
                    while (total < received.Length)
                    {
                        int read = stream.Read(received, total, received.Length - total);
                        if (read <= 0) break;
                        total += read;
                    }
                    Assert.Equal("123*#", Encoding.ASCII.GetString(received, 0, total));

                    // a second connect while connected is refused
                    Assert.Throws<InvalidOperationException>(() => device.Connect("127.0.0.1", port));
                }
            }
            finally
            {
                // The finally block disposes the device and stops the listener even when an
                // assertion has failed, so the socket and the port are released.
                device.Dispose();
                listener.Stop();
            }
        }

        [Fact]
        public void DtmfDeviceThatCannotConnectSaysSo()
        {
            // The test relies on nothing listening on this port, so the connection attempt is
            // refused.
            int port = global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreePort();
            DtmfControlInterfaceDevice device = new DtmfControlInterfaceDevice();
            try
            {
                // ThrowsAny accepts any exception type, including derived ones. Only the state
                // left afterwards, Cannot_Connect, is pinned down exactly.
                Assert.ThrowsAny<Exception>(() => device.Connect("127.0.0.1", port));
                Assert.Equal(ConnectionStateType.Cannot_Connect, device.ConnectionState);
            }
            finally
            {
                device.Dispose();
            }
        }

        [Fact]
        public void MassNotificationDtmfDeviceConnectsItsDtmfChannelOn127001()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // This second device type is expected to behave like the plain DTMF device: it is
            // Connected right after Connect, and its writes reach the peer unchanged.
            global::MassNotificationLibrary.Devices.TelvotecMassNotificationDtmfDevice device = new global::MassNotificationLibrary.Devices.TelvotecMassNotificationDtmfDevice();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                device.Connect("127.0.0.1", port);
                Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    byte[] digits = Encoding.ASCII.GetBytes("911");
                    Assert.Equal(digits.Length, device.InterfacePort.Write(digits, 0, digits.Length));
                    byte[] received = new byte[3];
                    int total = 0;
                    // Here the timeout is set after the write, but still before the first Read,
                    // which is the only call it affects.
                    peer.ReceiveTimeout = 3000;
                    while (total < 3)
                    {
                        int read = peer.GetStream().Read(received, total, 3 - total);
                        if (read <= 0) break;
                        total += read;
                    }
                    Assert.Equal("911", Encoding.ASCII.GetString(received, 0, total));
                }
            }
            finally
            {
                device.Dispose();
                listener.Stop();
            }
        }
    }
}
