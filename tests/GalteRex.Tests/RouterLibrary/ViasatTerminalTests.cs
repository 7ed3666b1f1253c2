using System;
using System.Net;
using global::RouterLibrary.Devices;
using global::RouterLibrary.Protocol.Viasat;
using Stubs.RouterLibrary;
using Xunit;

namespace GalteRex.Tests.RouterLibrary
{
    public class ViasatTerminalTests
    {
        private static bool until(Func<bool> condition, int timeoutMs = 8000)
        {
            return IoDeviceLibrary.TestWait.Until(condition, timeoutMs);
        }

        private static ViasatTerminalNetworkDevice connect(ViasatTerminalSimulator terminal)
        {
            ViasatTerminalNetworkDevice device = new ViasatTerminalNetworkDevice();
            device.RemoteIpAddress = "127.0.0.1";
            device.RemotePort = terminal.Port;
            device.Connect();
            return device;
        }

        /// <summary>
        /// Job: a satellite terminal's status and configuration: after unlocking it, the device
        /// reads identification, PDP address, version and Wi-Fi configuration (which completes
        /// startup), then the status: registration, signal, temperature and transmit state.
        /// </summary>
        [Fact]
        public void Terminal_UnlocksAndReadsStatusAndConfiguration()
        {
            using (ViasatTerminalSimulator terminal = new ViasatTerminalSimulator())
            using (ViasatTerminalNetworkDevice device = connect(terminal))
            {
                Assert.True(until(() => device.StartupComplete && device.Temperature != 0 && device.TerminalStatistics.ToString() != string.Empty));
                Assert.False(terminal.Locked);
                Assert.True(device.FacilityLock);
                Assert.Equal("Viasat", device.ManufacturerIdentification);
                Assert.Equal("VS0012345", device.SerialNumber);
                Assert.Equal(IPAddress.Parse("10.20.30.40"), device.PdpAddress);
                Assert.Equal("3.7.1", device.DeviceVersion);
                Assert.Equal("1.4", device.AtCommandInterfaceVersion);
                Assert.Equal(new WifiConfigurationType("_VWIFI: terminal,on"), device.WiFiConfiguration);
                Assert.Equal(NetworkRegistrationStateType.Online, device.NetworkRegistrationState);
                Assert.Equal(27, device.ReceiveSignalQuality);
                Assert.Equal("beam12", device.RxBeamConfiguration);
                Assert.Equal(21.0, device.ReceivedSignalStrength);
                Assert.Equal(41, device.Temperature);
                Assert.False(device.TerminalTransmitInhibited);
                Assert.Equal(11.5, device.TerminalStatistics.Esn0);
                Assert.Equal(LoginStateType.Online, device.TerminalStatistics.LoginState);
                Assert.True(device.TerminalStatistics.GpsLock);
                Assert.Equal(-120, device.TerminalStatistics.ForwardLinkFrequencyOffset);
            }
        }

        /// <summary>
        /// Status replies drive the alarms: temperature state 1 means over temperature (the last
        /// temperature stays), a transmit state other than Normal means transmission is inhibited.
        /// </summary>
        [Fact]
        public void Terminal_ReportsOverTemperatureAndInhibitedTransmit()
        {
            using (ViasatTerminalSimulator terminal = new ViasatTerminalSimulator { Temperature = 1, TransmitInhibited = true })
            using (ViasatTerminalNetworkDevice device = connect(terminal))
            {
                Assert.True(until(() => device.StartupComplete && device.OverTemperature && device.TerminalTransmitInhibited));
                Assert.Equal(0, device.Temperature);
            }
        }

        /// <summary>
        /// Blocking the Wi-Fi radio and rebooting go to the terminal; the reboot's answer marks a
        /// reset in progress.
        /// </summary>
        [Fact]
        public void Terminal_DisablesWifiAndReboots()
        {
            using (ViasatTerminalSimulator terminal = new ViasatTerminalSimulator())
            using (ViasatTerminalNetworkDevice device = connect(terminal))
            {
                Assert.True(until(() => device.StartupComplete));

                device.DisableWifiInterface();
                Assert.True(until(() => terminal.WifiBlocked));

                device.Reboot();
                Assert.True(until(() => terminal.Reboots == 1 && device.DeviceResetInProgress));
            }
        }
    }
}
