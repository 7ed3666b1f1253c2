using System.ComponentModel;
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
    /// <summary>
    /// A small tile that stands for one device in a thumbnail panel.
    /// </summary>
    public class DeviceThumbnail : UserControlBase, IDeviceUserControl
    {
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual ICommunicationsDevice Device { get; set; }
    }
}
