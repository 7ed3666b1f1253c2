/*
 * Contract for a main menu strip that exposes its item clicks and one visibility change as plain
 * EventHandler events for a host form to subscribe to. None of these events carries data beyond
 * the sender and EventArgs.
 */
using System;

namespace CommonControls.MenuStrips
{
    public interface IDeviceMenuStripMain
    {
        event EventHandler ToolStripItemAboutClick;
        event EventHandler ToolStripItemConfigureClick;
        event EventHandler ToolStripItemPowerClick;
        event EventHandler ToolStripItemSystemConnectClick;
        event EventHandler ToolStripItemDeviceConnectClick;
        event EventHandler ToolStripItemExitClick;
        event EventHandler ToolStripItemManageDeviceListClick;
        event EventHandler ToolStripItemOptionsAndSettingsClick;
        event EventHandler ToolStripItemStatusClick;
        event EventHandler ToolStripItemToolsClick;
        event EventHandler ToolStripItemViewChangeLogClick;
        event EventHandler ToolStripItemManageGroupsClick;
        event EventHandler ToolStripItemAutomationClick;
        event EventHandler ToolStripItemTelvotecDeviceWizardClick;
        /// <summary>
        /// This is the only event here that is not named for a click.
        /// </summary>
        event EventHandler ToolStripItemVisibleChanged;
        event EventHandler ToolStripItemModeClick;
        event EventHandler ToolStripItemSystemStatusClick;
        event EventHandler ToolStripItemCapAlertsClick;
    }
}
