/*
 * Turns the system's single address-change notification into finer events about the machine's
 * network interfaces, keyed by interface name and operational status. The constructor takes a
 * first snapshot and then subscribes. Each notification takes a new snapshot and compares it with
 * the previous one. It raises PropertyChanged for each status change, swaps in the new snapshot,
 * then raises the address event and, if names came or went, the list event. Dispose removes the
 * delegate stored at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Watches the machine's network interfaces: on each address change it reads them again and
    /// raises NetworkAddressListChanged, NetworkInterfaceListChanged when interfaces came or went,
    /// and PropertyChanged (property name: the interface's name) for each interface whose
    /// operational status changed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NetworkInterfaceManager : INotifyPropertyChanged, IDisposable
    {
        private const string className = "NetworkInterfaceManager";

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler NetworkInterfaceListChanged;
        public event EventHandler NetworkAddressListChanged;

        /// <summary>
        /// The snapshot from the last read; each change replaces it whole and never edits it in
        /// place.
        /// </summary>
        private Dictionary<string, OperationalStatus> networkInterfaces;
        private readonly NetworkAddressChangedEventHandler eventHandlerNetworkAddressChanged;

        public NetworkInterfaceManager()
        {
            string methodName = "::NetworkInterfaceManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            // The snapshot is taken before subscribing, so the handler always has a previous state
            // to compare against.
            networkInterfaces = readNetworkInterfaces();
            eventHandlerNetworkAddressChanged = new NetworkAddressChangedEventHandler(networkChange_NetworkAddressChanged);
            NetworkChange.NetworkAddressChanged += eventHandlerNetworkAddressChanged;
        }

        /// <summary>
        /// The interfaces' operational status by name, read now.
        /// </summary>
        private static Dictionary<string, OperationalStatus> readNetworkInterfaces()
        {
            Dictionary<string, OperationalStatus> result = new Dictionary<string, OperationalStatus>();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Uses the indexer rather than Add, so a repeated name keeps the later interface's
                // status instead of throwing.
                result[networkInterface.Name] = networkInterface.OperationalStatus;
            }
            return result;
        }

        private void networkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            string methodName = "::networkChange_NetworkAddressChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            Dictionary<string, OperationalStatus> current = readNetworkInterfaces();
            // A count difference catches removals: previous {eth0, wlan0} against current {eth0}
            // gives 1 vs 2. A swap that keeps the count the same is caught by the lookup below.
            bool listChanged = current.Count != networkInterfaces.Count;
            foreach (KeyValuePair<string, OperationalStatus> entry in current)
            {
                OperationalStatus last;
                if (!networkInterfaces.TryGetValue(entry.Key, out last))
                {
                    // A name missing from the previous snapshot means a new interface.
                    listChanged = true;
                }
                else if (last != entry.Value)
                {
                    // Raised during the loop, before the snapshot is replaced. Removed interfaces
                    // get no status event.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(entry.Key));
                }
            }
            networkInterfaces = current;

            // Raised on every notification, even when no name or status differs, and passes on the
            // system's event arguments.
            NetworkAddressListChanged?.Invoke(this, e);
            if (listChanged)
            {
                NetworkInterfaceListChanged?.Invoke(this, e);
            }
        }

        public void Dispose()
        {
            NetworkChange.NetworkAddressChanged -= eventHandlerNetworkAddressChanged;
        }
    }
}
