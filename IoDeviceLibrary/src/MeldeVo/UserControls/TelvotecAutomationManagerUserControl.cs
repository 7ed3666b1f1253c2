/*
 * Shows a Telvotec group manager's automation events in a grid and lets the user add, edit,
 * enable, remove, clear, import and export them. Assigning TelvotecGroupManager sets the base
 * DeviceManager, and HandleDeviceManagerChanged then binds the grid to the automation manager's
 * EventTable. Each add or edit goes through a modal TelvotecAutomationEventForm, then through the
 * automation manager, and is usually followed by SaveEvents, which hands persistence to the group
 * manager. Import accepts JSON lines or four comma-separated columns, and export writes Stringify
 * lines or a string list for ".old" files. When the event form reports changed cap message
 * triggers, every cap message event with a trigger has its alert refreshed.
 */
#define TRACE

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Runtime.InteropServices;                           //-- for ComVisible attribute
using System.Runtime.CompilerServices;                          //-- for CallerMemberName
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel;                                    //-- for EditorBrowsable and DesignerSerializationVisibility attributes
using static System.ComponentModel.EditorBrowsableState;
using static System.ComponentModel.DesignerSerializationVisibility;
using static System.Diagnostics.TraceEventType;
using static System.StringComparer;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Automation;
using ObneVex.Devices;
using ObneVex.Automation;
using CommonControls;
using CommonControls.Forms;
using CommonControls.UserControls.DeviceManagers;               //-- for DeviceManagerUserControl
using PanTiltLibrary.Protocol.Telvotec;                             //-- to resolve PanTiltLibrary.Protocol.Telvotec.DriveDetailStatusType.DriveDetailFlags type
using MeldeVo.Forms;

namespace MeldeVo.UserControls
{
    [ComVisible(false)]
    public partial class TelvotecAutomationManagerUserControl : CommonControls.UserControls.DeviceManagers.DeviceManagerUserControl
    {
        /// <summary>
        /// Prefixes every trace message in this class, and InitializeComponent also uses it as the
        /// control's Name.
        /// </summary>
        private const string    className                                   = "TelvotecAutomationManagerUserControl";

        //-- private const constants

        private const int       toolTipOffsetX                              = 0;
        /// <summary>
        /// Pixels added below the cursor when the column tool tip is placed, so the tip does not
        /// sit under the pointer.
        /// </summary>
        private const int       toolTipOffsetY                              = 32;

        //-- GroupConfiguration constraint constants

        private const int       MINIMUM_ROW_COUNT                           = 0;

        //-- private elements

        private EventHandler<EventDataRowChangeEventArgs>   automationEventRowChangedEventHandler;

        /// <summary>
        /// Column of the cell the tool tip was last shown for; -1 means no cell, which forces the
        /// next MouseMove over a cell to show the tip again.
        /// </summary>
        private int toolTipColumnIndex;

        /// <summary>
        /// Row half of the cached tool tip cell; it is compared together with toolTipColumnIndex.
        /// </summary>
        private int toolTipRowIndex;

        //-- dialogs

        private MessageDialog   panTiltErrorDialog;

        //-- data grid view controls

        private ContextMenuStrip contextMenuStripEvents;
        private ToolStripMenuItem addToolStripMenuItem;
        private DataGridView dataGridViewEvents;
        private ToolStripMenuItem removeToolStripMenuItem;
        private ToolTip toolTipEventsTableColumn;
        private ToolStripContainer toolStripContainer;
        private BindingNavigator bindingNavigatorAutomationEvents;
        private ToolStripButton bindingNavigatorAddNewItem;
        private ToolStripButton bindingNavigatorDeleteItem;
        private ToolStripButton toolStripButtonImport;
        private ToolStripButton toolStripButtonExport;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;
        private ToolStripButton toolStripButtonClear;
        private ToolStripSeparator toolStripSeparator2;

        //-- public properties

        //-- Loud Speaker Control device

        [EditorBrowsable(Advanced)]
        [DesignerSerializationVisibility(Hidden)]
        [Browsable(false)]
        public TelvotecGroupManager TelvotecGroupManager
        {
            // The base class stores the manager, so this getter yields null whenever the assigned
            // manager is not a TelvotecGroupManager.
            get { return DeviceManager as TelvotecGroupManager; }
            set { DeviceManager = value; }
        }

        //-- private properties

        [EditorBrowsable(Advanced)]
        [DesignerSerializationVisibility(Hidden)]
        [Browsable(false)]
        private IAutomationManager automationManager
        {
            get
            {
                // Null here means there is no automation manager, so every public action and the
                // import and export handlers check this property first and do nothing when it is
                // null.
                if (TelvotecGroupManager == null)
                {
                    return (null);
                }
                return (TelvotecGroupManager.AutomationManager);
            }
        }

        /// <summary>
        /// Container that owns the context menu, tool tip and binding navigator created in
        /// InitializeComponent; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        //-- public constructors

        public TelvotecAutomationManagerUserControl()
        {
            string MethodBase = "::TelvotecAutomationManagerUserControl";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            //-- initialize this controls components
            InitializeComponent();
            // Must follow InitializeComponent, because it overwrites the designer's literal texts
            // and file filters with resource strings.
            initializeLocale();

            // Sets grid selection and edit modes, and attaches the CellContentClick and
            // CellValueChanged handlers, which are not wired in InitializeComponent.
            initializeProperties();
        }

        //-- public methods

        public void AddEvent()
        {
            string MethodBase = "::AddEvent";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Without an automation manager there is nowhere to add the event, so the call is
            // traced as an error and ignored.
            if (automationManager == null)
            {
                Debugging.TRACE_EVENT(Error, 2, className + MethodBase);
                return;
            }

            // The as-cast yields null if CreateNewChildForm returns some other type.
            TelvotecAutomationEventForm eventForm = CreateNewChildForm(typeof(TelvotecAutomationEventForm)) as TelvotecAutomationEventForm;
            eventForm.TelvotecGroupManager = TelvotecGroupManager;
            // The default name comes from the grid row count: with 3 rows the form opens as "Event
            // 4". Existing names are not checked, so a name can repeat after a removal.
            eventForm.EventName = "Event " + ( dataGridViewEvents.Rows.Count + 1 ).ToString();

            DialogResult result = eventForm.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The event is stored only on OK. Saving right away keeps the persisted events in
                // step with the grid, and the delete controls are enabled once a row exists.
                automationManager.AddEvent(eventForm.Event);
                this.SaveEvents();
                updateRemoveControlEnableState();
            }

            //-- if cap messages were modified, update all control alerts
            if (eventForm.CapAutomationTriggersModified == true)
            {
                // This runs whatever the dialog result was, so trigger changes the form reports
                // are applied even after Cancel.
                foreach (IEvent evt in automationManager.Events)
                {
                    // Only EventCapMessage events carry a CapMessageTrigger, so all other event
                    // kinds are skipped.
                    if (!(evt is EventCapMessage)) continue;

                    //-- if no CapMessage trigger for this event then continue
                    if (((EventCapMessage)evt).CapMessageTrigger == null) continue;

                    //-- update cap messages, both old and new, to reflect new alert configuration
                    ((EventCapMessage)evt).CapMessageTrigger.UpdateAlert();
                }
            }

            //-- remove event form
            eventForm.Dispose();
            // The form was disposed just above; clearing the reference keeps it from being used
            // again.
            eventForm = null;
        }

        public void ClearEvents()
        {
            string MethodBase = "::ClearEvents";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            string MessageBoxCaption = "Delete All Automation Events";
            MessageBoxIcon MessageBoxIcons = MessageBoxIcon.Warning;
            MessageBoxButtons MessageBoxButtonsOption = MessageBoxButtons.YesNo;

            // Any answer other than Yes, including closing the dialog, leaves every event in
            // place.
            DialogResult r = this.ShowMessageDialog("Do you want to delete all automation events?", MessageBoxCaption, MessageBoxButtonsOption, MessageBoxIcons);
            if (r != DialogResult.Yes)
            {
                return;
            }

            if (automationManager != null)
            {
                automationManager.ClearEvents();
            }
            // Runs even without an automation manager, so the delete controls follow the grid's
            // current row count.
            updateRemoveControlEnableState();
        }

        public void RemoveSelectedEvent()
        {
            // The traced name differs from the method name, so search traces for
            // "RemoveSelectedRow".
            string MethodBase = "::RemoveSelectedRow";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            if (automationManager == null)
            {
                Debugging.TRACE_EVENT(Error, 2, className + MethodBase);
                return;
            }

            //--remove the automation controller row
            int index = getSelectedDataGridViewRowIndex();
            // The grid row index is used directly as an event index, which assumes that rows and
            // Events share the same order. For example, with a cell selected in row 1 of 3, event
            // 1 is removed; with nothing selected the index is -1 and nothing happens.
            if (( index < 0 ) || ( index >= automationManager.EventCount ))
            {
                Debugging.TRACE_EVENT(Warning, 4, className + MethodBase + ": index < 0 || index >= tourController.EventCount");
                return;
            }
            // Removal comes first, then the delete controls are updated from the new row count,
            // and then the shorter list is saved.
            automationManager.RemoveEvent(index);
            updateRemoveControlEnableState();
            this.SaveEvents();
        }

        public void SaveEvents()
        {
            string MethodBase = "::SaveEventData";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Testing automationManager also covers a null TelvotecGroupManager, because that
            // property returns null in that case.
            if (automationManager == null)
            {
                Debugging.TRACE_EVENT(Error, 2, className + MethodBase);
                return;
            }

            // Writing to storage is left to the group manager; this control keeps no file of its
            // own.
            TelvotecGroupManager.SaveAutomationEvents();
        }

        protected override void HandleDeviceManagerChanged()
        {
            string MethodBase = "::HandleDeviceManagerChanged";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            //-- set grid view data source

            if (automationManager != null)
            {
                // Binding happens before the base handler runs. If the new manager has no
                // automation manager, the grid keeps its previous DataSource.
                dataGridViewEvents.DataSource = automationManager.EventTable;
            }

            base.HandleDeviceManagerChanged();

            // Enable states are refreshed after the base handler, so they reflect the new
            // manager's event count.
            setControlEnableStates();

        }

        protected override void HandleDeviceListChanged()
        {
            string MethodBase = "::HandleDeviceListChanged";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Re-rendering is left to HandleSelectedDeviceChanged, which needs a manager to do
            // anything.
            if (this.DeviceManager == null)
            {
                Debugging.TRACE_EVENT(Warning, 4, className + MethodBase + ":DeviceManager == null");
                return;
            }

            //-- force re-render of device list view with properties of the selected device
            this.HandleSelectedDeviceChanged();
        }

        protected override void HandleSelectedDeviceChanged()
        {
            string MethodBase = "::HandleSelectedDeviceChanged";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Returns when there is no manager or it has no devices; beyond these checks no
            // device-specific display is done here.
            if (DeviceManager == null) return;
            if (DeviceManager.DeviceCount == 0) return;

            // the rest is sufficiently device dependent that the caller should
            //  handle it, at least for now
        }

        protected override void HandleDevicePropertyChanged(DevicePropertyChangedEventArgs e)
        {
            string MethodBase = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            if (DeviceManager == null)
            {
                Debugging.TRACE_EVENT(Warning, 4, className + MethodBase + ": null object");
                return;
            }

            int index = e.DeviceIndex;
        }

        /// <summary>
        /// This override only traces the call; it does not pass the device to the base
        /// implementation.
        /// </summary>
        protected override void RemoveDevice(ICommunicationsDevice device)
        {
            string MethodBase = "::RemoveDevice";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs after base.OnLoad, when the grid and toolbar exist and the manager may already
            // be assigned.
            setControlEnableStates();
        }

        //-- initialization

        private void initializeLocale()
        {
            // Each text comes from the shared CommonControls resource manager and replaces the
            // literal set in InitializeComponent.
            bindingNavigatorAutomationEvents.Text = CommonControls.StringResourceManager.GetString("StringAutomationEvents");
            bindingNavigatorDeleteItem.Text = CommonControls.StringResourceManager.GetString("StringAutomationDeleteEvent");
            bindingNavigatorAddNewItem.Text = CommonControls.StringResourceManager.GetString("StringAutomationAddNewEvent");

            toolStripButtonClear.Text = CommonControls.StringResourceManager.GetString("StringClear");
            toolStripButtonClear.ToolTipText = CommonControls.StringResourceManager.GetString("StringAutomationDeleteAllEvents");

            toolStripButtonImport.Text = CommonControls.StringResourceManager.GetString("StringImport");
            toolStripButtonImport.ToolTipText = CommonControls.StringResourceManager.GetString("StringAutomationImportEvents");
            toolStripButtonExport.Text = CommonControls.StringResourceManager.GetString("StringExport");
            toolStripButtonExport.ToolTipText = CommonControls.StringResourceManager.GetString("StringAutomationExportEvents");

            // Both dialogs share one filter string, so import and export offer the same file
            // types.
            openFileDialog.Filter = CommonControls.StringResourceManager.GetString("StringFileDialogFilterTxt");
            saveFileDialog.Filter = CommonControls.StringResourceManager.GetString("StringFileDialogFilterTxt");
        }

        private void initializeProperties()
        {
            string MethodBase = "::initializeProperties";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // No pan/tilt error dialog exists at start; disposePanTiltErrorDialog skips a null
            // dialog.
            panTiltErrorDialog = null;

            // Keeping one delegate instance lets the same handler be attached and later detached,
            // because event removal needs an equal delegate.
            automationEventRowChangedEventHandler = new EventHandler<EventDataRowChangeEventArgs>(this.tourTable_EventRowChanged);

            // -1 means no cached tool tip cell, so the first MouseMove over any cell shows its
            // tip.
            toolTipColumnIndex = -1;
            toolTipRowIndex = -1;

            //-- configure grid views

            this.dataGridViewEvents.MultiSelect = false;
            // setControlEnableStates later switches the grid to CellSelect, so code that needs the
            // selected row searches for any selected cell in getSelectedDataGridViewRowIndex.
            this.dataGridViewEvents.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // EditOnEnter puts a cell into edit mode as soon as it is entered, so the checkbox in
            // column 0 responds to a single click.
            this.dataGridViewEvents.EditMode = DataGridViewEditMode.EditOnEnter;

            //-- data grid view
            //
            this.dataGridViewEvents.CellContentClick += dataGridViewEvents_CellContentClick;
            // These handlers keep each event's Enabled flag in step with the checkbox column.
            this.dataGridViewEvents.CellValueChanged += dataGridViewEvents_CellValueChanged;
            //
        }

        #region data grid event handlers

        private void dataGridViewEvents_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            string MethodBase = "::dataGridViewEvents_CellContentClick";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Column 0 holds the enable checkbox, per the tool tip text in
            // dataGridViewEvent_MouseMove.
            if (e.ColumnIndex != 0) return;

            //-- commit the change, because the ReadOnly property is immediately set after dropdown event handling to false
            dataGridViewEvents.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void dataGridViewEvents_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            string MethodBase = "::dataGridViewEvents_CellValueChanged";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            if (e.ColumnIndex != 0) return;

            // Copies the committed checkbox value into the event at the same index. The cast
            // expects a bool in the cell; any other value throws.
            automationManager.Events[e.RowIndex].Enabled = (bool)dataGridViewEvents.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        }

        #endregion

        private void dispose()
        {
            string MethodBase = "::dispose";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Only the pan/tilt error dialog is released here; components are handled in Dispose.
            disposePanTiltErrorDialog();
        }

        private void setControlEnableStates()
        {
            string MethodBase = "::setControlEnableStates";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // The flag is always true here, so the add, clear, import and export controls are
            // always enabled; only the delete button depends on the event count.
            bool enable = true;

            updateRemoveControlEnableState();

            //-- select at cell level
            if (dataGridViewEvents.SelectionMode != DataGridViewSelectionMode.CellSelect)
            {
                // Cell selection replaces the FullRowSelect set in initializeProperties; row-level
                // behaviour then relies on finding any selected cell in a row.
                dataGridViewEvents.SelectionMode = DataGridViewSelectionMode.CellSelect;
            }

            //-- update tour stop context menu
            SetControlEnableState(contextMenuStripEvents, enable);
            SetControlEnableState(addToolStripMenuItem, enable);

            //-- update tour stop list controls
            dataGridViewEvents.ReadOnly = !enable;

            int index = getSelectedDataGridViewRowIndex();

            //-- update binding navigator
            if ((automationManager == null) || ( automationManager.EventCount <= MINIMUM_ROW_COUNT ))
            {
                // With no manager, or EventCount at or below MINIMUM_ROW_COUNT (0), there is
                // nothing to delete, so the delete button is disabled.
                bindingNavigatorDeleteItem.Enabled = false;
            } else {
                bindingNavigatorDeleteItem.Enabled = enable;
            }
            bindingNavigatorAddNewItem.Enabled = enable;

            toolStripButtonClear.Enabled = enable;
            toolStripButtonExport.Enabled = enable;
            toolStripButtonImport.Enabled = enable;

            VScrollBar dataGridVerticalScrollBar = dataGridViewEvents.Controls.OfType<VScrollBar>().First();

        }

        /// <summary>
        /// Uses the grid's row count rather than EventCount: with 0 rows both the context menu
        /// remove item and the delete button are disabled, and with 1 or more rows both are
        /// enabled.
        /// </summary>
        private void updateRemoveControlEnableState()
        {
            string MethodBase = "::updateRemoveControlEnableState";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            if (dataGridViewEvents.Rows.Count > MINIMUM_ROW_COUNT)
            {
                SetControlEnableState(removeToolStripMenuItem, true);
                bindingNavigatorDeleteItem.Enabled = true;
            } else {
                SetControlEnableState(removeToolStripMenuItem, false);
                bindingNavigatorDeleteItem.Enabled = false;
            }
        }


        /// <summary>
        /// Scans rows top to bottom and checks every cell, returning the first row that holds any
        /// selected cell, or -1 when nothing is selected. The cost grows with rows times columns.
        /// </summary>
        private int getSelectedDataGridViewRowIndex()
        {
            string MethodBase = "::getSelectedDataGridViewRowIndex";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            for ( int row = 0; row < dataGridViewEvents.Rows.Count; row++)
            {
                foreach (DataGridViewCell cell in dataGridViewEvents.Rows[row].Cells)
                {
                    if (cell.Selected)
                    {
                        return (row);
                    }
                }
            }

            return (-1);
        }

        /// <summary>
        /// A negative index is ignored. An index at or past the row count makes the Rows indexer
        /// throw.
        /// </summary>
        void selectDataGridViewRow(int index)
        {
            string MethodBase = "::selectDataGridViewRow";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            if (index < 0) return;

            //-- deselect any selected cells
            int current_index = getSelectedDataGridViewRowIndex();
            // Only the cells of the first selected row are cleared, which is enough when at most
            // one row is selected.
            if ((current_index >= 0) && (current_index < dataGridViewEvents.Rows.Count))
            {
                foreach (DataGridViewCell cell in dataGridViewEvents.Rows[current_index].Cells)
                {
                    cell.Selected = false;
                }
            }

            //-- selecting one cell for row selection
            dataGridViewEvents.Rows[index].Cells[0].Selected = true;

            //-- sync scroll bars
            dataGridViewEvents.FirstDisplayedScrollingRowIndex = index;
        }

        private void showPanTiltErrorDialog()
        {
            string MethodBase = "::showPanTiltErrorDialog";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // With no dialog the method returns; with a dialog it also does nothing further.
            if (panTiltErrorDialog == null) return;
        }

        /// <summary>
        /// Builds a readable list of the drive flags that are set. Each matching enum name has its
        /// underscores turned into spaces and ", " appended, in the fixed order of these checks.
        /// For example, with EncoderError and FeedbackLoss set the result is "Encoder error,
        /// Feedback loss, ", trailing separator included.
        /// </summary>
        private string getDriveDetailStatusString(DriveDetailStatusType driveDetailStatus)
        {
            string MethodBase = "::getDriveDetailStatusString";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            string str = string.Empty;

            if (driveDetailStatus.DriveLimitSwitchDetected == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Drive_detected_limit_switch.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.DriveOrMotorWindingShortCircuit == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Drive_or_motor_winding_short_circuit.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.DrivePositionTrackingExceeded == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Drive_position_tracking_exceeded_set_limit.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.DriveSpeedTrackingExceeded == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Drive_speed_tracking_exceeded_set_limit.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.DriveTemperatureExceeded == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Drive_temperature_exceeded_limit.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.ExceededPeakDriveCurrent == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Exceeded_peak_drive_current.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.ExceededSetPositionLimit == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Position_limit_exceeded_set_limit.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.InternalConfigurationError == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Internal_configuration_error.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.InternalCpuError == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Internal_CPU_error.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.InternalProgramError == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Internal_program_error.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.InternalStackOverflowError == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Internal_stack_overflow_error.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.MotorIsPoweredButNotMoving == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Motor_is_powered_but_not_moving.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.MotorWillNotStart == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Motor_will_not_start.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.PowerSupplyVoltageHigh == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Power_supply_voltage_too_high.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.PowerSupplyVoltageLow == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Power_supply_voltage_too_low.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.EncoderError == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Encoder_error.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.FeedbackLoss == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Feedback_loss.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.TriggeredHighLimitSwitch == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Triggered_high_limit_switch.ToString()).Replace('_', ' ') + ", ";
            }
            if (driveDetailStatus.TriggeredLowLimitSwitch == true)
            {
                str += (DriveDetailStatusType.DriveDetailFlags.Triggered_low_limit_switch.ToString()).Replace('_', ' ') + ", ";
            }
            // With no flag set, the text is "unknown, ", so it keeps the same trailing separator
            // as a real list.
            if (string.IsNullOrEmpty(str))
            {
                str += "unknown, ";
            }

            return (str);
        }
        private void disposePanTiltErrorDialog()
        {
            string MethodBase = "::disposePanTiltErrorDialog";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // The null check and the reset below make repeated calls harmless, because a second
            // call finds null and returns.
            if (panTiltErrorDialog == null) return;

            //-- properly dispose of the object
            panTiltErrorDialog.Dispose();
            panTiltErrorDialog = null;
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string MethodBase = "::addToolStripMenuItem_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // The context menu item uses the same path as the toolbar add button.
            AddEvent();
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string MethodBase = "::removeToolStripMenuItem_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Behaves the same as the toolbar delete button.
            RemoveSelectedEvent();

        }

        private void tourTable_EventRowChanged(object sender, EventDataRowChangeEventArgs args)
        {
            string MethodBase = "::tourTable_EventRowChanged";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Only Change actions trigger a save. Added and deleted rows are skipped here because
            // AddEvent, RemoveSelectedEvent and the import handler call SaveEvents themselves.
            if (args.Action != DataRowAction.Change) return;

            //-- save the tour data
            this.SaveEvents();
        }

        /// <summary>
        /// Handling DataError replaces the grid's default error dialog for values the bound table
        /// rejects, and shows the exception message instead.
        /// </summary>
        private void dataGridViewEvent_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            string MethodBase = "::dataGridViewEvent_DataError";
            Debugging.TRACE_EVENT(Warning, 4, className + MethodBase);

            String MessageBoxCaption = "Input Out of Range";
            MessageBoxIcon MessageBoxIcons = MessageBoxIcon.Error;
            MessageBoxButtons MessageBoxButtonsOption = MessageBoxButtons.OK;

            DialogResult r = this.ShowMessageDialog(e.Exception.Message, MessageBoxCaption, MessageBoxButtonsOption, MessageBoxIcons);
        }

        private void dataGridViewEvent_MouseMove(object sender, MouseEventArgs e)
        {
            string MethodBase = "::dataGridViewEvent_MouseMove";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // get the client coordinates of the mouse pointer
            Point mousePointer = dataGridViewEvents.PointToClient(Cursor.Position);

            // get the hit test information for the mouse pointer
            DataGridView.HitTestInfo hitTestInfo = dataGridViewEvents.HitTest(mousePointer.X, mousePointer.Y);

            // exit handler if the tool tip displayed correctly
            if ((toolTipColumnIndex == hitTestInfo.ColumnIndex) && ( toolTipRowIndex == hitTestInfo.RowIndex)) return;

            // The cache is updated before the tip is shown, so the next move within the same cell
            // takes the early return above.
            toolTipRowIndex = hitTestInfo.RowIndex;
            String toolTipString = String.Empty;
            toolTipColumnIndex = hitTestInfo.ColumnIndex;
            // The hit test gives -1 for headers and empty areas, so the tip is hidden there.
            if ((toolTipColumnIndex == -1) || (toolTipRowIndex == -1))
            {
                toolTipEventsTableColumn.Hide((IWin32Window)this.Parent);
            }
            else
            {
                // Column positions 0 to 3 are Enabled, Name, Trigger and Action; any other column
                // gets an empty tip and a warning trace.
                if (toolTipColumnIndex == 2)
                {
                    toolTipString = "Event trigger";
                }
                else if (toolTipColumnIndex == 0)
                {
                    toolTipString = "Enable/disable this event";
                }
                else if (toolTipColumnIndex == 1)
                {
                    toolTipString = "Name of this event";
                }
                else if (toolTipColumnIndex == 3)
                {
                    toolTipString = "Action taken after event trigger";
                }
                else
                {
                    toolTipString = String.Empty;
                    Debugging.TRACE_EVENT(Warning, 4, className + MethodBase + ": Invalid toolTipColumnIndex: " + toolTipColumnIndex.ToString());
                }

                Debugging.TRACE_EVENT(Information, 8, className + MethodBase + ": toolTipColumnIndex: " + toolTipColumnIndex.ToString() + ", toolTipRowIndex: " + toolTipRowIndex.ToString() + ", caption: " + toolTipString);

                //--BEGIN handle displaying the tool tip caption
                Control parent = this.Parent;
                Point cursor_click_point = Cursor.Position;
                Point local_screen_point = parent.PointToClient(cursor_click_point);
                // The tip is placed in the parent's client coordinates, 32 pixels below the
                // pointer. For example, a cursor at parent point (100, 50) shows the tip at (100,
                // 82).
                this.toolTipEventsTableColumn.Show(toolTipString, (IWin32Window)parent, local_screen_point.X, local_screen_point.Y + toolTipOffsetY);
            }
        }

        private void dataGridViewEvent_MouseLeave(object sender, EventArgs e)
        {
            string MethodBase = "::dataGridViewEvent_MouseLeave";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Resetting only the column is enough, because any cell hit later has a column of 0 or
            // more and so differs from -1, which makes the tip show again on re-entry.
            if (toolTipEventsTableColumn != null)
            {
                this.toolTipColumnIndex = -1;
                toolTipEventsTableColumn.Hide((IWin32Window)this.Parent);
            }
        }

        private void dataGridViewEvent_SelectionChanged(object sender, EventArgs e)
        {
            string MethodBase = "::dataGridViewEvent_SelectionChanged";
            // Only traces the change; selection-dependent state is updated by the add and remove
            // paths instead.
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);
        }

        private void bindingNavigatorAddNewItem_Click(object sender, EventArgs e)
        {
            string MethodBase = "::bindingNavigatorAddNewItem_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // The navigator's add button routes to the same dialog flow as the context menu.
            AddEvent();
        }

        private void bindingNavigatorDeleteItem_Click(object sender, EventArgs e)
        {
            string MethodBase = "::bindingNavigatorDeleteItem_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // The navigator's delete button routes to the same removal path as the context menu.
            RemoveSelectedEvent();
        }

        private void toolStripButtonImport_Click(object sender, EventArgs e)
        {
            string MethodBase = "::toolStripButtonImport_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Import needs both a manager to receive the events and the dialog; Cancel or closing
            // the dialog returns without changes.
            if (automationManager == null || openFileDialog == null) return;

            DialogResult r = openFileDialog.ShowDialog();
            if (r != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Remembering the folder makes the next open dialog start where the user last
                // picked a file.
                openFileDialog.InitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                // Lines are read lazily, so an I/O error mid-file reaches the outer catch, and
                // events added before that point stay added but are not saved.
                foreach (string line in File.ReadLines(openFileDialog.FileName))
                {
                    // Blank lines are skipped without a trace.
                    if (String.IsNullOrEmpty(line)) continue;

                    //-- check to see if next event is serialized JSON and load it
                    if (line.StartsWith("{"))
                    {
                        // A line starting with "{" is parsed by Event.Create. A bad line is traced
                        // and skipped, and the remaining lines are still read.
                        try
                        {
                            IEvent evt = ObneVex.Automation.Event.Create(line);
                            automationManager.AddEvent(evt);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(Error, 2, className + MethodBase + ": " + ex.ToString());
                        }
                        continue;
                    }

                    //-- parse out comma separated columns
                    Char delimiter = ',';
                    // The line must split into exactly four fields. For example "a,b,c,d" is
                    // accepted, while a name containing a comma gives five fields and the row is
                    // skipped with a warning.
                    string[] substrings = line.Split(delimiter);
                    if (substrings.Length != 4)
                    {
                        Debugging.TRACE_EVENT(Warning, 16, className + MethodBase + ": Row does not contain four columns.");
                        continue;
                    }
                    try
                    {
                        // The four raw strings go to ImportEvent unparsed; any parse error it
                        // throws is traced, and that row is skipped.
                        automationManager.ImportEvent(substrings[0], substrings[1], substrings[2], substrings[3]);
                    }
                    catch (Exception exception)
                    {
                        Debugging.TRACE_EVENT(Error, 2, className + MethodBase + ": " + exception.ToString());
                    }
                }
                //-- save all events
                this.SaveEvents();
                // The delete controls follow the new row count after the import.
                updateRemoveControlEnableState();

            }
            catch (Exception excep)
            {
                Debugging.TRACE_EVENT(Error, 2, className + MethodBase + ": " + excep.ToString());
                // Only failures outside the per-line try blocks, such as a file that cannot be
                // read, reach the user as a dialog.
                ShowErrorDialog("Event data import error:" + Environment.NewLine + excep.ToString());
            }
        }

        private void toolStripButtonExport_Click(object sender, EventArgs e)
        {
            string MethodBase = "::toolStripButtonExport_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Export needs an automation manager and the save dialog; Cancel returns without
            // writing.
            if (automationManager == null || saveFileDialog == null) return;

            DialogResult r = saveFileDialog.ShowDialog();
            if (r != DialogResult.OK)
            {
                return;
            }
            try
            {
                // The chosen folder becomes the starting folder for the next save dialog.
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

                //-- if the event value have changed since last save the current value before writing to file
                this.SaveEvents();
                // Create a file to write to.
                using (StreamWriter sw = File.CreateText(saveFileDialog.FileName))
                {
                    // The suffix test is case-sensitive. A ".old" file gets a string-element list:
                    // first a count line, which with 2 rows holds 3, then four lines per row for
                    // Trigger, Enabled, Name and Action.
                    if (saveFileDialog.FileName.EndsWith(".old"))
                    {
                        sw.WriteLine("                        <string>" + (automationManager.EventTable.Rows.Count + 1).ToString() + "</string>");
                        foreach (EventDataRow row in automationManager.EventTable.Rows)
                        {
                            // The row is read through a hashtable keyed by column name. A missing
                            // key or a type other than the cast expects throws, and the outer
                            // catch reports it.
                            System.Collections.Hashtable ht = row.ToHashtable();
                            sw.WriteLine("                        <string>" + ((int)ht["Trigger"]).ToString() + "</string>");
                            sw.WriteLine("                        <string>" + ((bool)ht["Enabled"]).ToString() + "</string>");
                            sw.WriteLine("                        <string>" + (string)ht["Name"] + "</string>");
                            sw.WriteLine("                        <string>" + ((int)ht["Action"]).ToString() + "</string>");
                        }
                    }
                    else
                    {
                        // Any other file gets one Stringify line per event. The import handler
                        // reads lines starting with "{" back through Event.Create.
                        foreach (IEvent evt in automationManager.Events)
                        {
                            var str = evt.Stringify();
                            sw.WriteLine(str);
                        }
                    }

                    sw.Flush();
                }

            }
            catch (Exception excep)
            {
                // Any failure, including a partly written file, is shown to the user but not
                // traced.
                ShowErrorDialog("Event data export failed:" + Environment.NewLine + excep.ToString());
            }
        }

        private void toolStripButtonClear_Click(object sender, EventArgs e)
        {
            string MethodBase = "::toolStripButtonClear_Click";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // The toolbar clear button uses the same confirm-then-clear path as ClearEvents.
            ClearEvents();
        }

        private void dataGridViewEvents_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            string MethodBase = "::dataGridViewEvents_CellDoubleClick";
            Debugging.TRACE_EVENT(Verbose, 16, className + MethodBase);

            // Without an automation manager there is no event to edit, so the double-click is
            // traced and ignored.
            if (automationManager == null)
            {
                Debugging.TRACE_EVENT(Error, 2, className + MethodBase);
                return;
            }

            //-- ignore double clicks on the column header
            if (e.RowIndex < 0) return;

            // Errors from creating or running the form, or from an out-of-range row index, are
            // caught below and shown as a message.
            try
            {
                TelvotecAutomationEventForm eventForm = CreateNewChildForm(typeof(TelvotecAutomationEventForm)) as TelvotecAutomationEventForm;
                eventForm.Text = "Edit Event";
                eventForm.TelvotecGroupManager = TelvotecGroupManager;
                // The form edits a clone, so Cancel leaves the stored event unchanged.
                eventForm.Event = automationManager.Events[e.RowIndex].Clone(); //-- clone for editing only

                DialogResult r = eventForm.ShowDialog();
                if (r == DialogResult.OK)
                {
                    // The edited clone replaces the event at the clicked row index and is then
                    // saved.
                    automationManager.UpdateEvent(eventForm.Event, e.RowIndex);
                    this.SaveEvents();
                }

                //-- if cap messages were modified, update all control alerts
                if (eventForm.CapAutomationTriggersModified == true)
                {
                    // As in AddEvent, this runs regardless of the dialog result, so reported
                    // trigger changes are applied after Cancel too.
                    foreach (IEvent evt in automationManager.Events)
                    {
                        if (!(evt is EventCapMessage)) continue;

                        //-- if no CapMessage trigger for this event then continue
                        if (((EventCapMessage)evt).CapMessageTrigger == null) continue;

                        //-- update cap messages, both old and new, to reflect new alert configuration
                        ((EventCapMessage)evt).CapMessageTrigger.UpdateAlert();
                    }
                }

                //-- remove event form
                eventForm.Dispose();
                eventForm = null;

            }
            catch (Exception exception)
            {
                // Only the message is shown; no trace is written for this failure.
                ShowErrorDialog(exception.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not on the finalizer
            // path.
            if (disposing && ( components != null ))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            // The pan/tilt dialog is released after the base dispose, whether or not disposing is
            // true.
            this.dispose();
        }

        #region Designer generated.Code
        /// <summary>
        /// Builds the grid, context menu, tool tip, navigator toolbar and file dialogs, and wires
        /// their events. initializeLocale later replaces several of the texts and filters set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelvotecAutomationManagerUserControl));
            this.contextMenuStripEvents = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewEvents = new System.Windows.Forms.DataGridView();
            this.toolTipEventsTableColumn = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.bindingNavigatorAutomationEvents = new System.Windows.Forms.BindingNavigator(this.components);
            this.bindingNavigatorDeleteItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorAddNewItem = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonClear = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonImport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.PanelMain.SuspendLayout();
            this.contextMenuStripEvents.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEvents)).BeginInit();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigatorAutomationEvents)).BeginInit();
            this.bindingNavigatorAutomationEvents.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.toolStripContainer);
            this.PanelMain.Size = new System.Drawing.Size(590, 374);
            // 
            // contextMenuStripEvents
            // 
            this.contextMenuStripEvents.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.removeToolStripMenuItem});
            this.contextMenuStripEvents.Name = "contextMenuStrip1";
            this.contextMenuStripEvents.Size = new System.Drawing.Size(144, 48);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.addToolStripMenuItem.Text = "Add Row";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.removeToolStripMenuItem.Text = "Remove Row";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // dataGridViewEvents
            // 
            this.dataGridViewEvents.AllowUserToAddRows = false;
            this.dataGridViewEvents.AllowUserToOrderColumns = true;
            this.dataGridViewEvents.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewEvents.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridViewEvents.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewEvents.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewEvents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewEvents.ContextMenuStrip = this.contextMenuStripEvents;
            this.dataGridViewEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewEvents.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewEvents.Name = "dataGridViewEvents";
            this.dataGridViewEvents.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewEvents.RowHeadersVisible = false;
            this.dataGridViewEvents.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewEvents.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewEvents.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewEvents.Size = new System.Drawing.Size(590, 349);
            this.dataGridViewEvents.TabIndex = 9;
            this.dataGridViewEvents.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewEvents_CellDoubleClick);
            this.dataGridViewEvents.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewEvent_DataError);
            this.dataGridViewEvents.SelectionChanged += new System.EventHandler(this.dataGridViewEvent_SelectionChanged);
            this.dataGridViewEvents.MouseLeave += new System.EventHandler(this.dataGridViewEvent_MouseLeave);
            this.dataGridViewEvents.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dataGridViewEvent_MouseMove);
            // 
            // toolTipEventsTableColumn
            // 
            this.toolTipEventsTableColumn.ShowAlways = true;
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.dataGridViewEvents);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(590, 349);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(590, 374);
            this.toolStripContainer.TabIndex = 19;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.bindingNavigatorAutomationEvents);
            // 
            // bindingNavigatorAutomationEvents
            // 
            this.bindingNavigatorAutomationEvents.AddNewItem = this.addToolStripMenuItem;
            this.bindingNavigatorAutomationEvents.CountItem = null;
            this.bindingNavigatorAutomationEvents.DeleteItem = this.bindingNavigatorDeleteItem;
            this.bindingNavigatorAutomationEvents.Dock = System.Windows.Forms.DockStyle.None;
            this.bindingNavigatorAutomationEvents.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bindingNavigatorAddNewItem,
            this.bindingNavigatorDeleteItem,
            this.toolStripButtonClear,
            this.toolStripSeparator2,
            this.toolStripButtonImport,
            this.toolStripButtonExport});
            this.bindingNavigatorAutomationEvents.Location = new System.Drawing.Point(3, 0);
            this.bindingNavigatorAutomationEvents.MoveFirstItem = null;
            this.bindingNavigatorAutomationEvents.MoveLastItem = null;
            this.bindingNavigatorAutomationEvents.MoveNextItem = null;
            this.bindingNavigatorAutomationEvents.MovePreviousItem = null;
            this.bindingNavigatorAutomationEvents.Name = "bindingNavigatorAutomationEvents";
            this.bindingNavigatorAutomationEvents.PositionItem = null;
            this.bindingNavigatorAutomationEvents.Size = new System.Drawing.Size(133, 25);
            this.bindingNavigatorAutomationEvents.TabIndex = 10;
            this.bindingNavigatorAutomationEvents.Text = "Automation Events";
            // 
            // bindingNavigatorDeleteItem
            // 
            this.bindingNavigatorDeleteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorDeleteItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorDeleteItem.Image")));
            this.bindingNavigatorDeleteItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
            this.bindingNavigatorDeleteItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorDeleteItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorDeleteItem.Text = "Delete automation event";
            this.bindingNavigatorDeleteItem.Click += new System.EventHandler(this.bindingNavigatorDeleteItem_Click);
            // 
            // bindingNavigatorAddNewItem
            // 
            this.bindingNavigatorAddNewItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorAddNewItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorAddNewItem.Image")));
            this.bindingNavigatorAddNewItem.Name = "bindingNavigatorAddNewItem";
            this.bindingNavigatorAddNewItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorAddNewItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorAddNewItem.Text = "Add new automation event";
            this.bindingNavigatorAddNewItem.Click += new System.EventHandler(this.bindingNavigatorAddNewItem_Click);
            // 
            // toolStripButtonClear
            // 
            this.toolStripButtonClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonClear.Image = global::MeldeVo.Properties.Resources.TrashCan;
            this.toolStripButtonClear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClear.Name = "toolStripButtonClear";
            this.toolStripButtonClear.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonClear.Text = "Clear";
            this.toolStripButtonClear.ToolTipText = "Delete all automation events";
            this.toolStripButtonClear.Click += new System.EventHandler(this.toolStripButtonClear_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonImport
            // 
            this.toolStripButtonImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonImport.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonImport.Image")));
            this.toolStripButtonImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonImport.Name = "toolStripButtonImport";
            this.toolStripButtonImport.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonImport.Text = "import";
            this.toolStripButtonImport.ToolTipText = "Import automation events";
            this.toolStripButtonImport.Click += new System.EventHandler(this.toolStripButtonImport_Click);
            // 
            // toolStripButtonExport
            // 
            this.toolStripButtonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonExport.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonExport.Image")));
            this.toolStripButtonExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonExport.Name = "toolStripButtonExport";
            this.toolStripButtonExport.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonExport.Text = "export";
            this.toolStripButtonExport.ToolTipText = "Export automation events";
            this.toolStripButtonExport.Click += new System.EventHandler(this.toolStripButtonExport_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "txt";
            this.openFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "txt";
            this.saveFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            // 
            // TelvotecAutomationManagerUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = className;
            this.Size = new System.Drawing.Size(590, 374);
            this.Controls.SetChildIndex(this.PanelMain, 0);
            this.PanelMain.ResumeLayout(false);
            this.contextMenuStripEvents.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEvents)).EndInit();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigatorAutomationEvents)).EndInit();
            this.bindingNavigatorAutomationEvents.ResumeLayout(false);
            this.bindingNavigatorAutomationEvents.PerformLayout();
            this.ResumeLayout(false);

        }


        #endregion
    }
}
