using global::GalteRex.Tests.CommonControls;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    [Collection("CommonControls UI")]
    public class ProgramStartTests
    {
        /// <summary>
        /// Job: start the program: the main window, created as Program.Main creates it, comes up
        /// after its splash screen with the menu and tool bars and a TELVOTEC group manager holding
        /// the saved device list (none here).
        /// </summary>
        [Fact]
        public void MainWindowComesUpWithItsGroupManager()
        {
            UiThread.Run(() =>
            {
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                {
                    form.Show();
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    TelvotecGroupManager manager = Assert.IsType<TelvotecGroupManager>(form.DeviceManager);
                    Assert.Equal(0, manager.DeviceCount);
                    Assert.IsType<global::MeldeVo.MenuStrips.TelvotecMenuStripMain>(form.MainMenuStrip);

                    form.WarningOnFormClosingEnabled = false;
                    form.Close();
                }
            });
        }
    }
}
