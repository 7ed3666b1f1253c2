using System;
using ObneVex.Devices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// Names the component of a Telvotec device whose status the user asked to view.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ViewStatusEventArgs : EventArgs
    {
        public DeviceTypes DeviceType { get; private set; }

        public ViewStatusEventArgs(DeviceTypes deviceType)
        {
            DeviceType = deviceType;
        }
    }
}
