/*
 * Declares a network discovery service that is started and cancelled by method, reports progress,
 * completion and port-access errors by event, and collects responses in a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkDeviceDiscovery : IDisposable
    {
        event ProgressChangedEventHandler DiscoveryProgressChanged;
        event RunWorkerCompletedEventHandler DiscoveryCompleted;
        event EventHandler<DiscoveryPortAccessErrorEventArgs> PortAccessErrorEvent;
        List<IDiscoveryResponse> DiscoveryResponseList { get; }
        bool IsBusy { get; }
        NetworkDeviceDiscoveryStateType State { get; }

        void StartDiscovery();
        void CancelDiscovery();
        void LoadOptionSettings();
        void SaveOptionSettings();
    }

    [ComVisible(false)]
    public enum NetworkDeviceDiscoveryStateType
    {
        Waiting_For_Port,
        Searching,
        Stopped
    }
}
