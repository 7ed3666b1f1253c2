/*
 * Builds the opening word of a script-run sentence, "/system/script/run", through the
 * SystemCommand prefix.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Opens "/system/script/run"; the script follows as PowerScriptCommand.
	/// </summary>
	class SystemScriptRunCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemScriptRunCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// False keeps the sentence open, so a PowerScriptCommand word has to close it.
		/// </summary>
		public SystemScriptRunCommand () : base ("/script/run", false)
			{
			const String methodName = "::SystemScriptRunCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
