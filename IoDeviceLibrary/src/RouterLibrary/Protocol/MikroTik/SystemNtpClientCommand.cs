/*
 * Adds the NTP client directory under SystemCommand. Its constant named DIRECTORY_RESOURCE holds
 * "/ntp/client", so "/set" becomes "/ntp/client/set" before SystemCommand adds its prefix.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class SystemNtpClientCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemNtpClientCommand";

		private const String DIRECTORY_RESOURCE = "/ntp/client";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Forwards terminated unchanged. The print subclass passes true and the set subclass
		/// passes false.
		/// </summary>
		public SystemNtpClientCommand (String command, bool terminated) : base (DIRECTORY_RESOURCE + command, terminated)
			{
			const String methodName = "::SystemNtpClientCommand";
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
