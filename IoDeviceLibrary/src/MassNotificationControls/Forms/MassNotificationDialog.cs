using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonControls.Forms;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// A device dialog whose device is a mass notification unit.
    /// </summary>
    [ComVisible(false)]
    public class MassNotificationDialog : DeviceDialog
    {
        /// <summary>
        /// The unit the dialog shows (the dialog's Device).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IMassNotificationDevice MassNotifier
        {
            get { return Device as IMassNotificationDevice; }
            set { Device = value; }
        }

        /// <summary>
        /// True while the dialog has a mass notification unit and it is connected.
        /// </summary>
        [Browsable(false)]
        public bool MassNotifierConnected
        {
            get { return (MassNotifier != null) && DeviceConnected; }
        }
    }
}
