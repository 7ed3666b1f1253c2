using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Trace event ids of the port classes for general configuration and errors. Each id carries
    /// the level of its event, as the ids in Debugging do.
    /// </summary>
    [ComVisible(false)]
    public enum CommonTraceCEC
    {
        ERROR = 2,
        CONFIG = 16
    }

    /// <summary>
    /// Trace event ids of the port classes for the interface itself: settings, connect and close.
    /// </summary>
    [ComVisible(false)]
    public enum InterfaceTraceCEC
    {
        CONNECT = 8,
        SERIAL_CLOSE = 8,
        CONFIG = 16
    }
}
