using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Root of all "/system" commands. The command text is appended with no separator, so it must start with "/".
	/// </summary>
	class SystemCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "SystemCommand";

		protected const String DIRECTORY_SYSTEM = "/system";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		public SystemCommand (String command, bool terminated) : base (DIRECTORY_SYSTEM + command, terminated)
			{
			const String methodName = "::SystemCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
