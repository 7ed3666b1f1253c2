using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// The basic interface port class has the basic properties, methods, and events an
    /// application might want in order to communicate with a device using interface ports.
    /// </summary>
    [ComVisible(false)]
    public interface IInterfacePort : IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Base port contract: connect, close, write raw bytes, persist as XML or JSON, and report
        /// data statistics.
        /// </summary>
        event EventHandler<InterfaceTimeoutEventArgs> UnknownTimeout;
        bool Connected { get; }
        /// <summary>
        /// Lets holders check Disposed before touching a port that may already be released.
        /// </summary>
        bool Disposed { get; }
        string Description { get; }
        /// <summary>
        /// The device that owns this port, which is settable so a port can be attached after it is
        /// built.
        /// </summary>
        ICommunicationsDevice Parent { get; set; }
        IVpnTranscieverStatistics DataStats { get; }
        double DataStatsTimerInterval { get; set; }
        /// <summary>
        /// Spacing between writes; the unit is set by the implementation.
        /// </summary>
        int DelayBetweenTransmits { get; set; }
        void Connect();
        void Reconnect();
        /// <summary>
        /// Takes a reason string so a close can be reported with its cause.
        /// </summary>
        void Close(string reason);
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        int InitializeProperties(StringCollection propertiesList, int startIndex);
        /// <summary>
        /// Writes length bytes starting at offset in buffer and returns an int.
        /// </summary>
        int Write(byte[] buffer, int offset, int length);
    }
}
