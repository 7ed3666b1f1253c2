namespace RouterControls.UserControls
{
    partial class RouterUserControlStatus
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            dispose();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonDeviceReset = new System.Windows.Forms.Button();
			this.buttonLte = new System.Windows.Forms.Button();
			this.buttonGps = new System.Windows.Forms.Button();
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
			this.LinkLabelWebPage.Size = new System.Drawing.Size(196, 13);
			this.LinkLabelWebPage.Text = "Open MikroTik Configuration Web Page";
			// 
			// ButtonConnect
			// 
			this.ButtonConnect.TabIndex = 36;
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
			this.PanelMain.Controls.Add(this.buttonGps);
			this.PanelMain.Controls.Add(this.buttonLte);
			this.PanelMain.Controls.Add(this.buttonDeviceReset);
			this.PanelMain.Controls.SetChildIndex(this.LinkLabelWebPage, 0);
			this.PanelMain.Controls.SetChildIndex(this.LabelNotConnected, 0);
			this.PanelMain.Controls.SetChildIndex(this.ButtonConnect, 0);
			this.PanelMain.Controls.SetChildIndex(this.DataGridViewMain, 0);
			this.PanelMain.Controls.SetChildIndex(this.buttonDeviceReset, 0);
			this.PanelMain.Controls.SetChildIndex(this.buttonLte, 0);
			this.PanelMain.Controls.SetChildIndex(this.buttonGps, 0);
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
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// buttonDeviceReset
			// 
			this.buttonDeviceReset.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonDeviceReset.Location = new System.Drawing.Point(253, 386);
			this.buttonDeviceReset.Name = "buttonDeviceReset";
			this.buttonDeviceReset.Size = new System.Drawing.Size(87, 23);
			this.buttonDeviceReset.TabIndex = 35;
			this.buttonDeviceReset.Text = CommonControls.StringResourceManager.Instance.ResetMikrotik;
			this.buttonDeviceReset.UseVisualStyleBackColor = true;
			this.buttonDeviceReset.Click += new System.EventHandler(this.buttonDeviceReset_Click);
			// 
			// buttonLte
			// 
			this.buttonLte.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonLte.Location = new System.Drawing.Point(346, 357);
			this.buttonLte.Name = "buttonLte";
			this.buttonLte.Size = new System.Drawing.Size(75, 23);
			this.buttonLte.TabIndex = 37;
			this.buttonLte.Text = CommonControls.StringResourceManager.Instance.LTE;
			this.buttonLte.UseVisualStyleBackColor = true;
			this.buttonLte.Click += new System.EventHandler(this.buttonLte_Click);
			// 
			// buttonGps
			// 
			this.buttonGps.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonGps.Location = new System.Drawing.Point(253, 357);
			this.buttonGps.Name = "buttonGps";
			this.buttonGps.Size = new System.Drawing.Size(87, 23);
			this.buttonGps.TabIndex = 38;
			this.buttonGps.Text = CommonControls.StringResourceManager.Instance.GPS;
			this.buttonGps.UseVisualStyleBackColor = true;
			this.buttonGps.Click += new System.EventHandler(this.buttonGps_Click);
			// 
			// RouterUserControlStatus
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "RouterUserControlStatus";
			this.Load += new System.EventHandler(this.RouterUserControlStatus_Load);
			((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.Button buttonDeviceReset;
		private System.Windows.Forms.Button buttonGps;
		private System.Windows.Forms.Button buttonLte;
    }
}
