/*
 * Thirty-two-bit fault summary in which each member is one bit. Amplifiers 1 to 4 use bits 0 to 3,
 * but amplifiers 5 to 10 use bits 11 to 16, after the host, module, power, satellite and watchdog
 * bits, so no single offset maps an amplifier number to its bit. For example, 0x00000801 means
 * amplifiers 1 and 5 are faulted; bits 7 and 18 to 31 are reserved.
 */
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    [Flags]
    public enum DeviceFaultsValueType : uint
    {
        No_Faults = 0x00000000,
        Amplifier_1_Faulted = 0x00000001,
        Amplifier_2_Faulted = 0x00000002,
        Amplifier_3_Faulted = 0x00000004,
        Amplifier_4_Faulted = 0x00000008,
        Host_Communications_Device_Faulted = 0x00000010,
        Data_Acquisition_Module_Faulted = 0x00000020,
        Temperature_Sensor_Faulted = 0x00000040,
        Reserved08 = 0x00000080,
        Power_Module_Faulted = 0x00000100,
        Satellite_Terminal_Faulted = 0x00000200,
        Watchdog = 0x00000400,
        Amplifier_5_Faulted = 0x00000800,
        Amplifier_6_Faulted = 0x00001000,
        Amplifier_7_Faulted = 0x00002000,
        Amplifier_8_Faulted = 0x00004000,
        Amplifier_9_Faulted = 0x00008000,
        Amplifier_10_Faulted = 0x00010000,   
        Audio_Output_Hardware_Faulted = 0x00020000,
        Reserved18 = 0x00040000,
        Reserved19 = 0x00080000,
        Reserved20 = 0x00100000,
        Reserved21 = 0x00200000,
        Reserved22 = 0x00400000,
        Reserved23 = 0x00800000,
        Reserved24 = 0x01000000,
        Reserved25 = 0x02000000,
        Reserved26 = 0x04000000,
        Reserved27 = 0x08000000,
        Reserved28 = 0x10000000,
        Reserved29 = 0x20000000,
        Reserved30 = 0x40000000,
        Reserved31 = 0x80000000
    }
}
