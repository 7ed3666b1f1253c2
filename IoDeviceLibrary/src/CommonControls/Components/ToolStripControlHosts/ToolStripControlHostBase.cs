using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;

namespace CommonControls.Components.ToolStripControlHosts
{
    /// <summary>
    /// A tool strip item that hosts a panel of controls (added with Add).
    /// </summary>
    public class ToolStripControlHostBase : ToolStripControlHost, IUserControlBase
    {
        private const string className = "ToolStripControlHostBase";

        public ToolStripControlHostBase()
            : base(new FlowLayoutPanel())
        {
            FlowLayoutPanel panel = (FlowLayoutPanel)Control;
            panel.AutoSize = true;
            panel.WrapContents = false;
            panel.BackColor = System.Drawing.Color.Transparent;
            panel.HandleCreated += (sender, e) => OnControlCreated();
        }

        /// <summary>
        /// The hosted controls.
        /// </summary>
        public Control.ControlCollection Controls
        {
            get { return Control.Controls; }
        }

        public bool Created
        {
            get { return Control.Created; }
        }

        public bool InvokeRequired
        {
            get { return Control.InvokeRequired; }
        }

        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            return Control.BeginInvoke(method, args);
        }

        public void Add(Control control)
        {
            Control.Controls.Add(control);
        }

        public virtual void Disable()
        {
            const string methodName = "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            Enabled = false;
        }

        public virtual void Enable()
        {
            const string methodName = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            Enabled = true;
        }

        /// <summary>
        /// Called once the hosted panel has its window handle.
        /// </summary>
        protected virtual void OnControlCreated()
        {
        }

        /// <summary>
        /// The direction the hosted controls are laid out in.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get { return ((FlowLayoutPanel)Control).FlowDirection; }
            set { ((FlowLayoutPanel)Control).FlowDirection = value; }
        }

        public BorderStyle BorderStyle
        {
            get { return ((FlowLayoutPanel)Control).BorderStyle; }
            set { ((FlowLayoutPanel)Control).BorderStyle = value; }
        }

        /// <summary>
        /// The size class of the tool strip the item sits on.
        /// </summary>
        public virtual CommonControls.ToolStrips.ToolStripSizeType ToolStripSize { get; set; } = CommonControls.ToolStrips.ToolStripSizeType.small;

        /// <summary>
        /// Sets the enabled state of the hosted controls.
        /// </summary>
        public virtual void SetNativeEnabled(bool enabled)
        {
            Control.Enabled = enabled;
        }
    }
}
