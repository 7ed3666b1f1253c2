// Shared listener of the I/O device stand-ins (Modbus TCP, Barionet, Teensy boards): accepts
// clients on 127.0.0.1 at the port given (0 = a free one), reads each client's bytes and hands
// them to the device's protocol, which answers on the same connection.
namespace Stubs.IoDeviceLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    public abstract class TcpDeviceStandIn : IDisposable
    {
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Thread acceptThread;
        private volatile bool running = true;

        protected TcpDeviceStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(acceptLoop) { IsBackground = true, Name = GetType().Name };
            acceptThread.Start();
        }

        /// <summary>The port the stand-in listens on.</summary>
        public int Port { get; private set; }

        /// <summary>The number of clients that connected so far.</summary>
        public int Connections { get; private set; }

        /// <summary>
        /// Takes the bytes received so far on one connection (pending), removes the requests it
        /// handled from it and returns the reply bytes (or null).
        /// </summary>
        protected abstract byte[] Handle(List<byte> pending);

        private void acceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                    Connections++;
                }
                new Thread(() => clientLoop(client)) { IsBackground = true, Name = GetType().Name + " client" }.Start();
            }
        }

        private void clientLoop(TcpClient client)
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                OnConnected(stream);
                while (running)
                {
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0) break;
                    for (int i = 0; i < count; i++) pending.Add(buffer[i]);
                    byte[] reply;
                    lock (this)
                    {
                        reply = Handle(pending);
                    }
                    if (reply != null && reply.Length > 0)
                    {
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>Called once for each new connection, before any byte is read.</summary>
        protected virtual void OnConnected(NetworkStream stream)
        {
        }

        /// <summary>Sends bytes the device raises on its own to every connected client.</summary>
        protected void SendToClients(byte[] data)
        {
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    try
                    {
                        client.GetStream().Write(data, 0, data.Length);
                    }
                    catch (Exception)
                    {
                        // the client went away
                    }
                }
            }
        }

        public virtual void Dispose()
        {
            running = false;
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients) client.Close();
                clients.Clear();
            }
        }
    }
}
