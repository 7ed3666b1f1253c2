/*
 * Provides a Windows Forms debug panel for a pan-tilt device, with a toggle for inverted mounting,
 * a button that opens a modal limit-switch finder, and a button that opens one modeless message
 * console. HandleDevicePropertyChanged keeps the controls in step with the device. It disables the
 * panel unless the device is connected, copies InvertedStatus into the checkbox, and enables the
 * limit-switch button only for Amc servo drives. Clicking the checkbox asks the device to change;
 * the box itself only changes when that handler copies the new status back. The console form stays
 * in a field while it is open, is pointed at the new device when the device changes, and is
 * disposed when it closes or when the panel is disposed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using PanTiltLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonControls;

namespace PanTiltControls.UserControls {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MoxaUserControlDebugMisc : PanTiltUserControl {
        // Class constants
        private const String className = "MoxaUserControlDebugMisc";

        // Class members
        private CommonControls.Forms.ControlDeviceDialogMessageConsole controlDeviceDialogMessageConsole;

        // Windows controls
        protected System.Windows.Forms.Label LabelTitle;
        private System.Windows.Forms.Button buttonConsole;
        private System.Windows.Forms.Button buttonFindLimitSwitches;
        private System.Windows.Forms.CheckBox checkBoxInvertMount;

        // SYSTEM

        private System.ComponentModel.IContainer components = null;

        public MoxaUserControlDebugMisc() {
            string subName = "::MoxaUserControlDebugMisc";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            InitializeComponent();
        }

        #region Event Handlers

        protected override void HandleDeviceChanged() {
            String subName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            base.HandleDeviceChanged();

            // Message viewer form
            if (controlDeviceDialogMessageConsole != null) {
                // Keeps an already open console bound to the newly selected device; no console is
                // created here.
                controlDeviceDialogMessageConsole.Device    = PanTilt;
            }
        }

        protected override void HandleDevicePropertyChanged(String propertyName) {
            String subName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            if (PanTilt == null || PanTilt.ConnectionState != ConnectionStateType.Connected) {
                Disable();
            } else {
                Enable();

                // Checked is written only when it differs, so each real change of InvertedStatus
                // raises CheckedChanged once and flips the image once.
                if (checkBoxInvertMount.Checked != PanTilt.InvertedStatus) {
                    checkBoxInvertMount.Checked = (PanTilt.InvertedStatus);
                }

                // The limit-switch finder is offered only for Amc drives; other drive types get
                // the button disabled.
                if (PanTilt.PanTiltServoDrive == PanTiltServoDriveType.Amc) {
                    SetControlEnableState(buttonFindLimitSwitches, true);
                } else {
                    SetControlEnableState(buttonFindLimitSwitches, false);
                }
            }
        }

        #endregion
        #region Event Handlers

        private void checkBoxInvertMount_Click(object sender, EventArgs e) {
            String subName = "::checkBoxInvertMount_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            if (PanTilt == null || PanTilt.ConnectionState != ConnectionStateType.Connected) {
                return;
            }

            // AutoCheck is false on this checkbox, so the click does not toggle it; the request
            // inverts the device's current status, and the box follows through
            // HandleDevicePropertyChanged.
            PanTilt.SetPanAndTiltAxisInversion(!PanTilt.InvertedStatus);
        }

        private void checkBoxInvertMount_CheckedChanged(object sender, EventArgs e) {
            String subName = "::checkBoxInvertMount_CheckedChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            // Rotates the button's image in place by 180 degrees on every change, so two changes
            // bring it back upright.
            checkBoxInvertMount.Image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
        }

        private void buttonFindLimitSwitches_Click(object sender, EventArgs e) {
            String subName = "::buttonFindLimitSwitches_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            if (PanTilt == null || PanTilt.ConnectionState != ConnectionStateType.Connected) {
                return;
            }

            var formPanTiltFormFindLimits = new Forms.PanTiltFormFindLimits();
            formPanTiltFormFindLimits.PanTilt = PanTilt;

            SetChildFormStartPosition(formPanTiltFormFindLimits);

            // ShowDialog blocks until the finder closes, and a form shown modally is not disposed
            // on close, hence the explicit Dispose.
            formPanTiltFormFindLimits.ShowDialog();

            formPanTiltFormFindLimits.Dispose();
            formPanTiltFormFindLimits = null;
        }

        private void buttonConsole_Click(object sender, EventArgs e) {
            String subName = "::buttonConsole_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            if (PanTilt == null || PanTilt.ConnectionState != ConnectionStateType.Connected) {
                return;
            }

            else if (controlDeviceDialogMessageConsole == null) {
                // Only one console is kept; later clicks while it is open just bring it to the
                // front.
                controlDeviceDialogMessageConsole        = new CommonControls.Forms.ControlDeviceDialogMessageConsole();
                controlDeviceDialogMessageConsole.Text   = StringResourceManager.Instance.PanTilt + " Debug Console";
                controlDeviceDialogMessageConsole.Device = PanTilt;
                // The close handler clears the field so that the next click builds a fresh
                // console.
                controlDeviceDialogMessageConsole.FormClosed += new System.Windows.Forms.FormClosedEventHandler(
                        controlDeviceDialogMessageConsole_FormClosed
                );
                controlDeviceDialogMessageConsole.Show();
            } else {
                controlDeviceDialogMessageConsole.BringToFront();
            }
        }
        private void controlDeviceDialogMessageConsole_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
            String subName = "::controlDeviceDialogMessageConsole_FormClosed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, PanTiltEvent.PRINT, className + subName);

            if (controlDeviceDialogMessageConsole != null) {
                // Releases the closed form, and the null lets buttonConsole_Click create a new
                // console next time.
                controlDeviceDialogMessageConsole.Dispose();
                controlDeviceDialogMessageConsole = null;
            }
        }

        #endregion

        protected override void Dispose(bool disposing) {
            // A console still open is disposed together with this panel, whatever the disposing
            // flag.
            if (controlDeviceDialogMessageConsole != null) {
                controlDeviceDialogMessageConsole.Dispose();
                controlDeviceDialogMessageConsole = null;
            }

            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer-generated code

        private void InitializeComponent() {
            this.LabelTitle = new System.Windows.Forms.Label();
            this.buttonConsole = new System.Windows.Forms.Button();
            this.buttonFindLimitSwitches = new System.Windows.Forms.Button();
            this.checkBoxInvertMount = new System.Windows.Forms.CheckBox();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.buttonFindLimitSwitches);
            this.PanelMain.Controls.Add(this.checkBoxInvertMount);
            this.PanelMain.Controls.Add(this.buttonConsole);
            this.PanelMain.Controls.Add(this.LabelTitle);
            this.PanelMain.Size = new System.Drawing.Size(218, 103);
            // 
            // LabelTitle
            // 
            this.LabelTitle.AutoSize = true;
            this.LabelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelTitle.Location = new System.Drawing.Point(2, 0);
            this.LabelTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTitle.Name = "LabelTitle";
            this.LabelTitle.Size = new System.Drawing.Size(86, 17);
            this.LabelTitle.TabIndex = 3;
            this.LabelTitle.Text = "Debug Misc.";
            // 
            // buttonConsole
            // 
            this.buttonConsole.Location = new System.Drawing.Point(5, 63);
            this.buttonConsole.Name = "buttonConsole";
            this.buttonConsole.Size = new System.Drawing.Size(71, 23);
            this.buttonConsole.TabIndex = 6;
            this.buttonConsole.Text = "Console";
            this.buttonConsole.UseVisualStyleBackColor = true;
            this.buttonConsole.Click += new System.EventHandler(this.buttonConsole_Click);
            // 
            // buttonFindLimitSwitches
            // 
            this.buttonFindLimitSwitches.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFindLimitSwitches.Location = new System.Drawing.Point(5, 34);
            this.buttonFindLimitSwitches.Name = "buttonFindLimitSwitches";
            this.buttonFindLimitSwitches.Size = new System.Drawing.Size(71, 23);
            this.buttonFindLimitSwitches.TabIndex = 8;
            this.buttonFindLimitSwitches.Text = CommonControls.StringResourceManager.Instance.LimitSwitches;
            this.buttonFindLimitSwitches.UseVisualStyleBackColor = true;
            this.buttonFindLimitSwitches.Click += new System.EventHandler(this.buttonFindLimitSwitches_Click);
            // 
            // checkBoxInvertMount
            // 
            this.checkBoxInvertMount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxInvertMount.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxInvertMount.AutoCheck = false;
            this.checkBoxInvertMount.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.checkBoxInvertMount.Image = global::PanTiltControls.Properties.Resources._1000RX_button;
            this.checkBoxInvertMount.Location = new System.Drawing.Point(171, 15);
            this.checkBoxInvertMount.Name = "checkBoxInvertMount";
            this.checkBoxInvertMount.Size = new System.Drawing.Size(44, 71);
            this.checkBoxInvertMount.TabIndex = 7;
            this.checkBoxInvertMount.Text = "Invert";
            this.checkBoxInvertMount.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.checkBoxInvertMount.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.checkBoxInvertMount.UseVisualStyleBackColor = true;
            this.checkBoxInvertMount.CheckedChanged += new System.EventHandler(this.checkBoxInvertMount_CheckedChanged);
            this.checkBoxInvertMount.Click += new System.EventHandler(this.checkBoxInvertMount_Click);
            // 
            // MoxaUserControlDebugMisc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "MoxaUserControlDebugMisc";
            this.Size = new System.Drawing.Size(218, 103);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
