/*
 * Builds a single "=date=" argument word for a clock set. It derives directly from MikroTikCommand
 * and has no directory prefix.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class SystemClockSetDateCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "SystemClockSetDateCommand";

		protected const String COMMAND_ARGUMENT_DATE = "=date=";

		#endregion

		#region Access Properties

		public String Date
			{
			get;
			private set;
			}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// The date text is sent exactly as given after "=date=", with no validation. A null date
		/// sends "=date=" alone and leaves Date null. The caller chooses terminated.
		/// </summary>
		public SystemClockSetDateCommand (String date, bool terminated) : base (COMMAND_ARGUMENT_DATE + date, terminated)
			{
			const String methodName = "::SystemClockSetDateCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			Date = date;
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
