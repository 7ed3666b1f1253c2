using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.HIPERFACE
{
    /// <summary>
    /// Command codes an encoder reply answers, as the encoder device switches on them. Each code
    /// sent by a command class equals that class's COMMAND; the operations no command class of this
    /// library sends get codes of their own, apart from the sent ones.
    /// </summary>
    [ComVisible(false)]
    public enum RESPONSE_OPERATION : byte
    {
        READ_POSITION = Commands.ReadPosition.COMMAND,
        READ_ANALOGUE_VALUE = Commands.ReadAnalogueValue.COMMAND,
        READ_COUNTER = Commands.ReadCounter.COMMAND,
        READ_DATA = Commands.ReadData.COMMAND,
        STORE_DATA = Commands.StoreData.COMMAND,
        DETERMINE_STATUS_OF_A_DATA_FIELD = Commands.DetermineStatusOfaDataField.COMMAND,
        CREATE_DATA_FIELD = Commands.CreateDataField.COMMAND,
        DETERMINE_AVAILABLE_MEMORY_AREA = Commands.DetermineAvailableMemoryArea.COMMAND,
        CHANGE_ACCESS_CODE = Commands.ChangeAccessCode.COMMAND,
        READ_ENCODER_STATUS = Commands.ReadEncoderStatus.COMMAND,
        READ_OUT_TYPE_LABEL = Commands.ReadOutTypeLabel.COMMAND,
        READ_SERIAL_NUMBER_AND_PROGRAM_VERSION = Commands.ReadSerialNumberAndProgramVersion.COMMAND,
        CONFIGURE_SERIAL_MODE = Commands.ConfigureSerialInterface.COMMAND,
        DETERMINE_ADDRESS = Commands.AllocateEncoderAddress.COMMAND,
        SETUP_COMMUNICATION_SPEED = 0xF0,
        SELECT_MULTIPLE_FEEDBACK_SYSTEM_ADDRESS_MODE = 0xF1,
        SELECT_DIRECT_ADDRESS_MODE = 0xF2,
        READ_SELECTED_MEMORY_AREA = 0xF3,
        READ_VALUE_FROM_MOTOR_TYPE_DISPLAY = 0xF4
    }
}
