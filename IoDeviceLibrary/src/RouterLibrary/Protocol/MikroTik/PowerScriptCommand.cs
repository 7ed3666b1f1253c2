/*
 * Builds the argument word that picks which power script the router runs, from a single on/off
 * flag.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Number argument that names the power script to run: "=number=power_on" or "=number=power_off".
	/// </summary>
	class PowerScriptCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "PowerScriptCommand";

		/// <summary>
		/// Joined straight to a script name with no separator, so it keeps both equals signs.
		/// </summary>
		private const String COMMAND_ARGUMENT_NUMBER = "=number=";

		private const String COMMAND_ARGUMENT_POWER_ON_SCRIPT = "power_on";

		private const String COMMAND_ARGUMENT_POWER_OFF_SCRIPT = "power_off";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// The word is built as a whole rather than as an ArgumentCommand, so it has no
		/// PrimaryCommand. Example: true gives "=number=power_on", false gives "=number=power_off";
		/// true as the second argument ends the sentence.
		/// </summary>
		public PowerScriptCommand (bool state) : base (COMMAND_ARGUMENT_NUMBER + (state ? COMMAND_ARGUMENT_POWER_ON_SCRIPT : COMMAND_ARGUMENT_POWER_OFF_SCRIPT), true)
			{
			const String methodName = "::PowerScriptCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
