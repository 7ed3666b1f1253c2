/*
 * Shows a detailed network statistics dialog for a mass notification device. Its tab control keeps
 * the global statistics on the first page and adds or removes one page per network interface to
 * match the count the device reports. A Windows Forms timer drives polling: each tick asks the
 * device for its status, then for either the global statistics or the selected interface's
 * statistics, and restarts itself. The poll interval is loaded from application settings and saved
 * back on close, and a value of zero stops polling. Switching tabs or editing the interval polls
 * at once rather than waiting for the next tick.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace MassNotificationControls.Forms
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogDetailedStatusNetworkStatistics : MassNotificationDialog
    {
        /// <summary>
        /// Used as the prefix of every trace message and as the form's Name.
        /// </summary>
        const string className = "MassNotificationDialogDetailedStatusNetworkStatistics";

        #region Properites

        /// <summary>
        /// Returns -1 before the tab control exists. The setter ignores values below zero or above
        /// TabCount and does nothing while the tab control is null.
        /// </summary>
        public int SelectedTab
        { get { return tabControlNetwork == null ? -1 : tabControlNetwork.SelectedIndex; } set { if(tabControlNetwork != null) { if(value < 0 || value > tabControlNetwork.TabCount) return; tabControlNetwork.SelectedIndex = value; } } }

        #endregion

        #region Constructors

        /// <summary>
        /// The poll rate panel is hidden by the designer and shown here only in test mode. The
        /// stored rate is still loaded, so polling runs at the saved interval even when the user
        /// cannot see or edit it.
        /// </summary>
        public MassNotificationDialogDetailedStatusNetworkStatistics() { string method = "::MassNotificationDialogDetailedStatusNetworkStatistics"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);
          
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Show the poll rate panel in test mode
            if(CommonControls.Properties.Settings.Default.SettingTestMode)
                panelPoll.Visible = true;

            // Load the controls
            textBoxNumericInputPollRate.Value = MassNotificationControls.Properties.Settings.Default.SettingStatusDetailsPollRate;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Traces the requested state, then leaves enabling to the base dialog.
        /// </summary>
        public override void SetNativeEnabled(bool enabled) { string method = "::SetNativeEnabled"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className + method + ": " + enabled); base.SetNativeEnabled(enabled); }
        /// <summary>
        /// Adds only a trace to the base handling of a device change.
        /// </summary>
        protected override void HandleDeviceChanged()
        { string method = "::HandleDeviceChanged"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            base.HandleDeviceChanged();
        }

        /// <summary>
        /// Rebuilds the per-interface tabs whenever device properties change, and disables the
        /// dialog while the device is offline. Tab 0 is the global statistics page and is never
        /// removed, so the number of interface tabs is always TabCount - 1.
        /// </summary>
        protected override void HandleDevicePropertyChanged()
        { string method = "::HandleDevicePropertyChanged"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            if(!MassNotifierConnected)
            {   // Handle offline device
                Disable();

            }else{  // Handle connected device

                // Enable the controls
                Enable();

                // Serialises the tab rebuild so that two property change notifications cannot add
                // or remove pages at the same time.
                lock(controlLock)
                {   MassNotificationLibrary.Devices.ITelvotecMassNotificationNetworkDevice device = MassNotifier as MassNotificationLibrary.Devices.ITelvotecMassNotificationNetworkDevice;
                    // Without a network-capable device or any reported interfaces, every interface
                    // tab is removed and only the global page remains.
                    if(device == null || device.NetworkInterfaceStatistics == null || device.NetworkInterfaceStatistics.Count <= 0)
                    {
                        // Remove all nics
                        if (tabControlNetwork.TabCount - 1 > 0)
                        {   tabControlNetwork.SuspendLayout();
                            // Pages are removed from the end, so the surviving pages keep their
                            // positions and their NicIndex values.
                            while (tabControlNetwork.TabCount - 1 > 0)
                            {   CommonControls.UserControls.IDeviceUserControl userControl = tabControlNetwork.TabPages[tabControlNetwork.Controls.Count - 1].Controls[0] as CommonControls.UserControls.IDeviceUserControl;
                                // Detaches the statistics control from the device before its page
                                // is dropped.
                                if (userControl != null) userControl.Device = null;
                                // Controls and TabPages of a TabControl hold the same pages in the
                                // same order, so the last control is the last tab page.
                                tabControlNetwork.Controls.RemoveAt(tabControlNetwork.Controls.Count - 1);
                            }
                            tabControlNetwork.ResumeLayout(false);
                        }
                    }
                    else
                    {
                        // Remove extra nics
                        if (tabControlNetwork.TabCount - 1 > device.NetworkInterfaceStatistics.Count)
                        {   tabControlNetwork.SuspendLayout(); 
                            // For example, with the global tab plus 3 interface tabs (TabCount 4)
                            // and a device reporting 1 interface, two pages are removed, leaving
                            // TabCount 2.
                            while (tabControlNetwork.TabCount - 1 > device.NetworkInterfaceStatistics.Count)
                            {   if (tabControlNetwork.TabPages[tabControlNetwork.Controls.Count - 1].Controls.Count > 0)
                                {   CommonControls.UserControls.IDeviceUserControl userControl = tabControlNetwork.TabPages[tabControlNetwork.Controls.Count - 1].Controls[0] as CommonControls.UserControls.IDeviceUserControl;
                                    if (userControl != null) userControl.Device = null;
                                }
                                // Drops the last page once its control has been detached.
                                tabControlNetwork.Controls.RemoveAt(tabControlNetwork.Controls.Count - 1);
                            }
                            tabControlNetwork.ResumeLayout(false);

                        // Add missing nics
                        }else if (tabControlNetwork.TabCount > 0 && tabControlNetwork.TabCount - 1 < device.NetworkInterfaceStatistics.Count)
                        {   tabControlNetwork.SuspendLayout();
                            // Each new page's interface index is its position minus the global
                            // tab. For example, with TabCount 1 and a device reporting 2
                            // interfaces, pages are made for indices 0 and 1, named tabPage1 and
                            // tabPage2 and titled with the Nic string plus 1 and 2.
                            while (tabControlNetwork.TabCount - 1 < device.NetworkInterfaceStatistics.Count)
                            {   int index = tabControlNetwork.TabCount - 1;
                                // Requests this interface's statistics right away, so the new page
                                // has data before the first timer tick that selects it.
                                device.QueryNetworkInterfaceStatistics(index);


                                TabPage tabPage = new TabPage();
                                tabPage.SuspendLayout();
                                MassNotificationControls.UserControls.MassNotificationUserControlNetworkInterfaceStatistics userControl = new MassNotificationControls.UserControls.MassNotificationUserControlNetworkInterfaceStatistics();
                                // The control receives the device and its NicIndex.
                                // timerPollRate_Tick reads NicIndex back from the selected tab to
                                // choose which interface to query.
                                userControl.MassNotifier = device;
                                userControl.NicIndex = index;
                                userControl.Dock = DockStyle.Fill;
                                tabPage.Controls.Add(userControl);
                                tabPage.Location = new System.Drawing.Point(4, 22);
                                // The name and title are one-based, while the NIC index and
                                // TabIndex stay zero-based.
                                tabPage.Name = "tabPage" + (index + 1);
                                tabPage.Padding = new System.Windows.Forms.Padding(3);
                                tabPage.Size = new System.Drawing.Size(490, 294);
                                tabPage.TabIndex = index;
                                tabPage.Text = CommonControls.StringResourceManager.Instance.Nic + (index + 1);
                                tabPage.UseVisualStyleBackColor = true;

                                // Adding to Controls appends the page as the last tab, which keeps
                                // tab order equal to interface order.
                                tabControlNetwork.Controls.Add(tabPage);

                                tabPage.ResumeLayout(false);
                            }
                            tabControlNetwork.ResumeLayout(false);
                        }
                    }
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base handler runs first, so a close cancelled there saves nothing and leaves the
        /// device controls attached.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        { string method = "::OnFormClosing"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            base.OnFormClosing(e);

            // If being cancelled, exit
            if(e.Cancel) return;

            // Save the settings
            MassNotificationControls.Properties.Settings.Default.SettingStatusDetailsPollRate = textBoxNumericInputPollRate.Value; 
            // Persists the interval the user set so the next dialog opens with it.
            MassNotificationControls.Properties.Settings.Default.Save();

            // Close all controls
            foreach(Control uc in PanelMain.Controls)
                close(uc);
        }

        /// <summary>
        /// Sizes the tab control to end just above the poll panel. For example, with the panel at Y
        /// 410 and the default margins of 3 on each control, the height is 410 - (3 + 3) = 404,
        /// which matches the designer size.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        { string method = "::OnLayout"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);
            
            base.OnLayout(levent);

            // Check subcontrols
            if(tabControlNetwork == null || PanelMain == null || panelPoll == null) return;

            // Layout the tab control
            tabControlNetwork.Height = panelPoll.Location.Y - (panelPoll.Margin.Top + tabControlNetwork.Margin.Bottom);
        }        
        
        /// <summary>
        /// Running the tab change handler here starts the first poll as soon as the form loads,
        /// provided the poll rate is above zero.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        { string method = "::OnLoad"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);
            
            base.OnLoad(e);

            // Trigger the switched tabs event
            tabControl_SelectedIndexChanged(null, null);
        }        
        #endregion

        #region Private Methods

        /// <summary>
        /// Called from Dispose after the base disposal. Nulling the field makes the poll rate and
        /// tab change handlers return early afterwards.
        /// </summary>
        private void dispose()
        { string method = "::dispose"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Dispose of the timer
            if (timerPollRate != null) { timerPollRate.Dispose(); timerPollRate = null; }
        }
        /// <summary>
        /// Walks the control tree depth first and clears Device on each IDeviceUserControl found.
        /// It does not look inside such a control, only inside plain containers.
        /// </summary>
        private void close(Control control)
        { string method = "::dispose"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Check for closeable device
            CommonControls.UserControls.IDeviceUserControl userControl = control as CommonControls.UserControls.IDeviceUserControl;
            if(userControl != null)
                userControl.Device = null;

            // Check for parent userControl container
            else foreach(Control uc in control.Controls)
                    close(uc); ;
        }

        /// <summary>
        /// Selects the page only if it still belongs to the tab control, so a page already removed
        /// by HandleDevicePropertyChanged is ignored.
        /// </summary>
        private void switchToTabPage(TabPage tabPage)
        { string method = "::switchToTabPage"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Switch to the form if visible
            if(tabControlNetwork.Controls.Contains(tabPage))
                tabControlNetwork.SelectedTab = tabPage;
        }

        #endregion

        #region Events handlers

        private void buttonOk_Click(object sender, EventArgs e)
        { string method = "::buttonOk_Click"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);
        
            // Goes through OnFormClosing, which saves the poll rate and detaches the device
            // controls.
            Close();
        }
        
        /// <summary>
        /// Applies a new interval in milliseconds. Zero leaves the timer stopped, and any other
        /// value, such as 500, sets the interval to 500 and polls at once, which restarts the
        /// timer.
        /// </summary>
        private void textBoxNumericInputPollRate_ValueChanged(object sender, EventArgs e)
        { string method = "::textBoxNumericInputPollRate_ValueChanged"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Verify
            if (timerPollRate == null || textBoxNumericInputPollRate == null) return;

            // Stop the timer
            timerPollRate.Stop();

            // If the input is zero, exit
            if (textBoxNumericInputPollRate.Value == 0) return;

            // Set the poll rate
            timerPollRate.Interval = (int)textBoxNumericInputPollRate.Value;

            // Trigger the timer event again
            timerPollRate_Tick(null, null);
        }

        /// <summary>
        /// Returns without querying or restarting when called off the UI thread. While the device
        /// is offline, the timer is only restarted, so queries resume once it reconnects.
        /// </summary>
        private void timerPollRate_Tick(object sender, EventArgs e)
        { string method = "::timerPollRate_Tick"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Invoke required
            if(InvokeRequired) return;

            // Restart the timer
            if(!MassNotifierConnected)
            {   timerPollRate.Stop(); timerPollRate.Start();
                // Stop followed by Start resets the countdown, so the next check comes one full
                // interval later.
                return;
            }

            // Update the device status & let it continue to query results before querying the terminal
            MassNotifier.QueryStatus();

            // Get the device
            MassNotificationLibrary.Devices.ITelvotecMassNotificationNetworkDevice device = MassNotifier as MassNotificationLibrary.Devices.ITelvotecMassNotificationNetworkDevice;
            // Devices without the network interface get only the status query above.
            if (device != null)
            {   CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + method + ": QuerySatelliteTerminalDetailedStatus()");
                
                // Handle global status
                if(tabControlNetwork.SelectedIndex == 0)
                    device.QueryNetworkGlobalStatistics();

                // Handle interface statistics
                else if (tabControlNetwork.TabCount > 0 && tabControlNetwork.SelectedTab != null && tabControlNetwork.SelectedTab.Controls.Count > 0)
                {   MassNotificationControls.UserControls.MassNotificationUserControlNetworkInterfaceStatistics userControl = tabControlNetwork.SelectedTab.Controls[0] as MassNotificationControls.UserControls.MassNotificationUserControlNetworkInterfaceStatistics;
                    // The selected tab's first child is taken as the interface statistics control,
                    // and its NicIndex picks which interface to query.
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + method + ": QuerySatelliteTerminalDetailedStatus()");
                    device.QueryNetworkInterfaceStatistics(userControl.NicIndex);
                }
            }
            
            // Start the timer
            timerPollRate.Start();
        }

        /// <summary>
        /// Polls the newly selected tab at once instead of waiting out the interval. A rate of zero
        /// or less leaves the timer as it is.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        { string method = "::tabControl_SelectedIndexChanged"; CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Verify
            if (timerPollRate == null || textBoxNumericInputPollRate == null || textBoxNumericInputPollRate.Value <= 0) return;

            // Stop the timer
            timerPollRate.Stop();

            // If the input is zero, exit
            if (textBoxNumericInputPollRate.Value == 0) return;

            // Trigger the timer event again
            timerPollRate_Tick(null, null);
        }
        #endregion
   
        #region Dispose, Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer was created inside components, so it is released here as well as in
            // dispose().
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);

            // Component dispose
            dispose();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControlNetwork = new System.Windows.Forms.TabControl();
            this.tabPageNetworkGlobalStatistics = new System.Windows.Forms.TabPage();
            this.massNotificationUserControlNetworkGlobalStatistics = new MassNotificationControls.UserControls.MassNotificationUserControlNetworkGlobalStatistics();
            this.panelPoll = new System.Windows.Forms.Panel();
            this.textBoxNumericInputPollRate = new CommonControls.Components.TextBoxNumericInput();
            this.labelPoll = new System.Windows.Forms.Label();
            this.timerPollRate = new System.Windows.Forms.Timer(this.components);
            this.PanelMain.SuspendLayout();
            this.tabControlNetwork.SuspendLayout();
            this.tabPageNetworkGlobalStatistics.SuspendLayout();
            this.panelPoll.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.panelPoll);
            this.PanelMain.Controls.Add(this.tabControlNetwork);
            this.PanelMain.Size = new System.Drawing.Size(512, 449);
            // 
            // tabControlNetwork
            // 
            this.tabControlNetwork.Controls.Add(this.tabPageNetworkGlobalStatistics);
            this.tabControlNetwork.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlNetwork.Location = new System.Drawing.Point(0, 0);
            this.tabControlNetwork.Name = "tabControlNetwork";
            this.tabControlNetwork.SelectedIndex = 0;
            this.tabControlNetwork.Size = new System.Drawing.Size(512, 404);
            this.tabControlNetwork.TabIndex = 2;
            this.tabControlNetwork.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageNetworkGlobalStatistics
            // 
            this.tabPageNetworkGlobalStatistics.Controls.Add(this.massNotificationUserControlNetworkGlobalStatistics);
            this.tabPageNetworkGlobalStatistics.Location = new System.Drawing.Point(4, 22);
            this.tabPageNetworkGlobalStatistics.Name = "tabPageNetworkGlobalStatistics";
            this.tabPageNetworkGlobalStatistics.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNetworkGlobalStatistics.Size = new System.Drawing.Size(262, 354);
            this.tabPageNetworkGlobalStatistics.TabIndex = 1;
            this.tabPageNetworkGlobalStatistics.Text = CommonControls.StringResourceManager.Instance.GlobalStats;
            this.tabPageNetworkGlobalStatistics.UseVisualStyleBackColor = true;
            // 
            // massNotificationUserControlNetworkGlobalStatistics
            // 
            this.massNotificationUserControlNetworkGlobalStatistics.BackColor = System.Drawing.Color.Transparent;
            this.massNotificationUserControlNetworkGlobalStatistics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.massNotificationUserControlNetworkGlobalStatistics.Location = new System.Drawing.Point(3, 3);
            this.massNotificationUserControlNetworkGlobalStatistics.Margin = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.massNotificationUserControlNetworkGlobalStatistics.Name = "massNotificationUserControlNetworkGlobalStatistics";
            this.massNotificationUserControlNetworkGlobalStatistics.Size = new System.Drawing.Size(256, 348);
            this.massNotificationUserControlNetworkGlobalStatistics.TabIndex = 0;
            // 
            // panelPoll
            // 
            this.panelPoll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panelPoll.Controls.Add(this.textBoxNumericInputPollRate);
            this.panelPoll.Controls.Add(this.labelPoll);
            this.panelPoll.Location = new System.Drawing.Point(3, 410);
            this.panelPoll.Name = "panelPoll";
            this.panelPoll.Size = new System.Drawing.Size(147, 36);
            this.panelPoll.TabIndex = 3;
            this.panelPoll.Visible = false;
            // 
            // textBoxNumericInputPollRate
            // 
            this.textBoxNumericInputPollRate.AcceptsReturn = true;
            this.textBoxNumericInputPollRate.DecimalPlaces = 0;
            this.textBoxNumericInputPollRate.Location = new System.Drawing.Point(65, 6);
            this.textBoxNumericInputPollRate.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.textBoxNumericInputPollRate.MaxLength = 10;
            this.textBoxNumericInputPollRate.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.textBoxNumericInputPollRate.Name = "textBoxNumericInputPollRate";
            this.textBoxNumericInputPollRate.Size = new System.Drawing.Size(72, 20);
            this.textBoxNumericInputPollRate.TabIndex = 1;
            this.textBoxNumericInputPollRate.Units = " msec";
            this.textBoxNumericInputPollRate.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.textBoxNumericInputPollRate.ValueChanged += new System.EventHandler(this.textBoxNumericInputPollRate_ValueChanged);
            // 
            // labelPoll
            // 
            this.labelPoll.AutoSize = true;
            this.labelPoll.Location = new System.Drawing.Point(9, 9);
            this.labelPoll.Name = "labelPoll";
            this.labelPoll.Size = new System.Drawing.Size(50, 13);
            this.labelPoll.TabIndex = 0;
            this.labelPoll.Text = CommonControls.StringResourceManager.Instance.PollRate;
            // 
            // timerPollRate
            // 
            this.timerPollRate.Tick += new System.EventHandler(this.timerPollRate_Tick);
            // 
            // MassNotificationDialogDetailedStatusNetworkStatistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(512, 449);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.Instance.DetailedStatus;
            this.PanelMain.ResumeLayout(false);
            this.tabControlNetwork.ResumeLayout(false);
            this.tabPageNetworkGlobalStatistics.ResumeLayout(false);
            this.panelPoll.ResumeLayout(false);
            this.panelPoll.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        // Losted control
        private System.Windows.Forms.Panel panelPoll;
        /// <summary>
        /// Poll interval in milliseconds, limited by the designer to the range 0 to 1,000,000,000
        /// with no decimals, so the int cast in the value handler cannot overflow.
        /// </summary>
        private CommonControls.Components.TextBoxNumericInput textBoxNumericInputPollRate;
        private System.Windows.Forms.Label labelPoll;
        /// <summary>
        /// Runs on the UI thread as a Windows Forms timer. Its Tick calls timerPollRate_Tick, which
        /// restarts the timer at the end of each poll.
        /// </summary>
        private System.Windows.Forms.Timer timerPollRate;
        /// <summary>
        /// Page 0 is the designer-built global statistics page, and each later page holds one
        /// interface statistics control.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlNetwork;
        private System.Windows.Forms.TabPage tabPageNetworkGlobalStatistics;
        /// <summary>
        /// Statistics control on the global page, which is the page that triggers
        /// QueryNetworkGlobalStatistics while selected.
        /// </summary>
        private MassNotificationControls.UserControls.MassNotificationUserControlNetworkGlobalStatistics massNotificationUserControlNetworkGlobalStatistics;

        // Thread locking
        private object controlLock = new object();
        private System.ComponentModel.IContainer components = null;
    }
}
