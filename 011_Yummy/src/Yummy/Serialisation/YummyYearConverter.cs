/*
 * Reads and writes YummyYear for System.Text.Json as its year number in text. Read keeps what
 * YummyYear.TryParse leaves, so two-digit values gain 2000, and anything unparsable or outside
 * 2000 to 2099 reads as null.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Yummy.Types;

namespace Yummy.Serialisation
{
    public class YummyYearConverter : JsonConverter<YummyYear>
    {
        public override YummyYear Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            YummyYear data = null;
            YummyYear.TryParse(reader.GetString(), out data);
            return data;
        }

        public override void Write(Utf8JsonWriter writer, YummyYear value, JsonSerializerOptions options)
        {
            writer.WriteStringValue($"{value}");
        }
    }
}
