using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CubeServer
{
    /// <summary>
    /// Writes a decimal with its own digits (1700001, 100.00). Json.NET writes a whole one as 1700001.0, which the Portal
    /// reads back with that scale and shows as "1700001.0" (ids of SQL Server's decimal(18,0) have none).
    /// </summary>
    public class WholeDecimalConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType) => objectType == typeof(decimal) || objectType == typeof(decimal?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            writer.WriteRawValue(((decimal)value).ToString(CultureInfo.InvariantCulture));

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
