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
        private static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The alarm dialog's one button, Abort, placed by the dialog below its message, shows
        /// inside the dialog and is the button Return presses; it closes the dialog with Abort.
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
                }
            });
        }

        /// <summary>
        /// Job: the alarm dialog of the main window: a TELVOTEC MNS unit in the window's device
        /// list plays a stored file while its alarm switch 1 is closed, the window shows the alarm
        /// dialog, and closing the dialog stops the unit's playback. The unit's mass notifier
        /// talks over 127.0.0.1 to the library's simulator.
        /// </summary>
        [Fact]
        public void ClosingTheAlarmDialogStopsThePlayback()
        {
            UiThread.Run(() =>
            {
                int port = freePort();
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

                        unit.PlayRemoteFile("alert.wav");
                        Assert.True(UiThread.Poll(() => unit.RemotePlaybackActive), "no playback");
                        // Alarm switch 1 closes while the file plays; the next status details tell it.
                        simulator.StatusDetails = new StatusDetailsType(DataAcquisitionModuleStatusType.Active, DioAlertsValueType.Alarm_Switch_1, 40, 192, 2,
                            new BitMask16(0), 7, 0, 0.0, 0.0);
                        unit.MassNotifier.QueryStatusDetails();
                        AlarmDialog dialog = null;
                        Assert.True(UiThread.Poll(() => (dialog = Application.OpenForms.OfType<AlarmDialog>().FirstOrDefault()) != null), "no alarm dialog");
                        Assert.Contains("alarm 1 active", dialog.Message);

                        dialog.Close();
                        Assert.True(UiThread.Poll(() => !simulator.Status.StatusFlags.AudioActive && !unit.RemotePlaybackActive), "playback not stopped");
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
    }
}
