namespace IoDeviceLibrary.Protocol.Modbus.Commands
{
	/// <summary>
	/// The Modbus function codes of the requests the devices send, as the command classes
	/// define them.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal enum FunctionCodes : byte
	{
		READ_COILS = ReadCoils.FUNCTION_CODE,
		READ_DISCRETE_INPUTS = ReadDiscreteInputs.FUNCTION_CODE,
		READ_HOLDING_REGISTERS = ReadMultipleHoldingRegisters.FUNCTION_CODE,
		READ_INPUT_REGISTERS = ReadInputRegisters.FUNCTION_CODE,
		WRITE_SINGLE_COIL = WriteSingleCoil.FUNCTION_CODE
	}

	/// <summary>
	/// The same function codes as byte constants, for switches on ModbusCommand.FunctionCode.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal static class ModbusCommandCodes
	{
		public const byte BASE_READ_COILS = ReadCoils.FUNCTION_CODE;
		public const byte BASE_READ_DISCRETE_INPUTS = ReadDiscreteInputs.FUNCTION_CODE;
		public const byte BASE_READ_MULTIPLE_HOLDING_REGISTERS = ReadMultipleHoldingRegisters.FUNCTION_CODE;
		public const byte BASE_READ_INPUT_REGISTERS = ReadInputRegisters.FUNCTION_CODE;
		public const byte BASE_WRITE_SINGLE_COIL = WriteSingleCoil.FUNCTION_CODE;
		public const byte BASE_ENCAPSULATED_INTERFACE_TRANSPORT = EncapsulatedInterfaceTransport.FUNCTION_CODE;
	}

	/// <summary>
	/// The function codes by the names the TriStar device switches on.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal static class FunctionCodeType
	{
		public const byte READ_COILS = ReadCoils.FUNCTION_CODE;
		public const byte READ_INPUT_DISCRETE = ReadDiscreteInputs.FUNCTION_CODE;
		public const byte READ_HOLDING_REGISTERS = ReadMultipleHoldingRegisters.FUNCTION_CODE;
		public const byte READ_INPUT_REGISTERS = ReadInputRegisters.FUNCTION_CODE;
		public const byte WRITE_COIL = WriteSingleCoil.FUNCTION_CODE;
		public const byte ENCAPSULATED_INTERFACE_TRANSPORT = EncapsulatedInterfaceTransport.FUNCTION_CODE;
	}
}
