using System.Collections;
using System.IO;
using System.Xml;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary.Protocol.JSON;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class AudioPresetTests
    {
        /// <summary>
        /// Job: audio presets are saved as JSON strings and read back the way the presets'
        /// ApplicationDataManager reads them (decode, then FromHashtable, with or without the
        /// AudioPresetType wrapper); every setting, the hotkey included, survives.
        /// </summary>
        [Fact]
        public void Preset_SavedAsJson_LoadsBackEqual()
        {
            AudioPresetType preset = new AudioPresetType("Evacuate", @"C:\audio\evacuate.wav", 80, true, true, 3, true, "F5", false, "siren");

            Hashtable decoded = (Hashtable)Json.JsonDecode(preset.Stringify());
            AudioPresetType loaded = new AudioPresetType();
            loaded.FromHashtable(decoded.ContainsKey("AudioPresetType") ? (Hashtable)decoded["AudioPresetType"] : decoded);

            Assert.Equal(preset, loaded);
            Assert.Equal("F5", loaded.Hotkey);
            Assert.Equal(80, loaded.Volume);
            Assert.True(loaded.Repeat);
        }

        [Fact]
        public void Preset_XmlRoundTrip_KeepsSettings()
        {
            AudioPresetType preset = new AudioPresetType("Tone", "tone.wav", 55, false, true, 1, false, "button 2", true, string.Empty);
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("AudioPresetType");
                preset.WriteXml(writer);
                writer.WriteEndElement();
            }

            AudioPresetType loaded = new AudioPresetType();
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                loaded.ReadXml(reader);
            }

            Assert.Equal(preset, loaded);
            Assert.Equal("button 2", loaded.Hotkey);
        }
    }
}
