/*
 * Runs a scheduled power-off end to end. A local router simulator takes the unit's router
 * connection, and the unit is added to the main window's manager and connected. An automation
 * event one second ahead then switches the unit off. A timer reads and closes the window's
 * progress dialog, and the test checks that the router's power went off and that the dialog text
 * says so.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Forms;
using global::GalteRex.Tests.CommonControls;
using ObneVex.Devices;
using Stubs.RouterLibrary;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    /// <summary>
    /// Shares an xUnit collection with the other window tests, so none of them run in parallel with
    /// this one over the global settings.
    /// </summary>
    [Collection("CommonControls UI")]
    public class PowerFeedbackTests
    {
        /// <summary>
        /// Job: a scheduled power action in the main window: a scheduled Power off of a unit
        /// whose router (the MikroTik stand-in on 127.0.0.1) switches its power turns the router
        /// off, and the window tells that the unit powers off.
        /// </summary>
        [Fact]
        public void ScheduledPowerOffShowsPoweringOff()
        {
            global::CommonControls.Properties.Settings settings = global::CommonControls.Properties.Settings.Default;
            // Kept so that finally can put back the global setting changed below.
            int executeDialog = settings.SettingAutomationExecuteDialog;
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            {
                TelvotecRxDevice unit = new TelvotecRxDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mast" };
                // Adding the router part gives the unit the Router object, whose address and port
                // then point at the simulator's API port.
                unit.AddDevice(DeviceTypes.MikroTik_Router);
                unit.Router.RemoteIpAddress = "127.0.0.1";
                unit.Router.RemotePort = router.ApiPort;
                try
                {
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            // After the load, whose first settings upgrade reads the settings again.
                            settings.SettingAutomationExecuteDialog = 0;
                            form.DeviceManager.AddDevice(unit);
                            unit.Connect();
                            // Polls until the router has finished startup and the unit reports
                            // both power control and power on. On failure the message shows the
                            // two flags.
                            Assert.True(UiThread.Poll(() => unit.Router.StartupComplete && unit.HasPowerControl && unit.PowerState, 10), "unit not up: " + unit.PowerState + unit.HasPowerControl);

                            // Firing one second ahead leaves time to add and arm the event; false
                            // in the action below requests power off.
                            global::ObneVex.Automation.EventSchedule powerOff = new global::ObneVex.Automation.EventSchedule(DateTime.Now.AddSeconds(1));
                            powerOff.Name = "night";
                            powerOff.Action = new global::ObneVex.Automation.PowerControlAction(unit, false);
                            powerOff.Enabled = true;
                            form.DeviceManager.AutomationManager.AddEvent(powerOff);
                            // Events run only once armed; they are disarmed again before the unit
                            // is removed at the end.
                            form.DeviceManager.AutomationManager.ArmEvents();
                            // The window's progress dialog is modal: a timer reads and closes it.
                            string text = null;
                            // While the modal dialog's loop runs on the UI thread, this timer
                            // still ticks every 50 ms. Each tick takes the first open progress
                            // dialog, records its label and closes it, which lets the automation
                            // flow continue.
                            using (Timer timer = new Timer { Interval = 50 })
                            {
                                timer.Tick += (sender, e) =>
                                {
                                    DialogProgress dialog = Application.OpenForms.OfType<DialogProgress>().FirstOrDefault();
                                    if (dialog != null)
                                    {
                                        text = dialog.Controls.Find("labelText", true)[0].Text;
                                        dialog.Close();
                                    }
                                };
                                timer.Start();
                                // text stays null until a tick finds the dialog; the using block
                                // disposes the timer even if this poll fails.
                                Assert.True(UiThread.Poll(() => text != null, 10), "no power dialog");
                            }
                            // The simulator's own power state must turn off, not only the window's
                            // view of it.
                            Assert.True(UiThread.Poll(() => !unit.Router.PowerState), "router still on");
                            Assert.True(text.Contains("power off"), text);

                            form.DeviceManager.AutomationManager.DisarmEvents();
                            form.DeviceManager.RemoveDevice(0);
                            form.WarningOnFormClosingEnabled = false;
                            form.Close();
                        }
                    });
                }
                finally
                {
                    // Restores and saves the setting, then closes and disposes the unit; the
                    // simulator is disposed last, by its using block.
                    settings.SettingAutomationExecuteDialog = executeDialog;
                    settings.Save();
                    unit.Close("test done");
                    unit.Dispose();
                }
            }
        }
    }
}
