using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// A setpoint (stored position) number as sent in one byte of a setpoint command.
    /// </summary>
    [ComVisible(false)]
    public class SetpointType : ConstrainedIntegerType
    {
        public const int MINIMUM = byte.MinValue;
        public const int MAXIMUM = byte.MaxValue;

        public SetpointType(int number)
            : base(number, MINIMUM, MAXIMUM)
        {
        }
    }
}
