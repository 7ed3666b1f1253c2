/*
 * Dialog for two settings: connecting on startup, kept in MeldeVo's application settings, and the
 * default volume percentage limit, kept by AudioAmplifierLibrary's DataManager. The constructor
 * builds the controls and then loads the current values into them. OK writes both values back,
 * saves each store and closes with OK. Cancel closes through the button's DialogResult without
 * writing anything.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonLibrary;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Options and settings of the Telvotec main window: connecting to the device list on start
    /// and the default volume limit of the amplifiers. OK saves them; the main window then reads
    /// its settings again. None of these options needs a restart, so RestartApplication stays
    /// false.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormTelvotecDeviceOptions : DialogBase
    {
        private const string className = "FormTelvotecDeviceOptions";

        private CheckBox checkBoxConnectOnStartup;
        private Label labelVolumePercentageLimit;
        private NumericUpDown numericUpDownVolumePercentageLimit;
        private Button buttonOk;
        private Button buttonCancel;

        public FormTelvotecDeviceOptions()
        {
            string methodName = "::FormTelvotecDeviceOptions";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Must run first: it creates the controls and sets the 0 to 100 range that the next
            // lines rely on.
            InitializeComponent();

            checkBoxConnectOnStartup.Checked = MeldeVo.Properties.Settings.Default.SettingConnectOnStartup;
            // NumericUpDown.Value throws for values outside Minimum and Maximum, so the stored
            // limit is clamped first; a stored 150 shows as 100 and a stored -5 as 0.
            numericUpDownVolumePercentageLimit.Value = Math.Max(0, Math.Min(100, AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit));
        }

        /// <summary>
        /// True when a changed option takes effect only after the program restarts.
        /// </summary>
        public bool RestartApplication { get; private set; }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonOk_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Each store is saved right after it is written, so if the second save throws, the
            // startup setting is already saved.
            MeldeVo.Properties.Settings.Default.SettingConnectOnStartup = checkBoxConnectOnStartup.Checked;
            MeldeVo.Properties.Settings.Default.Save();

            // The cast from decimal to int drops any fraction; the range keeps the result between
            // 0 and 100.
            AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = (int)numericUpDownVolumePercentageLimit.Value;
            AudioAmplifierLibrary.DataManager.Instance.Save();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.checkBoxConnectOnStartup = new CheckBox();
            this.checkBoxConnectOnStartup.Name = "checkBoxConnectOnStartup";
            this.checkBoxConnectOnStartup.Text = CommonControls.StringResourceManager.GetString("StringConnectOnStartup");
            this.checkBoxConnectOnStartup.AutoSize = true;
            this.checkBoxConnectOnStartup.Location = new Point(12, 12);
            this.labelVolumePercentageLimit = new Label();
            this.labelVolumePercentageLimit.Text = CommonControls.StringResourceManager.GetString("StringVolumeLimit") + " (%)";
            this.labelVolumePercentageLimit.AutoSize = true;
            this.labelVolumePercentageLimit.Location = new Point(12, 44);
            this.numericUpDownVolumePercentageLimit = new NumericUpDown();
            this.numericUpDownVolumePercentageLimit.Name = "numericUpDownVolumePercentageLimit";
            this.numericUpDownVolumePercentageLimit.Minimum = 0;
            this.numericUpDownVolumePercentageLimit.Maximum = 100;
            this.numericUpDownVolumePercentageLimit.Location = new Point(160, 42);
            this.numericUpDownVolumePercentageLimit.Size = new Size(60, 20);
            this.buttonOk = new Button();
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = CommonControls.StringResourceManager.Instance.OK;
            this.buttonOk.Location = new Point(64, 80);
            this.buttonOk.Click += new EventHandler(buttonOk_Click);
            this.buttonCancel = new Button();
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = CommonControls.StringResourceManager.Instance.Cancel;
            this.buttonCancel.Location = new Point(145, 80);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.PanelMain.Controls.Add(this.checkBoxConnectOnStartup);
            this.PanelMain.Controls.Add(this.labelVolumePercentageLimit);
            this.PanelMain.Controls.Add(this.numericUpDownVolumePercentageLimit);
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(234, 115);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringOptionsAndSettings");
            this.ResumeLayout(false);
        }
    }
}
