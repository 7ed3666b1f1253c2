/*
 * Shows the program's about dialog, built on DialogBase. The constructor writes a verbose trace
 * entry and then builds the UI. The UI is a single UserControlAboutGalteRex docked to fill the
 * inherited PanelMain at 446 by 289, and the window title comes from the shared string resource.
 * Dispose releases the designer container before handing off to the base class.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using CommonControls;
//****************************************************************************/

namespace GalteRex
{
    /// <summary>
    /// Summary description for AboutBox.
    /// </summary>
    public class AboutBox : CommonControls.Forms.DialogBase
    {
        /// <summary>
        /// Serves both as the prefix of the trace message and as the form's Name.
        /// </summary>
        private const string className = "AboutBox";

        #region Member Variables
        /////////////////////////////////////////////////////////////////////////
        /// Member Variables
        /////////////////////////////////////////////////////////////////////////
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The only child control; it fills PanelMain, so the dialog's content is entirely this
        /// control.
        /// </summary>
        private UserControlAboutGalteRex userControlAboutGalteRex1;
        #endregion

        #region Constructor / Destructor
        /////////////////////////////////////////////////////////////////////////
        /// Constructors/Destructor
        /////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Constructor
        /// </summary>
        public AboutBox()
        {
            /////////////////////////////////////////////////////////////////
            // Log event
            /////////////////////////////////////////////////////////////////
            string methodName = "::AboutBox";
            // Runs before InitializeComponent, so the entry is logged even if building the UI
            // throws; the message reads "AboutBox::AboutBox".
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, LogEvents.EnteringMethod, className + methodName);

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When false, the call comes from finalization, and managed objects must not be
            // touched.
            if (disposing)
            {
                // components is a private field that InitializeComponent never assigns here, so
                // this check keeps disposal from throwing.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Always reached, so the base form releases its own resources in both paths.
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
            this.userControlAboutGalteRex1 = new UserControlAboutGalteRex();

            this.PanelMain.SuspendLayout();
            this.SuspendLayout();

            // 
            // panelMain
            // 
            this.PanelMain.Controls.Add(this.userControlAboutGalteRex1);
            this.PanelMain.Size = new System.Drawing.Size(446, 289);
            // 
            // userControlAboutGalteRex1
            // 
            this.userControlAboutGalteRex1.BackColor = System.Drawing.Color.Transparent;
            this.userControlAboutGalteRex1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlAboutGalteRex1.Location = new System.Drawing.Point(0, 0);
            this.userControlAboutGalteRex1.Margin = new System.Windows.Forms.Padding(1);
            this.userControlAboutGalteRex1.Name = "userControlAboutGalteRex1";
            this.userControlAboutGalteRex1.Size = new System.Drawing.Size(446, 289);
            this.userControlAboutGalteRex1.TabIndex = 0;
            // 
            // AboutBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(446, 289);
            this.Name = className;
            this.Text = StringResourceManager.Instance.AboutGalteRex;

            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
