/*
 * Builds a login request by sending the bare "/login" command. It has no directory prefix and
 * derives directly from MikroTikCommand.
 */
using CommonLibrary;
using RouterLibrary.Protocol.MikroTik;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class LoginCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "LoginCommand";

		private const String COMMAND_LOGIN = "/login";

		#endregion

		#region Access Properties

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// terminated is false, and this command carries no user name or password. Those words are
		/// built by the separate LoginUserNameCommand and LoginPasswordCommand classes.
		/// </summary>
		public LoginCommand() : base(COMMAND_LOGIN, false)
			{
			const String methodName = "::LoginCommand";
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
