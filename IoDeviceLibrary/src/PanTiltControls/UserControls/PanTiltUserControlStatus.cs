/*
 * Shows a pan-tilt device's status as six rows in the inherited grid and reacts to the base
 * class's device-changed, property-changed and grid-state callbacks. When the device is connected
 * and the parent is visible, each property change refreshes the serial number, version and error
 * rows and shows the Details and Reset buttons; in every other case both buttons are hidden.
 * Details opens at most one modeless details window, held in a field until it closes. Grid row
 * indexes are the enum's ordinal values, so the enum order must match the order in which
 * InitializeDataGridView adds rows.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using PanTiltLibrary.Devices;

namespace PanTiltControls.UserControls {
    /// <summary>
    /// DefaultEvent makes DeviceReset the event the WinForms designer wires when the control is
    /// double-clicked.
    /// </summary>
    [DefaultEvent("DeviceReset")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PanTiltUserControlStatus : CommonControls.UserControls.DeviceUserControlStatus, IPanTiltUserControl {
        /// <summary>
        /// With any handler attached, the Reset button passes the reset to it, with the PanTilt
        /// device as sender and null args, and skips its own confirmation and reset.
        /// </summary>
        public event EventHandler DeviceReset;

        private const string className = "PanTiltUserControlStatus";
        /// <summary>
        /// Each member becomes one grid row in declaration order, and its ordinal is that row's
        /// index, so Error_State is row 5. A new member adds a row, but it shows its raw name
        /// unless InitializeDataGridView's switch gets a matching case.
        /// </summary>
        private enum PanTiltStatusFieldType {
            Connection_Status,
            IP_Address,
            Port,
            Version,
            Serial_Number,
            Error_State
        }

        /// <summary>
        /// Backs HideResetButton; HandleDevicePropertyChanged reads it on every refresh, so it
        /// holds across reconnects.
        /// </summary>
        private bool hideResetButton;
        /// <summary>
        /// Null whenever no details window is open; set by showPanTiltFormStatusDetails and cleared
        /// by the FormClosed handler or dispose.
        /// </summary>
        private PanTiltControls.Forms.PanTiltFormStatusDetails panTiltFormStatusDetails;
        private System.Windows.Forms.Button buttonDetails;
        private System.Windows.Forms.Button buttonReset;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IPanTiltDevice PanTilt {
            // The "as" cast yields null when Device is not an IPanTiltDevice, which the callers
            // below check before using it.
            get { return Device as IPanTiltDevice; }
            set { Device = value; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Version {
            // Reads and writes the value cell of the Version row, index 3, through the base
            // class's row helpers.
            get { return GetDataGridViewRowValue((int)PanTiltStatusFieldType.Version); }
            protected set { SetDataGridViewRowValue((int)PanTiltStatusFieldType.Version, value); }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public string SerialNumber {
            get { return GetDataGridViewRowValue((int)PanTiltStatusFieldType.Serial_Number); }
            private set { SetDataGridViewRowValue((int)PanTiltStatusFieldType.Serial_Number, value); }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public string ErrorState {
            get { return GetDataGridViewRowValue((int)PanTiltStatusFieldType.Error_State); }
            private set { SetDataGridViewRowValue((int)PanTiltStatusFieldType.Error_State, value); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        [Description("Show/hide the reset button")]
        [Category("Values"), DefaultValue(false)]
        public bool HideResetButton {
            get { return hideResetButton; }
            // Applies at once, but a later property change while disconnected hides the button
            // regardless of this value.
            set {
                hideResetButton = value;
                buttonReset.Visible = !HideResetButton;
            }
        }

        public PanTiltUserControlStatus() {
            string methodName = "::PanTiltUserControlStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Must run first: it creates buttonReset and buttonDetails, which the property setters
            // and handlers use.
            InitializeComponent();
            hideResetButton = false;
            WebPageEnabled = true;
            WebPagePort = 8060;
            // Replaces the designer's literal link text with the resource string.
            LinkLabelWebPage.Text = CommonControls.StringResourceManager.Instance.OpenConfigurationWebPage;
        }
        /// <summary>
        /// Points an open details window at the new device before the base class processes the
        /// change.
        /// </summary>
        protected override void HandleDeviceChanged() {
            string methodName = "::HandleDeviceChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            if (panTiltFormStatusDetails != null) {
                panTiltFormStatusDetails.PanTilt = PanTilt;
            }
            base.HandleDeviceChanged();
        }
        protected override void HandleDevicePropertyChanged(string propertyName) {
            string methodName = "::HandleDevicePropertyChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.HandleDevicePropertyChanged(propertyName);

            // All four conditions must hold; otherwise only the buttons are hidden and the grid
            // cells keep their last values.
            if ((PanTilt != null) && (Parent != null) && (Parent.Visible) && (PanTilt.ConnectionState == CommonLibrary.Devices.ConnectionStateType.Connected)) {
                SetControlVisibleState(buttonDetails, true);
                SetControlVisibleState(buttonReset, !HideResetButton);
                SerialNumber = PanTilt.SerialNumber;
                Version = PanTilt.FirmwareRevision;
                // Appends the extended software version in parentheses: firmware "1.2" with
                // extended "3.4" gives "1.2 (3.4)". Version is read back from the grid cell just
                // written.
                if ((PanTilt.ExtendedVersionInformation != null) && (!String.IsNullOrEmpty(PanTilt.ExtendedVersionInformation.PtssSoftwareVersion))) {
                    Version = Version + " (" + PanTilt.ExtendedVersionInformation.PtssSoftwareVersion + ")";
                }
                // The status byte picks one of three states: 0 shows None and clears the row's
                // highlight; 1 to 15, e.g. 5, shows Fault with warning styling; 16 to 255, e.g.
                // 16, shows Error with error styling.
                switch ((byte)PanTilt.ErrorStatus) {
                    case 0:
                        ErrorState = CommonControls.StringResourceManager.Instance.None;
                        ClearDataGridViewRowErrorState((int)PanTiltStatusFieldType.Error_State);
                        break;
                    default:
                        if ((byte)PanTilt.ErrorStatus < 16) {
                            ErrorState = CommonControls.StringResourceManager.Instance.Fault;
                            SetDataGridViewRowWarningState((int)PanTiltStatusFieldType.Error_State);
                        } else {
                            ErrorState = CommonControls.StringResourceManager.Instance.Error;
                            SetDataGridViewRowErrorState((int)PanTiltStatusFieldType.Error_State);
                        }
                        break;
                }
            } else {
                SetControlVisibleState(buttonDetails, false);
                SetControlVisibleState(buttonReset, false);
            }
        }
        /// <summary>
        /// Rebuilds the grid from scratch: one row per enum name, in order, with a localized label
        /// and an empty value that later property changes fill in.
        /// </summary>
        protected override void InitializeDataGridView() {
            string methodName = "::InitializeDataGridView";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            DataGridViewMain.Rows.Clear();
            string[] statusFieldNames = Enum.GetNames(typeof(PanTiltStatusFieldType));
            for (int i = 0; i < statusFieldNames.Length; i++) {
                string fieldName = statusFieldNames[i].ToString();
                switch (fieldName) {
                    case "Connection_Status": fieldName = CommonControls.StringResourceManager.Instance.ConnectionStatus; break;
                    case "IP_Address": fieldName = CommonControls.StringResourceManager.Instance.IpAddress; break;
                    case "Port": fieldName = CommonControls.StringResourceManager.Instance.Port; break;
                    case "Version": fieldName = CommonControls.StringResourceManager.Instance.Version; break;
                    case "Serial_Number": fieldName = CommonControls.StringResourceManager.Instance.SerialNumber; break;
                    case "Error_State": fieldName = CommonControls.StringResourceManager.Instance.ErrorState; break;
                }
                DataGridViewMain.Rows.Add(new object[] { fieldName, string.Empty });
            }
            AutoSizeDataGridViewHeight();
        }
        /// <summary>
        /// Connected sets the button to Disconnect and builds the six status rows. Not_Connected
        /// uses the base layout, and the button reads Disconnect while a connection is still in
        /// progress. Any other state disables the button and empties the grid.
        /// </summary>
        protected override void OnDataGridViewStateChanged() {
            string methodName = "::OnDataGridViewStateChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            switch (DataGridViewState) {
                case CommonControls.UserControls.DeviceUserControlDataGridView.DataGridViewStateType.Connected:
                    SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Disconnect);
                    SetControlEnableState(ButtonConnect, true);
                    InitializeDataGridView();
                    break;
                case CommonControls.UserControls.DeviceUserControlDataGridView.DataGridViewStateType.Not_Connected:
                    if (Device.ConnectionState == CommonLibrary.Devices.ConnectionStateType.Connecting) {
                        SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Disconnect);
                    } else {
                        SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Connect);
                    }
                    SetControlEnableState(ButtonConnect, true);
                    base.InitializeDataGridView();
                    break;
                default:
                    SetControlEnableState(ButtonConnect, false);
                    DataGridViewMain.Rows.Clear();
                    AutoSizeDataGridViewHeight();
                    break;
            }
        }
        /// <summary>
        /// Only traces; visibility handling is left to the base class.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e) {
            string methodName = "::OnVisibleChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.OnVisibleChanged(e);
        }
        /// <summary>
        /// Close can raise FormClosed, whose handler disposes the form and clears the field, so the
        /// field is checked again before Dispose.
        /// </summary>
        private void dispose() {
            string methodName = "::dispose";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (panTiltFormStatusDetails != null) {
                panTiltFormStatusDetails.Close();
            }
            if (panTiltFormStatusDetails != null) {
                panTiltFormStatusDetails.Dispose();
                panTiltFormStatusDetails = null;
            }
        }
        /// <summary>
        /// Creates and shows the window once; later calls bring the existing window to the front
        /// instead of opening another.
        /// </summary>
        private void showPanTiltFormStatusDetails() {
            string methodName = "::showPanTiltFormStatusDetails";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (panTiltFormStatusDetails == null) {
                panTiltFormStatusDetails = new PanTiltControls.Forms.PanTiltFormStatusDetails();
                panTiltFormStatusDetails.PanTilt = PanTilt;
                // The handler clears the field on close, so the next request creates a fresh
                // window instead of touching a disposed one.
                panTiltFormStatusDetails.FormClosed += new FormClosedEventHandler(panTiltFormStatusDetails_FormClosed);
                SetChildFormStartPosition(panTiltFormStatusDetails);
                panTiltFormStatusDetails.Show();
            } else {
                panTiltFormStatusDetails.BringToFront();
            }
        }
        private void buttonDetails_Click(object sender, EventArgs e) {
            string methodName = "::buttonDetails_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            showPanTiltFormStatusDetails();
        }
        /// <summary>
        /// The confirmation text names the device through DeviceDescription. Only a Yes answer
        /// resets.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e) {
            string methodName = "::buttonReset_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (DeviceReset != null) {
                DeviceReset(PanTilt, null);
            } else {
                string caption = CommonControls.StringResourceManager.Instance.DeviceReset;
                string message = "Are you sure you want to reset the " + PanTilt.DeviceDescription + "?" + Environment.NewLine +
                                 "If you proceed you will not be able to communicate with the " + PanTilt.DeviceDescription + " until the reset is complete." + Environment.NewLine +
                                 "Do you wish to proceed?";
                MessageBoxIcon icon = MessageBoxIcon.Warning;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = ShowMessageDialog(message, caption, buttons, icon);
                if (result == DialogResult.Yes) {
                    // After the reset command, the wait cursor is set and the UI thread sleeps 100
                    // ms before the progress dialog opens.
                    PanTilt.Reset();

                    Cursor = Cursors.WaitCursor;
                    System.Threading.Thread.Sleep(100);
                    // The progress duration in seconds is DeviceResetTimerInterval divided by 1000
                    // and cast to int: 30000 gives 30, and any fraction is dropped.
                    CommonControls.Forms.DialogProgress dialogProgress = new CommonControls.Forms.DialogProgress("Waiting for " + PanTilt.DeviceDescription + " to reset...", false, (int)(PanTilt.DeviceResetTimerInterval / 1000));
                    SetChildFormStartPosition(dialogProgress);
                    dialogProgress.TimerProgressStart();
                    // ShowDialog blocks until the progress dialog closes; only then is it disposed
                    // and the default cursor restored.
                    dialogProgress.ShowDialog();
                    dialogProgress.Dispose();
                    dialogProgress = null;
                    Cursor = Cursors.Default;
                }
            }
        }
        private void dataGridViewMain_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            string methodName = "::dataGridViewMain_CellDoubleClick";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Only the Error_State row (index 5) opens details; header clicks report row -1 and
            // other rows are ignored.
            if (e.RowIndex == (int)PanTiltStatusFieldType.Error_State) {
                showPanTiltFormStatusDetails();
            }
        }
        private void panTiltFormStatusDetails_FormClosed(object sender, FormClosedEventArgs e) {
            string methodName = "::panTiltFormStatusDetails_FormClosed";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (panTiltFormStatusDetails != null) {
                // The form may already be disposed, for example by dispose, so it is checked
                // before Dispose is called again.
                if (!panTiltFormStatusDetails.IsDisposed) {
                    panTiltFormStatusDetails.Dispose();
                }
            }
            panTiltFormStatusDetails = null;
        }
        /// <summary>
        /// Disposes the designer container and the base control first, then closes and disposes any
        /// open details window through dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
            dispose();
        }

        private System.ComponentModel.IContainer components = null;
        #region Initialize Component Designer generated code
        /// <summary>
        /// Creates the Details and Reset buttons, anchors them bottom-right in PanelMain and wires
        /// their clicks and the grid's double-click. Each SetChildIndex(x, 0) moves x to the front
        /// in turn, so LabelNotConnected, set last, ends up topmost.
        /// </summary>
        private void InitializeComponent() {
            this.buttonDetails = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelNotConnected
            // 
            this.LabelNotConnected.Location = new System.Drawing.Point(173, 200);
            this.LabelNotConnected.TabIndex = 6;
            // 
            // LinkLabelWebPage
            // 
            this.LinkLabelWebPage.Size = new System.Drawing.Size(191, 13);
            this.LinkLabelWebPage.TabIndex = 2;
            this.LinkLabelWebPage.Text = "Open Pan-Tilt Configuration Web Page";
            // 
            // ButtonConnect
            // 
            this.ButtonConnect.TabIndex = 5;
            // 
            // DataGridViewMain
            // 
            this.DataGridViewMain.RowTemplate.Height = 24;
            this.DataGridViewMain.Size = new System.Drawing.Size(424, 131);
            this.DataGridViewMain.TabIndex = 1;
            this.DataGridViewMain.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewMain_CellDoubleClick);
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.buttonDetails);
            this.PanelMain.Controls.Add(this.buttonReset);
            this.PanelMain.Controls.SetChildIndex(this.buttonReset, 0);
            this.PanelMain.Controls.SetChildIndex(this.buttonDetails, 0);
            this.PanelMain.Controls.SetChildIndex(this.ButtonConnect, 0);
            this.PanelMain.Controls.SetChildIndex(this.LinkLabelWebPage, 0);
            this.PanelMain.Controls.SetChildIndex(this.DataGridViewMain, 0);
            this.PanelMain.Controls.SetChildIndex(this.LabelNotConnected, 0);
            // 
            // buttonDetails
            // 
            this.buttonDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDetails.Location = new System.Drawing.Point(265, 386);
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Size = new System.Drawing.Size(75, 23);
            this.buttonDetails.TabIndex = 4;
            this.buttonDetails.Text = "Details";
            this.buttonDetails.UseVisualStyleBackColor = true;
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReset.Location = new System.Drawing.Point(176, 386);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(83, 23);
            this.buttonReset.TabIndex = 3;
            this.buttonReset.Text = "Reset Pan-Tilt";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // PanTiltUserControlStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = className;

            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
