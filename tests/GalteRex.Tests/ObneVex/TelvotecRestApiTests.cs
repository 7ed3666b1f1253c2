/*
 * Checks that a PlaybackStatus fills itself from a JSON-decoded hashtable and raises
 * PropertyChanged for the fields it sets. It then checks that its own ToHashtable output, sent
 * through JSON again, rebuilds an equal status.
 */
using System.Collections;
using System.Collections.Generic;
using CommonLibrary.Protocol.JSON;
using ObneVex.Protocol.Telvotec;
using Xunit;

namespace GalteRex.Tests.ObneVex
{
    /// <summary>
    /// The playback status of the Telvotec REST API (progress, duration and the playing audio file)
    /// as the web information server reports it: read from and written to its JSON hashtable.
    /// </summary>
    public class TelvotecRestApiTests
    {
        [Fact]
        public void PlaybackStatusLoadsFromJsonAndSurvivesARoundTrip()
        {
            // This nested hashtable becomes the status's AudioFile object; its Key is only checked
            // after the second round trip.
            Hashtable file = new Hashtable();
            file["Name"] = "alert.wav";
            file["Key"] = "k1";
            file["Description"] = "Alarm";
            Hashtable table = new Hashtable();
            // 12.9 is read back as 12 by the assertion below, so the fraction is dropped rather
            // than rounded up.
            table["Progress"] = 12.9;
            table["Duration"] = 30.0;
            table["AudioFile"] = file;

            PlaybackStatus status = new PlaybackStatus();
            List<string> changed = new List<string>();
            status.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // Encoding and then decoding means FromHashtable reads the value types the JSON
            // decoder yields, as it would for a server reply, not the doubles and Hashtable built
            // directly above.
            status.FromHashtable((Hashtable)Json.JsonDecode(Json.JsonEncode(table)));

            Assert.Equal(12, status.Progress);
            Assert.Equal(30, status.Duration);
            Assert.Equal("alert.wav", status.AudioFile.Name);
            Assert.Equal("Alarm", status.AudioFile.Description);
            Assert.Contains("Progress", changed);
            Assert.Contains("AudioFile", changed);

            PlaybackStatus copy = new PlaybackStatus();
            // A second full trip checks that ToHashtable writes every field FromHashtable reads,
            // including the nested file's Key and Description.
            copy.FromHashtable((Hashtable)Json.JsonDecode(Json.JsonEncode(status.ToHashtable())));
            Assert.Equal(status.Progress, copy.Progress);
            Assert.Equal(status.Duration, copy.Duration);
            Assert.Equal("k1", copy.AudioFile.Key);
            Assert.Equal("Alarm", copy.AudioFile.Description);
        }
    }
}
