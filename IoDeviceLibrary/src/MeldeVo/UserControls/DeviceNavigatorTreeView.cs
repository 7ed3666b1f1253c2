/*
 * Shows the DeviceManager's network devices as check-box nodes in the inherited tree, one
 * top-level node per device, with the selected device checked, and keeps their detail children
 * current. Full rebuilds go through initializeUnicastTreeNode and CreateDeviceTreeNode. A
 * one-second timer instead rewrites existing nodes in place through updateTimer_Tick and the
 * update helpers, which build throwaway nodes and copy their text across. Child positions come
 * from the index enums, adjusted for the ShowDeviceList and ShowDeviceGroups flags, so builders
 * and updaters must agree on the layout. Clicks select a device through selectNode, and device or
 * manager state changes start or stop the timer.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;
using CommonControls.Components;
using ObneVex.Devices;
using AudioStreamerLibrary.Devices;
using AudioAmplifierLibrary.Devices;
using MassNotificationLibrary.Devices;
using PanTiltLibrary.Devices;
using SpotlightLibrary.Devices;
using VideoStreamerLibrary.Devices;
using RouterLibrary.Devices;
using IoDeviceLibrary.Devices;
using CameraControllerLibrary.Devices;
namespace MeldeVo.UserControls
{
    [ComVisible(false)]
    public class DeviceNavigatorTreeView : CommonControls.UserControls.DeviceNavigators.DeviceNavigatorTreeView
    {
        #region Constants
        /// <summary>
        /// Prefix for trace messages. Each method appends its own name, giving for example
        /// "DeviceNavigatorTreeView::updatePingNode".
        /// </summary>
        private const string className = "DeviceNavigatorTreeView";
		/// <summary>
		/// These are the child positions under a telvotec device node. The optional entries (device
		/// list, groups) shift the later ones down when hidden; see updateConnectionDetailsNodes.
		/// </summary>
		private	enum TreeNodeUnicastDeviceIndex
		{
			ipAddressIndex = 0,
			deviceTypeIndex = 1,
			stateIndex = 2,
			deviceListIndex = 3,
			groupsIndex = 4,
            connectionDetails = 5,
		}
		private	enum TreeNodeUnicastDeviceDetailsIndex
		{
            stateIndex = 0,
			endPointIndex = 1,
		}
		/// <summary>
		/// Child positions under the connection details node, as built by
		/// createConnectionDetailsTreeNode. The ping entry at the last position exists only while
		/// ShowAvailabilityStatistics is on, which is why updatePingNode checks the child count
		/// before touching it.
		/// </summary>
		private	enum TreeNodeConnectionDetailsIndex
		{
            ResponseTimeoutsIndex = 0,
			DisconnectsIndex = 1,
			FailedConnectsIndex = 2,
			ConnectionIntervalIndex = 3,
            UpTimeIndex = 4,
            DownTimeIndex = 5,
            totalDataUsageIndex = 6,
            controlDataUsageIndex = 7,
            streamDataUsageIndex = 8,
			pingIndex = 9,
		}
		#endregion
		#region Fields
        /// <summary>
        /// Drives the periodic refresh. It is created in the constructor with a one-second interval
        /// and is started and stopped by updateUpdateTimer and updateTimer_Tick. Dispose disposes
        /// it and sets it to null, after which both of those methods return early.
        /// </summary>
        private Timer updateTimer;
		/// <summary>
		/// Backing field for ShowAvailabilityStatistics. It decides whether a ping node is built
		/// under connection details and whether updatePingNode does anything.
		/// </summary>
		private bool showAvailabilityStatistics;
        private bool showConnectionDetails;
		/// <summary>
		/// Set by the before-expand and before-collapse handlers when a node changes state while
		/// the mouse button is down. The next node click clears it and then skips selecting a
		/// device.
		/// </summary>
		private bool collapseExpand;
		/// <summary>
		/// True from a mouse press on the tree until the next node click. It lets the expand and
		/// collapse handlers tell expansions made by a mouse press from expansions made in code.
		/// </summary>
		private bool mouseDown;
        /// <summary>
        /// Guard used by OnVisibleChanged so that the rebuild it starts cannot begin again while it
        /// is already running. It is reset to false afterwards, so each later show of the control
        /// repeats the rebuild.
        /// </summary>
        private bool initialized;
		#endregion
		#region Public Properties
		/// <summary>
		/// Includes a groups node for each device. Changing it does not rebuild the tree. The
		/// refresh code derives child positions from its current value, so those positions match
		/// the tree only once it has been rebuilt.
		/// </summary>
		public bool ShowDeviceGroups { get; set; }
		/// <summary>
		/// Includes a device list node under each telvotec device. Like ShowDeviceGroups, it
		/// triggers no rebuild. When it is off, the groups and connection details children each
		/// move up by one position.
		/// </summary>
		public bool ShowDeviceList { get; set; }
        /// <summary>
        /// Setting a new value rebuilds the whole tree, because the connection details child is
        /// present or absent on every device node. Setting the same value does nothing.
        /// </summary>
        public bool ShowConnectionDetails
        {
            get
            {
                return showConnectionDetails;
            }
            set
            {
                if (showConnectionDetails != value)
                {
                    showConnectionDetails = value;
                    initializeUnicastTreeNode();
                }
            }
        }
        /// <summary>
        /// A change rebuilds the tree, because the ping node under connection details is only
        /// created while this is on.
        /// </summary>
        public bool ShowAvailabilityStatistics
        {
            get
            {
                return showAvailabilityStatistics;
            }
            set
            {
                if (showAvailabilityStatistics != value)
                {
                    showAvailabilityStatistics = value;
                    initializeUnicastTreeNode();
                }
            }
        }
		/// <summary>
		/// True when there is a manager and either the manager is connected or at least one of its
		/// devices is. For example, a manager that is not in the Connected state but has one
		/// connected device still counts. The timer is only kept running while this holds.
		/// </summary>
		private bool isConnected
		{
			get
			{
                if (DeviceManager == null)
                {
					return false;
				}
                else if (DeviceManager.State == DeviceManagerStateType.Connected)
				{
					return true;
				}
                else if (DeviceManager.ConnectedDeviceCount > 0)
				{
					return true;
				}
				return false;
			}
		}
		#endregion
		#region Constructors and Destructor
		/// <summary>
		/// Sets defaults through the fields rather than the property setters. The setters would
		/// clear and rebuild the tree before any DeviceManager has been assigned.
		/// </summary>
		public DeviceNavigatorTreeView()
		{
            string	mn = "::DeviceNavigatorTreeView";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			InitializeComponent();

			ShowDeviceGroups = false;
			ShowDeviceList = false;
			showConnectionDetails = true;

			// A WinForms Timer is created disabled. updateUpdateTimer starts it once the control
			// is visible and connected.
			updateTimer = new Timer();
            updateTimer.Interval = 1 * 1000;
            updateTimer.Tick += new EventHandler(updateTimer_Tick);

			showAvailabilityStatistics = true;
            initialized = false;

			// The handlers attach to the tree control inherited from the base class.
			// NodeMouseClick performs selection, while MouseDown, BeforeExpand and BeforeCollapse
			// feed the mouseDown and collapseExpand flags that can cancel it.
			TreeViewCheckBoxDeviceList.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(treeViewList_NodeMouseClick);
			TreeViewCheckBoxDeviceList.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(treeViewList_BeforeCollapse);
			TreeViewCheckBoxDeviceList.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(treeViewList_BeforeExpand);
			TreeViewCheckBoxDeviceList.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(treeViewList_DrawNode);
			TreeViewCheckBoxDeviceList.MouseDown += new System.Windows.Forms.MouseEventHandler(treeViewList_MouseDown);

			// This event is raised by base.OnVisibleChanged, so the timer is re-evaluated before
			// the OnVisibleChanged override below starts its rebuild.
			this.VisibleChanged += new EventHandler(deviceNavigatorTreeView_VisibleChanged);
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Only traces and defers to the base class. OnVisibleChanged calls it when the control
		/// becomes visible with a manager set.
		/// </summary>
		protected override void HandleDeviceManagerChanged()
		{
			string	mn = "::HandleDeviceManagerChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            base.HandleDeviceManagerChanged();
		}
        /// <summary>
        /// After the base handling, a change of the manager's State re-evaluates the timer, since
        /// isConnected depends on that state.
        /// </summary>
        protected override void HandleDeviceManagerPropertyChanged(object sender, string propertyName)
		{
			string	mn = "::HandleDeviceManagerPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            base.HandleDeviceManagerPropertyChanged(sender, propertyName);

            if (propertyName == "State")
            {
                updateUpdateTimer();
            }
        }
		/// <summary>
		/// Reconciles the top-level nodes with the device list and then refreshes the check marks.
		/// BeginUpdate and EndUpdate suspend repainting, so the removals and rebuilds appear as a
		/// single change.
		/// </summary>
		protected override void HandleDeviceListChanged()
		{
			string	mn = "::HandleDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // Without a manager, the tree is emptied and nothing else runs.
            if (DeviceManager == null)
			{
				TreeViewCheckBoxDeviceList.Nodes.Clear();
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ":DeviceManager == null");
            }
			else
			{
				if (TreeViewCheckBoxDeviceList == null)
				{
					return;
				}

                TreeViewCheckBoxDeviceList.BeginUpdate();
                updateUnicastTreeNode();
				HandleSelectedDeviceChanged();
                TreeViewCheckBoxDeviceList.EndUpdate();
			}
		}
		/// <summary>
		/// Sets each top-level node's check mark so that only a node matching
		/// DeviceManager.SelectedDevice is checked. Nodes are matched to devices by lower-cased
		/// name, falling back to the IP address when the name is empty. This is the same key
		/// CreateDeviceTreeNode uses for the node text.
		/// </summary>
		protected override void HandleSelectedDeviceChanged()
		{
			string	mn = "::HandleSelectedDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if ((DeviceManager == null) || (DeviceManager.DeviceCount <= 0))
			{
                // the tree nodes are already cleared
			}
			else
			{
				if (TreeViewCheckBoxDeviceList == null)
				{
					return;
				}

                TreeViewCheckBoxDeviceList.BeginUpdate();

				for (int i = 0; i < TreeViewCheckBoxDeviceList.Nodes.Count; i++)
				{
					// Nodes that are not check-box nodes are skipped and keep their state.
					TreeNodeCheckBox node = TreeViewCheckBoxDeviceList.Nodes[i] as TreeNodeCheckBox;

					if (node == null)
					{
						continue;
					}

					// Searches for the device with the node's name. With duplicate names, the
					// match at the node's own position wins; otherwise the last match is kept.
					// Example with devices 0 and 1 both named "cam": node 1 first matches at j =
					// 0, keeps going and stops at j = 1, so index is 1. Node 0 stops at once with
					// index 0.
					int index = -1;
					for (int j = 0; j < DeviceManager.DeviceCount; j++)
					{
                        INetworkDevice networkDevice = DeviceManager.DeviceList[j] as INetworkDevice;
                        if (networkDevice == null)
						{
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": networkDevice == null");
                            continue;
						}

                        string networkDeviceName = networkDevice.DeviceName;
                        if (String.IsNullOrEmpty(networkDeviceName))
						{
                            networkDeviceName = networkDevice.RemoteIpAddress;
						}
                        networkDeviceName = networkDeviceName.ToLower();

                        if (node.Text.ToLower() == networkDeviceName)
						{
							index = j;
							if (i == j)
							{
								break;
							}
						}
					}
					// A node with no device of the same name keeps its current check mark.
					if (index < 0)
					{
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": index < 0");
                        continue;
					}

					// Equals on the matched device decides the check mark. Only a node whose
					// device equals SelectedDevice ends up checked; every other matched node is
					// cleared.
					if (DeviceManager.DeviceList[index].Equals(DeviceManager.SelectedDevice))
					{
                        node.Checked = true;
					}
                    else
                    {
                        node.Checked = false;
                    }
                }

                TreeViewCheckBoxDeviceList.EndUpdate();
			}
        }
		/// <summary>
		/// Only a change of a device's ConnectionState matters here. It may change isConnected, so
		/// the timer is either started or stopped after one final refresh.
		/// </summary>
		protected override void HandleDevicePropertyChanged(DevicePropertyChangedEventArgs e)
		{
			string	mn = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if ((e != null) && (e.PropertyName == "ConnectionState"))
			{
				updateUpdateTimer();
			}
		}
        /// <summary>
        /// This builds the top-level node for one device and appends it to parent. Telvotec devices
        /// get children in the TreeNodeUnicastDeviceIndex order: address, type, state, then the
        /// optional device list, groups and connection details. Devices that are not telvotec fall
        /// back to createDeviceTreeNode, which uses a different layout.
        /// </summary>
        protected virtual void CreateDeviceTreeNode(INetworkDevice networkDevice, TreeViewCheckBox parent)
		{
			string	mn = "::CreateDeviceTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // A null parent adds nothing. Devices that do not implement ITelvotecBase are handed
            // to the private createDeviceTreeNode.
            if (parent == null)
			{
				return;
			}
            ITelvotecBase telvotec = networkDevice as ITelvotecBase;
            if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": telvotec == null");
                createDeviceTreeNode(networkDevice, parent);
                return;
			}

			// The node text is the device name, or the IP address when the name is empty, in lower
			// case. Selection and the timer refresh rebuild the same key to find this node.
			string	name = networkDevice.DeviceName;
			if (String.IsNullOrEmpty(name))
			{
                name = networkDevice.RemoteIpAddress;
			}
			name = name.ToLower();

			// create a tree nodes for the telvotec
			TreeNodeCheckBox node = new TreeNodeCheckBox(name);

			// initialize ip address and type 
            node.Nodes.Add(telvotec.RemoteIpAddress);
            // Underscores in the enum name become spaces, so a value named A_B shows as "A B". The
            // timer refresh writes the same text back at deviceTypeIndex.
            node.Nodes.Add(telvotec.TelvotecType.ToString().Replace('_', ' '));

			// initialize connection state
            node.Nodes.Add(CommonControls.StringResourceManager.Instance.GetConnectionStateString(telvotec.ConnectionState));

            // initialize device list
			if (ShowDeviceList)
			{
				// Each contained device gets one child whose text is its type label from
				// getNetworkDeviceType. initializeDeviceListNode then fills that child's own
				// children with state, endpoint and type-specific values.
				TreeNode deviceList = new TreeNode(CommonControls.StringResourceManager.Instance.Devices);
                foreach (INetworkDevice d in telvotec.DeviceList)
                {
                    deviceList.Nodes.Add(getNetworkDeviceType(d));
                    initializeDeviceListNode(deviceList.Nodes[deviceList.Nodes.Count-1], d);
                }
				node.Nodes.Add(deviceList);
            }

            // initialize multicast group list
			if (ShowDeviceGroups)
			{
                // createDeviceGroupListTreeNode returns null without a Multicaster, or when the
                // device is not an ITelvotecDevice, and then no groups child is added.
                // updateConnectionDetailsNodes applies the same conditions when it works out where
                // connection details sit.
                TreeNode multicastGroupList = createDeviceGroupListTreeNode(telvotec as ITelvotecDevice);
                if (multicastGroupList != null)
                {
                    node.Nodes.Add(multicastGroupList);
                }
            }

            // initialize connection details
			if (ShowConnectionDetails)
            {
                // The result is null when the device is not an ITelvotecNetworkDevice. Otherwise
                // it is a details node whose children follow the TreeNodeConnectionDetailsIndex
                // order.
                TreeNode connectionDetails = createConnectionDetailsTreeNode(telvotec as ITelvotecNetworkDevice);
                if (connectionDetails != null)
                {
                    node.Nodes.Add(connectionDetails);
                }
            }

            // add node to parent tree
            parent.Nodes.Add(node);

            // DeviceManager is dereferenced here without a check; the shown caller,
            // initializeUnicastTreeNode, returns before reaching this point when it is null. The
            // check state is set only after the node has joined the tree.
            if (networkDevice.Equals(DeviceManager.SelectedDevice))
			{
				node.Checked = true;
			}
            else
            {
                node.Checked = false;
            }
        }
        /// <summary>
        /// Builds a node for one multicast end point, with the end point text as child 0 and the
        /// devices streaming from it as child 1. The node is checked when the end point is enabled.
        /// Nothing is added when parent is null or ShowDeviceGroups is off.
        /// </summary>
        protected virtual void CreateMulticastTreeNode(CommonLibrary.BaseTypes.MulticastEndPoint endPoint, TreeViewCheckBox parent)
		{
			string	mn = "::CreateMulticastTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (parent == null)
			{
				return;
			}

			if (!ShowDeviceGroups)
			{
				return;
			}

			TreeNodeCheckBox node = new TreeNodeCheckBox(endPoint.GroupName);

			// initialize end point
			node.Nodes.Add(endPoint.ToString());

			// add device list
			TreeNode deviceList = createGroupDeviceListTreeNode(endPoint);
			// createGroupDeviceListTreeNode always returns a node, possibly with no children, so
			// this second child is always present.
			node.Nodes.Add(deviceList);

            // add node to parent tree
            parent.Nodes.Add(node);

			node.Checked = endPoint.Enabled;
		}
		#endregion
		#region OnEvent Methods
        /// <summary>
        /// Runs the base handling first, which raises VisibleChanged and so re-evaluates the timer.
        /// Then, when the control is visible with a manager, it reruns HandleDeviceManagerChanged.
        /// The initialized flag is set only around that call, so a visibility change raised during
        /// it cannot start a nested rebuild, while every later show repeats it.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
		{
			string	mn = "::OnVisibleChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            base.OnVisibleChanged(e);

            if ((! initialized) && (Visible) && (DeviceManager != null))
            {
                initialized = true;
                HandleDeviceManagerChanged();
                initialized = false;
            }
        }
		#endregion
		#region Private Methods
        /// <summary>
        /// This is the layout for devices that are not telvotec: state, address, type, then an
        /// empty groups node and connection details. The timer refresh never updates these nodes.
        /// </summary>
        private void createDeviceTreeNode(INetworkDevice networkDevice, TreeViewCheckBox parent)
		{
			string	mn = "::createDeviceTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			// Returns without adding anything when parent is null.
			if (parent == null)
			{
				return;
			}
            // Uses the same lower-cased name-or-address key as CreateDeviceTreeNode, so selection
            // can find these nodes too.
            string	name = networkDevice.DeviceName;
			if (String.IsNullOrEmpty(name))
			{
                name = networkDevice.RemoteIpAddress;
			}
			name = name.ToLower();

			// create a tree nodes for the telvotec
			TreeNodeCheckBox node = new TreeNodeCheckBox(name);

			// initialize connection state
            node.Nodes.Add(CommonControls.StringResourceManager.Instance.GetConnectionStateString(networkDevice.ConnectionState));

            // initialize ip address
            node.Nodes.Add(networkDevice.RemoteIpAddress);

            // initialize device type
            node.Nodes.Add(getNetworkDeviceType(networkDevice));

            // initialize multicast group list
			if (ShowDeviceGroups)
			{
				TreeNode multicastList = new TreeNode(CommonControls.StringResourceManager.Instance.Groups);
				node.Nodes.Add(multicastList);
            }
            
			// initialize connection details
            if (ShowConnectionDetails)
            {
                // Only devices that also implement ITelvotecNetworkDevice get a connection details
                // child here.
                TreeNode connectionDetails = createConnectionDetailsTreeNode(networkDevice as ITelvotecNetworkDevice);
                if (connectionDetails != null)
                {
                    node.Nodes.Add(connectionDetails);
                }
            }

            // Here the check state is set before the node joins the parent, which is the reverse
            // of the telvotec path.
            if (networkDevice.Equals(DeviceManager.SelectedDevice))
			{
				node.Checked = true;
			}
            else
            {
                node.Checked = false;
            }
            // add node to parent tree
            parent.Nodes.Add(node);
        }
        /// <summary>
        /// Brings a telvotec device's groups node in line with its current stream sources. Any
        /// source without a matching group child, or any group child without a matching source,
        /// causes the whole groups node to be rebuilt by createDeviceGroupListTreeNode and put back
        /// at the same position. When both sides match, nothing is touched.
        /// </summary>
        private void updateDeviceGroupsNode(int deviceIndex)
		{
			string	mn = "::updateDeviceGroupsNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (! ShowDeviceGroups)
			{
				return;
			}

            if (deviceIndex < 0)
            {
                return;
            }

            // The device index is also used as the index of the top-level tree node, which relies
            // on the tree holding one node per device, in list order.
            ITelvotecDevice telvotec = DeviceManager.DeviceList[deviceIndex] as ITelvotecDevice;
            if (telvotec == null)
            {
				return;
			}

			TreeView treeView = TreeViewCheckBoxDeviceList;

            // The groups child sits at position 4, or at position 3 when ShowDeviceList is off and
            // there is no device list node before it.
            int groupsNodeIndex = (int)TreeNodeUnicastDeviceIndex.groupsIndex;
            if (! ShowDeviceList)
            {
                groupsNodeIndex--;
            }

            // Nothing is compared unless the groups node exists, the device reports stream sources
            // and a Multicaster is set. createDeviceGroupListTreeNode needs the Multicaster to
            // build anything.
            if ( (treeView.Nodes[deviceIndex].Nodes.Count > groupsNodeIndex) &&
                 (treeView.Nodes[deviceIndex].Nodes[groupsNodeIndex] != null) &&
                 (telvotec.StreamSources != null) &&
                 (Multicaster != null) )
            {
                foreach (string streamSource in telvotec.StreamSources)
                {
                    if (String.IsNullOrEmpty(streamSource) || (streamSource == "0.0.0.0:0"))
                    {
                        continue;
                    }
					string[]	 ipAddress = streamSource.Split(new Char[] {':'});
                    if ( (ipAddress == null) || (ipAddress.Length < 2) || (ipAddress[0] == "0.0.0.0") )
					{
						continue;
					}

					// Group children hold the end point string as their first child, as written by
					// createDeviceGroupListTreeNode. Both sides are lower-cased before comparing.
					string	name = streamSource.ToLower();
					bool found = false;
					foreach (TreeNode node in treeView.Nodes[deviceIndex].Nodes[groupsNodeIndex].Nodes)
					{
						string	nodeName = node.Nodes[0].Text.ToLower();
						if (nodeName == name)
						{
							found = true;
							break;
						}
					}
					if (! found)
					{
                        // The stale groups node is removed and a fresh list is added in its place.
                        // Insert puts it back at the same position among the children.
                        treeView.Nodes[deviceIndex].Nodes.RemoveAt(groupsNodeIndex);
						TreeNode multicastList = createDeviceGroupListTreeNode(telvotec);
						if (multicastList != null)
						{
                            treeView.Nodes[deviceIndex].Nodes.Insert(groupsNodeIndex, multicastList);
						}
						return;
					}
				}
				// now see if there are extra nodes
				foreach (TreeNode node in treeView.Nodes[deviceIndex].Nodes[groupsNodeIndex].Nodes)
				{
					string	nodeName = node.Nodes[0].Text.ToLower();

					bool	found = false;
                    foreach (string streamSource in telvotec.StreamSources)
					{
                        if (String.IsNullOrEmpty(streamSource) || (streamSource == "0.0.0.0:0"))
                        {
                            continue;
                        }
                        string	name = streamSource.ToLower();
						if (nodeName == name)
						{
							found = true;
							break;
						}
					}
					if (! found)
					{
                        treeView.Nodes[deviceIndex].Nodes.RemoveAt(groupsNodeIndex);
						TreeNode multicastList = createDeviceGroupListTreeNode(telvotec);
						if (multicastList != null)
						{
                            treeView.Nodes[deviceIndex].Nodes.Insert(groupsNodeIndex, multicastList);
						}
						return;
					}
                }
			}
		}
        /// <summary>
        /// Rewrites an existing connection details node in place, so its expanded state survives.
        /// The header and the four counter children get fresh text directly. The availability, ping
        /// and data usage children are refreshed by their own helpers.
        /// </summary>
        private void updateConnectionDetailsNodes(int deviceIndex, string propertyName)
		{
			string	mn = "::updateConnectionDetailsNodes";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (! ShowConnectionDetails)
            {
                return;
            }

			if (deviceIndex < 0)
			{
				return;
			}

            ITelvotecNetworkDevice telvotec = DeviceManager.DeviceList[deviceIndex] as ITelvotecNetworkDevice;
			if (telvotec == null)
			{
				return;
			}

            if ( (DeviceManager.DeviceCount <= deviceIndex) ||
                 (TreeViewCheckBoxDeviceList.Nodes.Count <= deviceIndex) )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": device index out of range");
                return;
            }

			// Works out where the details child sits. Start from 5, subtract one when no groups
			// child was built (groups off, no Multicaster, or not an ITelvotecDevice), and
			// subtract one more when the device list is off. Example: device list off and groups
			// on, for an ITelvotecDevice with a Multicaster, gives 4; both off gives 3.
			int	nodeIndex = (int)TreeNodeUnicastDeviceIndex.connectionDetails;
            if ((! ShowDeviceGroups) || (Multicaster == null) || (! (telvotec is ITelvotecDevice)))
            {
                nodeIndex--;
            }
            if (! ShowDeviceList)
            {
                nodeIndex--;
            }
            TreeNode connectionDetailsTreeNode = TreeViewCheckBoxDeviceList.Nodes[deviceIndex].Nodes[nodeIndex];
            // Availability is shown with up to six decimals and no trailing zeros, so 99.5 shows
            // as "99.5%" and 100 as "100%".
            setTreeNodeText(connectionDetailsTreeNode, CommonControls.StringResourceManager.GetString("StringConnectionDetails") + ": " + telvotec.ConnectionAvailability.ToString("0.######") + "%");
            setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.ConnectionIntervalIndex], CommonControls.StringResourceManager.GetString("StringConnectionInterval") + ": " + telvotec.ConnectionIntervalString);
            setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.ResponseTimeoutsIndex], CommonControls.StringResourceManager.GetString("StringResponseTimeouts") + ": " + telvotec.ResponseTimeouts.ToString());
            setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.DisconnectsIndex], CommonControls.StringResourceManager.GetString("StringDisconnects") + ": " + telvotec.Disconnects.ToString());
            setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.FailedConnectsIndex], CommonControls.StringResourceManager.GetString("StringFailedConnects") + ": " + telvotec.FailedConnects.ToString());
            // Each helper re-reads the device and repeats the index checks, so each can also run
            // on its own.
            updateAvailabilityNodes(deviceIndex, connectionDetailsTreeNode);
            updatePingNode(deviceIndex, connectionDetailsTreeNode);
            updateDataUsageNodes(deviceIndex, connectionDetailsTreeNode);
        }
        /// <summary>
        /// Builds fresh up-time and down-time nodes and copies their text, child by child, onto the
        /// existing nodes at positions 4 and 5. The fresh nodes are added to a temporary TreeView
        /// that is disposed when the using block ends; they serve only as a text source.
        /// </summary>
        private void updateAvailabilityNodes(int deviceIndex, TreeNode connectionDetailsTreeNode)
		{
			string	mn = "::updateAvailabilityNodes";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (! ShowConnectionDetails)
            {
                return;
            }

            if (deviceIndex < 0)
            {
                return;
            }

            ITelvotecNetworkDevice telvotec = DeviceManager.DeviceList[deviceIndex] as ITelvotecNetworkDevice;
            if (telvotec == null)
            {
                return;
            }

            if ((DeviceManager.DeviceCount <= deviceIndex) ||
                (TreeViewCheckBoxDeviceList.Nodes.Count <= deviceIndex))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": device index out of range");
                return;
            }

            using (TreeView treeView = new TreeView())
			{
				TreeNode availabilityTreeNode = createConnectionAvailabilityTreeNode(telvotec);
				if (availabilityTreeNode != null)
				{
					setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.UpTimeIndex], availabilityTreeNode);
					treeView.Nodes.Add(availabilityTreeNode);
				}

				TreeNode unavailabilityTreeNode = createConnectionUnavailabilityTreeNode(telvotec);
				if (unavailabilityTreeNode != null)
				{
					setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.DownTimeIndex], unavailabilityTreeNode);
					treeView.Nodes.Add(unavailabilityTreeNode);
				}
			}
        }
        /// <summary>
        /// Refreshes the ping child at position 9. The ping node has two shapes: "Ping: --" with no
        /// children, or the full statistics with eight children. When the child count changes, the
        /// node is replaced and keeps whether it was expanded; otherwise only its text is copied
        /// across.
        /// </summary>
        private void updatePingNode(int deviceIndex, TreeNode connectionDetailsTreeNode)
		{
			string	mn = "::updatePingNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            // No ping child exists while availability statistics are off. The count check covers
            // details nodes that were built without one.
            if (! ShowAvailabilityStatistics)
            {
                return;
            }

            if (connectionDetailsTreeNode.Nodes.Count <= (int)TreeNodeConnectionDetailsIndex.pingIndex)
            {
                return;
            }

            if (deviceIndex < 0)
            {
                return;
            }

            ITelvotecNetworkDevice telvotec = DeviceManager.DeviceList[deviceIndex] as ITelvotecNetworkDevice;
            if (telvotec == null)
            {
                return;
            }

            if ( (DeviceManager.DeviceCount <= deviceIndex) ||
                 (TreeViewCheckBoxDeviceList.Nodes.Count <= deviceIndex) )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": device index out of range");
                return;
            }

            // Only statistics that are a NetworkPinger are refreshed; otherwise the ping child
            // keeps its old text.
            NetworkPinger networkPinger = telvotec.NetworkPingStatistics as NetworkPinger;
            if (networkPinger == null)
            {
				return;
			}

			using (TreeView treeView = new TreeView())
			{
				TreeNode networkPingTreeNode = createPingTreeNode((NetworkPingStatistics)networkPinger);
				if (networkPingTreeNode == null)
				{
					return;
				}

				// Example: tracking was off when the tree was built ("Ping: --", 0 children) and
				// now has data (8 children). The counts differ, so the new node is inserted in
				// place of the old one instead of having its text copied.
				if (connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.pingIndex].Nodes.Count != networkPingTreeNode.Nodes.Count)
				{
					bool	expandPingNode = connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.pingIndex].IsExpanded;
					bool	expandDataUsageNode = true;
					int		dataUsageNodeIndex = 6;
					if (connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.pingIndex].Nodes.Count > 0)
					{
						expandDataUsageNode = connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.pingIndex].Nodes[dataUsageNodeIndex].IsExpanded;
                    }
                    // The replacement is expanded or collapsed to match the old ping node. Its
                    // children are new nodes.
                    if (expandPingNode)
                    {
                        networkPingTreeNode.Expand();
                    }
                    else
                    {
                        networkPingTreeNode.Collapse();
                    }

					// Removing and inserting at the same position keeps the ping child last, after
					// the data usage children.
					connectionDetailsTreeNode.Nodes.RemoveAt((int)TreeNodeConnectionDetailsIndex.pingIndex);
					connectionDetailsTreeNode.Nodes.Insert((int)TreeNodeConnectionDetailsIndex.pingIndex, networkPingTreeNode);
				}
				else
				{
					// The shape is the same, so the text copy walks both trees in step. The new
					// node goes into the temporary tree only so that it is disposed with it.
					setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.pingIndex], networkPingTreeNode);
					treeView.Nodes.Add(networkPingTreeNode);
				}
			}
        }
        /// <summary>
        /// Rewrites the total, control and stream data usage children at positions 6 to 8 from
        /// fresh nodes, in the same way as updateAvailabilityNodes.
        /// </summary>
        private void updateDataUsageNodes(int deviceIndex, TreeNode connectionDetailsTreeNode)
		{
			string	mn = "::updateDataUsageNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (! ShowConnectionDetails)
            {
                return;
            }

            if (deviceIndex < 0)
            {
                return;
            }

            ITelvotecNetworkDevice telvotec = DeviceManager.DeviceList[deviceIndex] as ITelvotecNetworkDevice;
            if (telvotec == null)
            {
                return;
            }

            if ( (DeviceManager.DeviceCount <= deviceIndex) ||
                    (TreeViewCheckBoxDeviceList.Nodes.Count <= deviceIndex) )
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": device index out of range");
                return;
            }

            using (TreeView treeView = new TreeView())
			{
				TreeNode totalDataTreeNode = createTotalDataUsageTreeNode(telvotec);
				if (totalDataTreeNode != null)
				{
					setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.totalDataUsageIndex], totalDataTreeNode);
					treeView.Nodes.Add(totalDataTreeNode);
				}

				TreeNode controlDataTreeNode = createControlDataUsageTreeNode(telvotec);
				if (controlDataTreeNode != null)
				{
					setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.controlDataUsageIndex], controlDataTreeNode);
					treeView.Nodes.Add(controlDataTreeNode);
				}

				TreeNode streamDataTreeNode = createStreamDataUsageTreeNode(telvotec);
				if (streamDataTreeNode != null)
				{
					setTreeNodeText(connectionDetailsTreeNode.Nodes[(int)TreeNodeConnectionDetailsIndex.streamDataUsageIndex], streamDataTreeNode);
					treeView.Nodes.Add(streamDataTreeNode);
				}
			}
        }
        /// <summary>
        /// Copies the text of node2 onto node1, then recurses over node1's children by position.
        /// node2 must have at least as many children at every level, which holds when both come
        /// from the same builder and have the same shape. node1's own node objects, and so their
        /// expanded state, are kept.
        /// </summary>
        private void setTreeNodeText(TreeNode node1, TreeNode node2)
		{
			string	mn = "::setTreeNodeText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn); 
			
            setTreeNodeText(node1, node2.Text);
			for (int i = 0; i < node1.Nodes.Count; i++)
			{
				setTreeNodeText(node1.Nodes[i], node2.Nodes[i]);
			}
        }
        private void setTreeNodeText(TreeNode node, string text)
		{
			string	mn = "::setTreeNodeText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            node.Text = text;
		}
		/// <summary>
		/// Rewrites the children of the device list entry at position index for device d, using the
		/// layout initializeDeviceListNode creates: state at 0, endpoint at 1, then type-specific
		/// values from 2 on. Every write is guarded by the child count, so an entry with fewer
		/// children is left partly unchanged.
		/// </summary>
		private void updateDeviceNode (TreeNode node, int index, INetworkDevice d)
		{
			string	mn = "::updateDeviceNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            string	text = CommonControls.StringResourceManager.Instance.GetConnectionStateString (d.ConnectionState);
			if (node.Nodes[index].Nodes.Count > 0)
			{
				setTreeNodeText(node.Nodes[index].Nodes[0], text);
			}

			text = d.RemoteEndPoint.ToString();
			if (node.Nodes[index].Nodes.Count > 1)
			{
				setTreeNodeText(node.Nodes[index].Nodes[1], text);
			}

			// Branches are tested in order and the first matching type wins, in the same order as
			// getNetworkDeviceType.
			if (d is IRouterDevice)
			{
				IRouterDevice	router = d as IRouterDevice;
                int index1 = 2;
                text = router.MacAddress;
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                text = router.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
			}
			else if (d is BarixStreamingDevice)
			{ 
				BarixStreamingDevice	audioStreamer = d as BarixStreamingDevice;
                int index1 = 2;
                text = audioStreamer.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                text = audioStreamer.AudioStreamState.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
                int index3 = index2 + 1;
                string	volumeString = String.Empty;
                if (audioStreamer.Mute)
                {
                    volumeString = "mute";
                }
                else
                {
                    volumeString = audioStreamer.VolumePercentage.ToString();
                }
                text = volumeString + "%";
                if (node.Nodes[index].Nodes.Count > index3)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index3], text);
                }
            }
			else if (d is PanTiltLibrary.Devices.IPanTiltDevice)
			{ 
                PanTiltLibrary.Devices.IPanTiltDevice panTilt = d as PanTiltLibrary.Devices.IPanTiltDevice;
                int index1 = 2;
                text = panTilt.MacAddress;
				if (String.IsNullOrEmpty (text)) text = CommonControls.StringResourceManager.Instance.MACAddress;
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                text = panTilt.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
			}
			else if (d is MassNotificationLibrary.Devices.TelvotecMassNotificationNetworkDevice)
            { 
				TelvotecMassNotificationNetworkDevice	controller = d as TelvotecMassNotificationNetworkDevice;
                int index1 = 2;
                text = controller.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                text = controller.Status.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
                int index3 = index2 + 1;
                string	volumeString = String.Empty;
                if (controller.Mute)
                {
                    volumeString = "mute";
                }
                else
                {
                    // "F" gives two decimals by default, so 75 shows as "75.00" in the current
                    // culture.
                    volumeString = controller.VolumePercentage.ToString("F");
                }
                text = volumeString;
                if (node.Nodes[index].Nodes.Count > index3)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index3], text);
                }
            }
			else if (d is AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice)
			{ 
                AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice amplifier = d as AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice;
                int index1 = 2;
                text = amplifier.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                string volumeString = String.Empty;
                if (amplifier.Mute)
                {
                    volumeString = "mute";
                }
                else
                {
                    volumeString = amplifier.VolumePercentage.ToString();
                }
                text = volumeString + "%";
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
            }
			else if (d is CameraControllerLibrary.Devices.ViscaCameraNetworkDevice)
			{ 
                CameraControllerLibrary.Devices.ViscaCameraNetworkDevice camera = d as CameraControllerLibrary.Devices.ViscaCameraNetworkDevice;
                int index1 = 2;
                text = camera.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
            }
			else if (d is IoDeviceLibrary.Devices.LantronixTelnetDevice)
			{ 
                IoDeviceLibrary.Devices.LantronixTelnetDevice portServer = d as IoDeviceLibrary.Devices.LantronixTelnetDevice;
                int index1 = 2;
                text = portServer.MacAddress;
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                text = portServer.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
			}
			else if (d is SpotlightLibrary.Devices.PriletraSystemsNetworkDevice)
            { 
				PriletraSystemsNetworkDevice	laser = d as PriletraSystemsNetworkDevice;
                int index1 = 2;
                text = laser.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
            }
			else if (d is SpotlightLibrary.Devices.TelvotecLaserNetworkDevice)
			{ 
                SpotlightLibrary.Devices.TelvotecLaserNetworkDevice laser = d as SpotlightLibrary.Devices.TelvotecLaserNetworkDevice;
                int index1 = 2;
                text = laser.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
			}
			else if (d is SpotlightLibrary.Devices.MaxaBeamNetworkDevice)
			{ 
                SpotlightLibrary.Devices.MaxaBeamNetworkDevice laser = d as SpotlightLibrary.Devices.MaxaBeamNetworkDevice;
                int index1 = 2;
                text = laser.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
			}
			else if (d is VideoStreamerLibrary.Devices.VideoStreamerDevice)
			{ 
                VideoStreamerLibrary.Devices.VideoStreamerDevice video = d as VideoStreamerLibrary.Devices.VideoStreamerDevice;
                int index1 = 2;
                text = video.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
			}
			else if (d is IoDeviceLibrary.Devices.IBarionetIoNetworkDevice)
            { 
                IoDeviceLibrary.Devices.IBarionetIoNetworkDevice io = d as IoDeviceLibrary.Devices.IBarionetIoNetworkDevice;
                int index1 = 2;
                text = io.MacAddress;
                if (node.Nodes[index].Nodes.Count > index1)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index1], text);
                }
                int index2 = index1 + 1;
                text = io.NetworkProtocol.ToString().Replace('_', ' ');
                if (node.Nodes[index].Nodes.Count > index2)
                {
                    setTreeNodeText(node.Nodes[index].Nodes[index2], text);
                }
			}
			else
			{
				// Unknown device types are only traced; the state and endpoint written above are
				// still refreshed.
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn);
			}
        }
		/// <summary>
		/// Maps a device to the label used as the text of its device list entry. The chain is
		/// ordered and the first match wins; an unmatched device yields an empty string. The tick
		/// compares this label with the entry text to choose between updateDeviceNode and a full
		/// reinitialization of that entry.
		/// </summary>
		private string getNetworkDeviceType(INetworkDevice d)
		{
			string	mn = "::getNetworkDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			string	type = String.Empty;
            if (d is IRouterDevice)
			{
				type = "Router";
			}
			else if (d is BarixStreamingDevice)
			{
				type = "Audio Streamer";
			}
			else if (d is PanTiltLibrary.Devices.IPanTiltDevice)
			{
				type = "Pan-Tilt Controller";
			}
			else if (d is MassNotificationLibrary.Devices.TelvotecMassNotificationDevice)
			{
				type = "Mass Notifier";
			}
			else if (d is AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice)
			{
				type = "Audio Amplifier";
			}
			else if (d is CameraControllerLibrary.Devices.ViscaCameraNetworkDevice)
			{
				type = "Camera Controller";
			}
			else if (d is IoDeviceLibrary.Devices.LantronixTelnetDevice)
			{
				type = "Serial Port Server";
			}
			else if (d is SpotlightLibrary.Devices.PriletraSystemsNetworkDevice)
			{
				type = "Priletra Laser";
			}
			else if (d is SpotlightLibrary.Devices.TelvotecLaserNetworkDevice)
			{
				type = "Laser";
			}
			else if (d is SpotlightLibrary.Devices.MaxaBeamNetworkDevice)
			{
				type = "Maxa Beam";
			}
			else if (d is VideoStreamerLibrary.Devices.VideoStreamerDevice)
			{
				type = "Video Streamer";
			}
			else if (d is IoDeviceLibrary.Devices.IBarionetIoDevice)
			{
                if (d is IoDeviceLibrary.Devices.BarionetIoDevice)
                {
                    type = "Barionet";
                }
                else if (d is IoDeviceLibrary.Devices.WebRelayNetworkDevice)
                {
                    type = "WebRelay";
                }
                else
                {
                    type = "I/O device";
                }
			}
			else
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn);
            }
			return type;
		}
		/// <summary>
		/// Replaces the children of a device list entry with state, endpoint and, for known types,
		/// values in the positions updateDeviceNode later rewrites. Because it clears first, it can
		/// also run on an existing entry, as the timer refresh does when an entry's type label
		/// changes.
		/// </summary>
		private void initializeDeviceListNode(TreeNode node, INetworkDevice d)
		{
			string	mn = "::initializeDeviceListNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			// get ready to set node strings
			node.Nodes.Clear();

			// initialize connection state
			node.Nodes.Add (CommonControls.StringResourceManager.Instance.GetConnectionStateString (d.ConnectionState));

			// initialize ip address
			node.Nodes.Add(d.RemoteEndPoint.ToString());

			if (d is IRouterDevice)
            {
                IRouterDevice router = d as IRouterDevice;
                node.Nodes.Add(router.MacAddress);
                node.Nodes.Add(router.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is BarixStreamingDevice)
            {
                BarixStreamingDevice audioStreamer = d as BarixStreamingDevice;
                node.Nodes.Add(audioStreamer.NetworkProtocol.ToString().Replace('_', ' '));
                string  streamingState = "Stopped";
                if (audioStreamer != null)
                {
                    streamingState = audioStreamer.AudioStreamState.ToString().Replace('_', ' ');
                }
                node.Nodes.Add(streamingState);
                string volumeString = String.Empty;
                if (audioStreamer.Mute)
                {
                    volumeString = "mute";
                }
                else
                {
                    volumeString = audioStreamer.VolumePercentage.ToString();
                }
                node.Nodes.Add(volumeString);
            }
            else if (d is PanTiltLibrary.Devices.IPanTiltDevice)
            {
                PanTiltLibrary.Devices.IPanTiltDevice panTilt = d as PanTiltLibrary.Devices.IPanTiltDevice;
                node.Nodes.Add(panTilt.MacAddress);
                node.Nodes.Add(panTilt.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is MassNotificationLibrary.Devices.TelvotecMassNotificationNetworkDevice)
            {
                TelvotecMassNotificationNetworkDevice controller = d as TelvotecMassNotificationNetworkDevice;
                node.Nodes.Add(controller.NetworkProtocol.ToString().Replace('_', ' '));
                string statusString = String.Empty;
                if (controller != null)
                {
                    statusString = controller.Status.ToString().Replace('_', ' ');
                }
                node.Nodes.Add(statusString);
                string volumeString = String.Empty;
                if (controller.Mute)
                {
                    volumeString = "mute";
                }
                else
                {
                    volumeString = controller.VolumePercentage.ToString();
                }
                node.Nodes.Add(volumeString);
            }
            else if (d is AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice)
			{
                AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice amplifier = d as AudioAmplifierLibrary.Devices.AudioAmplifierNetworkDevice;
                node.Nodes.Add(amplifier.NetworkProtocol.ToString().Replace('_', ' '));
                // Amplifier entries get protocol at position 2 and volume at position 3, the
                // positions updateDeviceNode rewrites for them.
                node.Nodes.Add(amplifier.VolumePercentage.ToString());
            }
            else if (d is CameraControllerLibrary.Devices.ViscaCameraNetworkDevice)
            {
                CameraControllerLibrary.Devices.ViscaCameraNetworkDevice camera = d as CameraControllerLibrary.Devices.ViscaCameraNetworkDevice;
                node.Nodes.Add(camera.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is IoDeviceLibrary.Devices.LantronixTelnetDevice)
            {
                IoDeviceLibrary.Devices.LantronixTelnetDevice portServer = d as IoDeviceLibrary.Devices.LantronixTelnetDevice;
                node.Nodes.Add(portServer.MacAddress);
                node.Nodes.Add(portServer.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is SpotlightLibrary.Devices.PriletraSystemsNetworkDevice)
            {
                SpotlightLibrary.Devices.PriletraSystemsNetworkDevice laser = d as SpotlightLibrary.Devices.PriletraSystemsNetworkDevice;
                node.Nodes.Add(laser.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is SpotlightLibrary.Devices.TelvotecLaserNetworkDevice)
            {
                SpotlightLibrary.Devices.TelvotecLaserNetworkDevice laser = d as SpotlightLibrary.Devices.TelvotecLaserNetworkDevice;
                node.Nodes.Add(laser.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is SpotlightLibrary.Devices.MaxaBeamNetworkDevice)
            {
                SpotlightLibrary.Devices.MaxaBeamNetworkDevice laser = d as SpotlightLibrary.Devices.MaxaBeamNetworkDevice;
                node.Nodes.Add(laser.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else if (d is VideoStreamerLibrary.Devices.VideoStreamerDevice)
            {
                VideoStreamerLibrary.Devices.VideoStreamerDevice video = d as VideoStreamerLibrary.Devices.VideoStreamerDevice;
                node.Nodes.Add(video.NetworkProtocol.ToString().Replace('_', ' '));
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn);
            }
        }
		/// <summary>
		/// Builds a groups node listing the end points this device streams from: one child per end
		/// point, named by its group, whose first child is the end point string. Returns null
		/// without a Multicaster or device, and a node with no children when no source matches.
		/// </summary>
		private TreeNode createDeviceGroupListTreeNode(ITelvotecDevice telvotec)
			{
				string	mn = "::createDeviceGroupListTreeNode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if ( (Multicaster == null) || (telvotec == null) )
			{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Multicaster == null || telvotec == null");
					return null;
				}

			TreeNode multicastList = new TreeNode(CommonControls.StringResourceManager.Instance.Groups);
			System.Collections.ObjectModel.ReadOnlyCollection<string>	streamSources = telvotec.StreamSources;
			// A missing source list is treated as empty, so the loops below need no null checks.
			if (streamSources == null)
			{
				streamSources = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new System.Collections.Generic.List<string>());
            }

			System.Collections.Generic.List<CommonLibrary.BaseTypes.MulticastEndPoint>	endPointList = new System.Collections.Generic.List<CommonLibrary.BaseTypes.MulticastEndPoint>();

            // && binds tighter than ||. A broadcast entry is therefore added either when the
            // Multicaster uses the limited broadcast address and the device has no router, or when
            // the device already streams from the Multicaster's endpoint.
            if ( (Multicaster.RemoteIpAddress == "255.255.255.255") && (! telvotec.HasRouter) ||
                 (streamSources.Contains(Multicaster.RemoteEndPoint.ToString())) )
			{
				endPointList.Add(new CommonLibrary.BaseTypes.MulticastEndPoint(false, "Broadcast", Multicaster.RemoteIpAddress, Multicaster.RemotePort));
			}
            // Configured end points follow the broadcast entry, so the children appear in this
            // order, not in stream source order.
            foreach (CommonLibrary.BaseTypes.MulticastEndPoint endPoint in Multicaster.MulticastEndPoints)
			{
				endPointList.Add(endPoint);
			}

			foreach (CommonLibrary.BaseTypes.MulticastEndPoint endPoint in endPointList)
			{
				foreach (string streamSource in streamSources)
				{
					// The comparison is exact and case-sensitive. The break keeps each end point
					// to at most one child.
					if (streamSource == endPoint.ToString())
					{
						TreeNode multicastNode = new TreeNode(endPoint.GroupName);
						multicastNode.Nodes.Add(endPoint.ToString());
						multicastList.Nodes.Add(multicastNode);
						break;
					}
				}
			}

			return multicastList;
        }
		/// <summary>
		/// This lists the devices whose stream sources include endPoint. Only telvotec devices and
		/// audio streamers expose stream sources; all others are skipped.
		/// </summary>
		private TreeNode createGroupDeviceListTreeNode(CommonLibrary.BaseTypes.MulticastEndPoint endPoint)
		{
			string	mn = "::createGroupDeviceListTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            TreeNode streamSourceDeviceList = new TreeNode(CommonControls.StringResourceManager.Instance.Devices);
            foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
            {
                System.Collections.ObjectModel.ReadOnlyCollection<string> streamSources = null;
                if (d is ITelvotecDevice)
                {
                    streamSources = ((ITelvotecDevice)d).StreamSources;
                }
                else if (d is BarixStreamingDevice)
                {
                    streamSources = ((BarixStreamingDevice)d).StreamSources;
				}
				if (streamSources == null)
				{
					continue;
				}

				foreach (string streamSource in streamSources)
				{
					if (streamSource == endPoint.ToString())
					{
						// The device name falls back to the IP address without lower-casing. The
						// break adds each device at most once for this end point.
						string networkDeviceName = d.DeviceName;
						if (string.IsNullOrEmpty(networkDeviceName))
						{
							networkDeviceName = ((INetworkDevice)d).RemoteIpAddress;
						}

						streamSourceDeviceList.Nodes.Add (new TreeNode(networkDeviceName));

						break;
					}
				}
			}

			return streamSourceDeviceList;
		}
		/// <summary>
		/// Builds the connection details node: a header with the availability percentage, then
		/// children in the TreeNodeConnectionDetailsIndex order. The helpers return null only for a
		/// null device or null statistics. A missing child would shift every later position that
		/// the update helpers rely on.
		/// </summary>
		private TreeNode createConnectionDetailsTreeNode(ITelvotecNetworkDevice telvotec)
		{
			string	mn = "::createConnectionDetailsTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Multicaster == null || telvotec == null");
                return null;
			}

			TreeNode connectionDetails = new TreeNode(CommonControls.StringResourceManager.GetString("StringConnectionDetails") + ": " + telvotec.ConnectionAvailability.ToString("0.######") + "%");

			connectionDetails.Nodes.Add (new TreeNode(CommonControls.StringResourceManager.GetString("StringResponseTimeouts") + ": " + telvotec.ResponseTimeouts.ToString()));
			connectionDetails.Nodes.Add (new TreeNode(CommonControls.StringResourceManager.GetString("StringDisconnects") + ": " + telvotec.Disconnects.ToString()));
            connectionDetails.Nodes.Add(new TreeNode(CommonControls.StringResourceManager.GetString("StringFailedConnects") + ": " + telvotec.FailedConnects.ToString()));
            connectionDetails.Nodes.Add(new TreeNode(CommonControls.StringResourceManager.GetString("StringConnectionInterval") + ": " + telvotec.ConnectionIntervalString));

			TreeNode availabilityTreeNode = createConnectionAvailabilityTreeNode(telvotec);
			if (availabilityTreeNode != null)
			{
				connectionDetails.Nodes.Add(availabilityTreeNode);
			}

			TreeNode unavailabilityTreeNode = createConnectionUnavailabilityTreeNode(telvotec);
			if (unavailabilityTreeNode != null)
			{
				connectionDetails.Nodes.Add(unavailabilityTreeNode);
			}

			TreeNode	totalDataTreeNode = createTotalDataUsageTreeNode(telvotec);
			if (totalDataTreeNode != null)
			{
				connectionDetails.Nodes.Add(totalDataTreeNode);
			}

			TreeNode controlDataTreeNode = createControlDataUsageTreeNode(telvotec);
			if (controlDataTreeNode != null)
			{
				connectionDetails.Nodes.Add(controlDataTreeNode);
			}

			TreeNode streamDataTreeNode = createStreamDataUsageTreeNode(telvotec);
			if (streamDataTreeNode != null)
			{
				connectionDetails.Nodes.Add(streamDataTreeNode);
			}

			// The ping child is built last, so when present it is at pingIndex.
			if (ShowAvailabilityStatistics)
			{
				TreeNode pingTreeNode = createPingTreeNode(telvotec);
				if (pingTreeNode != null)
				{
					connectionDetails.Nodes.Add(pingTreeNode);
				}
			}

			return connectionDetails;
		}
		/// <summary>
		/// Builds the down-time summary from UnavailabilityStatistics, with five children in a
		/// fixed order. Only the first child's label switches between current and last interval
		/// depending on IsRunning, so the shape stays the same for text copying.
		/// </summary>
		private TreeNode createConnectionUnavailabilityTreeNode(ITelvotecNetworkDevice telvotec)
		{
			string	mn = "::createConnectionUnavailabilityTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": pinger == null");
                return null;
			}

            TreeNode unavailableTreeNode = new TreeNode("Down time: " + telvotec.UnavailabilityStatistics.TimeString);
            if (telvotec.UnavailabilityStatistics.IsRunning)
			{
                unavailableTreeNode.Nodes.Add(new TreeNode("Current Interval: " + telvotec.UnavailabilityStatistics.IntervalTimeString));
			}
            else
            {
                unavailableTreeNode.Nodes.Add(new TreeNode("Last Interval: " + telvotec.UnavailabilityStatistics.IntervalTimeString));
            }
            unavailableTreeNode.Nodes.Add(new TreeNode("Avg: " + telvotec.UnavailabilityStatistics.AverageIntervalTimeString));
            unavailableTreeNode.Nodes.Add(new TreeNode("Min: " + telvotec.UnavailabilityStatistics.MinIntervalTimeString));
            unavailableTreeNode.Nodes.Add(new TreeNode("Max: " + telvotec.UnavailabilityStatistics.MaxIntervalTimeString));
            unavailableTreeNode.Nodes.Add(new TreeNode("Count: " + telvotec.UnavailabilityStatistics.Count.ToString()));

			return unavailableTreeNode;
		}
		/// <summary>
		/// Builds the up-time counterpart of the down-time node, with the same five-child shape,
		/// from AvailabilityStatistics.
		/// </summary>
		private TreeNode createConnectionAvailabilityTreeNode(ITelvotecNetworkDevice telvotec)
		{
			string	mn = "::createConnectionAvailabilityTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": pinger == null");
                return null;
			}

			TreeNode availableTreeNode = new TreeNode("Up time: " + telvotec.AvailabilityStatistics.TimeString);
			if (telvotec.AvailabilityStatistics.IsRunning)
			{
				availableTreeNode.Nodes.Add(new TreeNode("Current Interval: " + telvotec.AvailabilityStatistics.IntervalTimeString));
            }
            else
            {
                availableTreeNode.Nodes.Add(new TreeNode("Last Interval: " + telvotec.AvailabilityStatistics.IntervalTimeString));
            }
            availableTreeNode.Nodes.Add(new TreeNode("Avg: " + telvotec.AvailabilityStatistics.AverageIntervalTimeString));
            availableTreeNode.Nodes.Add(new TreeNode("Min: " + telvotec.AvailabilityStatistics.MinIntervalTimeString));
            availableTreeNode.Nodes.Add(new TreeNode("Max: " + telvotec.AvailabilityStatistics.MaxIntervalTimeString));
            availableTreeNode.Nodes.Add(new TreeNode("Count: " + telvotec.AvailabilityStatistics.Count.ToString()));

			return availableTreeNode;
		}
		/// <summary>
		/// Takes the device's ping statistics and defers to the overload. A device whose statistics
		/// are not NetworkPingStatistics gets null, and then createConnectionDetailsTreeNode adds
		/// no ping child.
		/// </summary>
		private TreeNode createPingTreeNode(ITelvotecNetworkDevice telvotec)
		{
			string	mn = "::createPingTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (telvotec == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": Multicaster == null || telvotec == null");
                return null;
            }

            return createPingTreeNode (telvotec.NetworkPingStatistics as NetworkPingStatistics);
		}
		/// <summary>
		/// Builds the ping summary. It returns the bare "Ping: --" node when availability tracking
		/// is switched off in DataManager or when there has been at most one ping; a Count of 1
		/// still shows "--". Otherwise the node has eight children: duration, succeeded, failed,
		/// last status, latency with avg/min/max, up time, down time and total data usage.
		/// </summary>
		private TreeNode createPingTreeNode(NetworkPingStatistics pinger)
		{
			string	mn = "::createPingTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (pinger == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": pinger == null");
                return null;
			}

			TreeNode networkPing = null;
			if (! DataManager.Instance.SettingAvailabilityTrackingEnabled)
			{
				networkPing = new TreeNode("Ping: --");
				return networkPing;
			}
            if (pinger.Count <= 1)
			{
				networkPing = new TreeNode("Ping: --");
				return networkPing;
			}
            networkPing = new TreeNode("Ping: " + pinger.TotalAvailability.ToString("0.######") + "%");
            networkPing.Nodes.Add(new TreeNode("Duration: " + pinger.TimeString));
            networkPing.Nodes.Add(new TreeNode("Succeeded: " + pinger.PingsSucceeded.ToString()));
            networkPing.Nodes.Add(new TreeNode("Failed: " + pinger.PingsFailed.ToString()));
            networkPing.Nodes.Add(new TreeNode("Last status: " + pinger.LastStatus.ToString()));

			TreeNode roundTrip = new TreeNode("Latency: " + pinger.RoundtripTime.ToString() + " msec");
            roundTrip.Nodes.Add(new TreeNode("Avg: " + pinger.AverageRoundtripTime.ToString() + " msec"));
            roundTrip.Nodes.Add(new TreeNode("Min: " + pinger.MinRoundtripTime.ToString() + " msec"));
            roundTrip.Nodes.Add(new TreeNode("Max: " + pinger.MaxRoundtripTime.ToString() + " msec"));
            networkPing.Nodes.Add(roundTrip);

			// The ping up-time and down-time children mirror the connection-level ones but read
			// the pinger's own statistics.
			TreeNode availableNode = new TreeNode("Up time: " + pinger.AvailabilityStatistics.TimeString);
			if (pinger.AvailabilityStatistics.IsRunning)
			{
				availableNode.Nodes.Add(new TreeNode("Current Interval: " + pinger.AvailabilityStatistics.IntervalTimeString));
            }
            else
            {
                availableNode.Nodes.Add(new TreeNode("Last Interval: " + pinger.AvailabilityStatistics.IntervalTimeString));
            }
            availableNode.Nodes.Add(new TreeNode("Avg: " + pinger.AvailabilityStatistics.AverageIntervalTimeString));
            availableNode.Nodes.Add(new TreeNode("Min: " + pinger.AvailabilityStatistics.MinIntervalTimeString));
            availableNode.Nodes.Add(new TreeNode("Max: " + pinger.AvailabilityStatistics.MaxIntervalTimeString));
            availableNode.Nodes.Add(new TreeNode("Count: " + pinger.AvailabilityStatistics.Count.ToString()));
            networkPing.Nodes.Add(availableNode);

			TreeNode unavailableNode = new TreeNode("Down time: " + pinger.UnavailabilityStatistics.TimeString);
            if (pinger.UnavailabilityStatistics.IsRunning)
			{
                unavailableNode.Nodes.Add(new TreeNode("Current Interval: " + pinger.UnavailabilityStatistics.IntervalTimeString));
			}
            else
            {
                unavailableNode.Nodes.Add(new TreeNode("Last Interval: " + pinger.UnavailabilityStatistics.IntervalTimeString));
            }
            unavailableNode.Nodes.Add(new TreeNode("Avg: " + pinger.UnavailabilityStatistics.AverageIntervalTimeString));
            unavailableNode.Nodes.Add(new TreeNode("Min: " + pinger.UnavailabilityStatistics.MinIntervalTimeString));
            unavailableNode.Nodes.Add(new TreeNode("Max: " + pinger.UnavailabilityStatistics.MaxIntervalTimeString));
            unavailableNode.Nodes.Add(new TreeNode("Count: " + pinger.UnavailabilityStatistics.Count.ToString()));
            networkPing.Nodes.Add(unavailableNode);

			// The last child is the ping traffic total. The shared data usage builder accepts the
			// pinger because NetworkPingStatistics converts to IVpnTranscieverStatistics.
			TreeNode	overallNode = createDataUsageTreeNode (pinger, "Total");
			networkPing.Nodes.Add (overallNode);

			return networkPing;
		}
        /// <summary>
        /// Builds a data usage summary with eight children in a fixed order: packets, two averages,
        /// time, VPN bytes, data bytes, transmit and receive, each with fixed sub-children. "N0"
        /// adds group separators without decimals (1234567 as "1,234,567"), and "N" keeps two
        /// decimals (12.5 as "12.50"), both in the current culture. Returns null when stats is
        /// null.
        /// </summary>
        private TreeNode createDataUsageTreeNode(IVpnTranscieverStatistics stats, string name)
        {
			string	mn = "::createDataUsageTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (stats == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": stats == null");
                return null;
			}

            TreeNode	overallNode = new TreeNode (name + " bytes: " + stats.TotalProtocolBytes.ToString("N0"));
            overallNode.Nodes.Add (new TreeNode ("Packets: " + stats.TotalPackets.ToString("N0")));
            overallNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.AverageProtocolBytesPerSecond.ToString("N")));
			overallNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.AverageProtocolBytesPerDay.ToString("N")));
			overallNode.Nodes.Add (new TreeNode ("Time: " + stats.TimeString));

			TreeNode	vpnNode = new TreeNode ("VPN bytes: " + stats.TotalVpnBytes.ToString("N0"));
			vpnNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.AverageVpnBytesPerSecond.ToString("N")));
			vpnNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.AverageVpnBytesPerDay.ToString("N")));
			overallNode.Nodes.Add (vpnNode);

			TreeNode	dataNode = new TreeNode ("Data bytes: " + stats.TotalBytes.ToString("N0"));
			dataNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.AverageBytesPerSecond.ToString("N"))); 
			dataNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.AverageBytesPerDay.ToString("N")));
			overallNode.Nodes.Add (dataNode);

            // next create TX node
			TreeNode	txNode = new TreeNode ("Transmit: " + stats.TxProtocolData.TotalBytes.ToString("N0"));
			txNode.Nodes.Add (new TreeNode ("Packets: " + stats.TxProtocolData.TotalPackets.ToString("N0")));
			txNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.TxProtocolData.AverageBytesPerSecond.ToString("N")));
			txNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.TxProtocolData.AverageBytesPerDay.ToString("N")));

			TreeNode	txDataNode = new TreeNode ("Data bytes: " + stats.TxData.TotalBytes.ToString("N0"));
            txDataNode.Nodes.Add (new TreeNode ("Packets: " + stats.TxData.TotalPackets.ToString("N0")));
            txDataNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.TxData.AverageBytesPerSecond.ToString("N")));
            txDataNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.TxData.AverageBytesPerDay.ToString("N")));
			txNode.Nodes.Add (txDataNode);

            overallNode.Nodes.Add (txNode);

            // next create RX node
			TreeNode	rxNode = new TreeNode ("Receive: " + stats.RxProtocolData.TotalBytes.ToString("N0"));
			rxNode.Nodes.Add (new TreeNode ("Packets: " + stats.RxProtocolData.TotalPackets.ToString("N0")));
			rxNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.RxProtocolData.AverageBytesPerSecond.ToString("N")));
			rxNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.RxProtocolData.AverageBytesPerDay.ToString("N")));

			TreeNode	rxDataNode = new TreeNode ("Data bytes: " + stats.RxData.TotalBytes.ToString("N0"));
            rxDataNode.Nodes.Add (new TreeNode ("Packets: " + stats.RxData.TotalPackets.ToString("N0")));
            rxDataNode.Nodes.Add (new TreeNode ("Avg bytes/sec: " + stats.RxData.AverageBytesPerSecond.ToString("N")));
            rxDataNode.Nodes.Add (new TreeNode ("Avg bytes/day: " + stats.RxData.AverageBytesPerDay.ToString("N")));
			rxNode.Nodes.Add (rxDataNode);
            
			overallNode.Nodes.Add (rxNode);

			return overallNode;
        }
		/// <summary>
		/// Total, control and stream figures all go through createDataUsageTreeNode. The three
		/// children therefore share one shape and differ only in the label prefix and the
		/// statistics read.
		/// </summary>
		private TreeNode createTotalDataUsageTreeNode(ITelvotecNetworkDevice telvotec)
        {
			string	mn = "::createTotalDataUsageTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": telvotec == null");
                return null;
			}

			return createDataUsageTreeNode (telvotec.DataStats, "Total");
		}
		private TreeNode createControlDataUsageTreeNode(ITelvotecNetworkDevice telvotec)
		{
			string	mn = "::createControlDataUsageTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": telvotec == null");
                return null;
			}

			return createDataUsageTreeNode (telvotec.ControlDataStats, "Total control");
		}
		private TreeNode createStreamDataUsageTreeNode(ITelvotecNetworkDevice telvotec)
		{
			string	mn = "::createStreamDataUsageTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (telvotec == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": telvotec == null");
                return null;
			}

			return createDataUsageTreeNode (telvotec.StreamDataStats, "Total stream");
		}
		/// <summary>
		/// Turns a click on a top-level node into a selection by setting
		/// DeviceManager.SelectedDeviceIndex. Child nodes are plain TreeNodes, so the cast in the
		/// click handler gives null and this method returns after a warning.
		/// </summary>
		private void selectNode(TreeNodeCheckBox node)
		{
			string	mn = "::selectNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (node == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": node == null");
                return;
			}

			// Matches devices by the same lower-cased name key. With duplicate names it stops at
			// the device whose list position equals the node's position in the tree; otherwise the
			// last match is kept.
			int index = -1;
			foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
			{
                INetworkDevice networkDevice = d as INetworkDevice;
                if (networkDevice == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": networkDevice == null");
                    continue;
                }

                string	name = networkDevice.DeviceName;
				if (String.IsNullOrEmpty(name))
				{
                    name = networkDevice.RemoteIpAddress;
				}
				name = name.ToLower();

				if (node.Text.ToLower() == name)
				{
					int	tmp = TreeViewCheckBoxDeviceList.Nodes.IndexOf(node);
					index = DeviceManager.DeviceList.IndexOf(d);
					if (tmp == index)
					{
						break;
					}
				}
            }
			if (index < 0)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": index < 0");
                return;
			}
            DeviceManager.SelectedDeviceIndex = index;
		}
        /// <summary>
        /// Clears the tree and builds one node per network device, in list order; entries that are
        /// not INetworkDevice get no node. Each top-level node is then expanded so its children are
        /// visible. Expansions made in code while no mouse press is pending do not set
        /// collapseExpand.
        /// </summary>
        private void initializeUnicastTreeNode()
		{
			string	mn = "::initializeUnicastTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            TreeViewCheckBoxDeviceList.Nodes.Clear();

			if (DeviceManager == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": DeviceManager == null");
                return;
			}

            foreach (ICommunicationsDevice d in DeviceManager.DeviceList)
			{
                INetworkDevice networkDevice = d as INetworkDevice;
                if (networkDevice == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": networkDevice == null");
					continue;
                }

                CreateDeviceTreeNode(networkDevice, TreeViewCheckBoxDeviceList);
            }

            foreach (TreeNode node in TreeViewCheckBoxDeviceList.Nodes)
            {
                node.Expand();
            }
        }
        /// <summary>
        /// Reconciles the top-level nodes with the device list instead of always rebuilding. Nodes
        /// past the device count, or not equal to the device at their position, are removed. If the
        /// counts then differ, or any position still disagrees, initializeUnicastTreeNode rebuilds
        /// the whole tree.
        /// </summary>
        private void updateUnicastTreeNode()
		{
			string	mn = "::updateUnicastTreeNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if ( (DeviceManager == null) || (DeviceManager.DeviceCount <= 0) )
			{
                TreeViewCheckBoxDeviceList.Nodes.Clear();
			}
            else
            {
                // Walks backwards so that RemoveAt does not shift positions still to be visited.
                // Example with three nodes and two devices: position 2 is removed first, then
                // positions 1 and 0 are compared.
                for (int i = TreeViewCheckBoxDeviceList.Nodes.Count - 1; i >= 0; i--)
                {
                    TreeNodeCheckBox node = TreeViewCheckBoxDeviceList.Nodes[i] as TreeNodeCheckBox;

                    if ((i >= DeviceManager.DeviceCount) || (! node.Equals(DeviceManager.DeviceList[i] as INetworkDevice)))
                    {
                        TreeViewCheckBoxDeviceList.Nodes.RemoveAt(i);
                    }
                }
                // After the removals, the counts differ whenever a device was added or a node was
                // removed, and in either case the whole tree is rebuilt.
                if (DeviceManager.DeviceCount != TreeViewCheckBoxDeviceList.Nodes.Count)
                {
                    initializeUnicastTreeNode();
                }
                else
                {
                    // The counts match, so every position gets a final check, and the first
                    // disagreement triggers a rebuild.
                    for (int i = 0; i < DeviceManager.DeviceCount; i++)
                    {
                        if (i >= TreeViewCheckBoxDeviceList.Nodes.Count)
                        {
                            initializeUnicastTreeNode();
                            return;
                        }

                        TreeNodeCheckBox node = TreeViewCheckBoxDeviceList.Nodes[i] as TreeNodeCheckBox;
                        if (! node.Equals(DeviceManager.DeviceList[i] as INetworkDevice))
                        {
                            initializeUnicastTreeNode();
                            return;
                        }
                    }
                }
            }
        }
		#endregion
		#region Event Handling Methods
		/// <summary>
		/// A click ends the press that mouseDown tracked. When that press expanded or collapsed a
		/// node, the flag is consumed and no selection follows, so clicking a node's expander does
		/// not change the selected device.
		/// </summary>
		private void treeViewList_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			string	mn = "::treeViewList_NodeMouseClick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			mouseDown = false;
			if ( (DeviceManager == null) || (collapseExpand) )
			{
				collapseExpand = false;
				return;
			}

			selectNode(e.Node as TreeNodeCheckBox);
		}
		private void treeViewMulticastList_AfterSelect(object sender, TreeViewEventArgs e)
		{
			string	mn = "::treeViewMulticastList_AfterSelect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            TreeNodeCheckBox node = e.Node as TreeNodeCheckBox;
            if (node != null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name + ", checked=" + node.Checked.ToString());
            }
		}
		private void treeViewMulticastList_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			string	mn = "::treeViewMulticastList_BeforeSelect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name);

			if (DeviceManager == null)
			{
				return;
			}

			if ( (e.Action == TreeViewAction.ByKeyboard) || (e.Action == TreeViewAction.ByMouse) )
			{
			}
		}
		/// <summary>
		/// Root nodes are left as they are. For other nodes, Collapse is called on the node again,
		/// through the TreeNodeCheckBox type when the cast succeeds.
		/// </summary>
		private void treeViewMulticastList_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			string	mn = "::treeViewMulticastList_AfterCollapse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name);

			if (e.Node.Parent == null)
			{
				return;
			}

            TreeNodeCheckBox node = e.Node as TreeNodeCheckBox;
            if (node == null)
			{
				e.Node.Collapse();
				return;
			}

			node.Collapse();
		}
		/// <summary>
		/// Records that an expansion happened during a mouse press, so the following NodeMouseClick
		/// skips selection. Expansions made without a pending press are ignored.
		/// </summary>
		private void treeViewList_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			string	mn = "::treeViewList_BeforeExpand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name);

            if (! mouseDown)
			{
				return;
			}

			collapseExpand = true;
		}
		/// <summary>
		/// Root nodes are left as they are. For other nodes, Expand is called on the node again,
		/// through the TreeNodeCheckBox type when the cast succeeds.
		/// </summary>
		private void treeViewMulticastList_AfterExpand(object sender, TreeViewEventArgs e)
		{
			string	mn = "::treeViewMulticastList_AfterExpand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name);

			if (e.Node.Parent == null)
			{
				return;
			}

            TreeNodeCheckBox node = e.Node as TreeNodeCheckBox;
            if (node == null)
			{
				e.Node.Expand();
				return;
			}

			node.Expand();
		}
		/// <summary>
		/// Records that a collapse happened during a mouse press, so the following NodeMouseClick
		/// skips selection.
		/// </summary>
		private void treeViewList_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			string	mn = "::treeViewList_BeforeCollapse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name);

            if (! mouseDown)
			{
				return;
			}

			collapseExpand = true;
		}
		/// <summary>
		/// Only traces. WinForms raises DrawNode only when the tree's DrawMode is an owner-draw
		/// mode.
		/// </summary>
		private void treeViewList_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			string	mn = "::treeViewList_DrawNode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn + ": " + e.Node.Name);
        }
		/// <summary>
		/// Marks the start of a press; NodeMouseClick clears it.
		/// </summary>
		private void treeViewList_MouseDown(object sender, MouseEventArgs e)
		{
			string	mn = "::treeViewList_MouseDown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			mouseDown = true;
        }
        /// <summary>
        /// Showing or hiding the control re-evaluates the timer.
        /// </summary>
        private void deviceNavigatorTreeView_VisibleChanged(object sender, EventArgs e)
        {
			string	mn = "::deviceNavigatorTreeView_VisibleChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			updateUpdateTimer ();
		}
		/// <summary>
		/// Decides how refreshing continues. The timer is stopped first. While the control is
		/// hidden or disconnected, one refresh runs at once instead of starting the timer; only a
		/// visible, connected control gets the periodic one-second refresh. For a hidden control,
		/// that immediate refresh returns at once in updateTimer_Tick.
		/// </summary>
		private void updateUpdateTimer()
		{
			string	mn = "::updateUpdateTimer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

			if (updateTimer == null)
			{
				return;
			}

            updateTimer.Stop();
			if (! Visible)
			{
				updateTimer_Tick(null, null);
			}
			else if (isConnected == false)
			{
				updateTimer_Tick(null, null);
			}
			else
			{
				updateTimer.Start();
			}
		}
        #endregion
        #region Private Event Handling Methods
        /// <summary>
        /// Runs one refresh pass over all telvotec devices. The timer is stopped on entry and
        /// restarted in finally only while isConnected holds. The next tick therefore comes one
        /// interval after this pass ends, and refreshing stops by itself after a disconnect.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
		{
			string	mn = "::updateTimer_Tick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + mn);

            if (updateTimer == null)
            {
                return;
            }
            updateTimer.Stop();

            // Nothing is refreshed while the control is hidden or there are no devices. The timer
            // stays stopped until updateUpdateTimer starts it again.
            if (! Visible)
			{
				return;
			}
			if ( (DeviceManager == null) || (DeviceManager.DeviceCount <= 0) )
			{
				return;
			}

			TreeView treeView = TreeViewCheckBoxDeviceList;
			if (treeView == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": treeView == null");
				return;
			}

			try
			{
                // Repainting is suspended for the whole pass, and finally ends the update even
                // when a step throws.
                treeView.BeginUpdate();

                int		nodeIndex = (int)TreeNodeUnicastDeviceIndex.ipAddressIndex;

                for (int i = 0; i < DeviceManager.DeviceCount; i++)
                {
                    // Only telvotec devices are refreshed here. Other devices use a different
                    // child order (state, address, type) and keep the texts they were created
                    // with.
                    ITelvotecBase telvotec = DeviceManager.DeviceList[i] as ITelvotecBase;
                    if ( (telvotec == null) || (treeView.Nodes[i].Nodes == null) )
                    {
                        continue;
                    }

                    string	name = telvotec.DeviceName;
                    if (String.IsNullOrEmpty(name))
                    {
                        name = telvotec.RemoteIpAddress;
                    }
                    name = name.ToLower();

                    // The node text is corrected when the device's name, or its address fallback,
                    // has changed, keeping it equal to the key that selection uses.
                    if (treeView.Nodes[i].Text.ToLower() != name)
                    {
                        treeView.Nodes[i].Text = name;
                    }

                    if ( (treeView.Nodes[i].Nodes == null) ||
                         (treeView.Nodes[i].Nodes.Count < (int)TreeNodeUnicastDeviceIndex.stateIndex) )
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": child nodes missing");
                        continue;
                    }

                    //
                    // State
                    //
                    nodeIndex = (int)TreeNodeUnicastDeviceIndex.stateIndex;
                    if (treeView.Nodes[i].Nodes[nodeIndex] != null)
                    {
                        name = CommonControls.StringResourceManager.Instance.GetConnectionStateString (telvotec.ConnectionState);

                        setTreeNodeText(treeView.Nodes[i].Nodes[nodeIndex], name);
                    }

                    //
                    // IP Address
                    //
                    nodeIndex = (int)TreeNodeUnicastDeviceIndex.ipAddressIndex;
                    if (treeView.Nodes[i].Nodes[nodeIndex] != null)
                    {
                        name = telvotec.RemoteIpAddress;

                        setTreeNodeText(treeView.Nodes[i].Nodes[nodeIndex], name);
                    }

                    //
                    // TELVOTEC Type
                    //
                    nodeIndex = (int)TreeNodeUnicastDeviceIndex.deviceTypeIndex;
                    if (treeView.Nodes[i].Nodes[nodeIndex] != null)
                    {
                        name = telvotec.TelvotecType.ToString().Replace('_', ' ');

                        setTreeNodeText(treeView.Nodes[i].Nodes[nodeIndex], name);
                    }

                    //
                    // Device List
                    //
                    nodeIndex = (int)TreeNodeUnicastDeviceIndex.deviceListIndex;
                    // Each contained device is checked against the entry at the same position. A
                    // missing entry is appended, and an entry whose label differs from
                    // getNetworkDeviceType is relabelled and rebuilt by initializeDeviceListNode.
                    // A matching entry only has its values rewritten by updateDeviceNode.
                    if (ShowDeviceList && (treeView.Nodes[i].Nodes[nodeIndex] != null))
                    {
                        for (int j = 0; j < telvotec.DeviceList.Count; j++)
                        {
                            INetworkDevice networkDevice = telvotec.DeviceList[j] as INetworkDevice;

                            if (networkDevice == null)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + mn + ": d == null");
                                continue;
                            }

                            TreeNode deviceListNode = treeView.Nodes[i].Nodes[nodeIndex];
                            string	networkDeviceTypeName = getNetworkDeviceType(networkDevice);
                            if ( (deviceListNode.Nodes.Count <= j) || (deviceListNode.Nodes[j].Text != networkDeviceTypeName) )
                            {
                                if (deviceListNode.Nodes.Count <= j)
                                {
                                    deviceListNode.Nodes.Add(networkDeviceTypeName);
                                }
                                setTreeNodeText(deviceListNode.Nodes[j], networkDeviceTypeName);
                                initializeDeviceListNode(deviceListNode.Nodes[j], networkDevice);
                            }
                            else
                            {
                                updateDeviceNode (deviceListNode, j, networkDevice);
                            }
                        }
                    }

                    //
                    // Multicast Groups 
                    //
                    if (ShowDeviceGroups)
                    {
                        // Groups are compared against the stream sources and rebuilt only on a
                        // mismatch. The connection details are then rewritten in place at the
                        // position derived from the display flags.
                        updateDeviceGroupsNode (i);
                    }

                    // Connection Details
                    updateConnectionDetailsNodes(i, "ConnectionState");
                }
            }
            catch (Exception x)
            {
                // Any failure ends the pass for the remaining devices and is logged, not rethrown.
                // finally still ends the update and may restart the timer.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + mn + ": " + x.ToString());
            }
            finally
            {
                treeView.EndUpdate();
                if (isConnected)
                {
                    updateTimer.Start();
                }
            }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Disposes the designer components and the base control, then stops and releases the
        /// timer. Setting updateTimer to null makes updateUpdateTimer and updateTimer_Tick return
        /// at once if they are reached afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (updateTimer != null)
			{
				updateTimer.Stop();
				updateTimer.Dispose();
				updateTimer = null;
			}
		}
		#endregion
		#region Component Designer generated code
        // Required designer variable.
        private IContainer components = null;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
