using System;
using System.Linq;
using System.Windows.Forms;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using global::MassNotificationControls.UserControls;
using global::MassNotificationLibrary.Devices;
using global::MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses;
using global::MassNotificationLibrary.Protocol.Telvotec;
using global::MassNotificationLibrary.Simulators;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.MassNotificationControls
{
    /// <summary>
    /// The mass notification status controls, created as the program creates them and given a
    /// network unit that talks over TCP on 127.0.0.1 to the library's network simulator.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MassNotificationStatusControlsTests : IDisposable
    {
        /// <summary>
        /// The one port the simulator and every unit of this test use.
        /// </summary>
        private readonly int port;
        private readonly TelvotecMassNotificationSimulatorNetwork simulator;
        /// <summary>
        /// Not readonly: tests that use a status-reporting unit store it here, while those using an
        /// I/O device leave it null.
        /// </summary>
        private TelvotecMassNotificationNetworkDevice device;

        public MassNotificationStatusControlsTests()
        {
            // FreePort never hands out the same port twice in a run, so each test instance's
            // simulator gets a port of its own.
            port = TestWait.FreePort();

            simulator = new TelvotecMassNotificationSimulatorNetwork();
            // The simulator is set up in the constructor, before any unit of the test connects to
            // the same address and port.
            simulator.Connect("127.0.0.1", port);
        }

        public void Dispose()
        {
            // The field is null when a test used only an I/O device, or failed before connecting.
            if (device != null)
            {
                device.Close("test done");
                device.Dispose();
            }
            simulator.Close("test done");
            simulator.Dispose();
        }

        /// <summary>
        /// The constraint gives both the device base type and the network interface, which together
        /// supply Connect with host and port, StartupComplete and AmplifierDetailsList.
        /// </summary>
        private T connect<T>(T unit) where T : TelvotecMassNotificationDevice, ITelvotecMassNotificationNetworkDevice
        {
            unit.Connect("127.0.0.1", port);
            // Waiting for the full default amplifier count means every amplifier's details are
            // present before a control reads them; on timeout For fails with "timed out".
            TestWait.For(() => unit.StartupComplete && unit.AmplifierDetailsList.Count == TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT);
            return unit;
        }

        /// <summary>
        /// Delegates to the dialog tests' search, which reads grids as name/value column pairs.
        /// </summary>
        private static string rowValue(Control control, string name)
        {
            return MassNotificationNetworkStatisticsDialogTests.RowValue(control, name);
        }

        /// <summary>
        /// Job: the (detailed) status control shows the unit's status details once the unit has
        /// reported them: module state, temperature, battery, amplifier and driver counts, free space,
        /// and its working drivers as active (all of a healthy unit; the others once 2 and 5 fault).
        /// </summary>
        [Fact]
        public void DetailedStatusControl_ShowsTheUnitsStatusDetails()
        {
            device = connect(new TelvotecMassNotificationNetworkDevice());
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (MassNotificationUserControlDetailedStatus status = new MassNotificationUserControlDetailedStatus { Dock = DockStyle.Fill })
                {
                    form.Controls.Add(status);
                    form.Show();
                    // Binding happens after the form is shown, and the query that follows asks the
                    // unit for fresh details for the control to display.
                    status.MassNotifier = device;
                    device.QueryStatusDetails();

                    // Only FreeSpace is polled; the other values are read once, right after it has
                    // appeared.
                    Assert.True(UiThread.Poll(() => status.FreeSpace == TelvotecMassNotificationSimulator.DEFAULT_FREE_SPACE.ToString()));
                    Assert.Equal(DataAcquisitionModuleStatusType.Active.ToString(), status.DataAcquisitionModuleStatus);
                    // Temperature is shown as the raw number plus " °C", and battery charge plus "
                    // %".
                    Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_TEMPERATURE + " °C", status.Temperature);
                    Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_BATTERY_CHARGE + " %", status.BatteryCharge);
                    Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT, status.AmplifierCount);
                    Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_DRIVER_COUNT, status.DriverCount);
                    // For a healthy unit every driver is listed by number, comma-separated.
                    Assert.Equal("Driver 1, Driver 2, Driver 3, Driver 4, Driver 5, Driver 6, Driver 7", status.DriversActive);

                    // Drivers 2 and 5 stop working (the unit sends its working mask).
                    simulator.StatusDetails = new StatusDetailsType(DataAcquisitionModuleStatusType.Active, (DioAlertsValueType)0, 20, 100,
                        TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT, new BitMask16(0xFFFF),
                        TelvotecMassNotificationSimulator.DEFAULT_DRIVER_COUNT, 0xFFFFFFEDu, 0.0, 0.0);
                    // The changed details reach the control only through this new query.
                    device.QueryStatusDetails();
                    // In the mask 0xFFFFFFED, bits 1 (0x02) and 4 (0x10) are clear and bit n
                    // stands for driver n+1, so drivers 2 and 5 are listed as faulted. The failure
                    // message shows what was listed instead.
                    Assert.True(UiThread.Poll(() => status.DriverStatus == "Driver 2, Driver 5"), "driver faults: " + status.DriverStatus);
                    // The faulted drivers drop out of the active list, which keeps ascending
                    // order.
                    Assert.Equal("Driver 1, Driver 3, Driver 4, Driver 6, Driver 7", status.DriversActive);
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Job: the amplifier-status control shows the details its amplifier reports: a faulted
        /// amplifier's status, attenuation and temperature, and the power button offers power off.
        /// </summary>
        [Fact]
        public void AmplifierStatusControl_ShowsTheAmplifiersDetails()
        {
            // The details are set before the unit connects, so the unit's startup reports from the
            // simulator already carry them; the wait after connect confirms this.
            simulator.SetAmplifierDetails(new AmplifierDetailsType
            {
                AmplifierNumber = 1, Status = OperationalStatusType.FAULTED, FwVerMajor = 2, FwVerMinor = 1, Attenuation = -12, AmpTemperature = 25,
            });
            device = connect(new TelvotecMassNotificationNetworkDevice());
            // The details for amplifier 1 are found at index 1 of the list.
            TestWait.For(() => device.AmplifierDetailsList[1].Status == OperationalStatusType.FAULTED);
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (MassNotificationUserControlStatusAmplifier status = new MassNotificationUserControlStatusAmplifier { Dock = DockStyle.Fill, AmplifierNumber = 1 })
                {
                    form.Controls.Add(status);
                    form.Show();
                    status.MassNotifier = device;
                    device.QueryStatus();

                    Assert.True(UiThread.Poll(() => status.Status == OperationalStatusType.FAULTED.ToString()));
                    // Attenuation is exposed as a number, not as text.
                    Assert.Equal(-12, status.Attenuation);
                    Assert.Equal("25 °C", status.AmpTemp);
                    Assert.Equal(device.AmplifierDetailsList[1].FwVersion, status.FwVersion);
                    // The button is found by its name anywhere under the control.
                    Assert.Equal("Power Off", status.Controls.Find("buttonPower", true)[0].Text);
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Job: the APB-status control shows what an amplifier power board reports (in the board's
        /// own form): status, firmware, clip counter, mixer gain, and its power state on the button.
        /// </summary>
        [Fact]
        public void ApbStatusControl_ShowsTheBoardsDetails()
        {
            device = connect(new TelvotecMassNotificationNetworkDevice());
            // Every amplifier from 0 up to the default count gets APB details, and each one is
            // queried, so the whole list turns into APB entries. Only board 0 is given 0 in the
            // last argument.
            for (byte amplifier = 0; amplifier < TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT; amplifier++)
            {
                simulator.SetAmplifierDetails(new ApbDetailsType(amplifier, OperationalStatusType.ACTIVE, 3, 2, 1, 0, 0, -6, 0, 0, 0, 1, 1,
                    new ApbMixerGainsType(), 42, (byte)(amplifier == 0 ? 0 : 1)));
                device.QueryAmplifierDetails(amplifier);
            }
            // ToArray checks a snapshot of the list, which the unit's replies keep updating.
            TestWait.For(() => device.AmplifierDetailsList.ToArray().All(details => details is ApbDetailsType));
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (MassNotificationUserControlStatusApb status = new MassNotificationUserControlStatusApb { Dock = DockStyle.Fill, AmplifierNumber = 0 })
                {
                    form.Controls.Add(status);
                    form.Show();
                    // This control is bound through Device rather than MassNotifier.
                    status.Device = device;
                    device.QueryStatus();

                    Assert.True(UiThread.Poll(() => status.ClipCounter == "42"));
                    Assert.Equal("3.2.1.0", status.FwVersion);
                    Assert.Equal(OperationalStatusType.ACTIVE.ToString(), status.Status);
                    // With default-constructed mixer gains, the master gain reads "0".
                    Assert.Equal("0", status.MasterGain);
                    // Board 0 reports its power off: the button offers to power it on.
                    Assert.Equal("Power On", status.Controls.Find("buttonPower", true)[0].Text);
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Job: the APB-status control's diagnostics button asks the unit to test the control's
        /// own amplifier: amplifier 0 is the mask's lowest bit.
        /// </summary>
        [Fact]
        public void ApbStatusControl_RunsDiagnosticsOnItsOwnAmplifier()
        {
            // Recording starts before the unit connects so that no message the simulator receives
            // is missed; each message is kept as dash-separated hex.
            System.Collections.Generic.List<string> received = TestWait.RecordReceived(simulator);
            device = connect(new TelvotecMassNotificationNetworkDevice());
            // Only amplifier 0 is given APB details, and it is the one the control is bound to.
            simulator.SetAmplifierDetails(new ApbDetailsType(0, OperationalStatusType.ACTIVE, 3, 2, 1, 0, 0, -6, 0, 0, 0, 1, 1, new ApbMixerGainsType(), 42, 1));
            device.QueryAmplifierDetails(0);
            TestWait.For(() => device.AmplifierDetailsList[0] is ApbDetailsType);
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (MassNotificationUserControlStatusApb status = new MassNotificationUserControlStatusApb { Dock = DockStyle.Fill, AmplifierNumber = 0 })
                {
                    form.Controls.Add(status);
                    form.Show();
                    status.Device = device;
                    ((Button)status.Controls.Find("buttonRunDiagnostics", true)[0]).PerformClick();
                    form.Close();
                }
            });
            // The request caused by the click arrives asynchronously, after the UI run has ended,
            // so the test waits for a message starting 02-52.
            TestWait.For(() => TestWait.Copy(received).Any(message => message.StartsWith("02-52-")));
            // Only the prefix is checked: the 01 after 02-52-07-00 is the mask's lowest bit, set
            // for amplifier 0.
            Assert.StartsWith("02-52-07-00-01-00-", TestWait.Copy(received).First(message => message.StartsWith("02-52-")));
        }

        /// <summary>
        /// Job: the test control offers the driver self test and the sensor calibration while its
        /// I/O unit is connected and reports no module fault, and takes them away once the unit
        /// disconnects.
        /// </summary>
        [Fact]
        public void TestControl_EnablesItsTestsWhileTheUnitIsConnected()
        {
            // The I/O variant of the unit is kept local and disposed in finally, so the device
            // field stays null and Dispose skips it.
            TelvotecMassNotificationIoNetworkDevice ioDevice = new TelvotecMassNotificationIoNetworkDevice();
            ioDevice.Connect("127.0.0.1", port);
            try
            {
                // The control is built only once the unit is connected and has a first status.
                TestWait.For(() => !ioDevice.NotConnected && ioDevice.Status != null);
                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (MassNotificationUserControlTest test = new MassNotificationUserControlTest { Dock = DockStyle.Fill })
                    {
                        form.Controls.Add(test);
                        form.Show();
                        test.MassNotifier = ioDevice;
                        Control selfTest = test.Controls.Find("buttonRunDriverSelfTest", true)[0];
                        Control calibrate = test.Controls.Find("buttonCalibrateSensor", true)[0];

                        ioDevice.QueryStatus();
                        Assert.True(UiThread.Poll(() => selfTest.Enabled && calibrate.Enabled));

                        // Closing the unit's connection has to take both tests away again, which
                        // the poll waits for.
                        ioDevice.Close("test done");
                        Assert.True(UiThread.Poll(() => !selfTest.Enabled && !calibrate.Enabled));
                        form.Close();
                    }
                });
            }
            finally
            {
                ioDevice.Dispose();
            }
        }

        /// <summary>
        /// Job: the driver self test on a unit that never starts diagnostics ends, and tells the
        /// operator so, once the progress dialog has gone.
        /// </summary>
        [Fact]
        public void TestControl_SelfTestOnAUnitWithoutDiagnosticsReportsItUnsupported()
        {
            // As in the previous test, the I/O unit is local and disposed in finally.
            TelvotecMassNotificationIoNetworkDevice ioDevice = new TelvotecMassNotificationIoNetworkDevice();
            ioDevice.Connect("127.0.0.1", port);
            try
            {
                TestWait.For(() => !ioDevice.NotConnected && ioDevice.Status != null);
                // Both values are written inside the UI run and checked after it returns.
                string shown = null;
                bool returned = false;
                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (MassNotificationUserControlTest test = new MassNotificationUserControlTest { Dock = DockStyle.Fill })
                    using (Timer timer = new Timer { Interval = 50 })
                    {
                        form.Controls.Add(test);
                        form.Show();
                        test.MassNotifier = ioDevice;
                        Button selfTest = (Button)test.Controls.Find("buttonRunDriverSelfTest", true)[0];
                        ioDevice.QueryStatus();
                        Assert.True(UiThread.Poll(() => selfTest.Enabled));

                        timer.Tick += (sender, e) =>
                        {
                            global::CommonControls.Forms.MessageDialog message = Application.OpenForms.OfType<global::CommonControls.Forms.MessageDialog>().FirstOrDefault();
                            // Ticks that come before any MessageDialog is open do nothing.
                            if (message == null) return;
                            // The label's text is taken before the dialog is closed.
                            shown = message.Controls.Find("labelMessage", true)[0].Text;
                            message.Close();
                        };
                        timer.Start();
                        selfTest.PerformClick();
                        // Set only once the click has come back, so a click that never returns
                        // leaves it false and fails the test.
                        returned = true;
                        timer.Stop();
                        form.Close();
                    }
                });
                Assert.True(returned);
                // The operator is told that the unit does not support diagnostics.
                Assert.Equal("Diagnostics not supported.", shown);
            }
            finally
            {
                ioDevice.Dispose();
            }
        }
    }
}
