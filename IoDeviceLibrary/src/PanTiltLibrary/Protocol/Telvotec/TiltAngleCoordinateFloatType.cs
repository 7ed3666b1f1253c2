using System;
using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Tilt angle in degrees, bounded by default to the raw tilt range (TiltAngleCoordinateRawType) in
    /// hundredths of a degree.
    /// </summary>
    [ComVisible(false)]
    public class TiltAngleCoordinateFloatType : AngleCoordinateFloatType
    {
        private const string className = "TiltAngleCoordinateFloatType";

        public const float MINIMUM = TiltAngleCoordinateRawType.MINIMUM / 100.0F;
        public const float MAXIMUM = TiltAngleCoordinateRawType.MAXIMUM / 100.0F;

        public TiltAngleCoordinateFloatType()
            : base(0.0F, MINIMUM, MAXIMUM)
        {
        }

        public TiltAngleCoordinateFloatType(float angle)
            : base(angle, MINIMUM, MAXIMUM)
        {
        }

        /// <summary>
        /// Bounds outside the class limits are only traced, unless ignoreConstraints is set.
        /// </summary>
        public TiltAngleCoordinateFloatType(float angle, float minimum, float maximum, bool ignoreConstraints = false)
            : base(className, angle, minimum, maximum, MINIMUM, MAXIMUM, ignoreConstraints)
        {
        }
    }
}
