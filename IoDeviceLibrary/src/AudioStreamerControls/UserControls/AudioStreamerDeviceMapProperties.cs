/*
 * Map display properties for an audio streaming device: they hold a volume percentage along with
 * the inherited connection state, location, tooltip and image, and fill these either with defaults
 * or from a location device. Both constructors go through InitializeProperties, and the device
 * overload copies volume, connection state, coordinates and the device's string form only when the
 * device is the streaming device type. UpdateDeviceImage picks an icon from the connection state
 * and then recomputes the selection circle from that image's size, so Image must be set before
 * UpdateSelectionProperties runs. The public Equals overloads all funnel into two protected
 * comparers: one compares two properties objects, the other compares a properties object with a
 * device.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

using AudioStreamerLibrary.Devices;
using CommonControls.UserControls.Map;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    /// <summary>
    /// Audio Streamer Device Properties.
    /// </summary>
    [ComVisible(false)]
    public class AudioStreamerDeviceMapProperties : LocationDeviceMapProperties
    {
        #region Private members.

        /// <summary>
        /// Class Name.
        /// </summary>
        private const string className = nameof(AudioStreamerDeviceMapProperties);

        /// <summary>
        /// Default device image.
        /// </summary>
        private Image defaultImage;

        #endregion Private members.

        #region Public properties.

        /// <summary>
        /// Volume percentage.
        /// </summary>
        public double VolumePercentage { get; set; }

        #endregion Public properties.

        #region Constructors.

        /// <summary>
        /// Audio Streamer Device Properties Constructor.
        /// </summary>
        public AudioStreamerDeviceMapProperties()
        {
            // Each method here first logs its class-qualified name at verbose tracing level 1, and
            // the mn string is used only for that trace message.
            string mn = "::AudioStreamerDeviceMapProperties()";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            // This calls the parameterless override in this class, which picks the
            // culture-dependent default image, zeroes the volume and then runs the base
            // initialisation.
            InitializeProperties();
        }

        /// <summary>
        /// Audio Streamer Device Properties Constructor.
        /// </summary>
        public AudioStreamerDeviceMapProperties(ILocationDevice locationDevice)
        {
            string mn = "::AudioStreamerDeviceMapProperties(ILocationDevice)";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            // A null device falls back to the defaults and a device of another type goes to the
            // base initialisation, so VolumePercentage is copied only from the streaming device
            // type.
            InitializeProperties(locationDevice);
        }

        #endregion Constructors.

        #region Public methods.

        /// <summary>
        /// Equals() override method.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if objects are equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            string mn = "::Equals";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            if (obj == null)
            {
                return false;
            }

            // The as-cast yields null for any other type, including plain
            // LocationDeviceMapProperties instances, so a comparison across types returns false.
            AudioStreamerDeviceMapProperties value = obj as AudioStreamerDeviceMapProperties;
            if (value == null)
            {
                return false;
            }

            // This delegates to the protected pairwise comparer, which checks volume, connection
            // state, location and tooltip in that order.
            return this.Equals((LocationDeviceMapProperties)this,
                               (LocationDeviceMapProperties)value);
        }

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="value">AudioStreamerDeviceProperties.</param>
        /// <returns>True if objects match, otherwise false.</returns>
        public override bool Equals(LocationDeviceMapProperties value)
        {
            string mn = "::Equals";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            if (value == null)
            {
                return false;
            }

            // If value is not of this class, the casts in the pairwise comparer fail and the
            // result is false, even when the shared base fields match.
            return this.Equals((LocationDeviceMapProperties)this,
                value);
        }

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="value">Location device.</param>
        /// <returns>True if objects match, otherwise false.</returns>
        public override bool Equals(ILocationDevice value)
        {
            string mn = "::Equals";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            if (value == null)
            {
                return false;
            }

            // The comparison is made against the live device fields rather than against a
            // properties object, so it goes to the device comparer below.
            return this.Equals((LocationDeviceMapProperties)this,
                value);
        }

        /// <summary>
        /// GetHashCode() override method.
        /// </summary>
        /// <returns>Hash Code.</returns>
        public override int GetHashCode()
        {
            string mn = "::GetHashCode";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            // No field of this class is mixed in, and the base hash is returned as is.
            return base.GetHashCode();
        }

        /// <summary>
        /// InitializeProperties() method.
        /// </summary>
        /// <param name="locationDevice">Location Device.</param>
        public override void InitializeProperties(ILocationDevice locationDevice)
        {
            string mn = "::InitializeProperties(ILocationDevice)";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);
            if (locationDevice == null)
            {
                // A null device yields the same defaults as the parameterless constructor.
                InitializeProperties();
                return;
            }
            BarixStreamingDevice device = locationDevice as BarixStreamingDevice;
            if (device == null)
            {
                // Other device types get only what the base initialisation does, and
                // VolumePercentage keeps whatever value it already had.
                base.InitializeProperties(locationDevice);
                return;
            }
            this.VolumePercentage = device.VolumePercentage;
            this.SetConnectionState(device.ConnectionState);
            // Latitude, longitude and heading are packed into a new coordinate value, and the
            // device comparer later checks the heading against Location.Course.
            this.Location = new SpatialCoordinatesDataType(
                device.Latitude,
                device.Longitude,
                device.Heading);
            // The tooltip stores the device's ToString(), which is exactly what the device
            // comparer later checks the tooltip against.
            this.ToolTip = device.ToString();
        }

        #endregion Public methods.

        #region Protected methods.

        /// <summary>
        /// UpdateDeviceImage() method.
        /// </summary>
        protected override void UpdateDeviceImage()
        {
            string mn = "::UpdateDeviceImage";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            // Assume new image equals the old.
            Image image = this.defaultImage;
            // Has state changed?
            if (this.ConnectionState == ConnectionStateType.Cannot_Connect)
            {
                // Only Cannot_Connect and Connected get their own icons, and every other
                // connection state falls to the not-connected icon.
                image = Properties.Resources._360_cannot_connect_40x40x32;
            }
            else if (this.ConnectionState == ConnectionStateType.Connected)
            {
                image = Properties.Resources._360_connected_40x40x32;
            }
            else
            {
                image = Properties.Resources._360_not_connected_40x40x32;
            }

            // The image is set before UpdateSelectionProperties runs because that method derives
            // the selection circle from Image's width and height.
            this.Image = image;

            // Populate selection radius/diameter properties.
            this.UpdateSelectionProperties();
        }

        /// <summary>
        /// UpdateSelectionProperties() method.
        /// </summary>
        protected override void UpdateSelectionProperties()
        {
            string mn = "::UpdateSelectionProperties";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            // Integer division happens before the conversion to double, so odd sizes round down,
            // and each half-size is reduced by 4 pixels before the corner distance is taken.
            double radialWidth = Image.Width / 2 - 4;
            double radialHeight = Image.Height / 2 - 4;
            // The radius is the distance from the centre to the inset corner: for a 40x40 image,
            // 16 and 16 give sqrt(512), which is about 22.63.
            double radius = Math.Sqrt(radialWidth * radialWidth + radialHeight * radialHeight);

            this.SelectionRadius = (int)Math.Round(radius);
            // The diameter is rounded from twice the unrounded radius rather than doubled from
            // SelectionRadius, so 22.63 gives a radius of 23 but a diameter of 45.
            this.SelectionDiameter = (int)Math.Round(2.0 * radius);
        }

        /// <summary>
        /// InitializeProperties() method.
        /// </summary>
        protected override void InitializeProperties()
        {
            string mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
            // Only the exact ru-RU tag of the current thread's UI culture selects the alternate
            // logo, and any other culture, including other Russian tags, gets the other image.
            if (cultureInfo.IetfLanguageTag == "ru-RU")
            {
                this.defaultImage = CommonControls.Properties.Resources.Miderix_logo_469x200;
            }
            else
            {
                this.defaultImage = CommonControls.Properties.Resources.TELVOTEC_IMAGE_40x40;
            } // End if/else.

            // The state of this class is reset before base.InitializeProperties runs.
            this.VolumePercentage = 0;

            base.InitializeProperties();
        }

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="a">AudioStreamerDeviceMapProperties.</param>
        /// <param name="b">AudioStreamerDeviceProperties.</param>
        /// <returns>True if objects match, otherwise false.</returns>
        protected override bool Equals(LocationDeviceMapProperties a, LocationDeviceMapProperties b)
        {
            string mn = "::Equals";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            // Two nulls are equal, while a single null falls to the casts below and returns false.
            if (a == null && b == null)
            {
                return true;
            }

            AudioStreamerDeviceMapProperties va = a as AudioStreamerDeviceMapProperties;
            AudioStreamerDeviceMapProperties vb = b as AudioStreamerDeviceMapProperties;
            if (va == null ||
                vb == null)
            {
                return false;
            }

            // Volumes are compared with exact double equality, so values that differ only by
            // rounding count as different.
            if (va.VolumePercentage != vb.VolumePercentage)
            {
                return false;
            }

            if (va.ConnectionState != vb.ConnectionState)
            {
                return false;
            }

            // Location is compared with the != operator of its coordinate type.
            if (va.Location != vb.Location)
            {
                return false;
            }

            // String != compares contents ordinally, so a null tooltip and an empty tooltip
            // differ.
            if (va.ToolTip != vb.ToolTip)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="a">AudioStreamerDeviceMapProperties.</param>
        /// <param name="b">Location device.</param>
        /// <returns>True if objects match, otherwise false.</returns>
        protected override bool Equals(LocationDeviceMapProperties a, ILocationDevice b)
        {
            string mn = "::Equals";
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)Debugging.TracingEnum.Tracing_Level_1,
                className + mn);

            if (a == null && b == null)
            {
                return true;
            }

            AudioStreamerDeviceMapProperties va = a as AudioStreamerDeviceMapProperties;
            // The device must be the streaming device type, and any other ILocationDevice compares
            // false.
            BarixStreamingDevice vb = b as BarixStreamingDevice;
            if (va == null ||
                vb == null)
            {
                return false;
            }

            if (va.VolumePercentage != vb.VolumePercentage)
            {
                return false;
            }

            if (va.ConnectionState != vb.ConnectionState)
            {
                return false;
            }

            // The device side uses Heading where the properties side uses Location.Course.
            if (va.Location.Course != vb.Heading)
            {
                return false;
            }

            if (va.Location.Latitude != vb.Latitude)
            {
                return false;
            }

            if (va.Location.Longitude != vb.Longitude)
            {
                return false;
            }

            // ToString() is called on each comparison, so the tooltip matches only while the
            // device's current string form equals the one stored at initialisation.
            if (va.ToolTip != vb.ToString())
            {
                return false;
            }

            return true;
        }

        #endregion Protected methods.
    }
}
