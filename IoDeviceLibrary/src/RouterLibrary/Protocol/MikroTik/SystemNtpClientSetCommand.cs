/*
 * Builds the NTP client set command. It sends "/ntp/client/set" under SystemCommand's prefix, with
 * terminated set to false.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
    class SystemNtpClientSetCommand : SystemNtpClientCommand
        {
        #region Constants

        private const String className = "SystemNtpClientSetCommand";

        #endregion

        #region Access Properties
        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// This class carries no values itself. The enabled, mode and server arguments are built by
        /// separate MikroTikCommand subclasses such as SystemNtpClientSetModeCommand.
        /// </summary>
        public SystemNtpClientSetCommand(): base ("/set", false)
            {
            const String methodName = "::SystemNtpClientSetCommand";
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
