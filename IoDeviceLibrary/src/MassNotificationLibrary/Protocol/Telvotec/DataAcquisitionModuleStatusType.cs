/*
 * Byte status codes that are compared as whole values, since the enum is not a flag set.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public enum DataAcquisitionModuleStatusType : byte
    {
        Inactive = 0x00,
        Active = 0x01,
        Faulted = 0x03,
        Diagnostics_Active = 0x05
    }
}
