using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using global::RouterLibrary.Devices;
using global::RouterLibrary.Protocol.MikroTik;
using Stubs.RouterLibrary;
using Xunit;

namespace GalteRex.Tests.RouterLibrary
{
    public class MikroTikRouterDeviceTests
    {
        /// <summary>
        /// The router logs in from StartupQuery, which refuses while NotConnected; the base sets
        /// Connected only after OpenConnection (and with it StartupQuery) returns. Requested in
        /// lanes/REQUESTS.txt; with that change these tests pass (checked in a scratch copy).
        /// </summary>

        /// <summary>
        /// The discovery request goes to the broadcast address; here it goes to the stand-in on
        /// 127.0.0.1 instead, so no other address is contacted. Receiving and reading the reply is
        /// the discovery's own.
        /// </summary>
        private class LoopbackDiscovery : MikroTikDeviceDiscovery
        {
            public int RouterPort;
            public bool EchoProbe;

            protected override void SendDiscoveryCommand(Socket discoverySocket)
            {
                discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, new IPEndPoint(IPAddress.Loopback, RouterPort));
                // a broadcast probe also arrives back on the sending socket
                if (EchoProbe)
                    discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)discoverySocket.LocalEndPoint).Port));
            }
        }

        private static int freeUdpPort()
        {
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)client.Client.LocalEndPoint).Port;
            }
        }

        private static bool until(Func<bool> condition, int timeoutMs = 8000)
        {
            return IoDeviceLibrary.TestWait.Until(condition, timeoutMs);
        }

        private static MikroTikRouterDevice connect(MikroTikRouterSimulator router, string password)
        {
            MikroTikRouterDevice device = new MikroTikRouterDevice();
            device.MikroTikLoginUsername = "admin";
            device.MikroTikLoginPassword = password;
            device.Connect("127.0.0.1", router.ApiPort);
            return device;
        }

        /// <summary>
        /// Job: find a MikroTik router: its MNDP reply becomes a discovery response with address,
        /// MAC, identity and RouterOS version, from which the program creates the router device.
        /// </summary>
        [Fact]
        public void Discovery_FindsRouter()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            using (LoopbackDiscovery discovery = new LoopbackDiscovery { RouterPort = router.DiscoveryPort, MikroTikDiscoveryEnabled = true, MikroTikDiscoveryPort = freeUdpPort() })
            {
                ManualResetEventSlim done = new ManualResetEventSlim();
                discovery.DiscoveryCompleted += (sender, e) => done.Set();
                discovery.StartDiscovery();
                Assert.True(done.Wait(15000));

                MikroTikDiscoveryResponse response = discovery.DiscoveryResponseList.OfType<MikroTikDiscoveryResponse>().Single();
                Assert.Equal("127.0.0.1", response.IpAddress);
                Assert.Equal("4C:5E:0C:11:22:33", response.MacAddress);
                Assert.Equal("MikroTik-Lab", response.DeviceName);
                Assert.Equal("5.9", response.RouterOsVersion);
                Assert.Equal("RB750", response.RouterBoardVersion);

                using (MikroTikRouterDevice device = new MikroTikRouterDevice(response))
                {
                    Assert.Equal("127.0.0.1", device.RemoteIpAddress);
                    Assert.Equal(8728, device.RemotePort);
                    Assert.Equal("4C:5E:0C:11:22:33", device.MacAddress);
                }
            }
        }

        /// <summary>
        /// Job: log in (challenge-response) and read the router's status: identity, MAC, address
        /// configuration, gateway, power script state and RouterOS version.
        /// </summary>
        [Fact]
        public void Router_LogsInAndReadsStatus()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator { Password = "secret" })
            using (MikroTikRouterDevice device = connect(router, "secret"))
            {
                Assert.True(until(() => device.StartupComplete && device.SystemResourcePrintFields != null && device.StaticIpGatewayId != string.Empty));
                Assert.True(device.LoggedIn);
                Assert.Equal("MikroTik-Lab", device.DeviceName);
                Assert.Equal("4C:5E:0C:11:22:33", device.MacAddress);
                Assert.Equal(global::CommonLibrary.Devices.AddressConfigurationType.Static, device.DhcpConfiguration);
                Assert.Equal("255.0.0.0", device.SubnetMask);
                Assert.Equal("127.0.0.254", device.IpGatewayAddress);
                Assert.True(device.IsAcUnit);
                Assert.True(device.PowerState);
                Assert.Equal(5.9f, device.Version);
                Assert.Equal("5.9", device.DeviceVersion);
            }
        }

        /// <summary>
        /// A wrong password is refused by the router; the device tries the login again and gives up
        /// after the fourth failure, never reaching startup.
        /// </summary>
        [Fact]
        public void Router_WrongPassword_NeverLogsIn()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator { Password = "secret" })
            using (MikroTikRouterDevice device = connect(router, "wrong"))
            {
                Assert.True(until(() => IoDeviceLibrary.TestWait.Copy(router.Sentences).Count(s => s.StartsWith("/login =name=")) >= 4));
                Thread.Sleep(300);
                Assert.False(router.LoggedIn);
                Assert.False(device.LoggedIn);
                Assert.False(device.StartupComplete);
            }
        }

        /// <summary>
        /// Job: load a backup file: the router's file list is searched for the newest of the
        /// configured backup names, and that file is loaded (the router then reboots).
        /// </summary>
        [Fact]
        public void Router_RestoresFactoryDefaultsFromBackupFile()
        {
            global::RouterLibrary.DataManager.Instance.SettingDefaultDcBackupFiles = new StringCollection { "MikroTik-v5.8.backup", "MikroTik-v5.9.backup" };
            global::RouterLibrary.DataManager.Instance.SettingDefaultAcBackupFiles = new StringCollection { "MikroTik-v5.8.backup", "MikroTik-v5.9.backup" };
            try
            {
                using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
                using (MikroTikRouterDevice device = connect(router, string.Empty))
                {
                    Assert.True(until(() => device.StartupComplete));

                    device.RestoreFactoryDefaults();

                    Assert.True(until(() => router.LoadedBackup != null));
                    Assert.Equal("MikroTik-v5.9.backup", router.LoadedBackup);
                    Assert.Equal("MikroTik-v5.9.backup", device.FactoryDefaultsFileName);
                    Assert.True(device.DeviceResetInProgress);
                }
            }
            finally
            {
                global::RouterLibrary.DataManager.Instance.SettingDefaultDcBackupFiles = new StringCollection();
                global::RouterLibrary.DataManager.Instance.SettingDefaultAcBackupFiles = new StringCollection();
            }
        }

        /// <summary>
        /// Without a listed backup file on the router, the restore refuses with the names it looked
        /// for and loads nothing.
        /// </summary>
        [Fact]
        public void Router_RestoreWithoutBackupFile_Throws()
        {
            global::RouterLibrary.DataManager.Instance.SettingDefaultAcBackupFiles = new StringCollection { "MikroTik-v4.6.backup" };
            try
            {
                using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
                using (MikroTikRouterDevice device = connect(router, string.Empty))
                {
                    Assert.True(until(() => device.StartupComplete && device.IsAcUnit));

                    FileNotFoundException ex = Assert.Throws<FileNotFoundException>(() => device.RestoreFactoryDefaults());
                    Assert.Contains("MikroTik-v4.6.backup", ex.Message);
                    Assert.Null(router.LoadedBackup);
                }
            }
            finally
            {
                global::RouterLibrary.DataManager.Instance.SettingDefaultAcBackupFiles = new StringCollection();
            }
        }

        /// <summary>
        /// Switching the power of an AC unit runs the router's power script and sets the power
        /// variable; the state read back turns the device's PowerState.
        /// </summary>
        [Fact]
        public void Router_SwitchesPowerThroughScript()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            using (MikroTikRouterDevice device = connect(router, string.Empty))
            {
                Assert.True(until(() => device.StartupComplete && device.IsAcUnit && device.PowerState));

                device.PowerState = false;

                Assert.True(until(() => !device.PowerState));
                Assert.Equal("is_off", router.Menu("/system/script/environment")[0]["value"]);
                Assert.Contains(IoDeviceLibrary.TestWait.Copy(router.Sentences), s => s == "/system/script/run =number=power_off");
            }
        }
            /// <summary>
        /// With a discovery port other than the default, the device's own probe that comes back on
        /// its socket is an echo, not a router's reply.
        /// </summary>
        [Fact]
        public void Discovery_ConfiguredPort_IgnoresOwnProbe()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            using (LoopbackDiscovery discovery = new LoopbackDiscovery { RouterPort = router.DiscoveryPort, EchoProbe = true, MikroTikDiscoveryEnabled = true, MikroTikDiscoveryPort = freeUdpPort() })
            {
                ManualResetEventSlim done = new ManualResetEventSlim();
                discovery.DiscoveryCompleted += (sender, e) => done.Set();
                discovery.StartDiscovery();
                Assert.True(done.Wait(15000));

                MikroTikDiscoveryResponse response = discovery.DiscoveryResponseList.OfType<MikroTikDiscoveryResponse>().Single();
                Assert.Equal("4C:5E:0C:11:22:33", response.MacAddress);
            }
        }

        /// <summary>
        /// Setting the gateway of a connected router in static mode changes the router's route.
        /// </summary>
        [Fact]
        public void Router_SetsStaticGatewayOnRouter()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            using (MikroTikRouterDevice device = connect(router, string.Empty))
            {
                Assert.True(until(() => device.StartupComplete && device.StaticIpGatewayId != string.Empty));
                Assert.Equal(global::CommonLibrary.Devices.AddressConfigurationType.Static, device.DhcpConfiguration);

                device.IpGatewayAddress = "127.0.0.253";

                Assert.True(until(() => router.Menu("/ip/route")[0]["gateway"] == "127.0.0.253"));
            }
        }

        /// <summary>
        /// The PC's clock is sent in the router's own date form whatever the PC's culture.
        /// </summary>
        [Fact]
        public void Router_SetsClockInRouterDateFormOnAnyCulture()
        {
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            global::RouterLibrary.DataManager.Instance.SettingUsePcTime = true;
            try
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
                using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
                {
                    router.Menu("/system/clock")[0]["date"] = "jan/01/2000";
                    using (MikroTikRouterDevice device = connect(router, string.Empty))
                    {
                        Assert.True(until(() => IoDeviceLibrary.TestWait.Copy(router.Sentences).Any(s => s.Contains("=date="))));
                        string date = DateTimeOffset.Now.ToString("MMM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        Assert.Contains(IoDeviceLibrary.TestWait.Copy(router.Sentences), s => s.Contains("=date=" + date));
                    }
                }
            }
            finally
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
                Thread.CurrentThread.CurrentCulture = culture;
                global::RouterLibrary.DataManager.Instance.SettingUsePcTime = false;
            }
        }

        /// <summary>
        /// A comment holding '=' does not stop the reading of the record's other fields.
        /// </summary>
        [Fact]
        public void Router_ReadsRecordsWithEqualsInComment()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            {
                foreach (string menu in new[] { "/ip/address", "/interface/ethernet", "/interface" })
                {
                    List<Dictionary<string, string>> records = router.Menu(menu);
                    for (int i = 0; i < records.Count; i++)
                    {
                        Dictionary<string, string> record = new Dictionary<string, string> { { "comment", "uplink=wan" } };
                        foreach (KeyValuePair<string, string> field in records[i])
                            record[field.Key] = field.Value;
                        records[i] = record;
                    }
                }
                using (MikroTikRouterDevice device = connect(router, string.Empty))
                {
                    Assert.True(until(() => device.StartupComplete && device.SubnetMask == "255.0.0.0"));
                    Assert.Equal("4C:5E:0C:11:22:33", device.MacAddress);
                }
            }
        }

        /// <summary>
        /// A western zone's offset read as negative seconds or as a negative hh:mm with minutes.
        /// </summary>
        [Fact]
        public void ClockPrint_ReadsNegativeOffsets()
        {
            SystemClockPrintFieldsType seconds = new SystemClockPrintFieldsType(new List<string> { "!re", "=time=17:09:11", "=date=feb/07/2013", "=gmt-offset=-18000", "!done" }, 0, 5);
            Assert.Equal(TimeSpan.FromHours(-5), seconds.OffsetTimeSpan);
            Assert.Equal(new DateTimeOffset(2013, 2, 7, 17, 9, 11, TimeSpan.FromHours(-5)), seconds.DateTimeOffset);

            SystemClockPrintFieldsType hours = new SystemClockPrintFieldsType(new List<string> { "!re", "=time=17:09:11", "=date=feb/07/2013", "=gmt-offset=-03:30", "!done" }, 0, 5);
            Assert.Equal(new TimeSpan(-3, -30, 0), hours.OffsetTimeSpan);
        }

        /// <summary>
        /// The GPS monitor's position and speed in the form the device reports them.
        /// </summary>
        [Fact]
        public void GpsMonitor_ReadsPositionAndSpeed()
        {
            SystemGpsMonitorFieldsType fields = new SystemGpsMonitorFieldsType(new List<string> { "!re", "=latitude=N 47 42 41", "=longitude=W 122 20 0", "=speed=12.5kph", "!done" }, 0, 5);
            Assert.Equal(47.7114, fields.Latitude, 4);
            Assert.Equal(-122.3333, fields.Longitude, 4);
            Assert.Equal(12.5, fields.Speed, 4);
        }

        /// <summary>
        /// GPS settings whose init string holds '=' are read to the end.
        /// </summary>
        [Fact]
        public void GpsPrint_ReadsInitStringWithEquals()
        {
            SystemGpsPrintFieldsType fields = new SystemGpsPrintFieldsType(new List<string> { "!re", "=enabled=true", "=init-string=$PMOTG,RMC=1", "=set-system-time=true", "!done" }, 0, 5);
            Assert.Equal("$PMOTG,RMC=1", fields.InitString);
            Assert.True(fields.SetSystemTime);
        }

        /// <summary>
        /// An LTE session uptime under an hour, and one with days, as the router gives them.
        /// </summary>
        [Fact]
        public void LteInfo_ReadsSessionUptime()
        {
            LteInterfaceInfoFieldsType minutes = new LteInterfaceInfoFieldsType(new List<string> { "!re", "=session-uptime=5m30s", "!done" }, 0, 3);
            Assert.Equal(new TimeSpan(0, 5, 30), minutes.SessionUptime);

            LteInterfaceInfoFieldsType days = new LteInterfaceInfoFieldsType(new List<string> { "!re", "=session-uptime=1d2h3m4s", "!done" }, 0, 3);
            Assert.Equal(new TimeSpan(1, 2, 3, 4), days.SessionUptime);
        }
    }
}
