using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Forms;
using ObneVex.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// A device dialog whose device is a Telvotec unit.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialog : DeviceDialog
    {
        /// <summary>
        /// The Telvotec unit the dialog shows (the dialog's Device).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecBase Telvotec
        {
            get { return Device as ITelvotecBase; }
            set { Device = value; }
        }

        /// <summary>
        /// The device as a full Telvotec device; null for units that are not one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecDevice TelvotecDevice
        {
            get { return Device as ITelvotecDevice; }
        }

        /// <summary>
        /// The location that centres a window of the given size over the owner form, or over the
        /// screen's working area when the dialog has no owner.
        /// </summary>
        protected Point GetChildFormCenterLocation(Size size)
        {
            Rectangle area = Owner != null ? Owner.Bounds : Screen.FromControl(this).WorkingArea;
            return new Point(
                System.Math.Max(0, area.X + (area.Width - size.Width) / 2),
                System.Math.Max(0, area.Y + (area.Height - size.Height) / 2));
        }
    }
}
