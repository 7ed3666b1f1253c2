/*
 * Shows the base's multicaster end points as a check-box tree and writes each check change back as
 * that end point's enable state. HandleDeviceListChanged rebuilds the whole tree with updatingTree
 * set. That keeps the AfterCheck events raised by node.Checked from writing the same states back.
 * A device manager change to Multicaster, RoutingScheme or MulticastEndPoints triggers the
 * rebuild. A node's index equals its end point's index, because nodes are added in end point order
 * at the root only.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.Components;
using CommonControls.UserControls.DeviceNavigators;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// The Groups tab: the multicast groups of the routing scheme's multicaster, one check box a
    /// group; the check box turns streaming to that group on or off.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MulticastStreamViewTreeGroups : DeviceNavigatorTreeView
    {
        private const string className = "MulticastStreamViewTreeGroups";

        /// <summary>
        /// True only while HandleDeviceListChanged fills the tree; treeView_AfterCheck ignores
        /// checks while it is set.
        /// </summary>
        private bool updatingTree = false;

        public MulticastStreamViewTreeGroups()
        {
            const string methodName = "::MulticastStreamViewTreeGroups";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            TreeViewCheckBoxDeviceList.CheckBoxes = true;
            TreeViewCheckBoxDeviceList.AfterCheck += new TreeViewEventHandler(treeView_AfterCheck);
        }

        /// <summary>
        /// One node a multicast end point: its group name (or address:port), checked while it is
        /// enabled.
        /// </summary>
        protected override void HandleDeviceListChanged()
        {
            const string methodName = "::HandleDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            updatingTree = true;
            TreeViewCheckBoxDeviceList.BeginUpdate();
            try
            {
                // The nodes are cleared before the null test, so with no multicaster the tree ends
                // empty.
                TreeViewCheckBoxDeviceList.Nodes.Clear();
                IMulticastStreamDevice multicaster = Multicaster;
                if (multicaster == null)
                {
                    return;
                }
                // The count and each end point's getters are read in one pass under the
                // multicaster's EndPointLock.
                lock (multicaster.EndPointLock)
                {
                    for (int index = 0; index < multicaster.EndPointCount; index++)
                    {
                        string text = multicaster.GetEndPointGroupName(index);
                        if (string.IsNullOrEmpty(text))
                        {
                            text = multicaster.GetEndPointIpAddress(index) + ":" + multicaster.GetEndPointPort(index);
                        }
                        TreeNodeCheckBox node = new TreeNodeCheckBox(text);
                        node.Checked = multicaster.GetEndPointEnableState(index);
                        TreeViewCheckBoxDeviceList.Nodes.Add(node);
                    }
                }
            }
            finally
            {
                // Also runs after the early return for a missing multicaster, so EndUpdate always
                // pairs with BeginUpdate and the flag is cleared.
                TreeViewCheckBoxDeviceList.EndUpdate();
                updatingTree = false;
            }
        }

        /// <summary>
        /// A change of the multicaster's list (or of the routing) redraws the groups.
        /// </summary>
        protected override void HandleDeviceManagerPropertyChanged(object sender, string propertyName)
        {
            // The base handling runs first; only the three names below rebuild the groups.
            base.HandleDeviceManagerPropertyChanged(sender, propertyName);

            if (propertyName == "Multicaster" || propertyName == "RoutingScheme" || propertyName == "MulticastEndPoints")
            {
                HandleDeviceListChanged();
            }
        }

        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            const string methodName = "::treeView_AfterCheck";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            IMulticastStreamDevice multicaster = Multicaster;
            // Skips checks made by the rebuild itself, and checks made when there is no
            // multicaster or node.
            if (updatingTree || multicaster == null || e.Node == null)
            {
                return;
            }
            int index = e.Node.Index;
            // The bounds test covers an end point list that shrank since the last rebuild;
            // out-of-range checks are ignored.
            if (index >= 0 && index < multicaster.EndPointCount)
            {
                multicaster.SetEndPointEnableState(index, e.Node.Checked);
            }
        }
    }
}
