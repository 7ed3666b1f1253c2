/*
 * Carries the user name word of a login. The name is passed to ArgumentNameCommand with terminated
 * set to false. It is also kept in Username until InitializeProperties clears it.
 */
using CommonLibrary;
using RouterLibrary.Protocol.MikroTik;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
    class LoginUserNameCommand : ArgumentNameCommand
        {
        #region Constants

        private const String className = "LoginUserNameCommand";

        #endregion

        #region Access Properties

        public String Username
            {
            get;
            private set;
            }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The base class formats the argument from the raw name. Username is assigned only after
        /// the base constructor has finished.
        /// </summary>
        public LoginUserNameCommand(String username) : base(username, false)
            {
            const String methodName = "::LoginUserNameCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
            Username = username;
            }

        #endregion

        #region Access Methods

        #endregion

        #region Public Methods

        #endregion

        #region Protected Virtual Methods

        /// <summary>
        /// The base reset runs first, and then Username is emptied. After a reset, Username reads
        /// as an empty string rather than the old name.
        /// </summary>
        protected override void InitializeProperties()
            {
            const String methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

            base.InitializeProperties();
            Username = String.Empty;
            }
        #endregion

        #region Private Methods

        #endregion
        }
    }
