using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A float kept within [Minimum, Maximum]; a value outside the bounds (or NaN) is refused with
    /// an OverflowException. Converts implicitly to float.
    /// </summary>
    [ComVisible(false)]
    public class ConstrainedFloatType : ConstrainedType<float>
    {
        private const string className = "ConstrainedFloatType";

        public ConstrainedFloatType(float value, float minimum, float maximum)
            : base(className, value, minimum, maximum)
        {
        }

        public static implicit operator float(ConstrainedFloatType constrainedFloat)
        {
            return constrainedFloat.Value;
        }

        protected override bool IsLess(float a, float b)
        {
            return a < b;
        }

        protected override bool IsEqual(float a, float b)
        {
            return a == b;
        }

        protected override bool IsRefused(float value)
        {
            return float.IsNaN(value) || base.IsRefused(value);
        }
    }
}
