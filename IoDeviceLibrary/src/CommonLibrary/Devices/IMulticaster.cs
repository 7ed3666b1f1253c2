/*
 * Declares an index-addressed list of multicast end points: add, insert or remove entries, read or
 * write each entry's enable state, group name, IP address and port, and load or save the whole
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface IMulticaster : IDisposable
    {
        /// <summary>
        /// Exposed as a plain object, which is the form the C# lock statement accepts, so callers
        /// can lock on it around access to the end point list.
        /// </summary>
        object EndPointLock { get; }
        ReadOnlyCollection<MulticastEndPoint> MulticastEndPoints { get; }
        int EndPointCount { get; }

        void UpdateMulticastList(List<NetworkDeviceEndPoint> mulicastList);
        void ClearMulticastList();
        /// <summary>
        /// Both overloads return an int, one taking a ready MulticastEndPoint and one a
        /// NetworkDeviceEndPoint.
        /// </summary>
        int AddEndPoint(MulticastEndPoint endPoint);
        int AddEndPoint(NetworkDeviceEndPoint endPoint);
        void InsertEndPoint(int index, MulticastEndPoint endPoint);
        void InsertEndPoint(int index, NetworkDeviceEndPoint endPoint);
        void RemoveEndPoint(int index);
        bool GetEndPointEnableState(int index);
        void SetEndPointEnableState(int index, bool value);
        string GetEndPointGroupName(int index);
        void SetEndPointGroupName(int index, string value);
        string GetEndPointIpAddress(int index);
        void SetEndPointIpAddress(int index, string value);
        int GetEndPointPort(int index);
        void SetEndPointPort(int index, int value);
        bool ContainsEndPoint(NetworkDeviceEndPoint endPoint);
        void LoadMulticastList();
        void SaveMulticastList();
    }
}
