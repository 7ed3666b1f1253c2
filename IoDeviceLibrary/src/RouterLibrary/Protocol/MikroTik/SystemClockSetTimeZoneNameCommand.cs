/*
 * Builds the "=time-zone-name=" argument word for a clock set from a zone name supplied by the
 * caller. The name is also kept in TimeZoneName.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class SystemClockSetTimeZoneNameCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "SystemClockSetTimeZoneNameCommand";

		protected const String COMMAND_ARGUMENT_TIME_ZONE_NAME = "=time-zone-name=";

		#endregion

		#region Access Properties

		public String TimeZoneName
			{
			get;
			private set;
			}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// The word is joined before the base constructor runs, and the property is set afterward.
		/// An empty name sends "=time-zone-name=" with nothing after it. terminated is passed
		/// through unchanged to MikroTikCommand.
		/// </summary>
		public SystemClockSetTimeZoneNameCommand (String timeZoneName, bool terminated) : base (COMMAND_ARGUMENT_TIME_ZONE_NAME + timeZoneName, terminated)
			{
			const String methodName = "::SystemClockSetTimeZoneNameCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			TimeZoneName = timeZoneName;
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
