/*
 * Reads and writes SemVersion for System.Text.Json as its ToString text. Read returns whatever
 * TryParse leaves in data, so a JSON null or an unparsable string reads as a null SemVersion
 * instead of throwing.
 */
using Talredex;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Yummy.Serialisation
{
    public class SemVersionConverter : JsonConverter<SemVersion>
    {
        public override SemVersion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            SemVersion data = null;
            SemVersion.TryParse(reader.GetString(), out data);
            return data;
        }

        public override void Write(Utf8JsonWriter writer, SemVersion value, JsonSerializerOptions options)
        {
            writer.WriteStringValue($"{value}");
        }
    }
}
