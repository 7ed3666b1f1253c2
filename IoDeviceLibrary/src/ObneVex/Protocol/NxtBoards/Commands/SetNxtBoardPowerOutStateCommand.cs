/*
 * Builds or parses the 0xE1 command that switches one power output on or off. Data[3] holds the
 * output number and Data[4] the new state; COMMAND_DATA_LENGTH of 2 counts those two bytes. The
 * building constructor fills both bytes through private setters and then calls
 * CreateMessageString. The parsing constructor checks only that Data[2] is 0xE1 and leaves the
 * payload as received.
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
    public class SetNxtBoardPowerOutStateCommand : MoxaCommand
    {
        private const string className = "SetTeensyPowerOutStateCommand";

        public const byte COMMAND = 0xE1;

        private const int indexOfPowerOutId = 3;

        private const int indexOfNewPowerState = 4;

        public const int COMMAND_DATA_LENGTH = 2;

        /// <summary>
        /// Each value is written as a single byte, so members must stay within 0–255. Numbering
        /// starts at 1, and no member has the value 0.
        /// </summary>
        public enum PowerOutIdParameterType : int
        {
            Apb1PowerOut = 1,
            Apb2PowerOut = 2,
            K300PowerOut = 3,
            CameraPowerOut = 4,
            MaxaBeamPowerOut = 5,
            LaserDazzlerPowerOut = 6,
            RangeFinderPowerOut = 7,
            ScHubPowerOut = 8,
            MotorsPowerOut = 9,
            MotorFan1 = 10,
            MotorFan2 = 11
        }


        public PowerOutIdParameterType PowerOutId
        {
            // There is no range check on this cast. A received byte of 12, for example, reads as
            // an unnamed enum value.
            get { return (PowerOutIdParameterType)Data[indexOfPowerOutId]; }
            private set { Data[indexOfPowerOutId] = (byte)value; }
        }


        public byte NewPowerState
        {
            get { return Data[indexOfNewPowerState]; }
            private set { Data[indexOfNewPowerState] = value; }
        }


        public SetNxtBoardPowerOutStateCommand(PowerOutIdParameterType outputId, bool newState)
            : base(COMMAND, COMMAND_DATA_LENGTH)
        {
            const string methodName = "::SetTeensyPowerOutStateCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            PowerOutId = outputId;
            // Convert.ToByte maps true to 1 and false to 0, so a built command holds only 0 or 1
            // here. A parsed message may hold any byte.
            NewPowerState = Convert.ToByte(newState);
            
            // Called after both parameter bytes are set, so it works from the completed Data.
            CreateMessageString();
        }

        public SetNxtBoardPowerOutStateCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            const string methodName = "::SetTeensyPowerOutStateCommand(IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
    }
}
