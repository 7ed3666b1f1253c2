/*
 * Builds the "=secondary-ntp=" argument word that names the NTP client's second server. It is the
 * counterpart of SystemNtpClientSetPrimaryNtpServerCommand, and it keeps the value in
 * SecondaryNtpServer.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
    class SystemNtpClientSetSecondaryNtpServerCommand : MikroTikCommand
        {
        #region Constants

        private const String className = "SystemNtpClientSetSecondaryNtpServerCommand";

        protected const String COMMAND_ARGUMENT_SECONDARY_NTP = "=secondary-ntp=";

        #endregion

        #region Access Properties

        public string SecondaryNtpServer
            {
            get;
            private set;
            }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The word is joined before the base constructor runs, and the property is assigned only
        /// afterward. The server text is appended without checks, so an empty string sends
        /// "=secondary-ntp=" with no value. The caller chooses terminated, just as for the primary
        /// server.
        /// </summary>
        public SystemNtpClientSetSecondaryNtpServerCommand(String secondaryNtpServer, bool terminated) : base (COMMAND_ARGUMENT_SECONDARY_NTP + secondaryNtpServer, terminated)
            {
            const String methodName = "::SystemNtpClientSetSecondaryNtpServerCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
            SecondaryNtpServer = secondaryNtpServer;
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
