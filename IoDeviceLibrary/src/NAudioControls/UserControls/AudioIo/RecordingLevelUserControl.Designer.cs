namespace NAudioControls.UserControls.AudioIo
{
    partial class RecordingLevelUserControl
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
            panel2 = new System.Windows.Forms.Panel();
            verticalProgressBarMicrophoneLevel = new CommonControls.Components.ProgressBarFastResponse();
            labelClip = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            labelMonitor = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            trackBarMicrophoneLevel = new System.Windows.Forms.TrackBar();
            labelMicLevel = new System.Windows.Forms.Label();
            PanelMain.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(trackBarMicrophoneLevel)).BeginInit();
            SuspendLayout();
            // 
            // PanelMain
            // 
            PanelMain.Controls.Add(panel2);
            PanelMain.Controls.Add(panel1);
            PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelMain.Margin = new System.Windows.Forms.Padding(4);
            PanelMain.Size = new System.Drawing.Size(155, 165);
            PanelMain.TabIndex = 0;
            // 
            // panel2
            // 
            panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel2.Controls.Add(verticalProgressBarMicrophoneLevel);
            panel2.Controls.Add(labelClip);
            panel2.Controls.Add(pictureBox1);
            panel2.Controls.Add(labelMonitor);
            panel2.Dock = System.Windows.Forms.DockStyle.Right;
            panel2.Location = new System.Drawing.Point(76, 0);
            panel2.Margin = new System.Windows.Forms.Padding(0);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(79, 165);
            panel2.TabIndex = 2;
            // 
            // verticalProgressBarMicrophoneLevel
            // 
            verticalProgressBarMicrophoneLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            verticalProgressBarMicrophoneLevel.Location = new System.Drawing.Point(31, 24);
            verticalProgressBarMicrophoneLevel.Name = "verticalProgressBarMicrophoneLevel";
            verticalProgressBarMicrophoneLevel.Percentage = 0;
            verticalProgressBarMicrophoneLevel.Size = new System.Drawing.Size(12, 100);
            verticalProgressBarMicrophoneLevel.TabIndex = 1;
            verticalProgressBarMicrophoneLevel.TabStop = false;
            verticalProgressBarMicrophoneLevel.Text = "verticalProgressBar1";
            verticalProgressBarMicrophoneLevel.Value = 0;
            // 
            // labelClip
            // 
            labelClip.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            labelClip.Location = new System.Drawing.Point(49, 8);
            labelClip.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            labelClip.Name = "labelClip";
            labelClip.Size = new System.Drawing.Size(24, 13);
            labelClip.TabIndex = 26;
            labelClip.Text = CommonControls.StringResourceManager.Instance.Clip;
            // 
            // pictureBox1
            // 
            pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            pictureBox1.Location = new System.Drawing.Point(30, 7);
            pictureBox1.Margin = new System.Windows.Forms.Padding(2);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(16, 16);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 27;
            pictureBox1.TabStop = false;
            // 
            // labelMonitor
            // 
            labelMonitor.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            labelMonitor.Location = new System.Drawing.Point(2, 135);
            labelMonitor.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            labelMonitor.Name = "labelMonitor";
            labelMonitor.Size = new System.Drawing.Size(77, 27);
            labelMonitor.TabIndex = 2;
            labelMonitor.Text = CommonControls.StringResourceManager.Instance.Monitor;
            labelMonitor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(trackBarMicrophoneLevel);
            panel1.Controls.Add(labelMicLevel);
            panel1.Dock = System.Windows.Forms.DockStyle.Left;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new System.Windows.Forms.Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(79, 165);
            panel1.TabIndex = 1;
            // 
            // trackBarMicrophoneLevel
            // 
            trackBarMicrophoneLevel.Location = new System.Drawing.Point(18, 11);
            trackBarMicrophoneLevel.Maximum = 100;
            trackBarMicrophoneLevel.Name = "trackBarMicrophoneLevel";
            trackBarMicrophoneLevel.Orientation = System.Windows.Forms.Orientation.Vertical;
            trackBarMicrophoneLevel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            trackBarMicrophoneLevel.Size = new System.Drawing.Size(45, 119);
            trackBarMicrophoneLevel.TabIndex = 0;
            trackBarMicrophoneLevel.TickFrequency = 17;
            trackBarMicrophoneLevel.TickStyle = System.Windows.Forms.TickStyle.Both;
            trackBarMicrophoneLevel.Scroll += new System.EventHandler(trackBarMicrophoneLevel_Scroll);
            // 
            // labelMicLevel
            // 
            labelMicLevel.Location = new System.Drawing.Point(0, 138);
            labelMicLevel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            labelMicLevel.Name = "labelMicLevel";
            labelMicLevel.Size = new System.Drawing.Size(77, 27);
            labelMicLevel.TabIndex = 1;
            labelMicLevel.Text = CommonControls.StringResourceManager.Instance.MicVolume;
            labelMicLevel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RecordingLevelUserControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Name = className;
            Size = new System.Drawing.Size(155, 165);
            PanelMain.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(trackBarMicrophoneLevel)).EndInit();
            ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private CommonControls.Components.ProgressBarFastResponse verticalProgressBarMicrophoneLevel;
        private System.Windows.Forms.Label labelClip;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelMonitor;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TrackBar trackBarMicrophoneLevel;
        private System.Windows.Forms.Label labelMicLevel;
    }
}
