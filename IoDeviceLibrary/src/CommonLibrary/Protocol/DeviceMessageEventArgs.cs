using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// Carries a device message (a command sent or a message received).
    /// </summary>
    [ComVisible(false)]
    public class DeviceMessageEventArgs : EventArgs
    {
        public IDeviceMessage Message { get; protected set; }

        public DeviceMessageEventArgs(IDeviceMessage message)
        {
            Message = message;
        }
    }
}
