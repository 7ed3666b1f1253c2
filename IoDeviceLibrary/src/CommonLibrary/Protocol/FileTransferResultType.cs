/*
 * Names the outcomes of a file transfer, Null being 0.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    [ComVisible(false)]
    public enum FileTransferResultType
    {
        Null,
        Success,
        File_transfer_failure,
        File_not_found_failure,
        Login_failure,
        Connect_failure,
        Telnet_failure,
        Reconnect_failure,
        Unknown_failure,
    }
}
