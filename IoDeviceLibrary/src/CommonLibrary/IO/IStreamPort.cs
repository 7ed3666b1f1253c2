/*
 * Declares an interface port that reports received unsolicited data.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IStreamPort : IInterfacePort
    {
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
    }
}
