/*
 * Runs MeanwellInverterSerialDevice over a TCP control port against MeanwellInverterStandIn. It
 * checks the status and configuration the device parses at startup, the power-off command and the
 * status re-poll that follows, and the 75 percent battery fault boundary. Two tests need no
 * connection: a detailed-status record's round trip through bytes, and parsing the configuration
 * under a decimal-comma culture.
 */
using System.Globalization;
using System.Threading;
using global::IoDeviceLibrary.Devices;
using global::IoDeviceLibrary.Protocol.Meanwell;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class MeanwellInverterDeviceTests
    {
        /// <summary>
        /// The program reaches the inverter through MeanwellInverterSerialDevice, whose serial port
        /// mono cannot open; here its port is swapped for a TCP control port to the stand-in on
        /// 127.0.0.1.
        /// </summary>
        private static MeanwellInverterSerialDevice connect(MeanwellInverterStandIn standIn)
        {
            var device = new MeanwellInverterSerialDevice();
            device.InterfacePort = TestWait.TcpPortTo(standIn.Port);
            device.Connect();
            return device;
        }

        [Fact]
        public void MeanwellInverterReadsStatusAndConfigurationAndSwitchesPowerOff()
        {
            using (var standIn = new MeanwellInverterStandIn())
            using (var device = connect(standIn))
            {
                // Startup asks Q (status) and I (configuration); the I answer completes startup.
                Assert.True(TestWait.Until(() => device.StartupComplete && device.BatteryVoltage > 0));
                // These are the values parsed from MeanwellInverterStandIn's default answers,
                // compared to two decimals for battery voltage and one for utility voltage.
                Assert.Equal(13.2, device.BatteryVoltage, 2);
                Assert.Equal(87u, device.BatteryPercentFull);
                Assert.Equal(118.5, device.UtilityVoltage, 1);
                Assert.Equal(MeanwellModelType.TN_3000_112, device.MeanwellInverterConfiguration.MeanwellModel);
                Assert.Equal(14.3, device.MeanwellInverterConfiguration.EqualizationVoltage, 2);
                Assert.False(device.Flags.PowerOff);
                Assert.False(device.IsFaulted);

                // The C answer makes the device poll its status again, which reports power off.
                device.SetPower(false);
                Assert.True(TestWait.Until(() => device.Flags.PowerOff));
                Assert.Contains("C100000000000000", TestWait.Copy(standIn.Received));
                // IsFaulted and a zero OutputVoltage are checked only once Flags.PowerOff shows
                // that the re-polled status has arrived.
                Assert.True(device.IsFaulted);
                Assert.Equal(0.0, device.OutputVoltage);
            }
        }

        /// <summary>
        /// With utility power present and charging disabled, 74 percent is a fault and 75 is not,
        /// so the threshold is strictly below 75.
        /// </summary>
        [Theory]
        [InlineData(74u, true)]
        [InlineData(75u, false)]
        public void BatteryUnder75PercentOnUtilityPowerWithoutChargingIsAFault(uint percentFull, bool faulted)
        {
            using (var standIn = new MeanwellInverterStandIn { BatteryPercentFull = percentFull, UtilityCharging = false })
            using (var device = connect(standIn))
            {
                // Waiting for the configured percentage, not just StartupComplete, keeps the
                // asserts from reading the device before that status has arrived.
                Assert.True(TestWait.Until(() => device.StartupComplete && device.BatteryPercentFull == percentFull));
                Assert.True(device.Flags.UtilityPowerPresent);
                Assert.False(device.Flags.UtilityChargingEnabled);
                Assert.Equal(faulted, device.IsFaulted);
            }
        }

        [Fact]
        public void DetailedStatusBytesAreAsLongAsTheirDeclaredLengthAndReadBackWhole()
        {
            var status = new PowerModuleDetailedStatusType(global::CommonLibrary.Protocol.OperationalStatusType.ACTIVE, 0, 0, 13.2, 87, 120.0, 31.5, 118.0, 30.0, 60.0, 45, 13.5);
            byte[] bytes = status.ToArray();

            // Length, ToArray's byte count and the count FromArray reports as consumed must agree,
            // or a reader stepping through several records would misalign.
            Assert.Equal(status.Length, bytes.Length);
            var read = new PowerModuleDetailedStatusType();
            Assert.Equal(bytes.Length, read.FromArray(bytes, 0));
            Assert.Equal(status, read);
        }

        [Fact]
        public void ConfigurationReplyIsReadWithADotWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a decimal comma, so a culture-dependent parse of the configuration
                // would not give 14.3; the finally block restores the thread's culture for later
                // tests.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var configuration = new MeanwellInverterConfigurationType(MeanwellInverterConfigurationType.DEFAULT_TN_3000_112);
                Assert.Equal(14.3, configuration.EqualizationVoltage, 2);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
