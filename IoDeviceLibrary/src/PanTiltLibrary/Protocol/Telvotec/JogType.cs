/*
 * Holds a jog request as one signed speed per axis and compares requests by value. Each speed is a
 * JogSpeedType, so ConstrainedIntegerType keeps it within -125 to 125. Two JogType objects are
 * equal when both their pan and tilt values match, which lets a jog be compared with (0, 0) or
 * with an earlier jog through ==, != or Equals.
 */
using System;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// One signed jog speed in machine units, -125 (full reverse) to 125 (full forward).
    /// </summary>
    [ComVisible(false)]
    public class JogSpeedType : ConstrainedIntegerType
    {
        public const int MINIMUM = -125;
        public const int MAXIMUM = 125;

        /// <summary>
        /// Starts at 0, the middle of the signed range.
        /// </summary>
        public JogSpeedType()
            : base(0, MINIMUM, MAXIMUM)
        {
        }

        public JogSpeedType(int speed)
            : base(speed, MINIMUM, MAXIMUM)
        {
        }
    }

    /// <summary>
    /// The jog speeds of both axes; (0, 0) is no jog.
    /// </summary>
    [ComVisible(false)]
    public class JogType
    {
        private const string className = nameof(JogType);

        public JogSpeedType Pan { get; private set; }

        public JogSpeedType Tilt { get; private set; }

        public JogType()
            : this(new JogSpeedType(), new JogSpeedType())
        {
        }

        public JogType(int panSpeed, int tiltSpeed)
            : this(new JogSpeedType(panSpeed), new JogSpeedType(tiltSpeed))
        {
        }

        public JogType(JogSpeedType panSpeed, JogSpeedType tiltSpeed)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(JogType));
            Pan = panSpeed;
            Tilt = tiltSpeed;
        }

        public static Boolean operator ==(JogType a, JogType b)
        {
            // Checks references first, which also covers both sides being null, so null == null
            // gives true.
            if ((object)a == (object)b)
            {
                return true;
            }

            // Only one side can be null here; without this check the Pan access below would throw
            // on the null side.
            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            return a.Pan.Value == b.Pan.Value && a.Tilt.Value == b.Tilt.Value;
        }

        public static Boolean operator !=(JogType a, JogType b)
        {
            return !(a == b);
        }

        public override Boolean Equals(object obj)
        {
            // A non-JogType obj becomes null through as, and == then returns false because this is
            // never null.
            return this == (obj as JogType);
        }

        public override Int32 GetHashCode()
        {
            // Shifting pan by 16 bits keeps it apart from tilt. Negative speeds sign-extend: pan 1
            // and tilt -1 give 0x00010000 ^ 0xFFFFFFFF = 0xFFFEFFFF. The hash uses the same two
            // values that == compares, so equal jogs always hash alike.
            return (Pan.Value << 16) ^ Tilt.Value;
        }

        /// <summary>
        /// Returns "(pan, tilt)".
        /// </summary>
        public override string ToString()
        {
            return "(" + Pan.Value.ToString() + ", " + Tilt.Value.ToString() + ")";
        }
    }
}
