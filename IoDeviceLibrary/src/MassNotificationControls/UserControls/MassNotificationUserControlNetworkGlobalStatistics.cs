using System.Net.NetworkInformation;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Shows the IP statistics a network mass notification unit reports for itself, one row a
    /// statistic.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlNetworkGlobalStatistics : MassNotificationUserControlNetworkStatistics
    {
        private const string className = "MassNotificationUserControlNetworkGlobalStatistics";

        public MassNotificationUserControlNetworkGlobalStatistics()
            : base(className, typeof(IPGlobalStatistics))
        {
        }

        protected override object GetStatistics(ITelvotecMassNotificationNetworkDevice device)
        {
            return device.NetworkGlobalStatistics;
        }
    }
}
