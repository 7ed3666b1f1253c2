using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonLibrary.Devices;
using global::GalteRex.Tests.CommonControls;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using MeldeVo.Forms;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    [Collection("CommonControls UI")]
    public class StatusDialogToggleTests
    {
        /// <summary>
        /// Job: connect and disconnect the selected unit from the Status dialog (View > Status):
        /// its toggle disconnects the unit and, with the unit disconnected, connects it again.
        /// </summary>
        [Fact]
        public void StatusDialogDisconnectsAndReconnectsTheUnit()
        {
            // The simulator listens on this port and the saved unit points at it, so both sides
            // must get the same number.
            int port = global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreePort();
            string file;
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            {
                simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
                simulator.Connect("127.0.0.1", port);
                using (TelvotecGroupManager saving = new TelvotecGroupManager())
                {
                    // The file name is taken before the manager is disposed so that the finally
                    // block can delete the list.
                    file = saving.DeviceListFileName;
                    saving.AddDevice(global::GalteRex.Tests.ObneVexRouting.TelvotecGroupTests.edgeUnit(port, "mast"));
                    saving.SaveDeviceList();
                }
                try
                {
                    // Form and control work must run on the UI thread, so the whole scenario runs
                    // inside UiThread.Run.
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null && form.SelectedDevice != null), "no unit after load");
                            ICommunicationsDevice unit = form.SelectedDevice;
                            // The unit is connected first, so the dialog's first toggle click
                            // disconnects it; connecting may take up to 15 in the Poll timeout.
                            unit.Connect();
                            Assert.True(UiThread.Poll(() => unit.ConnectionState == ConnectionStateType.Connected, 15));

                            // The Status item is searched one menu level deep, in the drop-downs
                            // of the top-level items; First throws if no item has that name.
                            ToolStripMenuItem status = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>())
                                .First(i => i.Name == "toolStripMenuItemStatus");
                            status.PerformClick();
                            // Single throws unless exactly one Status dialog opened from the
                            // click.
                            TelvotecDeviceDialogStatus dialog = Application.OpenForms.OfType<TelvotecDeviceDialogStatus>().Single();
                            Button toggle = (Button)dialog.Controls.Find("ButtonConnect", true).Single();

                            toggle.PerformClick();
                            Assert.True(UiThread.Poll(() => unit.ConnectionState == ConnectionStateType.Not_Connected));
                            // PerformClick on a disabled button raises no Click, so the button
                            // must be enabled again before the reconnect click.
                            Assert.True(UiThread.Poll(() => toggle.Enabled), "the toggle is disabled while the unit is disconnected");
                            toggle.PerformClick();
                            Assert.True(UiThread.Poll(() => unit.ConnectionState == ConnectionStateType.Connected, 15), "the unit does not reconnect");

                            unit.Close("test done");
                            dialog.Close();
                            // The closing warning is switched off before Close so that closing the
                            // window does not stop on it.
                            form.WarningOnFormClosingEnabled = false;
                            form.DeviceManager.Close();
                            form.Close();
                        }
                    });
                }
                finally
                {
                    // The list file is deleted and the simulator closed even when an assertion
                    // inside the UI run fails.
                    File.Delete(file);
                    simulator.Close("test done");
                }
            }
        }
    }
}
