using System;
using System.IO;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using GalteRex.Tests.IoDeviceLibrary;
using global::MeldeVo.UserControls;
using ObneVex.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.ObneVexAutomation
{
    /// <summary>
    /// Automation events kept over a restart: the editor saves them with the device list, the
    /// next start's device list load reads them back and the system connect arms them.
    /// </summary>
    [Collection("CommonControls UI")]
    public class AutomationPersistenceTests
    {
        /// <summary>
        /// Job: keep the automation events (editor OK, next start): a schedule (every 2 s) that
        /// switches relay 2 of the IO unit, saved by the editor, is listed after the list is loaded again and
        /// fires once the group connects.
        /// </summary>
        [Fact]
        public void SavedScheduleIsLoadedWithTheDeviceListAndFiresAfterConnect()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "obn-auto-" + Guid.NewGuid().ToString("N") + ".json");
            using (BarionetStandIn standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            {
                TelvotecIoDevice io;
                TelvotecGroupManager saving = global::GalteRex.Tests.ObneVexRouting.TelvotecGroupTests.ioGroup(standIn, out io);
                saving.DeviceListFileName = fileName;
                TelvotecGroupManager loading = new TelvotecGroupManager { DeviceListFileName = fileName };
                try
                {
                    string schedule = new ScheduleTrigger(DateTime.Now, ScheduleType.second, 2).ToString();
                    saving.AutomationManager.ImportEvent("relay", schedule, "Activate relay 2 on io", " enabled");
                    saving.SaveDeviceList();
                    UiThread.Run(() =>
                    {
                        using (TelvotecAutomationManagerUserControl editor = new TelvotecAutomationManagerUserControl())
                        {
                            editor.TelvotecGroupManager = saving;
                            editor.SaveEvents();
                        }
                    });

                    // The group's streamer as the multicast dialog sets it up.
                    loading.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                    loading.AudioUnicaster.RemotePort = TestWait.FreePort();
                    loading.LoadDeviceList();
                    Assert.Single(loading.AutomationManager.Events);
                    loading.Connect();
                    Assert.True(TestWait.Until(() => standIn[2] == 1, 20000), "relay 2 not switched on");
                }
                finally
                {
                    loading.Close();
                    loading.Dispose();
                    saving.Dispose();
                    File.Delete(fileName);
                    File.Delete(Path.ChangeExtension(fileName, ".automation.json"));
                }
            }
        }
    }
}
