using System;

using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec {
    /// <summary>
    /// Event Args to use for updating the TELVOTEC network configuration.
    /// </summary>
    [ComVisible(false)]
    public class UpdateNetworkConfigurationEventArgs : EventArgs {
        /// <summary>
        /// Name of the class for trace logging use.
        /// </summary>
        private const string className = "UpdateConfigurationEventArgs";

        /// <summary>
        /// Gets or sets the network interface card number.
        /// </summary>
        /// <value>
        /// The NIC index.
        /// </value>
        public Int32 NicIndex {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the update IP address.
        /// </summary>
        /// <value>
        /// The update IP address.
        /// </value>
        public Boolean UpdateIpAddress {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the new IP address.
        /// </summary>
        /// <value>
        /// The new IP address.
        /// </value>
        public String IpAddress {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the update subnet mask.
        /// </summary>
        /// <value>
        /// The update subnet mask.
        /// </value>
        public Boolean UpdateSubnetMask {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the new subnet mask.
        /// </summary>
        /// <value>
        /// The new subnet mask.
        /// </value>
        public String SubnetMask {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the update gateway IP address.
        /// </summary>
        /// <value>
        /// The update gateway.
        /// </value>
        public Boolean UpdateGateway {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the new gateway IP address.
        /// </summary>
        /// <value>
        /// The new gateway IP address.
        /// </value>
        public String Gateway {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateNetworkConfigurationEventArgs"/> class.
        /// </summary>
        /// <param name="nicIndex">Index of the nic.</param>
        /// <param name="updateIpAddress">if set to <c>true</c> [update ip address].</param>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="updateSubnetMask">if set to <c>true</c> [update subnet mask].</param>
        /// <param name="subnetMask">The subnet mask.</param>
        /// <param name="updateGateway">if set to <c>true</c> [update gateway].</param>
        /// <param name="gateway">The gateway.</param>
        public UpdateNetworkConfigurationEventArgs(Int32 nicIndex = 0, Boolean updateIpAddress = false, String ipAddress = "", Boolean updateSubnetMask = false, String subnetMask = "", Boolean updateGateway = false, String gateway = "") {
            // Every parameter is optional, so a bare construction yields NIC 0 with all three
            // update flags false and empty strings; only fields whose flag is true are meant to be
            // applied.
            const String MethodName = "::UpdateConfigurationEventArgs";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // Values are stored exactly as given; no check is made that the addresses are well
            // formed or that the NIC index exists.
            NicIndex = nicIndex;
            UpdateIpAddress = updateIpAddress;
            IpAddress = ipAddress;
            UpdateSubnetMask = updateSubnetMask;
            SubnetMask = subnetMask;
            UpdateGateway = updateGateway;
            Gateway = gateway;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override String ToString() {
            const String MethodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            String output = "NicIndex: " + NicIndex.ToString();
            // The flag, not an empty string, decides whether a value appears; an empty address
            // with its flag set still prints as ", IpAddress: ".
            if (UpdateIpAddress) {
                output += ", IpAddress: " + IpAddress;
            }
            if (UpdateSubnetMask) {
                output += ", SubnetMask: " + SubnetMask;
            }
            if (UpdateGateway) {
                output += ", Gateway: " + Gateway;
            }
            return output;
        }
    }
}
