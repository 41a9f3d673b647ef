/*
 * Provides shared JsonSerializerOptions, built lazily on first access, with Web defaults and
 * converters that store SemVersion and FeatureSet as plain strings. The pretty variant differs
 * only in indented output. Both converters use the types' own parsing and ToString, so the JSON
 * form matches their text form.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Talredex;

public class TalredexJsonSerializer
{
    private static JsonSerializerOptions? options;
    private static JsonSerializerOptions? optionsPretty;

    public static JsonSerializerOptions Options
    {
        get
        {
            if (options == null)
            {
                // Web defaults give camelCase property names and case-insensitive property
                // matching.
                options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                options.Converters.Add(new SemVersionJsonConverter());
                options.Converters.Add(new FeatureSetJsonConverter());
            }
            return options;
        }
    }

    public static JsonSerializerOptions OptionsPretty
    {
        get
        {
            if (optionsPretty == null)
            {
                optionsPretty = new JsonSerializerOptions(JsonSerializerDefaults.Web);
                optionsPretty.Converters.Add(new SemVersionJsonConverter());
                optionsPretty.Converters.Add(new FeatureSetJsonConverter());
                optionsPretty.WriteIndented = true;
            }
            return optionsPretty;
        }
    }
}

public class SemVersionJsonConverter : JsonConverter<SemVersion?>
{
    public override SemVersion? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        SemVersion? version = null;
        // The TryParse result is ignored, so null, empty or unparsable strings all yield null
        // instead of throwing. "1.2" reads as 1.2.0.
        SemVersion.TryParse(reader.GetString(), out version);
        return version;
    }

    public override void Write(Utf8JsonWriter writer, SemVersion? version, JsonSerializerOptions options)
    {
        #pragma warning disable CS8604 // Possible null reference argument.
        // Writes "major.minor.patch" and adds ".label" when a label is set.
        writer.WriteStringValue(version.ToString());
        #pragma warning restore CS8604 // Possible null reference argument.
    }
}

public class FeatureSetJsonConverter : JsonConverter<FeatureSet>
{
    public override FeatureSet Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A token that isn't a string, such as an object, is read past up to an EndObject token
        // and replaced by the default feature set.
        if (reader.TokenType != JsonTokenType.String)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject) break;
            }
            return FeatureSet.CreateDefault();
        }
        return FeatureSet.FromFeatures(reader.GetString());
    }

    public override void Write(Utf8JsonWriter writer, FeatureSet featureSet, JsonSerializerOptions options)
    {
        // Writes the comma list with its trailing comma, e.g. "boss,workers,".
        writer.WriteStringValue(featureSet.ToString());
    }
}
