/*
 * Gives the protocol fixed-value implementations of the two .NET IP statistics abstract classes.
 * Statistics decoded from a unit, or copied from the local host, can then be passed wherever
 * IPGlobalStatistics or IPv4InterfaceStatistics is expected. Each class stores its counters once
 * in the constructor, and its overrides only read them back. The copy constructors read every
 * property of a live statistics object at that moment, giving a snapshot that later traffic does
 * not change. The packet counters sit in one array per instance, and the getters index it in the
 * same order the constructor fills it.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Host-wide IP statistics of a TELVOTEC unit, as carried by the GetNetworkGlobalStatistics
    /// response (or copied from the local host's statistics by the simulator).
    /// </summary>
    [ComVisible(false)]
    public class NetworkGlobalStatistics : IPGlobalStatistics
    {
        /// <summary>
        /// Scalar settings of the IP stack are kept in their own fields; only the seventeen packet
        /// counters go into the array below.
        /// </summary>
        private readonly int defaultTtl;
        private readonly bool forwardingEnabled;
        private readonly int numberOfInterfaces;
        private readonly int numberOfIPAddresses;
        private readonly int numberOfRoutes;
        /// <summary>
        /// Seventeen counters, indexed 0 to 16 in the order of the constructor's parameters.
        /// </summary>
        private readonly long[] counters;

        /// <summary>
        /// Parameter order matters: the counters are stored by position, so swapping two long
        /// arguments swaps what the two properties report.
        /// </summary>
        public NetworkGlobalStatistics(int defaultTtl, bool forwardingEnabled, int numberOfInterfaces, int numberOfIPAddresses, int numberOfRoutes,
                                       long outputPacketRequests, long outputPacketRoutingDiscards, long outputPacketsDiscarded,
                                       long outputPacketsWithNoRoute, long packetFragmentFailures, long packetReassembliesRequired,
                                       long packetReassemblyFailures, long packetReassemblyTimeout, long packetsFragmented,
                                       long packetsReassembled, long receivedPackets, long receivedPacketsDelivered,
                                       long receivedPacketsDiscarded, long receivedPacketsForwarded,
                                       long receivedPacketsWithAddressErrors, long receivedPacketsWithHeadersErrors,
                                       long receivedPacketsWithUnknownProtocol)
        {
            this.defaultTtl = defaultTtl;
            this.forwardingEnabled = forwardingEnabled;
            this.numberOfInterfaces = numberOfInterfaces;
            this.numberOfIPAddresses = numberOfIPAddresses;
            this.numberOfRoutes = numberOfRoutes;
            // The array order must match the getters below; for example, receivedPackets is
            // element 10 and is returned by ReceivedPackets. Inserting a counter here shifts every
            // later index.
            counters = new long[] { outputPacketRequests, outputPacketRoutingDiscards, outputPacketsDiscarded, outputPacketsWithNoRoute,
                                    packetFragmentFailures, packetReassembliesRequired, packetReassemblyFailures, packetReassemblyTimeout,
                                    packetsFragmented, packetsReassembled, receivedPackets, receivedPacketsDelivered, receivedPacketsDiscarded,
                                    receivedPacketsForwarded, receivedPacketsWithAddressErrors, receivedPacketsWithHeadersErrors,
                                    receivedPacketsWithUnknownProtocol };
        }

        /// <summary>
        /// Each property of value is read once here, so this instance keeps the numbers as they
        /// were when it was built.
        /// </summary>
        public NetworkGlobalStatistics(IPGlobalStatistics value)
            : this(value.DefaultTtl, value.ForwardingEnabled, value.NumberOfInterfaces, value.NumberOfIPAddresses, value.NumberOfRoutes,
                   value.OutputPacketRequests, value.OutputPacketRoutingDiscards, value.OutputPacketsDiscarded,
                   value.OutputPacketsWithNoRoute, value.PacketFragmentFailures, value.PacketReassembliesRequired,
                   value.PacketReassemblyFailures, value.PacketReassemblyTimeout, value.PacketsFragmented,
                   value.PacketsReassembled, value.ReceivedPackets, value.ReceivedPacketsDelivered,
                   value.ReceivedPacketsDiscarded, value.ReceivedPacketsForwarded,
                   value.ReceivedPacketsWithAddressErrors, value.ReceivedPacketsWithHeadersErrors,
                   value.ReceivedPacketsWithUnknownProtocol)
        {
        }

        public override int DefaultTtl { get { return defaultTtl; } }
        public override bool ForwardingEnabled { get { return forwardingEnabled; } }
        public override int NumberOfInterfaces { get { return numberOfInterfaces; } }
        public override int NumberOfIPAddresses { get { return numberOfIPAddresses; } }
        public override int NumberOfRoutes { get { return numberOfRoutes; } }
        /// <summary>
        /// The counter getters read fixed positions of the array filled by the constructor; they
        /// never compute anything again.
        /// </summary>
        public override long OutputPacketRequests { get { return counters[0]; } }
        public override long OutputPacketRoutingDiscards { get { return counters[1]; } }
        public override long OutputPacketsDiscarded { get { return counters[2]; } }
        public override long OutputPacketsWithNoRoute { get { return counters[3]; } }
        public override long PacketFragmentFailures { get { return counters[4]; } }
        public override long PacketReassembliesRequired { get { return counters[5]; } }
        public override long PacketReassemblyFailures { get { return counters[6]; } }
        public override long PacketReassemblyTimeout { get { return counters[7]; } }
        public override long PacketsFragmented { get { return counters[8]; } }
        public override long PacketsReassembled { get { return counters[9]; } }
        public override long ReceivedPackets { get { return counters[10]; } }
        public override long ReceivedPacketsDelivered { get { return counters[11]; } }
        public override long ReceivedPacketsDiscarded { get { return counters[12]; } }
        public override long ReceivedPacketsForwarded { get { return counters[13]; } }
        public override long ReceivedPacketsWithAddressErrors { get { return counters[14]; } }
        public override long ReceivedPacketsWithHeadersErrors { get { return counters[15]; } }
        /// <summary>
        /// Index 16 is the last of the seventeen array elements.
        /// </summary>
        public override long ReceivedPacketsWithUnknownProtocol { get { return counters[16]; } }
    }

    /// <summary>
    /// Statistics of one network interface of a TELVOTEC unit, as carried by the
    /// GetNetworkInterfaceStatistics response.
    /// </summary>
    [ComVisible(false)]
    public class NetworkInterfaceStatistics : IPv4InterfaceStatistics
    {
        /// <summary>
        /// Twelve counters, indexed 0 to 11 in the order of the constructor's parameters.
        /// </summary>
        private readonly long[] counters;

        /// <summary>
        /// As with the global statistics, the long arguments are stored by position, so their order
        /// decides which property reports each one.
        /// </summary>
        public NetworkInterfaceStatistics(long bytesReceived, long bytesSent, long incomingPacketsDiscarded,
                                          long incomingPacketsWithErrors, long incomingUnknownProtocolPackets,
                                          long nonUnicastPacketsReceived, long nonUnicastPacketsSent,
                                          long outgoingPacketsDiscarded, long outgoingPacketsWithErrors,
                                          long outputQueueLength, long unicastPacketsReceived, long unicastPacketsSent)
        {
            // The getters below rely on this order: bytesReceived is element 0, outputQueueLength
            // is element 9 and unicastPacketsSent is element 11.
            counters = new long[] { bytesReceived, bytesSent, incomingPacketsDiscarded, incomingPacketsWithErrors, incomingUnknownProtocolPackets,
                                    nonUnicastPacketsReceived, nonUnicastPacketsSent, outgoingPacketsDiscarded, outgoingPacketsWithErrors,
                                    outputQueueLength, unicastPacketsReceived, unicastPacketsSent };
        }

        /// <summary>
        /// Reads every counter of value once, producing a snapshot that is no longer tied to the
        /// live interface.
        /// </summary>
        public NetworkInterfaceStatistics(IPv4InterfaceStatistics value)
            : this(value.BytesReceived, value.BytesSent, value.IncomingPacketsDiscarded,
                   value.IncomingPacketsWithErrors, value.IncomingUnknownProtocolPackets,
                   value.NonUnicastPacketsReceived, value.NonUnicastPacketsSent,
                   value.OutgoingPacketsDiscarded, value.OutgoingPacketsWithErrors,
                   value.OutputQueueLength, value.UnicastPacketsReceived, value.UnicastPacketsSent)
        {
        }

        /// <summary>
        /// The interface counters come straight from the array filled by the constructor.
        /// </summary>
        public override long BytesReceived { get { return counters[0]; } }
        public override long BytesSent { get { return counters[1]; } }
        public override long IncomingPacketsDiscarded { get { return counters[2]; } }
        public override long IncomingPacketsWithErrors { get { return counters[3]; } }
        public override long IncomingUnknownProtocolPackets { get { return counters[4]; } }
        public override long NonUnicastPacketsReceived { get { return counters[5]; } }
        public override long NonUnicastPacketsSent { get { return counters[6]; } }
        public override long OutgoingPacketsDiscarded { get { return counters[7]; } }
        public override long OutgoingPacketsWithErrors { get { return counters[8]; } }
        /// <summary>
        /// OutputQueueLength is stored in the same array as the packet counters, at index 9.
        /// </summary>
        public override long OutputQueueLength { get { return counters[9]; } }
        public override long UnicastPacketsReceived { get { return counters[10]; } }
        /// <summary>
        /// Index 11 is the last of the twelve array elements.
        /// </summary>
        public override long UnicastPacketsSent { get { return counters[11]; } }
    }
}
