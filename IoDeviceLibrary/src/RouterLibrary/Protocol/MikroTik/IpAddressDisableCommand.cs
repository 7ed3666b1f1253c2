/*
 * Builds the IP address disable command. Its "/disable" word becomes "/ip/address/disable" as it
 * passes through the IpAddressCommand and IpCommand constructors.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;


namespace RouterLibrary.Protocol.MikroTik
    {
    class IpAddressDisableCommand : IpAddressCommand
        {
        #region Constants

        private const String className = "IpAddressDisableCommand";

        #endregion

        #region Access Properties
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The subcommand is written as a literal here, and terminated is false. The class adds no
        /// arguments and no response handling of its own, so it uses the inherited CreateResponse.
        /// </summary>
        public IpAddressDisableCommand () : base ("/disable", false)
            {
            const String methodName = "::IpAddressDisableCommand";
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
