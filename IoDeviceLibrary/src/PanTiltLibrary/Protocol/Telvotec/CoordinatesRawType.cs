/*
 * Holds one pan and tilt position as a pair of raw axis values. It has a text form "(pan,tilt)"
 * that ToString writes and Parse reads back. Constructors build each axis with its class default
 * limits, or with limits scaled from a list of four soft limits. Parse and TryParse always give
 * default limits, so a round trip through ToString keeps the values but not custom limits. The ==
 * and != operators and both Equals methods all end in the static equals helper, which compares the
 * axes one after the other.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;

using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public class CoordinatesRawType 
    {
        #region Class Constants
      
        /// <summary>
        /// Prefixed, together with each method's own name, to every trace message and exception
        /// text this class produces.
        /// </summary>
        private const string className = "CoordinatesRawType";
        #endregion

        #region Public Properties

        /// <summary>
        /// Raw value of Pan angle for the Pan Tilt. This value represents
        /// the number of pulses from idle.
        /// </summary>
        public PanAngleCoordinateRawType Pan { get; set; }

        /// <summary>
        /// Raw value of Tilt angle for the Pan Tilt. This value represents
        /// the number of pulses from idle.
        /// </summary>
        public TiltAngleCoordinateRawType Tilt { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinatesRawType"/> class.
        /// </summary>
        public CoordinatesRawType()
        {
            String methodName = "::CoordinatesRawType()";
            // Each member traces its entry at verbose level VERBOSE + 1; these calls only log and
            // do not change any result.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            // Both axes start at value 0 with their class default limits, so neither property is
            // null after this constructor.
            Pan = new PanAngleCoordinateRawType();
            Tilt = new TiltAngleCoordinateRawType();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinatesRawType"/> class.
        /// </summary>
        /// <param name="panAngle">The pan angle.</param>
        /// <param name="tiltAngle">The tilt angle.</param>
        public CoordinatesRawType(int panAngle, int tiltAngle)
        {
            String methodName = "::CoordinatesRawType(int, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            Pan = new PanAngleCoordinateRawType(panAngle);
            Tilt = new TiltAngleCoordinateRawType(tiltAngle);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinatesRawType"/> class.
        /// </summary>
        /// <param name="panAngle">The pan angle.</param>
        /// <param name="tiltAngle">The tilt angle.</param>
        public CoordinatesRawType(PanAngleCoordinateRawType panAngle, TiltAngleCoordinateRawType tiltAngle)
        {
            String methodName = "::CoordinatesRawType(PanAngleCoordinateType, TiltAngleCoordinateType)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            // The given objects are stored by reference, not cloned, so the caller and this
            // coordinate share them, and a null argument leaves that axis null.
            Pan = panAngle;
            Tilt = tiltAngle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinatesRawType"/> class.
        /// </summary>
        /// <param name="panAngle">The pan angle.</param>
        /// <param name="tiltAngle">The tilt angle.</param>
        public CoordinatesRawType(int panAngle, int tiltAngle, List<SoftLimitType> softLimits)
        {
            String methodName = "::CoordinatesRawType(PanAngleCoordinateType, TiltAngleCoordinateType, List<SoftLimitType>)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            // The list must be present and hold exactly four entries, because it is indexed below
            // by casting the directions Clockwise, Counterclockwise, Up and Down to int, so each
            // limit must sit at its direction's enum value.
            if (softLimits == null)
            {
                throw new ArgumentNullException(className + methodName + "softLimits == null");
            }
            if (softLimits.Count != 4)
            {
                throw new ArgumentOutOfRangeException(className + methodName + "softLimits.Count != " + 4.ToString());
            }

            // Any failure while reading the limits or building an axis with them lands in the
            // catch below instead of leaving the constructor.
            try
            {
                {
                    // The angle is scaled by 100 and rounded before the cast, so its fraction is
                    // kept: 12.75 becomes 1275. AngleFloat converts implicitly to float.
                    int maximum = (int)Math.Round(softLimits[(int)AxisDirectionType.Clockwise].AngleFloat * 100);
                    int minimum = (int)Math.Round(softLimits[(int)AxisDirectionType.Counterclockwise].AngleFloat * 100);

                    // Pan's range runs from the counterclockwise limit up to the clockwise limit;
                    // limit angles of -45.5 and 90 give minimum -4550 and maximum 9000.
                    Pan = new PanAngleCoordinateRawType(panAngle, minimum, maximum);
                }
                {
                    int maximum = (int)Math.Round(softLimits[(int)AxisDirectionType.Up].AngleFloat * 100);
                    int minimum = (int)Math.Round(softLimits[(int)AxisDirectionType.Down].AngleFloat * 100);

                    Tilt = new TiltAngleCoordinateRawType(tiltAngle, minimum, maximum);
                }
            }
            catch (Exception exception)
            {
                // The error is only logged and not rethrown, so the caller gets a coordinate with
                // default limits and no sign that the soft limits were not used.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR + 2, className + methodName + ": " + exception.ToString());

                // Both axes are rebuilt even if Pan was already built with soft limits before Tilt
                // failed, so the pair never mixes custom and default limits.
                Pan = new PanAngleCoordinateRawType(panAngle);
                Tilt = new TiltAngleCoordinateRawType(tiltAngle);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>CoordinatesRawType.</returns>
        public CoordinatesRawType Clone()
        {
            String methodName = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // Each axis is cloned with its own value and limits, so the copy shares no axis object
            // with this instance; both Pan and Tilt must be set.
            return new CoordinatesRawType(Pan.Clone(), Tilt.Clone());
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Try to parse the encapsulated value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>CoordinatesRawType</returns>
        /// This method returns null if the parse fails
        public static CoordinatesRawType TryParse(string value)
        {
            String methodName = "::TryParse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            try
            {
                // Any exception from Parse, such as FormatException, OverflowException or the
                // failure from a null input, is logged and turned into a null result.
                return Parse(value);
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.ERROR + 2, className + methodName + ": " + exception.ToString());

                return null;
            }
        }
        
        /// <summary>
        /// Parse the encapsulated value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>CoordinatesRawType</returns>
        /// This method throws FormatException for unexpected string.
        public static CoordinatesRawType Parse(string value)
        {
            String methodName = "::Parse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            String svalue = value;
            // Splitting "(1500,-200)" on the comma gives "(1500" and "-200)".
            String[] tokens = svalue.Split(new char[] { ',' });

            if (tokens == null)
            {
                return null;
            }
            else
            {
                // Text with no comma or with more than one, such as "15" or "(1,2,3)", fails here
                // with FormatException.
                if (tokens.Length != 2)
                {
                    throw new FormatException(className + methodName + ": " + svalue);
                }

                // The first character of the first token and the last character of the second are
                // dropped, leaving "1500" and "-200". An empty token makes Substring throw
                // ArgumentOutOfRangeException, and int.Parse throws on anything that is not a
                // whole number in int range.
                int panAngle = int.Parse(tokens[0].Substring(1));
                int tiltAngle = int.Parse(tokens[1].Substring(0, tokens[1].Length - 1));

                return new CoordinatesRawType(panAngle, tiltAngle);
            }
        }
        
        public static bool operator ==(CoordinatesRawType a, CoordinatesRawType b)
        {
            String methodName = "::operator ==";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            // The same reference, including both null, counts as equal.
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // The casts to object make these plain reference tests; without them, a == null would
            // call this operator again and recurse.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return equals(a, b);
        }

        public static bool operator !=(CoordinatesRawType a, CoordinatesRawType b)
        {
            String methodName = "::operator !=";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            String methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            if (obj == null)
            {
                return false;
            }
            // Objects of any other type give null from the as cast and compare unequal.
            CoordinatesRawType value = obj as CoordinatesRawType;
            if ((object)value == null)
            {
                return false;
            }
            return equals(this, value);
        }

        public bool Equals(CoordinatesRawType coordinates)
        {
            String methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            if ((object)coordinates == null)
            {
                return false;
            }
            return equals(this, coordinates);
        }

        public override int GetHashCode()
        {
            String methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // XORs the int conversions of the two axes; if those are 3 and 5 the hash is 6, and
            // swapping pan and tilt gives the same hash.
            return (int)Pan ^ (int)Tilt;
        }

        public override String ToString()
        {
            String methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            String svalue = String.Empty;
            {
                // If either axis is null the result is the empty string rather than a partial
                // form; otherwise it looks like "(1500,-200)", which Parse accepts.
                if ((Pan != null) && (Tilt != null))
                {
                    svalue = "(" + Pan.ToString() + "," + Tilt.ToString() + ")";
                }
            }
            return svalue;
        }
        #endregion

        #region Helper Methods
        
        /// <summary>
        /// Compares Pan first, then Tilt, with the axis types' Equals and returns at the first
        /// difference. Both arguments must be non-null; the operators and Equals methods check this
        /// before calling.
        /// </summary>
        public static bool equals(CoordinatesRawType a, CoordinatesRawType b)
        {
            String methodName = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);

            if ((a.Pan == null) && (b.Pan != null))
            {
                return false;
            }
            if (!a.Pan.Equals(b.Pan))
            {
                return false;
            }
            if ((a.Tilt == null) && (b.Tilt != null))
            {
                return false;
            }
            if (!a.Tilt.Equals(b.Tilt))
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}
