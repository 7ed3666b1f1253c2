/*
 * Dialog for editing multicast groups, with a MulticastStreamManagerUserControl above a bottom
 * strip holding OK and Cancel. DeviceManager is passed straight through to that control; the form
 * keeps no copy. OK casts the manager to IRoutingSchemeManager and calls SaveMulticastList. On
 * success it sets Modified and closes with OK. If the save throws, the message is shown and the
 * dialog stays open. When the manager is null or is no IRoutingSchemeManager, nothing is saved and
 * Modified stays false, yet the dialog still closes with OK.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonControls.UserControls.DeviceManagers;
using CommonLibrary;
using CommonLibrary.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Edits the multicast groups of the routing scheme manager. OK saves the list and reports
    /// Modified, so the caller reloads it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormMulticastGroupEditor : DialogBase
    {
        private const string className = "FormMulticastGroupEditor";

        private MulticastStreamManagerUserControl multicastStreamManagerUserControl;
        private Button buttonOk;
        private Button buttonCancel;
        private FlowLayoutPanel panelButtons;

        public FormMulticastGroupEditor()
        {
            string methodName = "::FormMulticastGroupEditor";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.multicastStreamManagerUserControl = new MulticastStreamManagerUserControl();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.panelButtons = new FlowLayoutPanel();
            this.SuspendLayout();
            this.multicastStreamManagerUserControl.Dock = DockStyle.Fill;
            this.multicastStreamManagerUserControl.Name = "multicastStreamManagerUserControl";
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = CommonControls.StringResourceManager.GetString("StringOK");
            this.buttonOk.Click += new EventHandler(buttonOk_Click);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = CommonControls.StringResourceManager.GetString("StringCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.panelButtons.Dock = DockStyle.Bottom;
            // With right-to-left flow and Cancel added first, Cancel sits at the right edge and OK
            // just to its left.
            this.panelButtons.FlowDirection = FlowDirection.RightToLeft;
            this.panelButtons.Height = 32;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOk);
            // Docking follows z-order: the panel added last is docked first, at the bottom, and
            // the fill control then takes the space left over, so it does not cover the buttons.
            this.PanelMain.Controls.Add(this.multicastStreamManagerUserControl);
            this.PanelMain.Controls.Add(this.panelButtons);
            // Enter runs OK's Click handler. Esc and the Cancel button close the dialog through
            // buttonCancel's DialogResult, with no handler.
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(520, 360);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringManageTELVOTECGroups");
            this.ResumeLayout(false);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDeviceManager DeviceManager
        {
            get { return multicastStreamManagerUserControl.DeviceManager; }
            set { multicastStreamManagerUserControl.DeviceManager = value; }
        }

        /// <summary>
        /// True once the edited groups were saved (OK).
        /// </summary>
        public bool Modified { get; private set; }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonOk_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The as-cast yields null for a null manager and for one that does not implement
            // IRoutingSchemeManager; either way the save is skipped.
            IRoutingSchemeManager routingSchemeManager = DeviceManager as IRoutingSchemeManager;
            if (routingSchemeManager != null)
            {
                try
                {
                    routingSchemeManager.SaveMulticastList();
                    // Set only after SaveMulticastList returns without throwing.
                    Modified = true;
                }
                catch (Exception ex)
                {
                    ShowErrorDialog(ex.Message);
                    // Returning before setting DialogResult keeps the dialog open, so the user can
                    // press OK again or cancel.
                    return;
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
