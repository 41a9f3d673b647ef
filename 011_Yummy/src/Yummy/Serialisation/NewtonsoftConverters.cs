using Newtonsoft.Json;
using Talredex;
using Yummy.Types;

namespace Yummy.Serialisation
{
    /// <summary>
    /// Newtonsoft form of SemVersionConverter: a version is a JSON string, and text that does not
    /// parse reads as null.
    /// </summary>
    public class SemVersionJsonConverter : JsonConverter<SemVersion>
    {
        public override SemVersion ReadJson(JsonReader reader, Type objectType, SemVersion existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            SemVersion data = null;
            SemVersion.TryParse(reader.Value?.ToString(), out data);
            return data;
        }

        public override void WriteJson(JsonWriter writer, SemVersion value, JsonSerializer serializer)
        {
            if (value is null) writer.WriteNull();
            else writer.WriteValue($"{value}");
        }
    }

    /// <summary>
    /// Newtonsoft form of YummyYearConverter: a year is a JSON string, and text that does not parse
    /// reads as null.
    /// </summary>
    public class YummyYearJsonConverter : JsonConverter<YummyYear>
    {
        public override YummyYear ReadJson(JsonReader reader, Type objectType, YummyYear existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            YummyYear data = null;
            YummyYear.TryParse(reader.Value?.ToString(), out data);
            return data;
        }

        public override void WriteJson(JsonWriter writer, YummyYear value, JsonSerializer serializer)
        {
            if (value is null) writer.WriteNull();
            else writer.WriteValue($"{value}");
        }
    }
}
