/*
 * Maps an amplifier detailed-status message onto fixed offsets in the inherited Data buffer. Each
 * property reads or writes its own offset directly, and multi-byte fields are stored low byte
 * first. Two constructors parse received bytes: they fill the Signature and AdcStatus caches from
 * Data, then pack every field into an AmplifierDetailsType. The third goes the other way, writing
 * an AmplifierDetailsType into a fresh buffer and then computing the checksum. AmpTemperature is
 * read only when DataLength reaches LENGTH; otherwise it is reported as zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using MassNotificationLibrary.Protocol;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class GetAmplifierDetailedStatus : MassNotificationResponse
    {
        private const string className = "GetAmplifierDetailedStatus";
        /// <summary>
        /// Command code handed to every base constructor to tag this message type.
        /// </summary>
        private const byte COMMAND = 80;
        private const int indexOfAmplifierNumber = 4;
        private const int indexOfStatus = 5;
        /// <summary>
        /// The signature takes the ten bytes from here up to indexOfFwVerMajor, which
        /// updateSignatureProperty uses as its end bound.
        /// </summary>
        private const int indexOfSignature = 6;
        private const int indexOfFwVerMajor = 16;
        private const int indexOfFwVerMinor = 17;
        private const int indexOfFwVerRevision = 18;
        private const int indexOfFwVerBuild = 19;
        private const int indexOfFwFlags = 20;
        private const int indexOfAttenuation = 22;
        private const int indexOfMuteState = 23;
        private const int indexOfAdcChannels = 24;
        private const int indexOfAdcScaling = 26;
        /// <summary>
        /// The ten 16-bit ADC readings fill offsets 28 through 47 and end just before the GPI
        /// fields at 48.
        /// </summary>
        private const int indexOfAdcStatus = 28;
        private const int indexOfGpiChannels = 48;
        private const int indexOfGpiStatus = 50;
        private const int indexOfGpoChannels = 52;
        private const int indexOfGpoValues = 54;
        private const int indexOfMpuTemperature = 56;
        private const int indexOfAmpTemperature = 57;
        /// <summary>
        /// Payload size used when building a message from scratch, while LENGTH is the threshold
        /// the parsing constructors compare DataLength against.
        /// </summary>
        private const int dataLength = 54;
        public const int LENGTH = 59;
        
        /// <summary>
        /// The private setters write straight into Data, so assigning these properties is how the
        /// outgoing constructor serializes each field.
        /// </summary>
        public byte AmplifierNumber {
            get { return Data[indexOfAmplifierNumber]; }
            private set { Data[indexOfAmplifierNumber] = value; }
        }
        public OperationalStatusType Status {
            get { return (OperationalStatusType)Data[indexOfStatus]; }
            private set { Data[indexOfStatus] = (byte)value; }
        }
        /// <summary>
        /// Signature is a cached string, not a view of Data: it is filled only by
        /// updateSignatureProperty or setSignature and does not follow later changes to the
        /// signature bytes.
        /// </summary>
        public string Signature { get; private set; }
        public byte FwVerMajor {
            get { return Data[indexOfFwVerMajor]; }
            private set { Data[indexOfFwVerMajor] = value; }
        }
        public byte FwVerMinor {
            get { return Data[indexOfFwVerMinor]; }
            private set { Data[indexOfFwVerMinor] = value; }
        }
        public byte FwVerRevision {
            get { return Data[indexOfFwVerRevision]; }
            private set { Data[indexOfFwVerRevision] = value; }
        }
        public byte FwVerBuild {
            get { return Data[indexOfFwVerBuild]; }
            private set { Data[indexOfFwVerBuild] = value; }
        }
        protected string FwVersion
        {
            get
            {
                string stringValue = 
                    Data[indexOfFwVerMajor].ToString() + "." +
                    Data[indexOfFwVerMinor].ToString() + "." +
                    Data[indexOfFwVerRevision].ToString() + "." +
                    Data[indexOfFwVerBuild].ToString();
                return stringValue;
            }
            set
            {
                // A null or empty value yields four zero tokens, so all four version bytes are
                // cleared.
                string[] tokens = (string.IsNullOrEmpty(value)) ? 
                    new string[]{"0", "0", "0", "0"}
                    :  value.Split('.');
                int tokenIndex = 0;
                while (tokenIndex < 4 && tokenIndex < tokens.Length)
                {
                    byte v = 0;
                    // TryParse leaves v at 0 when a token is not a number from 0 to 255, so
                    // "1.x.3" stores 1, 0, 3, and any token past the fourth is ignored.
                    byte.TryParse(tokens[tokenIndex], out v);
                    Data[indexOfFwVerMajor + tokenIndex] = v;
                    tokenIndex += 1;
                }
                // Fewer than four tokens are padded with zeros, so "4.1" becomes 4.1.0.0.
                while (tokenIndex < 4)
                {
                    Data[indexOfFwVerMajor + tokenIndex] = 0;
                    tokenIndex += 1;
                }
            }
        }
        public ushort FwFlags {
            // Low byte first: 0x34 at offset 20 and 0x12 at 21 give 0x1234. Every 16-bit property
            // below pairs its bytes the same way.
            get { return (ushort)(Data[indexOfFwFlags] | (Data[indexOfFwFlags + 1] << 8)); }
            private set { Data[indexOfFwFlags] = (byte)value;
                          Data[indexOfFwFlags + 1] = (byte)(value >> 8); }
        }
        public sbyte Attenuation
        {
            // The byte is reinterpreted as signed, so 0xF6 reads as -10; both temperature
            // properties do the same.
            get { return (sbyte)Data[indexOfAttenuation]; }
            private set { Data[indexOfAttenuation] = (byte)value; }
        }
        public byte MuteState
        {
            get { return Data[indexOfMuteState]; }
            private set { Data[indexOfMuteState] = value; }
        }
        public ushort AdcChannels {
            get { return (ushort)(Data[indexOfAdcChannels] | (Data[indexOfAdcChannels + 1] << 8)); }
            private set { Data[indexOfAdcChannels] = (byte)value;
                Data[indexOfAdcChannels + 1] = (byte)(value >> 8); }
        }
        public ushort AdcScaling {
            get { return (ushort)(Data[indexOfAdcScaling] | (Data[indexOfAdcScaling + 1] << 8)); }
            private set { Data[indexOfAdcScaling] = (byte)value;
                Data[indexOfAdcScaling + 1] = (byte)(value >> 8); }
        }
        /// <summary>
        /// Cached copy of the ten ADC readings, set by updateAdcStatusProperty or setAdcStatus
        /// rather than read from Data on each access.
        /// </summary>
        public ushort[] AdcStatus { get; private set; }
        public ushort GpiChannels {
            get { return (ushort)(Data[indexOfGpiChannels] | (Data[indexOfGpiChannels + 1] << 8)); }
            private set { Data[indexOfGpiChannels] = (byte)value;
                Data[indexOfGpiChannels + 1] = (byte)(value >> 8); }
        }
        public ushort GpiStatus {
            get { return (ushort)(Data[indexOfGpiStatus] | (Data[indexOfGpiStatus + 1] << 8)); }
            private set { Data[indexOfGpiStatus] = (byte)value;
                Data[indexOfGpiStatus + 1] = (byte)(value >> 8); }
        }
        public ushort GpoChannels {
            get { return (ushort)(Data[indexOfGpoChannels] | (Data[indexOfGpoChannels + 1] << 8)); }
            private set {  Data[indexOfGpoChannels] = (byte)value;
                Data[indexOfGpoChannels + 1] = (byte)(value >> 8); }
        }
        public ushort GpoValues
        {
            get { return (ushort)(Data[indexOfGpoValues] | (Data[indexOfGpoValues + 1] << 8)); }
            private set { Data[indexOfGpoValues] = (byte)value;
                          Data[indexOfGpoValues + 1] = (byte)(value >> 8); }
        }
        public sbyte MpuTemperature
        {
            get { return (sbyte)Data[indexOfMpuTemperature]; }
            private set { Data[indexOfMpuTemperature] = (byte)value; }
        }
        public sbyte AmpTemperature
        {
            get { return (sbyte)Data[indexOfAmpTemperature]; }
            private set { Data[indexOfAmpTemperature] = (byte)value; }
        }

        /// <summary>
        /// Snapshot built once in a constructor; later writes to Data are not reflected in it.
        /// </summary>
        public AmplifierDetailsType AmplifierDetails { get; private set; }

        public GetAmplifierDetailedStatus(MassNotificationResponse response) : base(response, COMMAND)
        {
            const string methodName = "::GetAmplifierDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            // Both caches must be filled before AmplifierDetails is built, because it takes
            // Signature and AdcStatus from them rather than from Data.
            updateSignatureProperty();
            updateAdcStatusProperty();
            // Only a message whose DataLength is at least LENGTH (59) has its byte at offset 57
            // used as AmpTemperature; a shorter one passes 0 in its place, while MpuTemperature at
            // 56 is read either way.
            if (DataLength >= LENGTH)
            {
                AmplifierDetails = new AmplifierDetailsType(
                    AmplifierNumber, Status, Signature, 
                    FwVerMajor, FwVerMinor, FwVerRevision, FwVerBuild, 
                    FwFlags, Attenuation, MuteState,
                    AdcChannels, AdcScaling, AdcStatus,
                    GpiChannels, GpiStatus, GpoChannels, GpoValues,
                    MpuTemperature, AmpTemperature);
            }
            else
            {
                AmplifierDetails = new AmplifierDetailsType(
                    AmplifierNumber, Status, Signature, 
                    FwVerMajor, FwVerMinor, FwVerRevision, FwVerBuild, 
                    FwFlags, Attenuation, MuteState,
                    AdcChannels, AdcScaling, AdcStatus,
                    GpiChannels, GpiStatus, GpoChannels, GpoValues,
                    MpuTemperature, 0);
            }
        }
        /// <summary>
        /// Builds an outgoing message: the base allocates dataLength payload bytes, then each field
        /// of the given details is written into Data through the private setters.
        /// </summary>
        public GetAmplifierDetailedStatus(AmplifierDetailsType amplifierDetails) : base(COMMAND, dataLength)
        {
            const string methodName = "::GetAmplifierDetailedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            // Fields are taken from a new AmplifierDetailsType built from the argument rather than
            // from the argument itself.
            AmplifierDetails = new AmplifierDetailsType(amplifierDetails);
            AmplifierNumber = AmplifierDetails.AmplifierNumber;
            Status = AmplifierDetails.Status;
            setSignature(AmplifierDetails.Signature);
            
            FwVerMajor = AmplifierDetails.FwVerMajor;
            FwVerMinor = AmplifierDetails.FwVerMinor;
            FwVerRevision = AmplifierDetails.FwVerRevision;
            FwVerBuild = AmplifierDetails.FwVerBuild;
            // The FwFlags bytes are filled from FaultDetail narrowed to 16 bits.
            FwFlags = (ushort)AmplifierDetails.FaultDetail;
            Attenuation = AmplifierDetails.Attenuation;
            MuteState = AmplifierDetails.MuteState;
            AdcChannels = AmplifierDetails.AdcChannels;
            AdcScaling = AmplifierDetails.AdcScaling;
            // If the details lack a ten-entry ADC array, setAdcStatus only logs a warning and
            // writes no ADC bytes.
            setAdcStatus(AmplifierDetails.AdcStatus);
            GpiChannels = AmplifierDetails.GpiChannels;
            GpiStatus = AmplifierDetails.GpiStatus;
            GpoChannels = AmplifierDetails.GpoChannels;
            GpoValues = AmplifierDetails.GpoValues;
            MpuTemperature = AmplifierDetails.MpuTemperature;
            AmpTemperature = AmplifierDetails.AmpTemperature;

            // The checksum covers Data from 0 to DataLength, so it has to come after every field
            // write or it would not match the bytes it describes.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }
        /// <summary>
        /// Parses raw bytes the same way as the response constructor, including the LENGTH check
        /// for AmpTemperature.
        /// </summary>
        public GetAmplifierDetailedStatus(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            const string methodName = "::GetAmplifierDetailedStatus(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            updateSignatureProperty();
            updateAdcStatusProperty();
            if (DataLength >= LENGTH)
            {
                AmplifierDetails = new AmplifierDetailsType(
                    AmplifierNumber, Status, Signature, 
                    FwVerMajor, FwVerMinor, FwVerRevision, FwVerBuild, 
                    FwFlags, Attenuation, MuteState,
                    AdcChannels, AdcScaling, AdcStatus, 
                    GpiChannels, GpiStatus, GpoChannels, GpoValues,
                    MpuTemperature, AmpTemperature);
            }
            else
            {
                AmplifierDetails = new AmplifierDetailsType(
                    AmplifierNumber, Status, Signature, 
                    FwVerMajor, FwVerMinor, FwVerRevision, FwVerBuild, 
                    FwFlags, Attenuation, MuteState,
                    AdcChannels, AdcScaling, AdcStatus, 
                    GpiChannels, GpiStatus, GpoChannels, GpoValues,
                    MpuTemperature, 0);
            }
        }

        private void updateSignatureProperty()
        {
            const string methodName = "::updateSignatureProperty";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            // Rebuilt on each call from the bytes at offsets 6 to 15. Every nonzero byte becomes
            // one character and zero bytes anywhere are dropped, so 'A', 0, 'B' followed by zeros
            // gives "AB".
            Signature = string.Empty;
            int index = indexOfSignature;
            while (index < indexOfFwVerMajor)
            {
                char value = (char)Data[index++];
                if (value > 0x00)
                {
                    Signature += value.ToString();
                }
            }
        }
        private void updateAdcStatusProperty()
        {
            const string methodName = "::updateAdcStatusProperty";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            int index = indexOfAdcStatus;
            int count = 0;
            // Always ten entries, each read as two little-endian bytes, from offsets 28 through
            // 47.
            AdcStatus = new ushort[10];
            while (count < 10)
            {
                AdcStatus[count++] = (ushort)(Data[index] | (Data[index+1] << 8));
                index += 2;
            }
        }
        
        private void setSignature(string signature)
        {
            const string methodName = "::setSignature";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);

            Signature = signature;
            int index = 0;
            while (index < Signature.Length)
            {
                // Each character keeps only its low byte. A signature shorter than ten characters
                // is padded with zero bytes, which updateSignatureProperty later skips.
                Data[index + indexOfSignature] = (byte)Signature[index];
                index += 1;
            }
            while (index < 10)
            {
                Data[index + indexOfSignature] = 0;
                index += 1;
            }
        }
        private void setAdcStatus(AdcStatusType adcStatus)
        {
            const string methodName = "::setAdcStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);

            // Anything but exactly ten readings is rejected with a warning, leaving AdcStatus and
            // the ADC bytes untouched.
            if (adcStatus == null || adcStatus.AdcStatus.Length != 10)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, LogLevels.logWarning, className + methodName );
            }
            else
            {
                AdcStatus = new ushort[adcStatus.AdcStatus.Length];
                // The readings are copied into a new array, so later changes to the caller's array
                // do not alter this message.
                Array.Copy(adcStatus.AdcStatus, AdcStatus, AdcStatus.Length);
                int index = indexOfAdcStatus;
                int count = 0;
                while (count < AdcStatus.Length)
                {
                    Data[index++] = (byte)(AdcStatus[count]);
                    Data[index++] = (byte)(AdcStatus[count++] >> 8);
                }
                while (index < indexOfFwFlags)
                {
                    Data[index++] = 0;
                }
            }
        }
    }
}
