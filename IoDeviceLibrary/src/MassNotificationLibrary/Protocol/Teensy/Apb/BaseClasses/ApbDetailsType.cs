using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Teensy.Apb;

namespace MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses {
    #region ApbDetailsType class  

    // ApbDetailsType Class

    /// <summary>     
    /// Class designed to capture all of the unique fields in an amplifier details message
    /// </summary>
    [XmlRoot(XML_AmpDetails)]
    [ComVisible(false)]
    public class ApbDetailsType : GenericAmplifierDetailsType
	{
		#region Class name
        /// <summary>
        /// This constant identifies all objects of this class type
        /// </summary>
		private const string className = "ApbDetailsType";
		#endregion

		#region Xml strings for properties
        /// <summary>
        /// These names are used both as XML element names and as hashtable keys, so changing one
        /// breaks both formats.
        /// </summary>
        private const string XML_AmpDetails     = "AmpDetails";
        private const string XML_AmpNumber      = "AmpNumber";
        private const string XML_Status         = "Status";
        private const string XML_Signature      = "Signature";
        private const string XML_FwVersion      = "FwVersion";
        private const string XML_FaultDetail    = "FaultDetail";
        private const string XML_Attenuation    = "Attenuation";
        private const string XML_MuteOn         = "MuteOn";
		private const string XML_Hall1			= "Hall1";
		private const string XML_Hall2			= "Hall2";
		private const string XML_InputMode		= "InputMode";
		private const string XML_SdCard			= "SdCard";
		private const string XML_MixerGains		= "MixerGains";		
        private const string XML_ClipCounter    = "ClipCounter";
        private const string XML_AmpPowerOn     = "AmpPowerOn";
		#endregion

        

        /// <summary>
        /// The current power state of the amp
        /// </summary>
        [XmlElement(XML_AmpPowerOn, IsNullable = false)]
        public bool AmpPowerOn { get; set; }

		/// <summary>
		/// Hall effect 1 value
		/// </summary>
		[XmlElement(XML_Hall1, IsNullable = false)]
		public double Hall1 { get; set; }

		/// <summary>
		/// Hall effect 2 value
		/// </summary>
		[XmlElement(XML_Hall2, IsNullable = false)]
		public double Hall2 { get; set; }

		/// <summary>
		/// Input mode value
		/// </summary>
		[XmlElement(XML_InputMode, IsNullable = false)]
		public ApbInputModeType InputMode { get; set; }

		/// <summary>
		/// Current SD card value
		/// </summary>
        [XmlElement(XML_SdCard, IsNullable = false)]
        public bool SdCard { get; set; }

		/// <summary>
		/// Mixer gains
		/// </summary>
        [XmlElement(XML_MixerGains, IsNullable = false)]
		public ApbMixerGainsType MixerGains { get; set; }

        /// <summary>
        /// The current clip counter 
        /// </summary>
        [XmlElement(XML_ClipCounter, IsNullable = false)]
        public uint ClipCounter { get; set; }

		#region Constructors
		/// <summary> 
        /// Generic constructor
		/// </summary>
		public ApbDetailsType() {

			// Diagnostic
			string routineName  = "::ApbDetailsType()";
			// Sets every field to a known default before the object is used.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

			// Initialize the data fields
			initializeProperties();
		}

        /// <summary>
        /// Constructor that takes all parameters separately
        /// </summary>
        public ApbDetailsType(
            byte amplifierNumber,
            OperationalStatusType status,
            byte fwVerMajor,
            byte fwVerMinor,
            byte fwVerRevision,
            byte fwVerBuild,
            ushort fwFlags,
            sbyte attenuation,
            byte muteState,
            double hall1,
            double hall2,
            byte inputMode,
            byte sdCard,
            ApbMixerGainsType mixerGains,
            uint clipCounter, byte ampPowerOn) { 

            // Diagnostic
            string routineName  = "::ApbDetailsType"  ;
            // Initializes defaults first so any field not set below keeps a defined value.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

            initializeProperties();

            AmplifierNumber = amplifierNumber;
            Status          = status;
            FwVerMajor      = fwVerMajor;
            FwVerMinor      = fwVerMinor;
            FwVerRevision   = fwVerRevision;
            FwVerBuild      = fwVerBuild;

            FwVersion       = FwVerMajor.ToString() + "." +
                              FwVerMinor.ToString() + "." +
                              FwVerRevision.ToString() + "." +
                              FwVerBuild.ToString();

            // The 16-bit flags are widened into the fault enum without validation.
            FaultDetail     = (AmplifierFaultFlagsValueType)fwFlags;
            Attenuation     = attenuation;
            Hall1           = hall1;
            Hall2           = hall2;
            // Any byte value is accepted even if it names no ApbInputModeType member.
            InputMode       = (ApbInputModeType)inputMode;
            MuteState       = muteState;
            // Any non-zero byte becomes true.
            SdCard          = Convert.ToBoolean( sdCard );
            MixerGains      = mixerGains;
            ClipCounter     = clipCounter;
            AmpPowerOn      = Convert.ToBoolean(ampPowerOn);
        }

        /// <summary> 
        /// Constructor that takes an amp details object and clones it 
        /// </summary>
        public ApbDetailsType( ApbDetailsType details ) {

			// Diagnostic
			string routineName  = "::ApbDetailsType(AmplifierDetailsType)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

			// Initialize datafields
			initializeProperties();

			// A null source leaves the defaults from initializeProperties in place.
			if( null == details )
				return;
			
			// Clone data fields
			AmplifierNumber = details.AmplifierNumber ;				
			Status = details.Status;
            // FwVersion is copied as a string and separately from its four parts, so the two stay
            // as they were in the source.
            FwVersion = details.FwVersion ;		
            FwVerMajor = details.FwVerMajor;
            FwVerMinor = details.FwVerMinor;
            FwVerRevision = details.FwVerRevision;
            FwVerBuild = details.FwVerBuild;
            FaultDetail = details.FaultDetail;
			Attenuation = details.Attenuation;
			MuteState = details.MuteState ;
			Hall1 = details.Hall1 ;
			Hall2 = details.Hall2 ;
			InputMode= details.InputMode;
			SdCard = details.SdCard ;
            // The mixer gains reference is shared with the source, not copied, so the clone and
            // the original point at the same object.
            MixerGains = details.MixerGains;
            ClipCounter = details.ClipCounter;
            AmpPowerOn = details.AmpPowerOn;
        }
        #endregion

        #region Class methods
        /// <summary> 
        /// Function to make a copy of this object 
        /// </summary >
        public override GenericAmplifierDetailsType Clone() {
	
			// Diagnostic
			string routineName  = "::Clone" ;
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

			// Create a clone of this object
			ApbDetailsType clone = new ApbDetailsType( this );

            // Return a copy of this object
			return clone;
		}

        /// <summary> 
        /// Function to turns object contents into a string 
        /// </summary>
		public override string ToString() {
		
			// Diagnostic
			string routineName  = "::ToString" ;
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);
			
			// Generate string based upon the fields in the structure
			return base.ToString() + ", Hall1: " + Hall1.ToString() +
				                     ", Hall2: " + Hall2.ToString() +
				                     ", inputMode: " + InputMode.ToString() +
				                     ", sdCard: " + SdCard.ToString() + 
                                     ", " + MixerGains.ToString() +
                                     ", clipCounter: " + ClipCounter.ToString() + 
                                     ", AmpPowerOn: " + AmpPowerOn.ToString(); 
		}
		
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type
        /// </summary>
		public override bool Equals( GenericAmplifierDetailsType value) {

			// Diagnostic
			string routineName  = "::Equals" ;
			// A null argument gives false, but a non-null object of another details type throws
			// instead of returning false.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);
			
			// Bad case
			if( null == value )
				return false;

			// Bad case - wrong response type
			if ( false == ( value is ApbDetailsType))
				throw new InvalidCastException("Parameter must be of type apbDetailsType");

			// Call the equals routine for this type with all the parameters of this object type
			return equals( this, (ApbDetailsType)value );
		}

        /// <summary> 
        /// Function to first initialize the properties in the structure to a default value 
        /// This is especially important when the sizes of fields are not defined in the definition
        /// of the Message (contained within MessageDefs.cs)
        /// </summary >       
        protected override void initializeProperties() {
	
			// Diagnostic
			string routineName  = "::initializeProperties"  ;
			// Base defaults are set first so that this class's defaults are applied on top of
			// them.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);
			
			// Initialize base members
			base.initializeProperties();
			Hall1 = 0.0;
			Hall2 = 0.0;
			// The input mode starts as Mute until a real value is assigned.
			InputMode = ApbInputModeType.Mute;
			MixerGains = new ApbMixerGainsType();
            ClipCounter = 0;            
        }

        /// <summary> 
        /// The real equals function.  It is called whenever we need to perform this operation and the 
        /// parameters are already of the correct types
        /// </summary >
        private bool equals( ApbDetailsType a, ApbDetailsType b) {
			
			// Diagnostic
			string routineName  = "::equals" ;
			// Base fields are compared before the local ones, so a base mismatch returns false
			// without touching MixerGains.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

			// Bad case 1
			if( null == a || null ==  b )
				return false;

			// Compare the base fields first
            if (false == base.equals(a, b))
				return false;
							
			// Evaluate locally defined parameters
            return  (	
				     a.Hall1 ==	b.Hall1			&& 
				     a.Hall2 ==	b.Hall2			&& 
					 a.InputMode == b.InputMode && 
					 a.SdCard == b.SdCard && 
					 a.MixerGains.Equals(b.MixerGains) &&
                     a.ClipCounter == b.ClipCounter &&
                     a.AmpPowerOn == b.AmpPowerOn);
        }


        /// <summary>    
        /// Function to write the structure to the XML element.
        /// This is useful for discovery of amplifier properties, naming, locations, prefs
        /// This is used when you get a stats response.
        /// This routine must be invoked inside an XMLSerializer Xml_Element tag
        /// </summary>
        public override void WriteXml( XmlWriter writer ) {
            
			// Diagnostic
			string routineName  = "::WriteXml"  ;
			// The base writer runs first, so the element order in the output is base fields
			// followed by local ones.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);
			            
			// First write our parent's Xml contents
            base.WriteXml(writer);

            // Values are written with the current culture, and ParseXml reads them back the same
            // way.
            WriteString( writer, XML_Hall1, Hall1.ToString());
            WriteString( writer, XML_Hall2, Hall2.ToString());
            // The input mode is written by its enum name, and ParseXml reads this element with
            // Enum.Parse.
            WriteString( writer, XML_InputMode, InputMode.ToString());
            WriteString( writer, XML_SdCard, SdCard.ToString());
            WriteString( writer, XML_ClipCounter, ClipCounter.ToString());
            WriteString( writer, XML_AmpPowerOn, AmpPowerOn.ToString());

			// Serialize the mixer gains object for this type of amp
            if (null != MixerGains) {
                // Mixer gains are nested inside their own element and left out entirely when null.
                writer.WriteStartElement(XML_MixerGains);
                MixerGains.WriteXml(writer);
                writer.WriteEndElement();
            }
		}
                                
		/// <summary>
		/// Adds the current structure contents to a hashtable 
        /// This hashtable will then be serialized as a JSON string
		/// </summary>
		protected override void ToHashtable( Hashtable hashtable ) {
	
			// Diagnostic
			string routineName  = "::ToHashtable"  ;
			// Each key may be added only once; Hashtable.Add throws if a key is already present,
			// including one added by the base.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

            // Insert parent members
            base.ToHashtable(hashtable);

            // Now add this class's members
			hashtable.Add( XML_Hall1			 , Hall1);
			hashtable.Add( XML_Hall2			 , Hall2);
            hashtable.Add( XML_InputMode         ,InputMode) ;
            hashtable.Add( XML_SdCard            ,SdCard) ;
            
            // Serialize the mixer gains object for this type of amp
            if( null != MixerGains )             
                hashtable.Add( XML_MixerGains,MixerGains.ToHashtable() );

            // The clip counter and power flag are also written by WriteXml.
            hashtable.Add( XML_ClipCounter, ClipCounter );
            hashtable.Add( XML_AmpPowerOn, AmpPowerOn ); 
		}
		
		/// <summary> 
		///  Populate this structure from the passed hashtable entry
		/// </summary>
		protected override void FromHashtable( DictionaryEntry entry ) {
			
			// Diagnostic
			string routineName  = "::FromHashtable"  ;
			// Every entry is passed to the base first, then handled here if the key belongs to
			// this class.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);
			
            // Populate from parent
            base.FromHashtable(entry);

            // This class specific
            var key = (string)entry.Key;

            switch (key)
            {
                case XML_Hall1:
                    // The value must already be a boxed double; any other numeric type makes the
                    // unboxing cast throw.
                    Hall1 = (double)entry.Value;
                    break;
                case XML_Hall2:
                    Hall2 = (double)entry.Value;
                    break;
                case XML_InputMode:
                    // Numbers read back from JSON are expected as doubles, so the value is unboxed
                    // as double and then narrowed through byte into the enum.
                    InputMode = (ApbInputModeType)(byte)(double)entry.Value;
                    break;
                case XML_SdCard:
                    SdCard = (Boolean)entry.Value;
                    break;
                case XML_MixerGains:
                    MixerGains = new ApbMixerGainsType();
                    // Anything other than a nested hashtable leaves the default gains in place and
                    // logs an error.
                    if (entry.Value is Hashtable)
                        MixerGains.FromHashtable((Hashtable)entry.Value);
                    else
                        Debugging.TRACE_EVENT(TraceEventType.Error, 0x02, className + routineName +
                                ": Cannot deserialize MixerGains because it's not a hashtable");
                    break;   
                case XML_ClipCounter:
                    // Converted rather than unboxed, so a uint or a double from JSON are both
                    // accepted.
                    ClipCounter = Convert.ToUInt32(entry.Value);
                break;
                case XML_AmpPowerOn:
                    AmpPowerOn = (bool)entry.Value;
                break;
                default:
                    // Keys handled by the base also reach this branch and are logged as errors.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 0x02, className + routineName);
                    break;
            }
		}
        
        /// <summary>
		/// Function to populate the objects messages contents with the values that are packed in
		/// XML.  This is useful for message size validation, packing and unpacking.
        /// </summary>
		protected override void ParseXml( XmlReader reader ) { 
			
			// Diagnostic
			string routineName  = "::ParseXml"  ;
			// Called for each element; the base handles its own names and this switch handles the
			// rest.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName);

			// Initialize locals
			string xmlText = String.Empty ;
			
			// Pass XML to user class members
            base.ParseXml(reader);
            
            // Process the local classes
	        switch ( reader.Name ) {
				case XML_Hall1:
					xmlText = GetXmlText(reader) ;
                    // Double.Parse throws on malformed or empty text, which propagates to the
                    // caller.
                    Hall1 = Double.Parse(xmlText);
					Debugging.TRACE_EVENT(TraceEventType.Information, 0x10, 
						className + routineName +  ": " + reader.Name + ": " + xmlText);
                    break ;
				case XML_Hall2:
					xmlText = GetXmlText(reader) ;
                    Hall2 = Double.Parse(xmlText);
					Debugging.TRACE_EVENT(TraceEventType.Information, 0x10, 
						className + routineName +  ": " + reader.Name + ": " + xmlText);
                    break ;
				case XML_InputMode:
					xmlText = GetXmlText(reader) ;
					// Accepts either the enum name produced by WriteXml or a numeric value.
					InputMode = (ApbInputModeType)Enum.Parse( typeof(ApbInputModeType), xmlText);
					Debugging.TRACE_EVENT(TraceEventType.Information, 0x10, 
						className + routineName +  ": " + reader.Name + ": " + xmlText);
                    break ;
				case XML_SdCard:			
					xmlText = GetXmlText(reader) ;
					// Accepts only "True" or "False", ignoring case, which matches bool.ToString
					// output.
					SdCard = Boolean.Parse( xmlText );
					Debugging.TRACE_EVENT(TraceEventType.Information, 0x10, 
						className + routineName +  ": " + reader.Name + ": " + xmlText);
                    break ;
				case XML_MixerGains:
					// A fresh gains object replaces any earlier one before reading the nested
					// element.
					MixerGains = new ApbMixerGainsType() ;
					MixerGains.ReadXml(reader);
					break ;
				case XML_ClipCounter:
					xmlText = GetXmlText(reader) ;
					ClipCounter = UInt32.Parse( xmlText );
					Debugging.TRACE_EVENT(TraceEventType.Information, 0x10, 
						className + routineName +  ": " + reader.Name + ": " + xmlText);
                    break ;
				case XML_AmpPowerOn:
					xmlText = GetXmlText(reader) ;
					AmpPowerOn = Boolean.Parse( xmlText );
					Debugging.TRACE_EVENT(TraceEventType.Information, 0x10, 
						className + routineName +  ": " + reader.Name + ": " + xmlText);
                    break ;
				default:
					// Names that belong to the base class also fall through to this branch and are
					// logged.
					Debugging.TRACE_EVENT(TraceEventType.Error, 0x02, 
						className + routineName +  ": " + reader.Value + ": " + GetXmlText(reader));
                    break ;
            }
		}

        /// <summary> 
        /// Function to get a complete fault message from a given amplifier status structure
        /// </summary>
	    public override string FaultString() {

		    // Print a fault string
		    string  faultString = "" ;
		    // Only the amplifier number, status and fault detail go into the message; all other
		    // fields are left out.
		    faultString = "Amp "           + AmplifierNumber.ToString() + 
                          ": Status: "     + Status.ToString() +  
                          ", FaultDetail: " + FaultDetail.ToString() ;

		    // return the fault string 
		    return faultString;
	    }
        #endregion
    }
    #endregion
}
