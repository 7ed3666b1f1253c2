using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// The <see cref="INetworkStreamControlDevice"/> interface defines common methods and
    /// properties for handling network connected streaming camera and streaming video 
    /// processor devices in a common manner. Streaming video devices commonly use 
    /// TCP/IP for control.
    /// </summary>
    [ComVisible(false)]
    public interface INetworkStreamControlDevice : INetworkControlDevice, INetworkSocketDevice, IControlStatistics
    {
        /// <summary>
        /// Stream addresses exposed read-only so callers cannot change them; use
        /// UpdateStreamSourceList instead.
        /// </summary>
        ReadOnlyCollection<string> StreamSources { get; }
        /// <summary>
        /// Upper bound on StreamSources; UpdateStreamSourceList takes exactly three URLs.
        /// </summary>
        int MaximumStreamSourceCount { get; }
        /// <summary>
        /// Replaces the source list in one call; empty or null arguments are handled by the
        /// implementation.
        /// </summary>
        void UpdateStreamSourceList(string url1, string url2, string url3);
    }
}
