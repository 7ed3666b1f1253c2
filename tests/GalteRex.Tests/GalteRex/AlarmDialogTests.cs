using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CommonLibrary.BaseTypes;
using global::GalteRex.Tests.CommonControls;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    [Collection("CommonControls UI")]
    public class AlarmDialogTests
    {
        /// <summary>
        /// Runs body on the UI thread with the main window shown and a TELVOTEC MNS unit (its
        /// notifier alone, on the library's simulator with one stored file) in its device list,
        /// connected and started; then takes the unit out and closes the window.
        /// </summary>
        private static void withStartedUnit(Action<global::GalteRex.GalteRexFormMain, TelvotecMassNotificationSimulatorNetwork, TelvotecMnsDevice> body)
        {
            UiThread.Run(() =>
            {
                int port = IoDeviceLibrary.TestWait.FreePort();
                using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                {
                    simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
                    simulator.Connect("127.0.0.1", port);

                    form.Show();
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    TelvotecMnsDevice unit = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom);
                    unit.AddDevice(DeviceTypes.TELVOTEC_MNS);
                    unit.MassNotifier.RemoteIpAddress = "127.0.0.1";
                    unit.MassNotifier.RemotePort = port;
                    form.DeviceManager.AddDevice(unit);
                    try
                    {
                        unit.Connect();
                        Assert.True(UiThread.Poll(() => unit.MassNotifier.StartupComplete && unit.RemoteAudioFiles.Count == 1), "unit not started");

                        body(form, simulator, unit);
                    }
                    finally
                    {
                        form.DeviceManager.RemoveDevice(0);
                        unit.Close("test done");
                        unit.Dispose();
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                        simulator.Close("test done");
                    }
                }
            });
        }

        /// <summary>
        /// Job: play a file stored on a unit from the Tools dialog of the main window: with a
        /// TELVOTEC MNS unit (its notifier alone, on the library's simulator) selected, the
        /// dialog lists the unit's stored files; Play plays the file on the unit and Stop ends
        /// it. With an I/O unit selected, its Barionet shows in the dialog's I/O status control.
        /// </summary>
        [Fact]
        public void ToolsDialogPlaysAndStopsAStoredFile()
        {
            withStartedUnit((form, simulator, unit) =>
            {
                ToolStripItem tools = ((ToolStripMenuItem)form.MainMenuStrip.Items["toolStripMenuItemTools"]).DropDownItems["toolStripMenuItemDeviceTools"];
                tools.PerformClick();
                global::MeldeVo.Forms.TelvotecDeviceDialogTools dialog = Application.OpenForms.OfType<global::MeldeVo.Forms.TelvotecDeviceDialogTools>().Single();
                ListBox stored = (ListBox)dialog.Controls.Find("listBoxRemoteFiles", true)[0];
                Assert.True(UiThread.Poll(() => stored.Items.Count == 1), "stored files not listed");
                Assert.Equal("alert.wav", stored.Items[0]);

                // In the window's group routing the group plays; the unit's own file plays.
                stored.SelectedIndex = 0;
                ((Button)dialog.Controls.Find("buttonPlayRemote", true)[0]).PerformClick();
                Assert.True(UiThread.Poll(() => simulator.Status.StatusFlags.AudioActive && unit.RemotePlaybackActive), "no playback");
                ((Button)dialog.Controls.Find("buttonStop", true)[0]).PerformClick();
                Assert.True(UiThread.Poll(() => !simulator.Status.StatusFlags.AudioActive && !unit.RemotePlaybackActive), "playback not stopped");

                // With an I/O unit selected, its Barionet shows in the I/O status control, in the
                // window's group routing and in individual routing.
                using (TelvotecIoDevice ioUnit = new TelvotecIoDevice(TelvotecDeviceTypes.Custom))
                {
                    ioUnit.AddDevice(DeviceTypes.Barix_Barionet);
                    form.DeviceManager.AddDevice(ioUnit);
                    try
                    {
                        form.DeviceManager.SelectedDeviceIndex = 1;
                        global::IoDeviceControls.UserControls.IoDeviceUserControlStatus io = (global::IoDeviceControls.UserControls.IoDeviceUserControlStatus)dialog.Controls.Find("ioDeviceUserControlStatus", true)[0];
                        Assert.True(UiThread.Poll(() => io.IoDevice == ioUnit.IoDevice), "group routing: no I/O device shown");
                        Assert.True(io.Visible && dialog.ClientRectangle.Contains(dialog.RectangleToClient(io.RectangleToScreen(io.ClientRectangle))));
                        form.RoutingScheme = global::CommonLibrary.Devices.RoutingSchemeType.TelvotecIndividual;
                        Assert.True(UiThread.Poll(() => io.IoDevice == ioUnit.IoDevice), "individual routing: no I/O device shown");
                    }
                    finally
                    {
                        form.RoutingScheme = global::CommonLibrary.Devices.RoutingSchemeType.TelvotecGroup;
                        form.DeviceManager.RemoveDevice(1);
                    }
                }
                dialog.Close();
            });
        }

        /// <summary>
        /// The alarm dialog's one button, Abort, placed by the dialog below its message, shows
        /// inside the dialog and is the button Return presses; pressed, it closes the dialog
        /// (shown modeless, as the main window shows it) with Abort.
        /// </summary>
        [Fact]
        public void AbortShowsInsideTheDialogAndIsReturnsButton()
        {
            UiThread.Run(() =>
            {
                using (AlarmDialog dialog = new AlarmDialog("Alarm 1 active", "Alarm"))
                {
                    dialog.Show();
                    Button abort = (Button)dialog.Controls.Find("buttonOK", true)[0];
                    System.Drawing.Rectangle shown = dialog.RectangleToClient(abort.RectangleToScreen(abort.ClientRectangle));
                    Assert.True(dialog.ClientRectangle.Contains(shown), "Abort at " + shown + " outside " + dialog.ClientRectangle);
                    Control message = dialog.Controls.Find("labelMessage", true)[0];
                    Assert.True(shown.Top >= dialog.RectangleToClient(message.RectangleToScreen(message.ClientRectangle)).Bottom);
                    Assert.Same(abort, dialog.AcceptButton);
                    abort.PerformClick();
                    Assert.Equal(DialogResult.Abort, dialog.DialogResult);
                    Assert.True(UiThread.Poll(() => !dialog.Visible), "Abort left the dialog open");
                }
            });
        }

        /// <summary>
        /// Job: the alarm dialog of the main window: a TELVOTEC MNS unit in the window's device
        /// list plays a stored file while its alarm switch 1 is closed, the window shows the alarm
        /// dialog, whose Abort shows its label; Abort closes the dialog and stops the unit's playback. The unit's mass notifier
        /// talks over 127.0.0.1 to the library's simulator.
        /// </summary>
        [Fact]
        public void AbortOnTheAlarmDialogStopsThePlayback()
        {
            withStartedUnit((form, simulator, unit) =>
            {
                unit.PlayRemoteFile("alert.wav");
                Assert.True(UiThread.Poll(() => unit.RemotePlaybackActive), "no playback");
                // Alarm switch 1 closes while the file plays; the next status details tell it.
                simulator.StatusDetails = new StatusDetailsType(DataAcquisitionModuleStatusType.Active, DioAlertsValueType.Alarm_Switch_1, 40, 192, 2,
                    new BitMask16(0), 7, 0, 0.0, 0.0);
                unit.MassNotifier.QueryStatusDetails();
                AlarmDialog dialog = null;
                Assert.True(UiThread.Poll(() => (dialog = Application.OpenForms.OfType<AlarmDialog>().FirstOrDefault()) != null), "no alarm dialog");
                Assert.Contains("alarm 1 active", dialog.Message);

                Button abort = (Button)dialog.Controls.Find("buttonOK", true)[0];
                using (System.Drawing.Bitmap drawn = new System.Drawing.Bitmap(abort.Width, abort.Height))
                {
                    abort.DrawToBitmap(drawn, new System.Drawing.Rectangle(0, 0, abort.Width, abort.Height));
                    int dark = 0;
                    for (int x = 3; x < drawn.Width - 3; x++)
                        for (int y = 3; y < drawn.Height - 3; y++)
                            if (drawn.GetPixel(x, y).GetBrightness() < 0.3f)
                                dark++;
                    Assert.True(dark > 10, "no label drawn on Abort (" + abort.Size + ")");
                }
                abort.PerformClick();
                Assert.True(UiThread.Poll(() => !dialog.Visible), "Abort left the dialog open");
                Assert.True(UiThread.Poll(() => !simulator.Status.StatusFlags.AudioActive && !unit.RemotePlaybackActive), "playback not stopped");
            });
        }
    }
}
