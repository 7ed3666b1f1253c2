/*
 * Builds the IP address remove command. Its "/remove" word becomes "/ip/address/remove" through
 * the two base constructors it passes through.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;


namespace RouterLibrary.Protocol.MikroTik
    {
    class IpAddressRemoveCommand : IpAddressCommand
        {
        #region Constants

        private const String className = "IpAddressRemoveCommand";

        private const String COMMAND_REMOVE = "/remove";

        #endregion

        #region Access Properties
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// terminated is false. There is no CreateResponse override here, so replies go through the
        /// handling this class inherits.
        /// </summary>
        public IpAddressRemoveCommand () : base (COMMAND_REMOVE, false)
            {
            const String methodName = "::IpAddressRemoveCommand";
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
