using System;
using System.Diagnostics;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
	/// <summary>
	/// One argument word "=argument=value" of a MikroTik sentence. The word that ends a sentence
	/// names the sentence's command in PrimaryCommand, so its reply can be traced back to it.
	/// </summary>
	class ArgumentCommand : MikroTikCommand
	{
		private const string className = "ArgumentCommand";

		public string Argument { get; private set; }

		public string Value { get; private set; }

		public MikroTikCommand PrimaryCommand { get; set; }

		public ArgumentCommand(string argument, string value, bool terminated)
				: base("=" + argument + "=" + value, terminated)
		{
			string methodName = "::ArgumentCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			Argument = argument;
			Value = value;
		}
	}

	class ArgumentDurationCommand : ArgumentCommand
	{
		private const string className = "ArgumentDurationCommand";

		private const string COMMAND_ARGUMENT_DURATION = "duration";

		public ArgumentDurationCommand(int seconds, bool terminate = true)
				: base(COMMAND_ARGUMENT_DURATION, seconds.ToString(), terminate)
		{
			string methodName = "::ArgumentDurationCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string methodName = "::CreateResponse";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// Only an LTE scan has a dedicated parser for its timed reply.
			if (!(PrimaryCommand is InterfaceLteScanCommand))
			{
				return base.CreateResponse(dataBuffer, startIndex, dataLength);
			}

			this.Response = new InterfaceLteScanResponse(dataBuffer, startIndex, dataLength);

			if (null == Response || Response.DataLength <= 0 || (!Response.Success && !Response.Error))
			{
				CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
			}

			WaitingForResponse = false;
			return Response.DataLength;
		}
	}
}
