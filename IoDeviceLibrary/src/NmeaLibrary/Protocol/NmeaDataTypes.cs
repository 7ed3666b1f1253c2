using System;

namespace NmeaLibrary.Protocol
{
    /// <summary>
    /// Fix quality of a GGA sentence (field 6), by its NMEA 0183 number.
    /// </summary>
    public enum GpsQualityIndicatorType
    {
        Invalid = 0,
        GpsFix = 1,
        DifferentialGpsFix = 2,
        PpsFix = 3,
        RealTimeKinematic = 4,
        FloatRealTimeKinematic = 5,
        Estimated = 6,
        ManualInput = 7,
        Simulation = 8,
    }

    /// <summary>
    /// Reference of a course or speed: B, M, W, R or P in the OSD sentence.
    /// </summary>
    public enum ReferenceSystemDataType
    {
        unknown,
        Bottom_tracking_log,
        Manually_entered,
        Water_referenced,
        RADAR_tracking,
        Positioning_system_ground_reference,
    }

    /// <summary>
    /// Units of a speed or distance: K, N or S.
    /// </summary>
    public enum SpeedAndDistanceUnitsDataType
    {
        Kilometers,
        Knots,
        Statute_Miles,
    }

    /// <summary>
    /// Reference of a bearing or course: T (true) or R (relative).
    /// </summary>
    public enum BearingAndCourseUnitsDataType
    {
        True,
        Relative,
    }

    /// <summary>
    /// Orientation of the radar display: C, H or N in the RSD sentence.
    /// </summary>
    public enum DisplayRotationDataType
    {
        Course_Up,
        Head_Up,
        North_Up,
    }

    /// <summary>
    /// State of a radar target: L (lost), Q (query, being acquired) or T (tracking).
    /// </summary>
    public enum TargetStatusDataType
    {
        Lost,
        Query,
        Tracking,
    }

    /// <summary>
    /// How a tracked target was acquired: A (automatic) or M (manual).
    /// </summary>
    public enum TargetAcquisitionDataType
    {
        Automatic,
        Manual,
    }

    /// <summary>
    /// The fields that every radar target carries, whether it came from a sentence or a snapshot.
    /// </summary>
    public interface IRadarTargetData
    {
        bool IsReferenceTarget { get; }
        string TargetName { get; }
        int TargetNumber { get; }
        TargetStatusDataType TargetStatus { get; }
        DateTime UtcTime { get; }
    }
}

namespace NmeaLibrary
{
    /// <summary>
    /// Trace event ids of the NMEA protocol classes.
    /// </summary>
    public enum TraceEvents
    {
        Exception = 2,
        Internal = 4,
        Enter = 16,
    }
}
