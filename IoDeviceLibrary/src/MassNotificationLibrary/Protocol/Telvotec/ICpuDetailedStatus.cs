/*
 * Read-only CPU readings: package power, core power, total load and bus speed as single values,
 * plus temperature, load and clock lists alongside a byte CPU count.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public interface ICpuDetailedStatus
    {
        #region Observable Properties

        float CpuPackagePower { get; }
        float CpuCorePower { get; }
        float CpuTotalLoad { get; }
        float CpuBusSpeed { get; }
        byte CpuCount { get; }
        ReadOnlyCollection<float> Temperatures { get; }
        ReadOnlyCollection<float> Loads { get; }
        ReadOnlyCollection<float> ClockFrequencies { get; }


        #endregion
    }
}
