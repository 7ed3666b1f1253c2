using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.Automation
{
    /// <summary>
    /// A line to write to the event log.
    /// </summary>
    [ComVisible(false)]
    public class WriteEventLogLineEventArgs : EventArgs
    {
        public string Line { get; private set; }

        public WriteEventLogLineEventArgs(string line)
        {
            Line = line;
        }
    }
}
