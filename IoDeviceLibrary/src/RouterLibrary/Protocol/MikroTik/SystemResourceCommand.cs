/*
 * Adds the "/resource" directory under SystemCommand. Its subclass's "/print" becomes
 * "/resource/print" before SystemCommand adds its own prefix.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class SystemResourceCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemResourceCommand";

		private const String DIRECTORY_RESOURCE = "/resource";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Only joins the path and forwards it. terminated and response parsing are set by the
		/// subclass, which passes true for print.
		/// </summary>
		public SystemResourceCommand (String command, bool terminated) : base (DIRECTORY_RESOURCE + command, terminated)
			{
			const String methodName = "::SystemResourceCommand";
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
