/*
 * Declares a multicaster that picks a routing scheme, holds a broadcast end point and a multicast
 * stream device, and reports per-index device groups.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface IRoutingSchemeManager : IMulticaster, IDisposable
    {
        event PropertyChangedEventHandler MulticasterPropertyChanged;
        RoutingSchemeType RoutingScheme { get; set; }
        IMulticastStreamDevice Multicaster { get; }
        NetworkDeviceEndPoint BroadcastEndPoint { get; set; }
        string BroadcastEndPointIpAddress { get; set; }
        int BroadcastEndPointPort { get; set; }

        void UpdateMulticastList();
        ReadOnlyCollection<int> GetDeviceGroups(int index);
    }

    [ComVisible(false)]
    public enum RoutingSchemeType
    {
        Unicast,
        Multicast,
        Broadcast,
        Geocast,
        Anycast,
        TelvotecGroup,
        // The main window's individual routing is unicast.
        TelvotecIndividual = Unicast
    }
}
