using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A number kept within [Minimum, Maximum]; a value outside the bounds is refused with an
    /// OverflowException. ConstrainedIntegerType and ConstrainedFloatType compare in their own
    /// number type.
    /// </summary>
    [ComVisible(false)]
    public abstract class ConstrainedType<T> where T : struct
    {
        private readonly string className;
        private T value;

        public T Minimum { get; private set; }
        public T Maximum { get; private set; }

        public T Value
        {
            get { return value; }
            set
            {
                if (IsRefused(value))
                {
                    throw new OverflowException(className + ": value " + value.ToString()
                        + " is outside [" + Minimum.ToString() + ", " + Maximum.ToString() + "]");
                }
                this.value = value;
            }
        }

        /// <param name="className">Name of the derived class, for its messages.</param>
        protected ConstrainedType(string className, T value, T minimum, T maximum)
        {
            this.className = className;
            if (IsLess(maximum, minimum))
            {
                throw new ArgumentException(className + ": minimum " + minimum.ToString() + " > maximum " + maximum.ToString());
            }
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        /// <summary>
        /// Equal when value and bounds are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConstrainedType<T> other = obj as ConstrainedType<T>;
            if ((object)other == null)
            {
                return false;
            }
            return IsEqual(Value, other.Value) && IsEqual(Minimum, other.Minimum) && IsEqual(Maximum, other.Maximum);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ (Minimum.GetHashCode() << 8) ^ (Maximum.GetHashCode() << 16);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// a &lt; b in the number type.
        /// </summary>
        protected abstract bool IsLess(T a, T b);

        /// <summary>
        /// a == b in the number type.
        /// </summary>
        protected abstract bool IsEqual(T a, T b);

        /// <summary>
        /// True for a value that may not be kept: below Minimum or above Maximum.
        /// </summary>
        protected virtual bool IsRefused(T value)
        {
            return IsLess(value, Minimum) || IsLess(Maximum, value);
        }
    }
}
