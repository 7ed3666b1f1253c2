namespace NAudioControls.UserControls.Dsp
{
    partial class UserControlNormalizerSettings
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlNormalizerSettings));
            this.panelOptions = new System.Windows.Forms.Panel();
            this.fadeInOutUserControl = new NAudioControls.UserControls.Dsp.FadeInOutUserControl();
            this.recordingDelayUserControl = new NAudioControls.UserControls.Dsp.RecordingDelayUserControl();
            this.normalizerUserControl = new NAudioControls.UserControls.Dsp.NormalizerUserControl();
            this.trimUserControl = new NAudioControls.UserControls.Dsp.TrimUserControl();
            this.resamplerUserControl = new NAudioControls.UserControls.Dsp.ResamplerUserControl();
            this.filterBaseUserControlHpf = new NAudioControls.UserControls.Dsp.FilterBaseUserControl();
            this.filterBaseUserControlLpf = new NAudioControls.UserControls.Dsp.FilterBaseUserControl();
            this.compressorUserControl = new NAudioControls.UserControls.Dsp.CompressorUserControl();
            this.PanelMain.SuspendLayout();
            this.panelOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.panelOptions);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(433, 1118);
            // 
            // panelOptions
            // 
            this.panelOptions.Controls.Add(this.fadeInOutUserControl);
            this.panelOptions.Controls.Add(this.recordingDelayUserControl);
            this.panelOptions.Controls.Add(this.normalizerUserControl);
            this.panelOptions.Controls.Add(this.trimUserControl);
            this.panelOptions.Controls.Add(this.resamplerUserControl);
            this.panelOptions.Controls.Add(this.filterBaseUserControlHpf);
            this.panelOptions.Controls.Add(this.filterBaseUserControlLpf);
            this.panelOptions.Controls.Add(this.compressorUserControl);
            this.panelOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelOptions.Location = new System.Drawing.Point(0, 0);
            this.panelOptions.Margin = new System.Windows.Forms.Padding(2);
            this.panelOptions.Name = "panelOptions";
            this.panelOptions.Size = new System.Drawing.Size(433, 1115);
            this.panelOptions.TabIndex = 10;
            // 
            // fadeInOutUserControl
            // 
            this.fadeInOutUserControl.AutoSize = true;
            this.fadeInOutUserControl.BackColor = System.Drawing.Color.Transparent;
            this.fadeInOutUserControl.EffectDescription = resources.GetString("fadeInOutUserControl.EffectDescription");
            this.fadeInOutUserControl.EffectEnabled = false;
            this.fadeInOutUserControl.EffectName = "Fade In/Out";
            this.fadeInOutUserControl.Location = new System.Drawing.Point(4, 938);
            this.fadeInOutUserControl.Name = "fadeInOutUserControl";
            this.fadeInOutUserControl.Size = new System.Drawing.Size(416, 176);
            this.fadeInOutUserControl.TabIndex = 8;
            this.fadeInOutUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.fadeInOutUserControl_PropertyChanged);
            // 
            // recordingDelayUserControl
            // 
            this.recordingDelayUserControl.AutoSize = true;
            this.recordingDelayUserControl.BackColor = System.Drawing.Color.Transparent;
            this.recordingDelayUserControl.EffectDescription = "Delay after microphone button is pressed before recording starts.";
            this.recordingDelayUserControl.EffectEnabled = false;
            this.recordingDelayUserControl.EffectName = "Recording Delay";
            this.recordingDelayUserControl.Location = new System.Drawing.Point(5, 848);
            this.recordingDelayUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.recordingDelayUserControl.Name = "recordingDelayUserControl";
            this.recordingDelayUserControl.Size = new System.Drawing.Size(419, 87);
            this.recordingDelayUserControl.TabIndex = 7;
            this.recordingDelayUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.recordingDelayUserControl_PropertyChanged);
            // 
            // normalizerUserControl
            // 
            this.normalizerUserControl.AutoSize = true;
            this.normalizerUserControl.BackColor = System.Drawing.Color.Transparent;
            this.normalizerUserControl.EffectDescription = "Peak normalization changes the gain to bring the highest sample value to a given " +
    "level.";
            this.normalizerUserControl.EffectEnabled = false;
            this.normalizerUserControl.EffectName = "Normalizer";
            this.normalizerUserControl.Location = new System.Drawing.Point(4, 165);
            this.normalizerUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.normalizerUserControl.Name = "normalizerUserControl";
            this.normalizerUserControl.Size = new System.Drawing.Size(419, 117);
            this.normalizerUserControl.TabIndex = 3;
            this.normalizerUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.normalizerUserControl_PropertyChanged);
            // 
            // trimUserControl
            // 
            this.trimUserControl.AutoSize = true;
            this.trimUserControl.BackColor = System.Drawing.Color.Transparent;
            this.trimUserControl.EffectDescription = "Removes silence from the beginning and end of audo.";
            this.trimUserControl.EffectEnabled = false;
            this.trimUserControl.EffectName = "Trim";
            this.trimUserControl.Location = new System.Drawing.Point(4, 77);
            this.trimUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.trimUserControl.Name = "trimUserControl";
            this.trimUserControl.Size = new System.Drawing.Size(420, 84);
            this.trimUserControl.TabIndex = 2;
            this.trimUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.trimUserControl_PropertyChanged);
            // 
            // resamplerUserControl
            // 
            this.resamplerUserControl.AutoSize = true;
            this.resamplerUserControl.BackColor = System.Drawing.Color.Transparent;
            this.resamplerUserControl.EffectDescription = "Convert the input format to the specified output format.";
            this.resamplerUserControl.EffectEnabled = false;
            this.resamplerUserControl.EffectName = "Re-sampler";
            this.resamplerUserControl.Location = new System.Drawing.Point(4, 5);
            this.resamplerUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.resamplerUserControl.Name = "resamplerUserControl";
            this.resamplerUserControl.OutputFormat = NAudio.Telvotec.Dsp.OutputFormatTypes.Pcm44100Hz16bitStereo;
            this.resamplerUserControl.Size = new System.Drawing.Size(420, 68);
            this.resamplerUserControl.TabIndex = 1;
            this.resamplerUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.resamplerUserControl_PropertyChanged);
            // 
            // filterBaseUserControlHpf
            // 
            this.filterBaseUserControlHpf.AutoSize = true;
            this.filterBaseUserControlHpf.BackColor = System.Drawing.Color.Transparent;
            this.filterBaseUserControlHpf.EffectDescription = "Run the input audio signal through a high pass filter.";
            this.filterBaseUserControlHpf.EffectEnabled = false;
            this.filterBaseUserControlHpf.EffectName = "High Pass Filter";
            this.filterBaseUserControlHpf.FilterCount = 1;
            this.filterBaseUserControlHpf.FilterCutoffFrequency = 260;
            this.filterBaseUserControlHpf.FilterCutoffFrequencyMaximum = 1000;
            this.filterBaseUserControlHpf.FilterCutoffFrequencyMinimum = 1;
            this.filterBaseUserControlHpf.FilterQ = 0.85F;
            this.filterBaseUserControlHpf.Location = new System.Drawing.Point(4, 698);
            this.filterBaseUserControlHpf.Margin = new System.Windows.Forms.Padding(2);
            this.filterBaseUserControlHpf.Name = "filterBaseUserControlHpf";
            this.filterBaseUserControlHpf.Size = new System.Drawing.Size(420, 146);
            this.filterBaseUserControlHpf.TabIndex = 6;
            this.filterBaseUserControlHpf.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.filterBaseUserControlHpf_PropertyChanged);
            // 
            // filterBaseUserControlLpf
            // 
            this.filterBaseUserControlLpf.AutoSize = true;
            this.filterBaseUserControlLpf.BackColor = System.Drawing.Color.Transparent;
            this.filterBaseUserControlLpf.EffectDescription = "Run the input audio signal through a low pass filter.";
            this.filterBaseUserControlLpf.EffectEnabled = false;
            this.filterBaseUserControlLpf.EffectName = "Low Pass Filter";
            this.filterBaseUserControlLpf.FilterCount = 1;
            this.filterBaseUserControlLpf.FilterCutoffFrequency = 260;
            this.filterBaseUserControlLpf.FilterCutoffFrequencyMaximum = 1000;
            this.filterBaseUserControlLpf.FilterCutoffFrequencyMinimum = 1;
            this.filterBaseUserControlLpf.FilterQ = 0.71F;
            this.filterBaseUserControlLpf.Location = new System.Drawing.Point(4, 548);
            this.filterBaseUserControlLpf.Margin = new System.Windows.Forms.Padding(2);
            this.filterBaseUserControlLpf.Name = "filterBaseUserControlLpf";
            this.filterBaseUserControlLpf.Size = new System.Drawing.Size(420, 146);
            this.filterBaseUserControlLpf.TabIndex = 5;
            this.filterBaseUserControlLpf.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.filterBaseUserControlLpf_PropertyChanged);
            // 
            // compressorUserControl
            // 
            this.compressorUserControl.BackColor = System.Drawing.Color.Transparent;
            this.compressorUserControl.Location = new System.Drawing.Point(4, 286);
            this.compressorUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.compressorUserControl.Name = "compressorUserControl";
            this.compressorUserControl.Size = new System.Drawing.Size(420, 258);
            this.compressorUserControl.TabIndex = 4;
            this.compressorUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.compressorUserControl_PropertyChanged);
            // 
            // UserControlNormalizerSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "UserControlNormalizerSettings";
            this.Size = new System.Drawing.Size(433, 1118);
            this.PanelMain.ResumeLayout(false);
            this.panelOptions.ResumeLayout(false);
            this.panelOptions.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
