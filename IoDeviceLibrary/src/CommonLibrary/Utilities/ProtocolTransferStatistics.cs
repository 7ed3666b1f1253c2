/*
 * Data transfer statistics that also carry a protocol (TCP or UDP); a new instance reports unknown
 * until Protocol is set.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.Utilities
{
    [ComVisible(false)]
    public class ProtocolTransferStatistics : DataTransferStatistics, IProtocolTransferStatistics
    {
        public enum ProtocolType
        {
            unknown,
            TCP,
            UDP
        }

        public ProtocolType Protocol { get; set; }
    }
}
