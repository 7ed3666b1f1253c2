/*
 * Writes an audio preset to XML and reads it into a fresh instance, checking that nothing is lost
 * on the way, the hotkey in particular.
 */
using System.IO;
using System.Xml;
using AudioStreamerLibrary.AudioIo;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    [Collection("CommonControls UI")]
    public class AudioPresetTests
    {
        /// <summary>
        /// A preset in its XML form, which the presets' ApplicationDataManager also reads, keeps
        /// every setting, the hotkey included.
        /// </summary>
        [Fact]
        public void Preset_XmlRoundTrip_KeepsSettings()
        {
            AudioPresetType preset = new AudioPresetType("Tone", "tone.wav", 55, false, true, 1, false, "button 2", true, string.Empty);
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                // The test wraps WriteXml's output in its own element so the reader below has a
                // single root to read.
                writer.WriteStartElement("AudioPresetType");
                preset.WriteXml(writer);
                writer.WriteEndElement();
            }

            AudioPresetType loaded = new AudioPresetType();
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                loaded.ReadXml(reader);
            }

            // Relies on the preset type's own equality; the hotkey is also checked directly below.
            Assert.Equal(preset, loaded);
            Assert.Equal("button 2", loaded.Hotkey);
        }
    }
}
