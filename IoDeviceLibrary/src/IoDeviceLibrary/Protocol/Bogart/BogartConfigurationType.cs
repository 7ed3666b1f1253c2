/*
 * Holds a default serial port name, "COM1", as a public constant. Constructing an instance sets no
 * state and only reports the constructor name through Debugging.TRACE_EVENT at Verbose level.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Bogart
{
    [ComVisible(false)]
    public class BogartConfigurationType
    {
        #region Public Class Fields.

        /// <summary>
        /// 
        /// </summary>
        public const string className = "BogartConfigurationType";

        /// <summary>
        /// 
        /// </summary>
        public const string DEFAULT_PORT = "COM1";

        #endregion

        #region Constructors.

        /// <summary>
        /// 
        /// </summary>
        public BogartConfigurationType()
        {
            // The traced name joins className and the constructor name, giving
            // "BogartConfigurationType::BogartConfigurationType".
            string methodName = className + "::BogartConfigurationType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
        }

        #endregion
    }
}
