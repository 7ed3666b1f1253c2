/*
 * Drives the inherited ping statistics from a thread-pool timer. Start creates a timer that fires
 * at once and then every Rate msec. Each tick calls PingOnce, which sends one blocking ping with a
 * fixed payload and records the outcome through AddPing. pingLock guards the timer reference as
 * well as the statistics. An interlocked flag keeps timer ticks and direct calls from pinging at
 * the same time.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Pings IpAddress every Rate msec while started and keeps the results as its
    /// NetworkPingStatistics.
    /// </summary>
    [ComVisible(false)]
    public class NetworkPinger : NetworkPingStatistics, IDisposable
    {
        #region Constants
        private const string className = "NetworkPinger";
        /// <summary>
        /// One ping per minute unless Rate is changed.
        /// </summary>
        public const int DEFAULT_RATE = 60000;
        public const int DEFAULT_TIMEOUT = 1000;
        /// <summary>
        /// A shared zero-filled payload; its length is counted as bytes sent for every ping,
        /// whether or not it succeeds.
        /// </summary>
        private static readonly byte[] PING_BUFFER = new byte[32];
        #endregion

        #region Private data
        private Timer timer;
        private int rate = DEFAULT_RATE;
        /// <summary>
        /// 1 while a ping is in flight and 0 otherwise; it is changed only through Interlocked.
        /// </summary>
        private int pinging;
        #endregion

        #region Public properties
        /// <summary>
        /// Milliseconds between pings.
        /// </summary>
        public int Rate
        {
            get { return rate; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", className + "::Rate: " + value.ToString());
                }
                rate = value;
                // Keeps IntervalTicks in step with the rate: 5000 msec gives 50,000,000 ticks.
                IntervalTicks = TimeSpan.FromMilliseconds(value).Ticks;
                lock (pingLock)
                {
                    if (timer != null)
                    {
                        // Passing rate as the due time makes the next ping come one full new
                        // period from now, not at the old schedule.
                        timer.Change(rate, rate);
                    }
                }
            }
        }
        /// <summary>
        /// Milliseconds to wait for a reply.
        /// </summary>
        public int Timeout { get; set; }
        public bool IsStarted
        {
            // Started simply means a timer exists; Stop clears it.
            get { lock (pingLock) { return timer != null; } }
        }
        #endregion

        public NetworkPinger()
        {
            Timeout = DEFAULT_TIMEOUT;
            IntervalTicks = TimeSpan.FromMilliseconds(rate).Ticks;
        }

        #region Public methods
        /// <summary>
        /// Pings now and then every Rate msec.
        /// </summary>
        public void Start()
        {
            lock (pingLock)
            {
                if (timer == null)
                {
                    // A due time of 0 fires the first ping immediately on a pool thread. A tick
                    // can arrive while a slow ping is still running, and the pinging flag handles
                    // that.
                    timer = new Timer(state => PingOnce(), null, 0, rate);
                }
            }
        }

        public void Stop()
        {
            lock (pingLock)
            {
                if (timer != null)
                {
                    // Dispose does not wait for a callback already running, so one more ping may
                    // be recorded after Stop returns.
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// Sends one ping and records its result; a ping still waiting for its reply is not
        /// overlapped.
        /// </summary>
        public IPStatus PingOnce()
        {
            string methodName = "::PingOnce";
            // Exchange sets the flag and returns its old value. If that value was 1, another ping
            // is in flight and this call returns Unknown without recording anything. An empty
            // address returns before the flag is touched.
            if (string.IsNullOrEmpty(IpAddress) || (Interlocked.Exchange(ref pinging, 1) == 1))
            {
                return IPStatus.Unknown;
            }
            try
            {
                IPStatus status;
                int roundtripTime = 0;
                int bytesReceived = 0;
                try
                {
                    using (Ping ping = new Ping())
                    {
                        PingReply reply = ping.Send(IpAddress, Timeout, PING_BUFFER);
                        status = reply.Status;
                        roundtripTime = (int)reply.RoundtripTime;
                        // A reply without a buffer counts as zero received bytes.
                        bytesReceived = (reply.Buffer == null) ? 0 : reply.Buffer.Length;
                    }
                }
                catch (Exception exception)
                {
                    // A Send that throws is recorded as a failed ping with status Unknown, a zero
                    // round trip and zero received bytes.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_WARNING,
                        className + methodName + ": " + IpAddress + ": " + exception.Message);
                    status = IPStatus.Unknown;
                }
                // DateTime ticks match the clock that IntervalStatistics uses for running
                // intervals. The timestamp is taken after the reply arrives.
                AddPing(status, roundtripTime, PING_BUFFER.Length, bytesReceived, DateTime.Now.Ticks);
                return status;
            }
            finally
            {
                // Cleared in finally, so an exception from AddPing cannot block every later ping.
                Interlocked.Exchange(ref pinging, 0);
            }
        }

        public void Dispose()
        {
            Stop();
        }
        #endregion
    }
}
