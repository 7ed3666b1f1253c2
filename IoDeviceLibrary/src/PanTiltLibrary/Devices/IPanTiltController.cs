/*
 * Extends IPanTilt with controller-level detail: firmware and version info, raw sensor
 * coordinates, offset, home and stow positions, per-axis maxima, servo drive kind and Pelco port.
 * It also adds commands for the origin, setpoints, soft limits and defaults. Several members are
 * marked as valid only in manufacturing mode, but the interface itself does not enforce this.
 */
using System.Runtime.InteropServices;
using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    [ComVisible(false)]
    public interface IPanTiltController : IPanTilt
    {
        // Read-only properties

        string FirmwareRevision { get; }

        ExtendedVersionInformation ExtendedVersionInformation { get; }

        // absolute (raw) coordinates from sensors
        CoordinatesFloatType AbsoluteCoordinates { get; }

        // difference in degrees between 'raw' coordinates and reported coordinates, or pre-set offset
        CoordinatesFloatType OffsetAngle { get; }

        CoordinatesFloatType HomeCoordinates { get; }

        CoordinatesFloatType StowCoordinates { get; }

        PanTiltTuple<float, float> SpeedMaximum { get; }

        PanTiltTuple<float, float> AccelerationMaximum { get; }

        PanTiltTuple<float, float> DecelerationMaximum { get; }

        bool InvertedStatus { get; }

        /// <summary>
        /// TourIsRunning is the only member of this interface with a setter, so code outside the
        /// device can change it.
        /// </summary>
        bool TourIsRunning { get; set; }

        string SerialNumber { get; } // in Manufacturing mode only

        PanTiltServoDriveType PanTiltServoDrive { get; }

        int PelcoPort { get; }

        PanTiltTuple<float, float> FactoryOrigin { get; }

        // High-level command execution

        void SavePresentPositionAsSoftLimit(AxisDirectionType softLimitAxisAndDirection);

        void SetOffsetAngle(float pan, float tilt);

        void SetHomeCoordinates(float pan, float tilt);

        void SetStowCoordinates(float pan, float tilt);

        void ClearAllSetpoints();

        void SavePresentPositionToSetpoint(int number);

        void SetFactoryOrigin(); // in Manufacturing mode only

        /// <summary>
        /// This overload takes explicit angles, while the parameterless SetFactoryOrigin takes
        /// none.
        /// </summary>
        void SetFactoryOrigin(float panAngle, float tiltAngle); // in Manufacturing mode only

        void ReadFactoryOrigin(); // in Manufacturing mode only

        void RestoreDefaults();

        void ClearAllSoftLimits();

        void OffsetUserCoordinatesOriginByAngles(float panAngle, float tiltAngle);

        void SavePresentPositionAsOffsetCenter();

        void ClearOffsetCenter();

    }

    [ComVisible(false)]
    public enum PanTiltServoDriveType
    {
        /// <summary>
        /// Unknown is -1 so it stays apart from the real drive values, which start at 0.
        /// </summary>
        Unknown = -1,
        Elmo = 0,
        Amc = 1,
        Clearpath_SC = 2
    }
}
