/*
 * Holds a batch of device configuration values for event handlers, along with a 16-bit mask whose
 * bits say which of those values are meant to take effect. Each boolean Update property reads or
 * writes one bit of that mask through a named bit position. The matching value property is a
 * separate plain store that the mask does not guard. The mask can also be read or replaced whole
 * as a UInt16. The constructors build an empty mask and then copy in any flags and values given,
 * and ToString reports only the values whose bit is set.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// ComVisible(false) keeps this event-args type hidden from COM clients even when the assembly
    /// is otherwise exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public class UpdateConfigurationEventArgs : EventArgs
    {
        /// <summary>
        /// Prefix joined with each method name to label the verbose trace messages written by the
        /// constructors and ToString.
        /// </summary>
        const string className = "UpdateConfigurationEventArgs";

        #region Fields
        /// <summary>
        /// Backing store for every Update flag; the boolean properties and UpdateFlags all read and
        /// write this one value, so a change made through one is seen by the others.
        /// </summary>
        BitMask16 updateFlags;
        #endregion Fields

        #region Public Properties
        //************************************************
        private enum UpdateFlagsIndexType : int
        {
            /// <summary>
            /// Bit positions within updateFlags, one per configurable value. Positions 13 to 15
            /// have no property here, so they can only be set or read through the raw UpdateFlags
            /// value.
            /// </summary>
            UpdateConfigFlags = 0,
            UpdateAmplifierCount = 1,
            UpdateDriverCount = 2,
            UpdateLatitude = 3,
            UpdateLongitude = 4,
            UpdateControlPort = 5,
            UpdateStreamPort = 6,
            UpdateWebServerPort = 7,
            UpdateDeviceName = 8,
            UpdateSerialNumber = 9,
            UpdateDriverMuteMask = 10,
            UpdateHeading = 11,
            UpdateElevation = 12,
            RESERVED_2000 = 13,
            RESERVED_4000 = 14,
            RESERVED_8000 = 15
        }

        //***********************************************
        public UInt16 UpdateFlags
        {
            // Returns all 16 bits at once, reserved positions included, so the whole mask can be
            // handled as a single number.
            get { return (UInt16)updateFlags; }
            // Replaces the whole mask, so any flag set earlier through a boolean property is
            // overwritten; set this first if both ways are used.
            set { updateFlags = (BitMask16)value; }
        }


        //***********************************************
        public bool UpdateConfigFlags
        {
            // Setting this flag does not change ConfigFlags, and setting ConfigFlags does not set
            // this flag; callers must set both for the value to count as present.
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateConfigFlags]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateConfigFlags] = value; }
        }

        //***********************************************
        public UInt16 ConfigFlags { get; set; }

        //***********************************************
        public bool UpdateAmplifierCount
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateAmplifierCount]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateAmplifierCount] = value; }
        }

        //***********************************************
        public Int32 AmplifierCount { get; set; }


        //***********************************************
        public bool UpdateDriverCount
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateDriverCount]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateDriverCount] = value; }
        }

        //***********************************************
        public Int32 DriverCount { get; set; }


        //***********************************************
        public bool UpdateLatitude
        {
            // Latitude and Longitude are plain Int32 values; nothing in this class scales or
            // range-checks them.
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateLatitude]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateLatitude] = value; }
        }

        //***********************************************
        public Int32 Latitude { get; set; }


        //***********************************************
        public bool UpdateLongitude
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateLongitude]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateLongitude] = value; }
        }

        //***********************************************
        public Int32 Longitude { get; set; }

        //***********************************************
        public bool UpdateHeading
        {
            // Heading and Elevation use bit positions 11 and 12, after the name, serial number and
            // mute-mask bits, even though their properties sit next to the other position values.
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateHeading]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateHeading] = value; }
        }

        //***********************************************
        public Int32 Heading { get; set; }

        //***********************************************
        public bool UpdateElevation
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateElevation]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateElevation] = value; }
        }

        //***********************************************
        public Int32 Elevation { get; set; }

        //***********************************************
        public bool UpdateDeviceName
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateDeviceName]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateDeviceName] = value; }
        }

        //***********************************************
        public string DeviceName { get; set; }

        //***********************************************
        public bool UpdateSerialNumber
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateSerialNumber]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateSerialNumber] = value; }
        }

        //***********************************************
        public string SerialNumber { get; set; }

        //***********************************************
        public bool UpdateControlPort
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateControlPort]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateControlPort] = value; }
        }

        //***********************************************
        public Int32 ControlPort { get; set; }


        //***********************************************
        public bool UpdateStreamPort
        {
            // The stream port flag is bit 6 and the web server port flag is bit 7; each flag
            // governs only its own value, whatever order the properties are declared in.
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateStreamPort]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateStreamPort] = value; }
        }

        //***********************************************
        public Int32 WebServerPort { get; set; }


        //***********************************************
        public bool UpdateWebServerPort
        {
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateWebServerPort]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateWebServerPort] = value; }
        }

        //***********************************************
        public Int32 StreamPort { get; set; }


        //***********************************************
        public bool UpdateDriverMuteMask
        {
            // The mute mask is a 32-bit value, while its flag is a single bit of the 16-bit
            // updateFlags.
            get { return updateFlags[(int)UpdateFlagsIndexType.UpdateDriverMuteMask]; }
            set { updateFlags[(int)UpdateFlagsIndexType.UpdateDriverMuteMask] = value; }
        }

        //***********************************************
        public UInt32 DriverMuteMask { get; set; }
        #endregion Public Properties

        #region Constructor

        //***********************************************
        /// <summary>
        /// Default Constructor
        /// </summary>
        public UpdateConfigurationEventArgs()
        {
            string mathodName = "::UpdateConfigurationEventArgs";
            // Verbose trace marking construction, labelled with the class and constructor name.
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + mathodName);

            // The mask starts empty, so every Update property reads false until it is set; the
            // other constructor runs this first through this(), so its flag assignments land on
            // this fresh mask.
            updateFlags = new BitMask16();
        }

        //***********************************************
        /// <summary>
        /// Constructor with optional values
        /// </summary>
        public UpdateConfigurationEventArgs(
            bool updateConfigFlags = false,
            UInt16 configFlags = 0,
            bool updateAmplifierCount = false,
            Int32 amplifierCount = 0,
            bool updateDriverCount = false,
            Int32 driverCount = 0,
            bool updateLatitude = false,
            Int32 latitude = 0,
            bool updateLongitude = false,
            Int32 longitude = 0,
            bool updateControlPort = false,
            Int32 controlPort = 0,
            bool updateStreamPort = false,
            Int32 streamPort = 0,
            bool updateWebServerPort = false,
            Int32 webServerPort = 0,
            bool updateDeviceName = false,
            string deviceName = "",
            bool updateSerialNumber = false,
            string serialNumber = "",
            bool updateDriverMuteMask = false,
            UInt32 driverMuteMask = 0,
            bool updateHeading = false,
            Int32 heading = 0,
            bool updateElevation = false,
            Int32 elevation = 0):this()
        {
            // A call with no arguments selects the parameterless constructor, because C# prefers
            // an overload that needs no omitted optional parameters; this one runs only when at
            // least one argument is given.
            string mathodName = "::UpdateConfigurationEventArgs";
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + mathodName);
            // Each flag and its value are copied as a pair, and a value passed without its flag is
            // stored but ignored by ToString. Example: new
            // UpdateConfigurationEventArgs(updateLatitude: true, latitude: 5) sets only the
            // latitude bit, and ToString then adds ", Latitude: 5" after the UpdateFlags number.
            this.UpdateConfigFlags = updateConfigFlags;
            this.ConfigFlags = configFlags;
            this.UpdateAmplifierCount = updateAmplifierCount;
            this.AmplifierCount = amplifierCount;
            this.UpdateDriverCount = updateDriverCount;
            this.DriverCount = driverCount;
            this.UpdateLatitude = updateLatitude;
            this.Latitude = latitude;
            this.UpdateLongitude = updateLongitude;
            this.Longitude = longitude;
            // Parameter order, bit order and assignment order all differ here, so callers should
            // use named arguments to keep each flag with its value; the assignment order itself
            // does not matter, because each line writes a separate bit or property.
            this.UpdateHeading = updateHeading;
            this.Heading = heading;
            this.UpdateElevation = updateElevation;
            this.Elevation = elevation;  
            this.UpdateControlPort = updateControlPort;
            this.ControlPort = controlPort;
            this.UpdateStreamPort = updateStreamPort;
            this.StreamPort = streamPort;
            this.UpdateWebServerPort = updateWebServerPort;
            this.WebServerPort = webServerPort;  
            this.UpdateDeviceName = updateDeviceName;
            this.DeviceName = deviceName;
            this.UpdateSerialNumber = updateSerialNumber;
            this.SerialNumber = serialNumber;
            this.UpdateDriverMuteMask = updateDriverMuteMask;
            this.DriverMuteMask = driverMuteMask;
        }
        #endregion Constructor

        #region Overrides & Operators

        //***********************************************
        public override string ToString()
        {
            string methodName = "::ToString";
            // Verbose trace on every call, so logging these args at high volume also produces one
            // trace entry per call.
            Debugging.TRACE_EVENT
                (System.Diagnostics.TraceEventType.Verbose,
                16,
                 className + methodName);

            // The raw mask is printed as a decimal number, so reserved bits show up in it even
            // though no field text follows for them.
            string strRet = "UpdateFlags: " + UpdateFlags.ToString();

            // Fields are appended in a fixed order that is not bit order, each prefixed with ", "
            // so the text reads as one comma-separated list after the UpdateFlags entry.
            if (UpdateConfigFlags)
                strRet += ", ConfigFlags: " + ConfigFlags.ToString();

            if (UpdateAmplifierCount)
                strRet += ", AmplifierCount: " + AmplifierCount.ToString();

            if (UpdateDriverCount)
                strRet += ", DriverCount: " + DriverCount.ToString();

            if (UpdateLatitude)
                strRet += ", Latitude: " + Latitude.ToString();

            if (UpdateLongitude)
                strRet += ", Longitude: " + Longitude.ToString();

            if (UpdateControlPort)
                strRet += ", ControlPort: " + ControlPort.ToString();

            if (UpdateStreamPort)
                strRet += ", StreamPort: " + StreamPort.ToString();

            if (UpdateWebServerPort)
                strRet += ", WebServerPort: " + WebServerPort.ToString();

            // DeviceName is concatenated directly; a null name adds nothing after the label.
            if (UpdateDeviceName)
                strRet += ", DeviceName: " + DeviceName;

            if (UpdateSerialNumber)
                strRet += ", SerialNumber: " + SerialNumber.ToString();

            // The mute mask is printed as eight uppercase hex digits with a 0x prefix; for
            // example, a mask of 255 gives "0x000000FF".
            if (UpdateDriverMuteMask)
                strRet += ", DriverMuteMask: 0x" + DriverMuteMask.ToString("X08");

            // Heading and elevation come last in the text, after the mute mask, matching the order
            // in which their parameters appear in the constructor.
            if (UpdateHeading)
                strRet += ", Heading: " + Heading.ToString();

            if (UpdateElevation)
                strRet += ", Elevation: " + Elevation.ToString();

            // When no flag is set, only the UpdateFlags part is returned.
            return strRet;
        }
        #endregion Overrides & Operators
    }
}
