/*
 * Builds a message box out of ordinary form controls so it can be shown like the program's other
 * dialogs. Both public constructors lead into the private one, which fills in the controls, picks
 * the buttons for the MessageBoxButtons value and then fits the height to the message. A visible
 * button's DialogResult ends a modal dialog; button_Click closes a dialog shown modeless. Callers
 * read ShowThisDialog after the dialog closes, as FormBase.ShowMessageDialog does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Forms
{
    /// <summary>
    /// A message box as a form of the program: an icon, the message, up to three buttons (extra,
    /// OK, cancel) chosen by MessageBoxButtons, and an optional "show this dialog" check box.
    /// </summary>
    public class MessageDialog : DialogBase
    {
        /// <summary>
        /// panel1 is docked to the top and holds the icon and the message; UpdateSize sets its
        /// height. panel2 is the bottom strip behind the buttons.
        /// </summary>
        protected Panel panel1;
        protected Panel panel2;
        protected PictureBox pictureBoxImage;
        protected Label labelMessage;
        /// <summary>
        /// buttonExtra is the leftmost button and is shown only for YesNoCancel and
        /// AbortRetryIgnore.
        /// </summary>
        protected Button buttonExtra;
        protected Button buttonOK;
        protected Button buttonCancel;
        protected CheckBox checkBoxShowThisDialog;

        public MessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            : this(message, caption, buttons, icon, false, false)
        {
        }

        /// <summary>
        /// With a "show this dialog" check box, checked as showAgain says.
        /// </summary>
        public MessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool showAgain)
            : this(message, caption, buttons, icon, true, showAgain)
        {
        }

        /// <summary>
        /// InitializeComponent has to run first because it creates every control used below.
        /// UpdateSize comes last because it measures the label after its text is set.
        /// </summary>
        private MessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox, bool showAgain)
        {
            InitializeComponent();

            this.labelMessage.Text = message;
            this.Caption = caption;
            this.pictureBoxImage.Image = getIconImage(icon);
            // getIconImage returns null for MessageBoxIcon.None, and the picture box is then
            // hidden.
            this.pictureBoxImage.Visible = this.pictureBoxImage.Image != null;
            this.checkBoxShowThisDialog.Visible = showCheckBox;
            this.checkBoxShowThisDialog.Checked = showAgain;
            setButtons(buttons);
            UpdateSize();
        }

        /// <summary>
        /// The dialog's title.
        /// </summary>
        public string Caption
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        /// <summary>
        /// The message shown.
        /// </summary>
        public string Message
        {
            get { return this.labelMessage.Text; }
            set { this.labelMessage.Text = value; }
        }

        /// <summary>
        /// State of the "show this dialog" check box.
        /// </summary>
        public bool ShowThisDialog
        {
            get { return this.checkBoxShowThisDialog.Checked; }
        }

        /// <summary>
        /// Fits the dialog's height to the message and the buttons. The buttons and the check box
        /// sit in the dialog's client area over the bottom strip (panel2), where a derived dialog
        /// places them; they move with the message's height.
        /// </summary>
        public void UpdateSize()
        {
            // For example, a message 45 pixels high next to a 32-pixel icon gives 69. With panel1
            // at its initial 60, change is 9, so the buttons move from 68 to 77 and the client
            // height goes from 100 to 109. A second call with the same text gives change 0.
            int messageHeight = Math.Max(this.labelMessage.PreferredSize.Height, this.pictureBoxImage.Height) + 24;
            int change = messageHeight - this.panel1.Height;
            this.panel1.Height = messageHeight;
            foreach (Control control in new Control[] { this.checkBoxShowThisDialog, this.buttonExtra, this.buttonOK, this.buttonCancel })
            {
                control.Top += change;
            }
            // The width only grows. The label is at most 400 wide starting at x 56, so its right
            // edge plus 12 is at most 468.
            this.ClientSize = new Size(Math.Max(this.ClientSize.Width, this.labelMessage.Right + 12), this.ClientSize.Height + change);
        }

        private void setButtons(MessageBoxButtons buttons)
        {
            // Index i ties a button to texts[i] and results[i], and a null text hides that button.
            // For YesNo, buttonExtra is hidden, buttonOK reads "Yes" and returns Yes, and
            // buttonCancel reads "No" and returns No.
            Button[] order = { this.buttonExtra, this.buttonOK, this.buttonCancel };
            string[] texts;
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    texts = new[] { null, StringResourceManager.Instance.OK, StringResourceManager.Instance.Cancel };
                    results = new[] { DialogResult.None, DialogResult.OK, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.YesNo:
                    texts = new[] { null, "Yes", "No" };
                    results = new[] { DialogResult.None, DialogResult.Yes, DialogResult.No };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    texts = new[] { "Yes", "No", StringResourceManager.Instance.Cancel };
                    results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.RetryCancel:
                    texts = new[] { null, "Retry", StringResourceManager.Instance.Cancel };
                    results = new[] { DialogResult.None, DialogResult.Retry, DialogResult.Cancel };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    texts = new[] { StringResourceManager.Instance.Abort, "Retry", "Ignore" };
                    results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    break;
                // This branch covers OK and any value not listed above, leaving a single visible
                // OK button.
                default:
                    texts = new[] { null, StringResourceManager.Instance.OK, null };
                    results = new[] { DialogResult.None, DialogResult.OK, DialogResult.None };
                    break;
            }

            for (int i = 0; i < order.Length; i++)
            {
                order[i].Visible = texts[i] != null;
                order[i].Text = texts[i] ?? string.Empty;
                order[i].DialogResult = results[i];
                order[i].Click += new EventHandler(button_Click);
            }

            // Enter picks buttonExtra when it is shown, otherwise buttonOK. Escape picks
            // buttonCancel when it is shown, otherwise buttonOK, so with only OK both keys return
            // OK. For AbortRetryIgnore, buttonCancel reads "Ignore", so Escape returns Ignore.
            this.AcceptButton = this.buttonExtra.Visible ? this.buttonExtra : this.buttonOK;
            this.CancelButton = this.buttonCancel.Visible ? this.buttonCancel : this.buttonOK;
        }

        // A button's DialogResult closes a modal dialog alone; a dialog shown modeless (Show)
        // is closed here.
        private void button_Click(object sender, EventArgs e)
        {
            if (!this.Modal && ((Button)sender).DialogResult != DialogResult.None)
            {
                this.Close();
            }
        }

        private static Image getIconImage(MessageBoxIcon icon)
        {
            // Hand and Stop share Error's value, Warning shares Exclamation's and Asterisk shares
            // Information's, so those values get the same images.
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Exclamation.ToBitmap();
                case MessageBoxIcon.Information:
                    return SystemIcons.Information.ToBitmap();
                case MessageBoxIcon.Question:
                    return SystemIcons.Question.ToBitmap();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The check box and the buttons are added to PanelMain before the panels. Controls added
        /// earlier lie above in z-order, so they stay visible over panel1 and panel2.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.pictureBoxImage = new PictureBox();
            this.labelMessage = new Label();
            this.buttonExtra = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.checkBoxShowThisDialog = new CheckBox();
            this.SuspendLayout();

            this.pictureBoxImage.Location = new Point(12, 12);
            this.pictureBoxImage.Size = new Size(32, 32);
            this.pictureBoxImage.Name = "pictureBoxImage";

            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new Point(56, 12);
            this.labelMessage.MaximumSize = new Size(400, 0);
            this.labelMessage.Name = "labelMessage";

            this.panel1.Dock = DockStyle.Top;
            this.panel1.Height = 60;
            this.panel1.Name = "panel1";
            this.panel1.Controls.Add(this.pictureBoxImage);
            this.panel1.Controls.Add(this.labelMessage);

            this.checkBoxShowThisDialog.AutoSize = true;
            this.checkBoxShowThisDialog.Location = new Point(12, 72);
            this.checkBoxShowThisDialog.Name = "checkBoxShowThisDialog";
            this.checkBoxShowThisDialog.Text = "Show this dialog";

            // The buttons grow to their text: a derived dialog's scaling may shrink them below
            // the height at which the text is drawn.
            this.buttonExtra.AutoSize = true;
            this.buttonOK.AutoSize = true;
            this.buttonCancel.AutoSize = true;
            this.buttonExtra.Location = new Point(180, 68);
            this.buttonExtra.Name = "buttonExtra";
            this.buttonOK.Location = new Point(260, 68);
            this.buttonOK.Name = "buttonOK";
            this.buttonCancel.Location = new Point(340, 68);
            this.buttonCancel.Name = "buttonCancel";

            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Height = 40;
            this.panel2.Name = "panel2";

            this.PanelMain.Controls.Add(this.checkBoxShowThisDialog);
            this.PanelMain.Controls.Add(this.buttonExtra);
            this.PanelMain.Controls.Add(this.buttonOK);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.PanelMain.Controls.Add(this.panel1);
            this.PanelMain.Controls.Add(this.panel2);
            this.ClientSize = new Size(424, 100);
            this.Name = "MessageDialog";
            this.ResumeLayout(false);
        }
    }
}
