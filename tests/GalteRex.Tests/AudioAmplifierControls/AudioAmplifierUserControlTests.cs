using System.Windows.Forms;
using AudioAmplifierControls.UserControls;
using AudioAmplifierLibrary.Devices;
using CommonLibrary.Devices;
using GalteRex.Tests.CommonControls;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.AudioAmplifierControls
{
    [Collection("CommonControls UI")]
    public class AudioAmplifierUserControlTests
    {
        /// <summary>A control of the main window that shows an amplifier, as the program binds it.</summary>
        private sealed class AmplifierPanel : UserControl, IAudioAmplifierUserControl
        {
            public IAudioAmplifierDevice AudioAmplifier { get; set; }
            public ICommunicationsDevice Device { get; set; }
            public void Disable() { }
            public void Enable() { }
        }

        /// <summary>
        /// Job: the amplifier user control interface, bound where the program binds it: the main
        /// window hands the selected unit's amplifier (an Edge unit's is its notifier) to its
        /// amplifier controls, and takes it back when nothing is selected.
        /// </summary>
        [Fact]
        public void MainWindowBindsTheSelectedUnitsAmplifier()
        {
            UiThread.Run(() =>
            {
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                using (TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2())
                {
                    AmplifierPanel panel = new AmplifierPanel();
                    form.Controls.Add(panel);
                    form.Show();
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");

                    // In group routing the panels follow the routed streamer; one unit's own
                    // controls are bound in unicast routing.
                    RoutingSchemeType routing = form.RoutingScheme;
                    form.RoutingScheme = RoutingSchemeType.Unicast;
                    form.SelectedDevice = unit;
                    Assert.NotNull(unit.AudioAmplifier);
                    Assert.Same(unit.MassNotifier, panel.AudioAmplifier);

                    form.SelectedDevice = null;
                    Assert.Null(panel.AudioAmplifier);
                    form.RoutingScheme = routing;

                    form.WarningOnFormClosingEnabled = false;
                    form.Close();
                }
            });
        }
    }
}
