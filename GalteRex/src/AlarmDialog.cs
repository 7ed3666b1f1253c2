////////////////////////////////////////////////////////////////////////
// AlarmDialog.cs
////////////////////////////////////////////////////////////////////////
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommonControls;
using CommonControls.Forms;
//****************************************************************************/

namespace GalteRex
{
    /// <summary>
    /// Alarm Dialog
    /// 
    /// </summary>
	public class AlarmDialog : MessageDialog
	{
		#region Member Variables
        /////////////////////////////////////////////////////////////////////////
        /// Member Variables
        /////////////////////////////////////////////////////////////////////////
		private System.ComponentModel.IContainer components;
		#endregion      // Member Variables

        #region Constructor / Destructor
        /////////////////////////////////////////////////////////////////////////
        /// Constructor / Destructor
        /////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="message">the message</param>
        /// <param name="caption">the caption</param>
        public AlarmDialog(string message, string caption) : base(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation)
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            /////////////////////////////////////////////////////////////////
            // Configure form
            /////////////////////////////////////////////////////////////////
            this.labelMessage.Text = message;
            // Replaces the title that InitializeComponent set from the string resource with the
            // caller's caption.
            this.Text = caption;

            /////////////////////////////////////////////////////////////////
            // Configure buttons
            /////////////////////////////////////////////////////////////////
            this.SuspendLayout();

            // The extra button is emptied and hidden, but it stays in use because it becomes the
            // CancelButton below.
            this.buttonExtra.Text = String.Empty;
			this.buttonExtra.DialogResult = DialogResult.Ignore;
			this.buttonExtra.Visible = false;

			// The OK button is repurposed as the dialog's only visible button, labelled Abort and
			// returning DialogResult.Abort.
			this.buttonOK.Text = StringResourceManager.Instance.Abort;
			this.buttonOK.DialogResult = DialogResult.Abort;
			this.buttonOK.Visible = true;
			// Centres the button horizontally and keeps its Y; for a form Width of 480 and a
			// button Width of 80, X = 240 - 40 = 200.
			this.buttonOK.Location = new Point(this.Width / 2 - this.buttonOK.Width / 2, this.buttonOK.Location.Y);
			
			// Cancel is hidden, so Abort is the only choice shown.
			this.buttonCancel.Text = String.Empty;
			this.buttonCancel.DialogResult = DialogResult.Ignore;
			this.buttonCancel.Visible = false;

			// Enter clicks the Abort button.
			this.AcceptButton = this.buttonOK;
			// Escape is routed to the hidden extra button, not the hidden Cancel button; whatever
			// result that gives, OnFormClosing overwrites it with Abort.
			this.CancelButton = this.buttonExtra;

			// Layout was suspended while the three buttons changed, so it is applied once here.
			this.ResumeLayout(false);
    		this.PerformLayout();
			// Runs last, after the buttons have been hidden and moved and layout has been
			// performed.
			this.UpdateSize();
        }

        /// <summary>
        /// Handle Form Closing event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            /////////////////////////////////////////////////////////////////
            // Make sure that our DialogResult is set so that dialog owner
            // knows this dialog was closed.
            /////////////////////////////////////////////////////////////////
            this.DialogResult = DialogResult.Abort;
            // DialogResult is set before the base call, so FormClosing handlers and the owner see
            // Abort however the dialog was closed.
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on explicit disposal, not from finalization.
            if (disposing)
            {
                // components is private and never assigned in this class, so it may be null here.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Always called so the MessageDialog base can release its own resources.
            base.Dispose(disposing);
        }
        #endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).BeginInit();
            this.panel2.SuspendLayout();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(203, 107);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(647, 108);
            // 
            // buttonExtra
            // 
            this.buttonExtra.Location = new System.Drawing.Point(65, 107);
            this.buttonExtra.Text = CommonControls.StringResourceManager.Instance.Abort;
            // 
            // checkBoxShowThisDialog
            // 
            this.checkBoxShowThisDialog.Location = new System.Drawing.Point(14, 112);
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(477, 86);
            // 
            // labelMessage
            // 
            this.labelMessage.MaximumSize = new System.Drawing.Size(528, 1094);
            // 
            // PanelMain
            // 
            this.PanelMain.Margin = new System.Windows.Forms.Padding(7);
            this.PanelMain.Size = new System.Drawing.Size(477, 141);
            // 
            // AlarmDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Caption = "AlarmDialog";
            this.ClientSize = new System.Drawing.Size(477, 141);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(7);
            this.MaximumSize = new System.Drawing.Size(606, 1173);
            this.Name = "AlarmDialog";
            this.Text = CommonControls.StringResourceManager.Instance.AlarmDialog;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
