/*
 * Grid dialog that lists each StatusFlagsValueType flag and shows whether the unit's status holds
 * it.
 */
using System.Diagnostics;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the unit's status flags: one row a flag, with its state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogStatusFlags : MassNotificationDialogGrid
    {
        private const string className = "MassNotificationDialogStatusFlags";

        public MassNotificationDialogStatusFlags()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogStatusFlags");

            // The grid is built before rows are added, and rows follow Enum.GetValues order, the
            // same order ShowFlags uses to match rows to flags.
            InitializeGrid(className, "dataGridViewStatusFlags", 230);

            AddFlagRows(typeof(StatusFlagsValueType));
        }

        protected override void HandleDevicePropertyChanged()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged();

            // Without a connection or status data, the rows keep their last shown states.
            if (!MassNotifierConnected || MassNotifier.Status == null || MassNotifier.Status.StatusFlags == null)
            {
                return;
            }
            ShowFlags(MassNotifier.Status.StatusFlags.StatusFlags);
        }
    }
}
