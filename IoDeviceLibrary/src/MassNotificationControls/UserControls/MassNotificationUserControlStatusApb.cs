/*
 * Shows the live status of one amplifier of a mass notification device in a grid, and offers
 * buttons that run a diagnostic on that amplifier or switch its power. When a device property
 * changes, HandleDevicePropertyChanged checks that the control is visible, the device is connected
 * and AmplifierNumber is inside the device's amplifier list. It then hands that amplifier's
 * details to updateStatus, which writes each field into the grid and colours rows as error,
 * warning or normal. updateStatus also records the power state in ampOn, which the power button
 * later reads to decide whether to switch the amplifier on or off. Test feeds a details object
 * through the same display path without reading it from the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MassNotificationControls.UserControls
{
    [ComVisible(false), DefaultEvent("ButtonConnectClick")]
    public class MassNotificationUserControlStatusApb : CommonControls.UserControls.DeviceUserControlDataGridView
    {
        /// <summary>
        /// Used as the prefix of every trace message and as the control's Name in the designer
        /// code.
        /// </summary>
        private const string className = "MassNotificationUserControlStatusApb";

        /// <summary>
        /// Each member's position decides where its field sits in the grid. Even positions start a
        /// new row and odd ones share the row before them, so inserting or reordering a member
        /// moves every later field and changes which fields share a row.
        /// </summary>
        public enum StatusDetailsFieldType
        {
            Amplifier_Number,       // 0
            Status,
            FW_Version,
            Fault_Detail,
            Attenuation,
            Mute_State,             // 5
            Input_Mode,
            SD_Card,
            Master_Gain,
            Mixer_1_Gain,
            Mixer_2_Gain,           // 10
            Mixer_3_Gain,
            Mixer_4_Gain,
            Usb_Input_Gain,
            Ana_Input_Gain,
            Clip_Counter,           // 15
            blank,                  // 16 blank entry for text additions
        }

        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public MassNotificationLibrary.Devices.IMassNotificationDevice MassNotifier
        {
            // Is null when no device is attached or the device does not implement the mass
            // notification interface, so every caller checks for null before using it.
            get { return Device as MassNotificationLibrary.Devices.IMassNotificationDevice; }
        }
        /// <summary>
        /// Zero-based index that selects the entry of AmplifierDetailsList shown here and the bit
        /// used in the diagnostic and power masks. The setter does no range check; an index past
        /// the end of the list is caught in HandleDevicePropertyChanged, which blanks and disables
        /// the control.
        /// </summary>
        [DefaultValue(0), Category("Values"),
        Description("The amplifier number this control represents (zero based)")]
        public int AmplifierNumber
        {
            get => amplifierNumber;
            set => amplifierNumber = value;
        }
        #region public status members.

        /// <summary>
        /// Each status property reads or writes the grid cell for its enum field through the base
        /// class's row helpers. Setters are protected, so only this class and subclasses change
        /// what is displayed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string DetailsAmplifierNumber
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Amplifier_Number);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Amplifier_Number, value);
        }
        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string Status
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Status);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Status, value);
        }
        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string FwVersion
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.FW_Version);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.FW_Version, value);
        }
        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string FaultDetail
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Fault_Detail);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Fault_Detail, value);
        }
        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string Attenuation
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Attenuation);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Attenuation, value);
        }
        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string MuteState
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Mute_State);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Mute_State, value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string InputMode
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Input_Mode);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Input_Mode, value);
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string SdCard
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.SD_Card);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.SD_Card, value);
        }

        /// <summary>
        /// The value of this field and the ones that follow are shown as plain text; updateStatus
        /// blanks all of them when the backplane communication fault is set.
        /// </summary>
        public string MasterGain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Master_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Master_Gain, value);
        }
        public string Mixer1Gain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_1_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_1_Gain, value);
        }
        public string Mixer2Gain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_2_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_2_Gain, value);
        }
        public string Mixer3Gain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_3_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_3_Gain, value);
        }
        public string Mixer4Gain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_4_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Mixer_4_Gain, value);
        }
        public string UsbInputGain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Usb_Input_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Usb_Input_Gain, value);
        }
        public string AnaInputGain
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Ana_Input_Gain);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Ana_Input_Gain, value);
        }
        public string ClipCounter
        {
            get => GetDataGridViewRowValue((int)StatusDetailsFieldType.Clip_Counter);
            protected set => SetDataGridViewRowValue((int)StatusDetailsFieldType.Clip_Counter, value);
        }
        #endregion public status members.

        #region constructor & device methods.
        /// <summary>
        /// The order matters: InitializeComponent must run first because initializeLocale sets text
        /// on its buttons and InitializeDataGridView uses its Column3 and Column4.
        /// </summary>
        public MassNotificationUserControlStatusApb()
        {
            string scopeName = "::MassNotificationUserControlStatusApb";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            InitializeComponent();

            this.initializeLocale();

            this.AmplifierNumber = 0;
            // Builds the labelled rows, so the RowCount guard in HandleDevicePropertyChanged
            // passes once the control is shown.
            this.InitializeDataGridView();

            // The colours the base class's error, warning and clear row-state helpers apply.
            this.ErrorColor         = Color.Red;
            this.WarningColor       = Color.Yellow;
            this.DefaultColor       = Color.White;
        }

        /// <summary>
        /// Shows the given details as if they came from the device. The grid is rebuilt first, so
        /// labels are restored and any values and row colours from an earlier update are removed
        /// before updateStatus writes the new ones.
        /// </summary>
        public void Test(MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbDetailsType amplifierDetails)
        {
            string scopeName = "::Test";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            // Reset error state.
            UpdateDataGridViewState();
            InitializeDataGridView();

            // status control updates.
            this.updateStatus(amplifierDetails);

            // Device is open enable controls.
            this.Enable();
        }
        /// <summary>
        /// Only adds a trace entry and defers to the base class.
        /// </summary>
        public override void SetNativeEnabled(bool enabled)
        {
            string scopeName = "::SetNativeEnabled";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            base.SetNativeEnabled(enabled);
        }
        /// <summary>
        /// Only adds a trace entry; the base class handles the device change.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            string scopeName = "::HandleDeviceChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            base.HandleDeviceChanged();
        }
        /// <summary>
        /// Runs on every device property change, whatever the property, and refreshes the entire
        /// amplifier display from the device's current details.
        /// </summary>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            string scopeName = "::HandleDevicePropertyChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            base.HandleDevicePropertyChanged(propertyName);

            // ignore updates if control does not belong to visible parent.
            if ((this.Parent == null) || !this.Parent.Visible || (this.DataGridViewMain == null) || (this.DataGridViewMain.RowCount <= 0))
            {
                return;
            }
            // Device exists and is connected.
            if ((this.MassNotifier == null) || this.MassNotifier.NotConnected)
            {
                // Rebuilding the grid leaves only labels, so a disconnected device shows no stale
                // values.
                this.InitializeDataGridView();
                this.Disable();
                return;
            }
            // Device is open enable controls.
            this.Enable();

            // The list length comes from the device. For example, with three amplifiers only
            // numbers 0, 1 and 2 pass; AmplifierNumber 3 logs a warning and disables the control.
            int amplifierCount = this.MassNotifier.AmplifierDetailsList.Count;
            if (this.AmplifierNumber >= amplifierCount)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, CommonLibrary.ETraceEvents.TEV_WARNINGS, className + scopeName + ": this.MassNotifier.AmplifierDetailsList.Count: " + amplifierCount.ToString() + ", AmplifierNumber: " + this.AmplifierNumber.ToString());
                this.InitializeDataGridView();
                this.Disable();
                return;
            }

            // The list entry is cast to the APB details type that updateStatus expects.
            var amplifierDetails = (MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbDetailsType)this.MassNotifier.AmplifierDetailsList[this.AmplifierNumber];
            this.updateStatus(amplifierDetails);
        }
        #endregion constructor & device methods.

        #region private & protected methods.
        private const int toolTipOffsetX = 0 /* pixels */;
        private const int toolTipOffsetY = 32 /* pixels */;

        /// <summary>
        /// Writes every field of one amplifier into the grid and sets row colours. A null argument
        /// blanks the grid and disables the control instead.
        /// </summary>
        private void updateStatus(MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbDetailsType amplifierDetails)
        {
            string scopeName = "::updateStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            if (amplifierDetails == null)
            {
                this.InitializeDataGridView();
                this.Disable();
                return;
            }

            this.DetailsAmplifierNumber = amplifierDetails.AmplifierNumber.ToString();
            this.Status = amplifierDetails.Status.ToString();
            // Also keeps ampOn and the power button text in step with the device, so the next
            // power click switches to the other state.
            if (!amplifierDetails.AmpPowerOn)
            {
                SetDataGridViewRowErrorState((int)StatusDetailsFieldType.Status);
                buttonPower.Text = CommonControls.StringResourceManager.GetString("StringPowerOn");
                ampOn = false;
            }
            else
            {
                buttonPower.Text = CommonControls.StringResourceManager.GetString("StringPowerOff");
                ampOn = true;
            }
            // Sets the Status row colour from the operational status: fatally faulted is an error,
            // faulted is a warning, any other status clears it.
            if (amplifierDetails.Status == CommonLibrary.Protocol.OperationalStatusType.FATALLY_FAULTED)
            {
                SetDataGridViewRowErrorState((int)StatusDetailsFieldType.Status);
            }
            else if (amplifierDetails.Status == CommonLibrary.Protocol.OperationalStatusType.FAULTED)
            {
                SetDataGridViewRowWarningState((int)StatusDetailsFieldType.Status);
            }
            else
            {
                ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.Status);
            }
            // When the backplane communication fault flag is set, only the amplifier number,
            // status and fault detail stay meaningful, so every other value is blanked.
            if (amplifierDetails.FaultDetail.HasFlag(MassNotificationLibrary.Protocol.Telvotec.AmplifierFaultFlagsValueType.CommErrorD2Backplane))
            {
                this.FaultDetail = amplifierDetails.FaultDetail.ToString();
                this.Attenuation = "";
                this.MuteState = "";
                this.InputMode = "";
                this.SdCard = "";
                this.MasterGain = "";
                this.Mixer1Gain = "";
                this.Mixer2Gain = "";
                this.Mixer3Gain = "";
                this.Mixer4Gain = "";
                this.AnaInputGain = "";
                this.UsbInputGain = "";

                //  clear these values after overwrite, so we don't pick up WARNING state.
                ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.SD_Card);
                ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.Mute_State);
                // The firmware version and clip counter are blanked too, leaving only the
                // amplifier number, status and fault detail filled in.
                this.FwVersion      = "";
                this.ClipCounter    = "";
            }
            else
            {
                // Normal path: every field is written from the details, and the clip counter, SD
                // card and mute rows get colours based on their values.
                this.FwVersion      = amplifierDetails.FwVersion;
                this.FaultDetail    = amplifierDetails.FaultDetail.ToString();
                this.Attenuation    = amplifierDetails.Attenuation.ToString();
                // Converts the numeric mute value to a boolean, so zero shows as False and any
                // other value as True.
                this.MuteState      = Convert.ToBoolean(amplifierDetails.MuteState).ToString();
                this.InputMode      = amplifierDetails.InputMode.ToString();
                this.SdCard         = amplifierDetails.SdCard.ToString();

                // The seven gain rows come from the MixerGains group of the details.
                this.MasterGain     = amplifierDetails.MixerGains.Master.ToString();
                this.Mixer1Gain     = amplifierDetails.MixerGains.Mixer1.ToString();
                this.Mixer2Gain     = amplifierDetails.MixerGains.Mixer2.ToString();
                this.Mixer3Gain     = amplifierDetails.MixerGains.Mixer3.ToString();
                this.Mixer4Gain     = amplifierDetails.MixerGains.Mixer4.ToString();
                this.AnaInputGain   = amplifierDetails.MixerGains.AnalogInput.ToString();
                this.UsbInputGain   = amplifierDetails.MixerGains.UsbInput.ToString();

                // The largest 32-bit value is shown as OVERFLOW with the error colour instead of
                // as a number.
                if (amplifierDetails.ClipCounter == UInt32.MaxValue)
                {
                    this.ClipCounter = "OVERFLOW";
                    SetDataGridViewRowErrorState((int)StatusDetailsFieldType.Clip_Counter);
                }
                else
                {
                    // A count over one million gets the warning colour. For example, 1000000 is
                    // cleared while 1000001 is a warning.
                    if (amplifierDetails.ClipCounter > 1000000)
                        SetDataGridViewRowWarningState((int)StatusDetailsFieldType.Clip_Counter);
                    else
                        ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.Clip_Counter);
                    this.ClipCounter = amplifierDetails.ClipCounter.ToString();
                }

                // A missing SD card is shown as a warning.
                if (!amplifierDetails.SdCard)
                    SetDataGridViewRowWarningState((int)StatusDetailsFieldType.SD_Card);
                else
                    ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.SD_Card);

                // Only a mute value of exactly 1 is shown as a warning, although the text written
                // above says True for any non-zero value.
                if (amplifierDetails.MuteState == 1)
                    SetDataGridViewRowWarningState((int)StatusDetailsFieldType.Mute_State);
                else
                    ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.Mute_State);
            }
        }
        /// <summary>
        /// Rebuilds the grid as label pairs: Column3 and Column4 are added back if absent, all rows
        /// are cleared, and each enum name becomes a label. This also removes every displayed
        /// value, which is why reset paths call it.
        /// </summary>
        protected override void InitializeDataGridView()
        {
            string scopeName = "::InitializeDataGridView";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            // new entries if needed.
            if (!this.DataGridViewMain.Columns.Contains(this.Column3))
            {
                this.DataGridViewMain.Columns.Add(this.Column3);
                // Columns[2] and Columns[3] refer to the columns just appended, which holds only
                // when the grid already has exactly the two base columns before them.
                this.DataGridViewMain.Columns[2].DisplayIndex = 2;
            }
            if (!this.DataGridViewMain.Columns.Contains(this.Column4))
            {
                this.DataGridViewMain.Columns.Add(this.Column4);
                this.DataGridViewMain.Columns[3].DisplayIndex = 3;
            }

            this.DataGridViewMain.Rows.Clear();
            // With 17 enum names this produces 9 rows, the last holding only the blank entry.
            var names = Enum.GetNames(typeof(StatusDetailsFieldType));
            for (int ii = 0; ii < names.Length; ii++)
            {
                // Underscores become spaces, so FW_Version is shown as FW Version.
                string name = names[ii].Replace('_', ' ');
                // The blank entry keeps its row but shows no label.
                if (ii == (int)StatusDetailsFieldType.blank)
                {
                    name = String.Empty;
                }
                if (ii % 2 == 0)
                {
                    // An even position starts a row with its label in cell 0; cells 1 to 3 start
                    // empty.
                    this.DataGridViewMain.Rows.Add(new object[] { name, String.Empty, String.Empty, String.Empty });
                }
                else
                {
                    // An odd position puts its label in cell 2 of the row just added. For example,
                    // Status (1) shares row 0 with Amplifier Number (0), and Clip Counter (15)
                    // shares row 7 with Ana Input Gain (14).
                    this.DataGridViewMain.Rows[this.DataGridViewMain.Rows.Count - 1].Cells[2].Value = name;
                }
            }
        }
        /// <summary>
        /// Loads the button captions from the shared string resources, replacing the designer's
        /// literal texts. The power button starts as a power-off button until updateStatus sets it
        /// from the device.
        /// </summary>
        private void initializeLocale()
        {
            buttonRunDiagnostics.Text = CommonControls.StringResourceManager.GetString("StringRunDiagnostics");
            buttonPower.Text = CommonControls.StringResourceManager.GetString("StringPowerOff");

        }
        /// <summary>
        /// Called last by Dispose; it only adds a trace entry.
        /// </summary>
        private void dispose()
        {
            string scopeName = "::dispose";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

        }
        /// <summary>
        /// Only adds a trace entry.
        /// </summary>
        private void massNotificationDialogAdcStatus_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            string scopeName = "::massNotificationDialogAdcStatus_FormClosed";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);
        }

        #endregion private & protected methods.

        /// <summary>
        /// Does nothing when no device is connected; otherwise it asks the device to run a
        /// diagnostic on this amplifier only.
        /// </summary>
        private void buttonRunDiagnostics_Click(object sender, System.EventArgs e)
        {
            string scopeName = "::buttonRunDiagnostics_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            if ((this.MassNotifier == null) || this.MassNotifier.NotConnected)
            {
                return;
            }
            // The mask is 1 shifted left by the amplifier number. For
            // amplifier 3 this gives 0x0008.
            MassNotificationLibrary.Protocol.Telvotec.DeviceIndicatorType amp =
                (MassNotificationLibrary.Protocol.Telvotec.DeviceIndicatorType)(UInt16)(0x0001 << this.AmplifierNumber);
            // Only amplifier numbers 0 to 15 fit in the 16-bit mask built above.
            this.MassNotifier.RunDeviceDiagnostic(amp);

        }
        /// <summary>
        /// Last power state shown by updateStatus, read by the power button to pick the new state.
        /// Before any update it is false, so a first click switches the amplifier on.
        /// </summary>
        private bool ampOn = false;
        /// <summary>
        /// Sends one power mask for all amplifiers: this amplifier's bit is the opposite of ampOn,
        /// and every other amplifier's bit keeps its current AmpPowerOn state.
        /// </summary>
        private void buttonPower_Click(object sender, System.EventArgs e)
        {
            string scopeName = "::buttonPower_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.ETraceEvents.TEV_VERBOSE, className + scopeName);

            if ((this.MassNotifier == null) || this.MassNotifier.NotConnected)
            {
                return;
            }

            CommonLibrary.BaseTypes.BitFlag16 power = CommonLibrary.BaseTypes.BitFlag16.None;
            // This amplifier's bit is set only when it is shown as off, which switches it on; when
            // it is shown as on the bit stays clear, which switches it off.
            power |= (CommonLibrary.BaseTypes.BitFlag16)(UInt16)(ampOn ? 0x0000 : (int)(0x0001 << amplifierNumber));
            foreach (MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbDetailsType details in this.MassNotifier.AmplifierDetailsList)
            {
                // This amplifier's own bit was already set above, so its current device state is
                // skipped here.
                if (details.AmplifierNumber == amplifierNumber)
                {
                    continue;
                }

                // For example, with amplifier 2 on and clicked, amplifier 0 on and amplifier 1
                // off, the mask ends as 0x0001: amplifier 0 stays on and amplifiers 1 and 2 are
                // off.
                power |= (CommonLibrary.BaseTypes.BitFlag16)(UInt16)((details.AmpPowerOn ? 0x0001 : 0x0000) << (int)(details.AmplifierNumber));
            }
            // The device receives the full mask, so amplifiers missing from the list get a cleared
            // bit.
            this.MassNotifier.SetDevicePower(power);

        }
        #region designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called from Dispose(), not from a
            // finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            // Runs after the base class has disposed the control.
            this.dispose();
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            // DataGridViewMain
            // 
            this.DataGridViewMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column4});
            this.DataGridViewMain.RowTemplate.Height = 24;
            this.DataGridViewMain.Size = new System.Drawing.Size(424, 232);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 100.1311F;
            // 
            // Column2
            // 
            this.Column2.FillWeight = 100.2364F;
            // 
            // PanelMain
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
            // MassNotificationUserControlStatusApb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = MassNotificationUserControlStatusApb.className;
            this.Size = new System.Drawing.Size(424, 268);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Component designer generated code
        #endregion designer

        /// <summary>
        /// Extra read-only grid columns that hold the second label and value of each row;
        /// InitializeDataGridView adds them back if they are missing.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.Button buttonRunDiagnostics;
        private System.Windows.Forms.Button buttonPower;
        /// <summary>
        /// Backing store of AmplifierNumber; the power button reads it directly instead of through
        /// the property.
        /// </summary>
        public int amplifierNumber;

        /// <summary>
        /// Designer component container, disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
