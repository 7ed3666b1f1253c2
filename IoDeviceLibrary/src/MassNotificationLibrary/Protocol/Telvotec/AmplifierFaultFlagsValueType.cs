/*
 * Sixteen-bit amplifier fault bits, one per member, so several faults combine in one value; for
 * example, 0x0140 is TemperatureFault with DriverAOpen. Bits 14 and 15 are reserved, and none (0)
 * means no fault.
 */
using System;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    [Flags]
    public enum AmplifierFaultFlagsValueType : ushort
    {
        none = 0x0000,
        AmplifierErrorSignal = 0x0001,
        CommErrorD2Backplane = 0x0002,
        CannotPowerOffAmplifier = 0x0004,
        IncorrectFirwmareSignature = 0x0008,
        VoltageLevelError = 0x0010,
        CurrentLevelError = 0x0020,
        TemperatureFault = 0x0040,
        AmplifierClippingSignal = 0x0080,
        DriverAOpen = 0x0100,
        DriverBOpen = 0x0200,
        DriverAShort = 0x0400,
        DriverBShort = 0x0800,
        AmplifierOverload = 0x1000,
        MissingConfig = 0x2000,
        Reserved14 = 0x4000,
        Reserved15 = 0x8000
    }
}
