/*
 * Reads NMEA 0183 sentences from a radar byte stream and keeps the latest radar picture: own-ship
 * data, the last sentence of each supported type, position and heading, and a bounded list of
 * tracked targets. ProcessUnsolicitedResponse cuts one line from the buffer, parses it and
 * dispatches on the sentence type. TLL and TTM sentences go through getTargetIndex, which finds a
 * target slot by number or appends one. State changes are reported through OnPropertyChanged, and
 * a change is not reported when the new value equals the stored one. InitializeProperties must run
 * before messages arrive, because it creates the lists and the sentence fields that the protected
 * setters refuse to replace while they are null. It ends by loading option settings that override
 * its own defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using NmeaLibrary.Protocol;
using NmeaLibrary.Protocol.GPS;
using NmeaLibrary.Protocol.Radar;

namespace NmeaLibrary.Devices
{
    [ComVisible(false)]
    public abstract class NmeaRadarDevice : ControlInterfaceDevice, INmeaRadar
    {
        /// <summary>
        /// Prefix that each method joins with its own method name in the trace messages.
        /// </summary>
        private const string className = "NmeaRadarDevice";
        public const string DEFAULT_DEVICE_DESCRIPTION = "Radar Device";

        // trace event ids of the radar devices
        protected const int MSGTYPE_START = (int)TraceEventType.Start;
        /// <summary>
        /// Each constant holds the numeric value of a TraceEventType. The same values (16 Verbose,
        /// 8 Information, 4 Warning, 2 Error) appear as the literal id argument in the trace calls
        /// below.
        /// </summary>
        protected const int MSGTYPE_ERROR = (int)TraceEventType.Error;
        protected const int MSGTYPE_WARNING = (int)TraceEventType.Warning;
        protected const int MSGTYPE_INFORMATION = (int)TraceEventType.Information;
        protected const int MSGTYPE_VERBOSE = (int)TraceEventType.Verbose;

        // private member data
        private List<IRadarTargetData> radarTargets;
        /// <summary>
        /// Holds the location devices registered through AddDevice. It is created in
        /// InitializeProperties, so it is null before that runs and the property below then yields
        /// null.
        /// </summary>
        private List<ILocationDevice> networkLocationDevices;

        // public properties
        public ReadOnlyCollection<IRadarTargetData> RadarTargets
        {
            // Wraps the live list without copying, so callers see later target updates but cannot
            // add or remove entries. It is null until InitializeProperties runs.
            get { return radarTargets?.AsReadOnly(); }
        }

        private OwnShipDataType ownShipData;
        public OwnShipDataType OwnShipData
        {
            get { return ownShipData; }

            protected set
            {
                // The guard tests the current backing field, not the incoming value.
                // InitializeProperties fills the field directly so that later sets pass; a set
                // made before that is traced as an error and dropped.
                if (ownShipData == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, "NmeaRadarDevice::OwnShipData.set: ownShipData == null");
                    return;
                }

                // Change notification is raised only when Equals reports a difference, so
                // assigning an equal value is silent.
                if (!ownShipData.Equals(value))
                {
                    ownShipData = value;
                    OnPropertyChanged("OwnShipData");
                }
            }
        }

        private OwnShipDataSentence lastOwnShipDataSentence;
        public OwnShipDataSentence LastOwnShipDataSentence
        {
            get { return lastOwnShipDataSentence; }

            protected set
            {
                if (lastOwnShipDataSentence == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, "NmeaRadarDevice::LastOwnShipDataSentence.set: lastOwnShipDataSentence == null");
                    return;
                }

                if (!lastOwnShipDataSentence.Equals(value))
                {
                    lastOwnShipDataSentence = value;
                    OnPropertyChanged("LastOwnShipDataSentence");
                }
            }
        }

        private RadarSystemDataSentence lastRadarSystemDataSentence;
        public RadarSystemDataSentence LastRadarSystemDataSentence
        {
            get { return lastRadarSystemDataSentence; }

            protected set
            {
                if (lastRadarSystemDataSentence == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, "NmeaRadarDevice::LastRadarSystemDataSentence.set: lastRadarSystemDataSentence == null");
                    return;
                }

                if (!lastRadarSystemDataSentence.Equals(value))
                {
                    lastRadarSystemDataSentence = value;
                    OnPropertyChanged("LastRadarSystemDataSentence");
                }
            }
        }

        private TargetLatitudeAndLongitudeSentence lastTargetLatitudeAndLongitudeSentence;
        public TargetLatitudeAndLongitudeSentence LastTargetLatitudeAndLongitudeSentence
        {
            get { return lastTargetLatitudeAndLongitudeSentence; }

            protected set
            {
                if (lastTrackedTargetMessageSentence == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, "NmeaRadarDevice::LastTrackedTargetMessageSentence.set: lastTrackedTargetMessageSentence == null");
                    return;
                }

                if (!lastTargetLatitudeAndLongitudeSentence.Equals(value))
                {
                    lastTargetLatitudeAndLongitudeSentence = value;
                    OnPropertyChanged("LastTargetLatitudeAndLongitudeSentence");
                }
            }
        }

        private TrackedTargetMessageSentence lastTrackedTargetMessageSentence;
        public TrackedTargetMessageSentence LastTrackedTargetMessageSentence
        {
            get { return lastTrackedTargetMessageSentence; }

            protected set
            {
                if (lastTrackedTargetMessageSentence == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, "NmeaRadarDevice::LastTrackedTargetMessageSentence.set: lastTrackedTargetMessageSentence == null");
                    return;
                }

                if (!lastTrackedTargetMessageSentence.Equals(value))
                {
                    lastTrackedTargetMessageSentence = value;
                    OnPropertyChanged("LastTrackedTargetMessageSentence");
                }
            }
        }

        private TargetLabelSentence lastTargetLabelSentence;
        public TargetLabelSentence LastTargetLabelSentence
        {
            get { return lastTargetLabelSentence; }

            protected set
            {
                if (lastTargetLabelSentence == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, "NmeaRadarDevice::LastTargetLabelSentence.set: lastTargetLabelSentence == null");
                    return;
                }

                if (!lastTargetLabelSentence.Equals(value))
                {
                    lastTargetLabelSentence = value;
                    OnPropertyChanged("LastTargetLabelSentence");
                }
            }
        }

        private double latitude;
        public double Latitude
        {
            get { return latitude; }
            set
            {
                // The comparison is exact. A NaN value never equals the stored one, so assigning
                // NaN raises the change notification on every set.
                if (latitude != value)
                {
                    latitude = value;
                    OnPropertyChanged("Latitude");
                }
            }
        }

        private double longitude;
        public double Longitude
        {
            get { return longitude; }
            set
            {
                if (longitude != value)
                {
                    longitude = value;
                    OnPropertyChanged("Longitude");
                }
            }
        }

        private double heading;
        public double Heading
        {
            get { return heading; }
            set
            {
                if (heading != value)
                {
                    heading = value;
                    OnPropertyChanged("Heading");
                }
            }
        }

        private double elevation;
        public double Elevation
        {
            get { return elevation; }
            set
            {
                if (elevation != value)
                {
                    elevation = value;
                    OnPropertyChanged("Elevation");
                }
            }
        }

        public ReadOnlyCollection<ILocationDevice> NetworkLocationDevices
        {
            get { return networkLocationDevices?.AsReadOnly(); }
        }

        // private member data
        private int LIST_CAPACITY = 100;

        // constructors
        public NmeaRadarDevice() 
        {
            string MethodBase = "::NmeaRadarDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
        }

        // public methods
        public void AddDevice(ILocationDevice device)
        {
            string MethodBase = "::AddDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // Adds first, then trims. With LIST_CAPACITY 100, the 100th device pushes the count to
            // 100 and the oldest entry at index 0 is dropped, leaving 99. InitializeProperties
            // must have run first, since the list is created there.
            networkLocationDevices.Add(device);

            if (networkLocationDevices.Count >= LIST_CAPACITY)
            {
                networkLocationDevices.RemoveAt(0);
            }

            OnPropertyChanged("NetworkLocationDevices");
        }

        #region Overrides of Object

        public override String ToString()
        {
            string methodBase = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodBase);

            // Each value gets four decimals, so latitude 51.5 gives "51.5000". Elevation comes
            // before heading in this string.
            return base.ToString() + "," +
                Latitude.ToString("f04") + "," +
                Longitude.ToString("f04") + "," +
                Elevation.ToString("f04") + "," +
                Heading.ToString("f04");
        }
        #endregion

        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            string methodBase = "::ToStringArray";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodBase);

            // Three slots follow the base strings: latitude, longitude and heading, in that order.
            // Elevation is not among them, and these values use the default ToString format rather
            // than the four decimals of ToString above.
            string[] deviceStrings = base.ToStringArray();

            string[] rv = new string[deviceStrings.Length + 3];
            int i = 0;
            while (i < deviceStrings.Length)
            {
                rv[i] = deviceStrings[i];
                i++;
            }

            rv[i++] = Latitude.ToString();
            rv[i++] = Longitude.ToString();
            rv[i++] = Heading.ToString();

            return rv;
        }

        public override void LoadOptionSettings()
        {
            string methodBase = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodBase);

            try
            {
                // Base settings load first. The checks below fill the name and description only
                // where the base left them empty, or, for the description, where it still holds
                // the default set by InitializeProperties.
                base.LoadOptionSettings();

                if (String.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                if (String.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                // These settings and the position values are overwritten on every load. That
                // replaces whatever the device held, including the zero timeout and zero position
                // set in InitializeProperties.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
                Latitude = CommonLibrary.DataManager.Instance.SettingDefaultLatitude;
                Longitude = CommonLibrary.DataManager.Instance.SettingDefaultLongitude;
                Heading = CommonLibrary.DataManager.Instance.SettingDefaultHeading;
                Elevation = CommonLibrary.DataManager.Instance.SettingDefaultElevation;
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed, so settings after the failing step keep
                // their earlier values.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodBase + ": Error loading option settings: " + ex.ToString());
            }
        }

        protected override void InitializeProperties()
        {
            string MethodBase = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // Set ahead of the base initialization, so it is already true while the base runs.
            StatusTimerDisabled = true;
            base.InitializeProperties();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            ResponseTimeoutTimerInterval = 0;
            PowerState = true;

            // LIST_CAPACITY serves as the initial capacity here and as the trim bound in
            // getTargetIndex.
            radarTargets = new List<IRadarTargetData>(LIST_CAPACITY);
            // Backing fields are set directly. The protected setters reject a set while their
            // field is null, so going through them here would trace errors and leave the fields
            // null.
            ownShipData = new OwnShipDataType();
            lastOwnShipDataSentence = new OwnShipDataSentence();
            lastRadarSystemDataSentence = new RadarSystemDataSentence();
            lastTargetLatitudeAndLongitudeSentence = new TargetLatitudeAndLongitudeSentence();
            lastTrackedTargetMessageSentence = new TrackedTargetMessageSentence();
            lastTargetLabelSentence = new TargetLabelSentence();

            Latitude = 0.0;
            Longitude = 0.0;
            Heading = 0.0;
            Elevation = 0.0;

            networkLocationDevices = new List<ILocationDevice>();

            ReadXmlEndElementName = className;

            // Runs last, so the configured defaults replace the description, timeout and position
            // assigned above.
            LoadOptionSettings();
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string MethodBase = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // Only traces and defers to the base. ProcessUnsolicitedResponse calls it for each
            // parsed sentence, before the talker check.
            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string MethodBase = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Returns the number of bytes consumed: the length of the one sentence parsed, so the
        /// caller hands on the bytes after it; a whole line (up to its line feed) that cannot be
        /// parsed is consumed alone; 0 when bytes without a line end cannot be parsed (a sentence
        /// not yet whole). The count is returned even for unsupported talkers or sentence types.
        /// </summary>
        protected override int ProcessUnsolicitedResponse(Byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string MethodBase = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            Nmea0183Protocol nmea0183Protocol = null;

            // Example: startIndex 10, stopIndex 60 and a line feed at index 40 give dataLength 31,
            // covering bytes 10 to 40 inclusive. With no line feed, all 50 bytes go to the parser.
            int dataLength = stopIndex - startIndex;
            // The parser gets one line: it reads the checksum from the end of what it is given.
            int lineEnd = Array.IndexOf(dataBuffer, (byte)'\n', startIndex, dataLength);
            if (lineEnd >= 0)
            {
                dataLength = lineEnd + 1 - startIndex;
            }

            try
            {
                nmea0183Protocol = new Nmea0183Protocol(dataBuffer, startIndex, dataLength);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase + ": " + ex.Message);
                return (lineEnd >= 0) ? dataLength : 0;
            }
            // From here on, the count returned is the parser's own DataLength, not the line length
            // computed above.
            dataLength = nmea0183Protocol.DataLength;

            // Any sentence that parses marks startup complete and is passed to
            // OnDeviceMessageReceived, even when the talker check below then rejects it.
            StartupComplete = true;
            OnDeviceMessageReceived(nmea0183Protocol);

            var i = 0;
            var targetNumber = 0;

            // Only RA and II talkers are applied to state. Sentences from any other talker are
            // consumed and ignored.
            if (nmea0183Protocol.TalkerIdentifier != Nmea0183Protocol.TalkerIdentifierCodesType.RA && nmea0183Protocol.TalkerIdentifier != Nmea0183Protocol.TalkerIdentifierCodesType.II)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + MethodBase + ": TalkerIdentifier not supported: " + nmea0183Protocol.TalkerIdentifier.ToString());
                return dataLength;
            }

            switch (nmea0183Protocol.SentenceIdentifier)
            {
                case "GGA":
                    // A GGA fix updates only latitude and longitude; heading comes from OSD below.
                    var tempGps = new GlobalPositioningSystemFixData(nmea0183Protocol);
                    this.Latitude = tempGps.Latitude;
                    this.Longitude = tempGps.Longitude;
                    break;

                case "OSD":
                    this.LastOwnShipDataSentence = new OwnShipDataSentence(nmea0183Protocol);
                    // OwnShipData is updated in place through UpdateOwnShipDataData, which
                    // bypasses its setter. The change is therefore announced explicitly, and
                    // Heading follows the vessel course.
                    if (!this.OwnShipData.Equals(this.LastOwnShipDataSentence))
                    {
                        this.OwnShipData.UpdateOwnShipDataData(this.LastOwnShipDataSentence);
                        this.Heading = this.OwnShipData.VesselCourse.Value;
                        OnPropertyChanged("OwnShipData");
                    }
                    break;

                case "RSD":
                    // RSD is kept as the last sentence and traced; it does not touch targets or
                    // position.
                    this.LastRadarSystemDataSentence = new RadarSystemDataSentence(nmea0183Protocol);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + MethodBase + ": radarSystemDataSentence");
                    break;

                case "TLL":
                    this.LastTargetLatitudeAndLongitudeSentence = new TargetLatitudeAndLongitudeSentence(nmea0183Protocol);
                    targetNumber = this.LastTargetLatitudeAndLongitudeSentence.TargetNumber;
                    // getTargetIndex returns the slot for this target number, appending a blank
                    // entry if none exists. The slot is replaced by a clone only when it differs,
                    // so an unchanged repeat raises no notification.
                    i = getTargetIndex(targetNumber);
                    if (!this.radarTargets[i].Equals(this.LastTargetLatitudeAndLongitudeSentence))
                    {
                        this.radarTargets[i] = this.LastTargetLatitudeAndLongitudeSentence.Clone();
                        OnPropertyChanged("RadarTargets");
                    }
                    break;

                case "TTM":
                    processTrackedTargetMessageSentence(nmea0183Protocol);
                    break;

                case "TLB":
                    // TLB labels are stored only; they are not merged into RadarTargets.
                    this.LastTargetLabelSentence = new TargetLabelSentence(nmea0183Protocol);
                    break;

                default:
                    // Unknown sentence types are still consumed, and their length is returned
                    // below.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + MethodBase + ": SentenceIdentifier not supported: " + nmea0183Protocol.SentenceIdentifier);
                    break;
            }

            return dataLength;
        }

        // private methods
        private void processTrackedTargetMessageSentence(Nmea0183Protocol nmea0183Protocol)
        {
            // Handles TTM the same way TLL is handled inline: store the sentence, find or create
            // the target slot, and replace the slot with a clone when it differs.
            string MethodBase = "::processTrackedTargetMessageSentence";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            this.LastTrackedTargetMessageSentence = new TrackedTargetMessageSentence(nmea0183Protocol);

            var targetNumber = this.LastTrackedTargetMessageSentence.TargetNumber;
            var i = getTargetIndex(this.LastTrackedTargetMessageSentence.TargetNumber);
            if (!this.radarTargets[i].Equals(this.LastTrackedTargetMessageSentence))
            {
                this.radarTargets[i] = this.LastTrackedTargetMessageSentence.Clone();
                OnPropertyChanged("RadarTargets");
            }
        }

        /// <summary>
        /// Searches linearly by TargetNumber. Example: with targets 3 and 7 at indices 0 and 1,
        /// number 7 returns 1, while number 9 appends a blank RadarTargetDataType and returns 2 for
        /// the caller to overwrite.
        /// </summary>
        private int getTargetIndex(int targetNumber)
        {
            string MethodBase = "::getTargetIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            for (var i = 0; i < radarTargets.Count; i++)
            {
                if (radarTargets[i].TargetNumber == targetNumber)
                    return i;
            }

            // Appends, then trims at LIST_CAPACITY. With 99 targets, the append makes 100 and
            // index 0, the oldest, is removed. Count - 1 = 98 still points at the new entry.
            radarTargets.Add(new RadarTargetDataType());

            if (radarTargets.Count >= LIST_CAPACITY)
            {
                radarTargets.RemoveAt(0);
            }

            return radarTargets.Count - 1;
        }
    }
}
