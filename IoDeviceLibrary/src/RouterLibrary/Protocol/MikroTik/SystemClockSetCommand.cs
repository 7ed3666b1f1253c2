/*
 * Builds the clock set command. It sends "/clock/set" under SystemCommand's prefix, with
 * terminated set to false.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
	class SystemClockSetCommand : SystemClockCommand
		{
		#region Constants
		private const String className = "SystemClockSetCommand";
		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// This class holds no values itself. The date, time and time-zone argument words are built
		/// by separate MikroTikCommand subclasses.
		/// </summary>
		public SystemClockSetCommand () : base ("/set", false)
			{
			const String methodName = "::SystemClockSetCommand";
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
