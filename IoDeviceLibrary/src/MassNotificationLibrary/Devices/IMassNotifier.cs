/*
 * Declares the state of a mass notification device with no transport or protocol detail:
 * configuration counts, playback and status snapshots, per-subsystem detailed status, and volume
 * limits. Only AudioFilePlaybackStatus, Repeat and the three endpoint volume values have setters,
 * and every other member is read-only.
 */
using AudioAmplifierLibrary.Devices;
using System;
using System.Collections.ObjectModel;
using IoDeviceLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using CommonLibrary.BaseTypes;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// Represents the most abstract version of a Mass Notification Device, not acounting for method or protocol of control.
    /// </summary>
    [ComVisible(false)]
    public interface IMassNotifier
    {
        #region Observable Properties

        // DeviceConfiguration properties
        ConfigurationType Configuration { get; }
        Int32 AmplifierCount { get; }
        Int32 DriverCount { get; }

        // Mass Notification Properties
        StatusType Status { get; }
        StatusDetailsType StatusDetails { get; }
        AudioFilePlaybackStatusType AudioFilePlaybackStatus { get; set; }
        Boolean Repeat { get; set; }
        ReadOnlyCollection<GenericAmplifierDetailsType> AmplifierDetailsList { get; }
        Int64 FreeSpace { get; }
        IPowerModuleDetailedStatusType PowerModuleDetailedStatus { get; }
        CpuDetailedStatusType CpuDetailedStatus { get; }
        SatelliteTerminalDetailedStatusType SatelliteTerminalDetailedStatus { get; }
        SatelliteTerminalConfigurationType SatelliteTerminalConfiguration { get; }
        CombinedStatusType CombinedStatus { get; }

        // Volume properties
        int EndpointVolume { get; set; }
        /// <summary>
        /// EndpointVolumeMinimum and EndpointVolumeMaximum are settable like EndpointVolume itself,
        /// and the interface does not tie the three together.
        /// </summary>
        int EndpointVolumeMaximum { get; set; }
        int EndpointVolumeMinimum { get; set; }
        String SerialNumber { get; }
        Boolean AudioActive { get; }
        /// <summary>
        /// DriversMuted and DriversActive are 32-bit masks, the same width as DriversFaulted in the
        /// device interface.
        /// </summary>
        BitMask32 DriversMuted { get; }
        BitMask32 DriversActive { get; }

        #endregion
    }
}
