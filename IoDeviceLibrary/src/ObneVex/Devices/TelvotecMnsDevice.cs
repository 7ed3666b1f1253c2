/*
 * Presents a router (Router), an audio streamer (AudioStreamer, Barix) and a mass-notification
 * unit (MassNotifier) as one device, with TelvotecType choosing which of these units exist.
 * CreateTelvotecDeviceType adds the units through AddDevice and only then stores the type. The
 * getters and the three unit PropertyChanged handlers read that type to decide which unit drives
 * connection, power and volume. The handlers mirror connection state, copy data statistics,
 * re-raise changes and rebuild the Status and Activity text through UpdateCompositeProperties.
 * Volume, mute and repeat go to every present unit, remote playback goes to the mass notifier or
 * else to the streamer's custom firmware, and UpdateConfiguration shares ipAddressUpdated with
 * router_PropertyChanged to reconnect at a changed address.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Net;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;
using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using IoDeviceLibrary.Devices;
using CameraControllerLibrary.Devices;
using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;
using AudioAmplifierLibrary.Devices;
using PanTiltLibrary.Devices;
using SpotlightLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using NAudio.Telvotec.Devices;
using NAudio.Telvotec.AudioIo;
namespace ObneVex.Devices
{
	/// <summary>
	/// The XML root name equals className, and InitializeProperties also stores className in
	/// ReadXmlEndElementName, so the element the reader stops at matches the element this class is
	/// written under.
	/// </summary>
	[XmlRoot("TelvotecMnsDevice")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TelvotecMnsDevice : TelvotecNetworkAudioDevice, ITelvotecMnsDevice
	{
		#region Public Constants

		/// <summary>
		/// Prefixed to every trace message in this class and used as ReadXmlEndElementName, so
		/// renaming it changes both the log text and the XML end element that reading looks for.
		/// </summary>
		public const string className = "TelvotecMnsDevice";

		/// <summary>
		/// InitializeTelvotecDeviceType assigns one of these to DeviceDescription according to
		/// TelvotecType; TELVOTEC_RX uses a description constant that this class does not declare.
		/// </summary>
		public const string DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION = "TELVOTEC Streamer";
		public const string DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION = "Custom TELVOTEC";
		public const string DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION = "TELVOTEC 360";
		public const string DEFAULT_TELVOTEC_MNS_DEVICE_DESCRIPTION = "TELVOTEC MNS";
		public const string DEFAULT_TELVOTEC_MNS_7U_DEVICE_DESCRIPTION = "TELVOTEC MNS-7U";

		/// <summary>
		/// PowerOnConnectDelay is set to the MNS value when a mass notifier is added or the type is
		/// TELVOTEC_MNS, and to the 360X value when a streamer is added or the type is
		/// TELVOTEC_360X or TELVOTEC_MNS_7U.
		/// </summary>
		public const int DEFAULT_POWER_ON_CONNECT_DELAY_MNS = 80;
		public const int DEFAULT_POWER_ON_CONNECT_DELAY_360X = 1;

		#endregion Public Constants

		#region Private Fields

		/// <summary>
		/// Local copy of the playable file list. updateRemoteAudioFilesFromMns and
		/// updateRemoteAudioFilesFromBarix rebuild it with Clone() results, and RemoteAudioFiles
		/// exposes it read-only. InitializeProperties creates it, so it must run before either
		/// updater or the RemoteAudioFiles getter is used.
		/// </summary>
		private List<AudioFileInfoType> remoteAudioFiles;

		// Fraction of the speaker's maximum SPL reached at a given volume percentage.
	 	protected static Dictionary<double, double> VolumePercentageOfMaxSpl;

		#endregion Private Fields

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override bool IsConfigurable
		{
			// The four built-in types are always configurable. A Custom device is configurable
			// only when the unit GetDevice(0) returns is a BarixStreamingDevice or a
			// MikroTikRouterDevice, so a Custom whose first unit is the mass notifier reports
			// false, as does any other type.
			get
			{
				if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X || TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer || TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
				{
					return true;
				}
				else
				{
					ICommunicationsDevice device = GetDevice(0);
					if (TelvotecType == TelvotecDeviceTypes.Custom &&
						(device is BarixStreamingDevice ||
						device is MikroTikRouterDevice))
					{
						return true;
					}
					return false;
				}
			}
		}

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override bool PowerState
		{
			// For TELVOTEC_360X and TELVOTEC_MNS_7U, GetPowerControllerDevice returns
			// AudioStreamer. A missing or disconnected controller reads as powered on, so a unit
			// that cannot be asked is never shown as off. Every other type reads the base value.
			get
			{
				if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
					TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
				{
					INetworkControlDevice device = GetPowerControllerDevice();

					if (device == null || device.NotConnected)
					{
						return true;
					}
					else
					{
						return device.PowerState;
					}
				}
				else
				{
					return base.PowerState;
				}
			}
			// Only TELVOTEC_360X and TELVOTEC_MNS_7U are handled here. The change is logged,
			// written to the power controller when there is one, and announced when it differs
			// from the value read beforehand; other types go to the base setter.
			set
			{
				if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
					TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
				{
					if (value == true)
					{
						Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventIds.PowerOn, RemoteIpAddress + "," + DeviceName + ": powering on");
					}
					else
					{
						Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventIds.PowerOn, RemoteIpAddress + "," + DeviceName + ": powering off");
					}

					bool notify = false;
					// The comparison must come before the write: reading PowerState afterwards
					// would return the new value and the event would never be raised. Example: a
					// disconnected controller reads true, so setting false raises PowerState even
					// though nothing was written.
					if (PowerState != value)
					{
						notify = true;  
					}

					INetworkControlDevice device = GetPowerControllerDevice();

					if (device != null)
					{
						device.PowerState = value;
					}

					// Raised whether or not a controller existed to receive the value.
					if (notify == true)
					{
						HandlePropertyChanged(this, new PropertyChangedEventArgs("PowerState"));
					}
				}
				else
				{
					base.PowerState = value;
				}
			}
		}

		[XmlIgnore]
		public override bool HasPowerControl
		{
			// TELVOTEC_MNS needs a router: with none it has no power control, while disconnected
			// it is assumed to have it, and once connected Router.IsAcUnit decides.
			get
			{
				if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS)
				{
					if (!HasRouter)
					{
						return false;
					}
					else if (NotConnected)
					{
						return true;
					}
					else
					{
						return Router.IsAcUnit;
					}
				}
				else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
					TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
				{
					// TELVOTEC_360X and TELVOTEC_MNS_7U follow the same pattern with the streamer
					// in place of the router, and the connected case is decided by the firmware
					// check below.
					if (!HasAudioStreamer)
					{
						return false;
					}
					else if (NotConnected)
					{
						return true;
					}
					else
					{
						// Custom TELVOTEC firmware has the ability to turn on/off the Q2 power.
						return (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
					}
				}
				else if (TelvotecType == TelvotecDeviceTypes.Custom)
				{
					// For Custom, the kind of the unit GetDevice(0) returns decides which unit is
					// asked; a mass notifier in first place falls through to false.
					ICommunicationsDevice device = GetDevice(0);

					if (device is IRouterDevice)
					{
						return Router.IsAcUnit;
					}
					else if (device is BarixStreamingDevice)
					{
						// Custom TELVOTEC firmware has the ability to turn on/off the Q2 power.
						return (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
					}
				}

                // Reached by TELVOTEC_Streamer, by TELVOTEC_RX and by a Custom device whose first
                // unit is neither a router nor a streamer.
                return false;
            }
		}

        [XmlIgnore]
        public override bool HasVolumeControl
        {
            // Requires the whole device to be Connected. An amplifier view of the mass notifier
            // takes precedence over the streamer. A streamer running SIP client firmware never
            // offers volume control, whatever its connection state.
            get
            {
                if (ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }
				else if (HasAudioAmplifier)
				{
					return AudioAmplifierConnected;
				}
				else if (HasAudioStreamer)
                {
                    if (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.SIP_Client_Firmware)
                    {
                        return false;
                    }
                    return AudioStreamerConnected;
                }
                else
                {
                    return false;
                }
            }
        }

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override double VolumePercentage
		{
			// Connected units are preferred over merely present ones, and the streamer over the
			// notifier at each step. Example: an MNS whose notifier is connected but whose
			// streamer is not returns the notifier's volume, and a device with neither unit
			// returns 0.
			get
			{
				if (AudioStreamerConnected)
					return AudioStreamer.VolumePercentage;
				else if (MassNotifierConnected)
					return MassNotifier.VolumePercentage;
				else if (HasAudioStreamer)
					return AudioStreamer.VolumePercentage;
				else if (HasMassNotifier)
					return MassNotifier.VolumePercentage;
				else
					return 0;
			}
			// The value is dropped entirely while NotConnected. Otherwise it goes to both units
			// when both exist, so they stay in step. A value of zero or below is still applied and
			// only logged.
			set
			{
				if (NotConnected == true)
					return;

				if (HasAudioStreamer)
				{
					AudioStreamer.VolumePercentage = value;
				}

				if (HasMassNotifier)
				{
					MassNotifier.VolumePercentage = value;
				}
				
				if (value <= 0)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, "TelvotecMnsDevice::VolumePercentage.set: VolumePercentage <= 0");
				}
			}
		}

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override int VolumePercentageLimit
		{
			// The streamer's limit wins when both units exist; 0 means there is no unit to ask.
			get
			{
				if (HasAudioStreamer)
					return AudioStreamer.VolumePercentageLimit;
				else if (HasMassNotifier)
					return MassNotifier.VolumePercentageLimit;
				else
					return 0;
			}
			// Each unit is written only if its limit differs. If any unit changed, the value also
			// becomes the stored default limit in three DataManager singletons, and each is saved
			// only when its stored value differs. Example: both units at 80, set 90: both are
			// written and all three defaults become 90 and are saved; setting 90 again changes and
			// saves nothing.
			set
			{
				bool changed = false;

				if (HasAudioStreamer)
				{
					if (AudioStreamer.VolumePercentageLimit != value)
					{
						changed = true;
						AudioStreamer.VolumePercentageLimit = value;
					}
				}

				if (HasMassNotifier)
				{
					if (MassNotifier.VolumePercentageLimit != value)
					{
						changed = true;
						MassNotifier.VolumePercentageLimit = value;
					}
				}

				if (changed)
				{
					if (AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
					{
						AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
						AudioAmplifierLibrary.DataManager.Instance.Save();
					}
					if (AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
					{
						AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
						AudioStreamerLibrary.DataManager.Instance.Save();
					}
					if (MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
					{
						MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
						MassNotificationLibrary.DataManager.Instance.Save();
					}
				}
			}
		}

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override bool Mute
		{
			// Reports unmuted as soon as any checked unit is unmuted, checking connected units
			// before merely present ones. It reports muted only when every present unit is muted
			// or when there is no unit at all. Example: streamer muted and notifier unmuted gives
			// false.
			get
			{
				if (AudioStreamerConnected && !AudioStreamer.Mute)
					return false;
				else if (MassNotifierConnected && !MassNotifier.Mute)
					return false;
				else if (HasAudioStreamer && !AudioStreamer.Mute)
					return false;
				else if (HasMassNotifier && !MassNotifier.Mute)
					return false;
				else
					return true;
			}
			// The notifier is written before the streamer; units that are absent are skipped.
			set
			{
				if (HasMassNotifier)
					MassNotifier.Mute = value;

				if (HasAudioStreamer)
					AudioStreamer.Mute = value;
			}
		}

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override bool VolumeControlEnabled
		{
			// First every present audio unit must be connected and at least one must exist. After
			// that power decides: power on allows volume control. With power off, a device with no
			// router still allows it, and TELVOTEC_MNS_7U allows it only while its router is
			// connected. Example: an MNS with power off returns false, and a 360X with power off
			// returns true.
			get
			{
				if (ConnectionState != ConnectionStateType.Connected)
					return false;
				else if (HasMassNotifier && HasAudioStreamer && (!MassNotifierConnected || !AudioStreamerConnected))
					return false;
				else if (!HasMassNotifier && HasAudioStreamer && !AudioStreamerConnected)
					return false;
				else if (!HasMassNotifier && !HasAudioStreamer)
					return false;

				// For MNS and other devices which have control of power...
				if (PowerState)
				{
					// Power is on, so control volume.
					return true;
				}
				else
				{
					if (!HasRouter)
					{
						return true;
					}
					else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
					{
						if (!RouterConnected)
						{
							return false;
						}
						else
						{
							return true;
						}
					}
					else
					{
						return PowerState;
					}
				}
			}
		}

		[XmlIgnore]
		public override double SplAtOneMeter
		{
			// The result is SpeakerMaxSpl for the current SpeakerType times a fraction from
			// VolumePercentageOfMaxSpl. Example: volume 72.4 rounds to 72 and steps down to key
			// 70, giving 0.9393 of the maximum. A negative volume such as -3 becomes -3 / 5 = 0
			// under integer truncation, so key 0 and a result of 0.
			get
			{
				double maxSpl = SpeakerMaxSpl[SpeakerType];
				double spl = 0.0;

				try
				{
					// The table only has keys that are multiples of 5 from 0 to 100. The volume is
					// rounded to a whole number, which turns a notifier's 49.5 (its whole-dB reading
					// of 50) back into 50, and then cut to the step at or below it, so 47 reads key
					// 45 and gives 0.875 of the maximum.
					spl = VolumePercentageOfMaxSpl[(int)Math.Round(VolumePercentage) / 5 * 5];
				}
				catch (Exception)
				{
					// Second try with the exact double value. A volume outside the table, such as 105,
					// matches neither key, so spl stays 0, a warning is logged and the result is 0.
					try
					{
						spl = VolumePercentageOfMaxSpl[VolumePercentage];
					}
					catch (Exception ex)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, "TelvotecMnsDevice::SplAtOneMeter.get: " + ex.Message);
					}
				}

				// Zero whenever neither lookup found a key, because spl keeps its initial 0.0.
				return maxSpl * spl;
			}
		}

		public override AddressConfigurationType DhcpConfiguration
		{
			// The router is preferred, then the streamer; with neither unit the value is unknown.
			get
			{
				if (Router == null && AudioStreamer == null)
				{
					return AddressConfigurationType.unknown;
				}
				else if (Router != null)
				{
					return Router.DhcpConfiguration;
				}
				else if (AudioStreamer != null)
				{
					return AudioStreamer.DhcpConfiguration;
				}

				return AddressConfigurationType.unknown;
			}
			// Only the router receives a new setting, so on a device with only a streamer the
			// value is not applied anywhere.
			set
			{
				if (Router == null && AudioStreamer == null)
				{
					// do nothing
				}
				else if (Router != null)
				{
					Router.DhcpConfiguration = value;
				}
			}
		}

		public override string SubnetMask
		{
			// Read from the router, or else from Barix. An empty result, including when there is
			// neither unit, is returned as empty after a warning is logged. Only the router
			// receives a new mask.
			get
			{
                string subnetMask = string.Empty;

				if (Router != null)
				{
					subnetMask = Router.SubnetMask;
				}
				else if (Barix != null)
				{
					subnetMask = Barix.SubnetMask;
				}

				if (string.IsNullOrEmpty(subnetMask))
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, "TelvotecMnsDevice::SubnetMask.get: subnetMask == null");
				}

				return subnetMask;
			}
			set
			{
				if (Router != null)
				{
					Router.SubnetMask = value;
				}
			}
		}

		public override string IpGatewayAddress
		{
			// Same source order and empty-value handling as SubnetMask; only the router receives a
			// new gateway.
			get
			{
                string ipGatewayAddress = string.Empty;

				if (Router != null)
				{
					ipGatewayAddress = Router.IpGatewayAddress;
				}
				else if (Barix != null)
				{
					ipGatewayAddress = Barix.IpGatewayAddress;
				}

				if (string.IsNullOrEmpty(ipGatewayAddress))
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, "TelvotecMnsDevice::IpGatewayAddress.get: ipGatewayAddress == null");
				}

				return ipGatewayAddress;
			}
			set
			{
				if (Router != null)
				{
					Router.IpGatewayAddress = value;
				}
			}
		}

		[XmlIgnore]
        public override bool Repeat
        {
            // Repeat reads as off when any unit object that exists has repeat off, and as on when
            // all do or when neither exists. These checks test the object references, not
            // HasAudioStreamer or HasMassNotifier, and the setter writes to every unit object that
            // exists.
            get
            {
                if (AudioStreamer != null && !AudioStreamer.Repeat)
                    return false;
                else if (MassNotifier != null && !MassNotifier.Repeat)
                    return false;
                else
                    return true;
            }
            set
            {
                if (AudioStreamer != null)
                    AudioStreamer.Repeat = value;

                if (MassNotifier != null)
                    MassNotifier.Repeat = value;
            }
        }

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
		{
			// The wrapper reads the live list, so later rebuilds by the updaters show through it,
			// but callers cannot add or remove entries.
			get
			{
				return remoteAudioFiles.AsReadOnly();
			}
		}

        [XmlIgnore]
        public override bool RemotePlaybackActive
        {
            // True when the notifier reports remote playback, or when AudioStreamer itself
            // implements the custom-firmware interface and reports playing_local_file. A live
            // stream does not count here.
            get
            {
                if (MassNotifier != null && MassNotifier.RemotePlaybackActive)
                {
                    return true;
                }

                IBarixControllerCustomTelvotecFirmware customTelvotecFW = AudioStreamer as IBarixControllerCustomTelvotecFirmware;
                if (customTelvotecFW != null && customTelvotecFW.Status == BarixCustomFirmwareStatus.playing_local_file)
                {
                    return true;
                }

                return false;
            }
        }

		public FileTransferStatusType FileTransferStatus
		{
			// A device without a notifier returns a new default status instead of null, so callers
			// such as AddRemoteAudioFile can read IsActive without a null check.
			get
			{
				if (MassNotifier == null)
				{
					return new FileTransferStatusType();
				}

				return MassNotifier.FileTransferStatus;
			}
		}

		[XmlIgnore]
		public override bool AudioActive
		{
			// A real change also raises MnsStatus, because MnsStatus copies AudioActive into its
			// status flags; setting the same value raises nothing.
			get
			{
				return base.AudioActive;
			}
			set
			{
				if (value != base.AudioActive)
				{
					base.AudioActive = value;
					HandlePropertyChanged(this, new PropertyChangedEventArgs("MnsStatus"));
				}
			}
		}

		public bool FaultActive
		{
			// Any unit in DeviceList that is not Connected counts as a fault. When every unit is
			// connected, the notifier's own fault flag decides, and without a notifier the answer
			// is false.
			get
			{
				foreach (ICommunicationsDevice device in DeviceList)
				{
					if (device.ConnectionState != ConnectionStateType.Connected)
					{
						return true;
					}
				}

				if (HasMassNotifier)
                {
					return MassNotifier.FaultActive;
                }
				else
                {
					return false;
                }
			}
		}

		/// <summary>
		/// Created or replaced by AddDevice and disposed by RemoveDevice. HasRouter is set there
		/// and also by InitializeTelvotecDeviceType from the type alone, so the flag and the
		/// reference can disagree. That is why several members test both.
		/// </summary>
		public MikroTikRouterDevice Router
		{
			get;
			private set;
		}
		public bool HasRouter
		{
			get;
			private set;
		}
		/// <summary>
		/// True only when a router object exists and reports Connected.
		/// </summary>
		public bool RouterConnected
		{
			get
			{
				if (Router == null || Router.ConnectionState != ConnectionStateType.Connected)
					return false;

				return true;
			}
		}
		/// <summary>
		/// Each router port property reads 0 when there is no router and ignores writes in that
		/// case; the same holds for the FTP, SSH, Telnet, Winbox and web page ports below.
		/// </summary>
		public int RouterControlPort
		{
			get
			{
				if (Router == null)
					return 0;

				return Router.RemotePort;
			}
			set
			{
				if (Router != null)
					Router.RemotePort = value;
			}
		}
        public int RouterFtpPort
        {
            get
            {
                if (Router == null)
                    return 0;

                return Router.FtpPort;
            }
            set
            {
                if (Router != null)
                    Router.FtpPort = value;
            }
        }
        public int RouterSshPort
        {
            get
            {
                if (Router == null)
                    return 0;

                return Router.SshPort;
            }
            set
            {
                if (Router != null)
                    Router.SshPort = value;
            }
        }
        public int RouterTelnetPort
        {
            get
            {
                if (Router == null)
                    return 0;

                return Router.TelnetPort;
            }
            set
            {
                if (Router != null)
                    Router.TelnetPort = value;
            }
        }
        public int RouterWinboxPort
        {
            get
            {
                if (Router == null)
                    return 0;

                return Router.WinboxPort;
            }
            set
            {
                if (Router != null)
                    Router.WinboxPort = value;
            }
        }
        public int RouterWebPagePort
        {
            get
            {
                if (Router == null)
                    return 0;

                return Router.WebPagePort;
            }
            set
            {
                if (Router != null)
                    Router.WebPagePort = value;
            }
        }

		/// <summary>
		/// The streamer must be Connected, and a device flagged HasRouter also needs a router
		/// object that is Connected. Example: an MNS whose router dropped reports the streamer as
		/// not connected even if the streamer's own state is Connected.
		/// </summary>
		public override bool AudioStreamerConnected
		{
			get
			{
				if (AudioStreamer == null || AudioStreamer.ConnectionState != ConnectionStateType.Connected)
				{
					return false;
				}
				else if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// must implement serializable to support "override"
		/// </summary>
		[XmlIgnore]
		public override AudioFilePlaybackStatusType AudioFilePlaybackStatus
		{
			// While the notifier has audio active its status is reported; otherwise the base value
			// is reported. The setter always updates the base value and also the notifier while
			// that notifier is active.
			get
			{
				if (HasMassNotifier && MassNotifier.AudioActive)
					return MassNotifier.AudioFilePlaybackStatus;
				else
					return base.AudioFilePlaybackStatus;
			}
			set
			{
				base.AudioFilePlaybackStatus = value;

				if (HasMassNotifier && MassNotifier.AudioActive)
				{
					MassNotifier.AudioFilePlaybackStatus = value;
				}
			}
		}

		/// <summary>
		/// Created or replaced only by AddDevice for DeviceTypes.TELVOTEC_MNS and cleared by
		/// RemoveDevice. HasMassNotifier is also set by InitializeTelvotecDeviceType from the type
		/// alone.
		/// </summary>
		public ITelvotecMassNotificationNetworkDevice MassNotifier
		{
			get;
			private set;
		}
		public bool HasMassNotifier
		{
			get;
			private set;
		}
		/// <summary>
		/// Same rule as AudioStreamerConnected: a device flagged HasRouter needs its router
		/// connected too.
		/// </summary>
		public bool MassNotifierConnected
		{
			get
			{
				if (MassNotifier == null || MassNotifier.ConnectionState != ConnectionStateType.Connected)
				{
					return false;
				}
				else if (HasRouter && (Router == null || Router.ConnectionState != ConnectionStateType.Connected))
				{
					return false;
				}

				return true;
			}
		}
		/// <summary>
		/// Reads 0 and ignores writes when there is no notifier, like the web page port below.
		/// </summary>
		public int MassNotifierPort
		{
			get
			{
				if (MassNotifier == null)
					return 0;

				return MassNotifier.RemotePort;
			}
			set
			{
				if (MassNotifier != null)
					MassNotifier.RemotePort = value;
			}
		}
		public int MassNotifierWebPagePort
		{
			get
			{
				if (MassNotifier == null)
					return 0;

				return MassNotifier.WebPagePort;
			}
			set
			{
				if (MassNotifier != null)
					MassNotifier.WebPagePort = value;
			}
		}

		public MassNotificationLibrary.Protocol.Telvotec.StatusType MnsStatus
		{
			// Builds a new StatusType on every call. With a notifier it copies the notifier's
			// status. Otherwise it synthesises one: for volume 62.7, Attenuation is (int)37.3 = 37
			// and EndpointVolume is (int)62.7 = 62. For TELVOTEC_360X and TELVOTEC_MNS_7U,
			// AmplifiersOn comes from PIO17 when the controller has the custom-firmware interface.
			get
			{
				MassNotificationLibrary.Protocol.Telvotec.StatusType status = null;

				if (HasMassNotifier)
				{
					status = new MassNotificationLibrary.Protocol.Telvotec.StatusType(MassNotifier.Status);
				}
				else
				{
					status = new MassNotificationLibrary.Protocol.Telvotec.StatusType();

					status.Attenuation = (int)(100 - VolumePercentage);
					status.EndpointVolume = (int)VolumePercentage;
					status.StatusFlags.MuteEnable = Mute;
					status.StatusFlags.RepeatEnabled = Repeat;

					if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
						TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
					{
						if (Barix != null)
						{
							IBarixControllerCustomTelvotecFirmware customTelvotecFW = Barix.AudioController as IBarixControllerCustomTelvotecFirmware;
							if (customTelvotecFW != null)
							{
								status.StatusFlags.AmplifiersOn = customTelvotecFW.PIO17;
							}
						}
					}
				}

				// Applied in both branches, so AudioActive always reflects this composite device
				// rather than the notifier's own flag.
				status.StatusFlags.AudioActive = AudioActive;

				return status;
			}
		}
		/// <summary>
		/// The only amplifier this device exposes is the mass notifier seen through
		/// IAudioAmplifierNetworkDevice. It is null when there is no notifier or when the notifier
		/// does not implement that interface.
		/// </summary>
		public IAudioAmplifierNetworkDevice AudioAmplifier
		{
			get
			{
				return MassNotifier as IAudioAmplifierNetworkDevice;
			}
		}
		public bool HasAudioAmplifier
		{
			get
			{
				if (AudioAmplifier == null)
				{
					return false;
				}
				
				return true;
			}
		}
		public bool AudioAmplifierConnected
		{
			get
			{
				// Without an amplifier view this is false; otherwise only the amplifier's own
				// connection state counts, with no router check.
				if (HasAudioAmplifier == false)
				{
					return false;
				}

				return  AudioAmplifier.ConnectionState == ConnectionStateType.Connected;
			}
		}

		/// <summary>
		/// Pan-tilt support is fixed off: the controller is always null and both flags are always
		/// false, so the pan-tilt block in UpdateCompositeProperties never runs for this class.
		/// </summary>
		[XmlIgnore]
		public IPanTiltDevice PanTiltController
		{
			get
			{
				return null;
			}
		}
		[XmlIgnore]
		public bool HasPanTilt
		{
			get
			{
				return false;
			}
		}
		[XmlIgnore]
		public bool PanTiltControllerConnected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Camera members are fixed to null and false, so the camera block in
		/// UpdateCompositeProperties never adds an entry.
		/// </summary>
		[XmlIgnore]
		public ViscaCameraNetworkDevice CameraController
		{
			get
			{
				return null;
			}
		}
		[XmlIgnore]
		public bool HasCameraController
		{
			get
			{
				return false;
			}
		}
		[XmlIgnore]
		public bool CameraControllerConnected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Spotlight members are fixed to null and false, so the spotlight block in
		/// UpdateCompositeProperties never runs.
		/// </summary>
		[XmlIgnore]
		public IMaxaBeamNetworkDevice Spotlight
		{
			get
			{
				return null;
			}
		}
		[XmlIgnore]
		public bool HasSpotlight
		{
			get
			{
				return false;
			}
		}
		[XmlIgnore]
		public bool SpotlightConnected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Laser members are fixed to null and false, so the laser block in
		/// UpdateCompositeProperties never runs.
		/// </summary>
		[XmlIgnore]
		public ILaserNetworkDevice Laser
		{
			get
			{
				return null;
			}
		}
		[XmlIgnore]
		public bool HasLaser
		{
			get
			{
				return false;
			}
		}
		[XmlIgnore]
		public bool LaserConnected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Serial port server members are fixed to null and false, so no serial port server entry
		/// is ever produced.
		/// </summary>
		[XmlIgnore]
		public LantronixTelnetDevice SerialPortServer
		{
			get
			{
			 	return null;
			}
		}
		[XmlIgnore]
		public bool HasSerialPortServer
		{
			get
			{
				return false;
			}
		}
		[XmlIgnore]
		public bool SerialPortServerConnected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Video streamer members are fixed to null and false, so no video streamer entry is ever
		/// produced.
		/// </summary>
		[XmlIgnore]
		public VideoStreamerDevice VideoStreamer
		{
			get
			{
				return null;
			}
		}
		[XmlIgnore]
		public bool HasVideoStreamer
		{
			get
			{
				return false;
			}
		}
		[XmlIgnore]
		public bool VideoStreamerConnected
		{
			get
			{
				return false;
			}
		}

		public TelvotecMnsDevice()
			: base()
		{
            // This constructor creates no units itself and only loads the option settings after
            // the base constructor.
            string methodName = "::TelvotecMnsDevice()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			LoadOptionSettings();
		}

		public TelvotecMnsDevice(TelvotecDeviceTypes telvotecDeviceType)
			: base(telvotecDeviceType)
		{
            // The type goes to the base constructor; this body only traces and loads option
            // settings.
            string methodName = "::TelvotecMnsDevice(TelvotecDeviceTypes)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			LoadOptionSettings();
		}
		public TelvotecMnsDevice(TelvotecDeviceTypes telvotecDeviceType, IDiscoveryResponse discoveryResponse)
			: base(telvotecDeviceType)
		{
            string methodName = "::TelvotecMnsDevice(TelvotecDeviceTypes, IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// Settings are loaded inside telvotecFromDiscovery, before the discovered address is
			// applied.
			telvotecFromDiscovery(discoveryResponse);
		}
		/// <summary>
		/// GetTelvotecDeviceType maps this response to TELVOTEC_MNS, so the router, notifier and
		/// streamer exist before telvotecFromDiscovery runs. That order matters because
		/// telvotecFromDiscovery only writes to units whose Has flag is set.
		/// </summary>
		public TelvotecMnsDevice(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
			: base()
		{
            string methodName = "::TelvotecMnsDevice(MikroTikDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			CreateTelvotecDeviceType(GetTelvotecDeviceType(mikroTikDiscoveryResponse));
			telvotecFromDiscovery(mikroTikDiscoveryResponse);
		}
        public TelvotecMnsDevice(BarixDiscoveryResponse barixDiscoveryResponse)
            : base()
        {
            string methodName = className + "::TelvotecMnsDevice(BarixDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, methodName);

			// The type is worked out from the streamer discovery response and its units are
			// created before the discovered identity is applied to them.
			CreateTelvotecDeviceType(GetTelvotecDeviceType(barixDiscoveryResponse));
			telvotecFromDiscovery(barixDiscoveryResponse);
        }
        public TelvotecMnsDevice(IDiscoveryResponse discoveryResponse)
            : base()
        {
            string methodName = className + "::TelvotecMnsDevice(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, methodName);

            // Dispatches on the runtime type of the response. Any other response throws
            // NotSupportedException before any unit is created.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                MikroTikDiscoveryResponse response = discoveryResponse as MikroTikDiscoveryResponse;

				CreateTelvotecDeviceType(GetTelvotecDeviceType(response));
				telvotecFromDiscovery(response);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                BarixDiscoveryResponse response = discoveryResponse as BarixDiscoveryResponse;

				CreateTelvotecDeviceType(GetTelvotecDeviceType(response));
				telvotecFromDiscovery(response);
            }
            else
            {
                throw new NotSupportedException();
            }
        }
		public TelvotecMnsDevice(ITelvotecDevice telvotec)
			: base(telvotec)
		{
            string methodName = "::TelvotecMnsDevice(TelvotecDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// Units for the source's type are built before anything is copied. For Custom,
			// CreateTelvotecDeviceType adds none, so the block below adds one unit for each unit
			// the source holds and that sets the Has flags the copy steps test.
			CreateTelvotecDeviceType(telvotec.TelvotecType);
			LoadOptionSettings();

			if (telvotec is ITelvotecMnsDevice)
			{
				ITelvotecMnsDevice mns = telvotec as ITelvotecMnsDevice;

				// Restore devices if a custom type
				if (TelvotecType == TelvotecDeviceTypes.Custom)
				{
					if (mns.AudioStreamer != null)
					{
						AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
					}
					if (mns.Router != null)
					{
						AddDevice(DeviceTypes.MikroTik_Router);
					}
					if (mns.MassNotifier != null)
					{
						AddDevice(DeviceTypes.TELVOTEC_MNS);
					}
				}

				// Each copy step runs only when this device has the unit and expects the source to
				// hold a matching one, which holds when the source is of the same type.
				if (HasAudioStreamer)
				{
					AudioStreamer.RemoteIpAddress = mns.AudioStreamer.RemoteIpAddress;
					AudioStreamer.RemotePort = mns.AudioStreamer.RemotePort;
					AudioStreamer.MacAddress = mns.AudioStreamer.MacAddress;
					AudioStreamer.DeviceName = mns.AudioStreamer.DeviceName;
					AudioStreamer.DeviceDescription = mns.AudioStreamer.DeviceDescription;
					AudioStreamer.WebPagePort = mns.AudioStreamer.WebPagePort;
				}
				if (HasRouter)
				{
					Router.RemoteIpAddress = mns.Router.RemoteIpAddress;
					Router.RemotePort = mns.Router.RemotePort;
					Router.MacAddress = mns.Router.MacAddress;
					Router.DeviceName = mns.Router.DeviceName;
					Router.DeviceDescription = mns.Router.DeviceDescription;
					Router.WebPagePort = mns.Router.WebPagePort;
				}
				if (HasMassNotifier)
				{
					MassNotifier.RemoteIpAddress = mns.MassNotifier.RemoteIpAddress;
					MassNotifier.RemotePort = mns.MassNotifier.RemotePort;
					MassNotifier.MacAddress = mns.MassNotifier.MacAddress;
					MassNotifier.DeviceName = mns.MassNotifier.DeviceName;
					MassNotifier.DeviceDescription = mns.MassNotifier.DeviceDescription;
					MassNotifier.WebPagePort = mns.MassNotifier.WebPagePort;
				}
			}
			else if (telvotec is ITelvotecRxDevice)
			{
				// An RX source has no mass notifier, so only the streamer and router are restored
				// and copied.
				ITelvotecRxDevice rx = telvotec as ITelvotecRxDevice;

				// Restore devices if a custom type
				if (TelvotecType == TelvotecDeviceTypes.Custom)
				{
					if (rx.AudioStreamer != null)
					{
						AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
					}
					if (rx.Router != null)
					{
						AddDevice(DeviceTypes.MikroTik_Router);
					}
				}

				if (HasAudioStreamer)
				{
					AudioStreamer.RemoteIpAddress = rx.AudioStreamer.RemoteIpAddress;
					AudioStreamer.RemotePort = rx.AudioStreamer.RemotePort;
					AudioStreamer.MacAddress = rx.AudioStreamer.MacAddress;
					AudioStreamer.DeviceName = rx.AudioStreamer.DeviceName;
					AudioStreamer.DeviceDescription = rx.AudioStreamer.DeviceDescription;
					AudioStreamer.WebPagePort = rx.AudioStreamer.WebPagePort;
				}
				if (HasRouter)
				{
					Router.RemoteIpAddress = rx.Router.RemoteIpAddress;
					Router.RemotePort = rx.Router.RemotePort;
					Router.MacAddress = rx.Router.MacAddress;
					Router.DeviceName = rx.Router.DeviceName;
					Router.DeviceDescription = rx.Router.DeviceDescription;
					Router.WebPagePort = rx.Router.WebPagePort;
				}
			}

			// The top-level identity is copied last, after every unit has its own address and
			// port.
			RemoteIpAddress = telvotec.RemoteIpAddress;
			MacAddress = telvotec.MacAddress;
			DeviceName = telvotec.DeviceName;
			RemotePort = telvotec.RemotePort;
		}

        /// <summary>
        /// determine telvotec device type from discovery response
        /// </summary>
        /// <param name="discoveryResponse">discovery response</param>
        /// <returns>telvotec device type</returns>
        public static TelvotecDeviceTypes GetTelvotecDeviceType(IDiscoveryResponse discoveryResponse)
        {
            // Every router discovery response maps to TELVOTEC_MNS, so discovery through the
            // router never yields TELVOTEC_MNS_7U. Other responses are classified by
            // TelvotecNetworkDevice's own GetTelvotecDeviceType.
            string methodName = "::GetTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);
 
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
				return TelvotecDeviceTypes.TELVOTEC_MNS;
            }

            return TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse);
        }
		/// <summary>
		/// adds a device
		/// <remarks>does not include initial configuration data, so copying is necessary</remarks> 
		/// </summary>
		/// <param name="deviceType">device type</param>
		public override void AddDevice(DeviceTypes deviceType)
		{
			string methodName = "::AddDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// The base class handles the type first. Unsupported types below therefore throw only
			// after base.AddDevice has run, and for the streamer this class only adjusts timing
			// afterwards.
			base.AddDevice(deviceType);

			switch (deviceType)
			{
				case DeviceTypes.Axis_Video_Streamer:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
					if (AudioStreamer == null)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIds.InvalidOperation, className + methodName + ": AudioStreamer == null");
					}
					else
					{
						// PowerOnConnectDelay ends at the value set by the last unit added.
						// InitializeTelvotecDeviceType sets it again for each type.
						PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_360X;
						// Keeps the longest reset interval of all units added so far; for example
						// 30 with a streamer at 60 becomes 60. RemoveDevice never lowers it again.
						DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, AudioStreamer.DeviceResetTimerInterval);
					}
					break;

				case DeviceTypes.Maxa_Beam_Spotlight:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.MikroTik_Router:
					if (Router != null)
					{
						// An existing router is taken out of deviceList and disposed before its
						// replacement is built, so the list never holds two routers or a disposed
						// one.
						deviceList.Remove(Router);
						Router.Dispose();
						Router = null;
					}
					// The new router starts at this device's current RemoteIpAddress, which is why
					// the constructors copy unit addresses only after the units exist.
					Router = new MikroTikRouterDevice();
					Router.Parent = this;
					Router.RemoteIpAddress = RemoteIpAddress;
					Router.PropertyChanged += router_PropertyChanged;
					Router.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
					Router.MessageReceived += EventHandlerMessageReceived;
					Router.MessageSent += EventHandlerMessageSent;
					Router.DataStatsTimerInterval = 0.0;	// Turn this off for LRADs.
					deviceList.Add(Router);

					// The DeviceList event is raised before HasRouter becomes true, so listeners
					// that react to it still see the earlier flag. The notifier case below behaves
					// the same way.
					HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
					HasRouter = true;
					DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, Router.DeviceResetTimerInterval);
					break;

				case DeviceTypes.Moxa_Pan_and_Tilt:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.SAM_Audio_Amplifier:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.Sony_Visca_Camera_Controller:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.Lantronix_Serial_Port_Server:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.Priletra_Systems_Laser:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.TELVOTEC_Laser:
					throw new NotSupportedException(className + methodName + ": " + deviceType.ToString());

				case DeviceTypes.TELVOTEC_MNS:
					if (MassNotifier != null)
					{
						deviceList.Remove(MassNotifier);
						MassNotifier.Dispose();
						MassNotifier = null;
					}
					// Replaced the same way as the router: any old notifier is removed from
					// deviceList and disposed, then the new one is created, wired to this device's
					// handlers and appended.
					MassNotifier = new TelvotecMassNotificationNetworkDevice();
					MassNotifier.Parent = this;
					MassNotifier.RemoteIpAddress = RemoteIpAddress;
					MassNotifier.PropertyChanged += new PropertyChangedEventHandler(massNotifier_PropertyChanged);
					MassNotifier.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
					MassNotifier.MessageReceived += EventHandlerMessageReceived;
					MassNotifier.MessageSent += EventHandlerMessageSent;
					deviceList.Add(MassNotifier);

					HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
					HasMassNotifier = true;
					// Example for TELVOTEC_MNS, which adds router, notifier and streamer in that
					// order: the notifier sets the MNS delay and the streamer then sets the 360X
					// delay.
					PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;
					DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, MassNotifier.DeviceResetTimerInterval);
					break;

				// Unknown type values are only logged; no unit is created.
				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName);
					break;
			}
		}
		public override void RemoveDevice(DeviceTypes deviceType)
		{
			string methodName = "::RemoveDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// With no device list there is nothing to remove and the call only logs a warning.
			if (deviceList == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName);
				return;
			}

			switch (deviceType)
			{
				// Types this class never creates are accepted silently; only values outside the
				// listed cases are logged.
				case DeviceTypes.Axis_Video_Streamer:
					break;

				case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
					// For each supported unit: remove it from deviceList, dispose it, clear the
					// reference and raise DeviceList. The Has flag is cleared even when the unit
					// was already null.
					if (AudioStreamer != null)
					{
						deviceList.Remove(AudioStreamer);
						AudioStreamer.Dispose();
						AudioStreamer = null;
						HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
					}
					HasAudioStreamer = false;
					break;

				case DeviceTypes.Maxa_Beam_Spotlight:
					break;

				case DeviceTypes.MikroTik_Router:
					if (Router != null)
					{
						deviceList.Remove(Router);
						Router.Dispose();
						Router = null;
						HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
					}
					HasRouter = false;
					break;

				case DeviceTypes.Moxa_Pan_and_Tilt:
					break;

				case DeviceTypes.SAM_Audio_Amplifier:
					break;

				case DeviceTypes.Sony_Visca_Camera_Controller:
					break;

				case DeviceTypes.Lantronix_Serial_Port_Server:
					break;

				case DeviceTypes.Priletra_Systems_Laser:
					break;

				case DeviceTypes.TELVOTEC_Laser:
					break;

				case DeviceTypes.TELVOTEC_MNS:
					if (MassNotifier != null)
					{
						deviceList.Remove(MassNotifier);
						MassNotifier.Dispose();
						MassNotifier = null;
						HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
					}
					HasMassNotifier = false;
					break;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName);
					break;
			}
		}
		public override void SetDeviceIndex(DeviceTypes deviceType, int index)
		{
			// Moves one unit to a new position in deviceList. Only the streamer, router and
			// notifier types are accepted, and any other type or a missing unit is logged and
			// ignored.
			string methodName = "::SetDeviceIndex";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			if (deviceList == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName);
				return;
			}

			ICommunicationsDevice device = null;

			switch (deviceType)
			{
				case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
					device = AudioStreamer;
					break;

				case DeviceTypes.MikroTik_Router:
					device = Router;
					break;

				case DeviceTypes.TELVOTEC_MNS:
					device = MassNotifier;
					break;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName);
					return;
			}

			if (device == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName);
				return;
			}

			// The unit is removed before the insert, so index counts positions in the shortened
			// list. Example: [Router, Notifier, Streamer] with the streamer moved to 0 gives
			// [Streamer, Router, Notifier].
			deviceList.Remove(device);
			deviceList.Insert(index, device);

			HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
		}

        /// <summary>
        /// Reloads global settings into this device and then reloads each unit's own settings. Each
        /// unit's address and port are put back afterwards, and every unit's own reconnect is
        /// switched off, so reconnecting is started only by this device's handlers through
        /// ReconnectInBackground.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            LogDataStats = CommonLibrary.DataManager.Instance.SettingLogDataStats;

            // Pinging is stopped first so the new rate takes effect. It restarts only if it was
            // running before and availability tracking is still enabled. Example: a rate setting
            // of 5 becomes 5000.
            bool pingTimerStarted = IsPinging;
            StopPing();
            PingProperties.Rate = CommonLibrary.DataManager.Instance.SettingAvailabilityPingRate * 1000;
            if (pingTimerStarted && CommonLibrary.DataManager.Instance.SettingAvailabilityTrackingEnabled)
            {
                StartPing();
            }

            string terminateAudioStreamOption = DataManager.Instance.SettingTerminateAudioStreamOption;
            TerminateAudioStreamOptionsType option = TerminateAudioStreamOptionsType.Never;
            // Enum.TryParse is case-sensitive, so a stored value in the wrong case falls back to
            // Never with a warning. A numeric string parses even when no member has that value.
            if (Enum.TryParse(terminateAudioStreamOption, out option) == false)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName + ": invalid TerminateAudioStreamOption loaded: " + terminateAudioStreamOption);
                TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;
            }
            else
            {
                TerminateAudioStreamOption = option;
            }

            ReconnectLostConnection = CommonLibrary.DataManager.Instance.SettingReconnectLostConnection;
            ReconnectLostConnectionDelay = CommonLibrary.DataManager.Instance.SettingReconnectLostConnectionDelay;

            // When called before any unit exists, only the device-level settings above are loaded.
            if (deviceList == null)
                return;

            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
				foreach (INetworkDevice device in deviceList)
                {
                    // The address, port and web port are captured before the unit's own
                    // LoadOptionSettings so the discovered or configured values survive it.
                    int webPort = device.WebPagePort;
                    string ipAddress = device.RemoteIpAddress;
                    int port = device.RemotePort;
                    device.LoadOptionSettings();
                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = port;
                    // Only a web port that was 0 is written back; a non-zero port keeps whatever
                    // the unit's LoadOptionSettings set.
                    if (webPort == 0)
                    {
                        device.WebPagePort = webPort;
                    }
                    if (device is IControlDevice)
                    {
                        IControlDevice d = device as IControlDevice;
                        d.ReconnectLostConnection = false;
                        d.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
            }
            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                // TELVOTEC_Streamer handles AudioStreamer alone and expects it to exist. It also
                // keeps the stream protocol and the Barix control port and control protocol across
                // the reload.
                var device = AudioStreamer;

                int webPort = device.WebPagePort;
                string ipAddress = device.RemoteIpAddress;
                int port = device.RemotePort;
				NetworkProtocolType networkProtocol = device.NetworkProtocol;
				int controlPort = 0;
				NetworkProtocolType controlNetworkProtocol = NetworkProtocolType.unknown;
                if (Barix != null)
				{
					controlPort = Barix.ControlPort;
					controlNetworkProtocol = Barix.ControlNetworkProtocol;
				}

				device.LoadOptionSettings();
                device.RemoteIpAddress = ipAddress;
                device.RemotePort = port;
				device.NetworkProtocol = networkProtocol;
				if (Barix != null)
				{
					Barix.ControlPort= controlPort;
					Barix.ControlNetworkProtocol= controlNetworkProtocol;
				}
				if (webPort == 0)
                {
                    device.WebPagePort = webPort;
                }
                device.ReconnectLostConnection = false;
                device.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
            }
            else
			{
				foreach (INetworkDevice device in deviceList)
                {
                    int webPort = device.WebPagePort;
                    string ipAddress = device.RemoteIpAddress;
                    int port = device.RemotePort;
                    int rtpStreamPort = 0;

                    // For streaming units on the other built-in types, the RTP stream port is also
                    // kept across the reload.
                    if (device is BarixStreamingDevice)
                    {
                        rtpStreamPort = ((BarixStreamingDevice)device).RtpStreamPort;
                    }

                    device.LoadOptionSettings();
                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = port;

                    if (device is BarixStreamingDevice)
                    {
                        ((BarixStreamingDevice)device).RtpStreamPort = rtpStreamPort;
                    }

                    if (webPort == 0)
                    {
                        device.WebPagePort = webPort;
                    }
                    if (device is IControlDevice)
                    {
                        IControlDevice d = device as IControlDevice;
                        d.ReconnectLostConnection = false;
                        d.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
			}

			// Matches what CreateTelvotecDeviceType sets for TELVOTEC_MNS, so reloading settings
			// also refreshes the streamer's playback delay from the mass-notification settings.
			if (HasAudioStreamer && HasMassNotifier)
			{
                AudioStreamer.PlaybackDelay = MassNotificationLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
			}
        }
        /// <summary>
        /// Sends a network change through the router when there is one, otherwise through the
        /// streamer; the chosen unit must be connected. UpdateConfigurationData and
        /// ipAddressUpdated are recorded before the change is sent. router_PropertyChanged later
        /// uses them to reopen the connection at the new address once the router drops.
        /// </summary>
        public override void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            string methodName = "::UpdateConfiguration";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            if (HasRouter)
            {
                if (RouterConnected == false)
                {
                    throw new InvalidOperationException("Router not connected");
                }

                try
                {
                    UpdateConfigurationData = new UpdateConfigurationDataType(Router, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    // Only an address change sets the flag. A change of name, mask, gateway or
                    // DHCP mode alone does not trigger the close-and-reconnect path.
                    if (remoteIpAddress != Router.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    }
                    Router.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    // On failure both are cleared, so a later router event does not act on a
                    // change that was never applied, and the exception is passed on.
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else if (HasAudioStreamer)
            {
                if (AudioStreamerConnected == false)
                {
                    throw new InvalidOperationException("Audio streamer not connected");
                }

                try
                {
                    UpdateConfigurationData = new UpdateConfigurationDataType(Barix, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    if (remoteIpAddress != AudioStreamer.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    }
                    ((IAudioControllerDevice)AudioStreamer).UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else
            {
                throw new NotSupportedException("No valid device to configure");
            }
        }
		/// <summary>
		/// This overload, which also carries a web server port and three URLs, goes only to the
		/// streamer; a device without a streamer throws NotSupportedException.
		/// </summary>
		public override void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration,
						int webServerPort, string url1, string url2, string url3)
		{
            string methodName = "::UpdateConfiguration";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			if (HasAudioStreamer)
			{
                if (AudioStreamerConnected == false)
                {
                    throw new InvalidOperationException("Audio streamer not connected");
                }

				try
				{
					UpdateConfigurationData = new UpdateConfigurationDataType(Barix, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
					if (remoteIpAddress != AudioStreamer.RemoteIpAddress)
					{
						ipAddressUpdated = true;
					}
					((IAudioControllerDevice)AudioStreamer).UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration, webServerPort, url1, url2, url3);
				}
				catch (Exception ex)
				{
					UpdateConfigurationData = null;
					ipAddressUpdated = false;
					throw ex;
				}
			}
			else
			{
				throw new NotSupportedException("No valid device to configure");
			}
		}

		public override void Stop()
		{
            string methodName = "::Stop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// A connected notifier is stopped before the base Stop, which handles the rest of the
			// device.
			if (MassNotifierConnected)
			{
				MassNotifier.Stop();
			}

			base.Stop();
		}
		/// <summary>
		/// play remote file at the given speaker volume
		/// </summary>
		/// <param name="fileName">name of file on device</param>
		/// <param name="volumePercentage">volume percentage</param>
		public void PlayRemoteFile(string fileName, int volumePercentage)
		{
			string methodName = "::PlayRemoteFile";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// Goes through the VolumePercentage setter, which drops the value while NotConnected,
			// so playback may then go on at the previous volume.
			VolumePercentage = volumePercentage;

			PlayRemoteFile(fileName);
		}
		/// <summary>
		/// play remote file with option to set speaker volume and repeat
		/// </summary>
		/// <param name="fileName">name of file on device</param>
		/// <param name="setVolume">true to set speaker volume before play</param>
		/// <param name="volumePercentage">volume percentage</param>
		/// <param name="setRepeat">true to set repeat playback</param>
		/// <param name="repeat">true to repeat playback</param>
		public void PlayRemoteFile(string fileName, bool setVolume = false, int volumePercentage = 0,
								   bool setRepeat = false, bool repeat = false)
		{
			string methodName = "::PlayRemoteFile";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// When setVolume or setRepeat is false, the matching argument is ignored and the
			// current setting is kept.
			if (setVolume)
			{
				VolumePercentage = volumePercentage;
			}

			if (setRepeat)
			{
				Repeat = repeat;
			}

			PlayRemoteFile(fileName);
		}
		/// <summary>
		/// Plays a file that has previously been added to the remote audio file list.
		/// </summary>
		/// <param name="fileName">
		/// Expected to match the Name or Key of an element of the remote audio file list (case-insensitive).
		/// </param>
		public void PlayRemoteFile(string fileName)
		{
			string methodName = "::PlayRemoteFile";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// An empty name is rejected the same way as null.
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException(className + methodName + ": fileName == null");
			}

            // With a notifier, the file must appear in the notifier's own RemoteAudioFiles, not
            // the local copy. The match ignores case and uses the first entry whose Name, or
            // failing that whose Key, equals the request; nothing matching throws
            // FileNotFoundException.
            if (HasMassNotifier)
            {
				if (MassNotifierConnected == false)
				{
					throw new InvalidOperationException(className + methodName + ": Mass Notifier Not Connected");
				}

				if (MassNotifier.RemotePlaybackActive)
				{
					throw new InvalidOperationException(className + methodName + ": RemotePlaybackActive == true");
				}

                // Both sides are lowered with ToLower in the same culture, so the comparison is a
                // whole-string match that ignores case.
                string strLower = fileName.ToLower();

                foreach (AudioFileInfoType info in MassNotifier.RemoteAudioFiles)
                {
                    // Within each entry Name is tried before Key, and entries are tried in list
                    // order. Example: entries A (Name "x", Key "y") and B (Name "y"): a request
                    // for "y" plays A by key, because A is reached first.
                    if (!string.IsNullOrEmpty(info.Name) && (info.Name.ToLower() == strLower))
                    {
                        MassNotifier.PlayRemoteAudioFileByName(info.Name);
                        Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.EventIds.TimeStart, EndpointDescription + ": TelvotecMnsDevice" + methodName + ": " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + ": " + fileName);
                        return;
                    }
                    
                    if (!string.IsNullOrEmpty(info.Key) && (info.Key.ToLower() == strLower))
                    {
                        MassNotifier.PlayRemoteAudioFileByKey(info.Key);
                        Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.EventIds.TimeStart, EndpointDescription + ": TelvotecMnsDevice" + methodName + ": " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + ": " + fileName);
                        return;
                    }
                }
                
                throw new FileNotFoundException(className + methodName + ": remote file name not found: " + fileName);
            }

			// HasMassNotifier == false.

			if (AudioStreamerConnected == false)
			{
				throw new InvalidOperationException(className + methodName + ": Audio Streamer Not Connected");
			}

			// Without a notifier, only the streamer's custom firmware can play stored files; any
			// other firmware throws NotSupportedException.
			if (AudioStreamer.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
			{
				throw new NotSupportedException(className + methodName + ": Firmware does not support remote playback");
			}

			// Power on connected amplifiers.
			if (AudioStreamer.PlaybackDelay > 0)
			{
				// CreateTelvotecDeviceType sets PlaybackDelay to 0 for TELVOTEC_Streamer, so that
				// type never powers the streamer on here.
				AudioStreamer.PowerState = true;
			}

			// With no Barix object the method returns without playing and without an exception.
			if (Barix != null)
			{
				Barix.PlayRemoteFile(fileName);
				Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.EventIds.TimeStart, className + methodName + ": " + EndpointDescription + ": Stream: " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + ": " + fileName + ", delay: " + AudioStreamer.PlaybackDelay.ToString());
			}
		}
		/// <summary>
		/// add a remote audio file
		/// <remarks>transfers the file to the mass notification system and adds it to the available remote file choices</remarks>
		/// </summary>
		/// <param name="localFilePath">name of file on local device</param>
		public void AddRemoteAudioFile(string localFilePath, string description = "")
		{
			string methodName = "::AddRemoteAudioFile";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// Checks run in order: argument, notifier connection, playback, then an existing
			// transfer; the first failure throws InvalidOperationException after a trace.
			if (string.IsNullOrEmpty(localFilePath))
			{
				throw new ArgumentNullException(className + methodName);
			}

			if (MassNotifierConnected == false)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIds.InvalidOperation, className + methodName + ": Mass Notifier Not Connected");
				throw new InvalidOperationException(className + methodName + ": MassNotifierConnected == false");
			}

			// Uses the composite RemotePlaybackActive, which also counts a local file playing on
			// the streamer; RemoveRemoteAudioFile checks only the notifier.
			if (RemotePlaybackActive == true)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, EndpointDescription + ": TelvotecMnsDevice" + methodName + ": transfer failed because audio is active");
				throw new InvalidOperationException(className + methodName + ": RemotePlaybackActive == true");
			}

			// FileTransferStatus cannot be null here, because the notifier is known to be
			// connected.
			if (FileTransferStatus.IsActive == true)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, EndpointDescription + ": TelvotecMnsDevice" + methodName + ": transfer failed because transfer already in progress");
				throw new InvalidOperationException(className + methodName + ": FtpInProgress == true");
			}

			((IRemoteAudioPlayer)MassNotifier).AddRemoteAudioFile(localFilePath, description);
		}
		/// <summary>
		/// remove a remote audio file
		/// </summary>
		/// <param name="remoteFileName">name of file on device</param>
		public void RemoveRemoteAudioFile(string remoteFileName)
		{
			string methodName = "::RemoveRemoteAudioFile";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// Same precondition order as AddRemoteAudioFile, except that playback and transfer
			// state are read from the notifier directly.
			if (string.IsNullOrEmpty(remoteFileName))
			{
				throw new ArgumentNullException(className + methodName);
			}

			if (MassNotifierConnected == false)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIds.InvalidOperation, className + methodName + ": Mass Notifier Not Connected");
				throw new InvalidOperationException(className + methodName + ": MassNotifierConnected == false");
			}

			if (MassNotifier.RemotePlaybackActive == true)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, EndpointDescription + ": TelvotecMnsDevice" + methodName + ": transfer failed because audio is active");
				throw new InvalidOperationException(className + methodName + ": RemotePlaybackActive == true");
			}

			if (MassNotifier.FileTransferStatus.IsActive == true)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, EndpointDescription + ": TelvotecMnsDevice" + methodName + ": transfer failed because transfer already in progress");
				throw new InvalidOperationException(className + methodName + ": FtpInProgress == true");
			}

			MassNotifier.RemoveRemoteAudioFile(remoteFileName);
		}
		public virtual void SetAudioFileDescription(string remoteFileName, string description)
		{
			string methodName = "::SetAudioFileDescription";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			throw new NotImplementedException(className + methodName);
		}

		#region Protected Methods

		protected override void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// The base properties are set first; everything below overrides or adds to them for
			// this class.
			base.InitializeProperties();

			// The MNS delay is the default. AddDevice and InitializeTelvotecDeviceType change it
			// for each type.
			PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;

			// Used as the element name that ends XML reading, and it matches the XmlRoot name.
			ReadXmlEndElementName = className;
			SpeakerType = SpeakerTypes.Quad_360X;
			TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;

			// The field is static, so each instance built replaces the dictionary shared by all
			// instances with an equal new one. Keys are doubles, and the int key computed in
			// SplAtOneMeter converts to them (45 becomes 45.0).
			VolumePercentageOfMaxSpl = new Dictionary<double, double>();

            VolumePercentageOfMaxSpl.Add(0, 0.0);
			VolumePercentageOfMaxSpl.Add(5, 0.13856015779092704);
			VolumePercentageOfMaxSpl.Add(10, 0.33136094674556216);
			VolumePercentageOfMaxSpl.Add(15, 0.47928994082840237);
			VolumePercentageOfMaxSpl.Add(20, 0.6109467455621301);
			VolumePercentageOfMaxSpl.Add(25, 0.7470414201183432);
			VolumePercentageOfMaxSpl.Add(30, 0.8106508875739645);
			VolumePercentageOfMaxSpl.Add(35, 0.8306213017751479);
			VolumePercentageOfMaxSpl.Add(40, 0.8498520710059172);
			VolumePercentageOfMaxSpl.Add(45, 0.875);
			VolumePercentageOfMaxSpl.Add(50, 0.8883136094674556);
			VolumePercentageOfMaxSpl.Add(55, 0.9016272189349113);
			VolumePercentageOfMaxSpl.Add(60, 0.9142011834319527);
			VolumePercentageOfMaxSpl.Add(65, 0.9267751479289941);
			VolumePercentageOfMaxSpl.Add(70, 0.9393491124260355);
			VolumePercentageOfMaxSpl.Add(75, 0.9504437869822485);
			VolumePercentageOfMaxSpl.Add(80, 0.9630177514792899);
			VolumePercentageOfMaxSpl.Add(85, 0.9844674556213018);
			VolumePercentageOfMaxSpl.Add(90, 0.9903846153846154);
			VolumePercentageOfMaxSpl.Add(95, 0.9955621301775148);
			VolumePercentageOfMaxSpl.Add(100, 1.0);

			// A new object never starts with a pending address change, so router_PropertyChanged
			// cannot reconnect before UpdateConfiguration has run.
			ipAddressUpdated = false;

            remoteAudioFiles = new List<AudioFileInfoType>();
			// Receives the copied router, streamer and notifier byte counts from the
			// PropertyChanged handlers.
			ControlDataStats = new VpnTranscieverStatistics();
		}

		protected override void OpenConnection()
		{
			string methodName = "::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// The statistics are replaced before the base class opens the connection, so counts
			// start at zero for each connection.
			ControlDataStats = new VpnTranscieverStatistics();

			base.OpenConnection();
		}
		protected override void DeviceConnect(ICommunicationsDevice device)
		{
			string methodName = "::DeviceConnect";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			base.DeviceConnect(device);
		}

		/// <summary>
		/// close connection
		/// </summary>
		/// <param name="reason">reason for close</param>
		protected override void CloseConnection(string reason)
		{
			string methodName = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// When the notifier's MuteOnClose is set, only the streamer is muted before the base
			// close runs; a device missing either unit skips this.
			if (HasAudioStreamer && HasMassNotifier)
			{
				if (MassNotifier.MuteOnClose == true)
				{
					AudioStreamer.Mute = true;
				}
			}

			base.CloseConnection(reason);
		}
		/// <summary>
		/// Adds the units for a type in a fixed order and takes the device's web port and endpoint
		/// from the unit that fronts it. The router fronts the types that have one; otherwise the
		/// streamer does, with its web port first forced to 0. Custom adds nothing and leaves units
		/// to callers, and an unknown type only gets a description.
		/// </summary>
		protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
		{
			string methodName = "::CreateTelvotecDeviceType";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			switch (telvotecDeviceType)
			{
				case TelvotecDeviceTypes.TELVOTEC_RX:
					string[] names = Enum.GetNames(typeof(DeviceTypes));
					// Adds the DeviceTypes values numbered 0 to 6 in numeric order, so which units
					// an RX gets depends on the enum's numbering.
					for (int x = 0; x <= 6; x++)
					{
						AddDevice((DeviceTypes)x);
					}
					WebPagePort = Router.WebPagePort;
					RemoteEndPoint = Router.RemoteEndPoint;
					break;

				case TelvotecDeviceTypes.TELVOTEC_MNS:
					// The router is added first, so it sits at the front of deviceList; the
					// notifier comes before the streamer, so the streamer's power-on delay is the
					// one left in place.
					AddDevice(DeviceTypes.MikroTik_Router);
					AddDevice(DeviceTypes.TELVOTEC_MNS);
					AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
					WebPagePort = Router.WebPagePort;
					RemoteEndPoint = Router.RemoteEndPoint;

					// TELVOTEC_MNS takes its playback delay from the mass-notification settings,
					// while TELVOTEC_MNS_7U and TELVOTEC_360X below use the audio streamer
					// settings.
					AudioStreamer.PlaybackDelay = MassNotificationLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
					break;

				case TelvotecDeviceTypes.TELVOTEC_MNS_7U:
					AddDevice(DeviceTypes.MikroTik_Router);
					AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
					WebPagePort = Router.WebPagePort;
					RemoteEndPoint = Router.RemoteEndPoint;

					AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
					break;

				case TelvotecDeviceTypes.TELVOTEC_360X:
					AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
					AudioStreamer.WebPagePort = 0;
					WebPagePort = AudioStreamer.WebPagePort;
					RemoteEndPoint = AudioStreamer.RemoteEndPoint;

					AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
					break;

				case TelvotecDeviceTypes.TELVOTEC_Streamer:
					AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
					AudioStreamer.WebPagePort = 0;
					WebPagePort = AudioStreamer.WebPagePort;
					RemoteEndPoint = AudioStreamer.RemoteEndPoint;

					// A streamer-only device never delays playback, which also means
					// PlayRemoteFile never powers it on first.
					AudioStreamer.PlaybackDelay = 0;
					break;

				case TelvotecDeviceTypes.Custom:
					break;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIds.InvalidOperation, className + methodName);
					DeviceDescription = "unknown device";
					break;
			}

			// The type is stored only after the units exist. Handlers read TelvotecType to choose
			// their routing.
			TelvotecType = telvotecDeviceType;
		}
		/// <summary>
		/// Sets the description and the Has flags from TelvotecType alone, without checking that
		/// the units exist. Power-on delay and reset interval are set again for the types that have
		/// a power controller.
		/// </summary>
		protected override void InitializeTelvotecDeviceType()
		{
			string methodName = "::InitializeTelvotecDeviceType";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			switch (TelvotecType)
			{
				case TelvotecDeviceTypes.TELVOTEC_RX:
					DeviceDescription = DEFAULT_TELVOTEC_RX_DEVICE_DESCRIPTION;
					HasRouter = true;
					HasMassNotifier = false;
					HasAudioStreamer = true;
					break;

				case TelvotecDeviceTypes.TELVOTEC_MNS:
					DeviceDescription = DEFAULT_TELVOTEC_MNS_DEVICE_DESCRIPTION;
					HasRouter = true;
					HasMassNotifier = true;
					HasAudioStreamer = true;
					PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;
					
					if (MassNotifier != null)
					{
						DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, MassNotifier.DeviceResetTimerInterval);
					}
					break;

				case TelvotecDeviceTypes.TELVOTEC_MNS_7U:
					DeviceDescription = DEFAULT_TELVOTEC_MNS_7U_DEVICE_DESCRIPTION;
					HasRouter = true;
					HasMassNotifier = false;
					HasAudioStreamer = true;
					PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_360X;

					if (AudioStreamer != null)
					{
						DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, AudioStreamer.DeviceResetTimerInterval);
					}
					break;

				case TelvotecDeviceTypes.TELVOTEC_360X:
					DeviceDescription = DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION;
					HasRouter = false;
					HasMassNotifier = false;
					HasAudioStreamer = true;

					PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_360X;

					if (AudioStreamer != null)
					{
						DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, AudioStreamer.DeviceResetTimerInterval);
					}
					break;

				// TELVOTEC_Streamer leaves PowerOnConnectDelay and DeviceResetTimerInterval as
				// they are.
				case TelvotecDeviceTypes.TELVOTEC_Streamer:
					DeviceDescription = DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION;
					HasRouter = false;
					HasMassNotifier = false;
					HasAudioStreamer = true;
					break;

				case TelvotecDeviceTypes.Custom:
					DeviceDescription = DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION;
					WebPagePort = 0;
					RemoteIpAddress = IPAddress.Any.ToString();
					RemotePort = 0;
					HasRouter = false;
					HasMassNotifier = false;
					HasAudioStreamer = false;
					break;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIds.InvalidOperation, className + methodName);
					DeviceDescription = "unknown device";
					break;
			}

			if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS)
			{
				PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;

				if (MassNotifier != null)
				{
					DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, MassNotifier.DeviceResetTimerInterval);
				}
			}
			else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X || TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
			{
				PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_360X;

				if (AudioStreamer != null)
				{
					DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, AudioStreamer.DeviceResetTimerInterval);
				}
			}
		}

		/// <summary>
		/// Prepares the device for configuration. The first unit is connected: the router when it
		/// is first, otherwise the streamer. Every connected unit that is not
		/// IConfigurableNetworkDevice is then closed. The call succeeds only if at least one
		/// configurable unit is left connected; otherwise ConfigureState becomes false and it
		/// throws.
		/// </summary>
		protected override void UpdateConfigureConnections()
		{
			string methodName = "::UpdateConfigureConnections";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			ICommunicationsDevice device = GetDevice(0);

			if (HasRouter && Router.Equals(device))
			{
				// Defaults to on, so the streamer is still connected when the router is not the
				// power controller, as for TELVOTEC_MNS_7U.
				bool powerState = true;

				INetworkControlDevice powerController = GetPowerControllerDevice();

				if (powerController != null && Router.Equals(powerController))
				{
					powerState = powerController.PowerState;
				}

				if (Router.NotConnected)
				{
					// A router that fails to connect is closed, ConfigureState is cleared and the
					// error is raised with the router's endpoint.
					try
					{
						Router.Connect();
					}
					catch (Exception ex)
					{
						Router.Close("Failed to connect: " + ex.ToString());

						ConfigureState = false;
						throw new Exception("Failed to connect to the router at : " + Router.RemoteEndPoint.ToString());
					}
				}

				// The streamer is connected only while the router reports power on. A streamer
				// failure here is closed and swallowed, because the router alone is enough to
				// configure.
				if (powerState)
				{
					if (HasAudioStreamer && AudioStreamer.NotConnected)
					{
						try
						{
							((ICommunicationsDevice)AudioStreamer).Connect();
						}
						catch (Exception ex)
						{
							AudioStreamer.Close("Failed to connect: " + ex.ToString());
						}
					}
				}
			}
			else if (HasAudioStreamer && ((ICommunicationsDevice)AudioStreamer).Equals(device))
			{
				if (AudioStreamer.NotConnected)
				{
					try
					{
						((ICommunicationsDevice)AudioStreamer).Connect();
					}
					catch (Exception ex)
					{
						AudioStreamer.Close("Failed to connect: " + ex.ToString());

						// When the streamer is the first unit its failure is fatal. The message
						// shows the Barix control port, or 0 when there is no Barix object.
						ConfigureState = false;
						int controlPort = 0;
                        if (Barix != null)
						{
							controlPort = Barix.ControlPort;
						}
						throw new Exception("Failed to connect to the audio streamer at : " + AudioStreamer.RemoteIpAddress + ":" + (controlPort).ToString());
					}
				}
			}

			for (int x = 0; x < deviceList.Count; x++)
			{
				// Units that cannot be configured are closed so that only configurable ones stay
				// connected during configuration.
				if (deviceList[x] is IConfigurableNetworkDevice == false && deviceList[x].NotConnected == false)
				{
					deviceList[x].Close("Configuring the TELVOTEC and " + deviceList[x].DeviceDescription + " does not need to be connected.");
				}
			}

			foreach (ICommunicationsDevice d in deviceList)
			{
				if (d is IConfigurableNetworkDevice && !d.NotConnected)
					return;
			}

			ConfigureState = false;
			throw new Exception(className + methodName + ": failed to connect to any configurable devices");
		}
		protected override INetworkControlDevice GetPowerControllerDevice()
		{
			string methodName = "::GetPowerControllerDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// TELVOTEC_MNS is powered through the router, which may be null. TELVOTEC_MNS_7U and
			// TELVOTEC_360X are powered through the streamer. PowerState and
			// UpdateConfigureConnections both handle a null result.
			switch (TelvotecType)
			{
				case TelvotecDeviceTypes.TELVOTEC_MNS:
					return Router;

				case TelvotecDeviceTypes.TELVOTEC_MNS_7U:
					return AudioStreamer;

				case TelvotecDeviceTypes.TELVOTEC_360X:
                    return AudioStreamer;

				default:
					return base.GetPowerControllerDevice();
			}
		}

		/// <summary>
		/// Rebuilds the Status text, which lists faults, and the Activity text, which lists what is
		/// happening, then publishes both. Thrown exceptions are only logged. The finally block
		/// runs UpdateStatusActivity and LogConnectionInterval after every path, including the
		/// early returns.
		/// </summary>
		protected override void UpdateCompositeProperties()
		{
			string methodName = "::UpdateCompositeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			try
			{
				{
                    // Items are joined with ". ", and commas produced by ToString calls are later
                    // turned into periods. Example: "A, B" becomes "A. B".
                    char delimeter = '.';
                    string delimeterString = delimeter.ToString() + " ";

					if (NotConnected)
					{
						Status = "Disconnected";
						Activity = "none";
						SatelliteStatus = "Disconnected";
						return;
					}

					if (ConnectionState == ConnectionStateType.Connecting)
					{
						Status = "Connecting";
						Activity = "none";
						SatelliteStatus = "Disconnected";
						return;
					}

					// The Power Off shortcut applies only to TELVOTEC_MNS and TELVOTEC_RX; other
					// types go on to list faults and activity even when PowerState reads false.
					if (PowerState == false && (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX))
					{
						Status = "Power Off";
						Activity = "none";
						SatelliteStatus = "Disconnected";
						return;
					}

					List<string> faultList = new List<string>();
					List<string> activityList = new List<string>();

					if (HasRouter)
					{
						if (Router.Reconnecting)
						{
							faultList.Add("Router Reconnecting");
						}
						else if (Router.ConnectionState == ConnectionStateType.Not_Connected || Router.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Router Disconnected");
						}
						else if (Router.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Router Connecting");
						}
						else
						{
							// A CPU load over 50 adds an activity entry. router_PropertyChanged
							// uses the same threshold and looks for the "CPU Load:" text to decide
							// when to rebuild, so the entry clears when the load falls.
							if (Router.SystemResourcePrintFields != null && Router.SystemResourcePrintFields.CpuLoad > 50)
							{
								activityList.Add("Router: CPU Load: " + Router.SystemResourcePrintFields.CpuLoad.ToString());
							}
						}
					}

					bool activity = false;

#region MNS
					if (HasMassNotifier)
					{
						if (MassNotifier.Reconnecting)
						{
							faultList.Add("Mass Notifier reconnecting");
						}
						else if (MassNotifier.ConnectionState == ConnectionStateType.Not_Connected || MassNotifier.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Mass Notifier Disconnected");
						}
						else if (MassNotifier.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Mass Notifier Connecting");
						}
						else
						{
							// Fault text is built when either the fault flags or the status flags
							// are non-zero; the fan checks run only then. Example: if
							// DeviceFaults.ToString() gives "A, B" and Fan1RotorLocked is set, "A,
							// B. Fan1RotorLocked. " becomes "A. B. Fan1RotorLocked" after the
							// comma swap and the trailing separator is cut.
							if (MassNotifier.Status.DeviceFaults.FaultFlags != 0 || MassNotifier.Status.StatusFlags.StatusFlags != 0)
							{
								string faults = string.Empty;
								try
								{
						            if (MassNotifier.Status.DeviceFaults.FaultFlags != 0)
						            {
										faults += MassNotifier.Status.DeviceFaults.ToString() + delimeterString;									
									}
									if (MassNotifier.StatusDetails.DioAlerts.Fan1RotorLocked == true)
									{
										faults += "Fan1RotorLocked" + delimeterString;
									}
									if (MassNotifier.StatusDetails.DioAlerts.Fan2RotorLocked == true)
									{
										faults += "Fan2RotorLocked" + delimeterString;
									}
									if (delimeter != ',' && faults.Contains(","))
									{
										faults = faults.Replace(',', delimeter);
									}
									if (faults.Contains(delimeterString))
									{
										faults = faults.Remove(faults.LastIndexOf(delimeterString));
									}
								}
								catch (Exception ex)
								{
									Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventIds.MethodStart, className + methodName + ": " + ex.Message);
								}
								if (string.IsNullOrEmpty(faults) == false)
								{
									faultList.Add(faults);
								}
							}

							// Starts from the status flags text. When the notifier is not playing,
							// that text is replaced by the chosen flag names, each followed by ",
							// ". Example: DiagnosticsActive and AmplifiersOn give "Diagnostics
							// Active, Amplifiers On, ", which ends as "Diagnostics Active.
							// Amplifiers On".
							if (MassNotifier.Status.StatusFlags.StatusFlags != 0)
							{
								string activities = MassNotifier.Status.StatusFlags.ToString() + delimeterString;

								try
								{
									activity = MassNotifier.RemotePlaybackActive;

						            if (activity == false)
						            {
										activities = string.Empty;

							            if (MassNotifier.Status.StatusFlags.DiagnosticsActive)
							            {
							                activities += StatusFlagsValueType.Diagnostics_Active.ToString().Replace('_', ' ') + ", ";
							            }	
							            if (MassNotifier.Status.StatusFlags.DioAlertActive)
							            {
							                activities += StatusFlagsValueType.DIO_Alerts.ToString().Replace('_', ' ') + ", ";
							            }
							            if (MassNotifier.Status.StatusFlags.AmplifiersOn)
							            {
							                activities += StatusFlagsValueType.Amplifiers_On.ToString().Replace('_', ' ') + ", ";
							            }
							            if (MassNotifier.Status.StatusFlags.FansOn)
							            {
							                activities += StatusFlagsValueType.Fans_On.ToString().Replace('_', ' ') + ", ";
							            }
							            if (MassNotifier.Status.StatusFlags.BatteriesCharging)
							            {
							                activities += StatusFlagsValueType.Batteries_Charging.ToString().Replace('_', ' ') + ", ";
							            }
						            }
						            else
						            {
										// While the notifier plays remotely, that playback counts
										// as activity only when mute is off.
										activity = !(MassNotifier.Status.StatusFlags.MuteEnable);
						            }

									if (MassNotifier.Status.StatusFlags.DioAlertActive)
									{
										string dioAlert = StatusFlagsValueType.DIO_Alerts.ToString().Replace('_', ' ');

										// The generic DIO alert item is replaced by the detailed
										// DioAlerts text. Example: "DIO Alerts, Fans On, " splits
										// into "DIO Alerts", " Fans On" and " "; the first and
										// blank items are dropped, the leading space is cut, and
										// the result is "Fans On. " followed by the details and ".
										// ".
										int index = activities.IndexOf(dioAlert);

										if (index >= 0)
										{
											string[] split = activities.Split(new char[] { ',' });
											activities = string.Empty;
											
											for (int x = 0; x < split.Length; x++)
											{
												string sub = split[x];

												if (sub == dioAlert)
												{
													continue;
												}

												if (string.IsNullOrWhiteSpace(sub))
												{
													continue;
												}

												if (sub[0] == ' ')
												{
													sub = sub.Substring(1, sub.Length - 1);
												}

												activities += sub;

												if (!activities.EndsWith(delimeterString))
												{
													activities += delimeterString;
												}
											}

											activities += MassNotifier.StatusDetails.DioAlerts.ToString() + delimeterString;
										}
									}

						            if (activities.Contains(',') && !(delimeter.Equals(',')))
						            {
						                activities = activities.Replace(',', delimeter);
						            }
						            if (activities.Contains(delimeterString))
						            {
										activities = activities.Remove(activities.LastIndexOf(delimeterString));
						            }
								}
								catch (Exception ex)
								{
									Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.EventIds.MethodStart, className + methodName + ": " + ex.Message);
								}
								if (string.IsNullOrEmpty(activities) == false)
								{
									activityList.Add(activities);
								}
							}
						}
					}
#endregion MNS

					if (HasAudioStreamer)
					{
						if (AudioStreamer.Reconnecting)
						{
							faultList.Add("Audio Streamer Reconnecting");
						}
						else if (AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected || AudioStreamer.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Audio Streamer Disconnected");
						}
						else if (AudioStreamer.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Audio Streamer Connecting");
						}
						else
						{
							// For a streamer running the custom-firmware controller, TELVOTEC_360X
							// reports amplifiers on when PIO17 is set. It reports them off only
							// when something plays or the firmware is not idle. TELVOTEC_MNS_7U
							// adds "A/C Disconnected" when PIO11 is clear and "Amplifiers On" when
							// PIO17 is set.
							IBarixControllerCustomTelvotecFirmware customTelvotecFW = Barix.AudioController as IBarixControllerCustomTelvotecFirmware;

							if (customTelvotecFW != null)
							{
								if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
								{
									if (customTelvotecFW.PIO17 == true)
									{
										activityList.Add("Amplifiers On");
									}
									else if (activity == true || customTelvotecFW.Status != BarixCustomFirmwareStatus.idle)
									{
										activityList.Add("Amplifiers Off");
									}
                                }
								else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
								{
									if (customTelvotecFW.PIO11 == false)
									{
										activityList.Add("A/C Disconnected");
									}

									if (customTelvotecFW.PIO17 == true)
									{
										activityList.Add("Amplifiers On");
									}
								}

								// Activity already found through the notifier suppresses the
								// streamer's playing entries, so "Playing Stream" is not listed
								// twice.
								if (activity == false)
								{
									if (customTelvotecFW.Status == BarixCustomFirmwareStatus.playing_live_stream)
									{
										activity = true;
										activityList.Add("Playing Stream");
									}
									else if (customTelvotecFW.Status == BarixCustomFirmwareStatus.playing_local_file)
									{
										activity = true;
										activityList.Add("Playing Local File");
									}
								}
							}
							else
							{
								// Without the custom controller, activity comes from the stream
								// state: anything other than Stopped or Paused counts as playing.
								if (AudioStreamProperties.State != AudioStateType.Stopped && AudioStreamProperties.State  != AudioStateType.Paused)
								{
									activity = true;
									activityList.Add("Playing Stream");
								}
							}
						}
					}

					// Entries are put at the front in two steps, "Repeating" first and then "Audio
					// Active", so a repeating stream reads "Audio Active. Repeating. Playing
					// Stream".
					if (activity == true)
					{
						bool add = true;

						if (Repeat)
						{
							add = true;

							foreach (string aString in activityList)
							{
								if (aString.Contains("Repeating"))
								{
									add = false;
									break;
								}
							}

							if (add)
							{
								activityList.Insert(0, "Repeating");
							}
						}

						foreach (string aString in activityList)
						{
							if (aString.Contains("Audio Active"))
							{
								add = false;
								break;
							}
						}

						if (add)
						{
							activityList.Insert(0, "Audio Active");
						}
					}

					// The amplifier is the mass notifier viewed as an amplifier, so it is checked
					// a second time here and adds "Muted" when its mute is on.
					if (HasAudioAmplifier)
					{
						if (AudioAmplifier.Reconnecting)
						{
							faultList.Add("Amplifier Reonnecting");
						}
						else if (AudioAmplifier.ConnectionState == ConnectionStateType.Not_Connected || AudioAmplifier.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Amplifier Disconnected");
						}
						else if (AudioAmplifier.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Amplifier Connecting");
						}
						else
						{
							if (AudioAmplifier.Mute == true)
							{
								activityList.Add("Muted");
							}
						}
					}

					// HasPanTilt, HasCameraController, HasSerialPortServer, HasSpotlight,
					// HasVideoStreamer and HasLaser are always false in this class, so none of
					// these blocks adds an entry.
					if (HasPanTilt)
					{
						if (PanTiltController.Reconnecting)
						{
							faultList.Add("Pan-tilt Reconnecting");
						}
						else if (PanTiltController.ConnectionState == ConnectionStateType.Not_Connected || PanTiltController.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Pan-tilt Disconnected");
						}
						else if (PanTiltController.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Pan-tilt Connecting");
						}
						else
						{
							List<string> ptcActivity = new List<string>();

							if (PanTiltController.MoveStatus == true)
							{
								ptcActivity.Add("moving");
							}
							if (PanTiltController.ErrorStatus != MoxaDevice.PanTiltErrorStatusType.None)
							{
								ptcActivity.Add("error: " + PanTiltController.ErrorStatus.ToString().Replace('_', ' '));
							}

							if (ptcActivity.Count > 0)
							{
								string sActivity = "Pan-Tilt: ";

								foreach (string s in ptcActivity)
								{
									sActivity += s + ",";
								}

								activityList.Add(sActivity.Substring(0, sActivity.Length - 1));
							}
						}
					}

					if (HasCameraController)
					{
						if (CameraController.Reconnecting)
						{
							faultList.Add("Camera Reconnecting");
						}
						else if (CameraController.ConnectionState == ConnectionStateType.Not_Connected || CameraController.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Camera Disconnected");
						}
						else if (CameraController.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Camera Connecting");
						}
					}

					if (HasSerialPortServer)
					{
						if (SerialPortServer.Reconnecting)
						{
							faultList.Add("Serial Port Server Reconnecting");
						}
						else if (SerialPortServer.ConnectionState == ConnectionStateType.Not_Connected || SerialPortServer.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Serial Port Server Disconnected");
						}
						else if (SerialPortServer.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Serial Port Server Connecting");
						}
					}

					if (HasSpotlight)
					{
						if (Spotlight.Reconnecting)
						{
							faultList.Add("Spotlight Reconnecting");
						}
						else if (Spotlight.ConnectionState == ConnectionStateType.Not_Connected || Spotlight.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Spotlight Disconnected");
						}
						else if (Spotlight.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Spotlight Connecting");
						}
						else if (Spotlight.PowerState == true)
						{
							List<string> slActivity = new List<string>();

							slActivity.Add("power on");
							if (Spotlight.StrobeState != SpotlightLibrary.Protocol.MaxaBeam.StrobeStateType.Off)
							{
								slActivity.Add("strobe on");
							}

							if (slActivity.Count > 0)
							{
								string sActivity = "Spotlight: ";

								foreach (string s in slActivity)
								{
									sActivity += s + ",";
								}

								activityList.Add(sActivity.Substring(0, sActivity.Length - 1));
							}
						}
					}

					if (HasVideoStreamer)
					{
						if (VideoStreamer.Reconnecting)
						{
							faultList.Add("Video Streamer Reconnecting");
						}
						else if (VideoStreamer.ConnectionState == ConnectionStateType.Not_Connected || VideoStreamer.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Video Streamer Disconnected");
						}
						else if (VideoStreamer.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Video Streamer Connecting");
						}
					}

					if (HasLaser)
					{
						if (Laser.Reconnecting)
						{
							faultList.Add("Laser Reconnecting");
						}
						else if (Laser.ConnectionState == ConnectionStateType.Not_Connected || Laser.ConnectionState == ConnectionStateType.unknown)
						{
							faultList.Add("Laser Disconnected");
						}
						else if (Laser.ConnectionState == ConnectionStateType.Connecting)
						{
							faultList.Add("Laser Connecting");
						}
						else if (Laser.PowerState == true)
						{
							activityList.Add("Laser power on");
						}
					}

					// A mismatch between the stored AudioActive and the activity computed here is
					// only logged; neither value is changed.
					if (this.AudioActive != activity)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EventIds.MethodIssue, className + methodName + ": AudioActive != _audioActive");
					}

					string activityString = string.Empty;

					foreach (string s in activityList)
					{
						activityString += s + delimeterString;
					}

					// The volume is added while audio is active. Example: "Audio Active. Playing
					// Stream. 75%" after the last separator is cut.
					if (this.AudioActive || activity)
					{
						activityString += VolumePercentage.ToString() + "%" + delimeterString;
					}

                    // No activity at all is shown as "none".
                    if (string.IsNullOrEmpty(activityString))
                    {
                        activityString = "none";
                    }
                    else
                    {
						if (activityString.Contains(delimeterString))
						{
							activityString = activityString.Remove(activityString.LastIndexOf(delimeterString));
						}

						if (string.IsNullOrEmpty(activityString))
						{
							Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);
						}
                    }

					string statusString = string.Empty;

					foreach (string s in faultList)
					{
						statusString += s + delimeterString;
					}

					// No faults gives "OK". With faults and active audio, the activity text is
					// appended. Example: "Router Disconnected. Audio Active. Playing Stream. 75%".
					if (string.IsNullOrEmpty(statusString))
					{
						statusString = "OK";
					}
					else
					{
                        if (this.AudioActive || activity)
                        {
                            statusString += activityString + delimeterString;
                        }

						if (statusString.Contains(delimeterString))
						{
							statusString = statusString.Remove(statusString.LastIndexOf(delimeterString));
						}

						if (string.IsNullOrEmpty(statusString))
						{
							Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);
						}
					}

					Status = statusString;
					Activity = activityString;
				}
			}
			catch (Exception ex1)
			{
                // Status and Activity keep their earlier values when an exception stops the method
                // before they are assigned.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EventIds.InvalidOperation, className + methodName + ": " + ex1.Message);
			}
			finally
			{
				// Runs after the early Disconnected, Connecting and Power Off returns as well as
				// after a normal rebuild.
				UpdateStatusActivity();
				LogConnectionInterval();
			}
		}
        protected override bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            // The base comparison must pass first. Both null then counts as equal, and otherwise
            // both must be TelvotecMnsDevice; no further fields are compared here.
            if (base.Equals(a, b) == false)
            {
                return false;
            }
			else if (a == null && b == null)
			{
				return true;
			}
			else if (!(a is TelvotecMnsDevice) || !(b is TelvotecMnsDevice))
			{
				return false;
			}

			return true;
        }
        /// <summary>
        /// Matches a device against a discovery response. Router responses are compared by address,
        /// control port, MAC and the router's description and name. Streamer responses are compared
        /// by address, Barix control port, stream port, MAC and device name. Axis responses never
        /// match, and other kinds go to the base comparison.
        /// </summary>
        protected override bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            string methodName = "::Equals(ITelvotecDevice, CommonLibrary.Protocol.IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			if ( a == null && b == null )
			{
				return true;
			}
			else if (!(a is ITelvotecDevice) || b == null)
			{
				return false;
			}

            if (b is MikroTikDiscoveryResponse)
            {
                // HasRouter and HasAudioStreamer are read from this instance, not from a, so the
                // unit check reflects the device doing the comparing.
                if (!HasRouter)
                {
                    return false;
                }

                MikroTikDiscoveryResponse response = b as MikroTikDiscoveryResponse;

                if (a.RemoteIpAddress != response.IpAddress)
                {
                    return false;
                }

                if (a.RemotePort != response.ControlPort)
                {
                    return false;
                }

				if (a.MacAddress != response.MacAddress)
				{
					return false;
				}

				if ((a as ITelvotecDevice).Router.DeviceDescription != response.DeviceDescription)
				{
					return false;
				}

				if ((a as ITelvotecDevice).Router.DeviceName != response.DeviceName)
				{
					return false;
				}
            }
            else if (b is BarixDiscoveryResponse)
            {
                if (!HasAudioStreamer)
                {
                    return false;
                }

                BarixDiscoveryResponse response = b as BarixDiscoveryResponse;

                if (a.RemoteIpAddress != response.IpAddress)
                {
                    return false;
                }

                BarixStreamingDevice device = (a as ITelvotecDevice).AudioStreamer as BarixStreamingDevice;

                // a's streamer is read as a BarixStreamingDevice to reach its control port.
                if (device.ControlPort != response.ControlPort)
                {
                    return false;
                }
                if ((a as ITelvotecDevice).AudioStreamer.RemotePort != response.StreamPort)
                {
                    return false;
                }
				if ((a as ITelvotecDevice).MacAddress != response.MacAddress)
				{
                    return false;
				}
                if (a.DeviceName != response.DeviceName)
                {
                    return false;
                }
            }
            else if (b is AxisDiscoveryResponse)
            {
                return false;
            }
            else
            {
                return base.Equals(a, b);
            }

            return true;
        }

        /// <summary>
        /// These overrides for XML and hashtable handling only add a trace before calling the base
        /// implementation.
        /// </summary>
        protected override void AddDevice(DeviceTypes deviceType, XmlReader reader)
        {
            string methodName = "::AddDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            base.AddDevice(deviceType, reader);
        }
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            base.ParseXml(reader);
        }

        protected override void AddDevice(DictionaryEntry deviceEntry)
        {
            string methodName = "::AddDevice(DeviceTypes, System.Collections.Hashtable)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            base.AddDevice(deviceEntry);
        }
        /// <summary>
        /// Serialisation to and from a hashtable is entirely the base class's; this override and
        /// FromHashtable only trace.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            base.ToHashtable(hashtable);
        }
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            base.FromHashtable(entry);
        }

		#endregion Protected Methods
		#region Private Methods

		private void router_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string methodName = "::router_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// The router controls this device for TELVOTEC_MNS and TELVOTEC_MNS_7U, and for a
			// Custom device whose first unit is a router; then its connection and power are
			// mirrored upward. Otherwise only the router's startup is used to refresh
			// ConnectionState.
			bool control = false;

			// Classify the device as a control device only when the router has control of something.
			if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U || (GetDevice(0) is MikroTikRouterDevice) && TelvotecType == TelvotecDeviceTypes.Custom)
			{
				control = true;
			}
			
			if (control)
			{
				// Completes a change started by UpdateConfiguration: once the router drops after
				// an address change, the flag is cleared first so the reconnect's own events
				// cannot re-enter this branch. The stored configuration is then applied and the
				// connection reopened.
				if (ipAddressUpdated && Router.NotConnected)
				{
					ipAddressUpdated = false;
					// ExternalConnect is read before CloseConnection, so the choice between
					// Connect and OpenConnection reflects how the device was connected before
					// closing.
					bool externalConnect = ExternalConnect;
					CloseConnection("Network configuration changed");
					// These assignments go through this class's setters, which forward the mask,
					// gateway and DHCP mode to the router.
					RemoteIpAddress = UpdateConfigurationData.RemoteIpAddress;
					DeviceName = UpdateConfigurationData.DeviceName;
					SubnetMask = UpdateConfigurationData.SubnetMask;
					IpGatewayAddress = UpdateConfigurationData.IpGatewayAddress;
					DhcpConfiguration = UpdateConfigurationData.DhcpConfiguration;
					if (externalConnect)
					{
						Connect();
					}
					else
					{
						OpenConnection();
					}
					return;
				}

				// A drop of the controlling router while this device counts as connected either
				// starts a background reconnect or closes the whole device, depending on
				// ReconnectLostConnection.
				if (NotConnected == false && Router.NotConnected)
				{
					if (ReconnectLostConnection)
					{
						ReconnectInBackground();
					}
					else
					{
						CloseConnection("Router disconnect");
					}
				}

				ConnectionState = Router.ConnectionState;
				// MAC and name are copied from the router only after startup completes, so partial
				// values during startup are not shown.
				if (StartupComplete)
				{
					MacAddress = Router.MacAddress;
					DeviceName = Router.DeviceName;
				}
				// TELVOTEC_MNS_7U is powered through the streamer, so the router's power flag is
				// not copied for it.
				if (TelvotecType != TelvotecDeviceTypes.TELVOTEC_MNS_7U)
				{
					PowerState = Router.PowerState;
				}
			}
			else
			{
				if (e.PropertyName == "StartupComplete" && Router.StartupComplete == true)
				{
					ICommunicationsDevice device = GetDevice(0);
					ConnectionState = device.ConnectionState;
				}
			}

			// A DataStats event copies one direction of router counts into ControlDataStats,
			// picked by comparing the sender with the TxData or RxData object. The receive branch
			// runs only when RxVpnData.Bytes is above 0.
			if (e.PropertyName == "DataStats")
			{
				bool update = false;

				if (sender == Router.DataStats.TxData && Router.DataStats.TxData.Bytes > 0)
				{
					update = true;
					ControlDataStats.TxData.Bytes = Router.DataStats.TxData.Bytes;
					ControlDataStats.TxData.LostBytes = Router.DataStats.TxData.LostBytes;
					ControlDataStats.TxProtocolData.Bytes = Router.DataStats.TxProtocolData.Bytes;
					ControlDataStats.TxProtocolData.LostBytes = Router.DataStats.TxProtocolData.LostBytes;
					ControlDataStats.TxVpnData.Bytes = Router.DataStats.TxVpnData.Bytes;
					ControlDataStats.TxVpnData.LostBytes = Router.DataStats.TxVpnData.LostBytes;
				}
				else if (sender == Router.DataStats.RxData && Router.DataStats.RxVpnData.Bytes > 0)
				{
					update = true;
					ControlDataStats.RxData.Bytes = Router.DataStats.RxData.Bytes;
					ControlDataStats.RxData.LostBytes = Router.DataStats.RxData.LostBytes;
					ControlDataStats.RxProtocolData.Bytes = Router.DataStats.RxProtocolData.Bytes;
					ControlDataStats.RxProtocolData.LostBytes = Router.DataStats.RxProtocolData.LostBytes;
					ControlDataStats.RxVpnData.Bytes = Router.DataStats.RxVpnData.Bytes;
					ControlDataStats.RxVpnData.LostBytes = Router.DataStats.RxVpnData.LostBytes;
				}

				if (update)
				{
					UpdateDataStats();
				}
			}
			else if (e.PropertyName == "StartupComplete")
			{
				// The router's event is forwarded, the composite StartupComplete is computed while
				// it is still false (so it never goes back to false here), and the text is
				// rebuilt.
				HandlePropertyChanged(sender, e);

				if (StartupComplete == false)
				{
					StartupComplete = IsStartupComplete();
				}

				UpdateCompositeProperties();
			}
			else
			{
				// For a controlling router, a PowerState change is re-raised with this device as
				// sender, and other names keep the router as sender; a non-controlling router's
				// events are forwarded unchanged.
				if (control)
				{
					switch (e.PropertyName)
					{
						case "PowerState":
							HandlePropertyChanged(this, e);
							break;
						case "ConnectionState":
							HandlePropertyChanged(sender, e);
							break;
						default:
							HandlePropertyChanged(sender, e);
							break;
					}
				}
				else
				{
					HandlePropertyChanged(sender, e);
				}

				// Connection or power changes always rebuild the status text.
				if (e.PropertyName == "ConnectionState" ||
					e.PropertyName == "PowerState")
				{
					UpdateCompositeProperties();
				}
				else if (e.PropertyName == "SystemResourcePrintFields")
				{
					// Resource samples rebuild the text only when the load is over 50 or the
					// current Activity still shows an old "CPU Load:" entry. Example: load 30
					// while Activity shows "Router: CPU Load: 72" rebuilds and clears it.
					if (Router.SystemResourcePrintFields.CpuLoad > 50.0)
					{
						UpdateCompositeProperties();
					}
					else if (!String.IsNullOrEmpty(Activity))
					{
						if (Activity.Contains("CPU Load:"))
						{
							UpdateCompositeProperties();
						}
					}
				}
			}
		}
        /// <summary>
		/// handle AudioStreamer versions of the property changed events
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">event arguments</param>
        protected override void HandleAudioStreamerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::audioStreamer_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// The streamer controls this device for TELVOTEC_Streamer and TELVOTEC_360X, and for a
			// Custom device whose first unit is a BarixStreamingDevice; it then drives
			// reconnecting, ConnectionState, MAC and name as the router does in its handler.
			bool control = false;

			if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer ||
				TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X ||
				TelvotecType == TelvotecDeviceTypes.Custom && (GetDevice(0) is BarixStreamingDevice))
			{
				control = true;
			}

			if (control)
			{
				if (NotConnected == false && AudioStreamer.NotConnected)
				{
					if (ReconnectLostConnection)
					{
						ReconnectInBackground();
					}
					else
					{
						CloseConnection("Audio Streamer disconnect");
					}
				}

				ConnectionState = AudioStreamer.ConnectionState;
				if (StartupComplete)
				{
					MacAddress = AudioStreamer.MacAddress;
					DeviceName = AudioStreamer.DeviceName;
				}
			}
			else
			{
				if (e.PropertyName == "StartupComplete" && AudioStreamer.StartupComplete == true)
				{
					ICommunicationsDevice device = GetDevice(0);
					ConnectionState = device.ConnectionState;
				}
			}

			// Checked on every streamer event while both units are connected and a stream is not
			// stopped. The stream is stopped when the terminate option matches an open case or a
			// running MP3 player, or when the notifier plays remotely while either alarm switch is
			// active.
			if (MassNotifierConnected && AudioStreamerConnected && (AudioStreamProperties.State != AudioStateType.Stopped))
			{
				if (TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Case_Open && MassNotifier.StatusDetails.DioAlerts.DoorOpen ||
					TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Mp3_Player_On && MassNotifier.StatusDetails.DioAlerts.Mp3PlayerOn)
				{
					AudioStreamer.Stop();
				}
				else if (MassNotifier.RemotePlaybackActive &&
						(MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active || MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active))
				{
					AudioStreamer.Stop();
				}
			}

			// Streamer control statistics are copied when the event name is ControlDataStats, one
			// direction at a time, in the same way as router statistics.
			if (e.PropertyName == "ControlDataStats")
			{
				bool update = false;

				if (sender == AudioStreamer.DataStats.TxData && AudioStreamer.DataStats.TxData.Bytes > 0)
				{
					update = true;
					ControlDataStats.TxData.Bytes = AudioStreamer.DataStats.TxData.Bytes;
					ControlDataStats.TxData.LostBytes = AudioStreamer.DataStats.TxData.LostBytes;
					ControlDataStats.TxProtocolData.Bytes = AudioStreamer.DataStats.TxProtocolData.Bytes;
					ControlDataStats.TxProtocolData.LostBytes = AudioStreamer.DataStats.TxProtocolData.LostBytes;
					ControlDataStats.TxVpnData.Bytes = AudioStreamer.DataStats.TxVpnData.Bytes;
					ControlDataStats.TxVpnData.LostBytes = AudioStreamer.DataStats.TxVpnData.LostBytes;
				}
				else if (sender == AudioStreamer.DataStats.RxData && AudioStreamer.DataStats.RxVpnData.Bytes > 0)
				{
					update = true;
					ControlDataStats.RxData.Bytes = AudioStreamer.DataStats.RxData.Bytes;
					ControlDataStats.RxData.LostBytes = AudioStreamer.DataStats.RxData.LostBytes;
					ControlDataStats.RxProtocolData.Bytes = AudioStreamer.DataStats.RxProtocolData.Bytes;
					ControlDataStats.RxProtocolData.LostBytes = AudioStreamer.DataStats.RxProtocolData.LostBytes;
					ControlDataStats.RxVpnData.Bytes = AudioStreamer.DataStats.RxVpnData.Bytes;
					ControlDataStats.RxVpnData.LostBytes = AudioStreamer.DataStats.RxVpnData.LostBytes;
				}

				if (update)
				{
					UpdateDataStats();
				}
			}
			else if (e.PropertyName == "StreamDataStats")
			{
				// For stream statistics only the VPN byte counts are copied, into StreamDataStats
				// rather than ControlDataStats.
				bool update = false;

				if (sender == AudioStreamer.StreamDataStats.TxData && AudioStreamer.StreamDataStats.TxVpnData.Bytes > 0)
				{
					update = true;
					StreamDataStats.TxVpnData.Bytes = AudioStreamer.StreamDataStats.TxVpnData.Bytes;
				}
				else if (sender == AudioStreamer.StreamDataStats.RxData && AudioStreamer.StreamDataStats.RxVpnData.Bytes > 0)
				{
					update = true;
					StreamDataStats.RxVpnData.Bytes = AudioStreamer.StreamDataStats.RxVpnData.Bytes;
				}

				if (update)
				{
					UpdateDataStats();
				}
			}

			else if (e.PropertyName == "StartupComplete")
			{
				HandlePropertyChanged(sender, e);

				// With no notifier and custom firmware, the streamer's own file list becomes the
				// local list at startup.
				if (!HasMassNotifier && AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
				{
					updateRemoteAudioFilesFromBarix();
				}

				if (StartupComplete == false)
				{
					StartupComplete = IsStartupComplete();
				}

				UpdateCompositeProperties();
			}
			else
			{
 				// For a controlling streamer, most names are re-raised with this device as sender.
 				// AudioFileInfoList refreshes from the notifier, Status becomes MnsStatus, and USB
 				// or file-list changes refresh from the streamer when there is no notifier and the
 				// firmware is the custom one.
 				if (control)
				{
                    switch (e.PropertyName)
					{
						// MNS - COMMON - Barix Audio Streamer
                        case "StartupComplete":
                            HandlePropertyChanged(sender, e);
                            updateRemoteAudioFilesFromBarix();

							UpdateCompositeProperties();
                            break;

						case "AudioStreamProperties":
							HandlePropertyChanged(this, e);
							break;

						case "AudioStreamState":
							HandlePropertyChanged(this, e);
							break;

						case "Listen":
							HandlePropertyChanged(this, e);
							break;

						case "Repeat":
							HandlePropertyChanged(this, e);
							break;

						case "AudioFileInfoList":
							updateRemoteAudioFilesFromMns();
							break;

						case "VolumePercentage":
							HandlePropertyChanged(this, e);
							break;
                        case "Mute":
                            HandlePropertyChanged(this, e);
                            break;

						case "PowerState":
							HandlePropertyChanged(this, e);
							break;

                        case "ConnectionState":
							HandlePropertyChanged(sender, e);
                            break;

                        case "FaultActive":
                            HandlePropertyChanged(this, e);
                            break;

						case "Status":
                            HandlePropertyChanged(this, 
								new PropertyChangedEventArgs("MnsStatus"));
							break;

						case "UsbDeviceConnected":
							if (HasMassNotifier == false)
							{
                                bool update = (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
								if (update)
								{
									updateRemoteAudioFilesFromBarix();
								}
							}
							break;

						case "RemoteAudioFiles":
							if (HasMassNotifier == false)
							{
								bool update = (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
								if (update)
								{
									updateRemoteAudioFilesFromBarix();
								}
							}
							break;

						case "AggregateMaxSample":
							HandlePropertyChanged(this, e);
							break;

						case "RemotePlaybackActive":
							HandlePropertyChanged(sender, e);
							break;


                        // MNS - x360 VFD - Barix Audio Streamer
                        case "AnalogInputs":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AnalogOutputs":
                            HandlePropertyChanged(this, e);
                            break;

                        case "DigitalInputs":
                            HandlePropertyChanged(this, e);
                            break;

                        case "DigitalOutputs":
                            HandlePropertyChanged(this, e);
                            break;

                        case "IrOutputs":
                            HandlePropertyChanged(this, e);
                            break;

                        case "Relays":
                            HandlePropertyChanged(this, e);
                            break;

                        case "TemperatureSensors":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AnalogInputCount":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AnalogOutputCount":
                            HandlePropertyChanged(this, e);
                            break;

                        case "DigitalInputCount":
                            HandlePropertyChanged(this, e);
                            break;

                        case "DigitalOutputCount":
                            HandlePropertyChanged(this, e);
                            break;

                        case "IrOutputCount":
                            HandlePropertyChanged(this, e);
                            break;

                        case "RelayCount":
                            HandlePropertyChanged(this, e);
                            break;

                        case "TemperatureSensorCount":
                            HandlePropertyChanged(this, e);
                            break;

						case "FileTransferStatus":
							HandlePropertyChanged(this, e);
							break;

						default:
							HandlePropertyChanged(sender, e);
							break;
					}
				}
				else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
				{
					// For TELVOTEC_MNS and TELVOTEC_MNS_7U the streamer does not control the
					// device. Its PowerState changes are not forwarded, and the remaining names
					// are re-raised much as in the controlling case.
					switch (e.PropertyName)
					{
						// MNS - COMMON
						case "AudioStreamProperties":
							HandlePropertyChanged(this, e);
							break;

						case "AudioStreamState":
							HandlePropertyChanged(this, e);
							break;

						case "Listen":
							HandlePropertyChanged(this, e);
							break;

						case "Repeat":
							HandlePropertyChanged(this, e);
							break;

						case "PowerState":
							break;

						case "Status":
							HandlePropertyChanged(this, new PropertyChangedEventArgs("MnsStatus"));
							break;

						case "UsbDeviceConnected":
							if (HasMassNotifier == false)
							{
								bool update = (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
								if (update)
								{
									updateRemoteAudioFilesFromBarix();
								}
							}
							break;

						case "RemoteAudioFiles":
							if (HasMassNotifier == false)
							{
								bool update = (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
								if (update)
								{
									updateRemoteAudioFilesFromBarix();
								}
							}
							break;

						case "AggregateMaxSample":
							HandlePropertyChanged(this, e);
							break;

						default:
							HandlePropertyChanged(sender, e);
							break;
					}
				}
				else
				{
					// For other types, only the audio names are re-raised under this device; any
					// other name goes to OnPropertyChanged with the streamer as sender.
					switch (e.PropertyName) 
					{
						// COMMON - audio
                        case "AggregateMaxSample":
                            HandlePropertyChanged(this, e);
                            break;

						case "AudioStreamState":
							HandlePropertyChanged(this, e);
							break;

						case "AudioStreamProperties":
							HandlePropertyChanged(this, e);
							break;

						case "Listen":
							HandlePropertyChanged(this, e);
							break;

						case "Repeat":
							HandlePropertyChanged(this, e);
							break;

						default:
							OnPropertyChanged(sender, e);
							break;
					}
				}

				// AudioActive is recomputed from the current playback state: stream playback wins,
				// otherwise remote playback decides. The AudioActive setter raises MnsStatus when
				// the value changes.
				if (e.PropertyName == "ConnectionState" ||
					e.PropertyName == "StartupComplete" ||
					e.PropertyName == "AudioStreamState" ||
					e.PropertyName == "Status" ||
					e.PropertyName == "AudioActive")
				{
					if (StreamPlaybackActive)
					{
						AudioActive = true;
					}
					else
					{
						AudioActive = RemotePlaybackActive;
					}
				}
				
				// These names include the PIO pins that UpdateCompositeProperties reads, so pin
				// changes rebuild the text.
				if (e.PropertyName == "AudioStreamState" ||
					e.PropertyName == "ConnectionState" ||
					e.PropertyName == "Status" ||
					e.PropertyName == "PIO11" ||
					e.PropertyName == "PIO17" ||
					e.PropertyName == "PIO29" ||
					e.PropertyName == "PIO30" ||
					e.PropertyName == "VolumePercentage")
				{
					UpdateCompositeProperties();
				}
			}
        }

		private void massNotifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string methodName = "::massNotifier_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// The notifier controls this device only for a Custom device whose first unit is a
			// TelvotecMassNotificationDevice. It then mirrors connection, identity and power, and
			// starts reconnecting or closing when it drops.
			bool control = false;

			if (TelvotecType == TelvotecDeviceTypes.Custom && (GetDevice(0) is TelvotecMassNotificationDevice))
			{
				control = true;
			}

			if (control)
			{
				if (NotConnected == false && MassNotifier.NotConnected)
				{
					if (ReconnectLostConnection)
					{
						ReconnectInBackground();
					}
					else
					{
						CloseConnection("Mass Notifier disconnect");
					}
				}

				ConnectionState = MassNotifier.ConnectionState;
				if (StartupComplete)
				{
					MacAddress = MassNotifier.MacAddress;
					DeviceName = MassNotifier.DeviceName;
				}
				PowerState = MassNotifier.PowerState;
			}
			else
			{
				if (e.PropertyName == "StartupComplete" && MassNotifier.StartupComplete == true)
				{
					ICommunicationsDevice device = GetDevice(0);
					ConnectionState = device.ConnectionState;
				}
			}

			// On every notifier status change, a matching terminate option stops both a running
			// stream and remote playback. An active alarm switch during remote playback stops only
			// the stream on the streamer.
			if (e.PropertyName == "Status")
			{
				if (MassNotifierConnected)
				{
					if (TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Case_Open && MassNotifier.StatusDetails.DioAlerts.DoorOpen || TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Mp3_Player_On && MassNotifier.StatusDetails.DioAlerts.Mp3PlayerOn)
					{
						if (AudioStreamerConnected && AudioStreamProperties.State != AudioStateType.Stopped)
						{
							AudioStreamer.Stop();
						}
						if (MassNotifier.RemotePlaybackActive)
						{
							MassNotifier.Stop();
						}
					}
					else if (MassNotifier.RemotePlaybackActive && AudioStreamerConnected &&
							(MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active || MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active))
					{
						AudioStreamer.Stop();
					}
				}
			}

			// Notifier statistics are copied one direction at a time, as in the router handler.
			if (e.PropertyName == "DataStats")
			{
				bool update = false;

				if (sender == MassNotifier.DataStats.TxData && MassNotifier.DataStats.TxData.Bytes > 0)
				{
					update = true;
					ControlDataStats.TxData.Bytes = MassNotifier.DataStats.TxData.Bytes;
					ControlDataStats.TxData.LostBytes = MassNotifier.DataStats.TxData.LostBytes;
					ControlDataStats.TxProtocolData.Bytes = MassNotifier.DataStats.TxProtocolData.Bytes;
					ControlDataStats.TxProtocolData.LostBytes = MassNotifier.DataStats.TxProtocolData.LostBytes;
					ControlDataStats.TxVpnData.Bytes = MassNotifier.DataStats.TxVpnData.Bytes;
					ControlDataStats.TxVpnData.LostBytes = MassNotifier.DataStats.TxVpnData.LostBytes;
				}
				else if (sender == MassNotifier.DataStats.RxData && MassNotifier.DataStats.RxVpnData.Bytes > 0)
				{
					update = true;
					ControlDataStats.RxData.Bytes = MassNotifier.DataStats.RxData.Bytes;
					ControlDataStats.RxData.LostBytes = MassNotifier.DataStats.RxData.LostBytes;
					ControlDataStats.RxProtocolData.Bytes = MassNotifier.DataStats.RxProtocolData.Bytes;
					ControlDataStats.RxProtocolData.LostBytes = MassNotifier.DataStats.RxProtocolData.LostBytes;
					ControlDataStats.RxVpnData.Bytes = MassNotifier.DataStats.RxVpnData.Bytes;
					ControlDataStats.RxVpnData.LostBytes = MassNotifier.DataStats.RxVpnData.LostBytes;
				}

				if (update)
				{
					UpdateDataStats();
				}
			}
			else if (e.PropertyName == "StartupComplete")
			{
				// At notifier startup the local file list is refreshed from the notifier before
				// the composite startup flag and text are updated.
				HandlePropertyChanged(sender, e);
				updateRemoteAudioFilesFromMns();

				if (StartupComplete == false)
				{
					StartupComplete = IsStartupComplete();
				}

				UpdateCompositeProperties();
			}
			else
			{
				// For a controlling notifier, most names are re-raised under this device. The
				// Repeat event is forwarded only when the notifier itself sent it, and file-list
				// names refresh the local copy.
				if (control)
				{
					switch (e.PropertyName)
					{
						// MNS - COMMON - Mass Notifier
						case "StartupComplete":
							HandlePropertyChanged(sender, e);
							updateRemoteAudioFilesFromMns();

							UpdateCompositeProperties();
							break;

						case "AudioStreamProperties":
							HandlePropertyChanged(this, e);
							break;

						case "AudioStreamState":
							HandlePropertyChanged(this, e);
							break;

						case "Listen":
							HandlePropertyChanged(this, e);
							break;

						case "Repeat":
							if (sender == MassNotifier)
							{
								HandlePropertyChanged(this, e);
							}
							break;

						case "AudioFileInfoList":
							updateRemoteAudioFilesFromMns();
							break;

						case "VolumePercentage":
							HandlePropertyChanged(this, e);
							break;

						case "Mute":
							HandlePropertyChanged(this, e);
							break;

						case "PowerState":
							HandlePropertyChanged(this, e);
							break;

						case "ConnectionState":
							HandlePropertyChanged(sender, e);
							break;

						case "FaultActive":
							HandlePropertyChanged(this, e);
							break;

						case "Status":
							HandlePropertyChanged(this, 
								new PropertyChangedEventArgs("MnsStatus"));
							break;

						case "UsbDeviceConnected":
							break;

						case "RemoteAudioFiles":
							updateRemoteAudioFilesFromMns();
							break;

						case "RemotePlaybackActive":
							HandlePropertyChanged(sender, e);
							break;

						// MNS - x360 VFD - Mass Notifier
						case "AnalogInputs":
							HandlePropertyChanged(this, e);
							break;

						case "AnalogOutputs":
							HandlePropertyChanged(this, e);
							break;

						case "DigitalInputs":
							HandlePropertyChanged(this, e);
							break;

						case "DigitalOutputs":
							HandlePropertyChanged(this, e);
							break;

						case "IrOutputs":
							HandlePropertyChanged(this, e);
							break;

						case "Relays":
							HandlePropertyChanged(this, e);
							break;

						case "TemperatureSensors":
							HandlePropertyChanged(this, e);
							break;

						case "AnalogInputCount":
							HandlePropertyChanged(this, e);
							break;

						case "AnalogOutputCount":
							HandlePropertyChanged(this, e);
							break;

						case "DigitalInputCount":
							HandlePropertyChanged(this, e);
							break;

						case "DigitalOutputCount":
							HandlePropertyChanged(this, e);
							break;

						case "IrOutputCount":
							HandlePropertyChanged(this, e);
							break;

						case "RelayCount":
							HandlePropertyChanged(this, e);
							break;

						case "TemperatureSensorCount":
							HandlePropertyChanged(this, e);
							break;

						case "FileTransferStatus":
							HandlePropertyChanged(this, e);
							break;

						default:
							HandlePropertyChanged(sender, e);
							break;
					}
				}
				else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS)
				{
                    // For TELVOTEC_MNS, notifier events other than Status, DataStats and
                    // StartupComplete are ignored until the notifier finishes startup. After that,
                    // PowerState, UsbDeviceConnected and RemoteAudioFiles are not forwarded, and
                    // detailed status names go to OnPropertyChanged.
                    if (MassNotifier.StartupComplete)
                    {
						switch (e.PropertyName)
						{
						    // MNS - COMMON - Mass Notifier
						    case "StartupComplete":
							    HandlePropertyChanged(sender, e);
							    updateRemoteAudioFilesFromMns();

							    UpdateCompositeProperties();
							    break;
							    
						    case "AudioStreamProperties":
							    HandlePropertyChanged(this, e);
							    break;
							    
						    case "AudioStreamState":
							    HandlePropertyChanged(this, e);
							    break;
							    
						    case "Listen":
							    HandlePropertyChanged(this, e);
							    break;
							    
						    case "Repeat":
							    HandlePropertyChanged(this, e);
							    break;

						    case "AudioFileInfoList":
							    updateRemoteAudioFilesFromMns();
							    break;
							    
						    case "PowerState":
							    break;

						    case "Status":
							    HandlePropertyChanged(this, 
								    new PropertyChangedEventArgs("MnsStatus"));
							    break;

						    case "StatusDetails":
						    case "BatDetails":
						    case "PowerModuleDetailedStatus":
						    case "CpuDetailedStatus":
						    case "AmplifierDetailsList":
							    OnPropertyChanged(sender, e);
							    break;
							    
						    case "UsbDeviceConnected":
							    break;

						    case "RemoteAudioFiles":
							    break;
							    
							default:
							    OnPropertyChanged(sender, e);
							    break;
						}
					}
				}
				else
				{
					// Any other type passes notifier events straight to OnPropertyChanged.
					OnPropertyChanged(sender, e);
				}

				if (e.PropertyName == "ConnectionState" ||
					e.PropertyName == "StartupComplete" ||
					e.PropertyName == "Status" ||
					e.PropertyName == "AudioActive")
				{
					if (StreamPlaybackActive)
					{
						AudioActive = true;
					}
					else
					{
						AudioActive = RemotePlaybackActive;
					}
				}
			
				// StatusDetails is included because UpdateCompositeProperties reads fan and DIO
				// alert details from it.
				if (e.PropertyName == "Status" ||
					e.PropertyName == "StatusDetails" ||
					e.PropertyName == "ConnectionState" ||
					e.PropertyName == "PowerState" ||
					e.PropertyName == "VolumePercentage")
				{
					UpdateCompositeProperties();
				}
			}
		}

        private void updateRemoteAudioFilesFromMns()
        {
            string methodName = "::updateRemoteAudioFilesFromMns";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart,
                className + methodName);

            // Without a notifier the local list is emptied, and RemoteAudioFiles is raised only if
            // the list had entries.
            if (!HasMassNotifier)
            {
                if (remoteAudioFiles.Count > 0)
                {
                    remoteAudioFiles.Clear();
                    HandlePropertyChanged(this, 
                        new PropertyChangedEventArgs("RemoteAudioFiles"));
                }

                return;
            }

            bool remoteFilesChanged = false;

            // A change is detected when the counts differ or when a notifier entry is not in the
            // local list under Contains. Any change rebuilds the whole list from Clone() results
            // and raises RemoteAudioFiles once; an unchanged list raises nothing.
            if (remoteAudioFiles.Count != MassNotifier.RemoteAudioFiles.Count)
            {
                remoteFilesChanged = true;
            }
            else
            {
                foreach (AudioFileInfoType info in MassNotifier.RemoteAudioFiles)
                {
                    if (remoteAudioFiles.Contains(info) == false)
                    {
                        remoteFilesChanged = true;
                        break;
                    }
                }
            }

            if (remoteFilesChanged)
            {
                remoteAudioFiles.Clear();
                foreach (AudioFileInfoType info in MassNotifier.RemoteAudioFiles)
                {
                    remoteAudioFiles.Add(info.Clone());
                }
                HandlePropertyChanged(this,
                    new PropertyChangedEventArgs("RemoteAudioFiles"));
            }
        }
        private void updateRemoteAudioFilesFromBarix()
        {
            string methodName = "::updateRemoteAudioFilesFromBarix";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart,
                className + methodName);

            // Streamer files count only when the streamer exists, runs custom firmware and reports
            // a USB device connected; otherwise the local list is emptied as in
            // updateRemoteAudioFilesFromMns.
            if (!(HasAudioStreamer && 
				AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware && 
				((IBarixControllerCustomTelvotecFirmware)Barix.AudioController).UsbDeviceConnected))
            {
                if (remoteAudioFiles.Count > 0)
                {
                    remoteAudioFiles.Clear();
                    HandlePropertyChanged(this,
                        new PropertyChangedEventArgs("RemoteAudioFiles"));
                }

                return;
            }

            bool remoteFilesChanged = false;

            // Change detection and the rebuild with Clone() follow the same steps as
            // updateRemoteAudioFilesFromMns, using Barix.RemoteAudioFiles as the source.
            if (remoteAudioFiles.Count != Barix.RemoteAudioFiles.Count)
            {
                remoteFilesChanged = true;
            }
            else
            {
                foreach (AudioFileInfoType info in Barix.RemoteAudioFiles)
                {
                    if (remoteAudioFiles.Contains(info) == false)
                    {
                        remoteFilesChanged = true;
                        break;
                    }
                }
            }

            if (remoteFilesChanged)
            {
                remoteAudioFiles.Clear();
                foreach (AudioFileInfoType info in Barix.RemoteAudioFiles)
                {
                    remoteAudioFiles.Add(info.Clone());
                }
                HandlePropertyChanged(this,
                    new PropertyChangedEventArgs("RemoteAudioFiles"));
            }
        }

		private void telvotecFromDiscovery(IDiscoveryResponse discoveryResponse)
		{
			string methodName = "::telvotecFromDiscovery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            // Chooses the overload for the response's runtime type; any other response throws
            // NotSupportedException.
            if (discoveryResponse is MikroTikDiscoveryResponse)
			{
                telvotecFromDiscovery(discoveryResponse as MikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                telvotecFromDiscovery(discoveryResponse as BarixDiscoveryResponse);
            }
            else
            {
                throw new NotSupportedException();
            }
		}
		private void telvotecFromDiscovery(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
			string methodName = "::telvotecFromDiscovery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

            // Settings are loaded before the discovered identity is written, so the unit address
            // restore inside LoadOptionSettings cannot overwrite it.
            LoadOptionSettings();

            RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            MacAddress = mikroTikDiscoveryResponse.MacAddress;
            DeviceName = mikroTikDiscoveryResponse.DeviceName;
            // The router's control port becomes the device's RemotePort; every present unit gets
            // the discovered address, and only the router also takes the name and MAC.
            RemotePort = mikroTikDiscoveryResponse.ControlPort;

            if (HasRouter)
            {
                Router.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
                Router.DeviceName = mikroTikDiscoveryResponse.DeviceName;
                Router.MacAddress = mikroTikDiscoveryResponse.MacAddress;
            }
            if (HasAudioStreamer)
            {
                AudioStreamer.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }
            if (HasMassNotifier)
            {
                MassNotifier.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }
		}
		private void telvotecFromDiscovery(BarixDiscoveryResponse barixDiscoveryResponse)
		{
			string methodName = "::telvotecFromDiscovery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIds.MethodStart, className + methodName);

			// Loaded first for the same reason as in the router overload.
			LoadOptionSettings();

			RemoteIpAddress = barixDiscoveryResponse.IpAddress;
			MacAddress = barixDiscoveryResponse.MacAddress;
			DeviceName = barixDiscoveryResponse.DeviceName;
			// For streamer discovery the stream port becomes RemotePort and the device web port is
			// 0. The streamer gets the full identity, and Barix, when present, gets the control
			// and RTP stream ports.
			RemotePort = barixDiscoveryResponse.StreamPort;
			WebPagePort = 0;

			if (HasAudioStreamer)
			{
                AudioStreamer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
                AudioStreamer.MacAddress = barixDiscoveryResponse.MacAddress;
                AudioStreamer.DeviceName = barixDiscoveryResponse.DeviceName;
                AudioStreamer.RemotePort = barixDiscoveryResponse.StreamPort;
                AudioStreamer.DeviceDescription = barixDiscoveryResponse.DeviceDescription;
                if (Barix != null)
                {
                    Barix.ControlPort = barixDiscoveryResponse.ControlPort;
                    Barix.RtpStreamPort = barixDiscoveryResponse.StreamPort;
                }
				AudioStreamer.WebPagePort = 0;
			}
		}

		/// <summary>
		/// Set by UpdateConfiguration when a new address differs from the current one.
		/// router_PropertyChanged clears it when acting on it, and it is also cleared by
		/// InitializeProperties and by a failed update.
		/// </summary>
		private bool ipAddressUpdated;

		#endregion Private Methods
	}
}
