/*
 * Internal alarm selectors: 0 to 8 name amp, temperature and VIN alarms; 9 is ALL.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    internal enum ApbAlarmParameterType
    {
        AMP_FAULT = 0,
        AMP_CLIP = 1,
        TEMP_WARNING = 2,
        TEMP_ALARM = 3,
        TEMP_DELTA = 4,
        VIN_10 = 5,
        VIN_20 = 6,
        VIN_60 = 7,
        VIN_DELTA = 8,
        ALL = 9
    }
}
