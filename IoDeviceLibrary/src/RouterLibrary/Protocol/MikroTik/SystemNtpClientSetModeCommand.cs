/*
 * Builds the "=mode=" argument word for the NTP client. It appends the caller's mode text
 * unchanged and keeps it in Mode.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
    class SystemNtpClientSetModeCommand : MikroTikCommand
        {
        #region Constants

        private const String className = "SystemNtpClientSetModeCommand";

        protected const String COMMAND_ARGUMENT_MODE = "=mode=";

        #endregion

        #region Access Properties

        public String Mode
            {
            get;
            private set;
            }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Nothing here limits the mode to particular values. For example, the mode "x" gives
        /// "=mode=x", and a null mode gives "=mode=" with Mode left null. The terminated flag comes
        /// from the caller and is passed straight to MikroTikCommand.
        /// </summary>
        public SystemNtpClientSetModeCommand(String mode, bool terminated) : base(COMMAND_ARGUMENT_MODE + mode, terminated)
            {
            const String methodName = "::SystemNtpClientSetModeCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
            Mode = mode;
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
