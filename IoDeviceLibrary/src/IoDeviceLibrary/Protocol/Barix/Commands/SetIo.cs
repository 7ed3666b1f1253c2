/*
 * Builds Barionet "setio" command text and reads the device's comma-separated replies back into an
 * I/O number and state. SetIo passes "setio," plus the caller's text to the base constructor. Its
 * CreateResponse walks a byte buffer and hands each position to the base parser. It skips bytes
 * that do not parse and drops unrelated messages until a three-field reply whose first field
 * contains "state" (but not "statechange") sets IoNumber and IoState. SetRelay and
 * SetDigitalOutput check the number is in 1..100, then turn IoState into the bool Value;
 * SetDigitalOutput adds 0x64 to the number it sends and subtracts it from the number it reads
 * back.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;
namespace IoDeviceLibrary.Protocol.Barix.Commands
{
	[ComVisible(false)]
	public class SetIo : BarionetCommand
	{
		#region Private Constants
		private const string className = "SetIo";
		#endregion

		#region Public Constants

		public const string COMMAND = "setio";
		#endregion

		#region Public Members
		/// <summary>
		/// -1 in IoNumber and IoState means no value has been parsed yet.
		/// </summary>
		public int IoNumber { get; protected set; }
		public int IoState { get; protected set; }
		#endregion

		#region Constructors
		/// <summary>
		/// The caller supplies everything after "setio,", so "3,1" becomes "setio,3,1".
		/// </summary>
		public SetIo(string io) : base("setio," + io)
		{
			string subName = "::SetIo";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);
			
			Command = COMMAND;
			IoNumber = -1;
			IoState = -1;
		}
		/// <summary>
		/// Copies the fields when the message is already a SetIo; otherwise parses the second and
		/// third comma fields of its text.
		/// </summary>
		public SetIo(IDeviceMessage message) : base(message)
		{
			string subName = "::SetIo(IDeviceMessage)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);
			
			SetIo setIo = message as SetIo;
			
			if(setIo == null)
			{
				IoNumber = -1;
				IoState = -1;
				
				if(String.IsNullOrEmpty(message.Message))
					return;
				
				string[] parameter = message.Message.Split(',');
				
				// At least three fields are needed, so "setio,5" leaves both values at -1.
				if(parameter == null || parameter.Length <= 2)
					return;
					
				// If the first number fails to parse, the second is not tried and both stay -1; if
				// only the second fails, IoNumber is kept.
				try
				{	
					IoNumber = Int32.Parse(parameter[1]);
					IoState = Int32.Parse(parameter[2]);
				}
				catch(Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, 0x02, className + subName + ": " + ex.Message);
				}
			}
			else
			{			
				Command = setIo.Command;
				IoNumber = setIo.IoNumber;
				IoState = setIo.IoState;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the byte count of the accepted state message, or 0 when nothing was accepted or
		/// earlier messages in this buffer were set aside.
		/// </summary>
		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
		{
			string subName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);

			bool commandFound = false;
			int length = 0;
			int buffPointer = startIndex;
			// buffLength is an end index, one past the last byte to read, not a count.
			int buffLength = buffPointer + dataLength;
			
			while(buffPointer < buffLength)
			{
				try
				{
					// The base parser receives the bytes left after buffPointer; it returns how
					// many bytes one message took, and zero or less means nothing could be parsed here.
					length = base.CreateResponse(dataBuffer, buffPointer, buffLength - buffPointer);

					buffPointer += length;
					
					if(length <= 0)
					{
						// Moves on one byte so parsing can pick up again after bytes that do not
						// form a message.
						buffPointer++;
						Response = null;
						continue;
					}
						
					if(Response == null)
					{
						// commandFound records that a message was consumed in this call, so a
						// later state reply ends the loop with a result of 0.
						commandFound = true;
						continue;
					}
						
					string message = Response.Message;
				
					if(String.IsNullOrEmpty(message))
					{
						Response = null;
						commandFound = true;
						continue;
					}
				
					string[] parameter = message.Split(',');
				
					// Only replies with exactly three fields are accepted; anything else is
					// dropped and the command keeps waiting.
					if(parameter == null || parameter.Length != 3)
					{	
						WaitingForResponse = true;
						Response = null;
						commandFound = true;
						continue;
					}
					
					if(String.IsNullOrEmpty(parameter[0]))
					{
						WaitingForResponse = true;
						Response = null;
						commandFound = true;
						continue;
					}					

					// "statechange" also contains "state", so it must be rejected before the
					// broader check below.
					if(parameter[0].Contains("statechange"))
					{
						WaitingForResponse = true;
						Response = null;
						commandFound = true;
						continue;
					}
					
					if(!parameter[0].Contains("state"))
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 0x04, className + subName + ": state not found: " + message);
						WaitingForResponse = true;
						Response = null;
						commandFound = true;
						continue;
					}
					
					// A first field such as "xstate" passes the check above; its raw bytes are
					// logged in hex and it is still parsed.
					if(parameter[0] != "state")
					{
						string packet = String.Empty;
						// buffPointer - length is where this message began in dataBuffer.
						for(int i = buffPointer - length; i < buffPointer; i++)
							packet += dataBuffer[i].ToString("X02");
						Debugging.TRACE_EVENT(TraceEventType.Warning, 0x04, className + subName + ": state message error: " + packet);
					}
					
					try
					{
						Error = false;
						WaitingForResponse = false;
					
						IoNumber = Int32.Parse(parameter[1]);
						IoState = Int32.Parse(parameter[2]);
						
						if(commandFound)
						{
							// Breaking out makes the method return 0, while Response stays set and
							// WaitingForResponse stays false.
							length = 0;
							break;
						}
						else
							Debugging.TRACE_EVENT(TraceEventType.Critical, 0x08, className + subName + ": response found: " + message);
					}
					catch(Exception ex)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 0x04, className + subName + ": Response exception: " + ex.ToString());
					}

					// Also reached after a number fails to parse; by then Error and
					// WaitingForResponse have already been cleared.
					return length;
				}
				catch(Exception)
				{
					// An exception from the base parser is handled by skipping one byte.
					buffPointer++;
				}
			}
			
			return 0;
		}
		#endregion

		#region Protected Static Methods
		protected static String GetValue(bool value)
		{
			if(value)
				return "1";
			return "0";
		}
		#endregion
	}

	[ComVisible(false)]
	public class SetRelay : SetIo
	{
		#region Private Constants
		private const string className = "SetRelay";
		#endregion

		#region Public Constants
		public const int ADDRESS_OFFSET = 0;
		public const int MAX_IO_COUNT = 100;
		#endregion

		#region Public Members
		public bool Value { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// SetRelay(3, true) sends "setio,3,1"; Value stays false until a reply is parsed.
		/// </summary>
		public SetRelay(int relay, bool value) : base(assert(relay) + "," + GetValue(value))
		{
			string subName = "::SetRelay";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);
			
			IoNumber = relay;
			Value = false;
		}
		#endregion

		#region Public Methods
		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
		{
			string subName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);

			int length = base.CreateResponse(dataBuffer, startIndex, dataLength);
			
			// Returns early when nothing was accepted; a 0 from the break path still has Response
			// set and is not waiting, so it goes on to update Value.
			if(length < 0 || (length == 0 && (Response == null || WaitingForResponse)))
				return length;
				
			// -1 means no state was parsed, so it counts as off, the same as 0.
			if(IoState == 0 || IoState == -1)
				Value = false;
			else
				Value = true;
				
			return length;
		}
		#endregion

		#region Private Methods
		private static string assert(int value)
		{
			// Numbers outside 1..100 throw before any command text is built.
			if(value < 1 || value > MAX_IO_COUNT)
				throw new ArgumentOutOfRangeException();

			return (value).ToString();
		}
		#endregion
	}

	[ComVisible(false)]
	public class SetDigitalOutput : SetIo
	{
		#region Private Constants
		private const string className = "SetDigitalOutput";
		#endregion

		#region Public Constants
		public const int ADDRESS_OFFSET = 0x64;
		public const int MAX_IO_COUNT = 100;
		#endregion		

		#region Public Members
		public bool Value { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// SetDigitalOutput(5, false) sends "setio,105,0"; IoNumber stays -1 until a reply arrives.
		/// </summary>
		public SetDigitalOutput(int digitalOutputNumber, bool value) : base(assert(digitalOutputNumber) + "," + GetValue(value))
		{
			string subName = "::SetDigitalOutput";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);

			Value = false;
		}
		#endregion

		#region Public Methods
		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
		{
			string subName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + subName);

			int length = base.CreateResponse(dataBuffer, startIndex, dataLength);
			
			if(length < 0 || (length == 0 && (Response == null || WaitingForResponse)))
				return length;
			
			// A reply for I/O 105 becomes IoNumber 5; an unparsed -1 is left unchanged.
			if(IoNumber != -1)
				IoNumber -= ADDRESS_OFFSET;
				
			// Any nonzero state counts as on; an unparsed -1 counts as off.
			if(IoState == 0 || IoState == -1)
				Value = false;
			else
				Value = true;

			return length;
		}
		#endregion

		#region Private Methods
		private static string assert(int value)
		{
			if(value < 1 || value > MAX_IO_COUNT)
				throw new ArgumentOutOfRangeException();

			return (ADDRESS_OFFSET + value).ToString();
		}
		#endregion 		
	}
}
