using global::IoDeviceLibrary.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class FtdiI2cTests
    {
        [Fact]
        public void FtdiI2cOpensTheListedChipAndSynchronisesItsMpsse()
        {
            FtdiDriverStandIn.Devices.Add(new FtdiDriverStandIn.Node { Description = "FT2232H", SerialNumber = "FT0001", Type = (int)FtdiDeviceTypes.FT_DEVICE_2232H, LocId = 0x21 });
            try
            {
                using (var device = new FtdiI2c())
                {
                    // Enumeration alone leaves the single listed chip open; IsOpen is asserted
                    // right after it with no separate open call.
                    device.RefreshFtdiDevices();

                    Assert.Single(device.FtdiI2cDeviceList);
                    Assert.True(device.IsOpen);
                    Assert.Equal("FT0001", device.SelectedDevice.SerialNumber);
                    // The loopback test has no return value to check; the test passes as long as
                    // it throws nothing.
                    device.PerformLoopbackTest();
                }
            }
            finally
            {
                FtdiDriverStandIn.Devices.Clear();
            }
        }

        [Fact]
        public void FtdiI2cStartLeavesNoStrayRepliesBeforeARead()
        {
            FtdiDriverStandIn.Devices.Add(new FtdiDriverStandIn.Node { Description = "FT2232H", SerialNumber = "FT0001", Type = (int)FtdiDeviceTypes.FT_DEVICE_2232H, LocId = 0x21 });
            try
            {
                using (var device = new FtdiI2c())
                {
                    device.RefreshFtdiDevices();
                    // The loopback test runs before any I2C traffic, as it does in the first test.
                    device.PerformLoopbackTest();

                    // The chip answers the ACK and both data bytes with 0x00; a bad opcode in the
                    // start would queue 0xFA replies ahead of them.
                    device.I2C_SetStart();
                    Assert.Equal(new byte[] { 0x00, 0x00 }, device.I2C_Read2BytesWithAddr(0x48));
                    device.I2C_SetStop();
                }
            }
            finally
            {
                FtdiDriverStandIn.Devices.Clear();
            }
        }
    }
}
