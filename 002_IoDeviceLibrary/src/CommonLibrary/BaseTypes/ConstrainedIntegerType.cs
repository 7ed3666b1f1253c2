using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// An integer kept within [Minimum, Maximum]; a value outside the bounds is refused with an
    /// OverflowException. Converts implicitly to int.
    /// </summary>
    [ComVisible(false)]
    public class ConstrainedIntegerType
    {
        private const string className = "ConstrainedIntegerType";
        private int value;

        public int Minimum { get; private set; }
        public int Maximum { get; private set; }

        public int Value
        {
            get { return value; }
            set
            {
                if ((value < Minimum) || (value > Maximum))
                {
                    throw new OverflowException(className + ": value " + value.ToString()
                        + " is outside [" + Minimum.ToString() + ", " + Maximum.ToString() + "]");
                }
                this.value = value;
            }
        }

        public ConstrainedIntegerType(int value, int minimum, int maximum)
        {
            if (minimum > maximum)
            {
                throw new ArgumentException(className + ": minimum " + minimum.ToString() + " > maximum " + maximum.ToString());
            }
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        public static implicit operator int(ConstrainedIntegerType constrainedInteger)
        {
            return constrainedInteger.Value;
        }

        /// <summary>
        /// Equal when value and bounds are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConstrainedIntegerType other = obj as ConstrainedIntegerType;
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
