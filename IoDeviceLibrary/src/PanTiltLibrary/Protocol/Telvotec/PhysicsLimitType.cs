/*
 * Keeps a pan and tilt pair of machine values together with a matching pair of percentages. The
 * constructors store the machine values and derive the percentages from them with toPercent.
 * SetPercentages works the other way: it stores the percentages and recomputes the machine values
 * with fromPercent. Equality, hashing and text use only the machine values. The properties are
 * public and settable one by one, so setting one member of a pair does not update the other.
 */
using System;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// A pan and tilt pair of machine limit values (speed, acceleration or deceleration) as the
    /// unit reports and takes them: 0 to 250 machine units, plus the same pair as 0 to 100 percent.
    /// </summary>
    [ComVisible(false)]
    public class PhysicsLimitType
    {
        #region Constants
        private const string className = nameof(PhysicsLimitType);

        public const int MINIMUM_MACHINE_VALUE = 0;
        public const int MAXIMUM_MACHINE_VALUE = 250;
        public const int MINIMUM_PERCENT = 0;
        public const int MAXIMUM_PERCENT = 100;
        #endregion // Constants

        #region Fields
        private ConstrainedIntegerType pan;
        private ConstrainedIntegerType tilt;
        private ConstrainedIntegerType panPercent;
        private ConstrainedIntegerType tiltPercent;
        #endregion // Fields

        #region Properties
        /// <summary>
        /// Pan limit in machine units.
        /// </summary>
        public virtual ConstrainedIntegerType Pan
        {
            get { return this.pan; }
            set { this.pan = value; }
        }

        /// <summary>
        /// Tilt limit in machine units.
        /// </summary>
        public virtual ConstrainedIntegerType Tilt
        {
            get { return this.tilt; }
            set { this.tilt = value; }
        }

        /// <summary>
        /// Pan limit as a percentage of the machine range.
        /// </summary>
        public virtual ConstrainedIntegerType PanPercent
        {
            get { return this.panPercent; }
            set { this.panPercent = value; }
        }

        /// <summary>
        /// Tilt limit as a percentage of the machine range.
        /// </summary>
        public virtual ConstrainedIntegerType TiltPercent
        {
            get { return this.tiltPercent; }
            set { this.tiltPercent = value; }
        }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// Both machine values start at 0, so both percentages also start at 0.
        /// </summary>
        public PhysicsLimitType()
            : this(MINIMUM_MACHINE_VALUE, MINIMUM_MACHINE_VALUE)
        {
        }

        public PhysicsLimitType(int pan, int tilt)
            : this(new ConstrainedIntegerType(pan, MINIMUM_MACHINE_VALUE, MAXIMUM_MACHINE_VALUE),
                   new ConstrainedIntegerType(tilt, MINIMUM_MACHINE_VALUE, MAXIMUM_MACHINE_VALUE))
        {
        }

        /// <summary>
        /// The given objects are stored by reference. Each percentage is worked out against that
        /// object's own Minimum and Maximum, not the 0 to 250 constants; for example, pan 125 in 0
        /// to 250 gives 50.
        /// </summary>
        public PhysicsLimitType(ConstrainedIntegerType pan, ConstrainedIntegerType tilt)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(PhysicsLimitType));
            this.pan = pan;
            this.tilt = tilt;
            this.panPercent = new ConstrainedIntegerType(toPercent(pan), MINIMUM_PERCENT, MAXIMUM_PERCENT);
            this.tiltPercent = new ConstrainedIntegerType(toPercent(tilt), MINIMUM_PERCENT, MAXIMUM_PERCENT);
        }
        #endregion // Constructors

        #region Methods
        /// <summary>
        /// Sets both limits from percentages of the machine range, e.g. 50 % of 0-250 gives 125.
        /// </summary>
        public virtual void SetPercentages(Int32 panPercentValue, Int32 tiltPercentValue)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(SetPercentages));
            PanPercent = new ConstrainedIntegerType(panPercentValue, MINIMUM_PERCENT, MAXIMUM_PERCENT);
            TiltPercent = new ConstrainedIntegerType(tiltPercentValue, MINIMUM_PERCENT, MAXIMUM_PERCENT);
            // The right side reads the old Pan, so its bounds carry over to the new value. The
            // machine value is scaled from the panPercentValue argument as passed, not from
            // PanPercent.Value.
            Pan = new ConstrainedIntegerType(fromPercent(panPercentValue, Pan), Pan.Minimum, Pan.Maximum);
            Tilt = new ConstrainedIntegerType(fromPercent(tiltPercentValue, Tilt), Tilt.Minimum, Tilt.Maximum);
        }

        /// <summary>
        /// Compares the machine values of two limits.
        /// </summary>
        public static Boolean Equals(PhysicsLimitType a, PhysicsLimitType b)
        {
            // This reference check covers two cases: the same instance, and both arguments being
            // null.
            if ((object)a == (object)b)
            {
                return true;
            }

            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            // Only the machine values are compared, so the percentage fields play no part in
            // equality.
            return a.Pan.Value == b.Pan.Value && a.Tilt.Value == b.Tilt.Value;
        }

        public static Boolean operator ==(PhysicsLimitType a, PhysicsLimitType b)
        {
            return PhysicsLimitType.Equals(a, b);
        }

        public static Boolean operator !=(PhysicsLimitType a, PhysicsLimitType b)
        {
            return !PhysicsLimitType.Equals(a, b);
        }

        public override Boolean Equals(object obj)
        {
            return PhysicsLimitType.Equals(this, obj as PhysicsLimitType);
        }

        public override Int32 GetHashCode()
        {
            // Pan is shifted up 16 bits and combined with tilt by XOR. With values from 0 to 250
            // the two parts do not overlap; for example, (125, 50) gives 0x7D0032. Equal instances
            // share the values used here, so they get the same hash.
            return (this.Pan.Value << 16) ^ this.Tilt.Value;
        }

        /// <summary>
        /// Returns "(pan, tilt)" in machine units.
        /// </summary>
        public override string ToString()
        {
            return "(" + this.Pan.Value.ToString() + ", " + this.Tilt.Value.ToString() + ")";
        }

        private static int toPercent(ConstrainedIntegerType value)
        {
            int range = value.Maximum - value.Minimum;
            // An empty or inverted range returns 0 percent instead of dividing by zero.
            if (range <= 0)
            {
                return MINIMUM_PERCENT;
            }
            // Math.Round rounds a midpoint to the even neighbour by default. For example, 3 in 0
            // to 250 gives 1.2, which rounds to 1.
            return (int)Math.Round((value.Value - value.Minimum) * 100.0 / range);
        }

        private static int fromPercent(int percent, ConstrainedIntegerType limit)
        {
            // The integer product is divided as a double before rounding. For example, 33 percent
            // of 0 to 250 gives 8250 / 100.0 = 82.5, which rounds to 82.
            return limit.Minimum + (int)Math.Round(percent * (limit.Maximum - limit.Minimum) / 100.0);
        }
        #endregion // Methods
    }
}
