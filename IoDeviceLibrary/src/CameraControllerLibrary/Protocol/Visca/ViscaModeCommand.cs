/*
 * Base for on/off Visca commands. It fills a six-byte ViscaCommand packet with the subclass's
 * command code at index 3 and the converted boolean at index 4, then builds the log message.
 */
using System.Diagnostics;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Base class for Visca mode commands.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaCommand" />
    abstract class ViscaModeCommand : ViscaCommand
    {
        private const string className = nameof(ViscaModeCommand);

        private const int LENGTH_OF_MODE_COMMAND = 6;
        private const int INDEX_OF_MODE = 4;

        public bool Mode { get; private set; }

        public ViscaModeCommand(byte commandCode, bool value) : base(LENGTH_OF_MODE_COMMAND)
        {
            var methodName = "::" + nameof(ViscaModeCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Mode = value;
            CommandCode = commandCode;
            Data[INDEX_OF_MODE] = BooleanToMode(Mode);
            // Because this is called from the constructor, a subclass's CreateMessage override
            // runs before that subclass's constructor body.
            CreateMessage();
        }
    }
}
