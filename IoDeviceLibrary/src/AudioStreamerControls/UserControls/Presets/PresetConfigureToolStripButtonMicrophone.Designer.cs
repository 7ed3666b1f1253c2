namespace AudioStreamerControls.UserControls.Presets
{
	partial class PresetConfigureToolStripButtonMicrophone
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.labelButtonMicrophonePreset = new System.Windows.Forms.Label();
			this.checkBoxShowButton = new System.Windows.Forms.CheckBox();
			this.labelButton = new System.Windows.Forms.Label();
			this.textBoxNumericInputVolume = new CommonControls.Components.TextBoxNumericInput();
			this.pictureBoxButtonImage = new System.Windows.Forms.PictureBox();
			this.checkBoxShowImage = new System.Windows.Forms.CheckBox();
			this.labelHotkey = new System.Windows.Forms.Label();
			this.textBoxHotkey = new System.Windows.Forms.TextBox();
			this.labelToolTip = new System.Windows.Forms.Label();
			this.textBoxToolTip = new System.Windows.Forms.TextBox();
			this.checkBoxSetVolume = new System.Windows.Forms.CheckBox();
			this.PanelMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxButtonImage)).BeginInit();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.BackColor = System.Drawing.SystemColors.Control;
			this.PanelMain.Controls.Add(this.checkBoxSetVolume);
			this.PanelMain.Controls.Add(this.labelHotkey);
			this.PanelMain.Controls.Add(this.textBoxHotkey);
			this.PanelMain.Controls.Add(this.labelToolTip);
			this.PanelMain.Controls.Add(this.textBoxToolTip);
			this.PanelMain.Controls.Add(this.checkBoxShowImage);
			this.PanelMain.Controls.Add(this.textBoxNumericInputVolume);
			this.PanelMain.Controls.Add(this.checkBoxShowButton);
			this.PanelMain.Controls.Add(this.labelButton);
			this.PanelMain.Controls.Add(this.pictureBoxButtonImage);
			this.PanelMain.Controls.Add(this.labelButtonMicrophonePreset);
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelMain.Margin = new System.Windows.Forms.Padding(4);
			this.PanelMain.Size = new System.Drawing.Size(442, 74);
			// 
			// labelButtonMicrophonePreset
			// 
			this.labelButtonMicrophonePreset.AutoSize = true;
			this.labelButtonMicrophonePreset.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelButtonMicrophonePreset.Location = new System.Drawing.Point(2, 0);
			this.labelButtonMicrophonePreset.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelButtonMicrophonePreset.Name = "labelButtonMicrophonePreset";
			this.labelButtonMicrophonePreset.Size = new System.Drawing.Size(127, 17);
			this.labelButtonMicrophonePreset.TabIndex = 0;
			this.labelButtonMicrophonePreset.Text = "Microphone Preset";
			// 
			// checkBoxShowButton
			// 
			this.checkBoxShowButton.AutoSize = true;
			this.checkBoxShowButton.Location = new System.Drawing.Point(5, 22);
			this.checkBoxShowButton.Margin = new System.Windows.Forms.Padding(2);
			this.checkBoxShowButton.Name = "checkBoxShowButton";
			this.checkBoxShowButton.Size = new System.Drawing.Size(87, 17);
			this.checkBoxShowButton.TabIndex = 3;
			this.checkBoxShowButton.Text = "Show Button";
			this.checkBoxShowButton.UseVisualStyleBackColor = true;
			this.checkBoxShowButton.CheckedChanged += new System.EventHandler(this.checkBoxShowButton_CheckedChanged);
			// 
			// labelButton
			// 
			this.labelButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelButton.Location = new System.Drawing.Point(444, 17);
			this.labelButton.Name = "labelButton";
			this.labelButton.Size = new System.Drawing.Size(27, 27);
			this.labelButton.TabIndex = 6;
			this.labelButton.Text = "P?";
			this.labelButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelButton.Visible = false;
			// 
			// textBoxNumericInputVolume
			// 
			this.textBoxNumericInputVolume.DecimalPlaces = 0;
			this.textBoxNumericInputVolume.Location = new System.Drawing.Point(176, 20);
			this.textBoxNumericInputVolume.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.textBoxNumericInputVolume.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			this.textBoxNumericInputVolume.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
			this.textBoxNumericInputVolume.Name = "textBoxNumericInputVolume";
			this.textBoxNumericInputVolume.Size = new System.Drawing.Size(45, 20);
			this.textBoxNumericInputVolume.TabIndex = 2;
			this.textBoxNumericInputVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textBoxNumericInputVolume.Units = " %";
			this.textBoxNumericInputVolume.Value = new decimal(new int[] { 100, 0, 0, 0 });
			this.textBoxNumericInputVolume.ValueChanged += new System.EventHandler(this.textBoxNumericInputVolume_ValueChanged);
			// 
			// pictureBoxButtonImage
			// 
			this.pictureBoxButtonImage.Location = new System.Drawing.Point(405, 16);
			this.pictureBoxButtonImage.Name = "pictureBoxButtonImage";
			this.pictureBoxButtonImage.Size = new System.Drawing.Size(27, 27);
			this.pictureBoxButtonImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxButtonImage.TabIndex = 9;
			this.pictureBoxButtonImage.TabStop = false;
			this.pictureBoxButtonImage.Click += new System.EventHandler(this.pictureBoxButtonImage_Click);
			// 
			// checkBoxShowImage
			// 
			this.checkBoxShowImage.AutoSize = true;
			this.checkBoxShowImage.Checked = true;
			this.checkBoxShowImage.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxShowImage.Location = new System.Drawing.Point(315, 22);
			this.checkBoxShowImage.Margin = new System.Windows.Forms.Padding(2);
			this.checkBoxShowImage.Name = "checkBoxShowImage";
			this.checkBoxShowImage.Size = new System.Drawing.Size(85, 17);
			this.checkBoxShowImage.TabIndex = 10;
			this.checkBoxShowImage.Text = "Show Image";
			this.checkBoxShowImage.UseVisualStyleBackColor = true;
			// 
			// labelHotkey
			// 
			this.labelHotkey.AutoSize = true;
			this.labelHotkey.Location = new System.Drawing.Point(317, 51);
			this.labelHotkey.Name = "labelHotkey";
			this.labelHotkey.Size = new System.Drawing.Size(41, 13);
			this.labelHotkey.TabIndex = 15;
			this.labelHotkey.Text = "Hotkey";
			// 
			// textBoxHotkey
			// 
			this.textBoxHotkey.AcceptsReturn = true;
			this.textBoxHotkey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxHotkey.Location = new System.Drawing.Point(364, 49);
			this.textBoxHotkey.Name = "textBoxHotkey";
			this.textBoxHotkey.Size = new System.Drawing.Size(68, 20);
			this.textBoxHotkey.TabIndex = 16;
			// 
			// labelToolTip
			// 
			this.labelToolTip.AutoSize = true;
			this.labelToolTip.Location = new System.Drawing.Point(8, 51);
			this.labelToolTip.Name = "labelToolTip";
			this.labelToolTip.Size = new System.Drawing.Size(28, 13);
			this.labelToolTip.TabIndex = 13;
			this.labelToolTip.Text = CommonControls.StringResourceManager.Instance.Text;
			// 
			// textBoxToolTip
			// 
			this.textBoxToolTip.AcceptsReturn = true;
			this.textBoxToolTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxToolTip.Location = new System.Drawing.Point(42, 49);
			this.textBoxToolTip.Name = "textBoxToolTip";
			this.textBoxToolTip.Size = new System.Drawing.Size(269, 20);
			this.textBoxToolTip.TabIndex = 14;
			this.textBoxToolTip.Text = CommonControls.StringResourceManager.Instance.Text;
			// 
			// checkBoxSetVolume
			// 
			this.checkBoxSetVolume.AutoSize = true;
			this.checkBoxSetVolume.Location = new System.Drawing.Point(96, 22);
			this.checkBoxSetVolume.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
			this.checkBoxSetVolume.Name = "checkBoxSetVolume";
			this.checkBoxSetVolume.Size = new System.Drawing.Size(80, 17);
			this.checkBoxSetVolume.TabIndex = 17;
			this.checkBoxSetVolume.Text = "Set Volume";
			this.checkBoxSetVolume.UseVisualStyleBackColor = true;
			this.checkBoxSetVolume.CheckedChanged += new System.EventHandler(this.checkBoxSetVolume_CheckedChanged);
			// 
			// PresetConfigureToolStripButtonMicrophone
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "PresetConfigureToolStripButtonMicrophone";
			this.Size = new System.Drawing.Size(442, 74);
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxButtonImage)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Label labelButtonMicrophonePreset;
		private System.Windows.Forms.CheckBox checkBoxShowButton;
		private System.Windows.Forms.Label labelButton;
		private System.Windows.Forms.PictureBox pictureBoxButtonImage;
		private CommonControls.Components.TextBoxNumericInput textBoxNumericInputVolume;
		private System.Windows.Forms.CheckBox checkBoxShowImage;
		private System.Windows.Forms.Label labelHotkey;
		protected System.Windows.Forms.TextBox textBoxHotkey;
		private System.Windows.Forms.Label labelToolTip;
		private System.Windows.Forms.TextBox textBoxToolTip;
		private System.Windows.Forms.CheckBox checkBoxSetVolume;
	}
}
