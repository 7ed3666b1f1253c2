using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GalteRex.Tests.IoDeviceLibrary
{
    /// <summary>
    /// A device peer on 127.0.0.1 for one test: it takes one connection, on its own thread, and
    /// hands the stream to Serve, which answers as the device would until the connection ends.
    /// A derived peer calls Start once its own fields are set.
    /// </summary>
    internal abstract class ScriptedPeer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private Thread thread;
        private TcpClient client;

        protected void Start()
        {
            listener.Start();
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>Reads the device's requests from stream and writes the answers back.</summary>
        protected abstract void Serve(NetworkStream stream);

        private void serve()
        {
            try
            {
                client = listener.AcceptTcpClient();
                Serve(client.GetStream());
            }
            catch (Exception)
            {
                // the device closed the connection, or the test stopped the peer
            }
        }

        public void Dispose()
        {
            listener.Stop();
            if (client != null) client.Close();
            thread.Join(2000);
        }
    }
}
