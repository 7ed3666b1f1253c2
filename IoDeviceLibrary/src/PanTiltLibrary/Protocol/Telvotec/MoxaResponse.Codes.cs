/*
 * Defines, for each command the device takes, the byte that its reply is dispatched on. Each code
 * constant copies the COMMAND value of one command class, so a reply code follows its command's
 * code. Because they are constants, they can serve as case labels in a switch on the code byte of
 * a reply.
 */
namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command codes of the replies, as the device's reply handler switches on them. A reply
    /// carries the code of the command it answers; names ending in "Command" mark replies whose
    /// handling re-issues the matching read.
    /// </summary>
    public partial class MoxaResponse
    {
        /// <summary>
        /// Trace event id of the reply classes' constructor traces.
        /// </summary>
        protected const int DATA_LENGTH = 16;

        /// <summary>
        /// These are const, so their values are compiled into every assembly that uses them. After
        /// a command's COMMAND byte changes, any assembly that switches on these constants must be
        /// rebuilt to pick up the new value.
        /// </summary>
        public const byte moxaJogResponse = JogCommand.COMMAND;
        public const byte moxaMoveToCoordinatesResponse = MoveToCoordinatesCommand.COMMAND;
        public const byte moxaMoveToSetpointResponse = MoveToSetpointCommand.COMMAND;
        public const byte moxaMoveIncrementallyByAnglesResponse = MoveIncrementallyByAnglesCommand.COMMAND;
        public const byte moxaMoveToSetpointHomeResponse = MoveToSetpointHomeCommand.COMMAND;
        /// <summary>
        /// The value is the code of MoveToMachineCenterCommand, so a reply to that command is the
        /// one that matches this constant.
        /// </summary>
        public const byte moxaRestoreDefaultsResponse = MoveToMachineCenterCommand.COMMAND;
        public const byte moxaSavePresentPositionToSetpointResponse = SavePresentPositionToSetpointCommand.COMMAND;
        public const byte moxaSaveCoordinatesToSetpointResponse = SaveCoordinatesToSetpointCommand.COMMAND;
        public const byte moxaSavePresentPositionAsSoftLimitResponse = SavePresentPositionAsSoftLimitCommand.COMMAND;
        /// <summary>
        /// The value is the code of SavePresentPositionAsOffsetCenterCommand.
        /// </summary>
        public const byte moxaOffsetOriginOfUserCoordinatesIncrementallyByPresentAnglesResponse = SavePresentPositionAsOffsetCenterCommand.COMMAND;
        public const byte moxaOffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesResponse = OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand.COMMAND;
        public const byte moxaSaveEnteredValueAsSoftLimitResponse = SaveEnteredValueToSoftLimitCommand.COMMAND;
        public const byte moxaReadSoftLimitResponse = ReadSoftLimitCommand.COMMAND;
        public const byte moxaReadSetpointCoordinatesResponse = ReadSetpointCoordinatesCommand.COMMAND;
        public const byte moxaReadOffsetAngleResponse = ReadOffsetAngleCommand.COMMAND;
        public const byte moxaReadInvertedStatusResponse = ReadInvertedStatusCommand.COMMAND;
        public const byte moxaGetPositionAndMoveStatusResponse = GetPositionAndMoveStatusCommand.COMMAND;
        public const byte moxaGetMachineStatusResponse = GetMachineStatusCommand.COMMAND;
        public const byte moxaReadSerialNumberAndFirmwareRevisionResponse = GetMachineSerialNumberAndFirmwareRevisionCommand.COMMAND;
        /// <summary>
        /// Holds the code of PerformResetAndSelfTestCommand, so a reply to that command matches
        /// this constant.
        /// </summary>
        public const byte moxaQueryStatusCommand = PerformResetAndSelfTestCommand.COMMAND;
        public const byte moxaSetMachineSpeedLimitsResponse = SetMachineSpeedLimitsCommand.COMMAND;
        public const byte moxaSetMachineAccelerationLimitsResponse = SetMachineAccelerationLimitsCommand.COMMAND;
        public const byte moxaReadMachineNameResponse = ReadMachineNameCommand.COMMAND;
        public const byte moxaReadMachineSpeedLimitsResponse = ReadMachineSpeedLimitsCommand.COMMAND;
        public const byte moxaReadMachineAccelerationLimitsResponse = ReadMachineAccelerationLimitsCommand.COMMAND;
        public const byte moxaGetDriveDetailStatusResponse = GetDriveDetailStatusCommand.COMMAND;
        public const byte moxaReadMachineDecelerationLimitsResponse = ReadMachineDecelerationLimitsCommand.COMMAND;
        public const byte moxaSetMachineDecelerationLimitsResponse = SetMachineDecelerationLimitsCommand.COMMAND;
        public const byte moxaSetPanAndTiltAxisInversionResponse = SetPanAndTiltAxisInversionCommand.COMMAND;
        /// <summary>
        /// Holds the code of ClearOffsetCenterCommand.
        /// </summary>
        public const byte moxaRestoreDefaultsCommand = ClearOffsetCenterCommand.COMMAND;
        /// <summary>
        /// Holds the code of SetMachineSerialNumberCommand, so a reply to that command matches this
        /// constant.
        /// </summary>
        public const byte moxaReadSerialNumberAndFirmwareRevisionCommand = SetMachineSerialNumberCommand.COMMAND;
        public const byte moxaSendRawElmoStringResponse = SendRawElmoStringCommand.COMMAND;
        public const byte moxaGetAllSetpointsResponse = GetAllSetpointsCommand.COMMAND;
        public const byte moxaGetAllSoftLimitsResponse = GetAllSoftLimitsCommand.COMMAND;
        /// <summary>
        /// If two command classes share a COMMAND byte, two of these constants become equal. A
        /// switch that uses both as case labels will then fail to compile with a duplicate case.
        /// </summary>
        public const byte moxaGetStatusResponse = GetStatusCommand.COMMAND;
        public const byte moxaClearAllSetpointsCommand = ClearAllSetpointsCommand.COMMAND;
        public const byte moxaClearAllSoftLimitsResponse = ClearAllSoftLimitsCommand.COMMAND;
        public const byte moxaImmediateStopResponse = ImmediateStopCommand.COMMAND;
        public const byte moxaMotorStateResponse = MotorStateCommand.COMMAND;
        public const byte moxaBrakeStateResponse = BrakeStateCommand.COMMAND;
        public const byte moxaFindLimitsResponse = FindLimitsCommand.COMMAND;
        public const byte moxaReadLimitsTestStatusResponse = ReadLimitsTestStatusCommand.COMMAND;
        /// <summary>
        /// The two Pelco constants differ: this one takes the code of SetPelcoPortCommand, and the
        /// next one takes the code of GetPelcoPortCommand.
        /// </summary>
        public const byte moxaGetPelcoPortCommand = SetPelcoPortCommand.COMMAND;
        public const byte moxaGetPelcoPortResponse = GetPelcoPortCommand.COMMAND;
        public const byte moxaSendRawAmcStringResponse = SendRawAmcStringCommand.COMMAND;
        public const byte moxaGetExtendedVersionInformationResponse = GetExtendedVersionInformationCommand.COMMAND;
        /// <summary>
        /// The value is the code of SavePresentPositionAsFactoryOriginCommand.
        /// </summary>
        public const byte moxaOffsetFactoryOriginResponse = SavePresentPositionAsFactoryOriginCommand.COMMAND;
        public const byte moxaSetFactoryOriginResponse = SetFactoryOriginCommand.COMMAND;
        public const byte moxaReadFactoryOriginResponse = ReadFactoryOriginCommand.COMMAND;
    }
}
