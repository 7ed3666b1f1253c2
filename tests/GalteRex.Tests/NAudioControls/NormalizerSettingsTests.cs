using System.Windows.Forms;
using GalteRex.Tests.CommonControls;
using NAudio.Telvotec.Dsp;
using NAudioControls.UserControls.Dsp;
using Xunit;

namespace GalteRex.Tests.NAudioControls
{
    [Collection("CommonControls UI")]
    public class NormalizerSettingsTests
    {
        /// <summary>
        /// Job: the normalizer settings control drives a Normalizer's settings: on load it gives the
        /// normalizer the stored settings (the low-pass limit following the output rate), and an
        /// edit in one of its effect panels reaches the normalizer.
        /// </summary>
        [Fact]
        public void NormalizerSettings_DriveTheNormalizer()
        {
            UiThread.Run(() =>
            {
                global::NAudio.DataManager.Instance.Reset();
                Normalizer normalizer = new Normalizer();
                using (Form form = new Form())
                {
                    UserControlNormalizerSettings settings = new UserControlNormalizerSettings();
                    settings.Normalizer = normalizer;
                    form.Controls.Add(settings);
                    form.Show();

                    Assert.Equal(OutputFormatTypes.Pcm24000Hz16bitMono, normalizer.OutputFormat);
                    Assert.Equal(-30, normalizer.NoiseFloor);
                    Assert.Equal(-30, settings.TrimNoiseFloor);
                    Assert.Equal(7000, normalizer.LowPassFilterCutoffFrequency);
                    Assert.Equal(7000, settings.LowPassFilterCutoffFrequency);

                    TrimUserControl trim = (TrimUserControl)settings.Controls.Find("trimUserControl", true)[0];
                    trim.NoiseFloor = -45;
                    Assert.Equal(-45, normalizer.NoiseFloor);

                    CompressorUserControl compressor = (CompressorUserControl)settings.Controls.Find("compressorUserControl", true)[0];
                    compressor.Ratio = 4;
                    Assert.Equal(4.0, normalizer.Ratio);

                    // A lower output rate lowers the low-pass filter's limit to half of it.
                    ResamplerUserControl resampler = (ResamplerUserControl)settings.Controls.Find("resamplerUserControl", true)[0];
                    resampler.OutputFormat = OutputFormatTypes.Pcm8000Hz16bitMono;
                    Assert.Equal(OutputFormatTypes.Pcm8000Hz16bitMono, normalizer.OutputFormat);
                    Assert.Equal(4000, settings.LowPassFilterCutoffFrequency);
                }
                global::NAudio.DataManager.Instance.Reset();
                global::NAudio.DataManager.Instance.Save();
            });
        }
    }
}
