/*
 * Builds the opening word "/system/script/environment/set" of a sentence that changes a global
 * script variable.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Opens "/system/script/environment/set"; the id and value follow.
	/// </summary>
	class SystemScriptEnvironmentSetCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemScriptEnvironmentSetCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// False leaves the sentence open for the id and value words. No CreateResponse override,
		/// so the base class takes the reply.
		/// </summary>
		public SystemScriptEnvironmentSetCommand () : base ("/script/environment/set", false)
			{
			const String methodName = "::SystemScriptEnvironmentSetCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
