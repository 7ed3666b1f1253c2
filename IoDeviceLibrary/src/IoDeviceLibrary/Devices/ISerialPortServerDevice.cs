using IoDeviceLibrary.Protocol;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using IoDeviceLibrary.Protocol.Lantronix;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Interface for a seial port server device.
    /// </summary>
    [ComVisible(false)]
    public interface ISerialPortServerDevice : IIoDevice
    {
        /// <summary>
        /// Gets the state of the lantronix.
        /// </summary>
        LantronixStateType LantronixState { get; }

        /// <summary>
        /// Gets or sets the login username.
        /// </summary>
        /// <value>
        /// The login username.
        /// </value>
        string LoginUsername { get; set; }

        /// <summary>
        /// Gets or sets the login password.
        /// </summary>
        /// <value>
        /// The login password.
        /// </value>
        string LoginPassword { get; set; }

        ///	<summary>
        /// Gets the UDS basic setup items.
        ///	</summary>
        Setup Setup { get;  }

        /// <summary>
        /// Gets the server setup.
        /// </summary>
        Server Server { get;  }

        ///	<summary>
        /// Gets the UDS expert setup items.
        ///	</summary>
        Expert Expert { get;  }

        /// <summary>
        /// Gets the security setup.
        /// </summary>
        Security Security { get; }

        /// <summary>
        /// Gets the serial port channel.
        /// </summary>
        ReadOnlyCollection<SerialPortChannel> SerialPortChannel { get; }

        /// <summary>
        /// Changes the server setup.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="gateway">The gateway.</param>
        /// <param name="subnet">The subnet.</param>
        void ChangeServerSetup(string ipAddress, string gateway, string subnet);

        /// <summary>
        /// Changes the server setup.
        /// </summary>
        /// <param name="serverSetup">The server setup.</param>
        void ChangeServerSetup(Server serverSetup);

        /// <summary>
        /// Changes the channel setup.
        /// </summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <param name="portNumber">The port number.</param>
        void ChangeChannelSetup(int channelNumber, string baudRate, int portNumber);

        /// <summary>
        /// Changes the channel setup.
        /// </summary>
        /// <param name="channelNumber">The channel number.</param>
        /// <param name="channelSetup">The channel setup.</param>
        void ChangeChannelSetup(int channelNumber, SerialPortChannel channelSetup);

        /// <summary>
        /// Changes the expert setup.
        /// </summary>
        /// <param name="tcpKeepAlive">The TCP keep alive.</param>
        /// <param name="disableMonitorModeAtBootup">if set to <c>true</c> [disable monitor mode at bootup].</param>
        /// <param name="httpPortNumber">The HTTP port number.</param>
        void ChangeExpertSetup(int tcpKeepAlive, bool disableMonitorModeAtBootup, int httpPortNumber);

        /// <summary>
        /// Changes the expert setup.
        /// </summary>
        /// <param name="expertSetup">The expert setup.</param>
        void ChangeExpertSetup(Expert expertSetup);

        /// <summary>
        /// Changes the security setup.
        /// </summary>
        /// <param name="echoEnabled">if set to <c>true</c> [echo enabled].</param>
        /// <param name="enhancedPasswordEnabled">if set to <c>true</c> [enhanced password enabled].</param>
        /// <param name="telnetSetupEnabled">if set to <c>true</c> [telnet setup enabled].</param>
        /// <param name="webServerEnabled">if set to <c>true</c> [web server enabled].</param>
        void ChangeSecuritySetup(bool echoEnabled, bool enhancedPasswordEnabled, bool telnetSetupEnabled,
            bool webServerEnabled);

        /// <summary>
        /// Changes the security setup.
        /// </summary>
        /// <param name="securitySetup">The security setup.</param>
        void ChangeSecuritySetup(Security securitySetup);

        /// <summary>
        /// Restores the factory defaults.
        /// </summary>
        void RestoreFactoryDefaults();

        /// <summary>
        /// Exits the without saving.
        /// </summary>
        void ExitWithoutSaving();

        /// <summary>
        /// Saves and exits.
        /// </summary>
        void SaveAndExit();
    }
}
