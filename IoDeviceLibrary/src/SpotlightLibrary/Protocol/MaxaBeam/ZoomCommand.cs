/*
 * Builds 'Z' zoom commands from a code table indexed by ZoomCommandType, so ZoomStopAndStore gives
 * "ZRS". Zoom commands are marked as not awaiting a reply, and with no CreateResponse override any
 * reply is handled by MaxaBeamCommand.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class ZoomCommand : MaxaBeamCommand
	{
		String className = @"ZoomCommand";

        public const Char ZOOM_COMMAND = 'Z';

		public enum ZoomCommandType
		{
			ZoomIn = 0,
			ZoomOut = 1,
			ZoomStop = 2,
			ZoomRateIncreases = 3,
			ZoomRateDecreases = 4,
			ZoomStopAndStore = 5
		};

		/// <summary>
		/// The order must match the enum values 0 to 5.
		/// </summary>
		public static String[] ZoomCommands = new String[] {
				"I", "O", "S", "R+", "R-", "RS"
			};

        public const int ZOOM_POSTION_MINIMUM = 0;
        public const int ZOOM_POSTION_MAXIMUM = 100;

		public ZoomCommand(ZoomCommandType command)
			: base(ZOOM_COMMAND + ZoomCommands[(Int32)command])
		{
			String methodName = "::ZoomCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			WaitingForResponse = false;
		}
	}
}
