/*
 * Edits one automation event in a modal dialog and hands the result back through Event. Setting
 * Event records the trigger and action texts as shown. The OK handler compares the boxes with
 * those recorded texts to decide what to rebuild. With no event loaded or the trigger text edited,
 * it creates a whole new event; otherwise it keeps the same event object and replaces only its
 * action when that text changed. Parsing is passed TelvotecGroupManager, and a parse failure shows
 * its message and leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonLibrary;
using CommonLibrary.Automation;
using ObneVex.Automation;
using ObneVex.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Edits one automation event of the group manager: its name, whether it is enabled, and its
    /// trigger and action in the text form the automation import reads ("Audio playback
    /// initiated", "Stop all audio playback", ...). OK builds the event (Event); a trigger text
    /// that was changed makes a new event of the class that trigger names, a changed action text a
    /// new action, both parsed against TelvotecGroupManager.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecAutomationEventForm : DialogBase
    {
        private const string className = "TelvotecAutomationEventForm";

        /// <summary>
        /// The enabled state goes to Event.Create as text, one of these two strings chosen by the
        /// check box; the in-place edit path sets Enabled directly instead.
        /// </summary>
        private const string enabledText = " enabled";
        private const string disabledText = " disabled";

        private IEvent automationEvent;
        /// <summary>
        /// The trigger and action texts as last loaded through Event; OK compares the boxes with
        /// them to tell whether the user edited either, so unchanged text is never parsed again.
        /// </summary>
        private string triggerText;
        private string actionText;

        private Label labelName;
        private TextBox textBoxName;
        private CheckBox checkBoxEnabled;
        private Label labelTrigger;
        private TextBox textBoxTrigger;
        private Label labelAction;
        private TextBox textBoxAction;
        private Button buttonOk;
        private Button buttonCancel;

        public TelvotecAutomationEventForm()
        {
            string methodName = "::TelvotecAutomationEventForm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TelvotecGroupManager TelvotecGroupManager { get; set; }

        public string EventName
        {
            get { return textBoxName.Text; }
            set { textBoxName.Text = value; }
        }

        /// <summary>
        /// The event shown for editing; after OK, the edited event.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEvent Event
        {
            get { return automationEvent; }
            set
            {
                automationEvent = value;
                // A null event or a missing trigger or action shows empty text; with a null value
                // Name and Enabled are left as they were, so a fresh form keeps the check box
                // checked.
                triggerText = (value == null || value.Trigger == null) ? string.Empty : value.Trigger.ToString();
                actionText = (value == null || value.Action == null) ? string.Empty : value.Action.ToString();
                textBoxTrigger.Text = triggerText;
                textBoxAction.Text = actionText;
                if (value != null)
                {
                    EventName = value.Name;
                    checkBoxEnabled.Checked = value.Enabled;
                }
            }
        }

        /// <summary>
        /// True when OK stored an event that has, or had, a CAP alert trigger, so the callers bring
        /// the CAP alert triggers up to date.
        /// </summary>
        public bool CapAutomationTriggersModified { get; private set; }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonOk_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            IEvent edited;
            try
            {
                // The trigger decides the event's class, so an edited trigger rebuilds the whole
                // event: Create returns a new object, and the old one is used afterwards only for
                // the CAP check.
                if (automationEvent == null || textBoxTrigger.Text != triggerText)
                {
                    edited = ObneVex.Automation.Event.Create(EventName, textBoxTrigger.Text, textBoxAction.Text,
                        checkBoxEnabled.Checked ? enabledText : disabledText, TelvotecGroupManager);
                }
                else
                {
                    // Same trigger: the caller's own event object is edited in place. Action is
                    // parsed first, so a parse failure throws before Name or Enabled change on
                    // that shared instance.
                    edited = automationEvent;
                    if (textBoxAction.Text != actionText)
                    {
                        edited.Action = ObneVex.Automation.Action.Create(textBoxAction.Text, TelvotecGroupManager);
                    }
                    edited.Name = EventName;
                    edited.Enabled = checkBoxEnabled.Checked;
                }
            }
            catch (Exception ex)
            {
                // DialogResult stays unset and Event still returns the event last set, so the user
                // can correct the text and press OK again.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + ex.Message);
                ShowErrorDialog(ex.Message);
                return;
            }

            // Both the old and the new event are checked, so a CAP trigger that is replaced by
            // another trigger, or the reverse, still raises the flag. This has to run before
            // automationEvent is overwritten.
            CapAutomationTriggersModified = (automationEvent is EventCapMessage) || (edited is EventCapMessage);
            automationEvent = edited;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Builds the controls by hand into the base dialog's PanelMain; Enter presses OK, and
        /// Cancel closes with DialogResult.Cancel without touching Event.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.checkBoxEnabled = new CheckBox();
            this.labelTrigger = new Label();
            this.textBoxTrigger = new TextBox();
            this.labelAction = new Label();
            this.textBoxAction = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelName.Name = "labelName";
            this.labelName.Text = "Name";
            this.labelName.Location = new Point(12, 15);
            this.labelName.AutoSize = true;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Location = new Point(80, 12);
            this.textBoxName.Size = new Size(300, 20);
            this.checkBoxEnabled.Name = "checkBoxEnabled";
            this.checkBoxEnabled.Text = "Enabled";
            this.checkBoxEnabled.Checked = true;
            this.checkBoxEnabled.Location = new Point(390, 12);
            this.checkBoxEnabled.AutoSize = true;
            this.labelTrigger.Name = "labelTrigger";
            this.labelTrigger.Text = "Trigger";
            this.labelTrigger.Location = new Point(12, 45);
            this.labelTrigger.AutoSize = true;
            this.textBoxTrigger.Name = "textBoxTrigger";
            this.textBoxTrigger.Location = new Point(80, 42);
            this.textBoxTrigger.Size = new Size(380, 20);
            this.labelAction.Name = "labelAction";
            this.labelAction.Text = "Action";
            this.labelAction.Location = new Point(12, 75);
            this.labelAction.AutoSize = true;
            this.textBoxAction.Name = "textBoxAction";
            this.textBoxAction.Location = new Point(80, 72);
            this.textBoxAction.Size = new Size(380, 20);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = CommonControls.StringResourceManager.Instance.OK;
            this.buttonOk.Location = new Point(304, 106);
            this.buttonOk.Click += new EventHandler(buttonOk_Click);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = CommonControls.StringResourceManager.Instance.Cancel;
            this.buttonCancel.Location = new Point(385, 106);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.PanelMain.Controls.Add(this.labelName);
            this.PanelMain.Controls.Add(this.textBoxName);
            this.PanelMain.Controls.Add(this.checkBoxEnabled);
            this.PanelMain.Controls.Add(this.labelTrigger);
            this.PanelMain.Controls.Add(this.textBoxTrigger);
            this.PanelMain.Controls.Add(this.labelAction);
            this.PanelMain.Controls.Add(this.textBoxAction);
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(472, 140);
            this.Name = className;
            this.Text = "Add Event";
            this.ResumeLayout(false);
        }
    }
}
