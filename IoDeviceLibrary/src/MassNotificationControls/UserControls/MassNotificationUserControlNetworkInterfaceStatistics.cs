using System.ComponentModel;
using System.Net.NetworkInformation;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Shows the statistics a network mass notification unit reports for one of its network
    /// interfaces (NicIndex), one row a statistic.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlNetworkInterfaceStatistics : MassNotificationUserControlNetworkStatistics
    {
        private const string className = "MassNotificationUserControlNetworkInterfaceStatistics";

        /// <summary>
        /// The unit's interface this control shows (zero based).
        /// </summary>
        [DefaultValue(0), Category("Values")]
        public int NicIndex { get; set; }

        public MassNotificationUserControlNetworkInterfaceStatistics()
            : base(className, typeof(IPv4InterfaceStatistics))
        {
        }

        protected override object GetStatistics(ITelvotecMassNotificationNetworkDevice device)
        {
            if (device.NetworkInterfaceStatistics == null || NicIndex >= device.NetworkInterfaceStatistics.Count || device.NetworkInterfaceStatistics[NicIndex] == null)
            {
                return null;
            }
            return device.NetworkInterfaceStatistics[NicIndex];
        }
    }
}
