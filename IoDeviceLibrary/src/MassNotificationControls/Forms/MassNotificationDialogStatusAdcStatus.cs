/*
 * Grid dialog whose rows are the public string properties declared on AdcStatusType, read by
 * reflection. Each unit property change, and each set of AmplifierNumber, copies that amplifier's
 * AdcStatus values into the rows.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the ADC readings of one amplifier (AmplifierNumber): one row a reading.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogStatusAdcStatus : MassNotificationDialogGrid
    {
        private const string className = "MassNotificationDialogStatusAdcStatus";

        /// <summary>
        /// Kept in step with the grid: reading i fills row i, because both are built in the same
        /// loop.
        /// </summary>
        private readonly List<PropertyInfo> readings = new List<PropertyInfo>();
        private int amplifierNumber;

        /// <summary>
        /// The amplifier whose readings the dialog shows (zero based).
        /// </summary>
        public int AmplifierNumber
        {
            get { return amplifierNumber; }
            set
            {
                amplifierNumber = value;
                // Refreshes at once, so a new amplifier shows without waiting for the unit's next
                // change.
                HandleDevicePropertyChanged();
            }
        }

        public MassNotificationDialogStatusAdcStatus()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogStatusAdcStatus");

            InitializeGrid(className, "dataGridViewAdcStatus", 262);

            foreach (PropertyInfo reading in typeof(AdcStatusType).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Properties of any other type get no row.
                if (reading.PropertyType == typeof(string))
                {
                    readings.Add(reading);
                    AddRow(reading.Name);
                }
            }
        }

        protected override void HandleDevicePropertyChanged()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged();

            // An index past the end of the list leaves the rows as they were; e.g. with two
            // amplifiers, AmplifierNumber 2 shows nothing new.
            if (!MassNotifierConnected || amplifierNumber >= MassNotifier.AmplifierDetailsList.Count)
            {
                return;
            }
            // An entry of another type becomes null here and is skipped, like missing ADC data.
            AmplifierDetailsType amplifierDetails = MassNotifier.AmplifierDetailsList[amplifierNumber] as AmplifierDetailsType;
            if (amplifierDetails == null || amplifierDetails.AdcStatus == null)
            {
                return;
            }
            for (int row = 0; row < readings.Count; row++)
            {
                SetRowValue(row, readings[row].GetValue(amplifierDetails.AdcStatus, null));
            }
        }
    }
}
