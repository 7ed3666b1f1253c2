/*
 * A debug panel with two labels, the title and the microphone state, both set by plain setters.
 * Unlike the audio device panels, it adds its labels directly to its own Controls rather than to
 * PanelMain.
 */
namespace NAudioControls.UserControls.AudioIo
{
    /// <summary>
    /// Debug panel of the microphone settings: shows its title and whether the microphone is on.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlMicrophoneDebug : CommonControls.UserControls.UserControlBase
    {
        private const string className = "UserControlMicrophoneDebug";

        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelMicrophoneIsOn;
        private bool microphoneIsOn;

        public UserControlMicrophoneDebug()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(3, 3);
            this.labelMicrophoneIsOn = new System.Windows.Forms.Label();
            this.labelMicrophoneIsOn.AutoSize = true;
            this.labelMicrophoneIsOn.Location = new System.Drawing.Point(3, 23);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelMicrophoneIsOn);
            // Goes through the setter, so the label reads "Microphone on: False" from the start.
            this.MicrophoneIsOn = false;
        }

        public string Title
        {
            get { return this.labelTitle.Text; }
            set { this.labelTitle.Text = value; }
        }

        public bool MicrophoneIsOn
        {
            get { return this.microphoneIsOn; }
            set
            {
                this.microphoneIsOn = value;
                // Only the label text changes, to "Microphone on: True" or "Microphone on: False";
                // nothing is raised.
                this.labelMicrophoneIsOn.Text = "Microphone on: " + value.ToString();
            }
        }
    }
}
