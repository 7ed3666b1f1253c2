using System;
using System.Collections.Generic;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The device manager base: the device list's order and selection rules.
    /// </summary>
    public class ServersDeviceManagerTests : IDisposable
    {
        private readonly DeviceManager manager = new DeviceManager();

        public void Dispose()
        {
            manager.Dispose();
        }

        private static SnmpTrapDevice device(string name, string address)
        {
            SnmpTrapDevice trapDevice = new SnmpTrapDevice(address, 162, NetworkProtocolType.UDP);
            trapDevice.DeviceName = name;
            return trapDevice;
        }

        private List<string> names()
        {
            List<string> list = new List<string>();
            foreach (ICommunicationsDevice d in manager.DeviceList) list.Add(d.DeviceName);
            return list;
        }

        [Fact]
        public void SelectionFollowsTheSelectedDeviceWhenTheListChanges()
        {
            manager.AddDevice(device("a", "127.0.0.1"));
            manager.AddDevice(device("b", "127.0.0.2"));
            manager.AddDevice(device("c", "127.0.0.3"));
            manager.AddDevice(device("d", "127.0.0.4"));
            Assert.Equal(0, manager.SelectedDeviceIndex);

            manager.SelectedDeviceIndex = 2;
            manager.MoveDeviceDown(2);
            Assert.Equal(new[] { "a", "c", "b", "d" }, names());
            Assert.Equal("c", manager.SelectedDevice.DeviceName);

            // Positions are removed highest first, so each names the device it named before.
            manager.RemoveDevice(new List<int> { 0, 2 });
            Assert.Equal(new[] { "c", "d" }, names());
            Assert.Equal("c", manager.SelectedDevice.DeviceName);

            manager.MoveDeviceUp(1);
            Assert.Equal(new[] { "c", "d" }, names());
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.SelectedDeviceIndex = 2);
            Assert.Throws<NotSupportedException>(() => manager.AddDevice((global::CommonLibrary.Protocol.IDiscoveryResponse)null));
        }
    }
}
