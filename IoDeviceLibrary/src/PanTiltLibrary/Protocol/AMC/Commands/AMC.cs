/*
 * Describes AMC drive command requests and wraps 16-bit drive register values. Each command class
 * hands a command code, index, offset and byte length to its base constructor (AmcCommand, or
 * InterfaceInputs for SetVelocity). Subclasses reuse a parent's field layout and only change the
 * command code or index. The register classes each hold one UInt16 in Word and add a typed enum
 * view or a labelled text form. Every constructor and member first logs a Verbose trace event with
 * id 16 and "ClassName::method" text. In each derived constructor, the base constructor runs
 * before that logging and before any argument check.
 */
using PanTiltLibrary.Protocol.AMC.Commands;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;


namespace PanTiltLibrary.Protocol.AMC.Commands
{
    #region SetVelocity
    /// <summary>
    /// Velocity command. The constructor passes two fixed bytes and the signed 16-bit velocity to
    /// InterfaceInputs, which decides how they are encoded.
    /// </summary>
    internal class SetVelocity : InterfaceInputs
    {
        /// <summary>
        /// Prefix for the trace text, joined with each method's methodName to give strings such as
        /// "SetVelocity::SetVelocity".
        /// </summary>
        private const string className = "SetVelocity";

        /// <summary>
        /// 'new' hides an OFFSET constant inherited from the base. Code that names
        /// SetVelocity.OFFSET gets 2, while code that names the base type gets the base's value.
        /// </summary>
        public new const byte OFFSET = 2;

        /// <summary>
        /// The velocity is passed through unchanged, so its range is the full short range, -32768
        /// to 32767.
        /// </summary>
        public SetVelocity(short velocity) : base(0x02, 0x02, velocity)
        {
            const string methodName = "::SetVelocity";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }
    }
    #endregion

    #region DriveStatusRead
    /// <summary>
    /// Read request covering seven consecutive 16-bit status fields at index 0x02. Subclasses reuse
    /// the same offset table and LENGTH with another command code or index.
    /// </summary>
    internal class DriveStatusRead : AmcCommand
    {
        private const string className = "DriveStatusRead";

        /// <summary>
        /// Hidden by DriveStatusHistoryRead.INDEX. Inside that subclass and its own subclass, an
        /// unqualified INDEX means 0x03, not this value.
        /// </summary>
        public const byte INDEX = 0x02;
        /// <summary>
        /// Field positions step by 1 while each field is 2 bytes, as LENGTH shows. For example,
        /// DriveSystemStatus2 is position 4, the fifth of the seven fields.
        /// </summary>
        protected const int OFFSET_DriveBridgeStatus = 0;
        protected const int OFFSET_DriveProtectionStatus = 1;
        protected const int OFFSET_SystemProtectionStatus = 2;
        protected const int OFFSET_DriveSystemStatus1 = 3;
        protected const int OFFSET_DriveSystemStatus2 = 4;
        protected const int OFFSET_DriveSystemStatus3 = 5;
        protected const int OFFSET_ActiveConfigurationStatus = 6;
        /// <summary>
        /// 7 fields × 2 bytes = 14 bytes, which covers positions 0 through 6 in one request.
        /// </summary>
        protected const int LENGTH = 7 * 2;

        /// <summary>
        /// Reads the whole block: CMD_READ, index 0x02, starting at position 0, 14 bytes.
        /// </summary>
        public DriveStatusRead()
            : base(CMD_READ, DriveStatusRead.INDEX, OFFSET_DriveBridgeStatus, LENGTH)
        {
            const string methodName = "::DriveStatusRead";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Lets subclasses choose the command code and index while keeping the offset constants and
        /// LENGTH defined here.
        /// </summary>
        protected DriveStatusRead(byte command, byte index, byte offset, int length)
            : base(command, index, offset, length)
        {
            const string methodName = "::DriveStatusRead";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }
    }
    
    /// <summary>
    /// Same seven-field layout as DriveStatusRead, read from index 0x03 instead of 0x02.
    /// </summary>
    internal class DriveStatusHistoryRead : DriveStatusRead
    {
        private const string className = "DriveStatusHistoryRead";

        /// <summary>
        /// Shadows the base INDEX. The unqualified INDEX in this class's constructor and in
        /// DriveStatusHistoryClear therefore resolves to 0x03.
        /// </summary>
        public new const byte INDEX = 0x03;

        /// <summary>
        /// Sends CMD_READ for index 0x03, starting at position 0, for 14 bytes.
        /// </summary>
        public DriveStatusHistoryRead()
            : base(CMD_READ, INDEX, OFFSET_DriveBridgeStatus, LENGTH)
        {
            const string methodName = "::DriveStatusHistoryRead";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Exposed only to subclasses so that a write can target the same index and layout.
        /// </summary>
        protected DriveStatusHistoryRead(byte command, byte index, byte offset, int length)
            : base(command, index, offset, length)
        {
            const string methodName = "::DriveStatusHistoryRead";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }
    }

    /// <summary>
    /// Issues CMD_WRITE requests against the index-0x03 block, either for all 14 bytes or for one
    /// 2-byte field.
    /// </summary>
    internal class DriveStatusHistoryClear : DriveStatusHistoryRead
    {
        private const string className = "DriveStatusHistoryClear";

        /// <summary>
        /// Writes the full block: CMD_WRITE, index 0x03 (named explicitly here), position 0, 14
        /// bytes.
        /// </summary>
        public DriveStatusHistoryClear()
            : base(CMD_WRITE, DriveStatusHistoryRead.INDEX, OFFSET_DriveBridgeStatus, LENGTH)
        {
            const string methodName = "::DriveStatusHistoryClear";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Writes one field. The enum value is cast straight to a byte and used as the offset, and
        /// the length is 2 bytes, one field. The unqualified INDEX resolves to
        /// DriveStatusHistoryRead.INDEX, 0x03.
        /// </summary>
        public DriveStatusHistoryClear(DriveStatusOffsetType offset)
            : base(CMD_WRITE, INDEX, (byte)offset, 2)
        {
            const string methodName = "::DriveStatusHistoryClear";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // The base constructor has already run by this point. Rejecting the value therefore
            // stops construction only after the base state is set, and the caller never receives
            // the object.
            if(offset == DriveStatusOffsetType.active_configuration_status)
            {
                // The message is the trace prefix
                // "DriveStatusHistoryClear::DriveStatusHistoryClear", not a parameter name.
                throw new ArgumentOutOfRangeException(className + methodName);
            }
        }
    }
    #endregion

    #region GetPositionValues
    
    /// <summary>
    /// Read request for seven position-related values at index 0x12. Each value is 4 bytes, and the
    /// offsets are spaced to match.
    /// </summary>
    internal class GetPositionValues : AmcCommand
    {
        /// <summary>
        /// Used only as the trace prefix, so trace lines read "PositionValues::PositionValues".
        /// </summary>
        private const string className = "PositionValues";

        public const byte INDEX = 0x12;
        public const byte OFFSET_GetPositionMeasured = 0;
        /// <summary>
        /// Each offset adds LENGTH / 2 = 2 to the previous one, giving 0, 2, 4, 6, 8, 10, 12. That
        /// is 2 offset steps per 4-byte value, the same ratio as DriveStatusRead's 1 step per
        /// 2-byte field. C# allows LENGTH to be used here even though it is declared further down.
        /// </summary>
        public const byte OFFSET_GetPositionTarget = (OFFSET_GetPositionMeasured + LENGTH / 2);
        public const byte OFFSET_GetPositionDemand = (OFFSET_GetPositionTarget + LENGTH / 2);
        public const byte OFFSET_GetPositionLoopError = (OFFSET_GetPositionDemand + LENGTH / 2);
        public const byte OFFSET_GetPositionSummationInput = (OFFSET_GetPositionLoopError + LENGTH / 2);
        public const byte OFFSET_GetPositionSummationOffset = (OFFSET_GetPositionSummationInput + LENGTH / 2);
        public const byte OFFSET_PositionIndexCaptureValue = (OFFSET_GetPositionSummationOffset + LENGTH / 2);
        /// <summary>
        /// 2 × 2 = 4 bytes per value.
        /// </summary>
        public const int LENGTH = 2 * 2;
        /// <summary>
        /// 7 values × 4 bytes = 28 bytes, which covers offsets 0 through 12 plus the last value's 4
        /// bytes.
        /// </summary>
        public const int TOTAL_LENGTH = 7 * LENGTH;

        /// <summary>
        /// Reads all seven values in one request: CMD_READ, index 0x12, offset 0, 28 bytes.
        /// </summary>
        public GetPositionValues()
            : base(CMD_READ, INDEX, OFFSET_GetPositionMeasured, TOTAL_LENGTH)
        {
            const string methodName = "::PositionValues";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// For subclasses that read a single value at one of the OFFSET_ constants. The base
        /// receives the constant LENGTH (4 bytes), so each such request covers exactly one value.
        /// </summary>
        protected GetPositionValues(byte offset, int length = LENGTH)
            : base(CMD_READ, INDEX, offset, LENGTH)
        {
            const string methodName = "::PositionValues";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }
    }
    
    #endregion

}


namespace PanTiltLibrary.Protocol.AMC.Registers
{
    #region EncoderSine
    /// <summary>
    /// Holds a raw encoder sine reading as an unsigned 16-bit word. It adds only a labelled text
    /// form to Word.
    /// </summary>
    [ComVisible(false)]
    public class EncoderSine : Word
    {
        private const string className = "EncoderSine";

        /// <summary>
        /// Value starts at 0 through Word's parameterless constructor.
        /// </summary>
        public EncoderSine()
            : base()
        {
            const string methodName = "::EncoderSine";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public EncoderSine(UInt16 value)
            : base(value)
        {
            const string methodName = "::EncoderSine(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Produces the label, a newline, then the value in decimal and as four hex digits. For
        /// example, Value 300 gives "Encoder Sine:" + NewLine + "300 (0x012C)".
        /// </summary>
        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The empty initial value is replaced unconditionally on the next statement.
            string ret = string.Empty;

            ret = "Encoder Sine:" + System.Environment.NewLine +
                Value.ToString() + " (0x" + Value.ToString("X04") + ")";

            return ret;
        }
    }
    #endregion EncoderSine
    #region EncoderCosine
    /// <summary>
    /// Same shape as EncoderSine, holding the cosine reading.
    /// </summary>
    [ComVisible(false)]
    public class EncoderCosine : Word
    {
        private const string className = "EncoderCosine";

        public EncoderCosine()
            : base()
        {
            const string methodName = "::EncoderCosine";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public EncoderCosine(UInt16 value)
            : base(value)
        {
            const string methodName = "::EncoderCosine(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Same format as EncoderSine.ToString with a different label. For example, Value 65535
        /// gives "65535 (0xFFFF)" after the label line.
        /// </summary>
        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Encoder Cosine:" + System.Environment.NewLine +
                Value.ToString() + " (0x" + Value.ToString("X04") + ")";

            return ret;
        }
    }
    #endregion EncoderCosine
    #region EncoderHealth
    /// <summary>
    /// Same shape as EncoderSine for the encoder health word. It interprets no bits and prints the
    /// raw value.
    /// </summary>
    [ComVisible(false)]
    public class EncoderHealth : Word
    {
        private const string className = "EncoderHealth";

        public EncoderHealth()
            : base()
        {
            const string methodName = "::EncoderHealth";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public EncoderHealth(UInt16 value)
            : base(value)
        {
            const string methodName = "::EncoderHealth(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// The "X04" format pads to at least four hex digits, so 5 prints as "5 (0x0005)".
        /// </summary>
        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Encoder Health:" + System.Environment.NewLine +
                Value.ToString() + " (0x" + Value.ToString("X04") + ")";

            return ret;
        }
    }
    #endregion EncoderHealth
    #region AbsoluteEncoderFaultWord
    /// <summary>
    /// Turns an absolute-encoder fault code into a readable line of text. Only whole-value matches
    /// are recognised; no bit masking is applied.
    /// </summary>
    [ComVisible(false)]
    public class AbsoluteEncoderFaultWord : Word
    {
        private const string className = "AbsoluteEncoderFaultWord";

        public AbsoluteEncoderFaultWord()
            : base()
        {
            const string methodName = "::AbsoluteEncoderFaultWord";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public AbsoluteEncoderFaultWord(UInt16 value)
            : base(value)
        {
            const string methodName = "::AbsoluteEncoderFaultWord(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
       
            string ret = string.Empty;
            // Collects the matched description. It stays empty when the switch finds no case.
            string error = string.Empty;


            // Codes are compared as whole 16-bit values. Any code without a case, such as 0x13
            // through 0x1B, 0x24 through 0x27, or anything above 0x28, leaves error empty. The
            // result is then only the header and a newline.
            switch (Value)
            {
                case 0x00: error += "No Error" + System.Environment.NewLine; break;
                case 0x01: error += "Analog signals outside of specification" + System.Environment.NewLine; break;
                case 0x02: error += "Internal angle offset erroneous" + System.Environment.NewLine; break;
                case 0x03: error += "Data field partition destroyed" + System.Environment.NewLine; break;
                case 0x04: error += "Analog limit is not available" + System.Environment.NewLine; break;
                case 0x05: error += "Internal I^2C is not serviceable" + System.Environment.NewLine; break;
                case 0x06: error += "Internal checksum error" + System.Environment.NewLine; break;
                case 0x07: error += "Encoder reset occurred" + System.Environment.NewLine; break;
                case 0x08: error += "Counter overflow" + System.Environment.NewLine; break;
                case 0x09: error += "Parity error" + System.Environment.NewLine; break;
                case 0x0A: error += "Checksum of transmitted data is wrong" + System.Environment.NewLine; break;
                case 0x0B: error += "Unknown command code" + System.Environment.NewLine; break;
                case 0x0C: error += "Number of data transmitted is wrong" + System.Environment.NewLine; break;
                case 0x0D: error += "Command argument transmitted is impermissible" + System.Environment.NewLine; break;
                case 0x0E: error += "Data may not be written to the data field selected" + System.Environment.NewLine; break;
                case 0x0F: error += "Wrong access code" + System.Environment.NewLine; break;
                case 0x10: error += "Size of specified data field cannot be changed" + System.Environment.NewLine; break;
                case 0x11: error += "Specified word address outside data field" + System.Environment.NewLine; break;
                case 0x12: error += "Access to non-existent data field" + System.Environment.NewLine; break;
                case 0x1C: error += "Monitoring the magnitude of the analog signals" + System.Environment.NewLine; break;
                case 0x1D: error += "Critical encoder current" + System.Environment.NewLine; break;
                case 0x1E: error += "Critical encoder temperature" + System.Environment.NewLine; break;
                case 0x1F: error += "Speed too high, position information not possible" + System.Environment.NewLine; break;
                case 0x20: error += "Position of single turn impermissible" + System.Environment.NewLine; break;
                // Codes 0x21, 0x22 and 0x23 all map to identical text, so the output alone cannot
                // tell them apart; read Value for that.
                case 0x21: error += "Position error, multi-turn" + System.Environment.NewLine; break;
                case 0x22: error += "Position error, multi-turn" + System.Environment.NewLine; break;
                case 0x23: error += "Position error, multi-turn" + System.Environment.NewLine; break;
                // This description keeps trailing spaces before the newline, so output compared
                // verbatim must include them.
                case 0x28: error += "Error absolute value formation linear measuring system  " + System.Environment.NewLine; break;
            }

            // Every matched description already ends in a newline. The returned text is therefore
            // always two lines ending in NewLine, or one line when no case matched.
            ret = "Absolute Encoder Fault Word:" + System.Environment.NewLine +
                error;

            return ret;
        }
    }
    #endregion AbsoluteEncoderFaultWord
    #region ActiveConfigurationStatus
    /// <summary>
    /// Gives a typed view of the active configuration status word. The enum of the same name in
    /// PanTiltLibrary.Protocol.AMC is fully qualified because this class name hides it.
    /// </summary>
    [ComVisible(false)]
    public class ActiveConfigurationStatus : Word
    {
        private const string className = "ActiveConfigurationStatus";

        /// <summary>
        /// Both directions are plain casts over the same stored 16-bit Value, with no validation. A
        /// value that no enum member defines still round-trips unchanged.
        /// </summary>
        public PanTiltLibrary.Protocol.AMC.ActiveConfigurationStatus DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.ActiveConfigurationStatus)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public ActiveConfigurationStatus()
            : base()
        {
            const string methodName = "::ActiveConfigurationStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public ActiveConfigurationStatus(UInt16 value)
            : base(value)
        {
            const string methodName = "::ActiveConfigurationStatus(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            // The enum's ToString output is appended directly after the colon with no space or
            // newline, unlike the encoder classes.
            ret = "Active Configuration Status:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion ActiveConfigurationStatus
    #region DriveBridgeStatus
    /// <summary>
    /// Typed view of the drive bridge status word, built the same way as ActiveConfigurationStatus
    /// with its own same-named enum.
    /// </summary>
    [ComVisible(false)]
    public class DriveBridgeStatus : Word
    {
        private const string className = "DriveBridgeStatus";

        /// <summary>
        /// Reading casts Value to the enum, and writing stores the enum back as a ushort. Setting
        /// this property and setting Value change the same storage.
        /// </summary>
        public PanTiltLibrary.Protocol.AMC.DriveBridgeStatus DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.DriveBridgeStatus)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public DriveBridgeStatus()
            : base()
        {
            const string methodName = "::DriveBridgeStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public DriveBridgeStatus(UInt16 value)
            : base(value)
        {
            const string methodName = "::DriveBridgeStatus(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Drive Bridge Status:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion DriveBridgeStatus
    #region DriveProtectionStatus
    /// <summary>
    /// Typed view of the drive protection status word, using the PanTiltLibrary.Protocol.AMC enum
    /// of the same name.
    /// </summary>
    [ComVisible(false)]
    public class DriveProtectionStatus : Word
    {
        private const string className = "DriveProtectionStatus";
        
        public PanTiltLibrary.Protocol.AMC.DriveProtectionStatus DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.DriveProtectionStatus)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public DriveProtectionStatus()
            : base()
        {
            const string methodName = "::DriveProtectionStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public DriveProtectionStatus(UInt16 value)
            : base(value)
        {
            const string methodName = "::DriveProtectionStatus(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Drive Protection Status:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion DriveProtectionStatus
    #region SystemProtectionStatus
    /// <summary>
    /// Typed view of the system protection status word. Its layout and behaviour match the other
    /// status wrappers.
    /// </summary>
    [ComVisible(false)]
    public class SystemProtectionStatus : Word
    {
        private const string className = "SystemProtectionStatus";

        public PanTiltLibrary.Protocol.AMC.SystemProtectionStatus DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.SystemProtectionStatus)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public SystemProtectionStatus()
            : base()
        {
            const string methodName = "::SystemProtectionStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public SystemProtectionStatus(UInt16 value)
            : base(value)
        {
            const string methodName = "::SystemProtectionStatus(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "System Protection Status:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion SystemProtectionStatus
    #region DriveSystemStatus1
    /// <summary>
    /// Typed view of drive system status word 1. ToString labels it "Drive Status 1:" rather than
    /// using the class name.
    /// </summary>
    [ComVisible(false)]
    public class DriveSystemStatus1 : Word
    {
        private const string className = "DriveSystemStatus1";

        public PanTiltLibrary.Protocol.AMC.DriveSystemStatus1 DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.DriveSystemStatus1)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public DriveSystemStatus1()
            : base()
        {
            const string methodName = "::DriveSystemStatus1";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public DriveSystemStatus1(UInt16 value)
            : base(value)
        {
            const string methodName = "::DriveSystemStatus1(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Drive Status 1:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion DriveSystemStatus1
    #region DriveSystemStatus2
    /// <summary>
    /// Typed view of drive system status word 2, labelled "Drive Status 2:" in ToString.
    /// </summary>
    [ComVisible(false)]
    public class DriveSystemStatus2 : Word
    {
        private const string className = "DriveSystemStatus2";

        public PanTiltLibrary.Protocol.AMC.DriveSystemStatus2 DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.DriveSystemStatus2)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public DriveSystemStatus2()
            : base()
        {
            const string methodName = "::DriveSystemStatus2";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public DriveSystemStatus2(UInt16 value)
            : base(value)
        {
            const string methodName = "::DriveSystemStatus2(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Drive Status 2:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion DriveSystemStatus2
    #region DriveSystemStatus3
    /// <summary>
    /// Typed view of drive system status word 3, labelled "Drive Status 3:" in ToString.
    /// </summary>
    [ComVisible(false)]
    public class DriveSystemStatus3 : Word
    {
        private const string className = "DriveSystemStatus3";

        public PanTiltLibrary.Protocol.AMC.DriveSystemStatus3 DriveStatus
        {
            get
            {
                return (PanTiltLibrary.Protocol.AMC.DriveSystemStatus3)Value;
            }
            set
            {
                Value = (ushort)value;
            }
        }

        public DriveSystemStatus3()
            : base()
        {
            const string methodName = "::DriveSystemStatus3";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public DriveSystemStatus3(UInt16 value)
            : base(value)
        {
            const string methodName = "::DriveSystemStatus3(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string ret = string.Empty;

            ret = "Drive Status 3:" + DriveStatus.ToString();

            return ret;
        }
    }
    #endregion DriveSystemStatus3
    
    #region Word
    /// <summary>
    /// Base for every register wrapper here. It stores one 16-bit value and defines conversions,
    /// equality and hashing purely on that value.
    /// </summary>
    [ComVisible(false)]
    public class Word
    {
        private const string className = "Word";

        /// <summary>
        /// Virtual, so a subclass may override how the value is stored or read. All the conversions
        /// and comparisons below go through this property.
        /// </summary>
        public virtual UInt16 Value
        {
            get; 
            set;
        }
        
        /// <summary>
        /// Sets Value explicitly to 0, which the default constructors of all subclasses rely on.
        /// </summary>
        public Word()
        {
            const string methodName = "::Word()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Value = 0;
        }
        
        public Word(UInt16 value)
        {
            const string methodName = "::Word(UInt16)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            Value = value;
        }
        
        /// <summary>
        /// The conversion reads value.Value directly, so converting a null Word throws
        /// NullReferenceException. The same holds for the int and UInt16 conversions.
        /// </summary>
        public static implicit operator decimal(Word value)
        {
            const string methodName = "::operator decimal";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return (decimal)value.Value;
        }
        
        /// <summary>
        /// Widening from UInt16 means the result is always between 0 and 65535. It is never
        /// negative.
        /// </summary>
        public static implicit operator int(Word value)
        {
            const string methodName = "::operator int";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return value.Value;
        }
        
        /// <summary>
        /// Lets a Word be passed wherever a UInt16 is expected without an explicit cast.
        /// </summary>
        public static implicit operator UInt16(Word value)
        {
            const string methodName = "::operator UInt16";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return value.Value;
        }
        
        /// <summary>
        /// Plain decimal text with no label. Every subclass above overrides this to add a label or
        /// decode the value.
        /// </summary>
        public override string ToString()
        {
            const string methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return Value.ToString();
        }

        /// <summary>
        /// Compares by Value, not by type, so an EncoderSine and an EncoderCosine holding 300 are
        /// equal. The operands are cast to object for the null checks so that the checks do not
        /// call this operator again and recurse.
        /// </summary>
        public static bool operator ==(Word a, Word b)
        {
            const string methodName = "::operator ==";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Value == b.Value;
        }

        /// <summary>
        /// Defined through == so that the two operators can never disagree, including when either
        /// side is null.
        /// </summary>
        public static bool operator !=(Word a, Word b)
        {
            const string methodName = "::operator !=";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return !(a == b);
        }
        
        /// <summary>
        /// The 'as' cast accepts any subclass of Word, so equality holds across different register
        /// types that hold the same number. Any non-Word object compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Word return false.
            Word p = obj as Word;
            // Casting to object makes this a reference null check rather than a call to the
            // overloaded ==.
            if ((object)p == null)
            {
                return false;
            }

            return (Value == p.Value);
        }

        /// <summary>
        /// Typed overload with the same value-only rule. A null argument is unequal, and the caller
        /// itself must not be null.
        /// </summary>
        public bool Equals(Word value)
        {
            const string methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // If parameter is null return false:
            if ((object)value == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (Value == value.Value);
        }

        /// <summary>
        /// Returns the 16-bit value widened to int, so equal Words always hash the same. Because
        /// Value can be set, changing it while the Word is a dictionary key or set member changes
        /// its hash, and lookups for that entry will then fail.
        /// </summary>
        public override int GetHashCode()
        {
            const string methodName = "::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return Value;
        }
    }
    #endregion Word
}
