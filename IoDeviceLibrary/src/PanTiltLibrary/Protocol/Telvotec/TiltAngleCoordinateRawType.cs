/*
 * Represents a raw tilt value as a constrained integer whose limits default to ±19000. The
 * parameterless and single-value constructors hand those class limits to the
 * ConstrainedIntegerType base. The third constructor accepts caller limits, which pass first
 * through the static assert helpers. These helpers log a warning when a limit lies beyond ±19000
 * but never change or reject it, and ignoreConstraints bypasses the check. Clone goes through the
 * third constructor, so the copy carries the same value and limits.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public class TiltAngleCoordinateRawType : ConstrainedIntegerType
    {
        #region Class Constants
      
        /// <summary>
        /// Prefixed, with the method name, to trace and warning messages.
        /// </summary>
        private const string className = "TiltAngleCoordinateRawType";
        
        /// <summary>
        /// Default lower limit, and the bound below which assertMinimum warns.
        /// </summary>
        public const int MINIMUM = -19000;
        /// <summary>
        /// Default upper limit, and the bound above which assertMaximum warns.
        /// </summary>
        public const int MAXIMUM = 19000;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TiltAngleCoordinateRawType"/> class.
        /// </summary>
        public TiltAngleCoordinateRawType()
            : base(0, MINIMUM, MAXIMUM)
        {
            String methodName = "::TiltAngleCoordinateRawType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TiltAngleCoordinateRawType"/> class.
        /// </summary>
        /// <param name="angle">The angle.</param>
        public TiltAngleCoordinateRawType(int angle)
            : base(angle, MINIMUM, MAXIMUM)
        {
            String methodName = "::TiltAngleCoordinateRawType(int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TiltAngleCoordinateRawType"/> class.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <param name="minimum">Minimum constrained value.</param>
        /// <param name="maximum">Maximum constrained value.</param>
        /// <param name="ignoreConstraints">If set to <c>true</c> [ignore constraints].</param>
        public TiltAngleCoordinateRawType(int angle, int minimum, int maximum, bool ignoreConstraints = false)
            : base(angle, assertMinimum(minimum, ignoreConstraints), assertMaximum(maximum, ignoreConstraints))
        {
            String methodName = "::TiltAngleCoordinateRawType(int, int, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Return a string that represents the current object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            String methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // Writes only the value, without limits; this is the tilt half of the "(pan,tilt)"
            // text built by CoordinatesRawType.
            return Value.ToString();
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>TiltAngleCoordinateRawType.</returns>
        public TiltAngleCoordinateRawType Clone()
        {
            String methodName = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // Reuses the current limits with ignoreConstraints false, so a clone of a value whose
            // limits lie beyond ±19000 repeats the warning.
            return new TiltAngleCoordinateRawType(Value, Minimum, Maximum);
        }
        #endregion
        #region Helper Methods

        /// <summary>
        /// Must be static because it runs in the base constructor's argument list, before the
        /// instance exists. For example, -20000 is below -19000, so a warning is logged, and -20000
        /// is still returned.
        /// </summary>
        private static int assertMinimum(int value, bool ignoreConstraints = false)
        {
            String methodName = "assertMinimum";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            if (ignoreConstraints)
            {
                return value;
            }
            if (value < MINIMUM)
            {
                String exceptionText = className + methodName + ": Value (" + value.ToString() + ") is less than minimum constraint (" + MINIMUM.ToString() + ").";
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, exceptionText);
            }
            return value;
        }

        /// <summary>
        /// Counterpart of assertMinimum for the upper limit: 20000 is above 19000, so it is logged
        /// and returned as is, and with ignoreConstraints true nothing is checked.
        /// </summary>
        private static int assertMaximum(int value, bool ignoreConstraints = false)
        {
            String methodName = "assertMaximum";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            if (ignoreConstraints)
            {
                return value;
            }
            if (value > MAXIMUM)
            {
                String exceptionText = className + methodName + ": Value (" + value.ToString() + ") is greater than maximum constraint (" + MAXIMUM.ToString() + ").";
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, exceptionText);
            }
            return value;
        }

        #endregion
    }
}
