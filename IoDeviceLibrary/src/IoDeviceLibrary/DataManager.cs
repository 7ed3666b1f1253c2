/*
 * Keeps the I/O device library's named settings through the base class's GetSetting and
 * SetSetting, in a store named IoDeviceLibrary. Each property reads under its own name and passes
 * a built-in default to GetSetting; its setter writes under the same name. The properties fall
 * into groups: the serial port server and its network connection, Modbus and web relay devices,
 * Barionet, the battery monitor, the message protocol and Teensy firmware options, and the APB,
 * MPB and PMB boards.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary
{
	/// <summary>
	/// The settings of the I/O device library: the default values the devices load in
	/// LoadOptionSettings. Instance creates and loads the store on first use; a value set here
	/// raises PropertyChanged with its setting name.
	/// </summary>
	[ComVisible(false)]
	public sealed class DataManager : DataManagerSingleton<DataManager>
	{
		/// <summary>
		/// Passed to the base constructor as the name of the store that holds every setting below.
		/// </summary>
		private const string STORE_NAME = "IoDeviceLibrary";

		/// <summary>
		/// Private, so code outside this class cannot create an instance; instances come through
		/// the singleton base.
		/// </summary>
		private DataManager()
			: base(STORE_NAME)
		{
		}

		/// <summary>
		/// Generic wrapper over GetSetting. T is inferred from the default argument, so the literal
		/// decides the setting's type: 3000.0 makes it a double and 3000 makes it an int.
		/// </summary>
		private T get<T>(string name, T defaultValue)
		{
			return GetSetting(name, defaultValue);
		}

		/// <summary>
		/// Every property setter goes through here, writing the value under the property's own
		/// name.
		/// </summary>
		private void set<T>(string name, T value)
		{
			SetSetting(name, value);
		}

		/// <summary>
		/// nameof keeps each stored key equal to its property name. Renaming a property therefore
		/// renames its key, and values saved under the old key are not read by the renamed
		/// property.
		/// </summary>
		public string SettingDefaultDeviceName { get { return get(nameof(SettingDefaultDeviceName), "Lantronix"); } set { set(nameof(SettingDefaultDeviceName), value); } }
		public string SettingDefaultDeviceDescription { get { return get(nameof(SettingDefaultDeviceDescription), "Lantronix Serial Port Server"); } set { set(nameof(SettingDefaultDeviceDescription), value); } }
		public string SettingDefaultUserName { get { return get(nameof(SettingDefaultUserName), ""); } set { set(nameof(SettingDefaultUserName), value); } }
		public string SettingDefaultPassword { get { return get(nameof(SettingDefaultPassword), ""); } set { set(nameof(SettingDefaultPassword), value); } }
		public bool SettingDefaultLantronixDiscoveryEnabled { get { return get(nameof(SettingDefaultLantronixDiscoveryEnabled), true); } set { set(nameof(SettingDefaultLantronixDiscoveryEnabled), value); } }
		public int SettingDefaultLantronixDiscoveryPort { get { return get(nameof(SettingDefaultLantronixDiscoveryPort), 30718); } set { set(nameof(SettingDefaultLantronixDiscoveryPort), value); } }

		/// <summary>
		/// The protocol is kept as the text "TCP" rather than as an enum value.
		/// </summary>
		public string SettingDefaultNetworkProtocol { get { return get(nameof(SettingDefaultNetworkProtocol), "TCP"); } set { set(nameof(SettingDefaultNetworkProtocol), value); } }
		public int SettingDefaultSendBufferSize { get { return get(nameof(SettingDefaultSendBufferSize), 1024); } set { set(nameof(SettingDefaultSendBufferSize), value); } }
		/// <summary>
		/// The socket timeout is an int, while the response timeout below is a double; the literals
		/// 3000 and 3000.0 decide which type each is stored and read back as.
		/// </summary>
		public int SettingDefaultSocketTimeOut { get { return get(nameof(SettingDefaultSocketTimeOut), 3000); } set { set(nameof(SettingDefaultSocketTimeOut), value); } }
		public int SettingDefaultWebPagePort { get { return get(nameof(SettingDefaultWebPagePort), 80); } set { set(nameof(SettingDefaultWebPagePort), value); } }
		public double SettingDefaultResponseTimeout { get { return get(nameof(SettingDefaultResponseTimeout), 3000.0); } set { set(nameof(SettingDefaultResponseTimeout), value); } }
		public int SettingDefaultRetryAttempts { get { return get(nameof(SettingDefaultRetryAttempts), 3); } set { set(nameof(SettingDefaultRetryAttempts), value); } }
		/// <summary>
		/// A double default, like the response timeouts, because its literal is 5000.0.
		/// </summary>
		public double SettingDefaultStatusTimerInterval { get { return get(nameof(SettingDefaultStatusTimerInterval), 5000.0); } set { set(nameof(SettingDefaultStatusTimerInterval), value); } }

		/// <summary>
		/// The Modbus group has its own protocol, web page port and response timeout defaults,
		/// separate from the server values above, so each group can be changed without touching the
		/// other.
		/// </summary>
		public string SettingDefaultModbusIoDeviceName { get { return get(nameof(SettingDefaultModbusIoDeviceName), "Modbus"); } set { set(nameof(SettingDefaultModbusIoDeviceName), value); } }
		public string SettingDefaultModbusIoDeviceDescription { get { return get(nameof(SettingDefaultModbusIoDeviceDescription), "Modbus i/o device"); } set { set(nameof(SettingDefaultModbusIoDeviceDescription), value); } }
		public string SettingDefaultModbusIoDeviceNetworkProtocol { get { return get(nameof(SettingDefaultModbusIoDeviceNetworkProtocol), "TCP"); } set { set(nameof(SettingDefaultModbusIoDeviceNetworkProtocol), value); } }
		public int SettingDefaultModbusIoDeviceWebPagePort { get { return get(nameof(SettingDefaultModbusIoDeviceWebPagePort), 80); } set { set(nameof(SettingDefaultModbusIoDeviceWebPagePort), value); } }
		/// <summary>
		/// 502 is the standard Modbus TCP port.
		/// </summary>
		public int SettingDefaultModbusPort { get { return get(nameof(SettingDefaultModbusPort), 502); } set { set(nameof(SettingDefaultModbusPort), value); } }
		public double SettingDefaultModbusResponseTimeout { get { return get(nameof(SettingDefaultModbusResponseTimeout), 3000.0); } set { set(nameof(SettingDefaultModbusResponseTimeout), value); } }
		public string SettingDefaultWebRelayDeviceName { get { return get(nameof(SettingDefaultWebRelayDeviceName), "WebRelay"); } set { set(nameof(SettingDefaultWebRelayDeviceName), value); } }

		public string SettingDefaultBarionetDeviceName { get { return get(nameof(SettingDefaultBarionetDeviceName), "Barionet"); } set { set(nameof(SettingDefaultBarionetDeviceName), value); } }
		public string SettingDefaultBarionetDeviceDescription { get { return get(nameof(SettingDefaultBarionetDeviceDescription), "Barix Barionet I/O Device"); } set { set(nameof(SettingDefaultBarionetDeviceDescription), value); } }
		public int SettingDefaultBarionetControlPort { get { return get(nameof(SettingDefaultBarionetControlPort), 12302); } set { set(nameof(SettingDefaultBarionetControlPort), value); } }

		public string SettingDefaultBatteryMonitorDeviceName { get { return get(nameof(SettingDefaultBatteryMonitorDeviceName), "Battery Monitor"); } set { set(nameof(SettingDefaultBatteryMonitorDeviceName), value); } }
		public string SettingDefaultBatteryMonitorDeviceDescription { get { return get(nameof(SettingDefaultBatteryMonitorDeviceDescription), "Battery Monitor"); } set { set(nameof(SettingDefaultBatteryMonitorDeviceDescription), value); } }

		public string SettingMessageProtocolType { get { return get(nameof(SettingMessageProtocolType), "JSON"); } set { set(nameof(SettingMessageProtocolType), value); } }
		/// <summary>
		/// The cast makes T a byte. Without it, the literal 1 would make T an int, and an int
		/// cannot be returned from a byte property without a cast, so this would not compile.
		/// </summary>
		public byte SettingTeensyFirmwareUpdatePolicy { get { return get(nameof(SettingTeensyFirmwareUpdatePolicy), (byte)1); } set { set(nameof(SettingTeensyFirmwareUpdatePolicy), value); } }
		/// <summary>
		/// The default is a verbatim string, so its backslashes are taken literally.
		/// </summary>
		public string SettingTyCmdPath { get { return get(nameof(SettingTyCmdPath), @"c:\Program Files\TyTools\tycmd.exe"); } set { set(nameof(SettingTyCmdPath), value); } }

		/// <summary>
		/// The APB, MPB and PMB groups follow the same pattern. APB has a socket timeout but no
		/// status timer interval; MPB and PMB have the reverse.
		/// </summary>
		public string SettingDefaultApbDeviceName { get { return get(nameof(SettingDefaultApbDeviceName), "APB"); } set { set(nameof(SettingDefaultApbDeviceName), value); } }
		public string SettingDefaultApbDeviceDescription { get { return get(nameof(SettingDefaultApbDeviceDescription), "APB Device"); } set { set(nameof(SettingDefaultApbDeviceDescription), value); } }
		public double SettingDefaultApbResponseTimeout { get { return get(nameof(SettingDefaultApbResponseTimeout), 3000.0); } set { set(nameof(SettingDefaultApbResponseTimeout), value); } }
		public int SettingDefaultApbRetryAttempts { get { return get(nameof(SettingDefaultApbRetryAttempts), 3); } set { set(nameof(SettingDefaultApbRetryAttempts), value); } }
		public int SettingDefaultApbSocketTimeout { get { return get(nameof(SettingDefaultApbSocketTimeout), 3000); } set { set(nameof(SettingDefaultApbSocketTimeout), value); } }

		public string SettingDefaultMpbDeviceName { get { return get(nameof(SettingDefaultMpbDeviceName), "MPB"); } set { set(nameof(SettingDefaultMpbDeviceName), value); } }
		public string SettingDefaultMpbDeviceDescription { get { return get(nameof(SettingDefaultMpbDeviceDescription), "MPB Device"); } set { set(nameof(SettingDefaultMpbDeviceDescription), value); } }
		public double SettingDefaultMpbResponseTimeout { get { return get(nameof(SettingDefaultMpbResponseTimeout), 3000.0); } set { set(nameof(SettingDefaultMpbResponseTimeout), value); } }
		public int SettingDefaultMpbRetryAttempts { get { return get(nameof(SettingDefaultMpbRetryAttempts), 3); } set { set(nameof(SettingDefaultMpbRetryAttempts), value); } }
		public double SettingDefaultMpbStatusTimerInterval { get { return get(nameof(SettingDefaultMpbStatusTimerInterval), 5000.0); } set { set(nameof(SettingDefaultMpbStatusTimerInterval), value); } }

		public string SettingDefaultPmbDeviceName { get { return get(nameof(SettingDefaultPmbDeviceName), "PMB"); } set { set(nameof(SettingDefaultPmbDeviceName), value); } }
		public string SettingDefaultPmbDeviceDescription { get { return get(nameof(SettingDefaultPmbDeviceDescription), "PMB Device"); } set { set(nameof(SettingDefaultPmbDeviceDescription), value); } }
		public double SettingDefaultPmbResponseTimeout { get { return get(nameof(SettingDefaultPmbResponseTimeout), 3000.0); } set { set(nameof(SettingDefaultPmbResponseTimeout), value); } }
		public int SettingDefaultPmbRetryAttempts { get { return get(nameof(SettingDefaultPmbRetryAttempts), 3); } set { set(nameof(SettingDefaultPmbRetryAttempts), value); } }
		public double SettingDefaultPmbStatusTimerInterval { get { return get(nameof(SettingDefaultPmbStatusTimerInterval), 5000.0); } set { set(nameof(SettingDefaultPmbStatusTimerInterval), value); } }
	}
}
