/*
 * Holds one unchangeable snapshot of CPU readings and reports which of them differ from another
 * snapshot. The constructors copy every list into a new read-only collection, so a caller that
 * later changes its own lists cannot change an instance once it is built. GetDifferences returns
 * this instance's own values, keyed by property name, for each field that differs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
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
        /// <summary>
        /// Prefix of the trace messages written by the constructor and by GetDifferences.
        /// </summary>
        private const string className = "CpuDetailedStatusType";

        public float CpuPackagePower { get; private set; }
        public float CpuCorePower { get; private set; }
        public float CpuTotalLoad { get; private set; }
        public float CpuBusSpeed { get; private set; }
        /// <summary>
        /// Nothing ties CpuCount to the lengths of the three lists; each is kept exactly as passed.
        /// </summary>
        public byte CpuCount { get; private set; }
        public ReadOnlyCollection<float> Temperatures { get; private set; }
        public ReadOnlyCollection<float> Loads { get; private set; }
        public ReadOnlyCollection<float> ClockFrequencies { get; private set; }

        /// <summary>
        /// Empty status: zero readings, a count of 0 and three empty lists.
        /// </summary>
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
            // Each list is copied before AsReadOnly, so the read-only view does not wrap the
            // caller's list; a null list makes the List constructor throw ArgumentNullException.
            Temperatures = new List<float>(temperatures).AsReadOnly();
            Loads = new List<float>(loads).AsReadOnly();
            ClockFrequencies = new List<float>(clockFrequencies).AsReadOnly();
        }

        /// <summary>
        /// Copies any ICpuDetailedStatus, such as a status decoded from a response; the collections
        /// are copied once here and again by the main constructor.
        /// </summary>
        public CpuDetailedStatusType(ICpuDetailedStatus value)
            : this(value.CpuPackagePower, value.CpuCorePower, value.CpuTotalLoad, value.CpuBusSpeed, value.CpuCount,
                   new List<float>(value.Temperatures), new List<float>(value.Loads), new List<float>(value.ClockFrequencies))
        {
        }

        /// <summary>
        /// Gets the differences between me and the value passed in (every field when it is null).
        /// </summary>
        /// <param name="data">The data to compare with.</param>
        /// <returns>A Hashtable of my values of the items that are different, keyed by property name.</returns>
        public Hashtable GetDifferences(CpuDetailedStatusType data)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + "::GetDifferences");

            Hashtable output = new Hashtable();
            // Floats are compared exactly, so 40.0 against 40.01 puts CpuPackagePower in the
            // table.
            if ((data == null) || (CpuPackagePower != data.CpuPackagePower))
                output.Add("CpuPackagePower", CpuPackagePower);
            if ((data == null) || (CpuCorePower != data.CpuCorePower))
                output.Add("CpuCorePower", CpuCorePower);
            if ((data == null) || (CpuTotalLoad != data.CpuTotalLoad))
                output.Add("CpuTotalLoad", CpuTotalLoad);
            if ((data == null) || (CpuBusSpeed != data.CpuBusSpeed))
                output.Add("CpuBusSpeed", CpuBusSpeed);
            if ((data == null) || (CpuCount != data.CpuCount))
                output.Add("CpuCount", CpuCount);
            // SequenceEqual needs the same length and the same values in the same order: [40, 41]
            // against [41, 40] counts as different, and so does [40] against [40, 40].
            if ((data == null) || !Temperatures.SequenceEqual(data.Temperatures))
                output.Add("Temperatures", new ArrayList(Temperatures));
            if ((data == null) || !Loads.SequenceEqual(data.Loads))
                output.Add("Loads", new ArrayList(Loads));
            if ((data == null) || !ClockFrequencies.SequenceEqual(data.ClockFrequencies))
                output.Add("ClockFrequencies", new ArrayList(ClockFrequencies));
            return output;
        }
    }
}
