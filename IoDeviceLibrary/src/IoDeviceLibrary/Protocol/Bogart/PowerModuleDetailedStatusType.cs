using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol;
namespace IoDeviceLibrary.Protocol.Bogart
{
    /// <summary>
    /// This class handles the specification for the status of the Power module.
    /// The class is designed to automatically convert to and from several representations
    /// including: MilStd1553, XML, Arrays, Hashtables
    /// </summary>
    [XmlRoot( "PowerModuleDetailedStatus" )]
    [ComVisible( false )]
    public class PowerModuleDetailedStatusType : global::IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType
    {
        #region Private Members

        private const string className = "PowerModuleDetailedStatusType";

        /// <summary>
        /// Byte count of the ten fields this class adds after the base frame. It must equal 2 bytes
        /// times the number of fields written in ToArray and read in FromArray.
        /// </summary>
        protected const int BOGART_DATA_LENGTH = 20;

        #endregion Private Members

        #region Public Members

        /// <summary>
        /// This is the total number of bytes for the entire Power module detailed status.
        /// </summary>
        public const int DATA_LENGTH = 32;

        #endregion Public Members

        #region Properties

        /// <summary>
        /// The XML element names also serve as Hashtable keys in ToHashtable, FromHashtable and
        /// GetDifferences. Renaming one changes the XML format and the key set together.
        /// </summary>
        const string XML_FilteredVoltage = "FV";
        /// <summary>
        /// Stores the Filtered battery voltage (V)
        /// </summary>
        [XmlElement( XML_FilteredVoltage, IsNullable = false )]
        public double FilteredVoltage { get; set; }

        const string XML_Current = "A";
        /// <summary>
        /// Stores the instantaneous battery current (A)
        /// </summary>
        [XmlElement( XML_Current, IsNullable = false )]
        public double Current { get; set; }

        const string XML_FilteredCurrent = "FA";
        /// <summary>
        /// Stores the filtered battery current (A).  Negative numbers represent charge current.  Positive numbers represent discharge current.
        /// </summary>
        [XmlElement( XML_AmpHoursFromFullBattery, IsNullable = false )]
        public double FilteredCurrent { get; set; }

        const string XML_Power = "W";
        /// <summary>
        /// Stores the instantaneous battery power (W)
        /// </summary>
        [XmlElement( XML_AmpHoursFromFullBattery, IsNullable = false )]
        public double Power { get; set; }

        const string XML_DaysSinceBatteryWasFullyCharged = "DSC";
        /// <summary>
        /// Stores the days since the battery has been fully charged
        /// </summary>
        [XmlElement( XML_AmpHoursFromFullBattery, IsNullable = false )]
        public double DaysSinceBatteryWasFullyCharged { get; set; }

        const string XML_DaysSinceBatteryWasEqualized = "DSE";
        /// <summary>
        /// Stores the Days since the battery has been equalized
        /// </summary>
        [XmlElement( XML_DaysSinceBatteryWasEqualized, IsNullable = false )]
        public double DaysSinceBatteryWasEqualized { get; set; }

        const string XML_AmpHoursFromFullBattery = "AH";
        /// <summary>
        /// Stores the Amp hours from a fully charged battery 
        /// </summary>
        [XmlElement( XML_AmpHoursFromFullBattery, IsNullable = false )]
        public double AmpHoursFromFullBattery { get; set; }

        const string XML_PW = "PW";
        /// <summary>
        /// Constants used during Initial Product Verification (IPV)
        /// </summary>
        [XmlElement( XML_PW, IsNullable = false )]
        public double PW { get; set; }
        const string XML_V2 = "V2";
        /// <summary>
        /// Constants used during Initial Product Verification (IPV)
        /// </summary>
        [XmlElement( XML_V2, IsNullable = false )]
        public double V2 { get; set; }
        const string XML_X = "X";
        /// <summary>
        /// Constants used during Initial Product Verification (IPV)
        /// </summary>
        [XmlElement( XML_X, IsNullable = false )]
        public double X { get; set; }

        #endregion Properties

        #region Constructors

        public PowerModuleDetailedStatusType() : base()
        {
            var methodName = "::PowerModuleDetailedStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );
        }

        /// <summary>
        /// Only base fields are set here; the fields of this class keep the values they had after
        /// base construction.
        /// </summary>
        public PowerModuleDetailedStatusType( OperationalStatusType status, uint state, uint faultDetail, double batteryVoltage, uint batteryPercent )
            : base( status, state, faultDetail, batteryVoltage, batteryPercent )
        {
            var methodName = "::PowerModuleDetailedStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );
        }

        /// <summary>
        /// Values are stored unscaled; scaling and truncation happen only in ToArray.
        /// </summary>
        public PowerModuleDetailedStatusType( OperationalStatusType status, uint state, uint faultDetail, double batteryVoltage, uint batteryPercent,
            double filteredVoltage, double current, double filteredCurrent, double power, double daysSinceBatteryWasFullyCharged,
            double daysSinceBatteryWasEqualized, double ampHoursFromFullBattery, double pw, double v2, double x )
            : base( status, state, faultDetail, batteryVoltage, batteryPercent )
        {
            var methodName = "::PowerModuleDetailedStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            FilteredVoltage = filteredVoltage;
            Current = current;
            FilteredCurrent = filteredCurrent;
            Power = power;
            DaysSinceBatteryWasFullyCharged = daysSinceBatteryWasFullyCharged;
            DaysSinceBatteryWasEqualized = daysSinceBatteryWasEqualized;
            AmpHoursFromFullBattery = ampHoursFromFullBattery;
            PW = pw;
            V2 = v2;
            X = x;
        }

        public PowerModuleDetailedStatusType( IPowerModuleDetailedStatusType details )
            : base( details )
        {
            var methodName = "::PowerModuleDetailedStatusType(PowerModuleDetailedStatusType)";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // Ensure that the types are equivalent
            var type = details as PowerModuleDetailedStatusType;
            // Another implementation of the interface only supplies base fields; the fields below
            // then keep the values they had after construction.
            if( type == null ) return;

            FilteredVoltage = type.FilteredVoltage;
            Current = type.Current;
            FilteredCurrent = type.FilteredCurrent;
            Power = type.Power;
            DaysSinceBatteryWasFullyCharged = type.DaysSinceBatteryWasFullyCharged;
            DaysSinceBatteryWasEqualized = type.DaysSinceBatteryWasEqualized;
            AmpHoursFromFullBattery = type.AmpHoursFromFullBattery;
            PW = type.PW;
            V2 = type.V2;
            X = type.X;
        }
        #endregion Constructors

        //--------------------------------------------------------------------------------------------------
        // Overloaded Methods
        //--------------------------------------------------------------------------------------------------

        #region Overloaded Methods

        #region System.Object Overloaded Methods

        /// <summary>
        /// This method prints the contents of the class into a human-readable representation.
        /// </summary>
        public override string ToString()
        {
            var methodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // The "N" format gives two decimals with group separators; AH, PW, V2 and X use the
            // default format and show full precision.
            return base.ToString()
                + ", FV: " + FilteredVoltage.ToString( "N" ) + ", A: " + Current.ToString( "N" ) + ", FA: " + FilteredCurrent.ToString( "N" )
                + ", W: " + Power.ToString( "N" ) + ", DSC: " + DaysSinceBatteryWasFullyCharged.ToString( "N" ) + ", DSE: " + DaysSinceBatteryWasEqualized.ToString( "N" )
                + ", AH: " + AmpHoursFromFullBattery.ToString() + ", PW: " + PW.ToString() + ", V2: " + V2.ToString() + ", X: " + X.ToString();
        }

        /// <summary>
        /// This method checks if the input object is equivalent by comparing it to it's object type.
        /// </summary>
        /// <param name="obj">The input sample object</param>
        /// <returns>True if this object is equivalent to the input object</returns>
        public override bool Equals( object obj )
        {
            var methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // check if the object is valid
            if( obj == null ) return false;

            // check if the object types are equal
            if( GetType() != obj.GetType() ) return false;

            // convert to Power type
            var objType = obj as PowerModuleDetailedStatusType;
            if( objType == null ) return false;

            return Equals( this, objType );
        }

        /// <summary>
        /// This method cheks if the input sample is equivalent to this sample
        /// </summary>
        /// <param name="value">The input sample</param>
        /// <returns>True if this object is equivalent to the input object</returns>
        public virtual bool Equals( PowerModuleDetailedStatusType value )
        {
            var methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // check if the object is valid
            if( ( object )value == null ) return false;

            // check if the object types are equal
            if( GetType() != value.GetType() ) return false;

            return Equals( this, value );
        }

        /// <summary>
        /// GetHashCode method was added because it is required to avoid warnings.  Make
        /// sure to override the equals operator instead of only the equals method.
        /// </summary>
        /// <returns>a unique integer identifier for this object based on its contents</returns>
        public override int GetHashCode()
        {
            var methodName = "::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // weight it by one to discern when the object contains default empty members
            return base.GetHashCode() + 1;
        }

        #endregion System.Object Overloaded Methods

        #region IXMLSerialization Overloaded Methods

        /// <summary>
        /// This method is responsible for serializing all of the members of the Power Module
        /// Detailed Status Type class into an XML formatted string.
        /// </summary>
        /// <param name="writer">This is the XML writer the class will use to serialize its members out to a string</param>
        public override void WriteXml( XmlWriter writer )
        {
            var methodName = "::WriteXml";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            base.WriteXml( writer );

            // Base elements are written first, then this class's fields in a fixed order. ParseXml
            // matches elements by name, so the order matters only to readers that depend on it.
            WriteString( writer, XML_FilteredVoltage, FilteredVoltage.ToString() );
            WriteString( writer, XML_Current, Current.ToString() );
            WriteString( writer, XML_FilteredCurrent, FilteredCurrent.ToString() );
            WriteString( writer, XML_Power, Power.ToString() );
            WriteString( writer, XML_DaysSinceBatteryWasFullyCharged, DaysSinceBatteryWasFullyCharged.ToString() );
            WriteString( writer, XML_DaysSinceBatteryWasEqualized, DaysSinceBatteryWasEqualized.ToString() );
            WriteString( writer, XML_AmpHoursFromFullBattery, AmpHoursFromFullBattery.ToString() );
            WriteString( writer, XML_PW, PW.ToString() );
            WriteString( writer, XML_V2, V2.ToString() );
            WriteString( writer, XML_X, X.ToString() );
        }

        /// <summary>
        /// Difference is one of the most fundamental methods needed to determine if we can
        /// update a multi-type interface defined in the base PowerModuleDetailedStatusType.
        /// This method computes the difference between the input data set and this class and
        /// returns all of the members that are different.
        /// </summary>
        /// <param name="data">The input data is cast to the PowerModuleDetailedStatusType.
        /// If it is null then this object is returned as the difference.  If it is the same
        /// type, the difference is computed on a member-by-member basis.</param>
        /// <returns>If there are no differences, the hashtable returned can be used for XML update serialization.</returns>
        public override Hashtable GetDifferences( IPowerModuleDetailedStatusType data )
        {
            var methodName = "::GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // With no input, every member, base and derived, is reported as a difference.
            if( data == null ) return ToHashtable();

            // Keys come from the base result and then from this class's XML names. Hashtable.Add
            // throws on a duplicate key, so base keys must never reuse any of these names.
            var hashtable = base.GetDifferences( data );

            var type = data as PowerModuleDetailedStatusType;
            // Input of another detailed-status type can only be compared on base fields, so all of
            // this class's values are reported.
            if( type == null )
            {
                hashtable.Add( XML_FilteredVoltage, FilteredVoltage );
                hashtable.Add( XML_Current, Current );
                hashtable.Add( XML_FilteredCurrent, FilteredCurrent );
                hashtable.Add( XML_Power, Power );
                hashtable.Add( XML_DaysSinceBatteryWasFullyCharged, DaysSinceBatteryWasFullyCharged );
                hashtable.Add( XML_DaysSinceBatteryWasEqualized, DaysSinceBatteryWasEqualized );
                hashtable.Add( XML_AmpHoursFromFullBattery, AmpHoursFromFullBattery );
                hashtable.Add( XML_PW, PW );
                hashtable.Add( XML_V2, V2 );
                hashtable.Add( XML_X, X );
            }
            else
            {
                // Exact double comparison: a NaN value is always reported, and a value decoded
                // from a frame differs from the unrounded original.
                if( FilteredVoltage != type.FilteredVoltage ) { hashtable.Add( XML_FilteredVoltage, FilteredVoltage ); }
                if( Current != type.Current ) { hashtable.Add( XML_Current, Current ); }
                if( FilteredCurrent != type.FilteredCurrent ) { hashtable.Add( XML_FilteredCurrent, FilteredCurrent ); }
                if( Power != type.Power ) { hashtable.Add( XML_Power, Power ); }
                if( DaysSinceBatteryWasFullyCharged != type.DaysSinceBatteryWasFullyCharged ) { hashtable.Add( XML_DaysSinceBatteryWasFullyCharged, DaysSinceBatteryWasFullyCharged ); }
                if( DaysSinceBatteryWasEqualized != type.DaysSinceBatteryWasEqualized ) { hashtable.Add( XML_DaysSinceBatteryWasEqualized, DaysSinceBatteryWasEqualized ); }
                if( AmpHoursFromFullBattery != type.AmpHoursFromFullBattery ) { hashtable.Add( XML_AmpHoursFromFullBattery, AmpHoursFromFullBattery ); }
                if( PW != type.PW ) { hashtable.Add( XML_PW, PW ); }
                if( V2 != type.V2 ) { hashtable.Add( XML_V2, V2 ); }
                if( X != type.X ) { hashtable.Add( XML_X, X ); }
            }
            return hashtable;
        }

        #endregion IXMLSerialization Overloaded Methods

        #region IMilStdSerialization Overloaded Methods

        public override int FromArray( byte[] data, int startIndex )
        {
            var methodName = "::FromArray";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            int index = base.FromArray( data, startIndex );

            // base.FromArray returns a count relative to startIndex, so it is added to startIndex
            // to get an absolute read position; the method returns the bytes consumed the same
            // way, counted from startIndex.
            index += startIndex;
            try
            {
                // Ten signed 16-bit fields follow the base block (10 x 2 = BOGART_DATA_LENGTH),
                // read in the same order ToArray writes them. BitConverter reads in machine byte
                // order, which matches ToArray's low-byte-first layout only on little-endian
                // hosts.
                var value = ( double )BitConverter.ToInt16( data, index );
                FilteredVoltage = value / 10.0;
                index += 2;
                value = ( double )BitConverter.ToInt16( data, index ); // x 100
                Current = value / 100.0;
                index += 2;
                value = ( double )BitConverter.ToInt16( data, index );
                FilteredCurrent = value / 100.0;
                index += 2;
                value = ( double )BitConverter.ToInt16( data, index );
                Power = value / 10.0;
                index += 2;
                value = ( double )BitConverter.ToInt16( data, index );
                DaysSinceBatteryWasFullyCharged = value / 100.0;
                index += 2;
                DaysSinceBatteryWasEqualized = ( double )BitConverter.ToInt16( data, index );
                index += 2;
                value = ( double )BitConverter.ToInt16( data, index );
                AmpHoursFromFullBattery = value / 100.0;
                index += 2;
                PW = ( double )BitConverter.ToInt16( data, index );
                index += 2;
                value = ( double )BitConverter.ToInt16( data, index );
                V2 = value / 10.0;
                index += 2;
                X = ( double )BitConverter.ToInt16( data, index );
                index += 2;
            }
            catch( Exception e )
            {
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Error, TraceLevel.Error, className + methodName + ": " + e.Message );
            }
            return index - startIndex;
        }

        public override byte[] ToArray()
        {
            var methodName = "::ToArray";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            var baseData = base.ToArray();
            // The frame is the base frame followed by BOGART_DATA_LENGTH bytes. The loop below
            // copies the base bytes first so that i ends at the first byte of this class's fields.
            var data = new byte[baseData.Length + BOGART_DATA_LENGTH];

            int i = 0;
            for( ; i < baseData.Length; ++i )
            {
                data[i] = baseData[i];
            }

            // encode tenth volts
            var value = ( short )( FilteredVoltage * 10.0 );
            // Low byte first, then high byte, for every field; FromArray must use the same order.
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // encode hundreds of amperes
            value = ( short )( Current * 100.0 );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );
            value = ( short )( FilteredCurrent * 100.0 );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // encode watts
            value = ( short )( Power * 10.0 );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // ecnode days
            value = ( short )( DaysSinceBatteryWasFullyCharged * 100.0 );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );
            // Days since equalization, PW and X are written unscaled, so any fraction is dropped:
            // 3.9 days is sent as 3.
            value = ( short )( DaysSinceBatteryWasEqualized );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // encode amphours
            value = ( short )( AmpHoursFromFullBattery * 100.0 ); //AmpHoursFromFullBattery has scaling of 100x
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // encode pw W/kg
            value = ( short )( PW );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // encode V2 tenth Volts
            value = ( short )( V2 * 10.0 );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            // encode X
            value = ( short )( X );
            data[i++] = ( byte )( value );
            data[i++] = ( byte )( value >> 8 );

            return data;
        }

        #endregion IMilStdSerialization Overloaded Methods

        #endregion Overloaded Methods

        #region Virtual Methods

        public override global::IoDeviceLibrary.Protocol.IPowerModuleDetailedStatusType Clone()
        {
            var methodName = "::Clone";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // The copy constructor copies base and derived fields, so the clone is independent for
            // all value members.
            return new PowerModuleDetailedStatusType( this );
        }

        #endregion Virtual Methods

        #region Protected Methods

        protected override void InitializeProperties()
        {
            var methodName = "::InitializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            base.InitializeProperties();
            // Length is set to the full frame size, base fields included, after the base has set
            // its own value.
            Length = DATA_LENGTH;

            // Base fields are reset here as well as this class's fields, so this override alone
            // puts every member back to zero.
            FaultDetailRaw = 0;
            Power = 0;
            FilteredVoltage = 0;
            DaysSinceBatteryWasFullyCharged = 0;
            Current = 0;
            BatteryVoltage = 0;
            FilteredCurrent = 0;
            DaysSinceBatteryWasEqualized = 0;
            BatteryPercent = 0;
            AmpHoursFromFullBattery = 0;
            PW = 0;
            V2 = 0;
            X = 0;
        }

        /// <summary>
        /// This pair comparison is also used by both public Equals methods. It compares doubles
        /// exactly, so a copy rebuilt from ToArray/FromArray is usually not equal to its source.
        /// </summary>
        protected override bool Equals( global::IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType a, global::IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType b )
        {
            var methodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // check contents of base class
            if( !base.Equals( a, b ) ) return false;

            // check if the derived types match
            if( !( a is PowerModuleDetailedStatusType ) || !( b is PowerModuleDetailedStatusType ) ) return false;

            var typeA = a as PowerModuleDetailedStatusType;
            var typeB = b as PowerModuleDetailedStatusType;

            // compare members with derived type
            if( typeA.FilteredVoltage != typeB.FilteredVoltage ) return false;
            if( typeA.Current != typeB.Current ) return false;
            if( typeA.FilteredCurrent != typeB.FilteredCurrent ) return false;
            if( typeA.DaysSinceBatteryWasFullyCharged != typeB.DaysSinceBatteryWasFullyCharged ) return false;
            if( typeA.DaysSinceBatteryWasEqualized != typeB.DaysSinceBatteryWasEqualized ) return false;
            if( typeA.AmpHoursFromFullBattery != typeB.AmpHoursFromFullBattery ) return false;
            if( typeA.Power != typeB.Power ) return false;
            if( typeA.PW != typeB.PW ) return false;
            if( typeA.V2 != typeB.V2 ) return false;
            if( typeA.X != typeB.X ) return false;
            return true;
        }

        protected override void ParseXml( XmlReader reader )
        {
            var methodName = "::ParseXml";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // save the current value
            var result = string.Empty;

            switch( reader.Name )
            {
            case XML_FilteredVoltage:
                // parse out the value
                result = GetXmlText( reader );
                // Double.Parse uses the current culture, as does ToString in WriteXml, so XML
                // round-trips only between processes with matching number formats. Text that is
                // not a number throws FormatException to the caller.
                FilteredVoltage = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_Current:
                // parse out the value
                result = GetXmlText( reader );
                Current = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_FilteredCurrent:
                // parse out the value
                result = GetXmlText( reader );
                FilteredCurrent = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_DaysSinceBatteryWasFullyCharged:
                // parse out the value
                result = GetXmlText( reader );
                DaysSinceBatteryWasFullyCharged = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_DaysSinceBatteryWasEqualized:
                // parse out the value
                result = GetXmlText( reader );
                DaysSinceBatteryWasEqualized = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_AmpHoursFromFullBattery:
                // parse out the value
                result = GetXmlText( reader );
                AmpHoursFromFullBattery = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_Power:
                // parse out the value
                result = GetXmlText( reader );
                Power = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_PW:
                // parse out the value
                result = GetXmlText( reader );
                PW = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_V2:
                // parse out the value
                result = GetXmlText( reader );
                V2 = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            case XML_X:
                // parse out the value
                result = GetXmlText( reader );
                X = Double.Parse( result );
                CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Information, TraceLevel.Method, className + methodName + ": " + reader.Name + ": " + result );
                break;
            // Element names this class does not own are passed to the base parser.
            default:
                base.ParseXml( reader );
                break;
            }
        }

        protected override void ToHashtable( Hashtable hashtable )
        {
            var methodName = "::ToHashtable";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            base.ToHashtable( hashtable );
            // Adding to a table that already holds any of these keys throws ArgumentException.
            hashtable.Add( XML_FilteredVoltage, FilteredVoltage );
            hashtable.Add( XML_Current, Current );
            hashtable.Add( XML_FilteredCurrent, FilteredCurrent );
            hashtable.Add( XML_Power, Power );
            hashtable.Add( XML_DaysSinceBatteryWasFullyCharged, DaysSinceBatteryWasFullyCharged );
            hashtable.Add( XML_DaysSinceBatteryWasEqualized, DaysSinceBatteryWasEqualized );
            hashtable.Add( XML_AmpHoursFromFullBattery, AmpHoursFromFullBattery );
            hashtable.Add( XML_PW, PW );
            hashtable.Add( XML_V2, V2 );
            hashtable.Add( XML_X, X );
        }

        protected override void FromHashtable( DictionaryEntry entry )
        {
            var methodName = "::FromHashtable";
            CommonLibrary.Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceLevel.Method, className + methodName );

            // Keys must be strings, otherwise the cast throws. Each value must be a boxed double:
            // a boxed int or float throws InvalidCastException when unboxed.
            var index = ( string )entry.Key;
            switch( index )
            {
            case XML_FilteredVoltage:
                FilteredVoltage = ( double )entry.Value;
                break;
            case XML_Current:
                Current = ( double )entry.Value;
                break;
            case XML_FilteredCurrent:
                FilteredCurrent = ( double )entry.Value;
                break;
            case XML_Power:
                Power = ( double )entry.Value;
                break;
            case XML_DaysSinceBatteryWasFullyCharged:
                DaysSinceBatteryWasFullyCharged = ( double )entry.Value;
                break;
            case XML_DaysSinceBatteryWasEqualized:
                DaysSinceBatteryWasEqualized = ( double )entry.Value;
                break;
            case XML_AmpHoursFromFullBattery:
                AmpHoursFromFullBattery = ( double )entry.Value;
                break;
            case XML_PW:
                PW = ( double )entry.Value;
                break;
            case XML_V2:
                V2 = ( double )entry.Value;
                break;
            case XML_X:
                X = ( double )entry.Value;
                break;
            // Keys this class does not own go to the base.
            default:
                base.FromHashtable( entry );
                break;
            }
        }

        #endregion Protected Methods
    }
}
