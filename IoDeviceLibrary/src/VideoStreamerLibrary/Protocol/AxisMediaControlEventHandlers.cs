/*
 * Declares four event-handler delegate types for the Axis media control events OnJoyDown, OnJoyUp,
 * OnUserObjectChanged and OnUserWindowChanged, each taking the sender and its matching
 * event-argument object.
 */
using System.Runtime.InteropServices;

namespace VideoStreamerLibrary.Protocol
{
    [ComVisible(false)]
    public delegate void _IAxisMediaControlEvents_OnJoyDownEventHandler(object sender, _IAxisMediaControlEvents_OnJoyDownEvent e);

    [ComVisible(false)]
    public delegate void _IAxisMediaControlEvents_OnJoyUpEventHandler(object sender, _IAxisMediaControlEvents_OnJoyUpEvent e);

    [ComVisible(false)]
    public delegate void _IAxisMediaControlEvents_OnUserObjectChangedEventHandler(object sender, _IAxisMediaControlEvents_OnUserObjectChangedEvent e);

    [ComVisible(false)]
    public delegate void _IAxisMediaControlEvents_OnUserWindowChangedEventHandler(object sender, _IAxisMediaControlEvents_OnUserWindowChangedEvent e);
}
