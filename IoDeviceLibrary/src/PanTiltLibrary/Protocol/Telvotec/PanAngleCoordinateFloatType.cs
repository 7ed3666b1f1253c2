using System;
using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pan angle in degrees, bounded by default to the raw pan range (PanAngleCoordinateRawType) in
    /// hundredths of a degree.
    /// </summary>
    [ComVisible(false)]
    public class PanAngleCoordinateFloatType : AngleCoordinateFloatType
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
            : base(className, angle, minimum, maximum, MINIMUM, MAXIMUM, ignoreConstraints)
        {
        }
    }
}
