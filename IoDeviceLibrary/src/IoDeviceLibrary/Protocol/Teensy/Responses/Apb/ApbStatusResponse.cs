/*
 * Turns a device status reply into typed properties, either from a text payload or from a JSON
 * payload. The constructor passes the raw message to TeensyStatusResponse, and the two parse
 * overrides fill overlapping sets of properties. The text route searches for fixed phrases and
 * reads one voltage by position. The JSON route reads named fields, where a few are optional and
 * default to 0. Enum properties marked with StringEnumConverter are written as member names when
 * the object is serialized with Json.NET.
 */
using CommonLibrary;
using IoDeviceLibrary.Protocol.Teensy.Commands.Apb;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Linq;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    internal class ApbStatusResponse : TeensyStatusResponse
    {
        /// <summary>
        /// Prefix for the trace message and the exception text built in ParseJsonResponsePayload.
        /// </summary>
        private const string className = "ApbStatusResponse";

        public bool PowerStatus { get; set; }
        public bool AmpPowerStatus { get; set; }
        /// <summary>
        /// StringEnumConverter makes Json.NET write the enum's name, such as a fault code's member
        /// name, instead of its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public TeensyValidVinParameterType ValidVin { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Enums.ApbFaultCodesParameterType FaultCode { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Enums.ApbAmpFaultCodesParamterType AmpFaultCode { get; set; }
        public uint AmpClipCounter { get; set; }
        public int AmpFaultCounter { get; set; }


        public bool VoiceBoost { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BeamWidthCommandParameterType BeamWidth { get; set; }
        public bool ControlUnit { get; set; }
        public bool VoiceBoostSwitch { get; set; }
        /// <summary>
        /// Unlike BeamWidth, this property has no converter, so Json.NET writes it as its numeric
        /// value.
        /// </summary>
        public BeamWidthCommandParameterType BeamWidthSwitch { get; set; }
        public bool ThermalShutdownAlarm { get; set; }
        public bool ThermalShutdownWarning { get; set; }
        public bool AmpFault { get; set; }
        public bool AmpClip { get; set; }
        public bool SdCard { get; set; }
        public double VdcIn { get; set; }
        public double IdcIn { get; set; }
        public double Temp { get; set; }
        public double Humidity { get; set; }
        public double Hall1 { get; set; }
        public double Hall2 { get; set; }
        public double GainMaster { get; set; }
        public double GainAnalogCh { get; set; }
        public double GainUsbCh { get; set; }
        public double GainMixer1 { get; set; }
        public double GainMixer2 { get; set; }
        public double GainMixer3 { get; set; }
        public double GainMixer4 { get; set; }
        public double GainMixer5 { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public InputModeParameterType InputMode { get; set; }
        /// <summary>
        /// These four are set only by the JSON route, so they stay 0 after a text parse.
        /// </summary>
        public double IsMonRaw { get; set; } = 0;
        public double IsMonRawMean { get; set; } = 0;
        public double IsMonCalMean { get; set; } = 0;
        public byte Peak { get; set; } = 0;

        public ApbStatusResponse(string message) : base(message) { }

        /// <summary>
        /// Sets only PowerStatus, FaultCode, VoiceBoost, BeamWidth, ControlUnit, VoiceBoostSwitch,
        /// BeamWidthSwitch, the two thermal flags and VdcIn, and leaves the other properties at
        /// their defaults. Each check is a plain substring search, so when both the "On" and "Off"
        /// phrases appear, the first branch tested wins.
        /// </summary>
        protected override void ParseResponsePayload(string response)
        {
            string payload = response;
            // Power, VoiceBoost, ControlUnit and the two switches are required: if neither phrase
            // is present, the method throws. Fault status is handled differently: unrecognised
            // text falls back to NO_FAULT.
            if (payload.Contains("Power: On")) { PowerStatus = true; }
            else if (payload.Contains("Power: Off")) { PowerStatus = false; }
            else { throw new ArgumentException("Missing 'Power On/Off' parameter in "); }
            // - Fault Status
            if (payload.Contains("No faults")) { FaultCode = Enums.ApbFaultCodesParameterType.NO_FAULT; }
            else if (payload.Contains("Output A open")) { FaultCode = Enums.ApbFaultCodesParameterType.OUTPUT_A_OPEN; }
            else if (payload.Contains("Output B open")) { FaultCode = Enums.ApbFaultCodesParameterType.OUTPUT_B_OPEN; }
            else { FaultCode = Enums.ApbFaultCodesParameterType.NO_FAULT; }
            // - Voice Boost
            if (payload.Contains("VoiceBoost: On")) { VoiceBoost = true; }
            else if (payload.Contains("VoiceBoost: Off")) { VoiceBoost = false; }
            else { throw new ArgumentException("Missing 'VoiceBoost' parameter."); }
            // - Beam Width
            if (payload.Contains("BeamWidth: On")) { BeamWidth = BeamWidthCommandParameterType.BEAMWIDTH_NARROW; }
            else if (payload.Contains("BeamWidth: Off")) { BeamWidth = BeamWidthCommandParameterType.BEAMWIDTH_WIDE; }
            else { throw new ArgumentException("Missing 'BeamWidth' parameter."); }
            // - Control Unit
            if (payload.Contains("ControlUnit: On")) { ControlUnit = true; }
            else if (payload.Contains("ControlUnit: Off")) { ControlUnit = false; }
            else { throw new ArgumentException("Missing 'ControlUnit' parameter."); }
            // - Voice Boost Switch
            if (payload.Contains("VoiceBoostSwitch: On")) { VoiceBoostSwitch = true; }
            else if (payload.Contains("VoiceBoostSwitch: Off")) { VoiceBoostSwitch = false; }
            else { throw new ArgumentException("Missing 'VoiceBoostSwitch' parameter."); }
            // - Beam Width Switch
            if (payload.Contains("BeamWidthSwitch: On")) { BeamWidthSwitch = BeamWidthCommandParameterType.BEAMWIDTH_NARROW; }
            else if (payload.Contains("BeamWidthSwitch: Off")) { BeamWidthSwitch = BeamWidthCommandParameterType.BEAMWIDTH_WIDE; }
            else { throw new ArgumentException("Missing 'BeamWidthSwitch' parameter."); }
            // - Thermal Shutdown Warning
            if (payload.Contains("Thermal shutdown warning: Clean")) { ThermalShutdownWarning = false; }
            else { ThermalShutdownWarning = true; }
            // The thermal flags are cleared only by the exact "Clean" phrase. Any other wording,
            // or a missing line, sets them to true. The split chain below throws
            // IndexOutOfRangeException, not ArgumentException, if the payload has fewer than five
            // comma-separated segments or the fifth has no second line.
            if (payload.Contains("Thermal shutdown alarm: Clean")) { ThermalShutdownAlarm = false; }
            else { ThermalShutdownAlarm = true; };

            // - Other Parameters
            string[] temp = payload.Split(new char[] { ',' })[4].Split(new char[] { '\n' })[1].Split(new char[] { ' ' });
            // The voltage is found by position: the fifth comma-separated segment, then its second
            // line, split on spaces. "VDC_IN:" must be the first token and the second must be a
            // number, such as "24" or "24.5".
            if (temp[0] != "VDC_IN:") throw new ArgumentException("Missing 'VDC_IN' parameter.");
            else VdcIn = double.Parse(temp[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the JSON status object by key through a dynamic JObject. If a required key is
        /// missing, its cast fails and the whole parse throws, so properties assigned before the
        /// failure keep their new values.
        /// </summary>
        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string method = "::ParseJsonResponsePayload";
            // Logs entry at Verbose level with event id 16 and the text
            // "ApbStatusResponse::ParseJsonResponsePayload".
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);
            dynamic j_responsePayload = JObject.Parse(responsePayload);
            bool isBoolStatus;
            // One field, controlUnitPower, drives both PowerStatus and ControlUnit, so the two
            // values always match after a JSON parse.
            PowerStatus = (bool)j_responsePayload.controlUnitPower;
            ControlUnit = (bool)j_responsePayload.controlUnitPower;
            AmpPowerStatus = (bool)j_responsePayload.amplifier;
            VoiceBoost = (bool)j_responsePayload.voiceBoost;
            VoiceBoostSwitch = (bool)j_responsePayload.voiceBoostSwitch;
            // Same mapping as the text route: true means BEAMWIDTH_NARROW and false means
            // BEAMWIDTH_WIDE.
            isBoolStatus = (bool)j_responsePayload.beamWidth;
            if (isBoolStatus) BeamWidth = BeamWidthCommandParameterType.BEAMWIDTH_NARROW;
            else BeamWidth = BeamWidthCommandParameterType.BEAMWIDTH_WIDE;
            isBoolStatus = (bool)j_responsePayload.beamWidthSwitch;
            if (isBoolStatus) BeamWidthSwitch = BeamWidthCommandParameterType.BEAMWIDTH_NARROW;
            else BeamWidthSwitch = BeamWidthCommandParameterType.BEAMWIDTH_WIDE;
            // Both fault codes are read straight from the numeric JSON fields as enum values.
            FaultCode = (Enums.ApbFaultCodesParameterType)j_responsePayload.faultCode;
            AmpFaultCode = (Enums.ApbAmpFaultCodesParamterType)j_responsePayload.ampFaultCode;
            // These come from the nested "alarm" object. They are assigned without explicit casts,
            // so the dynamic binder converts each token to the property's type at run time.
            AmpClipCounter = j_responsePayload.alarm.ampClipCounter;
            AmpFaultCounter = j_responsePayload.alarm.ampFaultCounter;
            ThermalShutdownAlarm = j_responsePayload.alarm.tempAlarm;
            ThermalShutdownWarning = j_responsePayload.alarm.tempWarning;
            AmpFault = j_responsePayload.alarm.ampFault;
            AmpClip = j_responsePayload.alarm.ampClip;
            VdcIn = (double)j_responsePayload.vdcIn;
            IdcIn = (double)j_responsePayload.idcIn;
            // hall1 and hall2 are optional. When a key is absent, the dynamic lookup yields null
            // and the property becomes 0.
            Hall1 = j_responsePayload.hall1 ?? 0;
            Hall2 = j_responsePayload.hall2 ?? 0;
            Temp = (double)j_responsePayload.temp;
            Humidity = (double)j_responsePayload.hum;
            SdCard = (bool)j_responsePayload.sdCard;
            GainMixer1 = (double)j_responsePayload.mixer1;
            GainMixer2 = (double)j_responsePayload.mixer2;
            GainMixer3 = (double)j_responsePayload.mixer3;
            GainMixer4 = (double)j_responsePayload.mixer4;
            // mixer5 is optional in the same way, while mixer1 to mixer4 are required casts.
            GainMixer5 = j_responsePayload.mixer5 ?? 0;
            GainAnalogCh = (double)j_responsePayload.ana;
            GainUsbCh = (double)j_responsePayload.usb;
            GainMaster = (double)j_responsePayload.master;
            // The numeric validVin field is read directly as the enum value.
            ValidVin = (TeensyValidVinParameterType)j_responsePayload.validVin;
            // Maps the wire integers 0 to 8 onto input modes one by one; for example, 3 gives
            // INPUTMODE_USB and 8 gives INPUTMODE_STREAMING. Any other number throws and includes
            // the raw value in the message.
            switch ((int)j_responsePayload.inputMode)
            {
                case 0: InputMode = InputModeParameterType.INPUTMODE_MUTE; break;
                case 1: InputMode = InputModeParameterType.INPUTMODE_FS_UNBAL; break;
                case 2: InputMode = InputModeParameterType.INPUTMODE_SINE; break;
                case 3: InputMode = InputModeParameterType.INPUTMODE_USB; break;
                case 4: InputMode = InputModeParameterType.INPUTMODE_FS_USB; break;
                case 5: InputMode = InputModeParameterType.INPUTMODE_SD; break;
                case 6: InputMode = InputModeParameterType.INPUTMODE_FS_SD; break;
                case 7: InputMode = InputModeParameterType.INPUTMODE_FS_BAL; break;
                case 8: InputMode = InputModeParameterType.INPUTMODE_STREAMING; break;
                default: throw new ArgumentException(className + method + ": Unknown inputMode: " + j_responsePayload.inputMode);
            }
            // Optional current-monitor readings, each set to 0 when absent.
            IsMonCalMean = j_responsePayload.isMonCalMean ?? 0;
            IsMonRaw = j_responsePayload.isMonRaw ?? 0;
            IsMonRawMean = j_responsePayload.isMonRawMean ?? 0;
            // The fallback is cast to byte so both operands of ?? share the property's type.
            Peak = j_responsePayload.peak ?? (byte)0;

        }
    }
}
