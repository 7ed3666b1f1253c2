/*
 * Carries IP-level global statistics, command byte 0x57, between a NetworkGlobalStatistics object
 * and a fixed byte layout in Data. Five one-byte fields fill offsets 4 to 8, and seventeen 32-bit
 * counters follow at four-byte steps from offset 9. Two constructors decode: one from a prior
 * response and one from raw bytes. Both read every field through the properties below and build
 * NetworkGlobalStatistics from them. The third constructor goes the other way: it takes an
 * IPGlobalStatistics snapshot, narrows each counter to 32 bits, writes all fields, and then
 * computes the checksum.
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
    public class GetNetworkGlobalStatistics : MassNotificationResponse
    {
        private const string className = "GetNetworkGlobalStatistics";

        #region Constants

        private const byte COMMAND = 0x57; // 87

        // values used to parse data
        private const int indexOfDefaultTtl                     = 4;
        /// <summary>
        /// Offsets 4 through 8 each hold a single byte, so each of these fields can only carry
        /// values 0 to 255.
        /// </summary>
        private const int indexOfForwardingEnabled              = 5;
        private const int indexOfNumberOfInterfaces             = 6;
        private const int indexOfNumberOfIPAddresses            = 7;
        private const int indexOfNumberOfRoutes                 = 8;
        /// <summary>
        /// From here on, each counter takes four bytes, so every offset is 4 above the one before.
        /// The last counter occupies bytes 73 to 76. Changing one offset means shifting all the
        /// ones after it.
        /// </summary>
        private const int indexOfOutputPacketRequests           = 9;
        private const int indexOfOutputPacketRoutingDiscards    = 13;
        private const int indexOfOutputPacketsDiscarded         = 17;
        private const int indexOfOutputPacketsWithNoRoute       = 21;
        private const int indexOfPacketFragmentFailures         = 25;
        private const int indexOfPacketReassembliesRequired     = 29;
        private const int indexOfPacketReassemblyFailures       = 33;
        private const int indexOfPacketReassemblyTimeout        = 37;
        private const int indexOfPacketsFragmented              = 41;
        private const int indexOfPacketsReassembled             = 45;
        private const int indexOfReceivedPackets                = 49;
        private const int indexOfReceivedPacketsDelivered       = 53;
        private const int indexOfReceivedPacketsDiscarded       = 57;
        private const int indexOfReceivedPacketsForwarded       = 61;
        private const int indexOfReceivedPacketsWithAddressErrors = 65;
        private const int indexOfReceivedPacketsWithHeadersErrors = 69;
        private const int indexOfReceivedPacketsWithUnknownProtocol = 73;

        /// <summary>
        /// The size the encoding constructor passes to the base constructor.
        /// </summary>
        private const int dataLength = 78;

        /// <summary>
        /// LENGTH is dataLength plus 5 (83 = 78 + 5). The same gap of 5 holds in the interface and
        /// satellite status messages.
        /// </summary>
        public const int LENGTH = 83;   // hard coded to ensure constant value and to bypass missing field error
       
        #endregion Constants

        #region Data variables

        protected int DefaultTtl 
        { 
            // The setter keeps only the low 8 bits, so a TTL of 300 is stored as 44.
            get { return Data[indexOfDefaultTtl]; }
            set { Data[indexOfDefaultTtl] = (byte)value; }
        }

        protected bool ForwardingEnabled 
        { 
            // Any nonzero byte reads as true. The setter only ever writes 0 or 1.
            get { return (Data[indexOfForwardingEnabled] == 0) ? false : true; }
            set { Data[indexOfForwardingEnabled] = (value) ? (byte)1 : (byte)0; }
        }

        protected int NumberOfInterfaces   
        {
            // Like the other one-byte counts, this field wraps above 255 when set: 257 interfaces
            // are stored as 1.
            get { return Data[indexOfNumberOfInterfaces]; }
            set { Data[indexOfNumberOfInterfaces] = (byte)value; }
        }

        protected int NumberOfIPAddresses  
        {
            get { return Data[indexOfNumberOfIPAddresses]; }
            set { Data[indexOfNumberOfIPAddresses] = (byte)value; }
        }

        protected int NumberOfRoutes       
        { 
            get { return Data[indexOfNumberOfRoutes]; }
            set { Data[indexOfNumberOfRoutes] = (byte)value; }
        }

        /// <summary>
        /// Every counter below delegates to GetUInt32Data and SetUInt32Data at its own offset. The
        /// offset constants and these properties must stay paired one to one, or two counters would
        /// share bytes.
        /// </summary>
        protected UInt32 OutputPacketRequests             { get { return GetUInt32Data(indexOfOutputPacketRequests); } set {SetUInt32Data(indexOfOutputPacketRequests, value);} }
        protected UInt32 OutputPacketRoutingDiscards      { get { return GetUInt32Data(indexOfOutputPacketRoutingDiscards); } set {SetUInt32Data(indexOfOutputPacketRoutingDiscards, value);} }
        protected UInt32 OutputPacketsDiscarded           { get { return GetUInt32Data(indexOfOutputPacketsDiscarded); } set {SetUInt32Data(indexOfOutputPacketsDiscarded, value);} }
        protected UInt32 OutputPacketsWithNoRoute         { get { return GetUInt32Data(indexOfOutputPacketsWithNoRoute); } set {SetUInt32Data(indexOfOutputPacketsWithNoRoute, value);} }
        protected UInt32 PacketFragmentFailures           { get { return GetUInt32Data(indexOfPacketFragmentFailures); } set {SetUInt32Data(indexOfPacketFragmentFailures, value);} }
        protected UInt32 PacketReassembliesRequired       { get { return GetUInt32Data(indexOfPacketReassembliesRequired); } set {SetUInt32Data(indexOfPacketReassembliesRequired, value);} }
        protected UInt32 PacketReassemblyFailures         { get { return GetUInt32Data(indexOfPacketReassemblyFailures); } set {SetUInt32Data(indexOfPacketReassemblyFailures, value);} }
        protected UInt32 PacketReassemblyTimeout          { get { return GetUInt32Data(indexOfPacketReassemblyTimeout); } set {SetUInt32Data(indexOfPacketReassemblyTimeout, value);} }
        protected UInt32 PacketsFragmented                { get { return GetUInt32Data(indexOfPacketsFragmented); } set { SetUInt32Data(indexOfPacketsFragmented, value);} }
        protected UInt32 PacketsReassembled               { get { return GetUInt32Data(indexOfPacketsReassembled); } set { SetUInt32Data(indexOfPacketsReassembled, value);} }
        protected UInt32 ReceivedPackets                  { get { return GetUInt32Data(indexOfReceivedPackets); } set { SetUInt32Data(indexOfReceivedPackets, value);} }
        protected UInt32 ReceivedPacketsDelivered         { get { return GetUInt32Data(indexOfReceivedPacketsDelivered); } set { SetUInt32Data(indexOfReceivedPacketsDelivered, value);} }
        protected UInt32 ReceivedPacketsDiscarded         { get { return GetUInt32Data(indexOfReceivedPacketsDiscarded); } set { SetUInt32Data(indexOfReceivedPacketsDiscarded, value);} }
        protected UInt32 ReceivedPacketsForwarded         { get { return GetUInt32Data(indexOfReceivedPacketsForwarded); } set { SetUInt32Data(indexOfReceivedPacketsForwarded, value);} }
        protected UInt32 ReceivedPacketsWithAddressErrors { get { return GetUInt32Data(indexOfReceivedPacketsWithAddressErrors); } set { SetUInt32Data(indexOfReceivedPacketsWithAddressErrors, value);} }
        protected UInt32 ReceivedPacketsWithHeadersErrors { get { return GetUInt32Data(indexOfReceivedPacketsWithHeadersErrors); } set { SetUInt32Data(indexOfReceivedPacketsWithHeadersErrors, value);} }
        protected UInt32 ReceivedPacketsWithUnknownProtocol { get { return GetUInt32Data(indexOfReceivedPacketsWithUnknownProtocol); } set { SetUInt32Data(indexOfReceivedPacketsWithUnknownProtocol, value);} }

        #endregion Data variables

        /// <summary>
        /// Filled by every constructor: decoded from Data by the parsing constructors, or copied
        /// from the snapshot by the encoding one.
        /// </summary>
        public NetworkGlobalStatistics NetworkGlobalStatistics { get; protected set; }

        #region Constructors

        /// <summary>
        /// Decodes a response that was already received. Every property read here uses Data as the
        /// base constructor, given this command byte, leaves it.
        /// </summary>
        public GetNetworkGlobalStatistics(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string debugMessage = "::GetNetworkGlobalStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // Casting UInt32 to Int64 only widens the value, so decoded counters keep their full
            // value and stay non-negative.
            NetworkGlobalStatistics = new NetworkGlobalStatistics(DefaultTtl, ForwardingEnabled, NumberOfInterfaces, NumberOfIPAddresses, NumberOfRoutes,
                                                                  (Int64)OutputPacketRequests, (Int64)OutputPacketRoutingDiscards, (Int64)OutputPacketsDiscarded, 
                                                                  (Int64)OutputPacketsWithNoRoute, (Int64)PacketFragmentFailures, (Int64)PacketReassembliesRequired,
                                                                  (Int64)PacketReassemblyFailures, (Int64)PacketReassemblyTimeout, (Int64)PacketsFragmented, 
                                                                  (Int64)PacketsReassembled, (Int64)ReceivedPackets, (Int64)ReceivedPacketsDelivered, 
                                                                  (Int64)ReceivedPacketsDiscarded, (Int64)ReceivedPacketsForwarded, 
                                                                  (Int64)ReceivedPacketsWithAddressErrors, (Int64)ReceivedPacketsWithHeadersErrors, 
                                                                  (Int64)ReceivedPacketsWithUnknownProtocol);

        }

        /// <summary>
        /// Builds the outgoing message. The snapshot is first wrapped in NetworkGlobalStatistics,
        /// and every field of Data is then written from that wrapper.
        /// </summary>
        public GetNetworkGlobalStatistics(IPGlobalStatistics stats)
            :base(COMMAND, dataLength)
        {
            string debugMessage = "::GetNetworkGlobalStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            NetworkGlobalStatistics = new NetworkGlobalStatistics(stats);

            // The fields occupy separate byte ranges, so their order here does not matter. All of
            // them must be written before the checksum is computed below.
            DefaultTtl = NetworkGlobalStatistics.DefaultTtl;
            ForwardingEnabled = NetworkGlobalStatistics.ForwardingEnabled;
            NumberOfInterfaces = NetworkGlobalStatistics.NumberOfInterfaces;
            NumberOfIPAddresses = NetworkGlobalStatistics.NumberOfIPAddresses;
            NumberOfRoutes = NetworkGlobalStatistics.NumberOfRoutes;
            // Casting Int64 to UInt32 in an unchecked context keeps only the low 32 bits. A
            // counter of 4294967301 is therefore sent as 5, and a negative value becomes a large
            // positive one.
            OutputPacketRequests = (UInt32)NetworkGlobalStatistics.OutputPacketRequests;
            OutputPacketRoutingDiscards = (UInt32)NetworkGlobalStatistics.OutputPacketRoutingDiscards;
            OutputPacketsDiscarded = (UInt32)NetworkGlobalStatistics.OutputPacketsDiscarded;
            OutputPacketsWithNoRoute = (UInt32)NetworkGlobalStatistics.OutputPacketsWithNoRoute;
            PacketFragmentFailures = (UInt32)NetworkGlobalStatistics.PacketFragmentFailures;
            PacketReassembliesRequired = (UInt32)NetworkGlobalStatistics.PacketReassembliesRequired;
            PacketReassemblyFailures = (UInt32)NetworkGlobalStatistics.PacketReassemblyFailures;
            PacketReassemblyTimeout = (UInt32)NetworkGlobalStatistics.PacketReassemblyTimeout;
            PacketsFragmented = (UInt32)NetworkGlobalStatistics.PacketsFragmented;
            PacketsReassembled = (UInt32)NetworkGlobalStatistics.PacketsReassembled;
            ReceivedPackets = (UInt32)NetworkGlobalStatistics.ReceivedPackets;
            ReceivedPacketsDelivered = (UInt32)NetworkGlobalStatistics.ReceivedPacketsDelivered;
            ReceivedPacketsDiscarded = (UInt32)NetworkGlobalStatistics.ReceivedPacketsDiscarded;
            ReceivedPacketsForwarded = (UInt32)NetworkGlobalStatistics.ReceivedPacketsForwarded;
            ReceivedPacketsWithAddressErrors = (UInt32)NetworkGlobalStatistics.ReceivedPacketsWithAddressErrors;
            ReceivedPacketsWithHeadersErrors = (UInt32)NetworkGlobalStatistics.ReceivedPacketsWithHeadersErrors;
            ReceivedPacketsWithUnknownProtocol = (UInt32)NetworkGlobalStatistics.ReceivedPacketsWithUnknownProtocol;

            // The checksum covers Data from index 0 for DataLength bytes, so it must come after
            // the last field write.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            // Runs last, once Data and Checksum hold their final values.
            UpdateDebugMessage();
        }

        /// <summary>
        /// Parses a message straight from a byte range. The fields are then read exactly as in the
        /// response-based constructor.
        /// </summary>
        public GetNetworkGlobalStatistics(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string debugMessage = "::GetNetworkGlobalStatistics(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            // Same decoding as the response-based constructor. The two lists of arguments must be
            // kept in the same order.
            NetworkGlobalStatistics = new NetworkGlobalStatistics(DefaultTtl, ForwardingEnabled, NumberOfInterfaces, NumberOfIPAddresses, NumberOfRoutes, 
                                                                  (Int64)OutputPacketRequests, (Int64)OutputPacketRoutingDiscards, (Int64)OutputPacketsDiscarded, 
                                                                  (Int64)OutputPacketsWithNoRoute, (Int64)PacketFragmentFailures, (Int64)PacketReassembliesRequired,
                                                                  (Int64)PacketReassemblyFailures, (Int64)PacketReassemblyTimeout, (Int64)PacketsFragmented, 
                                                                  (Int64)PacketsReassembled, (Int64)ReceivedPackets, (Int64)ReceivedPacketsDelivered, 
                                                                  (Int64)ReceivedPacketsDiscarded, (Int64)ReceivedPacketsForwarded, 
                                                                  (Int64)ReceivedPacketsWithAddressErrors, (Int64)ReceivedPacketsWithHeadersErrors, 
                                                                  (Int64)ReceivedPacketsWithUnknownProtocol);
        }


        #endregion Constructors
    }
}
