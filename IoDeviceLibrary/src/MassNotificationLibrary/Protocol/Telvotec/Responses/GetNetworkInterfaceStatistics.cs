/*
 * Carries statistics for one network interface, command byte 0x58, between a
 * NetworkInterfaceStatistics object and a fixed byte layout in Data. Offset 4 holds the interface
 * index. Two 64-bit byte counters follow at offsets 5 and 13, then ten 32-bit packet counters at
 * four-byte steps from offset 21. The decoding constructors read every counter through the
 * properties and build NetworkInterfaceStatistics. The encoding constructor writes the interface
 * index and every counter from an IPv4InterfaceStatistics snapshot, then computes the checksum.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Utilities;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisibleAttribute(false)]
    public class GetNetworkInterfaceStatistics : MassNotificationResponse
    {
        private const string className = "GetNetworkInterfaceStatistics";

        #region Constants

        private const byte COMMAND = 0x58; // 88

        // values used to parse data
        private const int indexOfNicIndex                   = 4;
        /// <summary>
        /// This counter is 8 bytes wide and fills offsets 5 to 12.
        /// </summary>
        private const int indexOfBytesReceived              = 5;
        /// <summary>
        /// Also 8 bytes wide, filling offsets 13 to 20. The 32-bit counters start right after it.
        /// </summary>
        private const int indexOfBytesSent                  = 13;
        /// <summary>
        /// From here on, each counter is 4 bytes wide. The last one sits at offsets 57 to 60.
        /// </summary>
        private const int indexOfIncomingPacketsDiscarded   = 21;
        private const int indexOfincomingPacketsWithErrors  = 25;
        private const int indexOfIncomingUnknownProtocolPackets = 29;
        private const int indexOfNonUnicastPacketsReceived = 33;
        private const int indexOfNonUnicastPacketsSent = 37;
        private const int indexOfOutgoingPacketsDiscarded = 41;
        private const int indexOfOutgoingPacketsWithErrors = 45;
        private const int indexOfOutputQueueLength = 49;
        private const int indexOfUnicastPacketsReceived = 53;
        private const int indexOfUnicastPacketsSent = 57;

        /// <summary>
        /// Used both as the build size and as the minimum DataLength that the UnicastPacketsSent
        /// getter requires before it reads.
        /// </summary>
        private const int dataLength = 62;

        /// <summary>
        /// LENGTH is dataLength plus 5 (67 = 62 + 5).
        /// </summary>
        public const int LENGTH = 67;   // hard coded to ensure constant value and to bypass missing field error

        #endregion Constants

        #region Data variables

        /// <summary>
        /// The index is readable from outside but is not passed into NetworkInterfaceStatistics, so
        /// callers need this property to know which interface the counters belong to.
        /// </summary>
        public byte NicIndex 
        { 
            get { return Data[indexOfNicIndex]; } 
            protected set { Data[indexOfNicIndex] = value;} 
        }

        /// <summary>
        /// The two byte counters use the 64-bit helpers. Every other counter uses the 32-bit
        /// helpers.
        /// </summary>
        protected UInt64 BytesReceived      { get { return GetUInt64Data(indexOfBytesReceived); } set { SetUInt64Data(indexOfBytesReceived, value); } }
        protected UInt64 BytesSent          { get { return GetUInt64Data(indexOfBytesSent); } set { SetUInt64Data(indexOfBytesSent, value); } }
        /// <summary>
        /// The property name and the offset constant differ in case ("Incoming" and "incoming").
        /// Both refer to the same 4-byte field at offset 21.
        /// </summary>
        protected UInt32 IncomingPacketsDiscarded           { get { return GetUInt32Data(indexOfIncomingPacketsDiscarded); } set { SetUInt32Data(indexOfIncomingPacketsDiscarded, value); } }
        protected UInt32 IncomingPacketsWithErrors          { get { return GetUInt32Data(indexOfincomingPacketsWithErrors); } set { SetUInt32Data(indexOfincomingPacketsWithErrors, value); } }
        protected UInt32 IncomingUnknownProtocolPackets     { get { return GetUInt32Data(indexOfIncomingUnknownProtocolPackets); } set { SetUInt32Data(indexOfIncomingUnknownProtocolPackets, value); } }
        protected UInt32 NonUnicastPacketsReceived          { get { return GetUInt32Data(indexOfNonUnicastPacketsReceived); } set { SetUInt32Data(indexOfNonUnicastPacketsReceived, value); } }
        protected UInt32 NonUnicastPacketsSent              { get { return GetUInt32Data(indexOfNonUnicastPacketsSent); } set { SetUInt32Data(indexOfNonUnicastPacketsSent, value); } }
        protected UInt32 OutgoingPacketsDiscarded { get { return GetUInt32Data(indexOfOutgoingPacketsDiscarded); } set { SetUInt32Data(indexOfOutgoingPacketsDiscarded, value); } }
        protected UInt32 OutgoingPacketsWithErrors { get { return GetUInt32Data(indexOfOutgoingPacketsWithErrors); } set { SetUInt32Data(indexOfOutgoingPacketsWithErrors, value); } }
        protected UInt32 OutputQueueLength { get { return GetUInt32Data(indexOfOutputQueueLength); } set { SetUInt32Data(indexOfOutputQueueLength, value); } }
        protected UInt32 UnicastPacketsReceived { get { return GetUInt32Data(indexOfUnicastPacketsReceived); } set { SetUInt32Data(indexOfUnicastPacketsReceived, value); } }
        protected UInt32 UnicastPacketsSent { 
            get 
            {
                // If the message's DataLength is below 62, this counter alone reads as 0 and a
                // warning is logged. None of the other getters make this check.
                if (dataLength > this.DataLength )
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "GetNetworkInterfaceStatistics::UnicastPacketsSent: index out of range");
                    return 0;
                }
                return GetUInt32Data(indexOfUnicastPacketsSent); 

            } 
            set { SetUInt32Data(indexOfUnicastPacketsSent, value); } 
        }

        #endregion Data variables

        /// <summary>
        /// Set by every constructor, either from the decoded fields or from the snapshot.
        /// </summary>
        public NetworkInterfaceStatistics NetworkInterfaceStatistics { get; protected set; }

        #region Constructors

        /// <summary>
        /// Decodes a response that was already received, using Data as the base constructor leaves
        /// it for this command byte.
        /// </summary>
        public GetNetworkInterfaceStatistics(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string debugMessage = "::GetNetworkInterfaceStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // Widening UInt32 to Int64 is lossless. For the two UInt64 byte counters, though,
            // values above Int64.MaxValue turn negative when cast in an unchecked context.
            NetworkInterfaceStatistics = new NetworkInterfaceStatistics((Int64)BytesReceived, (Int64)BytesSent, (Int64)IncomingPacketsDiscarded, 
                                                                        (Int64)IncomingPacketsWithErrors, (Int64)IncomingUnknownProtocolPackets, 
                                                                        (Int64)NonUnicastPacketsReceived, (Int64)NonUnicastPacketsSent, 
                                                                        (Int64)OutgoingPacketsDiscarded, (Int64)OutgoingPacketsWithErrors,
                                                                        (Int64)OutputQueueLength, (Int64)UnicastPacketsReceived, (Int64)UnicastPacketsSent);
        }

        /// <summary>
        /// Builds the outgoing message for one interface. The index and the snapshot come from the
        /// caller.
        /// </summary>
        public GetNetworkInterfaceStatistics(IPv4InterfaceStatistics stats, int nicIndex)
            :base(COMMAND, dataLength)
        {
            string debugMessage = "::GetNetworkInterfaceStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // Only the low 8 bits of the index are kept, so an index of 256 is sent as 0.
            this.NicIndex = (byte)nicIndex;
            NetworkInterfaceStatistics = new NetworkInterfaceStatistics(stats);
            // The byte counters go out as 64-bit values. A negative Int64 would become a very
            // large UInt64 here.
            BytesReceived = (UInt64)NetworkInterfaceStatistics.BytesReceived;
            BytesSent = (UInt64)NetworkInterfaceStatistics.BytesSent;
            // In an unchecked context, narrowing to UInt32 keeps only the low 32 bits. For
            // example, 4294967297 discards becomes 1.
            IncomingPacketsDiscarded = (UInt32)NetworkInterfaceStatistics.IncomingPacketsDiscarded;
            IncomingPacketsWithErrors = (UInt32)NetworkInterfaceStatistics.IncomingPacketsWithErrors;
            IncomingUnknownProtocolPackets = (UInt32)NetworkInterfaceStatistics.IncomingUnknownProtocolPackets;
            NonUnicastPacketsReceived = (UInt32)NetworkInterfaceStatistics.NonUnicastPacketsReceived;
            NonUnicastPacketsSent = (UInt32)NetworkInterfaceStatistics.NonUnicastPacketsSent;
            OutgoingPacketsDiscarded = (UInt32)NetworkInterfaceStatistics.OutgoingPacketsDiscarded;
            OutgoingPacketsWithErrors = (UInt32)NetworkInterfaceStatistics.OutgoingPacketsWithErrors;
            OutputQueueLength = (UInt32)NetworkInterfaceStatistics.OutputQueueLength;
            UnicastPacketsReceived = (UInt32)NetworkInterfaceStatistics.UnicastPacketsReceived;
            UnicastPacketsSent = (UInt32)NetworkInterfaceStatistics.UnicastPacketsSent;

            // Computed after every counter has been written, because it covers Data from index 0
            // for DataLength bytes.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }

        /// <summary>
        /// Parses a message from a byte range. If the range is shorter than the full layout,
        /// UnicastPacketsSent falls back to 0.
        /// </summary>
        public GetNetworkInterfaceStatistics(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string debugMessage = "::GetNetworkInterfaceStatistics(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // Same argument order as the response-based constructor. The two must stay in step.
            NetworkInterfaceStatistics = new NetworkInterfaceStatistics((Int64)BytesReceived, (Int64)BytesSent, (Int64)IncomingPacketsDiscarded, 
                                                                        (Int64)IncomingPacketsWithErrors, (Int64)IncomingUnknownProtocolPackets,
                                                                        (Int64)NonUnicastPacketsReceived, (Int64)NonUnicastPacketsSent,
                                                                        (Int64)OutgoingPacketsDiscarded, (Int64)OutgoingPacketsWithErrors,
                                                                        (Int64)OutputQueueLength, (Int64)UnicastPacketsReceived, (Int64)UnicastPacketsSent);
        }

        #endregion Constructors
    }
}
