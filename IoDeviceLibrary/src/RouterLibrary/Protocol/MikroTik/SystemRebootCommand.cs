/*
 * Builds the one-word sentence that reboots the router, prefixed by SystemCommand.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reboots the router with "/system/reboot".
	/// </summary>
	class SystemRebootCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemRebootCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// "/reboot" becomes "/system/reboot". With no CreateResponse override, the base class
		/// handles the reply.
		/// </summary>
		public SystemRebootCommand () : base ("/reboot", true)
			{
			const String methodName = "::SystemRebootCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
