/*
 * Carries network ping statistics as fixed-offset fields of the response's Data, each read and
 * written through the base class's typed helpers. The response-based constructor decodes these
 * fields into two IntervalStatistics, one for available and one for unavailable periods, and wraps
 * them with the counters in a NetworkPingStatistics. The other constructor runs the reverse path:
 * it takes an INetworkPingStatistics and a client index, writes every field, rounds durations to
 * whole seconds and computes the checksum last. The property setters only touch Data, so
 * NetworkPingStatistics does not follow later writes to them.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Utilities;

using static CommonLibrary.Debugging;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class GetAvailabilityStatistics : MassNotificationResponse
    {
        private const string className = nameof(GetAvailabilityStatistics);

        private const byte COMMAND = (byte)ResponseCommandCode.GET_AVAILABILITY_STATISTICS;

        /// <summary>
        /// The gaps between offsets give each field's width: LastStatus spans 5 to 6, the byte
        /// counts and the total round-trip time take eight bytes each, the two ping counters take
        /// two, and the rest take four. Changing one width shifts every later field.
        /// </summary>
        private const int indexOfClientIndex                    = 4;
        private const int indexOfLastStatus                     = 5;
        private const int indexOfBytesSent                      = 7;
        private const int indexOfBytesReceived                  = 15;
        private const int indexOfTotalRoundtripTime             = 23;
        private const int indexOfMaxRoundtripTime               = 31;
        private const int indexOfMinRoundtripTime               = 35;
        private const int indexOfAvailabilityIntervalCount      = 39;
        private const int indexOfPingsSucceeded                 = 43;
        private const int indexOfTotalAvailabilityInterval      = 45;
        private const int indexOfCurrentAvailabilityInterval    = 49;
        private const int indexOfMaxAvailabilityInterval        = 53;
        private const int indexOfMinAvailabilityInterval        = 57;
        private const int indexOfPingsFailed                    = 61;
        private const int indexOfUnavailabilityIntervalCount    = 63;
        private const int indexOfTotalUnavailabilityInterval    = 67;
        private const int indexOfCurrentUnavailabilityInterval  = 71;
        private const int indexOfMaxUnavailabilityInterval      = 75;
        private const int indexOfMinUnavailabilityInterval      = 79;
        private const int dataLength                            = 84;

        public byte ClientIndex { get { return Data[indexOfClientIndex]; } protected set { Data[indexOfClientIndex] = value; } }
        public ushort LastStatus { get { return GetUInt16Data(indexOfLastStatus); } set { SetUInt16Data(indexOfLastStatus, value); } }
        public ulong  BytesSent  { get { return GetUInt64Data(indexOfBytesSent); } set { SetUInt64Data(indexOfBytesSent, value); } }
        public ulong  BytesReceived { get { return GetUInt64Data(indexOfBytesReceived); } set { SetUInt64Data(indexOfBytesReceived, value); } }
        public ulong  TotalRoundtripTime                { get { return GetUInt64Data(indexOfTotalRoundtripTime); } set { SetUInt64Data(indexOfTotalRoundtripTime, value); } }
        public uint   MaxRoundtripTime                  { get { return GetUInt32Data(indexOfMaxRoundtripTime); } set { SetUInt32Data(indexOfMaxRoundtripTime, value); } }
        public uint   MinRoundtripTime                  { get { return GetUInt32Data(indexOfMinRoundtripTime);} set { SetUInt32Data(indexOfMinRoundtripTime, value); } }
        public uint   AvailabilityIntervalCount         { get { return GetUInt32Data(indexOfAvailabilityIntervalCount); } set { SetUInt32Data(indexOfAvailabilityIntervalCount, value); } }
        /// <summary>
        /// The counter goes through the signed 16-bit helpers; in an unchecked context the casts
        /// keep the bits, so 40000 is stored as -25536 and read back as 40000.
        /// </summary>
        public ushort PingsSucceeded                    { get { return (ushort)GetInt16Data(indexOfPingsSucceeded); } set { SetInt16Data(indexOfPingsSucceeded, (short)value); } }
        public uint   TotalAvailabilityInterval         { get { return GetUInt32Data(indexOfTotalAvailabilityInterval); } set { SetUInt32Data(indexOfTotalAvailabilityInterval, value); } }
        public uint   CurrentAvailabilityInterval       { get { return GetUInt32Data(indexOfCurrentAvailabilityInterval); } set { SetUInt32Data(indexOfCurrentAvailabilityInterval, value); } }
        public uint   MaxAvailabilityInterval           { get { return GetUInt32Data(indexOfMaxAvailabilityInterval); } set { SetUInt32Data(indexOfMaxAvailabilityInterval, value); } }
        public uint   MinAvailabilityInterval           { get { return GetUInt32Data(indexOfMinAvailabilityInterval); } set { SetUInt32Data(indexOfMinAvailabilityInterval, value); } }
        public ushort PingsFailed                       { get { return (ushort)GetInt16Data(indexOfPingsFailed); } set { SetInt16Data(indexOfPingsFailed, (short)value); } }
        public uint   UnavailabilityIntervalCount       { get { return GetUInt32Data(indexOfUnavailabilityIntervalCount); } set { SetUInt32Data(indexOfUnavailabilityIntervalCount, value); } }
        public uint   TotalUnavailabilityInterval       { get { return GetUInt32Data(indexOfTotalUnavailabilityInterval); } set { SetUInt32Data(indexOfTotalUnavailabilityInterval, value); } }
        public uint   CurrentUnavailabilityInterval     { get { return GetUInt32Data(indexOfCurrentUnavailabilityInterval); } set { SetUInt32Data(indexOfCurrentUnavailabilityInterval, value); } }
        public uint   MaxUnavailabilityInterval         { get { return GetUInt32Data(indexOfMaxUnavailabilityInterval); } set { SetUInt32Data(indexOfMaxUnavailabilityInterval, value); } }
        public uint   MinUnavailabilityInterval         { get { return GetUInt32Data(indexOfMinUnavailabilityInterval); } set { SetUInt32Data(indexOfMinUnavailabilityInterval, value); } }
        /// <summary>
        /// Set by both constructors: from the Data fields when reading, and from the given
        /// statistics when building.
        /// </summary>
        public INetworkPingStatistics NetworkPingStatistics { get; protected set; } = null;

        /// <summary>
        /// Decodes a received response, with the command code fixed to GET_AVAILABILITY_STATISTICS.
        /// </summary>
        public GetAvailabilityStatistics(MassNotificationResponse response) : base(response, COMMAND)
        {
            var methodName = "::" + nameof(GetAvailabilityStatistics);
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // The available-period fields go into one IntervalStatistics and the unavailable ones
            // into another. In the constructor call they sit after PingsSucceeded and PingsFailed
            // respectively, just as those counters precede each group on the wire.
            var lsStats = new IntervalStatistics((int)AvailabilityIntervalCount, (int)TotalAvailabilityInterval, (int)CurrentAvailabilityInterval
               , (int)MaxAvailabilityInterval, (int)MinAvailabilityInterval);

            var lsDownStats = new IntervalStatistics((int)UnavailabilityIntervalCount, (int)TotalUnavailabilityInterval
               , (int)CurrentUnavailabilityInterval, (int)MaxUnavailabilityInterval, (int)MinUnavailabilityInterval);

            // Byte and round-trip totals are cast from ulong to long, and the single round-trip
            // times from uint to int, to fit the NetworkPingStatistics constructor.
            NetworkPingStatistics = new NetworkPingStatistics(LastStatus, (long)BytesSent, (long)BytesReceived, (long)TotalRoundtripTime
                , (int)MaxRoundtripTime, (int)MinRoundtripTime, PingsSucceeded, lsStats, PingsFailed, lsDownStats);
        }

        /// <summary>
        /// Builds the response to send for one client from existing statistics, writing each field
        /// into a buffer of dataLength bytes.
        /// </summary>
        public GetAvailabilityStatistics(INetworkPingStatistics stats, int clientIndex) : base(COMMAND, dataLength)
        {
            var methodName = "::" + nameof(GetAvailabilityStatistics);
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            // Only the low byte of clientIndex is kept, so 300 is stored as 44.
            ClientIndex = (byte)clientIndex;
            NetworkPingStatistics = new NetworkPingStatistics(stats);

            LastStatus = (ushort)NetworkPingStatistics.LastStatus;
            BytesSent  = (ulong) NetworkPingStatistics.TxData.TotalBytes;
            BytesReceived = (ulong)NetworkPingStatistics.RxData.TotalBytes;
            
            TotalRoundtripTime = (ulong)NetworkPingStatistics.TotalRoundtripTime;
            MaxRoundtripTime = (uint)NetworkPingStatistics.MaxRoundtripTime;
            MinRoundtripTime = (uint)NetworkPingStatistics.MinRoundtripTime;

            PingsSucceeded = (ushort)NetworkPingStatistics.PingsSucceeded;

            // Durations are converted to whole seconds by adding 0.5 before the cast truncates, so
            // 12.6 s becomes 13 and 12.4 s becomes 12. IntervalTime fills the current field and
            // Time fills the total field.
            AvailabilityIntervalCount   = (uint)NetworkPingStatistics.AvailabilityStatistics.Count;
            CurrentAvailabilityInterval = (uint)(NetworkPingStatistics.AvailabilityStatistics.IntervalTime.TotalSeconds   + 0.5);
            TotalAvailabilityInterval   = (uint)(NetworkPingStatistics.AvailabilityStatistics.Time.TotalSeconds           + 0.5);
            MaxAvailabilityInterval     = (uint)(NetworkPingStatistics.AvailabilityStatistics.MaxIntervalTime.TotalSeconds + 0.5);
            MinAvailabilityInterval     = (uint)(NetworkPingStatistics.AvailabilityStatistics.MinIntervalTime.TotalSeconds + 0.5);

            PingsFailed                     = (ushort)NetworkPingStatistics.PingsFailed;
            // The unavailable group mirrors the available one, with the same rounding to whole
            // seconds.
            UnavailabilityIntervalCount     = (uint)NetworkPingStatistics.UnavailabilityStatistics.Count;
            CurrentUnavailabilityInterval   = (uint)(NetworkPingStatistics.UnavailabilityStatistics.IntervalTime.TotalSeconds   + 0.5);
            TotalUnavailabilityInterval     = (uint)(NetworkPingStatistics.UnavailabilityStatistics.Time.TotalSeconds           + 0.5);
            MaxUnavailabilityInterval       = (uint)(NetworkPingStatistics.UnavailabilityStatistics.MaxIntervalTime.TotalSeconds + 0.5);
            MinUnavailabilityInterval       = (uint)(NetworkPingStatistics.UnavailabilityStatistics.MinIntervalTime.TotalSeconds + 0.5);

            // The checksum covers Data up to DataLength, so it must be computed after every field
            // is written; a field set later would leave it stale.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }
    }
}
