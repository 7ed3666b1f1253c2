/*
 * Declares the device-neutral pan-tilt contract: read-only state (origin offset, jog percentages,
 * speed, acceleration and deceleration limits, soft limits, setpoints, motion and drive status)
 * and commands that stop, reset, move and reconfigure the unit. The interface carries no
 * implementation, so whether a setter such as SetSpeedLimits updates the matching read-only
 * property at once or only after a device reply is decided by the implementing class.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    [ComVisible(false)]
    public interface IPanTilt
    {
        // Read-only properties

        // origin offset/trim and polarity knob settings
        CoordinatesFloatType OffsetCoordinates { get; }

        PanTiltTuple<float, float> JogPercent { get; }

        SpeedLimitsType SpeedLimits { get; }

        AccelerationLimitsType AccelerationLimits { get; }

        /// <summary>
        /// Deceleration limits reuse AccelerationLimitsType, so both limit sets have the same
        /// shape.
        /// </summary>
        AccelerationLimitsType DecelerationLimits { get; }

        ReadOnlyCollection<SoftLimitType> SoftLimits { get; }

        ReadOnlyCollection<CoordinatesFloatType> Setpoints { get; }

        bool MoveStatus { get; }

        MachineStatusType MachineStatus { get; }

        DriveDetailStatusType PanDriveDetailStatus { get; }

        DriveDetailStatusType TiltDriveDetailStatus { get; }

        /// <summary>
        /// Qualified because both MoxaDevice and Protocol.Telvotec are imported here.
        /// </summary>
        MoxaDevice.PanTiltErrorStatusType ErrorStatus { get; }

        // High-level command execution

        void ImmediateStop();

        void Reset();

        void MoveToHome();

        void MoveToStow();

        void MoveToCoordinates(float pan, float tilt);

        /// <summary>
        /// Takes a geographic target as doubles, unlike the float pan and tilt angles of
        /// MoveToCoordinates.
        /// </summary>
        void MoveToGpsCoordinates(double latitude, double longitude, double elevation);

        void MoveToSetpoint(int number);

        void SetJogPercent(float pan, float tilt);

        void SaveSetpoint(int setpointNumber, float panAngle, float tiltAngle);

        void SetSoftLimit(AxisDirectionType softLimitAxisAndDirection, float angle);

        void SetSpeedLimits(float pan, float tilt);

        void ReadMachineSpeedLimits();

        void SetAccelerationLimits(float pan, float tilt);

        void SetDecelerationLimits(float pan, float tilt);

        void SetPanAndTiltAxisInversion(bool inverted);

    }
}
