/*
 * Teensy log levels numbered 0 to 7 by position, so INFO is 5 and DEBUG is 7.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    internal enum TeensyLogLevelParameterType
    {
        TEENSY_LOG_LEVEL_ZERO,
        TEENSY_LOG_LEVEL_ONE,
        TEENSY_LOG_LEVEL_TWO,
        TEENSY_LOG_LEVEL_THREE,
        TEENSY_LOG_LEVEL_FOUR,
        TEENSY_LOG_LEVEL_INFO,
        TEENSY_LOG_LEVEL_SIX,
        TEENSY_LOG_LEVEL_DEBUG
    }
}
