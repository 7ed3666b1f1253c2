/*
 * Names the two items of a tuple Pan and Tilt, writes them as "(pan,tilt)", and parses such text
 * back into float, int or double pairs. Each Parse method passes the text to the private parse.
 * That method splits on a comma or a space, rejoins four comma pieces into two decimals, rewrites
 * "." to the current culture's decimal separator, and strips the outer characters. The numbers are
 * then read with the culture-aware Parse. The TryParse methods wrap the Parse methods, log any
 * exception and return null instead.
 */
using System;
using System.Threading;

using CommonLibrary;

#region TELVOTEC
namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PanTiltTuple<T1, T2> : Tuple<T1, T2>
    {
        #region Constants

        private const string className = "PanTiltTuple";

        #endregion Constants

        #region Properties

        public T1 Pan
        {
            get { return Item1; }
        }

        public T2 Tilt
        {
            get { return Item2; }
        }

        #endregion Properties

        #region Methods

        public PanTiltTuple(T1 pan, T2 tilt)
            : base(pan, tilt)
        {

        }

        /// <summary>
        /// Numbers print with the current culture. Under a culture that uses "," for decimals,
        /// (1.5, 2.5) prints as "(1,5,2,5)", which parse takes apart through its four-piece branch.
        /// </summary>
        public override string ToString()
        {
            return "(" + Pan.ToString() + "," + Tilt.ToString() + ")";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Accepts any Tuple&lt;T1, T2&gt;, not only a PanTiltTuple, and compares the items with
        /// their own Equals after the null checks.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            var o = obj as Tuple<T1, T2>;
            if (o == null) return false;

            if (o.Item1 != null && Item1 == null) return false;
            if (o.Item2 != null && Item2 == null) return false;
            if (o.Item1 == null && Item1 != null) return false;
            if (o.Item2 == null && Item2 != null) return false;
            if (o.Item1 == null && Item1 == null) return true;


            if (!(Item1.Equals(o.Item1))) return false;
            if (!(Item2.Equals(o.Item2))) return false;

            return true;
        }

        #region Statics

        /// <summary>
        /// Catches every exception, including a FormatException from parse or float.Parse, an
        /// OverflowException, and a NullReferenceException for null text. It logs the exception and
        /// returns null, so callers must check for null.
        /// </summary>
        public static PanTiltTuple<float ,float > TryParseFloat(String value)
        {
            const string method = "::TryParseFloat";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            try
            {
                return ParseFloat(value);
            }
            catch(Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + method + ": " + ex.ToString());
                return null;
            }
        }

        public static PanTiltTuple<int, int> TryParseInt(String value)
        {
            const string method = "::TryParseInt";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            try
            {
                return ParseInt(value);
            }
            catch(Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + method + ": " + ex.ToString());
                return null;
            }
        }

        public static PanTiltTuple<double, double> TryParseDouble(String value)
        {
            const string method = "::TryParseDouble";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            try
            {
                return ParseDouble(value);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + method + ": " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// float.Parse uses the current culture. That is why parse rewrites "." to the
        /// culture's decimal separator.
        /// </summary>
        public static PanTiltTuple<float, float> ParseFloat(String value)
        {
            const string method = "::ParseFloat";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            Tuple<String, String> panTiltStrings = parse(value);
            return new PanTiltTuple<float, float>(float.Parse(panTiltStrings.Item1), float.Parse(panTiltStrings.Item2));
        }

        public static PanTiltTuple<int, int> ParseInt(String value)
        {
            const string method = "::ParseInt";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            Tuple<String, String> panTiltStrings = parse(value);
            return new PanTiltTuple<int, int>(int.Parse(panTiltStrings.Item1), int.Parse(panTiltStrings.Item2));
        }

        public static PanTiltTuple<double, double> ParseDouble(String value)
        {
            const string method = "::ParseDouble";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            Tuple<String, String> panTiltStrings = parse(value);
            return new PanTiltTuple<double, double>(double.Parse(panTiltStrings.Item1), double.Parse(panTiltStrings.Item2));
        }

        /// <summary>
        /// Returns the two number texts without their outer characters. It throws a FormatException
        /// when the text yields neither two nor four comma pieces, nor two or more space pieces.
        /// </summary>
        private static Tuple<String, String> parse(String value)
        {
            const string method = "::parse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            String validValue = value;
            // Read from the calling thread's culture, so the same text can parse differently on
            // threads with different cultures.
            String nds = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var panTiltPair = validValue.Split(new Char[] { ',' });
            if (null == panTiltPair) { return null; }
            // A single comma piece falls back to a space split. Extra space pieces beyond the
            // first two are ignored, and empty text throws a FormatException.
            if (panTiltPair.Length < 2)
            {
                panTiltPair = validValue.Split(new Char[] { ' ' });
                if (panTiltPair.Length < 2) { throw new FormatException(className + method + ": " + validValue); }
            }
            else if (panTiltPair.Length > 2)  
            {
                // Four pieces come from two decimals already written with ",". Each number is
                // rejoined from its integer piece and its fraction piece: "(1", "5", "2", "5)"
                // gives "(1,5" and "2,5)".
                if (4 != panTiltPair.Length) { throw new FormatException(className + method + ": " + validValue); }  // culture hack throwing us off by a comma - not sure why it happens yet.
                panTiltPair[0] = panTiltPair[0] + nds + panTiltPair[1];
                panTiltPair[1] = panTiltPair[2] + nds + panTiltPair[3];
            }
            // Makes "1.5" parseable under a culture that uses "," for decimals. The rewrite is
            // applied after splitting, so it cannot add separators. For example, "1.5" becomes "1,5".
            if ("." != nds)
            {
                panTiltPair[0] = panTiltPair[0].Replace(".", nds);
                panTiltPair[1] = panTiltPair[1].Replace(".", nds);
            }
            // Drops the first character of the pan text and the last character of the tilt text,
            // so the input must be wrapped in one character on each side, such as parentheses. For
            // example, "(1.5,2.5)" yields "1.5" and "2.5", while "1,2" yields "" and "", which the
            // numeric Parse then rejects.
            return new Tuple<String, String>(panTiltPair[0].Substring(1), panTiltPair[1].Substring(0, panTiltPair[1].Length - 1));
        }

        #endregion Statics

        #endregion Methods
    }
}
#endregion TELVOTEC
