/*
 * Builds the opening word of a backup-restore sentence; the "/system" prefix comes from
 * SystemCommand.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Opens "/system/backup/load"; the file name follows as ArgumentNameCommand.
	/// </summary>
	class SystemBackupLoadCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemBackupLoadCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// "/backup/load" becomes "/system/backup/load". False keeps the sentence open for the file
		/// name word.
		/// </summary>
		public SystemBackupLoadCommand () : base ("/backup/load", false)
			{
			const String methodName = "::SystemBackupLoadCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
