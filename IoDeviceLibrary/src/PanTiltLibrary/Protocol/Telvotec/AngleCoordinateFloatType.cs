using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Base of the pan and tilt angles in degrees: given bounds are checked against the class limits
    /// of the derived type.
    /// </summary>
    [ComVisible(false)]
    public abstract class AngleCoordinateFloatType : ConstrainedFloatType
    {
        protected AngleCoordinateFloatType(float angle, float minimum, float maximum)
            : base(angle, minimum, maximum)
        {
        }

        /// <summary>
        /// Bounds outside the class limits (classMinimum, classMaximum) are only traced, unless
        /// ignoreConstraints is set.
        /// </summary>
        protected AngleCoordinateFloatType(string className, float angle, float minimum, float maximum, float classMinimum, float classMaximum, bool ignoreConstraints)
            : base(angle, assertBound(className, minimum, classMinimum, classMaximum, ignoreConstraints), assertBound(className, maximum, classMinimum, classMaximum, ignoreConstraints))
        {
        }

        private static float assertBound(string className, float value, float classMinimum, float classMaximum, bool ignoreConstraints)
        {
            if (!ignoreConstraints && (value < classMinimum || value > classMaximum))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + "::assertBound: Value (" + value.ToString() + ") is outside the constraints (" + classMinimum.ToString() + ", " + classMaximum.ToString() + ").");
            }
            return value;
        }
    }
}
