/*
 * Builds the "=primary-ntp=" argument word that names the NTP client's first server. The value is
 * stored as given in PrimaryNtpServer.
 */
using CommonLibrary;
using System;
using System.Diagnostics;


namespace RouterLibrary.Protocol.MikroTik
	{
	class SystemNtpClientSetPrimaryNtpServerCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "SystemNtpClientSetPrimaryNtpServerCommand";

		protected const String COMMAND_ARGUMENT_PRIMARY_NTP = "=primary-ntp=";

		#endregion

		#region Access Properties

		public string PrimaryNtpServer
			{
			get;
			private set;
			}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// The server text is not parsed or validated here, so a host name or address is appended
		/// as typed. A null value gives "=primary-ntp=" alone. terminated is passed through.
		/// </summary>
		public SystemNtpClientSetPrimaryNtpServerCommand(String primaryNtpServer, bool terminated) : base(COMMAND_ARGUMENT_PRIMARY_NTP + primaryNtpServer, terminated)
			{
			const String methodName = "::SystemNtpClientSetPrimaryNtpServerCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			PrimaryNtpServer = primaryNtpServer;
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
