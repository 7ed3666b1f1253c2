/*
 * Telvotec protocol enums and constants: access levels, axis directions, limit search targets,
 * drive numbers, Moxa message framing offsets and the physics-limit response contracts.
 */
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Library-specific enumerated type defining, in software, the protection levels
    /// that, in firmware, provide security at various parts of the protocol.
    /// </summary>
    [ComVisible(false)]
    public enum ACCESS_LEVEL
    {
        /// <summary>
        /// Levels rise from 0 to 2 with NONE at -1 below them all, so an ordered test such as level
        /// &gt;= READ_EXECUTE excludes both NONE and READ_ONLY.
        /// </summary>
        NONE = -1,
        READ_ONLY = 0,
        READ_EXECUTE = 1,
        READ_EXECUTE_MODIFY = 2
    }

    [ComVisible(false)]
    public enum AxisDirectionType
    {
        Counterclockwise = 0,
        Clockwise = 1,
        Down = 2,
        Up = 3
    }

    [ComVisible(false)]
    public enum FindLimitsType : byte
    {
        Find_pan_limits = 0x00,
        Find_tilt_limits = 0x01,
        Find_both_pan_and_tilt_limits = 0x02
    }

    [ComVisible(false)]
    public static partial class MoxaConstants
    {
        private const string className = "MoxaConstants";

        /// <summary>
        /// A Moxa frame has the start byte 0x02 at index 0, MSL at 1, the command at 2 and command
        /// data from 3, so a frame is at least four bytes.
        /// </summary>
        public const int INDEX_OF_SOM = 0;
        public const int INDEX_OF_MSL = 1;
        public const int INDEX_OF_CMD = 2;
        public const int INDEX_OF_CMD_DATA = 3;
        public const int MESSAGE_LENGTH_MINIMUM = 4;
        public const byte START_OF_MESSAGE = 0x02;
        public const byte END_OF_MESSAGE = 0x03;

    }

    [ComVisible(false)]
    public enum PanTiltDriveNumberType : byte
    {
        PanDrive = 0x00,
        TiltDrive = 0x01
    }

    [ComVisible(false)]
    public interface IMoxaPhysicsLimitResponse
    {
        uint Pan { get; }

        uint Tilt { get; }

        PhysicsLimitType PhysicsLimitProperty { get; }
    }

    /// <summary>
    /// Speed responses add a typed SpeedLimits value on top of the raw uint Pan and Tilt values.
    /// </summary>
    [ComVisible(false)]
    public interface ISpeedLimitsResponse : IMoxaPhysicsLimitResponse
    {
        SpeedLimitsType SpeedLimits { get; }
    }
}
