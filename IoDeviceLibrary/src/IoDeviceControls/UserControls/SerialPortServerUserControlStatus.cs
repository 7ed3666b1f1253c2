/*
 * Shows a serial port server's status as a four-column grid of label and value pairs, with buttons
 * for port settings and reset. The private enum's member order fixes the layout:
 * InitializeDataGridView turns each consecutive pair of names into one row, with the left label in
 * column 0 and the right label in column 2. Each typed property reads or writes its field through
 * the base row helpers, using the member's ordinal. HandleDevicePropertyChanged copies device data
 * into those properties only while the device is Connected and the parent is visible.
 * OnDataGridViewStateChanged rebuilds the four-column grid on connect and removes the two extra
 * columns otherwise.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;

namespace IoDeviceControls.UserControls
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SerialPortServerUserControlStatus : CommonControls.UserControls.DeviceUserControlStatus, ISerialPortServerUserControl
    {
        #region Constant declarations

        /// <summary>
        /// Prefixed to every trace message from this class, so each message reads as class name
        /// plus method name.
        /// </summary>
        const string className = @"SerialPortServerUserControlStatus";

        #endregion

        #region enum SerialPortServerStatusFieldType

        /// <summary>
        /// Member order is the grid layout. Ordinal n lands in row n / 2, on the left for even n
        /// and on the right for odd n. Inserting or reordering a member shifts every later field to
        /// another row or side.
        /// </summary>
        enum SerialPortServerStatusFieldType
        {
            /// <summary>
            /// Ordinal 0 pairs with IP_Address (1) on row 0. Port (2) starts row 1 on the left.
            /// </summary>
            Connection_State,
            IP_Address,
            Port,
            MAC_Address,
            Version,
            Serial_Number,
            Hardware,
            Internal_IP_Address,
            Netmask,
            Gateway,
            SNMP,
            SNMP_Community_Name,
            Telnet_Setup,
            TFTP_Download,
            Port_77FEh,
            Web_Server,
            ECHO,
            Enhanced_Password,
            TCP_Keepalive,
            ARP_Cache_Timeout,
            Monitor_Mode_at_Bootup,
            HTTP_Port_Number,
            /// <summary>
            /// Ordinals 22 and 23 share row 11, so the two baud rates sit side by side. The two
            /// ports (24, 25) do the same on row 12.
            /// </summary>
            Port_1_Baudrate,
            Port_2_Baudrate,
            Port_1_Port,
            Port_2_Port,
        }

        #endregion

        #region Variable declarations

        /// <summary>
        /// Makes the column widths auto-size only once per grid build. InitializeDataGridView
        /// resets it, and HandleDevicePropertyChanged sets it after the first size pass with a
        /// non-empty IP address.
        /// </summary>
        bool autosized;

        #endregion

        #region Methods

        /// <summary>
        /// Builds the designer controls first, because initializeLocale and the lines after it
        /// write to those controls.
        /// </summary>
        public SerialPortServerUserControlStatus()
        {
            string strTrace = @"::SerialPortServerUserControlStatus";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            InitializeComponent();
            initializeLocale();

            // Base-class web-page options, set once here. The port value 8063 is passed on
            // unchanged.
            WebPageEnabled = true;
            WebPagePort = 8063;
            // Runs after initializeLocale, so this text replaces the link text that
            // initializeLocale assigned.
            LinkLabelWebPage.Text = CommonControls.StringResourceManager.Instance.OpenConfigurationWebPage;
        }

        /// <summary>
        /// Called by the base on each device property change. The base handling runs first, then
        /// this override refreshes the extra rows.
        /// </summary>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            string strTrace = @"::HandleDevicePropertyChanged";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            base.HandleDevicePropertyChanged(propertyName);

            // Any of these conditions disables both buttons and leaves the grid values as they
            // were. SerialPortServer is null when Device does not implement
            // ISerialPortServerDevice. A hidden parent skips the refresh as well.
            if (SerialPortServer == null || Parent == null || !Parent.Visible || SerialPortServer.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected)
            {
                SetControlEnableState(buttonPortSettings, false);
                SetControlEnableState(buttonReset, false);
                return;
            }
            else
            {
                SetControlEnableState(buttonPortSettings, true);
                SetControlEnableState(buttonReset, true);
            }

            // Fills every field row except Connection State, IP Address and Port, which this
            // method never writes.
            Version = SerialPortServer.Setup.SoftwareVersion;
            MacAddress = SerialPortServer.Setup.MacAddress;
            SerialNumber = SerialPortServer.Setup.SerialNumber;

            Hardware = SerialPortServer.Server.Hardware;
            InternalIpAddress = SerialPortServer.Server.IpAddress;
            Netmask = SerialPortServer.Server.Netmask;
            Gateway = SerialPortServer.Server.Gateway;

            // Boolean settings go through setters that store value.ToString(), so these cells hold
            // "True" or "False".
            Snmp = SerialPortServer.Security.SnmpEnabled;
            SnmpCommunityName = SerialPortServer.Security.SnmpCommunityName;
            TelnetSetup = SerialPortServer.Security.TelnetSetupEnabled;
            TftpDownload = SerialPortServer.Security.TftpDownloadEnabled;
            Port77FEh = SerialPortServer.Security.Port77FEhEnabled;
            WebServer = SerialPortServer.Security.WebServerEnabled;
            Echo = SerialPortServer.Security.EchoEnabled;
            EnhancedPassword = SerialPortServer.Security.EnhancedPasswordEnabled;

            TcpKeepalive = SerialPortServer.Expert.TcpKeepalive;
            ArpCacheTimeout = SerialPortServer.Expert.ArpCacheTimeout;
            MonitorModeAtBootup = SerialPortServer.Expert.MonitorModeAtBootupEnabled;
            HttpPortNumber = SerialPortServer.Expert.HttpPortNumber;

            // Reads channel indexes 0 and 1, so the device must expose at least two serial port
            // channels.
            Port1Baudrate = SerialPortServer.SerialPortChannel[0].Baudrate;
            Port1Port = SerialPortServer.SerialPortChannel[0].Port;
            Port2Baudrate = SerialPortServer.SerialPortChannel[1].Baudrate;
            Port2Port = SerialPortServer.SerialPortChannel[1].Port;

            // Sizes the columns the first time a non-empty IP address is seen after a grid build.
            // Later changes keep the widths, because autosized stays true until
            // InitializeDataGridView clears it.
            if (!String.IsNullOrEmpty(SerialPortServer.Server.IpAddress) && !autosized)
            {
                AutoSizeDataGridViewColumnWidth();
                autosized = true;
            }
        }

        /// <summary>
        /// Builds the four-column layout for a connected device. The columns are added before the
        /// rows, because each Rows.Add below supplies four cell values.
        /// </summary>
        protected override void InitializeDataGridView()
        {
            string strTrace;

            strTrace = @"::InitializeDataGridView";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            // Cleared here so that the next property refresh with an IP address sizes the new
            // columns again.
            autosized = false;

            // Columns are added only when absent, so calling this twice does not duplicate them.
            // Columns[2] is Column3 only when the grid already held exactly two columns.
            if (!DataGridViewMain.Columns.Contains(Column3))
            {
                DataGridViewMain.Columns.Add(Column3);
                DataGridViewMain.Columns[2].DisplayIndex = 2;
            }

            if (!DataGridViewMain.Columns.Contains(Column4))
            {
                DataGridViewMain.Columns.Add(Column4);
                DataGridViewMain.Columns[3].DisplayIndex = 3;
            }

            // Clears the rows so a rebuild starts empty rather than appending a second set of 13
            // rows.
            DataGridViewMain.Rows.Clear();

            // With 26 names, the loop below makes 13 rows. Each underscore becomes a space, for
            // example "Serial_Number" becomes "Serial Number".
            string[] strings = Enum.GetNames(typeof(SerialPortServerStatusFieldType));

            // Even indexes add a row with the label in cell 0. Odd indexes put their label into
            // cell 2 of the row added just before. Index 0 always comes first, so a row exists
            // when an odd index is reached.
            for (int i = 0; i < strings.Length; i++)
                if (i % 2 == 0)
                    DataGridViewMain.Rows.Add(strings[i].Replace('_', ' '), string.Empty, string.Empty, string.Empty);
                else
                    DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = strings[i].Replace('_', ' ');

            // Resizes the grid to fit the rows it now holds.
            AutoSizeDataGridViewHeight();
        }

        /// <summary>
        /// Called by the base when DataGridViewState changes. It picks the button text and state
        /// and which grid layout to build.
        /// </summary>
        protected override void OnDataGridViewStateChanged()
        {
            string strTrace = @"::OnDataGridViewStateChanged";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            // The default branch covers every state other than the two named cases, even though it
            // is written first.
            switch (DataGridViewState)
            {
                default:
                    {
                        SetControlEnableState(ButtonConnect, false);

                        // In any other state the grid is emptied and the connect button is
                        // disabled.
                        DataGridViewMain.Rows.Clear();

                        AutoSizeDataGridViewHeight();
                        break;
                    }
                case CommonControls.UserControls.DeviceUserControlDataGridView.DataGridViewStateType.Connected: // Connected
                    {
                        SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Disconnect);
                        SetControlEnableState(ButtonConnect, true);

                        // Calls this class's override, which restores Column3 and Column4 and the
                        // 13 paired rows.
                        InitializeDataGridView();

                        break;
                    }
                case CommonControls.UserControls.DeviceUserControlDataGridView.DataGridViewStateType.Not_Connected: // Not connected
                    {
                        // Removes the two extra columns first, so the base layout below is built
                        // on the base columns alone.
                        if (DataGridViewMain.Columns.Contains(Column3))
                            DataGridViewMain.Columns.Remove(Column3);

                        if (DataGridViewMain.Columns.Contains(Column4))
                            DataGridViewMain.Columns.Remove(Column4);

                        // While a connection is still being made, the button offers Disconnect so
                        // the attempt can be cancelled.
                        if (Device.ConnectionState == CommonLibrary.Devices.ConnectionStateType.Connecting)
                            SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Disconnect);
                        else
                            SetControlText(ButtonConnect, CommonControls.StringResourceManager.Instance.Connect);

                        SetControlEnableState(ButtonConnect, true);

                        // Calls the base version, not this override, so the paired four-column
                        // rows are not created here.
                        base.InitializeDataGridView();

                        break;
                    }
            }
        }

        /// <summary>
        /// Loads localized button and link texts by resource key.
        /// </summary>
        private void initializeLocale()
        {
            LinkLabelWebPage.Text = CommonControls.StringResourceManager.GetString("StringLantronixConfigLinkText");
            buttonPortSettings.Text = CommonControls.StringResourceManager.GetString("StringPortSettings");
            buttonReset.Text = CommonControls.StringResourceManager.GetString("StringReset");
        }

        #endregion

        #region Event handlers

        private void SerialPortServerUserControlStatus_Load(object sender, EventArgs e)
        {
            string strTrace = @"::SerialPortServerUserControlStatus_Load";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            // Sizes the columns to their content once the control loads.
            DataGridViewMain.AutoResizeColumns();
        }

        /// <summary>
        /// Keeps at most one live Port Settings dialog. A later click reuses it until it is
        /// disposed.
        /// </summary>
        private void buttonPortSettings_Click(object sender, EventArgs e)
        {
            string strTrace = @"::buttonPortSettings_Click";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            // A dialog closed by the user is disposed, so a click after that creates a new one.
            // SerialPortServer is handed over only when the dialog is created.
            if (serialPortServerDialogPortSettings == null || serialPortServerDialogPortSettings.IsDisposed)
            {
                Form parentForm = FindForm();

                serialPortServerDialogPortSettings = new IoDeviceControls.Forms.SerialPortServerDialogPortSettings();
                serialPortServerDialogPortSettings.Owner = parentForm;
                serialPortServerDialogPortSettings.SerialPortServer = SerialPortServer;
                serialPortServerDialogPortSettings.StartPosition = FormStartPosition.CenterParent;
                // Shows the dialog modelessly with the parent form as owner, so it stays above
                // that form without blocking it.
                serialPortServerDialogPortSettings.Show(parentForm);
            }
            else
                serialPortServerDialogPortSettings.BringToFront();
        }

        /// <summary>
        /// Runs the base's not-implemented dialog. The button can only be clicked while
        /// HandleDevicePropertyChanged has found a connected device.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            string strTrace = @"::buttonDeviceReset_Click";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strTrace);

            ShowNotImplementedDialog();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer components and the base first, then the Port Settings dialog, if
        /// one was created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);

            // Nulling the field makes any later click treat the dialog as absent.
            if (serialPortServerDialogPortSettings != null)
            {
                serialPortServerDialogPortSettings.Dispose();
                serialPortServerDialogPortSettings = null;
            }
        }

        #endregion

        #region Widows Form Designer generated code

        /// <summary>
        /// Creates Column3, Column4 and both buttons, and adds the two columns to the inherited
        /// grid. The grid therefore starts in four-column form before any state change. The buttons
        /// sit at the bottom right, and the Reset button starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonPortSettings = new System.Windows.Forms.Button();
			this.buttonReset = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).BeginInit();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// LabelNotConnected
			// 
			this.LabelNotConnected.Location = new System.Drawing.Point(173, 200);
			// 
			// LinkLabelWebPage
			// 
			this.LinkLabelWebPage.Size = new System.Drawing.Size(198, 13);
			this.LinkLabelWebPage.Text = "Open Lantronix Configuration Web Page";
			// 
			// ButtonConnect
			// 
			this.ButtonConnect.TabIndex = 37;
			// 
			// DataGridViewMain
			// 
			this.DataGridViewMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column3,
			this.Column4});
			this.DataGridViewMain.RowTemplate.Height = 24;
			this.DataGridViewMain.Size = new System.Drawing.Size(424, 214);
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.buttonReset);
			this.PanelMain.Controls.Add(this.buttonPortSettings);
			this.PanelMain.Controls.SetChildIndex(this.buttonPortSettings, 0);
			this.PanelMain.Controls.SetChildIndex(this.LinkLabelWebPage, 0);
			this.PanelMain.Controls.SetChildIndex(this.LabelNotConnected, 0);
			this.PanelMain.Controls.SetChildIndex(this.ButtonConnect, 0);
			this.PanelMain.Controls.SetChildIndex(this.DataGridViewMain, 0);
			this.PanelMain.Controls.SetChildIndex(this.buttonReset, 0);
			// 
			// Column3
			// 
			this.Column3.HeaderText = "";
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.HeaderText = "";
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			// 
			// buttonPortSettings
			// 
			this.buttonPortSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPortSettings.Location = new System.Drawing.Point(265, 386);
			this.buttonPortSettings.Name = "buttonPortSettings";
			this.buttonPortSettings.Size = new System.Drawing.Size(75, 23);
			this.buttonPortSettings.TabIndex = 36;
			this.buttonPortSettings.Text = "Port Settings";
			this.buttonPortSettings.UseVisualStyleBackColor = true;
			this.buttonPortSettings.Click += new System.EventHandler(this.buttonPortSettings_Click);
			// 
			// buttonReset
			// 
			this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonReset.Enabled = false;
			this.buttonReset.Location = new System.Drawing.Point(184, 386);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(75, 23);
			this.buttonReset.TabIndex = 35;
			this.buttonReset.Text = "Reset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// SerialPortServerUserControlStatus
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "SerialPortServerUserControlStatus";
			this.Load += new System.EventHandler(this.SerialPortServerUserControlStatus_Load);
			((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);

		}

        #endregion

        #region Variable declarations

        /// <summary>
        /// Null until the first Port Settings click, and again after Dispose.
        /// </summary>
        private IoDeviceControls.Forms.SerialPortServerDialogPortSettings serialPortServerDialogPortSettings;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Kept as fields so OnDataGridViewStateChanged and InitializeDataGridView can remove and
		/// re-add the same column objects.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.Button buttonPortSettings;
		private System.Windows.Forms.Button buttonReset;
        #endregion

        #region Properties

        /// <summary>
        /// Typed view of the base Device. It returns null when the device is not a serial port
        /// server, and setting it sets Device.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IoDeviceLibrary.Devices.ISerialPortServerDevice SerialPortServer { get { return Device as IoDeviceLibrary.Devices.ISerialPortServerDevice; } set { Device = value; } }

        #region Unique

        /// <summary>
        /// Reads and writes the row slot chosen by the MAC_Address ordinal. The setter is
        /// protected, while most field setters here are private.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string MacAddress { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.MAC_Address); } protected set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.MAC_Address, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Version { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Version); } protected set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Version, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string SerialNumber { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Serial_Number); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Serial_Number, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Hardware { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Hardware); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Hardware, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string InternalIpAddress { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Internal_IP_Address); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Internal_IP_Address, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Netmask { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Netmask); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Netmask, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Gateway { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Gateway); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Gateway, value); } }

        /// <summary>
        /// Reads back through the base boolean helper, matching the "True" or "False" text the
        /// setter writes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool Snmp { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.SNMP); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.SNMP, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string SnmpCommunityName { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.SNMP_Community_Name); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.SNMP_Community_Name, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool TelnetSetup { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Telnet_Setup); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Telnet_Setup, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool TftpDownload { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.TFTP_Download); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.TFTP_Download, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool Port77FEh { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Port_77FEh); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_77FEh, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool WebServer { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Web_Server); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Web_Server, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool Echo { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.ECHO); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.ECHO, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool EnhancedPassword { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Enhanced_Password); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Enhanced_Password, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string TcpKeepalive { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.TCP_Keepalive); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.TCP_Keepalive, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string ArpCacheTimeout { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.ARP_Cache_Timeout); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.ARP_Cache_Timeout, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool MonitorModeAtBootup { get { return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Monitor_Mode_at_Bootup); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Monitor_Mode_at_Bootup, value.ToString()); } }

        /// <summary>
        /// Stored as text through ToString and read back through the base integer helper.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int HttpPortNumber { get { return GetDataGridViewRowInt((int)SerialPortServerStatusFieldType.HTTP_Port_Number); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.HTTP_Port_Number, value.ToString()); } }

        /// <summary>
        /// The baud rate is stored as the device's string, unlike the port number in the next
        /// property, which is an int.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Port1Baudrate { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_1_Baudrate); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_1_Baudrate, value); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int Port1Port { get { return GetDataGridViewRowInt((int)SerialPortServerStatusFieldType.Port_1_Port); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_1_Port, value.ToString()); } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Port2Baudrate { get { return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_2_Baudrate); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_2_Baudrate, value); } }

        /// <summary>
        /// The last enum ordinal (25), so this value sits on the right side of the final row.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int Port2Port { get { return GetDataGridViewRowInt((int)SerialPortServerStatusFieldType.Port_2_Port); } private set { SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_2_Port, value.ToString()); } }
        #endregion

        #endregion
    }
}
