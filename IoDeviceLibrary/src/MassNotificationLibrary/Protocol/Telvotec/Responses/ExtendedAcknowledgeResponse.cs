/*
 * Maps an extended acknowledgement onto the shared Data buffer of MassNotificationResponse.
 * Offsets 4 to 11 hold status flags, a signed volume, an endpoint volume, a reserved byte and four
 * bytes of fault flags. The reading constructors decode those bytes into a StatusType kept in
 * Status. The building constructor copies a StatusType into the bytes and then computes the
 * checksum. The constructor that takes only a command and a length sets no fields and leaves
 * Status null.
 */
using System.Diagnostics;

using static CommonLibrary.Debugging;
using System.Runtime.InteropServices;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class ExtendedAcknowledgeResponse : MassNotificationResponse
    {
        private const string className = nameof(ExtendedAcknowledgeResponse);

        private const int indexOfStatusFlags    = 4;
        private const int indexOfVolume         = 5;
        private const int indexOfEndpointVolume = 6;
        private const int indexOfReserved       = 7;
        protected const int indexOfFaultFlags   = 8;

        protected byte   StatusFlags               { get { return Data[indexOfStatusFlags]; } set{ Data[indexOfStatusFlags] = value; } }
        /// <summary>
        /// The byte is reinterpreted as signed, so a stored 0xF6 reads as -10, and setting -10
        /// writes 0xF6.
        /// </summary>
        protected sbyte  Volume                    { get { return (sbyte)Data[indexOfVolume];} set{ Data[indexOfVolume] = (byte)value; } }
        protected byte   EndpointVolume            { get { return Data[indexOfEndpointVolume]; } set { Data[indexOfEndpointVolume] = value; } }
        protected byte   Reserved                  { get { return Data[indexOfReserved]; } set { Data[indexOfReserved] = value; } }
        /// <summary>
        /// Fault flags take four bytes, least significant first: bytes 0x01, 0x00, 0x00, 0x80 at
        /// offsets 8 to 11 read as 0x80000001, and the setter splits a value back into bytes the
        /// same way.
        /// </summary>
        protected uint   FaultFlags                { get { return (uint)(Data[indexOfFaultFlags] | Data[indexOfFaultFlags + 1] << 8
                                                                | Data[indexOfFaultFlags + 2] << 16
                                                                | Data[indexOfFaultFlags + 3] << 24);
                                                     }
                                                     set { Data[indexOfFaultFlags] = (byte)value; 
                                                           Data[indexOfFaultFlags + 1] = (byte)(value >> 8); 
                                                           Data[indexOfFaultFlags + 2] = (byte)(value >> 16); 
                                                           Data[indexOfFaultFlags + 3] = (byte)(value >> 24);
                                                     }
                                            }

        public StatusType Status {get; protected set;} = null;
        
        public ExtendedAcknowledgeResponse(MassNotificationResponse response, byte command) : base(response, command)
        {
            var methodName = "::" + nameof(ExtendedAcknowledgeResponse);
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // Status is built from the field getters, which read the Data bytes prepared by the
            // base constructor from the response.
            Status = new StatusType(StatusFlags, FaultFlags, (int)Volume, EndpointVolume, Reserved);
            if (Status.StatusFlags.AudioActive) {
                TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);
            }
        }

        public ExtendedAcknowledgeResponse(byte command, StatusType status) : base(command, 8)
        {
            var methodName = "::" + nameof(ExtendedAcknowledgeResponse);
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // Status keeps its own StatusType built from status, and the five fields are then
            // written from it; the checksum must come after them because it covers Data.
            Status = new StatusType(status);
            
            StatusFlags     = Status.StatusFlags.StatusFlagsRaw;
            // Attenuation is narrowed to a signed byte and EndpointVolume to a byte, so only their
            // low eight bits reach Data.
            Volume          = (sbyte)Status.Attenuation;
            EndpointVolume  = (byte) Status.EndpointVolume;
            Reserved        = Status.Reserved;
            FaultFlags      = Status.DeviceFaults.DeviceFaultsRaw;
            
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }

        public ExtendedAcknowledgeResponse(byte command, int dataLength) : base(command, dataLength)
        {
            var methodName = "::" + nameof(ExtendedAcknowledgeResponse) + "(byte command, int dataLength)";
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);
        }

        public ExtendedAcknowledgeResponse(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            var methodName = "::" + nameof(ExtendedAcknowledgeResponse) + "(byte[], int, int)";
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // Decodes Status the same way as the response-based constructor, from the Data the
            // base constructor prepares from data, startIndex and length.
            Status = new StatusType(StatusFlags, FaultFlags, (int)Volume, EndpointVolume, Reserved);
        }
    }
}
