/*
 * Tests ScheduleTrigger against the real clock. Triggers are set a second or two ahead, and
 * firings are observed through TimerElapsed, which releases a semaphore or increments a counter,
 * with every wait bounded. Arm(now) decides whether a trigger becomes Armed. A one-time schedule
 * drops out after firing, and a recurring one keeps firing until Disarm. The same trigger drives
 * an EventSchedule through AutomationManager, and a trigger's ToString text is parsed back into
 * the same schedule.
 */
using System;
using System.Threading;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// Schedule triggers: when a schedule fires, and the schedule text it is saved and parsed as.
    /// </summary>
    public class ScheduleTriggerTests
    {
        [Fact]
        public void OneTimeScheduleFiresOnceAndThenIsNoLongerArmed()
        {
            // Setting the time 1.2 s ahead keeps the firing after Arm. The semaphore counts
            // releases, so a second firing would satisfy the later Wait.
            ScheduleTrigger trigger = new ScheduleTrigger(DateTime.Now.AddSeconds(1.2), ScheduleType.one_time);
            using (SemaphoreSlim fired = new SemaphoreSlim(0))
            {
                trigger.TimerElapsed = state => fired.Release();
                trigger.Arm(DateTime.Now);
                Assert.True(trigger.Armed);

                Assert.True(fired.Wait(5000), "the schedule did not fire");
                // The pause lets the timer thread clear Armed after the handler has returned.
                Thread.Sleep(200);
                Assert.False(trigger.Armed);
                Assert.False(fired.Wait(1500), "a one-time schedule fired twice");
            }
            trigger.Dispose();
        }

        [Fact]
        public void RecurringScheduleFiresAgainUntilDisarmed()
        {
            // The start is in the past with a one-second interval, yet the recurring trigger still
            // arms, unlike a past one-time schedule.
            ScheduleTrigger trigger = new ScheduleTrigger(DateTime.Now.AddSeconds(-10), ScheduleType.second, 1);
            int count = 0;
            trigger.TimerElapsed = state => Interlocked.Increment(ref count);
            trigger.Arm(DateTime.Now);

            DateTime end = DateTime.Now.AddSeconds(6);
            // Polls for up to 6 s until two firings have been counted.
            while (Volatile.Read(ref count) < 2 && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            // Disarm between two firings: a firing re-arms the trigger after its handler returns.
            Thread.Sleep(300);
            trigger.Disarm();
            Assert.True(count >= 2, "fired " + count + " times");
            Assert.False(trigger.Armed);

            int after = Volatile.Read(ref count);
            Thread.Sleep(1500);
            // One extra firing is allowed, covering a firing already in progress when Disarm ran.
            Assert.InRange(Volatile.Read(ref count), after, after + 1);
            trigger.Dispose();
        }

        /// <summary>An action that counts its runs, in place of a part's device action.</summary>
        private class CountingAction : global::CommonLibrary.Automation.Action
        {
            /// <summary>
            /// Counted with Interlocked because Execute runs on the timer's thread while the test
            /// thread reads the count.
            /// </summary>
            public int Count;
            public override void Parse(string action, object o) { Name = action; }
            public override IAction Clone() { return new CountingAction(); }
            public override bool Execute(object sender, object o) { Interlocked.Increment(ref Count); return true; }
        }

        [Fact]
        public void ArmedScheduleEventRunsItsActionThroughTheAutomationManager()
        {
            DeviceManager deviceManager = new DeviceManager();
            AutomationManager manager = new AutomationManager(deviceManager);
            EventSchedule scheduleEvent = new EventSchedule();
            // The schedule text comes from a trigger's ToString, the format checked in
            // ScheduleTextParsesBackToTheSameSchedule. The parsed action is then replaced by
            // CountingAction.
            scheduleEvent.Parse("Nightly test", new ScheduleTrigger(DateTime.Now.AddSeconds(2.5), ScheduleType.one_time).ToString(), "count", " enabled", deviceManager);
            CountingAction action = new CountingAction();
            scheduleEvent.Action = action;
            manager.AddEvent(scheduleEvent);
            Assert.Equal(1, manager.EventTable.Rows.Count);
            // The event table's Trigger column shows that schedule text.
            Assert.StartsWith("Schedule one time at ", manager.EventTable[0].Trigger);

            using (ManualResetEventSlim executed = new ManualResetEventSlim())
            {
                manager.AutomationExecuted += (sender, e) => executed.Set();
                manager.ArmEvents();
                // 6 s covers the 2.5 s delay with margin.
                Assert.True(executed.Wait(6000), "the scheduled action did not run");
            }
            // The event turns active, and the trigger re-arms, on the timer's thread just after
            // the action reports; give that a moment to finish.
            Thread.Sleep(300);
            Assert.Equal(1, action.Count);
            Assert.True(scheduleEvent.IsActive);

            // A disabled event is not armed, so its schedule never fires.
            manager.DisarmEvents();
            // The one-time moment has passed, so it is moved ahead. Otherwise Armed would stay
            // false whether or not the event is enabled, as PastOneTimeScheduleIsNotArmed shows.
            scheduleEvent.ScheduleTrigger.ScheduleDateTime = DateTime.Now.AddMinutes(5);
            scheduleEvent.Enabled = false;
            manager.ArmEvents();
            Assert.False(scheduleEvent.ScheduleTrigger.Armed);
            scheduleEvent.Enabled = true;
            manager.ArmEvents();
            Assert.True(scheduleEvent.ScheduleTrigger.Armed);
            manager.Dispose();
            deviceManager.Dispose();
        }

        [Fact]
        public void PastOneTimeScheduleIsNotArmed()
        {
            ScheduleTrigger trigger = new ScheduleTrigger(DateTime.Now.AddMinutes(-1), ScheduleType.one_time);
            trigger.Arm(DateTime.Now);
            Assert.False(trigger.Armed);
        }

        [Fact]
        public void ScheduleTextParsesBackToTheSameSchedule()
        {
            DateTime start = new DateTime(2026, 12, 13, 9, 0, 0);
            ScheduleTrigger trigger = new ScheduleTrigger(start, ScheduleType.minute, 5);
            Assert.StartsWith("Schedule every 5 minutes starting at ", trigger.ToString());

            ScheduleTrigger parsed = new ScheduleTrigger();
            parsed.Parse(trigger.ToString());
            Assert.Equal(ScheduleType.minute, parsed.ScheduleType);
            Assert.Equal(5u, parsed.ScheduleInterval);
            Assert.Equal(start, parsed.ScheduleDateTime);

            // "every hour" names no number, so the interval stays 1.
            parsed.Parse(new ScheduleTrigger(start, ScheduleType.hour, 1).ToString());
            Assert.Equal(1u, parsed.ScheduleInterval);

            // Text outside the "Schedule ..." form makes Parse throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => parsed.Parse("every day at noon"));
        }

        [Fact]
        public void NamedHourlyScheduleTextParsesBackAsHourly()
        {
            DateTime start = new DateTime(2026, 12, 13, 9, 0, 0);
            ScheduleTrigger parsed = new ScheduleTrigger();
            // A named trigger's text still parses back to an hourly schedule with interval 3 and
            // the same start.
            parsed.Parse(new ScheduleTrigger("Bell", start, ScheduleType.hour, 3).ToString());
            Assert.Equal(ScheduleType.hour, parsed.ScheduleType);
            Assert.Equal(3u, parsed.ScheduleInterval);
            Assert.Equal(start, parsed.ScheduleDateTime);
        }
    }
}
