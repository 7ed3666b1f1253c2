/*
 * Builds the route set command, sending "/ip/route/set" after IpRouteCommand and IpCommand add
 * their prefixes.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Protocol.MikroTik
    {
    class IpRouteSetCommand : IpRouteCommand
        {
        #region Constants

        private const String className = "IpRouteSetCommand";

        #endregion

        #region Access Properties
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// terminated is false, as with the other set commands. The class has no arguments or
        /// response override of its own.
        /// </summary>
        public IpRouteSetCommand (): base ("/set", false)
            {
            const String methodName = "::IpRouteSetCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
            }

        #endregion

        #region Access Methods
        #endregion

        #region Public Methods
        #endregion

        #region Protected Virtual Methods
        #endregion

        #region Private Methods
        #endregion
        }
    }
