using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using global::CommonLibrary.Devices;
using global::MassNotificationLibrary.Simulators;
using global::MeldeVo.Forms;
using global::NAudio.Telvotec.AudioIo;
using global::ObneVex.Devices;
using global::GalteRex.Tests.IoDeviceLibrary;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// Configuring the selected unit as the main window does for an Ixvilix Edge unit: the unit,
    /// connected over 127.0.0.1 to the mass-notification simulator, passes the entries on to its
    /// notifier.
    /// </summary>
    [Collection("CommonControls UI")]
    public class ConfigureDialogTests
    {
        /// <summary>
        /// Searches nested controls too and takes the first match of type T; First throws when none
        /// exists.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : Control
        {
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        [Fact]
        public void ConfigureSendsTheEntriesAndAsksToDropTheUnitOnlyWhenItsAddressChanged()
        {
            int port = TestWait.FreePort();
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            using (TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2())
            {
                simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
                simulator.Connect("127.0.0.1", port);
                unit.RemoteIpAddress = "127.0.0.1";
                // The notifier is pointed at the simulator's port, while the unit's own address is
                // the value the dialog starts from.
                unit.MassNotifier.RemoteIpAddress = "127.0.0.1";
                unit.MassNotifier.RemotePort = port;
                List<string> sent = new List<string>();
                ((IControlDevice)unit.MassNotifier).MessageSent += (s, e) => { lock (sent) sent.Add(e.Message.GetType().Name); };
                unit.Connect();

                UiThread.Run(() =>
                {
                    // The dialogs open only after both the notifier and the unit report connected.
                    Assert.True(UiThread.Poll(() => unit.MassNotifierConnected && unit.ConnectionState == ConnectionStateType.Connected));
                    foreach (string address in new[] { "127.0.0.1", "127.0.0.2" })
                    {
                        using (TelvotecDeviceDialogConfigureTelvotecMns dialog = (TelvotecDeviceDialogConfigureTelvotecMns)Activator.CreateInstance(typeof(TelvotecDeviceDialogConfigureTelvotecMns)))
                        {
                            dialog.Telvotec = unit;
                            // The dialog opens showing the unit's current address, the baseline
                            // that the second pass changes.
                            Assert.Equal("127.0.0.1", Find<TextBox>(dialog, "textBoxIpAddress").Text);
                            // Filled in on Shown because ShowDialog blocks until the dialog
                            // closes; the handler runs inside its modal loop.
                            dialog.Shown += (sender, e) =>
                            {
                                Find<TextBox>(dialog, "textBoxDeviceName").Text = "Pier " + address;
                                Find<TextBox>(dialog, "textBoxIpAddress").Text = address;
                                Find<TextBox>(dialog, "textBoxSubnetMask").Text = "255.255.255.0";
                                Find<TextBox>(dialog, "textBoxGatewayIpAddress").Text = "127.0.0.254";
                                Find<Button>(dialog, "buttonOk").PerformClick();
                                // If OK left the dialog open, closing it here keeps ShowDialog
                                // from waiting forever; the result is still asserted to be OK.
                                if (dialog.Visible) dialog.Close();
                            };
                            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                            Assert.True(dialog.ChangesApplied);
                            Assert.Equal(address != "127.0.0.1", dialog.RemoveSelectedDeviceFromList);
                        }
                    }
                    // Each of the two passes sends one configuration, which gives two.
                    Assert.True(UiThread.Poll(() => { lock (sent) return sent.Count(n => n == "SetNetworkConfiguration") == 2; }));
                });

                // The unit is closed before the simulator it talks to.
                unit.Close("test done");
                simulator.Close("test done");
            }
        }
    }
}
