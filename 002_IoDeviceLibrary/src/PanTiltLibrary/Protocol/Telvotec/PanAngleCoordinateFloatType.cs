using System;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pan angle in degrees, bounded by default to the raw pan range (PanAngleCoordinateRawType) in
    /// hundredths of a degree.
    /// </summary>
    [ComVisible(false)]
    public class PanAngleCoordinateFloatType : ConstrainedFloatType
    {
        private const string className = "PanAngleCoordinateFloatType";

        public const float MINIMUM = PanAngleCoordinateRawType.MINIMUM / 100.0F;
        public const float MAXIMUM = PanAngleCoordinateRawType.MAXIMUM / 100.0F;

        public PanAngleCoordinateFloatType()
            : base(0.0F, MINIMUM, MAXIMUM)
        {
        }

        public PanAngleCoordinateFloatType(float angle)
            : base(angle, MINIMUM, MAXIMUM)
        {
        }

        /// <summary>
        /// Bounds outside the class limits are only traced, unless ignoreConstraints is set.
        /// </summary>
        public PanAngleCoordinateFloatType(float angle, float minimum, float maximum, bool ignoreConstraints = false)
            : base(angle, assertBound(minimum, ignoreConstraints), assertBound(maximum, ignoreConstraints))
        {
        }

        private static float assertBound(float value, bool ignoreConstraints)
        {
            if (!ignoreConstraints && (value < MINIMUM || value > MAXIMUM))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + "::assertBound: Value (" + value.ToString() + ") is outside the constraints (" + MINIMUM.ToString() + ", " + MAXIMUM.ToString() + ").");
            }
            return value;
        }
    }
}
