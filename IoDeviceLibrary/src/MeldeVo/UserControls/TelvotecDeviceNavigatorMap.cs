using System;
using System.ComponentModel;
using CommonControls.UserControls.Map;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// The Map tab: the device map navigator (map list, device locations, selection, adding and
    /// removing device locations) of the main window.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceNavigatorMap : UserControlMapDeviceNavigator
    {
        private const string className = "TelvotecDeviceNavigatorMap";

        /// <summary>
        /// The number of range circles asked for around the units (the main window sets 0: none).
        /// </summary>
        [Description("number of range circles around each device")]
        [Category("Values"), DefaultValue(0)]
        public int NumberOfCircles
        {
            get;
            set;
        }
    }
}
