/*
 * Keeps a pan angle and a tilt angle, each a constrained float type carrying its own value and
 * bounds. Constructors either leave each axis at its class bounds or bound it by a soft-limit list
 * indexed by axis direction. Clone, ToString and Parse copy or rebuild the pair, with Parse always
 * giving class bounds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pair of pan and tilt angles in degrees. Equality compares both axes by value, and the text
    /// form is "(pan,tilt)", which Parse reads back.
    /// </summary>
    [ComVisible(false)]
    public class CoordinatesFloatType
    {
        private const string className = "CoordinatesFloatType";

        public PanAngleCoordinateFloatType Pan { get; set; }

        public TiltAngleCoordinateFloatType Tilt { get; set; }

        public CoordinatesFloatType()
            : this(0.0F, 0.0F)
        {
        }

        public CoordinatesFloatType(float panAngle, float tiltAngle)
            : this(new PanAngleCoordinateFloatType(panAngle), new TiltAngleCoordinateFloatType(tiltAngle))
        {
        }

        public CoordinatesFloatType(PanAngleCoordinateFloatType panAngle, TiltAngleCoordinateFloatType tiltAngle)
        {
            Pan = panAngle;
            Tilt = tiltAngle;
        }

        /// <summary>
        /// The angles are bounded by the four limits, indexed by AxisDirectionType (the same rule as
        /// CoordinatesRawType); on a faulty list the class bounds are used.
        /// </summary>
        public CoordinatesFloatType(float panAngle, float tiltAngle, List<SoftLimitType> softLimits)
        {
            String methodName = "::CoordinatesFloatType(float, float, List<SoftLimitType>)";
            // Any exception while reading the list ends up here, such as a null list or an index
            // past the end of a list with fewer than four limits.
            try
            {
                Pan = new PanAngleCoordinateFloatType(panAngle, softLimits[(int)AxisDirectionType.Counterclockwise].AngleFloat.Value, softLimits[(int)AxisDirectionType.Clockwise].AngleFloat.Value);
                Tilt = new TiltAngleCoordinateFloatType(tiltAngle, softLimits[(int)AxisDirectionType.Down].AngleFloat.Value, softLimits[(int)AxisDirectionType.Up].AngleFloat.Value);
            }
            catch (Exception exception)
            {
                // The error is traced, and both axes are rebuilt with the given angles, so a Pan
                // already set before Tilt failed is replaced as well.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR + 2, className + methodName + ": " + exception.ToString());
                Pan = new PanAngleCoordinateFloatType(panAngle);
                Tilt = new TiltAngleCoordinateFloatType(tiltAngle);
            }
        }

        public CoordinatesFloatType Clone()
        {
            // New angle objects are built with the same value and bounds, so the copy shares no
            // Pan or Tilt instance with this one.
            return new CoordinatesFloatType(new PanAngleCoordinateFloatType(Pan.Value, Pan.Minimum, Pan.Maximum, true), new TiltAngleCoordinateFloatType(Tilt.Value, Tilt.Minimum, Tilt.Maximum, true));
        }

        /// <summary>
        /// Returns null when the text is not "(pan,tilt)".
        /// </summary>
        public static CoordinatesFloatType TryParse(string value)
        {
            try
            {
                return Parse(value);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + "::TryParse: " + exception.Message);
                return null;
            }
        }

        public static CoordinatesFloatType Parse(string value)
        {
            // Every leading '(' and trailing ')' is stripped after trimming, so " (12.5,-3) "
            // becomes "12.5,-3" and splits into "12.5" and "-3"; text without parentheses parses
            // too.
            string[] values = value.Trim().TrimStart('(').TrimEnd(')').Split(',');
            // "(1,2,3)" splits into three parts and is rejected here; a malformed number instead
            // throws from float.Parse below.
            if (values.Length != 2)
            {
                throw new FormatException(className + "::Parse: " + value);
            }
            // The parsed angles take the class bounds of their types, not any soft limits.
            return new CoordinatesFloatType(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture));
        }

        public static bool operator ==(CoordinatesFloatType a, CoordinatesFloatType b)
        {
            // Also covers both operands being null.
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }
            // The casts to object keep these null checks from calling this operator again.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // Only the values are compared; two pairs with equal angles but different bounds are
            // equal.
            return a.Pan.Value == b.Pan.Value && a.Tilt.Value == b.Tilt.Value;
        }

        public static bool operator !=(CoordinatesFloatType a, CoordinatesFloatType b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == (obj as CoordinatesFloatType);
        }

        public override int GetHashCode()
        {
            return Pan.Value.GetHashCode() ^ Tilt.Value.GetHashCode();
        }

        public override String ToString()
        {
            // Invariant culture keeps '.' as the decimal mark, so it cannot clash with the ','
            // separator that Parse splits on.
            return "(" + Pan.Value.ToString(CultureInfo.InvariantCulture) + "," + Tilt.Value.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
