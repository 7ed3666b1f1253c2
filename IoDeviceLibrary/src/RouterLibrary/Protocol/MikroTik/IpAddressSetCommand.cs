/*
 * Builds the "/ip/address/set" command. It passes "/set" to IpAddressCommand, which adds
 * "/address", and IpCommand then adds "/ip".
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Protocol.MikroTik
    {
    class IpAddressSetCommand : IpAddressCommand
        {
        #region Constants

        private const String className = "IpAddressSetCommand";

        #endregion

        #region Access Properties
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Passes terminated as false, as the other set commands do. Reply parsing is inherited
        /// unchanged from the base chain.
        /// </summary>
        public IpAddressSetCommand () : base ("/set", false)
            {
            const String methodName = "::IpAddressSetCommand";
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
