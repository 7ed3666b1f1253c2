using System;
using AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class AudioPlaybackStatisticsTests
    {
        /// <summary>
        /// Job: playback statistics. Each playback counts once with its source, a start while one
        /// runs is ignored, and the stopped playbacks add up with their longest and shortest.
        /// </summary>
        [Fact]
        public void Playbacks_AreCountedAndTimed()
        {
            AudioPlaybackStatistics statistics = new AudioPlaybackStatistics();
            long second = TimeSpan.TicksPerSecond;

            statistics.Start(10 * second, "alert.wav");
            statistics.Start(11 * second, "other.wav");
            Assert.Equal("alert.wav", statistics.AudioPlaybackSource);
            statistics.Stop(14 * second);

            statistics.Start(20 * second, "Microphone");
            statistics.Stop(22 * second);

            Assert.Equal(2, statistics.Count);
            Assert.Equal(TimeSpan.FromSeconds(6), statistics.Time);
            Assert.Equal(TimeSpan.FromSeconds(4), statistics.MaxIntervalTime);
            Assert.Equal(TimeSpan.FromSeconds(2), statistics.MinIntervalTime);
            Assert.Equal("Microphone", statistics.AudioPlaybackSource);

            statistics.Reset();
            Assert.Equal(0, statistics.Count);
            Assert.Equal(AudioPlaybackStatistics.DEFAULT_AUDIO_PLAYBACK_SOURCE, statistics.AudioPlaybackSource);
        }
    }
}
