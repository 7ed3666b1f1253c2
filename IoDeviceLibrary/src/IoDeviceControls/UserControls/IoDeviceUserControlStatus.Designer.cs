namespace IoDeviceControls.UserControls
	{
	partial class IoDeviceUserControlStatus
		{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.Button buttonPortSettings;
		private System.Windows.Forms.Button buttonReset;

		private void InitializeComponent()
			{
			Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			buttonPortSettings = new System.Windows.Forms.Button();
			buttonReset = new System.Windows.Forms.Button();
			// 
			// dataGridViewMain
			// 
			((System.ComponentModel.ISupportInitialize)(DataGridViewMain)).BeginInit();
			PanelMain.SuspendLayout();
			SuspendLayout();
			// 
			// labelNotConnected
			// 
			LabelNotConnected.Location = new System.Drawing.Point(173, 200);
			// 
			// linkLabelWebPage
			// 
			LinkLabelWebPage.Size = new System.Drawing.Size(152, 13);
			LinkLabelWebPage.Text = CommonControls.StringResourceManager.Instance.OpenConfigurationWebPage;
			// 
			// buttonConnect
			// 
			ButtonConnect.TabIndex = 37;
			// 
			// dataGridViewMain
			// 
			DataGridViewMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Column3, Column4 });
			DataGridViewMain.RowTemplate.Height = 24;
			DataGridViewMain.Size = new System.Drawing.Size(424, 214);
			// 
			// panelMain
			// 
			PanelMain.Controls.Add(buttonReset);
			PanelMain.Controls.Add(buttonPortSettings);
			PanelMain.Controls.SetChildIndex(buttonPortSettings, 0);
			PanelMain.Controls.SetChildIndex(LinkLabelWebPage, 0);
			PanelMain.Controls.SetChildIndex(LabelNotConnected, 0);
			PanelMain.Controls.SetChildIndex(ButtonConnect, 0);
			PanelMain.Controls.SetChildIndex(DataGridViewMain, 0);
			PanelMain.Controls.SetChildIndex(buttonReset, 0);
			// 
			// Column3
			// 
			Column3.HeaderText = "";
			Column3.Name = "Column3";
			Column3.ReadOnly = true;
			Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			Column4.HeaderText = "";
			Column4.Name = "Column4";
			Column4.ReadOnly = true;
			// 
			// buttonPortSettings
			// 
			buttonPortSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			buttonPortSettings.Location = new System.Drawing.Point(265, 386);
			buttonPortSettings.Name = "buttonPortSettings";
			buttonPortSettings.Size = new System.Drawing.Size(75, 23);
			buttonPortSettings.TabIndex = 36;
			buttonPortSettings.Text = "Port Settings";
			buttonPortSettings.UseVisualStyleBackColor = true;
			buttonPortSettings.Click += buttonPortSettings_Click;
			// 
			// buttonReset
			// 
			buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			buttonReset.Enabled = false;
			buttonReset.Location = new System.Drawing.Point(184, 386);
			buttonReset.Name = "buttonReset";
			buttonReset.Size = new System.Drawing.Size(75, 23);
			buttonReset.TabIndex = 35;
			buttonReset.Text = "Reset";
			buttonReset.UseVisualStyleBackColor = true;
			buttonReset.Click += buttonReset_Click;
			// 
			// IoDeviceUserControlStatus
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.Transparent;
			Name = className;
			Load += ioDeviceUserControlStatus_Load;
			((System.ComponentModel.ISupportInitialize)(DataGridViewMain)).EndInit();
			PanelMain.ResumeLayout(false);
			PanelMain.PerformLayout();
			ResumeLayout(false);

			}
		}
	}
