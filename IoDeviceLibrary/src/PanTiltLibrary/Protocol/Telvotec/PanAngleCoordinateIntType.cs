using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pan angle in whole degrees, bounded to the raw pan range (PanAngleCoordinateRawType).
    /// </summary>
    [ComVisible(false)]
    public class PanAngleCoordinateIntType : ConstrainedIntegerType
    {
        public const int MINIMUM = PanAngleCoordinateRawType.MINIMUM / 100;
        public const int MAXIMUM = PanAngleCoordinateRawType.MAXIMUM / 100;

        public PanAngleCoordinateIntType(int angle)
            : base(angle, MINIMUM, MAXIMUM)
        {
        }
    }
}
