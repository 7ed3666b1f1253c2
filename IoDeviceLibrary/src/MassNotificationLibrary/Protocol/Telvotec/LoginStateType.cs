/*
 * Sixteen-bit login states, numbered 0 to 5 in declaration order and compared as whole values.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public enum LoginStateType : ushort
    {
        Acquired = 0x0000,
        Searching = 0x0001,
        Registering = 0x0002,
        Re_Registering = 0x0003,
        Online = 0x0004,
        Offline = 0x0005
    }
}
