/*
 * Gives a name to each byte code of the pan-tilt commands by taking its value from the COMMAND
 * constant of the matching class in PanTiltLibrary.Protocol.Telvotec. A code read from a message
 * can be cast to this type, and a member can be cast back to the byte to send. Every constant must
 * be a compile-time constant from 0 to 255, or the enum does not compile. A byte that matches no
 * member still casts, as a value with no name, and Enum.IsDefined tells such codes apart.
 */
using System.Runtime.InteropServices;

using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    /// <summary>
    /// Codes of the pan-tilt commands the NXT device carries in its encapsulated messages; each
    /// value is the COMMAND constant of the matching command class.
    /// </summary>
    [ComVisible(false)]
    public enum MoxaCommandTypeEnum : byte
    {
        /// <summary>
        /// The values are references, not numbers: each COMMAND constant is copied in when this
        /// assembly compiles, so a change to one takes effect here only after a rebuild.
        /// </summary>
        Jog = JogCommand.COMMAND,
        MoveToCoordinates = MoveToCoordinatesCommand.COMMAND,
        MoveToSetpoint = MoveToSetpointCommand.COMMAND,
        MoveIncrementallyByAngles = MoveIncrementallyByAnglesCommand.COMMAND,
        MoveToSetpointHome = MoveToSetpointHomeCommand.COMMAND,
        MoveToMachineCenter = MoveToMachineCenterCommand.COMMAND,
        SavePresentPositionToSetpoint = SavePresentPositionToSetpointCommand.COMMAND,
        SaveCoordinatesToSetpoint = SaveCoordinatesToSetpointCommand.COMMAND,
        SavePresentPositionAsSoftLimit = SavePresentPositionAsSoftLimitCommand.COMMAND,
        SavePresentPositionAsOffsetCenter = SavePresentPositionAsOffsetCenterCommand.COMMAND,
        OffsetOriginOfUserCoordinatesIncrementallyByEnteredAngles = OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand.COMMAND,
        SaveEnteredValueToSoftLimit = SaveEnteredValueToSoftLimitCommand.COMMAND,
        ReadSoftLimit = ReadSoftLimitCommand.COMMAND,
        ReadSetpointCoordinates = ReadSetpointCoordinatesCommand.COMMAND,
        ReadOffsetAngle = ReadOffsetAngleCommand.COMMAND,
        ReadInvertedStatus = ReadInvertedStatusCommand.COMMAND,
        /// <summary>
        /// Two members whose constants were equal would share one value, and converting that value
        /// to text would give only one of the names.
        /// </summary>
        GetPositionAndMoveStatus = GetPositionAndMoveStatusCommand.COMMAND,
        GetMachineStatus = GetMachineStatusCommand.COMMAND,
        GetMachineSerialNumberAndFirmwareRevision = GetMachineSerialNumberAndFirmwareRevisionCommand.COMMAND,
        SetMachineSerialNumber = SetMachineSerialNumberCommand.COMMAND,
        PerformResetAndSelfTest = PerformResetAndSelfTestCommand.COMMAND,
        SetMachineSpeedLimits = SetMachineSpeedLimitsCommand.COMMAND,
        SetMachineAccelerationLimits = SetMachineAccelerationLimitsCommand.COMMAND,
        ReadMachineName = ReadMachineNameCommand.COMMAND,
        ReadMachineSpeedLimits = ReadMachineSpeedLimitsCommand.COMMAND,
        ReadMachineAccelerationLimits = ReadMachineAccelerationLimitsCommand.COMMAND,
        GetDriveDetailStatus = GetDriveDetailStatusCommand.COMMAND,
        ReadMachineDecelerationLimits = ReadMachineDecelerationLimitsCommand.COMMAND,
        SetMachineDecelerationLimits = SetMachineDecelerationLimitsCommand.COMMAND,
        SetPanAndTiltAxisInversion = SetPanAndTiltAxisInversionCommand.COMMAND,
        ClearOffsetCenter = ClearOffsetCenterCommand.COMMAND,
        SendRawElmoString = SendRawElmoStringCommand.COMMAND,
        GetAllSetpoints = GetAllSetpointsCommand.COMMAND,
        GetAllSoftLimits = GetAllSoftLimitsCommand.COMMAND,
        GetStatus = GetStatusCommand.COMMAND,
        ClearAllSetpoints = ClearAllSetpointsCommand.COMMAND,
        ClearAllSoftLimits = ClearAllSoftLimitsCommand.COMMAND,
        /// <summary>
        /// ImmediateStop is a code like the rest, and nothing in this enum ranks it above other
        /// commands.
        /// </summary>
        ImmediateStop = ImmediateStopCommand.COMMAND,
        MotorState = MotorStateCommand.COMMAND,
        BrakeState = BrakeStateCommand.COMMAND,
        FindLimits = FindLimitsCommand.COMMAND,
        ReadLimitsTestStatus = ReadLimitsTestStatusCommand.COMMAND,
        SetPelcoPort = SetPelcoPortCommand.COMMAND,
        GetPelcoPort = GetPelcoPortCommand.COMMAND,
        SendRawAmcString = SendRawAmcStringCommand.COMMAND,
        GetExtendedVersionInformation = GetExtendedVersionInformationCommand.COMMAND,
        SavePresentPositionAsFactoryOrigin = SavePresentPositionAsFactoryOriginCommand.COMMAND,
        SetFactoryOrigin = SetFactoryOriginCommand.COMMAND,
        /// <summary>
        /// Each member's value is explicit, so member order carries no meaning, and a new member
        /// can go anywhere in the list without shifting the others.
        /// </summary>
        ReadFactoryOrigin = ReadFactoryOriginCommand.COMMAND
    }
}
