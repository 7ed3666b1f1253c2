using System;
using System.Text;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;


namespace RouterLibrary.Protocol.MikroTik
{
	/// <summary>
	/// Base class for MikroTik Commands
	/// </summary>
	internal class MikroTikCommand : DeviceCommand
	{
		private const string className = "MikroTikCommand";

		#region Private Constants

		/// <summary>
		/// Command - run mode
		/// </summary>
		protected const string COMMAND_RUN = "/run";

		/// <summary>
		/// Command - print mode
		/// </summary>
		protected const string COMMAND_PRINT = "/print";

		/// <summary>
		/// Command - load mode
		/// </summary>
		private const string COMMAND_LOAD = "/load";

		/// <summary>
		/// Command - add mode
		/// </summary>
		private const string COMMAND_ADD = "/add";

		/// <summary>
		/// Command - set mode
		/// </summary>
		protected const string COMMAND_SET = "/set";

		/// <summary>
		/// Command - disable mode
		/// </summary>
		protected const string COMMAND_DISABLE = "/disable";

		/// <summary>
		/// Command - getall mode
		/// </summary>
		protected const string COMMAND_GETALL = "/getall";

		/// <summary>
		/// Command - response command argument
		/// </summary>
		protected const string COMMAND_ARGUMENT_RESPONSE = "=response=";

		/// <summary>
		/// Command - value command argument
		/// </summary>
		protected const string COMMAND_ARGUMENT_VALUE = "=value=";

		#endregion Private Constants

		#region Private Variables

		/// <summary>
		/// command string
		/// </summary>
		private string m_sCommandString;

		#endregion Private Variables

		#region Public Properties

		/// <summary>
		/// Response
		/// </summary>
		public new MikroTikResponse Response
		{
			get
			{
				return (MikroTikResponse)base.Response;
			}
			set
			{
				base.Response = value;
			}
		}

		/// <summary>
		/// CommandString
		/// </summary>
		public string CommandString
		{
			get
			{
				return m_sCommandString;
			}
			private set
			{
				m_sCommandString = value;
			}
		}

		#endregion Public Properties

		#region Constructor

		/// <summary>
		/// Constructor, private
		/// </summary>
		private MikroTikCommand()
		{
			string methodName = "::MikroTikCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName + "()");
			m_sCommandString = "";
		}

		/// <summary>
		/// MikroTikCommand Constructor
		/// </summary>
		/// <param name="command">(string) command to encode</param>
		/// <param name="terminated">(bool) should the command be terminated?</param>
		public MikroTikCommand(string command, bool terminated)
		{
			string methodName = "::MikroTikCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName + ":(String, Boolean)");
			// CommandString must be set before createCommand, which encodes it into Data.
			CommandString = command;
			createCommand(terminated);
			// Only a terminated command completes a sentence, so only then is a reply expected.
			WaitingForResponse = terminated;
		}
		#endregion Constructor
		#region Public Methods

		/// <summary>
		/// Create a response object from the MikroTikCommand
		/// </summary>
		/// <param name="dataBuffer">(byte[]) contains the MikroTikResponse</param>
		/// <param name="startIndex">(int) the index to start scanning the dataBuffer for response data</param>
		/// <param name="dataLength">(int) the length of the response..</param>
		/// <returns>(int) the length of the MikroTikResponse</returns>
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
			Response = new RouterLibrary.Protocol.MikroTik.MikroTikResponse(dataBuffer, startIndex, dataLength);

			if (Response.DataLength <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
			}
			// A positive length with no parsed strings is also treated as partial rather than
			// failed.
			if (null == Response.ResponseStrings || Response.ResponseStrings.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
			}

			// If neither Success nor Error is set, WaitingForResponse keeps its previous value
			// while the consumed length is still returned.
			if (Response.Success)
			{
				WaitingForResponse = false;
				string outputString = ": response received: " + Response.Message;
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventFilter.Device, className + methodName + outputString);
			}
			else if (Response.Error)
			{
				WaitingForResponse = false;
				string outputString = ": !fatal response received: " + Response.Message;
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventFilter.Warning, className + methodName + outputString);
			}

			return Response.DataLength;
		}

		/// <summary>
		/// encodes boolean to yes/no value used by Mikrotik protocol
		/// </summary>
		/// <param name="value">(bool) value to encode to yes/no</param>
		/// <returns>(string) yes or no</returns>
		protected static string BooleanToYesNo(bool value)
		{
			if (value)
			{
				return "yes";
			}
			return "no";
		}

		/// <summary>
		/// Takes a reply parsed by the caller's response class as Response. A reply with no length yet,
		/// or with neither success nor error yet, is partial: the command keeps waiting and 0 is returned.
		/// Otherwise the command stops waiting and the reply's length is returned.
		/// </summary>
		/// <param name="response">(MikroTikResponse) the parsed reply</param>
		/// <param name="traceName">(string) class and method name of the caller, for the trace</param>
		/// <returns>(int) the length of the reply, 0 while it is partial</returns>
		protected int TakeResponse(MikroTikResponse response, string traceName)
		{
			Response = response;

			if (Response.DataLength <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TracingEvents.PROTOCOL_EVENT, traceName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
			}

			if ((Response.Success == false) && (Response.Error == false))
			{
				WaitingForResponse = true;
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)TracingEvents.PROTOCOL_EVENT, traceName + ": Partial response received");
				return 0;
			}

			WaitingForResponse = false;
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TracingEvents.PROTOCOL_EVENT, traceName + ": WaitingForResponse: " + WaitingForResponse.ToString());
			return (Response.DataLength);
		}
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Creates the byte array containing the MikroTik command
		/// </summary>
		/// <param name="terminated">(bool) should the command be terminated?</param>
		private void createCommand(bool terminated)
		{
			string methodName = "::createCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
			//actual command string
			byte[] cmd = Encoding.ASCII.GetBytes(CommandString.ToCharArray());

			//encoded command string length
			byte[] len = encodeLength(cmd.Length);
			//is the command terminated?
			if (terminated)
			{
				DataLength = cmd.Length + len.Length + 1;
			}
			else
			{
				DataLength = cmd.Length + len.Length;
			}
			//command data
			Data = new byte[DataLength];
			Message = "";

			int i, j;

			//build the command byte array
			for (i = 0; i < len.Length; i++)
			{
				Data[i] = len[i];
				// The length bytes are appended as decimal numbers and the command bytes as
				// characters, so Message is a readable trace and not a byte-exact copy.
				Message += Data[i];
			}
			for (j = 0; j < cmd.Length; j++)
			{
				Data[i + j] = cmd[j];
				Message += (char)Data[i + j];
			}
			//terminate the command byte array with /0
			if (terminated)
			{
				// After both loops, i + j equals len.Length + cmd.Length, which is the last slot
				// of Data.
				Data[i + j] = 0;
			}
		}
		/// <summary>
		/// encodeLength - encode the command length used by MikroTik
		/// </summary>
		/// <param name="delka">size of the byte array. This length will be encoding and 
		///			returned as a byte[]
		/// </param>
		/// <returns>(byte[]) encoded command length, 1-5 bytes</returns>
		private byte[] encodeLength(int delka)
		{
			string methodName = "::encodeLength";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventFilter.Protocol, className + methodName);
			// The high bits of the first byte mark how many bytes follow. Values below 0x80 fit in
			// a single byte.
			if (delka < 0x80)
			{
				byte[] pom = BitConverter.GetBytes(delka);

				return new byte[] { pom[0] };
			}

			if (delka < 0x4000)
			{
				// The 0x80 marker is set, and the result is written big-endian from the
				// little-endian BitConverter bytes. For example, 200 becomes 0x80C8, sent as 0x80
				// 0xC8.
				delka |= 0x8000;

				byte[] pom = BitConverter.GetBytes(delka);

				return new byte[] { pom[1], pom[0] };
			}

			if (delka < 0x200000)
			{
				// The 0xC0 marker gives three bytes. For example, 0x4000 becomes 0xC04000.
				delka |= 0xC00000;

				byte[] pom = BitConverter.GetBytes(delka);

				return new byte[] { pom[2], pom[1], pom[0] };
			}

			if (delka < 0x10000000)
			{
				// The 0xE0 marker gives four bytes. unchecked is needed because the constant
				// exceeds int.MaxValue.
				delka |= unchecked((int)0xE0000000);

				byte[] pom = BitConverter.GetBytes(delka);

				return new byte[] { pom[3], pom[2], pom[1], pom[0] };
			}

			// Lengths from 0x10000000 up are sent as 0xF0 followed by the full four bytes, most
			// significant first.
			byte[] pom3 = BitConverter.GetBytes(delka);

			return new byte[] { 0xF0, pom3[3], pom3[2], pom3[1], pom3[0] };
		}
		#endregion Private Methods
	}
}
