/*
 * Shows a mass notification device's status as a two-column grid, one row per
 * StatusDetailsFieldType member, and manages up to three non-modal child dialogs for the same
 * device. When the base class reports that the device or one of its properties changed,
 * HandleDevicePropertyChanged reads the device's StatusDetails, version, free space and
 * active-driver mask, and formats each into a row. Rows with faults are colored with the error or
 * warning color. Child dialogs are created on demand and tracked in fields. Those fields are
 * cleared when a dialog closes, and the dialogs get the current device, enabled state and disposal
 * from this control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using CommonControls;
using CommonControls.Properties;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using MassNotificationControls.Forms;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Summary description for MassNotificationUserControlDetailedStatus.
    /// </summary>
    [DefaultEvent("ButtonConnectClick")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlDetailedStatus : CommonControls.UserControls.DeviceUserControlDataGridView
    {
        #region Class Data Members

        /// <summary>
        /// Used as the prefix of every trace message and as the control's Name in
        /// InitializeComponent.
        /// </summary>
        private const string className = "MassNotificationUserControlDetailedStatus";
        private const int toolTipOffsetX = 0;
        /// <summary>
        /// Besides its name, this value (32) is the offset added in the Fahrenheit conversion in
        /// updateStatusDetails.
        /// </summary>
        private const int toolTipOffsetY = 32;

        /// <summary>
        /// Child dialogs, each null until first shown. disposeForm sets a field back to null when
        /// its form closes, so the next show creates a fresh dialog.
        /// </summary>
        private MassNotificationDialogDetailedStatusDio formDioFlags = null;
        private MassNotificationDialogDetailedStatus formStatusDetails = null;
        private MassNotificationDialogStatusFlags formStatusFlags = null;

        #endregion Class Data Members

        #region Events

        /// <summary>
        /// Raised with null EventArgs when the user clicks any cell in the DIO state row.
        /// </summary>
        public event EventHandler ShowFormDioFlags;

        #endregion Events

        #region Properties

        /// <summary>
        /// Casts the base Device with 'as', so this returns null when no device is set or the
        /// device is not an IMassNotificationDevice; setting it assigns Device, which leads to
        /// HandleDeviceChanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public MassNotificationLibrary.Devices.IMassNotificationDevice MassNotifier
        {
            get { return Device as MassNotificationLibrary.Devices.IMassNotificationDevice; }
            set { Device = value; }
        }

        /// <summary>
        /// Each string property below reads or writes the value cell of the row whose index equals
        /// the matching StatusDetailsFieldType value. This depends on InitializeDataGridView having
        /// built the rows in enum order.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string DataAcquisitionModuleStatus
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Data_Acquisition_Module_Status); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Data_Acquisition_Module_Status, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string DioState
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.DIO_state); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.DIO_state, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Temperature
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Temperature); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Temperature, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string BatteryCharge
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Battery_charge); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Battery_charge, value); }
        }

        /// <summary>
        /// Stored as text in the grid: the setter writes value.ToString() and the getter parses the
        /// row back through GetDataGridViewRowInt.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int AmplifierCount
        {
            get { return GetDataGridViewRowInt((int)StatusDetailsFieldType.Amplifier_count); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Amplifier_count, value.ToString()); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string AmplifierStatus
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Amplifier_faults); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Amplifier_faults, value); }
        }

        /// <summary>
        /// Like AmplifierCount, the count is stored as text in its row and read back as an int.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int DriverCount
        {
            get { return GetDataGridViewRowInt((int)StatusDetailsFieldType.Driver_count); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Driver_count, value.ToString()); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string DriverStatus
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Driver_faults); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Driver_faults, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string DriversActive
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Drivers_Active); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Drivers_Active, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Latitude
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Latitude); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Latitude, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Longitude
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Longitude); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Longitude, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string FreeSpace
        {
            get { return GetDataGridViewRowValue((int)StatusDetailsFieldType.Free_Space); }
            protected set { SetDataGridViewRowValue((int)StatusDetailsFieldType.Free_Space, value); }
        }

        #endregion Properties

        #region Enumerations

        /// <summary>
        /// The order of members is the order of grid rows. InitializeDataGridView builds one row
        /// per name, and every property and cell handler uses the integer value as the row index.
        /// Inserting or reordering members therefore moves rows, and every index-based lookup moves
        /// with them.
        /// </summary>
        public enum StatusDetailsFieldType
        {
            Data_Acquisition_Module_Status,
            DIO_state,
            Temperature,
            Battery_charge,
            Amplifier_count,
            Amplifier_faults,
            Driver_count,
            Driver_faults,
            Drivers_Active,
            Latitude,
            Longitude,
            Free_Space
        }

        #endregion Enumerations

        #region Component Designer Data

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion Component Designer Data

        #region Constructors

        /// <summary>
        /// The designer code must run first, because it configures DataGridViewMain and attaches
        /// the cell click and hover handlers. Only then can InitializeDataGridView fill in the
        /// rows. The three colors are what the base class applies when a row is put in the error or
        /// warning state, or cleared.
        /// </summary>
        public MassNotificationUserControlDetailedStatus()
        {
            string methodName = "::MassNotificationUserControlDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            InitializeDataGridView();

            // Set the colors
            ErrorColor = Color.Red;
            WarningColor = Color.Yellow;
            DefaultColor = Color.White;
        }

        #endregion Constructors

        #region Test Methods

        /// <summary>
        /// Fills the grid from a supplied StatusDetailsType without a connected device. It passes
        /// an empty device version, so the module status is shown by name rather than as a hex
        /// code. Enable is called last because the row contents are set while the control is still
        /// in its reset state.
        /// </summary>
        public void Test(StatusDetailsType statusDetails)
        {
            string methodName = "::Test";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // Reset to defaults.
            UpdateDataGridViewState();
            // Rebuilds every row with an empty value, so fields that updateStatusDetails does not
            // touch (Free Space, Drivers Active) start blank.
            InitializeDataGridView();

            // Update the status details
            updateStatusDetails(statusDetails, string.Empty);

            // This method is called after connecting to make sure that things are
            // turned on.  The relies on the enabled property to set/clear items.
            Enable();
        }

        #endregion Test Methods

        #region Methods

        /// <summary>
        /// Passes the enabled state on to any child dialog that currently exists, so open dialogs
        /// follow this control.
        /// </summary>
        public override void SetNativeEnabled(bool enabled)
        {
            string methodName = "::SetNativeEnabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // base class.
            base.SetNativeEnabled(enabled);

            if (formDioFlags != null)
            {
                formDioFlags.SetNativeEnabled(enabled);
            }

            if (formStatusDetails != null)
            {
                formStatusDetails.SetNativeEnabled(enabled);
            }

            if (formStatusFlags != null)
            {
                formStatusFlags.SetNativeEnabled(enabled);
            }
        }

        /// <summary>
        /// Gives each open child dialog the new device so it stops showing the previous device's
        /// data. Dialogs that are not open receive the device when they are created in the show
        /// methods.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            string methodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // Base class
            base.HandleDeviceChanged();

            if (formStatusDetails != null)
            {
                formStatusDetails.MassNotifier = MassNotifier;
            }

            if (formDioFlags != null)
            {
                formDioFlags.MassNotifier = MassNotifier;
            }

            if (formStatusFlags != null)
            {
                formStatusFlags.MassNotifier = MassNotifier;
            }
        }

        /// <summary>
        /// Refreshes the whole grid on any device property change, whatever the property name. The
        /// refresh order is: status rows from StatusDetails, then Free Space, then Drivers Active.
        /// The last two read values straight from the device rather than from StatusDetails.
        /// </summary>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // Base class
            base.HandleDevicePropertyChanged(propertyName);

            // If this control is not visible, do not attempt to do anything.
            if (Parent == null
                    || !Parent.Visible
                    || DataGridViewMain == null
                    || DataGridViewMain.RowCount <= 0
                )
            {
                // Skips the refresh while the parent is hidden or before the rows exist. Otherwise
                // the row-index setters would have no row to write into.
                return;
            }

            // Handle disabling the control due to a disconnected service.
            if (MassNotifier == null || MassNotifier.NotConnected == true)
            {
                // With no device or a disconnected one, all values are blanked by rebuilding the
                // rows, and the control is disabled. Enable is only reached on the next change
                // that finds the device connected.
                InitializeDataGridView();
                Disable();
                return;
            }

            // Enable the service control.
            Enable();

            // Update the status details
            updateStatusDetails(MassNotifier.StatusDetails, MassNotifier.DeviceVersion);

            // Update the free space.
            FreeSpace = MassNotifier.FreeSpace.ToString();

            // Update the off state driver count.
            setDriversActive(MassNotifier.StatusDetails);
        }

        /// <summary>
        /// Method to add the labels and text boxes.
        /// </summary>
        protected override void InitializeDataGridView()
        {
            // Clears the grid and adds one row per StatusDetailsFieldType name. The label column
            // is the name with underscores turned into spaces (Battery_charge becomes "Battery
            // charge"), and the value column is empty. Any failure is traced and swallowed, which
            // can leave the grid with fewer rows. HandleDevicePropertyChanged then skips
            // refreshing only when the row count is zero.
            string methodName = "::InitializeDataGridView";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            try
            {
                this.DataGridViewMain.Rows.Clear();

                string[] labels = System.Enum.GetNames(typeof(StatusDetailsFieldType));

                for (int rowIndex = 0; rowIndex < labels.Length; rowIndex++)
                {
                    // Row index equals the enum member's position, because GetNames returns the
                    // names in the order of their values.
                    DataGridViewMain.Rows.Add(new object[] { labels[rowIndex].Replace('_', ' '), string.Empty });
                }

                // Resizes the grid height to fit the rows just added.
                AutoSizeDataGridViewHeight();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceBits.Error,
                    className + methodName + ": " + ex.ToString());
            }
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Closes and disposes every child dialog that still exists, and is called from Dispose.
        /// Close on a shown form raises FormClosed, which can already dispose the form and null the
        /// field. The disposeForm call that follows returns early if the form is already disposed.
        /// </summary>
        private void dispose()
        {
            string methodName = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // Close the form and cleanup
            if (formStatusDetails != null && !formStatusDetails.IsDisposed)
            {
                formStatusDetails.Close();
                disposeForm(formStatusDetails);
            }

            if (formDioFlags != null && !formDioFlags.IsDisposed)
            {
                formDioFlags.Close();
                disposeForm(formDioFlags);
            }

            if (formStatusFlags != null && !formStatusFlags.IsDisposed)
            {
                formStatusFlags.Close();
                disposeForm(formStatusFlags);
            }
        }

        /// <summary>
        /// Writes the StatusDetails fields into their rows and sets the error or warning color
        /// where a field shows a fault. A null status blanks every row instead. When the module is
        /// not Active, Temperature, Amplifier faults and Driver faults are shown empty. Latitude,
        /// longitude, counts and battery are written regardless of module state.
        /// </summary>
        private void updateStatusDetails(StatusDetailsType statusDetails, string deviceVersion)
        {
            string methodName = "::updateStatusDetails";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (statusDetails == null)
            {
                InitializeDataGridView();
                return;
            }

            // For this exact version string, the module status is shown as its numeric value
            // instead of its enum name: it is cast to byte and written as four hex digits, so a
            // value of 3 displays as "0x0003".
            if (deviceVersion == "FF.FF.FF.FF")
            {
                DataAcquisitionModuleStatus = "0x" + ((byte)statusDetails.DataAcquisitionModuleStatus).ToString("X4");
                ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.DIO_state);
            }
            else
            {
                // For any other version string, the module status is shown by enum name. The row
                // is colored as an error only when the status is Faulted.
                if (statusDetails.DataAcquisitionModuleStatus == DataAcquisitionModuleStatusType.Faulted)
                {
                    DataAcquisitionModuleStatus = statusDetails.DataAcquisitionModuleStatus.ToString();
                    SetDataGridViewRowErrorState((int)StatusDetailsFieldType.Data_Acquisition_Module_Status);
                }
                else
                {
                    DataAcquisitionModuleStatus = statusDetails.DataAcquisitionModuleStatus.ToString();
                    ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.Data_Acquisition_Module_Status);
                }
            }

            // AmplifierCount is written before setAmplifierStatus runs, but that method loops over
            // the device's own AmplifierCount, not this row.
            AmplifierCount = statusDetails.AmplifierCount;

            setAmplifierStatus(statusDetails);

            // The DIO state gets special treatment.
            if (statusDetails.DioAlerts.Fan1RotorLocked || statusDetails.DioAlerts.Fan2RotorLocked)
            {
                DioState = statusDetails.DioAlerts.ToString();
                SetDataGridViewRowErrorState((int)StatusDetailsFieldType.DIO_state);
            }
            else if (statusDetails.DioAlerts.DioFlagsRaw > 0)
            {
                DioState = statusDetails.DioAlerts.ToString();
                SetDataGridViewRowWarningState((int)StatusDetailsFieldType.DIO_state);
            }
            else
            {
                DioState = string.Empty;
                ClearDataGridViewRowErrorState((int)StatusDetailsFieldType.DIO_state);
            }

            DriverCount = statusDetails.DriverCount;
            setDriverStatus(statusDetails);

            // Coordinates are shown with exactly six decimal places, for example 12.5 becomes
            // "12.500000".
            Latitude = statusDetails.Latitude.ToString("0.000000");
            Longitude = statusDetails.Longitude.ToString("0.000000");

            // The temperature is shown only while the module is Active, in the unit chosen by the
            // application setting.
            if (statusDetails.DataAcquisitionModuleStatus != DataAcquisitionModuleStatusType.Active)
            {
                Temperature = string.Empty;
            }
            else if (Settings.Default.SettingTemperatureFahrenheit)
            {
                // The reading is multiplied by 9, divided by 5.0, rounded, and then the 32 held in
                // toolTipOffsetY is added. For example, 25 gives 225 / 5.0 = 45, plus 32 = 77,
                // shown as "77 °F".
                Temperature = (toolTipOffsetY + (int)Math.Round((statusDetails.Temperature * 9) / 5.0)) + " °F";
            }
            else
            {
                Temperature = (statusDetails.Temperature) + " °C";
            }

            BatteryCharge = statusDetails.BatteryCharge + " %";
        }

        /// <summary>
        /// Lists the amplifiers whose fault bit is set, numbered from 1, for example bits 0 and 2
        /// give "Amplifier 1, Amplifier 3" using the resource word. It shows the resource "None"
        /// when the mask is empty, and blanks the row if there is no device or the module is not
        /// Active.
        /// </summary>
        private void setAmplifierStatus(StatusDetailsType statusDetails)
        {
            string methodName = "::setAmplifierStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (MassNotifier == null)
            {
                AmplifierStatus = string.Empty;
                return;
            }

            if (statusDetails.DataAcquisitionModuleStatus != DataAcquisitionModuleStatusType.Active)
            {
                AmplifierStatus = string.Empty;
            }
            else if (statusDetails.AmplifierStatus.Mask == BitFlag16.None)
            {
                AmplifierStatus = StringResourceManager.Instance.None;
            }
            else
            {
                int driverCount = 0;
                string statusString = string.Empty;
                // Only the first MassNotifier.AmplifierCount bits are checked. Fault bits above
                // the device's amplifier count are not listed.
                for (int index = 0; index < MassNotifier.AmplifierCount; index++)
                {
                    if (statusDetails.AmplifierStatus[index])
                    {
                        statusString += StringResourceManager.Instance.Amplifier
                            + " " + (index + 1).ToString().Replace('_', ' ') + ", ";

                        driverCount++;
                    }
                }

                // Each entry is appended with a trailing ", ", so cutting at the last comma drops
                // the final separator. The check is needed because when no bit inside the count is
                // set, the string is empty and LastIndexOf would return -1.
                if (statusString.Contains(","))
                {
                    statusString = statusString.Substring(0, statusString.LastIndexOf(','));
                }

                AmplifierStatus = statusString;
            }
        }

        /// <summary>
        /// Builds the Drivers Active row from the device's live DriversActive mask and DriverCount,
        /// not from StatusDetails. StatusDetails is used only to check that the module is Active.
        /// The list format matches setAmplifierStatus, for example "Driver 2, Driver 5".
        /// </summary>
        private void setDriversActive(StatusDetailsType statusDetails)
        {
            string methodName = "::setDriversActive";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (MassNotifier == null)
            {
                DriversActive = string.Empty;
            }

            if (statusDetails.DataAcquisitionModuleStatus != DataAcquisitionModuleStatusType.Active)
            {
                DriversActive = string.Empty;
            }
            else if (MassNotifier.DriversActive.Mask == BitFlag32.None)
            {
                DriversActive = StringResourceManager.Instance.None;
            }
            else
            {
                int driverCount = 0;
                string statusString = string.Empty;
                // Bits at or above MassNotifier.DriverCount are never listed, even if set in the
                // mask.
                for (int index = 0; index < MassNotifier.DriverCount; index++)
                {
                    if (MassNotifier.DriversActive[index])
                    {
                        statusString += StringResourceManager.Instance.Driver
                            + " " + (index + 1).ToString().Replace('_', ' ') + ", ";

                        driverCount++;
                    }
                }

                // Removes the trailing ", " left by the loop, and is skipped when no listed bit
                // was set.
                if (statusString.Contains(","))
                {
                    statusString = statusString.Substring(0, statusString.LastIndexOf(','));
                }

                DriversActive = statusString;
            }
        }

        /// <summary>
        /// Lists the faulted drivers from StatusDetails.DriverStatus, limited to the first
        /// StatusDetails.DriverCount bits. It shows "None" for an empty mask and blanks the row
        /// when the module is not Active.
        /// </summary>
        private void setDriverStatus(StatusDetailsType statusDetails)
        {
            string methodName = "::setDriverStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (MassNotifier == null)
            {
                DriverStatus = string.Empty;
            }

            if (statusDetails.DataAcquisitionModuleStatus != DataAcquisitionModuleStatusType.Active)
            {
                DriverStatus = string.Empty;
            }
            else if (statusDetails.DriverStatus.Mask == BitFlag32.None)
            {
                DriverStatus = StringResourceManager.Instance.None;
            }
            else
            {
                int driverCount = 0;
                string statusString = string.Empty;
                for (int index = 0; index < statusDetails.DriverCount; index++)
                {
                    if (statusDetails.DriverStatus[index])
                    {
                        statusString += StringResourceManager.Instance.Driver
                             + " " + (index + 1).ToString().Replace('_', ' ') + ", ";

                        driverCount++;
                    }
                }

                // Cuts off the final separator so the text ends at the last driver number.
                if (statusString.Contains(","))
                {
                    statusString = statusString.Substring(0, statusString.LastIndexOf(','));
                }

                DriverStatus = statusString;
            }
        }

        /// <summary>
        /// Creates and shows the DIO dialog once. Later calls only bring the existing one to the
        /// front. This check tests only for null, so it depends on disposeForm clearing the field
        /// when the dialog closes.
        /// </summary>
        private void showFormDioFlags()
        {
            string methodName = "::showFormDioFlags";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // NOTE: Because the detailed status dialog is so large, it has to be non-modal.
            // This way, the user can move the dialog off to the side of the screen while
            // controling other aspects of the system.
            if (formDioFlags == null)
            {
                formDioFlags = new MassNotificationDialogDetailedStatusDio();
                formDioFlags.MassNotifier = MassNotifier;
                // The closed handler disposes the dialog and clears this field, so the next call
                // creates a new one.
                formDioFlags.FormClosed += new FormClosedEventHandler(form_FormClosed);

                SetChildFormStartPosition(formDioFlags);
                formDioFlags.Show();
            }
            else
            {
                formDioFlags.BringToFront();
            }
        }

        /// <summary>
        /// Creates the detailed status dialog when none exists or the previous one was disposed,
        /// and otherwise raises the existing one. The new dialog gets the current device and a
        /// positioned start location before Show.
        /// </summary>
        private void showFormStatusDetails()
        {
            string methodName = "::showFormStatusDetails";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // NOTE: Because the detailed status dialog is so large, it has to be non-modal.
            // This way, the user can move the dialog off to the side of the screen while
            // controling other aspects of the system.
            if (formStatusDetails == null || formStatusDetails.IsDisposed)
            {
                formStatusDetails = new MassNotificationDialogDetailedStatus();
                formStatusDetails.MassNotifier = MassNotifier;
                formStatusDetails.FormClosed += new FormClosedEventHandler(form_FormClosed);

                SetChildFormStartPosition(formStatusDetails);
                formStatusDetails.Show();
            }
            else
            {
                formStatusDetails.BringToFront();
            }
        }

        /// <summary>
        /// Same create-or-raise pattern as the other show methods, for the status flags dialog.
        /// </summary>
        private void showFormStatusFlags()
        {
            string methodName = "::showFormStatusFlags";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // NOTE: Because the detailed status dialog is so large, it has to be non-modal.
            // This way, the user can move the dialog off to the side of the screen while
            // controling other aspects of the system.
            if (formStatusFlags == null || formStatusFlags.IsDisposed)
            {
                formStatusFlags = new MassNotificationDialogStatusFlags();
                formStatusFlags.MassNotifier = MassNotifier;
                formStatusFlags.FormClosed += new FormClosedEventHandler(form_FormClosed);

                SetChildFormStartPosition(formStatusFlags);
                formStatusFlags.Show();
            }
            else
            {
                formStatusFlags.BringToFront();
            }
        }

        /// <summary>
        /// Disposes the given form, then sets whichever of the three fields points to it back to
        /// null. The reference comparisons still work after Dispose, because only the object's
        /// state changes, not its identity. Null or already disposed forms are ignored, which makes
        /// repeated calls from FormClosed and from dispose harmless.
        /// </summary>
        private void disposeForm(Form form)
        {
            string methodName = "::formStatusDetailsDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (form == null || form.IsDisposed)
            {
                return;
            }

            // Close the form and cleanup
            form.Dispose();

            if (form == formStatusDetails)
            {
                formStatusDetails = null;
            }
            
            if (form == formDioFlags)
            {
                formDioFlags = null;
            }

            if (form == formStatusFlags)
            {
                formStatusFlags = null;
            }
        }

        #endregion Private Methods

        #region Events

        /// <summary>
        /// Attached to every child dialog's FormClosed, so a dialog the user closes is disposed and
        /// its field is released.
        /// </summary>
        private void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            string methodName = "::form_FormClosed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // Cleanup the form.
            disposeForm(sender as Form);
        }

        /// <summary>
        /// Clicks anywhere in the DIO state row, including its label cell, only raise
        /// ShowFormDioFlags. Opening a dialog is left to the event's subscriber.
        /// </summary>
        private void dataGridViewMain_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            string methodName = "::dataGridViewMain_CellClick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            // The enum value doubles as the row index here. Header clicks give a row index of -1
            // and never match.
            if (e.RowIndex == (int)StatusDetailsFieldType.DIO_state)
            {
                if (ShowFormDioFlags != null)
                {
                    ShowFormDioFlags(this, null);
                }
            }
        }

        /// <summary>
        /// Together with CellMouseEnter, this shows a hand cursor only while the pointer is over
        /// the clickable DIO state row.
        /// </summary>
        private void dataGridViewMain_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            string methodName = "::dataGridViewMain_CellMouseLeave";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (e.RowIndex == (int)StatusDetailsFieldType.DIO_state)
            {
                Cursor = Cursors.Default;
            }
        }

        private void dataGridViewMain_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            string methodName = "::dataGridViewMain_CellMouseEnter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceBits.ClassEntryAndExit,
                className + methodName);

            if (e.RowIndex == (int)StatusDetailsFieldType.DIO_state)
            {
                Cursor = Cursors.Hand;
            }
        }

        #endregion Events
         
        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal. The child dialogs are
            // closed after the base disposal in both the disposing and finalizer paths.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);

            dispose();
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewMain
            // 
            this.DataGridViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataGridViewMain.Size = new System.Drawing.Size(424, 275);
            this.DataGridViewMain.CellClick += new DataGridViewCellEventHandler(this.dataGridViewMain_CellClick);
            this.DataGridViewMain.CellMouseEnter += new DataGridViewCellEventHandler(this.dataGridViewMain_CellMouseEnter);
            this.DataGridViewMain.CellMouseLeave += new DataGridViewCellEventHandler(this.dataGridViewMain_CellMouseLeave);
            // 
            // panelMain
            // 
            this.PanelMain.Size = new System.Drawing.Size(424, 275);
            // 
            // MassNotificationUserControlDetailedStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = className;
            this.Size = new System.Drawing.Size(424, 275);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
