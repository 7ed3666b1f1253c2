using PanTiltControls.UserControls;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The status control bound to the MOXA device shows what the stand-in head reports.
    /// </summary>
    [Collection("CommonControls UI")]
    public class PanTiltStatusControlTests
    {
        [Fact]
        public void StatusShowsSerialNumberVersionAndErrorState()
        {
            PanTiltControlHost.WithControl<PanTiltUserControlStatus>((standIn, device, status) =>
            {
                PanTiltControlHost.WaitFor(() => status.SerialNumber == "SIM00001");
                Assert.Equal("Rev_4.2C", status.Version);
                Assert.Equal(global::CommonControls.StringResourceManager.Instance.None, status.ErrorState);
            });
        }
    }
}
