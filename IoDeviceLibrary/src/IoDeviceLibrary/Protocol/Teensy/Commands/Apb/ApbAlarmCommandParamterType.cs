/*
 * Internal codes for an alarm command: 0 shows, 1 clears.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    internal enum ApbAlarmCommandParamterType
    {
        ALARM_SHOW = 0,
        ALARM_CLEAR = 1
    }
}
