using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// A port timed out (e.g. no response to a command); Exception tells what timed out.
    /// </summary>
    [ComVisible(false)]
    public class InterfaceTimeoutEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public InterfaceTimeoutEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
