using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pair of pan and tilt angles in whole degrees; the text form is "(pan,tilt)".
    /// </summary>
    [ComVisible(false)]
    public class CoordinatesIntType
    {
        private const string className = "CoordinatesIntType";

        public ConstrainedIntegerType Pan { get; set; }

        public ConstrainedIntegerType Tilt { get; set; }

        public CoordinatesIntType(int panAngle, int tiltAngle)
        {
            Pan = new PanAngleCoordinateIntType(panAngle);
            Tilt = new TiltAngleCoordinateIntType(tiltAngle);
        }

        /// <summary>
        /// The angles are bounded by the four limits, indexed by AxisDirectionType; on a faulty list
        /// the class bounds are used.
        /// </summary>
        public CoordinatesIntType(int panAngle, int tiltAngle, List<SoftLimitType> softLimits)
        {
            String methodName = "::CoordinatesIntType(int, int, List<SoftLimitType>)";
            try
            {
                Pan = new ConstrainedIntegerType(panAngle, softLimits[(int)AxisDirectionType.Counterclockwise].AngleInt.Value, softLimits[(int)AxisDirectionType.Clockwise].AngleInt.Value);
                Tilt = new ConstrainedIntegerType(tiltAngle, softLimits[(int)AxisDirectionType.Down].AngleInt.Value, softLimits[(int)AxisDirectionType.Up].AngleInt.Value);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR + 2, className + methodName + ": " + exception.ToString());
                Pan = new PanAngleCoordinateIntType(panAngle);
                Tilt = new TiltAngleCoordinateIntType(tiltAngle);
            }
        }

        public override String ToString()
        {
            return "(" + Pan.Value.ToString() + "," + Tilt.Value.ToString() + ")";
        }
    }
}
