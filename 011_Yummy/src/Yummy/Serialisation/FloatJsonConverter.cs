/*
 * Writes float values for System.Text.Json rounded to four decimal places, so 1.23456 is written
 * as 1.2346. Reading returns the number as parsed, without rounding.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Yummy.Serialisation;

public class FloatJsonConverter : JsonConverter<float>
{
    public override float Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return reader.GetSingle();
    }

    public override void Write(Utf8JsonWriter writer,
        float value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(Math.Round(value, 4));
    }
}
