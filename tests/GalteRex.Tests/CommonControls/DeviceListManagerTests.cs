/*
 * Drives the device list manager control against a real device manager through the control's own
 * buttons and list boxes, which the tests find by control name. A UDP responder on loopback stands
 * in for a device on the network. LoopbackDiscovery sends it one "?" datagram and turns each
 * "name|mac|port" reply into a discovery response. Manager then turns a response the user adds
 * into a network device carrying those fields. The form, the control and every click run inside
 * UiThread.Run, and each test sets the control's DeviceManager back to null before the manager's
 * using block disposes it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using global::CommonControls.Forms;
using global::CommonControls.UserControls.DeviceManagers;
using global::CommonLibrary.Devices;
using global::CommonLibrary.Protocol;
using Xunit;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// The device list manager control bound to a device manager: a discovery over 127.0.0.1
    /// fills the discovered list, Add and Add New put devices in the list, Up and Down reorder
    /// it and Remove takes the selected device out.
    /// </summary>
    [Collection("CommonControls UI")]
    public class DeviceListManagerTests
    {
        /// <summary>
        /// A device on 127.0.0.1 that answers any datagram with "name|mac|control port".
        /// </summary>
        private sealed class Responder : IDisposable
        {
            /// <summary>
            /// Binding to port 0 on loopback lets the system pick a free port, which EndPoint reads
            /// back so the discovery knows where to send.
            /// </summary>
            private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            private readonly Thread thread;

            public Responder()
            {
                // The loop ends only by an exception: Dispose closes the socket, which makes the
                // blocked Receive throw, and the empty catch lets the thread finish quietly.
                thread = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                            udp.Receive(ref remote);
                            // The reply is the same fixed text whatever arrives, so each datagram
                            // received yields exactly one response with name "Alpha" and control
                            // port 4001.
                            byte[] answer = Encoding.ASCII.GetBytes("Alpha|00-11-22-33-44-55|4001");
                            udp.Send(answer, answer.Length, remote);
                        }
                    }
                    catch (Exception) { }
                });
                // A background thread still blocked in Receive cannot keep the test process alive.
                thread.IsBackground = true;
                thread.Start();
            }

            public IPEndPoint EndPoint { get { return (IPEndPoint)udp.Client.LocalEndPoint; } }

            public void Dispose()
            {
                // Closing the socket first unblocks the receive loop; the join then waits at most
                // 2 s, so a stuck thread cannot hang the test.
                udp.Close();
                thread.Join(2000);
            }
        }

        /// <summary>
        /// Discovery on one free local port that asks the responder instead of broadcasting.
        /// </summary>
        private sealed class LoopbackDiscovery : NetworkDeviceDiscovery
        {
            private readonly int port;
            private readonly IPEndPoint device;

            public LoopbackDiscovery(IPEndPoint device)
            {
                this.device = device;
                // The listening port is chosen once, at construction; InitializeDiscoveryPortList
                // adds it after whatever ports the base class registers.
                port = global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreeUdpPort();
            }

            protected override void InitializeDiscoveryPortList()
            {
                base.InitializeDiscoveryPortList();
                AddDiscoveryPort(port);
            }

            protected override void SendDiscoveryCommand(Socket discoverySocket)
            {
                // Sends one "?" straight to the responder instead of broadcasting, so only the
                // loopback device answers.
                discoverySocket.SendTo(Encoding.ASCII.GetBytes("?"), device);
            }

            protected override void ProcessDiscoveryResponse(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint, byte[] responseData, int responseLength)
            {
                // Splits "Alpha|00-11-22-33-44-55|4001" into name, MAC and control port. The IP
                // address comes from the datagram's sender, not from the text. A reply with fewer
                // than three fields would make the indexing throw.
                string[] fields = Encoding.ASCII.GetString(responseData, 0, responseLength).Split('|');
                DiscoveryResponse response = new DiscoveryResponse(remoteEndPoint.Address.ToString(), fields[0], fields[1]);
                response.ControlPort = int.Parse(fields[2]);
                AddDiscoveryResponseToList(response);
            }
        }

        /// <summary>
        /// A manager of plain network devices, as a program's manager makes its own from responses.
        /// </summary>
        private sealed class Manager : DeviceManager
        {
            public Manager(INetworkDeviceDiscovery discovery)
            {
                // Discovery may be null, as in UpAndDownFollowTheSelectedDevice, which never
                // searches.
                Discovery = discovery;
            }

            public override void AddDevice(IDiscoveryResponse discoveryResponse)
            {
                // Copies the response's address, MAC, control port and name into a new device. It
                // then hands the device to the base AddDevice overload that takes a device, which
                // is what puts it in DeviceList.
                NetworkControlInterfaceDevice device = new NetworkControlInterfaceDevice();
                device.RemoteIpAddress = discoveryResponse.IpAddress;
                device.MacAddress = discoveryResponse.MacAddress;
                device.RemotePort = discoveryResponse.ControlPort;
                device.DeviceName = discoveryResponse.DeviceName;
                AddDevice(device);
            }
        }

        /// <summary>
        /// Searches the whole control tree by Name and takes the first match; a name that is not
        /// found throws on the [0] index and fails the test.
        /// </summary>
        private static T find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static string[] items(ListBox list)
        {
            // Reads each item through ToString, so the asserted names depend on how the items
            // format themselves.
            return list.Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        [Fact]
        public void DiscoverAddRemoveAndReorderDevices()
        {
            using (Responder responder = new Responder())
            using (LoopbackDiscovery discovery = new LoopbackDiscovery(responder.EndPoint))
            using (Manager manager = new Manager(discovery))
            {
                // The responder, discovery and manager stay alive until Run returns, because the
                // using blocks around it dispose them only afterwards.
                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (DeviceListManagerUserControl control = new DeviceListManagerUserControl())
                    {
                        form.Controls.Add(control);
                        form.Show();
                        control.DeviceManager = manager;
                        ListBox discovered = find<ListBox>(control, "listBoxDiscoveryResponses");
                        ListBox devices = find<ListBox>(control, "listBoxDeviceList");
                        Button search = find<Button>(control, "buttonSearchForDevices");

                        // Right after the click the manager is already Searching and the button
                        // reads Cancel; the reply is shown only later, once the search finishes.
                        search.PerformClick();
                        Assert.Equal(DeviceManagerStateType.Searching, manager.State);
                        Assert.Equal(global::CommonControls.StringResourceManager.Instance.Cancel, search.Text);
                        // The search itself runs three seconds before the list fills.
                        Assert.True(UiThread.Poll(() => discovered.Items.Count == 1, 15), "nothing discovered");
                        Assert.Equal(new[] { "Alpha" }, items(discovered));
                        Assert.Equal(global::CommonControls.StringResourceManager.Instance.Search, search.Text);

                        // Add moves the discovered "Alpha" into the device list; the control port
                        // 4001 read from the reply text reaches the device through
                        // Manager.AddDevice.
                        find<Button>(control, "buttonAdd").PerformClick();
                        Assert.Equal(new[] { "Alpha" }, items(devices));
                        Assert.Equal(4001, ((INetworkDevice)manager.DeviceList[0]).RemotePort);

                        // Add New: fill in and accept the dialog once it is up
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                        // The timer looks for the Add New dialog every 50 ms and fills it in and
                        // accepts it. This is needed because the click on buttonAddNewDevice does
                        // not return until the dialog closes, as the assertion right after it
                        // expects.
                        timer.Interval = 50;
                        timer.Tick += (sender, e) =>
                        {
                            DialogAddNewNetworkDevice dialog = Application.OpenForms.OfType<DialogAddNewNetworkDevice>().FirstOrDefault();
                            if (dialog == null) return;
                            // Stopping before touching the dialog keeps a later tick from filling
                            // and accepting it a second time.
                            timer.Stop();
                            dialog.DeviceName = "Beta";
                            dialog.IpAddress = "127.0.0.1";
                            dialog.ControlPort = 4002;
                            dialog.AcceptButton.PerformClick();
                        };
                        timer.Start();
                        find<Button>(control, "buttonAddNewDevice").PerformClick();
                        timer.Dispose();
                        Assert.Equal(new[] { "Alpha", "Beta" }, items(devices));

                        // Alpha is selected: Up is off on the first item, Down moves it below Beta
                        Assert.Equal(0, devices.SelectedIndex);
                        Assert.False(find<Button>(control, "buttonUp").Enabled);
                        // With Alpha at index 0 of two, Down swaps it with Beta. The list box and
                        // the manager's DeviceList both show the new order, and the selection
                        // follows Alpha to index 1, where Down is disabled.
                        find<Button>(control, "buttonDown").PerformClick();
                        Assert.Equal(new[] { "Beta", "Alpha" }, items(devices));
                        Assert.Equal("Alpha", manager.DeviceList[1].DeviceName);
                        Assert.Equal(1, devices.SelectedIndex);
                        Assert.Equal(1, manager.SelectedDeviceIndex);
                        Assert.False(find<Button>(control, "buttonDown").Enabled);

                        // Up moves Alpha back to index 0, and the manager's selected index follows
                        // it.
                        find<Button>(control, "buttonUp").PerformClick();
                        Assert.Equal(new[] { "Alpha", "Beta" }, items(devices));
                        Assert.Equal(0, manager.SelectedDeviceIndex);

                        // Remove takes out the selected Alpha; Beta, now the only device, becomes
                        // the manager's selected device.
                        find<Button>(control, "buttonRemove").PerformClick();
                        Assert.Equal(new[] { "Beta" }, items(devices));
                        Assert.Equal(1, manager.DeviceCount);
                        Assert.Equal("Beta", manager.SelectedDevice.DeviceName);
                        // Unbinds before the using blocks dispose the control and, after Run
                        // returns, the manager.
                        control.DeviceManager = null;
                    }
                });
            }
        }

        /// <summary>
        /// Up and Down follow the device the user selects in the list.
        /// </summary>
        [Fact]
        public void UpAndDownFollowTheSelectedDevice()
        {
            // No discovery is needed here. Both devices are in the manager before the control is
            // bound, so the list opens with the first item selected and Up disabled.
            using (Manager manager = new Manager(null))
            {
                foreach (string name in new[] { "Alpha", "Beta" })
                    manager.AddDevice(new NetworkControlInterfaceDevice { DeviceName = name, RemoteIpAddress = "127.0.0.1" });
                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (DeviceListManagerUserControl control = new DeviceListManagerUserControl())
                    {
                        form.Controls.Add(control);
                        form.Show();
                        control.DeviceManager = manager;
                        ListBox devices = find<ListBox>(control, "listBoxDeviceList");
                        Assert.False(find<Button>(control, "buttonUp").Enabled);

                        // Setting SelectedIndex in code, as a user's click would, has to reach the
                        // manager's SelectedDeviceIndex. It also has to enable Up and disable Down
                        // for the last item.
                        devices.SelectedIndex = 1;
                        Assert.Equal(1, manager.SelectedDeviceIndex);
                        Assert.True(find<Button>(control, "buttonUp").Enabled);
                        Assert.False(find<Button>(control, "buttonDown").Enabled);
                        // Up moves Beta above Alpha in the list.
                        find<Button>(control, "buttonUp").PerformClick();
                        Assert.Equal(new[] { "Beta", "Alpha" }, items(devices));
                        control.DeviceManager = null;
                    }
                });
            }
        }
    }
}
