/*
 * Eight status bits filling one byte; for example, 0x05 means audio active and repeating, and none
 * (0) means no bit is set.
 */
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    [Flags]
    public enum StatusFlagsValueType : byte
    {
        none = 0x00,
        Audio_Active = 0x01,
        Muted = 0x02,
        Repeating = 0x04,
        Diagnostics_Active = 0x08,
        DIO_Alerts = 0x10,
        Amplifiers_On = 0x20,
        Fans_On = 0x40,
        Batteries_Charging = 0x80
    }
}
