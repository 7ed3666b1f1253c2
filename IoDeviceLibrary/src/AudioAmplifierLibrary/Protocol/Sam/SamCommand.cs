using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	/// <summary>
	/// A request frame is STX, command byte, command data, LRC, ETX, with every control byte
	/// between STX and ETX escaped as ESCAPE_CHARACTER followed by the byte with its top bit set.
	/// </summary>
	[ComVisible(false)]
	public class SamCommand : DeviceCommand
	{
		#region Constants

		private const string className = "SamCommand";

		// ********** Protocol data constants **********
		protected const byte START_OF_MESSAGE = SamConstants.START_OF_MESSAGE;
		protected const byte END_OF_MESSAGE   = SamConstants.END_OF_MESSAGE;
		protected const byte ACKNOWLEDGE      = SamConstants.ACKNOWLEDGE;
		protected const byte NOT_ACKNOWLEDGE  = SamConstants.NOT_ACKNOWLEDGE;
		protected const byte ESCAPE_CHARACTER = SamConstants.ESCAPE_CHARACTER;

		// ********** Protocol data member indexes **********
		protected const int INDEX_OF_STX		= 0;
		public    const int INDEX_OF_COMMAND	= 1;
		protected const int INDEX_OF_COMMAND_DATA = 2;

		#endregion // Constants

		#region Properties

		// ********** Protocol data members **********
		protected int  LengthOfCommand;
		protected int  IndexOfLrc;
		protected int  IndexOfEtx;

		// ********** Protocol message field accessors **********
		protected byte Stx {
			get { return Data[INDEX_OF_STX]; } 
			set { Data[INDEX_OF_STX] = value; }
		}
		public byte Command {
			get { return Data[INDEX_OF_COMMAND]; } 
			set { Data[INDEX_OF_COMMAND] = value; }
		}
		protected byte Lrc {
			get { return Data[IndexOfLrc]; }
			set { Data[IndexOfLrc] = value; }
		}
		protected byte Etx {
			get { return Data[IndexOfEtx]; }
			set { Data[IndexOfEtx] = value; }
		}
		#endregion // Properties

		#region Construction
        
		/// <summary>
		/// Create a new SamCommand
		/// </summary>
		/// <param name="command">command id</param>
		/// <param name="commandData">command additional data</param>
		public SamCommand(byte command, byte[] commandData) {
			string MethodName = "::SamCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (commandData == null) {
				LengthOfCommand = 0;
			} else {
				LengthOfCommand = commandData.Length;
			}

			// Allocate data buffer
			IndexOfLrc = LengthOfCommand + 2;
			DataLength = IndexOfLrc+2;

			Data = new byte[DataLength];

			// Populate message body
			Stx = START_OF_MESSAGE;
			Command = command;

			for (int i = 0; i < LengthOfCommand; i++) {
				Data[INDEX_OF_COMMAND_DATA+i] = commandData[i];
			}

			// The LRC is the XOR of the command byte and the data, taken before escaping, so
			// escaping never changes the checksum.
			Lrc = SamConstants.CalculateLrc(Data, 1, IndexOfLrc);

			// Escape control characters between STX and LRC
			byte[] escapedCommandData = new byte[2*LengthOfCommand+4];
			int escapedDataIndex = 0;
			// STX and ETX lie outside this range and stay unescaped, so a receiver can find the
			// frame boundaries by scanning for them.
			for (int commandDataIndex = INDEX_OF_COMMAND; 
					commandDataIndex <= IndexOfLrc; commandDataIndex++) {
				if (SamConstants.IsControlCharacter(Data[commandDataIndex])) {
					// Insert ESCAPE_CHARACTER
					escapedCommandData[escapedDataIndex++] = ESCAPE_CHARACTER;
					// logically OR-in the most significant bit
					escapedCommandData[escapedDataIndex++] = (byte) (0x80 | Data[commandDataIndex]); 
				} else {
					escapedCommandData[escapedDataIndex++] = Data[commandDataIndex];
				}
			}

			// Two more bytes than the escaped body leaves room for STX at the front and ETX at the
			// end.
			DataLength = escapedDataIndex+2;

			// The buffer is rebuilt, so IndexOfLrc still points into the unescaped layout and no
			// longer matches Data.
			Data = new byte[DataLength];

			Stx = START_OF_MESSAGE;
			for (int i = 0; i < escapedDataIndex; i++) {
				Data[i+INDEX_OF_COMMAND] = escapedCommandData[i];
			}

			IndexOfEtx = DataLength-1;
			Etx = END_OF_MESSAGE;

			// Message is the uppercase hex of the escaped bytes, two characters per byte.
			CreateMessageString();
		}

		/// <summary>
		/// Construct from a string representation
		/// </summary>
		/// <param name="text"></param>
		public SamCommand(string text)
			: base(text, false)
		{
			string MethodName = "::SamCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (text.Length < 2) {
				throw new System.ArgumentException(
					className+MethodName+": Invalid length: "+text);
			}
		}

		/// <summary>
		/// Construct from a series of bytes
		/// </summary>
		public SamCommand(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
			string MethodName = "::SamCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			// Verify framing

			if (Stx != START_OF_MESSAGE) {
				// The base constructor has already unescaped the bytes, so the framing and LRC
				// checks here see the raw layout.
				throw new System.FormatException("Stx != START_OF_MESSAGE");
			}

			if (Etx != END_OF_MESSAGE) {
				throw new System.FormatException("Etx != END_OF_MESSAGE");
			}

			// Verify LRC

			byte lrc = SamConstants.CalculateLrc(Data, INDEX_OF_COMMAND, IndexOfLrc);

			if (Lrc != lrc) {
				throw new System.FormatException("Invalid LRC");
			}
		}

		#endregion // Construction

		#region Methods

		/// <summary>
		/// Construct client Response from a series of bytes received
		/// </summary>
		/// <param name="dataBuffer"> response data </param>
		/// <param name="startIndex"> response data start index</param>
		/// <param name="dataLength"> response data length</param>
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string MethodName = "::CreateResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			int rspStartIndex = startIndex;
			int maxIndex    = startIndex + dataLength;

			while (rspStartIndex < maxIndex) {
				if (IsEndOfResponseIndex(dataBuffer[rspStartIndex++])) {
					Response = new SamResponse(dataBuffer, startIndex, rspStartIndex-startIndex);
					WaitingForResponse = false;
					return rspStartIndex;
				}
			}

			return 0;
		}

		/// <summary>
		/// Check if this is the end index of the response message
		/// </summary>
		/// <param name="responseByte">current character </param>
		/// <returns>true iff responseByte is ETX</returns>
		public override bool IsEndOfResponseIndex(byte responseByte)
		{
			string MethodName = "::IsEndOfPacket";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (responseByte == END_OF_MESSAGE) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Put this command into WaitingForResponse state if the given response command id
		/// didn't match this command.
		/// </summary>
		public void CheckResponseCommandId()
		{
			string MethodName = "::CheckResponseCommandId";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			SamResponse samResponse = Response as SamResponse;

			if (samResponse == null) {
				WaitingForResponse = true;
				return;
			}
			if (samResponse.Command != Command) {
				WaitingForResponse = true;
			} else {
				WaitingForResponse = false;
			}
		}

		/// <summary>
		/// Create Message string from Data buffer
		/// </summary>
		protected void CreateMessageString()
		{
			string MethodName = "::CreateMessageString";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			Message = "";

			for (int i = 0; i < DataLength; i++) {
				Message += Data[i].ToString("X02");
			}
		}

		/// <summary>
		/// Set dataType, etc. as needed
		/// </summary>
		protected override void InitializeProperties()
		{			
			string MethodName = "::InitializeProperties";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
			base.InitializeProperties();
			IsString = false;
		}

		/// <summary>
		/// Update this SamCommand from a buffer of bytes
		/// </summary>
		/// <param name="dataBuffer"></param>
		/// <param name="startIndex"></param>
		/// <param name="dataLength"></param>
		protected override void UpdateProperties(
			byte[] dataBuffer,
			int    startIndex,
			int    dataLength)
		{
			string MethodName = "::UpdateProperties";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (dataBuffer == null) {
				throw new System.ArgumentNullException(
					className+MethodName+": Invalid dataBuffer");
			}
			if (dataLength <= 0) {
				throw new System.ArgumentOutOfRangeException(
					className+MethodName+": Invalid data length: "+dataLength);
			}
			InitializeProperties();

			// Move bits to this command
			// Remove escape characters here - revert to raw format
			byte [] tmp = new byte[dataLength];
			DataLength = 0;

			int lastIndex = startIndex+dataLength;

			// ********** Create message **********
			Message = "";
			for (int i = startIndex; i < lastIndex; i++) {
				Message += dataBuffer[i].ToString("X02");
			}
			
			for (int bufferIndex = startIndex; bufferIndex < lastIndex; bufferIndex++) {
				byte tmpByte = dataBuffer[bufferIndex];
				// Remove escape characters in data - revert this to original data
				if (dataBuffer[bufferIndex] == ESCAPE_CHARACTER) {
					// An escape byte in one of the last two positions, where only the LRC and ETX
					// belong, is kept as it is rather than combined with the next byte. This keeps
					// the decoder from reading past the end or taking ETX as the escaped byte.
					if (bufferIndex < lastIndex-2) {
						bufferIndex++;
						// XOR with 0x80 undoes the OR applied when sending, because every escaped
						// byte is below 0x80.
						tmpByte = (byte) (dataBuffer[bufferIndex] ^ 0x80);
					}
				}

				tmp[DataLength++] = tmpByte;
			}

			// ********** Create data **********
			
			Data = new byte[DataLength];

			for (int i = 0; i < DataLength; i++) {
				Data[i] = tmp[i];
			}

			// The indexes are counted from the end: ETX is the last byte, the LRC comes just
			// before it, and everything between the command and the LRC is command data.
			IndexOfEtx    = DataLength-1;
			IndexOfLrc    = IndexOfEtx-1;
			LengthOfCommand = IndexOfLrc-1-INDEX_OF_COMMAND;
		}

		#endregion // Methods

	} // class SamCommand

	#endregion // Commands
 
	#region Responses

	/// <summary>
	/// A reply frame is STX, ACK or NAK, command byte, data, LRC, ETX. Unlike a request, it carries
	/// an extra ACK byte at index 1.
	/// </summary>
	[ComVisible(false)]
	public class SamResponse : DeviceMessage
	{
		#region Constants

		private const string className = "SamResponse";

		// ********** Protocol data constants **********
		protected const byte START_OF_MESSAGE = SamConstants.START_OF_MESSAGE;
		protected const byte END_OF_MESSAGE   = SamConstants.END_OF_MESSAGE;
		protected const byte ACKNOWLEDGE      = SamConstants.ACKNOWLEDGE;
		protected const byte NOT_ACKNOWLEDGE  = SamConstants.NOT_ACKNOWLEDGE;
		protected const byte ESCAPE_CHARACTER = SamConstants.ESCAPE_CHARACTER;

		// ********** Protocol data member indexes **********
		protected const int INDEX_OF_STX		= 0;
		protected const int INDEX_OF_ACK		= 1;
		protected const int INDEX_OF_COMMAND	= 2;
		protected const int INDEX_OF_COMMAND_DATA = 3;

		// Indexes in Response packet of various fields

		protected const int DEFAULT_MINIMUM_RESPONSE_LENGTH = SamConstants.DEFAULT_MINIMUM_RESPONSE_LENGTH;

		#endregion // Constants

		#region Properties

		// ********** Protocol data members **********
		protected int  LengthOfCommand;
		protected int  IndexOfLrc;
		protected int  IndexOfEtx;
		
		// ********** Response field accessors **********
		protected byte Stx {
			get { return Data[INDEX_OF_STX]; } 
			set { Data[INDEX_OF_STX] = value; }
		}
		public byte Command {
			get { return Data[INDEX_OF_COMMAND]; } 
			set { Data[INDEX_OF_COMMAND] = value; }
		}
		protected byte Lrc {
			get { return Data[IndexOfLrc]; }
			set { Data[IndexOfLrc] = value; }
		}
		protected byte Etx {
			get { return Data[IndexOfEtx]; }
			set { Data[IndexOfEtx] = value; }
		}
		protected byte Ack {
			get { return Data[INDEX_OF_ACK]; } 
			set { Data[INDEX_OF_ACK] = value; }
		}
		public bool IsNak {
			get {
				if (Ack == NOT_ACKNOWLEDGE) {
					return true;
				}

				return false;
			}
		}

		#endregion // Properties

		#region Construction

		public SamResponse(byte[] data, int startIndex, int dataLength)
		{
			string MethodName = "::SamResponse(byte[], int, int)";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (data == null) {
				throw new System.ArgumentNullException(className+MethodName
					+": Invalid data");
			}

			// The shortest frame accepted is 4 bytes, the same as STX, ACK, LRC and ETX.
			if (dataLength < DEFAULT_MINIMUM_RESPONSE_LENGTH) {
				throw new System.ArgumentOutOfRangeException(className+MethodName
					+": Invalid data dataLength: "+dataLength);
			}

			// Initialize length to accommodate removal of escape characters
			processResponse(data, startIndex, dataLength);

			CreateMessageString();
			// A NAK reply fails this check, so IsNak is only seen on replies that never pass
			// through it.
			assertIsValid();
		}
		
		/// <summary>
		/// Construct from a same Response message.
		/// </summary>
		/// <param name="response"></param>
		public SamResponse(IDeviceMessage response)
		{
			string MethodName = "::SamResponse(IDeviceMessage)";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (response == null) {
				throw new System.ArgumentNullException(MethodName
					+"SamResponse: response == null");
			}

			processResponse(response.Data, 0, response.DataLength);
			
			CreateMessageString();

			assertIsValid();
		}


		protected SamResponse(byte command, IDeviceMessage response)
		{
			string MethodName = "::SamResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			// This class took control of response's data buffer.
			Data       = response.Data;
			DataLength = response.DataLength;
			// Only the indexes are recomputed here; this path does not check the LRC or the
			// framing again.
			initializeProperties();

			if (Command != command) {
				throw new System.ArgumentException(className+MethodName
					+": Incorrect command field: "+command.ToString("X02")
					+", "+Message);
			}

			CreateMessageString();
		}

		public SamResponse(byte command, byte[] commandData, bool notAcknowledge)
		{
			string MethodName = "::SamResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			if (commandData == null) {
				LengthOfCommand = 0;
			} else {
				LengthOfCommand = commandData.Length;
			}

			// Allocate data buffer
			IndexOfLrc = LengthOfCommand + INDEX_OF_COMMAND_DATA;
			DataLength = IndexOfLrc+2;

			Data       = new byte[DataLength];

			// Insert message data

			Stx     = START_OF_MESSAGE;

			if (notAcknowledge) {
				Ack = NOT_ACKNOWLEDGE;
			} else {
				Ack = ACKNOWLEDGE;
			}
			Command = command;

			for (int i = 0; i < LengthOfCommand; i++) {
				Data[INDEX_OF_COMMAND_DATA+i] = commandData[i];
			}

			// Calculate LRC
			byte lrc = SamConstants.CalculateLrc(Data, INDEX_OF_ACK, IndexOfLrc);
			Lrc  = lrc;


			// Escape control characters from Command to value of Length() - 1
			byte[] escapedCommandData = new byte[2*(LengthOfCommand)+4];
			int escapedDataIndex = 0;

			for (int commandDataIndex = INDEX_OF_COMMAND; 
				commandDataIndex <= IndexOfLrc; commandDataIndex++) {
				if (SamConstants.IsControlCharacter(Data[commandDataIndex])) {
					// Insert ESCAPE_CHARACTER
					escapedCommandData[escapedDataIndex++] = ESCAPE_CHARACTER;
					// logically OR-in the most significant bit
					escapedCommandData[escapedDataIndex++] = (byte) (0x80 | Data[commandDataIndex]); 
				} else {
					escapedCommandData[escapedDataIndex++] = Data[commandDataIndex];
				}
			}

			// Recreate Data array
			DataLength = escapedDataIndex+3;
			Data       = new byte[DataLength];

			Stx		= START_OF_MESSAGE;
			// The rebuilt frame stores the same ACK or NAK byte that the LRC above was computed over.
			Ack		= notAcknowledge ? NOT_ACKNOWLEDGE : ACKNOWLEDGE;

			for (int i = 0; i < escapedDataIndex; i++) {
				Data[i+INDEX_OF_COMMAND] = escapedCommandData[i];
			}

			IndexOfEtx = DataLength-1;
			Etx = END_OF_MESSAGE;

			IndexOfLrc = IndexOfEtx-1;
			// The saved unescaped LRC is written again here only when it needed no escaping, so an
			// escaped LRC keeps its escaped form.
			if (!SamConstants.IsControlCharacter(lrc)) {
				Lrc  = lrc;
			}

			CreateMessageString();
		}

		#endregion // Construction

		#region Methods
		
		/// <summary>
		/// Create Message string from Data buffer
		/// </summary>
		protected void CreateMessageString()
		{
			Message = "";

			for (int i = 0; i < DataLength; i++) {
				Message += Data[i].ToString("X02");
			}
		}

		/// <summary>
		/// Set dataType, etc. as needed
		/// </summary>
		protected override void InitializeProperties()
		{			
			string MethodName = "::InitializeProperties";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
			base.InitializeProperties();
			IsString = false;
		}

		/// <summary>
		/// Create a Response from given byte array
		/// </summary>
		private void processResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			string MethodName = "::processResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			// Initialize length to accommodate removal of escape characters
			byte [] tmp = new byte[dataLength];
			DataLength = 0;

			int lastIndex = startIndex+dataLength;

			// ********** Create message **********
			Message = "";
			for (int i = startIndex; i < lastIndex; i++) {
				Message += dataBuffer[i].ToString("X02");
			}
			Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className+MethodName
				+": "+Message);

			for (int bufferIndex = startIndex; bufferIndex < lastIndex; bufferIndex++) {
				byte tmpByte = dataBuffer[bufferIndex];

				if (dataBuffer[bufferIndex] == ESCAPE_CHARACTER) {
					// Remove escape character from data stream
					if (bufferIndex < lastIndex-2) {
						bufferIndex++;
						tmpByte = (byte) (dataBuffer[bufferIndex] ^ 0x80);
					}
				}
				tmp[DataLength++] = tmpByte;
			}

			// ********** Create data **********
			
			Data = new byte[DataLength];

			for (int i = 0; i < DataLength; i++) {
				Data[i] = tmp[i];
			}

			initializeProperties();
		}

		private void initializeProperties()
		{			
			string MethodName = "::initializeProperties";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
			IndexOfEtx    = DataLength-1;
			IndexOfLrc    = IndexOfEtx-1;
			LengthOfCommand = IndexOfLrc-1-INDEX_OF_COMMAND;
		}

		/// <summary>
		/// Check header, tail, and data correctness
		/// </summary>
		private void assertIsValid()
		{
			string MethodName = "::assertIsValid";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			/* Check Checksum */
			byte cs = SamConstants.CalculateLrc(Data, INDEX_OF_ACK, IndexOfLrc);
			if (cs != Lrc) {
				throw new System.FormatException(className+MethodName
					+": Incorrect LRC field ("+Lrc.ToString("X02")
					+") in the following message: "+Message
					+". Shoudld be: "+cs.ToString("X02"));
			}

			/* Check correct end character */
			if (Etx != END_OF_MESSAGE) {
				throw new System.FormatException(className+MethodName
					+": Incorrect ETX field ("+Etx.ToString("X02")
					+") in the following message: "+Message
					+". Shoudld be: "+END_OF_MESSAGE.ToString("X02"));
			}

			/* Check Start of Message byte */
			if (Stx != START_OF_MESSAGE) {
				throw new System.FormatException(className+MethodName
					+": Incorrect STX field ("+Stx.ToString("X02")
					+") in the following message: "+Message
					+". Shoudld be: "+START_OF_MESSAGE.ToString("X02"));
			}

			/* Check ACK */
			if (Ack != ACKNOWLEDGE){
				throw new System.FormatException(className+MethodName
					+": Incorrect ACK field ("+Ack.ToString("X02")
					+") in the following message: "+Message
					+". Shoudld be: "+ACKNOWLEDGE.ToString("X02"));
			}
		}

		#endregion // Methods

	} // class SamResponse

	#endregion // Responses

	#region Utility classes

	/// <summary>
	/// Utility class - just a collection of properties. All are static.
	/// </summary>
	[ComVisible(false)]
	static public class SamConstants
	{

		#region Constants

		private const string className = "SamConstants";

		// ********** Protocol data constants **********
		public const byte START_OF_MESSAGE = 0x02;
		public const byte END_OF_MESSAGE   = 0x03;
		public const byte ACKNOWLEDGE      = 0x06;
		public const byte NOT_ACKNOWLEDGE  = 0x15;
		public const byte ESCAPE_CHARACTER = 0x1B;

		// ********** Protocol data member indexes **********
		public const int INDEX_OF_STX		= 0;

		// Indexes in command/response packet of various fields

		// Minimum number of bytes to create a Response instance on a byte[]
		public const int DEFAULT_MINIMUM_RESPONSE_LENGTH	= 4;

		#endregion // Constants

		#region Methods

		/// <summary>
		/// This XORs the bytes from startIndex up to but not including stopIndex. An empty range
		/// gives 0x00.
		/// </summary>
		public static byte CalculateLrc(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			string MethodName = "::CalculateLrc";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			byte tmp = 0x00;

			for (int i = startIndex; i < stopIndex; i++) {
				tmp ^= dataBuffer[i];	
			}

			return tmp;
		}

		/// <summary>
		/// Zero is treated as a control byte as well, so it too is escaped when sent and dropped
		/// from the version text.
		/// </summary>
		public static bool IsControlCharacter(
			byte         dataByte)
		{
			switch (dataByte) {
			case START_OF_MESSAGE:
			case END_OF_MESSAGE:
			case ACKNOWLEDGE:
			case NOT_ACKNOWLEDGE:
			case ESCAPE_CHARACTER:
			case 0x0: return true;
			default: return false;
			}
		}

		#endregion // Methods
	} // class SamConstants

	#endregion // Utility classes
} // namespace AudioAmplifierLibrary.Protocol.Sam
