/*
 * Async SNMP callbacks: an internal raw-buffer callback and a public packet-level one, plus the
 * protocol version codes.
 */
using System.Net;
using System.Runtime.InteropServices;

namespace SnmpSharpNet
{
    internal delegate void SnmpAsyncCallback(AsyncRequestResult status, IPEndPoint peer, byte[] buffer, int length);

    [ComVisible(false)]
    public delegate void SnmpAsyncResponse(AsyncRequestResult result, SnmpPacket packet);

    [ComVisible(false)]
    public enum SnmpVersion
    {
        Ver1 = 0x0,
        Ver2 = 0x1,
        Ver3 = 0x3
    }
}
