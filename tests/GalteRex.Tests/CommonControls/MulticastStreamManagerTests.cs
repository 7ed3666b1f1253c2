using System.Collections.Generic;
using System.Windows.Forms;
using global::CommonControls.UserControls.DeviceManagers;
using global::CommonLibrary.BaseTypes;
using Xunit;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// The multicast stream manager control on a routing scheme manager's multicaster: new
    /// endpoints get the defaults and a free group address; wrong addresses and ports are told.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MulticastStreamManagerTests
    {
        private sealed class Manager : MulticastStreamManagerUserControl
        {
            public readonly List<string> Errors = new List<string>();

            public int Add() { return AddMulticastEndPoint(); }
            public MulticastEndPoint Get(int index) { return GetMulticastEndPoint(index); }
            public bool ValidAddress(string value) { return IsMulticastIpAddressValid(value); }
            public bool ValidPort(string value) { return IsMulticastPortValid(value); }

            /// <summary>
            /// Records the message instead of showing a box and returns OK, so validation never
            /// blocks the test.
            /// </summary>
            public override DialogResult ShowMessageDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Errors.Add(text);
                return DialogResult.OK;
            }
        }

        [Fact]
        public void NewEndPointsGetDefaultsAndAFreeAddress()
        {
            UiThread.Run(() =>
            {
                using (MemoryRouting routing = new MemoryRouting())
                using (Manager manager = new Manager())
                {
                    manager.DeviceManager = routing;
                    manager.Add();
                    manager.Add();
                    manager.Add();
                    Assert.Equal(3, manager.MulticastEndPointCount);

                    Assert.True(manager.Get(0).Enabled);
                    Assert.False(manager.Get(1).Enabled);
                    Assert.Equal("229.1.1.1", manager.Get(0).AddressString);
                    Assert.Equal("229.1.1.2", manager.Get(1).AddressString);
                    // The group address rises by one in its last part for each endpoint added.
                    Assert.Equal("229.1.1.3", manager.Get(2).AddressString);
                    Assert.Equal("Multicast Group 3", manager.Get(2).GroupName);
                    Assert.Equal(3030, manager.Get(2).Port);

                    Assert.True(manager.ValidAddress("229.1.1.9"));
                    // Both a three-part address and a part above 255 are rejected.
                    Assert.False(manager.ValidAddress("229.1.1"));
                    Assert.False(manager.ValidAddress("229.1.1.256"));
                    // Port 0 is accepted and 65536 is rejected.
                    Assert.True(manager.ValidPort("0"));
                    Assert.False(manager.ValidPort("65536"));
                    // Three messages, one for each rejected value (two addresses, one port); the
                    // accepted values gave none.
                    Assert.Equal(3, manager.Errors.Count);
                }
            });
        }
    }
}
