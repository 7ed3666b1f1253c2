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
                    device.RefreshFtdiDevices();

                    Assert.Single(device.FtdiI2cDeviceList);
                    Assert.True(device.IsOpen);
                    Assert.Equal("FT0001", device.SelectedDevice.SerialNumber);
                    device.PerformLoopbackTest();
                }
            }
            finally
            {
                FtdiDriverStandIn.Devices.Clear();
            }
        }
    }
}
