/*
 * Extends the interval statistics with the name of the audio playback source, which starts empty
 * and becomes "unknown" on Start() or Reset() unless the caller supplies one. The source is
 * appended to the base statistics text.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using static CommonLibrary.Debugging;
using CommonLibrary.Utilities;

namespace AudioStreamerLibrary
{
	//AudioPlaybackStatistics
	[ComVisible(false)]
	public class AudioPlaybackStatistics : IntervalStatistics
	{
		//class name
		private const string className = "AudioPlaybackStatistics";

		public string AudioPlaybackSource { get; protected set; }

		/// <summary>
		/// The default constructor leaves the source empty rather than
		/// DEFAULT_AUDIO_PLAYBACK_SOURCE.
		/// </summary>
		public AudioPlaybackStatistics()
		{
			const string methodName = "::IntervalBase";

			TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			AudioPlaybackSource = string.Empty;
		}

		public AudioPlaybackStatistics(int intervalCount, int totalSeconds, int currentIntervalSeconds, int maxIntervalSeconds, int minIntervalSeconds, string audioPlaybackSource) : base(intervalCount, totalSeconds, currentIntervalSeconds, maxIntervalSeconds, minIntervalSeconds)
		{
			const string methodName = "::" + nameof(AudioPlaybackStatistics);

			TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			AudioPlaybackSource = audioPlaybackSource;
		}

		public override void Start()
		{
			const string methodName = "::" + nameof(Start);

			TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			AudioPlaybackSource = DEFAULT_AUDIO_PLAYBACK_SOURCE;

			base.Start();
		}

		public void Start(long startIntervalTicks, string audioPlaybackSource)
		{
			const string methodName = "::" + nameof(Start);

			TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			// A running interval is left alone: the count, start ticks and source stay unchanged.
			if (IsRunning)
				return;

			Count++;
			StartTicks = startIntervalTicks;
			Start();

			// This must come after Start(), because the override sets the source to "unknown".
			// Assigning it first would lose the caller's value.
			AudioPlaybackSource = audioPlaybackSource;
		}

		public override void Reset()
		{
			const string methodName = "::" + nameof(Reset);

			TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			base.Reset();

			AudioPlaybackSource = DEFAULT_AUDIO_PLAYBACK_SOURCE;
		}

		public override string ToString()
		{
			// For example, a source of "unknown" gives the base text followed by ",unknown".
			return $"{base.ToString()},{AudioPlaybackSource}";
		}

		public const string DEFAULT_AUDIO_PLAYBACK_SOURCE = "unknown";
	}
}
