/*
 * Decodes the reply to the status command 0xFD, and through a subclass the mute reply.
 * ParseResponse reads a signed gain byte and a status byte whose bits give two GPIO levels and
 * mute. It also reads three 16-bit ADC counts scaled to 5, 12 and 48 volts, and a 16-bit
 * temperature count. Received replies reach ParseResponse through the internal or protected
 * constructor, after the base checks the command byte. The public constructor instead synthesizes
 * a reply frame and does not parse, so its properties stay unset.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Responses

	[ComVisible(false)]
	public class GetStatusRequestResponse : SamResponse
	{
		#region Constants

		private const string className = "GetStatusRequestResponse";

		#region Subclasses

		/// <summary>
		/// Bit masks for the status byte at data index 4.
		/// </summary>
		[FlagsAttribute]
		private enum StatusBitsFieldType : int {
			None		= 0x00,

			nGPIO4		= 0x01,
			nGPIO5		= 0x02,
			Reserved1	= 0x04,
			Reserved2	= 0x08,
			Reserved3	= 0x10,
			Reserved4	= 0x20,
			Reserved5	= 0x40,
			MuteState	= 0x80,
		};

		#endregion // Subclasses
		/// <summary>
		/// Offsets into the unescaped Data array; data begins at 3, after STX, ACK and the command
		/// byte.
		/// </summary>
		private int indexOfAttenuation;
		private int indexOfStatusBits;
		private int indexOfFiveVolt;
		private int indexOfTwelveVolt;
		private int indexOfFortyEightVolt;
		private int indexOfTemperature;

		#endregion // Constants

		#region Properties

		public int Gain {
			get; private set;
		}
		public double Temperature {
			get; private set;
		}
		public double FiveVolt {
			get; private set;
		}
		public double TwelveVolt {
			get; private set;
		}
		public double FortyEightVolt {
			get; private set;
		}
		public byte StatusBits {
			get; private set;
		}
		public string Gpio4 {
			get; private set;
		}
		public string Gpio5 {
			get; private set;
		}
		public bool Mute {
			get; private set;
		}

		
		#endregion // Properties

		#region Construction

		/// <summary>
		/// The base throws ArgumentException unless the command byte is 0xFD, then takes over the
		/// reply's buffer before parsing.
		/// </summary>
		internal GetStatusRequestResponse(SamResponse response)
			: base(GetStatusRequest.GET_STATUS_REQUEST, response)
		{
			string MethodName = "::GetStatusRequestResponse(SamResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			// Parse response
			ParseResponse();
		}
		#endregion // Construction

		#region Methods

		/// <summary>
		/// The defaults give status byte 0xA8 with mute set; cmd lets subclasses reuse this layout.
		/// </summary>
		public GetStatusRequestResponse(
			int    gain
		,	double temperature		= 17.0
		,	bool   mute				= true
		,	byte   cmd				= GetStatusRequest.GET_STATUS_REQUEST
		,	bool   notAcknowledge	= false
		,	double fiveVolt			= 5.1
		,	double twelveVolt		= 11.67
		,	double fortyEightVolt	= 46.15
		,	byte   statusBits		= 0xA8
		,	string gpio4			= "input is high"
		,	string gpio5			= "input is high"
		)
			:base (
				cmd
			,	getResponseData (
					gain
				,	temperature
				,	fiveVolt
				,	twelveVolt
				,	fortyEightVolt
				,	statusBits
				,	gpio4
				,	gpio5
				,	mute
				)
			,	notAcknowledge
			)
		{
			string MethodName = "::GetStatusRequestResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			indexOfAttenuation		= 3;
			indexOfStatusBits		= indexOfAttenuation + 1;
			indexOfFiveVolt			= indexOfStatusBits + 1;
			indexOfTwelveVolt		= indexOfFiveVolt + 2;
			indexOfFortyEightVolt	= indexOfTwelveVolt + 2;
			indexOfTemperature		= indexOfFortyEightVolt + 2;
		}
		
		/// <summary>
		/// Returns only the data bytes; the SamResponse constructor wraps them in a frame.
		/// </summary>
		private static byte[] getResponseData(
			int    gain
		,	double temperature
		,	double fiveVolt
		,	double twelveVolt
		,	double fortyEightVolt
		,	byte   statusBits
		,	string gpio4
		,	string gpio5
		,	bool   mute
		)
		{
			// Gain and status, then three voltage counts and a temperature count of two bytes
			// each, high byte first.
			byte[] responseData = new byte[ 10 ];
			int rIx = 0;

			// A negative gain keeps its low byte, e.g. -10 becomes 0xF6.
			responseData[ rIx++ ] = (byte) gain;

			// Mute forces bit 0x80, so 0xA8 stays 0xA8, while unmuted it becomes 0x28.
			if (mute) {
				statusBits	|= (byte) StatusBitsFieldType.MuteState;
			} else {
				// The cast of ~0x80, which is -129 as an int, to a byte needs unchecked to
				// compile; the result is 0x7F.
				statusBits	&= unchecked((byte) ~ StatusBitsFieldType.MuteState);
			}
			responseData[ rIx++ ] = statusBits;

			// The following are set to arbitrary values for testing
			responseData[ rIx++ ] = 0x02;
			// In ParseResponse these pairs decode to about 5.10 V, 11.67 V, 46.15 V and 17.1 °C.
			responseData[ rIx++ ] = 0x7C;
			responseData[ rIx++ ] = 0x02;
			responseData[ rIx++ ] = 0x5F;
			responseData[ rIx++ ] = 0x02;
			responseData[ rIx++ ] = 0x58;
			responseData[ rIx++ ] = 0x0;
			responseData[ rIx++ ] = 0xD7;

			return responseData;
		}

		/// <summary>
		/// Lets a subclass parse a reply with this layout but a different command byte, as the mute
		/// reply does with 0xFC.
		/// </summary>
		protected GetStatusRequestResponse(byte command, SamResponse response)
			: base(command, response)
		{
			string MethodName = "::GetStatusRequestResponse(byte, SamResponse)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			// Parse response
			ParseResponse();
		}

		/// <summary>
		/// Assumes Data is unescaped and holds at least 13 bytes up to the temperature pair.
		/// </summary>
		protected void ParseResponse()
		{
			string MethodName = "::ParseResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			/****************************************
			 * Parse response
			 ****************************************/

			// Command data fields
			indexOfAttenuation		= 3;
			// Gives offsets 4, 5, 7, 9 and 11.
			indexOfStatusBits		= indexOfAttenuation + 1;
			indexOfFiveVolt			= indexOfStatusBits + 1;
			indexOfTwelveVolt		= indexOfFiveVolt + 2;
			indexOfFortyEightVolt	= indexOfTwelveVolt + 2;
			indexOfTemperature		= indexOfFortyEightVolt + 2;

			// Reported value is 2's complement signed 8-bit integer
			Gain = (sbyte) Data[indexOfAttenuation];

			// The counts are read high byte first; 02 7C gives 636, and 5/624 × 636 ≈ 5.10 V.
			uint fiveVoltAdcValue = (uint) Data[indexOfFiveVolt] * 256 + Data[indexOfFiveVolt+1];
			FiveVolt = (5.0/624.0) * fiveVoltAdcValue;
			uint twelveVoltAdcValue = (uint) Data[indexOfTwelveVolt] * 256 + Data[indexOfTwelveVolt+1];
			TwelveVolt = (12.0/624.0) * twelveVoltAdcValue;

			uint fortyEightVoltAdcValue = (uint) Data[indexOfFortyEightVolt] * 256 + Data[indexOfFortyEightVolt+1];
			FortyEightVolt = (48.0/624.0) * fortyEightVoltAdcValue;

			StatusBits = Data[indexOfStatusBits];
			// A set bit 0x01 reads as "input is low", a clear bit as "input is high".
			if ( (Data[indexOfStatusBits] & (byte) StatusBitsFieldType.nGPIO4) ==
				(byte) StatusBitsFieldType.nGPIO4) {
				Gpio4 = "input is low";
			} else {
				Gpio4 = "input is high";
			}
			if ( (Data[indexOfStatusBits] & (byte) StatusBitsFieldType.nGPIO5) ==
				(byte) StatusBitsFieldType.nGPIO5) {
				Gpio5 = "input is low";
			} else {
				Gpio5 = "input is high";
			}

			// Mute follows bit 0x80 alone.
			Mute = ( (Data[indexOfStatusBits] & (byte) StatusBitsFieldType.MuteState) ==
				(byte) StatusBitsFieldType.MuteState);

			// For example, 00 D7 gives 215.
			uint tmp = (uint) (Data[indexOfTemperature] * 256 + Data[indexOfTemperature + 1]);
			// A count of 201 maps to 25 °C.
			double deltaT = (double) tmp - 201;
			// Counts below 201 use 1.646 counts per degree, counts at or above 201 use 1.769.
			double changeInCountsPer1DegreeC = (deltaT < 0 ? 1.646 : 1.769);
			// For example, 215 gives 25 − 14/1.769 ≈ 17.1 °C, and 190 gives 25 + 11/1.646 ≈ 31.7
			// °C.
			Temperature = 25 - ( deltaT / changeInCountsPer1DegreeC);
		}

		#endregion // Methods
	} // class GetStatusRequestResponse

	#endregion // Responses
} // namespace AudioAmplifierLibrary.Protocol.Sam
