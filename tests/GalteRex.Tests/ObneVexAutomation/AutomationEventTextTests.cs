using System;
using System.Threading;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Automation;
using CommonLibrary.BaseTypes;
using ObneVex.Automation;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.ObneVexAutomation
{
    /// <summary>
    /// Automation events of the group manager as the event import and the event form build them:
    /// from their trigger and action text, parsed against the group manager.
    /// </summary>
    public class AutomationEventTextTests
    {
        /// <summary>
        /// The fault trigger texts of the automation editor: "Fault activated" waits for a fault,
        /// "Fault deactivated" for the faults to clear.
        /// </summary>
        [Fact]
        public void FaultTriggerTextGivesTheFaultStateToWaitFor()
        {
            using (TelvotecGroupManager group = new TelvotecGroupManager())
            {
                group.AutomationManager.ImportEvent("raised", "Fault activated", "Stop all audio playback", " enabled");
                group.AutomationManager.ImportEvent("cleared", "Fault deactivated", "Stop all audio playback", " enabled");

                Assert.True(((EventFaultStateChange)group.AutomationManager.Events[0]).FaultStateChangeTrigger.FaultActiveState);
                Assert.False(((EventFaultStateChange)group.AutomationManager.Events[1]).FaultStateChangeTrigger.FaultActiveState);
            }
        }

        /// <summary>
        /// A "Fault activated" trigger of one unit: an event from the unit while it has no fault
        /// does not fire it.
        /// </summary>
        [Fact]
        public void FaultTriggerDoesNotFireForAUnitWithoutAFault()
        {
            using (TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2())
            {
                // Without its notifier the unit has no part to report a fault.
                unit.RemoveDevice(DeviceTypes.TELVOTEC_MNS);
                Assert.False(unit.FaultActive);
                FaultStateChangeTrigger trigger = new FaultStateChangeTrigger("unit", unit.Guid, 0, true, AudioPlaybackType.all);
                global::CommonLibrary.Devices.DevicePropertyChangedEventArgs e = new global::CommonLibrary.Devices.DevicePropertyChangedEventArgs(-1, "ConnectionState");
                // The first matching event only arms the trigger.
                trigger.Execute(unit, e);
                Assert.False(trigger.Execute(unit, e));
            }
        }

        /// <summary>
        /// A CAP trigger copied for editing keeps its own filter, also where no CAP alert setting
        /// of its name holds one.
        /// </summary>
        [Fact]
        public void CapTriggerCopyKeepsItsFilter()
        {
            global::CommonLibrary.Protocol.XML.CAP.Alert filter = new global::CommonLibrary.Protocol.XML.CAP.Alert { Sender = "ops@example.org" };
            CapMessageTrigger trigger = new CapMessageTrigger(filter) { Name = "saved " + Guid.NewGuid().ToString("N") };
            CapMessageTrigger copy = (CapMessageTrigger)trigger.Clone();
            Assert.Equal("ops@example.org", copy.Alert.Sender);
        }

        /// <summary>
        /// A CAP resource action's text (as the event list shows it) reads back with its repeat
        /// count, precursor sound and precursor repeat.
        /// </summary>
        [Fact]
        public void CapResourceActionTextReadsBackItsRepeatAndPrecursorSound()
        {
            using (TelvotecGroupManager group = new TelvotecGroupManager())
            {
                MulticastAudioStreamDevice multicaster = (MulticastAudioStreamDevice)group.Multicaster;
                multicaster.RemoteIpAddress = "127.0.0.1";
                multicaster.RemotePort = 5004;
                CapResourceAction written = new CapResourceAction(
                    new MulticastEndPoint(true, multicaster.DeviceName, multicaster.RemoteIpAddress, multicaster.RemotePort), 3, "siren", true);

                group.AutomationManager.ImportEvent("cap", "CAP Alert: fire", written.ToString(), " enabled");

                CapResourceAction read = Assert.IsType<CapResourceAction>(Assert.Single(group.AutomationManager.Events).Action);
                Assert.Equal(3, read.RepeatCount);
                Assert.Equal("siren", read.PrecursorSound);
                Assert.True(read.RepeatPrecursorSound);
                Assert.Equal(written.ToString(), read.ToString());
            }
        }

        /// <summary>
        /// A CAP resource or audio playback action whose end point is no multicast group (as a
        /// saved event can hold it) is written without parentheses and still reads back.
        /// </summary>
        [Fact]
        public void ActionTextsWithAPlainEndPointReadBack()
        {
            using (TelvotecGroupManager group = new TelvotecGroupManager())
            {
                MulticastAudioStreamDevice multicaster = (MulticastAudioStreamDevice)group.Multicaster;
                multicaster.RemoteIpAddress = "127.0.0.1";
                multicaster.RemotePort = 5004;
                CapResourceAction written = new CapResourceAction(
                    new NetworkDeviceEndPoint(multicaster.RemoteIpAddress, multicaster.RemotePort), 2, "siren", false);

                group.AutomationManager.ImportEvent("cap", "CAP Alert: fire", written.ToString(), " enabled");

                CapResourceAction read = Assert.IsType<CapResourceAction>(Assert.Single(group.AutomationManager.Events).Action);
                Assert.Equal("127.0.0.1:5004", read.EndPoint.ToString());
                Assert.Equal(2, read.RepeatCount);
                Assert.Equal("siren", read.PrecursorSound);

                AudioPlaybackAction playback = new AudioPlaybackAction("play", new NetworkDeviceEndPoint(multicaster.RemoteIpAddress, multicaster.RemotePort), 2, true, AudioPlaybackType.multicast);
                group.AutomationManager.ImportEvent("play", "CAP Alert: fire", playback.ToString(), " enabled");
                Assert.Equal("127.0.0.1:5004", ((AudioPlaybackAction)group.AutomationManager.Events[1].Action).EndPoint.ToString());
            }
        }

        /// <summary>
        /// A CAP alert whose audio resource URI does not answer, or is no URI, fails the CAP
        /// resource action with the reason instead of throwing out of it.
        /// </summary>
        [Fact]
        public void CapResourceActionFailsForAnAudioUriItCannotRead()
        {
            using (TelvotecGroupManager group = new TelvotecGroupManager())
            {
                CapResourceAction action = new CapResourceAction(new NetworkDeviceEndPoint("127.0.0.1", 5004), 1);
                foreach (string uri in new[] { "http://127.0.0.1:" + global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreePort() + "/a.wav", "a.wav" })
                {
                    global::CommonLibrary.Protocol.XML.CAP.Alert alert = new global::CommonLibrary.Protocol.XML.CAP.Alert(
                        "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\"><identifier>F-2</identifier><info><event>Fire</event>" +
                        "<resource><resourceDesc>audio</resourceDesc><mimeType>audio/x-wav</mimeType><uri>" + uri + "</uri></resource></info></alert>");
                    Assert.False(action.Execute(group, alert));
                    Assert.NotEmpty(action.LastFailure);
                }
            }
        }

        /// <summary>
        /// A scheduled "Terminate audio playback" runs its stop on the group and leaves the
        /// multicaster's groups as they are.
        /// </summary>
        [Fact]
        public void ScheduledTerminateRunsItsStopAndKeepsTheMulticastGroups()
        {
            using (TelvotecGroupManager group = new TelvotecGroupManager())
            {
                MulticastAudioStreamDevice multicaster = (MulticastAudioStreamDevice)group.Multicaster;
                multicaster.AddEndPoint(new MulticastEndPoint(true, "hall", "127.0.0.1", 5006));
                string schedule = new ScheduleTrigger(DateTime.Now.AddSeconds(2.5), ScheduleType.one_time).ToString();
                group.AutomationManager.ImportEvent("stop", schedule, "Terminate audio playback", " enabled");
                global::ObneVex.Automation.EventSchedule stop = Assert.IsType<global::ObneVex.Automation.EventSchedule>(Assert.Single(group.AutomationManager.Events));

                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    bool executed = false;
                    stop.ActionExecuted += (s, e) => { executed = true; done.Set(); };
                    stop.WriteEventLogLine += (s, e) => done.Set();
                    group.AutomationManager.ArmEvents();

                    Assert.True(done.Wait(10000), "the schedule did not fire");
                    group.AutomationManager.DisarmEvents();
                    Assert.True(executed, stop.LastFailure);
                }
                Assert.True(Assert.Single(multicaster.MulticastEndPoints).Enabled);
            }
        }
    }
}
