using System.Diagnostics;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
	/// <summary>
	/// Class for PowerState commands from the Mikrotik shell
	/// </summary>
	internal class PowerStateCommand : MikroTikCommand
	{
		private const string className = "PowerStateCommand";

		private const string COMMAND_ARGUMENT_GLOBAL_STATE_POWER_ON_VALUE = "is_on";

		private const string COMMAND_ARGUMENT_GLOBAL_STATE_POWER_OFF_VALUE = "is_off";

		/// <summary>
		/// PowerStateCommand constructor
		/// </summary>
		/// <param name="state">(bool) specifies the new power state</param>
		public PowerStateCommand(bool state) : base(createCommand(state), true)
		{
			string methodName = "::PowerStateCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}

		/// <summary>
		/// Create a PowerState response object from the PowerStateCommand
		/// </summary>
		/// <param name="dataBuffer">(byte[]) contains the PowerStateResponse</param>
		/// <param name="startIndex">(int) the index to start scanning the dataBuffer for response data</param>
		/// <param name="dataLength">(int) the length of the response..</param>
		/// <returns>(int) the length of the PowerStateResponse</returns>
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			Response = new MikroTikResponse(dataBuffer, startIndex, dataLength);

			// Zero or negative parsed length means the reply is incomplete; returning 0 asks the
			// caller for more data.
			if (Response.DataLength <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
			}

			// A reply with neither a success nor an error marker is still partial.
			if (!Response.Success && !Response.Error)
			{
				WaitingForResponse = true;
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
				return 0;
			}

			WaitingForResponse = false;
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": WaitingForResponse: " + WaitingForResponse);
			return Response.DataLength;
		}

		/// <summary>
		/// Create Command String
		/// </summary>
		/// <param name="state">(bool) specifies the new power state</param>
		/// <returns>(string) command string</returns>
		private static string createCommand(bool state)
		{
			// Defaults to the off value; only a true state switches it to on.
			string stateComponent = COMMAND_ARGUMENT_GLOBAL_STATE_POWER_OFF_VALUE;

			if (state)
			{
				stateComponent = COMMAND_ARGUMENT_GLOBAL_STATE_POWER_ON_VALUE;
			}

			// Produces "=value=is_on" or "=value=is_off".
			return COMMAND_ARGUMENT_VALUE + stateComponent;
		}
	}
}
