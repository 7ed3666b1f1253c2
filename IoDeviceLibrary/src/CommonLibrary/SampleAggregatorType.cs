using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CommonLibrary
{
    /// <summary>
    /// Class to calculate the maximum sample over a specified period
    /// </summary>
    [ComVisible(false)]
    public class SampleAggregatorType
    {
        private const string className = "SampleAggregatorType";

        private const int DEFAULT_NOTIFICATION_TIME_MSEC = 250;

        public const int DEFAULT_NOTIFICATION_TIME = 4;

        /// <summary>
        /// Represents the control raised event Restart
        /// </summary>
        public event EventHandler Restart;

        /// <summary>
        /// Represents the control raised event MaximumCalculated
        /// </summary>
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;

        /// <summary>
        /// Number of samples to aggregate
        /// </summary>
        private int notificationCount;
        public int NotificationCount
        {
            get { return notificationCount; }
            set
            {
                // Assigning the current value does nothing.
                if (!(notificationCount == value))
                {
                    notificationCount = value;
                }
            }
        }

        /// <summary>
        /// Stats
        /// </summary>
        private float maxValue;
        private float minValue;
        private int count;

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public SampleAggregatorType()
        {
            string name = "::SampleAggregatorType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // A count of zero or less turns off the automatic report in Add; only Clear reports
            // then.
            NotificationCount = 0;
        }

        /// <summary>
        /// Add a sample
        /// </summary>
        /// <param name="value">Sample value</param>
        public virtual void Add(float value)
        {
            // Each window starts with both stats at 0, so the reported max is never below 0 and
            // the min never above 0; samples 3 and 5 report min 0, max 5.
            maxValue = Math.Max(maxValue, value);
            minValue = Math.Min(minValue, value);

            count++;
            // With a count of 4, the fourth sample triggers the report and then the reset, and the
            // next window starts empty.
            if (count >= NotificationCount && NotificationCount>0)
            {
                OnMaximumCalculated();
                Reset();
            }
        }

        /// <summary>
        /// Reset the state
        /// </summary>
        public void Clear()
        {
            string name = "::Clear";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // Reports the samples added since the last report, then zeroes the stats.
            OnMaximumCalculated();
            Reset();
        }

        /// <summary>
        /// Reset the stats
        /// </summary>
        protected void Reset()
        {
            string name = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            count = 0;
            maxValue = minValue = 0.0F;
        }

        /// <summary>
        /// Triggers when the clock arrives at a new time interval
        /// </summary>
        protected void OnRestart()
        {
            string name = "::OnRestart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            if (Restart != null)
            {
                Restart(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Triggered when the number of aggragated samples is reached
        /// </summary>
        protected void OnMaximumCalculated()
        {
            string name = "::OnMaximumCalculated";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // Handler exceptions are logged and swallowed, so Add and Clear still go on to Reset.
            try
            {
                if (MaximumCalculated != null)
                {
                    // The constructor takes min first, then max.
                    MaximumCalculated(this, new MaxSampleEventArgs(minValue, maxValue));
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventIDs.EXCEPTION, className + name + ": " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// PingSample object.  Represents the Max value in a time
    /// period.  Min and max are sent in case i want to chart
    /// the Min value too.
    /// </summary>
    [ComVisible(false)]
    public class MaxSampleEventArgs : EventArgs
    {
        private const string className = "SampleAggregatorType";

        /// <summary>
        /// Current Max sample.
        /// </summary>
        public float MaxSample { get; private set; }

        /// <summary>
        /// Current Min sample.
        /// </summary>
        public float MinSample { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minValue">Minimum sampled value</param>
        /// <param name="maxValue">Maximum sampled value</param>
        public MaxSampleEventArgs(float minValue, float maxValue)
        {
            string name = "::SampleAggregatorType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            MaxSample = maxValue;
            MinSample = minValue;
        }
    }
}
