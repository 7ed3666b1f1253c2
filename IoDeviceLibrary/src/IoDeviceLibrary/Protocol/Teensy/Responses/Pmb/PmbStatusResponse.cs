/*
 * Turns a board's JSON status payload into typed, read-only properties: the constructor hands the
 * raw message to TeensyStatusResponse, and the ParseJsonResponsePayload override fills motor,
 * power, voltage, climate, alarm, SD card and fan state from the payload's keys. Values can change
 * only through this parser.
 */
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

using CommonLibrary;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Pmb
{
    class PmbStatusResponse : TeensyStatusResponse
    {
        const string className = "PmbStatusResponse";
        public bool MotorStatus { get; private set; }
        public bool SchubStatus { get; private set; }
        public bool ExtPowerStatus { get; private set; }
        public Double VdcIn { get; private set; }
        public TeensyValidVinParameterType ValidVin { get; private set; }
        public Double Temperature { get; private set; }
        public Double Humidity { get; private set; }
        public PmbStatusAlarm Alarm { get; private set; }
        public bool SdCardStatus { get; private set; }
        public bool Fan1 { get; private set; }
        public bool Fan2 { get; private set; }
        public bool Fan1RotorLock { get; private set; }
        public bool Fan2RotorLock { get; private set; }

        public PmbStatusResponse(string message) : base(message)
        {
        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string method = "::ParseJsonResponsePayload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Parsing sits outside the try, so malformed JSON escapes as the library's own
            // exception rather than the ApplicationException wrapper below.
            dynamic jsonResponse = JObject.Parse(responsePayload);

            try
            {
                // These fields are required: a missing key yields null, and casting that to bool
                // or double throws, which the catch wraps.
                MotorStatus = (bool)jsonResponse.motor;
                SchubStatus = (bool)jsonResponse.schub;
                ExtPowerStatus = (bool)jsonResponse.extPower;
                Temperature = (double)jsonResponse.temp;
                Humidity = (double)jsonResponse.hum;
                VdcIn = (double)jsonResponse.vdcIn;
                ValidVin = (TeensyValidVinParameterType)jsonResponse.validVin;

                // When the payload has no alarm object, every alarm flag is set to false, so Alarm
                // is never null after a successful parse. When it is present, each of its five
                // flags is required.
                if (jsonResponse.alarm != null)
                {
                    Alarm = new PmbStatusAlarm
                    {
                        TemperatureAlarm = (bool)jsonResponse.alarm.tempAlarm,
                        TemperatureWarning = (bool)jsonResponse.alarm.tempWarning,
                        Vin10 = (bool)jsonResponse.alarm.vin10,
                        Vin20 = (bool)jsonResponse.alarm.vin20,
                        Vin60 = (bool)jsonResponse.alarm.vin60
                    };
                }
                else
                {
                    Alarm = new PmbStatusAlarm
                    {
                        TemperatureAlarm = false,
                        TemperatureWarning = false,
                        Vin10 = false,
                        Vin20 = false,
                        Vin60 = false
                    };
                }

                SdCardStatus = (bool)jsonResponse.sdCard;
                // Fan keys are optional and default to false when absent, unlike the required
                // fields above. The rotor-lock keys are read exactly as spelled here.
                Fan1 = jsonResponse.fan1 ?? false;
                Fan2 = jsonResponse.fan2 ?? false;
                Fan1RotorLock = jsonResponse.fan1rotorolock ?? false;
                Fan2RotorLock = jsonResponse.fan2rotorolock ?? false;

            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, so its type and stack
                // stay available.
                throw new ApplicationException("Error parsing PmbStatusResponse: '" + e.Message + "'", e);
            }
        }
    }
}
