/*
 * Hosts the tour user control in a Telvotec device dialog and keeps the dialog's screen position
 * between sessions. On load, a stored location is restored, and on close, the current location is
 * saved to the application settings. Before closing, if a device is attached and the tour control
 * reports a running tour, the user may be asked whether to stop it. That prompt depends on a
 * persisted setting, which the prompt itself can change.
 */
using CommonLibrary;
using MeldeVo.UserControls;
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MeldeVo.Forms
{
    [ComVisible(false)]
    public class TelvotecDeviceDialogTour : TelvotecDeviceDialog
    {
        #region Private Data Members

        // Class Name
        private const String className = "TelvotecDeviceDialogTour";

        /// <summary>
        /// Child control created in InitializeComponent; OnFormClosing asks it whether a tour is
        /// running and can tell it to stop.
        /// </summary>
        private TelvotecUserControlTour telvotecUserControlTour;

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors

        public TelvotecDeviceDialogTour()
        {
            String methodName = "::TelvotecDeviceDialogTour";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
        }

        #endregion

        #region Methods

        //Handle Form Closing
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            String methodName = "::OnFormClosing";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            Boolean showTourIsRunningWarningOnTourDialogClose = Properties.Settings.Default.SettingShowTourIsRunningWarningOnTourDialogClose;
            // TelvotecDevice is checked first so the tour control is only queried when a device is
            // attached.
            if (TelvotecDevice != null && telvotecUserControlTour.TourIsRunning && showTourIsRunningWarningOnTourDialogClose)
            {
                // Ask the user whether the tour should be stopped if a tour is running.
                String caption = "Tour Is Running";
                MessageBoxIcon icon = MessageBoxIcon.Question;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                String text = "A tour is currently running. Would you like to stop the tour?";
                DialogResult dialogResult = ShowMessageDialog(text, caption, buttons, icon, ref showTourIsRunningWarningOnTourDialogClose);
                // Only Yes stops the tour. With No, the tour keeps running, and the form still
                // closes because e.Cancel is never set here.
                if (dialogResult == DialogResult.Yes)
                {
                    telvotecUserControlTour.StopTour();
                }
                // Settings are written only when the flag actually changed, which avoids a save on
                // every close.
                if (Properties.Settings.Default.SettingShowTourIsRunningWarningOnTourDialogClose != showTourIsRunningWarningOnTourDialogClose)
                {
                    Properties.Settings.Default.SettingShowTourIsRunningWarningOnTourDialogClose = showTourIsRunningWarningOnTourDialogClose;
                    Properties.Settings.Default.Save();
                }
            }

            // Runs after the prompt on every path, so closing is never blocked by this override.
            base.OnFormClosing(e);
        }

        //Handle Form Closed
        protected override void OnClosed(EventArgs e)
        {
            String methodName = "::OnClosed";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The base handler runs first; the location is read and saved afterwards.
            base.OnClosed(e);

            // Save the dialog location for next time.
            Point location = this.Location;
            // Any position with X or Y at zero or below is replaced by a centred location. For
            // example, (-8, 120) is not stored; the result of GetChildFormCenterLocation is stored
            // instead.
            if (location.X <= 0 || location.Y <= 0)
            {
                location = GetChildFormCenterLocation(this.Size);
            }
            Properties.Settings.Default.SettingTourDialogLocation = location;
            Properties.Settings.Default.Save();
        }

        //Handle Form Load
        protected override void OnLoad(EventArgs e)
        {
            String methodName = "::OnLoad";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.OnLoad(e);

            // Restore the dialog location from last time.
            Point location = Properties.Settings.Default.SettingTourDialogLocation;
            // Same rule as on close. A stored default of (0, 0) also falls back to the centred
            // location.
            if (location.X <= 0 || location.Y <= 0)
            {
                location = GetChildFormCenterLocation(this.Size);
            }
            this.Location = location;
        }

        /// <summary>
        /// Private hook that only writes a trace entry; Dispose calls it last.
        /// </summary>
        private void dispose()
        {
            String methodName = "::dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Called after base.Dispose on both the disposing and finalizer paths.
            dispose();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.telvotecUserControlTour = new MeldeVo.UserControls.TelvotecUserControlTour();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.telvotecUserControlTour);
            this.PanelMain.Size = new System.Drawing.Size(589, 386);
            // 
            // telvotecUserControlTour
            // 
            this.telvotecUserControlTour.BackColor = System.Drawing.Color.Transparent;
            this.telvotecUserControlTour.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telvotecUserControlTour.Location = new System.Drawing.Point(0, 0);
            this.telvotecUserControlTour.Margin = new System.Windows.Forms.Padding(1);
            this.telvotecUserControlTour.Name = "telvotecUserControlTour";
            this.telvotecUserControlTour.Size = new System.Drawing.Size(589, 386);
            this.telvotecUserControlTour.TabIndex = 0;
            // 
            // TelvotecDeviceDialogTour
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 386);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Name = "TelvotecDeviceDialogTour";
            this.Text = CommonControls.StringResourceManager.Instance.Tour;
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
