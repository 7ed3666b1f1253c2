using System.Runtime.InteropServices;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// An integer kept within [Minimum, Maximum]; a value outside the bounds is refused with an
    /// OverflowException. Converts implicitly to int.
    /// </summary>
    [ComVisible(false)]
    public class ConstrainedIntegerType : ConstrainedType<int>
    {
        private const string className = "ConstrainedIntegerType";

        public ConstrainedIntegerType(int value, int minimum, int maximum)
            : base(className, value, minimum, maximum)
        {
        }

        public static implicit operator int(ConstrainedIntegerType constrainedInteger)
        {
            return constrainedInteger.Value;
        }

        protected override bool IsLess(int a, int b)
        {
            return a < b;
        }

        protected override bool IsEqual(int a, int b)
        {
            return a == b;
        }
    }
}
