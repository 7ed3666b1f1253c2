/*
 * Internal peripheral power selectors numbered from 0, unlike MpbPeripheralType, which starts at
 * 1.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Mpb
{
    internal enum PeripheralParameterType
    {
        POWER_APB1 = 0,
        POWER_APB2,
        POWER_MAXA,
        POWER_DAZZ,
        POWER_CAM,
        POWER_EXTPWER,
        POWER_FAN,
        POWER_HEAT,
        POWER_FIND,
        POWER_K300
    }
}
