/*
 * Builds the "=enabled=" argument word for the NTP client from a boolean, and keeps that boolean
 * in Enabled.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class SystemNtpClientSetEnabledCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "SystemNtpClientSetEnabledCommand";

		protected const String COMMAND_ARGUMENT_ENABLED = "=enabled=";

		#endregion

		#region Access Properties

		public bool Enabled
			{
			get;
			private set;
			}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// BooleanToYesNo turns the flag into the text that follows "=enabled=". It must be static,
		/// because it runs inside the base constructor argument before this object exists. The
		/// caller passes terminated.
		/// </summary>
		public SystemNtpClientSetEnabledCommand (bool enabled, bool terminated) : base (COMMAND_ARGUMENT_ENABLED + BooleanToYesNo (enabled), terminated)
			{
			const String methodName = "::SystemNtpClientSetEnabledCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			Enabled = enabled;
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
