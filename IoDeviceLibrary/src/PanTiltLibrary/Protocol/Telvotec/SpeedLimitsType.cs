using System;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pan and tilt speed limits: the machine values (0 to 250) of PhysicsLimitType plus the same
    /// limits in degrees per second (0 to the maximum speed of each axis).
    /// </summary>
    [ComVisible(false)]
    public class SpeedLimitsType : PhysicsLimitType
    {
        #region Constants
        public const Single MAXIMUM_PAN_SPEED = 60.0F;
        public const Single MINIMUM_PAN_SPEED = 0.0F;
        public const Single MAXIMUM_TILT_SPEED = 60.0F;
        public const Single MINIMUM_TILT_SPEED = 0.0F;
        private const Single MACHINE_RANGE = MAXIMUM_MACHINE_VALUE - MINIMUM_MACHINE_VALUE;
        private const string className = nameof(SpeedLimitsType);
        #endregion // Constants

        #region Properties
        /// <summary>
        /// Pan speed limit in degrees per second.
        /// </summary>
        public ConstrainedFloatType PanSpeed { get; private set; }

        /// <summary>
        /// Tilt speed limit in degrees per second.
        /// </summary>
        public ConstrainedFloatType TiltSpeed { get; private set; }
        #endregion // Properties

        #region Constructors
        public SpeedLimitsType()
            : this(MINIMUM_PAN_SPEED, MAXIMUM_PAN_SPEED, MINIMUM_TILT_SPEED, MAXIMUM_TILT_SPEED)
        {
        }

        /// <summary>
        /// Limits from machine values (0 to 250).
        /// </summary>
        public SpeedLimitsType(int panMachineLimit, int tiltMachineLimit)
            : this(panMachineLimit, MAXIMUM_PAN_SPEED, tiltMachineLimit, MAXIMUM_TILT_SPEED)
        {
        }

        /// <summary>
        /// Limits in degrees per second.
        /// </summary>
        public SpeedLimitsType(Single panSpeedLimit, Single tiltSpeedLimit)
            : this(panSpeedLimit, MAXIMUM_PAN_SPEED, tiltSpeedLimit, MAXIMUM_TILT_SPEED)
        {
        }

        /// <summary>
        /// Limits in degrees per second, scaled against the given maxima.
        /// </summary>
        public SpeedLimitsType(Single panSpeedLimit, Single panSpeedLimitMax, Single tiltSpeedLimit, Single tiltSpeedLimitMax)
            : base(toMachineValue(panSpeedLimit, panSpeedLimitMax), toMachineValue(tiltSpeedLimit, tiltSpeedLimitMax))
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(SpeedLimitsType) + "(float, float, float, float)");
            PanSpeed = new ConstrainedFloatType(panSpeedLimit, MINIMUM_PAN_SPEED, panSpeedLimitMax);
            TiltSpeed = new ConstrainedFloatType(tiltSpeedLimit, MINIMUM_TILT_SPEED, tiltSpeedLimitMax);
        }

        /// <summary>
        /// Limits from machine values (0 to 250), scaled against the given maxima.
        /// </summary>
        public SpeedLimitsType(int panMachineLimit, Single panSpeedLimitMax, int tiltMachineLimit, Single tiltSpeedLimitMax)
            : base(panMachineLimit, tiltMachineLimit)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(SpeedLimitsType) + "(int, float, int, float)");
            PanSpeed = new ConstrainedFloatType(panMachineLimit * panSpeedLimitMax / MACHINE_RANGE, MINIMUM_PAN_SPEED, panSpeedLimitMax);
            TiltSpeed = new ConstrainedFloatType(tiltMachineLimit * tiltSpeedLimitMax / MACHINE_RANGE, MINIMUM_TILT_SPEED, tiltSpeedLimitMax);
        }
        #endregion // Constructors

        #region Methods
        /// <inheritdoc />
        public override void SetPercentages(Int32 panPercentValue, Int32 tiltPercentValue)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(SetPercentages));
            base.SetPercentages(panPercentValue, tiltPercentValue);
            PanSpeed = new ConstrainedFloatType(this.Pan.Value * PanSpeed.Maximum / MACHINE_RANGE, PanSpeed.Minimum, PanSpeed.Maximum);
            TiltSpeed = new ConstrainedFloatType(this.Tilt.Value * TiltSpeed.Maximum / MACHINE_RANGE, TiltSpeed.Minimum, TiltSpeed.Maximum);
        }

        public SpeedLimitsType Clone()
        {
            return new SpeedLimitsType(this.Pan.Value, PanSpeed.Maximum, this.Tilt.Value, TiltSpeed.Maximum);
        }

        /// <summary>
        /// Returns the pan and tilt speeds with their units.
        /// </summary>
        public string ToLongString()
        {
            return "(" + PanSpeed.ToString() + "°/sec," + TiltSpeed.ToString() + "°/sec)";
        }

        /// <summary>
        /// Maps 0 to the maximum onto 0 to 250; the cast truncates, e.g. 59.9 of 60 gives 249.
        /// </summary>
        private static int toMachineValue(Single speedLimit, Single speedLimitMaximum)
        {
            return (Int32)(speedLimit * MACHINE_RANGE / speedLimitMaximum);
        }
        #endregion // Methods
    }
}
