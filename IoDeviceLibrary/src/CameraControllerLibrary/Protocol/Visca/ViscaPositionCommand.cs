/*
 * Base for Visca commands that carry a 16-bit position in a nine-byte packet. The command code
 * goes to index 3 through ViscaCommand, and PreparePacket spreads PositionRaw over indices 4 to 7,
 * one nibble per byte, most significant first. The ushort constructor encodes at once. The
 * byte-only constructor leaves PositionRaw at zero and does not encode, so a subclass must set
 * PositionRaw and call PreparePacket itself.
 */
using System.Diagnostics;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Base class for Visca position commands
    /// Expects 16 bit position arguments, split into four nibbles of the packet.
    /// </summary>
    internal class ViscaPositionCommand : ViscaCommand
    {
        private const string className = nameof(ViscaPositionCommand);

        private const int LENGTH_OF_POSITION_COMMAND = 9;

        protected ushort PositionRaw { get; set; }

        public ViscaPositionCommand(byte commandCode) : base(LENGTH_OF_POSITION_COMMAND)
        {
            var methodName = "::" + nameof(ViscaPositionCommand) + "(byte)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            PositionRaw = 0;
            CommandCode = commandCode;
            CreateMessage();
        }

        public ViscaPositionCommand(byte commandCode, ushort rawPositionValue) : base(LENGTH_OF_POSITION_COMMAND)
        {
            var methodName = "::" + nameof(ViscaPositionCommand) + "(byte, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            PositionRaw = rawPositionValue;
            CommandCode = commandCode;
            PreparePacket();
            CreateMessage();
        }

        protected void PreparePacket()
        {
            var methodName = "::" + nameof(PreparePacket);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            const int FIX_TO_4_BITS = 0x0F;
            int rawInt = PositionRaw;
            // Each byte keeps only its low nibble: for PositionRaw 0x1A2B, Data[4..7] become 0x01,
            // 0x0A, 0x02, 0x0B.
            Data[4] = (byte)((FIX_TO_4_BITS) & (rawInt >> 12));
            Data[5] = (byte)((FIX_TO_4_BITS) & (rawInt >> 8));
            Data[6] = (byte)((FIX_TO_4_BITS) & (rawInt >> 4));
            Data[7] = (byte)((FIX_TO_4_BITS) & (rawInt));
        }
    }
}
