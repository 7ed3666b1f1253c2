using global::IoDeviceLibrary.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class PowerDeviceTests
    {
        [Fact]
        public void TristarNetworkDeviceScalesBatteryVoltageFromItsRegisters()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new TristarNetworkDevice())
            {
                // Voltage scale 180.5 (whole part 180, fraction 0x8000), raw battery reading 2457.
                standIn.HoldingRegisters[0x0000] = 180;
                // The scale is the whole part plus fraction / 65536: 180 + 32768 / 65536 = 180.5.
                standIn.HoldingRegisters[0x0001] = 0x8000;
                // Battery voltage is scale × raw / 32768, so 180.5 × 2457 / 32768 ≈ 13.534.
                standIn.HoldingRegisters[0x0018] = 2457;
                device.StatusTimerInterval = 100;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.StartupComplete && device.BatteryVoltage > 0));
                Assert.Equal(180.5, device.VoltageScaling, 3);
                Assert.Equal(180.5 * 2457 / 32768, device.BatteryVoltage, 3);
            }
        }

        [Fact]
        public void TristarNetworkDeviceJoinsTheSolarChargeCounterWords()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new TristarNetworkDevice())
            {
                // Resettable solar charge 0x0034 (high word) 1, 0x0035 (low word) 2, in 0.1 Ah.
                standIn.HoldingRegisters[0x0034] = 1;
                // High word × 65536 plus low word gives 1 × 65536 + 2 = 65538 tenths of an
                // amp-hour, so 6553.8 Ah is expected.
                standIn.HoldingRegisters[0x0035] = 2;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.SolarArrayTotalCharge > 0));
                Assert.Equal(65538 * 0.1, device.SolarArrayTotalCharge, 3);
            }
        }

        [Fact]
        public void BatteryMonitorNetworkDeviceReadsTheMonitorsDataStream()
        {
            using (var standIn = new BatteryMonitorStandIn())
            using (var device = new BatteryMonitorNetworkDevice())
            {
                // The monitor never answers the wake-up byte sent at startup; a short reply
                // timeout lets its data stream through sooner.
                device.ResponseTimeoutTimerInterval = 200;
                // With no retries, the device gives up on the unanswered wake-up after a single
                // timeout.
                device.ResponseTimeoutRetries = 0;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.StartupComplete && device.Voltage > 0 && device.Power > 0));
                // The expected values come from BatteryMonitorStandIn's stream; Voltage and
                // FilteredVoltage are asserted apart, at 44.39 and 44.43, so the test fails if one
                // field is read into the other.
                Assert.Equal(44.39, device.Voltage, 2);
                Assert.Equal(44.43, device.FilteredVoltage, 2);
                Assert.Equal(92.2, device.Current, 1);
                Assert.Equal(96u, device.PercentFull);
            }
        }

        [Fact]
        public void BatteryDetailedStatusKeepsItsValuesThroughXmlAcrossCultures()
        {
            var status = new global::IoDeviceLibrary.Protocol.BatteryDetailedStatusType(
                global::CommonLibrary.Protocol.OperationalStatusType.ACTIVE, 0, 0, 24.1 / 3, 0.1 + 0.2, 120, 12.5, 80);
            var xml = new System.Text.StringBuilder();
            // The current culture is saved so the finally block can restore it whatever the
            // asserts do.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Written on a machine with a decimal comma, read on one with a decimal point.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                using (var writer = System.Xml.XmlWriter.Create(xml))
                {
                    writer.WriteStartElement(global::IoDeviceLibrary.Protocol.BatteryDetailedStatusType.XML_BatteryDetails);
                    status.WriteXml(writer);
                    writer.WriteEndElement();
                }
                // Reading under en-US after writing under de-DE makes the comparisons fail if
                // either side formats or parses with the current culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                var copy = new global::IoDeviceLibrary.Protocol.BatteryDetailedStatusType();
                copy.ReadXml(System.Xml.XmlReader.Create(new System.IO.StringReader(xml.ToString())));

                Assert.Equal(status.Voltage, copy.Voltage);
                Assert.Equal(status.BatteryCurrent, copy.BatteryCurrent);
                Assert.Equal(status.LastCharge, copy.LastCharge);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
