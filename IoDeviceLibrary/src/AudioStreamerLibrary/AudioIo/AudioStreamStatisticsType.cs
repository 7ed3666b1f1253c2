/*
 * Holds position and length counters for a playing audio stream (time in milliseconds, bytes and
 * frames, each as a current and a total value), all stored as double. The constructor zeroes
 * everything through ResetAll, which clears the totals and then calls ResetCurrentStream for the
 * three current values. Calling ResetCurrentStream alone leaves the totals as they are.
 * UpdateProperties copies all six values from another instance. Equality and hashing both rest on
 * the same six values, with the hash computed from the comma-joined ToString text.
 */
using System;
using CommonLibrary;

namespace AudioStreamerLibrary.AudioIo
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioStreamStatisticsType
    {
        private const string className = "AudioStreamStatisticsType";

        /// <summary>
        /// The current times in milliseconds of the playing stream.
        /// </summary>
        public double CurrentStreamTime { get; set; }

        /// <summary>
        /// The total time of the playing stream in milliseconds.
        /// </summary>
        public double TotalStreamTime { get; set; }

        /// <summary>
        /// The current number of bytes of the playing stream.
        /// </summary>
        public double CurrentStreamBytes { get; set; }

        /// <summary>
        /// The total count of bytes of the playing stream.
        /// </summary>
        public double TotalStreamBytes { get; set; }

        /// <summary>
        /// The current number of frames of the playing stream.
        /// </summary>
        public double CurrentStreamFrames { get; set; }

        /// <summary>
        /// The total count of frames of the playing stream.
        /// </summary>
        public double TotalStreamFrames { get; set; }


        #region Constructor(s)

        /// <summary>
        /// Starts every counter at zero via ResetAll.
        /// </summary>
        public AudioStreamStatisticsType()
        {
            const string method_tag = "::AudioStreamStatisticsType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            ResetAll();
        }

        #endregion Constructor(s)


        #region Public Methods

        /// <summary>
        /// Copies the six values, so later changes to the source are not reflected here. A null
        /// argument throws NullReferenceException before any value is copied.
        /// </summary>
        public void UpdateProperties(AudioStreamStatisticsType audioStreamStatistics)
        {
            const string method_tag = "::UpdateProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            TotalStreamTime = audioStreamStatistics.TotalStreamTime;
            TotalStreamBytes = audioStreamStatistics.TotalStreamBytes;
            TotalStreamFrames = audioStreamStatistics.TotalStreamFrames;
            CurrentStreamTime = audioStreamStatistics.CurrentStreamTime;
            CurrentStreamBytes = audioStreamStatistics.CurrentStreamBytes;
            CurrentStreamFrames = audioStreamStatistics.CurrentStreamFrames;
            
            return;
        }

        /// <summary>
        /// Zeroes the three totals and then delegates the current values to ResetCurrentStream, so
        /// both resets share one place for clearing current counters.
        /// </summary>
        public void ResetAll()
        {
            const string method_tag = "::ResetAll";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            TotalStreamTime = 0;
            TotalStreamBytes = 0;
            TotalStreamFrames = 0;

            ResetCurrentStream();

            return;
        }
        
        /// <summary>
        /// Clears only the current position counters, keeping the totals.
        /// </summary>
        public void ResetCurrentStream()
        {
            const string method_tag = "::ResetCurrentStream";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            CurrentStreamTime = 0;
            CurrentStreamBytes = 0;
            CurrentStreamFrames = 0;

            return;
        }

        #region Equatable and GetHashCode<Object>

        /// <summary>
        /// A null argument or an object of another type compares unequal; otherwise all six values
        /// are compared.
        /// </summary>
        public override bool Equals(Object obj)
        {
            const string method_tag = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            if (obj == null)
            {
                return false;
            }

            AudioStreamStatisticsType var = obj as AudioStreamStatisticsType;
            if (var == null)
            {
                return false;
            }

            return equals(this, var);
        }

        /// <summary>
        /// Typed overload that skips the cast and the trace; null compares unequal.
        /// </summary>
        public virtual bool Equals(AudioStreamStatisticsType value)
        {
            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Equal instances have identical values and therefore identical ToString text, so they
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            const string method_tag = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            return ToString().GetHashCode();
        }

        #endregion Equatable and GetHashCode<Object>

        #region Overrides of Object

        /// <summary>
        /// Order is bytes, frames, time for current values, then the same three for totals. For
        /// example, 4096 bytes, 10 frames and 250 ms of 8192, 20 and 500 gives
        /// "4096,10,250,8192,20,500".
        /// </summary>
        public override string ToString()
        {
            const string method_tag = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);
            
            return CurrentStreamBytes.ToString() + "," +
                   CurrentStreamFrames.ToString() + "," +
                   CurrentStreamTime.ToString() + "," +
                   TotalStreamBytes.ToString() + "," +
                   TotalStreamFrames.ToString() + "," +
                   TotalStreamTime.ToString();
        }

        /// <summary>
        /// Labels each value and appends "msec" to the two times. For example:
        /// "CurrentStreamBytes,4096,CurrentStreamFrames,10,CurrentStreamTime,250msec,TotalStreamBytes,8192,...".
        /// </summary>
        public string ToLongString()
        {
            const string method_tag = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, System.Diagnostics.TraceEventId.Tracing, className + method_tag);

            return "CurrentStreamBytes," + CurrentStreamBytes.ToString() +
                   ",CurrentStreamFrames," + CurrentStreamFrames.ToString() +
                   ",CurrentStreamTime," + CurrentStreamTime.ToString() + "msec" +
                   ",TotalStreamBytes," + TotalStreamBytes.ToString() +
                   ",TotalStreamFrames," + TotalStreamFrames.ToString() +
                   ",TotalStreamTime," + TotalStreamTime.ToString() + "msec";
        }

        #endregion Overrides of Object

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Compares the doubles exactly with !=, so values that differ only by rounding are
        /// unequal. A NaN field makes an instance unequal even to itself.
        /// </summary>
        private bool equals(AudioStreamStatisticsType a, AudioStreamStatisticsType b)
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.CurrentStreamBytes != b.CurrentStreamBytes)
            {
                return false;
            }

            if (a.CurrentStreamFrames != b.CurrentStreamFrames)
            {
                return false;
            }

            if (a.CurrentStreamTime != b.CurrentStreamTime)
            {
                return false;
            }

            if (a.TotalStreamBytes != b.TotalStreamBytes)
            {
                return false;
            }

            if (a.TotalStreamFrames != b.TotalStreamFrames)
            {
                return false;
            }

            if (a.TotalStreamTime != b.TotalStreamTime)
            {
                return false;
            }

            return true;
        }
        #endregion Private Methods
    }
}
