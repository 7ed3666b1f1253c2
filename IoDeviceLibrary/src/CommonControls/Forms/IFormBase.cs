/*
 * Form contract to add WinForms controls and to switch the form on or off.
 */
using System.Windows.Forms;

namespace CommonControls.Forms
{
    public interface IFormBase
    {
        void AddControl(Control control);
        void Disable();
        void Enable();
        void SetNativeEnabled(bool enabled);
    }

}
