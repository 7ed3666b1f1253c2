using System.Reflection;
using System.Windows.Forms;
using GalteRex.Tests.CommonControls;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using NAudioControls.ToolStrips;
using Xunit;

namespace GalteRex.Tests.NAudioControls
{
    [Collection("CommonControls UI")]
    public class MicrophoneToolStripTests
    {
        /// <summary>
        /// Job: pick the microphone on the microphone tool strip. With no sound card the strip
        /// offers no microphone and only its title stays enabled; an input acquired elsewhere has
        /// no mixer to set its level with, so the strip stays off.
        /// </summary>
        [Fact]
        public void MicrophoneToolStrip_NoSoundCard_StaysOff()
        {
            UiThread.Run(() =>
            {
                MicrophoneDeviceManager manager = MicrophoneDeviceManager.Instance;
                using (Form form = new Form())
                {
                    MicrophoneToolStrip strip = new MicrophoneToolStrip();
                    form.Controls.Add(strip);
                    form.Show();
                    ToolStripItem title = (ToolStripItem)typeof(MicrophoneToolStrip).GetField("labelTitle", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(strip);
                    try
                    {
                        manager.AcquireMicrophone(new MicrophoneProperties(0, new WaveInCapabilities()));
                        foreach (ToolStripItem item in strip.Items)
                        {
                            Assert.Equal(item == title, item.Enabled);
                        }
                        ComboBox comboBoxMicrophone = ((ToolStripControlHost)typeof(MicrophoneToolStrip).GetField("comboBoxMicrophone", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(strip)).Control as ComboBox;
                        Assert.Equal(0, comboBoxMicrophone.Items.Count);
                    }
                    finally
                    {
                        manager.AcquireMicrophone(null);
                    }
                }
            });
        }
    }
}
