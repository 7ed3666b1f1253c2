namespace MeldeVo.UserControls
{
    partial class EventLoggerUserControlViewer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventLoggerUserControlViewer));
            this.dataGridViewEvents = new System.Windows.Forms.DataGridView();
            this.contextMenuStripModules = new System.Windows.Forms.ContextMenuStrip(this.components); 
            this.contextMenuStripEndpoints = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripProperties = new System.Windows.Forms.ContextMenuStrip(this.components);            
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.bindingNavigatorAutomationEvents = new System.Windows.Forms.BindingNavigator(this.components);
            this.bindingNavigatorVerbose = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPlay = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonClear = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonImport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            this.PanelMain.SuspendLayout();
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
            this.dataGridViewEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewEvents.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewEvents.Name = "dataGridViewEvents";
            this.dataGridViewEvents.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridViewEvents.RowHeadersVisible = false;
            this.dataGridViewEvents.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewEvents.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewEvents.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridViewEvents.Size = new System.Drawing.Size(590, 349);
            this.dataGridViewEvents.TabIndex = 9;            
            this.dataGridViewEvents.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewEvents_CellClick);            
            this.dataGridViewEvents.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewEvent_DataError);            
            // 
            // contextMenuStripModules
            // 
            this.contextMenuStripModules.Name = "contextMenuStrip1";
            this.contextMenuStripModules.Size = new System.Drawing.Size(61, 4);
            // 
            // contextMenuStripEndpoints
            // 
            this.contextMenuStripEndpoints.Name = "contextMenuStrip1";
            this.contextMenuStripEndpoints.Size = new System.Drawing.Size(61, 4);            
            // 
            // contextMenuStripProperties
            // 
            this.contextMenuStripProperties.Name = "contextMenuStrip1";
            this.contextMenuStripProperties.Size = new System.Drawing.Size(61, 4);            
            // 
            // toolStripContainer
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
            this.bindingNavigatorAutomationEvents.AddNewItem = null;
            this.bindingNavigatorAutomationEvents.CountItem = null;
            this.bindingNavigatorAutomationEvents.DeleteItem = this.bindingNavigatorVerbose;
            this.bindingNavigatorAutomationEvents.Dock = System.Windows.Forms.DockStyle.None;
            this.bindingNavigatorAutomationEvents.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPlay,
            this.bindingNavigatorVerbose,
            this.toolStripSeparator2,
            this.toolStripButtonClear,
            this.toolStripButtonImport,
            this.toolStripButtonExport});
            this.bindingNavigatorAutomationEvents.Location = new System.Drawing.Point(3, 0);
            this.bindingNavigatorAutomationEvents.MoveFirstItem = null;
            this.bindingNavigatorAutomationEvents.MoveLastItem = null;
            this.bindingNavigatorAutomationEvents.MoveNextItem = null;
            this.bindingNavigatorAutomationEvents.MovePreviousItem = null;
            this.bindingNavigatorAutomationEvents.Name = "bindingNavigatorAutomationEvents";
            this.bindingNavigatorAutomationEvents.PositionItem = null;
            this.bindingNavigatorAutomationEvents.Size = new System.Drawing.Size(193, 25);
            this.bindingNavigatorAutomationEvents.TabIndex = 10;
            this.bindingNavigatorAutomationEvents.Text = "Automation Events";
            // 
            // bindingNavigatorVerbose
            // 
            this.bindingNavigatorVerbose.Checked = false;
            this.bindingNavigatorVerbose.CheckOnClick = true;
            this.bindingNavigatorVerbose.CheckState = System.Windows.Forms.CheckState.Checked;
            this.bindingNavigatorVerbose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.bindingNavigatorVerbose.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.bindingNavigatorVerbose.Name = "bindingNavigatorVerbose";
            this.bindingNavigatorVerbose.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorVerbose.Size = new System.Drawing.Size(52, 22);
            this.bindingNavigatorVerbose.Text = "Concise";
            this.bindingNavigatorVerbose.CheckedChanged += new System.EventHandler(this.bindingNavigatorVerbose_CheckedChanged);
            // 
            // toolStripButtonPlay
            // 
            this.toolStripButtonPlay.Checked = true;
            this.toolStripButtonPlay.CheckOnClick = true;
            this.toolStripButtonPlay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPlay.Image = MeldeVo.Properties.Resources.pause;
            this.toolStripButtonPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPlay.Name = "toolStripButtonPlay";
            this.toolStripButtonPlay.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPlay.Text = "Play";
            this.toolStripButtonPlay.Click += new System.EventHandler(this.toolStripButtonPlay_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonClear
            // 
            this.toolStripButtonClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonClear.Image = MeldeVo.Properties.Resources.TrashCan;
            this.toolStripButtonClear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClear.Name = "toolStripButtonClear";
            this.toolStripButtonClear.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonClear.Text = "Clear";
            this.toolStripButtonClear.ToolTipText = "Clear all rows";
            this.toolStripButtonClear.Click += new System.EventHandler(this.toolStripButtonClear_Click);
            // 
            // toolStripButtonImport
            // 
            this.toolStripButtonImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonImport.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonImport.Image")));
            this.toolStripButtonImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonImport.Name = "toolStripButtonImport";
            this.toolStripButtonImport.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonImport.Text = "import";
            this.toolStripButtonImport.ToolTipText = "Import event log entries";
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
            this.toolStripButtonExport.ToolTipText = "Export event log entries";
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
            // EventLoggerUserControlViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = className;
            this.Size = new System.Drawing.Size(590, 374);
            this.Controls.SetChildIndex(this.PanelMain, 0);
            this.PanelMain.ResumeLayout(false);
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

        private System.Windows.Forms.DataGridView dataGridViewEvents;

        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.BindingNavigator bindingNavigatorAutomationEvents;
        private System.Windows.Forms.ToolStripButton bindingNavigatorVerbose;
        private System.Windows.Forms.ToolStripButton toolStripButtonImport;
        private System.Windows.Forms.ToolStripButton toolStripButtonExport;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripModules;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripEndpoints;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripProperties;

        private System.Windows.Forms.ToolStripButton toolStripButtonPlay;
        private System.Windows.Forms.ToolStripButton toolStripButtonClear;
    }
}
