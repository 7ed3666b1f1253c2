/*
 * Sends the JSON command named "sdcard" with params ["disable"] and wraps the reply as a
 * NullResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
	using CommonLibrary;
	using System.Collections.Generic;
	using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Diagnostics;

    internal class SdCardDisableCommand : TeensyCommand
	{
		/// <summary>
		/// This label is prefixed to trace messages from this class; its text matches the label in
		/// SdCardEnableCommand.
		/// </summary>
		private const string className = "SdCardEnableCommand";

		public SdCardDisableCommand() : base()
		{
			const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

        }

		protected override string CommandName
		{
			get { return "sdcard"; }
		}

		protected override List<string> CommandParams
		{
			get
			{
				return new List<string>() {"disable" };
			}
		}

		protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
		{
            return new NullResponse(responseMessage);

		}
	}
}
