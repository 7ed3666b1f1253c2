namespace PanTiltControls.UserControls
{
	partial class PanTiltUserControlJog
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanTiltUserControlJog));
			this.labelJog = new System.Windows.Forms.Label();
			this.buttonJogUp = new System.Windows.Forms.Button();
			this.buttonJogLeft = new System.Windows.Forms.Button();
			this.buttonJogRight = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.buttonJogDown = new System.Windows.Forms.Button();
			this.buttonSettings = new System.Windows.Forms.Button();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.buttonSettings);
			this.PanelMain.Controls.Add(this.labelJog);
			this.PanelMain.Controls.Add(this.buttonJogUp);
			this.PanelMain.Controls.Add(this.buttonJogLeft);
			this.PanelMain.Controls.Add(this.buttonJogRight);
			this.PanelMain.Controls.Add(this.buttonStop);
			this.PanelMain.Controls.Add(this.buttonJogDown);
			this.PanelMain.Size = new System.Drawing.Size(122, 115);
			this.PanelMain.Click += new System.EventHandler(this.PanelMain_Click);
			// 
			// labelJog
			// 
			this.labelJog.AutoSize = true;
			this.labelJog.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelJog.Location = new System.Drawing.Point(2, 0);
			this.labelJog.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelJog.Name = "labelJog";
			this.labelJog.Size = new System.Drawing.Size(31, 17);
			this.labelJog.TabIndex = 1;
			this.labelJog.Text = "Jog";
			// 
			// buttonJogUp
			// 
			this.buttonJogUp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonJogUp.Image = ((System.Drawing.Image)(resources.GetObject("buttonJogUp.Image")));
			this.buttonJogUp.Location = new System.Drawing.Point(47, 3);
			this.buttonJogUp.Name = "buttonJogUp";
			this.buttonJogUp.Size = new System.Drawing.Size(32, 32);
			this.buttonJogUp.TabIndex = 2;
			this.buttonJogUp.UseVisualStyleBackColor = true;
			this.buttonJogUp.Click += new System.EventHandler(this.buttonJogUp_Click);
			// 
			// buttonJogLeft
			// 
			this.buttonJogLeft.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonJogLeft.Image = ((System.Drawing.Image)(resources.GetObject("buttonJogLeft.Image")));
			this.buttonJogLeft.Location = new System.Drawing.Point(7, 41);
			this.buttonJogLeft.Name = "buttonJogLeft";
			this.buttonJogLeft.Size = new System.Drawing.Size(32, 32);
			this.buttonJogLeft.TabIndex = 5;
			this.buttonJogLeft.UseVisualStyleBackColor = true;
			this.buttonJogLeft.Click += new System.EventHandler(this.buttonJogLeft_Click);
			// 
			// buttonJogRight
			// 
			this.buttonJogRight.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonJogRight.Image = ((System.Drawing.Image)(resources.GetObject("buttonJogRight.Image")));
			this.buttonJogRight.Location = new System.Drawing.Point(85, 41);
			this.buttonJogRight.Name = "buttonJogRight";
			this.buttonJogRight.Size = new System.Drawing.Size(32, 32);
			this.buttonJogRight.TabIndex = 3;
			this.buttonJogRight.UseVisualStyleBackColor = true;
			this.buttonJogRight.Click += new System.EventHandler(this.buttonJogRight_Click);
			// 
			// buttonStop
			// 
			this.buttonStop.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonStop.Image = global::PanTiltControls.Properties.Resources.stop;
			this.buttonStop.Location = new System.Drawing.Point(47, 41);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(32, 32);
			this.buttonStop.TabIndex = 6;
			this.buttonStop.UseVisualStyleBackColor = true;
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// buttonJogDown
			// 
			this.buttonJogDown.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonJogDown.Image = ((System.Drawing.Image)(resources.GetObject("buttonJogDown.Image")));
			this.buttonJogDown.Location = new System.Drawing.Point(47, 79);
			this.buttonJogDown.Name = "buttonJogDown";
			this.buttonJogDown.Size = new System.Drawing.Size(32, 32);
			this.buttonJogDown.TabIndex = 4;
			this.buttonJogDown.UseVisualStyleBackColor = true;
			this.buttonJogDown.Click += new System.EventHandler(this.buttonJogDown_Click);
			// 
			// buttonSettings
			// 
			this.buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonSettings.Location = new System.Drawing.Point(7, 84);
			this.buttonSettings.Name = "buttonSettings";
			this.buttonSettings.Size = new System.Drawing.Size(30, 23);
			this.buttonSettings.TabIndex = 7;
			this.buttonSettings.Text = "...";
			this.buttonSettings.UseVisualStyleBackColor = true;
			this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
			// 
			// PanTiltUserControlJog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "PanTiltUserControlJog";
			this.Size = new System.Drawing.Size(122, 115);
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		protected System.Windows.Forms.Label labelJog;
		private System.Windows.Forms.Button buttonJogUp;
		private System.Windows.Forms.Button buttonJogLeft;
		private System.Windows.Forms.Button buttonJogRight;
		private System.Windows.Forms.Button buttonJogDown;
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.Button buttonSettings;
	}
}
