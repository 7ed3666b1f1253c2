/*
 * Builds a single "=time=" argument word for a clock set. It takes the time text as given and
 * keeps it in Time.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
	class SystemClockSetTimeCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "SystemClockSetTimeCommand";

		protected const String COMMAND_ARGUMENT_TIME = "=time=";

		#endregion

		#region Access Properties

		public String Time
			{
			get;
			private set;
			}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// No format check is done. For example, the time "12:30:00" gives the word
		/// "=time=12:30:00", and a null time sends only "=time=". The terminated flag comes from
		/// the caller.
		/// </summary>
		public SystemClockSetTimeCommand (String time, bool terminated) : base (COMMAND_ARGUMENT_TIME + time, terminated)
			{
			const String methodName = "::SystemClockSetTimeCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			Time = time;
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
