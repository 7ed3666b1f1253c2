/*
 * Two UI tests that each connect a device to a local peer, wait for startup, and then drive a
 * toolbar strip against that device. On the UI thread, each test builds a form, adds the strip,
 * shows the form and assigns the device to the strip. It then clicks the strip's power toggle and
 * polls until the device's state and the toggle's state agree, first on and then off. The
 * spotlight test also raises the beam level between the two clicks and reads the new level back
 * from the spotlight object.
 */
using System.Windows.Forms;
using CommonControls.Components.ToolStripControlHosts;
using GalteRex.Tests.CommonControls;
using GalteRex.Tests.IoDeviceLibrary;
using GalteRex.Tests.SpotlightLibrary;
using MeldeVo.ToolStrips;
using SpotlightLibrary.Devices;
using SpotlightLibrary.Protocol.MaxaBeam;
using SpotlightLibrary.Simulators;
using Stubs.SpotlightLibrary;
using Xunit;

namespace GalteRex.Tests.MeldeVoUi
{
    /// <summary>
    /// xUnit runs tests that share a collection name one after another, so these UI tests never run
    /// in parallel with other tests in the "CommonControls UI" collection.
    /// </summary>
    [Collection("CommonControls UI")]
    public class TelvotecSpotlightLaserToolStripTests
    {
        /// <summary>
        /// Job J24: the MaxaBeam toolbar with a spotlight on the MaxaBeam stand-in (bound as the
        /// main window binds it, IMaxaBeamUserControl.MaxaBeam): the power toggle switches the
        /// spotlight on and shows it, and beam level up raises the beam.
        /// </summary>
        [Fact]
        public void SpotlightToolStrip_SwitchesPowerAndRaisesTheBeam()
        {
            // The using blocks dispose in reverse order, so the device is disposed before the
            // spotlight object it is connected to.
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (MaxaBeamNetworkDevice device = SpotlightTestDevices.Connect(new MaxaBeamNetworkDevice(), spotlight.Port))
            {
                // If StartupComplete does not become true within TestWait.Until's wait, the test
                // fails here, before any UI is built.
                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");

                // The form, the strip and every click are created and used inside this delegate,
                // so the controls are only touched on the thread UiThread.Run uses.
                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    {
                        TelvotecSpotlightToolStrip strip = new TelvotecSpotlightToolStrip();
                        form.Controls.Add(strip);
                        form.Show();
                        strip.MaxaBeam = device;

                        // The string indexer of ToolStripItemCollection returns null for an
                        // unknown name, which would fail at Enabled; an item of another type fails
                        // the cast instead.
                        ToolStripControlHostPictureBoxBinaryState power = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripButtonPower"];
                        Assert.True(power.Enabled);
                        Assert.False(power.State);
                        power.PerformClick();
                        // The result is polled rather than read once because the device's
                        // PowerState and the toggle's State both have to catch up after the click.
                        Assert.True(UiThread.Poll(() => device.PowerState && power.State), "power not on");
                        // Pinning the level at "Low" right after power-on is what lets the "!=
                        // Low" check below prove that the level went up.
                        Assert.Equal("Low", spotlight.BeamLevel);

                        strip.Items["toolStripButtonBeamLevelUp"].PerformClick();
                        Assert.True(UiThread.Poll(() => spotlight.BeamLevel != "Low"), "beam level not raised");

                        // The second click must turn off both the device and the toggle, so this
                        // checks the toggle in both directions.
                        power.PerformClick();
                        Assert.True(UiThread.Poll(() => !device.PowerState && !power.State), "power not off");
                        form.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Job J25: the Laser toolbar with a Priletra-Systems laser on the library's simulator: the
        /// power toggle switches the laser on and off.
        /// </summary>
        [Fact]
        public void LaserToolStrip_SwitchesTheLaserOnAndOff()
        {
            // The port is chosen first so that the simulator and the laser are given the same
            // number.
            int port = TestWait.FreePort();
            using (PriletraSystemsSimulatorNetwork simulator = SpotlightTestDevices.PriletraSimulator(port))
            {
                // The laser is disposed before the simulator it talks to, because the inner using
                // closes first.
                using (PriletraSystemsNetworkDevice laser = SpotlightTestDevices.ConnectLaser(new PriletraSystemsNetworkDevice(), port))
                {
                    Assert.True(TestWait.Until(() => laser.StartupComplete), "startup not complete");

                    UiThread.Run(() =>
                    {
                        using (Form form = new Form())
                        {
                            TelvotecLaserToolStrip strip = new TelvotecLaserToolStrip();
                            form.Controls.Add(strip);
                            form.Show();
                            strip.Laser = laser;

                            ToolStripControlHostPictureBoxBinaryState power = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripButtonPower"];
                            Assert.True(power.Enabled);
                            power.PerformClick();
                            // Three views must agree: the laser object, the simulator's own record
                            // of power, and the toggle's shown state.
                            Assert.True(UiThread.Poll(() => laser.PowerState && simulator.PowerState && power.State), "laser not on");
                            power.PerformClick();
                            Assert.True(UiThread.Poll(() => !laser.PowerState && !simulator.PowerState && !power.State), "laser not off");
                            form.Close();
                        }
                    });
                }
            }
        }
    }
}
