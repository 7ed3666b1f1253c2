// Stand-in for the event argument classes of the AXIS Media Control ActiveX interop
// (AxInterop.AXISMEDIACONTROLLib), which is COM, Windows-only and not served as a package.
// Protocol/AxisMediaControlEventHandlers.cs declares its handler delegates over these four
// types; nothing reads a member of them, so they carry none.
namespace VideoStreamerLibrary.Protocol
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class _IAxisMediaControlEvents_OnJoyDownEvent
    {
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class _IAxisMediaControlEvents_OnJoyUpEvent
    {
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class _IAxisMediaControlEvents_OnUserObjectChangedEvent
    {
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class _IAxisMediaControlEvents_OnUserWindowChangedEvent
    {
    }
}
