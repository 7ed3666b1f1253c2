using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


namespace IoDeviceLibrary.Devices.Teensy.Shared
{
    /// <summary>
    /// Converts a numeric value into an AnalogProperty for Json file serialization
    /// </summary>
    class AnalogPropertyJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(AnalogProperty));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken jt = JToken.Load(reader);
            // The token is cast straight to double, so a JSON number or numeric string is accepted
            // and anything else throws during deserialization.
            if (objectType != typeof(AnalogProperty))
                return Activator.CreateInstance(objectType, (double)jt);
            return new AnalogProperty((double)jt);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // We need to get the double value out of our analog property class (value), and then convert it to a token and write the token to the serializer.
            double doubleValue = double.Parse(value.ToString());
            JToken JTvalue = JToken.FromObject(doubleValue);
            JTvalue.WriteTo(writer);
        }
    }
}
