using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// CPU status of a TELVOTEC unit as reported by the GetCpuDetailedStatus response: package and
    /// core power, total load, bus speed and one temperature, load and clock frequency per CPU.
    /// </summary>
    [ComVisible(false)]
    public class CpuDetailedStatusType : ICpuDetailedStatus
    {
        private const string className = "CpuDetailedStatusType";

        public float CpuPackagePower { get; private set; }
        public float CpuCorePower { get; private set; }
        public float CpuTotalLoad { get; private set; }
        public float CpuBusSpeed { get; private set; }
        public byte CpuCount { get; private set; }
        public ReadOnlyCollection<float> Temperatures { get; private set; }
        public ReadOnlyCollection<float> Loads { get; private set; }
        public ReadOnlyCollection<float> ClockFrequencies { get; private set; }

        public CpuDetailedStatusType()
            : this(0, 0, 0, 0, 0, new List<float>(), new List<float>(), new List<float>())
        {
        }

        public CpuDetailedStatusType(float cpuPackagePower, float cpuCorePower, float cpuTotalLoad, float cpuBusSpeed, byte cpuCount,
                                     List<float> temperatures, List<float> loads, List<float> clockFrequencies)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + "::CpuDetailedStatusType");

            CpuPackagePower = cpuPackagePower;
            CpuCorePower = cpuCorePower;
            CpuTotalLoad = cpuTotalLoad;
            CpuBusSpeed = cpuBusSpeed;
            CpuCount = cpuCount;
            Temperatures = new List<float>(temperatures).AsReadOnly();
            Loads = new List<float>(loads).AsReadOnly();
            ClockFrequencies = new List<float>(clockFrequencies).AsReadOnly();
        }

        public CpuDetailedStatusType(ICpuDetailedStatus value)
            : this(value.CpuPackagePower, value.CpuCorePower, value.CpuTotalLoad, value.CpuBusSpeed, value.CpuCount,
                   new List<float>(value.Temperatures), new List<float>(value.Loads), new List<float>(value.ClockFrequencies))
        {
        }
    }
}
