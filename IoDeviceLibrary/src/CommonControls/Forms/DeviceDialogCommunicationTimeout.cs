/*
 * Builds the error notice shown when a device stops answering. The message is composed from the
 * timeout event: the device's name, the timeout type and any exception text. The network variant
 * overrides only how the device is named, adding its remote address and optional port. It rebuilds
 * the message whenever ShowPortNumber changes.
 */
using System.Windows.Forms;
using CommonLibrary.Devices;

namespace CommonControls.Forms
{
    /// <summary>
    /// The notice that a device stopped answering: which device, and what failed.
    /// </summary>
    public class DeviceDialogCommunicationTimeout : MessageDialog
    {
        private readonly DeviceCommunicationTimeoutEventArgs timeout;

        /// <summary>
        /// The message starts empty and is filled by UpdateMessage once the event is stored.
        /// </summary>
        public DeviceDialogCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
            : base(string.Empty, StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation)
        {
            this.timeout = e;
            this.StartPosition = FormStartPosition.CenterParent;
            // This runs inside the base constructor chain, so for the network variant its
            // overridden GetDeviceText is already called here.
            UpdateMessage();
        }

        /// <summary>
        /// The device the notice is about.
        /// </summary>
        public ICommunicationsDevice CommunicationsDevice
        {
            get { return timeout != null ? timeout.CommunicationsDevice : null; }
        }

        /// <summary>
        /// The name the notice gives the device.
        /// </summary>
        protected virtual string GetDeviceText()
        {
            ICommunicationsDevice device = CommunicationsDevice;
            if (device == null)
                return string.Empty;
            // Falls back to the description when the name is null or empty.
            return string.IsNullOrEmpty(device.DeviceName) ? device.DeviceDescription : device.DeviceName;
        }

        protected void UpdateMessage()
        {
            // Each underscore in the enum value's name becomes a space, so the reason reads as
            // words; the exception's message, if any, is appended after the full stop.
            string reason = timeout != null ? timeout.CommunicationTimeoutType.ToString().Replace('_', ' ') : string.Empty;
            this.labelMessage.Text = "Communication with " + GetDeviceText() + " failed: " + reason + "."
                + (timeout != null && timeout.Exception != null ? " " + timeout.Exception.Message : string.Empty);
            UpdateSize();
        }
    }

    /// <summary>
    /// The communication-timeout notice of a network device: with its address and, when
    /// ShowPortNumber is set, its port.
    /// </summary>
    public class NetworkDeviceDialogCommunicationTimeout : DeviceDialogCommunicationTimeout
    {
        /// <summary>
        /// C# field initializers run before the base constructor, so the override already sees true
        /// during the base's first UpdateMessage.
        /// </summary>
        private bool showPortNumber = true;

        public NetworkDeviceDialogCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
            : base(e)
        {
        }

        public bool ShowPortNumber
        {
            get { return showPortNumber; }
            set
            {
                showPortNumber = value;
                // The message is rebuilt at once so the shown text matches the new setting.
                UpdateMessage();
            }
        }

        protected override string GetDeviceText()
        {
            INetworkDevice device = CommunicationsDevice as INetworkDevice;
            // A device that is not a network device gets the plain name from the base.
            if (device == null)
                return base.GetDeviceText();
            // The result is the name followed by the address, with the port when shown, in the
            // form "name (address:port)".
            string address = device.RemoteIpAddress + (showPortNumber ? ":" + device.RemotePort : string.Empty);
            return base.GetDeviceText() + " (" + address + ")";
        }
    }
}
