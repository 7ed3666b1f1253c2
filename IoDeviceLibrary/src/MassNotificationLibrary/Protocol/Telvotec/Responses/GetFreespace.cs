using System;
using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to GetFreespace.
    /// The TELVOTEC should respond to this request with a GetFreespace response
    /// which echos the GetFreespace request.
    /// </summary>
    [ComVisible(false)]
    public class GetFreespace : MassNotificationResponse
    {
        private const string className = "GetFreespace";

        private const byte COMMAND = 0x42;

        /* Indexes for each property in the Data[] array. */
        private const int indexOfFreeSpace = 4;

        /* Length of each piece of information given in Data[]. */
        private const int dataLength = 2;

        /// <summary>
        /// Gets the amount of onboard flash (NAND) freespace left.
        /// </summary>
        public UInt16 FreeSpace
        {
            get
            {
                // Little-endian: for example, Data[4]=0x10 and Data[5]=0x02 give 0x0210 = 528.
                return (UInt16)(Data[indexOfFreeSpace] | (Data[indexOfFreeSpace + 1] << 8));
            }

            // Stored low byte first, matching the getter.
            set
            {
                Data[indexOfFreeSpace] = (byte)value;
                Data[indexOfFreeSpace + 1] = (byte)(value >> 8);
            }
        }

        /// <summary>
        /// Constructs a GetFreespace response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public GetFreespace(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::GetFreespace";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        ///  Constructs a GetFreespace response object based on the given amount of free space.
        ///  Can be the echo response to a GetFreespace request, or an anticipatory response to one.
        /// </summary>
        /// <param name="freeSpace"></param>
        public GetFreespace(UInt16 freeSpace)
            : base(COMMAND, 2)
        {
            string traceText_FUNC = className + "::GetFreespace";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The value has to be written before the checksum, which covers it.
            FreeSpace = freeSpace;

            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
