/*
 * Combines the network, socket, communications, serialization, property-change, control,
 * statistics and location contracts into one device interface. On top of these it adds connection
 * progress events, status and activity strings, selection and identity members, and a list of
 * child communications devices. Child devices are read through the read-only DeviceList or by
 * index. The interface changes that list only through AddDevice, RemoveDevice and SetDeviceIndex,
 * which take a DeviceTypes value rather than a device instance. Uptime, downtime and interval
 * values are given as long numbers, each with a matching string form.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public interface ITelvotecBase : INetworkControlDevice, INetworkSocketDevice, INetworkDevice, ICommunicationsDevice,
                                 IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged,
                                 IControlDevice, IControlStatistics, ILocationDevice, ISpatialCoordinate3d, ISpatialCoordinate
    {
        /// <summary>
        /// These use the BackgroundWorker delegate types, so handlers receive
        /// ProgressChangedEventArgs and RunWorkerCompletedEventArgs.
        /// </summary>
        event ProgressChangedEventHandler ConnectProgressChanged;
        event RunWorkerCompletedEventHandler ConnectionComplete;

        bool ConfigureState { get; set; }
        ReadOnlyCollection<ICommunicationsDevice> DeviceList { get; }
        bool IsConfigurable { get; }
        TelvotecDeviceTypes TelvotecType { get; set; }
        string SatelliteStatus { get; }
        SpeakerTypes SpeakerType { get; set; }
        string EndpointDescription { get; }
        string Status { get; }
        string Activity { get; }
        string StatusActivity { get; }
        TelvotecStatusType ErrorState { get; }
        bool Selected { get; set; }
        Guid Guid { get; set; }

        long ConnectionInterval { get; }
        string ConnectionIntervalString { get; }
        double ConnectionAvailability { get; }
        long UpTime { get; }
        string UpTimeString { get; }
        long DownTime { get; }
        string DownTimeString { get; }
        IntervalStatistics AvailabilityStatistics { get; }
        IntervalStatistics UnavailabilityStatistics { get; }
        string ConnectionStatisticsString { get; }

        bool Contains(ICommunicationsDevice value);
        ICommunicationsDevice GetDevice(int index);
        void AddDevice(DeviceTypes deviceType);
        void RemoveDevice(DeviceTypes deviceType);
        void SetDeviceIndex(DeviceTypes deviceType, int index);
    }
}
