/*
 * Puts a CheckBox into the base's hosting panel and passes its check state, appearance and caption
 * straight through, re-raising its CheckedChanged and Click with this tool strip item as sender.
 */
using System;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
    /// <summary>
    /// A check box (or toggle button) on a tool strip.
    /// </summary>
    public class ToolStripControlHostCheckBox : ToolStripControlHostBase
    {
        private readonly CheckBox checkBox = new CheckBox();

        public ToolStripControlHostCheckBox()
        {
            checkBox.AutoSize = true;
            // Forwarding through OnCheckedChanged and OnClick lets handlers and derived classes
            // see this item as sender instead of the inner check box.
            checkBox.CheckedChanged += (sender, e) => OnCheckedChanged(e);
            checkBox.Click += (sender, e) => OnClick(e);
            Add(checkBox);
        }

        public event EventHandler CheckedChanged;

        public CheckBox CheckBoxControl
        {
            get { return checkBox; }
        }

        public bool Checked
        {
            get { return checkBox.Checked; }
            set { checkBox.Checked = value; }
        }

        public CheckState CheckState
        {
            get { return checkBox.CheckState; }
            set { checkBox.CheckState = value; }
        }

        public bool AutoCheck
        {
            get { return checkBox.AutoCheck; }
            set { checkBox.AutoCheck = value; }
        }

        public Appearance Appearance
        {
            get { return checkBox.Appearance; }
            set { checkBox.Appearance = value; }
        }

        public FlatStyle FlatStyle
        {
            get { return checkBox.FlatStyle; }
            set { checkBox.FlatStyle = value; }
        }

        /// <summary>
        /// The item's Text is the check box's caption, so reading or setting it touches only the
        /// check box.
        /// </summary>
        public override string Text
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        /// <summary>
        /// Virtual so a derived host can react to a check change around raising the event; the
        /// check box's own EventArgs are passed on unchanged.
        /// </summary>
        protected virtual void OnCheckedChanged(EventArgs e)
        {
            if (CheckedChanged != null)
                CheckedChanged(this, e);
        }
    }
}
