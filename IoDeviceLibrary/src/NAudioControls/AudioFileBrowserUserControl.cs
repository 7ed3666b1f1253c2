/*
 * Picks an audio file through a title label, a text box and a browse button stacked in PanelMain.
 * The real path lives in filePath, and the text box shows it through displayText, either whole or
 * as the file name alone. A new path arrives in one of two ways: typed text is committed when the
 * text box loses focus, or a file is chosen in the open-file dialog. Both go through the FilePath
 * setter, which turns empty input into the placeholder, ignores an unchanged path, refreshes the
 * text box and raises FilePathChanged. ShowFullPath changes only how the stored path is displayed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using CommonLibrary;
using CommonControls.UserControls;

namespace NAudioControls
{
    /// <summary>
    /// Picks an audio file: a title, the file's path (or only its name) and a browse button.
    /// With no file picked it shows the placeholder "Enter Text". FilePathChanged reports each
    /// new path.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioFileBrowserUserControl : UserControlBase
    {
        private const String className = "AudioFileBrowserUserControl";

        /// <summary>
        /// The path shown while no file is picked (as AudioPresetType's default file path).
        /// </summary>
        private const String NO_FILE_PATH = "Enter Text";

        /// <summary>
        /// Pairs of description and pattern separated by '|', as OpenFileDialog.Filter expects: one
        /// entry for wav and mp3, one for all files.
        /// </summary>
        private const String AUDIO_FILE_FILTER = "Audio files (*.wav;*.mp3)|*.wav;*.mp3|All files (*.*)|*.*";

        /// <summary>
        /// Can differ from the text box text, which shows only the file name while showFullPath is
        /// false. It starts at the placeholder so that it matches the text box before anything is
        /// set.
        /// </summary>
        private String filePath = NO_FILE_PATH;
        private Boolean showFullPath;

        private Label labelTitle;
        private TextBox textBoxFilePath;
        private Button buttonBrowse;

        public event EventHandler FilePathChanged;

        public AudioFileBrowserUserControl()
        {
            // Layout is suspended while the three children are added, so docking is worked out
            // once at ResumeLayout.
            this.SuspendLayout();
            this.textBoxFilePath = new TextBox();
            this.textBoxFilePath.Dock = DockStyle.Fill;
            this.textBoxFilePath.Text = NO_FILE_PATH;
            // The typed text is compared with what the stored path would display, not with the
            // path itself. Example: filePath "C:\a\b.wav" with ShowFullPath false shows "b.wav",
            // and leaving the box unchanged keeps the full path. Typing "c.wav" sets FilePath to
            // "c.wav" exactly as typed.
            this.textBoxFilePath.Leave += (sender, e) => { if (this.textBoxFilePath.Text != displayText(this.filePath)) FilePath = this.textBoxFilePath.Text; };
            this.buttonBrowse = new Button();
            this.buttonBrowse.Dock = DockStyle.Right;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Width = 30;
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            this.labelTitle = new Label();
            this.labelTitle.Dock = DockStyle.Top;
            this.labelTitle.AutoSize = true;
            // Docked children are laid out from the last one added to the first. The label
            // therefore takes the full-width top strip, the button takes the right edge below it,
            // and the Fill text box takes what is left.
            this.PanelMain.Controls.Add(this.textBoxFilePath);
            this.PanelMain.Controls.Add(this.buttonBrowse);
            this.PanelMain.Controls.Add(this.labelTitle);
            this.ResumeLayout(false);
        }

        [Category("Appearance")]
        public String Title
        {
            get { return this.labelTitle.Text; }
            set { this.labelTitle.Text = value; }
        }

        /// <summary>
        /// Shows the whole path when true, only the file name otherwise.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        public Boolean ShowFullPath
        {
            get { return this.showFullPath; }
            set
            {
                this.showFullPath = value;
                // Only the display is redrawn from the stored path; filePath is unchanged, so no
                // FilePathChanged is raised.
                this.textBoxFilePath.Text = displayText(this.filePath);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String FilePath
        {
            get { return this.filePath; }
            set
            {
                // Null or empty input becomes the placeholder, so FilePath never returns null or
                // an empty string.
                String newPath = String.IsNullOrEmpty(value) ? NO_FILE_PATH : value;
                // An unchanged path ends here without an event. This covers choosing the same file
                // again or leaving the text box after an edit that changed nothing.
                if (this.filePath == newPath)
                {
                    return;
                }
                this.filePath = newPath;
                this.textBoxFilePath.Text = displayText(newPath);

                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::FilePath: " + newPath);

                // The handler is copied to a local so that an unsubscription between the null
                // check and the call cannot leave a null delegate to invoke.
                EventHandler handler = this.FilePathChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Forgets the file: the placeholder is shown again.
        /// </summary>
        public void ResetFile()
        {
            // When the placeholder is already set, the equality check in FilePath means nothing
            // changes and no event is raised.
            FilePath = NO_FILE_PATH;
        }

        private String displayText(String path)
        {
            // The placeholder is returned untouched. Otherwise, for example, "C:\Audio\tone.wav"
            // shows as "tone.wav" when full paths are off.
            if (this.showFullPath || path == NO_FILE_PATH)
            {
                return path;
            }
            return Path.GetFileName(path);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = AUDIO_FILE_FILTER;
                dialog.CheckFileExists = true;
                // The placeholder is not an existing file, so with nothing picked the dialog opens
                // in its default folder; only a real file sets the starting folder.
                if (File.Exists(this.filePath))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(this.filePath);
                }
                // The dialog is owned by the form that holds this control. Cancel leaves the path
                // as it was.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    // Because CheckFileExists is set, the dialog only returns names of existing
                    // files.
                    FilePath = dialog.FileName;
                }
            }
        }
    }
}
