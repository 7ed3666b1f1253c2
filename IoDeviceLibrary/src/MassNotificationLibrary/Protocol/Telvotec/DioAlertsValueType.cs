/*
 * Eight digital input alert bits that fill the byte; for example, 0x11 means door open with alarm
 * switch 1 active. Bit 6 is reserved.
 */
using CommonLibrary.BaseTypes;
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    [Flags]
    public enum DioAlertsValueType : byte
    {
        Door_Open = 0x01,
        MP3_Player_On = 0x02,
        Fan_1_Rotor_Locked = 0x04,
        Fan_2_Rotor_Locked = 0x08,
        Alarm_Switch_1 = 0x10,
        Alarm_Switch_2 = 0x20,
        Reserved6 = 0x40,
        Charger_Disabled = 0x80
    }
}
