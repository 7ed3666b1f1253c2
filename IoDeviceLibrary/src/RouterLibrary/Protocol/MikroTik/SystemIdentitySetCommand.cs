/*
 * Builds the opening word "/system/identity/set" of a rename sentence through the SystemCommand
 * prefix.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Opens "/system/identity/set"; the name follows as IdentityNameCommand.
	/// </summary>
	class SystemIdentitySetCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemIdentitySetCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// False keeps the sentence open, so an IdentityNameCommand must be sent after this word.
		/// </summary>
		public SystemIdentitySetCommand () : base ("/identity/set", false)
			{
			const String methodName = "::SystemIdentitySetCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
