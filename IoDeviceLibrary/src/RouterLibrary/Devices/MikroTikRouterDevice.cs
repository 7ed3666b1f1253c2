/*
 * Controls one router as a device in the shared connection framework. OpenConnection opens the
 * socket and applies a short login timeout. StartupQuery then runs three stages, and the reply
 * that ends each stage calls it again: login, then the core reads ending with the address print,
 * then post-startup reads ending with the clock. Between replies, the wanted address mode, the
 * wanted address and a temporary neighbour address are held in fields. Timeouts may move the
 * endpoint to a new address. Resends rebuild whole queries, and a static ManualResetEvent links
 * the restore waits to reply handlers.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using RouterLibrary.Protocol.MikroTik;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace RouterLibrary.Devices
{
    /// <summary>
    /// Published as a router that may also have LTE and GPS. Properties marked XmlIgnore hold live
    /// state that is read from the router again after each connect. The other properties, together
    /// with the extra elements that WriteXml adds, form the stored configuration.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot(className)]
    public class MikroTikRouterDevice : NetworkControlInterfaceDevice, IRouterDevice, ILteRouterDevice, IGpsRouterDevice
    {
        /// <summary>
        /// Drives a router over its API port: logs in, reads and changes address, DHCP, gateway,
        /// identity, power script, clock and NTP settings, tracks LTE and GPS status, and restores
        /// a stored backup file. Replies arrive in ProcessReceivedMessage, which queues the next
        /// queries, so most state changes happen there.
        /// </summary>
        public new const string className = "MikroTikRouterDevice"; 
        /// <summary>
        /// LoadOptionSettings treats a description equal to this text the same as an empty one and
        /// replaces it with the configured default. A device that was never renamed therefore keeps
        /// following the setting.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "MikroTik Router";
        /// <summary>
        /// Upper limit, in milliseconds, for the pause that the waitTime property computes. It is
        /// passed to Thread.Sleep before the DHCP client is polled again.
        /// </summary>
        private const int WAIT_TIME = 500;
        private const int WAIT_COUNT = 5;
        /// <summary>
        /// Starting credentials set by InitializeProperties. LoadOptionSettings runs at the end of
        /// that method and overwrites them from settings, and ParseXml or FromHashtable can
        /// overwrite them again. The hash login, the plain login and the FTP upload all read the
        /// current properties, not these constants.
        /// </summary>
        private const string LOGIN_USERNAME = "admin";
        private const string LOGIN_PASSWORD = "PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Names under which the bundled backups are uploaded. RestoreFactoryDefaults(Control)
        /// picks one by an exact version match and pairs it with the embedded resource of the same
        /// version. Each name therefore needs its own version branch and resource.
        /// </summary>
        private const string MIKROTIK_V33_BACKUP_FILE_NAME = "MikroTik-v3.3.backup";
        private const string MIKROTIK_V417_BACKUP_FILE_NAME = "MikroTik-v4.17.backup";
        private const string MIKROTIK_V46_BACKUP_FILE_NAME = "MikroTik-v4.6.backup";
        private const string MIKROTIK_V56_BACKUP_FILE_NAME = "MikroTik-v5.6.backup";
        private const string MIKROTIK_V58_BACKUP_FILE_NAME = "MikroTik-v5.8.backup";
        private const string MIKROTIK_V59_BACKUP_FILE_NAME = "MikroTik-v5.9.backup";
        /// <summary>
        /// Assigned to DeviceResetTimerInterval by InitializeProperties, and again by Reboot just
        /// before the reboot command is queued.
        /// </summary>
        public const int MIKROTIK_BOOT_TIME = 45000;
        private const string MIKROTIK_BACKUP_IP_ADDRESS = "192.168.1.140";
        /// <summary>
        /// Starting active interface. An interface list with an lte-type entry switches
        /// InterfaceName to LTE_INTERFACE. An address list can also adopt a non-ether interface
        /// that holds the current address.
        /// </summary>
        private const string ACTUAL_INTERFACE = "ether1";
        /// <summary>
        /// Also sent as literal text in the LTE scan and info queries, whatever InterfaceName
        /// holds. It is matched against argument text when a timed-out LTE word is resent.
        /// </summary>
        private const string LTE_INTERFACE = "lte1";
        private const string MAINTENANCE_INTERFACE = "ether5";
        /// <summary>
        /// Default RemotePort set by InitializeProperties. LoadOptionSettings then replaces it with
        /// the configured default port.
        /// </summary>
        public new const int MIKROTIK_API_PORT = 8728;
        /// <summary>
        /// Starting FtpPort. During a restore, FtpPort is compared with NAT rule destination ports
        /// to find the rule to disable.
        /// </summary>
        private const int MIKROTIK_FTP_PORT = 21;
        private const int MIKROTIK_SSH_PORT = 22;
        private const int MIKROTIK_TELNET_PORT = 23;
        private const int MIKROTIK_WINBOX_PORT = 8291;
        /// <summary>
        /// Starting WebPagePort, which LoadOptionSettings overwrites with the configured web page
        /// port.
        /// </summary>
        public new const int MIKROTIK_WEB_APP_PORT = 801;
        /// <summary>
        /// Starting value for both the reported power state and desiredPowerState, so no old power
        /// target exists before the first power script reply.
        /// </summary>
        private const bool DEFAULT_POWER_STATE = true;
        private const int MIKROTIK_MAXIMUM_DEVICE_NAME_LENGTH = 59;
        /// <summary>
        /// Milliseconds. OpenConnection applies this value to the response timer for the login
        /// exchange only, after saving the configured value in actualResponseTimeoutTimerInterval.
        /// </summary>
        private const double LOGIN_RESPONSE_TIMEOUT_TIMER_INTERVAL = 4000d;
        public const double HIGH_CPU_LOAD = 50.0;
        
        /// <summary>
        /// Element names for WriteXml and ParseXml, and keys for ToHashtable and FromHashtable. One
        /// constant serves both forms, so renaming one changes the stored XML and the hashtable key
        /// together, and data stored under the old name no longer matches.
        /// </summary>
        private const string XML_LoginUsername = "Username";
        private const string XML_LoginPassword = "Password";
        private const string XML_FtpPort = "Ftp";
        private const string XML_SshPort = "Ssh";
        private const string XML_TelnetPort = "Telnet";
        private const string XML_WinboxPort = "Winbox";
        private const string XML_UsePcTime = "UsePcTime";
        private const string XML_NtpClientEnabled = "NtpClient";
        private const string XML_NtpPrimaryServer = "NtpServer1";
        private const string XML_NtpSecondaryServer = "NtpServer2";

        /// <summary>
        /// Chooses the plain login sequence instead of the hash login. The password reply handler
        /// sets it from the trap text, and login() reads it on every attempt. OpenConnection and
        /// CloseConnection leave it alone, so the choice carries over to later connections.
        /// </summary>
        private bool v6_43Login = false;
        /// <summary>
        /// Last GPS print and monitor results. The property setters call Equals on the stored
        /// value, so InitializeProperties creates empty instances before any reply arrives.
        /// </summary>
        private SystemGpsPrintFieldsType gpsPrintFields;
        private SystemGpsMonitorFieldsType gpsMonitorFields;
        /// <summary>
        /// Position values copied from the monitor reply only when it reports a valid fix. An
        /// invalid fix leaves the last known values in place.
        /// </summary>
        private double latitude;
        private double longitude;
        private double heading;
        private double elevation;
        /// <summary>
        /// gpsAvailable follows the Enabled flag of the GPS print reply and decides whether the
        /// status timer polls the GPS monitor. lteAvailable is worked out again from each interface
        /// list and decides whether LTE info and scans are polled.
        /// </summary>
        private bool gpsAvailable;
        private bool lteScanAll;
        private bool lteAvailable;
        
        /// <summary>
        /// Counts error replies in a row across all commands. A good reply and OpenConnection set
        /// it to zero. Once it is above one, each further error reply is dropped without a resend
        /// until a good reply comes.
        /// </summary>
        private int errorRetryCount = 0;
        /// <summary>
        /// Power target kept so that a timed-out power command can be sent again by the resend
        /// handler. Each power script reply overwrites it with the state the router reports.
        /// </summary>
        private bool desiredPowerState;
        /// <summary>
        /// The configured response timeout, saved by OpenConnection before the login timeout
        /// replaces it. A successful login and CloseConnection put it back.
        /// </summary>
        private double actualResponseTimeoutTimerInterval;
        /// <summary>
        /// Failed login attempts on the current connection. Attempts one to three call login()
        /// again, the fourth closes the connection, and CloseConnection resets the count to zero.
        /// </summary>
        private int loginAttempts;
        /// <summary>
        /// Set whenever address, endpoint or DHCP changes are queued. While it is set, a response
        /// timeout does not move the endpoint to desiredRemoteIpAddress. A resend that matches no
        /// known query then closes the connection and clears this flag.
        /// </summary>
        private bool configurationUpdated = false;
        /// <summary>
        /// Addressing mode as last seen on the router. It reads unknown after connecting and while
        /// a change is pending. Reply handlers write this field directly and raise the notification
        /// themselves.
        /// </summary>
        private AddressConfigurationType dhcpConfiguration;
        /// <summary>
        /// CloseConnection writes this field directly, so closing the connection raises no LoggedIn
        /// notification.
        /// </summary>
        private bool loggedIn;
        private SystemResourcePrintFieldsType systemResourcePrintFields;
        private string mikroTikLoginUsername;
        private string mikroTikLoginPassword;
        /// <summary>
        /// Stored port settings. Of these, only the FTP port is used by the code here, when the
        /// restore looks for the NAT rule.
        /// </summary>
        private int ftpPort;
        private int sshPort;
        private int telnetPort;
        private int winboxPort;
        /// <summary>
        /// Backup name that the next load will use. It is set from the file list or by the version
        /// match, and cleared at the start of every file list reply.
        /// </summary>
        private string factoryDefaultsFileName;
        /// <summary>
        /// True when the router has the power script. Only then does setPowerState send commands,
        /// and only then does the file list search use the AC backup names.
        /// </summary>
        private bool isAcUnit;
        /// <summary>
        /// Interface whose addresses, DHCP client and MAC address are read, and which new address
        /// entries are added to.
        /// </summary>
        private string interfaceName;
        /// <summary>
        /// dhcpIpGateway comes from a dynamic default route, and staticIpGateway from a static one.
        /// IpGatewayAddress shows one or the other depending on the mode.
        /// </summary>
        private string dhcpIpGateway;
        private string subnetMask;
        /// <summary>
        /// Router item IDs read from print replies. They are sent as the ID word of set, disable
        /// and run sentences, and they stay empty strings until the matching reply arrives.
        /// </summary>
        private string ipAddressId;
        private string powerScriptId;
        private string dhcpId;
        private string staticIpGatewayId;
        /// <summary>
        /// ID of the NAT rule that forwards FtpPort. It is used only by the factory restore worker.
        /// </summary>
        private string ftpPortId;
        private string staticIpGateway;
        /// <summary>
        /// Clock and NTP settings applied in the post-startup stage. The router clock is set from
        /// the PC only when usePcTime is true, and the router's NTP client is brought in line with
        /// these values.
        /// </summary>
        private bool usePcTime;
        private bool ntpClientEnabled;
        /// <summary>
        /// NTP servers, sent as text. LoadOptionSettings and InitializeProperties put IPAddress.Any
        /// here when no server is configured.
        /// </summary>
        private IPAddress ntpPrimaryServer;
        private IPAddress ntpSecondaryServer;
        /// <summary>
        /// Target mode for a pending change. Reply handlers adopt an observed mode only when it
        /// does not contradict this target. The DHCP client handler keeps enabling or disabling the
        /// client until the router matches it.
        /// </summary>
        private AddressConfigurationType desiredDhcpConfiguration;
        /// <summary>
        /// Address the endpoint should move to once the router answers an address-set, or once a
        /// response timeout shows the old address has stopped answering.
        /// </summary>
        private string desiredRemoteIpAddress;
        /// <summary>
        /// Neighbour address used while swapping onto the current address or after a DHCP error. A
        /// non-empty value means a swap is in progress, and on a timeout it wins over
        /// desiredRemoteIpAddress.
        /// </summary>
        private string tempRemoteIpAddress;
        /// <summary>
        /// Number of "searching..." replies since the last dhcpEnable, compared with waitCount to
        /// decide when to stop polling.
        /// </summary>
        private int waitingCount;
        /// <summary>
        /// Set by the clock reply, which ends the post-startup stage, and cleared by
        /// CloseConnection. Until it is set, the resend handler restarts startup instead of
        /// resending one command.
        /// </summary>
        private bool postStartupComplete;
        /// <summary>
        /// Result of the latest file list reply: true when one of the configured backup names
        /// exists on the router.
        /// </summary>
        private bool backupFileIsValid;
        /// <summary>
        /// Static, so one event is shared by all instances. RestoreFactoryDefaults and the restore
        /// worker each create a new event before waiting. The file list, NAT print and NAT disable
        /// replies set whichever event is current at that moment.
        /// </summary>
        private static ManualResetEvent manualResetEvent;
        /// <summary>
        /// Embedded backup bytes chosen by version. The restore worker writes them to the FTP
        /// upload stream.
        /// </summary>
        private byte[] mikroTikBackupFileResource;
        /// <summary>
        /// Runs the FTP upload and the backup load off the calling thread. It is created once in
        /// InitializeProperties with only DoWork attached.
        /// </summary>
        private BackgroundWorker backgroundWorkerFactoryDefaultsRestore;
        /// <summary>
        /// Backup file names found on the router by the last file list. The DC and AC lists are the
        /// configured names in preference order, and later entries win.
        /// </summary>
        private List<string> mikrotikBackupFiles;
        private List<string> mikrotikDcBackupFileNames;
        private List<string> mikrotikAcBackupFileNames;
        /// <summary>
        /// Last interface list. The address list handler uses it to look up the type of the
        /// interface that carries the current address.
        /// </summary>
        private List<InterfacePrintFieldsType> interfaces;
        /// <summary>
        /// LTE scan results. A scan reply replaces them only when its length or one of its entries
        /// differs.
        /// </summary>
        private List<LteInterfaceScanFieldsType> lteInterfaceScans;
        private LteInterfaceInfoFieldsType lteInterfaceInfo;
        private LteInterfacePrintFieldsType lteInterfacePrintFields;

        [XmlIgnore]
        public float Version
        { 
            get
            {
                // -1 until the first system resource reply arrives.
                if (SystemResourcePrintFields == null)
                    return -1;

                return SystemResourcePrintFields.Version;
            }

            // Assigned values are discarded. The getter always reads the latest system resource
            // reply.
            private set { }
        }

        /// <summary>
        /// Assigning the current value does nothing, even while connected, because the guard in the
        /// setter only runs on a change.
        /// </summary>
        [XmlIgnore]
        public AddressConfigurationType DhcpConfiguration
        {
            get { return dhcpConfiguration; }
            set
            {
                if (dhcpConfiguration != value)
                {
                    // Direct setting is only allowed offline. A connected router must go through
                    // the two SetAddressConfigurationType methods, which send the commands.
                    if (!NotConnected)
                        throw new InvalidOperationException("Call SetAddressConfigurationTypeToDhcp or SetAddressConfigurationTypeToStatic");

                    dhcpConfiguration = value;
                    OnPropertyChanged("DhcpConfiguration");
                }
            }
        }

        /// <summary>
        /// A different endpoint passes its address through setRemoteIpAddress, which queues an
        /// address change on a connected router. The port is then set and the endpoint object
        /// stored.
        /// </summary>
        [XmlIgnore]
        public override NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return base.RemoteEndPoint;  }
            set
            {
                if (base.RemoteEndPoint != value)
                {
                    setRemoteEndPoint(value);
                }
            }
        }

        /// <summary>
        /// While connected, a new address is only queued on the router. The endpoint moves when the
        /// set reply arrives or when a timeout switches over. Offline, the address is just stored.
        /// Failures are traced, not thrown.
        /// </summary>
        [XmlIgnore]
        public override string RemoteIpAddress
        {
            get { return base.RemoteIpAddress; }
            set
            {
                if (base.RemoteIpAddress != value)
                {
                    setRemoteIpAddress(value);
                }
            }
        }

        /// <summary>
        /// Same value as RemoteIpAddress: the address the router is reached at.
        /// </summary>
        [XmlIgnore]
        public string InternalIpAddress { get { return RemoteIpAddress; } }

        /// <summary>
        /// While connected, a new mask is sent as an address-set on IpAddressId. It is stored at
        /// once, before the router confirms, and the next address list that finds the entry
        /// overwrites it with the router's value.
        /// </summary>
        [XmlIgnore]
        public string SubnetMask
        {
            get { return subnetMask; }
            set
            {
                if (subnetMask != value)
                {
                    setSubnetMask(value);
                    OnPropertyChanged("SubnetMask");
                }
            }
        }

        /// <summary>
        /// Shows the DHCP gateway in DHCP mode. In every other mode, including unknown, it shows
        /// the static gateway.
        /// </summary>
        [XmlIgnore]
        public string IpGatewayAddress
        {
            get
            {
                if (DhcpConfiguration == AddressConfigurationType.DHCP)
                    return DhcpIpGateway;

                return staticIpGateway;
            }

            set
            {
                // The gateway is read-only in DHCP mode because the router's dynamic default route
                // supplies it.
                if (DhcpConfiguration == AddressConfigurationType.DHCP)
                {
                    throw new InvalidOperationException("Can't set DHCP gateway");
                }
                else if (staticIpGateway != value)
                {
                    setStaticIpGateway(value);
                }
            }
        }

        /// <summary>
        /// Unlike IpGatewayAddress, this setter works in every mode, so the static route can be
        /// prepared before switching to static. While connected it queues a route set and a route
        /// read-back.
        /// </summary>
        [XmlIgnore]
        public string StaticIpGateway
        {
            get { return staticIpGateway; }
            set
            {
                if (staticIpGateway != value)
                {
                    setStaticIpGateway(value);
                }
            }
        }

        /// <summary>
        /// A change is sent only on AC units and is ignored on DC units. Offline the value is
        /// stored. While connected, the reported state changes only when the read-back power script
        /// reply arrives.
        /// </summary>
        [XmlIgnore]
        public override bool PowerState
        {
            get { return base.PowerState; }
            set
            {
                if(base.PowerState != value)
                {
                    setPowerState(value);
                }
            }
        }

        /// <summary>
        /// Set true only by a password reply with no error that is no longer waiting. Every login
        /// attempt sets it false first.
        /// </summary>
        [XmlIgnore]
        public bool LoggedIn
        {
            get { return loggedIn; }
            private set
            {
                if (loggedIn != value)
                {
                    loggedIn = value;
                    OnPropertyChanged("LoggedIn");
                }
            }
        }

        /// <summary>
        /// Updated by each system resource reply. The status timer asks for one on every tick while
        /// connected with no reset flagged, so Version and DeviceVersion follow an upgrade.
        /// </summary>
        [XmlIgnore]
        public SystemResourcePrintFieldsType SystemResourcePrintFields
        {
            get { return systemResourcePrintFields;  }
            private set
            {
                if((systemResourcePrintFields == null) || !systemResourcePrintFields.Equals(value))
                {
                    systemResourcePrintFields = value;
                    OnPropertyChanged("SystemResourcePrintFields");
                }
            }
        }

        #region Direct properties

        /// <summary>
        /// Stored as the Name element. While connected, the new name is sent and the property keeps
        /// its old value until the identity read-back reply arrives. Offline, it is stored at once.
        /// </summary>
        [XmlElement("Name", IsNullable = true)]
        public override string DeviceName
        {
            get { return base.DeviceName; }
            set
            {
                if (base.DeviceName != value)
                {
                    setDeviceName(value);
                }
            }
        }

        [XmlIgnore]
        public int DeviceNameMaxLength { get { return MIKROTIK_MAXIMUM_DEVICE_NAME_LENGTH; } }

        /// <summary>
        /// Used for both API logins and, as FTP credentials, for the upload during a factory
        /// restore.
        /// </summary>
        [XmlElement("Username", IsNullable = true)]
        public string MikroTikLoginUsername
        {
            get { return mikroTikLoginUsername; }
            set
            {
                if (mikroTikLoginUsername != value)
                {
                    mikroTikLoginUsername = value;
                    OnPropertyChanged("MikroTikLoginUsername");
                }
            }
        }

        /// <summary>
        /// Sent together with the challenge hash in the hash login, or as given in the plain login.
        /// ParseXml masks it in its trace.
        /// </summary>
        [XmlElement("Password", IsNullable = true)]
        public string MikroTikLoginPassword
        {
            get { return mikroTikLoginPassword; }
            set
            {
                if (mikroTikLoginPassword != value)
                {
                    mikroTikLoginPassword = value;
                    OnPropertyChanged("MikroTikLoginPassword");
                }
            }
        }

        /// <summary>
        /// Compared with NAT rule destination ports to find the rule to disable before the restore
        /// upload. The upload URL itself has no port, so the FTP request uses the scheme's default
        /// port.
        /// </summary>
        [XmlElement("Ftp", IsNullable = true)]
        public int FtpPort
        {
            get { return ftpPort; }
            set
            {
                if (ftpPort != value)
                {
                    ftpPort = value;
                    OnPropertyChanged("FtpPort");
                }
            }
        }

        /// <summary>
        /// The SSH, Telnet and Winbox ports are only stored, serialized and loaded from settings by
        /// this class.
        /// </summary>
        [XmlElement("Ssh", IsNullable = true)]
        public int SshPort
        {
            get { return sshPort; }
            set
            {
                if (sshPort != value)
                {
                    sshPort = value;
                    OnPropertyChanged("SshPort");
                }
            }
        }

        [XmlElement("Telnet", IsNullable = true)]
        public int TelnetPort
        {
            get { return telnetPort; }
            set
            {
                if (telnetPort != value)
                {
                    telnetPort = value;
                    OnPropertyChanged("TelnetPort");
                }
            }
        }

        [XmlElement("Winbox", IsNullable = true)]
        public int WinboxPort
        {
            get { return winboxPort; }
            set
            {
                if (winboxPort != value)
                {
                    winboxPort = value;
                    OnPropertyChanged("WinboxPort");
                }
            }
        }

        /// <summary>
        /// Only the interface list and address list replies change this value. Address entries, the
        /// DHCP client and the MAC address are all matched against it.
        /// </summary>
        [XmlIgnore]
        public string InterfaceName
        {
            get { return interfaceName; }
            private set
            {
                if (interfaceName != value)
                {
                    interfaceName = value;
                    OnPropertyChanged("InterfaceName");
                }
            }
        }

        /// <summary>
        /// Gateway of the dynamic default route. It has a private setter because only route replies
        /// supply it.
        /// </summary>
        [XmlIgnore]
        public string DhcpIpGateway
        {
            get { return dhcpIpGateway; }
            private set
            {
                if (dhcpIpGateway != value)
                {
                    dhcpIpGateway = value;
                    OnPropertyChanged("DhcpIpGateway");
                }
            }
        }

        /// <summary>
        /// ID of the address entry for the current address on the active interface, taken from the
        /// address list. Address-set, disable and netmask changes target it, and an ID-word reply
        /// carrying this ID moves the endpoint.
        /// </summary>
        [XmlIgnore]
        public string IpAddressId
        {
            get { return ipAddressId; }
            private set
            {
                if (ipAddressId != value)
                {
                    ipAddressId = value;
                    OnPropertyChanged("IpAddressId");
                }
            }
        }

        /// <summary>
        /// Empty when the router has no power script, which marks a DC unit.
        /// </summary>
        [XmlIgnore]
        public string PowerScriptId
        {
            get { return powerScriptId; }
            private set
            {
                if (powerScriptId != value)
                {
                    powerScriptId = value;
                    OnPropertyChanged("PowerScriptId");
                }
            }
        }

        /// <summary>
        /// ID of the DHCP client on the active interface. Every enable and disable sentence sends
        /// it.
        /// </summary>
        [XmlIgnore]
        public string DhcpId
        {
            get { return dhcpId;  }
            private set
            {
                if (dhcpId != value)
                {
                    dhcpId = value;
                    OnPropertyChanged("DhcpId");
                }
            }
        }

        /// <summary>
        /// ID of the static default route. Each gateway change sends it.
        /// </summary>
        [XmlIgnore]
        public string StaticIpGatewayId
        {
            get { return staticIpGatewayId; }
            private set
            {
                if (staticIpGatewayId != value)
                {
                    staticIpGatewayId = value;
                    OnPropertyChanged("StaticIpGatewayId");
                }
            }
        }

        /// <summary>
        /// Set by the NAT print reply. It is cleared when the disable reply for this ID arrives,
        /// and that same reply releases the waiting restore worker.
        /// </summary>
        [XmlIgnore]
        public string FtpPortId
        {
            get
            {
                return ftpPortId;
            }
            private set
            {
                if (ftpPortId != value)
                {
                    ftpPortId = value;
                    OnPropertyChanged("FtpPortId");
                }
            }
        }

        /// <summary>
        /// A change goes through setStartupComplete, which logs a summary once both startup stages
        /// are done.
        /// </summary>
        [XmlIgnore]
        public override bool StartupComplete
        {
            get { return base.StartupComplete; }
            protected set
            {
                if (base.StartupComplete != value)
                    setStartupComplete(value);
            }
        }

        /// <summary>
        /// Decided by the power script reply: a script means an AC unit, no script means a DC unit.
        /// </summary>
        [XmlIgnore]
        public bool IsAcUnit
        {
            get { return isAcUnit; }
            private set
            {
                if (isAcUnit != value)
                {
                    isAcUnit = value;
                    OnPropertyChanged("IsAcUnit");
                }
            }
        }

        /// <summary>
        /// Backup name used by systemBackupLoad. Name-word replies are also compared with it to
        /// decide whether to flag a reset.
        /// </summary>
        [XmlIgnore]
        public string FactoryDefaultsFileName
        {
            get { return factoryDefaultsFileName; }
            private set
            {
                if (factoryDefaultsFileName != value)
                {
                    factoryDefaultsFileName = value;
                    OnPropertyChanged("FactoryDefaultsFileName");
                }
            }
        }
        
        /// <summary>
        /// Half a second, or a quarter of the response timeout when that is shorter. For example, a
        /// 4000 ms timeout gives 500 ms and a 1000 ms timeout gives 250 ms.
        /// </summary>
        [XmlIgnore]
        private int waitTime { get { return Math.Min(WAIT_TIME, (int)(ResponseTimeoutTimerInterval / 4)); } }

        /// <summary>
        /// Poll count that adds up to about 2.5 s of "searching..." polling. For example, a 500 ms
        /// wait gives 5 polls and a 250 ms wait gives 10. The division needs waitTime to be above
        /// zero, so the response timeout must stay at 4 ms or more.
        /// </summary>
        [XmlIgnore]
        private int waitCount { get { return 2500 / waitTime; } }

        [XmlIgnore]
        private ReadOnlyCollection<string> MikrotikBackupFiles { get { return mikrotikBackupFiles.AsReadOnly(); } }
        #endregion

        #region Global settings
        /// <summary>
        /// The notification uses XML_UsePcTime, whose text is the same as the property name.
        /// </summary>
        [XmlElement("UsePcTime", IsNullable = true)]
        public bool UsePcTime
        {
            get { return usePcTime; }
            set
            {
                if (usePcTime != value)
                {
                    usePcTime = value;
                    OnPropertyChanged(XML_UsePcTime);
                }
            }
        }

        /// <summary>
        /// When true, the NTP reply handler turns on the router's client and keeps its servers
        /// equal to the two server properties.
        /// </summary>
        [XmlElement("NtpClient", IsNullable = true)]
        public bool NtpClientEnabled
        {
            get { return ntpClientEnabled; }
            set
            {
                if (ntpClientEnabled != value)
                {
                    ntpClientEnabled = value;
                    OnPropertyChanged("NtpClientEnabled");
                }
            }
        }

        /// <summary>
        /// IPAddress does not overload !=, so this compares references. An equal address parsed
        /// again as a new object still raises a notification.
        /// </summary>
        [XmlElement("NtpServer1", IsNullable = true)]
        public IPAddress NtpPrimaryServer
        {
            get { return ntpPrimaryServer; }
            set
            {
                if (ntpPrimaryServer != value)
                {
                    ntpPrimaryServer = value;
                    OnPropertyChanged("NtpPrimaryServer");
                }
            }
        }

        [XmlElement("NtpServer2", IsNullable = true)]
        public IPAddress NtpSecondaryServer
        {
            get { return ntpSecondaryServer; }
            set
            {
                if (ntpSecondaryServer != value)
                {
                    ntpSecondaryServer = value;
                    OnPropertyChanged("NtpSecondaryServer");
                }
            }
        }

        /// <summary>
        /// The setter is public, but OpenConnection clears the value and every interface list works
        /// it out again. While it is true, the status timer polls LTE info and, when LteScanAll is
        /// set, a scan. The address list reply also skips mode detection.
        /// </summary>
        public bool LteAvailable
        {
            get { return lteAvailable; }
            set
            {
                if (lteAvailable != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": LteAvailable: " + value);
                    lteAvailable = value;
                    OnPropertyChanged("LteAvailable");
                }
            }
        }

        /// <summary>
        /// Fields of the LTE interface whose name matches InterfaceName, taken from the LTE print
        /// reply.
        /// </summary>
        [XmlIgnore]
        public LteInterfacePrintFieldsType LteInterfacePrintFields
        {
            get { return lteInterfacePrintFields; }
            set
            {
                if (!lteInterfacePrintFields.Equals(value))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": LteInterfacePrintFields: " + value);
                    lteInterfacePrintFields = value;
                    OnPropertyChanged("LteInterfacePrintFields");
                }
            }
        }

        /// <summary>
        /// Starts true in InitializeProperties, and LoadOptionSettings does not change it, so LTE
        /// units are scanned on every status tick unless a caller turns scanning off.
        /// </summary>
        public bool LteScanAll
        {
            get { return lteScanAll; }
            set
            {
                if (lteScanAll != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": LteScanAll: " + value);
                    lteScanAll = value;
                    OnPropertyChanged("LteScanAll");
                }
            }
        }

        /// <summary>
        /// Read-only view of the live list. Scan replies clear and refill that same list, so the
        /// view always shows the latest scan.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<LteInterfaceScanFieldsType> LteInterfaceScans { get { return lteInterfaceScans.AsReadOnly(); } }
        
        /// <summary>
        /// Fields from the one-time LTE info reply. A null reply leaves them as they were.
        /// </summary>
        [XmlIgnore]
        public LteInterfaceInfoFieldsType LteInterfaceInfo
        {
            get { return lteInterfaceInfo; }
            set
            {
                if (!lteInterfaceInfo.Equals(value))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": LteInterfaceInfo: " + value);
                    lteInterfaceInfo = value;
                    OnPropertyChanged("LteInterfaceInfo");
                }
            }
        }

        /// <summary>
        /// OpenConnection also clears this value. While it is true, each status tick queues a GPS
        /// monitor query.
        /// </summary>
        public bool GpsAvailable
        {
            get { return gpsAvailable; }
            set
            {
                if (gpsAvailable != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": GpsAvailable: " + value);
                    gpsAvailable = value;
                    OnPropertyChanged("GpsAvailable");
                }
            }
        }

        /// <summary>
        /// A changed print reply also sets GpsAvailable from its Enabled flag. A reply equal to the
        /// stored fields raises nothing.
        /// </summary>
        public SystemGpsPrintFieldsType GpsPrintFields
        {
            get { return gpsPrintFields; }
            set
            {
                if (!gpsPrintFields.Equals(value))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": GpsPrintFields: " + value);
                    gpsPrintFields = value;
                    OnPropertyChanged("GpsPrintFields");

                    GpsAvailable = gpsPrintFields.Enabled;
                }
            }
        }

        /// <summary>
        /// Heading takes the true bearing and Elevation takes the altitude. All four position
        /// values are copied only from a valid fix.
        /// </summary>
        public SystemGpsMonitorFieldsType GpsMonitorFields
        {
            get { return gpsMonitorFields; }
            set
            {
                if (!gpsMonitorFields.Equals(value))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": GpsMonitorFields: " + value);
                    gpsMonitorFields = value;
                    OnPropertyChanged("GpsMonitorFields");

                    if (gpsMonitorFields.Valid)
                    {
                        Latitude = GpsMonitorFields.Latitude;
                        Longitude = GpsMonitorFields.Longitude;
                        Heading = GpsMonitorFields.TrueBearing;
                        Elevation = GpsMonitorFields.Altitude;
                    }
                }
            }
        }

        /// <summary>
        /// Each position property traces and notifies only when its value changes, so a unit that
        /// does not move raises nothing.
        /// </summary>
        public double Latitude
        {
            get { return latitude; }
            set
            {
                if (latitude != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": Latitude: " + value);
                    latitude = value;
                    OnPropertyChanged("Latitude");
                }
            }
        }

        public double Longitude
        {
            get { return longitude; }
            set
            {
                if (longitude != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": Longitude: " + value);
                    longitude = value;
                    OnPropertyChanged("Longitude");
                }
            }
        }

        public double Heading
        {
            get { return heading; }
            set
            {
                if (heading != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": Heading: " + value);
                    heading = value;
                    OnPropertyChanged("Heading");
                }
            }
        }

        public double Elevation
        {
            get { return elevation; }
            set
            {
                if (elevation != value)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": Elevation: " + value);
                    elevation = value;
                    OnPropertyChanged("Elevation");
                }
            }
        }
        #endregion
                
        #region Public methods

        public MikroTikRouterDevice()
        { string mN = "::MikroTikRouterDevice()";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);
        }

        /// <summary>
        /// Builds a device from a discovery reply. When no connection is open, the address and name
        /// setters take their offline paths and only store the discovered values.
        /// </summary>
        public MikroTikRouterDevice(MikroTikDiscoveryResponse discoveryResponse)
        { string mN = "::MikroTikRouterDevice(MikroTikDiscoveryResponse)";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          RemoteIpAddress = discoveryResponse.IpAddress;
          MacAddress = discoveryResponse.MacAddress;
          DeviceName = discoveryResponse.DeviceName;
          RemotePort = discoveryResponse.ControlPort;
          DeviceDescription = discoveryResponse.DeviceDescription;
        }

        /// <summary>
        /// Queues the DHCP client enable. The DHCP client print replies then poll until the client
        /// is bound or its search budget runs out. A lease that differs from the current address is
        /// applied by disabling the old entry.
        /// </summary>
        public void SetAddressConfigurationTypeToDhcp()
        { string mN = "::SetAddressConfigurationTypeToDhcp";

          Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.LogFlagsMethodStartStop, className + mN);

          if (DhcpConfiguration == AddressConfigurationType.DHCP)
          {
              Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": Attempting to set address configuration to DHCP when it already is.");
              return;
          }

          // The mode reads as unknown until the router confirms the change.
          if (dhcpConfiguration != AddressConfigurationType.unknown)
          {
              dhcpConfiguration = AddressConfigurationType.unknown;
              OnPropertyChanged("DhcpConfiguration");
          }

          // Set before dhcpEnable so that the replies dhcpEnable triggers are compared with the
          // new target.
          desiredDhcpConfiguration = AddressConfigurationType.DHCP;
          dhcpEnable();
        }

        /// <summary>
        /// Moves to a static address. The new entry is added and DHCP is disabled. The DHCP client
        /// reply then adopts static mode and reads the address list again, and that handler settles
        /// the entries and IpAddressId.
        /// </summary>
        public void SetAddressConfigurationTypeToStatic(string newIpAddress, string newSubnetMask)
        { string mN = "::SetAddressConfigurationTypeToStatic";

          Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.LogFlagsMethodStartStop, className + mN);

          // Nothing is sent if the router is already static with this address and mask.
          if ((DhcpConfiguration == AddressConfigurationType.Static) && (newIpAddress == RemoteIpAddress) && (newSubnetMask == SubnetMask))
          {
              Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": Attempting to set address configuration to static when it already is.");
              return;
          }

          if (dhcpConfiguration != AddressConfigurationType.unknown)
          {
              dhcpConfiguration = AddressConfigurationType.unknown;
              OnPropertyChanged("DhcpConfiguration");
          }

          desiredDhcpConfiguration = AddressConfigurationType.Static;
          // Recorded so that a later timeout or ID-word reply can move the endpoint to this
          // address.
          desiredRemoteIpAddress = newIpAddress;

          // The router is already reached on this address, so a temporary neighbour address is
          // added first to keep a working address. The IpAddressGetall reply then finds the
          // temporary entry, creates the wanted address and disables the old entry.
          if (newIpAddress == RemoteIpAddress)
          {
              desiredRemoteIpAddress = newIpAddress;
              // Example: for x.y.z.5 the neighbour x.y.z.4 is added first.
              tempRemoteIpAddress = getTemporaryIpAddress(newIpAddress);
              ipAddressCreate(tempRemoteIpAddress, newSubnetMask);
              dhcpDisable();
          }
          else
          {
              ipAddressCreate(newIpAddress, newSubnetMask);
              dhcpDisable();
          }
        }

        /// <summary>
        /// Loads a backup that must already be on the router. It asks for the file list, blocks the
        /// caller for up to 1 s for the reply, and queues the load only if a configured backup name
        /// was found. It throws when not connected or when no name was found.
        /// </summary>
        public void RestoreFactoryDefaults()
        { string mN = "::RestoreFactoryDefaults";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
              throw new InvalidOperationException(className + mN + ": Not connected to MikroTik.");

          MikroTikCommand command;
          command = new FilePrintCommand();

          AddCommandToTransmitQueue(command);

          // The event is static and so shared by all instances. Each wait replaces it, and the
          // reply handlers set whichever one is current.
          manualResetEvent = new ManualResetEvent(false);

          // Waits up to 1 s for the file list reply, which sets the event. If no reply comes in
          // time, backupFileIsValid keeps whatever the last file list left in it.
          manualResetEvent.WaitOne(1000, true);

          if (!backupFileIsValid)
          {
              string s = string.Empty;
              List<string> names = mikrotikDcBackupFileNames;

              if (IsAcUnit)
                  names = mikrotikAcBackupFileNames;

              // Names a and b build "a, b, ", and the cut at the last comma below leaves "a, b".
              foreach (string name in names)
                  s += name + ", ";

              // The name list must hold at least one entry. With none, LastIndexOf returns -1 and
              // Substring throws ArgumentOutOfRangeException.
              string message = "The following files were not found on the MikroTik: " + s.Substring(0, s.LastIndexOf(','));

              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": " + message);
              throw new FileNotFoundException(message);
          }


          // Uses the FactoryDefaultsFileName chosen by the file list reply.
          systemBackupLoad();
        }

        /// <summary>
        /// Uploads the bundled backup that matches the router's version and then loads it. Only the
        /// version check runs here. The upload and load run on the background worker, so this
        /// method returns before the restore finishes.
        /// </summary>
        protected void RestoreFactoryDefaults(Control parentForm)
        { string mN = "::RestoreFactoryDefaults";
          string message = ": " + DateTime.Now.TimeOfDay.ToString() + " Router OS Version = " + SystemResourcePrintFields.Version + ", backup file = " + FactoryDefaultsFileName;

          Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.LogFlagsMethodStartStop, className + mN + message);

          if (NotConnected)
          {
              Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + mN + ": Not connected to MikroTik. " + DateTime.Now.TimeOfDay.ToString());
              throw new InvalidOperationException(className + mN + ": Not connected to MikroTik.");
          }
          
          // Exact float matches against the versions that have a bundled backup. Any other
          // version, including -1 when no resource reply has arrived, shows a message box and
          // returns without restoring.
          if (Version == 3.3f)
          {
              FactoryDefaultsFileName = MIKROTIK_V33_BACKUP_FILE_NAME;
              mikroTikBackupFileResource = RouterLibrary.Properties.Resources.MikroTik_v3_3;
          }
          else if (Version == 4.17f)
          {
              FactoryDefaultsFileName = MIKROTIK_V417_BACKUP_FILE_NAME;
              mikroTikBackupFileResource = RouterLibrary.Properties.Resources.MikroTik_v4_17;
          }
          else if (Version == 4.6f)
          {
              FactoryDefaultsFileName = MIKROTIK_V46_BACKUP_FILE_NAME;
              mikroTikBackupFileResource = RouterLibrary.Properties.Resources.MikroTik_v4_6;
          }
          else if (Version == 5.6f)
          {
              FactoryDefaultsFileName = MIKROTIK_V56_BACKUP_FILE_NAME;
              mikroTikBackupFileResource = RouterLibrary.Properties.Resources.MikroTik_v5_6;
          }
          else if (Version == 5.8f)
          {
              FactoryDefaultsFileName = MIKROTIK_V58_BACKUP_FILE_NAME;
              mikroTikBackupFileResource = RouterLibrary.Properties.Resources.MikroTik_v5_8;
          }
          else if (Version == 5.9f)
          {
              FactoryDefaultsFileName = MIKROTIK_V59_BACKUP_FILE_NAME;
              mikroTikBackupFileResource = RouterLibrary.Properties.Resources.MikroTik_v5_9;
          }
          else
          {
              // The unsupported-version message is shown on the calling thread, and nothing is
              // queued.
              message = "MikroTik RouterOS version " + Version + " is not supported.";
              string caption = "Restore Factory Defaults Error";
              MessageBoxIcon icon = MessageBoxIcon.Warning;
              MessageBoxButtons buttons = MessageBoxButtons.OK;

              MessageBox.Show(message, caption, buttons, icon);
              return;
          }

          // Runs the FTP upload and the backup load off the UI thread. RunWorkerAsync throws if
          // the worker is already busy.
          backgroundWorkerFactoryDefaultsRestore.RunWorkerAsync(parentForm);
        }

        /// <summary>
        /// Queues raw text as a user command. Its reply is only dumped and logged, never parsed.
        /// The result is the command's waiting flag read just after queuing, not anything from a
        /// reply.
        /// </summary>
        public override bool SendCustomCommand(string text)
        { string mN = "::SendCustomCommand";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new MikroTikCommand(text, true);

          AddCommandToTransmitQueue(command);

          return command.WaitingForResponse;
        }

        /// <summary>
        /// Replaces connection, port, credential, backup list, clock and NTP values with the
        /// configured defaults. The name and description are filled only when blank. Any exception
        /// is traced and swallowed, so values after the failing step keep what they held before.
        /// </summary>
        public override void LoadOptionSettings()
        { string mN = "::LoadOptionSettings";

          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN);

          try
          {
              // call the base implementation to get all of the options.
              base.LoadOptionSettings();

              // get the default values on a default device
              if (string.IsNullOrEmpty(DeviceName))
                  DeviceName = DataManager.Instance.SettingDefaultDeviceName;

              if (string.IsNullOrEmpty(DeviceDescription) || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                  DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;

              // These overwrite whatever InitializeProperties or XML loading set, every time this
              // method runs.
              RemotePort = DataManager.Instance.SettingDefaultPort;
              ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
              // Kept equal to the timer value, so the timeout restored after login is the
              // configured one.
              actualResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
              ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
              // Startup gets its own fixed retry count, separate from the configured one.
              ResponseTimeoutRetriesDuringStartup = 3;
              SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
              SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
              StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
              WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

              // Parsed ignoring case, so "tcp" and "TCP" give the same protocol.
              string s = DataManager.Instance.SettingDefaultNetworkProtocol;
              NetworkProtocolType type = NetworkProtocolType.unknown;

              if (!Enum.TryParse(s, true, out type))
                  Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": unknown network protocol.");

              // RTP is not a valid control transport here, so it and unknown values become TCP.
              if (type == NetworkProtocolType.unknown || type == NetworkProtocolType.RTP)
                  type = NetworkProtocolType.TCP;

              NetworkProtocol = type;

              FtpPort = DataManager.Instance.SettingDefaultFtpPort;
              TelnetPort = DataManager.Instance.SettingDefaultTelnetPort;
              WinboxPort = DataManager.Instance.SettingDefaultWinboxPort;
              SshPort = DataManager.Instance.SettingDefaultSshPort;

              MikroTikLoginPassword = DataManager.Instance.SettingDefaultPassword;
              MikroTikLoginUsername = DataManager.Instance.SettingDefaultUserName;

              // The lists are rebuilt in settings order, and the file list reply prefers later
              // entries, so the order in the settings is the preference order.
              mikrotikDcBackupFileNames.Clear();

              StringCollection files = DataManager.Instance.SettingDefaultDcBackupFiles;

              foreach (string filename in files)
                  mikrotikDcBackupFileNames.Add(filename);

              mikrotikAcBackupFileNames.Clear();

              files = DataManager.Instance.SettingDefaultAcBackupFiles;

              foreach (string filename in files)
                  mikrotikAcBackupFileNames.Add(filename);

              UsePcTime = DataManager.Instance.SettingUsePcTime;
              NtpClientEnabled = DataManager.Instance.SettingNtpClientEnabled;

              IPAddress addr = IPAddress.Any;

              // A server setting that is missing or does not parse becomes IPAddress.Any. The NTP
              // servers are therefore never null, and the ToString calls in WriteXml and
              // ToHashtable rely on that.
              if (!IPAddress.TryParse(DataManager.Instance.SettingNtpPrimaryServer, out addr))
                  addr = IPAddress.Any;

              NtpPrimaryServer = addr;

              addr = IPAddress.Any;

              if (!IPAddress.TryParse(DataManager.Instance.SettingNtpSecondaryServer, out addr))
                  addr = IPAddress.Any;

              NtpSecondaryServer = addr;
          }
          catch (Exception ex)
          {
              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + mN + ": Error loading option settings: " + ex.ToString());
          }
        }

        /// <summary>
        /// Example: description D, address a.b.c.d, port 8728 and MAC M give "D,a.b.c.d,8728,M".
        /// </summary>
        public override string ToString()
        { string mN = "::ToString";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          return DeviceDescription + "," +
                 RemoteIpAddress + "," +
                 RemotePort.ToString() + "," +
                 MacAddress;
        }

        /// <summary>
        /// Applies a whole configuration. The name is always sent first. A mode change goes through
        /// the SetAddressConfigurationType methods. Staying static updates the gateway, then the
        /// address and mask in place. Staying in DHCP, or a target of unknown, changes nothing
        /// beyond the name.
        /// </summary>
        public void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string staticIpGateway, AddressConfigurationType dhcpConfiguration)
        { string mN = "::UpdateConfiguration";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          DeviceName = deviceName;

          if (DhcpConfiguration != dhcpConfiguration)
          {
              if (dhcpConfiguration == AddressConfigurationType.DHCP)
                  SetAddressConfigurationTypeToDhcp();
              else if (dhcpConfiguration == AddressConfigurationType.Static)
              {
                  // All three values are checked before any state changes, so a bad address throws
                  // with nothing queued.
                  CommonUtilities.AssertIpVersion4Address(staticIpGateway);
                  CommonUtilities.AssertIpVersion4Address(remoteIpAddress);
                  CommonUtilities.AssertIpVersion4Address(subnetMask);

                  StaticIpGateway = staticIpGateway;
                  SetAddressConfigurationTypeToStatic(remoteIpAddress, subnetMask);
              }
          }
          else if (dhcpConfiguration == AddressConfigurationType.Static)
          {
              CommonUtilities.AssertIpVersion4Address(staticIpGateway);
              CommonUtilities.AssertIpVersion4Address(remoteIpAddress);
              CommonUtilities.AssertIpVersion4Address(subnetMask);

              StaticIpGateway = staticIpGateway;
              // if we are connecting by LTE and we change the configuration to have a different remote address we will loose the connection
              setStaticRemoteIpAddress(remoteIpAddress, subnetMask);
          }
        }

        /// <summary>
        /// Queues the reboot. Its reply sets DeviceResetInProgress, which stops status polling
        /// until a later non-user reply clears it.
        /// </summary>
        public void Reboot()
        { string mN = "::Reboot";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Gives the router time to boot before the reset timer expires.
          DeviceResetTimerInterval = MIKROTIK_BOOT_TIME;

          SystemRebootCommand command = new SystemRebootCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues the shutdown. The connection closes once the shutdown reply is no longer waiting.
        /// </summary>
        public void Shutdown()
        { string mN = "::Shutdown";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          SystemShutdownCommand command = new SystemShutdownCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Adds this class's settings after the base elements, under the names ParseXml reads back.
        /// Ports and flags are written as ToString text, which ParseXml reads with int.Parse and
        /// bool.Parse.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        { string mN = "::WriteXml";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          base.WriteXml(writer);

          WriteString(writer, XML_LoginUsername, MikroTikLoginUsername);
          WriteString(writer, XML_LoginPassword, MikroTikLoginPassword);
          WriteString(writer, XML_FtpPort, FtpPort.ToString());
          WriteString(writer, XML_SshPort, SshPort.ToString());
          WriteString(writer, XML_TelnetPort, TelnetPort.ToString());
          WriteString(writer, XML_WinboxPort, WinboxPort.ToString());
          WriteString(writer, XML_UsePcTime, UsePcTime.ToString());
          WriteString(writer, XML_NtpClientEnabled, NtpClientEnabled.ToString());
          // The NTP servers are non-null after InitializeProperties, which sets IPAddress.Any.
          WriteString(writer, XML_NtpPrimaryServer, NtpPrimaryServer.ToString());
          WriteString(writer, XML_NtpSecondaryServer, NtpSecondaryServer.ToString());
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Sets every default, and then LoadOptionSettings overwrites most of them from settings.
        /// ControlPort is used only after the base call.
        /// </summary>
        protected override void InitializeProperties()
        { string mN = "::InitializeProperties";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;


          // Created before the base call and before LoadOptionSettings, which clears and refills
          // the DC and AC lists.
          mikrotikDcBackupFileNames = new List<string>();
          mikrotikAcBackupFileNames = new List<string>();
          mikrotikBackupFiles = new List<string>();

          base.InitializeProperties();
          // Identical commands, such as repeated status polls and shared argument words, must all
          // be sent, so duplicates are kept.
          ControlPort.DiscardDuplicateCommands = false;
          // The port's resend requests go to controlSocket_ResendCommand, which rebuilds the whole
          // query that the timed-out command belonged to.
          ControlPort.ResendCommand += new EventHandler<DeviceMessageEventArgs>(controlSocket_ResendCommand);
          DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
          ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
          actualResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
          RemotePort = MIKROTIK_API_PORT;
          MacAddress = string.Empty;

          DhcpConfiguration = AddressConfigurationType.unknown;
          desiredDhcpConfiguration = DhcpConfiguration;

          desiredRemoteIpAddress = string.Empty;
          tempRemoteIpAddress = string.Empty;

          // Fields are written directly here instead of through setters that could queue address
          // or route commands.
          subnetMask = string.Empty;
          staticIpGateway = string.Empty;
          DhcpIpGateway = string.Empty;
          IpAddressId = string.Empty;
          PowerScriptId = string.Empty;
          StaticIpGatewayId = string.Empty;
          FtpPortId = string.Empty;
          // Written to the base property, so setPowerState and its AC-unit check are skipped.
          base.PowerState = DEFAULT_POWER_STATE;
          loginAttempts = 0;
          LoggedIn = false;
          IsAcUnit = false;

          desiredPowerState = DEFAULT_POWER_STATE;
          errorRetryCount = 0;

          FactoryDefaultsFileName = string.Empty;
          MikroTikLoginUsername = LOGIN_USERNAME;
          MikroTikLoginPassword = LOGIN_PASSWORD;

          InterfaceName = ACTUAL_INTERFACE;
          FtpPort = MIKROTIK_FTP_PORT;
          SshPort = MIKROTIK_SSH_PORT;
          TelnetPort = MIKROTIK_TELNET_PORT;
          WinboxPort = MIKROTIK_WINBOX_PORT;
          WebPagePort = MIKROTIK_WEB_APP_PORT;

          UsePcTime = false;
          NtpClientEnabled = false;
          NtpPrimaryServer = IPAddress.Any;
          NtpSecondaryServer = IPAddress.Any;
          
          waitingCount = 0;

          postStartupComplete = false;
          backupFileIsValid = false;
          manualResetEvent = null;
          configurationUpdated = false;

          interfaces = new List<InterfacePrintFieldsType>();

          // Only DoWork is attached here. An exception thrown by the worker surfaces in the
          // worker's RunWorkerCompleted Error.
          backgroundWorkerFactoryDefaultsRestore = new BackgroundWorker();
          backgroundWorkerFactoryDefaultsRestore.WorkerReportsProgress = true;
          backgroundWorkerFactoryDefaultsRestore.WorkerSupportsCancellation = true;
          backgroundWorkerFactoryDefaultsRestore.DoWork += new DoWorkEventHandler(backgroundWorkerFactoryDefaultsRestore_DoWork);

          DeviceResetTimerInterval = MIKROTIK_BOOT_TIME;

          Latitude = 0;
          Longitude = 0;
          Heading = 0;

          // Empty instances, so that the first replies are compared with a non-null value.
          gpsPrintFields = new SystemGpsPrintFieldsType();
          gpsMonitorFields = new SystemGpsMonitorFieldsType();
          GpsAvailable = false;
          LteAvailable = false;
          LteScanAll = true;
          lteInterfaceScans = new List<LteInterfaceScanFieldsType>();
          lteInterfaceInfo = new LteInterfaceInfoFieldsType();
          lteInterfacePrintFields = new LteInterfacePrintFieldsType();
          v6_43Login = false;

          // Runs last, so configured defaults win over the constants set above.
          LoadOptionSettings();
          ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Resets per-connection state, saves the configured timeout, opens the connection through
        /// the base, and then applies the login timeout.
        /// </summary>
        protected override void OpenConnection()
        { string mN = "::OpenConnection";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          this.GpsAvailable = false;
          this.LteAvailable = false;
          errorRetryCount = 0;
          configurationUpdated = false;
          
          // Saved before the login timeout replaces it, so the value restored later is the
          // configured one.
          actualResponseTimeoutTimerInterval = ResponseTimeoutTimerInterval;

          base.OpenConnection();

          // After reconnecting, the mode is unknown until the address and DHCP replies arrive. The
          // wanted mode is reset as well, so nothing stale is applied.
          if (dhcpConfiguration != AddressConfigurationType.unknown)
          {
            dhcpConfiguration = AddressConfigurationType.unknown;
            OnPropertyChanged("DhcpConfiguration");
          }
          
          desiredDhcpConfiguration = DhcpConfiguration;
          // Login replies get a fixed 4 s timeout. The configured value was saved above and is
          // restored after login succeeds or the connection closes.
          ResponseTimeoutTimerInterval = LOGIN_RESPONSE_TIMEOUT_TIMER_INTERVAL;
        }

        /// <summary>
        /// Clears login and post-startup state so the next connection starts again at login, and
        /// restores the saved timeout.
        /// </summary>
        protected override void CloseConnection(string reason)
        { string mN = "::CloseConnection";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          base.CloseConnection(reason);

          loginAttempts = 0;
          loggedIn = false;
          postStartupComplete = false;

          ResponseTimeoutTimerInterval = actualResponseTimeoutTimerInterval;

          if(ControlSocket != null)
              ControlPort.ClearReceiveBuffer();
        }

        /// <summary>
        /// Three stages, each reached by calling this again: login, then the core reads that end
        /// with the address print, then one round of post-startup reads per login.
        /// </summary>
        protected override void StartupQuery()
        { string mN = "::StartupQuery";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (!LoggedIn)
          {
              // Only the login stage calls the base startup query.
              base.StartupQuery();

              try
              {
                  // Login errors are wrapped together with their full text, so callers see a plain
                  // Exception.
                  login();
              }
              catch (Exception ex)
              {
                  string s = "Failed to login to MikroTik: " + ex.ToString();

                  Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + mN + ": " + s);

                  throw new Exception(s);
              }
          }
          else if (!StartupComplete)
          {
              try
              {
                  // Interfaces are queued first so that, with replies handled in queue order,
                  // their reply sets InterfaceName and LteAvailable before the address, DHCP and
                  // address print replies filter on them. The address print is queued last because
                  // its reply ends this stage.
                  getInterfaces();
                  getAll();
                  getDeviceName();
                  getPowerState();
                  getDhcpClientConfiguration();
                  getRemoteIpAddress();
              }
              catch (Exception ex)
              {
                  string s = "Failed to initailize MikroTik data: " + ex.ToString();

                  Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + mN + ": " + s);

                  throw new Exception(s);
              }
          }
          else if (!postStartupComplete)
          {
              // this only happens once per login
              getSystemResources();
              // The clock query that ends this stage is queued after the NTP read and before GPS
              // and users. In queue order, the GPS and user replies can therefore arrive after
              // postStartupComplete is set.
              getStaticIpGatewayId();
              getSystemNtpClient();
              getSystemClock();
              getGpsInfo();
              getActiveUsers();
          }
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        { string mN = "::OnDeviceMessageReceived";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // dump the response message if needed by calling the base implementation
          base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        { string mN = "::OnDeviceMessageSent";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (message is InterfaceLteScanCommand)
          {
              // An LTE scan runs on the router for a while, so the timeout is raised to at least 2
              // s while it runs. The scan reply puts the default back.
              if (ResponseTimeoutTimerInterval < 2000)
              {
                  ResponseTimeoutTimerInterval = 2000;
                  Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": changing response timeout: " + ResponseTimeoutTimerInterval);
              }
          }

          base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Handles every reply. Login replies are checked first, then reset-type commands, then
        /// null and error replies, and the rest are dispatched by type. Several branches queue
        /// follow-up queries, so the startup sequence moves forward from here.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        { string mN = "::ProcessReceivedMessage";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Every reply, user commands included, goes to the base dump first.
          OnDeviceMessageReceived(command.Response);

          // handle user command responses.
          if (command.IsUserCommand)
          {
              Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": custom command response received.");
              return;
          }

          // Any non-user reply clears the reset flag. The backup load, reboot and backup-name
          // branches below set it again.
          DeviceResetInProgress = false;

          // Replies of 5 bytes or less are rejected before type dispatch.
          if (command.DataLength <= 5)
              throw new ArgumentOutOfRangeException("command.DataLength <= 5");

          if(!(command is MikroTikCommand))
              throw new InvalidDataException("command is not MikroTikCommand");

          MikroTikCommand mikroTikCommand = (MikroTikCommand)command;

          // Hash login: a failed or missing hash reply counts an attempt. A good reply queues the
          // login, user name and hashed password words. The fourth failure closes the connection.
          if (mikroTikCommand is LoginHashRequestCommand)
          {
              if ((mikroTikCommand.Response == null) || mikroTikCommand.Response.Error)
              {
                  loginAttempts++;

                  if (loginAttempts > 3)
                  {
                      CloseConnection("Login failed. Attempts: " + loginAttempts);
                  }
                  else
                  {
                      LoggedIn = false;
                      login();
                  }
              }
              else
              {
                  try
                  {
                      // The cast throws when the reply is not a hash reply, and the catch counts
                      // that as a failed attempt.
                      LoginHashResponse response = (LoginHashResponse)mikroTikCommand.Response;
                      LoginCommand loginCommand = new LoginCommand();

                      LoginUserNameCommand usernameCommand = new LoginUserNameCommand(MikroTikLoginUsername);
                      LoginPasswordCommand passwordCommand = new LoginPasswordCommand(MikroTikLoginPassword, response.Hash);

                      // Queued as one sentence: the login word, the user name word, and the
                      // password word built with the hash from this reply.
                      AddCommandToTransmitQueue(loginCommand);
                      AddCommandToTransmitQueue(usernameCommand);
                      AddCommandToTransmitQueue(passwordCommand);
                  }
                  catch(Exception ex)
                  {
                      Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + mN + ": " + ex.Message);

                      loginAttempts++;

                      if (loginAttempts > 3)
                      {
                          CloseConnection("Login failed. Attempts: " + loginAttempts);
                          return;
                      }
                      LoggedIn = false;
                      login();
                  }
              }
          }
          else if (mikroTikCommand is LoginPasswordCommand)
          {
              // A "!trap" in the password reply also counts as a failed attempt.
              if ((mikroTikCommand.Response == null) || mikroTikCommand.Response.Error || mikroTikCommand.Response.Message.Contains("!trap"))
              {
                  loginAttempts++;

                  if (loginAttempts > 3)
                  {
                      CloseConnection("Login failed. Attempts: " + loginAttempts);
                  }
                  else
                  {
                      LoggedIn = false;
                      // This exact trap text selects the plain login sequence for the next
                      // attempt. Any other failure goes back to the hash login.
                      if ((mikroTikCommand.Response != null) && mikroTikCommand.Response.Message.Contains("!trap=message=invalid user name or password (6)"))
                      {
                          v6_43Login = true;
                      }
                      else
                      {
                          v6_43Login = false;
                      }
                      
                      login();
                  }
              }
              else if(!mikroTikCommand.WaitingForResponse)
              {
                  // Login succeeds only once the password command is no longer waiting. The
                  // configured timeout is restored and the second startup stage begins.
                  LoggedIn = true;
                  ResponseTimeoutTimerInterval = actualResponseTimeoutTimerInterval;
                  StartupQuery();
              }
          }
          else if (mikroTikCommand == null) 
          {
              return;
          }
          else if (command is SystemBackupLoadCommand)
          {
              // A backup load makes the router reboot, so polling stops until a later reply clears
              // the flag.
              DeviceResetInProgress = true;
          }
          else if (command is SystemRebootCommand)
          {
              DeviceResetInProgress = true;
          }
          else if (command is SystemShutdownCommand)
          {
              if (!command.WaitingForResponse)
                CloseConnection(className + mN + ": Shutdown response received");
          }
          else if (mikroTikCommand.Response == null)
          {
              // A missing reply is only traced. It is neither resent nor counted as an error.
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, EndpointDescription + ": mikroTikCommand.Response == null: " + mikroTikCommand);
          }
          else if (mikroTikCommand.Response.Error)
          {
              // Each command gets one resend after an error. A second error in a row is logged and
              // dropped. Any successful reply resets the count.
              errorRetryCount++;

              if (errorRetryCount > 1)
              {
                  Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, EndpointDescription + ": mikroTikCommand.Response.Error == true, giving up: " + mikroTikCommand);
                  return;
              }

              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, EndpointDescription + ": mikroTikCommand.Response.Error == true, retrying: " + mikroTikCommand);
              // Resent through the same handler the port uses, so an error during startup restarts
              // the startup sequence instead of resending one command.
              controlSocket_ResendCommand(this, new DeviceMessageEventArgs(mikroTikCommand));
          }
          else
          {
              errorRetryCount = 0;

              // Every branch below runs only for a non-null reply without an error.
              if (mikroTikCommand is SystemResourcePrintCommand)
              {
                  SystemResourcePrintResponse response = mikroTikCommand.Response as SystemResourcePrintResponse;

                  // Version and DeviceVersion both read from this, so a resource reply also
                  // changes which backup the restore version match picks.
                  SystemResourcePrintFields = response.SystemResourcePrintFields;

                  if (SystemResourcePrintFields != null)
                    DeviceVersion = SystemResourcePrintFields.VersionString;
              }
              else if (mikroTikCommand is InterfacePrintCommand)
              {
                  InterfacePrintResponse response = mikroTikCommand.Response as InterfacePrintResponse;

                  // An error reply before startup finishes restarts the login. After startup, the
                  // reply is processed anyway.
                  if (response.Error)
                  {
                      if (!StartupComplete)
                      {
                          login();
                          return;
                      }
                  }

                  if (interfaces == null)
                      interfaces = new List<InterfacePrintFieldsType>();

                  // LTE is detected again on every interface list. Finding an "lte" interface
                  // switches the active interface name to the LTE interface.
                  LteAvailable = false;
                  // InterfaceName is only switched to the LTE name here, never back, so a later
                  // list without LTE keeps the current name.
                  interfaces.Clear();

                  foreach (InterfacePrintFieldsType fields in response.InterfacePrintFieldsList)
                  {
                      interfaces.Add(fields);

                      if (fields.Type == "lte")
                      {
                          LteAvailable = true;
                          InterfaceName = LTE_INTERFACE;
                      }
                  }

                  // Reads the MAC address from the LTE print when LTE was found, and from the
                  // ethernet print otherwise.
                  getMacAddress();
              }
              else if (mikroTikCommand is IpAddressGetallCommand)
              {
                  IpAddressGetallReponse response = mikroTikCommand.Response as IpAddressGetallReponse;

                  if (response.Error)
                  {
                      if (!StartupComplete)
                      {
                          login();
                          return;
                      }
                  }

                  // On LTE units the address list is not used to work out the addressing mode.
                  if (LteAvailable)
                      return;

                  bool found = false;
                  // Example: during a swap the temporary address is searched for. Otherwise the
                  // wanted address is searched for, or failing that the current one.
                  string ipAddress = desiredRemoteIpAddress;

                  if (!string.IsNullOrEmpty(tempRemoteIpAddress))
                      ipAddress = tempRemoteIpAddress;

                  foreach (IpAddressGetallFieldsType fields in response.IpAddressGetallFieldsList)
                  {
                      // Entries on other interfaces are skipped here. The fallback below looks at
                      // them.
                      if (fields.Interface != InterfaceName)
                          continue;

                      // Disabled or invalid static entries on the active interface are deleted as
                      // they are met. Dynamic ones are left for the DHCP client.
                      if ((fields.Disabled || fields.Invalid) && !fields.Dynamic)
                      {
                          ipAddressRemove(fields.Id);
                          continue;
                      }

                      // The entry being looked for is the temporary address during a swap.
                      // Otherwise it is the wanted address or the current one.
                      if ((fields.IpAddress == ipAddress) || (string.IsNullOrEmpty(tempRemoteIpAddress) && (fields.IpAddress == RemoteIpAddress)))
                      {
                          // The first matching entry supplies the ID that later set and disable
                          // sentences target.
                          IpAddressId = fields.Id;

                          if (subnetMask != fields.SubnetMask)
                          {
                              subnetMask = fields.SubnetMask;
                              OnPropertyChanged("DhcpConfiguration");
                          }

                          // A dynamic entry means DHCP assigned it. The observed mode is adopted
                          // only when no change to the opposite mode is pending, so a change in
                          // progress is not undone.
                          if (fields.Dynamic)
                          {
                              if (desiredDhcpConfiguration != AddressConfigurationType.Static)
                              {
                                  if (DhcpConfiguration != AddressConfigurationType.DHCP)
                                  {
                                      dhcpConfiguration = AddressConfigurationType.DHCP;
                                      OnPropertyChanged("DhcpConfiguration");
                                  }

                                  desiredDhcpConfiguration = DhcpConfiguration;
                              }
                          }
                          else
                          {
                              if (desiredDhcpConfiguration != AddressConfigurationType.DHCP)
                              {
                                  if (DhcpConfiguration != AddressConfigurationType.Static)
                                  {
                                      dhcpConfiguration = AddressConfigurationType.Static;
                                      OnPropertyChanged("DhcpConfiguration");
                                  }

                                  desiredDhcpConfiguration = DhcpConfiguration;
                              }
                          }

                          // Only the first match is used. It is also logged.
                          found = true;
                          logMikroTikInformation();
                          break;
                      }
                  }

                  // The address is not on the expected interface. The address is searched for on
                  // any non-ether interface, and that interface is adopted as the active one.
                  if (!found)
                  {
                      // Fallback: the whole list is searched for the current address regardless of
                      // interface, and the interface list supplies that interface's type.
                      foreach (IpAddressGetallFieldsType fields in response.IpAddressGetallFieldsList)
                      {
                          if (fields.IpAddress == RemoteIpAddress)
                          {
                              // Example: when the entry's interface is of type ether it is not
                              // adopted, and found stays false unless another entry matches.
                              foreach (InterfacePrintFieldsType port in interfaces)
                              {
                                  if (port.Name != fields.ActualInterface)
                                      continue;

                                  if (port.Type != "ether")
                                  {
                                      InterfaceName = port.Name;
                                      IpAddressId = fields.Id;

                                      if (subnetMask != fields.SubnetMask)
                                      {
                                          subnetMask = fields.SubnetMask;
                                          OnPropertyChanged("DhcpConfiguration");
                                      }

                                      found = true;
                                      logMikroTikInformation();
                                  }

                                  // Only the first interface with the matching name is checked.
                                  break;
                              }
                          }
                      }

                      if (!found)
                      {
                          string s = ": IP Address not found.";
                          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + s);
                          // Throwing here leaves startup unfinished; the caller's handling decides
                          // the retry.
                          throw new Exception(s);
                      }
                  }

                  // Second half of the temporary-address swap. The temporary name is cleared first
                  // so that the next reply does not start the swap again. The wanted static
                  // address, or DHCP, is then set up, and the entry found above is disabled.
                  if (!string.IsNullOrEmpty(tempRemoteIpAddress))
                  {
                      tempRemoteIpAddress = string.Empty;

                      if (desiredDhcpConfiguration == AddressConfigurationType.Static)
                          ipAddressCreate(desiredRemoteIpAddress, SubnetMask);
                      else
                          dhcpEnable();

                      ipAddressDisable(IpAddressId);
                  }
              }
              else if (mikroTikCommand is SystemScriptEnvironmentPrintCommand)
              {
                  SystemScriptEnvironmentPrintResponse response = mikroTikCommand.Response as SystemScriptEnvironmentPrintResponse;

                  // check to see if power script exists.
                  if (string.IsNullOrEmpty(response.Id))
                  {
                      // No power script means a DC unit that is always powered.
                      base.PowerState = true;
                      IsAcUnit = false;
                  }
                  else
                  {
                      base.PowerState = response.PowerIsOn;
                      IsAcUnit = true;
                  }

                  // The target follows the observed state, so a later timeout does not apply an
                  // old request again.
                  PowerScriptId = response.Id;
                  desiredPowerState = PowerState;
              }
              else if (mikroTikCommand is SystemIdentityPrintCommand)
              {
                  SystemIdentityPrintResponse response = mikroTikCommand.Response as SystemIdentityPrintResponse;

                  // Writes the base property directly, because going through DeviceName while
                  // connected would queue another identity set.
                  if (base.DeviceName != response.Name)
                  {
                      base.DeviceName = response.Name;
                      OnPropertyChanged("DeviceName");
                  }
              }
              else if (mikroTikCommand is InterfaceEthernetPrintCommand)
              {
                  InterfaceEthernetPrintResponse response = mikroTikCommand.Response as InterfaceEthernetPrintResponse;

                  foreach (EthernetInterfacePrintFieldsType fields in response.EthernetInterfacePrintFieldsList)
                  {
                      if (fields.Name == InterfaceName)
                      {
                          // The MAC address of the active interface replaces the stored one, even
                          // when the reply holds an empty value.
                          MacAddress = fields.MacAddress;

                          // Traced only for a non-empty, non-zero MAC address, and only while the
                          // address is not 0.0.0.0.
                          if(!string.IsNullOrEmpty(MacAddress) && (MacAddress != "000000000000") && (MacAddress != "00:00:00:00:00:00") && (RemoteIpAddress != "0.0.0.0"))
                            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": MAC: " + MacAddress);

                          break;
                      }
                  }
              }
              else if (mikroTikCommand is InterfaceLtePrintCommand)
              {
                  InterfaceLtePrintResponse response = mikroTikCommand.Response as InterfaceLtePrintResponse;

                  foreach (LteInterfacePrintFieldsType fields in response.LteInterfacePrintFieldsList)
                  {
                      if (fields.Name == InterfaceName)
                      {
                          MacAddress = fields.MacAddress;
                          LteInterfacePrintFields = fields;

                          if (!string.IsNullOrEmpty(MacAddress) && (MacAddress != "000000000000") && (MacAddress != "00:00:00:00:00:00") && (RemoteIpAddress != "0.0.0.0"))
                              Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, EndpointDescription + ": MAC: " + MacAddress);

                          break;
                      }
                  }

                  // Each LTE print is followed by an info query.
                  getLteInfo();
              }
              else if (mikroTikCommand is IpAddressPrintCommand)
              {
                  IpAddressPrintResponse response = mikroTikCommand.Response as IpAddressPrintResponse;

                  // Settles a pending mode change on the active interface. Entries on other
                  // interfaces are ignored.
                  foreach (IpAddressPrintFieldsType fields in response.IpAddressPrintFieldsList)
                  {
                      if (fields.Interface != InterfaceName)
                          continue;

                      // A disabled entry is removed and the rest of the list is skipped for this
                      // reply.
                      if (fields.Disabled)
                      {
                          ipAddressRemove(fields.Id);
                          break;
                      }

                      // A dynamic entry while static is wanted, or the current static entry while
                      // DHCP is wanted, has its old entry disabled to finish the mode change.
                      if (fields.Dynamic)
                      {
                          // Example: static mode is wanted, a dynamic entry still exists, and the
                          // mode is not yet static, so the entry at IpAddressId is disabled.
                          if (desiredDhcpConfiguration == AddressConfigurationType.Static)
                          {
                              if (DhcpConfiguration != desiredDhcpConfiguration)
                              {
                                  ipAddressDisable(IpAddressId);
                              }
                          }
                      }
                      else if (fields.IpAddress == RemoteIpAddress)
                      {
                          if (desiredDhcpConfiguration == AddressConfigurationType.DHCP)
                          {
                              if (DhcpConfiguration != desiredDhcpConfiguration)
                              {
                                  ipAddressDisable(IpAddressId);
                              }
                          }
                      }
                  }

                  // startup is completed when we have the IP address configured
                  StartupComplete = true;
                  // Called again with startup complete, so StartupQuery now queues the
                  // post-startup queries.
                  StartupQuery();
              }
              else if (mikroTikCommand is ArgumentNameCommand)
              {
                  ArgumentNameCommand argumentCommand = mikroTikCommand as ArgumentNameCommand;

                  // Only a name word equal to the backup file name flags a reset. Other name
                  // words, such as the user name in the plain login, pass through.
                  if (argumentCommand.Name == FactoryDefaultsFileName)
                      DeviceResetInProgress = true;
              }
              else if (command is PowerStateCommand)
              {
                  // A power reply other than "!done" is traced. Nothing is retried here.
                  if (mikroTikCommand.Response.Message != "!done")
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, EndpointDescription + ": PowerStateCommand.Response == !done: " + mikroTikCommand.Response.Message);
              }
              else if (command is PowerScriptCommand)
              {
                  if (mikroTikCommand.Response.Message != "!done")
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, EndpointDescription + ": PowerScriptCommand.Response == !done: " + mikroTikCommand.Response.Message);
              }
              else if (command is ArgumentIdCommand)
              {
                  ArgumentIdCommand primaryCommand = command as ArgumentIdCommand;


                  // The address-set reply for our own entry makes the wanted address the endpoint.
                  // An invalid wanted address drops the connection instead of keeping an address
                  // that can no longer be reached.
                  if ((primaryCommand.Id == IpAddressId) && (primaryCommand.PrimaryCommand is IpAddressSetCommand))
                  {
                      if (CommonUtilities.IsValidIpVersion4Address(desiredRemoteIpAddress))
                      {
                          if (base.RemoteIpAddress != desiredRemoteIpAddress)
                          {
                              base.RemoteIpAddress = desiredRemoteIpAddress;
                              OnPropertyChanged("RemoteIpAddress");
                          }
                      }
                      else
                      {
                          CloseConnection("Closing because desired MikroTik IP address is invalid.");
                      }
                  }
                  else if ((primaryCommand.Id == FtpPortId) && !string.IsNullOrEmpty(FtpPortId))
                  {
                      // This is the NAT disable reply for the FTP rule. The ID is cleared before
                      // the signal so that a repeated reply for this ID cannot match again, and
                      // the signal releases the restore worker's short wait.
                      FtpPortId = string.Empty;

                      if (manualResetEvent != null)
                          manualResetEvent.Set();
                  }
              }
              else if (command is ArgumentDurationCommand)
              {
                  ArgumentDurationCommand argumentCommand = command as ArgumentDurationCommand;

                  if (argumentCommand.PrimaryCommand is InterfaceLteScanCommand)
                  {
                      // Restores the configured default from settings, undoing the raise applied
                      // when the scan was sent.
                      if (ResponseTimeoutTimerInterval != DataManager.Instance.SettingDefaultResponseTimeout)
                      {
                          ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                          Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": changing response timeout: " + ResponseTimeoutTimerInterval);
                      }

                      InterfaceLteScanResponse lteScanResponse = argumentCommand.Response as InterfaceLteScanResponse;

                      if (lteScanResponse == null)
                          return;

                      // The scan list is replaced and announced only when its length or any entry
                      // differs, so unchanged scans raise no event.
                      if (lteInterfaceScans.Count != lteScanResponse.LteInterfaceScanFieldsList.Count)
                      {
                          lteInterfaceScans.Clear();
                          lteInterfaceScans.AddRange(lteScanResponse.LteInterfaceScanFieldsList);
                          OnPropertyChanged("LteInterfaceScans");
                          foreach(LteInterfaceScanFieldsType fields in lteInterfaceScans)
                            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": " + fields.ToString());
                      }
                      else
                      {
                          // Example: three cells before and three now, all equal: nothing is
                          // replaced and no event is raised.
                          for(int i = 0; i < lteInterfaceScans.Count; i++)
                          {
                              if(lteInterfaceScans[i] != lteScanResponse.LteInterfaceScanFieldsList[i])
                              {
                                  lteInterfaceScans.Clear();
                                  lteInterfaceScans.AddRange(lteScanResponse.LteInterfaceScanFieldsList);
                                  OnPropertyChanged("LteInterfaceScans");
                                  foreach(LteInterfaceScanFieldsType fields in lteInterfaceScans)
                                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": " + fields.ToString());
                                
                                break;
                              }
                          }
                      }

                  }
                  else
                  {
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": unknown primary command");
                  }
                  
              }
              else if (command is ArgumentOnceCommand)
              {
                  ArgumentOnceCommand argumentCommand = command as ArgumentOnceCommand;

                  if (argumentCommand.PrimaryCommand is SystemGpsMonitorCommand)
                  {
                      SystemGpsMonitorResponse monitorResponse = argumentCommand.Response as SystemGpsMonitorResponse;

                      if (monitorResponse == null)
                          return;

                      // A null monitor reply is ignored. Otherwise GpsMonitorFields decides
                      // whether the position is updated.
                      GpsMonitorFields = monitorResponse.SystemGpsMonitorFields;
                  }
                  else if (argumentCommand.PrimaryCommand is InterfaceLteInfoCommand)
                  {
                      // The info reply also restores the default timeout, in case a scan raised
                      // it.
                      if (ResponseTimeoutTimerInterval != DataManager.Instance.SettingDefaultResponseTimeout)
                      {
                          ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                      }

                      InterfaceLteInfoResponse lteInfoResponse = argumentCommand.Response as InterfaceLteInfoResponse;

                      if (lteInfoResponse == null)
                          return;

                      LteInterfaceInfo = lteInfoResponse.LteInterfaceInfoFields;
                  }
                  else
                  {
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": unknown primary command");
                  }
              }
              else if (command is SystemGpsPrintCommand)
              {
                  SystemGpsPrintCommand gpsCommand = command as SystemGpsPrintCommand;

                  SystemGpsPrintResponse printResponse = gpsCommand.Response as SystemGpsPrintResponse;

                  if (printResponse == null)
                      return;

                  GpsPrintFields = printResponse.SystemGpsPrintFields;
              }
              else if (mikroTikCommand is IpDhcpClientPrintCommand)
              {
                  IpDhcpClientPrintResponse response = mikroTikCommand.Response as IpDhcpClientPrintResponse;

                  foreach (IpDhcpClientPrintFieldsType fields in response.IpDhcpClientPrintFieldsList)
                  {
                      if (fields.Interface != InterfaceName)
                          continue;

                      // Recorded before the status check, so the enable and disable sentences
                      // queued below use this client's ID.
                      DhcpId = fields.Id;

                      // Only the first client on the active interface is handled; the break at the
                      // end of the loop stops at it.
                      if (fields.Disabled)
                      {
                          // A disabled client while DHCP is wanted is switched on again, which
                          // also resets the search budget.
                          if (desiredDhcpConfiguration == AddressConfigurationType.DHCP)
                          {
                              dhcpEnable();
                          }
                          else if (DhcpConfiguration != desiredDhcpConfiguration)
                          {
                              // this should only happen if the primary Ethernet interface is changed from ether1 to somewhere else
                              dhcpConfiguration = desiredDhcpConfiguration;
                              OnPropertyChanged("DhcpConfiguration");
                              // Reading the address list again lets its handler settle the entries
                              // for the adopted mode.
                              getAll();
                          }
                      }
                      else if (string.IsNullOrEmpty(fields.Status))
                      {
                          // An empty status means the client has not reported yet. The router is
                          // asked again after a short wait. This Thread.Sleep blocks the receive
                          // path.
                          Thread.Sleep(waitTime);
                          getDhcpClientConfiguration();
                      }
                      else
                      {
                          switch (fields.Status)
                          {
                              // The DHCP client failed, so DHCP is turned off and a static
                              // neighbour of the current address is set, keeping the router
                              // reachable.
                              case "error":
                                  // Example: with current address x.y.z.5, DHCP is disabled and
                                  // the static address x.y.z.4 is set in place on the current
                                  // entry.
                                  dhcpDisable();
                                  tempRemoteIpAddress = getTemporaryIpAddress(RemoteIpAddress);
                                  setStaticRemoteIpAddress(tempRemoteIpAddress, SubnetMask);
                                  break;

                              case "renewing...":
                                  // "renewing..." and "requesting..." are polled again with no
                                  // limit until some other status comes back.
                                  Thread.Sleep(waitTime);
                                  getDhcpClientConfiguration();
                                  break;

                              case "requesting...":
                                  Thread.Sleep(waitTime);
                                  getDhcpClientConfiguration();
                                  break;

                              // The router is polled while the client searches. Once waitCount
                              // polls have passed, the current state is accepted. waitingCount is
                              // reset only by dhcpEnable.
                              case "searching...":
                                  waitingCount++;

                                  // Example with waitCount 5: replies one to four sleep and poll
                                  // again, and the fifth reply is accepted.
                                  if (waitingCount < waitCount)
                                  {
                                      Thread.Sleep(waitTime);
                                      getDhcpClientConfiguration();
                                      break;
                                  }
                                  else
                                  {
                                      if (desiredDhcpConfiguration == AddressConfigurationType.DHCP)
                                      {
                                          if (dhcpConfiguration != desiredDhcpConfiguration)
                                          {
                                              dhcpConfiguration = desiredDhcpConfiguration;
                                              OnPropertyChanged("DhcpConfiguration");
                                          }

                                          if (RemoteIpAddress != fields.IpAddress)
                                          {
                                              string ip = fields.IpAddress;

                                              if (string.IsNullOrEmpty(ip))
                                                  ip = "0.0.0.0";

                                              desiredRemoteIpAddress = ip;
                                              // The old entry is disabled, and
                                              // desiredRemoteIpAddress holds the lease address for
                                              // the timeout and set-reply handlers.
                                              ipAddressDisable(IpAddressId);
                                          }
                                      }
                                      else
                                      {
                                          // Static mode is wanted, so a client still searching is
                                          // switched off.
                                          dhcpDisable();
                                      }
                                  }
                                  break;

                              case "bound":
                                  if (desiredDhcpConfiguration == AddressConfigurationType.DHCP)
                                  {
                                      if (dhcpConfiguration != desiredDhcpConfiguration)
                                      {
                                          dhcpConfiguration = desiredDhcpConfiguration;
                                          OnPropertyChanged("DhcpConfiguration");
                                      }

                                      // A lease that differs from the current address becomes the
                                      // wanted endpoint, and the old entry is disabled, as in the
                                      // searching case.
                                      if (RemoteIpAddress != fields.IpAddress)
                                      {
                                          desiredRemoteIpAddress = fields.IpAddress;
                                          ipAddressDisable(IpAddressId);
                                      }
                                  }
                                  else
                                  {
                                      dhcpDisable();
                                  }
                                  break;

                              default:
                                  // Any other status stops the handler with an exception after
                                  // tracing it.
                                  string s = ": DHCP Client state not handled - " + fields.Status;
                                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + s);
                                  throw new Exception(s);
                          }
                      }
                      break;
                  }
              }
              else if (command is IpFirewallNatPrintCommand)
              {
                  // The reply is cast directly, so any other reply type throws
                  // InvalidCastException.
                  IpFirewallNatPrintResponse response = (IpFirewallNatPrintResponse)mikroTikCommand.Response;

                  foreach (IpFirewallNatPrintFieldsType fields in response.IpFirewallNatPrintFieldsList)
                  {
                      // Masquerade rules are skipped. The first valid TCP rule on the FTP port is
                      // the one the restore disables.
                      if (fields.Action == "masquerade")
                          continue;

                      if ((fields.DstPort == FtpPort) && (fields.Protocol == "tcp") && !fields.Invalid)
                      {
                          FtpPortId = fields.Id;
                          break;
                      }
                  }

                  // this signals the end of saving the NAT id for a possible reset
                  if (manualResetEvent != null)
                      manualResetEvent.Set();
              }
              else if (command is IpRoutePrintCommand)
              {
                  IpRoutePrintResponse response = (IpRoutePrintResponse)mikroTikCommand.Response;

                  foreach (IpRoutePrintFieldsType fields in response.IpRoutePrintFieldsList)
                  {
                      // Only default routes count. A dynamic one supplies the DHCP gateway, and a
                      // static one supplies both the gateway and the route ID used to change it.
                      if (fields.DstAddress == "0.0.0.0/0")
                      {
                          if (fields.Dynamic)
                          {
                              DhcpIpGateway = fields.Gateway;
                          }
                          else if (fields.Static)
                          {
                              StaticIpGatewayId = fields.Id;

                              if (staticIpGateway != fields.Gateway)
                              {
                                  staticIpGateway = fields.Gateway;

                                  // The visible gateway property depends on the mode, so the
                                  // matching name is raised.
                                  if (DhcpConfiguration == AddressConfigurationType.DHCP)
                                      OnPropertyChanged("StaticIpGateway");
                                  else
                                      OnPropertyChanged("IpGatewayAddress");
                              }
                          }
                      }
                  }

                  // Logged after every route reply, whether or not a default route was found.
                  logMikroTikInformation();
              }
              else if (command is SystemPackageGetallCommand)
              {
                  SystemPackageGetallResponse response = mikroTikCommand.Response as SystemPackageGetallResponse;
              }
              else if (command is SystemClockPrintCommand)
              {
                  // The clock reply is the last post-startup step, so post-startup is marked done
                  // here even if the clock is not set.
                  postStartupComplete = true;
                  
                  // DateTimeOffset.Now already carries the local offset, so ToLocalTime changes
                  // nothing here.
                  DateTimeOffset rtDateTimeOffset = DateTimeOffset.Now;
                  DateTimeOffset localDateTimeOffset = rtDateTimeOffset.ToLocalTime();
                  bool setClock = true;

                  SystemClockPrintResponse systemClockPrintResponse = command.Response as SystemClockPrintResponse;

                  if ((systemClockPrintResponse != null) && (systemClockPrintResponse.SystemClockPrintFields != null))
                  {
                      // Clocks count as equal when date, hour, minute and UTC offset match.
                      // Seconds are ignored, so drift under a minute is never corrected.
                      if ((localDateTimeOffset.Date == systemClockPrintResponse.SystemClockPrintFields.DateTimeOffset.Date) &&
                          (localDateTimeOffset.Hour == systemClockPrintResponse.SystemClockPrintFields.DateTimeOffset.Hour) &&
                          (localDateTimeOffset.Minute == systemClockPrintResponse.SystemClockPrintFields.DateTimeOffset.Minute) &&
                          (localDateTimeOffset.Offset == systemClockPrintResponse.SystemClockPrintFields.DateTimeOffset.Offset))
                      {
                          setClock = false;
                          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": clocks are the same");                          
                      }
                  }

                  // The PC clock is pushed only when UsePcTime is on, whatever the NTP setting is.
                  if (UsePcTime && setClock)
                  {
                      setSystemClock();
                  }
              }
              else if (command is SystemNtpClientPrintCommand)
              {
                  SystemNtpClientPrintResponse systemNtpClientPrintResponse = command.Response as SystemNtpClientPrintResponse;

                  if (systemNtpClientPrintResponse != null)
                  {
                      if(systemNtpClientPrintResponse.SystemNtpClientPrintFields == null)
                      {
                          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": systemNtpClientPrintResponse.SystemNtpClientPrintFields == null");
                          return;
                      }

                      // The router client is switched on here when settings ask for it. A router
                      // client that is on while settings say off is left on.
                      if (NtpClientEnabled != systemNtpClientPrintResponse.SystemNtpClientPrintFields.Enabled)
                      {
                          if (NtpClientEnabled)
                              setSystemNtpClient(NtpClientEnabled);
                      }
                      else
                      {
                          if (NtpClientEnabled)
                          {
                              if ((NtpPrimaryServer.ToString() != systemNtpClientPrintResponse.SystemNtpClientPrintFields.PrimaryNtp) ||
                                  (NtpSecondaryServer.ToString() != systemNtpClientPrintResponse.SystemNtpClientPrintFields.SecondaryNtp))
                              {
                                  setSystemNtpClient(NtpClientEnabled);
                              }
                          }
                      }
                  }
              }
              // File Print
              else if (command is FilePrintCommand)
              {
                  FilePrintResponse response = (FilePrintResponse)mikroTikCommand.Response;
                  // The flag and file name are cleared before the scan, so a reply that finds no
                  // listed file leaves the restore marked invalid.
                  backupFileIsValid = false;

                  mikrotikBackupFiles.Clear();
                  FactoryDefaultsFileName = string.Empty;

                  foreach (FilePrintFieldsType fields in response.FilePrintFieldsList)
                  {
                      // Only entries of type backup are collected.
                      if (fields.Type == "backup")
                      {
                          mikrotikBackupFiles.Add(fields.Name);
                      }
                  }

                  if (IsAcUnit)
                  {
                      int indexAc = -1;

                      // Picks the name that sits latest in the configured list among the backup
                      // files present on the router. For example, a list [a, b, c] with only a and
                      // c on the router picks c. Names not in the list give -1 and are ignored.
                      foreach (string name in mikrotikBackupFiles)
                      {
                          int i = mikrotikAcBackupFileNames.IndexOf(name);

                          if (i > indexAc)
                              indexAc = i;
                      }

                      if (indexAc >= 0)
                      {
                          FactoryDefaultsFileName = mikrotikAcBackupFileNames[indexAc];
                          Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": Factory default file found: " + FactoryDefaultsFileName);
                          backupFileIsValid = true;
                      }
                  }
                  else
                  {
                      int indexDc = -1;

                      foreach (string name in mikrotikBackupFiles)
                      {
                          int i = mikrotikDcBackupFileNames.IndexOf(name);

                          if (i > indexDc)
                              indexDc = i;
                      }

                      if (indexDc >= 0)
                      {
                          FactoryDefaultsFileName = mikrotikDcBackupFileNames[indexDc];
                          Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": Factory default file found: " + FactoryDefaultsFileName);
                          backupFileIsValid = true;
                      }
                  }

                  // this signals the end of getting the file names. this is used by RestoreFactoryDefaults() method
                  if (manualResetEvent != null)
                      manualResetEvent.Set();
              }
              else if (command is UserActivePrintCommand)
              {
                  if(mikroTikCommand.Response == null)
                  {
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": UserActivePrintCommand.Response == null");
                  }
                  else
                  {
                      // The active user list is only logged.
                      Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsRemoteApp, className + mN + ": Active Users: " + mikroTikCommand.Response.Message);
                  }
              }
              else
              {
                  Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": unknown response: " + mikroTikCommand + ": " + mikroTikCommand.Message);
              }
          }
        }

        /// <summary>
        /// Replaces the base timeout handling while an address change is in progress. Example:
        /// wanted x.y.z.9 while connected to x.y.z.5, with no configuration change pending: the
        /// queue is dropped and the endpoint becomes x.y.z.9.
        /// </summary>
        protected override void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
        { string mN = "::HandleResponseTimeoutTimerElapsed";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // A changed address makes the router stop answering on the old one, so a timeout here
          // means "switch over". The temporary address wins over the wanted address. The queue is
          // cleared because its commands were addressed to the old endpoint.
          if (!string.IsNullOrEmpty(tempRemoteIpAddress) && CommonUtilities.IsValidIpVersion4Address(tempRemoteIpAddress) && (base.RemoteIpAddress != tempRemoteIpAddress))
          {
              ClearTransmitQueue();
              base.RemoteIpAddress = tempRemoteIpAddress;
          }
          else if (!string.IsNullOrEmpty(desiredRemoteIpAddress) && CommonUtilities.IsValidIpVersion4Address(desiredRemoteIpAddress) && (base.RemoteIpAddress != desiredRemoteIpAddress))
          {
              ClearTransmitQueue();

              // After a configuration change the endpoint is left as it is. The resend handler
              // then closes the connection instead.
              if(!configurationUpdated)
                  base.RemoteIpAddress = desiredRemoteIpAddress;
          }
          else if (desiredRemoteIpAddress == "0.0.0.0")
          {
              ClearTransmitQueue();
          }
          else
          {
              // No switch-over applies, so the base class handles the timeout.
              base.HandleControlPortResponseTimeout(e);
          }
        }

        /// <summary>
        /// Each tick queues a resource read, then a GPS monitor query and LTE info and scan queries
        /// when those are present. Nothing is queued while disconnected or while a reset is
        /// flagged.
        /// </summary>
        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        { string mN = "::HandleStatusTimerElapsed";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
          {
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsRemoteApp, className + mN);
              return;
          }

          if (DeviceResetInProgress)
              return;

          getSystemResources();

          if (GpsAvailable)
          {
              getGpsMonitor();
          }

          if (LteAvailable)
          {
              getLteInfo();

              if (LteScanAll)
              {
                  getLteScan();
              }
          }
        }

        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        { string mN = "::ProcessUnsolicitedResponse";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          try
          {
              // Stays null for types not listed, and the base handler then gets the bytes.
              MikroTikCommand mikroTikCommand = null;

              // An unsolicited reply is read as a reply to a fresh command of the same type as the
              // last one sent. The number of bytes consumed is returned. Unknown types and parse
              // errors fall through to the base handler.
              if (LastMessageSent is LoginPasswordCommand)
              {
                  LoginPasswordCommand lastCommand = LastMessageSent as LoginPasswordCommand;
                  mikroTikCommand = new LoginPasswordCommand(lastCommand.Password, lastCommand.Hash);
              }
              else if (LastMessageSent is LoginUserNameCommand)
              {
                  LoginUserNameCommand lastCommand = LastMessageSent as LoginUserNameCommand;
                  mikroTikCommand = new LoginUserNameCommand(lastCommand.Username);
              }
              else if (LastMessageSent is IpAddressGetallCommand)
              {
                  mikroTikCommand = new IpAddressGetallCommand();
              }
              else if (LastMessageSent is SystemIdentityPrintCommand)
              {
                  mikroTikCommand = new SystemIdentityPrintCommand();
              }
              else if (LastMessageSent is InterfaceEthernetPrintCommand)
              {
                  mikroTikCommand = new InterfaceEthernetPrintCommand();
              }
              else if (LastMessageSent is InterfaceLtePrintCommand)
              {
                  mikroTikCommand = new InterfaceLtePrintCommand();
              }
              else if (LastMessageSent is InterfaceLteScanCommand)
              {
                  mikroTikCommand = new InterfaceLteScanCommand();
              }
              else if (LastMessageSent is InterfaceLteInfoCommand)
              {
                  mikroTikCommand = new InterfaceLteInfoCommand();
              }
              else if (LastMessageSent is IpAddressPrintCommand)
              {
                  mikroTikCommand = new IpAddressPrintCommand();
              }
              else if (LastMessageSent is IpDhcpClientPrintCommand)
              {
                  mikroTikCommand = new IpDhcpClientPrintCommand();
              }
              else if (LastMessageSent is IpFirewallNatPrintCommand)
              {
                  mikroTikCommand = new IpFirewallNatPrintCommand();
              }
              else if (LastMessageSent is IpRoutePrintCommand)
              {
                  mikroTikCommand = new IpRoutePrintCommand();
              }
              else if (LastMessageSent is SystemGpsMonitorCommand)
              {
                  mikroTikCommand = new SystemGpsMonitorCommand();
              }
              else if (LastMessageSent is SystemGpsPrintCommand)
              {
                  mikroTikCommand = new SystemGpsPrintCommand();
              }
              else if (LastMessageSent is SystemPackageGetallCommand)
              {
                  mikroTikCommand = new SystemPackageGetallCommand();
              }
              else if (LastMessageSent is SystemResourcePrintCommand)
              {
                  mikroTikCommand = new SystemResourcePrintCommand();
              }
              else if (LastMessageSent is SystemClockPrintCommand)
              {
                  mikroTikCommand = new SystemClockPrintCommand();
              }
              else if (LastMessageSent is SystemNtpClientPrintCommand)
              {
                  mikroTikCommand = new SystemNtpClientPrintCommand();
              }
              else if (LastMessageSent is SystemClockSetCommand)
              {
                  mikroTikCommand = new SystemClockSetCommand();
              }
              else if (LastMessageSent is SystemClockSetTimeZoneNameCommand)
              {
                  SystemClockSetTimeZoneNameCommand lastCommand = LastMessageSent as SystemClockSetTimeZoneNameCommand;
                  mikroTikCommand = new SystemClockSetTimeZoneNameCommand(lastCommand.TimeZoneName, false);
              }
              else if (LastMessageSent is SystemClockSetTimeCommand)
              {
                  SystemClockSetTimeCommand lastCommand = LastMessageSent as SystemClockSetTimeCommand;
                  mikroTikCommand = new SystemClockSetTimeCommand(lastCommand.Time, false);
              }
              else if (LastMessageSent is SystemClockSetDateCommand)
              {
                  SystemClockSetDateCommand lastCommand = LastMessageSent as SystemClockSetDateCommand;
                  mikroTikCommand = new SystemClockSetDateCommand(lastCommand.Date, false);
              }
              else if (LastMessageSent is PowerScriptCommand)
              {
                  PowerScriptCommand lastCommand = LastMessageSent as PowerScriptCommand;
                  mikroTikCommand = new PowerScriptCommand(false);
              }
              else if (LastMessageSent is PowerStateCommand)
              {
                  PowerStateCommand lastCommand = LastMessageSent as PowerStateCommand;
                  mikroTikCommand = new PowerStateCommand(false);
              }
              else if (LastMessageSent is SystemScriptEnvironmentPrintCommand)
              {
                  mikroTikCommand = new SystemScriptEnvironmentPrintCommand();
              }
              else if (LastMessageSent is ArgumentOnceCommand)
              {
                  ArgumentOnceCommand lastCommand = LastMessageSent as ArgumentOnceCommand;
                  if (lastCommand.PrimaryCommand is SystemGpsMonitorCommand)
                  {
                      mikroTikCommand = new SystemGpsMonitorCommand();
                  }
                  else if (lastCommand.PrimaryCommand is InterfaceLteInfoCommand)
                  {
                      mikroTikCommand = new InterfaceLteInfoCommand();
                  }
                  else
                  {
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": can't process unsolicited response");
                  }
              }
              else
              {
                  Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": can't process unsolicited response");
              }

              if (mikroTikCommand != null)
              {
                  // Parses the bytes from startIndex to stopIndex and handles the result like a
                  // normal reply. DataLength tells the caller how many bytes were consumed.
                  mikroTikCommand.CreateResponse(dataBuffer, startIndex, stopIndex);
                  ProcessReceivedMessage(mikroTikCommand);
                  return mikroTikCommand.DataLength;
              }
          }
          catch (Exception ex)
          {
              // Parse or handler failures are traced, and the bytes then go to the base handler.
              Debugging.TRACE_EVENT(
                  TraceEventType.Warning,
                  Debugging.LogFlagsRemoteApp,
                  className + mN + ": " + ex.Message);
          }

          return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
        }

        /// <summary>
        /// Reads this class's elements and passes all others to the base. Port and flag text is
        /// parsed with int.Parse and bool.Parse, which throw on bad text, and nothing here catches
        /// that.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        { string mN = "::ParseXml";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          string s = string.Empty;
          string element = reader.Name;

          switch (element)
          {
              case XML_LoginUsername:
                  MikroTikLoginUsername = GetXmlText(reader);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + MikroTikLoginUsername);
                  break;

              case XML_LoginPassword:
                  MikroTikLoginPassword = GetXmlText(reader);
                  // The password is masked in the trace, unlike the user name.
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": ********");
                  break;

              case XML_FtpPort:
                  s = GetXmlText(reader);
                  FtpPort = int.Parse(s);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_SshPort:
                  s = GetXmlText(reader);
                  SshPort = int.Parse(s);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_TelnetPort:
                  s = GetXmlText(reader);
                  TelnetPort = int.Parse(s);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_WinboxPort:
                  s = GetXmlText(reader);
                  WinboxPort = int.Parse(s);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_UsePcTime:
                  s = GetXmlText(reader);
                  UsePcTime = bool.Parse(s);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_NtpClientEnabled:
                  s = GetXmlText(reader);
                  NtpClientEnabled = bool.Parse(s);
                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_NtpPrimaryServer:
                  s = GetXmlText(reader);
                  IPAddress addr = IPAddress.Any;

                  // Text that does not parse leaves the current server unchanged.
                  if (IPAddress.TryParse(s, out addr))
                      NtpPrimaryServer = addr;

                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              case XML_NtpSecondaryServer:
                  s = GetXmlText(reader);
                  addr = IPAddress.Any;

                  if (IPAddress.TryParse(s, out addr))
                      NtpSecondaryServer = addr;

                  Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsMethod, className + mN + ": " + reader.Name + ": " + s);
                  break;

              default:
                  base.ParseXml(reader);
                  break;
          }
        }

        /// <summary>
        /// Hashtable.Add throws if the base already added a key with the same name, so these names
        /// must stay different from the base's.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        { string mN = "::ToHashtable";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // get options from base class
          base.ToHashtable(hashtable);

          // put our options into the hash table
          hashtable.Add(XML_LoginUsername, MikroTikLoginUsername);
          hashtable.Add(XML_LoginPassword, MikroTikLoginPassword);
          hashtable.Add(XML_FtpPort, FtpPort);
          hashtable.Add(XML_SshPort, SshPort);
          hashtable.Add(XML_TelnetPort, TelnetPort);
          hashtable.Add(XML_WinboxPort, WinboxPort);
          hashtable.Add(XML_UsePcTime, UsePcTime);
          hashtable.Add(XML_NtpClientEnabled, NtpClientEnabled);
          hashtable.Add(XML_NtpPrimaryServer, NtpPrimaryServer.ToString());
          hashtable.Add(XML_NtpSecondaryServer, NtpSecondaryServer.ToString());
        }

        /// <summary>
        /// Applies one stored entry, and keys not handled here go to the base. Each cast expects
        /// the type shown and throws on any other.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        { string mN = "::FromHashtable";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          string key = (string)entry.Key;

          switch (key)
          {
              case XML_LoginUsername:
                  MikroTikLoginUsername = (string)entry.Value;
                  break;

              case XML_LoginPassword:
                  MikroTikLoginPassword = (string)entry.Value;
                  break;

              case XML_FtpPort:
                  // Expects numbers boxed as double. A boxed int or string throws
                  // InvalidCastException.
                  FtpPort = (int)(double)entry.Value;
                  break;

              case XML_SshPort:
                  SshPort = (int)(double)entry.Value;
                  break;

              case XML_TelnetPort:
                  TelnetPort = (int)(double)entry.Value;
                  break;

              case XML_WinboxPort:
                  WinboxPort = (int)(double)entry.Value;
                  break;

              case XML_UsePcTime:
                  UsePcTime = (bool)entry.Value;
                  break;

              case XML_NtpClientEnabled:
                  NtpClientEnabled = (bool)entry.Value;
                  break;

              case XML_NtpPrimaryServer:
                  IPAddress addr = IPAddress.Any;

                  // Text that does not parse leaves the server unchanged, and a non-string value
                  // throws on the cast.
                  if (IPAddress.TryParse((string)entry.Value, out addr))
                      NtpPrimaryServer = addr;
                  break;

              case XML_NtpSecondaryServer:
                  addr = IPAddress.Any;

                  if (IPAddress.TryParse((string)entry.Value, out addr))
                      NtpSecondaryServer = addr;
                  break;

              default:
                  // try in the base class too
                  base.FromHashtable(entry);
                  break;
          }
        }

        /// <summary>
        /// The hash login is used by default. The plain sequence is used after the trap message
        /// seen in the password reply.
        /// </summary>
        private void login()
        { string mN = "::login()";

          // Throws when disconnected. Otherwise it clears LoggedIn and queues the first login
          // step.
          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
              throw new Exception("Attempting to login when not connected.");

          LoggedIn = false;

          if (v6_43Login)
          {
              loginV6_43();
          }
          else
          {
              // Hash login: the reply carries the challenge, and its handler queues the rest of
              // the sentence.
              LoginHashRequestCommand command = new LoginHashRequestCommand();
              AddCommandToTransmitQueue(command);
          }
        }

        private void loginV6_43()
        { string mN = "::login()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

            if (NotConnected)
                throw new Exception("Attempting to login when not connected.");

            LoggedIn = false;

            // Queues the login, name and password words as one sentence with no challenge. Queuing
            // errors are traced and swallowed, and the password reply handler decides whether to
            // retry.
            try
            {
                MikroTikCommand command = new LoginCommand();

                AddCommandToTransmitQueue(command);

                command = new ArgumentNameCommand(MikroTikLoginUsername, false);

                AddCommandToTransmitQueue(command);

                command = new LoginPasswordCommand(MikroTikLoginPassword);

                AddCommandToTransmitQueue(command);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + mN + ": Failed to login: " + ex.ToString());
            }
        }

        private void login(string username, string password)
        { string mN = "::login(string, string)";

          // Stores the given credentials before logging in, so they stay in place even if the
          // login fails.
          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
              throw new Exception("Attempting to login when not connected.");

          LoggedIn = false;
          MikroTikLoginUsername = username;
          MikroTikLoginPassword = password;

          login();
        }

        private void getInterfaces()
        { string mN = "::getInterfaces";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Interface list. Its reply sets the LTE state and queues the MAC address read.
          InterfacePrintCommand command = new InterfacePrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void getAll()
        { string mN = "::getAll";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Address list. Its reply settles the mode, IpAddressId and any address swap.
          IpAddressGetallCommand command = new IpAddressGetallCommand();

          AddCommandToTransmitQueue(command);
        }

        private void getPowerState()
        { string mN = "::getPowerState";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Script environment print. Its reply decides AC or DC and the power state.
          SystemScriptEnvironmentPrintCommand command = new SystemScriptEnvironmentPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues the script run sentence with the wanted power argument. Errors are traced, not
        /// thrown.
        /// </summary>
        private void runPowerStateScript(bool value)
        { string mN = "::runPowerStateScript";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          try
          {
              MikroTikCommand command = new SystemScriptRunCommand();

              AddCommandToTransmitQueue(command);

              command = new PowerScriptCommand(value);

              AddCommandToTransmitQueue(command);
          }
          catch (Exception ex)
          {
              string s = "Failed to run MikroTik power state script: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::PowerState: " + s);
          }
        }

        /// <summary>
        /// Sets the power variable in the script environment item PowerScriptId to the wanted
        /// value, as a set word, an ID word and a value word.
        /// </summary>
        private void setPowerStateVariable(bool value)
        { string mN = "::setPowerStateVariable";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          try
          {
              MikroTikCommand command = new SystemScriptEnvironmentSetCommand();

              AddCommandToTransmitQueue(command);

              command = new ArgumentIdCommand(PowerScriptId, false);

              AddCommandToTransmitQueue(command);

              command = new PowerStateCommand(value);

              AddCommandToTransmitQueue(command);
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik power state variable: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::PowerState: " + s);
          }
        }

        private void setPowerState(bool value)
        { string mN = "::setPowerState";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Only units with the power script, which marks an AC unit, can switch power. Requests
          // on other units are ignored.
          if (!IsAcUnit)
          {
              Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": Can't set the power state of a DC unit.");
              return;
          }

          // Offline changes are only stored. The same applies to the name, address, mask and
          // gateway setters below.
          if (NotConnected)
          {
              base.PowerState = value;
              return;
          }

          try
          {
              // Kept so that a timed-out power command can be reissued with the same target.
              desiredPowerState = value;

              // Order: run the script, set the stored variable, then read back. The read-back
              // reply updates the reported state.
              runPowerStateScript(desiredPowerState);
              setPowerStateVariable(desiredPowerState);
              getPowerState();
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik Power State: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::PowerState: " + s);
          }
        }

        private void setStartupComplete(bool value)
        { string mN = "::setStartupComplete";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          base.StartupComplete = value;

          // The summary is logged only when both startup stages are done.
          if (base.StartupComplete && postStartupComplete)
              logMikroTikInformation();
        }

        private void getDeviceName()
        { string mN = "::getDeviceName";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Identity print. Its reply writes the base name without sending anything.
          SystemIdentityPrintCommand command = new SystemIdentityPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void setDeviceName(string value)
        { string mN = "::setDeviceName";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
          {
              base.DeviceName = value;
              return;
          }

          try
          {
              // add the set command
              MikroTikCommand command = new SystemIdentitySetCommand();

              AddCommandToTransmitQueue(command);

              command = new IdentityNameCommand(value);

              AddCommandToTransmitQueue(command);

              // Read back so that the property follows what the router accepted.
              getDeviceName();
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik Device Name: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::" + s);
          }
        }

        private void getRemoteIpAddress()
        { string mN = "::getRemoteIpAddress";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Address print. Its reply ends the second startup stage.
          MikroTikCommand command = new IpAddressPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Changes the current entry in place with a set sentence: address with prefix, netmask,
        /// network, broadcast and the entry ID. Offline, only the endpoint address is stored. An
        /// unchanged address and mask send nothing.
        /// </summary>
        private void setStaticRemoteIpAddress(string value, string mask)
        { string mN = "::setStaticRemoteIpAddress";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
          {
              base.RemoteIpAddress = value;
              return;
          }

          if ((RemoteIpAddress == value) && (SubnetMask == mask))
              return;

          // While the gateway still holds this literal, a gateway is derived from the new address.
          if (StaticIpGateway == "10.10.10.254")
          {
              string newGateway = CommonUtilities.GetNewGateway(value);
              StaticIpGateway = newGateway;
          }

          int cidr = CommonUtilities.ConvertSubnetMask2Int(mask);

          // Masks outside /8 to /30 are refused before anything is queued.
          if ((cidr > 30) || (cidr < 8))
              throw new ArgumentOutOfRangeException("cidr > 30 || cidr < 8");

          IpAddressSetCommand command = new IpAddressSetCommand();

          AddCommandToTransmitQueue(command);

          // Example: a cidr of 24 gives the address word "x.y.z.9/24".
          ArgumentCommand subCommand = new ArgumentAddressCommand(value + "/" + cidr, false);

          AddCommandToTransmitQueue(subCommand);

          subCommand = new ArgumentNetmaskCommand(mask);

          AddCommandToTransmitQueue(subCommand);

          string networkAddress = CommonUtilities.GetNetworkAddress(value, cidr);

          subCommand = new ArgumentNetworkCommand(networkAddress, false);

          AddCommandToTransmitQueue(subCommand);

          string broadcast = CommonUtilities.GetBroadcastAddress(networkAddress, cidr);

          subCommand = new ArgumentBroadcastCommand(broadcast, false);

          AddCommandToTransmitQueue(subCommand);

          // The last word carries the ID and links back to the set command. The reply handler uses
          // that link to tell which change it answered.
          subCommand = new ArgumentIdCommand(IpAddressId, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);

          // Marks a pending network change. A later unmatched timeout then closes the connection
          // instead of retrying.
          configurationUpdated = true;
        }

        /// <summary>
        /// A null endpoint becomes an empty address and port 0. The address is applied first, then
        /// the port, and the endpoint object last.
        /// </summary>
        private void setRemoteEndPoint(NetworkDeviceEndPoint value)
        { string mN = "::setRemoteEndPoint";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          string ipAddress = string.Empty;
          int port = 0;

          if (value != null)
          {
              ipAddress = value.AddressString;
              port = value.Port;
          }

          if (base.RemoteEndPoint == null)
          {
              // Makes sure a base endpoint object exists before the address and port are applied.
              base.RemoteEndPoint = new NetworkDeviceEndPoint();
          }

          setRemoteIpAddress(ipAddress);
          RemotePort = port;

          base.RemoteEndPoint = value;
        }

        private void setRemoteIpAddress(string value)
        { string mN = "::setRemoteIpAddress";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          try
          {
              // Stored first so that the set reply or a timeout can move the endpoint to it.
              // Errors such as an out-of-range mask are traced and swallowed here.
              desiredRemoteIpAddress = value;
              setStaticRemoteIpAddress(value, SubnetMask);
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik IP Address: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::" + s);
          }
        }

        private void getMacAddress()
        { string mN = "::getMacAddress";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (LteAvailable)
          {
              InterfaceLtePrintCommand command = new InterfaceLtePrintCommand();

              AddCommandToTransmitQueue(command);
          }
          else
          {
              InterfaceEthernetPrintCommand command = new InterfaceEthernetPrintCommand();

              AddCommandToTransmitQueue(command);
          }
        }

        private void setSubnetMask(string value)
        { string mN = "::setSubnetMask";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
          {
              subnetMask = value;
              return;
          }

          try
          {
              string newSubnetMask = value;
              string currentSubnetMask = SubnetMask;

              // Sends only the netmask and ID words. The address, network and broadcast stay as
              // they are on the router.
              IpAddressSetCommand command = new IpAddressSetCommand();

              AddCommandToTransmitQueue(command);

              ArgumentCommand subCommand = new ArgumentNetmaskCommand(newSubnetMask);

              AddCommandToTransmitQueue(subCommand);

              subCommand = new ArgumentIdCommand(IpAddressId, true);
              subCommand.PrimaryCommand = command;

              AddCommandToTransmitQueue(subCommand);

              subnetMask = newSubnetMask;
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik SubnetMask: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::" + s);
          }
        }

        /// <summary>
        /// Offline, the field changes and the notification name matches the mode. While connected,
        /// a route set goes to StaticIpGatewayId and the route read-back updates the field.
        /// </summary>
        private void setStaticIpGateway(string value)
        { string mN = "::setStaticIpGateway";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
          {
              if (staticIpGateway != value)
              {
                  staticIpGateway = value;

                  if (DhcpConfiguration == AddressConfigurationType.DHCP)
                      OnPropertyChanged("StaticIpGateway");
                  else
                      OnPropertyChanged("IpGatewayAddress");
              }

              return;
          }

          try
          {
              IpRouteSetCommand command = new IpRouteSetCommand();

              AddCommandToTransmitQueue(command);

              ArgumentCommand subCommand = new ArgumentGatewayCommand(value);

              AddCommandToTransmitQueue(subCommand);

              subCommand = new ArgumentIdCommand(StaticIpGatewayId, true);
              subCommand.PrimaryCommand = command;

              AddCommandToTransmitQueue(subCommand);

              getStaticIpGatewayId();
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik Gateway: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::" + s);
          }
        }

        private void getStaticIpGatewayId()
        { string mN = "::getStaticIpGatewayId";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new IpRoutePrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void getDhcpClientConfiguration()
        { string mN = "::getDhcpClientConfiguration";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          IpDhcpClientPrintCommand command = new IpDhcpClientPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void dhcpDisable()
        { string mN = "::dhcpDisable";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Changing the DHCP client can move the router's address, so startup is marked
          // incomplete and the client state is read again.
          StartupComplete = false;
          IpDhcpClientDisableCommand command = new IpDhcpClientDisableCommand();

          AddCommandToTransmitQueue(command);

          ArgumentCommand subCommand = new ArgumentIdCommand(DhcpId, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);

          configurationUpdated = true;
          // The client print reply carries the mode change on from here.
          getDhcpClientConfiguration();
        }

        private void dhcpEnable()
        { string mN = "::dhcpEnable";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          StartupComplete = false;
          // Starts a new "searching..." budget for this enable.
          waitingCount = 0;
          IpDhcpClientEnableCommand command = new IpDhcpClientEnableCommand();

          AddCommandToTransmitQueue(command);

          ArgumentCommand subCommand = new ArgumentIdCommand(DhcpId, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);

          configurationUpdated = true;
          getDhcpClientConfiguration();
        }

        private string getTemporaryIpAddress(string ipAddress)
        { string mN = "::getTemporaryIpAddress";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // IPAddress.Parse throws on text that is not an address.
          IPAddress addr = IPAddress.Parse(ipAddress);
          byte[] bytes = addr.GetAddressBytes();

          // Moves down when the octet is above 2 and up otherwise, so the result is never 0 and
          // never passes 255.
          if (bytes[3] > 2)
              bytes[3]--;
          else
              bytes[3]++;

          // Example: x.y.z.5 gives x.y.z.4, and x.y.z.2 gives x.y.z.3.
          IPAddress tempAddr = new IPAddress(bytes);

          return tempAddr.ToString();
        }

        /// <summary>
        /// Adds a new entry on the active interface. Unlike the set sentence, it names the
        /// interface and builds the broadcast from the address itself.
        /// </summary>
        private void ipAddressCreate(string address, string mask)
        { string mN = "::ipAddressCreate";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (StaticIpGateway == "10.10.10.254")
          {
              string newGateway = CommonUtilities.GetNewGateway(address);
              StaticIpGateway = newGateway;
          }

          IpAddressAddCommand command = new IpAddressAddCommand();

          AddCommandToTransmitQueue(command);

          int cidr = CommonUtilities.ConvertSubnetMask2Int(mask);
          ArgumentCommand subCommand = new ArgumentAddressCommand(address + "/" + cidr, false);

          AddCommandToTransmitQueue(subCommand);

          subCommand = new ArgumentInterfaceCommand(InterfaceName);
          AddCommandToTransmitQueue(subCommand);

          subCommand = new ArgumentNetmaskCommand(mask);
          AddCommandToTransmitQueue(subCommand);

          string networkAddress = CommonUtilities.GetNetworkAddress(address, cidr);

          subCommand = new ArgumentNetworkCommand(networkAddress, false);
          AddCommandToTransmitQueue(subCommand);

          string broadcast = CommonUtilities.GetBroadcastAddress(address, cidr);

          subCommand = new ArgumentBroadcastCommand(broadcast, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);
        }

        /// <summary>
        /// Disables the entry with the given ID. Its reply goes through the ID-word branch.
        /// </summary>
        private void ipAddressDisable(string ipAddressId)
        { string mN = "::ipAddressDisable";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          IpAddressDisableCommand command = new IpAddressDisableCommand();

          AddCommandToTransmitQueue(command);

          ArgumentCommand subCommand = new ArgumentIdCommand(ipAddressId, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);
        }

        /// <summary>
        /// Removes the entry with the given ID, used for disabled or invalid entries found on the
        /// active interface.
        /// </summary>
        private void ipAddressRemove(string ipAddressId)
        { string mN = "::ipAddressRemove";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          IpAddressRemoveCommand command = new IpAddressRemoveCommand();

          AddCommandToTransmitQueue(command);

          ArgumentCommand subCommand = new ArgumentIdCommand(ipAddressId, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);
        }

        /// <summary>
        /// NAT print. Its reply records FtpPortId and releases the restore worker's wait.
        /// </summary>
        private void getNatSettings()
        { string mN = "::getNatSettings";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new IpFirewallNatPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void getSystemResources()
        { string mN = "::getSystemResources";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new SystemResourcePrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void getSystemNtpClient()
        { string mN = "::getSystemNtpClient";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new SystemNtpClientPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        private void setSystemNtpClient(bool enabled)
        { string mN = "::setSystemNtpClient";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (enabled)
          {
              MikroTikCommand command = new SystemNtpClientSetCommand();

              AddCommandToTransmitQueue(command);

              command = new SystemNtpClientSetEnabledCommand(true, false);

              AddCommandToTransmitQueue(command);

              command = new SystemNtpClientSetModeCommand("unicast", false);

              AddCommandToTransmitQueue(command);

              command = new SystemNtpClientSetPrimaryNtpServerCommand(NtpPrimaryServer.ToString(), false);

              AddCommandToTransmitQueue(command);

              command = new SystemNtpClientSetSecondaryNtpServerCommand(NtpSecondaryServer.ToString(), true);

              AddCommandToTransmitQueue(command);
          }
          else
          {
              MikroTikCommand command = new SystemNtpClientSetCommand();

              AddCommandToTransmitQueue(command);

              command = new SystemNtpClientSetEnabledCommand(false, true);

              AddCommandToTransmitQueue(command);
          }
        }

        private void getSystemClock()
        { string mN = "::getSystemClock";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          SystemClockPrintCommand command = new SystemClockPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues two sentences: the time zone name, then the time and date. Does nothing while
        /// disconnected, and queuing errors are traced.
        /// </summary>
        private void setSystemClock()
        { string mN = "::setSystemClock";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          if (NotConnected)
              return;

          try
          {
              // sync clock command
              MikroTikCommand command = new SystemClockSetCommand();

              AddCommandToTransmitQueue(command);

              DateTimeOffset rtDateTimeOffset = DateTimeOffset.Now;
              DateTimeOffset localDateTimeOffset = rtDateTimeOffset.ToLocalTime();

              ReadOnlyCollection<TimeZoneInfo> systemTimeZones = TimeZoneInfo.GetSystemTimeZones();

              bool foundTimeZone = false;

              foreach (TimeZoneInfo timeZoneInfo in systemTimeZones)
              {
                  // The first system time zone whose current offset matches the PC's offset is
                  // used. Zones that share the offset are not told apart. With no match, the zone
                  // is set to "manual".
                  if (timeZoneInfo.GetUtcOffset(localDateTimeOffset.DateTime).Equals(localDateTimeOffset.Offset))
                  {
                      string tzn = CommonUtilities.TimeZoneInfoToOlsonTimeZone(timeZoneInfo);
                      command = new SystemClockSetTimeZoneNameCommand(tzn, true);

                      AddCommandToTransmitQueue(command);
                      foundTimeZone = true;
                      break;
                  }
              }

              // if we don't have a time zone match set it to manual
              if (!foundTimeZone)
              {
                  command = new SystemClockSetTimeZoneNameCommand("manual", true);

                  AddCommandToTransmitQueue(command);
              }

              command = new SystemClockSetCommand();

              AddCommandToTransmitQueue(command);

              // Sends local time as hours, minutes and seconds, for example "14:03:09". The date
              // uses the invariant culture's short month name.
              command = new SystemClockSetTimeCommand(localDateTimeOffset.ToString("HH:mm:ss", CultureInfo.InvariantCulture), false);

              AddCommandToTransmitQueue(command);

              command = new SystemClockSetDateCommand(localDateTimeOffset.ToString("MMM/dd/yyyy", CultureInfo.InvariantCulture), true);

              AddCommandToTransmitQueue(command);
          }
          catch (Exception ex)
          {
              string s = "Failed to set MikroTik Device Name: " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogFlagsError, className + " ::" + s);
          }
        }

        /// <summary>
        /// Three words: the scan, the LTE interface number, and a duration of 1. The duration word
        /// links back to the scan, so its reply fills LteInterfaceScans.
        /// </summary>
        private void getLteScan()
        { string mN = "::getLteScan";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          InterfaceLteScanCommand command = new InterfaceLteScanCommand();
          AddCommandToTransmitQueue(command);

          // The scan and info commands always target the LTE interface constant, not
          // InterfaceName.
          MikroTikCommand subCommand = new ArgumentNumberCommand(LTE_INTERFACE, false);
          AddCommandToTransmitQueue(subCommand);

          ArgumentDurationCommand argumentCommand = new ArgumentDurationCommand(1, true);
          argumentCommand.PrimaryCommand = command;
          AddCommandToTransmitQueue(argumentCommand);
        }

        /// <summary>
        /// One-time info query for the LTE interface. The once word links back, so its reply fills
        /// LteInterfaceInfo.
        /// </summary>
        private void getLteInfo()
        { string mN = "::getLteInfo";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          InterfaceLteInfoCommand command = new InterfaceLteInfoCommand();
          AddCommandToTransmitQueue(command);

          MikroTikCommand subCommand = new ArgumentNumberCommand(LTE_INTERFACE, false);
          AddCommandToTransmitQueue(subCommand);

          ArgumentOnceCommand argumentCommand = new ArgumentOnceCommand(true);
          argumentCommand.PrimaryCommand = command;
          AddCommandToTransmitQueue(argumentCommand);
        }

        private void getGpsInfo()
        { string mN = "::getGpsInfo";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new SystemGpsPrintCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// One-time monitor query. The reply to the once word carries the position.
        /// </summary>
        private void getGpsMonitor()
        { string mN = "::getGpsMonitor";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          SystemGpsMonitorCommand command = new SystemGpsMonitorCommand();

          AddCommandToTransmitQueue(command);

          ArgumentOnceCommand argumentCommand = new ArgumentOnceCommand(true);

          argumentCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(argumentCommand);
        }

        private void getActiveUsers()
        { string mN = "::getActiveUsers";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          MikroTikCommand command = new UserActivePrintCommand();

          AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Logs the address state and every router item ID, on two lines.
        /// </summary>
        private void logMikroTikInformation() 
        { string mN = "::logMikroTikInformation";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          string message =
              "DeviceName = " + DeviceName +
              ", DhcpConfiguration = " + DhcpConfiguration.ToString() +
              ", RemoteIpAddress = " + RemoteIpAddress + 
              ", SubnetMask = " + SubnetMask +
              ", PowerState = " + PowerState;

          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": " + message);

          message =
              "IpAddressId = " + IpAddressId + ", PowerScriptId = " + PowerScriptId + ", DhcpId = " + DhcpId + ", StaticIpGatewayId = " + StaticIpGatewayId + ", FtpPortId = " + FtpPortId;

          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + ": " + message);
        }

        private void backgroundWorkerFactoryDefaultsRestore_DoWork(object sender, DoWorkEventArgs e)
        { string mN = "::backgroundWorkerFactoryDefaultsRestore_DoWork";

          // Runs on a worker thread with the file name and bytes chosen by
          // RestoreFactoryDefaults(Control).
          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);

          // Polling is paused so that status queries do not mix into the restore sequence. It is
          // turned back on only after a successful upload, because the FTP failure path throws
          // before reaching it.
          StatusTimerDisabled = true;
          // The NAT rule that forwards the FTP port is looked up first. It is disabled so that the
          // upload reaches the router itself.
          getNatSettings();

          manualResetEvent = new ManualResetEvent(false);

          // Up to 1 s for the NAT reply. FtpPortId stays empty when no matching rule exists, and
          // the disable step is then skipped.
          manualResetEvent.WaitOne(1000, true);

          if (!string.IsNullOrEmpty(FtpPortId))
          {
              IpFirewallNatDisableCommand command = new IpFirewallNatDisableCommand();

              AddCommandToTransmitQueue(command);

              ArgumentCommand subCommand = new ArgumentIdCommand(FtpPortId, true);
              subCommand.PrimaryCommand = command;

              AddCommandToTransmitQueue(subCommand);

              manualResetEvent = new ManualResetEvent(false);

              // A short wait for the disable to be confirmed. The ArgumentIdCommand reply for
              // FtpPortId sets the event.
              manualResetEvent.WaitOne(100, true);
          }

          FtpWebRequest ftp;
          Stream requestStream;
          string s;

          try
          {
              // Uploads the bundled backup under its version-specific name to the router's current
              // address, using the API login credentials.
              ftp = (FtpWebRequest)WebRequest.Create("ftp://" + RemoteIpAddress + "/" + FactoryDefaultsFileName);
              ftp.KeepAlive = true;
              ftp.UseBinary = true;
              ftp.Method = WebRequestMethods.Ftp.UploadFile;
              ftp.Credentials = new NetworkCredential(MikroTikLoginUsername, MikroTikLoginPassword);

              requestStream = ftp.GetRequestStream();
              requestStream.Write(mikroTikBackupFileResource, 0, mikroTikBackupFileResource.Length);
              requestStream.Close();
          }
          catch (Exception ex)
          {
              s = ": ftp error - " + ex.ToString();

              Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogFlagsRemoteApp, className + mN + s);

              // The detail is traced and a plain exception goes to the worker, which reports it in
              // RunWorkerCompleted's Error.
              throw new Exception("FTP failed.");
          }

          StatusTimerDisabled = false;

          // Load after upload: the router reboots into the uploaded backup.
          systemBackupLoad();

          s = ": " + DateTime.Now.TimeOfDay.ToString();

          Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + mN + s);
        }

        /// <summary>
        /// Loads the named backup. The router then reboots, so startup is marked incomplete and a
        /// reset is flagged, which stops status polling.
        /// </summary>
        private void systemBackupLoad()
        { string mN = "::systemBackupLoad";

          Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogFlagsMethod, className + mN);

          SystemBackupLoadCommand command = new SystemBackupLoadCommand();

          AddCommandToTransmitQueue(command);

          // The name word links back to the load, so its reply flags the reset.
          ArgumentCommand subCommand = new ArgumentNameCommand(FactoryDefaultsFileName, true);
          subCommand.PrimaryCommand = command;

          AddCommandToTransmitQueue(subCommand);

          StartupComplete = false;
          DeviceResetInProgress = true;
        }

        /// <summary>
        /// Called by the port for a command to resend, and by the error-reply path. Each command is
        /// mapped to the query that produced it, and that whole query is queued again, usually
        /// after clearing the transmit buffer.
        /// </summary>
        private void controlSocket_ResendCommand(object sender, DeviceMessageEventArgs e)
        { string mN = "::controlSocket_ResendCommand";

          Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogFlagsMethod, className + mN);
                    
          MikroTikCommand command = e.Message as MikroTikCommand;

          if (command == null)
          {
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": mikroTikCommand == null");
              return;
          }

          // A timeout before login and startup finish restarts the startup sequence instead of
          // resending one command.
          if (!LoggedIn || !StartupComplete || !postStartupComplete)
          {
              ClearTransmitBuffer();
              StartupQuery();
              return;
          }

          if (command is ArgumentCommand)
          {
              ArgumentCommand argumentCommand = command as ArgumentCommand;

              // Argument words are traced back to the command they belong to. The LTE scan words
              // re-run the scan.
              switch(argumentCommand.Argument)
              {
                case LTE_INTERFACE:
                  getLteScan();
                  break;

                case "duration":
                  getLteScan();
                  break;

                default:
                  if (argumentCommand.PrimaryCommand == null)
                  {
                      Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": can't ResendCommand: " + command + ": " + command.Message);
                      break;
                  }

                  // Example: the ID word of an address-set maps to IpAddressSetCommand, which no
                  // branch below handles, so it reaches the configurationUpdated check.
                  command = argumentCommand.PrimaryCommand;

                  break;
              }
          }

          // Any login word restarts the whole login.
          if (command is LoginHashRequestCommand || command is LoginPasswordCommand || command is LoginUserNameCommand)
          {
              ClearTransmitBuffer();
              login();
          }
          else if (command is InterfacePrintCommand)
          {
              ClearTransmitBuffer();
              getInterfaces();
          }
          else if (command is IpAddressGetallCommand)
          {
              ClearTransmitBuffer();
              getAll();
          }
          else if (command is SystemIdentityPrintCommand)
          {
              ClearTransmitBuffer();
              getDeviceName();
          }
          else if (command is InterfaceEthernetPrintCommand)
          {
              ClearTransmitBuffer();
              getMacAddress();
          }
          else if (command is InterfaceLtePrintCommand)
          {
              ClearTransmitBuffer();
              getLteInfo();
          }
          else if (command is InterfaceLteScanCommand)
          {
              ClearTransmitBuffer();
              getLteScan();
          }
          else if (command is IpAddressPrintCommand)
          {
              ClearTransmitBuffer();
              getRemoteIpAddress();
          }
          else if (command is IpDhcpClientPrintCommand)
          {
              ClearTransmitBuffer();
              getDhcpClientConfiguration();
          }
          else if (command is IpFirewallNatPrintCommand)
          {
              ClearTransmitBuffer();
              getNatSettings();
          }
          else if (command is IpRoutePrintCommand)
          {
              ClearTransmitBuffer();
              getStaticIpGatewayId();
          }
          else if (command is SystemPackageGetallCommand)
          {
              ClearTransmitBuffer();
              getAll();
          }
          else if (command is SystemResourcePrintCommand)
          {
              ClearTransmitBuffer();
              getSystemResources();
          }
          else if (command is SystemClockPrintCommand)
          {
              ClearTransmitBuffer();
              getSystemClock();
          }
          else if (command is SystemNtpClientPrintCommand)
          {
              ClearTransmitBuffer();
              getSystemNtpClient();
          }
          else if (command is SystemClockSetCommand || command is SystemClockSetTimeZoneNameCommand
                    || command is SystemClockSetTimeCommand || command is SystemClockSetDateCommand)
          {
              ClearTransmitBuffer();
              setSystemClock();
          }
          else if (command is PowerScriptCommand)
          {
              // Power commands replay the whole set sequence with desiredPowerState.
              ClearTransmitBuffer();
              setPowerState(desiredPowerState);
          }
          else if (command is PowerStateCommand)
          {
              ClearTransmitBuffer();
              setPowerState(desiredPowerState);
          }
          else if (command is SystemScriptEnvironmentPrintCommand)
          {
              // A power-state read that timed out is retried as a read when the state already
              // matches. Otherwise the state is set again.
              ClearTransmitBuffer();

              // if we get back the desired response then the commands for setting the power state were successful
              // if we don't get back the desired response then we need to set the power state

              if (desiredPowerState == PowerState)
                  getPowerState();
              else
                  setPowerState(desiredPowerState);
          }
          /*********** Added because sometimes we get a timeout on !done, or !emtpy 2014-02-18 ***********/
          else if(command is ArgumentNumberCommand)
          {
              // Unlike the branches above, the LTE and GPS branches here queue their queries again
              // without clearing the transmit buffer.
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": response timeout: " + DataManager.Instance.SettingDefaultResponseTimeout);

              getLteInfo();
          }
          else if(command is ArgumentDurationCommand)
          {
              getLteScan();
          }
          else if (command is ArgumentOnceCommand)
          {
              ArgumentOnceCommand argumentCommand = command as ArgumentOnceCommand;

              if (argumentCommand.PrimaryCommand is SystemGpsMonitorCommand)
              {
                  getGpsMonitor();
              }
              else if (argumentCommand.PrimaryCommand is InterfaceLteInfoCommand)
              {
                  getLteInfo();
              }
              else
              {
                  Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": can't ResendCommand: " + command + ": " + command.Message);
              }
          }
          else if (command is SystemGpsPrintCommand)
          {
              getGpsInfo();
          }
          else if (configurationUpdated)
          {
              // Cleared first, so only one close happens for this change.
              configurationUpdated = false;
              CloseConnection("Network configuration changed");
          }
          else
          {
              Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogFlagsDeviceWarning, className + mN + ": can't ResendCommand: " + command + ": " + command.Message);
          }
        }

        #endregion
    }
}
