using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Mpb
{
    /// <summary>
    /// Status reply from the MPB board. Every property is filled from a single JSON payload by
    /// ParseJsonResponsePayload.
    /// </summary>
    internal class MpbStatusResponse : TeensyCommon.TeensyStatusResponse
    {
        private const string className = "MpbStatusResponse";

        /// <summary>
        /// Voltage of the whole MPB
        /// </summary>
        public double MpbVoltage { get; private set; }

        /// <summary>
        /// Voltage of the APB1 board and devices
        /// </summary>
        public double Apb1Voltage { get; private set; }

        /// <summary>
        /// Voltage of the APB2 board and devices
        /// </summary>
        public double Apb2Voltage { get; private set; }

        /// <summary>
        /// Voltage of the Maxabeam device
        /// </summary>
        public double MaxabeamVoltage { get; private set; }

        /// <summary>
        /// Voltage of the K300 device
        /// </summary>
        public double K300Voltage { get; private set; }

        /// <summary>
        /// Voltage of the RF device
        /// </summary>
        public double RangeFinderVoltage { get; private set; }

        /// <summary>
        /// Voltage of LD device
        /// </summary>
        public double LaserDazzlerVoltage { get; private set; }

        /// <summary>
        /// Voltage of Camera device
        /// </summary>
        public double CameraVoltage { get; private set; }

        /// <summary>
        /// State of MPB
        /// </summary>
        public bool MpbEnabled { get; private set; }

        /// <summary>
        /// State of APB1 subsystem
        /// </summary>
        public bool Apb1Enabled { get; private set; }
        
        /// <summary>
        /// State of APB2 subsystem
        /// </summary>
        public bool Apb2Enabled { get; private set; }

        /// <summary>
        /// State of Maxabeam subsystem
        /// </summary>
        public bool MaxabeamEnabled { get; private set; }

        /// <summary>
        /// State of K300 subsystem
        /// </summary>
        public bool K300Enabled { get; private set; }

        /// <summary>
        /// State of RF subsystem
        /// </summary>
        public bool RangeFinderEnabled { get; private set; }

        /// <summary>
        /// State of LD subsystem
        /// </summary>
        public bool LaserDazzlerEnabled { get; private set; }

        /// <summary>
        /// State of camera subsystem
        /// </summary>
        public bool CameraEnabled { get; private set; }

        /// <summary>
        /// State of external power subsystem
        /// </summary>
        public bool ExtPowerEnabled { get; private set; }

        /// <summary>
        /// State of fan subsystem
        /// </summary>
        public bool FanEnabled { get; private set; }

        /// <summary>
        /// State of heater subsystem
        /// </summary>
        public bool HeaterEnabled { get; private set; }

        /// <summary>
        /// State of sd card subsystem
        /// </summary>
        public bool SdCardStatus { get; private set; }

        /// <summary>
        /// Audio input mode of MPB
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Enums.MpbInputModeParameterType InputMode { get; set; }

        /// <summary>
        /// Audio master volume for MPB
        /// </summary>
        public double GainMaster { get; set; }

        /// <summary>
        /// Audio volume for USB channel on MPB
        /// </summary>
        public double GainUsbCh { get; set; }

        /// <summary>
        /// Audio volume for mixer 2 on MPB
        /// </summary>
        public double GainMixer2 { get; set; }

        /// <summary>
        /// Audio volume for mixer 3 on MPB
        /// </summary>
        public double GainMixer3 { get; set; }

        /// <summary>
        /// Temperature of inside of MPB
        /// </summary>
        public double Temp { get; private set; }

        /// <summary>
        /// Humidity of inside of MPB
        /// </summary>
        public double Humidity { get; private set; }

        public MpbStatusResponse(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Parses the JSON payload into the properties. Optional keys fall back to false or 0.
        /// Required keys throw when they are missing or of the wrong type.
        /// </summary>
        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string subClass = "::ParseJsonResponsePayload";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + subClass);
            
            // Through dynamic, a missing key reads as null, but casting a null token to bool or
            // double throws. So every field read without a null check must be present, and the
            // "enabled" and "value" objects must always exist.
            dynamic obj = JObject.Parse(responsePayload);

            // An absent main flag is treated as off, not as an error.
            if (obj.enabled.main != null)
            {
                MpbEnabled = (bool)obj.enabled.main;
            }
            else
            {
                MpbEnabled = false;
            }

            // Falls back to the top-level "vdcIn" key when value.main is absent, and uses 0 when
            // both are missing.
            if (obj.value.main != null)
            {
                MpbVoltage = (double)obj.value.main;
            }
            else
            {
                if (obj.vdcIn != null)
                {
                    MpbVoltage = (double)obj.vdcIn;
                }
                else
                {
                    MpbVoltage = 0;
                }
            }

            // APB1, APB2, Maxabeam, K300 and camera must send both an enabled flag and a value. A
            // missing one throws instead of defaulting.
            Apb1Enabled = (bool)obj.enabled.apb1;
            Apb1Voltage = (double)obj.value.apb1;

            Apb2Enabled = (bool)obj.enabled.apb2;
            Apb2Voltage = (double)obj.value.apb2;

            MaxabeamEnabled = (bool)obj.enabled.maxa;
            MaxabeamVoltage = (double)obj.value.maxa;

            K300Enabled = (bool)obj.enabled.k300;
            K300Voltage = (double)obj.value.k300;

            // The rangefinder flag is required, but its voltage is optional and reads as 0 when
            // absent.
            RangeFinderEnabled = (bool)obj.enabled.find;
            if (obj.value.find != null)
            {
                RangeFinderVoltage = (double)obj.value.find;
            }
            else
            {
                RangeFinderVoltage = 0;
            }

            // The dazzler flag is required, but its voltage is optional and reads as 0 when
            // absent.
            LaserDazzlerEnabled = (bool)obj.enabled.dazz;
            if (obj.value.dazz != null)
            {
                LaserDazzlerVoltage = (double)obj.value.dazz;
            }
            else
            {
                LaserDazzlerVoltage = 0;
            }

            CameraEnabled = (bool)obj.enabled.cam;
            CameraVoltage = (double)obj.value.cam;

            // The SD card and fan flags are required. A missing one throws.
            SdCardStatus = (bool)obj.enabled.sdCard;
            FanEnabled = (bool)obj.enabled.fan;

            // The heater flag is optional and an absent one reads as off.
            if (obj.enabled.heater != null)
            {
                HeaterEnabled = (bool)obj.enabled.heater;
            }
            else
            {
                HeaterEnabled = false;
            }

            // If inputMode is absent, InputMode is left unchanged rather than reset.
            if (obj.inputMode != null)
            {
                // Any failed conversion is rethrown as an ArgumentException that includes the raw
                // value, so the caller sees which mode string was rejected.
                try
                {
                    InputMode = (Enums.MpbInputModeParameterType)obj.inputMode;
                }
                catch
                {
                    throw new ArgumentException(className + subClass + ": Unknown MPB inputMode: " + obj.inputMode);
                }
            }

            // Gains are read only when a "mixer1" key is present, and "mixer1" itself is never
            // read. Without it, all four gains keep their earlier values (0 on a new object). With
            // it, any missing mixer2, mixer3, usb or master value makes its cast throw.
            if (obj.mixer1 != null)
            {
                GainMixer2 = (double)obj.mixer2;
                GainMixer3 = (double)obj.mixer3;
                GainUsbCh = (double)obj.usb;
                GainMaster = (double)obj.master;
            }

            // Temperature and humidity are required and are taken as sent, with no range checks.
            Temp = (double)obj.temp;
            Humidity = (double)obj.hum;
        }
    }
}
