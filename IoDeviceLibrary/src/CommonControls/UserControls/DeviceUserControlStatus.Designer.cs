namespace CommonControls.UserControls
{
    partial class DeviceUserControlStatus
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected System.Windows.Forms.Label LabelNotConnected;
        protected System.Windows.Forms.LinkLabel LinkLabelWebPage;
        protected System.Windows.Forms.Button ButtonConnect;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);

            dispose();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.LabelNotConnected = new System.Windows.Forms.Label();
            this.LinkLabelWebPage = new System.Windows.Forms.LinkLabel();
            this.ButtonConnect = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // DataGridViewMain
            // 
            this.DataGridViewMain.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.DataGridViewMain.RowTemplate.Height = 24;
            this.DataGridViewMain.Size = new System.Drawing.Size(565, 464);
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.ButtonConnect);
            this.PanelMain.Controls.Add(this.LabelNotConnected);
            this.PanelMain.Controls.Add(this.LinkLabelWebPage);
            this.PanelMain.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.PanelMain.Size = new System.Drawing.Size(565, 507);
            this.PanelMain.Controls.SetChildIndex(this.LinkLabelWebPage, 0);
            this.PanelMain.Controls.SetChildIndex(this.LabelNotConnected, 0);
            this.PanelMain.Controls.SetChildIndex(this.ButtonConnect, 0);
            this.PanelMain.Controls.SetChildIndex(this.DataGridViewMain, 0);
            // 
            // LabelNotConnected
            // 
            this.LabelNotConnected.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.LabelNotConnected.AutoSize = true;
            this.LabelNotConnected.Location = new System.Drawing.Point(260, 263);
            this.LabelNotConnected.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LabelNotConnected.Name = "LabelNotConnected";
            this.LabelNotConnected.Size = new System.Drawing.Size(102, 17);
            this.LabelNotConnected.TabIndex = 29;
            this.LabelNotConnected.Text = global::CommonControls.StringResourceManager.Instance.NotConnected;
            this.LabelNotConnected.Visible = false;
            // 
            // LinkLabelWebPage
            // 
            this.LinkLabelWebPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LinkLabelWebPage.AutoSize = true;
            this.LinkLabelWebPage.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.LinkLabelWebPage.Location = new System.Drawing.Point(4, 481);
            this.LinkLabelWebPage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LinkLabelWebPage.Name = "LinkLabelWebPage";
            this.LinkLabelWebPage.Size = new System.Drawing.Size(248, 17);
            this.LinkLabelWebPage.TabIndex = 34;
            this.LinkLabelWebPage.TabStop = true;
            this.LinkLabelWebPage.Text = global::CommonControls.StringResourceManager.Instance.OpenDeviceWebPage;
            this.LinkLabelWebPage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelWebPage_LinkClicked);
            this.LinkLabelWebPage.MouseEnter += new System.EventHandler(this.linkLabelWebPage_MouseEnter);
            this.LinkLabelWebPage.MouseLeave += new System.EventHandler(this.linkLabelWebPage_MouseLeave);
            // 
            // ButtonConnect
            // 
            this.ButtonConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonConnect.Location = new System.Drawing.Point(461, 475);
            this.ButtonConnect.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ButtonConnect.Name = "ButtonConnect";
            this.ButtonConnect.Size = new System.Drawing.Size(100, 28);
            this.ButtonConnect.TabIndex = 35;
            this.ButtonConnect.Text = global::CommonControls.StringResourceManager.Instance.Connect;
            this.ButtonConnect.UseVisualStyleBackColor = true;
            this.ButtonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // DeviceUserControlStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(1, 1, 5, 1);
            this.Name = "DeviceUserControlStatus";
            this.Size = new System.Drawing.Size(565, 507);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMain)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
