/*
 * Declares the device manager contract that owns an ordered, index-addressed list of
 * communications devices and drives discovery, connection and persistence of that list. Discovery
 * is started and cancelled by method and reported through the progress events, which use the
 * BackgroundWorker delegate types from System.ComponentModel; its results surface as response and
 * device collections. Devices enter the list from a discovery response or directly, and are
 * removed or reordered by index. The manager also exposes automation, logging and a web
 * information server, and is both disposable and a property-change source.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLibrary.Automation;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface IDeviceManager : IDisposable, INotifyPropertyChanged
    {
        event ProgressChangedEventHandler ProgressChanged;
        event RunWorkerCompletedEventHandler ProgressCompleted;
        event EventHandler DiscoveryPortAccessError;
        event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;
        event EventHandler<DevicePropertyChangedEventArgs> DevicePropertyChanged;
        event EventHandler<AutomationEventArgs> AutomationExecuted;
        event EventHandler AutomationEventsChanged;
        event EventHandler AutomationActiveStateChanged;
        event PropertyChangedEventHandler AutomationPropertyChanged;
        event EventHandler WatchdogTimeout;

        int ConnectedDeviceCount { get; }
        int DeviceCount { get; }
        ReadOnlyCollection<ICommunicationsDevice> DeviceList { get; }
        /// <summary>
        /// There is no setter here, so through this interface the selection changes only by
        /// assigning SelectedDeviceIndex.
        /// </summary>
        ICommunicationsDevice SelectedDevice { get; }
        int SelectedDeviceIndex { get; set; }
        DeviceManagerStateType State { get; }

        int DiscoveryResponseCount { get; }
        ReadOnlyCollection<IDiscoveryResponse> DiscoveryResponseList { get; }
        ReadOnlyCollection<ICommunicationsDevice> DiscoveredDevices { get; }

        bool Connected { get; }
        bool Reconnecting { get; }
        bool ExternalClose { get; set; }

        IDeviceEventLogger DeviceEventLogger { get; set; }
        IAutomationManager AutomationManager { get; }
        bool WebInformationServerIsRunning { get; }

        void StartDiscovery();
        void CancelDiscovery();
        void Connect();
        void Close();
        int IndexOf(ICommunicationsDevice device);
        void LoadDeviceList();
        void SaveDeviceList();
        void LoadOptionSettings();
        void StartWebInformationServer();
        void StopWebInfomationServer();

        void AddDevice(IDiscoveryResponse discoveryResponse);
        void AddDevice(ICommunicationsDevice device);
        void RemoveDevice(int index);
        /// <summary>
        /// Takes several indices at once, as opposed to the single-index overload above.
        /// </summary>
        void RemoveDevice(System.Collections.Generic.List<int> deviceIndices);
        void MoveDeviceDown(int deviceIndex);
        void MoveDeviceUp(int deviceIndex);
        void MoveDevice(int deviceIndex, int targetIndex);
    }
}
