using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AudioStreamerLibrary.AudioIo;
using CommonControls.UserControls;
using CommonLibrary;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// One audio preset as an entry of the preset list (PresetListManagerUserControl): a check
    /// box that marks it for Remove and the preset's button settings (PresetConfigureToolStripButton).
    /// </summary>
    [ComVisible(false)]
    public class BarixUserControlPreset : UserControlBase
    {
        private const string className = "BarixUserControlPreset";

        private CheckBox checkBoxSelected;
        private PresetConfigureToolStripButton presetConfigureToolStripButton;

        public BarixUserControlPreset()
        {
            const string methodName = "::BarixUserControlPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            this.checkBoxSelected = new CheckBox();
            this.presetConfigureToolStripButton = new PresetConfigureToolStripButton();
            this.SuspendLayout();
            // Sized (as the font scaled the settings) before the settings fill it.
            this.Size = new Size(this.presetConfigureToolStripButton.Width + 21, this.presetConfigureToolStripButton.Height);
            this.checkBoxSelected.Name = "checkBoxSelected";
            this.checkBoxSelected.Dock = DockStyle.Left;
            this.checkBoxSelected.Width = 21;
            this.presetConfigureToolStripButton.Name = "presetConfigureToolStripButton";
            this.presetConfigureToolStripButton.Dock = DockStyle.Fill;
            this.PanelMain.Controls.Add(this.presetConfigureToolStripButton);
            this.PanelMain.Controls.Add(this.checkBoxSelected);
            this.Margin = new Padding(0, 2, 0, 2);
            this.ResumeLayout(true);
        }

        /// <summary>
        /// True when the entry is marked for Remove.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Selected
        {
            get { return checkBoxSelected.Checked; }
            set { checkBoxSelected.Checked = value; }
        }

        /// <summary>
        /// The preset's button settings.
        /// </summary>
        [Browsable(false)]
        public PresetConfigureToolStripButton PresetConfigure
        {
            get { return presetConfigureToolStripButton; }
        }
    }
}
