/*
 * Represents a raw pan value as a constrained integer whose limits default to ±32700. Two
 * constructors pass those class limits straight to the ConstrainedIntegerType base. The third
 * takes the caller's limits, and the static assert helpers check them against the class limits
 * before the base receives them. The helpers only log a warning for a limit outside ±32700 and
 * pass it on unchanged, and ignoreConstraints skips even that check. Clone rebuilds through the
 * third constructor, so a copy keeps both the value and the limits.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public class PanAngleCoordinateRawType : ConstrainedIntegerType
    {
        #region Class Constants
      
        /// <summary>
        /// Prefixed, with the method name, to trace and warning messages.
        /// </summary>
        private const string className = "PanAngleCoordinateRawType";
        
        /// <summary>
        /// Default lower limit, and also the bound below which assertMinimum warns.
        /// </summary>
        public const int MINIMUM = -32700;
        /// <summary>
        /// Default upper limit, and also the bound above which assertMaximum warns.
        /// </summary>
        public const int MAXIMUM = 32700;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PanAngleCoordinateRawType"/> class.
        /// </summary>
        public PanAngleCoordinateRawType()
            : base(0, MINIMUM, MAXIMUM)
        {
            String methodName = "::PanAngleCoordinateRawType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanAngleCoordinateRawType"/> class.
        /// </summary>
        /// <param name="angle">The angle.</param>
        public PanAngleCoordinateRawType(int angle)
            : base(angle, MINIMUM, MAXIMUM)
        {
            String methodName = "::PanAngleCoordinateRawType(int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanAngleCoordinateRawType"/> class.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <param name="minimum">Minimum constrained value.</param>
        /// <param name="maximum">Maximum constrained value.</param>
        /// <param name="ignoreConstraints">If set to <c>true</c> [ignore constraints].</param>
        public PanAngleCoordinateRawType(int angle, int minimum, int maximum, bool ignoreConstraints = false)
            : base(angle, assertMinimum(minimum, ignoreConstraints), assertMaximum(maximum, ignoreConstraints))
        {
            String methodName = "::PanAngleCoordinateRawType(int, int, int)";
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
            // Only the value is written, not the limits; CoordinatesRawType.ToString embeds this
            // text, and its Parse reads it back.
            return Value.ToString();
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>PanAngleCoordinateRawType.</returns>
        public PanAngleCoordinateRawType Clone()
        {
            String methodName = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.VERBOSE + 1, className + methodName);
            // The current limits are passed with ignoreConstraints left false, so cloning a value
            // whose limits lie outside ±32700 logs the warning again.
            return new PanAngleCoordinateRawType(Value, Minimum, Maximum);
        }
        #endregion
        #region Helper Methods

        /// <summary>
        /// Static because it is called in the constructor's base argument list, where no instance
        /// exists yet. A minimum of -40000 logs a warning but is still returned as -40000.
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
                String exceptionText = className + methodName + ": Value (" + value.ToString()+ ") is less than minimum constraint (" + MINIMUM.ToString() + ").";
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, exceptionText);
            }
            return value;
        }

        /// <summary>
        /// Works like assertMinimum for the upper limit: 33000 logs a warning and is returned
        /// unchanged, and with ignoreConstraints set no check is made at all.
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
