/*
 * Defines the command messages of a pan-tilt device protocol, each an outgoing or received message
 * whose command code byte sits at Data[2] and whose payload starts at Data[3]. Most classes have
 * two paths: a typed constructor that calls a base constructor with the code (and payload length,
 * if any), writes payload bytes into Data and then calls CreateMessageString, and an
 * IDeviceMessage constructor that wraps a received message and throws FormatException when Data[2]
 * is not this class's code. AngleCommand, SetpointCommand, SoftLimitAxisAndDirectionCommand and
 * MaximumPhysicsCommandType take the code as a parameter so other commands can share their payload
 * layout. Multi-byte values are stored high byte first.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    #region Machine Information commands

    /// <summary>
    /// Carries an eight-character serial number as eight one-byte characters in Data[3] through
    /// Data[10].
    /// </summary>
    [ComVisible(false)]
    public class SetMachineSerialNumberCommand : MoxaCommand
{
    /// <summary>
    /// Prefixes trace text and exception messages so a failure names the class that raised it.
    /// </summary>
    private const string className = "SetMachineSerialNumberCommand";

    /// <summary>
    /// Command code 86; the message constructor compares Data[2] against it.
    /// </summary>
    public const byte COMMAND = 86;

    /// <summary>
    /// Exactly one byte per serial-number character, which matches the length check in the
    /// constructor.
    /// </summary>
    public const int COMMAND_DATA_LENGTH = 8;

    /// <summary>
    /// Rebuilds the string one character per byte from Data[3] onward, so it returns the same eight
    /// characters the constructor wrote, or whatever the received message holds in those bytes.
    /// </summary>
    public string SerialNumber
    {
        get
        {
            var serialNumber = string.Empty;
            for (var i = 0; i < 8; i++)
            {
                serialNumber += ((char)Data[3 + i]).ToString();
            }
            return serialNumber;
        }
    }

    public SetMachineSerialNumberCommand(string serialNumber)
        : base(COMMAND, COMMAND_DATA_LENGTH)
    {
        var methodName = "::SetMachineSerialNumberCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // Any other length is rejected before Data is touched. For example, "1234567" throws with
        // "invalid length: 7". A null string throws NullReferenceException here instead.
        if (serialNumber.Length != 8)
        {
            throw new ArgumentException(className + methodName + ": invalid length: " + serialNumber.Length);
        }

        // "AB123456" yields Data[3] = 0x41 ('A'), Data[4] = 0x42, and so on up to Data[10] = 0x36
        // ('6').
        for (int i = 0; i < 8; i++)
        {
            Data[3 + i] = (byte)serialNumber[i];
        }

        // Runs only after all eight payload bytes are in Data.
        CreateMessageString();
    }

    public SetMachineSerialNumberCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SetMachineSerialNumberCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // Data[2] holds the command code. A received message with any other code is refused, so it
        // can't be read through this type's properties.
        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Loose commands

    /// <summary>
    /// Sends free text to a drive as one drive-number byte followed by the string's characters, one
    /// byte each.
    /// </summary>
    [ComVisible(false)]
public class SendRawElmoStringCommand : MoxaCommand
{
    private const string className = "SendRawElmoStringCommand";

    public const byte COMMAND = 89;

    /// <summary>
    /// Kept as given, so callers can read back the text without decoding Data.
    /// </summary>
    public string RawElmoCommand { get; private set; }

    public PanTiltDriveNumberType ElmoDriveNumber { get; private set; }

    /// <summary>
    /// The payload length is the string length plus one byte for the drive number. For "PX", that
    /// is 3. A null string fails in this base call, before the body runs.
    /// </summary>
    public SendRawElmoStringCommand(PanTiltDriveNumberType elmoDriveNumber, string rawElmoCommand)
        : base(COMMAND, rawElmoCommand.Length + 1)
    {
        var methodName = "::SendRawElmoStringCommand";
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        ElmoDriveNumber = elmoDriveNumber;
        RawElmoCommand = rawElmoCommand;

        var byteArray = rawElmoCommand.ToCharArray();
        // Payload starts at offset 3. The post-increment leaves i at 4, so the characters begin
        // right after the drive-number byte.
        int i = 0x03;
        Data[i++] = (byte)elmoDriveNumber;
        // For "PX", Data[4] = 'P' and Data[5] = 'X'. The index is i + x because i stays fixed at 4
        // during the loop.
        for (int x = 0; x < byteArray.Length; x++)
        {
            Data[i + x] = (byte)byteArray[x];
        }

        CreateMessageString();
    }

    public SendRawElmoStringCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SendRawElmoStringCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // Only the received-message path checks the code; its properties stay unset because
        // nothing is decoded here.
        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Parameter Set commands

    /// <summary>
    /// A request with no payload, built entirely by the base constructor that takes only the code
    /// (90).
    /// </summary>
    [ComVisible(false)]
public class GetAllSetpointsCommand : MoxaCommand
{
    private const string className = "GetAllSetpointsCommand";

    public const byte COMMAND = 90;

    public GetAllSetpointsCommand()
        : base(COMMAND)
    {
        var methodName = "::GetAllSetpointsCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public GetAllSetpointsCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::GetAllSetpointsCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// No-payload request with code 91, paired with GetAllSetpointsCommand in layout.
/// </summary>
[ComVisible(false)]
public class GetAllSoftLimitsCommand : MoxaCommand
{
    private const string className = "GetAllSoftLimitsCommand";

    public const byte COMMAND = 91;

    public GetAllSoftLimitsCommand()
        : base(COMMAND)
    {
        var methodName = "::GetAllSoftLimitsCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public GetAllSoftLimitsCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::GetAllSoftLimitsCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Status commands

    /// <summary>
    /// No-payload request with code 92; the received form only checks Data[2].
    /// </summary>
    [ComVisible(false)]
public class GetStatusCommand : MoxaCommand
{
    private const string className = "GetStatusCommand";

    public const byte COMMAND = 92;

    public GetStatusCommand()
        : base(COMMAND)
    {
        var methodName = "::GetStatusCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public GetStatusCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::GetStatusCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Clear Parameter Set commands

    /// <summary>
    /// No-payload command with code 96.
    /// </summary>
    [ComVisible(false)]
public class ClearAllSetpointsCommand : MoxaCommand
{
    private const string className = "ClearAllSetpointsCommand";

    public const byte COMMAND = 96;

    public ClearAllSetpointsCommand()
        : base(COMMAND)
    {
        var methodName = "::ClearAllSetpointsCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public ClearAllSetpointsCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::ClearAllSetpointsCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// No-payload command with code 97; same shape as ClearAllSetpointsCommand apart from the code.
/// </summary>
[ComVisible(false)]
public class ClearAllSoftLimitsCommand : MoxaCommand
{
    private const string className = "ClearAllSoftLimitsCommand";

    public const byte COMMAND = 97;

    public ClearAllSoftLimitsCommand()
        : base(COMMAND)
    {
        var methodName = "::ClearAllSoftLimitsCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public ClearAllSoftLimitsCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::ClearAllSoftLimitsCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Emergency commands

    /// <summary>
    /// No-payload command with code 101; it carries nothing beyond the code byte.
    /// </summary>
    [ComVisible(false)]
public class ImmediateStopCommand : MoxaCommand
{
    private const string className = "ImmediateStopCommand";

    public const byte COMMAND = 101;

    public ImmediateStopCommand()
        : base(COMMAND)
    {
        var methodName = "::ImmediateStopCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public ImmediateStopCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::ImmediateStopCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region System Operating State commands

    /// <summary>
    /// Sends an on/off flag as a single payload byte at Data[3]; the received form decodes that
    /// byte back into State.
    /// </summary>
    [ComVisible(false)]
public class MotorStateCommand : MoxaCommand
{
    private const string className = "MotorStateCommand";

    public const byte COMMAND = 102;

    public const int COMMAND_DATA_LENGTH = 0x01;

    public bool State { get; private set; }

    public MotorStateCommand(bool state)
        : base(COMMAND, COMMAND_DATA_LENGTH)
    {
        var methodName = "::MotorStateCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        State = state;
        // true is sent as 0x01 and false as 0x00.
        if (State)
        {
            Data[3] = 0x01;
        }
        else
        {
            Data[3] = 0x00;
        }

        CreateMessageString();
    }

    public MotorStateCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::MotorStateCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
        // Only the exact value 1 reads as true. Any other byte, for example 0x02 or 0xFF, reads as
        // false.
        if (Data[3] == 1)
        {
            State = true;
        }
        else
        {
            State = false;
        }
    }
}

    #endregion

    #region Brake commands

    /// <summary>
    /// Same one-byte on/off layout as MotorStateCommand, under code 103.
    /// </summary>
    [ComVisible(false)]
public class BrakeStateCommand : MoxaCommand
{
    private const string className = "BrakeStateCommand";

    public const byte COMMAND = 103;

    public const int COMMAND_DATA_LENGTH = 0x01;

    public bool State { get; private set; }

    public BrakeStateCommand(bool state)
        : base(COMMAND, COMMAND_DATA_LENGTH)
    {
        var methodName = "::BrakeStateCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        State = state;
        // Same encoding: true is 0x01, false is 0x00.
        if (State)
        {
            Data[3] = 0x01;
        }
        else
        {
            Data[3] = 0x00;
        }

        CreateMessageString();
    }

    public BrakeStateCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::BrakeStateCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
        // As with MotorStateCommand, only 1 reads as true.
        if (Data[3] == 1)
        {
            State = true;
        }
        else
        {
            State = false;
        }
    }
}

    #endregion

    #region Calibration commands

/// <summary>
/// Carries one FindLimitsType value as the byte at Data[3].
/// </summary>
[ComVisible(false)]
    public class FindLimitsCommand : MoxaCommand
    {
        private const string className = "FindLimitsCommand";

        public const byte COMMAND = 144;

        private const int COMMAND_DATA_LENGTH = 0x01;

        /// <summary>
        /// Reads straight from Data, so on a received message it reflects the received byte. A byte
        /// with no matching enum member still casts to FindLimitsType without error.
        /// </summary>
        public FindLimitsType FindLimits
        {
            get { return (FindLimitsType)Data[3]; }
            private set { Data[3] = (byte)value; }
        }

        public FindLimitsCommand(FindLimitsType findLimits)
            : base(COMMAND, COMMAND_DATA_LENGTH)
        {
            var methodName = "::FindLimitsCommand";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
                // The setter writes Data[3], so this has to happen before CreateMessageString.
                FindLimits = findLimits;
            CreateMessageString();
        }

        public FindLimitsCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            var methodName = "::FindLimitsCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }


    }

/// <summary>
/// No-payload request with code 145.
/// </summary>
[ComVisible(false)]
public class ReadLimitsTestStatusCommand : MoxaCommand
{
    private const string className = "ReadLimitsTestStatusCommand";

    public const byte COMMAND = 145;

    public ReadLimitsTestStatusCommand()
        : base(COMMAND)
    {
        var methodName = "::ReadLimitsTestStatusCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public ReadLimitsTestStatusCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::ReadLimitsTestStatusCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region General System Settings (fragment), commands

/// <summary>
/// Carries a port number in one byte at Data[3].
/// </summary>
[ComVisible(false)]
public class SetPelcoPortCommand : MoxaCommand
{
    private const string className = "SetPelcoPortCommand";

    public const byte COMMAND = 146;

    public const int COMMAND_DATA_LENGTH = 0x01;

    /// <summary>
    /// Reads Data[3] directly, so it works both for a built command and for a wrapped received one.
    /// </summary>
    public byte PelcoPort
    {
        get
        {
            return Data[3];
        }
    }

    public SetPelcoPortCommand(int port)
        : base(COMMAND, COMMAND_DATA_LENGTH)
    {
        var methodName = "::SetPelcoPortCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // Limits the value to what fits in one byte. 255 is accepted; 256 or -1 throws
        // ArgumentOutOfRangeException with the value in the message.
        if (port < 0 || port > 0xFF)
        {
            throw new ArgumentOutOfRangeException(className + methodName + ": port < 0 || port > 255: " + port);
        }

        Data[3] = (byte)port;

        CreateMessageString();
    }

    public SetPelcoPortCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SetPelcoPortCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// No-payload request with code 147.
/// </summary>
[ComVisible(false)]
public class GetPelcoPortCommand : MoxaCommand
{
    private const string className = "GetPelcoPortCommand";

    public const byte COMMAND = 147;

    public GetPelcoPortCommand()
        : base(COMMAND)
    {
        var methodName = "::GetPelcoPortCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // Unlike the other no-payload commands in this file, this one builds its message string in
        // the constructor.
        CreateMessageString();
    }

    public GetPelcoPortCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::GetPelcoPortCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Debugging commands

    /// <summary>
    /// Sends a hex-digit string to a drive, packed two digits per byte after a drive-number byte.
    /// </summary>
    [ComVisible(false)]
public class SendRawAmcStringCommand : MoxaCommand
{
    private const string className = "SendRawAmcStringCommand";

    public const byte COMMAND = 210;

    public string RawAmcCommand { get; private set; }

    public PanTiltDriveNumberType AmcDriveNumber { get; private set; }

    /// <summary>
    /// Each byte takes two hex digits, so "0A1F" gives 1 + 4 / 2 = 3 payload bytes.
    /// </summary>
    public SendRawAmcStringCommand(PanTiltDriveNumberType amcDriveNumber, string rawAmcCommand)
        : base(COMMAND, 1 + rawAmcCommand.Length / 2)
    {
        var methodName = "::SendRawAmcStringCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        AmcDriveNumber = amcDriveNumber;
        RawAmcCommand = rawAmcCommand;

        var byteArray = rawAmcCommand.ToCharArray();
        // Data[3] takes the drive number; packed bytes start at Data[4].
        int i = 0x03;
        Data[i++] = (byte)amcDriveNumber;
        
        // The loop advances x once inside the first statement and again in its header, so each
        // pass consumes two characters. For "0A1F", pass one gives Data[4] = 0x0A and pass two
        // gives Data[5] = 0x1F.
        for (int x = 0; x < byteArray.Length; x++)
        {
            // The first digit of the pair becomes the high nibble, e.g. '1' gives 0x10. byte.Parse
            // with HexNumber throws FormatException for a non-hex character.
            Data[i] = (byte)((0xf0) & ((byte.Parse(byteArray[x++].ToString(), System.Globalization.NumberStyles.HexNumber)) << 4));
            // ORs the second digit into the low nibble of the same byte, then moves i on.
            Data[i++] |= (byte)((0x0f) & (byte.Parse(byteArray[x].ToString(), System.Globalization.NumberStyles.HexNumber)));
        }

        CreateMessageString();
    }

    public SendRawAmcStringCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SendRawAmcStringCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// No-payload request with code 213.
/// </summary>
[ComVisible(false)]
public class GetExtendedVersionInformationCommand : MoxaCommand
{
    private const string className = "GetExtendedVersionInformationCommand";

    public const byte COMMAND = 213;

    public GetExtendedVersionInformationCommand()
        : base(COMMAND)
    {
        var methodName = "::GetExtendedVersionInformationCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public GetExtendedVersionInformationCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::GetExtendedVersionInformationCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// No-payload command with code 214.
/// </summary>
[ComVisible(false)]
public class SavePresentPositionAsFactoryOriginCommand : MoxaCommand
{
    private const string className = "SavePresentPositionAsFactoryOriginCommand";

    public const byte COMMAND = 214;

    public SavePresentPositionAsFactoryOriginCommand()
        : base(COMMAND)
    {
        var methodName = "::SavePresentPositionAsFactoryOriginCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public SavePresentPositionAsFactoryOriginCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SavePresentPositionAsFactoryOriginCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// Reuses AngleCommand's layout: pan then tilt, two bytes each, from Data[3], under code 215.
/// </summary>
[ComVisible(false)]
public class SetFactoryOriginCommand : AngleCommand
{
    private const string className = "SetFactoryOriginCommand";

    public const byte COMMAND = 215;

    private const int ANGLE_MINIMUM = -50000;

    private const int ANGLE_MAXIMUM = 50000;

    /// <summary>
    /// All encoding and the message string are handled by the AngleCommand constructor that takes
    /// raw coordinates.
    /// </summary>
    public SetFactoryOriginCommand(CoordinatesRawType panAndTiltAngles)
        : base(COMMAND, panAndTiltAngles)
    {
        var methodName = "::SetFactoryOriginCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public SetFactoryOriginCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SetFactoryOriginCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

/// <summary>
/// No-payload request with code 216.
/// </summary>
[ComVisible(false)]
public class ReadFactoryOriginCommand : MoxaCommand
{
    private const string className = "ReadFactoryOriginCommand";

    public const byte COMMAND = 216;

    public ReadFactoryOriginCommand()
        : base(COMMAND)
    {
        var methodName = "::ReadFactoryOriginCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    public ReadFactoryOriginCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::ReadFactoryOriginCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        if (Data[2] != COMMAND)
        {
            throw new FormatException(className + methodName);
        }
    }
}

    #endregion

    #region Pan And Tilt commands

    #region Setpoint commands

    /// <summary>
    /// Base for commands whose payload starts with an axis-and-direction byte at Data[3]; the
    /// command code is supplied by the caller.
    /// </summary>
    [ComVisible(false)]
public class SoftLimitAxisAndDirectionCommand : MoxaCommand
{
    private const string className = "SoftLimitAxisAndDirectionCommand";

    /// <summary>
    /// Protected so derived commands can place further payload bytes relative to this offset.
    /// </summary>
    protected const int IndexSoftLimitAxisAndDirection = 0x03;

    public const int COMMAND_DATA_LENGTH = 0x01;

    public AxisDirectionType AxisAndDirection
    {
        get
        {
            return (AxisDirectionType)Data[IndexSoftLimitAxisAndDirection];
        }
        protected set
        {
            Data[IndexSoftLimitAxisAndDirection] = (byte)value;
        }
    }

    /// <summary>
    /// One-byte form: sets the axis byte, then builds the message string.
    /// </summary>
    public SoftLimitAxisAndDirectionCommand(byte command, AxisDirectionType axisAndDirection)
        : base(command, COMMAND_DATA_LENGTH)
    {
        var methodName = "::SoftLimitAxisAndDirectionCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        AxisAndDirection = axisAndDirection;

        CreateMessageString();
    }

    /// <summary>
    /// Takes a caller-chosen payload length and leaves CreateMessageString uncalled. The caller can
    /// then write bytes past Data[3] before the message string is built.
    /// </summary>
    public SoftLimitAxisAndDirectionCommand(byte command, int commandDataLength, AxisDirectionType softLimitAxisAndDirection)
        : base(command, commandDataLength)
    {
        var methodName = "::SoftLimitAxisAndDirectionCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        AxisAndDirection = softLimitAxisAndDirection;
    }

    /// <summary>
    /// Does not check Data[2], because this class has no command code of its own.
    /// </summary>
    public SoftLimitAxisAndDirectionCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SoftLimitAxisAndDirectionCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }
}

    #endregion

    /// <summary>
    /// Base for commands carrying two signed 16-bit values, pan at Data[3..4] and tilt at
    /// Data[5..6], under a caller-supplied code.
    /// </summary>
    [ComVisible(false)]
public class MaximumPhysicsCommandType : MoxaCommand
{
    private const string className = "MaximumPhysicsCommandType";

    public const int COMMAND_DATA_LENGTH = 0x04;

    private const int indexOfPan = 0x03;

    /// <summary>
    /// Tilt follows pan's two bytes, at offset 5.
    /// </summary>
    private const int indexOfTilt = indexOfPan + 0x02;

    /// <summary>
    /// High byte first. 1000 (0x03E8) is stored as 0x03, 0xE8. The getter rebuilds it and the short
    /// cast restores sign, so bytes 0xFF, 0xFE read as -2.
    /// </summary>
    public short Pan
    {
        get
        {
            return (short)((Data[indexOfPan] << 8) | (Data[indexOfPan + 1]));
        }
        protected set
        {
            Data[indexOfPan] = (byte)((value >> 8) & 0xFF);
            Data[indexOfPan + 1] = (byte)(value & 0xFF);
        }
    }

    public short Tilt
    {
        get
        {
            return (short)((Data[indexOfTilt] << 8) | (Data[indexOfTilt + 1]));
        }
        protected set
        {
            Data[indexOfTilt] = (byte)((value >> 8) & 0xFF);
            Data[indexOfTilt + 1] = (byte)(value & 0xFF);
        }
    }

    public MaximumPhysicsCommandType(byte command, PhysicsLimitType physicsProperty)
        : base(command, COMMAND_DATA_LENGTH)
    {
        var methodName = "::MaximumPhysicsCommandType";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // Both values are narrowed to short before being written as two bytes each.
        Pan = (short)physicsProperty.Pan;
        Tilt = (short)physicsProperty.Tilt;

        CreateMessageString();
    }

    /// <summary>
    /// No code check and no decoding; Pan and Tilt read straight from the received Data.
    /// </summary>
    public MaximumPhysicsCommandType(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::MaximumPhysicsCommandType(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }
}

/// <summary>
/// Base for commands carrying pan and tilt angles as signed 16-bit values in hundredths, high byte
/// first, from Data[3].
/// </summary>
[ComVisible(false)]
public class AngleCommand : MoxaCommand
{
    private const string className = "AngleCommand";

    /// <summary>
    /// Two bytes for pan plus two for tilt.
    /// </summary>
    public const int COMMAND_DATA_LENGTH = 0x04;

    protected const int COORDINATE_BYTE_LENGTH = 2;

    /// <summary>
    /// The offsets are fields rather than constants and are only assigned inside the
    /// InitializeProperties overloads. Until one of them runs, both are 0, and RawPan would read
    /// Data[0] and Data[1].
    /// </summary>
    protected int indexOfPan;

    protected int indexOfTilt;

    public short RawPan
    {
        get
        {
            return (short)((Data[indexOfPan] << 8) | (Data[indexOfPan + 1]));
        }
        protected set
        {
            Data[indexOfPan] = (byte)((value >> 8) & 0xFF);
            Data[indexOfPan + 1] = (byte)(value & 0xFF);
        }
    }

    public short RawTilt
    {
        get
        {
            return (short)((Data[indexOfTilt] << 8) | (Data[indexOfTilt + 1]));
        }
        protected set
        {
            Data[indexOfTilt] = (byte)((value >> 8) & 0xFF);
            Data[indexOfTilt + 1] = (byte)(value & 0xFF);
        }
    }

    /// <summary>
    /// Raw coordinates are passed through unscaled, only narrowed to short.
    /// </summary>
    public AngleCommand(byte command, CoordinatesRawType angles)
        : base(command, COMMAND_DATA_LENGTH)
    {
        var methodName = "::AngleCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        InitializeProperties((short)angles.Pan, (short)angles.Tilt);
    }

    /// <summary>
    /// Scales degrees to hundredths, and the short cast truncates toward zero. Pan 12.345 becomes
    /// 1234.5 and is sent as 1234; -1.239 is sent as -123.
    /// </summary>
    public AngleCommand(byte command, CoordinatesFloatType angles)
        : base(command, COMMAND_DATA_LENGTH)
    {
        var methodName = "::AngleCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        double pan = ((double)angles.Pan * 100);
        double tilt = ((double)angles.Tilt * 100);
        InitializeProperties((short)pan, (short)tilt);
    }

    /// <summary>
    /// Same scaling as the float overload, but with a caller-chosen payload length so derived
    /// commands can carry more than the four angle bytes.
    /// </summary>
    public AngleCommand(byte command, int commandDataLength, CoordinatesFloatType angles)
        : base(command, commandDataLength)
    {
        var methodName = "::AngleCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        double pan = ((double)angles.Pan * 100);
        double tilt = ((double)angles.Tilt * 100);
        InitializeProperties((short)pan, (short)tilt);
    }

    /// <summary>
    /// Nothing is decoded or checked here; it relies on the offsets being set by the
    /// InitializeProperties override.
    /// </summary>
    public AngleCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::AngleCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }

    /// <summary>
    /// Repeats the offsets of the two-argument overload. The message constructor never calls that
    /// overload, so for a wrapped message this is the only place shown that sets them.
    /// </summary>
    protected override void InitializeProperties()
    {
        var methodName = "::" + MethodInfo.GetCurrentMethod().Name;
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        base.InitializeProperties();

        indexOfPan = 0x03;
        indexOfTilt = indexOfPan + 0x02;
    }

    /// <summary>
    /// Virtual, so a derived command can change how the two raw values are placed.
    /// </summary>
    protected virtual void InitializeProperties(short rawPan, short rawTilt)
    {
        var methodName = "::" + MethodInfo.GetCurrentMethod().Name;
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // The offsets must be set before the RawPan and RawTilt setters, which index Data through
        // them.
        indexOfPan = 0x03;
        indexOfTilt = indexOfPan + 0x02;

        RawPan = rawPan;
        RawTilt = rawTilt;
        // Called last, once both angles are in Data.
        CreateMessageString();
    }
}

/// <summary>
/// Base for commands whose payload starts with a setpoint number in one byte at Data[3], under a
/// caller-supplied code.
/// </summary>
[ComVisible(false)]
public class SetpointCommand : MoxaCommand
{
    private const string className = "SetpointCommand";

    private const int indexOfSetpointNumber = 0x03;

    public const int COMMAND_DATA_LENGTH = 0x01;

    /// <summary>
    /// Exposed as int but stored in one byte, so the setter keeps only the low 8 bits. A value of
    /// 256 would be stored as 0.
    /// </summary>
    public int SetpointNumber
    {
        get
        {
            return Data[indexOfSetpointNumber];
        }
        protected set
        {
            Data[indexOfSetpointNumber] = (byte)value;
        }
    }

    public SetpointCommand(byte command, SetpointType setpointNumber)
        : base(command, COMMAND_DATA_LENGTH)
    {
        var methodName = "::SetpointCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        // The SetpointType value is converted through its integer value into the single payload
        // byte.
        SetpointNumber = (int)setpointNumber;
        CreateMessageString();
    }

    /// <summary>
    /// Like the matching SoftLimitAxisAndDirectionCommand overload, it sets only the first byte and
    /// skips CreateMessageString, leaving the rest of a longer payload to the caller.
    /// </summary>
    public SetpointCommand(byte command, int commandDataLength, SetpointType setpointNumber)
        : base(command, commandDataLength)
    {
        var methodName = "::SetpointCommand";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        SetpointNumber = (int)setpointNumber;
    }

    /// <summary>
    /// No code check, so any received message can be wrapped. SetpointNumber then reports whatever
    /// byte is at Data[3].
    /// </summary>
    public SetpointCommand(CommonLibrary.Protocol.IDeviceMessage message)
        : base(message)
    {
        var methodName = "::SetpointCommand(IDeviceMessage)";
        Debugging.TRACE_EVENT(
            System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
    }
}

    #endregion
}
