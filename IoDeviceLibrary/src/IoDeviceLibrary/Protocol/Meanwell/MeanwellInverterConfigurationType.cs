/*
 * Holds the settings of one inverter/charger and moves them between four forms: the raw device
 * frame, XML, a key/value Hashtable and typed properties. A reply byte array is parsed field by
 * field. Three raw bytes come first, then a space-separated text section, with a second pass over
 * a fixed byte range if the first pass fails. GetData writes the same fields back in the same
 * order. When EnableLimits is set, the constructors call checkLimits last; it picks a voltage band
 * from IoType, stores that band in the Minimum/Maximum properties and throws on the first voltage
 * outside it. Equality compares only the device settings, while GetDifferences and the Hashtable
 * and XML forms also carry the limits and EnableLimits.
 */
namespace IoDeviceLibrary.Protocol.Meanwell
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Serialization;
    using CommonLibrary;
    using CommonLibrary.Protocol.JSON;

    /// <summary>
    /// The settings of one inverter/charger. The voltages and the text fields follow the fixed
    /// field order of the device's write frame.
    /// </summary>
    [ComVisible(false)]
    public class MeanwellInverterConfigurationType
    :
        JsonSerializableBase,
        IBatteryChargerConfigurationType
    {
        #region Fields
        /// <summary>
        /// This is used as a prefix in trace messages and as the XML end element name.
        /// </summary>
        public const string className = "MeanwellInverterConfigurationType";
        #endregion

        #region Constructors
        /// <summary>
        /// Sets only the initial values. No limits are computed or checked.
        /// </summary>
        public MeanwellInverterConfigurationType()
        :
            base()
        {
            // The name is built only for the trace call below; nothing else in the method reads
            // it.
            string currentMethodName = "::" + className;

            // Verbose tracing marks every construction, so one object built through a chained
            // constructor produces two entries.
            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Every property gets a value here before any other constructor body runs, so each
            // later constructor only overwrites the fields it knows.
            this.initializeProperties();
        }

        /// <summary>
        /// With the default arguments the 12 V check passes: equalization 14.3 is within 13.6–15.0,
        /// floating 13.3 within 13.0–13.5, alarm 11.3 within 11.1–11.5, shutdown 10.0 within
        /// 10.0–11.0, and transfer 11.0 within 11.0–12.0. Changing ioType to a 24 V or 48 V type
        /// without raising the voltages makes checkLimits throw when enableLimits is true.
        /// </summary>
        public MeanwellInverterConfigurationType(
            UtilityVoltageAndFrequencyType utilityVoltageAndFrequency = UtilityVoltageAndFrequencyType.AC_110_220_60Hz,
            bool standBySavingMode = false,
            MeanwellIoType ioType = MeanwellIoType.TN_xx00_112,
            float equalizationVoltage = 14.3f,
            float floatingVoltage = 13.3f,
            float alarmVoltage = 11.3f,
            float shutdownVoltage = 10.0f,
            float transferVoltage = 11.0f,
            string manufacturer = DEFAULT_MANUFACTURER,
            string serialNumber = DEFAULT_SERIAL_NUMBER,
            string revision = DEFAULT_REVISION,
            string modelName = DEFAULT_MODEL_STRING,
            string energySavingOrUpsMode = "0",
            string manufactureDate = DEFAULT_MANUFACTURE_DATE,
            bool enableLimits = false)
        :
            this()
        {
            // This body runs after the parameterless constructor, so initializeProperties has
            // already zeroed the limits and emptied the strings.
            string currentMethodName = "::" + className;

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Arguments are stored without checks. A null string is kept as given and only fails
            // later, for example when GetData reads its Length.
            this.UtilityVoltageAndFrequency = utilityVoltageAndFrequency;
            this.StandBySavingMode = standBySavingMode;
            // IoType must be set before checkLimits runs, because it alone decides which band of
            // limits is applied.
            this.IoType = ioType;
            this.EqualizationVoltage = equalizationVoltage;
            this.FloatingVoltage = floatingVoltage;
            this.AlarmVoltage = alarmVoltage;
            this.ShutdownVoltage = shutdownVoltage;
            this.TransferVoltage = transferVoltage;
            this.Manufacturer = manufacturer;
            this.SerialNumber = serialNumber;
            this.Revision = revision;
            this.ModelName = modelName;
            this.EnergySavingOrUpsMode = energySavingOrUpsMode;
            this.ManufactureDate = manufactureDate;
            // EnableLimits is assigned after every value, so checkLimits below sees the final
            // voltages and IoType.
            this.EnableLimits = enableLimits;

            // With limits disabled, the Minimum/Maximum properties keep the zeros set by
            // initializeProperties.
            if (!this.EnableLimits)
            {
                // Returning here leaves all ten Minimum/Maximum properties at zero, so
                // GetDifferences against a limited object reports them.
                return;
            }

            // An ArgumentOutOfRangeException from checkLimits leaves this constructor, so the
            // caller gets no object for out-of-range values.
            this.checkLimits();
        }

        /// <summary>
        /// Parses a device reply. A failure in any field is traced rather than thrown, so the
        /// object always comes out built, possibly with partly default fields. Only checkLimits can
        /// throw.
        /// </summary>
        public MeanwellInverterConfigurationType(
            Byte[] data,
            bool enableLimits = false)
        :
            this()
        {
            // Used only to label trace messages from this parser.
            string currentMethodName = "::" + className;

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // i is the read position in data. Each field moves it forward by one byte, and the
            // text section moves it further.
            int i = 0;

            // A bad start byte is only traced. Parsing still goes on from the next byte, so a
            // reply with the wrong first byte can still fill the fields.
            if (data[i] != (Byte)'W' &&  data[i] != (Byte)'#')
            {
                // The offending byte is shown in hex, for example 0x58, and the method carries on.
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className +
                    currentMethodName +
                    ": Invalid start: 0x" +
                    data[i].ToString("X02"));
            }

            // The text after the three raw bytes starts at index 4 whenever the start byte is
            // present.
            i++;

            // A one-byte reply, or a reply whose second byte is CR, carries no settings. Both
            // returns leave the defaults from initializeProperties in place and skip the
            // EnableLimits assignment, so limits stay unset and unchecked.
            if (i >= data.Length)
            {
                return;
            }

            if (data[i] == 0x0D)
            {
                return;
            }

            // The try only guards the enum store and traces the byte if anything throws.
            try
            {
                // A byte-to-enum cast does not throw in C#, so any byte value is stored even if it
                // names no member. The catch is reached only in exceptional cases.
                UtilityVoltageAndFrequency = (UtilityVoltageAndFrequencyType)data[i];
            }
            catch (Exception)
            {
                // Warning level, with the raw byte in two hex digits, so the trace shows exactly
                // what arrived.
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className +
                    currentMethodName +
                    ": Invalid InputVoltageAndFrequency: 0x" + 
                    data[i].ToString("X02"));
            }

            // Moves to the stand-by flag at index 2.
            i++;

            // A reply that ends after the utility byte keeps the default flag, IoType and text
            // fields.
            if (i >= data.Length)
            {
                return;
            }

            // Only 0 and 1 are accepted. Any other byte is traced and leaves StandBySavingMode at
            // its default of false.
            if (data[i] == 0)
            {
                // 0x00 is off and 0x01 is on, the same bytes GetData writes for this flag.
                StandBySavingMode = false;
            }
            else if (data[i] == 1)
            {
                StandBySavingMode = true;
            }
            else
            {
                // The message shows the byte in hex but leaves out the 0x prefix used by the other
                // traces.
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className +
                    currentMethodName +
                    ": Invalid StandBySavingMode: " +
                    data[i].ToString("X02"));
            }

            // Moves to the IoType byte at index 3.
            i++;

            if (i >= data.Length)
            {
                return;
            }

            try
            {
                // Whatever byte arrives is stored. An IoType that matches no branch in checkLimits
                // later gets the widest limits instead of a 12, 24 or 48 band.
                IoType = (MeanwellIoType)data[i];
            }
            catch (Exception)
            {
                // Traced the same way as the utility byte and reached only if the store itself
                // throws.
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className +
                    currentMethodName +
                    ": Invalid IoType: 0x" +
                    data[i].ToString("X02"));
            }

            // From here on the bytes are read as text. For a frame built by GetData, index 4 holds
            // the first digit of the equalization voltage.
            i++;

            // iNumberStart remembers where the text part begins (the fifth byte), so the fallback
            // can reread the same bytes from there.
            string value = string.Empty;
            int iNumberStart = i;

            // Any exception inside this block, whether a short array, an empty field or a
            // non-numeric field, sends control to the fallback. Fields already assigned keep their
            // values until the fallback overwrites them.
            try
            {
                // Collect printable bytes (0x20 and above) up to the first control byte, such as
                // the CR terminator or the 0x01 trailer. If no control byte comes before the end
                // of the array, the IndexOutOfRangeException sends parsing to the fallback below.
                while (data[i] >= (Byte)' ')
                {
                    // Each byte becomes the char with the same code, so values from 0x20 to 0xFF
                    // pass through one to one. The byte index i moves on with each character.
                    value += ((Char)data[i++]).ToString();
                }

                // 13.50 13.00 10.70 10.00 11.60 MEANWELL__ LOC-1234567890 _____ TN-3000-112_ 0       04/02/2010

                string[] values = value.Split(' ');

                // "13.50 " 
                i = 0;
                // Here i stops being a byte index and becomes an index into values. Runs of spaces
                // give empty entries, which getNextValue skips; its out value is the index
                // actually used, and the next ++i steps past it. For "13.50  13.00", values is
                // ["13.50","","13.00"]: the first call returns index 0, then the second starts at
                // 1 and returns index 2.
                EqualizationVoltage = float.Parse(
                    getNextValue(
                        values,
                        i,
                        out i),
                    CultureInfo.InvariantCulture);

                // "13.00 "
                FloatingVoltage = float.Parse(
                    getNextValue(
                        values,
                        ++i,
                        out i),
                    CultureInfo.InvariantCulture);

                // "10.70 "
                AlarmVoltage = float.Parse(
                    getNextValue(
                        values,
                        ++i,
                        out i),
                    CultureInfo.InvariantCulture);

                // "10.00 "
                ShutdownVoltage = float.Parse(
                    getNextValue(
                        values,
                        ++i,
                        out i),
                    CultureInfo.InvariantCulture);

                // "11.60 "
                TransferVoltage = float.Parse(
                    getNextValue(
                        values,
                        ++i,
                        out i),
                    CultureInfo.InvariantCulture);

                // "MEANWELL__ "
                Manufacturer = getNextValue(
                    values,
                    ++i,
                    out i);

                // "LOC-1234567890 "
                SerialNumber = getNextValue(
                    values,
                    ++i,
                    out i);

                // "_____ "
                Revision = getNextValue(
                    values,
                    ++i,
                    out i);

                // "TN-3000-112_ "
                ModelName = getNextValue(
                    values,
                    ++i,
                    out i);

                // "0 "
                EnergySavingOrUpsMode = getNextValue(
                    values,
                    ++i,
                    out i);

                // "04/02/2010"
                ManufactureDate = getNextValue(
                    values,
                    ++i,
                    out i);
            }
            catch (Exception e)
            {
                // Fields assigned before the failure keep their parsed values, and the fallback
                // then overwrites them from the start.
                Debugging.TRACE_EVENT(
                    TraceEventType.Verbose,
                    16,
                    className +
                    currentMethodName +
                    ": Data probably corrupt: " +
                    e.Message);

                // This inner try keeps a second failure from leaving the constructor. The object
                // is still returned with whatever the two passes managed to set.
                try
                {
                    // The failed first pass left text in value. It is cleared so the fallback does
                    // not append to it.
                    value = string.Empty;

                    // The fallback copies bytes from iNumberStart up to index 89, control bytes
                    // included, and splits them again. An array shorter than 90 bytes throws here
                    // and ends up in the inner catch, leaving whichever fields were already set.
                    for (i = iNumberStart; i < 90; ++i)
                    {
                        // Control bytes are not spaces, so Split leaves each one inside the entry
                        // it touches, and such an entry reaches float.Parse or a string property
                        // unchanged.
                        value += ((Char)data[i]).ToString();
                    }

                    // _13.50_13.00_10.70_10.00_11.60MEANWELL_LOC-1234567890_____TN-3000-112_0_0404/02/2010_

                    string[] values = value.Split(' ');

                    // "13.50" 
                    i = 0;
                    // The split and getNextValue steps are the same as in the first pass. A
                    // non-numeric entry throws FormatException into the inner catch, which keeps
                    // the voltages parsed before it.
                    EqualizationVoltage = float.Parse(
                        getNextValue(
                            values,
                            i,
                            out i),
                        CultureInfo.InvariantCulture);

                    // "13.00"
                    FloatingVoltage = float.Parse(
                        getNextValue(
                            values,
                            ++i,
                            out i),
                        CultureInfo.InvariantCulture);

                    // "10.70"
                    AlarmVoltage = float.Parse(
                        getNextValue(
                            values,
                            ++i,
                            out i),
                        CultureInfo.InvariantCulture);

                    // "10.00"
                    ShutdownVoltage = float.Parse(
                        getNextValue(
                            values,
                            ++i,
                            out i),
                        CultureInfo.InvariantCulture);

                    // "11.60"
                    TransferVoltage = float.Parse(
                        getNextValue(
                            values,
                            ++i,
                            out i),
                        CultureInfo.InvariantCulture);

                    // "MEANWELL__"
                    Manufacturer = getNextValue(
                        values,
                        ++i,
                        out i);

                    // "LOC-1234567890"
                    SerialNumber = getNextValue(
                        values,
                        ++i,
                        out i);

                    // "_____"
                    Revision = getNextValue(
                        values,
                        ++i,
                        out i);

                    // "TN-3000-112_"
                    ModelName = getNextValue(
                        values,
                        ++i,
                        out i);

                    // "0"
                    EnergySavingOrUpsMode = getNextValue(
                        values,
                        ++i,
                        out i);

                    // "04/02/2010"
                    ManufactureDate = getNextValue(
                        values,
                        ++i,
                        out i);
                }
                catch (Exception e1)
                {
                    // Verbose level, the same as the first failure. The constructor then goes on
                    // to the limit step without rethrowing.
                    Debugging.TRACE_EVENT(
                        TraceEventType.Verbose,
                        16,
                        className +
                        currentMethodName +
                        ": Can't parse data: " +
                        e1.Message);
                }
            }

            // Limits are applied only after all fields are parsed. checkLimits can throw
            // ArgumentOutOfRangeException out of this constructor even when parsing itself failed
            // quietly.
            this.EnableLimits = enableLimits;
            if (!this.EnableLimits)
            {
                return;
            }

            // After a failed parse the voltages can still be 0. For example, a five-byte reply
            // "W", three setting bytes and CR leaves EqualizationVoltage at 0, which is below 13.6
            // for a 12 band, so this call throws.
            this.checkLimits();
        }

        /// <summary>
        /// Copies the settings and EnableLimits, but not the Minimum/Maximum values; those are
        /// recomputed by checkLimits only when EnableLimits is true. A null source is only traced
        /// and leaves the defaults.
        /// </summary>
        public MeanwellInverterConfigurationType(
            MeanwellInverterConfigurationType meanwellInverterConfiguration)
        :
            this()
        {
            // Labels the copy constructor's trace messages.
            string currentMethodName = "::" + className;

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // With a null source the object keeps the defaults from initializeProperties,
            // including EnableLimits false, and no limits are checked.
            if (meanwellInverterConfiguration == null)
            {
                // Traced as an error, but nothing is thrown, so the caller cannot tell from the
                // result alone that the source was null.
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className +
                    currentMethodName +
                    ": meanwellInverterConfiguration == null");
            }
            else
            {
    	        // Enum, bool and float values are copied by value. Strings are shared by
    	        // reference, which is harmless because .NET strings are immutable.
    	        this.UtilityVoltageAndFrequency = meanwellInverterConfiguration.UtilityVoltageAndFrequency;
    	        this.StandBySavingMode = meanwellInverterConfiguration.StandBySavingMode;
    	        this.IoType = meanwellInverterConfiguration.IoType;
    	        this.EqualizationVoltage = meanwellInverterConfiguration.EqualizationVoltage;
    	        this.FloatingVoltage = meanwellInverterConfiguration.FloatingVoltage;
    	        this.AlarmVoltage = meanwellInverterConfiguration.AlarmVoltage;
    	        this.ShutdownVoltage = meanwellInverterConfiguration.ShutdownVoltage;
    	        this.TransferVoltage = meanwellInverterConfiguration.TransferVoltage;
    	        this.Manufacturer = meanwellInverterConfiguration.Manufacturer;
    	        this.SerialNumber = meanwellInverterConfiguration.SerialNumber;
    	        this.Revision = meanwellInverterConfiguration.Revision;
    	        this.ModelName = meanwellInverterConfiguration.ModelName;
    	        this.EnergySavingOrUpsMode = meanwellInverterConfiguration.EnergySavingOrUpsMode;
    	        this.ManufactureDate = meanwellInverterConfiguration.ManufactureDate;
    	        // EnableLimits comes from the source, so a copy of a limited object validates
    	        // itself against the same band.
    	        this.EnableLimits = meanwellInverterConfiguration.EnableLimits;

                // If the source has nonzero limits from XML or a Hashtable but EnableLimits false,
                // the copy's limits stay zero, and GetDifferences between the two then reports the
                // limit keys.
                if (!this.EnableLimits)
                {
                    return;
                }

                // The limits are recomputed from the copied IoType, and the same voltages that
                // passed in the source pass here too.
                this.checkLimits();
        	}
        }
        #endregion

        #region Properties
		/// <summary>
		/// Among the shown members only the constructors read this flag. Setting it on an existing
		/// object neither fills the limits nor checks them.
		/// </summary>
		[XmlElement(XML_EnableLimits, IsNullable = false)]
		public bool EnableLimits { get; set; }

        /// <summary>
        /// Sent as the byte at frame index 1 and written to XML as that byte's decimal value.
        /// </summary>
        [XmlElement(XML_UtilityVoltageAndFrequency, IsNullable = false)]
        public UtilityVoltageAndFrequencyType UtilityVoltageAndFrequency { get; set; }

        /// <summary>
        /// Sent at frame index 2 as 0 or 1. The parser turns any other byte into a warning.
        /// </summary>
        [XmlElement(XML_StandBySavingMode, IsNullable = false)]
        public bool StandBySavingMode { get; set; }

        /// <summary>
        /// Sent at frame index 3. It picks the limit band in checkLimits and is the only input to
        /// GetHashCode.
        /// </summary>
        [XmlElement(XML_IoType, IsNullable = false)]
        public MeanwellIoType IoType { get; set; }

        /// <summary>
        /// Memory keeps full float precision, but the frame carries one decimal. A setting of
        /// 14.33f goes out as "14.3" and comes back as 14.3f, so the parsed object does not equal
        /// the original.
        /// </summary>
        [XmlElement(XML_EqualizationVoltage, IsNullable = false)]
        public float EqualizationVoltage { get; set; }

        /// <summary>
        /// Set by checkLimits, by ParseXml or by FromHashtable. It is never sent in the frame and
        /// is ignored by equals.
        /// </summary>
        [XmlElement(XML_EqualizationVoltageMinimum, IsNullable = false)]
        public float EqualizationVoltageMinimum { get; set; }

        /// <summary>
        /// The upper bound is inclusive: a voltage equal to it passes checkLimits.
        /// </summary>
        [XmlElement(XML_EqualizationVoltageMaximum, IsNullable = false)]
        public float EqualizationVoltageMaximum { get; set; }

        /// <summary>
        /// The second voltage in the frame, written with the same four-character format as the
        /// others.
        /// </summary>
        [XmlElement(XML_FloatingVoltage, IsNullable = false)]
        public float FloatingVoltage { get; set; }

        [XmlElement(XML_FloatingVoltageMinimum, IsNullable = false)]
        public float FloatingVoltageMinimum { get; set; }

        [XmlElement(XML_FloatingVoltageMaximum, IsNullable = false)]
        public float FloatingVoltageMaximum { get; set; }

        /// <summary>
        /// The third voltage. Its band sits below the floating band in every set of limit
        /// constants.
        /// </summary>
        [XmlElement(XML_AlarmVoltage, IsNullable = false)]
        public float AlarmVoltage { get; set; }

        [XmlElement(XML_AlarmVoltageMinimum, IsNullable = false)]
        public float AlarmVoltageMinimum { get; set; }

        [XmlElement(XML_AlarmVoltageMaximum, IsNullable = false)]
        public float AlarmVoltageMaximum { get; set; }

        /// <summary>
        /// The fourth voltage in the frame and the fourth one checkLimits tests.
        /// </summary>
        [XmlElement(XML_ShutdownVoltage, IsNullable = false)]
        public float ShutdownVoltage { get; set; }

        [XmlElement(XML_ShutdownVoltageMinimum, IsNullable = false)]
        public float ShutdownVoltageMinimum { get; set; }

        [XmlElement(XML_ShutdownVoltageMaximum, IsNullable = false)]
        public float ShutdownVoltageMaximum { get; set; }

        /// <summary>
        /// The last voltage in the frame and the last one checkLimits tests, so it is only reached
        /// when the other four pass.
        /// </summary>
        [XmlElement(XML_TransferVoltage, IsNullable = false)]
        public float TransferVoltage { get; set; }

        [XmlElement(XML_TransferVoltageMinimum, IsNullable = false)]
        public float TransferVoltageMinimum { get; set; }

        [XmlElement(XML_TransferVoltageMaximum, IsNullable = false)]
        public float TransferVoltageMaximum { get; set; }

        /// <summary>
        /// At most 10 characters are sent. Longer text is cut, so a value read back from the device
        /// can be shorter than the one set.
        /// </summary>
        [XmlElement(XML_Manufacturer, IsNullable = false)]
        public string Manufacturer { get; set; }

        /// <summary>
        /// At most 19 characters are sent. A serial number with a space inside is split into two
        /// entries on parsing and shifts every later text field.
        /// </summary>
        [XmlElement(XML_SerialNumber, IsNullable = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// At most 9 characters are sent, followed by at least one space.
        /// </summary>
        [XmlElement(XML_Revision, IsNullable = false)]
        public string Revision { get; set; }

        /// <summary>
        /// At most 13 characters are sent. The derived model property reads this string on every
        /// get.
        /// </summary>
        [XmlElement(XML_ModelName, IsNullable = false)]
        public string ModelName { get; set; }

        /// <summary>
        /// Derives the model from ModelName by turning '-' into '_' to match enum member names,
        /// e.g. "TN-3000-112" becomes TN_3000_112. Trailing padding, unknown text or a null
        /// ModelName makes Enum.Parse throw, and the getter then returns unknown. It uses the same
        /// XML element name as ModelName.
        /// </summary>
        [XmlElement(XML_ModelName, IsNullable = false)]
        public MeanwellModelType MeanwellModel
        {
            get
            {
                // No result is cached, so each read parses again.
                try
                {
                    // This Enum.Parse overload matches names case-sensitively, so text in the
                    // wrong case ends in the unknown result. A purely numeric string parses to
                    // that number even if no member has it.
                    return (MeanwellModelType)Enum.Parse(
                        typeof(MeanwellModelType),
                        this.ModelName.Replace("-", "_"));
                }
                catch (Exception)
                {
                }
                // Logged at error level on every failed read, so code that reads the property in a
                // loop repeats this trace.
                Debugging.TRACE_EVENT(
                    TraceEventType.Error,
                    2,
                    className +
                    "::MeanwellModel.get" +
                    ": unknown ModelName: " + this.ModelName);

                // Also returned for the empty ModelName that initializeProperties sets.
                return MeanwellModelType.unknown;
            }
        }

		/// <summary>
		/// Only its first character goes into the frame. Text such as "10" is sent as "1" and reads
		/// back as "1".
		/// </summary>
		[XmlElement(XML_EnergySavingOrUpsMode, IsNullable = false)]
        public string EnergySavingOrUpsMode { get; set; }

        /// <summary>
        /// EnergySavingMode and UpsMode both read the one string EnergySavingOrUpsMode. Any value
        /// other than "0" or "1", including the empty string from initializeProperties, makes both
        /// read false.
        /// </summary>
        [XmlIgnore]
        public bool EnergySavingMode
        {
            get
            {
                return this.EnergySavingOrUpsMode == "1";
            }
            set
            {
                if (value)
                {
                    // Any longer text in the string, for example from XML, is replaced by exactly
                    // one character.
                    this.EnergySavingOrUpsMode = "1";
                }
                else
                {
                    this.EnergySavingOrUpsMode = "0";
                }
            }
        }

        /// <summary>
        /// UpsMode is the inverse of EnergySavingMode only while the string is "0" or "1". Setting
        /// either property forces the string to one of those two.
        /// </summary>
        [XmlIgnore]
        public bool UpsMode
        {
            get
            {
                // Reads the same string as EnergySavingMode, so the two can both be false but
                // never both true.
                return this.EnergySavingOrUpsMode == "0";
            }
            set
            {
                if (value)
                {
                    this.EnergySavingOrUpsMode = "0";
                }
                else
                {
                    this.EnergySavingOrUpsMode = "1";
                }
            }
        }

        /// <summary>
        /// Sent as exactly 10 characters with no trailing space, directly before the 0x01 0x02
        /// trailer.
        /// </summary>
        [XmlElement(XML_ManufactureDate, IsNullable = false)]
        public string ManufactureDate { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// Builds the write frame in this order: the command byte, then three raw bytes (utility
        /// setting, stand-by flag 0/1, IoType), then five voltages, then fixed-width text fields,
        /// then the bytes 0x01 0x02 and a CR. The field order must match the order the byte-array
        /// constructor parses.
        /// </summary>
        public byte[] GetData(char command = 'W')
        {
            // Labels the trace for frame building.
            string currentMethodName = "::GetData";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // The list grows as fields are appended. With every voltage formatting to four
            // characters the frame is 99 bytes: 4 raw bytes, 25 for voltages, 67 for text fields
            // and 3 for the trailer.
            List<byte> data = new List<byte>();

            // The cast keeps the low 8 bits of the char. The default 'W' is one of the two start
            // bytes the parser accepts.
            data.Add((byte)command);

            // The enum's numeric value is written as one raw byte, which the parser reads back
            // into the enum.
            data.Add((Byte)this.UtilityVoltageAndFrequency);

            // Written as 0 or 1 so that it matches the only two bytes the parser accepts.
            if (this.StandBySavingMode)
            {
                data.Add((Byte)1);
            }
            else
            {
                data.Add((Byte)0);
            }

            // Raw byte for IoType. checkLimits keys its bands on this value after a reply is
            // parsed.
            data.Add((Byte)this.IoType);

            // "00.0" gives at least two integer digits and one decimal, rounded: 14.3f gives
            // "14.3", 9.5f gives "09.5", and 13.35f may give "13.3" or "13.4" depending on float
            // rounding. The decimal separator is always a dot, whatever the current culture, and
            // float.Parse in the constructor reads it the same way.
            float f = this.EqualizationVoltage;
            string s = f.ToString("00.0", CultureInfo.InvariantCulture);
            // One counter is shared by every copy and padding loop below and is reset before each
            // text field.
            int i;

            // "13.50 "
            for (i = 0; i < s.Length; i++)
            {
                // The formatted text holds only digits, a dot and possibly a minus sign, so each
                // char fits one byte unchanged.
                data.Add((Byte)s[i]);
            }
            // A single space ends each voltage. The parser splits on spaces, so a voltage must
            // never contain one.
            data.Add((Byte)' ');

            // The other four voltages use the same format and single-space terminator, in the
            // order the parser expects them.
            f = this.FloatingVoltage;
            s = f.ToString("00.0", CultureInfo.InvariantCulture);

            // "13.00 "
            for (i = 0; i < s.Length; i++)
            {
                data.Add((Byte)s[i]);
            }
            data.Add((Byte)' ');

            f = this.AlarmVoltage;
            s = f.ToString("00.0", CultureInfo.InvariantCulture);

            // "10.70 "
            for (i = 0; i < s.Length; i++)
            {
                data.Add((Byte)s[i]);
            }
            data.Add((Byte)' ');

            // A negative value would format with a leading minus, for example "-01.0", which
            // float.Parse reads back as -1.
            f = this.ShutdownVoltage;
            s = f.ToString("00.0", CultureInfo.InvariantCulture);
        
            // "10.00 "
            for (i = 0; i < s.Length; i++)
            {
                data.Add((Byte)s[i]);
            }
            data.Add((Byte)' ');

            // A value of 100 or more formats to five characters, for example "100.0", which makes
            // the frame one byte longer.
            f = this.TransferVoltage;
            s = f.ToString("00.0", CultureInfo.InvariantCulture);

            // "11.60 "
            for (i = 0; i < s.Length; i++)
            {
                data.Add((Byte)s[i]);
            }
            data.Add((Byte)' ');

            // Each text field is cut to its width and padded with spaces to width plus one.
            // "MEANWELL" has 8 characters, so it becomes 8 characters plus 3 spaces, 11 bytes in
            // all. A null property throws NullReferenceException here.
            int iLengthToCopy = Math.Min(
                10 /* length, 1 is white space as terminator */,
                this.Manufacturer.Length);

            // "MEANWELL__"
            i = 0;
            // Copies at most the width limit. Each char is cast to a byte, so only its low 8 bits
            // are sent.
            while (i < iLengthToCopy)
            {
                // The post-increment advances the counter, so the padding loop below starts where
                // copying stopped.
                data.Add((Byte)this.Manufacturer[i++]);
            }
            // Pads up to 11, so a cut 10-character name still gets one separating space.
            while (i < 11)
            {
                data.Add((Byte)' ');
                i++;
            }

            // Cut to 19, padded to 20. "LOC-1234567890" has 14 characters and gets 6 spaces.
            iLengthToCopy = Math.Min(
                19 /* length, 1 is white space as terminator */,
                this.SerialNumber.Length);

            // "LOC-1234567890 "
            i = 0;
            // Up to 19 characters of the serial number are sent.
            while (i < iLengthToCopy)
            {
                data.Add((Byte)this.SerialNumber[i++]);
            }
            // Pads to 20 bytes, so a full 19-character value is followed by one space.
            while (i < 20)
            {
                data.Add((Byte)' ');
                i++;
            }

            // Cut to 9, padded to 10. "REV:1.09" has 8 characters and gets 2 spaces.
            iLengthToCopy = Math.Min(
                9 /* length, 1 is white space as terminator */ ,
                this.Revision.Length);

            // "_____ "
            i = 0;
            // Up to 9 characters of the revision are sent.
            while (i < iLengthToCopy)
            {
                data.Add((Byte)this.Revision[i++]);
            }
            // Pads to 10 bytes.
            while (i < 10)
            {
                data.Add((Byte)' ');
                i++;
            }

            // Cut to 13, padded to 14. "TN-3000-112" has 11 characters and gets 3 spaces.
            iLengthToCopy = Math.Min(
                13 /* length, 1 is white space as terminator */,
                this.ModelName.Length);

            // "TN-3000-112 "
            i = 0;
            // Up to 13 characters of the model name are sent.
            while (i < iLengthToCopy)
            {
                data.Add((Byte)this.ModelName[i++]);
            }
            // Pads to 14 bytes. For the default model string of 11 characters that gives 3 spaces.
            while (i < 14)
            {
                data.Add((Byte)' ');
                i++;
            }

            // Only the first character of the mode string is sent, followed by one space. An empty
            // string gives two spaces.
            iLengthToCopy = Math.Min(
                1 /* length, 1 is white space as terminator */,
                this.EnergySavingOrUpsMode.Length);

            // "0 "
            i = 0;
            // Sends at most one character, so the default "0" goes out unchanged.
            while (i < iLengthToCopy)
            {
                data.Add((Byte)this.EnergySavingOrUpsMode[i++]);
            }
            // Pads to 2, so "0" becomes "0 " and an empty string becomes two spaces.
            while (i < 2)
            {
                data.Add((Byte)' ');
                i++;
            }

            // Unlike the other text fields, the date has no trailing space: it is cut to 10 and
            // padded to 10. DEFAULT_MANUFACTURE_DATE has 11 characters, so only its first 10 are
            // sent.
            iLengthToCopy = Math.Min(
                10 /* length, 1 is white space as terminator */,
                this.ManufactureDate.Length);

            // "04/02/2010"
            i = 0;
            // The date copy fills the last text field, and no separator follows it.
            while (i < iLengthToCopy)
            {
                data.Add((Byte)this.ManufactureDate[i++]);
            }
            // A date shorter than 10 characters is padded with spaces. The parser later drops
            // those spaces at Split.
            while (i < 10)
            {
                data.Add((Byte)' ');
                i++;
            }

            // These trailer bytes come before the CR. When a reply is parsed, 0x01 is a control
            // byte, so it also stops the text scan.
            data.Add(0x01);                       // 0x01
            // The second trailer byte is also below 0x20.
            data.Add(0x02);                       // 0x02

            // CR ends the frame. The parser treats 0x0D at index 1 as a reply without settings.
            data.Add(0x0D);                       // 0x0D 

            // A fresh array on each call, so callers can change it without touching this object.
            return data.ToArray();
        }

        /// <summary>
        /// Builds a readable line for traces and debugging. It is not a device or XML format.
        /// </summary>
        public override string ToString()
        {
            string currentMethodName = "::ToString";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Floats use the current culture here, unlike GetData. Null strings show as empty in
            // the concatenation, and an enum value with no member name shows as its number.
            return
                "utilityVoltageAndFrequency: " + this.UtilityVoltageAndFrequency.ToString() +
                ", standBySavingMode: " + this.StandBySavingMode.ToString() +
                ", ioType: " + this.IoType.ToString() +

                ",  equalizationVoltage: " + this.EqualizationVoltage.ToString() +
                ", floatingVoltage: " + this.FloatingVoltage.ToString() +
                ", alarmVoltage: " + this.AlarmVoltage.ToString() +
                ", shutdownVoltage: " + this.ShutdownVoltage.ToString() +
                ", TransferVoltage: " + this.TransferVoltage.ToString() +

                ", manufacturer: " + this.Manufacturer +
                ", serialNumber: " + this.SerialNumber +
                ", revision: " + this.Revision +
                ", modelName: " + this.ModelName +
                ", energySavingOrUpsMode: " + this.EnergySavingOrUpsMode +
                ", manufactureDate: " + this.ManufactureDate;
        }
        #region System.Object overrrides
        /// <summary>
        /// Returns false for null or for an object of another type.
        /// </summary>
        public override bool Equals(object obj)
        {
            string currentMethodName = "::Equals";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // A null argument never equals an instance.
            if (obj == null)
            {
                return false;
            }

            // The as cast also accepts subclasses, which are then compared by these fields only.
            MeanwellInverterConfigurationType meanwellInverterConfigurationType =
                obj as MeanwellInverterConfigurationType;
            if (meanwellInverterConfigurationType == null)
            {
                return false;
            }

            // Delegates to the field comparison, so both Equals overloads give the same answer for
            // the same pair.
            return equals(this, meanwellInverterConfigurationType);
        }

        /// <summary>
        /// Returns false for null. Otherwise it uses the same field comparison as Equals(object).
        /// </summary>
        public virtual bool Equals(MeanwellInverterConfigurationType value)
        {
            string currentMethodName = "::Equals";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // The typed overload handles null on its own because equals is only ever given a
            // non-null this.
            if (value == null)
            {
                return false;
            }

            // Same comparison as the object overload, without the type test.
            return equals(this, value);
        }

        /// <summary>
        /// Returns, with values taken from this object, every field that differs from data,
        /// including the limit properties and EnableLimits that equals ignores. A null argument
        /// returns the full table.
        /// </summary>
        public Hashtable GetDifferences(MeanwellInverterConfigurationType data)
        {
            string currentMethodName = "::GetDifferences";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // With nothing to compare against, every value is reported through ToHashtable.
            if (data == null)
            {
                return ToHashtable();
            }

            // A fresh table that holds only the changed keys. It is empty when the two objects
            // match in every field, limits included.
            Hashtable result = new Hashtable();

            // Each key is added at most once, so Hashtable.Add cannot meet a duplicate key here.
            if (AlarmVoltage != data.AlarmVoltage)
            {
                // Keys are the XML names and values are boxed from this object. Two objects that
                // Equals calls equal can still yield keys here when only their limits differ.
                result.Add(XML_AlarmVoltage, AlarmVoltage);
            }

            if (AlarmVoltageMaximum != data.AlarmVoltageMaximum)
            {
                result.Add(XML_AlarmVoltageMaximum, AlarmVoltageMaximum);
            }

            if (AlarmVoltageMinimum != data.AlarmVoltageMinimum)
            {
                result.Add(XML_AlarmVoltageMinimum, AlarmVoltageMinimum);
            }

            if (EnableLimits != data.EnableLimits)
            {
                result.Add(XML_EnableLimits, EnableLimits);
            }

            // String != compares ordinally and handles null on either side.
            if (EnergySavingOrUpsMode != data.EnergySavingOrUpsMode)
            {
                result.Add(XML_EnergySavingOrUpsMode, EnergySavingOrUpsMode);
            }

            if (EqualizationVoltage != data.EqualizationVoltage)
            {
                result.Add(XML_EqualizationVoltage, EqualizationVoltage);
            }

            if (EqualizationVoltageMaximum != data.EqualizationVoltageMaximum)
            {
                result.Add(XML_EqualizationVoltageMaximum, EqualizationVoltageMaximum);
            }

            if (EqualizationVoltageMinimum != data.EqualizationVoltageMinimum)
            {
                result.Add(XML_EqualizationVoltageMinimum, EqualizationVoltageMinimum);
            }

            if (FloatingVoltage != data.FloatingVoltage)
            {
                result.Add(XML_FloatingVoltage, FloatingVoltage);
            }

            if (FloatingVoltageMaximum != data.FloatingVoltageMaximum)
            {
                result.Add(XML_FloatingVoltageMaximum, FloatingVoltageMaximum);
            }

            if (FloatingVoltageMinimum != data.FloatingVoltageMinimum)
            {
                result.Add(XML_FloatingVoltageMinimum, FloatingVoltageMinimum);
            }

            // Enums are compared by numeric value, so two unnamed bytes such as 200 and 200 count
            // as equal.
            if (IoType != data.IoType)
            {
                result.Add(XML_IoType, IoType);
            }

            if (ManufactureDate != data.ManufactureDate)
            {
                result.Add(XML_ManufactureDate, ManufactureDate);
            }

            if (Manufacturer != data.Manufacturer)
            {
                result.Add(XML_Manufacturer, Manufacturer);
            }

            if (ModelName != data.ModelName)
            {
                result.Add(XML_ModelName, ModelName);
            }

            if (SerialNumber != data.SerialNumber)
            {
                result.Add(XML_SerialNumber, SerialNumber);
            }

            if (ShutdownVoltage != data.ShutdownVoltage)
            {
                result.Add(XML_ShutdownVoltage, ShutdownVoltage);
            }

            if (ShutdownVoltageMaximum != data.ShutdownVoltageMaximum)
            {
                result.Add(XML_ShutdownVoltageMaximum, ShutdownVoltageMaximum);
            }

            if (ShutdownVoltageMinimum != data.ShutdownVoltageMinimum)
            {
                result.Add(XML_ShutdownVoltageMinimum, ShutdownVoltageMinimum);
            }

            if (StandBySavingMode != data.StandBySavingMode)
            {
                result.Add(XML_StandBySavingMode, StandBySavingMode);
            }

            if (TransferVoltage != data.TransferVoltage)
            {
                result.Add(XML_TransferVoltage, TransferVoltage);
            }

            if (TransferVoltageMaximum != data.TransferVoltageMaximum)
            {
                result.Add(XML_TransferVoltageMaximum, TransferVoltageMaximum);
            }

            if (TransferVoltageMinimum != data.TransferVoltageMinimum)
            {
                result.Add(XML_TransferVoltageMinimum, TransferVoltageMinimum);
            }

            if (UtilityVoltageAndFrequency != data.UtilityVoltageAndFrequency)
            {
                result.Add(XML_UtilityVoltageAndFrequency, UtilityVoltageAndFrequency);
            }

            // Keys go into the Hashtable in a fixed order, but a Hashtable does not keep insertion
            // order when enumerated.
            return result;
        }
        #endregion System.Object overrrides

        #region System.Xml.Serialization.IXmlSerializable implementation
        /// <summary>
        /// Enums are written as their numeric byte value and read back by ParseXml the same way.
        /// Floats and bools use ToString in the current culture and must be parsed back under the
        /// same culture.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            // Labels the trace for XML output.
            string currentMethodName = "::WriteXml";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // bool.ToString gives "True" or "False", which ParseXml reads with bool.Parse.
            WriteString(
                writer,
                XML_EnableLimits,
                this.EnableLimits.ToString());

            // The byte cast yields a decimal number string, such as "3", and ParseXml reads it
            // with int.Parse.
            WriteString(
                writer,
                XML_UtilityVoltageAndFrequency,
                ((byte)this.UtilityVoltageAndFrequency).ToString());

            WriteString(
                writer,
                XML_StandBySavingMode,
                this.StandBySavingMode.ToString());

            WriteString(
                writer,
                XML_IoType,
                ((byte)this.IoType).ToString());

            // Under a culture with a comma decimal separator, 14.3 is written as "14,3". A reader
            // running under the invariant culture would not read it back as 14.3.
            WriteString(
                writer,
                XML_EqualizationVoltage,
                this.EqualizationVoltage.ToString());

            WriteString(
                writer,
                XML_FloatingVoltage,
                this.FloatingVoltage.ToString());

            WriteString(
                writer,
                XML_AlarmVoltage,
                this.AlarmVoltage.ToString());

            WriteString(
                writer,
                XML_ShutdownVoltage,
                this.ShutdownVoltage.ToString());

            WriteString(
                writer,
                XML_TransferVoltage,
                this.TransferVoltage.ToString());

            // Strings are written as stored. The frame's width limits are not applied to XML.
            WriteString(
                writer,
                XML_Manufacturer,
                this.Manufacturer);

            WriteString(
                writer,
                XML_SerialNumber,
                this.SerialNumber);

            WriteString(
                writer,
                XML_Revision,
                this.Revision);

            WriteString(
                writer,
                XML_ModelName,
                this.ModelName);

            WriteString(
                writer,
                XML_EnergySavingOrUpsMode,
                this.EnergySavingOrUpsMode);

            WriteString(
                writer,
                XML_ManufactureDate,
                this.ManufactureDate);

            // The limits are written after the text fields. ParseXml dispatches by element name,
            // so element order does not matter when reading back.
            WriteString(
                writer,
                XML_EqualizationVoltageMaximum,
                this.EqualizationVoltageMaximum.ToString());

            WriteString(
                writer,
                XML_EqualizationVoltageMinimum,
                this.EqualizationVoltageMinimum.ToString());

            WriteString(
                writer,
                XML_FloatingVoltageMinimum,
                this.FloatingVoltageMinimum.ToString());

            WriteString(
                writer,
                XML_FloatingVoltageMaximum,
                this.FloatingVoltageMaximum.ToString());

            WriteString(
                writer,
                XML_AlarmVoltageMinimum,
                this.AlarmVoltageMinimum.ToString());

            WriteString(
                writer,
                XML_AlarmVoltageMaximum,
                this.AlarmVoltageMaximum.ToString());

            WriteString(
                writer,
                XML_ShutdownVoltageMinimum,
                this.ShutdownVoltageMinimum.ToString());

            WriteString(
                writer,
                XML_ShutdownVoltageMaximum,
                this.ShutdownVoltageMaximum.ToString());

            WriteString(
                writer,
                XML_TransferVoltageMinimum,
                this.TransferVoltageMinimum.ToString());

            WriteString(
                writer,
                XML_TransferVoltageMaximum,
                this.TransferVoltageMaximum.ToString());
        }

        /// <summary>
        /// Uses IoType, one of the fields that equals compares, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Labels the trace for hashing.
            string currentMethodName = "::GetHashCode";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Objects with the same IoType share a hash code even when other fields differ, which
            // affects only lookup speed in hashed collections.
            return IoType.GetHashCode();
        }

        /// <summary>
        /// Handles one element at a time, chosen by reader.Name. Each case sets one property and
        /// returns, and nothing is validated against checkLimits.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string currentMethodName = "::ParseXml";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Holds the element text so the trace line can show exactly what was parsed.
            string s = string.Empty;

            // Each known element sets one property. Unknown elements are only traced, so they do
            // not stop reading.
            switch (reader.Name)
            {
                // Element names are matched exactly and case-sensitively by the switch.
                case XML_EnableLimits:
                    s = GetXmlText(reader);
                    // bool.Parse accepts "True" or "False" in any letter case, matching what
                    // WriteXml writes.
                    EnableLimits = bool.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_UtilityVoltageAndFrequency:
                    s = GetXmlText(reader);
                    // The text is read as an int and then narrowed to a byte without an overflow
                    // check: "300" becomes 44. A non-numeric text throws FormatException.
                    UtilityVoltageAndFrequency = (UtilityVoltageAndFrequencyType)(byte)int.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_StandBySavingMode:
                    s = GetXmlText(reader);
                    // Text other than a bool literal throws FormatException, which leaves this
                    // method and is not caught here.
                    StandBySavingMode = bool.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_IoType:
                    s = GetXmlText(reader);
                    // Narrowed to a byte the same way as the utility setting, so "259" becomes
                    // IoType 3.
                    IoType = (MeanwellIoType)(byte)int.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_EqualizationVoltage:
                    s = GetXmlText(reader);
                    // Parsed in the current culture, which pairs with WriteXml's float.ToString
                    // but not with the invariant format GetData uses.
                    EqualizationVoltage = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_FloatingVoltage:
                    s = GetXmlText(reader);
                    FloatingVoltage = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_AlarmVoltage:
                    s = GetXmlText(reader);
                    AlarmVoltage = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_ShutdownVoltage:
                    s = GetXmlText(reader);
                    ShutdownVoltage = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_TransferVoltage:
                    s = GetXmlText(reader);
                    TransferVoltage = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_Manufacturer:
                    s = GetXmlText(reader);
                    // Stored without the frame's width cut. GetData applies the cut when a frame
                    // is built.
                    Manufacturer = s;
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_SerialNumber:
                    s = GetXmlText(reader);
                    SerialNumber = s;
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_Revision:
                    s = GetXmlText(reader);
                    Revision = s;
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_ModelName:
                    s = GetXmlText(reader);
                    // The derived model property reads this value, so a bad model name in XML
                    // appears there as unknown.
                    ModelName = s;
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_EnergySavingOrUpsMode:
                    s = GetXmlText(reader);
                    // Stored as read. Text other than "0" or "1" makes both EnergySavingMode and
                    // UpsMode read false.
                    EnergySavingOrUpsMode = s;
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_ManufactureDate:
                    s = GetXmlText(reader);
                    ManufactureDate = s;
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_EqualizationVoltageMaximum:
                    s = GetXmlText(reader);
                    // Limits read from XML are stored without checkLimits, so they can disagree
                    // with IoType until a constructor with EnableLimits recomputes them.
                    EqualizationVoltageMaximum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_EqualizationVoltageMinimum:
                    s = GetXmlText(reader);
                    EqualizationVoltageMinimum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_FloatingVoltageMinimum:
                    s = GetXmlText(reader);
                    FloatingVoltageMinimum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_FloatingVoltageMaximum:
                    s = GetXmlText(reader);
                    FloatingVoltageMaximum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_AlarmVoltageMinimum:
                    s = GetXmlText(reader);
                    AlarmVoltageMinimum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_AlarmVoltageMaximum:
                    s = GetXmlText(reader);
                    AlarmVoltageMaximum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_ShutdownVoltageMinimum:
                    s = GetXmlText(reader);
                    ShutdownVoltageMinimum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_ShutdownVoltageMaximum:
                    s = GetXmlText(reader);
                    ShutdownVoltageMaximum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_TransferVoltageMinimum:
                    s = GetXmlText(reader);
                    TransferVoltageMinimum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                case XML_TransferVoltageMaximum:
                    s = GetXmlText(reader);
                    TransferVoltageMaximum = float.Parse(s);
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        s);
                    return;

                // Any element not listed above ends up here.
                default:
                    // Its text is read for the trace, so reading an unknown element does not leave
                    // the reader stuck on it.
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information,
                        16,
                        className +
                        currentMethodName +
                        ": " +
                        reader.Name +
                        ": " +
                        GetXmlText(reader));
                    return;
            }
        }

        /// <summary>
        /// Adds all 25 keys, including the limits. Hashtable.Add throws if the passed table already
        /// holds one of these keys.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            // Labels the trace for table output.
            string currentMethodName = "::ToHashtable";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Keys are the XML names. Values keep their own boxed types: bools, enums, floats and
            // strings.
            hashtable.Add(
                XML_EnableLimits,
                EnableLimits);

            hashtable.Add(
                XML_UtilityVoltageAndFrequency,
                UtilityVoltageAndFrequency);

            hashtable.Add(
                XML_StandBySavingMode,
                StandBySavingMode);

            hashtable.Add(
                XML_IoType,
                IoType);

            // Voltages and limits go in boxed as float.
            hashtable.Add(
                XML_EqualizationVoltage,
                EqualizationVoltage);

            hashtable.Add(
                XML_FloatingVoltage,
                FloatingVoltage);

            hashtable.Add(
                XML_AlarmVoltage,
                AlarmVoltage);

            hashtable.Add(
                XML_ShutdownVoltage,
                ShutdownVoltage);

            hashtable.Add(
                XML_TransferVoltage,
                TransferVoltage);

            // Strings go in as stored, and a Hashtable value may be null.
            hashtable.Add(
                XML_Manufacturer,
                Manufacturer);

            hashtable.Add(
                XML_SerialNumber,
                SerialNumber);

            hashtable.Add(
                XML_Revision,
                Revision);

            hashtable.Add(
                XML_ModelName,
                ModelName);

            hashtable.Add(
                XML_EnergySavingOrUpsMode,
                EnergySavingOrUpsMode);

            hashtable.Add(
                XML_ManufactureDate,
                ManufactureDate);

            // The ten limits come last, in the same order WriteXml uses.
            hashtable.Add(
                XML_EqualizationVoltageMaximum,
                EqualizationVoltageMaximum);

            hashtable.Add(
                XML_EqualizationVoltageMinimum,
                EqualizationVoltageMinimum);

            hashtable.Add(
                XML_FloatingVoltageMinimum,
                FloatingVoltageMinimum);

            hashtable.Add(
                XML_FloatingVoltageMaximum,
                FloatingVoltageMaximum);

            hashtable.Add(
                XML_AlarmVoltageMinimum,
                AlarmVoltageMinimum);

            hashtable.Add(
                XML_AlarmVoltageMaximum,
                AlarmVoltageMaximum);

            hashtable.Add(
                XML_ShutdownVoltageMinimum,
                ShutdownVoltageMinimum);

            hashtable.Add(
                XML_ShutdownVoltageMaximum,
                ShutdownVoltageMaximum);

            hashtable.Add(
                XML_TransferVoltageMinimum,
                TransferVoltageMinimum);

            hashtable.Add(
                XML_TransferVoltageMaximum,
                TransferVoltageMaximum);
        }

        /// <summary>
        /// Voltages must arrive boxed as double, for example from a JSON reader; a boxed float or
        /// int throws InvalidCastException. Bools and strings must arrive as their own types. An
        /// unknown key is traced as an error and otherwise ignored.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            // Labels the trace for table input.
            string currentMethodName = "::FromHashtable";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // A key that is not a string throws InvalidCastException here, before the switch.
            string s = (string)entry.Key;

            switch (s)
            {
                case XML_EnableLimits:
                    // Unboxing needs a boxed bool exactly, so a string "True" throws
                    // InvalidCastException.
                    EnableLimits = (bool)entry.Value;
                    return;

                case XML_UtilityVoltageAndFrequency:
                    // Unboxing to an enum works for a boxed value of that enum or of its
                    // underlying integer type. Any other boxed type throws InvalidCastException.
                    UtilityVoltageAndFrequency = (UtilityVoltageAndFrequencyType)entry.Value;
                    return;

                case XML_StandBySavingMode:
                    StandBySavingMode = (bool)entry.Value;
                    return;

                case XML_IoType:
                    IoType = (MeanwellIoType)entry.Value;
                    return;

                case XML_EqualizationVoltage:
                    // The double is first unboxed and then narrowed to float, so 14.3 becomes the
                    // nearest float, 14.3f.
                    EqualizationVoltage = (float)(double)entry.Value;
                    return;

                case XML_FloatingVoltage:
                    FloatingVoltage = (float)(double)entry.Value;
                    return;

                case XML_AlarmVoltage:
                    AlarmVoltage = (float)(double)entry.Value;
                    return;

                case XML_ShutdownVoltage:
                    ShutdownVoltage = (float)(double)entry.Value;
                    return;

                case XML_TransferVoltage:
                    TransferVoltage = (float)(double)entry.Value;
                    return;

                case XML_Manufacturer:
                    // A null value is stored as null. A non-string value throws
                    // InvalidCastException.
                    Manufacturer = (string)entry.Value;
                    return;

                case XML_SerialNumber:
                    SerialNumber = (string)entry.Value;
                    return;

                case XML_Revision:
                    Revision = (string)entry.Value;
                    return;

                case XML_ModelName:
                    ModelName = (string)entry.Value;
                    return;

                case XML_EnergySavingOrUpsMode:
                    EnergySavingOrUpsMode = (string)entry.Value;
                    return;

                case XML_ManufactureDate:
                    ManufactureDate = (string)entry.Value;
                    return;

                case XML_EqualizationVoltageMaximum:
                    // Limits are stored as given and not checked against IoType.
                    EqualizationVoltageMaximum = (float)(double)entry.Value;
                    return;

                case XML_EqualizationVoltageMinimum:
                    EqualizationVoltageMinimum = (float)(double)entry.Value;
                    return;

                case XML_FloatingVoltageMinimum:
                    FloatingVoltageMinimum = (float)(double)entry.Value;
                    return;

                case XML_FloatingVoltageMaximum:
                    FloatingVoltageMaximum = (float)(double)entry.Value;
                    return;

                case XML_AlarmVoltageMinimum:
                    AlarmVoltageMinimum = (float)(double)entry.Value;
                    return;

                case XML_AlarmVoltageMaximum:
                    AlarmVoltageMaximum = (float)(double)entry.Value;
                    return;

                case XML_ShutdownVoltageMinimum:
                    ShutdownVoltageMinimum = (float)(double)entry.Value;
                    return;

                case XML_ShutdownVoltageMaximum:
                    ShutdownVoltageMaximum = (float)(double)entry.Value;
                    return;

                case XML_TransferVoltageMinimum:
                    TransferVoltageMinimum = (float)(double)entry.Value;
                    return;

                case XML_TransferVoltageMaximum:
                    TransferVoltageMaximum = (float)(double)entry.Value;
                    return;
            }

            // The trace names only the method, not the rejected key.
            Debugging.TRACE_EVENT(
                TraceEventType.Error,
                2,
                className +
                currentMethodName);
        }
        #endregion System.Xml.Serialization.IXmlSerializable implementation

        /// <summary>
        /// Sets the state that every constructor starts from, since all of them chain to the
        /// parameterless one. All voltages and limits start at 0 and all strings start empty.
        /// </summary>
        private void initializeProperties()
        {
            // Labels the initializer's trace.
            string currentMethodName = "::initializeProperties";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // JSON
            this.ReadXmlEndElementName = className;

            // The byte-array and copy constructors start from this value. The settings
            // constructor's default argument replaces it.
            this.UtilityVoltageAndFrequency = UtilityVoltageAndFrequencyType.AC_100_200_50Hz;
            this.StandBySavingMode = false;
            // Starts IoType in the band that checkLimits tests in its first branch.
            this.IoType = MeanwellIoType.TN_xx00_112;

            // A zero voltage fails every lower bound, for example 0 < 13.6, so an object that
            // still holds these zeros fails checkLimits on EqualizationVoltage.
            this.EqualizationVoltage = 0f;
            this.EqualizationVoltageMinimum = 0f;
            this.EqualizationVoltageMaximum = 0f;

            this.FloatingVoltage = 0f;
            this.FloatingVoltageMinimum = 0f;
            this.FloatingVoltageMaximum = 0f;

            this.AlarmVoltage = 0f;
            this.AlarmVoltageMinimum = 0f;
            this.AlarmVoltageMaximum = 0f;

            this.ShutdownVoltage = 0f;
            this.ShutdownVoltageMinimum = 0f;
            this.ShutdownVoltageMaximum = 0f;

            this.TransferVoltage = 0f;
            this.TransferVoltageMinimum = 0f;
            this.TransferVoltageMaximum = 0f;

            // Empty rather than null, so GetData and ToString work on a fresh object. GetData then
            // sends only padding for these fields.
            this.Manufacturer = string.Empty;                                                       // MEANWELL__
            this.SerialNumber = string.Empty;                                                       // LOC-1234567890
            this.Revision = string.Empty;                                                           // _____
            this.ModelName = string.Empty;                                                          // TN-3000-112_ 
            this.EnergySavingOrUpsMode = string.Empty;                                              // 0
            this.ManufactureDate = string.Empty;

            // With the flag false, none of the constructors run checkLimits unless a caller or
            // source sets it.
            this.EnableLimits = false;
        }

        /// <summary>
        /// Returns the first non-empty entry at or after startIndex and reports its index. If only
        /// empty entries remain, it returns the empty string with indexOfValue set to
        /// values.Length, so the following call with ++i throws ArgumentOutOfRangeException. An
        /// empty string handed to float.Parse throws FormatException.
        /// </summary>
        private string getNextValue(
            string[] values,
            int startIndex,
            out int indexOfValue)
        {
            // Labels the trace for the field scanner.
            string currentMethodName = "::getNextValue";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Split never returns null or an empty array, so from the parser this guard only fires
            // on direct misuse.
            if (values == null || values.Length == 0)
            {
                // Both the null case and the empty case raise ArgumentNullException. The message
                // text tells them apart.
                throw new ArgumentNullException("values == null || values.Length <= 0");
            }

            // A start index at or past the end throws ArgumentOutOfRangeException. In the parsers
            // this happens when a reply has fewer fields than expected.
            if (startIndex >= values.Length)
            {
                throw new ArgumentOutOfRangeException("startIndex >= values.Length");
            }

            // The scan starts at the requested index, and indexOfValue reports where it stopped.
            indexOfValue = startIndex;
            // Split on single spaces turns each extra space into an empty entry. For "a   b",
            // values is ["a","","","b"], and a scan from index 1 returns "b" with index 3.
            while (string.IsNullOrEmpty(values[indexOfValue]))
            {
                indexOfValue++;
                if (indexOfValue >= values.Length)
                {
                    return string.Empty;
                }
            }

            // Entries are returned as they are, with no trimming, so any control byte left inside
            // an entry stays in the result.
            return values[indexOfValue];
        }

        /// <summary>
        /// Chooses the limit band by IoType, fills the ten Minimum/Maximum properties, then throws
        /// on the first voltage outside its band. The exception's parameter name is that voltage's
        /// XML name. The bounds are inclusive: 15.0 passes on a 12 V type and 15.01 throws.
        /// </summary>
        private void checkLimits()
        {
            // Labels the trace for limit checking.
            string currentMethodName = "::checkLimits";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // Comparing as bytes gives the same result as comparing the enum values directly.
            if ((byte)this.IoType == (byte)MeanwellIoType.TN_xx00_112 ||
                this.IoType == MeanwellIoType.TN_xx00_212)
            {
                // The x12 constant set. With the default voltages every check passes.
                this.EqualizationVoltageMinimum = TNxx00_x12_MinimumEqualizationVoltage;
                this.EqualizationVoltageMaximum = TNxx00_x12_MaximumEqualizationVoltage;

                this.FloatingVoltageMinimum = TNxx00_x12_MinimumFloatingVoltage;
                this.FloatingVoltageMaximum = TNxx00_x12_MaximumFloatingVoltage;

                this.AlarmVoltageMinimum = TNxx00_x12_MinimumAlarmVoltage;
                this.AlarmVoltageMaximum = TNxx00_x12_MaximumAlarmVoltage;

                this.ShutdownVoltageMinimum = TNxx00_x12_MinimumShutdownVoltage;
                this.ShutdownVoltageMaximum = TNxx00_x12_MaximumShutdownVoltage;

                this.TransferVoltageMinimum = TNxx00_x12_MinimumTransferVoltage;
                this.TransferVoltageMaximum = TNxx00_x12_MaximumTransferVoltage;
            }
            else if (this.IoType == MeanwellIoType.TN_xx00_124 ||
                this.IoType == MeanwellIoType.TN_xx00_224)
            {
                // The x24 set. The equalization and floating bounds are exactly twice the x12
                // ones, for example 13.6 doubled is 27.2.
                this.EqualizationVoltageMinimum = TNxx00_x24_MinimumEqualizationVoltage;
                this.EqualizationVoltageMaximum = TNxx00_x24_MaximumEqualizationVoltage;

                this.FloatingVoltageMinimum = TNxx00_x24_MinimumFloatingVoltage;
                this.FloatingVoltageMaximum = TNxx00_x24_MaximumFloatingVoltage;

                this.AlarmVoltageMinimum = TNxx00_x24_MinimumAlarmVoltage;
                this.AlarmVoltageMaximum = TNxx00_x24_MaximumAlarmVoltage;

                this.ShutdownVoltageMinimum = TNxx00_x24_MinimumShutdownVoltage;
                this.ShutdownVoltageMaximum = TNxx00_x24_MaximumShutdownVoltage;

                this.TransferVoltageMinimum = TNxx00_x24_MinimumTransferVoltage;
                this.TransferVoltageMaximum = TNxx00_x24_MaximumTransferVoltage;
            }
            else if (this.IoType == MeanwellIoType.TN_xx00_148 ||
                this.IoType == MeanwellIoType.TN_xx00_248)
            {
                // The x48 set. The equalization and floating bounds are four times the x12 ones,
                // for example 15.0 gives 60.0.
                this.EqualizationVoltageMinimum = TNxx00_x48_MinimumEqualizationVoltage;
                this.EqualizationVoltageMaximum = TNxx00_x48_MaximumEqualizationVoltage;

                this.FloatingVoltageMinimum = TNxx00_x48_MinimumFloatingVoltage;
                this.FloatingVoltageMaximum = TNxx00_x48_MaximumFloatingVoltage;

                this.AlarmVoltageMinimum = TNxx00_x48_MinimumAlarmVoltage;
                this.AlarmVoltageMaximum = TNxx00_x48_MaximumAlarmVoltage;

                this.ShutdownVoltageMinimum = TNxx00_x48_MinimumShutdownVoltage;
                this.ShutdownVoltageMaximum = TNxx00_x48_MaximumShutdownVoltage;

                this.TransferVoltageMinimum = TNxx00_x48_MinimumTransferVoltage;
                this.TransferVoltageMaximum = TNxx00_x48_MaximumTransferVoltage;
            }
            else
            {
                // Only a warning. Execution continues with the widest band instead of throwing.
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    4,
                    className +
                    currentMethodName +
                    ": Unknown IoType: " +
                    this.IoType.ToString());

                // The minimum of each pair comes from the x12 set and the maximum from the x48
                // set. Equalization then accepts 13.6 to 60.0 and floating accepts 13.0 to 54.0.
                this.EqualizationVoltageMinimum = TNxx00_x12_MinimumEqualizationVoltage;
                this.EqualizationVoltageMaximum = TNxx00_x48_MaximumEqualizationVoltage;

                this.FloatingVoltageMinimum = TNxx00_x12_MinimumFloatingVoltage;
                this.FloatingVoltageMaximum = TNxx00_x48_MaximumFloatingVoltage;

                this.AlarmVoltageMinimum = TNxx00_x12_MinimumAlarmVoltage;
                this.AlarmVoltageMaximum = TNxx00_x48_MaximumAlarmVoltage;

                this.ShutdownVoltageMinimum = TNxx00_x12_MinimumShutdownVoltage;
                this.ShutdownVoltageMaximum = TNxx00_x48_MaximumShutdownVoltage;

                this.TransferVoltageMinimum = TNxx00_x12_MinimumTransferVoltage;
                this.TransferVoltageMaximum = TNxx00_x48_MaximumTransferVoltage;
            }

            // Checked in a fixed order: equalization, floating, alarm, shutdown, transfer. Only
            // the first failure is reported.
            if (this.EqualizationVoltage < this.EqualizationVoltageMinimum ||
                this.EqualizationVoltage > this.EqualizationVoltageMaximum)
            {
                // With an x24 IoType and the constructor's default voltages, 14.3 < 27.2 throws
                // here, and the later checks never run.
                throw new ArgumentOutOfRangeException(XML_EqualizationVoltage);
            }

            if (this.FloatingVoltage < this.FloatingVoltageMinimum ||
                this.FloatingVoltage > this.FloatingVoltageMaximum)
            {
                // Reached only when equalization passed. The band limits were stored before any
                // check, so they stay set after a throw.
                throw new ArgumentOutOfRangeException(XML_FloatingVoltage);
            }

            if (this.AlarmVoltage < this.AlarmVoltageMinimum ||
                this.AlarmVoltage > this.AlarmVoltageMaximum)
            {
                // Checks alarm. For the x12 set it must lie within 11.1 to 11.5.
                throw new ArgumentOutOfRangeException(XML_AlarmVoltage);
            }

            if (this.ShutdownVoltage < this.ShutdownVoltageMinimum ||
                this.ShutdownVoltage > this.ShutdownVoltageMaximum)
            {
                // Checks shutdown. For the x12 set it must lie within 10.0 to 11.0.
                throw new ArgumentOutOfRangeException(XML_ShutdownVoltage);
            }

            if (this.TransferVoltage < this.TransferVoltageMinimum ||
                this.TransferVoltage > this.TransferVoltageMaximum)
            {
                // Checks transfer. For the x12 set its lower bound, 11.0, equals the shutdown
                // maximum, so the two bands touch.
                throw new ArgumentOutOfRangeException(XML_TransferVoltage);
            }
        }

        /// <summary>
        /// Compares only the settings sent to the device. Minimum/Maximum values and EnableLimits
        /// are ignored, so two objects that differ only in limits are equal. Strings are compared
        /// by ordinal equality, and floats by exact value.
        /// </summary>
        private bool equals(MeanwellInverterConfigurationType a, MeanwellInverterConfigurationType b)
        {
            // Labels the trace for the field comparison.
            string currentMethodName = "::equals";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                16,
                className +
                currentMethodName);

            // From the two Equals methods, a is always this and b is non-null, so the null
            // branches only matter for other callers.
            if (a == null && b == null)
            {
                return true;
            }
        
            // Exactly one null side means not equal.
            if (a == null || b == null)
            {
                return false;
            }

            // Settings are compared in frame order. The first mismatch returns false without
            // checking the rest.
            if (a.UtilityVoltageAndFrequency != b.UtilityVoltageAndFrequency)
            {
                return false;
            }

            if (a.StandBySavingMode != b.StandBySavingMode)
            {
                return false;
            }

            if (a.IoType != b.IoType)
            {
                return false;
            }

            // Exact float comparison, so 14.3f and 14.30001f differ even though both go out as
            // "14.3".
            if (a.EqualizationVoltage != b.EqualizationVoltage)
            {
                return false;
            }

            if (a.FloatingVoltage != b.FloatingVoltage)
            {
                return false;
            }

            if (a.AlarmVoltage != b.AlarmVoltage)
            {
                return false;
            }

            if (a.ShutdownVoltage != b.ShutdownVoltage)
            {
                return false;
            }

            if (a.TransferVoltage != b.TransferVoltage)
            {
                return false;
            }

            // Ordinal and case-sensitive. A value padded with spaces does not equal the trimmed
            // one.
            if (a.Manufacturer != b.Manufacturer)
            {
                return false;
            }

            if (a.SerialNumber != b.SerialNumber)
            {
                return false;
            }

            if (a.Revision != b.Revision)
            {
                return false;
            }

            if (a.ModelName != b.ModelName)
            {
                return false;
            }

            if (a.EnergySavingOrUpsMode != b.EnergySavingOrUpsMode)
            {
                return false;
            }

            if (a.ManufactureDate != b.ManufactureDate)
            {
                return false;
            }

            // Reached only when all fourteen device settings match.
            return true;
        }
        #endregion

        #region Constants
        public const string DEFAULT_PORT = "COM6";
         
        /// <summary>
        /// If ModelName holds DEFAULT_MODEL_STRING, the model property's dash-to-underscore step
        /// turns it into this member's name and parses to this value.
        /// </summary>
        public const MeanwellModelType DEFAULT_MODEL = MeanwellModelType.TN_3000_112;
        /// <summary>
        /// Used as the settings constructor's default ModelName. At 11 characters it fits the
        /// 13-character frame field uncut.
        /// </summary>
        public const string DEFAULT_MODEL_STRING = "TN-3000-112";
        /// <summary>
        /// At 8 characters it fits the 10-character field, so it reads back unchanged after the
        /// padding is split away.
        /// </summary>
        public const string DEFAULT_MANUFACTURER = "MEANWELL";
        /// <summary>
        /// At 14 characters it fits the 19-character field and reads back unchanged.
        /// </summary>
        public const string DEFAULT_SERIAL_NUMBER = "LOC-1234567890";
        /// <summary>
        /// At 8 characters it fits the 9-character field and reads back unchanged.
        /// </summary>
        public const string DEFAULT_REVISION = "REV:1.09";
        /// <summary>
        /// This default holds 11 characters, with the last one below 0x20. Only the first 10 go
        /// into the frame, and Equals compares the full string, so a parsed reply may not equal an
        /// object built with this default.
        /// </summary>
        public const string DEFAULT_MANUFACTURE_DATE = "04/02/2010\u0001";

        private const string MODEL_TN_3000_112 = "TN-3000-112";
        private const string MODEL_TN_3000_124 = "TN-3000-124";
        private const string MODEL_TN_3000_148 = "TN-3000-148";
        private const string MODEL_TN_3000_212 = "TN-3000-212";
        private const string MODEL_TN_3000_224 = "TN-3000-224";
        private const string MODEL_TN_3000_248 = "TN-3000-248";
        private const string MODEL_TN_1500_112 = "TN-1500-112";
        private const string MODEL_TN_1500_124 = "TN-1500-124";
        private const string MODEL_TN_1500_148 = "TN-1500-148";
        private const string MODEL_TN_1500_212 = "TN-1500-212";
        private const string MODEL_TN_1500_224 = "TN-1500-224";
        private const string MODEL_TN_1500_248 = "TN-1500-248";

        /// <summary>
        /// These are taken from WCommand when the class is first used.
        /// </summary>
        public static byte[] DEFAULT_TN_1500_112 = WCommand.DEFAULT_TN_1500_112; 

        public static byte[] DEFAULT_TN_3000_112 = WCommand.DEFAULT_TN_3000_112;

        public static byte[] DEFAULT_TN_3000_212 = WCommand.DEFAULT_TN_3000_212;

        /// <summary>
        /// checkLimits uses only the Minimum and Maximum constants. The Recommended and
        /// AbsoluteMinimum values are there for callers.
        /// </summary>
        public const float TNxx00_x12_MinimumEqualizationVoltage = 13.6f;
        /// <summary>
        /// The settings constructor's default equalization and floating voltages equal the x12
        /// recommended values.
        /// </summary>
        public const float TNxx00_x12_RecommendedEqualizationVoltage = 14.3f;
        public const float TNxx00_x12_MaximumEqualizationVoltage = 15.0f;

        public const float TNxx00_x12_MinimumFloatingVoltage = 13.0f;
        public const float TNxx00_x12_RecommendedFloatingVoltage = 13.3f;
        public const float TNxx00_x12_MaximumFloatingVoltage = 13.5f;

        /// <summary>
        /// The absolute minimums lie below the checked minimums. An alarm value of 10.0 is above
        /// 9.5 but still fails checkLimits, because the check uses 11.1.
        /// </summary>
        public const float TNxx00_x12_AbsoluteMinimumAlarmVoltage = 9.5f;
        public const float TNxx00_x12_MinimumAlarmVoltage = 11.1f;
        public const float TNxx00_x12_RecommendedAlarmVoltage = 11.1f;
        public const float TNxx00_x12_MaximumAlarmVoltage = 11.5f;

        /// <summary>
        /// As with the alarm constants, only the Minimum and Maximum pair is enforced. Here that is
        /// 10.0 to 11.0.
        /// </summary>
        public const float TNxx00_x12_AbsoluteMinimumShutdownVoltage = 9.0f;
        public const float TNxx00_x12_MinimumShutdownVoltage = 10.0f;
        public const float TNxx00_x12_RecommendedShutdownVoltage = 10.5f;
        public const float TNxx00_x12_MaximumShutdownVoltage = 11.0f;

        /// <summary>
        /// The minimum and recommended transfer values are equal, so the default of 11.0 sits on
        /// the inclusive lower bound.
        /// </summary>
        public const float TNxx00_x12_MinimumTransferVoltage = 11.0f;
        public const float TNxx00_x12_RecommendedTransferVoltage = 11.0f;
        public const float TNxx00_x12_MaximumTransferVoltage = 12.0f;

        /// <summary>
        /// Same layout as the x12 set: minimum, recommended, maximum and, for alarm and shutdown,
        /// an absolute minimum.
        /// </summary>
        public const float TNxx00_x24_MinimumEqualizationVoltage = 27.2f;
        public const float TNxx00_x24_RecommendedEqualizationVoltage = 28.0f;
        public const float TNxx00_x24_MaximumEqualizationVoltage = 30.0f;

        public const float TNxx00_x24_MinimumFloatingVoltage = 26.0f;
        public const float TNxx00_x24_RecommendedFloatingVoltage = 26.5f;
        public const float TNxx00_x24_MaximumFloatingVoltage = 27.0f;

        public const float TNxx00_x24_AbsoluteMinimumAlarmVoltage = 19.0f;
        public const float TNxx00_x24_MinimumAlarmVoltage = 22.1f;
        public const float TNxx00_x24_RecommendedAlarmVoltage = 22.1f;
        public const float TNxx00_x24_MaximumAlarmVoltage = 23.0f;

        public const float TNxx00_x24_AbsoluteMinimumShutdownVoltage = 18.0f;
        public const float TNxx00_x24_MinimumShutdownVoltage = 20.0f;
        public const float TNxx00_x24_RecommendedShutdownVoltage = 20.0f;
        public const float TNxx00_x24_MaximumShutdownVoltage = 22.0f;

        public const float TNxx00_x24_MinimumTransferVoltage = 22.0f;
        public const float TNxx00_x24_RecommendedTransferVoltage = 22.0f;
        public const float TNxx00_x24_MaximumTransferVoltage = 24.0f;

        /// <summary>
        /// The x48 maximums also act as the upper bounds for an unrecognized IoType.
        /// </summary>
        public const float TNxx00_x48_MinimumEqualizationVoltage = 54.4f;
        public const float TNxx00_x48_RecommendedEqualizationVoltage = 56.0f;
        public const float TNxx00_x48_MaximumEqualizationVoltage = 60.0f;

        public const float TNxx00_x48_MinimumFloatingVoltage = 52.0f;
        public const float TNxx00_x48_RecommendedFloatingVoltage = 53.0f;
        public const float TNxx00_x48_MaximumFloatingVoltage = 54.0f;

        public const float TNxx00_x48_AbsoluteMinimumAlarmVoltage = 38.0f;
        public const float TNxx00_x48_MinimumAlarmVoltage = 44.2f;
        public const float TNxx00_x48_RecommendedAlarmVoltage = 44.2f;
        public const float TNxx00_x48_MaximumAlarmVoltage = 46.0f;

        public const float TNxx00_x48_AbsoluteMinimumShutdownVoltage = 36.0f;
        public const float TNxx00_x48_MinimumShutdownVoltage = 40.0f;
        public const float TNxx00_x48_RecommendedShutdownVoltage = 40.0f;
        public const float TNxx00_x48_MaximumShutdownVoltage = 44.0f;

        public const float TNxx00_x48_MinimumTransferVoltage = 44.0f;
        public const float TNxx00_x48_RecommendedTransferVoltage = 44.0f;
        public const float TNxx00_x48_MaximumTransferVoltage = 48.0f;

        /// <summary>
        /// Each XML name serves as the XML element name, the Hashtable key and, for voltages, the
        /// exception's parameter name. Renaming one changes all three.
        /// </summary>
        private const string XML_EnableLimits = "EnableLimits";

        private const string XML_UtilityVoltageAndFrequency = "UtilityVoltageAndFrequency";

        /// <summary>
        /// This one is public, unlike most XML names, so callers can use it as a key in tables from
        /// GetDifferences or ToHashtable.
        /// </summary>
        public const string XML_StandBySavingMode = "StandBySavingMode";

        private const string XML_IoType = "IoType";

        private const string XML_EqualizationVoltage = "EqualizationVoltage";

        private const string XML_FloatingVoltage = "FloatingVoltage";

        /// <summary>
        /// Public, so a caller can match it against the ParamName of the exception from checkLimits
        /// or use it as a key in a difference table.
        /// </summary>
        public const string XML_AlarmVoltage = "AlarmVoltage";

        /// <summary>
        /// Public for the same uses as the alarm name.
        /// </summary>
        public const string XML_ShutdownVoltage = "ShutdownVoltage";
 
        private const string XML_TransferVoltage = "TransferVoltage";

        // MEANWELL__
        private const string XML_Manufacturer = "Manufacturer";

        // LOC-1234567890
        private const string XML_SerialNumber = "SerialNumber";

        // _____
        private const string XML_Revision = "Revision";

        // TN-3000-112 or TN-3000-212
        private const string XML_ModelName = "ModelName";

        // 0
        public const string XML_EnergySavingOrUpsMode = "EnergySavingOrUpsMode";

        // 04/02/2010
        private const string XML_ManufactureDate = "ManufactureDate";

        /// <summary>
        /// The limit names appear only in XML and Hashtable forms. The device frame does not carry
        /// limits.
        /// </summary>
        private const string XML_EqualizationVoltageMaximum = "EqualizationVoltageMaximum";
        private const string XML_EqualizationVoltageMinimum = "EqualizationVoltageMinimum";

        private const string XML_FloatingVoltageMinimum = "FloatingVoltageMinimum";
        private const string XML_FloatingVoltageMaximum = "FloatingVoltageMaximum";

        private const string XML_AlarmVoltageMinimum = "AlarmVoltageMinimum";
        private const string XML_AlarmVoltageMaximum = "AlarmVoltageMaximum";

        private const string XML_ShutdownVoltageMinimum = "ShutdownVoltageMinimum";
        private const string XML_ShutdownVoltageMaximum = "ShutdownVoltageMaximum";

        private const string XML_TransferVoltageMinimum = "TransferVoltageMinimum";
        private const string XML_TransferVoltageMaximum = "TransferVoltageMaximum";
        #endregion
    }
}
