using System;
using Newtonsoft.Json;


namespace DORLERO
{
    /// <summary>
    /// Write-only converter: bools go out as the strings "1" and "0", matching the XML attribute
    /// form. With CanRead false, Json.NET reads bools with its default handling.
    /// </summary>
    internal class BoolToStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // This converter supports bool properties
            return objectType == typeof(bool);
        }

        public override bool CanRead
        {
            // Disable reading because we don't need it for output
            // (and it would be a lot more complicated to support)
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Reading is disabled
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value ? "1" : "0");
        }
    }
}
