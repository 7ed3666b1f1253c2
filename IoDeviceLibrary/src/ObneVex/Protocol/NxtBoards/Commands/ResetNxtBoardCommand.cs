/*
 * Builds or parses the 0xE2 command that resets one board. After the command code at Data[2] come
 * two parameter bytes: the board kind at Data[3] and the board's index at Data[4]. The building
 * constructor writes both bytes through private setters before calling CreateMessageString. The
 * parsing constructor checks only the command code, so the properties then read whatever the
 * received Data holds.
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
    public class ResetNxtBoardCommand : MoxaCommand
    {
        private const string className = "ResetMpbBoardCommand";

        public const byte COMMAND = 0xE2;

        /// <summary>
        /// These offsets follow the command code at index 2. COMMAND_DATA_LENGTH counts the two
        /// bytes at indexes 3 and 4.
        /// </summary>
        private const int indexOfBoardId = 3;

        private const int indexOfBoardIndex = 4;

        public const int COMMAND_DATA_LENGTH = 2;


        public enum BoardIdParameterType : int
        {
            Pmb = 0,
            Mpb = 1,
            Apb = 2
        }
        
        public BoardIdParameterType BoardId
        {
            // The byte is cast straight to the enum with no range check. A stored 7, for example,
            // reads back as an unnamed BoardIdParameterType rather than raising an error.
            get { return (BoardIdParameterType)Data[indexOfBoardId]; }
            private set { Data[indexOfBoardId] = (byte)value; }
        }


        public byte BoardIndex
        {
            get { return Data[indexOfBoardIndex]; }
            private set { Data[indexOfBoardIndex] = value; }
        }


        /// <summary>
        /// boardIndex defaults to 0. For example, (Mpb, 1) stores byte 1 at Data[3] and byte 1 at
        /// Data[4].
        /// </summary>
        public ResetNxtBoardCommand(BoardIdParameterType boardId, byte boardIndex = 0)
            : base(COMMAND, COMMAND_DATA_LENGTH)
        {
            const string methodName = "()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            BoardId = boardId;
            BoardIndex = boardIndex;
            
            // Runs only after both parameter bytes are stored, so it is called with the final Data
            // contents.
            CreateMessageString();
        }

        public ResetNxtBoardCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            const string methodName = "::ResetMpbBoardCommand(IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
    }
}
