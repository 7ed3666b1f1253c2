using System;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Travel limit for a single axis direction. It holds the raw count together with its float and
    /// integer angle forms, each bounded by the range of the matching axis.
    /// </summary>
    [ComVisible(false)]
    public class SoftLimitType
    {
        #region Class Constants
      
        private const string className = "SoftLimitType";

        public const int DEFAULT_RAW_PAN_MAXIMUM = 21000;
        public const int DEFAULT_RAW_PAN_MINIMUM = -21000;
        public const int DEFAULT_RAW_TILT_MAXIMUM = 9500;
        public const int DEFAULT_RAW_TILT_MINIMUM = -9500;
        /// <summary>
        /// For the defaults, the pan total is 21000 - (-21000) = 42000 and the tilt total is 9500 -
        /// (-9500) = 19000.
        /// </summary>
        public const int DEFAULT_RAW_PAN_TOTAL = DEFAULT_RAW_PAN_MAXIMUM - DEFAULT_RAW_PAN_MINIMUM;
        public const int DEFAULT_RAW_TILT_TOTAL = DEFAULT_RAW_TILT_MAXIMUM - DEFAULT_RAW_TILT_MINIMUM;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the axis direction.
        /// </summary>
        /// <value>The axis direction.</value>
        public AxisDirectionType AxisDirection { get; set; }

        /// <summary>
        /// Gets or sets the angle raw.
        /// </summary>
        /// <value>The angle raw.</value>
        public ConstrainedIntegerType AngleRaw { get; set; }
        
        /// <summary>
        /// Gets the angle float.
        /// </summary>
        /// <value>The angle float.</value>
        public ConstrainedFloatType AngleFloat { get; private set; }

        /// <summary>
        /// Gets the angle int.
        /// </summary>
        /// <value>The angle int.</value>
        public ConstrainedIntegerType AngleInt { get; private set; }

        /// <summary>
        /// Gets the raw pan maximum.
        /// </summary>
        /// <value>The raw pan maximum.</value>
        protected int RawPanMaximum { get; private set; }

        /// <summary>
        /// Gets the raw pan minimum.
        /// </summary>
        /// <value>The raw pan minimum.</value>
        protected int RawPanMinimum { get; private set; }

        /// <summary>
        /// Gets the raw tilt maximum.
        /// </summary>
        /// <value>The raw tilt maximum.</value>
        protected int RawTiltMaximum { get; private set; }

        /// <summary>
        /// Gets the raw tilt minimum.
        /// </summary>
        /// <value>The raw tilt minimum.</value>
        protected int RawTiltMinimum { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftLimitType"/> class.
        /// </summary>
        public SoftLimitType()
        {
            String methodName = "::SoftLimitType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // The default pan range is plus or minus 32700, taken from the raw pan class.
            RawPanMaximum = PanAngleCoordinateRawType.MAXIMUM;
            RawPanMinimum = -RawPanMaximum;
            // The tilt maximum is set to the full default span of 19000, not to
            // DEFAULT_RAW_TILT_MAXIMUM (9500). That matches the bounds of the raw tilt class.
            RawTiltMaximum = DEFAULT_RAW_TILT_TOTAL;
            RawTiltMinimum = -RawTiltMaximum;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftLimitType"/> class.
        /// </summary>
        /// <param name="rawPanMaximum">The raw pan maximum.</param>
        /// <param name="rawPanMinimum">The raw pan minimum.</param>
        /// <param name="rawTiltMaximum">The raw tilt maximum.</param>
        /// <param name="rawTiltMinimum">The raw tilt minimum.</param>
        public SoftLimitType(int rawPanMaximum, int rawPanMinimum, int rawTiltMaximum, int rawTiltMinimum)
        {
            String methodName = "::SoftLimitType(int, int, int, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            RawPanMaximum = rawPanMaximum;
            RawPanMinimum = rawPanMinimum;
            RawTiltMaximum = rawTiltMaximum;
            RawTiltMinimum = rawTiltMinimum;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Updates the properties.
        /// </summary>
        /// <param name="softLimitAxisAndDirection">The soft limit axis and direction.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="zeroOffsetAngle">The zero offset angle.</param>
        public void UpdateProperties(AxisDirectionType softLimitAxisAndDirection, float angle, CoordinatesRawType zeroOffsetAngle)
        {
            String methodName = "::SoftLimitType(AxisDirectionType, float, CoordinatesRawType)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // The angle is scaled by 100 and truncated toward zero. For example, 12.345 becomes
            // 1234.
            initializeProperties(softLimitAxisAndDirection, (int)(angle * 100), zeroOffsetAngle);
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        /// <param name="softLimitAxisAndDirection">The soft limit axis and direction.</param>
        /// <param name="rawAngle">The raw angle.</param>
        /// <param name="zeroOffsetAngle">The zero offset angle.</param>
        public void UpdateProperties(AxisDirectionType softLimitAxisAndDirection, int rawAngle, CoordinatesRawType zeroOffsetAngle)
        {
            String methodName = "::SoftLimitType(AxisDirectionType, int, CoordinatesRawType)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            initializeProperties(softLimitAxisAndDirection, rawAngle, zeroOffsetAngle);
        }

        /// <summary>
        /// Return a string that represents the current object.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            String methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // AngleRaw stays null until UpdateProperties has run, so calling ToString before that
            // throws.
            String svalue = "AxisDirection: " + AxisDirection.ToString() + 
                ", Angle: " + AngleRaw.ToString();
            return svalue;
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>SoftLimitType.</returns>
        public SoftLimitType Clone()
        {
            String methodName = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // The zero offset argument is not used by initializeProperties, so an empty
            // CoordinatesRawType is enough here. Clone needs AngleRaw to be set already.
            SoftLimitType softLimitType = new SoftLimitType(RawPanMaximum, RawPanMinimum, RawTiltMaximum, RawTiltMinimum);
            softLimitType.UpdateProperties(AxisDirection, AngleRaw.Value, new CoordinatesRawType());
            return softLimitType;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            String methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            if (obj == null)
            {
                return false;
            }

            SoftLimitType softLimitType = obj as SoftLimitType;
            if (softLimitType == null)
            {
                return false;
            }

            return equals(this, softLimitType);
        }

        /// <summary>
        /// Determines whether the specified <see cref="SoftLimitType" />, is equal to this instance.
        /// </summary>
        /// <param name="value">The <see cref="SoftLimitType" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="SoftLimitType" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public virtual bool Equals(SoftLimitType value)
        {
            String methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            if (value == null)
            {
                return false;
            }
            return equals(this, value);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
        public override int GetHashCode()
        {
            String methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // The hash is based on identity, while Equals compares values. Two equal instances can
            // therefore hash differently, which affects hash-based collections.
            return base.GetHashCode();
        }

        /// <summary>
        /// Try to parse the encapsulated value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>SoftLimitType</returns>
        /// This method returns null if the parse fails
        public static SoftLimitType TryParse(string value)
        {
            String methodName = "::TryParse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            try
            {
                return Parse(value);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR + 2, className + methodName + ": " + exception.ToString());
                
                return null;
            }
        }

        #region Private Methods

        /// <summary>
        /// Parse the encapsulated value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>SoftLimitType</returns>
        /// This method returns null if the string is null or empty.
        /// This method throws FormatException for unexpected string.
        public static SoftLimitType Parse(string value)
        {
            String methodName = "::Parse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            // Null or empty input returns null without throwing. Every other malformed input
            // throws.
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }

            String[] tokens = value.Split(new char[] { ',' });
            if (tokens == null)
            {
                return null;
            }
            // The expected form is "Label: Direction,Label:Number". The first label part must
            // contain exactly one colon, and the single character after it, normally a space, is
            // dropped. This matches ToString, which writes "AxisDirection: X, Angle: N".
            if (tokens.Length != 2)
            {
                throw new FormatException(className + methodName + ": " + value);
            }

            String[] axisToken = tokens[0].Split(new char[] { ':' });
            if (axisToken.Length != 2)
            {
                throw new FormatException(className + methodName + ": " + value);
            }
            // Enum.Parse is case-sensitive here. Unknown names throw ArgumentException, and
            // numeric strings are accepted as enum values.
            AxisDirectionType softLimitAxisAndDirection = (AxisDirectionType)Enum.Parse(typeof(AxisDirectionType), axisToken[1].Substring(1));

            String[] angleToken = tokens[1].Split(new char[] { ':' });
            if (angleToken.Length != 2)
            {
                throw new FormatException(className + methodName + ": " + value);
            }
            // int.Parse tolerates the leading space that ToString writes after "Angle:".
            int rawAngle = int.Parse(angleToken[1]);

            // Parsed limits always use the default ranges, so custom ranges set through the
            // four-argument constructor are lost in a round trip.
            SoftLimitType softLimitType = new SoftLimitType();
            softLimitType.UpdateProperties(softLimitAxisAndDirection, rawAngle, new CoordinatesRawType());

            return softLimitType;
        }

        /// <summary>
        /// Initializes the properties.
        /// </summary>
        /// <param name="softLimitAxisAndDirection">The soft limit axis and direction.</param>
        /// <param name="rawAngle">The raw angle.</param>
        /// <param name="zeroOffsetAngle">The zero offset angle.</param>
        private void initializeProperties(AxisDirectionType softLimitAxisAndDirection, int rawAngle, CoordinatesRawType zeroOffsetAngle)
        {
            String methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            AxisDirection = softLimitAxisAndDirection;
            int maximum;
            int minimum;

            // Clockwise and Counterclockwise pick the pan range. Every other direction uses the
            // tilt range.
            if ((softLimitAxisAndDirection == AxisDirectionType.Clockwise) || (softLimitAxisAndDirection == AxisDirectionType.Counterclockwise))
            {
                maximum = RawPanMaximum;
                minimum = RawPanMinimum;
            }
            else
            {
                maximum = RawTiltMaximum;
                minimum = RawTiltMinimum;
            }
            try
            {
                // AngleRaw is assigned first, so if a later step throws, the fallback below
                // replaces all three properties together and they stay consistent with each other.
                AngleRaw = new ConstrainedIntegerType(rawAngle, minimum, maximum);

                float rawAngleType = MoxaResponse.ConvertRawAngleToFloat(rawAngle);
                float minimumType = MoxaResponse.ConvertRawAngleToFloat(minimum);
                float maximumType = MoxaResponse.ConvertRawAngleToFloat(maximum);
                AngleFloat = new ConstrainedFloatType(rawAngleType, minimumType, maximumType);
                // The integer conversion is stored in a float variable and then cast back to int,
                // so values beyond about 2^24 could lose precision.
                rawAngleType = MoxaResponse.ConvertRawAngleToInt(rawAngle);
                minimumType = MoxaResponse.ConvertRawAngleToInt(minimum);
                maximumType = MoxaResponse.ConvertRawAngleToInt(maximum);
                AngleInt = new ConstrainedIntegerType((int)rawAngleType, (int)minimumType, (int)maximumType);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR + 2, className + methodName + ": " + exception.ToString());

                // The fallback uses the fixed class bounds of each axis type instead of the
                // configured range.
                if ((softLimitAxisAndDirection == AxisDirectionType.Clockwise) || (softLimitAxisAndDirection == AxisDirectionType.Counterclockwise))
                {
                    AngleRaw = new PanAngleCoordinateRawType(rawAngle);
                    float rawAngleType = MoxaResponse.ConvertRawAngleToFloat(rawAngle);
                    AngleFloat = new PanAngleCoordinateFloatType(rawAngleType);
                    // This converts from the float angle, truncating it toward zero, whereas the
                    // try block used ConvertRawAngleToInt.
                    AngleInt = new PanAngleCoordinateIntType((int)rawAngleType);
                }
                else
                {
                    AngleRaw = new TiltAngleCoordinateRawType(rawAngle);
                    float rawAngleType = MoxaResponse.ConvertRawAngleToFloat(rawAngle);
                    AngleFloat = new TiltAngleCoordinateFloatType(rawAngleType);
                    AngleInt = new TiltAngleCoordinateIntType((int)rawAngleType);
                }
            }
        }

        /// <summary>
        /// Determines whether the specified a is equal.
        /// </summary>
        /// <param name="a">a</param>
        /// <param name="b">b</param>
        /// <returns>Returns true if the softLimits are equal; else returns false.</returns>
        private bool equals(SoftLimitType a, SoftLimitType b)
        {
            String methodName = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            if ((a == null) && (b == null))
            {
                return true;
            }
            if ((a == null) || (b == null))
            {
                return false;
            }
            if (a.AxisDirection != b.AxisDirection)
            {
                return false;
            }
            // A null angle on both sides counts as a match. A null angle on only one side counts
            // as a mismatch.
            if ((a.AngleRaw == null) || (b.AngleRaw == null))
            {
                if (a.AngleRaw != null || b.AngleRaw != null)
                {
                    return false;
                }
            }
            else if (!a.AngleRaw.Equals(b.AngleRaw))
            {
                return false;
            }
            if ((a.AngleFloat == null) || (b.AngleFloat == null))
            {
                if (a.AngleFloat != null || b.AngleFloat != null)
                {
                    return false;
                }
            }
            else if (!a.AngleFloat.Equals(b.AngleFloat))
            {
                return false;
            }
            if ((a.AngleInt == null) || (b.AngleInt == null))
            {
                if (a.AngleInt != null || b.AngleInt != null)
                {
                    return false;
                }
            }
            else if (!a.AngleInt.Equals(b.AngleInt))
            {
                return false;
            }
            // The configured ranges take part in equality, so the same angle under different
            // ranges compares unequal.
            if (a.RawPanMaximum != b.RawPanMaximum)
            {
                return false;
            }
            if (a.RawPanMinimum != b.RawPanMinimum)
            {
                return false;
            }
            if (a.RawTiltMaximum != b.RawTiltMaximum)
            {
                return false;
            }
            if (a.RawTiltMinimum != b.RawTiltMinimum)
            {
                return false;
            }

            return true;
        }
        #endregion
        #endregion
    }
}
