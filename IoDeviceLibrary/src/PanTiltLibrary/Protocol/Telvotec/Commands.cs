using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command codes of the Telvotec pan-tilt protocol that the responses name; each value equals
    /// the COMMAND constant of the matching command class.
    /// </summary>
    [ComVisible(false)]
    public enum Commands : byte
    {
        JOG = JogCommand.COMMAND,
        MOVE_TO_COORDINATES = MoveToCoordinatesCommand.COMMAND,
        MOVE_TO_SETPOINT = MoveToSetpointCommand.COMMAND,
        MOVE_INCREMENTALLY_BY_ANGLES = MoveIncrementallyByAnglesCommand.COMMAND,
        MOVE_TO_SETPOINT_HOME = MoveToSetpointHomeCommand.COMMAND,
        MOVE_TO_MACHINE_CENTER = MoveToMachineCenterCommand.COMMAND,
        SAVE_PRESENT_POSITION_TO_SETPOINT = SavePresentPositionToSetpointCommand.COMMAND,
        SAVE_COOORDINATES_TO_SETPOINT = SaveCoordinatesToSetpointCommand.COMMAND,
        SAVE_PRESENT_POSITION_AS_SOFT_LIMIT = SavePresentPositionAsSoftLimitCommand.COMMAND,
        SAVE_PRESENT_POSITION_AS_ORIGIN = SavePresentPositionAsOffsetCenterCommand.COMMAND,
        OFFSET_ORIGIN_OF_USER_COORDINATES_INCREMENTALLY_BY_ENTERED_ANGLES = OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand.COMMAND,
        SAVE_ENTERED_VALUE_AS_SOFT_LIMIT = SaveEnteredValueToSoftLimitCommand.COMMAND,
        READ_SOFT_LIMIT = ReadSoftLimitCommand.COMMAND,
        READ_SETPOINT_COORDINATES = ReadSetpointCoordinatesCommand.COMMAND,
        READ_ORIGIN_OFFSET_ANGLE = ReadOffsetAngleCommand.COMMAND,
        READ_INVERTED_STATUS = ReadInvertedStatusCommand.COMMAND,
        GET_POSITION = GetPositionAndMoveStatusCommand.COMMAND,
        GET_STATUS = GetMachineStatusCommand.COMMAND
    }

    /// <summary>
    /// Byte positions inside a command frame: start, length, command code, then the command data.
    /// </summary>
    [ComVisible(false)]
    public static class Command
    {
        public const int indexOfData = MoxaConstants.INDEX_OF_CMD_DATA;
    }

    [ComVisible(false)]
    public static class MoveCommand
    {
        public const int indexOfCommand = MoxaConstants.INDEX_OF_CMD;
    }

    public static partial class MoxaConstants
    {
        /// <summary>
        /// Frame bytes and data lengths (INCREMENT_*: the number of data bytes a reply carries).
        /// </summary>
        public enum BYTE : byte
        {
            START_OF_MESSAGE = 0x02,
            END_OF_MESSAGE = 0x03,
            MOVE_STATUS_MOVE_OFF = 0x00,
            MOVE_STATUS_MOVE_ON = 0x01,
            INCREMENT_NONE = 0,
            INCREMENT_SINGLE = 1,
            INCREMENT_INVERTED_STATUS = 1,
            INCREMENT_SOFT_LIMIT = 3,
            INCREMENT_PAN_TILT_STATUS = 4
        }
    }
}
