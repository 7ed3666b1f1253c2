using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;

namespace CommonControls.ToolStrips
{
    /// <summary>
    /// Base of the library's tool strips: enabling and disabling the items, the strip size and a
    /// location that is stored in settings (PointZero = never placed).
    /// </summary>
    public class ToolStripBase : ToolStrip, IUserControlBase
    {
        private const string className = "ToolStripBase";

        /// <summary>
        /// A location of PointZero stands for "not placed yet".
        /// </summary>
        public static readonly Point PointZero = new Point(0, 0);

        private ToolStripSizeType toolStripSize = ToolStripSizeType.small;

        /// <summary>
        /// The location read from (or to be written to) the settings.
        /// </summary>
        public Point SavedLocation { get; set; } = PointZero;

        public virtual void Disable()
        {
            const string methodName = "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            foreach (ToolStripItem item in Items)
            {
                if (item is IUserControlBase)
                    ((IUserControlBase)item).Disable();
                else
                    SetControlEnableState(item, false);
            }
        }

        public virtual void Enable()
        {
            const string methodName = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            foreach (ToolStripItem item in Items)
            {
                if (item is IUserControlBase)
                    ((IUserControlBase)item).Enable();
                else
                    SetControlEnableState(item, true);
            }
        }

        public virtual void LoadSettings()
        {
        }

        public virtual void SaveSettings()
        {
        }

        /// <summary>
        /// Moves the strip to SavedLocation, unless that is PointZero.
        /// </summary>
        public virtual void LoadLocation()
        {
            const string methodName = "::LoadLocation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            if (SavedLocation != PointZero)
                Location = SavedLocation;
        }

        /// <summary>
        /// Keeps the current location in SavedLocation.
        /// </summary>
        public virtual void SaveLocation()
        {
            SavedLocation = Location;
        }

        /// <summary>
        /// The strip's size; the value is the image height in pixels.
        /// </summary>
        public virtual ToolStripSizeType ToolStripSize
        {
            get
            {
                return toolStripSize;
            }
            set
            {
                toolStripSize = value;
                ImageScalingSize = new Size((int)value - 12, (int)value - 12);
                MinimumSize = GetMinimumSize();
            }
        }

        /// <summary>
        /// The smallest size of the strip for the current ToolStripSize.
        /// </summary>
        protected virtual Size GetMinimumSize()
        {
            return new Size(0, (int)ToolStripSize);
        }

        /// <summary>
        /// Enables or disables one item, on the UI thread.
        /// </summary>
        protected void SetControlEnableState(ToolStripItem item, bool enabled)
        {
            if (item == null)
                return;

            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<ToolStripItem, bool>(SetControlEnableState), item, enabled);
                return;
            }

            item.Enabled = enabled;
        }

        /// <summary>
        /// Whether one item is enabled.
        /// </summary>
        protected bool GetControlEnableState(ToolStripItem item)
        {
            return (item != null) && item.Enabled;
        }

        /// <summary>
        /// Shows or hides one item, on the UI thread.
        /// </summary>
        protected void SetControlVisibleState(ToolStripItem item, bool visible)
        {
            if (item == null)
                return;

            if (InvokeRequired && IsHandleCreated)
            {
                BeginInvoke(new Action<ToolStripItem, bool>(SetControlVisibleState), item, visible);
                return;
            }

            item.Visible = visible;
        }

        /// <summary>
        /// Shows or hides a control, on the UI thread.
        /// </summary>
        protected void SetControlVisibleState(Control control, bool visible)
        {
            if (control == null)
                return;

            if (control.InvokeRequired && control.IsHandleCreated)
            {
                control.BeginInvoke(new Action<Control, bool>(SetControlVisibleState), control, visible);
                return;
            }

            control.Visible = visible;
        }

        /// <summary>
        /// Shows a message dialog over the form of this control and returns the button chosen.
        /// </summary>
        public virtual DialogResult ShowMessageDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (CommonControls.Forms.MessageDialog dialog = new CommonControls.Forms.MessageDialog(text, caption, buttons, icon))
            {
                return dialog.ShowDialog(FindForm());
            }
        }

        protected void ShowNotImplementedDialog()
        {
            ShowMessageDialog("This function is not available for the selected device.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Places the form over the centre of this tool strip's form.
        /// </summary>
        protected void SetChildFormStartPosition(Form form)
        {
            UserControlBase.SetChildFormStartPosition(this, form);
        }
    }
}
