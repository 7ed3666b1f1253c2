using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Text sent to or received from a terminal.
    /// </summary>
    [ComVisible(false)]
    public class TerminalDataEventArgs : EventArgs
    {
        public string Data { get; private set; }

        public TerminalDataEventArgs(string data)
        {
            Data = data;
        }
    }
}
