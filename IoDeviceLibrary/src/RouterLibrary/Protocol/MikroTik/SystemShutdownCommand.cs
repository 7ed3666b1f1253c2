/*
 * Builds the one-word sentence that shuts the router down, prefixed by SystemCommand.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Shuts the router down with "/system/shutdown".
	/// </summary>
	class SystemShutdownCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemShutdownCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// "/shutdown" becomes "/system/shutdown". Replies are left to the base class, since there
		/// is no override.
		/// </summary>
		public SystemShutdownCommand () : base ("/shutdown", true)
			{
			const String methodName = "::SystemShutdownCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
