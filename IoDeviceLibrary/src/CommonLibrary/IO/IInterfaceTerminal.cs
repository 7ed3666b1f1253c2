/*
 * Declares a terminal interface port that writes lines, strings or bytes and reports sent and
 * received terminal data.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IInterfaceTerminal : IInterfacePort
    {
        event EventHandler<TerminalDataEventArgs> TerminalDataSent;
        event EventHandler<TerminalDataEventArgs> TerminalDataReceived;
        event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        double ResponseTimeoutTimerInterval { get; set; }
        int ResponseTimeoutRetries { get; set; }
        void WriteLine(string data);
        void Write(string data);
        void WriteByte(byte value);
    }
}
