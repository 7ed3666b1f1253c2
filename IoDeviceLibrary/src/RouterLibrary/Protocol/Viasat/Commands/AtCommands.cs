using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Viasat.Commands
{
    /// <summary>AT_VATCMDVERS: Reads the version of the terminal's AT command interface.</summary>
    [ComVisible(false)]
    public class AtCommandInterfaceVersion : AtCommand
    {
        public AtCommandInterfaceVersion() : base("_VATCMDVERS", "", false) { }
    }

    /// <summary>AT+CBC: Reads the battery charge.</summary>
    [ComVisible(false)]
    public class BatteryCharge : AtCommand
    {
        public BatteryCharge() : base("+CBC", "", false) { }
    }

    /// <summary>AT_VDHCP: Reads the terminal's DHCP server settings.</summary>
    [ComVisible(false)]
    public class DhcpServer : AtCommand
    {
        public DhcpServer() : base("_VDHCP", "", false) { }
    }

    /// <summary>AT_VGPS: Reads the GPS location.</summary>
    [ComVisible(false)]
    public class GpsLocationInformation : AtCommand
    {
        public GpsLocationInformation() : base("_VGPS", "", false) { }
    }

    /// <summary>AT+CLAC: Lists the AT commands the terminal knows.</summary>
    [ComVisible(false)]
    public class ListAvailableAtCommands : AtCommand
    {
        public ListAvailableAtCommands() : base("+CLAC", "", false) { }
    }

    /// <summary>AT+CREG?: Reads the network registration mode and state.</summary>
    [ComVisible(false)]
    public class NetworkRegistration : AtCommand
    {
        public NetworkRegistration() : base("+CREG", "?", false) { }
    }

    /// <summary>AT_VREBOOT: Reboots the terminal.</summary>
    [ComVisible(false)]
    public class RebootTheTerminal : AtCommand
    {
        public RebootTheTerminal() : base("_VREBOOT", "", false) { }
    }

    /// <summary>AT_VSQ: Reads the receive chain, signal quality and beam.</summary>
    [ComVisible(false)]
    public class ReceiveSignalQuality : AtCommand
    {
        public ReceiveSignalQuality() : base("_VSQ", "", false) { }
    }

    /// <summary>AT+CGMI: Reads the manufacturer.</summary>
    [ComVisible(false)]
    public class RequestManufacturerIdentification : AtCommand
    {
        public RequestManufacturerIdentification() : base("+CGMI", "", false) { }
    }

    /// <summary>AT+CGMM: Reads the model.</summary>
    [ComVisible(false)]
    public class RequestModelIdentification : AtCommand
    {
        public RequestModelIdentification() : base("+CGMM", "", false) { }
    }

    /// <summary>AT+CSQ: Reads the received signal strength.</summary>
    [ComVisible(false)]
    public class RequestReceivedSignalStrength : AtCommand
    {
        public RequestReceivedSignalStrength() : base("+CSQ", "", false) { }
    }

    /// <summary>AT+CGMR: Reads the revision.</summary>
    [ComVisible(false)]
    public class RequestRevisionIdentification : AtCommand
    {
        public RequestRevisionIdentification() : base("+CGMR", "", false) { }
    }

    /// <summary>AT+CGSN: Reads the serial number.</summary>
    [ComVisible(false)]
    public class RequestSerialNumber : AtCommand
    {
        public RequestSerialNumber() : base("+CGSN", "", false) { }
    }

    /// <summary>AT_VGPSMODE?: Reads the GPS operating mode.</summary>
    [ComVisible(false)]
    public class SetGpsOperatingMode : AtCommand
    {
        public SetGpsOperatingMode() : base("_VGPSMODE", "?", false) { }
    }

    /// <summary>AT+CGPADDR: Reads the PDP (IP) address of each context.</summary>
    [ComVisible(false)]
    public class ShowPdpAddress : AtCommand
    {
        public ShowPdpAddress() : base("+CGPADDR", "", false) { }
    }

    /// <summary>AT_VZSTAT: Reads the terminal statistics.</summary>
    [ComVisible(false)]
    public class TerminalStatistics : AtCommand
    {
        public TerminalStatistics() : base("_VZSTAT", "", false) { }
    }

    /// <summary>AT_VTEMP: Reads the temperature state.</summary>
    [ComVisible(false)]
    public class TerminalTemperatureState : AtCommand
    {
        public TerminalTemperatureState() : base("_VTEMP", "", false) { }
    }

    /// <summary>AT_VZTXS: Reads whether transmission is normal or inhibited.</summary>
    [ComVisible(false)]
    public class TerminalTransmitState : AtCommand
    {
        public TerminalTransmitState() : base("_VZTXS", "", false) { }
    }

    /// <summary>AT_VVERS: Reads the terminal version.</summary>
    [ComVisible(false)]
    public class TerminalVersionInformation : AtCommand
    {
        public TerminalVersionInformation() : base("_VVERS", "", false) { }
    }

    /// <summary>AT_VWIFI: Reads the Wi-Fi configuration.</summary>
    [ComVisible(false)]
    public class WiFiConfiguration : AtCommand
    {
        public WiFiConfiguration() : base("_VWIFI", "", false) { }
    }

    /// <summary>AT+CLCK: locks or unlocks the terminal's facility lock.</summary>
    [ComVisible(false)]
    public class FacilityLock : AtCommand
    {
        public bool Unlock { get; private set; }

        public FacilityLock(bool unlock) : base("+CLCK", "=\"SC\"," + (unlock ? "0" : "1"), false)
        {
            Unlock = unlock;
        }
    }

    /// <summary>AT_VRFKILL: blocks (disable) or unblocks a radio interface, e.g. "wifi".</summary>
    [ComVisible(false)]
    public class DisableRfInterface : AtCommand
    {
        public bool Unblock { get; private set; }

        public DisableRfInterface(bool disable, string rfInterface) : base("_VRFKILL", "=" + rfInterface + "," + (disable ? "1" : "0"), false)
        {
            Unblock = !disable;
        }
    }
}
