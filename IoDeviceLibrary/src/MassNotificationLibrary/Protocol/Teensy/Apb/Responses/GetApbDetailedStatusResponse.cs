using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Teensy.Apb.Responses {

    #region GetApbDetailedStatusResponse class  

    // GetApbDetailedStatusResponse class

    // For details of the structure of this response see the 
    // Networked APB protocol specs

    /// <summary>
    /// Class to accomodate the GetApbDetailedStatus response messages.
    /// </summary>
    [ComVisible(false)]
    public class GetApbDetailedStatusResponse : MassNotificationResponse {

        /// <summary>
        /// Constant that identifies this class of responses
        /// </summary>
        private const string className = "GetApbDetailedStatusResponse";
        
        #region Class constants

        // Command identifier
        private const byte COMMAND = 0x50;

        // Index in the data array to various components of the response
        private const int indexOfAmplifierNumber = 4;           
        /// <summary>
        /// The status byte sits right after the amplifier number; indices 6 to 14 are not read by
        /// this class.
        /// </summary>
        private const int indexOfStatus = 5;                    
        /// <summary>
        /// The four firmware version bytes must stay contiguous and in this order, because the
        /// FwVersion setter writes them as indexOfFwVerMajor + 0..3.
        /// </summary>
        private const int indexOfFwVerMajor = 15;				// FIRMWARE_VER_MAJOR_INDEX
        private const int indexOfFwVerMinor = 16;				// FIRMWARE_VER_MINOR_INDEX
        private const int indexOfFwVerRevision = 17;			// FIRMWARE_VER_REVISION_INDEX 
        private const int indexOfFwVerBuild = 18;				// FIRMWARE_VER_BUILD_NUM_INDEX
        /// <summary>
        /// Two bytes, low byte first, so the flags occupy indices 19 and 20 and attenuation starts
        /// at 21.
        /// </summary>
        private const int indexOfFwFlags = 19;                  
        private const int indexOfAttenuation = 21;
        private const int indexOfMuteState = 22;
        /// <summary>
        /// Each Hall value is an 8-byte double, so Hall1 spans 23..30 and Hall2 starts at 31 and
        /// spans 31..38.
        /// </summary>
        private const int indexOfHall1 = 23;
        private const int indexOfHall2 = 31;
        private const int indexOfInputMode = 39;                // INPUT_MODE_INDEX
        private const int indexOfSdCard = 40;                   // SIGNAL_SAVED_ON_SD_CARD_STATUS_INDEX
        private const int indexOfMasterGain = 41;               // MASTER_INDEX
        private const int indexOfMixer1Gain = 42;               // MIXER_1_INDEX
        private const int indexOfMixer2Gain = 43;               // MIXER_2_INDEX
        private const int indexOfMixer3Gain = 44;               // MIXER_3_INDEX
        private const int indexOfMixer4Gain = 45;               // MIXER_4_INDEX
        private const int indexOfUsbInputGain = 46;             // USB_AUDIO_INDEX
        private const int indexOfAnalogInputGain = 47;          // ANALOG_AUDIO_INDEX
        /// <summary>
        /// The clip counter is four bytes, 48..51, which is why the power flag sits at 52 and not
        /// 49.
        /// </summary>
        private const int indexOfClipCounter = 48;    
        /// <summary>
        /// Index 52 is the last field, so the data buffer must hold at least 53 bytes for this
        /// accessor to stay in range.
        /// </summary>
        private const int indexOfAmpPowerOn = 52;          

        // Length of the message
        private const int dataLength = 49;                      
        /// <summary>
        /// The length of this message length
        /// </summary>
        public const int LENGTH = 0x36;
        #endregion

        #region Accessor methods

        /// <summary>
        /// The power state of the amp (on or off)
        /// </summary>
        public byte AmpPowerOn
        {
            // Reads straight from the raw data buffer; there is no cached copy, so every call
            // reflects the current bytes.
            get { return Data[indexOfAmpPowerOn]; }
            private set { Data[indexOfAmpPowerOn] = value; }
        }

        /// <summary>
        /// The identifier for the amp corresponding to this response
        /// </summary>
        public byte AmplifierNumber
        {
            get { return Data[indexOfAmplifierNumber]; }
            private set { Data[indexOfAmplifierNumber] = value; }
        }

        /// <summary>
        /// Get the current status reported by the amp
        /// </summary>
        public OperationalStatusType Status
        {
            // The byte is cast without a range check, so a value with no matching enum member
            // still yields an OperationalStatusType.
            get { return (OperationalStatusType)Data[indexOfStatus]; }
            private set { Data[indexOfStatus] = (byte)value; }
        }
       
        /// <summary>
        /// The amp's current major firmware version
        /// </summary>
        public byte FwVerMajor
        {
            get { return Data[indexOfFwVerMajor]; }
            private set { Data[indexOfFwVerMajor] = value; }
        }

        /// <summary>
        /// The amp's current minor firmware version
        /// </summary>
        public byte FwVerMinor
        {
            get { return Data[indexOfFwVerMinor]; }
            private set { Data[indexOfFwVerMinor] = value; }
        }

        /// <summary>
        /// The amp's current firmware revision code
        /// </summary>
        public byte FwVerRevision
        {
            get { return Data[indexOfFwVerRevision]; }
            private set { Data[indexOfFwVerRevision] = value; }
        }

        /// <summary>
        /// The amp's firmware build number
        /// </summary>
        public byte FwVerBuild
        {
            get { return Data[indexOfFwVerBuild]; }
            private set { Data[indexOfFwVerBuild] = value; }
        }

        /// <summary>
        /// The amp's firmware version
        /// </summary>
        protected string FwVersion { 

            get { 
                string formattedFwVersion = Data[indexOfFwVerMajor].ToString() + "." + 
                                            Data[indexOfFwVerMinor].ToString() + "." + 
                                            Data[indexOfFwVerRevision].ToString() + "." + 
                                            Data[indexOfFwVerBuild].ToString(); 
                return formattedFwVersion; 
            }
            
            set { 

                // split the value into its components
                String[] split ;

                if ( String.IsNullOrEmpty(value) ) {

                    split= new String[] { "0", "0", "0", "0" };
                
                } else {

                    // Split the parameter and store them in the corresponding locations in the data buffer
                    split = value.Split(new Char[] { '.' });
                }

                // Get primitive numbers to the corresponding indices in the structure (indexOfFwVerMajor
                // is the index of the major firmware revision number)
                int i = 0;
                // At most four components are taken; any extra parts such as the fifth in
                // "1.2.3.4.5" are ignored.
                while ( i < 4 && i < split.Length  ) {
                    // A component that fails to parse or is outside 0..255 is stored as 0, because
                    // TryParse leaves the out value at 0 on failure.
                    byte firmwareVersionComponent = 0;

                    // convert component to primitive number
                    Byte.TryParse( split[i], out firmwareVersionComponent );
                    // store component in data structure
                    Data[indexOfFwVerMajor + i] = firmwareVersionComponent;
                    i++;
                }

                // fill in incorrectly sized version strings
                while ( i < 4 ) { 
                    // Short strings are padded with zeros, so "3.1" becomes 3, 1, 0, 0 rather than
                    // leaving stale bytes from an earlier value.
                    Data[indexOfFwVerMajor + i] = 0;
                    i++;
                }
            }
        }

        /// <summary>
        /// Get the detailed fault flags detected by the firmware 
        /// </summary>
        public ushort FwFlags
        {
            // Little-endian assembly: bytes 0x34 at index 19 and 0x12 at index 20 give 0x1234.
            get { return (UInt16)(Data[indexOfFwFlags] | (Data[indexOfFwFlags + 1] << 8)); }
            private set
            {
                // Writes the low byte first and the high byte second, mirroring the getter so a
                // round trip is exact.
                Data[indexOfFwFlags] = (byte)value;
                Data[indexOfFwFlags + 1] = (byte)(value >> 8);
            }
        }

        /// <summary>
        /// Get the current clip counter 
        /// </summary>
        public uint ClipCounter
        {
            // BitConverter uses the machine's byte order, which on the little-endian platforms
            // .NET Framework runs on means low byte first.
            get { return BitConverter.ToUInt32( Data, indexOfClipCounter ); }

            // Copies exactly four bytes so the neighbouring power flag at index 52 is not touched.
            private set {

                // Get a byte array made from the value of the clip counter
                byte[] clipCounterAsBytes = BitConverter.GetBytes( value );

                // copy the bytes of the clipCounter to the corresponding location in Data
                Array.Copy( clipCounterAsBytes, 0, Data, indexOfClipCounter, 4);
            }
        }

        /// <summary>
        /// Get the current attenuation
        /// </summary>
        public sbyte Attenuation
        {
            // The byte is reinterpreted as signed, so 0xFF reads as -1 and values above 127 become
            // negative.
            get { return (sbyte)Data[indexOfAttenuation]; }
            private set { Data[indexOfAttenuation] = (byte)value; }
        }

        /// <summary>
        /// Returns true if the mute is engaged
        /// </summary>
        public byte MuteState
        {
            get { return Data[indexOfMuteState]; }
            private set { Data[indexOfMuteState] = value; }
        }

        /// <summary>
        /// Return Hall Effect 1 current draw
        /// </summary>
        public double Hall1
        {
            get
            {
                // The eight bytes are copied into a separate buffer and decoded with the
                // platform's byte order, the same order the setter writes them in.
                byte[] buffer = new byte[8];
                buffer[7] = Data[indexOfHall1 + 7];
                buffer[6] = Data[indexOfHall1 + 6];
                buffer[5] = Data[indexOfHall1 + 5];
                buffer[4] = Data[indexOfHall1 + 4];
                buffer[3] = Data[indexOfHall1 + 3];
                buffer[2] = Data[indexOfHall1 + 2];
                buffer[1] = Data[indexOfHall1 + 1];
                buffer[0] = Data[indexOfHall1];

                return BitConverter.ToDouble(buffer,0);
            }
            
            private set
            {
                // Each line converts the value again and keeps one byte; the result is the same
                // eight bytes that the getter reassembles.
                Data[indexOfHall1 + 7] = BitConverter.GetBytes(value)[7];
                Data[indexOfHall1 + 6] = BitConverter.GetBytes(value)[6];
                Data[indexOfHall1 + 5] = BitConverter.GetBytes(value)[5];
                Data[indexOfHall1 + 4] = BitConverter.GetBytes(value)[4];
                Data[indexOfHall1 + 3] = BitConverter.GetBytes(value)[3];
                Data[indexOfHall1 + 2] = BitConverter.GetBytes(value)[2];
                Data[indexOfHall1 + 1] = BitConverter.GetBytes(value)[1];
                Data[indexOfHall1] = BitConverter.GetBytes(value)[0];
            }
        }
        
        /// <summary> 
        /// Current draw at position Hall Effect 2
        /// </summary>
        public double Hall2
        {
            get
            {
                // Same layout as Hall1, offset to start at index 31.
                byte[] buffer = new byte[8];
                buffer[7] = Data[indexOfHall2 + 7];
                buffer[6] = Data[indexOfHall2 + 6];
                buffer[5] = Data[indexOfHall2 + 5];
                buffer[4] = Data[indexOfHall2 + 4];
                buffer[3] = Data[indexOfHall2 + 3];
                buffer[2] = Data[indexOfHall2 + 2];
                buffer[1] = Data[indexOfHall2 + 1];
                buffer[0] = Data[indexOfHall2];

                return BitConverter.ToDouble(buffer,0);
            }
            
            private set
            {
                // Mirrors the getter byte for byte so a value written here reads back unchanged.
                Data[indexOfHall2 + 7] = BitConverter.GetBytes(value)[7];
                Data[indexOfHall2 + 6] = BitConverter.GetBytes(value)[6];
                Data[indexOfHall2 + 5] = BitConverter.GetBytes(value)[5];
                Data[indexOfHall2 + 4] = BitConverter.GetBytes(value)[4];
                Data[indexOfHall2 + 3] = BitConverter.GetBytes(value)[3];
                Data[indexOfHall2 + 2] = BitConverter.GetBytes(value)[2];
                Data[indexOfHall2 + 1] = BitConverter.GetBytes(value)[1];
                Data[indexOfHall2] = BitConverter.GetBytes(value)[0];
            }
        }
        
        /// <summary> 
        /// Denotes the source of the audio signal
        /// </summary>
        public byte InputMode
        {
            // Kept as a raw byte here; ApbDetailsType casts it to ApbInputModeType.
            get { return Data[indexOfInputMode]; }
            private set { Data[indexOfInputMode] = value; }
        }

        /// <summary> 
        /// Denotes if the audio signal is saved on the amp's SD card
        /// </summary>
        public byte SdCard
        {
            // Stored as a byte; the details record treats any non-zero value as true.
            get { return Data[indexOfSdCard]; }
            private set { Data[indexOfSdCard] = value; }
        }

        /// <summary>
        /// The current master gain 
        /// </summary>
        public byte MasterGain
        {
            get { return Data[indexOfMasterGain]; }
            private set { Data[indexOfMasterGain] = value; }
        }

        /// <summary>
        /// The current gain in Mixer 1 channel  
        /// </summary>
        public byte Mixer1Gain
        {
            get { return Data[indexOfMixer1Gain]; }
            private set { Data[indexOfMixer1Gain] = value; }
        }

        /// <summary> 
        /// The current gain in Mixer 2 channel
        /// </summary>
        public byte Mixer2Gain
        {
            get { return Data[indexOfMixer2Gain]; }
            private set { Data[indexOfMixer2Gain] = value; }
        }

        /// <summary> 
        /// The current gain in Mixer 3 channel
        /// </summary>
        public byte Mixer3Gain
        {
            get { return Data[indexOfMixer3Gain]; }
            private set { Data[indexOfMixer3Gain] = value; }
        }

        /// <summary> 
        /// The current gain in Mixer 4 channel
        /// </summary>
        public byte Mixer4Gain
        {
            get { return Data[indexOfMixer4Gain]; }
            private set { Data[indexOfMixer4Gain] = value; }
        }

        /// <summary> 
        /// The current gain in the USB audio input
        /// </summary>
        public byte UsbInputGain
        {
            get { return Data[indexOfUsbInputGain]; }
            private set { Data[indexOfUsbInputGain] = value; }
        }

        /// <summary> 
        /// The current gain in the analog input
        /// </summary>
        public byte AnalogInputGain
        {
            get { return Data[indexOfAnalogInputGain]; }
            private set { Data[indexOfAnalogInputGain] = value; }
        }

        /// <summary> 
        /// An APB amplifier details structure from this response
        /// </summary>
        public ApbDetailsType ApbDetails { get; private set; }

        #endregion

        #region Constructor methods
        /// <summary>
        /// This constructor takes a MassNotificationResponse constructed with the appropriate response data (from
        /// the amplifier) and attempts to create a GetApbDetailedStatus object from it
        /// It should be used once we have received a response from Amp and want to create one of these object from the 
        /// soecific response type of this Command type.
        /// </summary>
        public GetApbDetailedStatusResponse(MassNotificationResponse response) : base(response, COMMAND) {

            // Diagnostic
            string routineName = "::GetApbDetailedStatusResponse";
            // Runs after the base constructor has filled Data from the given response, so the
            // accessors below read the received bytes.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName );

            // Construct the mixers gains structure
            ApbMixerGainsType mixerGains = new MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbMixerGainsType() {
                                                    Master = MasterGain,
                                                    Mixer1 = Mixer1Gain ,
                                                    Mixer2 = Mixer2Gain ,
                                                    Mixer3 = Mixer3Gain ,
                                                    Mixer4 = Mixer4Gain,
                                                    UsbInput= UsbInputGain,
                                                    AnalogInput =AnalogInputGain };

            // The details record is built from the accessors, so it is a decoded snapshot of Data
            // at construction time and does not track later changes to the buffer.
            ApbDetails = new ApbDetailsType( 
                AmplifierNumber, 
                Status,
                FwVerMajor,
                FwVerMinor,
                FwVerRevision,
                FwVerBuild,
                FwFlags, 
                Attenuation , 
                MuteState, 
                Hall1 , 
                Hall2, 
                InputMode,
                SdCard,                          
                mixerGains,
                ClipCounter, AmpPowerOn);
        }

        /// <summary>
        /// This constructor constructs a response from a amplifier details structure
        /// It should be used to construct a response that we want to send an amplifier 
        /// for example to populate the response types that we want the gateway to 
        /// send to a connected client PC
        /// </summary>
        public GetApbDetailedStatusResponse(ApbDetailsType apbDetails) : base( COMMAND, dataLength ) {

            // Diagnostic
            string routineName = "::GetApbDetailedStatusResponse";
            // The base constructor sizes the message from dataLength before any field is written.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName );

            // Clone the details in this amp details object
            apbDetails = new ApbDetailsType(apbDetails);

            // Populate DATA from the structure of the amplifier details
            AmplifierNumber = apbDetails.AmplifierNumber;
            // The setters write directly into Data, so each assignment places its value at the
            // matching wire index.
            Status          = apbDetails.Status;
            FwVerMajor      = apbDetails.FwVerMajor;
            FwVerMinor      = apbDetails.FwVerMinor;
            FwVerRevision   = apbDetails.FwVerRevision;
            FwVerBuild      = apbDetails.FwVerBuild;
            // The enum flags are narrowed to 16 bits; any bits above bit 15 are dropped.
            FwFlags         = (UInt16)apbDetails.FaultDetail;
            Attenuation     = apbDetails.Attenuation;
            MuteState       = apbDetails.MuteState ;
            Hall1           = apbDetails.Hall1 ;
            Hall2           = apbDetails.Hall2 ;

            // Stores the cloned copy, so later changes to the caller's object do not alter this
            // response.
            ApbDetails      = apbDetails ;
            InputMode       = (byte)ApbDetails.InputMode;
            // Convert.ToByte on a bool gives 1 for true and 0 for false.
            SdCard          = Convert.ToByte( apbDetails.SdCard );
            MasterGain      = apbDetails.MixerGains.Master;
            Mixer1Gain      = apbDetails.MixerGains.Mixer1;
            Mixer2Gain      = apbDetails.MixerGains.Mixer2;
            Mixer3Gain      = apbDetails.MixerGains.Mixer3;
            Mixer4Gain      = apbDetails.MixerGains.Mixer4;
            UsbInputGain    = apbDetails.MixerGains.UsbInput;
            AnalogInputGain = apbDetails.MixerGains.AnalogInput;
            ClipCounter     = apbDetails.ClipCounter ;
            // The power flag is encoded as 1 or 0 in the same way.
            AmpPowerOn      = Convert.ToByte( apbDetails.AmpPowerOn );

            // Compute the checksum that needs to be transmitted in the message
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            // Update the debug message associated with this response
            base.UpdateDebugMessage();
        }

        /// <summary>
        /// This constructor constructs an object from the message data
        /// If attempts to update all of the member properties based on the message data
        /// Used to create an object from the message data that was received from the amplifier.  
        /// This is done during the de-serialization of a message
        /// </summary>
        public GetApbDetailedStatusResponse(Byte[] data, int startIndex, int length) : base(data, startIndex, length) {

            // Diagnostic
            string routineName = "::GetApbDetailedStatusResponse(byte[], int, int)";
            // The base constructor copies the received bytes first, so every accessor used below
            // reads from that copy.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + routineName );

            // Construct the mixers gains structure
            ApbMixerGainsType mixerGains = new MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses.ApbMixerGainsType() {
                                                                            Master = MasterGain,
                                                                            Mixer1 = Mixer1Gain ,
                                                                            Mixer2 = Mixer2Gain ,
                                                                            Mixer3 = Mixer3Gain ,
                                                                            Mixer4 = Mixer4Gain,
                                                                            UsbInput= UsbInputGain,
                                                                            AnalogInput =AnalogInputGain };

            // Decoding here means the typed record is available as soon as a received message is
            // deserialized.
            ApbDetails = new ApbDetailsType(
                AmplifierNumber, 
                Status,
                FwVerMajor,
                FwVerMinor,
                FwVerRevision,
                FwVerBuild,
                FwFlags, 
                Attenuation , 
                MuteState, 
                Hall1 , 
                Hall2, 
                InputMode,
                SdCard,                         
                mixerGains,
                ClipCounter,AmpPowerOn);
        }
        #endregion
    }
    #endregion
}
