/*
 * Builds the add command for the IP address directory. It passes "/add" up the constructor chain,
 * where IpAddressCommand and IpCommand add their directories, giving "/ip/address/add".
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;


namespace RouterLibrary.Protocol.MikroTik
    {
    class IpAddressAddCommand : IpAddressCommand
        {
        #region Constants

        private const String className = "IpAddressAddCommand";

        private const String COMMAND_ADD = "/add";

        #endregion

        #region Access Properties
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Passes false for terminated, as the remove, disable and set commands do. This class does
        /// not override CreateResponse, so replies are parsed by the inherited handling.
        /// </summary>
        public IpAddressAddCommand () : base (COMMAND_ADD, false)
            {
            const String methodName = "::IpAddressAddCommand";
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
