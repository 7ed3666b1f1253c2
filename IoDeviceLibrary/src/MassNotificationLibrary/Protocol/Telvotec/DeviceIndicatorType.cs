/*
 * Selects which unit a diagnostic targets; AllDevices sets the whole low byte, which covers every
 * other member's bit.
 */
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    [Flags]
    public enum DeviceIndicatorType : ushort
    {
        Amplifier1 = 0x0000,
        Amplifier2 = 0x0001,
        Amplifier3 = 0x0002,
        Amplifier4 = 0x0004,
        DataAcquisitionModule = 0x0008,
        BatteryMonitorModule = 0x0010,
        AllDevices = 0x00FF
    }
}
