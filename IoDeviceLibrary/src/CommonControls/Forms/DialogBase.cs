using System.Windows.Forms;

namespace CommonControls.Forms
{
    /// <summary>
    /// Base of the library's dialogs: a fixed frame centred on the owner, not in the task bar.
    /// </summary>
    public class DialogBase : FormBase
    {
        public DialogBase()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
        }
    }
}
