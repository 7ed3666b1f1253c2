namespace RouterControls.UserControls
{
    partial class SatelliteTerminalUserControlStatus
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
        private void InitializeComponent()
        {
            this.buttonGps = new System.Windows.Forms.Button();
            this.buttonWiFi = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelNotConnected
            // 
            this.LabelNotConnected.Location = new System.Drawing.Point(173, 198);
            // 
            // LinkLabelWebPage
            // 
            this.LinkLabelWebPage.Location = new System.Drawing.Point(3, 382);
            // 
            // ButtonConnect
            // 
            this.ButtonConnect.Location = new System.Drawing.Point(346, 377);
            // 
            // DataGridViewMain
            // 
            this.DataGridViewMain.RowTemplate.Height = 24;
            this.DataGridViewMain.Size = new System.Drawing.Size(424, 131);
            this.DataGridViewMain.TabIndex = 1;
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.buttonReset);
            this.PanelMain.Controls.Add(this.buttonWiFi);
            this.PanelMain.Controls.Add(this.buttonGps);
            this.PanelMain.Size = new System.Drawing.Size(424, 409);
            this.PanelMain.Controls.SetChildIndex(this.LinkLabelWebPage, 0);
            this.PanelMain.Controls.SetChildIndex(this.LabelNotConnected, 0);
            this.PanelMain.Controls.SetChildIndex(this.ButtonConnect, 0);
            this.PanelMain.Controls.SetChildIndex(this.DataGridViewMain, 0);
            this.PanelMain.Controls.SetChildIndex(this.buttonGps, 0);
            this.PanelMain.Controls.SetChildIndex(this.buttonWiFi, 0);
            this.PanelMain.Controls.SetChildIndex(this.buttonReset, 0);
            // 
            // buttonGps
            // 
            this.buttonGps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGps.Enabled = false;
            this.buttonGps.Location = new System.Drawing.Point(346, 348);
            this.buttonGps.Name = "buttonGps";
            this.buttonGps.Size = new System.Drawing.Size(75, 23);
            this.buttonGps.TabIndex = 36;
            this.buttonGps.Text = "GPS";
            this.buttonGps.UseVisualStyleBackColor = true;
            this.buttonGps.Click += new System.EventHandler(this.buttonGpsDetails_Click);
            // 
            // buttonWiFi
            // 
            this.buttonWiFi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonWiFi.Enabled = false;
            this.buttonWiFi.Location = new System.Drawing.Point(265, 348);
            this.buttonWiFi.Name = "buttonWiFi";
            this.buttonWiFi.Size = new System.Drawing.Size(75, 23);
            this.buttonWiFi.TabIndex = 37;
            this.buttonWiFi.Text = "WiFi";
            this.buttonWiFi.UseVisualStyleBackColor = true;
            this.buttonWiFi.Click += new System.EventHandler(this.buttonWifiDetails_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReset.Enabled = false;
            this.buttonReset.Location = new System.Drawing.Point(265, 377);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(75, 23);
            this.buttonReset.TabIndex = 38;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonDeviceReset_Click);
            // 
            // SatelliteTerminalUserControlStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SatelliteTerminalUserControlStatus";
            this.Size = new System.Drawing.Size(424, 409);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonWiFi;
        private System.Windows.Forms.Button buttonGps;
        private System.Windows.Forms.Button buttonReset;
    }
}
