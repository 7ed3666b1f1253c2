/*
 * Dialog that fills its main panel with the detailed status user control. When that control raises
 * ShowFormDioFlags, it opens a second, owned dialog with the unit's DIO flags.
 */
using System.Diagnostics;
using System.Windows.Forms;
using MassNotificationControls.UserControls;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the unit's detailed status (the detailed status control, which the
    /// dialog hands its unit on).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogDetailedStatus : MassNotificationDialog
    {
        private const string className = "MassNotificationDialogDetailedStatus";

        private MassNotificationUserControlDetailedStatus massNotificationUserControlDetailedStatus;
        /// <summary>
        /// The one DIO dialog opened from here; it is replaced only once it has been closed and
        /// disposed.
        /// </summary>
        private MassNotificationDialogDetailedStatusDio formDioFlags;

        public MassNotificationDialogDetailedStatus()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogDetailedStatus");

            InitializeComponent();
        }

        /// <summary>
        /// Layout is suspended while the control is docked, wired and sized, then resumed with
        /// false so no immediate layout pass is forced.
        /// </summary>
        private void InitializeComponent()
        {
            this.massNotificationUserControlDetailedStatus = new MassNotificationUserControlDetailedStatus();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.massNotificationUserControlDetailedStatus.Dock = DockStyle.Fill;
            this.massNotificationUserControlDetailedStatus.Name = "massNotificationUserControlDetailedStatus";
            this.massNotificationUserControlDetailedStatus.ShowFormDioFlags += new System.EventHandler(massNotificationUserControlDetailedStatus_ShowFormDioFlags);
            this.PanelMain.Controls.Add(this.massNotificationUserControlDetailedStatus);
            this.ClientSize = new System.Drawing.Size(424, 275);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.Instance.DetailedStatus;
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The DIO row was clicked: shows the unit's DIO flags in their own non-modal dialog, one
        /// at a time.
        /// </summary>
        private void massNotificationUserControlDetailedStatus_ShowFormDioFlags(object sender, System.EventArgs e)
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::massNotificationUserControlDetailedStatus_ShowFormDioFlags");

            if (formDioFlags == null || formDioFlags.IsDisposed)
            {
                formDioFlags = new MassNotificationDialogDetailedStatusDio();
                // The DIO dialog gets the unit this dialog has at the moment it is opened.
                formDioFlags.MassNotifier = MassNotifier;
                // Shown with this dialog as owner, so it stays above it and closes with it.
                formDioFlags.Show(this);
            }
            else
            {
                formDioFlags.BringToFront();
            }
        }
    }
}
