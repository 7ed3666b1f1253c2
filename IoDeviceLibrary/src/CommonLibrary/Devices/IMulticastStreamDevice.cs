/*
 * Declares a network stream device that multicasts, can be cloned, toggles broadcasting and saves
 * its option settings.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface IMulticastStreamDevice : IMulticaster, IDisposable, INetworkStreamInterfaceDevice, ICommunicationsDevice, IJsonSerializable
    {
        bool BroadcastEnabled { get; set; }
        IMulticastStreamDevice Clone();
        void SaveOptionSettings();
    }
}
