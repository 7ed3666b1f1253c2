/*
 * Joins the multicast and audio streamer contracts, adding a unicast-group flag and an update that
 * takes a map from each endpoint to its list of endpoints.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using NAudio.Telvotec.AudioIo;

namespace AudioStreamerLibrary.Devices
{
    [ComVisible(false)]
    public interface IUnicastGroupStreamDevice : IMulticastStreamDevice, IAudioStreamerDevice
    {
        bool UnicastGroupsEnabled { get; }

        void UpdateUnicastGroups(Dictionary<NetworkDeviceEndPoint, List<NetworkDeviceEndPoint>> unicastGroupList);
    }
}
