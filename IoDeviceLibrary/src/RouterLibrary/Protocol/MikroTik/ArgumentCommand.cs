/*
 * Builds the single-argument pieces of a MikroTik command, each pairing a fixed argument name with
 * a value and a terminate flag passed to ArgumentCommand. Most classes only set up that pair; the
 * name and id classes also keep their value in a property. The number and once classes override
 * CreateResponse to parse the reply for the command they follow. Their reply is parsed as LTE
 * interface info or GPS monitor data. Each reply is judged partial or finished by the same rules,
 * and any other case falls back to the base parser.
 */
using System;
using System.Diagnostics;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
	class ArgumentNumberCommand : ArgumentCommand
	{
		private const string className = "ArgumentNumberCommand";

		/// <summary>
		/// Sent to the base constructor as the argument name; CreateResponse also compares Argument
		/// against it to choose the LTE path.
		/// </summary>
		private const string COMMAND_ARGUMENT_NUMBER = "number";

		public ArgumentNumberCommand(string number, bool terminate = true)
				: base(COMMAND_ARGUMENT_NUMBER, number, terminate)
		{
			string methodName = "::ArgumentNumberCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string methodName = "::CreateResponse";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// Only a number value starting with "lte" is parsed as LTE info: a value of "lte1"
			// takes this branch, while "ether1" falls through to the base parser.
			if (!string.IsNullOrEmpty(Argument) && Argument == COMMAND_ARGUMENT_NUMBER && Value.StartsWith("lte"))
			{
				this.Response = new InterfaceLteInfoResponse(dataBuffer, startIndex, dataLength);

				// Nothing parsed yet: the command keeps waiting and returns 0, so none of the
				// buffer counts as a complete reply.
				if (null == Response || Response.DataLength <= 0)
				{
					CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
					WaitingForResponse = true;
					return 0;
				}

				// A non-error reply that carries no valid LTE field set yet is treated as
				// incomplete rather than failed.
				if (!Response.Error && (null == ((InterfaceLteInfoResponse)Response).LteInterfaceInfoFields || !((InterfaceLteInfoResponse)Response).LteInterfaceInfoFields.IsValidResponse))
				{
					WaitingForResponse = true;
					return 0;
				}

				// Neither the success nor the error flag is set yet, so the reply has not ended.
				if (!Response.Success && !Response.Error)
				{
					WaitingForResponse = true;
					CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
					return 0;
				}

				// The reply is finished, whether it succeeded or failed. Waiting stops and the
				// parsed length is returned.
				WaitingForResponse = false;
				CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": WaitingForResponse: " + WaitingForResponse);
				return Response.DataLength;
			}

			return base.CreateResponse(dataBuffer, startIndex, dataLength);
		}
	}

	class ArgumentOnceCommand : ArgumentCommand
	{
		private const string className = "ArgumentNumberCommand";

		private const string COMMAND_ARGUMENT_ONCE = "once";

		/// <summary>
		/// The "once" argument carries an empty value, so only the argument name is encoded.
		/// </summary>
		public ArgumentOnceCommand(bool terminate = true)
				: base(COMMAND_ARGUMENT_ONCE, "", terminate)
		{
			string methodName = "::ArgumentNumberCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string methodName = "::CreateResponse";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// Guards the case where Argument does not hold "once"; the base parser then handles
			// the reply.
			if (string.IsNullOrEmpty(Argument) || Argument != COMMAND_ARGUMENT_ONCE)
			{
				return base.CreateResponse(dataBuffer, startIndex, dataLength);
			}

			// The command this argument follows decides which parser reads the reply: GPS monitor
			// data or LTE interface info.
			if (PrimaryCommand is SystemGpsMonitorCommand)
			{
				this.Response = new SystemGpsMonitorResponse(dataBuffer, startIndex, dataLength);
			}
			else if (PrimaryCommand is InterfaceLteInfoCommand)
			{
				this.Response = new InterfaceLteInfoResponse(dataBuffer, startIndex, dataLength);
			}
			else
			{
				// Any other primary command gets the plain base parsing.
				return base.CreateResponse(dataBuffer, startIndex, dataLength);
			}

			if (null == Response || Response.DataLength <= 0)
			{
				CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
			}

			// Without an LTE field check here, a GPS reply relies on SystemGpsMonitorResponse.
			// That class sets Error when a successful reply has invalid fields, so such a reply
			// ends the wait rather than retrying.
			if (!Response.Success && !Response.Error)
			{
				WaitingForResponse = true;
				CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
				return 0;
			}

			WaitingForResponse = false;
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": WaitingForResponse: " + WaitingForResponse);
			return Response.DataLength;
		}
	}

	class ArgumentGatewayCommand : ArgumentCommand
	{
		private const string className = "ArgumentGatewayCommand";

		private const string COMMAND_ARGUMENT_GATEWAY = "gateway";

		/// <summary>
		/// Always built unterminated, because false is passed for terminate.
		/// </summary>
		public ArgumentGatewayCommand(string gatewayAddress) : base(COMMAND_ARGUMENT_GATEWAY, gatewayAddress, false)
		{
			string methodName = "::ArgumentGatewayCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}
	}

	class ArgumentInterfaceCommand : ArgumentCommand
	{
		private const string className = "ArgumentInterfaceCommand";

		private const string COMMAND_ARGUMENT_INTERFACE = "interface";

		/// <summary>
		/// Always built unterminated; the interface name is the argument value.
		/// </summary>
		public ArgumentInterfaceCommand(string interfaceName) : base(COMMAND_ARGUMENT_INTERFACE, interfaceName, false)
		{
			string methodName = "::ArgumentInterfaceCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}
	}

	class ArgumentNetworkCommand : ArgumentCommand
	{
		private const string className = "ArgumentNetworkCommand";

		private const string COMMAND_ARGUMENT_NETWORK = "network";

		/// <summary>
		/// The caller chooses whether this argument ends the command.
		/// </summary>
		public ArgumentNetworkCommand(string network, bool terminated) : base(COMMAND_ARGUMENT_NETWORK, network, terminated)
		{
			string methodName = "::ArgumentNetworkCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}
	}

	class ArgumentBroadcastCommand : ArgumentCommand
	{
		private const string className = "ArgumentBroadcastCommand";

		private const string COMMAND_ARGUMENT_BROADCAST = "broadcast";

		/// <summary>
		/// The caller chooses whether this argument ends the command.
		/// </summary>
		public ArgumentBroadcastCommand(string broadcast, bool terminated) : base(COMMAND_ARGUMENT_BROADCAST, broadcast, terminated)
		{
			string methodName = "::ArgumentBroadcastCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}
	}

	class ArgumentNameCommand : ArgumentCommand
	{
		private const string className = "ArgumentNameCommand";

		protected const string COMMAND_ARGUMENT_NAME = "name";

		/// <summary>
		/// Keeps the raw name value so callers can read it back after construction.
		/// </summary>
		public string Name { get; private set; }

		public ArgumentNameCommand(string name, bool terminated) : base(COMMAND_ARGUMENT_NAME, name, terminated)
		{
			string methodName = "::ArgumentNameCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			Name = name;
		}
	}

	class ArgumentNetmaskCommand : ArgumentCommand
	{
		private const string className = "ArgumentNetmaskCommand";

		private const string COMMAND_ARGUMENT_NETMASK = "netmask";

		/// <summary>
		/// Always built unterminated, like the gateway and interface arguments.
		/// </summary>
		public ArgumentNetmaskCommand(string netmask) : base(COMMAND_ARGUMENT_NETMASK, netmask, false)
		{
			string methodName = "::ArgumentNetmaskCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}
	}

	class ArgumentAddressCommand : ArgumentCommand
	{
		private const string className = "ArgumentAddressCommand";

		private const string COMMAND_ARGUMENT_ADDRESS = "address";

		/// <summary>
		/// The caller chooses whether this argument ends the command.
		/// </summary>
		public ArgumentAddressCommand(string address, bool terminated) : base(COMMAND_ARGUMENT_ADDRESS, address, terminated)
		{
			string methodName = "::ArgumentAddressCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
		}
	}


	class ArgumentIdCommand : ArgumentCommand
	{
		private const string className = "ArgumentIdCommand";

		/// <summary>
		/// Argument name for the item identifier; unlike the other names here, it begins with a
		/// dot.
		/// </summary>
		private const string COMMAND_ARGUMENT_ID = ".id";

		public string Id { get; private set; }

		public ArgumentIdCommand(string id, bool terminated) : base(COMMAND_ARGUMENT_ID, id, terminated)
		{
			string methodName = "::ArgumentIdCommand";
			CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);

			// Keeps the raw id value so callers can read it back after construction.
			Id = id;
		}
	}
}
