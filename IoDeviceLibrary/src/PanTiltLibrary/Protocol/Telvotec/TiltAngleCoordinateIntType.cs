using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Tilt angle in whole degrees, bounded to the raw tilt range (TiltAngleCoordinateRawType).
    /// </summary>
    [ComVisible(false)]
    public class TiltAngleCoordinateIntType : ConstrainedIntegerType
    {
        public const int MINIMUM = TiltAngleCoordinateRawType.MINIMUM / 100;
        public const int MAXIMUM = TiltAngleCoordinateRawType.MAXIMUM / 100;

        public TiltAngleCoordinateIntType(int angle)
            : base(angle, MINIMUM, MAXIMUM)
        {
        }
    }
}
