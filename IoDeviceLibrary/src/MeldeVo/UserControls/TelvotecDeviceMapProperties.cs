/*
 * Holds the map-display state of a Telvotec-family location device (type, sound level at one
 * meter, volume, connection state, location and tooltip) and derives the map icon and selection
 * circle from it. Initialization either copies these values from a live device or falls back to
 * defaults when the device is null. For an RX device driven by a MoxaDevice controller, the course
 * also adds the controller's pan. UpdateDeviceImage sets Image first and then has
 * UpdateSelectionProperties size the hit circle from that image, so the two must run in that
 * order. Every public Equals overload funnels into one of two protected comparisons: one between
 * two property objects, and one against a live device that repeats the initialization's
 * arithmetic.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonControls.UserControls.Map;
using CommonLibrary;
using ObneVex.Devices;
using PanTiltLibrary.Devices;
using MeldeVo.Properties;
using CommonControls;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// Hidden from COM clients. All behaviour rides on the virtual initialization, image and
    /// equality hooks of LocationDeviceMapProperties.
    /// </summary>
    [ComVisible(false)]
    public class TelvotecDeviceMapProperties : LocationDeviceMapProperties
    {
        /// <summary>
        /// Prefix for every trace message in this class, joined with each method's own name string.
        /// </summary>
        private const string className = "TelvotecDeviceMapProperties" ;
        /// <summary>
        /// Event id passed with every method-entry trace in this class.
        /// </summary>
        private const int enteredMethodTracePoint = 16;
        /// <summary>
        /// Icon kept for any device type that UpdateDeviceImage has no branch for. It is picked
        /// once, from the UI culture, by the parameterless InitializeProperties.
        /// </summary>
        private Image defaultImage;
        private double splAtOneMeter;

        public TelvotecDeviceTypes TelvotecType { get; set; }
        public double SplAtOneMeter
        {
            get
            {
                return splAtOneMeter;
            }
            set
            {
                // Only update if the values are different.
                if (splAtOneMeter != value)
                {
                    // Writes go through setSplAtOneMeter. Assigning the value already held does
                    // nothing and logs no trace.
                    setSplAtOneMeter(value);
                }
            }
        }
        public double VolumePercentage { get; set; }
        /// <summary>
        /// Replaced with a new empty list on every initialization, so points added earlier are
        /// dropped whenever the properties are rebuilt.
        /// </summary>
        public List<PointF> Sectors { get; set; }

        public TelvotecDeviceMapProperties()
            : base()
        {
            string methodName = "::TelvotecDeviceMapProperties()" ;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Fills the defaults: a Telvotec RX type, zero level and volume, the culture-chosen
            // icon, and then the base defaults.
            InitializeProperties();
        }
        public TelvotecDeviceMapProperties(ILocationDevice locationDevice)
            : base(locationDevice)
        {
            string methodName = "::TelvotecDeviceMapProperties(ILocationDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // The virtual overload falls back to the defaults when locationDevice is null, so a
            // null device here gives the same state as the parameterless constructor.
            InitializeProperties(locationDevice);
        }

        public double GetSplDistance(double spl)
        {
            string methodName = "::GetSplDistance";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Inverts the 20 dB-per-decade fall-off of sound pressure with distance: with
            // SplAtOneMeter 120 and spl 100, the exponent is 1 and the result is 10 meters. An spl
            // above the one-meter level gives a distance below 1, and with SplAtOneMeter at 0 any
            // positive spl gives a fraction.
            double exponent = (SplAtOneMeter - spl) / 20;
            spl = Math.Pow(10, exponent);
            return spl;
        }

        public override bool Equals(Object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);

            // Check for null values and compare.
            if (obj == null)
                return false ;

            // Since our object is derived from the base 
            // this will work.
            TelvotecDeviceMapProperties other = obj as TelvotecDeviceMapProperties;
            // The as-cast yields null for base-class instances and for any other type, so those
            // compare unequal.
            if (other == null)
                return false ;

            // Since we are comparing classes of the same
            // type, we do not have to perform a type
            // comparison.
            return Equals((LocationDeviceMapProperties)this, (LocationDeviceMapProperties)other);
        }

        public override bool Equals(LocationDeviceMapProperties value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            if (value == null)
                return false ;

            // The two-argument call resolves to the protected comparison, not back into this
            // overload, so there is no recursion.
            return Equals((LocationDeviceMapProperties)this, value);
        }

        public override bool Equals(ILocationDevice value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            if (value == null)
                return false ;

            // Routes to the protected device comparison, which only matches when value is an
            // ITelvotecDevice.
            return Equals((LocationDeviceMapProperties)this, value);
        }

        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Uses only the base hash, so objects that this class's Equals treats as equal get a
            // hash from fields the base class chooses.
            return base.GetHashCode();
        }

        public override void InitializeProperties(ILocationDevice locationDevice)
        {
            string methodName = "::InitializeProperties(ILocationDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            if (locationDevice == null)
            {
                InitializeProperties();
                return ;
            }
            // The list is reset on every path except a null device, which reaches the same reset
            // through the parameterless overload.
            Sectors = new List<PointF>();
            ITelvotecDevice telvotecDevice = locationDevice as ITelvotecDevice;
            // A device that is only ITelvotecBase carries a type but no level, volume, state or
            // position of its own here. Level and volume are zeroed and the base class fills the
            // location fields. A device that is neither keeps the current type, level and volume.
            if (telvotecDevice == null)
            {
                ITelvotecBase telvotecBase = locationDevice as ITelvotecBase;
                if (telvotecBase != null)
                {
                    TelvotecType = telvotecBase.TelvotecType;
                    SplAtOneMeter = 0;
                    VolumePercentage = 0;
                }
                base.InitializeProperties(locationDevice);
            }
            else
            {
                TelvotecType = telvotecDevice.TelvotecType;
                SplAtOneMeter = telvotecDevice.SplAtOneMeter;
                VolumePercentage = telvotecDevice.VolumePercentage;
                SetConnectionState(telvotecDevice.ConnectionState);
                // The device heading is the starting course. It is kept in a local so the pan
                // adjustment below can be added before Location is built.
                Double course = telvotecDevice.Heading;
                if (telvotecDevice is TelvotecRxDevice)
                {
                    ITelvotecDevice device = telvotecDevice;
                    MoxaDevice moxaDevice = device.PanTiltController as MoxaDevice;
                    if (moxaDevice != null)
                    {
                        // Makes the map course absolute: heading 90 plus pan 30 gives 120. The sum
                        // is not wrapped, so 350 plus 30 stays 380.
                        course = course + moxaDevice.AbsoluteCoordinates.Pan;
                    }
                }
                Location = new SpatialCoordinatesDataType(telvotecDevice.Latitude,
                                                          telvotecDevice.Longitude,
                                                          course);
                // Must match the ToolTip check in the device comparison, which compares against
                // the same ToString result.
                ToolTip = telvotecDevice.ToString();
            }
        }

        protected override void UpdateDeviceImage()
        {
            string methodName = "::UpdateDeviceImage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);

            // Each if below is independent, and TelvotecType holds one value, so at most one
            // branch replaces the default.
            Image image = defaultImage;

            // Three icons follow the connection state. Any state other than Cannot_Connect or
            // Connected shows the not-connected icon.
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)
            {
                if (ConnectionState == ConnectionStateType.Cannot_Connect)
                {
                    image = Resources._1000RX_CANNOT_CONNECT_40x40x32;
                }
                else if (ConnectionState == ConnectionStateType.Connected)
                {
                    image = Resources._1000RX_CONNECTED_40x40x32;
                }
                else
                {
                    image = Resources._1000RX_NOT_CONNECTED_40x40x32;
                }
            }
            // NXT devices reuse the RX icon set, with the same three-way choice by connection
            // state.
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_NXT)
            {
                if (ConnectionState == ConnectionStateType.Cannot_Connect)
                {
                    image = Resources._1000RX_CANNOT_CONNECT_40x40x32;
                }
                else if (ConnectionState == ConnectionStateType.Connected)
                {
                    image = Resources._1000RX_CONNECTED_40x40x32;
                }
                else
                {
                    image = Resources._1000RX_NOT_CONNECTED_40x40x32;
                }
            }
            // This type and the next four share one circle icon that ignores connection state.
            if (TelvotecType == TelvotecDeviceTypes.Ixvilix_Edge)
            {
                image = Resources._360_top_down_circle_icon_40x40;
            }
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS)
            {
                image = Resources._360_top_down_circle_icon_40x40;
            }
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
            {
                image = Resources._360_top_down_circle_icon_40x40;
            }
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                image = Resources._360_top_down_circle_icon_40x40;
            }
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
            {
                image = Resources._360_top_down_circle_icon_40x40;
            }
            // Axis devices take their camera icons from the Onvif streamer controls' resources,
            // again chosen by connection state.
            if (TelvotecType == TelvotecDeviceTypes.Axis)
            {
                if (ConnectionState == ConnectionStateType.Cannot_Connect)
                {
                    image = VideoStreamerControls.Onvif.Properties.Resources.CAMERA_CANNOT_CONNECT_40x40x32;
                }
                else if (ConnectionState == ConnectionStateType.Connected)
                {
                    image = VideoStreamerControls.Onvif.Properties.Resources.CAMERA_CONNECTED_40x40x32;
                }
                else
                {
                    image = VideoStreamerControls.Onvif.Properties.Resources.CAMERA_NOT_CONNECTED_40x40x32;
                }
            }
            Image = image;
            // The selection circle depends on the image size, so it is recomputed right after
            // Image changes.
            UpdateSelectionProperties();
        }

        protected override void UpdateSelectionProperties()
        {
            string methodName = "::UpdateSelectionProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Integer division happens before the conversion to double. A 40x40 image gives x = y
            // = 16, radius sqrt(512) ≈ 22.63, so SelectionRadius 23 and SelectionDiameter
            // round(45.25) = 45. An odd width of 41 also gives 16.
            double x = Image.Width / 2 - 4;
            double y = Image.Height / 2 - 4;
            double radius = Math.Sqrt(x * x + y * y);
            SelectionRadius = (int)Math.Round(radius);
            SelectionDiameter = (int)Math.Round(2 * radius);
        }

        // ********************************************
        // Protected methods.
        // ********************************************
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);

            // The default icon depends on the UI culture of the calling thread at initialization
            // time, not on the device.
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
            if (cultureInfo.IetfLanguageTag == "ru-RU")
            {
                defaultImage = global::CommonControls.Properties.Resources.Miderix_logo_469x200;
            }
            else
            {
                defaultImage = global::CommonControls.Properties.Resources.TELVOTEC_IMAGE_40x40;
            }
            // These fields are set before the base call, so any base work that reaches the
            // overridden hooks sees this class's defaults.
            TelvotecType = TelvotecDeviceTypes.TELVOTEC_RX;
            SplAtOneMeter = 0;
            VolumePercentage = 0;
            Sectors = new List<PointF>();
            base.InitializeProperties();
        }


        /// <summary>
        /// Two nulls are equal. A single null, or an object that is not
        /// TelvotecDeviceMapProperties, is unequal. The doubles are compared exactly, so tiny
        /// rounding differences count as different.
        /// </summary>
        protected override bool Equals(LocationDeviceMapProperties a, LocationDeviceMapProperties b)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Check for null values and compare.
            if (a == null && b == null)
                return true ;

            // A base-class instance on either side fails the cast, so it compares unequal even
            // when the other side is null.
            TelvotecDeviceMapProperties la = a as TelvotecDeviceMapProperties;
            TelvotecDeviceMapProperties lb = b as TelvotecDeviceMapProperties;

            // Check for null values and compare.
            if (la == null || lb == null)
                return false;

            // Compare the values.
            if (la.TelvotecType != lb.TelvotecType) return false;
            if (la.SplAtOneMeter != lb.SplAtOneMeter) return false;
            if (la.VolumePercentage != lb.VolumePercentage) return false;
            if (la.ConnectionState != lb.ConnectionState) return false;
            // Location is compared with the != operator of SpatialCoordinatesDataType, and ToolTip
            // by string value.
            if (la.Location != lb.Location) return false;
            if (la.ToolTip != lb.ToolTip) return false;
            return true ;
        }

        /// <summary>
        /// Matches map properties against a live ITelvotecDevice. Latitude, longitude and course
        /// are compared field by field because the device holds no SpatialCoordinatesDataType of
        /// its own.
        /// </summary>
        protected override bool Equals(LocationDeviceMapProperties a, ILocationDevice b)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Check for null values and compare.
            if (a == null && b == null)
                return true;

            TelvotecDeviceMapProperties la = a as TelvotecDeviceMapProperties;
            ITelvotecDevice lb = b as ITelvotecDevice;

            // Check for null values and compare.
            if (la == null || lb == null)
                return false;

            // Compare the values.
            if (la.TelvotecType != lb.TelvotecType) return false;
            // Level and volume are copied straight from the device during initialization, so an
            // unchanged device matches them exactly.
            if (la.SplAtOneMeter != lb.SplAtOneMeter) return false;
            if (la.VolumePercentage != lb.VolumePercentage) return false;
            if (la.ConnectionState != lb.ConnectionState) return false;

            // Repeats the course arithmetic of InitializeProperties, so properties built from this
            // device compare equal. A change to one calculation must be made in both.
            Double bHeading = lb.Heading;
            if (lb is TelvotecRxDevice)
            {
                ITelvotecDevice device = lb;
                MoxaDevice moxaDevice = device.PanTiltController as MoxaDevice;
                if (moxaDevice != null)
                {
                    bHeading = bHeading + moxaDevice.AbsoluteCoordinates.Pan;
                }
            }
            // Reads la.Location directly, which assumes the properties were initialized and
            // Location is set.
            if (la.Location.Course != bHeading) return false;

            if (la.Location.Latitude != lb.Latitude) return false;
            if (la.Location.Longitude != lb.Longitude) return false;
            // ToolTip was filled from the device's ToString, so a change in that text counts as a
            // difference.
            if (la.ToolTip != lb.ToString()) return false;

            return true;
        }
        
        // ********************************************
        // Private methods.
        // ********************************************
        private void setSplAtOneMeter(double value)
        {
            string methodName = "::setVolumePercentage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, enteredMethodTracePoint, className + methodName);
            // Only stores the value. No image or selection update is triggered by a level change.
            splAtOneMeter = value;
        }
    }
}
