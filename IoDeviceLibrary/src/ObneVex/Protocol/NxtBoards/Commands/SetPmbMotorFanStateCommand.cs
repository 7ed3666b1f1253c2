/*
 * Builds or parses the 0xE5 command that sets two fan states, Fan1 at Data[3] and Fan2 at Data[4].
 * The building constructor stores each bool as 0 or 1 and then calls CreateMessageString. The
 * parsing constructor checks only that Data[2] is 0xE5.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Protocol.NxtBoards.Commands
{
    [
    ComVisible(false)
    ]
    public class SetPmbMotorFanStateCommand : MoxaCommand
    {
        private const string className = "SetPmbMotorFanState";

        public const byte COMMAND = 0xE5;

        private const int indexOfFan1 = 3;

        private const int indexOfFan2 = 4;

        public const int COMMAND_DATA_LENGTH = 2;

        public bool Fan1
        {
            // Convert.ToBoolean treats any nonzero byte as true. A parsed payload byte of 2
            // therefore reads as true, while a built command only ever holds 0 or 1.
            get { return Convert.ToBoolean(Data[indexOfFan1]); }
            private set { Data[indexOfFan1] = Convert.ToByte(value); }
        }

        public bool Fan2
        {
            get { return Convert.ToBoolean(Data[indexOfFan2]); }
            private set { Data[indexOfFan2] = Convert.ToByte(value); }
        }

        public SetPmbMotorFanStateCommand(bool fan1, bool fan2)
            : base(COMMAND, COMMAND_DATA_LENGTH)
        {
            const string methodName = "()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            Fan1 = fan1;
            Fan2 = fan2;
            
            // Runs after both fan bytes are written, so the message is created from the final
            // payload.
            CreateMessageString();
        }

        public SetPmbMotorFanStateCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            const string methodName = "::SetPmbMotorFanState(IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            // A received message whose byte 2 is not 0xE5 is rejected with FormatException.
            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
    }
}
