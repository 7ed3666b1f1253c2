/*
 * Grid dialog that lists each DioAlertsValueType flag and shows whether the unit's DIO alerts hold
 * it.
 */
using System.Diagnostics;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the unit's digital I/O alerts: one row an alert, with its state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogDetailedStatusDio : MassNotificationDialogGrid
    {
        private const string className = "MassNotificationDialogDetailedStatusDio";

        public MassNotificationDialogDetailedStatusDio()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogDetailedStatusDio");

            // Must run before AddFlagRows, which adds rows to the grid this call creates.
            InitializeGrid(className, "dataGridViewDio", 230);

            AddFlagRows(typeof(DioAlertsValueType));
        }

        protected override void HandleDevicePropertyChanged()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged();

            // While the unit is disconnected or has no alert data, the rows keep their last
            // values. For example, with DioFlags holding bits 1 and 4, ShowFlags marks the rows
            // for flags 1 and 4 True and flag 2 False.
            if (!MassNotifierConnected || MassNotifier.StatusDetails == null || MassNotifier.StatusDetails.DioAlerts == null)
            {
                return;
            }
            ShowFlags(MassNotifier.StatusDetails.DioAlerts.DioFlags);
        }
    }
}
