/*
 * Power-management peripheral codes, explicitly numbered 0 (motor) to 4 (second fan).
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Pmb
{
    internal enum PowerManagementPeripheralType
    {
        PMPT_MOTOR =		0,
        PMPT_SCHUB =		1,
        PMPT_EXTPOWER =		2,
        PMPT_FAN1 =			3,
        PMPT_FAN2=			4
    }
}
