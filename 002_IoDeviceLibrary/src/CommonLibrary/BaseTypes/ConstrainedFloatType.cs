using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A float kept within [Minimum, Maximum]; a value outside the bounds (or NaN) is refused with
    /// an OverflowException. Converts implicitly to float.
    /// </summary>
    [ComVisible(false)]
    public class ConstrainedFloatType
    {
        private const string className = "ConstrainedFloatType";
        private float value;

        public float Minimum { get; private set; }
        public float Maximum { get; private set; }

        public float Value
        {
            get { return value; }
            set
            {
                if (float.IsNaN(value) || (value < Minimum) || (value > Maximum))
                {
                    throw new OverflowException(className + ": value " + value.ToString()
                        + " is outside [" + Minimum.ToString() + ", " + Maximum.ToString() + "]");
                }
                this.value = value;
            }
        }

        public ConstrainedFloatType(float value, float minimum, float maximum)
        {
            if (minimum > maximum)
            {
                throw new ArgumentException(className + ": minimum " + minimum.ToString() + " > maximum " + maximum.ToString());
            }
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        public static implicit operator float(ConstrainedFloatType constrainedFloat)
        {
            return constrainedFloat.Value;
        }

        /// <summary>
        /// Equal when value and bounds are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConstrainedFloatType other = obj as ConstrainedFloatType;
            if ((object)other == null)
            {
                return false;
            }
            return (Value == other.Value) && (Minimum == other.Minimum) && (Maximum == other.Maximum);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ (Minimum.GetHashCode() << 8) ^ (Maximum.GetHashCode() << 16);
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
