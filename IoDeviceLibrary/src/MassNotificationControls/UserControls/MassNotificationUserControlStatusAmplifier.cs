/*
 * Shows one amplifier's status details from a mass-notification device in a grid of paired fields,
 * with buttons to run diagnostics on it and to toggle its power. When the device reports a
 * property change, HandleDevicePropertyChanged picks the entry for AmplifierNumber from
 * AmplifierDetailsList, and updateStatus writes each field into the grid cell named by
 * StatusDetailsFieldType through the status properties. InitializeDataGridView builds the grid
 * rows from that enum, two fields side by side per row, and the cell handlers use the same layout
 * to find the ADC Status cell. Clicking that cell opens a single modeless ADC status dialog. The
 * control holds that dialog in a field, keeps it in step with the device, the amplifier number and
 * the enabled state, and releases it when it closes or the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MassNotificationControls.Forms;
using CommonControls;
using CommonControls.UserControls;
using CommonLibrary;

namespace MassNotificationControls.UserControls
{
    [DefaultEvent("ButtonConnectClick")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlStatusAmplifier : DeviceUserControlDataGridView
    {
        /// <summary>
        /// Prefix for trace method names, and also the control's Name set in InitializeComponent.
        /// </summary>
        private const string className = "MassNotificationUserControlStatusAmplifier";
        private const int toolTipOffsetX = 0;
        /// <summary>
        /// updateStatus also adds this value as the 32 in the Celsius-to-Fahrenheit formula, so
        /// changing it shifts every Fahrenheit reading.
        /// </summary>
        private const int toolTipOffsetY = 32;
        /// <summary>
        /// The open ADC status dialog, or null when none is shown.
        /// showMassNotificationDialogAdcStatus creates it on demand, and its FormClosed handler or
        /// dispose clears it.
        /// </summary>
        private MassNotificationDialogStatusAdcStatus massNotificationDialogAdcStatus = null;

        #region Components
        public int amplifierNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private Button buttonRunDiagnostics;
        private Button buttonPower;
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary>
        /// Each value is a slot index: InitializeDataGridView puts field i in row i / 2, labelled
        /// in column 0 when i is even and in column 2 when odd, so Status and Signature share row 0
        /// and Amp_Temp sits alone in row 7. The grid labels are these names with underscores
        /// turned into spaces. Renaming or reordering members changes the labels and shifts every
        /// row, including the ADC_Status row that the cell handlers compute.
        /// </summary>
        public enum StatusDetailsFieldType : int
        {
            Status = 0,
            Signature = 1,
            FW_Version = 2,
            Fault_Detail = 3,
            Attenuation = 4,
            Mute_State = 5,
            ADC_Channels = 6,
            ADC_Scaling = 7,
            ADC_Status = 8,
            /// <summary>
            /// Placeholder with an empty label that fills the right half of row 4, beside ADC
            /// Status.
            /// </summary>
            blank = 9,
            GPI_Channels = 10,
            GPI_Status = 11,
            GPO_Channels = 12,
            GPO_Values = 13,
            Amp_Temp = 14,
        }

        #region Properties
        /// <summary>
        /// Typed view of the base Device. The as cast yields null when the device is not an
        /// IMassNotificationDevice, and the code here treats null the same as a disconnected
        /// device.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public MassNotificationLibrary.Devices.IMassNotificationDevice MassNotifier
        {
            get
            {
                return this.Device as MassNotificationLibrary.Devices.IMassNotificationDevice;
            }
            set
            {
                this.Device = value;
            }
        }

        /// <summary>
        /// Zero-based index into the device's AmplifierDetailsList, and the bit position used in
        /// the diagnostic and power masks. The setter also forwards the value to an open ADC status
        /// dialog.
        /// </summary>
        [Description("The amplifier number this control represents (zero based)")]
        [Category("Values"), DefaultValue(0)]
        public int AmplifierNumber
        {
            get
            {
                return this.amplifierNumber;
            }
            set
            {
                this.amplifierNumber = value;
                if (this.massNotificationDialogAdcStatus != null)
                    this.massNotificationDialogAdcStatus.AmplifierNumber = value;
            }
        }

        /// <summary>
        /// Each status property reads or writes the grid cell for its StatusDetailsFieldType slot
        /// through the base helpers. The setters are protected, so only this class and subclasses
        /// can fill them.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Status
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Status);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Status, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Signature
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Signature);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Signature, value);
            }
        }
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FwVersion
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.FW_Version);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.FW_Version, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string FaultDetail
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Fault_Detail);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Fault_Detail, value);
            }
        }
        /// <summary>
        /// Stored in the grid as text and read back through GetDataGridViewRowInt, unlike the other
        /// fields, which stay strings.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Attenuation
        {
            get
            {
                return GetDataGridViewRowInt((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Attenuation);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Attenuation, value.ToString());
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string MuteState
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Mute_State);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Mute_State, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string AdcChannels
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Channels);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Channels, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string AdcScaling
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Scaling);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Scaling, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string AdcStatus
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Status);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Status, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string GpiChannels
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPI_Channels);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPI_Channels, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string GpiStatus
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPI_Status);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPI_Status, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string GpoChannels
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPO_Channels);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPO_Channels, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string GpoValues
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPO_Values);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.GPO_Values, value);
            }
        }
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string AmpTemp
        {
            get
            {
                return GetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Amp_Temp);
            }
            protected set
            {
                SetDataGridViewRowValue((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Amp_Temp, value);
            }
        }
        #endregion
        
        public MassNotificationUserControlStatusAmplifier()
        {
            const string methodName = className + "::" + @"MassNotificationUserControlStatusAmplifier";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            // Must run before initializeLocale, which sets the text of the buttons created here.
            InitializeComponent();

            initializeLocale();

            // No dialog exists yet, so this only sets the field.
            this.AmplifierNumber = 0;

            // Builds the labelled rows so that HandleDevicePropertyChanged later finds RowCount
            // above zero and does not return early.
            InitializeDataGridView();

            // Row colors handed to the base class for its error, warning and default states.
            this.ErrorColor = Color.Red;
            this.WarningColor = Color.Yellow;
            this.DefaultColor = Color.White;
        }

        /// <summary>
        /// Fills the grid straight from the given details instead of from the device, after
        /// refreshing grid state and rebuilding the rows. Because Enable runs last, the control
        /// ends up enabled even when the details are null and updateStatus has disabled it.
        /// </summary>
        public void Test(MassNotificationLibrary.Protocol.Telvotec.AmplifierDetailsType amplifierDetails)
        {
            const string methodName = className + "::" + @"Test";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            UpdateDataGridViewState();
            InitializeDataGridView();

            updateStatus(amplifierDetails);

            Enable();
        }

        /// <summary>
        /// Applies the enabled state through the base class, and also to the ADC status dialog when
        /// one is open.
        /// </summary>
        public override void SetNativeEnabled(bool enabled)
        {
            const string methodName = className + "::" + @"SetNativeEnabled";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            base.SetNativeEnabled(enabled);
            if (this.massNotificationDialogAdcStatus != null)
                this.massNotificationDialogAdcStatus.SetNativeEnabled(enabled);
        }

        /// <summary>
        /// Points an open ADC status dialog at the new device and the current amplifier before the
        /// base class handles the change.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            const string methodName = className + "::" + @"HandleDeviceChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (this.massNotificationDialogAdcStatus != null)
            {
                this.massNotificationDialogAdcStatus.AmplifierNumber = this.AmplifierNumber;
                this.massNotificationDialogAdcStatus.MassNotifier = this.MassNotifier;
            }


            base.HandleDeviceChanged();
        }

        /// <summary>
        /// Refreshes the grid for AmplifierNumber after the base handling. Nothing happens while
        /// the control has no visible parent or the grid has no rows yet. A missing or disconnected
        /// device, or an amplifier number beyond the list, resets the rows and disables the
        /// control.
        /// </summary>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = className + "::" + @"HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            base.HandleDevicePropertyChanged(propertyName);

            if (this.Parent == null || !this.Parent.Visible || DataGridViewMain == null || DataGridViewMain.RowCount <= 0)
            {
                return;
            }

            if (this.MassNotifier == null || this.MassNotifier.NotConnected)
            {
                InitializeDataGridView();
                Disable();
                return;
            }

            Enable();

            // With a count of 2, an AmplifierNumber of 2 or more takes the warning path, so only
            // amplifiers 0 and 1 can be shown.
            int amplifierDetailCount = this.MassNotifier.AmplifierDetailsList.Count;
            if (this.AmplifierNumber >= amplifierDetailCount)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ": " + "this.MassNotifier.AmplifierDetailsList.Count: " + amplifierDetailCount.ToString() + ", AmplifierNumber: " + this.AmplifierNumber.ToString());
                InitializeDataGridView();
                Disable();
                return;
            }

            // The list entry is cast to the protocol's AmplifierDetailsType before display.
            MassNotificationLibrary.Protocol.Telvotec.AmplifierDetailsType amplifierStatus = (MassNotificationLibrary.Protocol.Telvotec.AmplifierDetailsType)MassNotifier.AmplifierDetailsList[this.AmplifierNumber];
            updateStatus(amplifierStatus);
        }

        /// <summary>
        /// Copies each field of the details into its grid cell, formats numbers for display and
        /// updates the power button text. Null details reset the rows and disable the control.
        /// </summary>
        private void updateStatus(MassNotificationLibrary.Protocol.Telvotec.AmplifierDetailsType amplifierDetails)
        {
            // Debugging
            const string methodName = className + "::" + @"updateStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (amplifierDetails == null)
            {
                InitializeDataGridView();
                Disable();
                return;
            }
            // Status
            this.Status = amplifierDetails.Status.ToString();
            // A low-power amplifier shows Power On, so the button reads as a toggle. In this
            // branch the error highlight on the Status row is left as it was.
            if (amplifierDetails.Status == CommonLibrary.Protocol.OperationalStatusType.LOWPOWER)
            {
                this.buttonPower.Text = StringResourceManager.GetString("StringPowerOn");
            }
            else
            {
                this.buttonPower.Text = StringResourceManager.GetString("StringPowerOff");
                // Only the two faulted states mark the Status row as an error; any other status
                // clears the mark.
                if ((amplifierDetails.Status == CommonLibrary.Protocol.OperationalStatusType.FATALLY_FAULTED) ||
                    (amplifierDetails.Status == CommonLibrary.Protocol.OperationalStatusType.FAULTED))
                    this.SetDataGridViewRowErrorState((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Status);
                else
                    this.ClearDataGridViewRowErrorState((int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.Status);
            }
            // Signature
            this.Signature = amplifierDetails.Signature;
            // FW_Version
            this.FwVersion = amplifierDetails.FwVersion;
            // Fault_Detail
            this.FaultDetail = amplifierDetails.FaultDetail.ToString();

            // Attenuation
            this.Attenuation = amplifierDetails.Attenuation;
            // Mute_State
            this.MuteState = amplifierDetails.MuteState.ToString();

            // ADC_Channels
            this.AdcChannels = @"0x" + amplifierDetails.AdcChannels.ToString("X4");
            // ADC_Scaling
            this.AdcScaling = @"0x" + amplifierDetails.AdcScaling.ToString("X4");
            // When the details carry no ADC status, the cell keeps its previous text.
            if (amplifierDetails.AdcStatus != null)
            {
                string adcStatus = amplifierDetails.AdcStatus.ToString();
                // A 40-character status is split into ten groups of four separated by spaces; a
                // status of any other length is shown unchanged.
                const int NumberOfRolls = 40;
                if (adcStatus.Length == NumberOfRolls)
                {
                    string adcStatusFull = adcStatus;
                    adcStatus = string.Empty;
                    // i steps 0, 4, ..., 36, and each pass appends one four-character group and a
                    // space.
                    for (int i = 0; i < NumberOfRolls; i = i + 4)
                    {
                        adcStatus += adcStatusFull.Substring(i, 4) + @" ";
                    }
                    // Drops the trailing space, so 40 characters become 49: ten groups and nine
                    // spaces.
                    adcStatus = adcStatus.Remove(adcStatus.LastIndexOf(' '));
                }
                this.AdcStatus = adcStatus;
            }

            // X4 pads to at least four uppercase hex digits, so 10 shows as 0x000A and 0x1234 as
            // 0x1234. The ADC channel and scaling cells above use the same format.
            this.GpiChannels = @"0x" + amplifierDetails.GpiChannels.ToString("X4");
            this.GpiStatus = @"0x" + amplifierDetails.GpiStatus.ToString("X4");
            this.GpoChannels = @"0x" + amplifierDetails.GpoChannels.ToString("X4");
            this.GpoValues = @"0x" + amplifierDetails.GpoValues.ToString("X4");

            // With the Fahrenheit setting, the reading is multiplied by 9/5, rounded with
            // Math.Round and offset by toolTipOffsetY (32). For example, 25 becomes 45 + 32 = 77
            // °F, and 21 becomes 37.8, rounded to 38, giving 70 °F.
            if (CommonControls.Properties.Settings.Default.SettingTemperatureFahrenheit)
            {
                int amplifierTemp;
                // °F
                amplifierTemp = toolTipOffsetY + (int)Math.Round(amplifierDetails.AmpTemperature * 9 / 5f);
                this.AmpTemp = amplifierTemp.ToString() + @" °F";
            }
            else
            {
                // Otherwise the reading is shown as reported, with a Celsius suffix.
                this.AmpTemp = amplifierDetails.AmpTemperature.ToString() + @" °C";
            }

            return;
        }

        /// <summary>
        /// Ensures the two extra columns are present, then rebuilds the rows as empty label pairs
        /// from StatusDetailsFieldType, discarding all values and row state.
        /// </summary>
        protected override void InitializeDataGridView()
        {
            const string methodName = className + "::" + @"InitializeDataGridView";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (!DataGridViewMain.Columns.Contains(Column3))
            {
                this.DataGridViewMain.Columns.Add(Column3);
                // Column index 2 is the column just added only when the grid held exactly Column1
                // and Column2 beforehand; the same holds for index 3 below.
                DataGridViewMain.Columns[2].DisplayIndex = 2;
            }
            if (!DataGridViewMain.Columns.Contains(Column4))
            {
                this.DataGridViewMain.Columns.Add(Column4);
                DataGridViewMain.Columns[3].DisplayIndex = 3;
            }

            // Clearing first means every call starts from the same eight rows, whatever was shown
            // before.
            DataGridViewMain.Rows.Clear();

            // GetNames returns names in value order, so index i equals the enum value the status
            // properties use.
            string[] statusDetailFieldNames = Enum.GetNames(typeof(StatusDetailsFieldType));
            for (int i = 0; i < statusDetailFieldNames.Length; ++i)
            {
                string name = statusDetailFieldNames[i].Replace('_', ' ');

                if (i == (int)StatusDetailsFieldType.blank)
                    name = string.Empty;
                // Even indices (i % 2 equal to Status, which is 0) start a new row with the label
                // in column 0; odd indices label column 2 of the row just added. For the 15 names
                // this yields eight rows, the last holding only Amp Temp.
                if ((i % 2) == (int)StatusDetailsFieldType.Status)
                    DataGridViewMain.Rows.Add(new object[] { name, string.Empty, string.Empty, string.Empty });
                else
                    DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = name;
            }
        }

        /// <summary>
        /// Loads the localized button captions; updateStatus later switches the power caption.
        /// </summary>
        private void initializeLocale()
        {
            buttonRunDiagnostics.Text = StringResourceManager.GetString("StringRunDiagnostics");
            buttonPower.Text = StringResourceManager.GetString("StringPowerOff");
        }

        /// <summary>
        /// Closes and disposes any open ADC status dialog.
        /// </summary>
        private void dispose()
        {
            // Debugging
            const string methodName = className + "::" + @"dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (massNotificationDialogAdcStatus != null)
                this.massNotificationDialogAdcStatus.Close();
            // Checked again because Close can raise FormClosed, whose handler disposes the dialog
            // and sets this field to null.
            if (massNotificationDialogAdcStatus != null)
            {
                this.massNotificationDialogAdcStatus.Dispose();
                this.massNotificationDialogAdcStatus = null;
            }
        }

        /// <summary>
        /// Keeps at most one ADC status dialog. The first call creates it, binds it to this
        /// amplifier and device, and shows it modelessly; later calls bring the existing dialog to
        /// the front.
        /// </summary>
        private void showMassNotificationDialogAdcStatus()
        {
            // Debugging
            const string methodName = className + "::" + @"showMassNotificationDialogAdcStatus";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (this.massNotificationDialogAdcStatus == null)
            {
                this.massNotificationDialogAdcStatus = new MassNotificationDialogStatusAdcStatus();
                this.massNotificationDialogAdcStatus.AmplifierNumber = this.AmplifierNumber;
                this.massNotificationDialogAdcStatus.MassNotifier = this.MassNotifier;
                // The handler clears the field on close, so the next cell click creates a fresh
                // dialog.
                this.massNotificationDialogAdcStatus.FormClosed += new System.Windows.Forms.FormClosedEventHandler(massNotificationDialogAdcStatus_FormClosed);
                SetChildFormStartPosition(massNotificationDialogAdcStatus);
                this.massNotificationDialogAdcStatus.Show();
            }
            else
                this.massNotificationDialogAdcStatus.BringToFront();
        }

        /// <summary>
        /// Disposes the closed dialog unless it is already disposed, then clears the field so that
        /// showMassNotificationDialogAdcStatus will create a new one.
        /// </summary>
        private void massNotificationDialogAdcStatus_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Debugging
            const string methodName = className + "::" + @"massNotificationDialogAdcStatus_FormClosed";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (this.massNotificationDialogAdcStatus != null && !this.massNotificationDialogAdcStatus.IsDisposed)
                this.massNotificationDialogAdcStatus.Dispose();
            this.massNotificationDialogAdcStatus = null;
        }

        /// <summary>
        /// Asks the device to run diagnostics on this amplifier alone; nothing is sent without a
        /// connected device.
        /// </summary>
        private void buttonRunDiagnostics_Click(object sender, EventArgs e)
        {
            // Debugging
            const string methodName = className + "::" + @"buttonRunDiagnostics_Click";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (MassNotifier == null || MassNotifier.NotConnected)
                return;

            // One bit per amplifier: number 0 gives 0x0001 and number 3 gives 0x0008. The ushort
            // cast keeps only bits 0 to 15, so numbers 16 to 31 give an empty mask.
            MassNotificationLibrary.Protocol.Telvotec.DeviceIndicatorType elementFlags = 
                (MassNotificationLibrary.Protocol.Telvotec.DeviceIndicatorType)((ushort)(1 << AmplifierNumber));
            MassNotifier.RunDeviceDiagnostic(elementFlags);

        }

        /// <summary>
        /// Sends the device a full power mask in which a set bit means an amplifier should be
        /// powered. The selected amplifier's bit is set only if it is now in low power, which
        /// toggles it. Every other amplifier keeps its bit set unless it is in low power, so its
        /// state does not change.
        /// </summary>
        private void buttonPower_Click(object sender, EventArgs e)
        {
            // Debugging
            const string methodName = className + "::" + @"buttonPower_Click";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            if (MassNotifier == null || MassNotifier.NotConnected)
                return;

            CommonLibrary.BaseTypes.BitFlag16 flags = 0;
            // This reads the list at AmplifierNumber directly, so AmplifierNumber must be a valid
            // index.
            if (MassNotifier.AmplifierDetailsList[AmplifierNumber].Status == CommonLibrary.Protocol.OperationalStatusType.LOWPOWER)
                flags = (CommonLibrary.BaseTypes.BitFlag16)((ushort)(1 << AmplifierNumber));

            // With three amplifiers all running and amplifier 1 selected, bits 0 and 2 are set,
            // giving 0x0005. If amplifier 1 were in low power, the mask would be 0x0007.
            for (int i = 0; i < MassNotifier.AmplifierDetailsList.Count; i++)
            {
                if (i == AmplifierNumber)
                    continue;
                var amplifierDetails = MassNotifier.AmplifierDetailsList[i];
                if (amplifierDetails.Status != CommonLibrary.Protocol.OperationalStatusType.LOWPOWER)
                    flags = flags | (CommonLibrary.BaseTypes.BitFlag16)((ushort)(1 << i));
            }
            MassNotifier.SetDevicePower(flags);
        }

        #region Panel Methods
        /// <summary>
        /// A click on the ADC Status label or on its value cell opens the ADC status dialog.
        /// </summary>
        private void dataGridViewMain_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Debugging
            const string methodName = className + "::" + @"dataGridViewMain_CellClick";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            // ADC_Status is 8, so its pair sits in row 4. Columns 0 and 1 are its label and value,
            // which leaves the blank pair in columns 2 and 3 unresponsive.
            int rowIndex = (int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Status / 2;
            int columnIndexLowLimit = 0;
            int columnIndexHighLimit = 2;

            if ((e.RowIndex == rowIndex) &&
                    (e.ColumnIndex >= columnIndexLowLimit) &&
                    (e.ColumnIndex < columnIndexHighLimit))
                showMassNotificationDialogAdcStatus();
        }

        /// <summary>
        /// Restores the default cursor when the pointer leaves the ADC Status cells.
        /// </summary>
        private void dataGridViewMain_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Debugging
            const string methodName = className + "::" + @"dataGridViewMain_CellMouseLeave";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            int rowIndex = (int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Status / 2;
            int columnIndexLowLimit = 0;
            int columnIndexHighLimit = 2;

            if ((e.RowIndex == rowIndex) &&
                    (e.ColumnIndex >= columnIndexLowLimit) &&
                    (e.ColumnIndex < columnIndexHighLimit))
            {
                this.Cursor = Cursors.Default;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, methodName + ": " + "RowIndex: " + e.RowIndex.ToString() + ", ColumnIndex: " + e.ColumnIndex.ToString());
            }

        }

        /// <summary>
        /// Shows a hand cursor over the ADC Status cells, the same cells that respond to clicks.
        /// </summary>
        private void dataGridViewMain_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Debugging
            const string methodName = className + "::" + @"dataGridViewMain_CellMouseEnter";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, methodName);

            int rowIndex = (int)MassNotificationUserControlStatusAmplifier.StatusDetailsFieldType.ADC_Status / 2;
            int columnIndexLowLimit = 0;
            int columnIndexHighLimit = 2;

            if ((e.RowIndex == rowIndex) &&
                    (e.ColumnIndex >= columnIndexLowLimit) &&
                    (e.ColumnIndex < columnIndexHighLimit))
            {
                this.Cursor = Cursors.Hand;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, methodName + ": " + "RowIndex: " + e.RowIndex.ToString() + ", ColumnIndex: " + e.ColumnIndex.ToString());
            }
        }
        #endregion




        #region Components
        /// <summary>
        /// Releases the designer components and the base control, then any open ADC status dialog
        /// through dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            dispose();

        }

        /// <summary>
        /// Designer layout: adds Column3 and Column4 to the inherited grid, wires the cell and
        /// button handlers, and places both buttons at the bottom right of the inherited panel.
        /// Each SetChildIndex call with 0 brings a control to the front, so the power button ends
        /// up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonRunDiagnostics = new System.Windows.Forms.Button();
            this.buttonPower = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewMain
            // 
            this.DataGridViewMain.Columns.AddRange(
            new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column4});
            this.DataGridViewMain.RowTemplate.Height = 24;
            this.DataGridViewMain.Size = new System.Drawing.Size(424, 232);
            this.DataGridViewMain.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewMain_CellClick);
            this.DataGridViewMain.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewMain_CellMouseEnter);
            this.DataGridViewMain.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewMain_CellMouseLeave);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 100.1311F;
            // 
            // Column2
            // 
            this.Column2.FillWeight = 100.2364F;
            // 
            // panel_main
            // 
            this.PanelMain.Controls.Add(this.buttonPower);
            this.PanelMain.Controls.Add(this.buttonRunDiagnostics);
            this.PanelMain.Size = new System.Drawing.Size(424, 268);
            this.PanelMain.Controls.SetChildIndex(this.DataGridViewMain, 0);
            this.PanelMain.Controls.SetChildIndex(this.buttonRunDiagnostics, 0);
            this.PanelMain.Controls.SetChildIndex(this.buttonPower, 0);
            // 
            // Column3
            // 
            this.Column3.FillWeight = 99.81624F;
            this.Column3.HeaderText = "";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.FillWeight = 99.81624F;
            this.Column4.HeaderText = "";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonRunDiagnostics
            // 
            this.buttonRunDiagnostics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRunDiagnostics.Location = new System.Drawing.Point(328, 242);
            this.buttonRunDiagnostics.Name = "buttonRunDiagnostics";
            this.buttonRunDiagnostics.Size = new System.Drawing.Size(93, 23);
            this.buttonRunDiagnostics.TabIndex = 37;
            this.buttonRunDiagnostics.Text = "Run Diagnostics";
            this.buttonRunDiagnostics.UseVisualStyleBackColor = true;
            this.buttonRunDiagnostics.Click += new System.EventHandler(this.buttonRunDiagnostics_Click);
            // 
            // buttonPower
            // 
            this.buttonPower.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonPower.Location = new System.Drawing.Point(229, 242);
            this.buttonPower.Name = "buttonPower";
            this.buttonPower.Size = new System.Drawing.Size(93, 23);
            this.buttonPower.TabIndex = 38;
            this.buttonPower.Text = "Power Off";
            this.buttonPower.UseVisualStyleBackColor = true;
            this.buttonPower.Click += new System.EventHandler(this.buttonPower_Click);
            // 
            // MassNotificationUserControlStatusAmplifier
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = className;
            this.Size = new System.Drawing.Size(424, 268);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
