using System;
using System.Net;
using System.Runtime.InteropServices;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Device discovery could not use its local port (e.g. another program holds it).
    /// </summary>
    [ComVisible(false)]
    public class DiscoveryPortAccessErrorEventArgs : EventArgs
    {
        public IPEndPoint LocalEndpoint { get; private set; }

        public DiscoveryPortAccessErrorEventArgs(IPEndPoint localEndpoint)
        {
            LocalEndpoint = localEndpoint;
        }
    }
}
