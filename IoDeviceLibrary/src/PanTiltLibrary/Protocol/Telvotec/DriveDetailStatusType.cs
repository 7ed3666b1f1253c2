/*
 * Stores a drive's detail status as one 32-bit word and exposes each of the 19 common error and
 * fault bits as a boolean property that tests, sets or clears only its own bit in
 * RawDriveDetailStatus. That word is the only state: every property, ToString, ToLongString,
 * Equals and Clone read or write it, and the constructors set it. Bits above the named flags are
 * reached through Unused, and HasError reports whether any bit at all is set. The AMC and
 * ClearPath subclasses override Unused and HasError and add their own bit accessors on the same
 * word.
 */
using System;

using CommonLibrary;

#region TELVOTEC
namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Drive detail status contains both errors and faults of a drive.
    /// This class implements a common set of drive errors and faults
    /// organized into a uint32 sized status bitmask.
    /// 
    /// Drive-specific statuses should subclass this class and implement
    /// more unique drive error flags.
    /// 
    /// Macro-mechanical statuses are entirely different, so if you need to add
    /// proper error to this class you have subclassed it for more specific drive
    /// types.
    /// 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DriveDetailStatusType
    {
        #region Constants

        private const string className = "DriveDetailStatusType";

        /// <summary>
        /// Each member is one bit. The 17 integer-motor flags fill bits 0 to 16, and the two
        /// integrated-motor flags use bits 17 and 18, so bits 19 to 31 have no name here. Because
        /// of [Flags], a combined value prints as the names of its set bits, and ToLongString
        /// relies on that.
        /// </summary>
        [Flags]
        public enum DriveDetailFlags : uint
        {
            // Common Integer Motor flags
            Exceeded_peak_drive_current = 0x0001,
            Drive_detected_limit_switch = 0x0002,
            Triggered_low_limit_switch = 0x0004,
            Triggered_high_limit_switch = 0x0008,
            Drive_speed_tracking_exceeded_set_limit = 0x0010,
            Drive_position_tracking_exceeded_set_limit = 0x0020,
            Internal_configuration_error = 0x0040,
            Power_supply_voltage_too_low = 0x0080,
            Power_supply_voltage_too_high = 0x0100,
            Drive_or_motor_winding_short_circuit = 0x0200,
            Drive_temperature_exceeded_limit = 0x0400,
            Internal_stack_overflow_error = 0x0800,
            Internal_CPU_error = 0x1000,
            Motor_is_powered_but_not_moving = 0x2000,
            Position_limit_exceeded_set_limit = 0x4000,
            Motor_will_not_start = 0x8000,
            Internal_program_error = 0x00010000,

            // Common Integrated Motor flags
            Encoder_error = 0x00020000,
            /// <summary>
            /// This is the highest named bit, bit 18. The 0xFFF80000 mask in Unused begins right
            /// above it, at bit 19.
            /// </summary>
            Feedback_loss = 0x00040000

        }
        // 32 bits for status

        private const uint DEFAULT_RAW_DRIVE_DETAIL_STATUS = 0x00;
        #endregion Constants

        #region Properties

        /// <summary>
        /// Every flag property follows this pattern. The getter masks RawDriveDetailStatus with the
        /// flag and compares the result with the flag. The setter ORs the flag in for true, or ANDs
        /// with its complement for false, so no other bit changes. For example, with a raw value of
        /// 0x00000005 this reads true, and setting it false leaves 0x00000004.
        /// </summary>
        public Boolean ExceededPeakDriveCurrent
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Exceeded_peak_drive_current) == (uint)DriveDetailFlags.Exceeded_peak_drive_current; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Exceeded_peak_drive_current; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Exceeded_peak_drive_current;
            }
        }

        public Boolean DriveLimitSwitchDetected
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Drive_detected_limit_switch) == (uint)DriveDetailFlags.Drive_detected_limit_switch; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Drive_detected_limit_switch; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Drive_detected_limit_switch;
            }
        }

        /// <summary>
        /// Bit 2 has its own bit, separate from the high switch at bit 3, so both can be true
        /// together: a raw value of 0x0000000C sets both.
        /// </summary>
        public Boolean TriggeredLowLimitSwitch
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Triggered_low_limit_switch) == (uint)DriveDetailFlags.Triggered_low_limit_switch; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Triggered_low_limit_switch; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Triggered_low_limit_switch;
            }
        }

        public Boolean TriggeredHighLimitSwitch
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Triggered_high_limit_switch) == (uint)DriveDetailFlags.Triggered_high_limit_switch; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Triggered_high_limit_switch; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Triggered_high_limit_switch;
            }
        }

        public Boolean DriveSpeedTrackingExceeded
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Drive_speed_tracking_exceeded_set_limit) == (uint)DriveDetailFlags.Drive_speed_tracking_exceeded_set_limit; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Drive_speed_tracking_exceeded_set_limit; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Drive_speed_tracking_exceeded_set_limit;
            }
        }

        public Boolean DrivePositionTrackingExceeded
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Drive_position_tracking_exceeded_set_limit) == (uint)DriveDetailFlags.Drive_position_tracking_exceeded_set_limit; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Drive_position_tracking_exceeded_set_limit; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Drive_position_tracking_exceeded_set_limit;
            }
        }

        public Boolean InternalConfigurationError
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Internal_configuration_error) == (uint)DriveDetailFlags.Internal_configuration_error; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Internal_configuration_error; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Internal_configuration_error;
            }
        }

        /// <summary>
        /// Low and high voltage are separate bits (0x0080 and 0x0100), so the word can carry both
        /// at once; nothing here keeps them exclusive.
        /// </summary>
        public Boolean PowerSupplyVoltageLow
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Power_supply_voltage_too_low) == (uint)DriveDetailFlags.Power_supply_voltage_too_low; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Power_supply_voltage_too_low; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Power_supply_voltage_too_low;
            }
        }

        public Boolean PowerSupplyVoltageHigh
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Power_supply_voltage_too_high) == (uint)DriveDetailFlags.Power_supply_voltage_too_high; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Power_supply_voltage_too_high; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Power_supply_voltage_too_high;
            }
        }

        public Boolean DriveOrMotorWindingShortCircuit
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Drive_or_motor_winding_short_circuit) == (uint)DriveDetailFlags.Drive_or_motor_winding_short_circuit; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Drive_or_motor_winding_short_circuit; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Drive_or_motor_winding_short_circuit;
            }
        }

        public Boolean DriveTemperatureExceeded
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Drive_temperature_exceeded_limit) == (uint)DriveDetailFlags.Drive_temperature_exceeded_limit; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Drive_temperature_exceeded_limit; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Drive_temperature_exceeded_limit;
            }
        }

        public Boolean InternalStackOverflowError
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Internal_stack_overflow_error) == (uint)DriveDetailFlags.Internal_stack_overflow_error; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Internal_stack_overflow_error; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Internal_stack_overflow_error;
            }
        }

        public Boolean InternalCpuError
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Internal_CPU_error) == (uint)DriveDetailFlags.Internal_CPU_error; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Internal_CPU_error; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Internal_CPU_error;
            }
        }

        public Boolean MotorIsPoweredButNotMoving
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Motor_is_powered_but_not_moving) == (uint)DriveDetailFlags.Motor_is_powered_but_not_moving; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Motor_is_powered_but_not_moving; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Motor_is_powered_but_not_moving;
            }
        }

        public Boolean ExceededSetPositionLimit
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Position_limit_exceeded_set_limit) == (uint)DriveDetailFlags.Position_limit_exceeded_set_limit; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Position_limit_exceeded_set_limit; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Position_limit_exceeded_set_limit;
            }
        }

        public Boolean MotorWillNotStart
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Motor_will_not_start) == (uint)DriveDetailFlags.Motor_will_not_start; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Motor_will_not_start; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Motor_will_not_start;
            }
        }

        public Boolean InternalProgramError
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Internal_program_error) == (uint)DriveDetailFlags.Internal_program_error; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Internal_program_error; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Internal_program_error;
            }
        }

        public Boolean EncoderError
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Encoder_error) == (uint)DriveDetailFlags.Encoder_error; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Encoder_error; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Encoder_error;
            }
        }

        /// <summary>
        /// This is bit 18, the last named bit; setting it true on a raw value of 0 gives
        /// 0x00040000.
        /// </summary>
        public Boolean FeedbackLoss
        {
            get { return (RawDriveDetailStatus & (uint)DriveDetailFlags.Feedback_loss) == (uint)DriveDetailFlags.Feedback_loss; }
            set
            {
                if (value) { RawDriveDetailStatus |= (uint)DriveDetailFlags.Feedback_loss; }
                else RawDriveDetailStatus &= ~(uint)DriveDetailFlags.Feedback_loss;
            }
        }

        /// <summary>
        /// Covers bits 19 to 31, shifted down to start at bit 0, so it ranges from 0 to 0x1FFF. For
        /// example, a raw value of 0x00180000 stays 0x00180000 after masking and gives 3 once
        /// shifted right by 19. The AMC and ClearPath subclasses override it to start at bit 20.
        /// </summary>
        public virtual uint Unused
        {
            get { return (RawDriveDetailStatus & 0xFFF80000) >> 19; }
            // Shifts the value left by 19 and ORs it into the word, so bits already set in that
            // range stay set and the named flags are untouched. For example, setting 3 on a raw
            // value of 0 gives 0x00180000.
            set { RawDriveDetailStatus |= 0xFFF80000 & (value << 19); }
        }

        /// <summary>
        /// True when any of the 32 bits is set, Unused bits included, and false only when the raw
        /// value is 0. The subclasses override this to look only at the low 20 bits.
        /// </summary>
        public virtual Boolean HasError
        {
            get
            {
                if (RawDriveDetailStatus == 0x00000000) { return false; }
                else return true;
            }
        }

        /// <summary>
        /// This is the single store behind every property. Assigning it replaces all flags at once,
        /// and 0 means no bit is set.
        /// </summary>
        public uint RawDriveDetailStatus { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Starts with every flag clear, since DEFAULT_RAW_DRIVE_DETAIL_STATUS is 0, so HasError is
        /// false.
        /// </summary>
        public DriveDetailStatusType()
        {
            const string method = "::DriveDetailStatusType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            RawDriveDetailStatus = DEFAULT_RAW_DRIVE_DETAIL_STATUS;
        }

        /// <summary>
        /// Takes the status word as given, with no masking. Bits beyond the named flags are kept
        /// and show up in Unused and HasError.
        /// </summary>
        public DriveDetailStatusType(uint statusBytes)
        {
            const string method = "::DriveDetailStatusType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            RawDriveDetailStatus = statusBytes;
        }

        public override string ToString()
        {
            const string method = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // Formats the word as 0x plus eight upper-case hex digits, zero padded; for example, a
            // raw value of 42 gives "0x0000002A".
            return "0x" + RawDriveDetailStatus.ToString("X08");
        }

        public string ToLongString()
        {
            const string method = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // The cast to the [Flags] enum prints the set bits as comma-separated names, so a raw
            // value of 0x00000005 gives "0x00000005: Exceeded_peak_drive_current,
            // Triggered_low_limit_switch". If any set bit has no name, or the raw value is 0, the
            // enum part prints as a decimal number instead.
            return ToString() + ": " + ((DriveDetailFlags)RawDriveDetailStatus).ToString();
        }

        /// <summary>
        /// Equality rests on RawDriveDetailStatus alone. A null argument, or one that is not a
        /// DriveDetailStatusType, gives false. Any subclass instance holding the same word compares
        /// equal, because the runtime type is not checked.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            const string method = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            if (obj == null) { return false; }
            var o = obj as DriveDetailStatusType;
            if (o == null) { return false; }

            return equals(this, o);
        }

        /// <summary>
        /// This typed overload is chosen when the argument is statically a DriveDetailStatusType;
        /// it makes the same comparison after rejecting null.
        /// </summary>
        public virtual Boolean Equals(DriveDetailStatusType value)
        {
            const string method = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            if (value == null) { return false; }
            return equals(this, value);
        }

        public override int GetHashCode()
        {
            const string method = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            return base.GetHashCode();
        }

        /// <summary>
        /// Builds a new base-type instance from the current word, whatever the runtime type of this
        /// object. Later changes to either object don't reach the other, because the word is a
        /// uint.
        /// </summary>
        public DriveDetailStatusType Clone()
        {
            const string method = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            return new DriveDetailStatusType(RawDriveDetailStatus);
        }

        /// <summary>
        /// The base version only traces; the AMC and ClearPath overrides trace and then call it.
        /// </summary>
        protected virtual void InitializeProperties()
        {
            const string method = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);
        }

        /// <summary>
        /// Two instances match exactly when their raw words match. Two nulls count as equal, and
        /// one null against an instance counts as unequal.
        /// </summary>
        private Boolean equals(DriveDetailStatusType a, DriveDetailStatusType b)
        {
            const string method = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            if (a == null && b == null) { return true; }
            if ((a == null) || (b == null)) { return false; }

            if (a.RawDriveDetailStatus != b.RawDriveDetailStatus) { return false; }

            return true;
        }

        #endregion Methods
    }
}
#endregion TELVOTEC
