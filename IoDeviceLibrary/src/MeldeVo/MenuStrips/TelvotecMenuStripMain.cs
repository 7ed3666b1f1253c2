/*
 * Builds the main window's menu bar (File, View, Tools, Help). Each command item does nothing but
 * raise one public event, with this menu strip as sender. createItem wires every item through a
 * lambda that reads the event at click time, so handlers the window attaches after construction
 * are still reached. View > Toolbars starts empty: AddToolbar fills it and RemoveToolbar empties
 * it. toolbarItems links each toolbar to its check item, and the item's Click and the toolbar's
 * VisibleChanged keep the check mark and the toolbar's visibility in step. The property pairs let
 * the window show, hide, enable or rename a few items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.MenuStrips;
using CommonLibrary;

namespace MeldeVo.MenuStrips
{
    /// <summary>
    /// The main window's menu: each item raises its IDeviceMenuStripMain event, which the main
    /// window routes to its Show* methods. View > Toolbars holds one checked item per toolbar
    /// added with AddToolbar; clicking it shows or hides that toolbar.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecMenuStripMain : MenuStrip, IDeviceMenuStripMain
    {
        private const string className = "TelvotecMenuStripMain";

        public event EventHandler ToolStripItemAboutClick;
        public event EventHandler ToolStripItemConfigureClick;
        public event EventHandler ToolStripItemPowerClick;
        public event EventHandler ToolStripItemSystemConnectClick;
        public event EventHandler ToolStripItemDeviceConnectClick;
        public event EventHandler ToolStripItemExitClick;
        public event EventHandler ToolStripItemManageDeviceListClick;
        public event EventHandler ToolStripItemOptionsAndSettingsClick;
        public event EventHandler ToolStripItemStatusClick;
        public event EventHandler ToolStripItemToolsClick;
        public event EventHandler ToolStripItemViewChangeLogClick;
        public event EventHandler ToolStripItemManageGroupsClick;
        public event EventHandler ToolStripItemAutomationClick;
        public event EventHandler ToolStripItemTelvotecDeviceWizardClick;
        public event EventHandler ToolStripItemVisibleChanged;
        public event EventHandler ToolStripItemModeClick;
        public event EventHandler ToolStripItemSystemStatusClick;
        public event EventHandler ToolStripItemCapAlertsClick;

        /// <summary>
        /// Keyed by toolbar instance. AddToolbar ignores a toolbar that is already listed, and
        /// RemoveToolbar ignores one that was never added.
        /// </summary>
        private readonly Dictionary<ToolStrip, ToolStripMenuItem> toolbarItems = new Dictionary<ToolStrip, ToolStripMenuItem>();

        private ToolStripMenuItem toolStripMenuItemFile;
        private ToolStripMenuItem toolStripMenuItemSystemConnect;
        private ToolStripMenuItem toolStripMenuItemDeviceConnect;
        private ToolStripMenuItem toolStripMenuItemPower;
        private ToolStripMenuItem toolStripMenuItemMode;
        private ToolStripMenuItem toolStripMenuItemExit;
        private ToolStripMenuItem toolStripMenuItemView;
        private ToolStripMenuItem toolStripMenuItemToolbars;
        private ToolStripMenuItem toolStripMenuItemStatus;
        private ToolStripMenuItem toolStripMenuItemSystemStatus;
        private ToolStripMenuItem toolStripMenuItemCapAlerts;
        private ToolStripMenuItem toolStripMenuItemTools;
        private ToolStripMenuItem toolStripMenuItemManageDeviceList;
        private ToolStripMenuItem toolStripMenuItemConfigure;
        private ToolStripMenuItem toolStripMenuItemDeviceTools;
        private ToolStripMenuItem toolStripMenuItemGroups;
        private ToolStripMenuItem toolStripMenuItemManageGroups;
        private ToolStripMenuItem toolStripMenuItemAutomation;
        private ToolStripMenuItem toolStripMenuItemTelvotecDeviceWizard;
        private ToolStripMenuItem toolStripMenuItemOptionsAndSettings;
        private ToolStripMenuItem toolStripMenuItemHelp;
        private ToolStripMenuItem toolStripMenuItemViewChangeLog;
        private ToolStripMenuItem toolStripMenuItemAbout;

        public TelvotecMenuStripMain()
        {
            string methodName = "::TelvotecMenuStripMain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Uses Available rather than Visible, because Visible reads false for an item whose
        /// drop-down is closed, while Available returns the state that was set.
        /// </summary>
        [DefaultValue(true)]
        public bool ToolStripMenuItemPowerVisible
        {
            get { return toolStripMenuItemPower.Available; }
            set { toolStripMenuItemPower.Available = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemPowerEnabled
        {
            get { return toolStripMenuItemPower.Enabled; }
            set { toolStripMenuItemPower.Enabled = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemModeVisible
        {
            get { return toolStripMenuItemMode.Available; }
            set { toolStripMenuItemMode.Available = value; }
        }

        /// <summary>
        /// Lets the window recaption the Mode item, for example to show the current mode.
        /// </summary>
        public string ToolStripMenuItemModeText
        {
            get { return toolStripMenuItemMode.Text; }
            set { toolStripMenuItemMode.Text = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemGroupsVisible
        {
            get { return toolStripMenuItemGroups.Available; }
            set { toolStripMenuItemGroups.Available = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemManageGroupsVisible
        {
            get { return toolStripMenuItemManageGroups.Available; }
            set { toolStripMenuItemManageGroups.Available = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemAutomationVisible
        {
            get { return toolStripMenuItemAutomation.Available; }
            set { toolStripMenuItemAutomation.Available = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemCapAlertsVisible
        {
            get { return toolStripMenuItemCapAlerts.Available; }
            set { toolStripMenuItemCapAlerts.Available = value; }
        }

        [DefaultValue(true)]
        public bool ToolStripMenuItemCapAlertsEnabled
        {
            get { return toolStripMenuItemCapAlerts.Enabled; }
            set { toolStripMenuItemCapAlerts.Enabled = value; }
        }

        #endregion

        #region Toolbars

        /// <summary>
        /// Lists the toolbar under View > Toolbars, checked while it is visible.
        /// </summary>
        public void AddToolbar(ToolStrip toolStrip)
        {
            string methodName = "::AddToolbar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // A null toolbar or one already listed is ignored, so adding the same toolbar twice
            // never yields two items or two VisibleChanged subscriptions.
            if (toolStrip == null || toolbarItems.ContainsKey(toolStrip))
            {
                return;
            }

            // The item's text names the toolbar to the window's handler, which knows the audio
            // toolbar (captioned Audio) as Stream.
            ToolStripMenuItem item = new ToolStripMenuItem(toolStrip is MeldeVo.ToolStrips.TelvotecAudioToolStrip
                ? CommonControls.StringResourceManager.Instance.Stream : toolStrip.Text);
            // toolbarItem_Click reads the toolbar back from Tag with a hard cast, so every item in
            // toolbarItems must carry its toolbar here.
            item.Tag = toolStrip;
            item.Checked = toolStrip.Visible;
            item.Click += new EventHandler(toolbarItem_Click);
            // The toolbar now holds a reference to this menu through the handler until
            // RemoveToolbar detaches it.
            toolStrip.VisibleChanged += new EventHandler(toolStrip_VisibleChanged);
            toolbarItems.Add(toolStrip, item);
            toolStripMenuItemToolbars.DropDownItems.Add(item);
        }

        public void RemoveToolbar(ToolStrip toolStrip)
        {
            string methodName = "::RemoveToolbar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ToolStripMenuItem item;
            if (toolStrip == null || !toolbarItems.TryGetValue(toolStrip, out item))
            {
                return;
            }

            // A fresh delegate still removes the earlier one, because delegate equality compares
            // target and method.
            toolStrip.VisibleChanged -= new EventHandler(toolStrip_VisibleChanged);
            item.Click -= new EventHandler(toolbarItem_Click);
            toolStripMenuItemToolbars.DropDownItems.Remove(item);
            toolbarItems.Remove(toolStrip);
            // The item is detached from the drop-down and the map before it is disposed, so
            // nothing reaches a disposed item.
            item.Dispose();
        }

        private void toolbarItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ToolStrip toolStrip = (ToolStrip)item.Tag;
            // Toggles from the check mark, then copies Visible back, so the check shows the real
            // result. For example: checked, then Visible is set false, then the check is cleared.
            // Setting Visible also fires toolStrip_VisibleChanged, which sets the check to the
            // same value.
            toolStrip.Visible = !item.Checked;
            item.Checked = toolStrip.Visible;
            // The item, not the menu, is the sender, so the listener can read its text (the
            // toolbar's name) and its new Checked state.
            raise(ToolStripItemVisibleChanged, item);
        }

        // Keeps the check mark in step when the window shows or hides a toolbar itself. The
        // toolbar's own Visible is false while its form is hidden, so only a toolbar whose
        // parent is shown is followed.
        private void toolStrip_VisibleChanged(object sender, EventArgs e)
        {
            ToolStrip toolStrip = (ToolStrip)sender;
            ToolStripMenuItem item;
            // A toolbar with no parent is always followed. A toolbar whose parent is hidden is
            // skipped, so hiding the window does not uncheck every toolbar.
            if (toolbarItems.TryGetValue(toolStrip, out item) && (toolStrip.Parent == null || toolStrip.Parent.Visible))
            {
                item.Checked = toolStrip.Visible;
            }
        }

        #endregion

        /// <summary>
        /// The event's value arrives as a parameter, so the null test and the call use the same
        /// delegate even if a handler is removed in between.
        /// </summary>
        private void raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// textName is a resource key, not display text. handler is a function rather than a
        /// delegate: an event read here, at construction, would still be null because nothing has
        /// subscribed yet. Calling handler() on each click picks up the current subscribers. A null
        /// handler is used for submenu headers, which raise nothing.
        /// </summary>
        private ToolStripMenuItem createItem(string name, string textName, Func<EventHandler> handler)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(CommonControls.StringResourceManager.GetString(textName));
            item.Name = name;
            if (handler != null)
            {
                item.Click += delegate (object sender, EventArgs e) { raise(handler(), this); };
            }
            return item;
        }

        /// <summary>
        /// Child items are created before their header and added with AddRange, whose order is the
        /// order shown. The top-level Tools header and the Device Tools item share the StringTools
        /// caption. Separators set Exit and Options apart.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            toolStripMenuItemSystemConnect = createItem("toolStripMenuItemSystemConnect", "StringSystemConnect", () => ToolStripItemSystemConnectClick);
            toolStripMenuItemDeviceConnect = createItem("toolStripMenuItemDeviceConnect", "StringDeviceConnect", () => ToolStripItemDeviceConnectClick);
            toolStripMenuItemPower = createItem("toolStripMenuItemPower", "StringPower", () => ToolStripItemPowerClick);
            toolStripMenuItemMode = createItem("toolStripMenuItemMode", "StringMode", () => ToolStripItemModeClick);
            toolStripMenuItemExit = createItem("toolStripMenuItemExit", "StringExit", () => ToolStripItemExitClick);
            toolStripMenuItemFile = createItem("toolStripMenuItemFile", "StringFile", null);
            toolStripMenuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
                toolStripMenuItemSystemConnect, toolStripMenuItemDeviceConnect, toolStripMenuItemPower,
                toolStripMenuItemMode, new ToolStripSeparator(), toolStripMenuItemExit });

            toolStripMenuItemToolbars = createItem("toolStripMenuItemToolbars", "StringToolbars", null);
            toolStripMenuItemStatus = createItem("toolStripMenuItemStatus", "StringStatus", () => ToolStripItemStatusClick);
            toolStripMenuItemSystemStatus = createItem("toolStripMenuItemSystemStatus", "StringSystemStatus", () => ToolStripItemSystemStatusClick);
            toolStripMenuItemCapAlerts = createItem("toolStripMenuItemCapAlerts", "StringCapAlerts", () => ToolStripItemCapAlertsClick);
            toolStripMenuItemView = createItem("toolStripMenuItemView", "StringView", null);
            toolStripMenuItemView.DropDownItems.AddRange(new ToolStripItem[] {
                toolStripMenuItemToolbars, toolStripMenuItemStatus, toolStripMenuItemSystemStatus, toolStripMenuItemCapAlerts });

            toolStripMenuItemManageDeviceList = createItem("toolStripMenuItemManageDeviceList", "StringManageDeviceList", () => ToolStripItemManageDeviceListClick);
            toolStripMenuItemConfigure = createItem("toolStripMenuItemConfigure", "StringConfigure", () => ToolStripItemConfigureClick);
            toolStripMenuItemDeviceTools = createItem("toolStripMenuItemDeviceTools", "StringTools", () => ToolStripItemToolsClick);
            toolStripMenuItemManageGroups = createItem("toolStripMenuItemManageGroups", "StringManageTELVOTECGroups", () => ToolStripItemManageGroupsClick);
            toolStripMenuItemGroups = createItem("toolStripMenuItemGroups", "StringGroups", null);
            toolStripMenuItemGroups.DropDownItems.Add(toolStripMenuItemManageGroups);
            toolStripMenuItemAutomation = createItem("toolStripMenuItemAutomation", "StringAutomation", () => ToolStripItemAutomationClick);
            toolStripMenuItemTelvotecDeviceWizard = createItem("toolStripMenuItemTelvotecDeviceWizard", "StringTELVOTECDeviceWizard", () => ToolStripItemTelvotecDeviceWizardClick);
            toolStripMenuItemOptionsAndSettings = createItem("toolStripMenuItemOptionsAndSettings", "StringOptionsAndSettings", () => ToolStripItemOptionsAndSettingsClick);
            toolStripMenuItemTools = createItem("toolStripMenuItemTools", "StringTools", null);
            toolStripMenuItemTools.DropDownItems.AddRange(new ToolStripItem[] {
                toolStripMenuItemManageDeviceList, toolStripMenuItemConfigure, toolStripMenuItemDeviceTools,
                toolStripMenuItemGroups, toolStripMenuItemAutomation, toolStripMenuItemTelvotecDeviceWizard,
                new ToolStripSeparator(), toolStripMenuItemOptionsAndSettings });

            toolStripMenuItemViewChangeLog = createItem("toolStripMenuItemViewChangeLog", "StringViewChangeLog", () => ToolStripItemViewChangeLogClick);
            toolStripMenuItemAbout = createItem("toolStripMenuItemAbout", "StringAbout", () => ToolStripItemAboutClick);
            toolStripMenuItemHelp = createItem("toolStripMenuItemHelp", "StringHelp", null);
            toolStripMenuItemHelp.DropDownItems.AddRange(new ToolStripItem[] { toolStripMenuItemViewChangeLog, toolStripMenuItemAbout });

            this.Items.AddRange(new ToolStripItem[] { toolStripMenuItemFile, toolStripMenuItemView, toolStripMenuItemTools, toolStripMenuItemHelp });
            this.Name = className;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
