/*
 * Shows an event logger's tables in a grid, refreshing once a second from a Windows Forms timer
 * and, while Play is checked, following the newest visible row. When the logger changes or the
 * concise/verbose toggle flips, HandleEventLoggerChanged rebinds the grid through a new
 * BindingSource and restarts the timer, and HandlePropertyChanged stops or starts the timer as
 * logging stops or starts. Each tick compares row counts to decide whether to reset the bindings,
 * then either scrolls to the last visible row or restores the position saved when Play was
 * unchecked. Row collection changes are moved to the UI thread and also scroll to the tail, and
 * context menu items hide or show rows whose chosen field matches the item text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace MeldeVo.UserControls
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class EventLoggerUserControlViewer : EventLoggerUserControl
    {
        #region Private Constants

        /// <summary>
        /// Used as the prefix of every trace message in this class and, in InitializeComponent, as
        /// the control's Name.
        /// </summary>
        private const string className = "EventLoggerUserControlViewer";

        private const int toolTipOffsetX = 0;
        private const int toolTipOffsetY = 32;

        private const int MINIMUM_ROW_COUNT = 0;

        #endregion Private Constants

        #region Private Members

        /// <summary>
        /// Kept in a field so rows_CollectionChanged can re-post itself through BeginInvoke with
        /// this same delegate when it is raised off the UI thread.
        /// </summary>
        private System.ComponentModel.CollectionChangeEventHandler dataGridViewEventsCollectionChangeEventHandler;

        /// <summary>
        /// One delegate shared by the Click event of every filter menu item, created once in
        /// initializeProperties.
        /// </summary>
        private EventHandler eventHandlertoolStripMenuItemClick;

        private CommonControls.Forms.MessageDialog panTiltErrorDialog;

        /// <summary>
        /// Wraps whichever table is currently shown; disposed and rebuilt on every
        /// HandleEventLoggerChanged call, and null while no logger is set.
        /// </summary>
        private BindingSource bindingSource;

        /// <summary>
        /// Polling timer that refreshes the grid; null whenever there is no logger or logging has
        /// stopped. As a Windows Forms timer its Tick runs on the UI thread, so timer_Tick can
        /// touch the grid directly.
        /// </summary>
        private Timer timer;
        private EventHandler eventHandler;

        /// <summary>
        /// Grid row count recorded by the last tick that took the reset path; when the next tick
        /// sees a different count it rebinds and scrolls again.
        /// </summary>
        private int lastCount = 0;
        /// <summary>
        /// Index of the first selected row and of the top visible row, captured when Play is
        /// unchecked and reapplied on each tick while paused. Both start at 0, so a paused tick
        /// before any capture returns the view to the first row.
        /// </summary>
        private int lastSelectedIndex = 0;
        private int lastFirstDisplayedScrollingRowIndex = 0;

        #endregion Private Members

        #region Constructors

        public EventLoggerUserControlViewer()
            : base()
        {          
            String methodName = "::EventLoggerUserControlViewer";            
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // InitializeComponent must run first, since initializeLocale and initializeProperties
            // both set properties on the controls it creates.
            InitializeComponent();
            initializeLocale();
            initializeProperties(); 
        }

        #endregion Constructors

        #region Protected and Private Handlers

        /// <summary>
        /// Tears down the old timer and binding source, then, if a logger is present, binds a new
        /// BindingSource to the verbose or concise table according to the toggle and starts a fresh
        /// timer. With no logger the grid is unbound and no timer is left running. The base handler
        /// runs last, after the grid has been rebound.
        /// </summary>
        protected override void HandleEventLoggerChanged()
        {
            String methodName = "::HandleEventLoggerChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            if (bindingSource != null)
            {
                bindingSource.Dispose();
                bindingSource = null;
            }

            if (dataGridViewEvents != null)
            {
                if (EventLogger == null)
                {
                    dataGridViewEvents.DataSource = null;
                }
                else
                {
                    bindingSource = new BindingSource();

                    if (bindingNavigatorVerbose.Checked == true)
                    {
                        bindingSource.DataSource = EventLogger.TableVerbose;
                    }
                    else
                    {
                        bindingSource.DataSource = EventLogger.TableConcise;
                    }

                    dataGridViewEvents.DataSource = bindingSource;

                    // Assumes the bound table has at least five columns, or these indexers throw.
                    // Column 0 gets a blank header and a narrow width; column 1 shows timestamps
                    // as month/day/year on a 12-hour clock with hundredths of a second and AM/PM.
                    dataGridViewEvents.Columns[0].HeaderText = String.Empty;
                    dataGridViewEvents.Columns[0].Width = 34;
                    dataGridViewEvents.Columns[1].Width = 150;
                    dataGridViewEvents.Columns[1].DefaultCellStyle.Format = "MM/dd/yyyy hh:mm:ss.ff tt";
                    dataGridViewEvents.Columns[2].Width = 90;
                    dataGridViewEvents.Columns[3].Width = 90;
                    dataGridViewEvents.Columns[4].Width = 125;

                    // With a 1000 ms interval the grid catches up with new rows at most once per
                    // second.
                    timer = new Timer();
             	    timer.Interval = 1000; // millisec
                    eventHandler = new System.EventHandler(timer_Tick);
                    timer.Tick += eventHandler;
                    timer.Start();
                }
            }

            base.HandleEventLoggerChanged();
        }

        /// <summary>
        /// The base handler runs for every property, but only "IsLogging" affects this view. When
        /// logging stops or the logger is gone the timer is disposed so ticks cease; when logging
        /// starts a timer is created only if none exists, so repeated notifications do not stack
        /// timers.
        /// </summary>
        protected override void HandlePropertyChanged(string propertyName)
        {
            String methodName = "::HandlePropertyChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            base.HandlePropertyChanged(propertyName);

            if (propertyName != "IsLogging")
            {
                return;
            }

            if (EventLogger == null || EventLogger.IsLogging == false)
            {
                if (timer != null)
                { 
                    timer.Stop();
                    timer.Dispose();
                    timer = null;                
                }
            }
            else if (EventLogger.IsLogging == true)
            {
                if (timer == null)
                {
                    timer = new Timer();
             	    timer.Interval = 1000; // millisec
                    eventHandler = new System.EventHandler(timer_Tick);
                    timer.Tick += eventHandler;
                    timer.Start();
                }
            }
        }

        protected override void HandleLineAdded(CommonLibrary.Utilities.EventLineAddedEventArgs e)
        {
            String methodName = "::HandleLineAdded";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            base.HandleLineAdded(e);
        }

        /// <summary>
        /// Replaces the designer's English texts with localized strings. The Verbose button starts
        /// with the concise label, matching its unchecked state;
        /// bindingNavigatorVerbose_CheckedChanged later overwrites this label with fixed English
        /// text.
        /// </summary>
        private void initializeLocale()
        {
            bindingNavigatorAutomationEvents.Text = CommonControls.StringResourceManager.GetString("StringAutomationEvents");
            bindingNavigatorVerbose.Text = CommonControls.StringResourceManager.GetString("StringConcise");

            toolStripButtonPlay.Text = CommonControls.StringResourceManager.GetString("StringPlay");
            toolStripButtonClear.Text = CommonControls.StringResourceManager.GetString("StringClear");
            toolStripButtonClear.ToolTipText = CommonControls.StringResourceManager.GetString("StringClearAllRows");

            toolStripButtonImport.Text = CommonControls.StringResourceManager.GetString("StringImport");
            toolStripButtonImport.ToolTipText = CommonControls.StringResourceManager.GetString("StringImportEventLogEntries");
            openFileDialog.Filter = CommonControls.StringResourceManager.GetString("StringFileDialogFilterTxt");

            
            saveFileDialog.Filter = CommonControls.StringResourceManager.GetString("StringFileDialogFilterTxt");


        }

        /// <summary>
        /// Sets single full-row selection, which the tail-following code relies on when it selects
        /// exactly one row. The Rows.CollectionChanged subscription is what drives
        /// rows_CollectionChanged. Unchecking the Verbose button makes HandleEventLoggerChanged
        /// bind the concise table until the user toggles it, and the saved view positions start at
        /// row 0.
        /// </summary>
        private void initializeProperties()
        {
            String methodName = "::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // pan tilt

            eventHandlertoolStripMenuItemClick = new EventHandler(toolStripMenuItem_Click);

            panTiltErrorDialog = null;

            // data grid view

            dataGridViewEvents.MultiSelect = false;
            dataGridViewEvents.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            dataGridViewEventsCollectionChangeEventHandler = new System.ComponentModel.CollectionChangeEventHandler(rows_CollectionChanged);
            dataGridViewEvents.Rows.CollectionChanged += dataGridViewEventsCollectionChangeEventHandler;

            dataGridViewEvents.Scroll += new ScrollEventHandler(dataGridViewEvents_Scroll);

            bindingNavigatorVerbose.Enabled = true;
            bindingNavigatorVerbose.Checked = false;

            toolStripButtonExport.Visible = false;
            toolStripButtonImport.Visible = false;

            lastCount = 0;
            lastSelectedIndex = 0;
            lastFirstDisplayedScrollingRowIndex = 0;
        }
        
        private void dataGridViewEvents_Scroll(object sender, ScrollEventArgs e)
        {
            if (toolStripButtonPlay.Checked == true)
            {
            }
        }

        /// <summary>
        /// The timer is stopped while the tick works and restarted in finally, so a slow tick
        /// cannot overlap the next one, and an early return or exception still leaves the timer
        /// running.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {           
            String methodName = "::timer_Tick";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            try
            {
                if (timer != null)
                {
                    timer.Stop();
                }

                // Nothing to refresh without an active logger; the finally block still restarts
                // the timer, so polling continues.
                if (EventLogger == null || EventLogger.IsLogging == false)
                {
                    return;
                }

                if (dataGridViewEvents == null)
                {
                    return;
                }

                // if the number of rows are different then it is time to resort the table
                // and invalidate it
                
                if (lastCount == dataGridViewEvents.Rows.Count)
                {
                    // Grid count unchanged since the last reset: check whether the table's
                    // DefaultView has grown or shrunk. Example: lastCount 10, grid 10, view now 12
                    // gives count1 12 and count2 10, so the bindings reset and the grid shows 12
                    // rows; the next tick sees 12 against lastCount 10 and takes the
                    // reset-and-scroll path below. This branch never moves the scroll position.
                    Int32 count1 = 0;

                    if (bindingNavigatorVerbose.Checked == true)
                    {
                        count1 = EventLogger.TableVerbose.DefaultView.Count;
                    }
                    else
                    {
                        count1 = EventLogger.TableConcise.DefaultView.Count;
                    }
                    
                    Int32 count2 = dataGridViewEvents.Rows.Count;
                    
                    if (count2 != count1)
                    {
                        bindingSource.ResetBindings(false);
                    }
                    
                    return;                        
                }

                // The row count changed since the last reset, so rebind and record the new count;
                // the next tick then falls into the comparison branch above.
                if (bindingSource != null)
                {
                    bindingSource.ResetBindings(false);
                }

                lastCount = dataGridViewEvents.Rows.Count;

                // Paused: reapply the saved top row and selected row so the rebinding does not
                // move the user's view. If the rows were cleared so the saved index is now past
                // the end, the indexer throws and the catch below only traces it.
                if (toolStripButtonPlay.Checked == false)
                {
                    dataGridViewEvents.FirstDisplayedScrollingRowIndex = lastFirstDisplayedScrollingRowIndex;
                    dataGridViewEvents.Rows[lastSelectedIndex].Selected = true;
                    dataGridViewEvents.Update();

                    return;
                }

                if (dataGridViewEvents.Rows.Count <= 0)
                {
                    return;
                }

                // Playing: walk backwards to the last visible row, skipping rows hidden by the
                // filter menus, and scroll to and select it. Example: with 5 rows where rows 3 and
                // 4 are hidden, the loop stops at row 2.
                for (Int32 i = dataGridViewEvents.Rows.Count - 1; i >= 0; i--)
                {
                    if (dataGridViewEvents.Rows[i].Visible == true)
                    {
                        dataGridViewEvents.FirstDisplayedScrollingRowIndex = i;
                        dataGridViewEvents.Rows[i].Selected = true;
                        dataGridViewEvents.Update();

                        // show the last visible
                        // break out of the for loop
                        break;
                    }                
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced at Verbose level and swallowed, so one failed refresh does
                // not stop later ticks.
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName + ": " + ex.Message);
            }
            finally
            {
                if (timer != null)
                {
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// Off the UI thread the call is re-posted asynchronously with the same arguments through
        /// the stored delegate, and that second run takes the else branch. A failing BeginInvoke,
        /// for example before the window handle exists, is traced at Error level and the change is
        /// not handled.
        /// </summary>
        private void rows_CollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {
            String methodName = "::rows_CollectionChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

           if (InvokeRequired == true)
            {
                try
                {
                    BeginInvoke(dataGridViewEventsCollectionChangeEventHandler, sender, e);
                }
                catch (Exception ex)
                {
                    string message = ": BeginInvoke Exception: " + ex.ToString();
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + message);
                }
            }
            else
            {
                try
                {
                    // On the UI thread, follows the tail only while logging is active and Play is
                    // checked, using the same last-visible-row search as timer_Tick.
                    if (EventLogger == null || EventLogger.IsLogging == false)
                    {
                        return;
                    }

                    if (dataGridViewEvents != null && dataGridViewEvents.Rows.Count > 0 && toolStripButtonPlay.Checked == true)
                    {for (Int32 i = dataGridViewEvents.Rows.Count - 1; i >= 0; i--)
                        {
                            if (dataGridViewEvents.Rows[i].Visible == true)
                            {
                                dataGridViewEvents.FirstDisplayedScrollingRowIndex = i;
                                dataGridViewEvents.Rows[i].Selected = true;
                                dataGridViewEvents.Update();

                                // show the last visible
                                // break out of the for loop
                                break;
                            }
                        }            
                    }
                }
                catch (Exception ex)
                {                    
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The menu that owns the clicked item decides which event field column to compare
        /// (endpoint, module or property); items from any other menu are ignored. Every row whose
        /// cell in that column equals the item text is then shown or hidden to match the item's new
        /// checked state. Example: unchecking item "A" in the modules menu hides every row whose
        /// module cell is "A", and checking it again shows them.
        /// </summary>
        private void toolStripMenuItem_Click(object sender, EventArgs e)
        {
            String methodName = "::toolStripMenuItem_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            ToolStripMenuItem menuItemSource = sender as ToolStripMenuItem;

            if (menuItemSource == null)
            {
                return;
            }

            ToolStrip menuItemParent = menuItemSource.GetCurrentParent();
            
            if(menuItemParent == null)
            {
                return;
            }

            Int32 index = -1;

            if (menuItemParent == contextMenuStripEndpoints)
            {
                index = (Int32)CommonLibrary.Logging.EventField.SOURCE_ENDPOINT;                
            }
            else if (menuItemParent == contextMenuStripModules)
            {
                index = (Int32)CommonLibrary.Logging.EventField.SOURCE_MODULE;                
            }
            else if (menuItemParent == contextMenuStripProperties)
            {
                index = (Int32)CommonLibrary.Logging.EventField.PROPERTY;                
            }
            else
            {
                return;
            }

            Int32 row_count = dataGridViewEvents.Rows.Count - 1;

            for (Int32 i = 0; i < dataGridViewEvents.Rows.Count; i++)
            {                                
                // Exact, case-sensitive string comparison between the menu text and the cell
                // value.
                if (menuItemSource.Text == (String)dataGridViewEvents.Rows[i].Cells[index].Value)
                {
                    dataGridViewEvents.Rows[i].Visible = menuItemSource.Checked;
                }

                if (row_count > i && dataGridViewEvents.Rows[i].Visible == true)
                {
                    row_count = i;
                }                
            }
        }

        /// <summary>
        /// Clears the logger reference and releases the error dialog; called from Dispose after the
        /// base class has been disposed.
        /// </summary>
        private void dispose()
        {
            String methodName = "::dispose";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            EventLogger = null;

            disposePanTiltErrorDialog();
        }

        private int getSelectedDataGridViewRowIndex()
        {
            String methodName = "::getSelectedDataGridViewRowIndex";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            Int32 index = 0;

            while (index < dataGridViewEvents.Rows.Count)
            {
                foreach (DataGridViewCell cell in dataGridViewEvents.Rows[index].Cells)
                {
                    if (cell.Selected == true)
                    {
                        return index;
                    }
                }

                index++;
            }

            return -1;
        }

        private void selectDataGridViewRow(int index)
        {
            String methodName = "::selectDataGridViewRow";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (index < 0)
            {
                return;
            }

            Int32 selectedRowIndex = getSelectedDataGridViewRowIndex();

            if (selectedRowIndex >= 0 && selectedRowIndex < dataGridViewEvents.Rows.Count)
            {
                foreach (DataGridViewCell cell in dataGridViewEvents.Rows[selectedRowIndex].Cells)
                {
                    cell.Selected = false;
                }
            }

            dataGridViewEvents.Rows[index].Cells[0].Selected = true;

            while (index < dataGridViewEvents.Rows.Count && dataGridViewEvents.Rows[index].Visible == false)
            {
                index++;
            }

            if (index < dataGridViewEvents.Rows.Count && dataGridViewEvents.Rows[index].Visible == true)
            {
                dataGridViewEvents.FirstDisplayedScrollingRowIndex = index;
            }
        }

        private void showPanTiltErrorDialog()
        {
            String methodName = "::showPanTiltErrorDialog";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (panTiltErrorDialog != null)
            {
            }
        }

        /// <summary>
        /// Repeated calls do nothing once the field is null.
        /// </summary>
        private void disposePanTiltErrorDialog()
        {
            String methodName = "::disposePanTiltErrorDialog";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (panTiltErrorDialog == null)
            {
                return;
            }

            panTiltErrorDialog.Dispose();
            panTiltErrorDialog = null;
        }

        /// <summary>
        /// Because this handler is attached, the grid does not show its default error dialog on a
        /// data error; the message is only traced as a warning.
        /// </summary>
        private void dataGridViewEvent_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            String methodName = "::dataGridViewEvent_DataError";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + e.Exception.Message);
        }

        private void toolStripButtonImport_Click(object sender, EventArgs e)
        {
            String methodName = "::toolStripButtonImport_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
        }

        private void toolStripButtonExport_Click(object sender, EventArgs e)
        {
            String methodName = "::toolStripButtonExport_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
        }

        /// <summary>
        /// Sets the label to fixed English text for the new mode, then calls
        /// HandleEventLoggerChanged to bind the other table, reapply the column layout and restart
        /// the timer. With no logger set, both the label update and the rebind are skipped.
        /// </summary>
        private void bindingNavigatorVerbose_CheckedChanged(object sender, EventArgs e)
        {
            String methodName = "::bindingNavigatorVerbose_CheckedChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (EventLogger == null)
            {
                return;
            }

            if (bindingNavigatorVerbose.Checked == true)
            {
                bindingNavigatorVerbose.Text = "Verbose";
            }
            else
            {
                bindingNavigatorVerbose.Text = "Concise";
            }

            HandleEventLoggerChanged();
        }

        private bool addToolStripMenuItem(string value, ContextMenuStrip contextMenuStrip)
        {
            String methodName = "::addToolStripMenuItem";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            foreach (ToolStripMenuItem menuItem in contextMenuStrip.Items)
            {
                if (menuItem.Text == value)
                {
                    if (menuItem.Checked == false)
                    {
                        return false;
                    }

                    return true;
                }
            }

            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(value);

            toolStripMenuItem.Checked = true;
            toolStripMenuItem.CheckOnClick = true;
            toolStripMenuItem.CheckState = CheckState.Checked;

            toolStripMenuItem.Click += eventHandlertoolStripMenuItemClick;

            contextMenuStrip.Items.Add(toolStripMenuItem);

            return true;
        }
        
        #endregion Protected and Private Handlers
        
        /// <summary>
        /// Checked Play means follow the tail: the icon shows pause and the view jumps to the last
        /// visible row. Unchecked means paused: the icon shows play and the current top row and
        /// first selected row are saved, which timer_Tick reapplies after each rebind. If no row is
        /// selected, lastSelectedIndex keeps its previous value.
        /// </summary>
        private void toolStripButtonPlay_Click(object sender, EventArgs e)
        {
            String methodName = "::toolStripButtonPlay_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            try
            {
                if (toolStripButtonPlay.Checked == true)
                {
                    toolStripButtonPlay.Image = MeldeVo.Properties.Resources.pause;

                    if (dataGridViewEvents.Rows.Count > 0)
                    {
                        for (Int32 i = dataGridViewEvents.Rows.Count - 1; i >= 0; i--)
                        {
                            if (dataGridViewEvents.Rows[i].Visible == true)
                            {
                                dataGridViewEvents.FirstDisplayedScrollingRowIndex = i;
                                dataGridViewEvents.Rows[i].Selected = true;
                                dataGridViewEvents.Update();

                                // show the last visible
                                // break out of the for loop
                                break;
                            }
                        }
                    }
                }
                else
                {
                    toolStripButtonPlay.Image = MeldeVo.Properties.Resources.play;

                    lastFirstDisplayedScrollingRowIndex = dataGridViewEvents.FirstDisplayedScrollingRowIndex;

                    for (Int32 i = 0; i < dataGridViewEvents.Rows.Count; i++)
                    {
                        if (dataGridViewEvents.Rows[i].Selected == true)
                        {
                            lastSelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName + ": " + ex.Message);            
            }
        }
        
        /// <summary>
        /// Clicking any cell pauses following. Setting Checked does not raise the button's Click
        /// event, so the handler is called directly, capturing the clicked position as the one to
        /// hold.
        /// </summary>
        private void dataGridViewEvents_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            String methodName = "::dataGridViewEvents_CellClick";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            toolStripButtonPlay.Checked = false;            
            toolStripButtonPlay_Click(this, null);
        }
        
        /// <summary>
        /// Empties both the verbose and the concise table in place, whichever is shown; either
        /// table may be null and is then skipped.
        /// </summary>
        private void toolStripButtonClear_Click(object sender, EventArgs e)
        {
            String methodName = "::toolStripButtonClear_Click";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (EventLogger == null)
            {
                return;
            }

            if (EventLogger.TableVerbose != null)
            {
                EventLogger.TableVerbose.Clear();
            }

            if (EventLogger.TableConcise != null)
            {
                EventLogger.TableConcise.Clear();
            }
        }

        /// <summary>
        /// Disposes the designer components, then the base control, then runs the private
        /// dispose(), which clears EventLogger and the error dialog; dispose() runs whether or not
        /// disposing is true.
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
    }
}
