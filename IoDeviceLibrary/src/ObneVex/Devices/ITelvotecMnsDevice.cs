/*
 * Joins the Telvotec device contract with remote audio playback. It adds a mass notifier, exposed
 * with Has and Connected flags, plus MnsStatus as a StatusType value.
 */
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.LocalizedStrings;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;
using IoDeviceLibrary.Devices;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using NAudio.Telvotec.AudioIo;

using System.Xml.Serialization;
using AudioStreamerLibrary.Protocol.Barix;
using ObneVex.Automation;
using NAudio.Telvotec.Devices;


namespace ObneVex.Devices
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ITelvotecMnsDevice : ITelvotecDevice, IRemoteAudioPlayer
    {
        ITelvotecMassNotificationNetworkDevice MassNotifier { get; }
        bool HasMassNotifier { get; }
        bool MassNotifierConnected { get; }
        StatusType MnsStatus { get; }
    }
}
